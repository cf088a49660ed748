/*
 * Returns the goat portal puzzle to its starting state and binds the scene components it uses. The
 * constructor fills the static GameLogic, GameUtils and DeviceSpecific references only when they
 * are still null, by looking them up on the "core" and "device" scene objects, so later instances
 * reuse the first lookup. Reset clears the puzzle's state, timers and sound indices. It touches
 * scene objects through ResetContent only once m_bContentInitiated is set, so it can run before
 * any parts exist. The constants lay out one flat array of 78 parts, which ResetContent walks.
 */
using UnityEngine;

public partial class SGGameLogic
{
	public partial class SGPortalGoat : SGGameLogic.SGPortalPuzzle
	{
		public override void Reset()
		{
			this.m_nState = -1;
			this.m_fStateTime = 0f;
			this.m_fSnapRotation = 0f;
			this.m_fCurrentRotation = 0f;
			this.m_fCurrentLoopVolume = 0f;
			this.m_nCurrentGoatSoundIndex = 0;
			this.m_nCurrentGoatPieceIndex = -1;
			this.m_fTimeSincePieceChange = 0.5f;
			this.m_bSnapRotationPending = false;
			this.m_nCurrentTransitionAnimState = -1;
			this.m_fCurrentTransitionAnimTime = 0f;
			// ResetContent dereferences the parent and the part array, so it is skipped until
			// content has been set up.
			if (this.m_bContentInitiated)
			{
				this.ResetContent();
			}
			// The loop sound is stopped on every reset, whether or not content exists.
			SGGameLogic.SGPortalPuzzle.GameLogic.StopGameAudio(SFX_PORTALGOAT_LOOP, true);
		}

		private void ResetContent()
		{
			this.m_hCurrentTransitionData.Reset();
			this.m_hParent.hTransitionData.vPosition = this.m_hParent.vTransitionInitialPos;
			this.m_hParent.hTransform.localPosition = this.m_hParent.hTransitionData.vPosition;
			// Each part is hidden, and its scale, position and rotation are put back to their
			// recorded initial values. The renderer is checked for null because a part may have
			// none. Transition data is written before the transform, so later animation starts
			// from the same values the transform shows.
			for (int i = 0; i < 78; i++)
			{
				if (this.m_hPartArray[i].hRenderer != null)
				{
					this.m_hPartArray[i].hRenderer.enabled = false;
				}
				this.m_hPartArray[i].hTransitionData.vScale = this.m_hPartArray[i].vTransitionInitialScale;
				this.m_hPartArray[i].hTransitionData.vPosition = this.m_hPartArray[i].vTransitionInitialPos;
				this.m_hPartArray[i].hTransform.localScale = this.m_hPartArray[i].hTransitionData.vScale;
				this.m_hPartArray[i].hTransform.localPosition = this.m_hPartArray[i].hTransitionData.vPosition;
				this.m_hPartArray[i].hTransform.localRotation = Quaternion.identity;
			}
		}

		public SGPortalGoat()
		{
			if (SGGameLogic.SGPortalPuzzle.GameLogic == null)
			{
				SGGameLogic.SGPortalPuzzle.GameLogic = (SGGameLogic)UnityEngine.GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (SGGameLogic.SGPortalPuzzle.GameUtils == null)
			{
				SGGameLogic.SGPortalPuzzle.GameUtils = (SGGameUtils)UnityEngine.GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if (SGGameLogic.SGPortalPuzzle.DeviceSpecific == null)
			{
				SGGameLogic.SGPortalPuzzle.DeviceSpecific = (SGDeviceSpecific)UnityEngine.GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
		}

		/// <summary>
		/// The indices below describe the part layout. Parts 0 to 4 are single parts. Goat pieces
		/// run from 5 to 53 (5 + 49). Each destruct set holds 8 pieces, starting at 54, 62 and 70
		/// and ending at 77, which gives PART_COUNT of 78.
		/// </summary>
		private const int TOTAL_GOAT_PIECECOUNT = 49;
		private const int TOTAL_OUTRO_DESTRUCT_PIECECOUNT = 8;
		private const float OUTRO_TOTALTIME = 3.8333333f;
		private const float MAX_ROTATION = 1440f;
		/// <summary>
		/// Equals MAX_ROTATION divided by TOTAL_GOAT_PIECECOUNT, 1440 / 49.
		/// </summary>
		private const float ROTATION_PER_GOATPIECE = 29.387754f;
		private const float PIECECHANGE_COLOR_TOTALTIME = 0.5f;
		public const int PORTALGOAT_STATE_INTERACT = 0;
		public const int PORTALGOAT_STATE_SNAP = 1;
		public const int PORTALGOAT_STATE_PREPARE_OUTRO = 2;
		public const int PORTALGOAT_STATE_OUTRO = 3;
		public const int PORTALGOAT_STATE_COMPLETE = 4;
		private const int PART_OUTRO_WIREFRAME_GOAT = 0;
		private const int PART_OUTRO_DESTRUCT_01_BASE = 1;
		private const int PART_OUTRO_DESTRUCT_02_BASE = 2;
		private const int PART_OUTRO_DESTRUCT_03_BASE = 3;
		private const int PART_GOAT_PIECE_PARENT = 4;
		private const int PART_GOAT_PIECE_01 = 5;
		private const int PART_OUTRO_DESTRUCT_01_PIECE_01 = 54;
		private const int PART_OUTRO_DESTRUCT_02_PIECE_01 = 62;
		private const int PART_OUTRO_DESTRUCT_03_PIECE_01 = 70;
		private const int PART_COUNT = 78;
		private const int TRANSANIM_OUTRO = 0;
		private const int TRANSANIM_COUNT = 1;
		private const int ANIMTRIGGER_RAISE_GOAT = 0;
		private const int ANIMTRIGGER_WIREFRAME_FADEIN = 1;
		private const int ANIMTRIGGER_WIREFRAME_FADEOUT = 2;
		private const int ANIMTRIGGER_HIDE_DESTRUCT_PIECES = 3;
		private const int ANIMTRIGGER_COUNT = 4;

		private float m_fSnapRotation;
		private float m_fCurrentRotation;
		private float m_fCurrentLoopVolume;
		private int m_nCurrentGoatSoundIndex;
		private bool m_bSnapRotationPending;

		private SGGameUtils.SGGameObject m_hParent;
		private SGGameUtils.SGGameObject[] m_hPartArray;

		private int m_nCurrentGoatPieceIndex = -1;
		/// <summary>
		/// Starts equal to PIECECHANGE_COLOR_TOTALTIME, as Reset also sets it.
		/// </summary>
		private float m_fTimeSincePieceChange = 0.5f;
	}
}
