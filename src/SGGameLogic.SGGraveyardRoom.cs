/*
 * Sets up and transitions the graveyard room. The constructor builds a room object under
 * "gameworld" with a tree layer and a graveyard layer. It then widens and moves two fence decals
 * on wider screens, makes the ground opaque and starts hidden. The transition hooks choose what
 * shows, and at what depth, when a path begins. They drive the color scaler of scene material 11
 * between 0.2 and 1.0 while moving between active rooms 19 and 20, and reset the depth to 0 when a
 * transition completes.
 */
using UnityEngine;



public partial class SGGameLogic : MonoBehaviour
{
	#region SGGraveyardRoom class definition
	public class SGGraveyardRoom : SGGameLogic.SGRoom
	{
		private SGGraveyardLayer m_hGraveyardLayer;
		private SGGraveyardTreeLayer m_hGraveyardTreeLayer;

		/// <summary>
		/// Device handle held on this class rather than on SGRoom; it is filled by the first room
		/// constructed.
		/// </summary>
		private static SGDeviceSpecific DeviceSpecific;
		

		/// <summary>
		/// Builds no objects.
		/// </summary>
		public SGGraveyardRoom()
		{
		}

		public SGGraveyardRoom(int nEnvType, int nBgndType, int nRoomIndex)
		{
			GameObject goGameWorld = GameObject.Find("gameworld");


			// The shared statics are looked up only while still null, so later rooms reuse the
			// first room's handles.
			if(SGGameLogic.SGRoom.GameLogic == null) SGGameLogic.SGRoom.GameLogic = (SGGameLogic) GameObject.Find("core").GetComponent("SGGameLogic");
			if(SGGameLogic.SGRoom.GameUtils == null) SGGameLogic.SGRoom.GameUtils = (SGGameUtils) GameObject.Find("core").GetComponent("SGGameUtils");
			if(DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific) GameObject.Find("device").GetComponent("SGDeviceSpecific");


			m_nEnvType = nEnvType;
			m_nBgndType = nBgndType;
			m_nRoomIndex = nRoomIndex;


			// Create layers
			m_nLayerCount = 2;
			// Slot 1, the graveyard layer, is the boundary layer.
			m_nBoundaryLayerIndex = 1;


			// Create room container
			m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(ENV_PREFIX_TABLE[m_nEnvType] + (m_nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[m_nEnvType] + 1).ToString("d2"));
			m_hRoomParent.hTransform.parent = goGameWorld.transform;

			// Create "layers"
			m_hLayerArray = new SGLayer[m_nLayerCount];
			// The tree layer takes slot 0 with layer index 2, and the graveyard layer takes slot 1
			// with index 3; the typed fields point at the same objects.
			m_hLayerArray[0] = m_hGraveyardTreeLayer = new SGGraveyardTreeLayer(m_nEnvType, m_nRoomIndex, 2, m_hRoomParent);
			m_hLayerArray[1] = m_hGraveyardLayer = new SGGraveyardLayer(m_nEnvType, m_nRoomIndex, 3, m_hRoomParent);

			// Adjust graveyard fence in width depending on screen aspect ratio
			float fScreenWidthScaler = Mathf.Max(((float) DeviceSpecific.GAMESCENE_WIDTH+64.0f)/1024.0f, 1.0f);
			float fXPosScaler = 1.0f + (fScreenWidthScaler-1.0f) * 0.65f;
			float fYPosScaler = 1.0f - (fScreenWidthScaler-1.0f);
			SGGameUtils.SGGameObject hGraveyardFence;

			hGraveyardFence = m_hLayerArray[1].GetLayerItem("layer30_fence01_decal");
			hGraveyardFence.hTransitionData.vScale.x *= fScreenWidthScaler;
			hGraveyardFence.hTransitionData.vScale.y *= fScreenWidthScaler;
			hGraveyardFence.hTransitionData.vPosition.x *= fXPosScaler;
			hGraveyardFence.hTransitionData.vPosition.y *= fYPosScaler;
			// Writing back into the initial scale and position makes the adjusted fence the
			// baseline for later transitions.
			hGraveyardFence.hTransform.localScale = hGraveyardFence.vTransitionInitialScale = hGraveyardFence.hTransitionData.vScale;
			hGraveyardFence.hTransform.localPosition = hGraveyardFence.vTransitionInitialPos = hGraveyardFence.hTransitionData.vPosition;

			hGraveyardFence = m_hLayerArray[1].GetLayerItem("layer30_fence02_decal");
			hGraveyardFence.hTransitionData.vScale.x *= fScreenWidthScaler;
			hGraveyardFence.hTransitionData.vScale.y *= fScreenWidthScaler;
			hGraveyardFence.hTransitionData.vPosition.x *= fXPosScaler;
			hGraveyardFence.hTransitionData.vPosition.y *= fYPosScaler;
			hGraveyardFence.hTransform.localScale = hGraveyardFence.vTransitionInitialScale = hGraveyardFence.hTransitionData.vScale;
			hGraveyardFence.hTransform.localPosition = hGraveyardFence.vTransitionInitialPos = hGraveyardFence.hTransitionData.vPosition;

			// Make graveyard ground opaque
			hGraveyardFence = m_hLayerArray[1].GetLayerItem("layer30_ground");
			// The fence variable is reused here for the ground item.
			SGGameLogic.SGRoom.GameLogic.SwitchToOpaqueMaterial(hGraveyardFence);


			// Turn off render of graveyard layer
			Hide();
		}

