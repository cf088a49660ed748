/*
 * Runs two episodes of the game logic: a logo-letter sequence and the setup of a larger puzzle
 * episode. The first is a per-frame state machine. Update advances the current state's timer and
 * ticks all eight logo letters. It then moves from gathering letters (state 0), through a timed
 * fade and blur sequence (state 1), to a closing state (state 2), using GotoState, which runs
 * entry actions and resets the timer. The second declares its state, flag, part-slot and
 * animation-trigger tables, and its constructor gathers room layer items and creates the sprites,
 * paths, characters and effects it holds.
 */
using UnityEngine;
using SGGameObject = SGGameUtils.SGGameObject;
using SGTransitionAnimation2D = SGGameUtils.SGTransitionAnimation2D;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGYearWalkEpisode : SGEpisode
	{
		/// <summary>
		/// Always reports hint scenario 2, whatever the current state.
		/// </summary>
		public override int GetCurrentHintScenarioIndex()
		{
			return 2;
		}
		
		/// <summary>
		/// Room changes need no work in this episode, so the body is empty.
		/// </summary>
		public override void OnChangeActiveRoom(int nRoomIndex)
		{
			
		}
		
		/// <summary>
		/// Companion transitions are ignored as well; the value is unused.
		/// </summary>
		public override void OnCompanionTransition(float fValue)
		{
			
		}
		
		/// <summary>
		/// True only while letters are still being gathered (state 0) and a letter reported a
		/// mouse-over in this frame or the previous one. The test m_nMouseOverFrameIndex &gt;
		/// frameCount - 2 holds when the stored frame is frameCount or frameCount - 1, so the
		/// answer does not depend on whether this query runs before or after Update within a frame.
		/// The world position is not read or changed.
		/// </summary>
		public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
		{
			return (m_nState == 0) && (m_nMouseOverFrameIndex > Time.frameCount - 2);
		}
		
		/// <summary>
		/// Runs the entry actions for the new state, then stores it and zeroes m_fStateTime, so
		/// every timing in Update counts from entry into the state. Any state other than 0, 1 or 2
		/// only gets the store and the reset.
		/// </summary>
		protected override void GotoState(int nState)
		{
			switch(nState)
			{
				case 0:
					// Entry to state 0 clears the blur, restarts letter counting and the rotating
					// sound index, and puts all eight letters back into their own state 0.
					m_fBlurFactor = 0;
					
					m_nCurrentLetterIndex = 0;
					m_nCurrentLetterSoundIndex = 0;
					
					for(int k = 0; k < 8; k++)
					{
						m_hLogoLetterArray[k].GotoState(0);
					}
					break;
				case 1:
					// Entry to state 1 plays this one-shot cue once; the loop keeps running and is
					// faded out later in Update.
					GameLogic.PlayGameAudio(SFX_LOGOLETTER_PART_25, false);
					break;
				case 2:
					// Ending the sequence stops the loop; letters are moved to state 3 only when
					// m_bContentInitiated is set.
					GameLogic.StopGameAudio(SFX_LOGOLETTER_LOOP, true);
					if(m_bContentInitiated)
					{
						for(int k = 0; k < 8; k++)
						{
							m_hLogoLetterArray[k].GotoState(3);
						}
					}
					break;
			}
			
			// Assigned after the switch, so the entry actions above still see the previous
			// m_nState.
			m_nState = nState;
			m_fStateTime = 0;
		}
		
		/// <summary>
		/// Called at the end of every active Update; this episode gives it an empty body.
		/// </summary>
		protected override void ProcessDynamicSounds(float fDeltaTime)
		{
			
		}
		
		public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			// Nothing advances while the episode is inactive, so m_fStateTime pauses instead of
			// running on in the background.
			if(!IsEpisodeActive())
			{
				return;
			}
			
			m_fStateTime += fDeltaTime;
			
			// Letters are ticked before the state logic, so the per-frame queries below
			// (mouse-over, new letter found, current state) reflect this frame's update.
			for(int k = 0; k < 8; k++)
			{
				m_hLogoLetterArray[k].Update(fDeltaTime);
			}
			
			switch(m_nState)
			{
				case 0:
					// Fades the loop in over the first two seconds of state 0: volume =
					// m_fStateTime / 2, for example 0.5 at one second. A loop that is not yet
					// playing is started and set to 0 first. After two seconds the volume is left
					// at its last value.
					if(m_fStateTime < 2.0f)
					{
						if(!GameLogic.IsGameAudioPlaying(SFX_LOGOLETTER_LOOP))
						{
							GameLogic.PlayGameAudio(SFX_LOGOLETTER_LOOP, true);
							GameLogic.SetGameAudioVolume(SFX_LOGOLETTER_LOOP, 0);
						}
						GameLogic.SetGameAudioVolume(SFX_LOGOLETTER_LOOP, m_fStateTime / 2.0f);
					}
					
					for(int k = 0; k < 8; k++)
					{
						if(m_hLogoLetterArray[k].IsMouseOverInProgress())
						{
							// Remembers the frame of any mouse-over so IsWorldPosInteractable can
							// answer for this frame and the next.
							m_nMouseOverFrameIndex = Time.frameCount;
						}
						
						// The m_nCurrentLetterIndex < 8 guard stops any flash, sound or counting
						// once eight completions have been reached.
						if(m_hLogoLetterArray[k].IsNewLetterFoundInCurrentFrame() && m_nCurrentLetterIndex < 8)
						{
							m_fBlurFactor = 2.0f; // create initial letter flash
							
							// Each find plays one of 25 cues counted from SFX_LOGOLETTER_PART_01;
							// the index wraps with % 25, so after offset 24 the next find uses
							// offset 0 again.
							GameLogic.PlayGameAudio(SFX_LOGOLETTER_PART_01 + m_nCurrentLetterSoundIndex, false);
							m_nCurrentLetterSoundIndex = (m_nCurrentLetterSoundIndex + 1) % 25;
							
							// Only a find that leaves this letter with all parts visible advances
							// m_nCurrentLetterIndex; partial finds still flash and play a sound.
							if(m_hLogoLetterArray[k].IsAllPartsVisible())
							{
								m_nCurrentLetterIndex ++;
								
								// Checked only while the achievement is not yet completed, at the
								// moment a letter completes. Letters 1, 2 and 3 must be fully
								// visible and every other letter must show no parts at all.
								if(!CoreLogic.GameProfile.IsAchievementCompleted(SGSteamHelper.ACHIEVEMENT_LOGOTYPE))
								{
									if(m_hLogoLetterArray[1].IsAllPartsVisible() &&
									   m_hLogoLetterArray[2].IsAllPartsVisible() &&
									   m_hLogoLetterArray[3].IsAllPartsVisible())
									{
										bool zero_visible = true;
										for(int nLetterIndex = 0; nLetterIndex < 8; nLetterIndex++)
										{
											// Indices 0 and 4 to 7 are the letters that must show
											// no parts.
											if(nLetterIndex == 0 || nLetterIndex > 3)
											{
												if(!m_hLogoLetterArray[nLetterIndex].IsNoPartsVisible()) zero_visible = false;
											}
										}
										
										if(zero_visible)
										{
											GameLogic.SaveAndPostAchievement(SGSteamHelper.ACHIEVEMENT_LOGOTYPE);
										}
									}
								}
							}
						}
					}
					
					// Blur decays at 0.75 per second and is clamped at zero, so a 2.0 flash fades
					// out in about 2.67 seconds; the result is applied every frame.
					m_fBlurFactor -= fDeltaTime * 0.75f;
					m_fBlurFactor = Mathf.Max(m_fBlurFactor, 0);
					GameLogic.ApplyGameViewBlur(m_fBlurFactor);
					
					// After eight completions, state 1 begins once the letter named by the last
					// entry of m_hLogoLetterOrderOfAppearance reports its own state 1.
					if(m_nCurrentLetterIndex == 8)
					{
						int nPartIndex = m_hLogoLetterOrderOfAppearance[7];
						if(m_hLogoLetterArray[nPartIndex].GetCurrentState() == 1)
						{
							GotoState(1);
						}
					}
					break;
				case 1:
					// From six seconds into state 1, the loop volume falls by one per second: 0.5
					// at 6.5 s and zero at 7 s.
					if(m_fStateTime > 2.0f + 4.0f)
					{
						float fFactor = 1.0f - (m_fStateTime - (2.0f + 4.0f));
						GameLogic.SetGameAudioVolume(SFX_LOGOLETTER_LOOP, fFactor);
					}
					
					// For the first two seconds the letter flash keeps decaying. After that, blur
					// rises at 1.5 per second up to a cap of 3, going from 0 to 3 in two seconds.
					if(m_fStateTime > 2.0f)
					{
						m_fBlurFactor += fDeltaTime * 1.5f;
						m_fBlurFactor = Mathf.Min(m_fBlurFactor, 3.0f);
					}
					else
					{
						m_fBlurFactor -= fDeltaTime * 0.75f;
						m_fBlurFactor = Mathf.Max(m_fBlurFactor, 0);
					}
					GameLogic.ApplyGameViewBlur(m_fBlurFactor);
					
					// From two seconds on, letters move to state 2 in mirrored pairs from the
					// outside in, 0.2 s apart: 0 and 7, then 1 and 6 at 2.2 s, 2 and 5 at 2.4 s,
					// and 3 and 4 at 2.6 s. Checking only the lower letter of each pair keeps
					// GotoState(2) from being sent again every frame.
					if(m_fStateTime > 2.0f)
					{
						if(m_hLogoLetterArray[0].GetCurrentState() != 2)
						{
							m_hLogoLetterArray[0].GotoState(2);
							m_hLogoLetterArray[7].GotoState(2);
						}
					}
					
					if(m_fStateTime > 2.0f + 0.2f)
					{
						if(m_hLogoLetterArray[1].GetCurrentState() != 2)
						{
							m_hLogoLetterArray[1].GotoState(2);
							m_hLogoLetterArray[6].GotoState(2);
						}
					}
					
					if(m_fStateTime > 2.0f + 0.4f)
					{
						if(m_hLogoLetterArray[2].GetCurrentState() != 2)
						{
							m_hLogoLetterArray[2].GotoState(2);
							m_hLogoLetterArray[5].GotoState(2);
						}
					}
					
					if(m_fStateTime > 2.0f + 0.6f)
					{
						if(m_hLogoLetterArray[3].GetCurrentState() != 2)
						{
							m_hLogoLetterArray[3].GotoState(2);
							m_hLogoLetterArray[4].GotoState(2);
						}
					}
					
					// At eight seconds the sequence moves to state 2; this switch has no case for
					// state 2, so later frames only tick the letters.
					if(m_fStateTime > 2.0f + 6.0f)
					{
						GotoState(2);
					}
					break;
			}
			
			ProcessDynamicSounds(fDeltaTime);
		}
	}
	
	public partial class SGRaaEpisode : SGEpisode
	{
		/// <summary>
		/// The step counts match the lengths of the solution tables below: 8 owl-puzzle steps, 10
		/// achievement steps, and 5 tree steps for each of the 8 paths. EXIT_CABIN_TOTALTIME sums
		/// to 6 seconds.
		/// </summary>
		private const int FLOWERPATH_PART_COUNT = 9;
		private const int OWLPUZZLE_SOLUTION_STEPS = 8;
		private const int OWLACHIEVEMENT_SOLUTION_STEPS = 10;
		private const int TREEPUZZLE_SOLUTION_STEPS = 5;
		private const int TREEPUZZLE_PATH_COUNT = 8;
		private const int PARTICLE_LAYER_COUNT = 3;
		private const int NUMBER_OF_FIREFLIES = 12;
		private const int BLOOD_COUNT = 2;
		private const int WATERSPLASH_COUNT = 5;
		private const int RAATREE_FOG_TOTALCOUNT = 3;
		private const float EXIT_CABIN_TOTALTIME = 3.0f + 3.0f;
		private const float FLOWERPATH_APPEAR_TOTALTIME = 5.0f;
		private const float DEFAULT_RAAMUSIC_FADE_TIME = 1.0f;
		private const float OWLPUZZLE_TIME_BEFORE_IDENTIFY = 0.2f;
		private const float KEY_TO_WATER_TOTALTIME = 4.0f;
		private const float TREEPUZZLE_WRONGPATH_RESUME_TIME = 1.0f;
		
		/// <summary>
		/// Episode states are numbered 0 to 17 without gaps; they are public so code outside the
		/// class can compare against them.
		/// </summary>
		public const int STATE_ExitCabin = 0;
		public const int STATE_FindKey = 1;
		public const int STATE_StealIntro = 2;
		public const int STATE_StealScene = 3;
		public const int STATE_StealOutro = 4;
		public const int STATE_Listen = 5;
		public const int STATE_Follow = 6;
		public const int STATE_FlowerPath = 7;
		public const int STATE_Entrance = 8;
		public const int STATE_OwlPuzzle = 9;
		public const int STATE_OpenEntrance = 10;
		public const int STATE_TreeIntro = 11;
		public const int STATE_TreePuzzle = 12;
		public const int STATE_RaaOutro = 13;
		public const int STATE_TreeOutro = 14;
		public const int STATE_KeyIdle = 15;
		public const int STATE_WaterKey = 16;
		public const int STATE_Complete = 17;
		
		/// <summary>
		/// Progress flags are distinct powers of two, so any combination fits in one int bitmask
		/// and each can be tested with a bitwise AND.
		/// </summary>
		private const int FLAG_CABIN_EXIT_DONE = 1;
		private const int FLAG_STOLEN_KEY = 2;
		private const int FLAG_RAA_ENTERED_TREE = 4;
		private const int FLAG_SOLVED_OWL_PUZZLE = 8;
		private const int FLAG_SEEN_RAA_WOODS = 16;
		private const int FLAG_SOLVED_RAA_PUZZLE = 32;
		private const int FLAG_SEEN_RAA_OUTRO = 64;
		private const int FLAG_FOUND_RAA = 128;
		
		/// <summary>
		/// The owl values 1 and 16 share no bits, so FLAG_BOTH_OWLS is 17 and an OR of both owls
		/// differs from either owl alone.
		/// </summary>
		private const int FLAG_LEFTOWL = 1; // internal for puzzle solution check
		private const int FLAG_RIGHTOWL = 16; // internal for puzzle solution check
		private const int FLAG_BOTH_OWLS = FLAG_LEFTOWL | FLAG_RIGHTOWL; // internal for puzzle solution check
		
		/// <summary>
		/// The 13 particle slots follow the 13 fixed slots 0 to 12, so STEALPART_COUNT is 13 + 13 =
		/// 26.
		/// </summary>
		private const int STEALPART_SPACE = 0;
		private const int STEALPART_RAAFACE = 1;
		private const int STEALPART_LEFTBORDER = 2;
		private const int STEALPART_RIGHTBORDER = 3;
		private const int STEALPART_STARS_01 = 4;
		private const int STEALPART_STARS_02 = 5;
		private const int STEALPART_STARS_03 = 6;
		private const int STEALPART_TREE_01 = 7;
		private const int STEALPART_TREE_02 = 8;
		private const int STEALPART_TREE_03 = 9;
		private const int STEALPART_TREE_04 = 10;
		private const int STEALPART_FGTREE_01 = 11;
		private const int STEALPART_FGTREE_02 = 12;
		private const int STEALPART_PARTICLE_01 = 13;
		private const int STEALPART_PARTICLE_COUNT = 13;
		private const int STEALPART_COUNT = STEALPART_PARTICLE_01 + STEALPART_PARTICLE_COUNT; // == 26
		
		/// <summary>
		/// Entrance slots; the two owl-stick slots are reused by the tree outro table in the
		/// constructor.
		/// </summary>
		private const int ENTRANCEPART_LEFTWALL = 0;
		private const int ENTRANCEPART_LEFTDOOR = 1;
		private const int ENTRANCEPART_RIGHTWALL = 2;
		private const int ENTRANCEPART_RIGHTDOOR = 3;
		private const int ENTRANCEPART_LEFTOWLSTICK = 4;
		private const int ENTRANCEPART_RIGHTOWLSTICK = 5;
		private const int ENTRANCEPART_COUNT = 6;
		
		private const int TREEINTROPART_LEFTBLIND = 0;
		private const int TREEINTROPART_RIGHTBLIND = 1;
		private const int TREEINTROPART_LEFTBORDER = 2;
		private const int TREEINTROPART_RIGHTBORDER = 3;
		private const int TREEINTROPART_COUNT = 4;
		
		/// <summary>
		/// Tree outro slots: the old stick, two owl sticks, nine new sticks at 3 to 11, then 34
		/// leaves at 12 to 45, for 46 in all.
		/// </summary>
		private const int TREEOUTROPART_OLDSTICK = 0;
		private const int TREEOUTROPART_LEFTOWLSTICK = 1;
		private const int TREEOUTROPART_RIGHTOWLSTICK = 2;
		private const int TREEOUTROPART_NEWSTICK_01 = 3;
		private const int TREEOUTROPART_NEWSTICK_02 = 4;
		private const int TREEOUTROPART_NEWSTICK_03 = 5;
		private const int TREEOUTROPART_NEWSTICK_04 = 6;
		private const int TREEOUTROPART_NEWSTICK_05 = 7;
		private const int TREEOUTROPART_NEWSTICK_06 = 8;
		private const int TREEOUTROPART_NEWSTICK_07 = 9;
		private const int TREEOUTROPART_NEWSTICK_08 = 10;
		private const int TREEOUTROPART_NEWSTICK_09 = 11;
		private const int TREEOUTROPART_LEAF_01 = 12;
		private const int TREEOUTROPART_LEAF_COUNT = 34;
		private const int TREEOUTROPART_COUNT = TREEOUTROPART_LEAF_01 + TREEOUTROPART_LEAF_COUNT; // == 46
		
		/// <summary>
		/// Slot 0 is the key and 26 drops fill slots 1 to 26, so WATERKEYPART_COUNT is 27.
		/// </summary>
		private const int WATERKEYPART_KEY = 0;
		private const int WATERKEYPART_DROP_01 = 1;
		private const int WATERKEYPART_DROP_COUNT = 26;
		private const int WATERKEYPART_COUNT = WATERKEYPART_DROP_01 + WATERKEYPART_DROP_COUNT;
		
		/// <summary>
		/// Trigger ids run from 0 to 15 without gaps, so ANIMTRIGGER_COUNT is the last id plus one.
		/// </summary>
		public const int ANIMTRIGGER_STEAL_SCENE_FADEIN = 0;
		public const int ANIMTRIGGER_STEAL_KEYSPRITE = 1;
		public const int ANIMTRIGGER_STEAL_BORDERS = 2;
		public const int ANIMTRIGGER_STEAL_RAAFACE_FADEIN = 3;
		public const int ANIMTRIGGER_STEAL_RAAFACE_FADEOUT = 4;
		public const int ANIMTRIGGER_STEAL_KEY_FADEOUT = 5;
		public const int ANIMTRIGGER_STEAL_SCENE_FADEOUT = 6;
		public const int ANIMTRIGGER_TREEOUTRO_KEYSPRITE = 7;
		public const int ANIMTRIGGER_TREEOUTRO_FADEIN_DROPS = 8;
		public const int ANIMTRIGGER_TREEOUTRO_FADEOUT_KEY = 9;
		public const int ANIMTRIGGER_TREEOUTRO_FADEOUT_DROPS = 10;
		public const int ANIMTRIGGER_TREEOUTRO_SPLASH_01 = 11;
		public const int ANIMTRIGGER_TREEOUTRO_SPLASH_02 = 12;
		public const int ANIMTRIGGER_TREEOUTRO_SPLASH_03 = 13;
		public const int ANIMTRIGGER_TREEOUTRO_SPLASH_04 = 14;
		public const int ANIMTRIGGER_TREEOUTRO_SPLASH_05 = 15;
		private const int ANIMTRIGGER_COUNT = ANIMTRIGGER_TREEOUTRO_SPLASH_05 + 1; // == 16
		
		/// <summary>
		/// These references are static, so every instance shares them; the constructor fills each
		/// one only while it is still null.
		/// </summary>
		private static SGCoreLogic CoreLogic; // reference to core logic
		private static SGGameLogic GameLogic; // reference to game logic
		private static SGGameUtils GameUtils; // reference to game utilities
		private static SGDeviceSpecific DeviceSpecific; // reference to device specific file/methods
		
		private bool m_bTouchReleaseRequired;
		
		private float m_fRaaMusicTargetVolume;
		private float m_fRaaMusicCurrentVolume;
		private float m_fRaaMusicPreviousVolume;
		private bool m_bRaaMusicFadeInProgress;
		private float m_fRaaMusicFadeScaler;
		private float m_fRaaMusicFadeInterpolator;
		
		private int m_nOwlPuzzleFlag;
		private int m_nOwlAchievementCorrectCount;
		
		private int m_nTreePuzzleCorrectCount;
		private int m_nTreePuzzleOldCorrectCount;
		private float m_fTimeSincePuzzleLoopPlay;
		private float m_fTreePuzzleCurrentLoopVolume;
		private SGTreePuzzlePath[] m_hTreePuzzlePathArray;
		
		private SGRaa m_hRaa;
		private SGRaaKey m_hRaaKey;
		private SGRaaOwl m_hLeftOwl;
		private SGRaaOwl m_hRightOwl;
		private SGScaryDoll m_hScaryDoll;
		
		private SGGameObject m_hShedInTheWoodsInst;
		
		private SGGameObject[] m_hFlowerPathInstArray;
		
		private float m_fGameWorldShakeX;
		private float m_fGameWorldShakeY;
		private float m_fGameWorldShakeTimer;
		
		private SGGameObject m_hGateKeyHole;
		private SGGameObject m_hStealPartParent;
		private SGGameObject[] m_hStealPartInstArray;
		private SGTransitionAnimation2D[] m_hStealPartAnimArray;
		private SGGameObject[] m_hEntrancePartInstArray;
		private SGGameObject[] m_hTreeIntroPartInstArray;
		private int m_nCurrentBloodAnimFrame;
		private SGGameObject[] m_hTreeOutroBloodArray;
		private float m_fTreeOutroBloodAlpha = 1.0f;
		private SGGameObject[] m_hTreeOutroPartInstArray;
		private SGTransitionAnimation2D[] m_hTreeOutroPartAnimArray;
		private SGGameObject m_hWaterKeyParent;
		private SGGameObject m_hWaterKeyBlobInst;
		private SGGameObject[] m_hWaterSplashArray;
		private SGGameObject[] m_hWaterKeyPartArray;
		private SGTransitionAnimation2D[] m_hWaterKeyPartAnimArray;
		private SGKeyEffects m_hWaterKeyEffects;
		/// <summary>
		/// Starts at -1, below every valid array index; m_nLastKnownRaaRoomIndex starts the same
		/// way.
		/// </summary>
		private int m_nFlowerPathEffectIndex = -1;
		
		private SGRaaFireFly[] m_hFireFlyArray;
		private SGCustomFogLayer[] m_hRaaTreeFogArray;
		private SGRaaParticleLayer[] m_hParticleLayerArray;
		
		private int[] m_hAnimationTriggerIndexTable;
		
		private int m_nLastKnownRaaRoomIndex = -1;
		
		/// <summary>
		/// Eight input slots, all starting at -1, one per owl-puzzle step. The solution tables hold
		/// 8 and 10 entries, matching OWLPUZZLE_SOLUTION_STEPS and OWLACHIEVEMENT_SOLUTION_STEPS.
		/// Readonly fixes only the array references; their elements stay writable.
		/// </summary>
		private int[] m_hOwlPuzzleCurrentInput = new int[] {-1, -1, -1, -1, -1, -1, -1, -1};
		private readonly int[] m_hOwlPuzzleSolution = new int[] {FLAG_LEFTOWL, FLAG_RIGHTOWL, FLAG_LEFTOWL, FLAG_RIGHTOWL, FLAG_RIGHTOWL, FLAG_RIGHTOWL, FLAG_LEFTOWL, FLAG_LEFTOWL};
		private readonly int[] m_hOwlAchievementSolution = new int[] {-1, FLAG_LEFTOWL, FLAG_LEFTOWL, -1, -1, -1, FLAG_LEFTOWL, -1, FLAG_LEFTOWL, -1};
		
		/// <summary>
		/// Starts equal to TREEPUZZLE_WRONGPATH_RESUME_TIME (1 second) rather than zero.
		/// </summary>
		private float m_fTimeSinceWrongPath = TREEPUZZLE_WRONGPATH_RESUME_TIME;
		/// <summary>
		/// One position per path, eight in all, stepping by 1020 from 4081 down to -4079 with no
		/// entry between 1021 and -1019. The constructor passes them to the paths in this order.
		/// </summary>
		private readonly float[] m_hTreePuzzlePathPosition = new float[] {4081.0f, 3061.0f, 2041.0f, 1021.0f, -1019.0f, -2039.0f, -3059.0f, -4079.0f};
		/// <summary>
		/// Holds 40 entries, equal to TREEPUZZLE_PATH_COUNT times TREEPUZZLE_SOLUTION_STEPS (8 ×
		/// 5).
		/// </summary>
		private readonly int[] m_hTreePuzzleSolution = new int[] {301,     316,     299,     309, 301,     299,     300,     299, 310,     302,     305,     304, 301,     303, 301, 302, 301,     309,     306,     308, 307,     303,     306,     301, 311,     317,     313,     315, 314,     311,     313,     312, 319,     314,     318,     311, 307,     306,     305,     304};
		
		public SGRaaEpisode() : base()
		{
			// The core and device GameObjects must already exist when the first instance is built:
			// GameObject.Find returns null otherwise, and the GetComponent call then throws.
			if(CoreLogic == null) CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
			if(GameLogic == null) GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			if(GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			if(DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			
			// Parent passed to the three fog layers created near the end.
			GameObject hGameWorldInst = GameObject.Find("gameworld/puzzle");
			
			// steal scene related
			m_hGateKeyHole = ((SGGateRoom)GameLogic.GetRoomInstance(18)).GetGateKeyHoleInstance();
			
			// flowerpath
			m_hFlowerPathInstArray = new SGGameObject[FLOWERPATH_PART_COUNT];
			// Names carry a two-digit index: k = 0 gives "layer3_flower01_decal" and k = 8 gives
			// "layer3_flower09_decal".
			for(int k = 0; k < FLOWERPATH_PART_COUNT; k ++)
			{
				m_hFlowerPathInstArray[k] = GameLogic.GetRoomInstance(11).GetLayerItem("layer3_flower" + (k + 1).ToString("d2") + "_decal");
			}
			
			// entrance parts
			m_hEntrancePartInstArray = new SGGameObject[ENTRANCEPART_COUNT];
			// Every entrance part is looked up by its layer name in room 12.
			m_hEntrancePartInstArray[ENTRANCEPART_LEFTWALL] = GameLogic.GetRoomInstance(12).GetLayerItem("layer33_wall_l");
			m_hEntrancePartInstArray[ENTRANCEPART_LEFTDOOR] = GameLogic.GetRoomInstance(12).GetLayerItem("layer32_door_l");
			m_hEntrancePartInstArray[ENTRANCEPART_RIGHTWALL] = GameLogic.GetRoomInstance(12).GetLayerItem("layer33_wall_r");
			m_hEntrancePartInstArray[ENTRANCEPART_RIGHTDOOR] = GameLogic.GetRoomInstance(12).GetLayerItem("layer31_door_r");
			m_hEntrancePartInstArray[ENTRANCEPART_LEFTOWLSTICK] = GameLogic.GetRoomInstance(12).GetLayerItem("layer31_owlstick_l");
			m_hEntrancePartInstArray[ENTRANCEPART_RIGHTOWLSTICK] = GameLogic.GetRoomInstance(12).GetLayerItem("layer31_owlstick_r");
			
			// tree  intro parts
			m_hTreeIntroPartInstArray = new SGGameObject[TREEINTROPART_COUNT];
			
			// Blinds are sized from the scene half-width with a floor of 512. A half-width of 640
			// gives fScreenExpand 622 and fExpandBlindSize 622 × 0.5 + 22 = 333, so the blinds sit
			// at x = ±333 and are 622 wide. Any half-width at or below 512 gives 494 and ±269.
			float fScreenExpand = Mathf.Max(DeviceSpecific.GAMESCENE_HALFWIDTH, 512.0f) - 18;
			float fExpandBlindSize = (fScreenExpand * 0.5f) + 22;
			
			m_hTreeIntroPartInstArray[TREEINTROPART_LEFTBLIND] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(
				0,
				new Vector3(0.0f - fExpandBlindSize, 0, 0),
				new Vector3(fScreenExpand, 385, 1),
				new Vector3(0, 0, 0),
				true, true);
			m_hTreeIntroPartInstArray[TREEINTROPART_RIGHTBLIND] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(
				0,
				new Vector3(0.0f + fExpandBlindSize, 0, 0),
				new Vector3(fScreenExpand, 385, 1),
				new Vector3(0, 0, 0),
				true, true);
			// The two borders share the size 385 × 48 at the origin and differ only in their ±90
			// degree rotation.
			m_hTreeIntroPartInstArray[TREEINTROPART_LEFTBORDER] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(
				0,
				new Vector3(0, 0, 0),
				new Vector3(385, 48, 1),
				new Vector3(0, 0, -90),
				true, true);
			m_hTreeIntroPartInstArray[TREEINTROPART_RIGHTBORDER] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(
				0,
				new Vector3(0, 0, 0),
				new Vector3(385, 48, 1),
				new Vector3(0, 0, 90),
				true, true);
			// Both borders get one UV rectangle and both blinds another; each of the four sprites
			// is then passed to InvalidateBatchData after its UV update.
			GameUtils.BatchHandler.UpdateBatchUVData(m_hTreeIntroPartInstArray[TREEINTROPART_LEFTBORDER].nBatchID, m_hTreeIntroPartInstArray[TREEINTROPART_LEFTBORDER].nBatchIndex, 0.375f, 0.046875f, 0, 0.78125f);
			GameUtils.BatchHandler.UpdateBatchUVData(m_hTreeIntroPartInstArray[TREEINTROPART_RIGHTBORDER].nBatchID, m_hTreeIntroPartInstArray[TREEINTROPART_RIGHTBORDER].nBatchIndex, 0.375f, 0.046875f, 0, 0.78125f);
			GameUtils.BatchHandler.UpdateBatchUVData(m_hTreeIntroPartInstArray[TREEINTROPART_LEFTBLIND].nBatchID, m_hTreeIntroPartInstArray[TREEINTROPART_LEFTBLIND].nBatchIndex, 0.015625f, 0.015625f, 0.015625f, 0.015625f);
			GameUtils.BatchHandler.UpdateBatchUVData(m_hTreeIntroPartInstArray[TREEINTROPART_RIGHTBLIND].nBatchID, m_hTreeIntroPartInstArray[TREEINTROPART_RIGHTBLIND].nBatchIndex, 0.015625f, 0.015625f, 0.015625f, 0.015625f);
			for(int k = 0; k < TREEINTROPART_COUNT; k ++)
			{
				GameUtils.BatchHandler.InvalidateBatchData(m_hTreeIntroPartInstArray[k].nBatchID, m_hTreeIntroPartInstArray[k].nBatchIndex);
			}
			
			// tree outro parts, the owl sticks are shared with the entrance parts
			m_hTreeOutroPartInstArray = new SGGameObject[TREEOUTROPART_COUNT];
			// Filled after the entrance table because slots 1 and 2 copy the entrance owl-stick
			// entries, so those must already be set.
			m_hTreeOutroPartInstArray[TREEOUTROPART_OLDSTICK] = GameLogic.GetRoomInstance(12).GetLayerItem("layer31_stick01");
			m_hTreeOutroPartInstArray[TREEOUTROPART_LEFTOWLSTICK] = m_hEntrancePartInstArray[ENTRANCEPART_LEFTOWLSTICK];
			m_hTreeOutroPartInstArray[TREEOUTROPART_RIGHTOWLSTICK] = m_hEntrancePartInstArray[ENTRANCEPART_RIGHTOWLSTICK];
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_01] = GameLogic.GetRoomInstance(12).GetLayerItem("layer30_pinne01");
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_02] = GameLogic.GetRoomInstance(12).GetLayerItem("layer30_pinne02");
			// The third new stick comes from layer 31, unlike the other eight, which come from
			// layer 30.
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_03] = GameLogic.GetRoomInstance(12).GetLayerItem("layer31_pinne03");
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_04] = GameLogic.GetRoomInstance(12).GetLayerItem("layer30_pinne04");
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_05] = GameLogic.GetRoomInstance(12).GetLayerItem("layer30_pinne05");
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_06] = GameLogic.GetRoomInstance(12).GetLayerItem("layer30_pinne06");
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_07] = GameLogic.GetRoomInstance(12).GetLayerItem("layer30_pinne07");
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_08] = GameLogic.GetRoomInstance(12).GetLayerItem("layer30_pinne08");
			m_hTreeOutroPartInstArray[TREEOUTROPART_NEWSTICK_09] = GameLogic.GetRoomInstance(12).GetLayerItem("layer30_pinne09");
			for(int k = 0; k < TREEOUTROPART_LEAF_COUNT; k ++) // 34 total leaves
			{
				// Leaf names run from "layer33_leaf01" to "layer33_leaf34".
				m_hTreeOutroPartInstArray[TREEOUTROPART_LEAF_01 + k] = GameLogic.GetRoomInstance(12).GetLayerItem("layer33_leaf" + (k + 1).ToString("d2"));
			}
			m_hTreeOutroPartAnimArray = new SGTransitionAnimation2D[TREEOUTROPART_COUNT];
			// One transition animation per outro slot, 46 in all, each looked up by its part's
			// GameObject name; every slot, including the shared owl sticks, must be filled before
			// this loop.
			for(int k = 0; k < TREEOUTROPART_COUNT; k ++)
			{
				m_hTreeOutroPartAnimArray[k] = GameUtils.CreateSGTransitionAnimation2DViaResource("raaentrance", m_hTreeOutroPartInstArray[k].hGameObject.name, "outro");
			}
			
			m_hWaterKeyEffects = new SGKeyEffects();
			
			// make the door meshes use polygon UV
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hEntrancePartInstArray[ENTRANCEPART_LEFTDOOR].hMesh);
			// Both door meshes are switched to polygon UVs.
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hEntrancePartInstArray[ENTRANCEPART_RIGHTDOOR].hMesh);
			
			// The cast throws an InvalidCastException if room 3 is not an SGShedInWoodsRoom.
			m_hShedInTheWoodsInst = ((SGShedInWoodsRoom)GameLogic.GetRoomInstance(3)).GetShedInstance();
			
			m_hTreePuzzlePathArray = new SGTreePuzzlePath[TREEPUZZLE_PATH_COUNT];
			for(int k = 0; k < TREEPUZZLE_PATH_COUNT; k ++)
			{
				// Each path gets its position from m_hTreePuzzlePathPosition at the same index.
				m_hTreePuzzlePathArray[k] = new SGTreePuzzlePath(m_hTreePuzzlePathPosition[k]);
			}
			
			m_hRaa = new SGRaa();
			m_hRaaKey = new SGRaaKey();
			// The owls mirror each other about x = 0 at ±264; their third arguments differ (40 and
			// 48).
			m_hLeftOwl = new SGRaaOwl(0, 0 - 264, 40);
			m_hRightOwl = new SGRaaOwl(1, 0 + 264, 48);
			
			m_hScaryDoll = new SGScaryDoll();
			
			// The firefly bounds lie 160 beyond each side of the scene half-width: a half-width of
			// 512 gives -672 and 672. All twelve fireflies get identical arguments.
			float fFixedBackLeftPos = 0 - 160 - DeviceSpecific.GAMESCENE_HALFWIDTH;
			float fFixedFrontLeftPos = 0 + 160 + DeviceSpecific.GAMESCENE_HALFWIDTH;
			m_hFireFlyArray = new SGRaaFireFly[NUMBER_OF_FIREFLIES];
			for(int k = 0; k < NUMBER_OF_FIREFLIES; k ++)
			{
				m_hFireFlyArray[k] = new SGRaaFireFly(11, fFixedBackLeftPos, fFixedFrontLeftPos, 0.0f);
			}
			
			m_hRaaTreeFogArray = new SGCustomFogLayer[RAATREE_FOG_TOTALCOUNT];
			
			// The three fog layers share the texture name and color; the first two mirror each
			// other's first two values, while the third uses values of its own.
			m_hRaaTreeFogArray[0] = new SGCustomFogLayer(hGameWorldInst, "raatreefog", 0.5f, 0.75f, -20, 45, 1.0f, 0.3f, new Color(0.85490197f, 0.9254902f, 0.75686276f), false);
			m_hRaaTreeFogArray[1] = new SGCustomFogLayer(hGameWorldInst, "raatreefog", -0.5f, -0.75f, -20, 45, 1.0f, 0.3f, new Color(0.85490197f, 0.9254902f, 0.75686276f), false);
			m_hRaaTreeFogArray[2] = new SGCustomFogLayer(hGameWorldInst, "raatreefog", 0.0f, 0.9f, -70, -105, 1.0f, 1.0f, new Color(0.85490197f, 0.9254902f, 0.75686276f), false);
			
			m_hParticleLayerArray = new SGRaaParticleLayer[PARTICLE_LAYER_COUNT];
			
			m_hParticleLayerArray[0] = new SGRaaParticleLayer(9, -128, 220.0f, 0.75f, 16, 0);
			m_hParticleLayerArray[1] = new SGRaaParticleLayer(10, -128, 220.0f, 0.95f, 16, 0);
			// The third particle layer uses the same first argument (11) as the fireflies and
			// receives NUMBER_OF_FIREFLIES where the other two pass 0.
			m_hParticleLayerArray[2] = new SGRaaParticleLayer(11, -220, 220.0f, 1.1f, 0, NUMBER_OF_FIREFLIES);
		}
	}
}
