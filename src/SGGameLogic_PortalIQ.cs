using UnityEngine;

public partial class SGGameLogic: MonoBehaviour
{
	public partial class SGPortalIQ: SGGameLogic.SGPortalPuzzle
	{
		// CLASS CONFIGURATION
		private const int TOTAL_STAR_COUNT = 6;
		/// <summary>
		/// Total length of the outro in seconds.
		/// </summary>
		private const float OUTRO_TOTAL_TIME = 3.0f;

		public const int PORTALIQ_STATE_INTRO = 0;
		public const int PORTALIQ_STATE_SEQUENCE = 1;
		public const int PORTALIQ_STATE_OUTRO = 2;
		public const int PORTALIQ_STATE_COMPLETE = 3;
		private const int STATE_IDLE = PORTALIQ_STATE_INTRO;
		private const int STATE_INIT = PORTALIQ_STATE_SEQUENCE;
		private const int STATE_OUTRO = PORTALIQ_STATE_OUTRO;
		private const int STATE_FINISHED = PORTALIQ_STATE_COMPLETE;
		
		// PARTS
		private const int PART_CABIN = 0;
		/// <summary>
		/// Part indices are slots in m_hPartArray and must stay below PART_COUNT.
		/// </summary>
		private const int PART_BG_PARENT = 1;
		private const int PART_BG = 2;
		private const int PART_OUTRO_CUBE = 3;
		private const int PART_OUTRO_BORDER_01 = 4;
		private const int PART_OUTRO_BORDER_02 = 5;
		private const int PART_OUTRO_BORDER_03 = 6;
		private const int PART_OUTRO_BORDER_04 = 7;
		private const int PART_OUTRO_BORDER_05 = 8;
		private const int PART_OUTRO_BORDER_06 = 9;
		private const int PART_STAR_PARENT = 10;
		private const int PART_STAR_01 = 11;
		/// <summary>
		/// Stars occupy slots 11 to 16 and their blurred copies 17 to 22, one per TOTAL_STAR_COUNT
		/// star.
		/// </summary>
		private const int PART_BLURSTAR_01 = 17;
		/// <summary>
		/// Equals PART_BLURSTAR_01 plus TOTAL_STAR_COUNT; the arrays are sized from it.
		/// </summary>
		private const int PART_COUNT = 23;
		private const int PART_HELIX = PART_CABIN;
		private const int PART_STAR01 = PART_STAR_01;
		private const int PART_STAR01OVERLAY = PART_BLURSTAR_01;

		// TRANSITION ANIMATIONS
		private const int TRANSANIM_OUTRO = 0;
		private const int TRANSANIM_COUNT = 1;

		// ANIMATION TRIGGERS
		private const int ANIMTRIGGER_ = 0;
		private const int ANIMTRIGGER_COUNT = 1;
		
		// INSTANCE MEMBERS
		private int m_nNextStarIndex;
		private bool[] m_hStarFadeInProgress;
		private float[] m_hTimeSinceStarSelect;
		private SGGameUtils.SGGameObject m_hParent;
		private SGGameUtils.SGGameObject[] m_hPartArray;
		private SGGameUtils.SGGameObject[] m_hStarSelectEffectArray;

		/// <summary>
		/// Starts true and is set back to true on every reset.
		/// </summary>
		private bool m_bCorrectSequence = true;
		
