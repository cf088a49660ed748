/*
 * Sets up and tears down one nested episode of SGGameLogic. The constructor gathers the shared
 * core components, eleven decal parts from room 26, two particle layers and eight flies. Reset and
 * ResetContent put the state fields and visuals back to their starting values. LoadContent,
 * guarded by m_bContentInitiated, builds the animations, the trigger table, the credits text, the
 * message quads and the audio, and UnloadContent releases them again. LoadState restores the
 * puzzle flags from profile parameter 12, and OnEpisodeBegin picks the first state from two of
 * those bits. m_nState drives every query method: -1 means not started, 0 to 8 means active, and 9
 * means finished.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	#region(future_episode)
	public partial class SGFutureEpisode : SGEpisode
	{
// ANIM FRAMEWORK ============================================

//	CREDITS =====================================

		private readonly float[] m_hCreditsTextInitialPosY = new float[]{
			0,
		   -40,
		  -384,
		  -424,
		  -768,
		  -808,
		 -1152,
		 -1192,
		 -1232,
		 -1536,
		 -1576,
		 -1920,
		 -1936,
		 -2604,
		 -2644,
		 -2988,
		 -3028,
		};

//	========================================================= CREDITS
//	FUTURE MESSAGE ==============================================

		private int m_nFutureMessageTextFrame = -1;
		/// <summary>
		/// Like the text frame above, these start at -1, the same value Reset writes back.
		/// </summary>
		private int m_nFutureMessageLineFrame = -1;
		private int m_nFutureMessageNoiseFrame = -1;
		/// <summary>
		/// Starts at 1, and Reset restores 1.
		/// </summary>
		private float m_fFutureMessageFlickerValue = 1;

//	============================================== FUTURE MESSAGE
//	SHADER FADE ANIMATION ==================================

		private int m_nCurrentTransitionAnimState = -1;
		
//	============================================ SHADER FADE ANIMATION

// ======================================== ANIM FRAMEWORK
		
		public SGFutureEpisode()
		{
			// Each shared reference is looked up only while it is still null. GameObject.Find
			// returns null when no "core" or "device" object exists, and the GetComponent call
			// that follows would then throw.
			if(CoreLogic == null)
				CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
			if(GameLogic == null)
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			if(GameUtils == null)
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			if(DeviceSpecific == null)
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");

			// The order of the eleven decals matters. Index 0 keeps its alpha in Reset, and
			// LoadContent builds outro animations only for indices 1 to 6.
			m_hPartArray = new SGGameUtils.SGGameObject[11];
			m_hPartArray[0] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_stina_decal");
			m_hPartArray[1] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_blood01_decal");
			m_hPartArray[2] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_blood02_decal");
			m_hPartArray[3] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_stomach01_decal");
			m_hPartArray[4] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_stomach02_decal");
			m_hPartArray[5] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_stomach03_decal");
			m_hPartArray[6] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_stomach04_decal");
			m_hPartArray[7] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_hair01_decal");
			m_hPartArray[8] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_arm01_decal");
			m_hPartArray[9] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_skirt01_decal");
			m_hPartArray[10] = GameLogic.GetRoomInstance(26).GetLayerItem("layer4_skirt02_decal");

			// The chained assignment writes the same depth into the saved initial position and the
			// live transition position, so Reset, which copies the initial position back, keeps
			// this layering: index 0 at -3, the blood decals at -1 and -2, and the rest at -4.
			m_hPartArray[0].vTransitionInitialPos.z = m_hPartArray[0].hTransitionData.vPosition.z = -3;
			m_hPartArray[1].vTransitionInitialPos.z = m_hPartArray[1].hTransitionData.vPosition.z = -1;
			m_hPartArray[2].vTransitionInitialPos.z = m_hPartArray[2].hTransitionData.vPosition.z = -2;
			m_hPartArray[3].vTransitionInitialPos.z = m_hPartArray[3].hTransitionData.vPosition.z = -4;
			m_hPartArray[4].vTransitionInitialPos.z = m_hPartArray[4].hTransitionData.vPosition.z = -4;
			m_hPartArray[5].vTransitionInitialPos.z = m_hPartArray[5].hTransitionData.vPosition.z = -4;
			m_hPartArray[6].vTransitionInitialPos.z = m_hPartArray[6].hTransitionData.vPosition.z = -4;
			m_hPartArray[7].vTransitionInitialPos.z = m_hPartArray[7].hTransitionData.vPosition.z = -4;
			m_hPartArray[8].vTransitionInitialPos.z = m_hPartArray[8].hTransitionData.vPosition.z = -4;
			m_hPartArray[9].vTransitionInitialPos.z = m_hPartArray[9].hTransitionData.vPosition.z = -4;
			m_hPartArray[10].vTransitionInitialPos.z = m_hPartArray[10].hTransitionData.vPosition.z = -4;

			for(int i=0; i < 11; ++i)
			{
				// Pushes the new depth into each transform right away, so the layering applies
				// before any Reset runs.
				m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
			}

			m_hParticleLayerArray = new SGSummerParticleLayer[2];
			// Two particle layers with fixed parameters. Reset fades both of them to 0.
			m_hParticleLayerArray[0] = new SGSummerParticleLayer(13, -128, 220.0f, 0.8f, 8, 0);
			m_hParticleLayerArray[1] = new SGSummerParticleLayer(14, -220, 220.0f, 1.1f, 0, 10);

			// The range reaches 160 units past each side of the scene. For example, a half-width
			// of 480 gives -640 to 640.
			float fSummerFlyPosXMin = -160.0f - DeviceSpecific.GAMESCENE_HALFWIDTH;
			float fSummerFlyPosXMax =  160.0f + DeviceSpecific.GAMESCENE_HALFWIDTH;

			// All eight flies share the same horizontal range.
			m_hSummerFlyArray = new SGSummerFly[8];
			for(int i=0; i < 8; ++i)
			{
				m_hSummerFlyArray[i] = new SGSummerFly(14, fSummerFlyPosXMin, fSummerFlyPosXMax, 0);
			}
		}

		public override void Reset()
		{
			// With -1, IsEpisodeActive and IsEpisodeFinished both return false until GotoState
			// picks a state.
			m_nState			= -1;
			m_nPuzzleFlags		=  0;
			m_fStateTime		=  0;

			// -1 lies outside index 0, the only index that ChangeTransitionAnim accepts.
			m_nCurrentTransitionAnimState = -1;
			m_fCurrentTransitionAnimTime = 0;

			m_fCurrentCreditsTextOffset = 0;
			m_bCreditsLogoFadeInRequest = false;

			m_bRestartRequested = false;
			m_fTimeSinceRestartRequest = 0;

			m_nActiveMessageIndex = 0;
			m_nFutureMessageTextFrame = -1;
			m_nFutureMessageLineFrame = -1;
			m_nFutureMessageNoiseFrame = -1;
			m_fFutureMessageTextTimer = 0;
			m_fFutureMessageLineTimer = 0;
			m_fFutureMessageNoiseTimer = 0;
			m_fFutureMessageFlickerTimer = 0;
			m_fFutureMessageFlickerValue = 1;
			m_fFutureMessageOutroAutoTrigger = 0;
			
	//	RESET PARTICLE LAYERS ==========
			for(int i=0; i < 2; ++i)
			{
				// Fade 0 for both particle layers and all flies.
				m_hParticleLayerArray[i].ApplyFade(0);
			}
	
	//	RESET SUMMER FLIES =============
			for(int i=0; i < 8; ++i)
			{
				m_hSummerFlyArray[i].ApplyFade(0);
			}
			
	//	RESET SKIRT ANIMATION ==========
			for(int i=0; i < 11; ++i)
			{
				// Copies each part's saved initial scale and position into both its transition
				// data and its transform, which undoes any animation that has run.
				m_hPartArray[i].hTransitionData.vScale = m_hPartArray[i].vTransitionInitialScale;
				m_hPartArray[i].hTransitionData.vPosition = m_hPartArray[i].vTransitionInitialPos;
				m_hPartArray[i].hTransform.localScale	= m_hPartArray[i].hTransitionData.vScale;
				m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
			}

			// Starts at 1, so the first decal keeps its vertex alpha while the other ten are made
			// fully transparent.
			for(int i=1; i < 11; ++i)
			{
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], 0);
			}


			// ResetContent touches objects that exist only after LoadContent, so it is skipped
			// while content is unloaded.
			if(m_bContentInitiated)
				ResetContent();

			// Sets the scaler for material 29, the same material index that LoadContent uses for
			// the logo and the message quads, back to 1.
			GameLogic.SetSceneMaterialColorScaler(29, 1);
		}
		
		/// <summary>
		/// Hides the logo, all credit lines, the message texts and the message quads, puts each
		/// credit line back at its start height, and stops three audio tracks. Reset and the end of
		/// LoadContent call it.
		/// </summary>
		private void ResetContent()
		{
			m_hCurrentTransitionData.Reset();

			m_hCreditsLogo.hRenderer.enabled = false;
			// The vertex color is set back to 1 while the renderer is off.
			GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsLogo, 1);

			m_hRestartText.Hide();

			for(int i=0; i < 17; ++i)
			{
				m_hCreditsTextArray[i].Hide();
				m_hCreditsTextArray[i].SetPositionY(m_hCreditsTextInitialPosY[i] + CREDITS_TEXT_INITIAL_OFFSET );
			}

			for(int i=0; i < 3; ++i)
			{
				m_hFutureMessageTextArray[i].Hide();
			}

			m_hFutureMessageBG.hRenderer.enabled = false;
			m_hFutureMessageLine.hRenderer.enabled = false;
			m_hFutureMessageNoise.hRenderer.enabled = false;
			GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG,  1);

			GameLogic.StopGameAudio(MUSIC_CREDITS, true);
			GameLogic.StopGameAudio(MUSIC_FUTUREMESSAGE, true);
			GameLogic.StopGameAudio(SFX_FUTURE_NEAR_STINA, true);
		}

		/// <summary>
		/// With one transition animation per part, the stride is 1, so part p with animation 0 maps
		/// to slot p. Part 3, for example, gives 3.
		/// </summary>
		private int GetTransAnimIndex(
			int nPartIndex,
			int nTransAnim)
		{
			return nTransAnim + (nPartIndex * 1);
		}

		public override void LoadState()
		{
			// Reset runs first because it clears m_nPuzzleFlags to 0. Reading the profile
			// afterwards keeps the saved flags.
			Reset();

			// Content is loaded now only when the quality setting asks for it; otherwise
			// OnEpisodeBegin loads it.
			if(DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
				LoadContent();
			
			// Parameter 12 is the same slot that SaveState writes.
			m_nPuzzleFlags	= CoreLogic.GameProfile.GetParam(12);
	
			// Once the current episode index is past 8, this episode jumps straight to state 9,
			// which IsEpisodeFinished reports as finished.
			if(GameLogic.EpisodeHandler.GetCurrentEpisode() > 8)
			{
				GotoState(9);
			}
		}

		public override void SaveState()
		{
			// The puzzle flags are the only thing this episode stores in the profile.
			CoreLogic.GameProfile.SetParam(12, m_nPuzzleFlags);
		}
		
	//	CONTENT LOAD =============================================

		public override void LoadContent()
		{
			// Makes repeated calls do nothing, since both LoadState and OnEpisodeBegin call this
			// method.
			if(m_bContentInitiated) return;

			m_bContentInitiated = true;

			m_hCurrentTransitionData			= new SGGameUtils.SGTransitionData();

			// One slot per part. The slots for parts 0 and 7 to 10 stay null, which is why
			// ChangeTransitionAnim checks each slot before using it.
			m_hTransitionAnimation2DArray		= new SGGameUtils.SGTransitionAnimation2D[11];
			for(int i=0; i < 11; ++i)
				m_hTransitionAnimation2DArray[i] = null;
			
			for(int p=1; p <= 6; ++p)
			{
				// Parts 1 to 6 each get an "outro" animation, looked up in "future_stina" under
				// the name of the part's game object.
				m_hTransitionAnimation2DArray[GetTransAnimIndex(p, 0)] = GameUtils.CreateSGTransitionAnimation2DViaResource(
					"future_stina",
					m_hPartArray[p].hGameObject.name,
					"outro"
				);
			}


			m_hFutureMessageAnimation2DArray	= new SGGameUtils.SGTransitionAnimation2D[5];
			m_hFutureMessageAnimation2DArray[0] = GameUtils.CreateSGTransitionAnimation2DViaResource("message", "bg",	"intro");
			m_hFutureMessageAnimation2DArray[1] = GameUtils.CreateSGTransitionAnimation2DViaResource("message", "bg",	"idle");
			m_hFutureMessageAnimation2DArray[2] = GameUtils.CreateSGTransitionAnimation2DViaResource("message", "bg",	"outro");
			m_hFutureMessageAnimation2DArray[3] = GameUtils.CreateSGTransitionAnimation2DViaResource("message", "text01","idle");
			m_hFutureMessageAnimation2DArray[4] = GameUtils.CreateSGTransitionAnimation2DViaResource("message", "text02","idle");
			// The delivery timeline is not loaded from a resource. It is created empty and given
			// its length here, and it only carries triggers.
			m_hFutureMessageDeliveryAnim		= new SGGameUtils.SGTransitionAnimation2D();
			m_hFutureMessageDeliveryAnim.SetLength(102);

			// Maps a local trigger ID to the handle returned by RegisterAnimationTrigger. IDs 0 to
			// 8 sit on part 1's outro, 9 to 15 on the background intro, 16 to 26 on the delivery
			// timeline, and 27 to 29 on the background outro. The three lookup methods below must
			// follow the same grouping.
			m_hAnimationTriggerIndexTable						=  new int[30];
			m_hAnimationTriggerIndexTable[0]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(419,	    420);
			m_hAnimationTriggerIndexTable[1]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(240,	400);
			m_hAnimationTriggerIndexTable[2]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(380,		420);
			m_hAnimationTriggerIndexTable[3]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(200,	    400);
			m_hAnimationTriggerIndexTable[4]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(300,	420);
			m_hAnimationTriggerIndexTable[5]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(00,  80);
			m_hAnimationTriggerIndexTable[6]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(30,  110);
			m_hAnimationTriggerIndexTable[7]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(60,  140);
			m_hAnimationTriggerIndexTable[8]					=  m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].RegisterAnimationTrigger(90,  170);
			m_hAnimationTriggerIndexTable[9]					=  m_hFutureMessageAnimation2DArray[0].RegisterAnimationTrigger(2,   4);
			m_hAnimationTriggerIndexTable[10]					=  m_hFutureMessageAnimation2DArray[0].RegisterAnimationTrigger(21,  24);
			m_hAnimationTriggerIndexTable[11]					=  m_hFutureMessageAnimation2DArray[0].RegisterAnimationTrigger(28,  30);
			m_hAnimationTriggerIndexTable[12]					=  m_hFutureMessageAnimation2DArray[0].RegisterAnimationTrigger(40,  54);
			m_hAnimationTriggerIndexTable[13]					=  m_hFutureMessageAnimation2DArray[0].RegisterAnimationTrigger(62,  68);
			m_hAnimationTriggerIndexTable[14]					=  m_hFutureMessageAnimation2DArray[0].RegisterAnimationTrigger(80,  90);
			m_hAnimationTriggerIndexTable[15]					=  m_hFutureMessageAnimation2DArray[0].RegisterAnimationTrigger(95,  110);

			// The loop below opens eleven windows, each 240 long and each starting 330 after the
			// one before (240 + 90). The first runs from 60 to 300, the second from 390 to 630,
			// and the last from 3360 to 3600, filling IDs 16 to 26.
			int nMessageDeliveryDelay				= 60;
			int nMessageDeliveryDelayLength			= 240;
			int nMessageDeliveryDelayCounter		= 90;

			for(int i=0; i< 11; ++i )
			{
				m_hAnimationTriggerIndexTable[16 + i]		=  m_hFutureMessageDeliveryAnim.RegisterAnimationTrigger(nMessageDeliveryDelay, nMessageDeliveryDelay + nMessageDeliveryDelayLength);
				nMessageDeliveryDelay						+= nMessageDeliveryDelayLength;
				nMessageDeliveryDelay						+= nMessageDeliveryDelayCounter;
			}

			m_hAnimationTriggerIndexTable[27]					=  m_hFutureMessageAnimation2DArray[2].RegisterAnimationTrigger(0,  14);
			m_hAnimationTriggerIndexTable[28]					=  m_hFutureMessageAnimation2DArray[2].RegisterAnimationTrigger(22,  28);
			m_hAnimationTriggerIndexTable[29]					=  m_hFutureMessageAnimation2DArray[2].RegisterAnimationTrigger(50,  70);


			// Every object created below is parented under this node.
			GameObject hPuzzleNode = GameObject.Find("gameworld/puzzle");
			
			m_hCreditsLogo = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				SGGameLogic.MATERIAL_RESOURCE_PREFIX + 29,
				Vector3.zero,
				new Vector3(176, 208, 1),
				Vector3.zero);
			m_hCreditsLogo.hGameObject.name			= "creditslogo";
			m_hCreditsLogo.hTransform.parent		= hPuzzleNode.transform;
			GameUtils.GameObjectHandler.SetPolygonUV(m_hCreditsLogo.hMesh, (352.0f/2048.0f),(1664.0f/4096.0f), 0.75f,0);

			// Seventeen lines, matching the seventeen entries in m_hCreditsTextInitialPosY.
			m_hCreditsTextArray = new SGGameUI.SGTextRect[17];
			for(int i=0; i < 17; ++i)
			{
				m_hCreditsTextArray[i] = new SGGameUI.SGTextRect();
			}
			
			m_hCreditsTextArray[ 0].Init(0,0,-1,0,26,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 1].Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 2].Init(0,0,-1,0,26,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 3].Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 4].Init(0,0,-1,0,26,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 5].Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 6].Init(0,0,-1,0,32,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 7].Init(0,0,-1,0,26,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 8].Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[ 9].Init(0,0,-1,0,26,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[10].Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[11].Init(0,0,-1,0,26,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[12].Init(0,0,-1,0,42,TextAnchor.UpperCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[13].Init(0,0,-1,0,26,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[14].Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[15].Init(0,0,-1,0,26,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hCreditsTextArray[16].Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);

			for(int i=0; i < 17; ++i)
			{
				// The credit strings are read from consecutive localisation entries, so line i
				// uses the UID of SGT_CREDITS_01 plus i. This needs seventeen entries in a row.
				m_hCreditsTextArray[i].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_CREDITS_01) + i]);
			}

			// The background is placed at z 100 and made 64 units larger than the scene in each
			// direction. OnResolutionChange recomputes the same scale.
			m_hFutureMessageBG = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				SGGameLogic.MATERIAL_RESOURCE_PREFIX + 29,
				new Vector3(0,0,100),
				new Vector3(DeviceSpecific.GAMESCENE_WIDTH+64f,DeviceSpecific.GAMESCENE_HEIGHT+64f,1),
				Vector3.zero);
			m_hFutureMessageBG.hGameObject.name		= "futurebg";
			m_hFutureMessageBG.hTransform.parent	= hPuzzleNode.transform;
			GameLogic.SwitchToOpaqueMaterial(m_hFutureMessageBG);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hFutureMessageBG.hMesh, (2304.0f/4096.0f), (6400.0f/8192.0f), 0.0f,(1792.0f/8192.0f));

			// The line's y scale is the scene width plus 16. OnResolutionChange keeps that y scale
			// in step when the resolution changes.
			m_hFutureMessageLine = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				SGGameLogic.MATERIAL_RESOURCE_PREFIX + 29,
				new Vector3(0,0,90),
				new Vector3(16, DeviceSpecific.GAMESCENE_WIDTH+16f,1),
				new Vector3(0,0,90));
			m_hFutureMessageLine.hGameObject.name	= "futureline";
			m_hFutureMessageLine.hTransform.parent	= hPuzzleNode.transform;

			m_hFutureMessageNoise = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				SGGameLogic.MATERIAL_RESOURCE_PREFIX + 29,
				new Vector3(0,0,90),
				Vector3.one,
				Vector3.zero);
			m_hFutureMessageNoise.hGameObject.name	= "futurenoise";
			m_hFutureMessageNoise.hTransform.parent	= hPuzzleNode.transform;

			m_hFutureMessageTextArray = new SGGameUI.SGTextRect[3];
			for(int i=0; i < 3; ++i)
			{
				m_hFutureMessageTextArray[i] = new SGGameUI.SGTextRect();
				// The message text is black, while the credits and restart text are white.
				m_hFutureMessageTextArray[i].Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.black);
			}

			m_hRestartText = new SGGameUI.SGTextRect();
			m_hRestartText.Init(0,0,-1,0,42,TextAnchor.MiddleCenter,TextAlignment.Center,Color.white);
			m_hRestartText.SetText(SGLocalization.TEXT[SGLocalization.SGT_RESTART]);

			GameUtils.AudioHandler.LoadAudio(MUSIC_CREDITS);
			GameUtils.AudioHandler.LoadAudio(MUSIC_FUTUREMESSAGE);
			GameUtils.AudioHandler.LoadAudio(MUSIC_AMBIENCE_SUMMER);
			// The loop loads every audio ID from SFX_GRASS_WALK_01 through
			// SFX_FUTUREMESSAGE_DISTURBANCE_03 inclusive. UnloadContent walks the same range.
			for (int i=SFX_GRASS_WALK_01; i <= SFX_FUTUREMESSAGE_DISTURBANCE_03; ++i)
			{
				GameUtils.AudioHandler.LoadAudio(i);
			}
			
			
			// Leaves all new objects hidden and at their start positions. It can run here because
			// every object it touches now exists.
			ResetContent();
		}
		
		public override void UnloadContent()
		{				
			// Does nothing when content was never loaded, or when the bootload setting keeps all
			// episode content loaded.
			if(m_bContentInitiated == false || DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
				return;

			m_bContentInitiated = false;
		
			m_hCurrentTransitionData			= null;
	
			m_hFutureMessageDeliveryAnim		= null;
			m_hTransitionAnimation2DArray		= null;
			m_hAnimationTriggerIndexTable		= null;
			m_hFutureMessageAnimation2DArray	= null;

			// Each object is released before its reference is dropped. This list must match what
			// LoadContent creates.
			m_hCreditsLogo.Release();
			m_hCreditsLogo = null;

			for(int i=0; i < 17; ++i)
			{
				m_hCreditsTextArray[i].Release();
			}
			m_hCreditsTextArray = null;

			m_hFutureMessageBG.Release();
			m_hFutureMessageBG = null;
			m_hFutureMessageLine.Release();
			m_hFutureMessageLine = null;
			m_hFutureMessageNoise.Release();
			m_hFutureMessageNoise = null;

			for(int i=0; i < 3; ++i)
			{
				m_hFutureMessageTextArray[i].Release();
			}
			m_hFutureMessageTextArray = null;

			m_hRestartText.Release();
			m_hRestartText = null;
			
			GameUtils.AudioHandler.UnloadAudio(MUSIC_CREDITS);
			GameUtils.AudioHandler.UnloadAudio(MUSIC_FUTUREMESSAGE);
			GameUtils.AudioHandler.UnloadAudio(MUSIC_AMBIENCE_SUMMER);
			for (int i=SFX_GRASS_WALK_01; i <= SFX_FUTUREMESSAGE_DISTURBANCE_03; ++i)
			{
				GameUtils.AudioHandler.UnloadAudio(i);
			}
		}

//	========================================== CONTENT LOAD
		
		public override void OnEpisodeBegin()
		{
			// Does nothing if the content is already loaded.
			LoadContent();

			// If bit 1 is clear, the episode starts at state 0. If bit 1 is set and bit 2 is
			// clear, it starts at 3. If both are set, it starts at 5. For example, flags 2 give
			// state 0, flags 1 give state 3, and flags 3 give state 5.
			if((m_nPuzzleFlags & 1) == 0)
				GotoState(0);
			else if((m_nPuzzleFlags & 2) == 0)
				GotoState(3);
			else
				GotoState(5);
		}

		public override bool IsEpisodeActive()
		{
			// States 0 to 8 count as active, while -1 (not started) and 9 (finished) do not.
			return  m_nState != -1 && m_nState < 9;
		}
		
		public override bool IsEpisodeFinished()
		{
			return m_nState == 9;
		}

		public override void OnResolutionChange()
		{
			// The chained assignment updates both the saved initial scale and the current scale,
			// then copies the result into the transform.
			m_hFutureMessageBG.hTransitionData.vScale		= m_hFutureMessageBG.vTransitionInitialScale
															= new Vector3(DeviceSpecific.GAMESCENE_WIDTH+64f,DeviceSpecific.GAMESCENE_HEIGHT+64f,1);
			m_hFutureMessageBG.hTransform.localScale	= m_hFutureMessageBG.hTransitionData.vScale;
			m_hFutureMessageLine.hTransitionData.vScale.y	= m_hFutureMessageLine.vTransitionInitialScale.y
															= DeviceSpecific.GAMESCENE_WIDTH+16f;
			m_hFutureMessageLine.hTransform.localScale = m_hFutureMessageLine.hTransitionData.vScale;
		}

		public override int GetCurrentHintScenarioIndex() 
		{
			// States 0 to 2 use hint scenario 22. All later states report -1.
			if(m_nState < 3)
				return 22;

			return -1;
		}
		
		public override void OnChangeActiveRoom(int nRoomIndex)
		{
		}

		public override void OnCompanionTransition(float fValue)
		{
		}

		public bool IsCreditsRolling()
		{
			// States 3 to 7. This range overlaps IsFutureMessage (5 to 7), while state 8 belongs
			// to IsWalkAgain.
			return m_nState >= 3 && m_nState < 8; 
		}

		public bool IsFutureMessage()
		{
			return m_nState >= 5 && m_nState <= 7; 
		}

		public bool IsWalkAgain()
		{
			return m_nState == 8;
		}
		
		public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
		{
			bool bIsPosInteractable	= false;
			switch(m_nState)
			{
				case 8:																			// FINAL TIMER WAIT BUTTON PROMPT
					// In state 8, input is accepted only after m_fStateTime passes 2. Every other
					// state rejects it.
					bIsPosInteractable = m_fStateTime > 2;
					break;
			}

			return bIsPosInteractable;
		}

		
		private void ChangeTransitionAnim(int nTransAnim)
		{
			// Index 0 is the only accepted value, since each part has a single transition
			// animation.
			if(nTransAnim < 0 || nTransAnim >= 1)
				return;

			// Restarts the time and clears the trigger flags on every non-null part animation at
			// this index, so their triggers can report again.
			m_fCurrentTransitionAnimTime	= 0;
			m_nCurrentTransitionAnimState   = nTransAnim;
			
			for(int i=0; i < 11; ++i)
			{
				// Uses stride 1, the same as GetTransAnimIndex.
				int nPartIndex	= i * 1;
				
				if(m_hTransitionAnimation2DArray[nTransAnim + nPartIndex] != null)
				{
					m_hTransitionAnimation2DArray[nTransAnim + nPartIndex].ClearAnimationTriggerFlags();
				}
			}
		}
		
		private bool IsAnimationTriggerActive(int nID)
		{
			bool bIsActive		= false;
			// Sends each ID to the animation it was registered on in LoadContent. IDs outside 0 to
			// 29 return false.
			switch(nID)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					bIsActive		= m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
					bIsActive		= m_hFutureMessageAnimation2DArray[0].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
					bIsActive		= m_hFutureMessageDeliveryAnim.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
				case 27:
				case 28:
				case 29:
					bIsActive		= m_hFutureMessageAnimation2DArray[2].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
			}
			return bIsActive;
		}
		
		private bool IsAnimationTriggerFinished(int nID)
		{
			// Uses the same ID grouping as IsAnimationTriggerActive. Unknown IDs return false.
			bool bIsFinished = false;
			switch(nID)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					bIsFinished = m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
					bIsFinished	= m_hFutureMessageAnimation2DArray[0].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID],		true);
					break;
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
					bIsFinished = m_hFutureMessageDeliveryAnim.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
				case 27:
				case 28:
				case 29:
					bIsFinished = m_hFutureMessageAnimation2DArray[2].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
			}
			return bIsFinished;
		}
		
		private float GetAnimationTriggerInterpolator(int nID)
		{
			// Uses the same ID grouping as well. IDs outside 0 to 29 return 0.
			float fValue	= 0;
			switch(nID)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					fValue = m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
					fValue = m_hFutureMessageAnimation2DArray[0].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
					fValue = m_hFutureMessageDeliveryAnim.GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
				case 27:
				case 28:
				case 29:
					fValue = m_hFutureMessageAnimation2DArray[2].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
			}
			return fValue;
		}
	}

	#endregion
}
