/*
 * Runs the life cycle of the Raa episode inside SGGameLogic. It resets runtime state, builds and
 * releases the episode's scene objects, animations and audio, saves and restores puzzle progress
 * through game profile parameter 7, and picks a starting state from that progress. Reset clears
 * puzzle, music, shake and scene values, but it touches the objects built by LoadContent only when
 * m_bContentInitiated is set, because those arrays are null until then. LoadContent does nothing
 * on repeat calls. UnloadContent does nothing while the quality settings keep all episode content
 * loaded. State -1 means not started and state 17 means finished. Room changes feed the tree
 * puzzle's correct and wrong handling.
 */
using UnityEngine;


public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGRaaEpisode : SGEpisode
	{
		/// <summary>
		/// Returns the episode to state -1 with all progress bits cleared. LoadState reloads the
		/// bits from the profile right after calling this.
		/// </summary>
		public override void Reset()
		{
			m_nState					= -1;
			m_nPuzzleFlags				= 0;
			m_fStateTime				= 0;
			m_bTouchReleaseRequired		= false;
			m_nLastKnownRaaRoomIndex	= -1;

			// Zeroes every music fade value and clears the in-progress flag so no fade carries
			// over into the next run.
			m_fRaaMusicFadeScaler 			= 0f;
			m_fRaaMusicTargetVolume 		= 0f;
			m_fRaaMusicCurrentVolume 		= 0f;
			m_fRaaMusicPreviousVolume 		= 0f;
			m_fRaaMusicFadeInterpolator 	= 0f;
			m_bRaaMusicFadeInProgress 		= false;

			m_nOwlPuzzleFlag				= 0;
			m_nOwlAchievementCorrectCount	= 0;
			// Every one of the 8 owl input slots is set to -1.
			for (int i = 0; i < 8; i++)
				m_hOwlPuzzleCurrentInput[i] = -1;

			m_nTreePuzzleCorrectCount		= 0;
			m_nTreePuzzleOldCorrectCount	= 0;
			m_fTimeSincePuzzleLoopPlay		= 0f;
			m_fTreePuzzleCurrentLoopVolume	= 0f;
			// Starts at 1 rather than 0. A wrong path in OnChangeActiveRoom sets it to 0, so the
			// start value differs from the value just after a wrong path.
			m_fTimeSinceWrongPath			= 1f;

			m_fGameWorldShakeX = 0;
			m_fGameWorldShakeY = 0;
			m_fGameWorldShakeTimer = 0;

			m_hRaa.Reset();
			m_hRaaKey.Reset();
			m_hLeftOwl.Reset();
			m_hRightOwl.Reset();
			m_hScaryDoll.Reset();
			m_hWaterKeyEffects.Reset();

			// Clears the flower path effect index and restores all 9 flower path meshes to full
			// vertex alpha.
			m_nFlowerPathEffectIndex = -1;
			for ( int i = 0; i < 9; ++i )
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hFlowerPathInstArray[i], 1f );

			// entrance part
			
			for ( int i = 0; i < 6; ++i )
			{
				// The chained assignment writes the initial scale into both the transition data
				// and the transform, so the two stay in step.
				m_hEntrancePartInstArray[i].hTransform.localScale = m_hEntrancePartInstArray[i].hTransitionData.vScale = m_hEntrancePartInstArray[i].vTransitionInitialScale;
				m_hEntrancePartInstArray[i].hTransform.localPosition = m_hEntrancePartInstArray[i].hTransitionData.vPosition = m_hEntrancePartInstArray[i].vTransitionInitialPos;
			}
			// Restores the UV rects of entrance parts 1 and 3. Both use a 0.09375 by 0.375 rect
			// and differ only in U offset, 0 against 0.109375.
			GameUtils.GameObjectHandler.SetPolygonUV( m_hEntrancePartInstArray[1].hMesh, 0.09375f, 0.375f, 0, 0 );
			GameUtils.GameObjectHandler.SetPolygonUV( m_hEntrancePartInstArray[3].hMesh, 0.09375f, 0.375f, 0.109375f, 0 );

			// intro part
			for ( int i = 0; i < 4; ++i )
			{
				// Intro parts reset their position only in the transition data. Their batch entry
				// is invalidated and its color value set to 0.
				m_hTreeIntroPartInstArray[i].hTransitionData.vPosition = m_hTreeIntroPartInstArray[i].vTransitionInitialPos;
				GameUtils.BatchHandler.InvalidateBatchData( m_hTreeIntroPartInstArray[i].nBatchID, m_hTreeIntroPartInstArray[i].nBatchIndex );
				GameUtils.BatchHandler.UpdateBatchColorDataSingleValue( m_hTreeIntroPartInstArray[i].nBatchID, m_hTreeIntroPartInstArray[i].nBatchIndex, 0 );
			}
			
			// outro part
			m_nCurrentBloodAnimFrame = 0;
			// The outro blood animation restarts at frame 0 with full alpha.
			m_fTreeOutroBloodAlpha = 1f;
			for ( int i = 0; i < TREEOUTROPART_COUNT; ++i )
			{
				// Applies key 0 of each outro part's animation, then puts the initial z back over
				// the z from the key. CopyToTransform must come last so the transform shows the
				// corrected z.
				m_hTreeOutroPartAnimArray[i].ApplyValuesBasedOnKey( 0, m_hTreeOutroPartInstArray[i].hTransitionData );
				m_hTreeOutroPartInstArray[i].hTransitionData.vPosition.z = m_hTreeOutroPartInstArray[i].vTransitionInitialPos.z;
				m_hTreeOutroPartInstArray[i].hTransitionData.CopyToTransform( m_hTreeOutroPartInstArray[i].hTransform );
			}


			// tree puzzle
			for ( int i = 0; i < 8; ++i )
				m_hTreePuzzlePathArray[i].Reset();

			// All 12 fireflies, 3 fog layers and 3 particle layers fade to 0.
			for ( int i = 0; i < 12; ++i )
				m_hFireFlyArray[i].ApplyFade( 0f );
				
			for ( int i = 0; i < 3; ++i )
				m_hRaaTreeFogArray[i].ApplyFade( 0f );

			for ( int i = 0; i < 3; ++i )
				m_hParticleLayerArray[i].ApplyFade( 0f );


			// The content arrays exist only between LoadContent and UnloadContent, so ResetContent
			// runs only while the flag is set.
			if ( m_bContentInitiated )
				ResetContent();
		}
		
		
		/// <summary>
		/// Hides every object built by LoadContent and rewinds the water key parts to animation key
		/// 0. It needs those arrays, so it is called at the end of LoadContent and from Reset when
		/// content is loaded.
		/// </summary>
		private void ResetContent()
		{
			// steals tree part
			for ( int i = 0; i < 26; ++i )
				m_hStealPartInstArray[i].hRenderer.enabled = false;

			// tree outro blood
			for ( int i = 0; i < 2; ++i )
				m_hTreeOutroBloodArray[i].hRenderer.enabled = false;
		
		
			// raa key insert part
			m_hWaterKeyBlobInst.hRenderer.enabled = false;
			// The blob is hidden twice, by disabling its renderer and by setting its vertex alpha
			// to 0.
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hWaterKeyBlobInst, 0f );
			
			for ( int i = 0; i < 27; ++i )
			{
				m_hWaterKeyPartArray[i].hRenderer.enabled = false;
				// Same rewind as the outro parts: key 0 values, initial z restored, then copied to
				// the transform.
				m_hWaterKeyPartAnimArray[i].ApplyValuesBasedOnKey( 0, m_hWaterKeyPartArray[i].hTransitionData );
				m_hWaterKeyPartArray[i].hTransitionData.vPosition.z = m_hWaterKeyPartArray[i].vTransitionInitialPos.z;
				m_hWaterKeyPartArray[i].hTransitionData.CopyToTransform( m_hWaterKeyPartArray[i].hTransform );
			}

			// raa key parts
			for ( int i = 0; i < 5; ++i )
				m_hWaterSplashArray[i].hRenderer.enabled = false;

		}
	

		/// <summary>
		/// Reset runs first, so the saved bits read from parameter 7 replace the cleared ones. If
		/// the current episode index is above 3, the episode jumps straight to state 17, which
		/// IsEpisodeFinished reports as finished.
		/// </summary>
		public override void LoadState()
		{
			Reset();

			// With the preload setting on, content is built here. UnloadContent refuses to release
			// it under that same setting, so it stays resident.
			if ( DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT() )
				LoadContent();

			m_nPuzzleFlags = CoreLogic.GameProfile.GetParam( 7 );

			if ( GameLogic.EpisodeHandler.GetCurrentEpisode() > 3 )
				GotoState( 17 );
		}
		
		
		/// <summary>
		/// Saves only the progress bits, not m_nState. OnEpisodeBegin rebuilds the state from these
		/// bits.
		/// </summary>
		public override void SaveState()
		{
			CoreLogic.GameProfile.SetParam( 7, m_nPuzzleFlags );
		}
		
		
		/// <summary>
		/// Builds the steal scene, the outro blood, the water key parts and splashes, their
		/// animations and triggers, and the episode's audio. The flag is set before any work, so a
		/// second call returns at once.
		/// </summary>
		public override void LoadContent()
		{
			if ( m_bContentInitiated )
				return;
			
			m_bContentInitiated = true;

			m_hRaa.LoadContent();
			m_hRaaKey.LoadContent();
			m_hLeftOwl.LoadContent();
			m_hRightOwl.LoadContent();
			m_hScaryDoll.LoadContent();

			// Serves as the parent for the steal hierarchy, the blood quads and the water key
			// hierarchy.
			GameObject hGameWorld = GameObject.Find( "gameworld/puzzle" );


			// raa steals child
			
			m_hStealPartParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy( "steal", GameLogic.GetSceneMaterial( 16 ), 16 );
			m_hStealPartParent.hTransform.parent = hGameWorld.transform;
			m_hStealPartParent.vTransitionInitialPos = m_hStealPartParent.hTransitionData.vPosition = new Vector3( 0, 0, 0 );
			m_hStealPartParent.hTransform.localPosition = m_hStealPartParent.hTransitionData.vPosition;

			// Holds 26 steal parts: 13 named ones, then 13 particles whose names come from i+1 in
			// two-digit form. For example, i=0 gives steal_blackparticle_01 in slot 13.
			m_hStealPartInstArray = new SGGameUtils.SGGameObject[26];
			m_hStealPartInstArray[ 0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_space" );
			m_hStealPartInstArray[ 1] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_raaface" );
			m_hStealPartInstArray[ 2] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_border_l" );
			m_hStealPartInstArray[ 3] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_border_r" );
			m_hStealPartInstArray[ 4] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_stars01" );
			m_hStealPartInstArray[ 5] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_stars02" );
			m_hStealPartInstArray[ 6] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_stars03" );
			m_hStealPartInstArray[ 7] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_tree01" );
			m_hStealPartInstArray[ 8] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_tree02" );
			m_hStealPartInstArray[ 9] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_tree03" );
			m_hStealPartInstArray[10] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_tree04" );
			m_hStealPartInstArray[11] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_fgtree01" );
			m_hStealPartInstArray[12] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_fgtree02" );
			for ( int i = 0; i < 13; ++i )
				m_hStealPartInstArray[13+i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/steal/steal_blackparticle_" + (i+1).ToString("d2") );

			for ( int i = 0; i < 26; ++i )
			{
				m_hStealPartInstArray[i].hRenderer.enabled = false;
				// Negates the z found in the scene, for example 5 becomes -5. The chained
				// assignment then stores the result as both the initial position and the transform
				// position.
				m_hStealPartInstArray[i].hTransitionData.vPosition.z *= -1;
				m_hStealPartInstArray[i].hTransform.localPosition = m_hStealPartInstArray[i].vTransitionInitialPos = m_hStealPartInstArray[i].hTransitionData.vPosition;
			}

			// Each steal part gets one animation, looked up in the "steal" resource by that part's
			// GameObject name, with "scene".
			m_hStealPartAnimArray = new SGGameUtils.SGTransitionAnimation2D[26];
			for ( int i = 0; i < 26; ++i )
				m_hStealPartAnimArray[i] = GameUtils.CreateSGTransitionAnimation2DViaResource( "steal", m_hStealPartInstArray[i].hGameObject.name, "scene" );

			
			// tree outro blood
			m_hTreeOutroBloodArray = new SGGameUtils.SGGameObject[2];
			for ( int i = 0; i < 2; ++i )
			{
				// Builds two quads from material resource 15, each 160 by 48 at y -172. The second
				// sits at z -22, one step in front of the first at -21.
				m_hTreeOutroBloodArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource( SGGameLogic.MATERIAL_RESOURCE_PREFIX + 15 );
				m_hTreeOutroBloodArray[i].hTransform.parent = hGameWorld.transform;
				m_hTreeOutroBloodArray[i].hGameObject.name = "treeoutroblood";
				m_hTreeOutroBloodArray[i].hTransform.localScale = m_hTreeOutroBloodArray[i].vTransitionInitialScale = m_hTreeOutroBloodArray[i].hTransitionData.vScale = new Vector3( 160, 48, 1 );
				m_hTreeOutroBloodArray[i].hTransform.localPosition = m_hTreeOutroBloodArray[i].vTransitionInitialPos = m_hTreeOutroBloodArray[i].hTransitionData.vPosition = new Vector3( 0, -172f, -21f-i );
			}
			
			// raa key insert part
			m_hWaterKeyParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy( "waterkey", GameLogic.GetSceneMaterial( 15 ), 15 );
			m_hWaterKeyParent.hTransform.parent = hGameWorld.transform;
			// The water key hierarchy sits at z -23, in front of the blood quads at -21 and -22.
			m_hWaterKeyParent.vTransitionInitialPos = m_hWaterKeyParent.hTransitionData.vPosition = new Vector3( 0, 0, -23 );
			m_hWaterKeyParent.hTransform.localPosition = m_hWaterKeyParent.hTransitionData.vPosition;

			// Builds the blob effect from material resource 34 as a child of the water key parent,
			// at local z -1 with scale 96 by 160 and a fixed UV rect.
			m_hWaterKeyBlobInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource( SGGameLogic.MATERIAL_RESOURCE_PREFIX + 34 );
			m_hWaterKeyBlobInst.hTransform.parent = m_hWaterKeyParent.hTransform;
			m_hWaterKeyBlobInst.hGameObject.name = "effect";
			m_hWaterKeyBlobInst.vTransitionInitialPos.z = m_hWaterKeyBlobInst.hTransitionData.vPosition.z = -1f;
			m_hWaterKeyBlobInst.vTransitionInitialScale = m_hWaterKeyBlobInst.hTransitionData.vScale = new Vector3( 96, 160, 1 );
			m_hWaterKeyBlobInst.hTransform.localScale = m_hWaterKeyBlobInst.hTransitionData.vScale;
			m_hWaterKeyBlobInst.hTransform.localPosition = m_hWaterKeyBlobInst.hTransitionData.vPosition;
			GameUtils.GameObjectHandler.SetPolygonUV( m_hWaterKeyBlobInst.hMesh, 0.09375f, 0.15625f, 0.609375f, 0.609375f );

			// Slot 0 holds the full key at z 0, and its mesh is prepared for polygon UV changes.
			// Slots 1 to 26 hold the numbered drops at z -1.
			m_hWaterKeyPartArray = new SGGameUtils.SGGameObject[27];
			m_hWaterKeyPartArray[ 0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/waterkey/key_full" );
			m_hWaterKeyPartArray[ 0].vTransitionInitialPos.z = m_hWaterKeyPartArray[ 0].hTransitionData.vPosition.z = 0;
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV( m_hWaterKeyPartArray[ 0].hMesh );

			for ( int i = 0; i < 26; ++i )
			{
				m_hWaterKeyPartArray[1+i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "gameworld/puzzle/waterkey/key_drop_" + (i+1).ToString("d2") );
				m_hWaterKeyPartArray[1+i].vTransitionInitialPos.z = m_hWaterKeyPartArray[1+i].hTransitionData.vPosition.z = -1f;
			}

			// All 27 parts start hidden, with transforms synced to their transition positions.
			for ( int i = 0; i < 27; ++i )
			{
				m_hWaterKeyPartArray[i].hRenderer.enabled = false;
				m_hWaterKeyPartArray[i].hTransform.localPosition = m_hWaterKeyPartArray[i].hTransitionData.vPosition;
			}

			// Each part's animation is looked up in the "waterkey" resource by the part's name,
			// with "liquify".
			m_hWaterKeyPartAnimArray = new SGGameUtils.SGTransitionAnimation2D[27];
			for ( int i = 0; i < 27; ++i )
				m_hWaterKeyPartAnimArray[i] = GameUtils.CreateSGTransitionAnimation2DViaResource( "waterkey", m_hWaterKeyPartArray[i].hGameObject.name, "liquify" );

			// raa key insert splashes
			m_hWaterSplashArray = new SGGameUtils.SGGameObject[5];
			// Builds five splash quads from material resource 15, each 64 by 32. They are parented
			// to the water key parent at fixed local positions with z -1, and those values become
			// their initial transition values.
			for ( int i = 0; i < 5; ++i )
			{
				m_hWaterSplashArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource( SGGameLogic.MATERIAL_RESOURCE_PREFIX + 15 );
				m_hWaterSplashArray[i].hTransform.parent = m_hWaterKeyParent.hTransform;
				m_hWaterSplashArray[i].hGameObject.name = "splash" + i;

				m_hWaterSplashArray[i].hTransitionData.vScale.x = 64;
				m_hWaterSplashArray[i].hTransitionData.vScale.y = 32;
				switch ( i )
				{
					case 0: m_hWaterSplashArray[i].hTransitionData.vPosition = new Vector3( 17.4f, -167.1f, -1f ); break;
					case 1: m_hWaterSplashArray[i].hTransitionData.vPosition = new Vector3( -18.4f, -185.2f, -1f ); break;
					case 2: m_hWaterSplashArray[i].hTransitionData.vPosition = new Vector3( 20f, -186f, -1f ); break;
					case 3: m_hWaterSplashArray[i].hTransitionData.vPosition = new Vector3( 4.1f, -191f, -1f ); break;
					case 4: m_hWaterSplashArray[i].hTransitionData.vPosition = new Vector3( -8.7f, -176.9f, -1f ); break;
				}

				m_hWaterSplashArray[i].hTransform.localScale = m_hWaterSplashArray[i].vTransitionInitialScale = m_hWaterSplashArray[i].hTransitionData.vScale;
				m_hWaterSplashArray[i].hTransform.localPosition = m_hWaterSplashArray[i].vTransitionInitialPos = m_hWaterSplashArray[i].hTransitionData.vPosition;
			}

			// Stores the index returned by each trigger registration. Slots 0 to 6 belong to the
			// animation of steal part 0, and slots 7 to 15 to the animation of water key part 0.
			m_hAnimationTriggerIndexTable			= new int[16];
			m_hAnimationTriggerIndexTable[ 0] = m_hStealPartAnimArray[0].RegisterAnimationTrigger( 0, 100 );
			m_hAnimationTriggerIndexTable[ 1] = m_hStealPartAnimArray[0].RegisterAnimationTrigger( 100, 140 );
			m_hAnimationTriggerIndexTable[ 2] = m_hStealPartAnimArray[0].RegisterAnimationTrigger( 160, 600 );
			m_hAnimationTriggerIndexTable[ 3] = m_hStealPartAnimArray[0].RegisterAnimationTrigger( 80, 300 );
			m_hAnimationTriggerIndexTable[ 4] = m_hStealPartAnimArray[0].RegisterAnimationTrigger( 300, 620 );
			m_hAnimationTriggerIndexTable[ 5] = m_hStealPartAnimArray[0].RegisterAnimationTrigger( 680, 800 );
			m_hAnimationTriggerIndexTable[ 6] = m_hStealPartAnimArray[0].RegisterAnimationTrigger( 940, 1050 );
			
			m_hAnimationTriggerIndexTable[ 7] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 5, 20 );
			m_hAnimationTriggerIndexTable[ 8] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 9, 10 );
			m_hAnimationTriggerIndexTable[ 9] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 20, 40 );
			m_hAnimationTriggerIndexTable[10] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 65, 140 );
			m_hAnimationTriggerIndexTable[11] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 44, 68 );
			m_hAnimationTriggerIndexTable[12] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 52, 76 );
			m_hAnimationTriggerIndexTable[13] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 56, 80 );
			m_hAnimationTriggerIndexTable[14] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 61, 85 );
			m_hAnimationTriggerIndexTable[15] = m_hWaterKeyPartAnimArray[0].RegisterAnimationTrigger( 69, 93 );

			// preload essential sfx
			GameUtils.AudioHandler.LoadAudio( MUSIC_RAA );
			GameUtils.AudioHandler.LoadAudio( MUSIC_SCARYDOLL );
			GameUtils.AudioHandler.LoadAudio( 103 );
			GameUtils.AudioHandler.LoadAudio( 104 );
			GameUtils.AudioHandler.LoadAudio( MUSIC_AMBIENCE_RAATREE );
			GameUtils.AudioHandler.LoadAudio( SFX_JINGLE_FLOWERPATH );
			GameUtils.AudioHandler.LoadAudio( SFX_JINGLE_RAA_ENTERS_TREE );
			GameUtils.AudioHandler.LoadAudio( SFX_JINGLE_OWLPUZZLE_COMPLETE );
			// Each loop loads every audio ID from its first constant to its last, inclusive.
			// UnloadContent releases the same list and ranges.
			for ( int i = SFX_RAA_PATHWALK; i <= SFX_RAAWOODS_WALK_06; ++i )
				GameUtils.AudioHandler.LoadAudio( i );
			for ( int i = SFX_RAAWOODS_INTRO; i <= SFX_RAAWOODS_OUTRO_WATER; ++i )
				GameUtils.AudioHandler.LoadAudio( i );
			
			// initialise
			ResetContent();
		}
		
		
		/// <summary>
		/// Returns early when nothing is loaded or when the preload setting keeps content resident.
		/// Otherwise it clears the flag, unloads the five actors, releases every built object and
		/// drops the arrays, so a later Reset skips ResetContent.
		/// </summary>
		public override void UnloadContent()
		{
			if ( !m_bContentInitiated || DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT() )
				return;
			
			m_bContentInitiated = false;

			m_hRaa.UnloadContent();
			m_hRaaKey.UnloadContent();
			m_hLeftOwl.UnloadContent();
			m_hRightOwl.UnloadContent();
			m_hScaryDoll.UnloadContent();

			// The parent and each of the 26 parts are released separately before both references
			// are cleared.
			m_hStealPartParent.Release();
			for ( int i = 0; i < 26; ++i )
				m_hStealPartInstArray[i].Release();
			m_hStealPartParent = null;
			m_hStealPartInstArray = null;

			for ( int i = 0; i < 2; ++i )
				m_hTreeOutroBloodArray[i].Release();
			m_hTreeOutroBloodArray = null;

			m_hWaterKeyParent.Release();
			m_hWaterKeyParent = null;
			
			m_hWaterKeyBlobInst.Release();
			m_hWaterKeyBlobInst = null;
			
			for ( int i = 0; i < 27; ++i )
				m_hWaterKeyPartArray[i].Release();
			m_hWaterKeyPartArray = null;

			for ( int i = 0; i < 5; ++i )
				m_hWaterSplashArray[i].Release();
			m_hWaterSplashArray = null;

			// The animation arrays and trigger table are dropped without a Release call, and the
			// next LoadContent rebuilds them.
			m_hStealPartAnimArray = null;
			m_hWaterKeyPartAnimArray = null;
			m_hAnimationTriggerIndexTable = null;

			// unload essential sfx
			GameUtils.AudioHandler.UnloadAudio( MUSIC_RAA );
			GameUtils.AudioHandler.UnloadAudio( MUSIC_SCARYDOLL );
			GameUtils.AudioHandler.UnloadAudio( 103 );
			GameUtils.AudioHandler.UnloadAudio( 104 );
			GameUtils.AudioHandler.UnloadAudio( MUSIC_AMBIENCE_RAATREE );
			GameUtils.AudioHandler.UnloadAudio( SFX_JINGLE_FLOWERPATH );
			GameUtils.AudioHandler.UnloadAudio( SFX_JINGLE_RAA_ENTERS_TREE );
			GameUtils.AudioHandler.UnloadAudio( SFX_JINGLE_OWLPUZZLE_COMPLETE );
			for ( int i = SFX_RAA_PATHWALK; i <= SFX_RAAWOODS_WALK_06; ++i )
				GameUtils.AudioHandler.UnloadAudio( i );
			for ( int i = SFX_RAAWOODS_INTRO; i <= SFX_RAAWOODS_OUTRO_WATER; ++ i )
				GameUtils.AudioHandler.UnloadAudio( i );
		}
		
		
		/// <summary>
		/// Loads content, then goes to the state tied to the first clear progress bit, checked in a
		/// fixed order. Later bits are ignored while an earlier one is clear. For example, flags 3
		/// (bits 1 and 2) with FLAG_FOUND_RAA not among them lead to state 5. With every bit set,
		/// the episode goes to state 14.
		/// </summary>
		public override void OnEpisodeBegin()
		{
			LoadContent();

			if ( ( m_nPuzzleFlags & 1 ) == 0 )
				GotoState( 0 );
			else if ( ( m_nPuzzleFlags & 2 ) == 0 )
				GotoState( 1 );
			else if ( ( m_nPuzzleFlags & FLAG_FOUND_RAA ) == 0 )
				GotoState( 5 );
			else if ( ( m_nPuzzleFlags & 4 ) == 0 )
				GotoState( 6 );
			else if ( ( m_nPuzzleFlags & 8 ) == 0 )
				GotoState( 9 );
			else if ( ( m_nPuzzleFlags & 16 ) == 0 )
				GotoState( 10 );
			else if ( ( m_nPuzzleFlags & 32 ) == 0 )
				GotoState( 11 );
			else if ( ( m_nPuzzleFlags & FLAG_SEEN_RAA_OUTRO ) == 0 )
				GotoState( 13 );
			else
				GotoState( 14 );
		}
		

		public override bool IsEpisodeActive()
		{
			// Active means started (not -1) and not yet at the finished state 17.
			return ( m_nState != -1 && m_nState < 17 );
		}
		
		
		public override bool IsEpisodeFinished()
		{
			return ( m_nState == 17 );
		}


		public override void OnResolutionChange()
		{
			// The switch is the body of this if. Only states 11 to 13 reapply vignette 3, and only
			// while the episode is active.
			if ( IsEpisodeActive() )
			switch ( m_nState )
			{
				case 11:
				case 12:
				case 13:
					GameLogic.SetVignette( 3 );
				break;
			}
		}


		public override int GetCurrentHintScenarioIndex()
		{
			// Maps state ranges to hint scenarios: below 5 gives 3 (including -1), 5 to 8 gives 4,
			// 9 to 11 gives 5, and 12 or more gives 6.
			if ( m_nState < 5 )
				return 0x0003;
			else if ( m_nState < 9 )
				return 0x0004;
			else if ( m_nState < 12 )
				return 0x0005;
			else
				return 0x0006;
		}


		public override void OnChangeActiveRoom( int nRoomIndex )
		{
			if ( !IsEpisodeActive() )
				return;
				
			// The five actors hear of the room change before the state-specific handling below.
			m_hRaa.OnChangeActiveRoom( nRoomIndex );
			m_hRaaKey.OnChangeActiveRoom( nRoomIndex );
			m_hLeftOwl.OnChangeActiveRoom( nRoomIndex );
			m_hRightOwl.OnChangeActiveRoom( nRoomIndex );
			m_hScaryDoll.OnChangeActiveRoom( nRoomIndex );

			switch ( m_nState )
			{
				case 5:
				case 6:
					// In states 5 and 6, each room change recomputes the Raa music volume.
					DecideRaaMusicVolume();
				break;

				case 9:
					// In state 9, moving to any room other than 12 clears the owl puzzle flag.
					if ( nRoomIndex != 12 )
						m_nOwlPuzzleFlag = 0;
				break;
				
				case 12:
					bool bGoodRoom = false;
					// The room counts as good if any of the 8 puzzle paths is active and correct.
					// The loop stops at the first one found.
					for ( int i = 0; i < 8 && !bGoodRoom; ++i )
						if ( m_hTreePuzzlePathArray[i].IsActiveAndCorrect() )
							bGoodRoom = true;
					
					if ( bGoodRoom )
					{
						// Once four correct rooms are counted, the next good room moves to state
						// 13 instead. Otherwise the current loop stops and the count rises by one,
						// for example from 2 to 3. The loop at LOOP_01 plus the new count then
						// starts at volume 0, and the paths are rebuilt.
						if ( m_nTreePuzzleCorrectCount >= 4 )
							GotoState( 13 );
						else
						{
							GameLogic.PlayGameAudio( SFX_RAATREE_PUZZLE_CORRECT, false );
							GameLogic.StopGameAudio( SFX_RAATREE_PUZZLE_LOOP_01+m_nTreePuzzleCorrectCount, true );

							++m_nTreePuzzleCorrectCount;
							m_fTimeSincePuzzleLoopPlay = 0;
							m_fTreePuzzleCurrentLoopVolume = 0f;
							GameLogic.PlayGameAudio( SFX_RAATREE_PUZZLE_LOOP_01+m_nTreePuzzleCorrectCount, true );
							GameLogic.SetGameAudioVolume( SFX_RAATREE_PUZZLE_LOOP_01+m_nTreePuzzleCorrectCount, m_fTreePuzzleCurrentLoopVolume );
							SetupTreePuzzlePaths();
						}
					}
					else
					{
						// A wrong room plays the wrong sound, stops the current loop and saves the
						// old count before zeroing it. It zeroes the wrong-path timer, restarts
						// LOOP_01 at volume 0 and rebuilds the paths.
						GameLogic.PlayGameAudio( SFX_RAATREE_PUZZLE_WRONG, false );
						GameLogic.StopGameAudio( SFX_RAATREE_PUZZLE_LOOP_01+m_nTreePuzzleCorrectCount, true );

						m_fTimeSinceWrongPath = 0;
						m_nTreePuzzleOldCorrectCount = m_nTreePuzzleCorrectCount;
						m_nTreePuzzleCorrectCount = 0;
						
						m_fTimeSincePuzzleLoopPlay = 0;
						m_fTreePuzzleCurrentLoopVolume = 0f;
						GameLogic.PlayGameAudio( SFX_RAATREE_PUZZLE_LOOP_01, true );
						GameLogic.SetGameAudioVolume( SFX_RAATREE_PUZZLE_LOOP_01, m_fTreePuzzleCurrentLoopVolume );
						SetupTreePuzzlePaths();
					}
				break;
			}
		}


		public override void OnCompanionTransition( float fValue )
		{
		}


		public bool IsFollowingRaa()
		{
			// True for states 6, 7 and 8.
			return ( m_nState >= 6 && m_nState < 9 );
		}


		public bool IsRaaStealScene()
		{
			// True for states 2, 3 and 4.
			return ( m_nState >= 2 && m_nState <= 4 );
		}
		
		
		public bool IsRaaWoodsOpen()
		{
			// Also true in the finished state 17, since it has no upper bound.
			return ( m_nState >= 7 );
		}
		
		
		public bool IsRaaWoodsTreeOpening()
		{
			return ( m_nState == 10 );
		}
		
		
		public bool IsKeyOutsideTree()
		{
			return ( m_nState == 15 );
		}
		
		
		public int GetCurrentRoomIndexOfRaa()
		{
			// Passes the room index through from the Raa actor.
			return m_hRaa.GetCurrentRoomIndex();
		}
		
		
		public override bool IsWorldPosInteractable( ref Vector3 vWorldPos )
		{
			// When the episode is active, the doll is checked first in any state. The owls count
			// only in state 9. In state 15, a 48 by 128 rect centred on the water key parent's
			// transition position is used. For a parent at (0, -170), that covers x -24 to 24 and
			// y -234 to -106. Rect.Contains uses only x and y of the position.
			bool bInteractable = false;
			
			if ( IsEpisodeActive() )
			{
				if ( m_hScaryDoll.IsDollInteractable( vWorldPos.x, vWorldPos.y ) )
					bInteractable = true;
				else
				{
					if ( m_nState == 9 )
						if ( m_hLeftOwl.IsOwlInteractable( vWorldPos.x, vWorldPos.y ) || m_hRightOwl.IsOwlInteractable( vWorldPos.x, vWorldPos.y ) )
							bInteractable = true;
							
					if ( m_nState == 15 )
					{
						Rect r = new Rect();
						r.x = m_hWaterKeyParent.hTransitionData.vPosition.x - 24f;
						r.y = m_hWaterKeyParent.hTransitionData.vPosition.y - 64f;
						r.width = 48;
						r.height = 128f;
						bInteractable = r.Contains( vWorldPos );
					}
				}
			}
			
			return bInteractable;
		}
	}
}
