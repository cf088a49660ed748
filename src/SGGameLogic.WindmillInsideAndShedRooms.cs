/*
 * Builds and animates three interior-scene rooms and their layers: a windmill interior, a shed in
 * the woods and a shed interior. Each room constructor fills the shared core-component caches if
 * they are still null, creates a named room parent under "gameworld", builds its layers and then
 * hides itself. The interior rooms keep a hidden flag, an in-progress flag, a transition value and
 * an ambient value, which their getters expose. Reset, Show and OnTransitionComplete set these
 * values to their end states, and UpdateDuringBackTransition recomputes them on each call and
 * fades two fog layers with them. Layers scale and fade their items until the transition midpoint
 * and turn every renderer off after it. The shed-in-woods room and its layers also drive color
 * correction, the background and a rising shed item when the destination is room 23.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGWindmillInside : SGGameLogic.SGRoom
	{
		/// <summary>
		/// GameLogic and GameUtils are static on SGRoom, so the first room built fills them and
		/// later rooms reuse them.
		/// </summary>
		public SGWindmillInside(int nEnvType, int nBgndType, int nRoomIndex)
		{
			if (SGGameLogic.SGRoom.GameLogic == null)
			{
				SGGameLogic.SGRoom.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (SGGameLogic.SGRoom.GameUtils == null)
			{
				SGGameLogic.SGRoom.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			GameObject hGameWorld = GameObject.Find("gameworld");
			this.m_nEnvType = nEnvType;
			this.m_nBgndType = nBgndType;
			this.m_nRoomIndex = nRoomIndex;
			this.m_nLayerCount = 5;
			this.m_nBoundaryLayerIndex = 0;
			// Turns the global room index into a per-environment position that forms the two-digit
			// name suffix; for example, an offset of 14 and a room index of 16 give 2, so the
			// suffix is "03".
			int nRoomPrefixMapIndex = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			this.m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[this.m_nEnvType] + (nRoomPrefixMapIndex + 1).ToString("d2"));
			this.m_hRoomParent.hTransform.parent = hGameWorld.transform;
			this.m_hLayerArray = new SGGameLogic.SGLayer[this.m_nLayerCount];
			for (int i = 0; i < this.m_nLayerCount; i++)
			{
				// Every slot holds an SGWindmillInsideLayer whose layer index equals the slot, 0
				// through 4.
				this.m_hLayerArray[i] = new SGGameLogic.SGWindmillInsideLayer(nEnvType, nRoomIndex, i, this.m_hRoomParent);
			}
			// The back layer's "layer0_bg" item is switched to an opaque material.
			SGGameUtils.SGGameObject hBackLayerItem = this.m_hLayerArray[0].GetLayerItem("layer0_bg");
			SGGameLogic.SGRoom.GameLogic.SwitchToOpaqueMaterial(hBackLayerItem);
			// Later loops are hard-coded to two iterations, so this array must keep exactly two
			// fog layers.
			this.m_hWindmillInsideFogArray = new SGGameLogic.SGCustomFogLayer[2];
			// The two fog layers share a resource name and differ only in the sign of their first
			// two arguments.
			this.m_hWindmillInsideFogArray[0] = new SGGameLogic.SGCustomFogLayer(this.m_hRoomParent.hGameObject, "windmillinsidefog", 0.5f, 0.5f, -70f, -35f, 1f, 1f, Color.white, false);
			this.m_hWindmillInsideFogArray[1] = new SGGameLogic.SGCustomFogLayer(this.m_hRoomParent.hGameObject, "windmillinsidefog", -0.5f, -0.5f, -70f, -35f, 1f, 1f, Color.white, false);
			// The room starts hidden; Show makes it visible.
			base.Hide();
		}

		/// <summary>
		/// Sets the state to its end values without touching the fog: a hidden room reports 0 for
		/// both values and a visible room reports 1.
		/// </summary>
		public override void Reset(bool bHidden)
		{
			this.m_bWindmillInsideHidden = bHidden;
			this.m_bWindmillInsideTransitionInProgress = false;
			this.m_fWindmillInsideTransitionValue = ((!bHidden) ? 1f : 0f);
			this.m_fWindmillInsideTransitionAmbientColor = ((!bHidden) ? 1f : 0f);
		}

		public override void Show()
		{
			base.Show();
			// The hidden flag comes from whether room 16 is the active room, not from the base
			// Show; the fogs are faded fully in only in that case.
			this.m_bWindmillInsideHidden = (SGGameLogic.SGRoom.GameLogic.GetActiveRoomIndex() != 16);
			for (int i = 0; i < 2; i++)
			{
				this.m_hWindmillInsideFogArray[i].ApplyFade((!this.m_bWindmillInsideHidden) ? 1f : 0f);
			}
		}

		public bool IsWindmillInsideHidden()
		{
			return this.m_bWindmillInsideHidden;
		}

		public bool IsWindmillInsideTransitionInProgress()
		{
			return this.m_bWindmillInsideTransitionInProgress;
		}

		public float GetWindmillInsideTransitionValue()
		{
			return this.m_fWindmillInsideTransitionValue;
		}

		public float GetWindmillInsideTransitionAmbientColor()
		{
			return this.m_fWindmillInsideTransitionAmbientColor;
		}

		/// <summary>
		/// Snaps the state to its final values and clears the in-progress flag, so the getters stop
		/// reporting a transition.
		/// </summary>
		public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);
			this.m_bWindmillInsideHidden = bHide;
			this.m_bWindmillInsideTransitionInProgress = false;
			this.m_fWindmillInsideTransitionValue = ((!bHide) ? 1f : 0f);
			this.m_fWindmillInsideTransitionAmbientColor = ((!bHide) ? 1f : 0f);
			for (int i = 0; i < 2; i++)
			{
				this.m_hWindmillInsideFogArray[i].ApplyFade((!bHide) ? 1f : 0f);
			}
		}

		/// <summary>
		/// Worked values: t=0.3 gives hidden=false, value=0.4 and ambient=clamp01(0.2/0.2)=1; t=0.4
		/// gives value=0.2 and ambient=0.5; t=0.6 gives hidden=true with both values 0.
		/// </summary>
		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			this.m_bWindmillInsideTransitionInProgress = true;
			// Strict comparison: at exactly 0.5 the room still counts as visible, but the ambient
			// value computed below is already 0.
			this.m_bWindmillInsideHidden = (fTransitionValue > 0.5f);
			// Falls linearly from 1 at t=0 to 0 at t=0.5 and stays 0 beyond that, because clamp01
			// floors the negative difference.
			this.m_fWindmillInsideTransitionValue = Mathf.Clamp01(0.5f - fTransitionValue) * 2f;
			if (this.m_bWindmillInsideHidden)
			{
				this.m_fWindmillInsideTransitionAmbientColor = 0f;
			}
			else
			{
				// The ambient value stays 1 until t=0.3 and reaches 0 at t=0.5, so the fog fades
				// over the last fifth before the midpoint.
				this.m_fWindmillInsideTransitionAmbientColor = Mathf.Clamp01((0.5f - fTransitionValue) / 0.2f);
			}
			for (int i = 0; i < 2; i++)
			{
				this.m_hWindmillInsideFogArray[i].ApplyFade(this.m_fWindmillInsideTransitionAmbientColor);
			}
			// Each layer receives the raw transition value and applies its own scale and fade.
			for (int j = 0; j < this.m_nLayerCount; j++)
			{
				this.m_hLayerArray[j].UpdateDuringBackTransition(fTransitionValue, hPath);
			}
		}
	}

	public class SGWindmillInsideLayer : SGGameLogic.SGLayer
	{
		/// <summary>
		/// Sets how far the layer shrinks during a back transition; layer 0 with factor 0.3 reaches
		/// scale 1-0.5*0.3=0.85 at the midpoint.
		/// </summary>
		private float m_fTransitionScaleFactor;

		/// <summary>
		/// Does no setup: the parent objects, the items and the static caches stay as they are.
		/// </summary>
		public SGWindmillInsideLayer()
		{
		}

		/// <summary>
		/// Builds a "layerN" parent under the room parent and a "holder" child that receives every
		/// item, so the layer can be scaled and positioned as one.
		/// </summary>
		public SGWindmillInsideLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
		{
			if (SGGameLogic.SGLayer.GameUtils == null)
			{
				SGGameLogic.SGLayer.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if (SGGameLogic.SGLayer.GameLogic == null)
			{
				SGGameLogic.SGLayer.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (SGGameLogic.SGLayer.DeviceSpecific == null)
			{
				SGGameLogic.SGLayer.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
			this.m_nLayerIndex = nLayerIndex;
			this.m_hLayerParent = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("layer" + this.m_nLayerIndex.ToString());
			this.m_hLayerParent.hTransform.parent = hParent.hTransform;
			this.m_hLayerHolder = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("holder");
			this.m_hLayerHolder.hTransform.parent = this.m_hLayerParent.hTransform;
			float fLayerDepth = 0f;
			// An index outside 0 to 4 leaves the depth at 0 and the scale factor at 0, so that
			// layer would never shrink.
			switch (nLayerIndex)
			{
			case 0:
				fLayerDepth = 50f;
				this.m_fTransitionScaleFactor = 0.3f;
				break;
			case 1:
				fLayerDepth = -10f;
				this.m_fTransitionScaleFactor = 0.4f;
				break;
			case 2:
				fLayerDepth = -20f;
				this.m_fTransitionScaleFactor = 0.5f;
				break;
			case 3:
				fLayerDepth = -40f;
				this.m_fTransitionScaleFactor = 0.6f;
				break;
			case 4:
				fLayerDepth = -50f;
				this.m_fTransitionScaleFactor = 0.46f;
				break;
			}
			// The depth is written to both the initial position and the transition data, so
			// transition code can start again from the initial value.
			this.m_hLayerParent.vTransitionInitialPos.z = (this.m_hLayerParent.hTransitionData.vPosition.z = fLayerDepth);
			this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
			int nRoomPrefixMapIndex = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			// Loads the items from the room's mesh collection, named "room_" plus the prefix and
			// suffix, passing the layer parent's name as the second argument.
			this.m_hLayerItemArray = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_" + SGGameLogic.ENV_PREFIX_TABLE[nEnvType] + (nRoomPrefixMapIndex + 1).ToString("d2"), this.m_hLayerParent.hGameObject.name, ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX);
			// With no items the count is 0 and both boundaries are 0; the flags array is not
			// created, and every item loop then runs zero times.
			if (this.m_hLayerItemArray == null)
			{
				this.m_nLayerItemCount = 0;
				this.m_fLayerLeftBoundaryX = 0f;
				this.m_fLayerRightBoundaryX = 0f;
			}
			else
			{
				// Sentinel extremes make sure the first item's bounds replace them in the boundary
				// loop.
				this.m_fLayerLeftBoundaryX = 999999f;
				this.m_fLayerRightBoundaryX = -999999f;
				this.m_nLayerItemCount = this.m_hLayerItemArray.Length;
				this.m_hLayerItemFlags = new int[this.m_nLayerItemCount];
				for (int i = 0; i < this.m_nLayerItemCount; i++)
				{
					float fItemDepth = 0f;
					this.m_hLayerItemFlags[i] = 0;
					// An item whose name contains "gear" gets flag 16 and turns on continuous
					// rotation for the whole layer, which ApplyItemContinuousRotation then uses on
					// each update.
					if (this.m_hLayerItemArray[i].hGameObject.name.Contains("gear"))
					{
						this.m_hLayerItemFlags[i] |= 16;
						this.m_bItemContinuousRotation = true;
					}
					this.m_hLayerItemArray[i].hTransform.parent = this.m_hLayerHolder.hTransform;
					// Items sit at z=0 inside the holder, so their depth comes only from the layer
					// parent.
					this.m_hLayerItemArray[i].vTransitionInitialPos.z = (this.m_hLayerItemArray[i].hTransitionData.vPosition.z = fItemDepth);
					this.m_hLayerItemArray[i].hTransform.localPosition = this.m_hLayerItemArray[i].hTransitionData.vPosition;
				}
			}
			// The boundaries are the extreme item edges; for example, an item at x=10 with min
			// bounds -5 pulls the left boundary to 5 unless another item reaches further left.
			for (int j = 0; j < this.m_nLayerItemCount; j++)
			{
				this.m_fLayerLeftBoundaryX = Mathf.Min(this.m_fLayerLeftBoundaryX, this.m_hLayerItemArray[j].hTransitionData.vPosition.x + this.m_hLayerItemArray[j].vMinBounds.x);
				this.m_fLayerRightBoundaryX = Mathf.Max(this.m_fLayerRightBoundaryX, this.m_hLayerItemArray[j].hTransitionData.vPosition.x + this.m_hLayerItemArray[j].vMaxBounds.x);
			}
		}

		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			// A hidden layer returns before anything else, including the gear rotation.
			if (this.m_bHidden)
			{
				return;
			}
			if (fTransitionValue <= 0.5f)
			{
				// Worked example: factor 0.4 at t=0.25 gives scale 1-0.1=0.9 on x and y; z is left
				// untouched.
				this.m_hLayerParent.hTransitionData.vScale.x = (this.m_hLayerParent.hTransitionData.vScale.y = 1f - fTransitionValue * this.m_fTransitionScaleFactor);
				this.m_hLayerParent.hTransform.localScale = this.m_hLayerParent.hTransitionData.vScale;
				this.ApplyTransitionCulling(hPath);
				// The fade is 1 up to t=0.3, 0.5 at t=0.4 and 0 at t=0.5.
				float fItemFade = Mathf.Clamp01((0.5f - fTransitionValue) / 0.2f);
				for (int i = 0; i < this.m_nLayerItemCount; i++)
				{
					// Flag 8 marks items already tinted, so an item that culling has just hidden
					// still gets its color updated instead of keeping an older fade value.
					if (this.m_hLayerItemArray[i].hRenderer.enabled || (this.m_hLayerItemFlags[i] & 8) != 0)
					{
						SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hLayerItemArray[i], fItemFade);
						this.m_hLayerItemFlags[i] |= 8;
					}
				}
			}
			else
			{
				// Past the midpoint every renderer is turned off and no culling runs; this frame
				// is recorded as the last culling frame.
				for (int j = 0; j < this.m_nLayerItemCount; j++)
				{
					this.m_hLayerItemArray[j].hRenderer.enabled = false;
				}
				this.m_nAppliedCullingFrameIndex = Time.frameCount;
			}
			this.ApplyItemContinuousRotation();
		}

		/// <summary>
		/// Left empty, so a front transition does not move, scale or fade this layer.
		/// </summary>
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
		}
	}

	public class SGShedInWoodsRoom : SGGameLogic.SGRoom
	{
		public SGShedInWoodsRoom()
		{
		}

		/// <summary>
		/// The four slots hold layer indices 2 to 5, so the boundary slot 1 is layer 3 and the
		/// foreground slot 3 is layer 5.
		/// </summary>
		public SGShedInWoodsRoom(int nEnvType, int nBgndType, int nRoomIndex)
		{
			if (SGGameLogic.SGRoom.GameLogic == null)
			{
				SGGameLogic.SGRoom.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (SGGameLogic.SGRoom.GameUtils == null)
			{
				SGGameLogic.SGRoom.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			GameObject hGameWorld = GameObject.Find("gameworld");
			this.m_nEnvType = nEnvType;
			this.m_nBgndType = nBgndType;
			this.m_nRoomIndex = nRoomIndex;
			this.m_nLayerCount = 4;
			this.m_nBoundaryLayerIndex = 1;
			this.m_nForegroundLayerIndex = 3;
			int nRoomPrefixMapIndex = this.m_nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[this.m_nEnvType];
			this.m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[this.m_nEnvType] + (nRoomPrefixMapIndex + 1).ToString("d2"));
			this.m_hRoomParent.hTransform.parent = hGameWorld.transform;
			this.m_hLayerArray = new SGGameLogic.SGLayer[this.m_nLayerCount];
			this.m_hLayerArray[0] = new SGGameLogic.SGShedInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 2, this.m_hRoomParent);
			this.m_hLayerArray[1] = new SGGameLogic.SGShedInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 3, this.m_hRoomParent);
			this.m_hLayerArray[2] = new SGGameLogic.SGShedInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 4, this.m_hRoomParent);
			this.m_hLayerArray[3] = new SGGameLogic.SGShedInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 5, this.m_hRoomParent);
			base.Hide();
		}

		/// <summary>
		/// Slot 1 holds layer index 3, the only layer whose constructor looks up the shed item.
		/// </summary>
		public SGGameUtils.SGGameObject GetShedInstance()
		{
			return ((SGGameLogic.SGShedInWoodsLayer)this.m_hLayerArray[1]).GetShedInstance();
		}

		/// <summary>
		/// A pending room of 3 restores full color correction and background offset -40 with scale
		/// 1.2; a pending room of 23 sets color correction to 0; any other room changes neither.
		/// </summary>
		public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);
			if (nPendingActiveRoomIndex == 3)
			{
				SGGameLogic.SGRoom.GameLogic.ApplyColorCorrectionFade(1f);
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndOffsetY(0, -40f);
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndScaleFactor(0, 1.2f);
			}
			else if (nPendingActiveRoomIndex == 23)
			{
				SGGameLogic.SGRoom.GameLogic.ApplyColorCorrectionFade(0f);
			}
		}

		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			base.UpdateDuringFrontTransition(fTransitionValue, hPath);
			// The destination counts as room 23 if either the path's destination or the game
			// logic's transition destination is room 23.
			bool bToRoom23 = hPath.GetDestPath().GetRoomIndex() == 23 || SGGameLogic.SGRoom.GameLogic.GetTransitionDestRoomIndex() == 23;
			// Worked values: t=0 gives fade 1, offset -40 and scale 1.2, which match what
			// completing into room 3 sets; t=0.25 gives 0.5, -72 and 1.325; as t nears 0.5 the
			// fade approaches the 0 set on completing into room 23.
			if (bToRoom23 && fTransitionValue < 0.5f)
			{
				SGGameLogic.SGRoom.GameLogic.ApplyColorCorrectionFade(1f - fTransitionValue * 2f);
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndOffsetY(0, -40f + fTransitionValue * -128f);
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndScaleFactor(0, 1.2f + fTransitionValue * 0.5f);
			}
		}
	}

	public class SGShedInWoodsLayer : SGGameLogic.SGLayer
	{
		/// <summary>
		/// This is set only for layer index 3 and stays null for the other layers.
		/// </summary>
		private SGGameUtils.SGGameObject m_hShedInst;

		public SGShedInWoodsLayer()
		{
		}

		/// <summary>
		/// The base constructor builds the layer and its items; this constructor then only looks up
		/// the shed decal.
		/// </summary>
		public SGShedInWoodsLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
			: base(nEnvType, nRoomIndex, nLayerIndex, hParent)
		{
			if (this.m_nLayerIndex == 3)
			{
				this.m_hShedInst = base.GetLayerItem("layer3_shed03_decal");
			}
		}

		public SGGameUtils.SGGameObject GetShedInstance()
		{
			return this.m_hShedInst;
		}

		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			// For any destination other than room 23 the layer keeps the base front-transition
			// behaviour.
			bool bToRoom23 = hPath.GetDestPath().GetRoomIndex() == 23 || SGGameLogic.SGLayer.GameLogic.GetTransitionDestRoomIndex() == 23;
			if (!bToRoom23)
			{
				base.UpdateDuringFrontTransition(fTransitionValue, hPath);
				return;
			}
			if (this.m_bHidden)
			{
				return;
			}
			if (fTransitionValue < 0.5f)
			{
				// The layer rises by t times the path's ground offset and grows to scale 1+2t, so
				// at t=0.25 the scale is 1.5.
				this.m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * hPath.GetFrontTransitionGroundOffsetY();
				this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
				this.m_hLayerParent.hTransitionData.vScale.x = (this.m_hLayerParent.hTransitionData.vScale.y = 1f + fTransitionValue * 2f);
				this.m_hLayerParent.hTransform.localScale = this.m_hLayerParent.hTransitionData.vScale;
				this.ApplyTransitionCulling(hPath);
				// The fade runs from 1 at t=0 to 0 at t=0.3; t=0.15 gives 0.5.
				float fItemFade = 1f - Mathf.Clamp01(fTransitionValue / 0.3f);
				for (int i = 0; i < this.m_nLayerItemCount; i++)
				{
					if (this.m_hLayerItemArray[i].hRenderer.enabled || (this.m_hLayerItemFlags[i] & 8) != 0)
					{
						SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hLayerItemArray[i], fItemFade);
						this.m_hLayerItemFlags[i] |= 8;
					}
				}
				if (this.m_nLayerIndex == 3)
				{
					// The shed stays put until t=0.25 and then rises 220 units per unit of t;
					// t=0.45 puts it 44 above its initial y.
					float fShedOffsetY = Mathf.Max(fTransitionValue - 0.25f, 0f) * 220f;
					// The shed's position is rebuilt from its initial y on each call, so the
					// offsets do not build up across frames.
					this.m_hShedInst.hTransitionData.vPosition.y = this.m_hShedInst.vTransitionInitialPos.y + fShedOffsetY;
					this.m_hShedInst.hTransform.localPosition = this.m_hShedInst.hTransitionData.vPosition;
				}
			}
			else
			{
				// Past the midpoint every item renderer is turned off for the rest of the front
				// transition.
				for (int j = 0; j < this.m_nLayerItemCount; j++)
				{
					this.m_hLayerItemArray[j].hRenderer.enabled = false;
				}
				this.m_nAppliedCullingFrameIndex = Time.frameCount;
			}
			this.ApplyItemContinuousRotation();
		}
	}

	public class SGShedInside : SGGameLogic.SGRoom
	{
		private const int SHEDINSIDE_FOG_TOTALCOUNT = 2;

		/// <summary>
		/// The room counts as hidden until Reset, Show or a transition changes the flag.
		/// </summary>
		private bool m_bShedInsideRoomHidden = true;

		private bool m_bShedInsideTransitionInProgress;

		private float m_fShedInsideTransitionValue;

		private float m_fShedInsideTransitionAmbientColor;

		private SGGameLogic.SGCustomFogLayer[] m_hShedInsideFogArray;

		public SGShedInside()
		{
		}

		/// <summary>
		/// Builds two SGShedInsideLayer layers with indices 0 and 1 and switches the "layer0_shed"
		/// item to an opaque material.
		/// </summary>
		public SGShedInside(int nEnvType, int nBgndType, int nRoomIndex)
		{
			if (SGGameLogic.SGRoom.GameLogic == null)
			{
				SGGameLogic.SGRoom.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (SGGameLogic.SGRoom.GameUtils == null)
			{
				SGGameLogic.SGRoom.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			GameObject hGameWorld = GameObject.Find("gameworld");
			this.m_nEnvType = nEnvType;
			this.m_nBgndType = nBgndType;
			this.m_nRoomIndex = nRoomIndex;
			this.m_nLayerCount = 2;
			this.m_nBoundaryLayerIndex = 0;
			int nRoomPrefixMapIndex = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			this.m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[this.m_nEnvType] + (nRoomPrefixMapIndex + 1).ToString("d2"));
			this.m_hRoomParent.hTransform.parent = hGameWorld.transform;
			this.m_hLayerArray = new SGGameLogic.SGLayer[this.m_nLayerCount];
			for (int i = 0; i < this.m_nLayerCount; i++)
			{
				this.m_hLayerArray[i] = new SGGameLogic.SGShedInsideLayer(nEnvType, nRoomIndex, i, this.m_hRoomParent);
			}
			SGGameUtils.SGGameObject hShedLayerItem = this.m_hLayerArray[0].GetLayerItem("layer0_shed");
			SGGameLogic.SGRoom.GameLogic.SwitchToOpaqueMaterial(hShedLayerItem);
			this.m_hShedInsideFogArray = new SGGameLogic.SGCustomFogLayer[2];
			// Both fog layers share a resource name; they are faded together, index 0 and index 1,
			// by every loop below.
			this.m_hShedInsideFogArray[0] = new SGGameLogic.SGCustomFogLayer(this.m_hRoomParent.hGameObject, "shedinsidefog", 0.5f, 0.5f, -70f, -170f, 1f, 0.3f, Color.white, false);
			this.m_hShedInsideFogArray[1] = new SGGameLogic.SGCustomFogLayer(this.m_hRoomParent.hGameObject, "shedinsidefog", -0.5f, -0.5f, -70f, 80f, 1f, 0.3f, Color.white, false);
			base.Hide();
		}

		public override void Reset(bool bHidden)
		{
			this.m_bShedInsideRoomHidden = bHidden;
			this.m_bShedInsideTransitionInProgress = false;
			this.m_fShedInsideTransitionValue = ((!bHidden) ? 1f : 0f);
			this.m_fShedInsideTransitionAmbientColor = ((!bHidden) ? 1f : 0f);
		}

		public override void Show()
		{
			base.Show();
			// The room counts as visible only while room 23 is active, and the fogs are faded to
			// match.
			this.m_bShedInsideRoomHidden = (SGGameLogic.SGRoom.GameLogic.GetActiveRoomIndex() != 23);
			for (int i = 0; i < 2; i++)
			{
				this.m_hShedInsideFogArray[i].ApplyFade((!this.m_bShedInsideRoomHidden) ? 1f : 0f);
			}
		}

		public bool IsShedInsideRoomHidden()
		{
			return this.m_bShedInsideRoomHidden;
		}

		public bool IsShedInsideTransitionInProgress()
		{
			return this.m_bShedInsideTransitionInProgress;
		}

		public float GetShedInsideTransitionValue()
		{
			return this.m_fShedInsideTransitionValue;
		}

		public float GetShedInsideTransitionAmbientColor()
		{
			return this.m_fShedInsideTransitionAmbientColor;
		}

		public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);
			this.m_bShedInsideRoomHidden = bHide;
			this.m_bShedInsideTransitionInProgress = false;
			this.m_fShedInsideTransitionValue = ((!bHide) ? 1f : 0f);
			this.m_fShedInsideTransitionAmbientColor = ((!bHide) ? 1f : 0f);
			for (int i = 0; i < 2; i++)
			{
				this.m_hShedInsideFogArray[i].ApplyFade((!bHide) ? 1f : 0f);
			}
		}

		/// <summary>
		/// Runs the base update first, then recomputes the shed state.
		/// </summary>
		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			base.UpdateDuringBackTransition(fTransitionValue, hPath);
			this.m_bShedInsideTransitionInProgress = true;
			// Inclusive comparison: the room counts as hidden at exactly t=0.5.
			this.m_bShedInsideRoomHidden = (fTransitionValue >= 0.5f);
			this.m_fShedInsideTransitionValue = Mathf.Clamp01(0.5f - fTransitionValue) * 2f;
			// No special case is needed past the midpoint, because clamp01 already gives 0 for any
			// t of 0.5 or more.
			this.m_fShedInsideTransitionAmbientColor = Mathf.Clamp01((0.5f - fTransitionValue) / 0.2f);
			for (int i = 0; i < 2; i++)
			{
				this.m_hShedInsideFogArray[i].ApplyFade(this.m_fShedInsideTransitionAmbientColor);
			}
			if (this.m_bShedInsideRoomHidden)
			{
				// Past the midpoint color correction 1 ramps from 0 at t=0.5 to 1 at t=1; t=0.75
				// gives 0.5.
				SGGameLogic.SGRoom.GameLogic.SetColorCorrection(1, Mathf.Clamp01((fTransitionValue - 0.5f) / 0.5f));
			}
		}
	}

	public class SGShedInsideLayer : SGGameLogic.SGLayer
	{
		/// <summary>
		/// Layer 0 shrinks to 1-0.5*0.2=0.9 by the midpoint and layer 1 to 0.95.
		/// </summary>
		private float m_fTransitionScaleFactor;

		public SGShedInsideLayer()
		{
		}

		public SGShedInsideLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
		{
			if (SGGameLogic.SGLayer.GameUtils == null)
			{
				SGGameLogic.SGLayer.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if (SGGameLogic.SGLayer.GameLogic == null)
			{
				SGGameLogic.SGLayer.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (SGGameLogic.SGLayer.DeviceSpecific == null)
			{
				SGGameLogic.SGLayer.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
			this.m_nLayerIndex = nLayerIndex;
			this.m_hLayerParent = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("layer" + this.m_nLayerIndex.ToString());
			this.m_hLayerParent.hTransform.parent = hParent.hTransform;
			this.m_hLayerHolder = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("holder");
			this.m_hLayerHolder.hTransform.parent = this.m_hLayerParent.hTransform;
			float fLayerDepth = 0f;
			// Layer 0 sits at depth 100 and layer 1 at depth 60; any other index keeps depth 0 and
			// factor 0.
			switch (nLayerIndex)
			{
			case 0:
				fLayerDepth = 100f;
				this.m_fTransitionScaleFactor = 0.2f;
				break;
			case 1:
				fLayerDepth = 60f;
				this.m_fTransitionScaleFactor = 0.1f;
				break;
			}
			this.m_hLayerParent.vTransitionInitialPos.z = (this.m_hLayerParent.hTransitionData.vPosition.z = fLayerDepth);
			this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
			int nRoomPrefixMapIndex = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			this.m_hLayerItemArray = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_" + SGGameLogic.ENV_PREFIX_TABLE[nEnvType] + (nRoomPrefixMapIndex + 1).ToString("d2"), this.m_hLayerParent.hGameObject.name, ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX);
			if (this.m_hLayerItemArray == null)
			{
				this.m_nLayerItemCount = 0;
				this.m_fLayerLeftBoundaryX = 0f;
				this.m_fLayerRightBoundaryX = 0f;
			}
			else
			{
				this.m_fLayerLeftBoundaryX = 999999f;
				this.m_fLayerRightBoundaryX = -999999f;
				this.m_nLayerItemCount = this.m_hLayerItemArray.Length;
				this.m_hLayerItemFlags = new int[this.m_nLayerItemCount];
				for (int i = 0; i < this.m_nLayerItemCount; i++)
				{
					float fItemDepth = 0f;
					this.m_hLayerItemFlags[i] = 0;
					this.m_hLayerItemArray[i].hTransform.parent = this.m_hLayerHolder.hTransform;
					this.m_hLayerItemArray[i].vTransitionInitialPos.z = (this.m_hLayerItemArray[i].hTransitionData.vPosition.z = fItemDepth);
					this.m_hLayerItemArray[i].hTransform.localPosition = this.m_hLayerItemArray[i].hTransitionData.vPosition;
				}
			}
			for (int j = 0; j < this.m_nLayerItemCount; j++)
			{
				this.m_fLayerLeftBoundaryX = Mathf.Min(this.m_fLayerLeftBoundaryX, this.m_hLayerItemArray[j].hTransitionData.vPosition.x + this.m_hLayerItemArray[j].vMinBounds.x);
				this.m_fLayerRightBoundaryX = Mathf.Max(this.m_fLayerRightBoundaryX, this.m_hLayerItemArray[j].hTransitionData.vPosition.x + this.m_hLayerItemArray[j].vMaxBounds.x);
			}
		}

		/// <summary>
		/// Uses the same scale, fade and cull steps as the windmill layer, and layer 1 also slides
		/// its items sideways.
		/// </summary>
		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			if (this.m_bHidden)
			{
				return;
			}
			if (fTransitionValue <= 0.5f)
			{
				this.m_hLayerParent.hTransitionData.vScale.x = (this.m_hLayerParent.hTransitionData.vScale.y = 1f - fTransitionValue * this.m_fTransitionScaleFactor);
				this.m_hLayerParent.hTransform.localScale = this.m_hLayerParent.hTransitionData.vScale;
				this.ApplyTransitionCulling(hPath);
				float fItemFade = Mathf.Clamp01((0.5f - fTransitionValue) / 0.2f);
				// The slide offset is 40 at t=0 and 0 at t=0.5, so layer 1's items start 40 units
				// outward and close in to their initial x by the midpoint.
				float fSlideOffsetX = (0.5f - fTransitionValue) * 80f;
				for (int i = 0; i < this.m_nLayerItemCount; i++)
				{
					if (this.m_nLayerIndex == 1)
					{
						// x is reset from the initial position before the offset is added, so the
						// slide does not build up across frames.
						this.m_hLayerItemArray[i].hTransitionData.vPosition.x = this.m_hLayerItemArray[i].vTransitionInitialPos.x;
						// Mathf.Sign returns 1 for 0, so an item at x=0 slides toward positive x.
						this.m_hLayerItemArray[i].hTransitionData.vPosition.x += Mathf.Sign(this.m_hLayerItemArray[i].vTransitionInitialPos.x) * fSlideOffsetX;
						this.m_hLayerItemArray[i].hTransform.localPosition = this.m_hLayerItemArray[i].hTransitionData.vPosition;
					}
					if (this.m_hLayerItemArray[i].hRenderer.enabled || (this.m_hLayerItemFlags[i] & 8) != 0)
					{
						SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hLayerItemArray[i], fItemFade);
						this.m_hLayerItemFlags[i] |= 8;
					}
				}
			}
			else
			{
				// Past the midpoint the renderers are only turned off; item positions keep the
				// last slide offset applied.
				for (int j = 0; j < this.m_nLayerItemCount; j++)
				{
					this.m_hLayerItemArray[j].hRenderer.enabled = false;
				}
				this.m_nAppliedCullingFrameIndex = Time.frameCount;
			}
			this.ApplyItemContinuousRotation();
		}

		/// <summary>
		/// Left empty, so front transitions leave the shed-interior layers unchanged.
		/// </summary>
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
		}
	}

	public partial class SGCellarInWoodsRoom : SGGameLogic.SGRoom
	{
		/// <summary>
		/// Does no setup: no room parent, no layers and no Hide call.
		/// </summary>
		public SGCellarInWoodsRoom()
		{
		}
	}
}