		/// <summary>
		/// The church accessors forward to the graveyard layer.
		/// </summary>
		public SGGameUtils.SGGameObject GetChurchInstance()
		{
			return m_hGraveyardLayer.GetChurchInstance();
		}

		public SGGameUtils.SGGameObject GetChurchLeftDoorInstance()
		{
			return m_hGraveyardLayer.GetChurchLeftDoorInstance();
		}

		public SGGameUtils.SGGameObject GetChurchRightDoorInstance()
		{
			return m_hGraveyardLayer.GetChurchRightDoorInstance();
		}

		public override void OnTransitionBegin(SGGameLogic.SGPath hPath)
		{
			// For this room's own path, or when the active room is 20, only path type 1 acts.
			// Otherwise the whole room is shown, scrolled, and posed at the t = 1 end state of the
			// matching back or front transition.
			if(hPath.GetRoomIndex() == m_nRoomIndex || SGGameLogic.SGRoom.GameLogic.GetActiveRoomIndex() == 20)
			{
				if(hPath.GetPathType() == 1)
				{
					if(SGGameLogic.SGRoom.GameLogic.GetActiveRoomIndex() == 20)
						m_hGraveyardLayer.Show();

					// Set front graveyard
					m_hRoomParent.hTransitionData.vPosition.z = 50.0f;
					m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;
				}
			}
			else
			{
				Show();
				// A destination x of 300 gives a scroll offset of -300.
				SetScrollOffsetX(-hPath.GetDestPath().GetPositionX());

				if(hPath.GetPathType() == 0)
				{
					// Show dirtboard elements
					UpdateDuringBackTransition(1.0f, hPath.GetDestPath());


					// Set behind graveyard
					m_hRoomParent.hTransitionData.vPosition.z = 50.0f;
					m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;


					// Show of color management
					SGGameLogic.SGRoom.GameLogic.SetSceneMaterialColorScaler(11, 0.2f);
				}
				else
				{
					// Show dirtboard elements
					UpdateDuringFrontTransition(1.0f, hPath.GetDestPath());
				}
			}
		}

		public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			switch(nPendingActiveRoomIndex)
			{
				// For 18, the whole room hides, and only when bHide is set.
				case 18: if(bHide) Hide(); break;
				case 19:
				{
					// 0.2 equals the end value of the back blackout and 1.0 below equals the end
					// of the front one, so completion leaves the scaler where the transition
					// stopped.
					SGGameLogic.SGRoom.GameLogic.SetSceneMaterialColorScaler(11, 0.2f);
					break;
				}
				case 20:
				{
					// Only the graveyard layer is hidden here, not the whole room.
					if(bHide)
						m_hGraveyardLayer.Hide(false);

					// Set alpha color scale to max
					SGGameLogic.SGRoom.GameLogic.SetSceneMaterialColorScaler(11, 1.0f);
					break;
				}
			}


			// Set default graveyard
			m_hRoomParent.hTransitionData.vPosition.z = 0.0f;
			// Runs after every case, and for indexes with no case, undoing the z of 50 set when
			// the transition began.
			m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;
		}

		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			// Transition graveyard (and dirtboard elements) to back
			base.UpdateDuringBackTransition(fTransitionValue, hPath);


			// Blackout color transition if going back from graveyard
			if(SGGameLogic.SGRoom.GameLogic.GetActiveRoomIndex() == 20 && hPath.GetDestPath().GetRoomIndex() == 19)
			{
				// Dims from 1.0 at t = 0 to 0.2 at t = 1, so t = 0.5 gives 0.6; Clamp01 keeps the
				// scaler in that range.
				float fColorScaler = 1.0f - Mathf.Clamp01(fTransitionValue) * 0.8f;
				SGGameLogic.SGRoom.GameLogic.SetSceneMaterialColorScaler(11, fColorScaler);
			}
		}

		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			// Transition graveyard (and dirtboard elements) to front
			base.UpdateDuringFrontTransition(fTransitionValue, hPath);


			// Blackout color transition if coming back to graveyard
			if(SGGameLogic.SGRoom.GameLogic.GetActiveRoomIndex() == 19 && hPath.GetDestPath().GetRoomIndex() == 20)
			{
				// Brightens from 0.2 to 1.0, the reverse of the back case; t = 0.5 gives 0.6.
				float fColorScaler = 0.2f + Mathf.Clamp01(fTransitionValue) * 0.8f;
				SGGameLogic.SGRoom.GameLogic.SetSceneMaterialColorScaler(11, fColorScaler);
			}
		}
	}
	#endregion
}
