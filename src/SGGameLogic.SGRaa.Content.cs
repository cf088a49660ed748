/*
 * Loads, positions and tears down the multi-part "raa" puzzle character and its per-part
 * transition animations. LoadContent builds the part objects, one shine effect and a flat table of
 * animations, then registers frame-range triggers on part 0's animations. UnloadContent releases
 * them. The m_bContentInitiated flag makes repeated calls to either method do nothing.
 * OnChangeActiveRoom sets the base position for the room the character is in or hides it, and
 * ChangeTransitionAnim restarts every part on one animation column.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGRaa
	{
		/// <summary>
		/// Row width of the flat animation table: each part owns this many consecutive slots, one
		/// per entry of TRANS_ANIM_NAMES.
		/// </summary>
		private const int TRANS_ANIM_COUNT = 8;

		/// <summary>
		/// Entry k names the child found for part k + 1; part 0 is the "raa" root itself.
		/// </summary>
		private static readonly string[] PART_NAMES = new string[]
		{
			"raa_bodytop",
			"raa_bodymiddle",
			"raa_bodybottom",
			"raa_neck",
			"raa_face",
			"raa_hair",
			"raa_pinne01",
			"raa_pinne02",
			"raa_pinne03",
			"raa_pinne04",
			"raa_pinne05",
			"scaryface"
		};

		/// <summary>
		/// Local z for part k + 1, matched to PART_NAMES by position, so both arrays must stay the
		/// same length and order.
		/// </summary>
		private static readonly float[] PART_DEPTHS = new float[]
		{
			0f, 1f, 0f, 1f, -1f, 0f, 2f, 2f, 2f, 2f, 2f, -1f
		};

		private static readonly string[] TRANS_ANIM_NAMES = new string[]
		{
			"idle",
			"move01",
			"move02",
			"move03",
			"pathwalk",
			"treewalk",
			"scaryidle",
			"scaryface"
		};

		public void LoadContent()
		{
			if (m_bContentInitiated)
			{
				return;
			}
			m_bContentInitiated = true;

			GameObject hPuzzleRoot = GameObject.Find("gameworld/puzzle");

			m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];
			// Part 0 is the root mesh hierarchy; the other parts are looked up as its children
			// below, so it must be created first.
			m_hPartArray[0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("raa", GameLogic.GetSceneMaterial(15), 15);
			m_hPartArray[0].hTransform.parent = hPuzzleRoot.transform;
			m_hPartArray[0].hTransform.localPosition = m_hPartArray[0].vTransitionInitialPos = m_hPartArray[0].hTransitionData.vPosition = Vector3.zero;

			// Parts are found by path under the root created above, so PART_COUNT - 1 must not
			// exceed PART_NAMES.Length.
			for (int nPart = 1; nPart < PART_COUNT; nPart++)
			{
				m_hPartArray[nPart] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/raa/" + PART_NAMES[nPart - 1]);
			}

			for (int nPart = 1; nPart < PART_COUNT; nPart++)
			{
				m_hPartArray[nPart].vTransitionInitialPos.z = m_hPartArray[nPart].hTransitionData.vPosition.z = PART_DEPTHS[nPart - 1];
			}

			// Parts start hidden and are placed at their initial transition position, including
			// the depth set just above.
			for (int nPart = 1; nPart < PART_COUNT; nPart++)
			{
				m_hPartArray[nPart].hRenderer.enabled = false;
				m_hPartArray[nPart].hTransform.localPosition = m_hPartArray[nPart].hTransitionData.vPosition;
			}

			// Part 5 is "raa_face"; SetPartSprite later changes its UV per frame.
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[5].hMesh);

			m_hRaaShineEffectInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
			// Parented to part 1, so the offsets below are local to that part.
			m_hRaaShineEffectInst.hTransform.parent = m_hPartArray[1].hTransform;
			m_hRaaShineEffectInst.hGameObject.name = "effect";
			m_hRaaShineEffectInst.vTransitionInitialScale = m_hRaaShineEffectInst.hTransitionData.vScale = new Vector3(192f, 256f, 1f);
			m_hRaaShineEffectInst.vTransitionInitialPos = m_hRaaShineEffectInst.hTransitionData.vPosition = new Vector3(0f, -64f, -1f);
			m_hRaaShineEffectInst.hTransform.localScale = m_hRaaShineEffectInst.hTransitionData.vScale;
			m_hRaaShineEffectInst.hTransform.localPosition = m_hRaaShineEffectInst.hTransitionData.vPosition;
			GameUtils.GameObjectHandler.SetPolygonUV(m_hRaaShineEffectInst.hMesh, 0.09375f, 0.125f, 0.421875f, 0.625f);

			m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();

			// Slots 0 to 7 belong to part 0, slots 8 to 15 to part 1, and so on.
			m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[PART_COUNT * TRANS_ANIM_COUNT];
			// Part 0 gets no "idle" animation, so ChangeTransitionAnim must skip null slots.
			m_hTransitionAnimation2DArray[0] = null;
			for (int nTransAnim = 1; nTransAnim < TRANS_ANIM_COUNT; nTransAnim++)
			{
				m_hTransitionAnimation2DArray[nTransAnim] = GameUtils.CreateSGTransitionAnimation2DViaResource("raa", TRANS_ANIM_NAMES[nTransAnim]);
			}
			// Unlike part 0, each child part loads all animations, idle included, by part name and
			// animation name.
			for (int nPart = 1; nPart < PART_COUNT; nPart++)
			{
				for (int nTransAnim = 0; nTransAnim < TRANS_ANIM_COUNT; nTransAnim++)
				{
					m_hTransitionAnimation2DArray[GetTransAnimIndex(nPart, nTransAnim)] = GameUtils.CreateSGTransitionAnimation2DViaResource("raa", PART_NAMES[nPart - 1], TRANS_ANIM_NAMES[nTransAnim]);
				}
			}

			// Each entry stores the handle returned for a frame range on part 0's "pathwalk" (4),
			// "treewalk" (5) or "scaryface" (7) animation, looked up later by its position in this
			// table.
			m_hAnimationTriggerIndexTable = new int[17];
			m_hAnimationTriggerIndexTable[0] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 4)].RegisterAnimationTrigger(60, 180);
			m_hAnimationTriggerIndexTable[1] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 5)].RegisterAnimationTrigger(195, 315);
			m_hAnimationTriggerIndexTable[2] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 5)].RegisterAnimationTrigger(224, 225);
			m_hAnimationTriggerIndexTable[3] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(148, 168);
			m_hAnimationTriggerIndexTable[4] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(249, 269);
			m_hAnimationTriggerIndexTable[5] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(269, 270);
			m_hAnimationTriggerIndexTable[6] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(265, 266);
			m_hAnimationTriggerIndexTable[7] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(269, 270);
			m_hAnimationTriggerIndexTable[8] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(272, 273);
			m_hAnimationTriggerIndexTable[9] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(273, 274);
			m_hAnimationTriggerIndexTable[10] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(274, 275);
			m_hAnimationTriggerIndexTable[11] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(281, 282);
			m_hAnimationTriggerIndexTable[12] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(283, 284);
			m_hAnimationTriggerIndexTable[13] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(294, 295);
			m_hAnimationTriggerIndexTable[14] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(301, 302);
			m_hAnimationTriggerIndexTable[15] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(147, 148);
			m_hAnimationTriggerIndexTable[16] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 7)].RegisterAnimationTrigger(249, 250);

			// Runs only after the parts, effect and animations exist.
			ResetContent();
		}

		public void UnloadContent()
		{
			if (!m_bContentInitiated)
			{
				return;
			}
			m_bContentInitiated = false;
			for (int nPart = 0; nPart < PART_COUNT; nPart++)
			{
				// Part 0 is released as well, though it was created differently from the children.
				m_hPartArray[nPart].Release();
			}
			m_hPartArray = null;
			m_hRaaShineEffectInst.Release();
			m_hRaaShineEffectInst = null;
			m_hCurrentTransitionData = null;
			m_hTransitionAnimation2DArray = null;
			m_hAnimationTriggerIndexTable = null;
			// Called last, after every resource has been released and its field nulled.
			Reset();
		}

		public int GetCurrentRoomIndex()
		{
			return m_nCurrentRoomIndex;
		}

		/// <summary>
		/// Example: part 2, animation 3 gives 3 + 2 * 8 = 19.
		/// </summary>
		private int GetTransAnimIndex(int nPartIndex, int nTransAnim)
		{
			return nTransAnim + nPartIndex * TRANS_ANIM_COUNT;
		}

		/// <summary>
		/// Rooms other than 9, 10 and 11 get a base of 0.
		/// </summary>
		private float GetBasePosX(int nRoomIndex)
		{
			float fBasePosX = 0f;
			switch (nRoomIndex)
			{
				case 9:
					fBasePosX = 4578f;
					break;
				case 10:
					fBasePosX = -340f;
					break;
				case 11:
					fBasePosX = -216f;
					break;
			}
			return fBasePosX;
		}

		/// <summary>
		/// Only part 5 changes sprite. Frame n moves the U argument by n steps of 0.078125, the
		/// value also passed as the first argument; frame 3 gives U = 0.234375 with V fixed.
		/// </summary>
		private void SetPartSprite(int nPartIndex, int nAnimFrame)
		{
			if (nPartIndex == 5)
			{
				float fU = nAnimFrame * 0.078125f;
				float fV = 0.90625f;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 0.078125f, 0.09375f, fU, fV);
			}
		}

		public void OnChangeActiveRoom(int nRoomIndex)
		{
			// Matches only when the character is in the newly active room and the state is not 7;
			// otherwise all child parts are hidden.
			if (nRoomIndex == m_nCurrentRoomIndex && m_nState != 7)
			{
				// Example: room 10 with a scroll offset of 100 gives a base x of -340 + 100 =
				// -240.
				m_vBasePos.x = GetBasePosX(m_nCurrentRoomIndex);
				m_vBasePos.x += GameLogic.GetActiveRoomScrollOffsetX();
				m_vBasePos.z = RAA_BASE_OFFSET_Z;
				m_fCurrentAlpha = 1f;
				for (int nPart = 1; nPart < 12; nPart++)
				{
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[nPart], 1f);
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[nPart], 1f);
				}
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRaaShineEffectInst, 1f);
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRaaShineEffectInst, 1f);
			}
			else
			{
				for (int nPart = 1; nPart < PART_COUNT; nPart++)
				{
					m_hPartArray[nPart].hRenderer.enabled = false;
				}
			}
		}

		public float GetRelativeWorldPosX()
		{
			// Base position plus the root part's animated offset; the y getter below does the
			// same.
			return m_vBasePos.x + m_hPartArray[0].hTransitionData.vPosition.x;
		}

		public float GetRelativeWorldPosY()
		{
			return m_vBasePos.y + m_hPartArray[0].hTransitionData.vPosition.y;
		}

		private void ChangeTransitionAnim(int nTransAnim)
		{
			// Out-of-range values leave the current animation and its time unchanged.
			if (nTransAnim < 0 || nTransAnim >= TRANS_ANIM_COUNT)
			{
				return;
			}
			m_fCurrentTransitionAnimTime = 0f;
			m_nCurrentTransitionAnimState = nTransAnim;
			// Clears the trigger flags on this animation column for every part so its triggers can
			// fire again from time 0.
			for (int nPart = 0; nPart < PART_COUNT; nPart++)
			{
				int nIndex = GetTransAnimIndex(nPart, nTransAnim);
				if (m_hTransitionAnimation2DArray[nIndex] != null)
				{
					m_hTransitionAnimation2DArray[nIndex].ClearAnimationTriggerFlags();
				}
			}
		}
	}
}
