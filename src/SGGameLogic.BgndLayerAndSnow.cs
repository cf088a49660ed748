/*
 * Scrolls and culls background sprite layers with parallax, and animates batched snowfall.
 * SGBgndLayer shifts each item by the scroll delta times its parallax scaler, wraps items that
 * leave its boundaries round to the other side, and enables renderers only for items near the
 * visible scene width, checking at most once per frame. SGSnowLayer builds a fixed pool of
 * SGSnowFlake instances grouped by size type and forwards show, fade, transition and per-frame
 * updates to them. Each flake falls, drifts and spins, writes its transform, alpha and UV data
 * into a shared batch, and respawns when it drops below or drifts past its area. SGFogLayer here
 * only declares its state.
 */
using UnityEngine;
public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGBgndLayer : SGGameLogic.SGLayer
	{
		/// <summary>
		/// Takes the parallax scaler from LAYER_PARALLAX_SCALER by layer index, so that table must
		/// have an entry for every index passed in.
		/// </summary>
		public SGBgndLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent, float fOffsetZ) : base(nEnvType, nRoomIndex, nLayerIndex, hParent)
		{
			this.m_fLayerParallaxScaler = SGGameLogic.LAYER_PARALLAX_SCALER[this.m_nLayerIndex];
			// Adds fOffsetZ to whatever z the parent already holds, then copies it into the
			// initial transition position so transitions return to the offset depth, and writes it
			// to the transform so it applies immediately.
			this.m_hLayerParent.hTransitionData.vPosition.z += fOffsetZ;
			this.m_hLayerParent.vTransitionInitialPos.z = this.m_hLayerParent.hTransitionData.vPosition.z;
			this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
		}
		/// <summary>
		/// Same as the other constructor, but the caller supplies the parallax scaler in place of
		/// the table lookup.
		/// </summary>
		public SGBgndLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent, float fOffsetZ, float fCustomParallax) : base(nEnvType, nRoomIndex, nLayerIndex, hParent)
		{
			this.m_fLayerParallaxScaler = fCustomParallax;
			this.m_hLayerParent.hTransitionData.vPosition.z += fOffsetZ;
			this.m_hLayerParent.vTransitionInitialPos.z = this.m_hLayerParent.hTransitionData.vPosition.z;
			this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
		}
		/// <summary>
		/// Returns the parent's full z, meaning its prior z plus the offset added at construction,
		/// not the offset alone.
		/// </summary>
		public float GetLayerOffsetZ()
		{
			return this.m_hLayerParent.hTransitionData.vPosition.z;
		}
		public override void Show()
		{
			base.Show();
			// ApplyCulling runs at most once per frame, so if Update has already culled this
			// frame, this call does nothing.
			this.ApplyCulling();
		}
		public override void Hide()
		{
			if (this.m_bHidden)
			{
				return;
			}
			// Setting the flag first makes repeated Hide calls cheap no-ops and stops Update and
			// ApplyCulling from re-enabling renderers.
			this.m_bHidden = true;
			for (int i = 0; i < this.m_nLayerItemCount; i++)
			{
				this.m_hLayerItemArray[i].hRenderer.enabled = false;
				// Resets vertex colour to full value so an item hidden mid-transition does not
				// keep a faded colour when shown again.
				SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hLayerItemArray[i], 1f);
			}
		}
		/// <summary>
		/// Empty override: this layer ignores absolute scroll offsets and moves only by the deltas
		/// passed to Update.
		/// </summary>
		public override void SetScrollOffsetX(float fScrollOffset)
		{
		}
		/// <summary>
		/// Recolours only items whose renderer is on, so culled items keep their old colour;
		/// bForced recolours every item whatever its state.
		/// </summary>
		public void ApplyTransitionColor(float fValue, bool bForced)
		{
			for (int i = 0; i < this.m_nLayerItemCount; i++)
			{
				if (this.m_hLayerItemArray[i].hRenderer.enabled || bForced)
				{
					SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hLayerItemArray[i], fValue);
				}
			}
		}
		public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			if (this.m_bHidden)
			{
				return;
			}
			// Parallax: a scaler of 0.5 moves items half as far as the scroll delta.
			float fDeltaOffsetX = fDeltaScrollOffset * this.m_fLayerParallaxScaler;
			// Layer index 1 follows the current walking height vertically, so its holder's y is
			// refreshed every frame before items move.
			if (this.m_nLayerIndex == 1)
			{
				this.m_hLayerHolder.hTransitionData.vPosition.y = SGGameLogic.SGLayer.GameLogic.GetCurrentWalkingHeight(this.m_nLayerIndex);
				this.m_hLayerHolder.hTransform.localPosition = this.m_hLayerHolder.hTransitionData.vPosition;
			}
			for (int i = 0; i < this.m_nLayerItemCount; i++)
			{
				this.m_hLayerItemArray[i].hTransitionData.vPosition.x += fDeltaOffsetX;
				// Wraps by the full boundary width with a 64-unit margin. With boundaries -1000
				// and 1000, an item at x 960 whose min bound is -10 has its left edge at 950, past
				// 936, so it moves to -1040.
				if (this.m_hLayerItemArray[i].hTransitionData.vPosition.x + this.m_hLayerItemArray[i].vMinBounds.x > this.m_fLayerRightBoundaryX - 64f)
				{
					this.m_hLayerItemArray[i].hTransitionData.vPosition.x -= this.m_fLayerRightBoundaryX - this.m_fLayerLeftBoundaryX;
				}
				else if (this.m_hLayerItemArray[i].hTransitionData.vPosition.x + this.m_hLayerItemArray[i].vMaxBounds.x < this.m_fLayerLeftBoundaryX + 64f)
				{
					this.m_hLayerItemArray[i].hTransitionData.vPosition.x += this.m_fLayerRightBoundaryX - this.m_fLayerLeftBoundaryX;
				}
			}
			// Culling runs after wrapping so it sees the final positions for this frame.
			this.ApplyCulling();
			for (int i = 0; i < this.m_nLayerItemCount; i++)
			{
				if (this.m_hLayerItemArray[i].hRenderer.enabled)
				{
					// Only visible items get their transform written; culled items keep their
					// logical position in transition data, and it is applied on the first frame
					// they are visible again.
					this.m_hLayerItemArray[i].hTransform.localPosition = this.m_hLayerItemArray[i].hTransitionData.vPosition;
				}
			}
		}
		protected override void ApplyCulling()
		{
			// Time.frameCount stops a second culling pass in the same frame, for example when Show
			// and Update both run.
			if (this.m_bHidden || this.m_nAppliedCullingFrameIndex == Time.frameCount)
			{
				return;
			}
			for (int i = 0; i < this.m_nLayerItemCount; i++)
			{
				// Item x is relative to the holder, so the holder's x is added to get its position
				// in scene space.
				float fItemScreenX = this.m_hLayerHolder.hTransitionData.vPosition.x + this.m_hLayerItemArray[i].hTransitionData.vPosition.x;
				// An item stays drawn while any part of its bounds lies within half the scene
				// width plus 8 units on either side. With a half width of 512, an item whose left
				// edge is at 521 is culled.
				if (fItemScreenX + this.m_hLayerItemArray[i].vMinBounds.x > 8f + SGGameLogic.SGLayer.DeviceSpecific.GAMESCENE_HALFWIDTH || fItemScreenX + this.m_hLayerItemArray[i].vMaxBounds.x < -8f - SGGameLogic.SGLayer.DeviceSpecific.GAMESCENE_HALFWIDTH)
				{
					this.m_hLayerItemArray[i].hRenderer.enabled = false;
				}
				else
				{
					this.m_hLayerItemArray[i].hRenderer.enabled = true;
				}
			}
			this.m_nAppliedCullingFrameIndex = Time.frameCount;
		}
		/// <summary>
		/// Empty override, so transition culling leaves these items alone.
		/// </summary>
		protected override void ApplyTransitionCulling(SGGameLogic.SGPath hPath)
		{
		}
		/// <summary>
		/// Empty overrides: this layer does not move during room transitions.
		/// </summary>
		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
		}
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
		}
	}
	/// <summary>
	/// Owns a pool of flakes sharing one batch; the flake count is fixed at construction and flakes
	/// are respawned rather than recreated.
	/// </summary>
	public class SGSnowLayer
	{
		private const float BOUNDARY_PADDING_X = 64f;
		private const float RANDOM_SPAWN_HEIGHT = 64f;
		private bool m_bHidden;
		private int m_nBatchID = -1;
		private int m_nFlakeCount;
		private float m_fCurrentAlpha;
		private float m_fParallaxScaler;
		private SGGameLogic.SGSnowFlake[] m_hFlakeArray;
		/// <summary>
		/// Shared across all snow layers and looked up once by the first constructor that runs.
		/// </summary>
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;
		public SGSnowLayer()
		{
		}
		public SGSnowLayer(int nBatchID, float fMinY, float fMaxY, float fParallaxScaler, int nSmallCount, int nMediumCount, int nLargeCount, int nMegaCount)
		{
			if (SGGameLogic.SGSnowLayer.GameUtils == null)
			{
				// Requires scene objects named "core" and "device" with these components when the
				// first layer is built.
				SGGameLogic.SGSnowLayer.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if (SGGameLogic.SGSnowLayer.DeviceSpecific == null)
			{
				SGGameLogic.SGSnowLayer.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
			// The flake area reaches 64 units past each side of the scene, so flakes wrap and
			// respawn off screen.
			float fMinX = -64f - SGGameLogic.SGSnowLayer.DeviceSpecific.GAMESCENE_HALFWIDTH;
			float fMaxX = 64f + SGGameLogic.SGSnowLayer.DeviceSpecific.GAMESCENE_HALFWIDTH;
			this.m_nBatchID = nBatchID;
			this.m_fParallaxScaler = fParallaxScaler;
			// Flakes are stored in order small, medium, large, mega; each type's block starts at
			// the sum of the counts before it.
			this.m_nFlakeCount = nSmallCount + nMediumCount + nLargeCount + nMegaCount;
			this.m_hFlakeArray = new SGGameLogic.SGSnowFlake[this.m_nFlakeCount];
			int i;
			for (i = 0; i < nSmallCount; i++)
			{
				this.m_hFlakeArray[i] = new SGGameLogic.SGSnowFlake(nBatchID, 0, fMinX, fMaxX, fMinY, fMaxY, 64f);
			}
			int nFirstFlakeIndex = nSmallCount;
			for (int j = 0; j < nMediumCount; j++)
			{
				this.m_hFlakeArray[nFirstFlakeIndex + j] = new SGGameLogic.SGSnowFlake(nBatchID, 1, fMinX, fMaxX, fMinY, fMaxY, 64f);
			}
			nFirstFlakeIndex = nSmallCount + nMediumCount;
			for (int k = 0; k < nLargeCount; k++)
			{
				this.m_hFlakeArray[nFirstFlakeIndex + k] = new SGGameLogic.SGSnowFlake(nBatchID, 2, fMinX, fMaxX, fMinY, fMaxY, 64f);
			}
			nFirstFlakeIndex = nSmallCount + nMediumCount + nLargeCount;
			for (int l = 0; l < nMegaCount; l++)
			{
				this.m_hFlakeArray[nFirstFlakeIndex + l] = new SGGameLogic.SGSnowFlake(nBatchID, 3, fMinX, fMaxX, fMinY, fMaxY, 64f);
			}
			for (i = 0; i < this.m_nFlakeCount; i++)
			{
				// Initial spawn scatters flakes over the whole area rather than above it, so snow
				// fills the screen from the first frame.
				this.m_hFlakeArray[i].Spawn(UnityEngine.Random.Range(fMinX, fMaxX), UnityEngine.Random.Range(fMinY, fMaxY));
			}
		}
		public void Show()
		{
			this.m_bHidden = false;
			// Reapplies the fade that was stored while hidden, because ApplyFade skips the flakes
			// when the layer is hidden.
			this.ApplyFade(this.m_fCurrentAlpha);
			SGGameLogic.SGSnowLayer.GameUtils.BatchHandler.SetVisible(this.m_nBatchID, true);
		}
		public void Hide()
		{
			this.m_bHidden = true;
			SGGameLogic.SGSnowLayer.GameUtils.BatchHandler.SetVisible(this.m_nBatchID, false);
		}
		/// <summary>
		/// The value is always stored, so a fade set while hidden takes effect on the next Show.
		/// </summary>
		public void ApplyFade(float fValue)
		{
			this.m_fCurrentAlpha = fValue;
			if (!this.m_bHidden)
			{
				for (int i = 0; i < this.m_nFlakeCount; i++)
				{
					this.m_hFlakeArray[i].ApplyFade(fValue);
				}
			}
		}
		public void OnTransitionBegin(bool bFront, float fPathOffsetX)
		{
			for (int i = 0; i < this.m_nFlakeCount; i++)
			{
				this.m_hFlakeArray[i].OnTransitionBegin(bFront, fPathOffsetX, this.m_fParallaxScaler);
			}
		}
		/// <summary>
		/// The scroll delta is scaled by this layer's parallax before each flake adds it to its x.
		/// </summary>
		public void Update(float fDeltaTime, float fDeltaScrollOffset)
		{
			if (this.m_bHidden)
			{
				return;
			}
			float fDeltaOffset = fDeltaScrollOffset * this.m_fParallaxScaler;
			for (int i = 0; i < this.m_nFlakeCount; i++)
			{
				this.m_hFlakeArray[i].Update(fDeltaTime, fDeltaOffset);
			}
		}
	}
	/// <summary>
	/// One batched snowflake: m_vPos is its logical position, and the drawn position adds a sine
	/// sway on top.
	/// </summary>
	public class SGSnowFlake
	{
		private const int NUMBER_OF_UV_SETUPS = 18;
		private const float SNOWFLAKE_VISUAL_SIZE = 32f;
		private const float SNOWFLAKE_FALLSPEED = -32f;
		private const float SNOWFLAKE_HORIZONTAL_MOVEMENT = 10f;
		private const float SNOWFLAKE_VERTICAL_FADEOUT_DISTANCE = 64f;
		public const int FLAKETYPE_SMALL = 0;
		public const int FLAKETYPE_MEDIUM = 1;
		public const int FLAKETYPE_LARGE = 2;
		public const int FLAKETYPE_MEGA = 3;
		public const int FLAKETYPE_COUNT = 4;
		/// <summary>
		/// UV setups per type; with m_nFirstUVSetup they select type 0 from setups 0 to 5, type 1
		/// from 6 to 13, type 2 from 14 and 15, type 3 from 16 and 17.
		/// </summary>
		private static readonly int[] TYPE_UV_SETUP_COUNT = new int[]
		{
			6,
			8,
			2,
			2
		};
		/// <summary>
		/// Multiplies the type's size factor to give its fall speed and sway strength.
		/// </summary>
		private static readonly float[] TYPE_MOVEMENT_SCALER = new float[]
		{
			0.75f,
			1f,
			3f,
			4f
		};
		/// <summary>
		/// Shared by all flakes and filled once, on the first flake constructed.
		/// </summary>
		private static Vector2[] l_hUVTilingArray = null;
		private static Vector2[] l_hUVOffsetArray = null;
		private static SGGameLogic GameLogic = null;
		private static SGGameUtils GameUtils = null;
		private bool m_bHidden;
		private int m_nType;
		private int m_nUVIndex;
		private int m_nFirstUVSetup;
		private float m_fMinX;
		private float m_fMaxX;
		private float m_fMinY;
		private float m_fMaxY;
		private float m_fSpawnHeight;
		private float m_fSpawnDelay;
		private float m_fPendulumTimer;
		private float m_fPingPongScaler;
		private float m_fTypeScaleFactor;
		private float m_fRotationSpeed;
		private float m_fCurrentRotation;
		private float m_fHorizontalMovement;
		private float m_fAlpha = 1f;
		private float m_fBaseAlpha = 1f;
		private float m_fTransitionScaleBoost;
		private Vector3 m_vPos = Vector3.zero;
		private Vector2 m_vTransitionDir = Vector2.zero;
		private SGGameUtils.SGGameObject m_hInst;
		public SGSnowFlake()
		{
		}
		public SGSnowFlake(int nBatchID, int nType, float fMinX, float fMaxX, float fMinY, float fMaxY, float fSpawnHeight)
		{
			if (SGGameLogic.SGSnowFlake.GameLogic == null)
			{
				SGGameLogic.SGSnowFlake.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (SGGameLogic.SGSnowFlake.GameUtils == null)
			{
				SGGameLogic.SGSnowFlake.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			// Filling these tables is guarded by the tiling array alone, so both arrays are
			// created together here.
			if (SGGameLogic.SGSnowFlake.l_hUVTilingArray == null)
			{
				SGGameLogic.SGSnowFlake.l_hUVTilingArray = new Vector2[18];
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray = new Vector2[18];
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[0] = new Vector2(0.015625f, 0.015625f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[1] = new Vector2(0.015625f, 0.015625f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[2] = new Vector2(0.015625f, 0.015625f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[3] = new Vector2(0.015625f, 0.015625f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[4] = new Vector2(0.015625f, 0.015625f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[5] = new Vector2(0.015625f, 0.015625f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[6] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[7] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[8] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[9] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[10] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[11] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[12] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[13] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[14] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[15] = new Vector2(0.03125f, 0.03125f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[16] = new Vector2(0.046875f, 0.046875f);
				SGGameLogic.SGSnowFlake.l_hUVTilingArray[17] = new Vector2(0.046875f, 0.046875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[0] = new Vector2(0.328125f, 0.953125f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[1] = new Vector2(0.34375f, 0.953125f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[2] = new Vector2(0.359375f, 0.953125f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[3] = new Vector2(0.375f, 0.953125f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[4] = new Vector2(0.390625f, 0.953125f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[5] = new Vector2(0.40625f, 0.953125f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[6] = new Vector2(0.328125f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[7] = new Vector2(0.359375f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[8] = new Vector2(0.390625f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[9] = new Vector2(0.03125f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[10] = new Vector2(0.0625f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[11] = new Vector2(0.09375f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[12] = new Vector2(0.125f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[13] = new Vector2(0.15625f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[14] = new Vector2(0f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[15] = new Vector2(0.1875f, 0.96875f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[16] = new Vector2(0.234375f, 0.953125f);
				SGGameLogic.SGSnowFlake.l_hUVOffsetArray[17] = new Vector2(0.28125f, 0.953125f);
			}
			this.m_nType = nType;
			this.m_fMinX = fMinX;
			this.m_fMaxX = fMaxX;
			this.m_fMinY = fMinY;
			this.m_fMaxY = fMaxY;
			this.m_fSpawnHeight = fSpawnHeight;
			// The first UV setup for the type; together with TYPE_UV_SETUP_COUNT it bounds the
			// random pick in Spawn.
			switch (this.m_nType)
			{
			case 0:
				this.m_nFirstUVSetup = 0;
				break;
			case 1:
				this.m_nFirstUVSetup = 6;
				break;
			case 2:
				this.m_nFirstUVSetup = 14;
				break;
			case 3:
				this.m_nFirstUVSetup = 16;
				break;
			}
			// Each flake owns one slot in the batch; its batch ID and index are used for every
			// later batch update.
			this.m_hInst = SGGameLogic.SGSnowFlake.GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(nBatchID, Vector3.zero, new Vector3(0f, 0f, 1f), Vector3.zero, false, false);
		}
		public void Spawn(float fX, float fY)
		{
			// The integer Range excludes its upper bound, so a medium flake picks from 6 to 13.
			this.m_nUVIndex = UnityEngine.Random.Range(this.m_nFirstUVSetup, this.m_nFirstUVSetup + SGGameLogic.SGSnowFlake.TYPE_UV_SETUP_COUNT[this.m_nType]);
			this.m_fSpawnDelay = 0f;
			this.m_fPingPongScaler = UnityEngine.Random.Range(1f, 2f);
			// Random sway phase between 0 and pi so flakes do not sway in step.
			this.m_fPendulumTimer = UnityEngine.Random.Range(0f, 3.14159274f);
			this.m_fBaseAlpha = UnityEngine.Random.Range(0.4f, 1f);
			this.m_fRotationSpeed = UnityEngine.Random.Range(60f, 100f);
			this.m_fHorizontalMovement = UnityEngine.Random.Range(-24f, 24f);
			if (UnityEngine.Random.value < 0.5f)
			{
				this.m_fRotationSpeed *= -1f;
			}
			this.m_vPos.x = fX;
			this.m_vPos.y = fY;
			this.m_hInst.hTransitionData.vPosition = this.m_vPos;
			this.m_vTransitionDir.x = 0f;
			this.m_vTransitionDir.y = 0f;
			this.m_fTransitionScaleBoost = 0f;
			switch (this.m_nType)
			{
			case 0:
				this.m_fTypeScaleFactor = 0.5f;
				break;
			case 1:
				this.m_fTypeScaleFactor = UnityEngine.Random.Range(0.5f, 1f);
				break;
			case 2:
				this.m_fTypeScaleFactor = UnityEngine.Random.Range(0.5f, 1f);
				break;
			case 3:
				this.m_fTypeScaleFactor = 1.5f;
				// Only mega flakes get a spawn delay, which is spent while they sit below the area
				// before respawning.
				this.m_fSpawnDelay = UnityEngine.Random.Range(0.5f, 3f);
				break;
			}
			// Horizontal drift uses the size factor before the movement scaler is applied further
			// down.
			this.m_fHorizontalMovement *= this.m_fTypeScaleFactor;
			this.m_hInst.hTransitionData.qRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-180f, 180f));
			// Visual size is 32 times the size factor, stored as both current and initial scale;
			// the initial value later bounds scale growth.
			this.m_hInst.hTransitionData.vScale.x = (this.m_hInst.vTransitionInitialScale.x = 32f * this.m_fTypeScaleFactor);
			this.m_hInst.hTransitionData.vScale.y = (this.m_hInst.vTransitionInitialScale.y = 32f * this.m_fTypeScaleFactor);
			// From here the factor means speed: a small flake has 0.5 times 0.75, giving 0.375; a
			// mega flake has 1.5 times 4, giving 6, so it falls at 192 units per second.
			this.m_fTypeScaleFactor *= SGGameLogic.SGSnowFlake.TYPE_MOVEMENT_SCALER[this.m_nType];
			this.ApplyFade(1f);
			SGGameLogic.SGSnowFlake.GameUtils.BatchHandler.UpdateBatchTransitionData(this.m_hInst.nBatchID, this.m_hInst.nBatchIndex, this.m_hInst.hTransitionData);
			SGGameLogic.SGSnowFlake.GameUtils.BatchHandler.UpdateBatchUVData(this.m_hInst.nBatchID, this.m_hInst.nBatchIndex, SGGameLogic.SGSnowFlake.l_hUVTilingArray[this.m_nUVIndex].x, SGGameLogic.SGSnowFlake.l_hUVTilingArray[this.m_nUVIndex].y, SGGameLogic.SGSnowFlake.l_hUVOffsetArray[this.m_nUVIndex].x, SGGameLogic.SGSnowFlake.l_hUVOffsetArray[this.m_nUVIndex].y);
		}
		/// <summary>
		/// Values below 0.1 hide the flake and clear its batch slot only once; values from 0.1 to 1
		/// are remapped to 0 to 1, so 0.55 gives 0.5.
		/// </summary>
		public void ApplyFade(float fValue)
		{
			if (fValue < 0.1f)
			{
				this.m_fAlpha = 0f;
				if (!this.m_bHidden)
				{
					SGGameLogic.SGSnowFlake.GameUtils.BatchHandler.InvalidateBatchData(this.m_hInst.nBatchID, this.m_hInst.nBatchIndex);
				}
				this.m_bHidden = true;
				return;
			}
			this.m_bHidden = false;
			this.m_fAlpha = Mathf.Clamp01((fValue - 0.1f) / 0.9f);
			// The shown alpha is the flake's random base alpha times the fade.
			SGGameLogic.SGSnowFlake.GameUtils.BatchHandler.UpdateBatchAlphaColor(this.m_hInst.nBatchID, this.m_hInst.nBatchIndex, this.m_fBaseAlpha * this.m_fAlpha);
		}
		/// <summary>
		/// Sets a burst velocity and scale change that Update applies and then decays to zero.
		/// </summary>
		public void OnTransitionBegin(bool bFront, float fPathOffsetX, float fParallaxScaler)
		{
			if (bFront)
			{
				// A front transition pushes the flake away from a point at the path offset x and
				// 192 units up, with x speed growing with distance from centre but at least a
				// quarter of 1024.
				this.m_vTransitionDir = this.m_vPos;
				this.m_vTransitionDir.x -= fPathOffsetX;
				this.m_vTransitionDir.y -= 192f;
				this.m_vTransitionDir.Normalize();
				// Example: a flake at (300, 0) with offset 0 and m_fMaxX 576 gets direction
				// (0.842, -0.539), then x about 449 and y about -69, before the type scaling.
				this.m_vTransitionDir.x *= Mathf.Max(Mathf.Abs(this.m_vPos.x) / this.m_fMaxX, 0.25f) * 1024f;
				this.m_vTransitionDir.y *= 128f;
				// The y component is capped at 0, so the burst never pushes a flake upward.
				this.m_vTransitionDir.y = Mathf.Min(this.m_vTransitionDir.y, 0f);
				switch (this.m_nType)
				{
				case 0:
					this.m_vTransitionDir *= 0.5f;
					this.m_fTransitionScaleBoost = 0.7f;
					break;
				case 1:
					this.m_vTransitionDir *= 0.8f;
					this.m_fTransitionScaleBoost = 1.4f;
					break;
				case 2:
					this.m_vTransitionDir *= 1.1f;
					this.m_fTransitionScaleBoost = 2.1f;
					break;
				}
			}
			else
			{
				// A back transition gives no push, only a negative scale boost, so flakes shrink
				// back toward their initial size.
				this.m_vTransitionDir.x = (this.m_vTransitionDir.y = 0f);
				switch (this.m_nType)
				{
				case 0:
					this.m_fTransitionScaleBoost = -0.5f;
					break;
				case 1:
					this.m_fTransitionScaleBoost = -1f;
					break;
				case 2:
					this.m_fTransitionScaleBoost = -1.5f;
					break;
				}
			}
			// Both effects are scaled by the layer's parallax, clamped to 0.4 to 1, so distant
			// layers react less.
			this.m_vTransitionDir *= Mathf.Clamp(fParallaxScaler, 0.4f, 1f);
			this.m_fTransitionScaleBoost *= Mathf.Clamp(fParallaxScaler, 0.4f, 1f);
		}
		public void Update(float fDeltaTime, float fDeltaOffset)
		{
			if (this.m_bHidden)
			{
				return;
			}
			// Transition velocity is applied before it decays in this same frame.
			this.m_vPos.x += this.m_vTransitionDir.x * fDeltaTime;
			this.m_vPos.y += this.m_vTransitionDir.y * fDeltaTime;
			float fScaleGrowth = this.m_fTransitionScaleBoost * fDeltaTime;
			this.m_hInst.hTransitionData.vScale.x = this.m_hInst.hTransitionData.vScale.x * (1f + fScaleGrowth);
			// Scale is clamped between the initial scale and 1.5 times it, and y is set equal to x
			// so the flake stays square.
			this.m_hInst.hTransitionData.vScale.y = (this.m_hInst.hTransitionData.vScale.x = Mathf.Clamp(this.m_hInst.hTransitionData.vScale.x, this.m_hInst.vTransitionInitialScale.x, this.m_hInst.vTransitionInitialScale.x * 1.5f));
			// Decays by dt times 1.5 per frame: at 60 frames per second that is 2.5 percent of the
			// remaining value each frame.
			this.m_vTransitionDir = Vector2.Lerp(this.m_vTransitionDir, Vector2.zero, Mathf.Clamp01(fDeltaTime * 1.5f));
			this.m_fTransitionScaleBoost = Mathf.Lerp(this.m_fTransitionScaleBoost, 0f, Mathf.Clamp01(fDeltaTime * 1.5f));
			this.m_vPos.x += fDeltaOffset;
			this.m_vPos.x += this.m_fHorizontalMovement * fDeltaTime;
			// Fall speed grows with current scale over initial scale, so a flake enlarged by a
			// transition falls up to 1.5 times faster.
			this.m_vPos.y += -32f * this.m_fTypeScaleFactor * (this.m_hInst.hTransitionData.vScale.x / this.m_hInst.vTransitionInitialScale.x) * fDeltaTime;
			// Only one out-of-area case is handled per frame, and the vertical one is checked
			// first.
			if (this.m_vPos.y < this.m_fMinY)
			{
				this.m_fSpawnDelay -= fDeltaTime;
				if (this.m_fSpawnDelay < 0f)
				{
					// Respawns in a band from m_fMaxY to 64 units above it, so new flakes enter
					// from above.
					this.Spawn(UnityEngine.Random.Range(this.m_fMinX, this.m_fMaxX), UnityEngine.Random.Range(this.m_fMaxY, this.m_fMaxY + this.m_fSpawnHeight));
				}
			}
			else if (this.m_vPos.x < this.m_fMinX)
			{
				if (!SGGameLogic.SGSnowFlake.GameLogic.IsRoomTransitionInProgress())
				{
					// Outside a transition, a flake that leaves one side wraps by the area width,
					// keeping its overshoot, but gets a new random height.
					this.Spawn(this.m_vPos.x + (this.m_fMaxX - this.m_fMinX), UnityEngine.Random.Range(this.m_fMinY, this.m_fMaxY));
				}
				else
				{
					// During a room transition, flakes that leave sideways respawn above the top
					// within 192 units instead of wrapping.
					this.Spawn(UnityEngine.Random.Range(this.m_fMinX, this.m_fMaxX), UnityEngine.Random.Range(this.m_fMaxY, this.m_fMaxY + 192f));
				}
			}
			else if (this.m_vPos.x > this.m_fMaxX)
			{
				if (!SGGameLogic.SGSnowFlake.GameLogic.IsRoomTransitionInProgress())
				{
					this.Spawn(this.m_vPos.x - (this.m_fMaxX - this.m_fMinX), UnityEngine.Random.Range(this.m_fMinY, this.m_fMaxY));
				}
				else
				{
					this.Spawn(UnityEngine.Random.Range(this.m_fMinX, this.m_fMaxX), UnityEngine.Random.Range(this.m_fMaxY, this.m_fMaxY + 192f));
				}
			}
			else
			{
				this.m_fPendulumTimer += fDeltaTime;
				float fPendulumSwing = Mathf.Sin(this.m_fPendulumTimer * this.m_fPingPongScaler);
				// Sway amplitude is 10 units times the speed factor capped at 1, so a small flake
				// sways by 3.75 and a mega flake by 10.
				this.m_hInst.hTransitionData.vPosition.x = this.m_vPos.x + fPendulumSwing * 10f * Mathf.Clamp01(this.m_fTypeScaleFactor);
				this.m_hInst.hTransitionData.vPosition.y = this.m_vPos.y;
				this.m_fCurrentRotation += this.m_fRotationSpeed * fDeltaTime;
				this.m_hInst.hTransitionData.qRotation = Quaternion.Euler(0f, 0f, this.m_fCurrentRotation);
				// Batch data is pushed only in this branch; a flake waiting below the area to
				// respawn keeps its last drawn position.
				SGGameLogic.SGSnowFlake.GameUtils.BatchHandler.UpdateBatchTransitionData(this.m_hInst.nBatchID, this.m_hInst.nBatchIndex, this.m_hInst.hTransitionData);
			}
			// Within 64 units above m_fMinY the flake fades out: at 32 units above it, the
			// fraction is 0.5 and the remapped alpha factor is about 0.44.
			if (this.m_vPos.y > this.m_fMinY && this.m_vPos.y - 64f < this.m_fMinY)
			{
				float fEdgeFraction = Mathf.Abs(this.m_fMinY - this.m_vPos.y) / 64f;
				SGGameLogic.SGSnowFlake.GameUtils.BatchHandler.UpdateBatchAlphaColor(this.m_hInst.nBatchID, this.m_hInst.nBatchIndex, this.m_fBaseAlpha * this.m_fAlpha * Mathf.Clamp01((fEdgeFraction - 0.1f) / 0.9f));
			}
		}
	}
	public partial class SGFogLayer
	{
		private bool m_bHidden;
		/// <summary>
		/// Starts at -1 until a layer index is assigned.
		/// </summary>
		private int m_nLayerIndex = -1;
		private float m_fCurrentAlpha;
		private float m_fParallaxScaler;
		private float m_fCurrentScrollOffsetX;
		private Material m_hFogMaterial;
		private SGGameUtils.SGGameObject m_hFogInst;
		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;
		/// <summary>
		/// Leaves every field at its default: not hidden, no material or instance, and layer index
		/// -1.
		/// </summary>
		public SGFogLayer()
		{
		}
	}
}
