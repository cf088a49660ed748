/*
 * Sets up the game logic part of the scene, including the rooms, paths, scene materials and
 * post-effect cameras, and returns the game to an idle baseline. ScriptInit must run before Init,
 * because Init reads the GameUtils, CoreLogic and DeviceSpecific handles that ScriptInit fetches.
 * Init reads the profile settings and precaches a few materials. It then builds the 28-entry room
 * array and links pairs of path endpoints across rooms. It finishes by configuring the
 * post-processing scripts and calling Reset. Reset and ResetHandlers clear state, transition,
 * scroll, walking and effect values so play can start again from a neutral view.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour{
	
	//---- STATUS VALUES ---------------------------------------------------------------------------
	
	public const int GAMESTATE_Load = 0;
	/// <summary>
	/// The states are consecutive integers from 0 to 10. The fields below use -1 to mean no state.
	/// </summary>
	public const int GAMESTATE_LoadComplete = 1;	
	public const int GAMESTATE_Intro = 2;
	public const int GAMESTATE_Play = 3;
	public const int GAMESTATE_Cutscene = 4;
	public const int GAMESTATE_CellarClimb = 5;	
	public const int GAMESTATE_Prologue = 6;
	public const int GAMESTATE_YearWalk = 7;
	public const int GAMESTATE_Finale = 8;
	public const int GAMESTATE_Credits = 9;
	public const int GAMESTATE_Box = 10;
		
	/// <summary>
	/// Reset sets the resume, current, previous and requested states back to -1, but it does not
	/// touch m_nCurrentLoadState.
	/// </summary>
	private int m_nResumeState = -1;
	private int m_nCurrentState = -1;
	private int m_nPreviousState = -1;
	private int m_nRequestedState = -1;
	private int m_nCurrentLoadState = -1;
	
	//---- ROOMS -----------------------------------------------------------------------------------
	
	private int m_nActiveRoomIndex = -1;
	
	// 0 - WOODS_FUTUREBOX (STARTROOM)
	// 1 - WOODS_WOODS
	// 2 - WOODS_CELLAR EXIT
	// 3 - WOODS_SHED EXIT
	// 4 - STANDALONE_WOODSSHED
	// 5 - STANDALONE_WOODSGATE
	// 6 - STANDALONE_WOODSCHURCH
	// 7 - STANDALONE_WOODSTREE1
	// 8 - STANDALONE_INTROCAMROOM
	// 9 - WOODS_KILN EXIT
	// 10 - STANDALONE_INTROFINALECARARUN
	// 11 - STANDALONE_SUMMER_WOODSGATE	
	// 12 - STANDALONE_INTROFINALECARAHOUSE
	// 13 - STANDALONE_FUTUREBOX
	// 14 - RIVER_RIVERSIDE (0)
	// 15 - RIVER_WINDMILL (OUTSIDE)
	// 16 - RIVER_WINDMILL (INSIDE)
	// 17 - RIVER_CABIN (STARTROOM)
	// 18 - RIVER_WOODSGATE
	// 19 - GRAVEYARD_SHED
	// 20 - GRAVEYARD_WOODSCHURCH (0)
	// 21 - TREE_HOLLOW 1 SIDE A
	// 22 - TREE_HOLLOW 1 SIDE B
	// 23 - SHED_WOODS
	// 24 - SHED_CELLAR
	// 25 - CELLAR_GRAVEYARDCHURCH
	// 26 - SUMMER_FIELD (STARTROOM)
	// 27 - KILN_WOODS
	
	private static readonly int[] ENV_ROOMINDEX_OFFSET_TABLE = new int[]{0,14,15,17,18,19,21,23,24,26,27};
	
	/// <summary>
	/// Eleven prefixes, matching the eleven entries of ENV_ROOMINDEX_OFFSET_TABLE. Init passes
	/// environment values 0 to 10 as the first room constructor argument. Each offset entry is the
	/// lowest room index built with that value: for example, value 2 ("windmill_") covers rooms 15
	/// and 16, and the table holds 15.
	/// </summary>
	private static string[] ENV_PREFIX_TABLE = new string[]{"woods_", "river_", "windmill_", "cabin_", "gate_", "graveyard_", "tree_", "shed_", "cellar_", "summer_", "kiln_"};
	
	private static readonly float[] LAYER_PARALLAX_SCALER = new float[]{0.2f, 0.4f, 0.6f, 1.0f, 1.0f, 1.2f};
	
	//---- PATH ------------------------------------------------------------------------------------
		
	private int m_nPathInTransition = -1;
	/// <summary>
	/// Both are indices into m_hPathArray, with -1 meaning no path is transitioning. ResetHandlers
	/// sets both back to -1.
	/// </summary>
	private int m_nDestPathInTransition = -1;
	
	public Color m_clrRiverBaseColor = Color.white;
	public Color m_clrRiverDefaultColor = Color.white;
	/// <summary>
	/// The components are written as 0–255 values and divided by 255 to fit Unity's 0–1 Color
	/// range.
	/// </summary>
	public Color m_clrRiverRetreatColor = new Color(209.0f/255.0f, 105.0f/255.0f, 133.0f/255.0f);
	
	//---- MATERIALS -------------------------------------------------------------------------------
	
	static string MATERIAL_RESOURCE_PREFIX = "scenematerials/pfSceneMaterial";
	/// <summary>
	/// The array index is the material index handed to SGSceneMaterial. Slot 17 is built by Init
	/// with the name at index 6, so its own "default" entry is not passed.
	/// </summary>
	static string[] MATERIAL_INDEX_TABLE = new string[]{"woods01", "woods02", "woods03", "woods04", "woods05", "woods06", "shed01", "tree01", "windmill01", "windmill02", "graveyard01", "graveyard02", "characters01", "characters02", "characters03", "characters04", "characters05", "default", "logo01", "cellar01", "cellar02", "summer01", "summer02", "portal01", "portal02", "portal03", "portal04", "portal05", "portal06", "credits", "article01", "note01", "knife01", "finale", "misc", "ui", "companion", "journal01", "journal02", "journal03", "journal04", "journal05", "map"};
	
	//---- PERSISTENT SCENE VARIABLES --------------------------------------------------------------
	
	private float m_fSceneFlickerValue = 1.0f;
	private float m_fSceneFlickerScaler = 1.0f;
	
	private Vector3 m_vGameCameraCustomTransform = new Vector3(0, 0, 1.0f);
	
	//---- HORIZONTAL SCROLLING --------------------------------------------------------------------
	
	private float m_fWalkingCycleHeight = 4.0f;
	
	//---- GAME OBJECTS ----------------------------------------------------------------------------
	
	private Vector3 m_vInputWorldPos = Vector3.zero;
	private Vector3 m_vRelativeInputWorldPos = Vector3.zero;
	
	private Vector2[] m_vTempDistCalc = new Vector2[]{Vector2.zero, Vector2.zero};
	
	/// <summary>
	/// ResetHandlers restores this to full volume (1).
	/// </summary>
	private float m_fAmbienceVolume = 1.0f;
		
	//---- POST PROCESSING -------------------------------------------------------------------------
	
	int m_nUpdateGameViewRequestFrameIndex = -1;
	float m_fTimeSinceUpdateGameViewRequest = 0.5f;
	
	/// <summary>
	/// ResetHandlers zeroes only x and y; z keeps whatever value it already has.
	/// </summary>
	Vector3 m_vGameViewTargetPos = Vector3.zero;
	
	//---- PAUSE SYSTEM ----------------------------------------------------------------------------
	private float[] m_hPreCompanionAudioCategoryVolume = new float[3];
	
	//---- UI ANIMATION VALUES ---------------------------------------------------------------------
	
	private float m_fPathReverseUIAnimTime = 1.8333334f;
		
	/// <summary>
	/// The components are looked up by type-name string on this object, and DeviceSpecific on the
	/// object named "device". A missing object or component leaves a null handle, which Init then
	/// dereferences.
	/// </summary>
	public void ScriptInit(){
		GameUI = (SGGameUI)this.gameObject.GetComponent("SGGameUI");
		GameUtils = (SGGameUtils)this.gameObject.GetComponent("SGGameUtils");
		CoreLogic = (SGCoreLogic)this.gameObject.GetComponent("SGCoreLogic");
		DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");	
		m_bScriptInitiated = true;
	}

	/// <summary>
	/// This depends on ScriptInit having run. Rooms, paths and handlers are created in a fixed
	/// order, and Reset comes last because ResetHandlers uses the handlers and post-effect scripts
	/// built here.
	/// </summary>
	public void Init(){
		Debug.Log("ACTIVATED: GameLogic");
        
        // If several cameras carry the "GameCamera" tag, the last one in the array wins. If none
        // does, m_hGameCamera keeps its previous value.
        Camera[] hCameraArray = Camera.allCameras;
		for(int i = 0; i < hCameraArray.Length; i++){
			if(hCameraArray[i].tag == "GameCamera"){
				m_hGameCamera = hCameraArray[i];
			}
		}
		
		// Retina UI mode swaps in the "loading_retina" object instead of "loading".
		m_hLoading = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(!DeviceSpecific.RETINA_UI_MODE ? "loading" : "loading_retina");
		m_hGameWorld = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld");
		m_hPortalWorld = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld");
		m_hGameViewInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("postfxcamera/rt_gameview");
	
		// Profile parameter 20 selects the walking speed. Any value other than 0, 1 or 2 leaves
		// m_fWalkingSpeedScaler unchanged.
		int nWalkingSpeedProfile = CoreLogic.GameProfile.GetParam(20);
		switch(nWalkingSpeedProfile){
			case 0:{
				m_fWalkingSpeedScaler = 1.0f;
			}break;
			
			case 1:{
				m_fWalkingSpeedScaler = WALKINGSPEED_FAST;
			}break;
			
			case 2:{
				m_fWalkingSpeedScaler = WALKINGSPEED_SLOW;
			}break;
		}
		
		// Profile parameter 21 is passed unchanged to the device quality settings.
		int nGameQualityProfile = CoreLogic.GameProfile.GetParam(21);
		DeviceSpecific.QUALITYSETTINGS.SetQuality(nGameQualityProfile);
		
		m_hScreenCursor = new SGScreenCursor();
		
		
		// The loop skips slot 17, and the line after it fills that slot with a material that keeps
		// index 17 but uses the name at index 6. The other slots are paired with their own names.
		m_hSceneMaterialArray = new SGSceneMaterial[SCENEMATERIAL_COUNT];
		for(int i = 0; i < SCENEMATERIAL_COUNT; i++){
			if(i != 17){
				m_hSceneMaterialArray[i] = new SGSceneMaterial(i, MATERIAL_INDEX_TABLE[i]);
			}
		}
		m_hSceneMaterialArray[17] = new SGSceneMaterial(17, MATERIAL_INDEX_TABLE[6]);
		
		// Precache UI-Related Materials
		m_hSceneMaterialArray[SCENEMATERIAL_UI].Load(0);
		m_hSceneMaterialArray[SCENEMATERIAL_MISC].Load(0);
		m_hSceneMaterialArray[SCENEMATERIAL_COMPANION].Load(0);
		
		m_hSceneMaterialArray[SCENEMATERIAL_JOURNAL_01].Load(0);
		m_hSceneMaterialArray[SCENEMATERIAL_JOURNAL_02].Load(0);
		m_hSceneMaterialArray[SCENEMATERIAL_JOURNAL_03].Load(0);
		m_hSceneMaterialArray[SCENEMATERIAL_JOURNAL_04].Load(0);
		m_hSceneMaterialArray[SCENEMATERIAL_JOURNAL_05].Load(0);
		
		// Init UI Anim Cache here..
		InitIngameUI();
		
		// Init Game Audio Here..
		InitIngameAudio();
		
		// This is created before ResetHandlers, which calls ResetActiveBngd, ApplySnowFade and
		// ApplyBgndColor on it.
		EnviroHandler = new SGEnviroHandler();
		
		// The 28 slots match room indices 0 to 27. Each constructor's third argument equals its
		// slot index.
		m_hRoomArray = new SGRoom[28];
		
		m_hRoomArray[0] = new SGFutureBoxInWoodsRoom(0, 0, 0);
		m_hRoomArray[1] = new SGRoom(0, 0, 1);
		m_hRoomArray[2] = new SGCellarInWoodsRoom(0, 0, 2);
		m_hRoomArray[3] = new SGShedInWoodsRoom(0, 0, 3);
		m_hRoomArray[4] = new SGRoom(0, 0, 4);
		m_hRoomArray[5] = new SGRoom(0, 0, 5);
		m_hRoomArray[6] = new SGRoom(0, 0, 6);
		m_hRoomArray[7] = new SGRoom(0, 0, 7);
		m_hRoomArray[8] = new SGRoom(0, 1, 8);
		m_hRoomArray[9] = new SGKilnInWoodsRoom(0, 0, 9);
		m_hRoomArray[10] = new SGRoom(0, 0, 10);
		m_hRoomArray[11] = new SGRoom(0, 0, 11);
		m_hRoomArray[12] = new SGRaaEntranceRoom(0, 3, 12);
		// Room 13 is also kept in m_hFutureBoxRoomInst for direct access.
		m_hRoomArray[13] = m_hFutureBoxRoomInst = new SGFutureBoxRoom(0, -1, 13);
		
		m_hRoomArray[14] = new SGRiverRoom(1, 0, 14);
		m_hRoomArray[15] = new SGWindmillRoom(2, 1, 15);
		m_hRoomArray[16] = new SGWindmillInside(2, -1, 16);
		m_hRoomArray[17] = new SGRoom(3, 0, 17);
		m_hRoomArray[18] = new SGGateRoom(4, 0, 18);
		m_hRoomArray[19] = new SGGraveyardRoom(5, 2, 19);
		// Slots 19 and 20 hold the same object, so a path into either room index reaches one
		// shared graveyard room instance.
		m_hRoomArray[20] = m_hRoomArray[19];
		m_hRoomArray[21] = new SGRaaTreeRoom(6, 4, 21);
		m_hRoomArray[22] = new SGRaaTreeRoom(6, 4, 22);
		m_hRoomArray[23] = new SGShedInside(7, -1, 23);
		m_hRoomArray[24] = new SGCellarInside(8, -1, 24);
		m_hRoomArray[25] = new SGCellarCaveRoom(8, 1, 25);	
		
		m_hRoomArray[26] = new SGRoom(9, 5, 26);
		m_hRoomArray[27] = new SGKilnInside(10, -1, 27);
		
		
		// Each CreatePath call fills the next two free slots: the "from" endpoint (side 0) and the
		// "to" endpoint (side 1). On an empty array, the first call uses slots 0 and 1 and the
		// second uses 2 and 3.
		m_hPathArray = new SGPath[TOTAL_PATH_COUNT];
		
		// Arguments are the source room, source x, source ground offset, destination room and
		// destination x. This call links room 0 at x -2834 (ground -270) with room 5 at x 660.
		CreatePath(0, -2834, -270, 5, 660);
		
		CreatePath(0, 2119, -272, 1, -950);
		CreatePath(0, -1420, -216, 13, 0);
		CreatePath(1, 880, -332, 2, 600);
		
		CreatePath(5, 287, -280, 2, -1336);
		CreatePath(4, 775, -274, 5, -564);
		CreatePath(2, 1670, -396, 3, -320);
		
		CreatePath(11, -650, -200, 3, 760);
		
		CreatePath(9, -3316, -272, 4, -48);
		CreatePath(9, 2110, -260, 10, -377);
		CreatePath(10, 391, -372, 11, -225);
		
		CreatePath(14, -550, 0, 9, 48);
		
		CreatePath(4, -1070, -352, 6, -20);
		CreatePath(6, -20, -284, 7, 106);
		CreatePath(7, -570, -280, 8, 900);
		CreatePath(8, -550, -200, 15, 668);
		CreatePath(15, -300, 0, 16, 0);
		
		CreatePath(17, -296, -300, 0, -28);
		CreatePath(7, 778, -416, 18, -732);
		CreatePath(3, -1812, -382, 18, 624);
		CreatePath(18, 0, 0, 19, 0);
		CreatePath(19, 0, 0, 20, 0);
		
		CreatePath(11, 600, -260, 12, 0);
		
		CreatePath(3, 140, -32, 23, 0);	
		CreatePath(2, -2240, 0, 24, 0);	
		
		CreatePath(24, 2048.0f, 0, 25, 260);		
		CreatePath(9, -4210, 0, 27, 0);

		// The positions step by 1020, for example -3059 + 1020 = -2039, except across the middle,
		// where -1019 jumps to 1021.
		float[] fTreeForwardPathPosX = new float[]{-3059, -2039, -1019, 1021, 2041, 3061, 4081};
		
		// CreatePath returns the source slot, so +1 is the destination endpoint in room 22. Each
		// of the seven forward paths in room 21 points to that endpoint. SetDestPath is called on
		// the endpoint once per forward path, the last time with the one at x 4081.
		int nTempIndex4 = CreatePath(21, -4079, -260, 22, 0);
		if(nTempIndex4 != -1){
			SGPath hTempPathGet4 = m_hPathArray[nTempIndex4+1];
			for(int nPosIndex = 0; nPosIndex < fTreeForwardPathPosX.Length; nPosIndex++){
				CreateForwardPath(21, fTreeForwardPathPosX[nPosIndex], -260, hTempPathGet4);
			}
		}

		// This mirrors the loop above, linking room 22's forward paths to the endpoint in room 21.
		nTempIndex4 = CreatePath(22, -4079, -260, 21, 0);
		if(nTempIndex4 != -1){
			SGPath hTempPathGet4 = m_hPathArray[nTempIndex4+1];
			for(int nPosIndex = 0; nPosIndex < fTreeForwardPathPosX.Length; nPosIndex++){
				CreateForwardPath(22, fTreeForwardPathPosX[nPosIndex], -260, hTempPathGet4);
			}
		}
		
		// Create Sub-Room Stuff

		m_hRiverPathDecalInst = m_hRoomArray[9].GetLayerItem("layer3_riverpath_decal");
		
		// This decal belongs to room 17, the river cabin.
		SGGameUtils.SGGameObject hTempRiverCabinDecal = m_hRoomArray[17].GetLayerItem("layer3_cabin_decal");
		
		SwitchToOpaqueMaterial(hTempRiverCabinDecal);
		
		// Cache path data
		m_hForwardPathLookupTable = new int[8];
		// Both lookup tables are allocated with eight entries and are not filled here.
		m_hReversePathLookupTable = new int[8];
		
		EffectHandler = new SGEffectHandler();
		EpisodeHandler = new SGEpisodeHandler();
		
		m_hMainMenu = new SGMainMenu();
		
		m_hCompanion = new SGCompanion();
		
		// The screen scaler is 0 at 1024 px width, 1 at 2048 and -0.25 at 768. Bloom blur size
		// therefore goes from 3.0 at 1024 px to 5.5 at 2048 px.
		float fScreenScaler = (DeviceSpecific.SCREENWIDTH - 1024.0f) / 1024.0f;
		
		// Every post-effect script is fetched from "postfxcamera" and gets Init before any of its
		// fields are set.
		BloomScriptInst = (SGPostFastBloom)GameObject.Find("postfxcamera").GetComponent("SGPostFastBloom");
		BloomScriptInst.Init();
		BloomScriptInst.blurSize = 3.0f + (fScreenScaler * 2.5f);
		BloomScriptInst.enabled = DeviceSpecific.QUALITYSETTINGS.USE_POSTFX_BLOOM();
		
		
		BlurScriptInst = (SGPostFastBlur)GameObject.Find("postfxcamera").GetComponent("SGPostFastBlur");
		BlurScriptInst.Init();
		
		FisheyeScriptInst = (SGPostFisheye)GameObject.Find("postfxcamera").GetComponent("SGPostFisheye");
		FisheyeScriptInst.Init();
		
		VignettingScriptInst = (SGPostVignette)GameObject.Find("postfxcamera").GetComponent("SGPostVignette");
		VignettingScriptInst.Init();
		
		// At 1024 px width this gives blur 0.5, spread 0.8 and aberration 1.2. At 2048 px it gives
		// 0.75, 1.4 and 1.9. The blur and spread values are also stored in the m_fVignetteInitial
		// fields.
		m_fVignetteInitialBlur = VignettingScriptInst.blur = 0.5f + (fScreenScaler * 0.25f);
		m_fVignetteInitialBlurSpread = VignettingScriptInst.blurSpread = 0.8f + (fScreenScaler * 0.6f);
		VignettingScriptInst.chromaticAberration = 1.2f + (fScreenScaler * 0.7f);
		VignettingScriptInst.enabled = DeviceSpecific.QUALITYSETTINGS.USE_POSTFX_VIGNETTE();
		
		ColorCorrectionScriptInst = (SGPostColorCorrection)GameObject.Find("postfxcamera").GetComponent("SGPostColorCorrection");
		ColorCorrectionScriptInst.Init();
		
		Reset();
	}
	
	#region Init Helper Methods

	/// <summary>
	/// Position, scale and rotation are written to the transform, the transition data and, for
	/// position and scale, the initial transition values. This keeps all three in agreement. Scale
	/// z is always 1, and rotation is around z only.
	/// </summary>
	private void ParentAndSetup(SGGameUtils.SGGameObject hInst, GameObject hParent, string sName, Vector3 vPos, float fScaleX, float fScaleY, float fRotation, bool bVisible){
		hInst.hGameObject.name = sName;
		hInst.hTransform.parent = hParent.transform;	
		hInst.hTransform.localPosition = hInst.hTransitionData.vPosition = hInst.vTransitionInitialPos = vPos;
		hInst.hTransform.localScale = hInst.hTransitionData.vScale = hInst.vTransitionInitialScale = new Vector3(fScaleX, fScaleY, 1);
		hInst.hTransform.localRotation = hInst.hTransitionData.qRotation = Quaternion.Euler(0, 0, fRotation);
		hInst.hRenderer.enabled = bVisible;
	}

	/// <summary>
	/// This does a linear scan for the first null slot and assumes the slot after it is free too.
	/// The two new endpoints point at each other, and only the source gets the ground offset. It
	/// returns the source slot, or -1 if none is free, in which case nothing is created.
	/// </summary>
	private int CreatePath(int nFromIndex, float fFromPosX, float fFromGroundOffsetY, int nToIndex, float fToPosX){
		int nFoundIndex = -1;
		
		for(int i = 0; i < TOTAL_PATH_COUNT; i++){
			if(m_hPathArray[i] == null){
				nFoundIndex = i;
				break;
			}
		}
		
		if(nFoundIndex != -1){
			m_hPathArray[nFoundIndex] = new SGPath(nFoundIndex, nFromIndex, 0, fFromPosX);
			m_hPathArray[nFoundIndex + 1] = new SGPath(nFoundIndex + 1, nToIndex, 1, fToPosX);
			
			m_hPathArray[nFoundIndex].SetDestPath(m_hPathArray[nFoundIndex + 1]);
			m_hPathArray[nFoundIndex + 1].SetDestPath(m_hPathArray[nFoundIndex]);
			
			m_hPathArray[nFoundIndex].SetFrontTransitionGroundOffsetY(fFromGroundOffsetY);
		}
		
		return nFoundIndex;
	}
	
	/// <summary>
	/// This takes only one free slot. It links the new endpoint to an existing destination, and
	/// that destination back to it. It returns -1 without creating anything when the array is full.
	/// </summary>
	private int CreateForwardPath(int nFromIndex, float fFromPosX, float fFromGroundOffsetY, SGPath hDestPath){
		int nFoundIndex = -1;
		
		for(int i = 0; i < TOTAL_PATH_COUNT; i++){
			if(m_hPathArray[i] == null){
				nFoundIndex = i;
				break;
			}
		}
		
		if(nFoundIndex != -1){
			m_hPathArray[nFoundIndex] = new SGPath(nFoundIndex, nFromIndex, 0, fFromPosX);
			m_hPathArray[nFoundIndex].SetDestPath(hDestPath);	
			
			hDestPath.SetDestPath ( m_hPathArray[nFoundIndex] );
			
			m_hPathArray[nFoundIndex].SetFrontTransitionGroundOffsetY(fFromGroundOffsetY);
		}
		
		return nFoundIndex;
	}
	
	#endregion
	
	/// <summary>
	/// Besides clearing the state fields, this restores the default river color and then clears all
	/// per-play handler state.
	/// </summary>
	private void Reset(){
		m_nResumeState = -1;
		m_nCurrentState = -1;
		m_nPreviousState = -1;
		m_nRequestedState = -1;
		m_fStateTime = 0;

		ApplyRiverColor(m_clrRiverDefaultColor);
		
		ResetHandlers();
	}
	
	/// <summary>
	/// This zeroes transition, touch, scroll, walking, look-around and cutscene-scroll values. It
	/// then returns effects, environment, noise and post-processing to neutral, hides the active
	/// room, recenters the game view and stops audio.
	/// </summary>
	private void ResetHandlers(){
		m_nPathInTransition = -1;
		m_nDestPathInTransition = -1;
		m_bTransitionComplete = false;
		m_bTransitionInProgress = false;
		m_bAutoAdjustInProgress = false;
		m_fCurrentAdjustMinValue = 0;
		m_fCurrentTransitionValue = 0;
		m_fTimeSinceTransitionStart = 0;
		m_fTransitionStartScrollOffset = 0;
		m_fTransitionStartWalkingHeight = 0;
		m_fGlobalPathColorScaler = 0;
		m_fVerticalScrollBlockTimer = 0;
		m_bForceNoScroll = false;
		
		m_bInteractableMode = false;
		m_bFirstFrameOfInteractableMode = false;
		m_fTimeSinceTouchRelease = 0;
		m_bLastFrameTouchInProgress = false;
		
		m_fScrollVelocityX = 0;
		m_fCurrentScrollOffsetX = 0;
		m_fLastFrameScrollOffsetX = 0;
		
		m_fWalkingCycleValue = 0;
		m_fCurrentWalkingSpeed = 0;
		m_fCurrentWalkingHeight = 0;
		m_fWalkingRotationValue = 0;
		m_fWalkingRotateDuration = 0;
		
		m_fGameViewLookAroundScaler = 0;
		m_fHorizontalKeyInputDuration = 0;
		m_fTimeSinceHorizontalKeyInput = 0;
		
		m_fAmbienceVolume = 1;
		
		m_fCutsceneScrollMinTime = 0;
		m_fCutsceneScrollTotalTime = 0;
		m_fCutsceneScrollCurrentTime = 0;
		m_fCutsceneStartScrollOffsetX = 0;
		m_fCutsceneTargetScrollOffsetX = 0;
		
		EffectHandler.Reset();
		
		EnviroHandler.ResetActiveBngd();
		EnviroHandler.ApplySnowFade(0.0f, true);
		EnviroHandler.ApplyBgndColor(1.0f, true);

		m_hNoise.Reset();
			
		SetVignette(0);
		SetColorCorrection(0);
		
		ApplyGameViewFade(0);
		ApplyGameViewBlur(0);
		
		// Bloom is turned off during episode 1 even when the quality settings allow it.
		BloomScriptInst.enabled = DeviceSpecific.QUALITYSETTINGS.USE_POSTFX_BLOOM() && (EpisodeHandler.GetCurrentEpisode() != 1);

		SetDisturbanceFlickerScaler(1);
		
		// The path arrow UIs are hidden and their vertex alpha is set to 0, so they start
		// invisible when shown again.
		m_hPathForwardUI.hRenderer.enabled = false;
		m_hPathReverseUI.hRenderer.enabled = false;
		
		GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathForwardUI, 0);
		GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathReverseUI, 0);
		
		// A room is hidden only if one is active, and the active index is then cleared to -1.
		if(m_nActiveRoomIndex != -1){
			m_hRoomArray[m_nActiveRoomIndex].Hide();
			m_nActiveRoomIndex = -1;
		}
		
		m_fGameViewRotation = 0;
		m_vGameViewTargetPos.x = 0;
		m_vGameViewTargetPos.y = 0;
		
		SetGameViewOffset(0, 0);
		ResetGameCameraCustomTransform();
		
		// The game world is shown and the portal world hidden as the default view.
		SetGameWorldVisible(true);
		SetPortalWorldVisible(false);
		
		StopAllGameAudio(true);
	}
	
	/// <summary>
	/// This starts at 1.0, the same as the scene flicker value. ResetHandlers does not reset it.
	/// </summary>
	private float m_fCompanionFlickerValue = 1.0f;
}
