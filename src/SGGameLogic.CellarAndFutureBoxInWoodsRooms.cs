/*
 * Builds and animates four scene rooms and their layer sets: a cellar reached from the woods, the
 * cellar's inside, a cellar cave, and a future box in the woods. Each room constructor lazily
 * caches the shared GameLogic and GameUtils components from the "core" object and creates a root
 * object under "gameworld", named from the environment prefix and two-digit room number. It then
 * builds four layers and hides itself. While a transition runs, the rooms drive vignette, colour
 * correction, background offset and scale, and audio category 102 from the transition value. Their
 * layers override movement, scaling, vertex-colour fading and culling. SGCellarInside also keeps
 * hidden, in-progress, progress and ambient values that other code reads through its getters.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGCellarInWoodsRoom : SGGameLogic.SGRoom
	{
		/// <summary>
		/// The static GameLogic and GameUtils handles are resolved only while still null, so
		/// whichever room is constructed first fills them and later rooms reuse them.
		/// </summary>
		public SGCellarInWoodsRoom(int nEnvType, int nBgndType, int nRoomIndex)
		{
			if(SGGameLogic.SGRoom.GameLogic == null)
			{
				SGGameLogic.SGRoom.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			
			if(SGGameLogic.SGRoom.GameUtils == null)
			{
				SGGameLogic.SGRoom.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			
			GameObject hGameWorldObjectTemp = GameObject.Find("gameworld");
			
			this.m_nEnvType = nEnvType;
			this.m_nBgndType = nBgndType; 
			this.m_nRoomIndex = nRoomIndex;
			this.m_nLayerCount = 4;
			this.m_nBoundaryLayerIndex = 1;
			this.m_nForegroundLayerIndex = 3;
			// The room's position within its environment decides the root name; a room index three
			// above its environment's offset gives locus 3, and "d2" turns locus + 1 into "04".
			int nRoomLocus = this.m_nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[this.m_nEnvType];
			this.m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[this.m_nEnvType] + (nRoomLocus + 1).ToString("d2"));
			this.m_hRoomParent.hTransform.parent = hGameWorldObjectTemp.transform;	
			
			this.m_hLayerArray = new SGGameLogic.SGLayer[this.m_nLayerCount];
			// Array slot i receives a layer built with layer index i + 2, so slots 0 to 3 hold
			// layer indices 2 to 5.
			this.m_hLayerArray[0] = new SGGameLogic.SGCellarInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 2, this.m_hRoomParent);		
			this.m_hLayerArray[1] = new SGGameLogic.SGCellarInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 3, this.m_hRoomParent);			
			this.m_hLayerArray[2] = new SGGameLogic.SGCellarInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 4, this.m_hRoomParent);			
			this.m_hLayerArray[3] = new SGGameLogic.SGCellarInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 5, this.m_hRoomParent);		

			// Hiding at the end leaves a freshly built room invisible until the transition system
			// shows it.
			this.Hide();
		}
		
		// Event methods
		public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			// The values set for pending room 2 are the same ones UpdateDuringFrontTransition
			// interpolates from at value 0, and those for room 24 match where it ends at 0.5, so a
			// finished transition lands on a consistent state either way.
			base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);
			
			if(nPendingActiveRoomIndex == 2)
			{
				SGGameLogic.SGRoom.GameLogic.ApplyVignetteFade(1.0f);
				SGGameLogic.SGRoom.GameLogic.ApplyColorCorrectionFade(1.0f);
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndOffsetY(0, -32.0f);
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndScaleFactor(0, 1.16f);
				SGGameLogic.SGRoom.GameUtils.AudioHandler.SetAudioCategoryVolume(102, 1.0f);
			}
			else if(nPendingActiveRoomIndex == 24)
			{
				SGGameLogic.SGRoom.GameLogic.ApplyVignetteFade(0.0f);
				SGGameLogic.SGRoom.GameLogic.ApplyColorCorrectionFade(0.0f);
				SGGameLogic.SGRoom.GameUtils.AudioHandler.SetAudioCategoryVolume(102, 0.0f);
			}
		}
		
		// Update methods
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			base.UpdateDuringFrontTransition(fTransitionValue, hPath);
			
			// The path's own destination and the game logic's transition destination are both
			// checked, so either one naming room 24 counts as heading into the cellar.
			bool bIsPathTowardsInsideCellar = (hPath.GetDestPath().GetRoomIndex() == 24 || SGGameLogic.SGRoom.GameLogic.GetTransitionDestRoomIndex() == 24) ? true : false;
			
			// Only the first half animates; at 0.25 vignette, colour correction and volume are
			// 0.5, background offset is -32 + -32 = -64 and scale is 1.16 + 0.125 = 1.285.
			if(bIsPathTowardsInsideCellar && fTransitionValue < 0.5f)
			{
				SGGameLogic.SGRoom.GameLogic.ApplyVignetteFade(1.0f - fTransitionValue * 2.0f);
				SGGameLogic.SGRoom.GameLogic.ApplyColorCorrectionFade(1.0f - fTransitionValue * 2.0f);
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndOffsetY(0, -32.0f + (fTransitionValue * -128.0f));
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndScaleFactor(0, 1.16f + fTransitionValue * 0.5f);
				float fAudioCategoryVolume = 1.0f - fTransitionValue * 2.0f;
				SGGameLogic.SGRoom.GameUtils.AudioHandler.SetAudioCategoryVolume(102, fAudioCategoryVolume);
			}
		}		
	}
    
    /// <summary>
    /// Layer used by SGCellarInWoodsRoom; it keeps the base front transition except on the way into
    /// room 24, where it pushes, scales and fades its items instead.
    /// </summary>
    public class SGCellarInWoodsLayer : SGGameLogic.SGLayer
	{
		public SGCellarInWoodsLayer() : base()
		{
		}
			
		public SGCellarInWoodsLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent) : base(nEnvType, nRoomIndex, nLayerIndex, hParent)
		{
		}
		
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{			
			// Same destination test as the room, so the room effects and the layer motion switch
			// together.
			bool bIsPathTowardsInsideCellar = (hPath.GetDestPath().GetRoomIndex() == 24 || SGGameLogic.SGLayer.GameLogic.GetTransitionDestRoomIndex() == 24) ? true : false;
			if(!bIsPathTowardsInsideCellar)
			{
				base.UpdateDuringFrontTransition(fTransitionValue, hPath);
			}
			else
			{
				// A hidden layer gets no movement, fade or rotation on the cellar path.
				if(this.m_bHidden)
				{
					return;
				}
				
				if(fTransitionValue < 0.5f)
				{
					// The layer drops linearly by the path's ground offset and grows as 1 + 2t, so
					// at 0.25 it is a quarter of that offset down and scaled 1.5.
					this.m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * hPath.GetFrontTransitionGroundOffsetY();
					this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
					
					this.m_hLayerParent.hTransitionData.vScale.x = this.m_hLayerParent.hTransitionData.vScale.y = 1.0f + fTransitionValue * 2.0f;
					this.m_hLayerParent.hTransform.localScale = this.m_hLayerParent.hTransitionData.vScale;
							
					this.ApplyTransitionCulling(hPath);
					
					// apply the fade effect on each item
					float fVertColorValue = 1.0f - Mathf.Clamp01(fTransitionValue / 0.3f);
					// Fade is 1 - t / 0.3, clamped, so 0.15 gives 0.5 and anything from 0.3 on
					// gives 0. Items that are drawn, or that were faded on an earlier frame, get
					// the colour and the restore flag, so an item culled mid-fade still keeps
					// being updated.
					for(int i=0; i<this.m_nLayerItemCount; i++)
					{
						if(this.m_hLayerItemArray[i].hRenderer.enabled || (this.m_hLayerItemFlags[i] & ITEMFLAG_RESTORE_TRANSITION_COLOR) != 0)
						{
							SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hLayerItemArray[i], (float)fVertColorValue);
							this.m_hLayerItemFlags[i] |= ITEMFLAG_RESTORE_TRANSITION_COLOR;
						}
					}
				}
				else
				{
					// In the second half every item is switched off, and the frame is stamped in
					// the field that SGCellarInsideLayer.ApplyCulling compares against to skip a
					// repeat pass in the same frame.
					for(int i=0; i<this.m_nLayerItemCount; i++)
					{
						this.m_hLayerItemArray[i].hRenderer.enabled = false;
					}
					this.m_nAppliedCullingFrameIndex = Time.frameCount;
				}
				
				// Rotation runs in both halves of the cellar path, even after every renderer has
				// been disabled.
				this.ApplyItemContinuousRotation();
			}
		}
	}
    
    /// <summary>
    /// Inside of the cellar; besides its layers it exposes four state values that are updated by
    /// Reset, OnTransitionComplete and the back transition.
    /// </summary>
    public class SGCellarInside : SGGameLogic.SGRoom
	{
		/// <summary>
		/// Set true on every back-transition frame and cleared only by Reset or
		/// OnTransitionComplete.
		/// </summary>
		private bool m_bCellarInsideTransitionInProgress;
		/// <summary>
		/// 1 while the room is fully shown and 0 when hidden, falling across the first half of a
		/// back transition.
		/// </summary>
		private float m_fCellarInsideTransitionValue;
		private float m_fCellarInsideTransitionAmbientColor;
		/// <summary>
		/// Starts true, so the room reads as hidden before any Show, Reset or transition touches
		/// it.
		/// </summary>
		private bool m_bCellarInsideRoomHidden = true;
		
		public SGCellarInside() : base()
		{
		}
		
		/// <summary>
		/// Unlike the other rooms, layer index equals array slot (0 to 3), only the boundary index
		/// is set, and the layers are SGCellarInsideLayer, which builds its own hierarchy.
		/// </summary>
		public SGCellarInside(int nEnvType, int nBgndType, int nRoomIndex)
		{
			if(SGGameLogic.SGRoom.GameLogic == null)
			{
				SGGameLogic.SGRoom.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			
			if(SGGameLogic.SGRoom.GameUtils == null)
			{
				SGGameLogic.SGRoom.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			GameObject hGameWorldObjectTemp = GameObject.Find("gameworld");
			
			this.m_nEnvType = nEnvType;
			this.m_nBgndType = nBgndType; 
			this.m_nRoomIndex = nRoomIndex;
			this.m_nLayerCount = 4;
			this.m_nBoundaryLayerIndex = 0;
			
			int nRoomLocus = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			this.m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[this.m_nEnvType] + (nRoomLocus + 1).ToString("d2"));
			this.m_hRoomParent.hTransform.parent = hGameWorldObjectTemp.transform;
			
			this.m_hLayerArray = new SGGameLogic.SGLayer[this.m_nLayerCount];
			for(int i=0; i<this.m_nLayerCount; i++)
			{
				this.m_hLayerArray[i] = new SGGameLogic.SGCellarInsideLayer(nEnvType, nRoomIndex, i, this.m_hRoomParent);
			}
						
			// override layer item objects' materials -- to HARD OPAQUE since it will live on the foreground layer
			SGGameUtils.SGGameObject hLayerItemObject = null;
			// c runs 1 to 6, so the six items "layer0_ladderwall01" to "layer0_ladderwall06" are
			// looked up in slot 0.
			for(int c=1; c<7; c++)
			{
				hLayerItemObject = this.m_hLayerArray[0].GetLayerItem("layer0_ladderwall0" + c.ToString());
				SGGameLogic.SGRoom.GameLogic.SwitchToOpaqueMaterial(hLayerItemObject);
			}
			
			this.Hide();
		}
		
		/// <summary>
		/// Sets the same four values OnTransitionComplete would for the same hidden state, without
		/// calling the base Reset.
		/// </summary>
		public override void Reset(bool bHidden)
		{
			this.m_bCellarInsideRoomHidden = bHidden;
			this.m_bCellarInsideTransitionInProgress = false;
			this.m_fCellarInsideTransitionValue = (!bHidden) ? 1.0f : 0.0f;
			this.m_fCellarInsideTransitionAmbientColor = (!bHidden) ? 1.0f : 0.0f;	
		}
		
		// Event methods
		public override void Show()
		{
			// Only z is reset, which puts the root back at depth 0 and leaves x and y as they
			// were.
			this.m_hRoomParent.hTransitionData.vPosition.z = 0.0f;			
			this.m_hRoomParent.hTransform.localPosition = this.m_hRoomParent.hTransitionData.vPosition;
			
			// Before episode 5 the layers stay hidden here, and ShowCellarItemLayers is the way to
			// show them regardless of episode.
			if(SGGameLogic.SGRoom.GameLogic.EpisodeHandler.GetCurrentEpisode() >= 5)
			{
				for(int i=0; i<this.m_nLayerCount; i++)
				{
					this.m_hLayerArray[i].Show();
				}
			}
			
			// The room counts as hidden unless room 24 is the active room, even though its
			// transform has just been repositioned.
			this.m_bCellarInsideRoomHidden = (SGGameLogic.SGRoom.GameLogic.GetActiveRoomIndex() != 24);
		}
		
		/// <summary>
		/// Shows every layer without the episode check that Show applies.
		/// </summary>
		public void ShowCellarItemLayers()
		{
			for(int i=0; i<this.m_nLayerCount; i++)
			{
				this.m_hLayerArray[i].Show();
			}
		}
		
		// Getters &/ Setters
		public bool IsCellarInsideRoomHidden()
		{
			return this.m_bCellarInsideRoomHidden;
		}
		
		public bool IsCellarInsideTransitionInProgress()
		{
			return this.m_bCellarInsideTransitionInProgress;
		}
		
		public float GetCellarInsideTransitionValue()
		{
			return this.m_fCellarInsideTransitionValue;
		}
		
		public float GetCellarInsideTransitionAmbientColor()
		{
			return this.m_fCellarInsideTransitionAmbientColor;
		}
		
		// Event methods
		public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);
			
			this.m_bCellarInsideRoomHidden = bHide;
			this.m_bCellarInsideTransitionInProgress = false;
			this.m_fCellarInsideTransitionValue = (!bHide) ? 1.0f : 0.0f;
			this.m_fCellarInsideTransitionAmbientColor = (!bHide) ? 1.0f : 0.0f;
		}
		
		// Update methods
		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			// The base transition runs first, then the fields are overwritten from the value t,
			// which runs from 0 to 1.
			base.UpdateDuringBackTransition(fTransitionValue, hPath);
						
			this.m_bCellarInsideTransitionInProgress = true;			
			this.m_bCellarInsideRoomHidden = (fTransitionValue >= 0.5f);
			// 0 gives 1, 0.25 gives 0.5, and from 0.5 on it is 0, which is the same point where
			// the room is flagged hidden.
			this.m_fCellarInsideTransitionValue = Mathf.Clamp01(0.5f - fTransitionValue) * 2.0f;
			// Ambient colour runs on the same 0.5 - t curve but is divided by
			// 0.2 and clamped, so with a divisor below 0.5 it stays at 1 for
			// the early part of the transition.
			this.m_fCellarInsideTransitionAmbientColor = Mathf.Clamp01((0.5f - fTransitionValue) / 0.2f);
			if(this.m_bCellarInsideRoomHidden)
			{
				// Colour correction channel 1 ramps over the second half only: 0.75 gives 0.5 and
				// 1 gives 1.
				SGGameLogic.SGRoom.GameLogic.SetColorCorrection(1, Mathf.Clamp01((fTransitionValue - 0.5f) / 0.5f));
			}
		}
		
		/// <summary>
		/// No cellar-specific work; the front transition is left to the base room.
		/// </summary>
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			base.UpdateDuringFrontTransition(fTransitionValue, hPath);			
		}
	}
    
	public class SGCellarInsideLayer : SGGameLogic.SGLayer
	{
		/// <summary>
		/// Multiplier applied to the scroll offset when positioning the holder; it starts from
		/// LAYER_PARALLAX_SCALER[3].
		/// </summary>
		private float m_fParallaxValue;
		
		public SGCellarInsideLayer() : base()
		{
		}
			
		/// <summary>
		/// Does not chain to the base layer constructor; it resolves the three static handles
		/// itself, then builds a "layerN" parent under the room root and a "holder" child, and it
		/// is the holder that scrolls.
		/// </summary>
		public SGCellarInsideLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
		{
			if(SGGameLogic.SGLayer.GameUtils == null)
			{
				SGGameLogic.SGLayer.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			
			if(SGGameLogic.SGLayer.GameLogic == null)
			{
				SGGameLogic.SGLayer.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			
			if(SGGameLogic.SGLayer.DeviceSpecific == null)
			{
				SGGameLogic.SGLayer.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
			
			this.m_nLayerIndex = nLayerIndex;
			this.m_hLayerParent = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("layer" + this.m_nLayerIndex.ToString());
			this.m_hLayerParent.hTransform.parent = hParent.hTransform;	
			
			this.m_hLayerHolder = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("holder");
			this.m_hLayerHolder.hTransform.parent = this.m_hLayerParent.hTransform;
			
			// The per-layer value is written to the z coordinate: -5, -10, -15 and -10 for indices
			// 0 to 3, and layer 3 also gets 1.1 times the parallax.
			float fYPosition = 0.0f;
			this.m_fParallaxValue = SGGameLogic.LAYER_PARALLAX_SCALER[3];
			switch(nLayerIndex)
			{
				case 0:
					fYPosition = -5.0f;
					break;
				
				case 1:
					fYPosition = -10.0f;
					break;
				
				case 2:
					fYPosition = -15.0f;
					break;
				
				case 3:
					fYPosition = -10.0f;
					this.m_fParallaxValue *= 1.1f;
					break;
				
				// Any other index keeps depth 0 and the unscaled parallax.
				default:
					break;
			}
			// The initial transition position stores the same depth, so code that restores from it
			// returns the layer to this z.
			this.m_hLayerParent.vTransitionInitialPos.z = this.m_hLayerParent.hTransitionData.vPosition.z = fYPosition;
			this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
			
			// set up layer items			
			int nRoomLocus = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			// Items come from the room's mesh collection filtered by this layer's object name, for
			// example "layer2" for index 2.
			this.m_hLayerItemArray = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_" + SGGameLogic.ENV_PREFIX_TABLE[nEnvType] + (nRoomLocus + 1).ToString("d2"), this.m_hLayerParent.hGameObject.name, ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX);
			// With no items the count is 0 and the flags array is never created, so every loop
			// over items does nothing.
			if(this.m_hLayerItemArray == null)
			{
				this.m_nLayerItemCount = 0;
			}
			else
			{
				this.m_nLayerItemCount = this.m_hLayerItemArray.Length;
				this.m_hLayerItemFlags = new int[this.m_nLayerItemCount];			
				for(int i=0; i<this.m_nLayerItemCount; i++)
				{
					// Each item sits at depth 0 under the holder, so scrolling the holder moves
					// them together.
					float fLayerItemDistance = 0.0f;
					
					this.m_hLayerItemFlags[i] = 0;
					this.m_hLayerItemArray[i].hTransform.parent = this.m_hLayerHolder.hTransform;
					this.m_hLayerItemArray[i].vTransitionInitialPos.z = this.m_hLayerItemArray[i].hTransitionData.vPosition.z = fLayerItemDistance;
					this.m_hLayerItemArray[i].hTransform.localPosition = this.m_hLayerItemArray[i].hTransitionData.vPosition;
				}
			}
			
			// Fixed horizontal limits for this layer, set after the items are built.
			this.m_fLayerLeftBoundaryX = -1536.0f;
			this.m_fLayerRightBoundaryX = 3584.0f;		
		}
		
		/* Override Methods */
		public override void SetScrollOffsetX(float fScrollOffset)
		{
			// Places the holder immediately at offset times parallax; with parallax p an offset of
			// 100 puts it at 100p, unlike the eased move in Update.
			this.m_hLayerHolder.hTransitionData.vPosition.x = fScrollOffset * this.m_fParallaxValue;
			this.m_hLayerHolder.hTransform.localPosition = this.m_hLayerHolder.hTransitionData.vPosition;
		}
		
		protected override void ApplyCulling()
		{
			// Skipped when hidden or when this frame was already stamped, either by an earlier
			// call or by a hide-all branch.
			if(this.m_bHidden || this.m_nAppliedCullingFrameIndex == Time.frameCount)
			{
				return;
			}
			
			for(int i=0; i<this.m_nLayerItemCount; i++)
			{
				// X is computed from the stored holder and item positions rather than the
				// transform, while y is read from the item's world transform.
				float fWorldPositionX = this.m_hLayerHolder.hTransitionData.vPosition.x + this.m_hLayerItemArray[i].hTransitionData.vPosition.x;
				float fWorldPositionY = this.m_hLayerItemArray[i].hTransform.position.y;
				
				// check if this item is always visible
				if((this.m_hLayerItemFlags[i] & ITEMFLAG_CONTINUOUS_ROTATION) == 0)
				{
					// Items without the continuous-rotation flag are turned off when their bounds
					// lie more than 8 units outside the scene's half width, or beyond ±208
					// vertically. Flagged items skip this test.
					if((fWorldPositionX + this.m_hLayerItemArray[i].vMinBounds.x > 8.0f + SGGameLogic.SGLayer.DeviceSpecific.GAMESCENE_HALFWIDTH || 
					   fWorldPositionX + this.m_hLayerItemArray[i].vMaxBounds.x < -8.0f - SGGameLogic.SGLayer.DeviceSpecific.GAMESCENE_HALFWIDTH ||
					   fWorldPositionY + this.m_hLayerItemArray[i].vMinBounds.y > 208.0f ||
					   fWorldPositionY + this.m_hLayerItemArray[i].vMaxBounds.y < -208.0f))
					{
						this.m_hLayerItemArray[i].hRenderer.enabled = false;
						continue;
					}
				}
				
				// check if this item is a Myling's tears
				if((this.m_hLayerItemFlags[i] & ITEMFLAG_MYLING_TEARS) != 0 
					&& !SGGameLogic.SGLayer.GameLogic.EpisodeHandler.IsMylingTearsVisible())
				{
					// A Myling's-tears item that should not be visible is left in whatever
					// renderer state it already had rather than being switched off.
					continue;
				}
				
				// otherwise, make sure it's enabled
				this.m_hLayerItemArray[i].hRenderer.enabled = true;
			}
			
			// Stamping the frame stops a second call in the same frame from repeating the loop.
			this.m_nAppliedCullingFrameIndex = Time.frameCount;
		}
		
		/// <summary>
		/// Empty, so calls made during transitions do no culling for these layers.
		/// </summary>
		protected override void ApplyTransitionCulling(SGGameLogic.SGPath hPath)
		{
		}

		// Update methods
		public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			// The layer only tracks scrolling while room 24 is active. The holder x eases toward
			// its target by clamp(dt × 32): at dt 1/60 it closes about 53 percent of the gap per
			// frame, and from dt 1/32 up it snaps.
			if(SGGameLogic.SGLayer.GameLogic.GetActiveRoomIndex() == 24)
			{
				this.m_hLayerHolder.hTransitionData.vPosition.x = Mathf.Lerp(this.m_hLayerHolder.hTransitionData.vPosition.x, fScrollOffset * this.m_fParallaxValue, Mathf.Clamp01(fDeltaTime * 32.0f));
				// Y follows the walking height that the game logic reports for this layer index.
				this.m_hLayerHolder.hTransitionData.vPosition.y = SGGameLogic.SGLayer.GameLogic.GetCurrentWalkingHeight(this.m_nLayerIndex);
				this.m_hLayerHolder.hTransform.localPosition = this.m_hLayerHolder.hTransitionData.vPosition;
				
				this.ApplyCulling();		
				this.ApplyItemContinuousRotation();
			}
		}
		
		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			if(this.m_bHidden)
			{
				return;
			}
			
			// Up to the halfway point items are culled normally; past it everything is switched
			// off and the frame stamped, matching the room's own hidden flag flipping at 0.5.
			if(fTransitionValue <= 0.5f)
			{
				this.ApplyCulling();
			}
			else
			{
				for(int i=0; i<this.m_nLayerItemCount; i++)
				{
					this.m_hLayerItemArray[i].hRenderer.enabled = false;
				}
				this.m_nAppliedCullingFrameIndex = Time.frameCount;
			}		
		}
		
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			// Same pattern as the back transition, but the normal culling lasts until 0.8.
			if(this.m_bHidden)
			{
				return;
			}
			
			// Front-transition culling switches to hiding everything once the value passes
			// 0.8, not 0.5 as in the back transition.
			if(fTransitionValue <= 0.8f)
			{
				this.ApplyCulling();
			}				
			else
			{
				for(int i=0; i<this.m_nLayerItemCount; i++)
				{
					this.m_hLayerItemArray[i].hRenderer.enabled = false;
				}
				this.m_nAppliedCullingFrameIndex = Time.frameCount;
			}
		}
	}
    
    /// <summary>
    /// Built like SGCellarInWoodsRoom, using cave layers and two rock items that are switched to
    /// opaque material.
    /// </summary>
    public class SGCellarCaveRoom : SGGameLogic.SGRoom
	{
		public SGCellarCaveRoom() : base()
		{
		}
		
		public SGCellarCaveRoom(int nEnvType, int nBgndType, int nRoomIndex)
		{
			if(SGGameLogic.SGRoom.GameLogic == null)
			{
				SGGameLogic.SGRoom.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			
			if(SGGameLogic.SGRoom.GameUtils == null)
			{
				SGGameLogic.SGRoom.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			
			GameObject hGameWorldObjectTemp = GameObject.Find("gameworld");
			
			this.m_nEnvType = nEnvType;
			this.m_nBgndType = nBgndType; 
			this.m_nRoomIndex = nRoomIndex;
			this.m_nLayerCount = 4;
			this.m_nBoundaryLayerIndex = 1;
			this.m_nForegroundLayerIndex = 3;
			int nRoomLocus = this.m_nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[this.m_nEnvType];
			this.m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[this.m_nEnvType] + (nRoomLocus + 1).ToString("d2"));
			this.m_hRoomParent.hTransform.parent = hGameWorldObjectTemp.transform;	
			
			this.m_hLayerArray = new SGGameLogic.SGLayer[this.m_nLayerCount];
			this.m_hLayerArray[0] = new SGGameLogic.SGCellarCaveLayer(this.m_nEnvType, this.m_nRoomIndex, 2, this.m_hRoomParent);		
			this.m_hLayerArray[1] = new SGGameLogic.SGCellarCaveLayer(this.m_nEnvType, this.m_nRoomIndex, 3, this.m_hRoomParent);			
			this.m_hLayerArray[2] = new SGGameLogic.SGCellarCaveLayer(this.m_nEnvType, this.m_nRoomIndex, 4, this.m_hRoomParent);			
			this.m_hLayerArray[3] = new SGGameLogic.SGCellarCaveLayer(this.m_nEnvType, this.m_nRoomIndex, 5, this.m_hRoomParent);		
			
			// Slot 3 holds layer index 5, which is why both names carry the "layer5_" prefix.
			SGGameUtils.SGGameObject hRock01Object = this.m_hLayerArray[3].GetLayerItem("layer5_rock01");
			SGGameUtils.SGGameObject hRock05Object = this.m_hLayerArray[3].GetLayerItem("layer5_rock05");
			
			// override layer item objects' material -- to HARD OPAQUE since they'll live on the foreground layer starting from the mid-transition after it is swapped with the 3rd layer
			SGGameLogic.SGRoom.GameLogic.SwitchToOpaqueMaterial(hRock01Object);
			SGGameLogic.SGRoom.GameLogic.SwitchToOpaqueMaterial(hRock05Object);		
	
			this.Hide();
		}
	}
    
    /// <summary>
    /// Cave layer that sets a fixed depth per index and replaces both transitions; the front
    /// transition does nothing at all.
    /// </summary>
    public class SGCellarCaveLayer : SGGameLogic.SGLayer
	{
		public SGCellarCaveLayer() : base()
		{
		}
			
		public SGCellarCaveLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent) : base(nEnvType, nRoomIndex, nLayerIndex, hParent)
		{			
			// Depth by layer index: 2 is -10, 3 is -20, 4 is -40 and 5 is -100; any other index
			// stays at 0.
			float fDistance = 0.0f;
			switch(nLayerIndex)
			{
				case 2:
					fDistance = -10.0f;
					break;
				
				case 3:
					fDistance = -20.0f;
					break;
				
				case 4:
					fDistance = -40.0f;
					break;
				
				case 5:
					fDistance = -100.0f;
					break;
			} 
			
			// The initial transition position gets the same depth as the live one.
			this.m_hLayerParent.vTransitionInitialPos.z = this.m_hLayerParent.hTransitionData.vPosition.z = fDistance;
			this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
		}
			
		public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			// Hidden layers are not moved, culled or switched off.
			if(this.m_bHidden)
			{
				return;
			}
			
			// Layers move only until the value reaches 0.2; the value is
			// rescaled to 0..1 across that span and smoothed, and after that every item is hidden.
			if(fTransitionValue < 0.2f)
			{
				fTransitionValue = SGGameLogic.SGLayer.GameUtils.GetSmoothInterpolator(fTransitionValue / 0.2f);
				// Layers 2 to 4 rise by up to 200 units and layer 5 by up to 112, each scaled by
				// the smoothed value; the arms for 2 and for 3–4 compute the same result.
				switch(this.m_nLayerIndex)
				{
					case 2:
						float fCaveBasePositionOffsetY = fTransitionValue * 200;
						this.m_hLayerParent.hTransitionData.vPosition.y = fCaveBasePositionOffsetY;
						this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
						break;
					
					case 3:
					case 4:
						float fPositionOffsetY = fTransitionValue * 200;
						this.m_hLayerParent.hTransitionData.vPosition.y = fPositionOffsetY;
						this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
						break;
					
					case 5:
						float fForegroundPositionOffsetY = fTransitionValue * 112;
						this.m_hLayerParent.hTransitionData.vPosition.y = fForegroundPositionOffsetY;
						this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
						break;
				}	
				
				// Transition culling runs only while the layer is still moving.
				this.ApplyTransitionCulling(hPath);
			}
			else
			{
				// From 0.2 on, every item stays off and the frame is stamped.
				for(int i=0; i<this.m_nLayerItemCount; i++)
				{
					this.m_hLayerItemArray[i].hRenderer.enabled = false;
				}
				this.m_nAppliedCullingFrameIndex = Time.frameCount;
			}			
			
		}
		
		// Update methods
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
		}
	}
    
    /// <summary>
    /// Woods room whose front transition toward room 13 moves the background, fades audio category
    /// 102 and grows one decal item.
    /// </summary>
    public class SGFutureBoxInWoodsRoom : SGGameLogic.SGRoom
	{
		/// <summary>
		/// The "layer3_boxpath_decal" item taken from slot 1 (layer index 3) in the constructor;
		/// Reset and the front transition scale it.
		/// </summary>
		private SGGameUtils.SGGameObject m_hBoxInWoodsInst;
		
		public SGFutureBoxInWoodsRoom() : base()
		{
		}
		
		public SGFutureBoxInWoodsRoom(int nEnvType, int nBgndType, int nRoomIndex)
		{
			if(SGGameLogic.SGRoom.GameLogic == null)
			{
				SGGameLogic.SGRoom.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			
			if(SGGameLogic.SGRoom.GameUtils == null)
			{
				SGGameLogic.SGRoom.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			
			GameObject hGameWorldObjectTemp = GameObject.Find("gameworld");
			
			this.m_nEnvType = nEnvType;
			this.m_nBgndType = nBgndType; 
			this.m_nRoomIndex = nRoomIndex;
			this.m_nLayerCount = 4;
			this.m_nBoundaryLayerIndex = 1;
			this.m_nForegroundLayerIndex = 3;
			int nRoomLocus = this.m_nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[this.m_nEnvType];
			this.m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[this.m_nEnvType] + (nRoomLocus + 1).ToString("d2"));
			this.m_hRoomParent.hTransform.parent = hGameWorldObjectTemp.transform;	
			
			this.m_hLayerArray = new SGGameLogic.SGLayer[this.m_nLayerCount];
			this.m_hLayerArray[0] = new SGGameLogic.SGFutureBoxInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 2, this.m_hRoomParent);		
			this.m_hLayerArray[1] = new SGGameLogic.SGFutureBoxInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 3, this.m_hRoomParent);			
			this.m_hLayerArray[2] = new SGGameLogic.SGFutureBoxInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 4, this.m_hRoomParent);			
			this.m_hLayerArray[3] = new SGGameLogic.SGFutureBoxInWoodsLayer(this.m_nEnvType, this.m_nRoomIndex, 5, this.m_hRoomParent);			

			this.m_hBoxInWoodsInst = this.m_hLayerArray[1].GetLayerItem("layer3_boxpath_decal");	
			this.Hide();
		}
		
		/// <summary>
		/// Only the decal scale is restored to 1, and the base Reset is not called.
		/// </summary>
		public override void Reset(bool bHidden)
		{
			this.m_hBoxInWoodsInst.hTransitionData.vScale.x = this.m_hBoxInWoodsInst.hTransitionData.vScale.y = 1.0f;
			this.m_hBoxInWoodsInst.hTransform.localScale = this.m_hBoxInWoodsInst.hTransitionData.vScale;
		}
		
		// Event methods
		public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);
			
			// Pending room 0 restores the values the front transition starts from at value 0
			// (offset -16, scale 1.08, full volume), and room 13 leaves the audio silent, matching
			// the end of the fade.
			if(nPendingActiveRoomIndex == 0)
			{
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndOffsetY(0, -16.0f);
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndScaleFactor(0, 1.08f);
				SGGameLogic.SGRoom.GameUtils.AudioHandler.SetAudioCategoryVolume(102, 1.0f);
			}
			else if(nPendingActiveRoomIndex == 13)
			{
				SGGameLogic.SGRoom.GameUtils.AudioHandler.SetAudioCategoryVolume(102, 0.0f);
			}
			
		}
		
		// Update methods
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			base.UpdateDuringFrontTransition(fTransitionValue, hPath);
			
			// Either the path's destination or the game logic's transition destination being room
			// 13 selects the arcade path.
			bool bIsPathTowardsFutureArcade = (hPath.GetDestPath().GetRoomIndex() == 13 || SGGameLogic.SGRoom.GameLogic.GetTransitionDestRoomIndex() == 13) ? true : false;
			
			if(bIsPathTowardsFutureArcade && fTransitionValue < 0.5f)
			{
				// At 0.25 the offset is -16 - 32 = -48, the scale is 1.08 + 0.125 = 1.205 and the
				// volume is 0.5.
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndOffsetY(0, -16.0f + (fTransitionValue * -128.0f));
				SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndScaleFactor(0, 1.08f + fTransitionValue * 0.5f);
				float fAudioCategoryVolume = 1.0f - fTransitionValue * 2.0f;
				SGGameLogic.SGRoom.GameUtils.AudioHandler.SetAudioCategoryVolume(102, fAudioCategoryVolume);
				
				// Box scaling starts at 0.3 and its input reaches 1 at 0.5: at 0.4 the input is
				// 0.5, and the final scale is 1 + 0.2.
				float fBoxInWoodsScaleFactor = SGGameLogic.SGRoom.GameUtils.GetSmoothInterpolator(Mathf.Max(fTransitionValue - 0.3f, 0.0f) * 5.0f);
				// The decal grows by at most 0.2 on x and y, reached when the smoothed factor is
				// 1.
				this.m_hBoxInWoodsInst.hTransitionData.vScale.x = this.m_hBoxInWoodsInst.hTransitionData.vScale.y = 1.0f + fBoxInWoodsScaleFactor * 0.2f;
				this.m_hBoxInWoodsInst.hTransform.localScale = this.m_hBoxInWoodsInst.hTransitionData.vScale;
			}
		}	
	}

	/// <summary>
	/// Layer for SGFutureBoxInWoodsRoom; on the path to room 13 it replaces the base front
	/// transition with a capped drop, growth and fade.
	/// </summary>
	public class SGFutureBoxInWoodsLayer : SGGameLogic.SGLayer
	{
		public SGFutureBoxInWoodsLayer() : base()
		{
		}
			
		public SGFutureBoxInWoodsLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent) : base(nEnvType, nRoomIndex, nLayerIndex, hParent)
		{
		}
		
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{			
			// Same room-13 test as the room, so layers and room effects switch together.
			bool bIsPathTowardsFutureArcade = (hPath.GetDestPath().GetRoomIndex() == 13 || SGGameLogic.SGLayer.GameLogic.GetTransitionDestRoomIndex() == 13) ? true : false;
			if(!bIsPathTowardsFutureArcade)
			{
				base.UpdateDuringFrontTransition(fTransitionValue, hPath);
			}
			else
			{
				if(this.m_bHidden)
				{
					return;
				}
				
				if(fTransitionValue < 0.5f)
				{
					// The drop stops at 0.3: 0.1 gives -12.8, and any value from 0.3 up holds at
					// -38.4, while scale keeps growing as 1 + 2t.
					this.m_hLayerParent.hTransitionData.vPosition.y = Mathf.Min(fTransitionValue, 0.3f) * -128.0f;
					this.m_hLayerParent.hTransform.localPosition = this.m_hLayerParent.hTransitionData.vPosition;
					
					this.m_hLayerParent.hTransitionData.vScale.x = this.m_hLayerParent.hTransitionData.vScale.y = 1.0f + fTransitionValue * 2.0f;
					this.m_hLayerParent.hTransform.localScale = this.m_hLayerParent.hTransitionData.vScale;
							
					this.ApplyTransitionCulling(hPath);
					
					// apply the fade effect on each item
					float fVertColorValue = 1.0f - Mathf.Clamp01(fTransitionValue / 0.3f);
					// Same fade as the cellar layer: 1 - t / 0.3, clamped, reaching 0 at 0.3, and
					// applied to drawn or already-flagged items.
					for(int i=0; i<this.m_nLayerItemCount; i++)
					{
						if(this.m_hLayerItemArray[i].hRenderer.enabled || (this.m_hLayerItemFlags[i] & ITEMFLAG_RESTORE_TRANSITION_COLOR) != 0)
						{
							SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hLayerItemArray[i], (float)fVertColorValue);
							this.m_hLayerItemFlags[i] |= ITEMFLAG_RESTORE_TRANSITION_COLOR;
						}
					}					
				}
				else
				{
					// Past halfway all items are disabled and the frame is stamped, while rotation
					// below still runs.
					for(int i=0; i<this.m_nLayerItemCount; i++)
					{
						this.m_hLayerItemArray[i].hRenderer.enabled = false;
					}
					this.m_nAppliedCullingFrameIndex = Time.frameCount;
				}
				
				this.ApplyItemContinuousRotation();
			}
		}
	}
}