		// Constructor
		public SGPortalIQ()
		{
			// Check for our stored references before doing anything
			if(SGGameLogic.SGPortalPuzzle.GameLogic == null)
			{
				// We need to do some finding, but only SGGameLogic since it's in the same scene
				SGGameLogic.SGPortalPuzzle.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}

			// Both of these are definitely present
			if(SGGameLogic.SGPortalPuzzle.GameUtils == null)
			{
				// The cached references are static on SGPortalPuzzle, so only the first instance
				// built does the Find lookups.
				SGGameLogic.SGPortalPuzzle.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			
			// Device specific references
			if(SGGameLogic.SGPortalPuzzle.DeviceSpecific == null)
			{
				// This lookup uses the "device" object, not "core".
				SGGameLogic.SGPortalPuzzle.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
		}

		// Reset the state of the puzzle to restart it
		public override void Reset()
		{
			// Reset states
			m_nState = SG_STATE_RESETED;
			// Timers, star progress and the sequence flag are reset even before content is loaded;
			// parts are reset only once they exist.
			m_fStateTime = 0.0f;
			m_nCurrentTransitionAnimState = TRANSANIM_NONE;
			m_fCurrentTransitionAnimTime = 0.0f;
			m_nNextStarIndex = 0;
			m_bCorrectSequence = true;
			
			// Only reset content once it has been loaded
			if(m_bContentInitiated == true)
			{
				// Reset all data to new player
				ResetContent();
			}
		}
		
		// Reset to defaults only
		private void ResetContent()
		{
			// Reset transition data
			m_hCurrentTransitionData.Reset();
			
			// Reset every part
			for(int i=0; i<PART_COUNT; i++)
			{
				// Some parts have no renderer, such as parents found in the hierarchy, so the
				// check is needed before hiding them.
				if(m_hPartArray[i].hRenderer != null)
				{
					m_hPartArray[i].hRenderer.enabled = false;
				}
				
				// Parts go back to the stored initial scale and position; rotation is only reset
				// for the parents and stars below.
				m_hPartArray[i].hTransitionData.vScale = m_hPartArray[i].vTransitionInitialScale;
				m_hPartArray[i].hTransitionData.vPosition = m_hPartArray[i].vTransitionInitialPos;

				m_hPartArray[i].hTransform.localScale = m_hPartArray[i].hTransitionData.vScale;
				m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
			}			

			// Reset individual parts
			m_hPartArray[PART_BG_PARENT].hTransform.localRotation = Quaternion.identity;
			m_hPartArray[PART_STAR_PARENT].hTransform.localRotation = Quaternion.identity;
			
			for(int i=0; i<TOTAL_STAR_COUNT; i++)
			{
				m_hStarFadeInProgress[i] = false;
				m_hTimeSinceStarSelect[i] = 0.0f;
				// Each star and its blurred copy are reset together, since they share an index
				// offset.
				m_hPartArray[PART_STAR_01+i].hTransform.localRotation = m_hPartArray[PART_BLURSTAR_01+i].hTransform.localRotation = Quaternion.identity;
				
				m_hStarSelectEffectArray[i].hTransitionData.vScale = m_hStarSelectEffectArray[i].vTransitionInitialScale;
				
				// Apply to batch
				SGGameLogic.SGPortalPuzzle.GameUtils.BatchHandler.UpdateBatchTransitionData(m_hStarSelectEffectArray[i].nBatchID, m_hStarSelectEffectArray[i].nBatchIndex, m_hStarSelectEffectArray[i].hTransitionData);
				// The batch is invalidated after its data is written, so the reset scale is used
				// on the next draw.
				SGGameLogic.SGPortalPuzzle.GameUtils.BatchHandler.InvalidateBatchData(m_hStarSelectEffectArray[i].nBatchID, m_hStarSelectEffectArray[i].nBatchIndex);
			}
			
			// Reset animation states
			SetPartSprite(PART_BG, 0);
			// Both animated parts go back to their first sprite frame.
			SetPartSprite(PART_CABIN, 0);
		}
		
		// Called by game logic to allocate resources and hook logic
		public override void LoadContent()
		{
			// Don't run if we've already been loaded
			if(m_bContentInitiated == true)
				return;
				
			// Okay, we're running!
			m_bContentInitiated = true;
			
			// Initiate mutable memeber variables
			m_hStarFadeInProgress = new bool[TOTAL_STAR_COUNT];
			// Per-star state arrays are created here and cleared on unload, so they are null
			// whenever content is not loaded.
			m_hTimeSinceStarSelect = new float[TOTAL_STAR_COUNT];

			// Grab the portal instance
			SGGameUtils.SGGameObject hWorldInstance = SGGameLogic.SGPortalPuzzle.GameLogic.GetPortalWorldInstance();
			m_hParent = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("portal_iq", SGGameLogic.SGPortalPuzzle.GameLogic.GetSceneMaterial(SCENEMATERIAL_PORTAL_04), SCENEMATERIAL_PORTAL_04, true);
			m_hParent.hTransform.parent = hWorldInstance.hTransform;
			// The parent is turned 180 degrees around y, and the cabin and background turn again
			// inside it.
			m_hParent.hTransform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

			// Create all the parts required for this puzzle
			m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];
			m_hPartArray[PART_CABIN] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_PORTAL_04,
																																		 new Vector3(0.0f, 0.0f, 1.0f),
																																		 new Vector3(224.0f, 160.0f, 1.0f),
																																		 Vector3.zero);
			m_hPartArray[PART_CABIN].hGameObject.name = "spacecabin";
			m_hPartArray[PART_CABIN].hTransform.parent = m_hParent.hTransform;
			m_hPartArray[PART_CABIN].hTransform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			
			// The background parent is found in the imported hierarchy, so it must be loaded
			// before PART_BG is parented to it.
			m_hPartArray[PART_BG_PARENT] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/spacehexagon");
			m_hPartArray[PART_BG] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_PORTAL_04,
																																	 new Vector3(0.0f, 0.0f, 0.0f),
																																	 new Vector3(368.0f, 320.0f, 1.0f),
																																	 Vector3.zero);
			m_hPartArray[PART_BG].hGameObject.name = "spacebg";
			m_hPartArray[PART_BG].hTransform.parent = m_hPartArray[PART_BG_PARENT].hTransform;
			m_hPartArray[PART_BG].hTransform.localRotation = Quaternion.Euler(0.0f, 180.0f, -90.0f);
			
