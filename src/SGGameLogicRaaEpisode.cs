/*
 * Runs one episode of the game as a state machine. GotoState performs the entry actions for each
 * state: it sets and saves progress flags, switches rooms and screen fades, resets props and
 * puzzle state, and starts or stops audio. It then records the new state and zeroes the state
 * timer. Small helpers set sprite UV frames, the entrance scale, camera shake and the tree puzzle
 * paths. ProcessDynamicSounds fades the creature's music toward a target that DecideRaaMusicVolume
 * and SetRaaMusicTargetVolume pick from the player's room and the creature's room. Three query
 * methods send the episode's animation trigger ids to one of two animation objects.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public partial class SGGameLogic : MonoBehaviour
{
	// Names GotoState and its helpers use for the episode's states and animation triggers, in the
	// order of SGRaaEpisode.STATE_* and SGRaaEpisode.ANIMTRIGGER_*.
	public static class SGRaaState
	{
		/// <summary>
		/// Each name aliases one SGRaaEpisode state constant. GotoState switches on these names, so
		/// no two of them may share a value. ProcessDynamicSounds and SetRaaMusicTargetVolume
		/// compare states with &lt; and &gt;, so they also depend on the numeric order of the
		/// constants.
		/// </summary>
		public const int Sleeping = SGRaaEpisode.STATE_ExitCabin;
		public const int WakeUp = SGRaaEpisode.STATE_FindKey;
		public const int RaaKeyIntro = SGRaaEpisode.STATE_StealIntro;
		public const int StealPartsAnim = SGRaaEpisode.STATE_StealScene;
		public const int StealPartsFull = SGRaaEpisode.STATE_StealOutro;
		public const int ComeToMyHouse = SGRaaEpisode.STATE_Listen;
		public const int ShowDollToRaa = SGRaaEpisode.STATE_Follow;
		public const int FlowerPath = SGRaaEpisode.STATE_FlowerPath;
		public const int OwlsIntro = SGRaaEpisode.STATE_Entrance;
		public const int OwlsKnockout = SGRaaEpisode.STATE_OwlPuzzle;
		public const int TransitionToRaaForest = SGRaaEpisode.STATE_OpenEntrance;
		public const int RaaForestIntro = SGRaaEpisode.STATE_TreeIntro;
		public const int TreePuzzle = SGRaaEpisode.STATE_TreePuzzle;
		public const int RaaHouseIntro = SGRaaEpisode.STATE_RaaOutro;
		public const int OutroFill = SGRaaEpisode.STATE_TreeOutro;
		public const int OutroWaits = SGRaaEpisode.STATE_KeyIdle;
		public const int OutroWater = SGRaaEpisode.STATE_WaterKey;
		public const int OutroTree = SGRaaEpisode.STATE_Complete;
	}
	
	/// <summary>
	/// The trigger query methods cast an int id to this enum and also use that id as an index into
	/// m_hAnimationTriggerIndexTable. The first seven names are answered by the steal animation
	/// (m_hStealPartAnimArray[0]). The remaining nine are answered by the water key animation
	/// (m_hWaterKeyPartAnimArray[0]).
	/// </summary>
	public enum SGRaaEpisodeAnimTriggers
	{
		RaaSkeleton_Break = SGRaaEpisode.ANIMTRIGGER_STEAL_SCENE_FADEIN,
		RaaSkeleton_Break_Delay = SGRaaEpisode.ANIMTRIGGER_STEAL_KEYSPRITE,
		RaaAppear_Trigger = SGRaaEpisode.ANIMTRIGGER_STEAL_BORDERS,
		RaaBlink_Trigger = SGRaaEpisode.ANIMTRIGGER_STEAL_RAAFACE_FADEIN,
		RaaShiver_Skeleton = SGRaaEpisode.ANIMTRIGGER_STEAL_RAAFACE_FADEOUT,
		RaaShiver_Rise = SGRaaEpisode.ANIMTRIGGER_STEAL_KEY_FADEOUT,
		RaaShiver_Look = SGRaaEpisode.ANIMTRIGGER_STEAL_SCENE_FADEOUT,
		RaaMockingMouth_Trigger = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_KEYSPRITE,
		RaaMockingFace_Trigger = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_FADEIN_DROPS,
		RaaMockingWings_Trigger = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_FADEOUT_KEY,
		RaaLight_FadeIn = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_FADEOUT_DROPS,
		RaaLight_Shine = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_SPLASH_01,
		RaaMockingFace_Stay = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_SPLASH_02,
		RaaMockingFace_Cringing = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_SPLASH_03,
		RaaMockingFace_Disappear = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_SPLASH_04,
		RaaLight_FadingOut = SGRaaEpisode.ANIMTRIGGER_TREEOUTRO_SPLASH_05
	}
	
	// Rooms the creature walks through (9 to 11) and rooms the player may be in while its music
	// plays. The player rooms are matched to DecideRaaMusicVolume by path distance from the
	// creature's room (same room 1.0, one step 0.5, two 0.3, three 0.2, four 0.1); the flat
	// entries take far rooms and the silent ones the shed and cellar insides.
	public enum SGRaaRoomPresets
	{
		/// <summary>
		/// These values are compared with m_hRaa.GetCurrentRoomIndex(). A creature room that is not
		/// one of these three matches no case in DecideRaaMusicVolume, and the music target then
		/// stays as it was.
		/// </summary>
		RaaExitDoorCloseLookInside = ROOM_WOODS_10,
		RaaOwlPuzzleExit = ROOM_WOODS_11,
		RaaExitDoorOpenPanLookInside = ROOM_WOODS_12
	}
	
	public enum SGGameScenes
	{
		/// <summary>
		/// DecideRaaMusicVolume casts GetActiveRoomIndex() to this enum. GotoState passes the
		/// values back as ints to SetActiveRoom. Three entries share their room constants with
		/// SGRaaRoomPresets, which is how a same-room match is found.
		/// </summary>
		EntranceLookOut = ROOM_WOODS_01,
		FrontGarden = ROOM_WOODS_03,
		BackGarden = ROOM_WOODS_04,
		MiniPuzzle = ROOM_WOODS_05,
		Menu = ROOM_WOODS_06,
		LeftSlice = ROOM_WOODS_07,
		RightSlice = ROOM_WOODS_08,
		Storage = ROOM_WOODS_09,
		RaaMiniPuzzleNoise = ROOM_WOODS_10,
		OwlPuzzle = ROOM_WOODS_11,
		OwlPuzzleNoise = ROOM_WOODS_12,
		RaaOutro = ROOM_WOODS_13,
		RaaWoods = ROOM_RIVER_01,
		RaasHouse = ROOM_GATE_01,
		RaaForest = ROOM_RAATREE_01,
		Tent = ROOM_SHED_01,
		TentLookOut = ROOM_CELLAR_01
	}
	
	// Tree outro parts that state 14 of Update leaves on key 0 (leaf parts 1 to 4 and 20).
	public enum SGRaaOutroParts
	{
		/// <summary>
		/// These values are indexes into m_hTreeOutroPartInstArray and m_hTreeOutroPartAnimArray.
		/// The OutroTree entry casts each loop index to this enum, and any index not listed here
		/// falls to its default branch.
		/// </summary>
		KEY21 = 12,
		KEY22 = 13,
		KEY23_BLUE = 14,
		KEY24 = 15,
		BLOODSPLASH = 31
	}
	
	// Key of the tree outro animation reached when state 14 of Update stops applying it (4.5 s at
	// 60 keys a second).
	public enum SGRaaOutroKeys
	{
		HOLD = 270
	}
	
	public partial class SGRaaEpisode : SGEpisode
	{
		// Audio the episode plays, under the ids of SGGameLogic's MUSIC_* and SFX_* constants.
		private enum SGGAMEAUDIOLIST
		{
			/// <summary>
			/// Every audio call casts one of these entries to int. RaaHouseIntro adds
			/// m_nTreePuzzleCorrectCount to SFX_RAATREE_PUZZLE_LOOP_01, so it relies on the ids of
			/// the later puzzle loops following that one consecutively.
			/// </summary>
			SFX_RAAKEY_DISAPPEAR = SGGameLogic.MUSIC_STEALINTRO,
			SFX_STEAL_USED_OBJECT = SGGameLogic.MUSIC_STEALSCENE,
			SFX_JINGLE_FLOWERPATH = SGGameLogic.SFX_JINGLE_FLOWERPATH,
			MUSIC_RAA = SGGameLogic.MUSIC_RAA,
			MUSIC_AMBIENCE_WOODS = SGGameLogic.MUSIC_AMBIENCE_WOODS,
			MUSIC_AMBIENCE_RAATREE = SGGameLogic.MUSIC_AMBIENCE_RAATREE,
			SFX_RAAWOODS_INTRO = SGGameLogic.SFX_RAAWOODS_INTRO,
			SFX_RAAWOODS_OUTRO_WATER = SGGameLogic.SFX_RAAWOODS_OUTRO_WATER,
			SFX_RAATREE_PUZZLE_LOOP_01 = SGGameLogic.SFX_RAATREE_PUZZLE_LOOP_01,
			SFX_RAA_PUZZLE_APPEAR = SGGameLogic.SFX_RAA_PUZZLE_APPEAR
		}
		
		/// <summary>
		/// Each case runs before m_nState is overwritten at the end, so inside a case m_nState
		/// still holds the state being left. The "coming from" checks depend on this. They let the
		/// flag saves and play-state requests run only on the normal forward step, while a direct
		/// entry from another state takes the else branches that reset actors to idle.
		/// </summary>
		protected override void GotoState(int nState)
		{
			switch (nState)
			{
				// There are no entry actions here; only the state and the timer are updated below.
				case SGGameLogic.SGRaaState.Sleeping:
					break;

				case SGGameLogic.SGRaaState.WakeUp:
				{
					// Only the step out of Sleeping sets progress bit 1, saves and requests the
					// play state. The doll is reset to idle on every entry.
					if (m_nState == SGGameLogic.SGRaaState.Sleeping)
					{
						// Progress bits are only ever ORed in, never cleared here. Entering a
						// state twice therefore saves the same bits again without changing them.
						m_nPuzzleFlags |= 1;
						GameLogic.SaveProgress(true, true);
						GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
					}
					m_hScaryDoll.GotoState(SGGameLogic.SGScaryDoll.SCARYDOLL_STATE_IDLE);
					break;
				}
				case SGGameLogic.SGRaaState.RaaKeyIntro:
				{
					// The key is moved into its steal-intro state and the disappear sound starts
					// as the cutscene begins.
					GameLogic.RequestCutscene(0, 2.0f);
					m_hRaaKey.GotoState(SGGameLogic.SGRaaKey.RAAKEY_STATE_STEALINTRO);
					GameLogic.PlayGameAudio((int)SGGAMEAUDIOLIST.SFX_RAAKEY_DISAPPEAR, false);
					break;
				}
				case SGGameLogic.SGRaaState.StealPartsAnim:
				{
					// The room is reset before the steal scene. The key scale goes back to 1 and
					// every steal part is made visible, and StealPartsFull hides them all again.
					GameLogic.ResetActiveRoom();
					m_hRaaKey.ApplyScaleFactor(1.0f);
					m_hRaaKey.GotoState(SGGameLogic.SGRaaKey.RAAKEY_STATE_STEALSCENE);
					for (int i = 0; i < STEALPART_COUNT; i++)
					{
						m_hStealPartInstArray[i].hRenderer.enabled = true;
					}
					// This clears the trigger flags that the query methods read for the seven
					// steal trigger ids, so they report on this run of the scene only.
					m_hStealPartAnimArray[0].ClearAnimationTriggerFlags();
					GameLogic.SetVignette(VIGNETTETYPE_PROLOGUE);
					// The colour scaler of the character material is set to 0 for the duration of
					// the steal scene.
					GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_CHARACTERS_05, 0.0f);
					// The face starts fully transparent, and the two borders start with zero vertex
					// colour, so they can be faded in by the animation.
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hStealPartInstArray[STEALPART_RAAFACE], 0.0f);
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hStealPartInstArray[STEALPART_LEFTBORDER], 0.0f);
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hStealPartInstArray[STEALPART_RIGHTBORDER], 0.0f);
					// Any custom camera offset, such as one left by ProcessGameWorldShake, is
					// removed before the scene plays.
					GameLogic.ResetGameCameraCustomTransform();
					GameLogic.PlayGameAudio((int)SGGAMEAUDIOLIST.SFX_STEAL_USED_OBJECT, false);
					break;
				}
				case SGGameLogic.SGRaaState.StealPartsFull:
				{
					// Switches to the house room and zeroes the vignette, view and
					// colour-correction fades. It then hides every steal part and records bit 2.
					// Unlike most states, this save runs on every entry, whichever state came
					// before.
					GameLogic.SetActiveRoom((int)SGGameLogic.SGGameScenes.RaasHouse, true, 0.0f);
					GameLogic.SetVignette(VIGNETTETYPE_DEFAULT);
					GameLogic.ApplyVignetteFade(0.0f);
					GameLogic.ApplyGameViewFade(0.0f);
					GameLogic.ApplyColorCorrectionFade(0.0f);
					for (int i = 0; i < STEALPART_COUNT; i++)
					{
						m_hStealPartInstArray[i].hRenderer.enabled = false;
					}
					m_nPuzzleFlags |= 2;
					GameLogic.SaveProgress(true, true);
					break;
				}
				case SGGameLogic.SGRaaState.ComeToMyHouse:
				{
					// Control returns to play only when arriving from the end of the steal scene.
					if (m_nState == SGGameLogic.SGRaaState.StealPartsFull)
					{
						GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
					}
					// The creature and the doll are set to idle on every entry to this state.
					m_hRaa.GotoState(SGGameLogic.SGRaa.RAA_STATE_IDLE);
					m_hScaryDoll.GotoState(SGGameLogic.SGScaryDoll.SCARYDOLL_STATE_IDLE);
					break;
				}
				case SGGameLogic.SGRaaState.ShowDollToRaa:
				{
					// The normal step from ComeToMyHouse records FLAG_FOUND_RAA. Any other entry
					// resets the creature and the doll to idle instead of saving.
					if (m_nState == SGGameLogic.SGRaaState.ComeToMyHouse)
					{
						m_nPuzzleFlags |= SGRaaEpisode.FLAG_FOUND_RAA;
						GameLogic.SaveProgress(true, true);
					}
					else
					{
						m_hRaa.GotoState(SGGameLogic.SGRaa.RAA_STATE_IDLE);
						m_hScaryDoll.GotoState(SGGameLogic.SGScaryDoll.SCARYDOLL_STATE_IDLE);
					}
					break;
				}
				case SGGameLogic.SGRaaState.FlowerPath:
				{
					// An index of -1 means that no flower path effect has been chosen yet. Every
					// path part starts at alpha 0 so it can be faded in.
					m_nFlowerPathEffectIndex = -1;
					for (int i = 0; i < FLOWERPATH_PART_COUNT; i++)
					{
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hFlowerPathInstArray[i], 0.0f);
					}
					GameLogic.PlayGameAudio((int)SGGAMEAUDIOLIST.SFX_JINGLE_FLOWERPATH, false);
					break;
				}
				case SGGameLogic.SGRaaState.OwlsIntro:
				{
					// The play state is requested, with false as the second argument, only when
					// arriving from FlowerPath.
					if (m_nState == SGGameLogic.SGRaaState.FlowerPath)
					{
						GameLogic.RequestState(SGGameLogic.GAMESTATE_Play, false);
					}
					m_hLeftOwl.GotoState(SGGameLogic.SGRaaOwl.RAAOWL_STATE_IDLE);
					m_hRightOwl.GotoState(SGGameLogic.SGRaaOwl.RAAOWL_STATE_IDLE);
					// ProcessDynamicSounds restarts MUSIC_RAA whenever it is not playing, but only
					// while m_nState lies between ComeToMyHouse and FlowerPath.
					GameLogic.StopGameAudio((int)SGGAMEAUDIOLIST.MUSIC_RAA, true);
					break;
				}
				case SGGameLogic.SGRaaState.OwlsKnockout:
				{
					// The normal step from OwlsIntro records bit 4. Any other entry resets both
					// owls and the doll to idle.
					if (m_nState == SGGameLogic.SGRaaState.OwlsIntro)
					{
						m_nPuzzleFlags |= 4;
						GameLogic.SaveProgress(true, true);
					}
					else
					{
						m_hLeftOwl.GotoState(SGGameLogic.SGRaaOwl.RAAOWL_STATE_IDLE);
						m_hRightOwl.GotoState(SGGameLogic.SGRaaOwl.RAAOWL_STATE_IDLE);
						m_hScaryDoll.GotoState(SGGameLogic.SGScaryDoll.SCARYDOLL_STATE_IDLE);
					}
					// The owl puzzle is reset on every entry. Each of the 8 input slots is set to
					// -1 to mark it as holding no input yet.
					m_nOwlPuzzleFlag = 0;
					m_nOwlAchievementCorrectCount = 0;
					for (int i = 0; i < 8; i++)
					{
						m_hOwlPuzzleCurrentInput[i] = -1;
					}
					break;
				}
				case SGGameLogic.SGRaaState.TransitionToRaaForest:
				{
					// The normal step from OwlsKnockout records bit 8. Any other entry resets both
					// owls to idle.
					if (m_nState == SGGameLogic.SGRaaState.OwlsKnockout)
					{
						m_nPuzzleFlags |= 8;
						GameLogic.SaveProgress(true, true);
					}
					else
					{
						m_hLeftOwl.GotoState(SGGameLogic.SGRaaOwl.RAAOWL_STATE_IDLE);
						m_hRightOwl.GotoState(SGGameLogic.SGRaaOwl.RAAOWL_STATE_IDLE);
					}
					break;
				}
				case SGGameLogic.SGRaaState.RaaForestIntro:
				{
					// Each of the 12 fireflies spawns at a random x between -GAMESCENE_HALFWIDTH
					// and GAMESCENE_HALFWIDTH. The fog and particle layers are then faded fully
					// in, and the owls and doll are hidden.
					for (int i = 0; i < 12; i++)
					{
						m_hFireFlyArray[i].Spawn(Random.Range(-DeviceSpecific.GAMESCENE_HALFWIDTH, DeviceSpecific.GAMESCENE_HALFWIDTH));
					}
					for (int i = 0; i < RAATREE_FOG_TOTALCOUNT; i++)
					{
						m_hRaaTreeFogArray[i].ApplyFade(1.0f);
					}
					for (int i = 0; i < PARTICLE_LAYER_COUNT; i++)
					{
						m_hParticleLayerArray[i].ApplyFade(1.0f);
					}
					SGCustomFogLayer.SetAllInstanceColorScaler(1.0f);
					m_hLeftOwl.GotoState(SGGameLogic.SGRaaOwl.RAAOWL_STATE_HIDDEN);
					m_hRightOwl.GotoState(SGGameLogic.SGRaaOwl.RAAOWL_STATE_HIDDEN);
					m_hScaryDoll.GotoState(SGGameLogic.SGScaryDoll.SCARYDOLL_STATE_HIDDEN);

					// The active room is reset before the forest room is set, with the view fade
					// at 1 and the forest vignette and material scaler.
					GameLogic.ResetActiveRoom();
					GameLogic.SetActiveRoom((int)SGGameScenes.RaaForest, true, 0.0f);
					GameLogic.ApplyGameViewFade(1.0f);
					GameLogic.SetVignette(VIGNETTETYPE_RAAWOODS);
					GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_RAATREE_01, 1.0f);
					// The shake offsets are zeroed and the camera transform is reset, so no
					// leftover shake carries into the forest.
					m_fGameWorldShakeX = 0.0f;
					m_fGameWorldShakeY = 0.0f;
					GameLogic.ResetGameCameraCustomTransform();
					
					// Every tree intro part goes back to its initial position with colour 0. The
					// changes are written into its batch slot, so the intro animation starts from
					// its first pose.
					for (int i = 0; i < TREEINTROPART_COUNT; i++)
					{
						m_hTreeIntroPartInstArray[i].hTransitionData.vPosition = m_hTreeIntroPartInstArray[i].vTransitionInitialPos;
						GameUtils.BatchHandler.UpdateBatchColorDataSingleValue(m_hTreeIntroPartInstArray[i].nBatchID, m_hTreeIntroPartInstArray[i].nBatchIndex, 0.0f);
						GameUtils.BatchHandler.UpdateBatchTransitionData(m_hTreeIntroPartInstArray[i].nBatchID, m_hTreeIntroPartInstArray[i].nBatchIndex, m_hTreeIntroPartInstArray[i].hTransitionData);
					}
					GameLogic.PlayGameAudio((int)SGGAMEAUDIOLIST.SFX_RAAWOODS_INTRO, false);
					GameLogic.StopGameAudio((int)SGGAMEAUDIOLIST.MUSIC_AMBIENCE_WOODS, true);
					// The intro sound and the tree ambience are both left at volume 0 here, so
					// neither is heard until a later step raises its volume.
					GameLogic.SetGameAudioVolume((int)SGGAMEAUDIOLIST.SFX_RAAWOODS_INTRO, 0.0f);
					GameLogic.SetGameAudioVolume((int)SGGAMEAUDIOLIST.MUSIC_AMBIENCE_RAATREE, 0.0f);
					// Bit 16 is saved only on the normal step from TransitionToRaaForest, after
					// the forest has been set up.
					if (m_nState == SGGameLogic.SGRaaState.TransitionToRaaForest)
					{
						m_nPuzzleFlags |= 16;
						GameLogic.SaveProgress(true, true);
					}
					break;
				}
				case SGGameLogic.SGRaaState.TreePuzzle:
				{
					// The play state is requested only when arriving from the forest intro.
					if (m_nState == SGGameLogic.SGRaaState.RaaForestIntro)
					{
						GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
					}
					// The puzzle starts over on every entry. The correct count is 0, the
					// wrong-path timer starts at 1, and the first loop starts at volume 0.
					m_nTreePuzzleCorrectCount = 0;
					m_fTimeSincePuzzleLoopPlay = 0.0f;
					m_fTreePuzzleCurrentLoopVolume = 0.0f;
					m_nTreePuzzleOldCorrectCount = 0;
					m_fTimeSinceWrongPath = 1.0f;
					GameLogic.PlayGameAudio((int)SGGAMEAUDIOLIST.SFX_RAATREE_PUZZLE_LOOP_01, true);
					GameLogic.SetGameAudioVolume((int)SGGAMEAUDIOLIST.SFX_RAATREE_PUZZLE_LOOP_01, m_fTreePuzzleCurrentLoopVolume);
					for (int i = 0; i < TREEINTROPART_COUNT; i++)
					{
						// The tree intro parts' batch slots are invalidated, because the intro is
						// finished once the puzzle begins.
						GameUtils.BatchHandler.InvalidateBatchData(m_hTreeIntroPartInstArray[i].nBatchID, m_hTreeIntroPartInstArray[i].nBatchIndex);
					}
					// Because m_nTreePuzzleCorrectCount was just set to 0, the paths are built
					// from the first row of the solution table.
					SetupTreePuzzlePaths();
					break;
				}
				case SGGameLogic.SGRaaState.RaaHouseIntro:
				{
					if (m_nState == SGGameLogic.SGRaaState.TreePuzzle)
					{
						// Stops the loop that belongs to the current correct count. For example,
						// with 3 correct answers the id is SFX_RAATREE_PUZZLE_LOOP_01 + 3.
						GameLogic.StopGameAudio((int)SGGAMEAUDIOLIST.SFX_RAATREE_PUZZLE_LOOP_01 + m_nTreePuzzleCorrectCount, true);
						for (int i = 0; i < 8; i++)
						{
							m_hTreePuzzlePathArray[i].Reset();
						}
						GameLogic.PlayGameAudio((int)SGGAMEAUDIOLIST.SFX_RAA_PUZZLE_APPEAR, false);
						// Bit 32 is saved only on the normal step from TreePuzzle. Note that this
						// SaveProgress call is given one argument instead of two.
						m_nPuzzleFlags |= 32;
						GameLogic.SaveProgress(true);
					}
					else
					{
						// A direct entry sets up the forest without the puzzle. The creature is
						// set to idle, the fireflies are respawned but faded to 0, and the fog and
						// particle layers are faded out.
						m_hRaa.GotoState(SGGameLogic.SGRaa.RAA_STATE_IDLE);
						for (int i = 0; i < 12; i++)
						{
							m_hFireFlyArray[i].Spawn(Random.Range(-DeviceSpecific.GAMESCENE_HALFWIDTH, DeviceSpecific.GAMESCENE_HALFWIDTH));
							m_hFireFlyArray[i].ApplyFade(0.0f);
						}
						for (int i = 0; i < RAATREE_FOG_TOTALCOUNT; i++)
						{
							m_hRaaTreeFogArray[i].ApplyFade(0.0f);
						}
						for (int i = 0; i < PARTICLE_LAYER_COUNT; i++)
						{
							m_hParticleLayerArray[i].ApplyFade(0.0f);
						}

						GameLogic.SetVignette(VIGNETTETYPE_RAAWOODS);
						GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_RAATREE_01, 1.0f);
					}
					break;
				}
				case SGGameLogic.SGRaaState.OutroFill:
				{
					GameLogic.SetLoadState(4);
					// Resets the outro visuals: the water key to frame 0, the blood sprites to
					// frame 0 and the entrance parts to full scale.
					SetWaterKeySprite(0);
					SetTreeOutroBloodSprite(0);
					ApplyDoorEntranceScale(1.0f);
					GameLogic.StopGameAudio((int)SGGAMEAUDIOLIST.MUSIC_AMBIENCE_RAATREE, true);

					// Switches to the outro room, hides the portal world and clears the vignette,
					// view and colour-correction fades.
					GameLogic.ResetActiveRoom();
					GameLogic.SetActiveRoom((int)SGGameLogic.SGGameScenes.RaaOutro, true, 0.0f);
					GameLogic.SetPortalWorldVisible(false);
					GameLogic.SetVignette(VIGNETTETYPE_DEFAULT);
					GameLogic.ApplyGameViewFade(0.0f);
					GameLogic.ApplyVignetteFade(0.0f);
					GameLogic.ApplyColorCorrectionFade(0.0f);
					// The in-game ambience category is muted for the outro, which affects every
					// ambience and not only this episode's.
					GameUtils.AudioHandler.SetAudioCategoryVolume(AUDIOCATEGORY_INGAME_AMBIENCE, 0.0f);

					// FLAG_SEEN_RAA_OUTRO is saved only when arriving from RaaHouseIntro.
					if (m_nState == SGGameLogic.SGRaaState.RaaHouseIntro)
					{
						m_nPuzzleFlags |= (SGRaaEpisode.FLAG_SEEN_RAA_OUTRO);
						GameLogic.SaveProgress(true, true);
					}
					break;
				}
				case SGGameLogic.SGRaaState.OutroWaits:
				{
					// Setting m_bTouchReleaseRequired is the only entry action of this state.
					m_bTouchReleaseRequired = true;
					break;
				}
				case SGGameLogic.SGRaaState.OutroWater:
				{
					// The water blob is hidden. The trigger flags that back the nine water key
					// trigger ids are cleared before the water sound starts.
					m_hWaterKeyBlobInst.hRenderer.enabled = false;
					m_hWaterKeyPartAnimArray[0].ClearAnimationTriggerFlags();
					GameLogic.PlayGameAudio((int)SGGAMEAUDIOLIST.SFX_RAAWOODS_OUTRO_WATER, false);
					break;
				}
				case SGGameLogic.SGRaaState.OutroTree:
				{
					// The play state is requested, with false as the second argument, only when
					// arriving from OutroWater.
					if (m_nState == SGGameLogic.SGRaaState.OutroWater)
					{
						GameLogic.RequestState(SGGameLogic.GAMESTATE_Play, false);
					}
					// The parts that state 14 of Update leaves alone are skipped here as well.
					// All the other parts are snapped to the HOLD key while keeping their original
					// depth.
					for(int i = 0; i < TREEOUTROPART_COUNT; ++i)
					{
						// For example, indexes 12 to 15 hit the skip cases, while index 16 falls
						// to default and is posed at the HOLD key. ApplyValuesBasedOnKey writes
						// into hTransitionData, and z is restored before the pose is copied to the
						// transform.
						switch((SGGameLogic.SGRaaOutroParts)i)
						{
						case SGGameLogic.SGRaaOutroParts.KEY21:
						case SGGameLogic.SGRaaOutroParts.KEY22:
						case SGGameLogic.SGRaaOutroParts.KEY23_BLUE:
						case SGGameLogic.SGRaaOutroParts.KEY24:
						case SGGameLogic.SGRaaOutroParts.BLOODSPLASH:
						{
							continue;
						}
							
						default:
						{
							m_hTreeOutroPartAnimArray[i].ApplyValuesBasedOnKey((int)SGGameLogic.SGRaaOutroKeys.HOLD, m_hTreeOutroPartInstArray[i].hTransitionData);
							m_hTreeOutroPartInstArray[i].hTransitionData.vPosition.z = m_hTreeOutroPartInstArray[i].vTransitionInitialPos.z;
							m_hTreeOutroPartInstArray[i].hTransitionData.CopyToTransform(m_hTreeOutroPartInstArray[i].hTransform);
							break;
						}
						}
					}
					break;
				}
			}
			// These two assignments run after every case, including states that have no entry
			// actions.
			m_nState = nState;
			m_fStateTime = 0.0f;
		}

		/// <summary>
		/// The solution is stored as a flat array with one row of TREEPUZZLE_PATH_COUNT entries for
		/// each correct count. For example, with a correct count of 2 the row starts at 2 *
		/// TREEPUZZLE_PATH_COUNT, and path i gets entry offset + i.
		/// </summary>
		private void SetupTreePuzzlePaths()
		{
			int nOffset = m_nTreePuzzleCorrectCount * TREEPUZZLE_PATH_COUNT;		
			for (int i = 0; i < TREEPUZZLE_PATH_COUNT; i++)
			{
				m_hTreePuzzlePathArray[i].Setup(m_nTreePuzzleCorrectCount, m_hTreePuzzleSolution[nOffset + i]);
			}
		}

		private void ProcessGameWorldShake(float fDeltaTime, float fMultiplier)
		{
			// The timer counts down and changes the camera only when it drops below 0, so the
			// offset holds between updates. With a multiplier of 1 it fires every 0.1 s with
			// offsets of ±0.4. With 0.5 it fires every 0.15 s with offsets of ±0.2. With 0 the
			// camera is set to (0, 0) every 0.2 s. Above 2 the period is negative, so it fires on
			// every call.
			m_fGameWorldShakeTimer -= fDeltaTime;
			if (m_fGameWorldShakeTimer < 0.0f)
			{
				m_fGameWorldShakeTimer = 0.2f - (0.1f * fMultiplier);
				float fShake = fMultiplier * 0.4f;
				// Each axis picks its sign independently. Random.value lies in [0, 1], and a value
				// above 0.5 gives the negative offset.
				m_fGameWorldShakeX = Random.value > 0.5f ? (-fShake) : (fShake);
				m_fGameWorldShakeY = Random.value > 0.5f ? (-fShake) : (fShake);
				GameLogic.SetGameCameraCustomTransform(m_fGameWorldShakeX, m_fGameWorldShakeY, 0.0f);
			}
		}

		private void SetTreeOutroBloodSprite(int nAnimFrame)
		{
			float fUVOffsetX, fUVOffsetY;
			// The sheet has 3 columns of cells 0.15625 wide and 0.046875 tall. Cells start at U
			// 0.3125 and step down one row in V every three frames. For example, frame 4 is column
			// 1, row 1, which gives U 0.46875 and V 0.5.
			fUVOffsetX = 0.3125f + (float)((nAnimFrame) % 3) * 0.15625f;
			fUVOffsetY = 0.546875f - (float)((nAnimFrame) / 3) * 0.046875f;
			// For frames above 0, sprite 0 shows the previous frame and sprite 1 shows the current
			// one. Sprite 1 is hidden from frame 6 on, while sprite 0 still shows frame 5. Both
			// branches reset the blood alpha to 1.
			if (nAnimFrame > 0)
			{
				if (nAnimFrame > 5)
				{
					m_hTreeOutroBloodArray[1].hRenderer.enabled = false;
				}
				else
				{
					m_hTreeOutroBloodArray[1].hRenderer.enabled = true;
					GameUtils.GameObjectHandler.SetPolygonUV(m_hTreeOutroBloodArray[1].hMesh, 0.15625f, 0.046875f, fUVOffsetX, fUVOffsetY);
				}
				m_fTreeOutroBloodAlpha = 1.0f;

				int nPrevAnimFrame = nAnimFrame - 1;
				fUVOffsetX = 0.3125f + (float)(nPrevAnimFrame % 3) * 0.15625f;
				fUVOffsetY = 0.546875f - (float)(nPrevAnimFrame / 3) * 0.046875f;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hTreeOutroBloodArray[0].hMesh, 0.15625f, 0.046875f, fUVOffsetX, fUVOffsetY);
			}
			else
			{
				// At frame 0 only sprite 0 is visible, showing the first cell.
				m_fTreeOutroBloodAlpha = 1.0f;
				m_hTreeOutroBloodArray[0].hRenderer.enabled = true;
				m_hTreeOutroBloodArray[1].hRenderer.enabled = false;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hTreeOutroBloodArray[0].hMesh, 0.15625f, 0.046875f, fUVOffsetX, fUVOffsetY);
			}
			m_nCurrentBloodAnimFrame = nAnimFrame;
		}

		private void SetWaterKeySprite(int nAnimFrame)
		{
			// The sheet is a single row of cells 0.0625 wide and 0.125 tall starting at U 0.625.
			// For example, frame 2 starts at 0.75. Frames 0 to 5 stay inside the 0 to 1 range, and
			// frame 5 ends exactly at 1.
			float fUVOffset = 0.625f + (float)(nAnimFrame) * 0.0625f;
			float fUVOffsetY = 0.359375f;

			GameUtils.GameObjectHandler.SetPolygonUV(m_hWaterKeyPartArray[0].hMesh, 0.0625f, 0.125f, fUVOffset, fUVOffsetY);
		}

		private void ApplyDoorEntranceScale(float fValue)
		{
			// The value is clamped to [0, 1]. Parts 1 and 3 are scaled in x and moved in y by (1 -
			// value) * 14 and (1 - value) * 12 from their initial positions. For example, at 0.5
			// the offsets are 7 and 6.
			fValue = Mathf.Clamp01(fValue);
			// Downscale entrance parts
			m_hEntrancePartInstArray[1].hTransitionData.vScale.x = fValue;
			m_hEntrancePartInstArray[1].hTransitionData.vPosition.y = m_hEntrancePartInstArray[1].vTransitionInitialPos.y + ((1.0f - fValue) * 14.0f);
			m_hEntrancePartInstArray[1].hTransform.localScale = m_hEntrancePartInstArray[1].hTransitionData.vScale;
			m_hEntrancePartInstArray[1].hTransform.localPosition = m_hEntrancePartInstArray[1].hTransitionData.vPosition;

			m_hEntrancePartInstArray[3].hTransitionData.vScale.x = fValue;
			m_hEntrancePartInstArray[3].hTransitionData.vPosition.y = m_hEntrancePartInstArray[3].vTransitionInitialPos.y + ((1.0f - fValue) * 12.0f);
			m_hEntrancePartInstArray[3].hTransform.localScale = m_hEntrancePartInstArray[3].hTransitionData.vScale;
			m_hEntrancePartInstArray[3].hTransform.localPosition = m_hEntrancePartInstArray[3].hTransitionData.vPosition;

			// The UV width shrinks with the scale, from 0.09375 at full scale. Part 3 keeps its
			// left U edge at 0.109375. Part 1's U start moves so that its right edge stays at
			// 0.09375. For example, at 0.5 part 1 spans U 0.046875 to 0.09375.
			float fUVOffset = fValue * 0.09375f;
			GameUtils.GameObjectHandler.SetPolygonUV(m_hEntrancePartInstArray[3].hMesh, fUVOffset, 0.375f, 0.109375f, 0.0f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hEntrancePartInstArray[1].hMesh, fUVOffset, 0.375f, (0.09375f - fUVOffset), 0.0f);
		}

		private void DecideRaaMusicVolume()
		{
			// The choice is made first by the player's active room and then, for most rooms, by
			// the creature's room. A combination not listed here leaves the current target in
			// place.
			int nGameRoom = GameLogic.GetActiveRoomIndex();
			switch ((SGGameLogic.SGGameScenes)nGameRoom)
			{
				case SGGameLogic.SGGameScenes.Menu:
				case SGGameLogic.SGGameScenes.LeftSlice:
				case SGGameLogic.SGGameScenes.RightSlice:
				{
					// The menu and slice rooms get a flat 0.2, whatever room the creature is in.
					SetRaaMusicTargetVolume(0.2f, 1.0f);
					break;
				}

				case SGGameLogic.SGGameScenes.FrontGarden:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(0.2f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(0.2f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(0.3f, 1.0f); break; }
					}
					break;
				}

				case SGGameLogic.SGGameScenes.BackGarden:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(0.2f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(0.3f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(0.5f, 1.0f); break; }
					}
					break;
				}

				case SGGameLogic.SGGameScenes.MiniPuzzle:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(0.5f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(0.3f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(0.2f, 1.0f); break; }
					}
					break;
				}

				case SGGameLogic.SGGameScenes.EntranceLookOut:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(0.2f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(0.1f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(0.1f, 1.0f); break; }
					}
					break;
				}

				case SGGameLogic.SGGameScenes.Storage:
				{
					SetRaaMusicTargetVolume(0.1f, 1.0f);
					break;
				}

				case SGGameLogic.SGGameScenes.Tent:
				case SGGameLogic.SGGameScenes.TentLookOut:
				{
					// The inside rooms fade to silence with a scaler of 2. Because the
					// interpolator advances by deltaTime times this scaler, the fade takes half a
					// second instead of the one second the other entries use.
					SetRaaMusicTargetVolume(0.0f, 2.0f);
					break;
				}

				case SGGameLogic.SGGameScenes.RaaMiniPuzzleNoise:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(1.0f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(0.5f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(0.3f, 1.0f); break; }
					}
					break;
				}

				case SGGameLogic.SGGameScenes.OwlPuzzle:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(0.5f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(1.0f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(0.5f, 1.0f); break; }
					}
					break;
				}

				case SGGameLogic.SGGameScenes.OwlPuzzleNoise:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(0.3f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(0.5f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(1.0f, 1.0f); break; }
					}
					break;
				}

				case SGGameLogic.SGGameScenes.RaaWoods:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(0.5f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(0.3f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(0.1f, 1.0f); break; }
					}
					break;
				}

				case SGGameLogic.SGGameScenes.RaasHouse:
				{
					switch ((SGGameLogic.SGRaaRoomPresets)m_hRaa.GetCurrentRoomIndex())
					{
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorCloseLookInside: { SetRaaMusicTargetVolume(0.1f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaOwlPuzzleExit: { SetRaaMusicTargetVolume(0.2f, 1.0f); break; }
						case SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside: { SetRaaMusicTargetVolume(0.3f, 1.0f); break; }
					}
					break;
				}
			}
		}

		private void SetRaaMusicTargetVolume(float fVolume, float fFadeScaler)
		{
			// Requests are ignored once the state is past FlowerPath, and also when the target is
			// within 0.05 of the current volume. For example, from 0.3 a target of 0.32 is
			// dropped, but 0.5 starts a fade. An accepted request restarts any running fade from
			// the current volume.
			if (m_nState > SGGameLogic.SGRaaState.FlowerPath || Mathf.Abs(fVolume - m_fRaaMusicCurrentVolume) < 0.05f)
			{
				return;
			}
			m_bRaaMusicFadeInProgress = true;
			m_fRaaMusicFadeInterpolator = 0.0f;
			m_fRaaMusicFadeScaler = fFadeScaler;
			m_fRaaMusicTargetVolume = fVolume;
			m_fRaaMusicPreviousVolume = m_fRaaMusicCurrentVolume;
		}

		private bool IsAnimationTriggerActive(int nID)
		{
			// An id outside both trigger groups matches no case and returns false.
			bool bResult = false;
			switch ((SGGameLogic.SGRaaEpisodeAnimTriggers)nID)
			{
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaSkeleton_Break:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaSkeleton_Break_Delay:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaAppear_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaBlink_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Skeleton:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Rise:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Look:
				{
					bResult = m_hStealPartAnimArray[0].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
				}

				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingMouth_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingWings_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_FadeIn:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_Shine:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Stay:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Cringing:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Disappear:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_FadingOut:
				{
					bResult = m_hWaterKeyPartAnimArray[0].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
				}
			}
			return bResult;
		}

		private bool IsAnimationTriggerFinished(int nID)
		{
			// Returns false for ids outside both groups. Otherwise it asks the animation that owns
			// the trigger, using the table's index and true as the second argument.
			bool bResult = false;
			switch ((SGGameLogic.SGRaaEpisodeAnimTriggers)nID)
			{
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaSkeleton_Break:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaSkeleton_Break_Delay:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaAppear_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaBlink_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Skeleton:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Rise:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Look:
				{
					bResult = m_hStealPartAnimArray[0].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
				}

				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingMouth_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingWings_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_FadeIn:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_Shine:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Stay:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Cringing:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Disappear:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_FadingOut:
				{
					bResult = m_hWaterKeyPartAnimArray[0].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
				}
			}
			return bResult;
		}

		private float GetAnimationTriggerInterpolator(int nID)
		{
			// Returns 0 for ids outside both groups; otherwise it returns the owning animation's
			// interpolator for that trigger.
			float fResult = 0.0f;
			switch ((SGGameLogic.SGRaaEpisodeAnimTriggers)nID)
			{
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaSkeleton_Break:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaSkeleton_Break_Delay:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaAppear_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaBlink_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Skeleton:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Rise:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaShiver_Look:
				{
					fResult = m_hStealPartAnimArray[0].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
				}

				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingMouth_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingWings_Trigger:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_FadeIn:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_Shine:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Stay:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Cringing:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaMockingFace_Disappear:
				case SGGameLogic.SGRaaEpisodeAnimTriggers.RaaLight_FadingOut:
				{
					fResult = m_hWaterKeyPartAnimArray[0].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
				}
			}
			return fResult;
		}

		protected override void ProcessDynamicSounds(float fDeltaTime)
		{
			// All dynamic sound handling happens only while the state lies between ComeToMyHouse
			// and FlowerPath inclusive. If the creature's music has stopped, it is restarted at
			// the volume last reached.
			if (m_nState >= SGGameLogic.SGRaaState.ComeToMyHouse && m_nState <= SGGameLogic.SGRaaState.FlowerPath)
			{
				if (GameLogic.IsGameAudioPlaying((int)SGGAMEAUDIOLIST.MUSIC_RAA) == false)
				{
					GameLogic.PlayGameAudio((int)SGGAMEAUDIOLIST.MUSIC_RAA, true);
					GameLogic.SetGameAudioVolume((int)SGGAMEAUDIOLIST.MUSIC_RAA, m_fRaaMusicCurrentVolume);
				}

				// The volume target is worked out again only when the creature changes room, not
				// on every frame.
				if (m_nLastKnownRaaRoomIndex != m_hRaa.GetCurrentRoomIndex())
				{
					DecideRaaMusicVolume();
					m_nLastKnownRaaRoomIndex = m_hRaa.GetCurrentRoomIndex();
				}
				// While the creature walks its path in the third preset room, or throughout
				// FlowerPath, the music drains at 0.125 per second, so full volume reaches silence
				// in 8 s. This cancels any regular fade for that frame. The stored volume can go
				// below 0, and it is clamped only when applied.
				if (((m_nLastKnownRaaRoomIndex == (int)SGGameLogic.SGRaaRoomPresets.RaaExitDoorOpenPanLookInside) && (m_hRaa.GetCurrentState() == SGRaa.RAA_STATE_PATHWALK)) || (m_nState == SGGameLogic.SGRaaState.FlowerPath))
				{
					m_bRaaMusicFadeInProgress = false;
					m_fRaaMusicCurrentVolume -= fDeltaTime * 0.125f;
					GameLogic.SetGameAudioVolume((int)SGGAMEAUDIOLIST.MUSIC_RAA, Mathf.Clamp01(m_fRaaMusicCurrentVolume));
				}

				if (m_bRaaMusicFadeInProgress)
				{
					// The fade runs from the previous volume to the target as the interpolator
					// climbs. With a scaler of 1 this takes one second, for example halfway from
					// 0.2 to 0.5 gives 0.35. The fade ends on the first frame the interpolator
					// passes 1.
					m_fRaaMusicFadeInterpolator += fDeltaTime * m_fRaaMusicFadeScaler;
					m_fRaaMusicCurrentVolume = Mathf.Lerp(m_fRaaMusicPreviousVolume, m_fRaaMusicTargetVolume, Mathf.Clamp01(m_fRaaMusicFadeInterpolator));
					GameLogic.SetGameAudioVolume((int)SGGAMEAUDIOLIST.MUSIC_RAA, m_fRaaMusicCurrentVolume);
					if (m_fRaaMusicFadeInterpolator > 1.0f)
					{
						m_bRaaMusicFadeInProgress = false;
						m_fRaaMusicFadeInterpolator = 0.0f;
					}
				}
			}
		}
	}
}