			m_hPartArray[PART_OUTRO_CUBE] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/spacehexagon/outrocube");
			m_hPartArray[PART_OUTRO_BORDER_01] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/spacehexagon/spaceborder01");
			m_hPartArray[PART_OUTRO_BORDER_02] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/spacehexagon/spaceborder02");
			m_hPartArray[PART_OUTRO_BORDER_03] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/spacehexagon/spaceborder03");
			m_hPartArray[PART_OUTRO_BORDER_04] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/spacehexagon/spaceborder04");
			m_hPartArray[PART_OUTRO_BORDER_05] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/spacehexagon/spaceborder05");
			m_hPartArray[PART_OUTRO_BORDER_06] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/spacehexagon/spaceborder06");
			m_hPartArray[PART_STAR_PARENT] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/stars");
			
			// Because the meshes have wacky transforms and their own transition data, we need to overwrite some members since we
			// create the gameobject not via our core functions, be careful if you change this mesh by remaking it!
			m_hPartArray[PART_BG_PARENT].vTransitionInitialPos.z = m_hPartArray[PART_BG_PARENT].hTransitionData.vPosition.z = 0.0f;
			// Imported parts carry their own z, so both the initial value and the live value are
			// forced to 0; reset copies the initial value back.
			m_hPartArray[PART_OUTRO_CUBE].vTransitionInitialPos.z = m_hPartArray[PART_OUTRO_CUBE].hTransitionData.vPosition.z = 0.0f;
			m_hPartArray[PART_OUTRO_BORDER_01].vTransitionInitialPos.z = m_hPartArray[PART_OUTRO_BORDER_01].hTransitionData.vPosition.z = 0.0f;
			m_hPartArray[PART_OUTRO_BORDER_02].vTransitionInitialPos.z = m_hPartArray[PART_OUTRO_BORDER_02].hTransitionData.vPosition.z = 0.0f;
			m_hPartArray[PART_OUTRO_BORDER_03].vTransitionInitialPos.z = m_hPartArray[PART_OUTRO_BORDER_03].hTransitionData.vPosition.z = 0.0f;
			m_hPartArray[PART_OUTRO_BORDER_04].vTransitionInitialPos.z = m_hPartArray[PART_OUTRO_BORDER_04].hTransitionData.vPosition.z = 0.0f;
			m_hPartArray[PART_OUTRO_BORDER_05].vTransitionInitialPos.z = m_hPartArray[PART_OUTRO_BORDER_05].hTransitionData.vPosition.z = 0.0f;
			m_hPartArray[PART_OUTRO_BORDER_06].vTransitionInitialPos.z = m_hPartArray[PART_OUTRO_BORDER_06].hTransitionData.vPosition.z = 0.0f;
			m_hPartArray[PART_STAR_PARENT].vTransitionInitialPos.z = m_hPartArray[PART_STAR_PARENT].hTransitionData.vPosition.z = 0.0f;
									
			// Initiate individual stars parts
			for(int i=0; i<TOTAL_STAR_COUNT; i++)
			{
				// Calculate new star positions depending on the index
				float fAngularDegrees = 0f;
				// The stars are not placed in index order around the ring; each index has a fixed
				// angle, 60 degrees apart.
				switch(i)
				{
				case 0:
					fAngularDegrees = 210.0f;
					break;
				case 1:
					fAngularDegrees = 90.0f;
					break;
				case 2:
					fAngularDegrees = 270.0f;
					break;
				case 3:
					fAngularDegrees = 30.0f;
					break;
				case 4:
					fAngularDegrees = 330.0f;
					break;
				case 5:
					fAngularDegrees = 150.0f;
					break;
				}
				
				Vector2 v2Pos = new Vector2(Mathf.Cos(Mathf.Deg2Rad*fAngularDegrees), Mathf.Sin(Mathf.Deg2Rad*fAngularDegrees));
				// Stars sit on a circle of radius 240; at 90 degrees a star is at (0, 240).
				v2Pos *= 240.0f;		
				
				// Mesh names are numbered from 01 to 06, so star 0 loads star_01.
				m_hPartArray[PART_STAR_01+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/stars/star_"+(i+1).ToString("d2"));

				// Overwrite mesh data with its original data
				m_hPartArray[PART_STAR_01+i].vTransitionInitialPos.x = m_hPartArray[PART_STAR_01+i].hTransitionData.vPosition.x = v2Pos.x;
				m_hPartArray[PART_STAR_01+i].vTransitionInitialPos.y = m_hPartArray[PART_STAR_01+i].hTransitionData.vPosition.y = v2Pos.y;
				m_hPartArray[PART_STAR_01+i].vTransitionInitialPos.z = m_hPartArray[PART_STAR_01+i].hTransitionData.vPosition.z = 0.0f;
			
				m_hPartArray[PART_BLURSTAR_01+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_iq/stars/star_"+(i+1).ToString("d2")+"_blur");

				// Overwrite mesh data with its original data
				m_hPartArray[PART_BLURSTAR_01+i].vTransitionInitialPos.x = m_hPartArray[PART_BLURSTAR_01+i].hTransitionData.vPosition.x = v2Pos.x;
				m_hPartArray[PART_BLURSTAR_01+i].vTransitionInitialPos.y = m_hPartArray[PART_BLURSTAR_01+i].hTransitionData.vPosition.y = v2Pos.y;
				// The blurred copy shares the star's x and y but sits at z 1 to keep the layers
				// apart.
				m_hPartArray[PART_BLURSTAR_01+i].vTransitionInitialPos.z = m_hPartArray[PART_BLURSTAR_01+i].hTransitionData.vPosition.z = 1.0f;
			}			

			// Disable meshes after the import since the importer causes them to enable
			for(int i=0; i<PART_COUNT; i++)
			{
				// Loading the meshes turns their renderers on, so every part is hidden again and
				// placed at its stored position.
				if(m_hPartArray[i].hRenderer != null)
				{
					m_hPartArray[i].hRenderer.enabled = false;
				}
				
				m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
			}			
			
			// Create batch backed objects
			m_hStarSelectEffectArray = new SGGameUtils.SGGameObject[TOTAL_STAR_COUNT];
			for(int i=0; i<TOTAL_STAR_COUNT; i++)
			{
				m_hStarSelectEffectArray[i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(SGGameUtils.SGBatchHandler.BATCH_PORTALEFFECT, Vector3.zero, new Vector3(64.0f, 64.0f, 1.0f), Vector3.zero, true, false);
				// All six effects use the same region of the effects sprite sheet.
				SGGameLogic.SGPortalPuzzle.GameUtils.BatchHandler.UpdateBatchUVData(m_hStarSelectEffectArray[i].nBatchID, m_hStarSelectEffectArray[i].nBatchIndex, 0.0625f, 0.0625f, 0.53125f, 0.84375f);
				SGGameLogic.SGPortalPuzzle.GameUtils.BatchHandler.InvalidateBatchData(m_hStarSelectEffectArray[i].nBatchID, m_hStarSelectEffectArray[i].nBatchIndex);
			}
			
			// Create all the transition animations for this puzzle
			m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
			// The array has one slot per part times TRANSANIM_COUNT; parts with no outro animation
			// stay null.
			m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[PART_COUNT];
			for(int i=0; i<PART_COUNT; i++)
			{
				m_hTransitionAnimation2DArray[i] = null;
			}
			m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_CUBE, TRANSANIM_OUTRO)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_iq", "outrocube", "outro", true);
			m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_BORDER_01, TRANSANIM_OUTRO)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_iq", "spaceborder01", "outro", true);
			m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_BORDER_02, TRANSANIM_OUTRO)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_iq", "spaceborder02", "outro", true);
			m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_BORDER_03, TRANSANIM_OUTRO)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_iq", "spaceborder03", "outro", true);
			m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_BORDER_04, TRANSANIM_OUTRO)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_iq", "spaceborder04", "outro", true);
			m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_BORDER_05, TRANSANIM_OUTRO)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_iq", "spaceborder05", "outro", true);
			m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_BORDER_06, TRANSANIM_OUTRO)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_iq", "spaceborder06", "outro", true);
			
			// Reset content to start puzzle
			ResetContent();
		}
		
		// Called by game logic to release all resources back to the stack and unhooks all logic		
		public override void UnloadContent()
		{
			// We can only unload if we've been initiated
			if(m_bContentInitiated == false)
				return;
				
			// We're no longer loaded baby
			m_bContentInitiated = false;
			
			// Release all mutable memeber variables
			m_hStarFadeInProgress = null;
			// Unload is the reverse of load and is guarded the same way, so calling either twice
			// does nothing.
			m_hTimeSinceStarSelect = null;
			
			// Release all resources used, for now assume most are in bundle so forget about the ones that are not in bundle
			m_hParent.Release();
			for(int i=0; i<PART_COUNT; i++)
			{
				// Every part slot is released, so every slot must have been filled at load.
				m_hPartArray[i].Release();
			}
			
			// Inserted a different way into the system, need to clear the object ourselves
			m_hParent = null;
			m_hPartArray = null;
			// The star effects are only dropped here, not released like the parts.
			m_hStarSelectEffectArray = null;

			// Release all transition members
			m_hCurrentTransitionData = null;
			m_hTransitionAnimation2DArray = null;
		}
		
		// Calculate the transition anim index quickly
		private int GetTransAnimIndex(int nPartIndex, int nTransAnim)
		{
			// A part's animation slot is its animation index plus the part index times
			// TRANSANIM_COUNT; with one animation, part 4 maps to slot 4.
			return nTransAnim+(nPartIndex*TRANSANIM_COUNT);
		}		
	}
}
