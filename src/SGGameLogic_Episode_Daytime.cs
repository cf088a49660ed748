/*
 * Drives two story episodes as nested state machines that the surrounding game logic calls into
 * through the episode overrides. The daytime episode moves from finding a character, through
 * alternating conversation text and "emotion" overlays, to a cabin state and a zoom-and-fade
 * cutscene that ends in completion. A tutorial caption beside it fades out, swaps text and fades
 * in as the player reaches rooms or presses keys. Both episodes follow the same order: LoadState
 * resets and restores puzzle flags, OnEpisodeBegin loads content and picks the first state, and
 * Update runs each frame while the episode is active.
 */
using UnityEngine;

/// Main game logic

public partial class SGGameLogic : MonoBehaviour
{
	/// Daytime episode
		
	public class SGDaytimeEpisode : SGGameLogic.SGEpisode
	{
		/// Class definitions
		
		readonly int[] m_hSectionTextCount = { 1, 3, 1, 5, 1, 1, 2, 2, 1, 1, 1, 1 };
			
		/// Class constants
		
		const int DAYTIME_PATHBLOCK_COUNT						= 4;
		
		/// <summary>
		/// Must match the length of m_hSectionTextCount (12 entries), which is indexed by
		/// m_nConversationSectionIndex; GotoState wraps the index back to 9 once it reaches this
		/// count.
		/// </summary>
		const int CONVERSATION_SECTION_COUNT					= 12;
		
		/// <summary>
		/// Also used as the minimum time in the cabin state before the character can be touched,
		/// and as the window in which the darkness fade is applied after entering the emotion or
		/// cabin state.
		/// </summary>
		const float TEXT_FADEIN_TIME 							= 0.4f;
		/// <summary>
		/// A conversation line cannot be advanced until this long after it was shown, so a quick
		/// double tap skips at most one line per second.
		/// </summary>
		const float MIN_TIME_BETWEEN_TEXT_CHANGES				= 1.0f;
		
		/// <summary>
		/// In seconds; Update moves to STATE_Complete once m_fStateTime in STATE_EnterCabin passes
		/// this value.
		/// </summary>
		const float ENTER_CABIN_TOTALTIME						= 10.0f;
		
		/// Class singleton references
		
		static SGCoreLogic CoreLogic;
		/// <summary>
		/// These static references are shared by all instances of this nested class and are filled
		/// by the first constructor call.
		/// </summary>
		static SGGameLogic GameLogic;
		static SGGameUtils GameUtils;
		static SGDeviceSpecific DeviceSpecific;
		
		/// Class enumerations
		
		const int STATE_FindStina								= 0;
		/// <summary>
		/// States only increase in the normal flow, so comparisons such as m_nState &lt;
		/// STATE_Cabin and m_nState &gt;= STATE_Conversation depend on this ordering.
		/// </summary>
		const int STATE_Conversation							= 1;
		const int STATE_Emotion									= 2;
		const int STATE_Cabin									= 3;
		const int STATE_EnterCabin								= 4;
		const int STATE_Complete								= 5;
		
		/// <summary>
		/// Bit in m_nPuzzleFlags, which is persisted through profile parameter 5; once set,
		/// OnEpisodeBegin starts in the cabin state instead of the search.
		/// </summary>
		const int FLAG_TALKED_TO_STINA							= 1;
		
		/// Class variables
		
		float m_fEpisodeMusicVolume								= 0.0f;
		/// <summary>
		/// Volume applied to audio category 104; lowered toward 0.2 while searching or talking and
		/// raised back to 1 in the cabin state.
		/// </summary>
		float m_fEpisodeSFXVolume								= 1.0f;
		
		/// <summary>
		/// Seconds since the current conversation line was set; drives its fade-in and the minimum
		/// gap before the next line.
		/// </summary>
		float m_fTimeSinceTextChange							= 0.0f;
		
		/// <summary>
		/// Index of the line within the current section, from 0 up to m_hSectionTextCount[section]
		/// - 1.
		/// </summary>
		int m_nConversationTextIndex							= 0;
		/// <summary>
		/// Sections 0 to 8 run once in order, 9 to 11 repeat in the cabin state.
		/// </summary>
		int m_nConversationSectionIndex							= 0;
		
		/// <summary>
		/// Handle for input zone 8, fetched in the constructor; the zone rect is refreshed through
		/// it before each query.
		/// </summary>
		int m_nConversationSpecialZoneIndex						= -1;
		
		SGGameUI.SGTextRect m_hConversationText					= null;
		
		/// <summary>
		/// When true, a touch is ignored until it has been released once, so a touch held across a
		/// state change does not trigger the next action.
		/// </summary>
		bool m_bTouchReleaseRequired							= false;
		
		/// <summary>
		/// Text index currently shown in the tutorial caption; -1 makes any incoming request differ
		/// from it so its text is set.
		/// </summary>
		int m_nCurrentTutorialIndex								= -1;
		/// <summary>
		/// Tutorial index waiting to be shown, or -1 when no transition is running.
		/// </summary>
		int m_nRequestedTutorialIndex							= -1;
		
		/// <summary>
		/// While true, the transition is held at its midpoint with the caption invisible until
		/// Update sees the room condition for the requested index.
		/// </summary>
		bool m_bDelayTutorialTransition							= false;
		
		/// <summary>
		/// Runs from 0 to just over 1: below 0.5 the old caption fades out, at 0.5 the text is
		/// swapped, above 0.5 the new caption fades in.
		/// </summary>
		float m_fTutorialTransitionValue						= 0.0f;
		
		SGGameUI.SGTextRect m_hTutorialText						= null;
		
		// Stina
		
		SGGameLogic.SGStina m_hStina							= null;
		
		// Other
		
		SGGameUtils.SGGameObject[] m_hDaytimePathBlockArray		= null;
		
		/// Constructor
		
		public SGDaytimeEpisode()
		{
			// General
			
			if(CoreLogic == null)
				CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
			
			// Each reference is looked up by object name only while still null, so later instances
			// reuse the first lookup.
			if(GameLogic == null)
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			
			if(GameUtils == null)
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			
			if(DeviceSpecific == null)
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			
			// Stina
			
			m_hStina = new SGGameLogic.SGStina();
			
			// Other
			
			m_hDaytimePathBlockArray = new SGGameUtils.SGGameObject[DAYTIME_PATHBLOCK_COUNT];
			// The four decals are taken from rooms 0, 4, 5 and 7, so those room instances must
			// already exist when this episode is constructed; Update hides their renderers every
			// active frame.
			m_hDaytimePathBlockArray[0] = GameLogic.GetRoomInstance(0).GetLayerItem("layer3_path05_in_decal");
			m_hDaytimePathBlockArray[1] = GameLogic.GetRoomInstance(4).GetLayerItem("layer3_path13_out_decal");
			m_hDaytimePathBlockArray[2] = GameLogic.GetRoomInstance(5).GetLayerItem("layer3_path04_in_decal");
			m_hDaytimePathBlockArray[3] = GameLogic.GetRoomInstance(7).GetLayerItem("layer3_pathtogrind02_decal");
			
			// Queries later pass zone id 8 directly, the same id this handle was obtained for.
			m_nConversationSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle(8);
		}
		
		// Setup / formatting
		
		static SGDaytimeEpisode()
		{
			
			
		}
		
		/// <summary>
		/// Returns the episode to the pre-begin state -1, in which IsEpisodeActive is false and
		/// Update does nothing.
		/// </summary>
		public override void Reset()
		{
			// Reset state
			
			m_nState						= -1;
			m_nPuzzleFlags					= 0;
			m_fStateTime					= 0.0f;
			m_bTouchReleaseRequired			= false;
			
			// Sound
			
			m_fEpisodeSFXVolume				= 1.0f;
			m_fEpisodeMusicVolume			= 0.0f;
			
			// Text
			
			m_fTimeSinceTextChange			= 0.0f;
			m_nConversationTextIndex		= 0;
			m_nConversationSectionIndex		= 0;
			m_nCurrentTutorialIndex			= -1; // Set to -1 to immediately register incoming request
			m_nRequestedTutorialIndex		= -1;
			m_fTutorialTransitionValue		= 0.0f;
			m_bDelayTutorialTransition		= false;
			
			// Stina
			
			m_hStina.Reset();
			
			// Content
			
			if(m_bContentInitiated)
				ResetContent();
		}
		
		/// <summary>
		/// Hides both captions and stops audio 102; it runs only while content is loaded, because
		/// the text rects are created in LoadContent.
		/// </summary>
		void ResetContent()
		{
			// UI
			
			m_hTutorialText.Hide();
			m_hConversationText.Hide();
			
			// Sound
			
			GameLogic.StopGameAudio(102, true);
		}
		
		// Management
		
		public override void LoadState()
		{
			// Reset runs first so the flags read from the profile are not cleared afterward.
			Reset();
			
			if(DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
				LoadContent();
			
			m_nPuzzleFlags = CoreLogic.GameProfile.GetParam(5);
			
			// A later episode number in the handler means this one was already passed, so it goes
			// straight to STATE_Complete; from state -1 that transition does nothing but set the
			// state.
			if(GameLogic.EpisodeHandler.GetCurrentEpisode() > 1)
				GotoState(STATE_Complete);
		}
		
		public override void SaveState()
		{
			// Only the puzzle flags persist; state and conversation position are rebuilt from them
			// on load.
			CoreLogic.GameProfile.SetParam(5, m_nPuzzleFlags);
		}
		
		/// <summary>
		/// Guarded by m_bContentInitiated so repeated calls, for example from LoadState and then
		/// OnEpisodeBegin, create the text rects and load audio only once.
		/// </summary>
		public override void LoadContent()
		{
			if(m_bContentInitiated)
				return;
			
			m_bContentInitiated = true;
			
			// Stina
			
			m_hStina.LoadContent();
			
			// Tutorial text
			
			m_hTutorialText = new SGGameUI.SGTextRect();
			m_hTutorialText.Init
			(
				DeviceSpecific.GAMESCENE_HALFWIDTH - 20.0f, -200.0f, -1, 0,
				12,
				TextAnchor.MiddleRight, TextAlignment.Right,
				Color.white
			);
			// The tutorial caption is placed at half the scene width minus 20 with right
			// alignment, so its right edge stays near the screen edge; OnResolutionChange
			// reapplies that x position.
			m_hTutorialText.SetCustomDepth(-319.5f);
			m_hTutorialText.SetCustomRenderLayer(8);
			m_hTutorialText.SetTextColorSingleValue(0.5f);
		
			// Conversation
			
			m_hConversationText = new SGGameUI.SGTextRect();
			m_hConversationText.Init
			(
				0.0f, 0.0f, -1, 0,
				32,
				TextAnchor.MiddleCenter, TextAlignment.Center,
				Color.white
			);
			
			// Sound
			
			GameUtils.AudioHandler.LoadAudio(102);
			
			// Reset
			
			ResetContent();
		}
		
		/// <summary>
		/// When all episode content is bootloaded, unloading is skipped and the flag stays set, so
		/// content stays resident for the whole session.
		/// </summary>
		public override void UnloadContent()
		{
			if(m_bContentInitiated == false) return;

			if(DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
				return;
			
			// Remove flag
			m_bContentInitiated = false;
			
			// Stina
			
			m_hStina.UnloadContent();
			
			// Tutorial text
			
			m_hTutorialText.Release();
			m_hTutorialText = null;
			
			// Conversation
			
			m_hConversationText.Release();
			m_hConversationText = null;
			
			// Sound
			
			GameUtils.AudioHandler.UnloadAudio(102);
		}
		
		/// <summary>
		/// The saved flag decides the entry point: without it the player must first find and talk
		/// to the character, with it the episode resumes in the cabin state.
		/// </summary>
		public override void OnEpisodeBegin()
		{
			LoadContent();

			if((m_nPuzzleFlags & FLAG_TALKED_TO_STINA) == 0)
				GotoState(STATE_FindStina);
			else
				GotoState(STATE_Cabin);
		}
		
		public override bool IsEpisodeActive()
		{
			// False both before begin (-1) and after STATE_Complete, which stops Update and
			// room-change forwarding at both ends.
			return (m_nState != -1 && m_nState < STATE_Complete);
		}
		
		public override bool IsEpisodeFinished()
		{
			return (m_nState == STATE_Complete);
		}
		
		public override void OnResolutionChange()
		{
			m_hTutorialText.SetPositionX(DeviceSpecific.GAMESCENE_HALFWIDTH - 20.0f);
		}
		
		// Interaction
		
		public override int GetCurrentHintScenarioIndex()
		{
			// Returns 0 for searching, conversation and emotion, and 1 from the cabin state on,
			// including the cutscene and completion.
			if(m_nState < STATE_Cabin)
				return 0;
			else
				return 1;
		}
		
		public override void OnChangeActiveRoom(int nRoomIndex)
		{
			// Updates
			
			if(IsEpisodeActive())
				m_hStina.OnChangeActiveRoom(nRoomIndex);
		}
		
		/// <summary>
		/// Repeats the same alpha curve Update uses and scales it by 1 - fValue; for example a
		/// transition value of 0.25 gives 1 - 0.5 = 0.5, and fValue 0.5 then gives 0.25.
		/// </summary>
		public override void OnCompanionTransition(float fValue)
		{
			// Note: this fades tutorial text during companion FX
			
			if(GameLogic.EpisodeHandler.IsFutureBoxCodeVisible() == false)
			{
				float fAlpha = 1.0f;
				
				if(m_nRequestedTutorialIndex != -1)
				{
					if(m_fTutorialTransitionValue < 0.5f)
						fAlpha = 1.0f - Mathf.Clamp01(m_fTutorialTransitionValue * 2);
					else
						fAlpha = Mathf.Clamp01((m_fTutorialTransitionValue - 0.5f) * 2);
				}
				
				m_hTutorialText.SetTextAlphaColor(fAlpha * (1.0f - fValue));
			}
		}
		
		public bool IsIntroducedToStina()
		{
			// True from the first conversation on, because every later state has a higher value.
			return (m_nState >= STATE_Conversation);
		}
		
		/// <summary>
		/// Only the episode's own state is consulted; vWorldPos is not read here.
		/// </summary>
		public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
		{
			bool bInteractable = false;
			
			if(IsEpisodeActive())
			{
				switch(m_nState)
				{
					case STATE_FindStina	:	if(GameLogic.GetActiveRoomIndex() == 16 && GameLogic.GetCurrentState() >= GAMESTATE_Play)
													{
														// The zone is rebuilt each call from world position
														// (0, -20) converted to normalized screen space,
														// with a 60 by 170 size scaled by the device input
														// scaler, so the query matches the current view.
														GameUtils.InputHandler.UpdateSpecialZoneRect(m_nConversationSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX(0.0f), GameLogic.ConvertWorldPosYToNormScreenPosY(-20.0f), 60.0f * DeviceSpecific.INPUTZONE_SCALER, 170.0f * DeviceSpecific.INPUTZONE_SCALER);
														bInteractable = GameUtils.InputHandler.IsMouseOverSpecialTouch(8);
													}
													break;
													
					case STATE_Conversation	:
					case STATE_Emotion		:	bInteractable = true; // Allow full control at all time during conversation
													break;
													
					// In the cabin state the character is only interactive after the darkness fade
					// window and while no room transition is running.
					case STATE_Cabin		:	if(GameLogic.GetCurrentState() >= GAMESTATE_Play && m_fStateTime > TEXT_FADEIN_TIME && GameLogic.GetActiveRoomIndex() == 16 && GameLogic.IsRoomTransitionInProgress() == false)
													{
														GameUtils.InputHandler.UpdateSpecialZoneRect(m_nConversationSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX(0.0f), GameLogic.ConvertWorldPosYToNormScreenPosY(-20.0f), 60.0f * DeviceSpecific.INPUTZONE_SCALER, 170.0f * DeviceSpecific.INPUTZONE_SCALER);
														bInteractable = GameUtils.InputHandler.IsMouseOverSpecialTouch(8);
													}
													break;
				}
			}
			
			return bInteractable;
		}
		
		/// State transition
		
		protected override void GotoState(int nState)
		{
			// Every case reads m_nState as the previous state, because the new state and a zero
			// m_fStateTime are only stored after this switch.
			switch(nState)
			{
				// Daytime
				
				case STATE_FindStina	:	m_bTouchReleaseRequired = true;
												
												// Stina
												
												m_hStina.GotoState(0);
												
												// Tutorial
												
												if(GameLogic.EpisodeHandler.IsFutureBoxCodeVisible() == false)
												{
													m_nRequestedTutorialIndex = 0; // tutorial_wasd
													// Starting at 0.5 skips the fade-out half, so the
													// first caption fades straight in.
													m_fTutorialTransitionValue = 0.5f;
													m_hTutorialText.Show();
													m_hTutorialText.SetTextAlphaColor(0.0f);
												}
												break;
				
				// From the search the conversation starts at section 0; from the emotion state the
				// index set there is kept; from the cabin state it advances, wrapping 12 back to 9
				// so sections 9 to 11 repeat.
				case STATE_Conversation	:	if(m_nState == STATE_FindStina)
													m_nConversationSectionIndex = 0;
												else if(m_nState == STATE_Cabin)
												{
													// cutscene
													GameLogic.RequestCutscene(0.0f);
													
													// conversation
													m_nConversationSectionIndex++;
													
													if(m_nConversationSectionIndex >= CONVERSATION_SECTION_COUNT)
														m_nConversationSectionIndex = 9;
												}
												
												m_bTouchReleaseRequired = true;
												
												// Text
												
												m_hConversationText.Show();
												m_nConversationTextIndex = 0;
												// Resetting the line index and calling
												// SetConversationText shows the section's first line
												// at alpha 0, and Update fades it in over
												// TEXT_FADEIN_TIME.
												SetConversationText(m_nConversationSectionIndex, m_nConversationTextIndex);
												
												// Graphics
												
												GameLogic.SetGameWorldVisible(false);
												// The conversation is shown over a hidden world with
												// vignette and color correction set to 0 and scene
												// material scalers 9 and 13 at 1.
												GameLogic.SetVignette(0);
												GameLogic.SetColorCorrection(0);
												
												GameLogic.SetSceneMaterialColorScaler(9, 1.0f);
			            								GameLogic.SetSceneMaterialColorScaler(13, 1.0f);
												break;
				
				case STATE_Emotion		:	m_hConversationText.Hide();
												
												// The section index is advanced here, so the
												// following conversation shows the next section; the
												// switch picks the character's pose for sections 1
												// to 8.
												m_nConversationSectionIndex++;
												
												switch(m_nConversationSectionIndex)
												{
													case 1	:	m_hStina.GotoState(2); break;
													case 2	:	m_hStina.GotoState(2); break;
													case 3	:	m_hStina.GotoState(1); break;
													case 4	:	m_hStina.GotoState(4); break;
													case 5	:	m_hStina.GotoState(3); break;
													case 6	:	m_hStina.GotoState(3); break;
													case 7	:	m_hStina.GotoState(4); break;
													case 8	:	m_hStina.GotoState(0); break;
												}
												
												m_bTouchReleaseRequired = true;
												
												// Graphics
												
												GameLogic.SetGameWorldVisible(true);
												GameLogic.SetVignette(1);
												// Color correction is switched on at 0 and the
												// scalers at 0, and Update ramps them to 1 over 0.2
												// seconds.
												GameLogic.SetColorCorrection(1, 0.0f);
												
												GameLogic.SetSceneMaterialColorScaler(9, 0.0f);
			            								GameLogic.SetSceneMaterialColorScaler(13, 0.0f);

			            								// Sound

			            								GameLogic.PlayGameAudio(SFX_CHANGE_CONVERSATION_TEXT, false);
												break;
				
				// Arriving from the conversation means section 8 just ended: the flag is set and
				// progress saved. Any other arrival, such as resuming a save, sets the section to
				// 8 so the next talk shows section 9.
				case STATE_Cabin		:	if(m_nState == STATE_Conversation)
												{
													m_hConversationText.Hide();
													GameLogic.RequestState(GAMESTATE_Play, false);
													m_nPuzzleFlags |= FLAG_TALKED_TO_STINA;
													GameLogic.SaveProgress(true);
													
													// Graphics
													
													GameLogic.SetGameWorldVisible(true);
													GameLogic.SetVignette(1);
													GameLogic.SetColorCorrection(1, 0.0f);
													
													GameLogic.SetSceneMaterialColorScaler(9, 0.0f);
			            									GameLogic.SetSceneMaterialColorScaler(13, 0.0f);
												}
												else
												{
													m_nConversationSectionIndex = 8;
												
													// Tutorial
													
													if(GameLogic.EpisodeHandler.IsFutureBoxCodeVisible() == false)
													{
														m_nRequestedTutorialIndex = 5; // tutorial_optionmenu
														
														// With the delay set, the option-menu caption waits
														// hidden until the player is in room 6 or 7.
														m_bDelayTutorialTransition = true;
														
														m_fTutorialTransitionValue = 0.5f;
														m_hTutorialText.Show();
														m_hTutorialText.SetTextAlphaColor(0.0f);
													}
												}
												
												// Stina
												
												m_hStina.GotoState(0);
												break;
				
				case STATE_EnterCabin	:	GameLogic.RequestCutscene(-216.0f, 6.0f);
												
			            							break;
				
				// Audio 102 is stopped only when completing straight from the cabin state; the
				// cutscene path fades the audio categories instead.
				case STATE_Complete		:	if(m_nState == STATE_Cabin)
													GameLogic.StopGameAudio(102, true);
												break;
			}
			
			// Super call
				
			m_nState = nState;
			m_fStateTime = 0.0f;
		}
		
		void SetConversationText(int nSectionIndex, int nTextIndex)
		{
			int nUIDIndex = 0;
			
			for(int i=0; i<nSectionIndex; i++)
				nUIDIndex += m_hSectionTextCount[i];
			
			nUIDIndex += nTextIndex;
			
			m_hConversationText.SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_STINA_CONVERSATION_01) + nUIDIndex]);
			
			m_fTimeSinceTextChange = 0.0f;
			// Alpha 0 and a zero timer let Update fade the line in and enforce the one-second gap
			// before the next advance.
			m_hConversationText.SetTextAlphaColor(0.0f);
			
			GameLogic.PlayGameAudio(SFX_CHANGE_CONVERSATION_TEXT, false);
		}
		
		/// Audio
		
		protected override void ProcessDynamicSounds(float fDeltaTime)
		{
			// Called at the end of every active Update, after the state logic.
			switch(m_nState)
			{
				case STATE_FindStina	:	if(GameLogic.GetActiveRoomIndex() == 16)
											{
												// The first frame in room 16 during play starts the
												// music at full volume and requests a cutscene;
												// later frames only lower the SFX category.
												if(GameLogic.IsGameAudioPlaying(102) == false)
												{
													if(GameLogic.GetCurrentState() == GAMESTATE_Play)
													{
														m_fEpisodeMusicVolume = 1.0f;
														GameLogic.RequestCutscene(0.0f, true);
														GameLogic.PlayGameAudio(102, true);
													}
												}
												else
												{
													// Starting from 1.0, the SFX reach the 0.2 floor
													// after 0.8 seconds.
													m_fEpisodeSFXVolume -= fDeltaTime;
													// SFX fall by 1 per second but never below
													// 0.2.
													m_fEpisodeSFXVolume = Mathf.Max(m_fEpisodeSFXVolume, 0.2f);
													GameUtils.AudioHandler.SetAudioCategoryVolume(104, m_fEpisodeSFXVolume);
												}
											}
											break;
				
				case STATE_Conversation	:
				// The SFX keep falling only for sections 0 to 7; the later sections leave the
				// category volume as it is.
				case STATE_Emotion		:	if(m_nConversationSectionIndex < 8)
											{
												m_fEpisodeSFXVolume -= fDeltaTime;
												m_fEpisodeSFXVolume = Mathf.Max(m_fEpisodeSFXVolume, 0.2f);
												GameUtils.AudioHandler.SetAudioCategoryVolume(104, m_fEpisodeSFXVolume);
											}
											break;
				
				case STATE_Cabin		:	if(GameLogic.IsGameAudioPlaying(102))
											{
												// Music fades at 0.1 per second, so from 1.0 it
												// takes about 10 seconds, while SFX recover at 0.5
												// per second and reach 1 from 0.2 in 1.6 seconds.
												m_fEpisodeMusicVolume -= fDeltaTime * 0.1f;
												GameLogic.SetGameAudioVolume(102, Mathf.Clamp01(m_fEpisodeMusicVolume));
												
												m_fEpisodeSFXVolume += fDeltaTime * 0.5f;
												m_fEpisodeSFXVolume = Mathf.Min(m_fEpisodeSFXVolume, 1.0f);
												GameUtils.AudioHandler.SetAudioCategoryVolume(104, m_fEpisodeSFXVolume);
												
												// Once the music value drops below zero the audio is
												// stopped, which also ends this branch on later
												// frames.
												if(m_fEpisodeMusicVolume < 0.0f)
												{
													m_fEpisodeMusicVolume = 0.0f;
													GameLogic.StopGameAudio(102, true);
												}
											}
											break;
			}
		}
		
		/// Update
		
		public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			// Inactive states return before anything else, so the state time, tutorial, character
			// and sound are updated only between begin and completion.
			if(IsEpisodeActive() == false) return;
			
			// Super call
			
			m_fStateTime += fDeltaTime;
			
			// Daytime path blocks
			
			for(int i=0; i<DAYTIME_PATHBLOCK_COUNT; i++)
				m_hDaytimePathBlockArray[i].hRenderer.enabled = false;
			
			// Unless the tutorial machanics should be hidden...
			
			if(GameLogic.EpisodeHandler.IsFutureBoxCodeVisible() == false && GameLogic.GetCurrentState() >= GAMESTATE_Play)
			{
				// The transition value rises by 0.75 per second, so a full fade-out and fade-in
				// takes about 1.33 seconds, each half about 0.67 seconds.
				if(m_nRequestedTutorialIndex != -1)
				{
					m_fTutorialTransitionValue += fDeltaTime * 0.75f;
					
					if(m_fTutorialTransitionValue < 0.5f)
					{
						m_hTutorialText.SetTextAlphaColor(1.0f - Mathf.Clamp01(m_fTutorialTransitionValue * 2));
					}
					else
					{
						if(m_bDelayTutorialTransition)
						{
							// Pinned at 0.5, the alpha computed below stays 0, so the caption is
							// invisible while waiting. No case releases requests 0, 1 or 6, so
							// those must be issued with the delay flag clear to be shown.
							m_fTutorialTransitionValue = 0.5f; // Reset timer, effectively delaying changeover
							
							switch(m_nRequestedTutorialIndex)
							{
								case 2	:	if(GameLogic.GetActiveRoomIndex() == 5 && GameLogic.GetActiveRoomScrollOffsetX() > -400.0f)
												m_bDelayTutorialTransition = false;
											break;
											
								case 3	:	if(GameLogic.GetActiveRoomIndex() == 6 || GameLogic.GetActiveRoomIndex() == 7)
												m_bDelayTutorialTransition = false;
											break;
								
								case 4	:	if(GameLogic.GetActiveRoomIndex() == 16)
												m_bDelayTutorialTransition = false;
											break;
								
								case 5	:	if(GameLogic.GetActiveRoomIndex() == 6 || GameLogic.GetActiveRoomIndex() == 7)
												m_bDelayTutorialTransition = false;
											break;
							}
						}
						else if(m_nCurrentTutorialIndex != m_nRequestedTutorialIndex)
						{
							// The text is swapped only once per request, at the midpoint where the
							// caption is fully transparent.
							m_nCurrentTutorialIndex = m_nRequestedTutorialIndex;
							m_hTutorialText.SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_INGAME_TUTORIAL_01) + m_nCurrentTutorialIndex]);
						}
						
						m_hTutorialText.SetTextAlphaColor(Mathf.Clamp01((m_fTutorialTransitionValue - 0.5f) * 2));
					}
					
					// When the value passes 1 the request is cleared, and the next frames check
					// the current index for the next step in the tutorial chain.
					if(m_fTutorialTransitionValue > 1.0f)
					{
						m_nRequestedTutorialIndex = -1;
						m_fTutorialTransitionValue = 0.0f;
					}
				}
				else
				{
					// The chain moves 0 to 1 on a left or right key, 1 to 2 on leaving room 17, 2
					// to 3 in room 4, 3 to 4 in room 8, 4 to 5 when the conversation opens, and 5
					// to 6 in room 5.
					switch(m_nCurrentTutorialIndex)
					{
						case 0	:	// tutorial_wasd
										
										// Get movement inputs
										
										bool bKeyboardMoveInput = (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow));
							            bool bControllerMoveInput = (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow));
										
										// Any movement?
							            
							            if(bKeyboardMoveInput || bControllerMoveInput)
										{
											m_nRequestedTutorialIndex = 1; // tutorial_space
										}
										break;
										
						case 1	:	// tutorial_space
										
										if(GameLogic.GetActiveRoomIndex() != 17)
										{
											m_nRequestedTutorialIndex = 2; // tutorial_patrollingstina
											m_bDelayTutorialTransition = true;
										}
										break;
						
						case 2	:	// tutorial_patrollingstina
										
										if(GameLogic.GetActiveRoomIndex() == 4)
										{
											m_nRequestedTutorialIndex = 3; // tutorial_enteringsecretaryroom
											m_bDelayTutorialTransition = true;
										}
										break;
						
						case 3	:	// tutorial_enteringsecretaryroom
										
										if(GameLogic.GetActiveRoomIndex() == 8)
										{
											m_nRequestedTutorialIndex = 4; // tutorial_openconversation
											m_bDelayTutorialTransition = true;
										}
										break;
						
						case 4	:	// tutorial_openconversation
										
										if(m_nState == STATE_Conversation)
										{
											m_nRequestedTutorialIndex = 5; // tutorial_optionmenu
											m_bDelayTutorialTransition = true;
											
											// Jumping to the midpoint skips the fade-out, so the
											// current caption disappears at once when the
											// conversation opens.
											m_fTutorialTransitionValue = 0.5f;
										}
										break;
						
						case 5	:	// tutorial_optionmenu
										
										if(GameLogic.GetActiveRoomIndex() == 5)
										{
											m_nRequestedTutorialIndex = 6; // Empty the tutorial field
											m_bDelayTutorialTransition = true;
										}
										break;
					}
					
					// Checked after the switch, so it replaces any request made in the same frame
					// with index 6.
					if(GameLogic.EpisodeHandler.IsFutureBoxOutro())
					{
						m_nRequestedTutorialIndex = 6; // Kill tutorial
						m_bDelayTutorialTransition = true;
					}
				}
			}
			
			// State
			
			switch(m_nState)
			{
				// Daytime
				
				case STATE_FindStina	:	if(GameLogic.GetActiveRoomIndex() == 16 && GameLogic.GetCurrentState() >= GAMESTATE_Play)
											{
												// A touch in the zone starts the conversation only
												// after the touch has been released inside room 16
												// during play; leaving the room or state sets the
												// release requirement again.
												GameUtils.InputHandler.UpdateSpecialZoneRect(m_nConversationSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX(0.0f), GameLogic.ConvertWorldPosYToNormScreenPosY(-20.0f), 60.0f * DeviceSpecific.INPUTZONE_SCALER, 170.0f * DeviceSpecific.INPUTZONE_SCALER);
												
												if(GameUtils.InputHandler.IsSpecialTouchInProgress(8))
												{
													if(m_bTouchReleaseRequired == false)
														GotoState(STATE_Conversation);
												}
												else
													m_bTouchReleaseRequired = false;
											}
											else
												m_bTouchReleaseRequired = true;
										
										break;
				
				case STATE_Conversation	:	
				
										m_fTimeSinceTextChange += fDeltaTime;
										
										// Alpha
										
										if(m_fTimeSinceTextChange <= TEXT_FADEIN_TIME)
											m_hConversationText.SetTextAlphaColor(Mathf.Clamp01(m_fTimeSinceTextChange / TEXT_FADEIN_TIME));
										
										// The caption's color value is multiplied by the game's
										// flicker value every frame, on top of the alpha fade.
										m_hConversationText.SetTextColorSingleValue(INGAME_TEXT_BASE_COLORVALUE * GameLogic.GetGameDisturbanceFlickerValue());
										
										if(GameUtils.InputHandler.IsTouchInProgress())
										{
											if(m_bTouchReleaseRequired == false)
											{
												// A press advances only inside the game view and
												// only after MIN_TIME_BETWEEN_TEXT_CHANGES; holding
												// the touch sets the release flag, so one press
												// advances at most once.
												if(GameLogic.IsCurrentCursorPosWithinGameView() && m_fTimeSinceTextChange > MIN_TIME_BETWEEN_TEXT_CHANGES)
												{
													// Next text
													
													m_nConversationTextIndex++;
													
													// After the section's last line, sections below 8 go
													// to the emotion overlay and section 8 or later go
													// back to the cabin state.
													if(m_nConversationTextIndex < m_hSectionTextCount[m_nConversationSectionIndex])
														SetConversationText(m_nConversationSectionIndex, m_nConversationTextIndex);
													else if(m_nConversationSectionIndex < 8)
														GotoState(STATE_Emotion);
													else
														GotoState(STATE_Cabin);
												}
											}
											
											m_bTouchReleaseRequired = true;
										}
										else
											m_bTouchReleaseRequired = false;
										
										break;
				
				case STATE_Emotion		:	
				
										// Darkness fade
										
										if(m_fStateTime < TEXT_FADEIN_TIME)
										{
											// The fade reaches full over 0.2
											// seconds but is only applied during TEXT_FADEIN_TIME.
											float fValue = Mathf.Clamp01(m_fStateTime / 0.2f);
											// The value reaches 1 after 0.2 seconds, for example
											// 0.5 at 0.1 seconds, and is no longer written after
											// TEXT_FADEIN_TIME.
											GameLogic.ApplyColorCorrectionFade(fValue);
											
											GameLogic.SetSceneMaterialColorScaler(9, fValue);
			            							GameLogic.SetSceneMaterialColorScaler(13, fValue);
										}
										
										if(GameUtils.InputHandler.IsTouchInProgress())
										{
											if(m_bTouchReleaseRequired == false)
											{
												if(GameLogic.IsCurrentCursorPosWithinGameView())
												{
													// Any fresh touch in the game view returns to the
													// conversation; no zone is needed here.
													GotoState(STATE_Conversation);
												}
												
											}
											
											m_bTouchReleaseRequired = true;
										}
										else
											m_bTouchReleaseRequired = false;
										
										break;
				
				case STATE_Cabin		:	
				
										if(GameLogic.GetCurrentState() >= GAMESTATE_Play)
										{
											// Darkness fade
										
											if(m_fStateTime < TEXT_FADEIN_TIME)
											{
												float fValue = Mathf.Clamp01(m_fStateTime / 0.2f);
												GameLogic.ApplyColorCorrectionFade(fValue);
												
												GameLogic.SetSceneMaterialColorScaler(9, fValue);
			            									GameLogic.SetSceneMaterialColorScaler(13, fValue);
											}
											else
											{
												// Into episode "emotion" overlay?
												
												if(GameLogic.GetActiveRoomIndex() == 16 && GameLogic.IsRoomTransitionInProgress() == false)
												{
													GameUtils.InputHandler.UpdateSpecialZoneRect(m_nConversationSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX(0.0f), GameLogic.ConvertWorldPosYToNormScreenPosY(-20.0f), 60.0f * DeviceSpecific.INPUTZONE_SCALER, 170.0f * DeviceSpecific.INPUTZONE_SCALER);
													
													// Unlike the search state, this touch needs no prior
													// release; the fade window and the room-transition
													// check come first.
													if(GameUtils.InputHandler.IsSpecialTouchInProgress(8))
													{
														GotoState(STATE_Conversation);
													}
												}
												
												// Into new episode?
												
												else if(GameLogic.GetActiveRoomIndex() == 17 && fScrollOffset < 0.0f && GameLogic.GetCurrentState() == GAMESTATE_Play)
												{
													// Entering room 17 with a negative scroll offset
													// during play starts the closing cutscene.
													GotoState(STATE_EnterCabin);
												}
											}
										}
										
			            							break;
				
				case STATE_EnterCabin	:	// cutscene
				
										if(m_fStateTime > 2.0f)
										{
											// Zoom starts at 2 seconds and follows the smooth
											// interpolator over the remaining 8 seconds; at 6
											// seconds its input is 4 / 8 = 0.5.
											float fCameraZoom = 1.0f + GameUtils.GetSmoothInterpolator((m_fStateTime - 2.0f) / (ENTER_CABIN_TOTALTIME - 2.0f));
								            GameLogic.SetGameCameraCustomTransform(0.0f, 0.0f, fCameraZoom);
				
											// Background fade
									
											float fValue = 1.0f - Mathf.Clamp01((m_fStateTime - 2.0f) / (ENTER_CABIN_TOTALTIME - 2.5f));
											GameLogic.ApplyGameViewFade(fValue);
											GameLogic.ApplyVignetteFade(fValue);
											GameLogic.ApplyColorCorrectionFade(fValue);
											
											float fInvValue = 1.0f - fValue;
											GameLogic.ApplyGameViewBlur(fInvValue * 4.0f);
											
											// Audio categories 104, 102 and 103 follow the same
											// fade value, so they reach 0 with the view.
											GameUtils.AudioHandler.SetAudioCategoryVolume(104, fValue); // Fade audio out on transition
											GameUtils.AudioHandler.SetAudioCategoryVolume(102, fValue);
											GameUtils.AudioHandler.SetAudioCategoryVolume(103, fValue);
										}
										
										if(m_fStateTime > ENTER_CABIN_TOTALTIME)
										{
											// Blur is cleared before completion because once the
											// state is complete Update no longer runs for this
											// episode.
											GameLogic.ApplyGameViewBlur(0.0f);
											GotoState(STATE_Complete);
										}
										break;
			}
			
			// Process generalized (non-state-specific) and dynamic sound
				
			m_hStina.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
			// The character is updated after the state logic, so pose changes from GotoState this
			// frame are applied in the same frame.
			ProcessDynamicSounds(fDeltaTime);
		}
	}
	
	/// Year walk episode
		
	public partial class SGYearWalkEpisode : SGGameLogic.SGEpisode
	{
		/// Class definitions
		
		readonly int[] m_hLogoLetterOrderOfAppearance = { 6, 0, 1, 4, 3, 7, 2, 5 }; // L, Y, E, W, R, K, Ayear, AW
			
		/// Class constants
		
		const int LOGO_LETTER_COUNT						= 8;
		
		/// <summary>
		/// Second episode shown here: a logo built from eight letter objects, with states running
		/// from tapping to an outro and then completion.
		/// </summary>
		const float OUTRO_TOTALTIME 					= 8.0f;
		
		/// Class singleton references
		
		static SGCoreLogic CoreLogic;
		static SGGameLogic GameLogic;
		static SGGameUtils GameUtils;
		static SGDeviceSpecific DeviceSpecific;
		
		/// Class enumerations
		
		const int STATE_TapToLogo						= 0;
		const int STATE_LogoOutro						= 1;
		const int STATE_Complete						= 2;
		
		/// Class variables
		
		int m_nCurrentLetterIndex						= 0;
		int m_nCurrentLetterSoundIndex					= 0;
		
		float m_fBlurFactor								= 0.0f;
		
		SGGameUtils.SGGameObject m_hLogo				= null;
		
		SGGameLogic.SGLogoLetter[] m_hLogoLetterArray	= null;
		
		int m_nMouseOverFrameIndex						= -1;
		
		bool m_bTouchReleaseRequired					= false;
		
		/// Constructor
		
		public SGYearWalkEpisode()
		{
			// General
			
			if(CoreLogic == null)
				CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
			
			// These statics belong to this nested class only and are filled on its first
			// construction, separately from the daytime episode's.
			if(GameLogic == null)
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			
			if(GameUtils == null)
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			
			if(DeviceSpecific == null)
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
		}
		
		// Setup / formatting
		
		static SGYearWalkEpisode()
		{
			
			
		}
		
		/// <summary>
		/// Returns to state -1 and clears the letter, blur and touch counters; letter objects are
		/// reset only when content is loaded.
		/// </summary>
		public override void Reset()
		{
			// State
			
			m_nState						= -1;
			m_nPuzzleFlags					= 0;
			
			m_fStateTime					= 0.0f;
			
			m_fBlurFactor					= 0.0f;
			
			m_nCurrentLetterIndex			= 0;
			m_nCurrentLetterSoundIndex		= 0;
			
			m_nMouseOverFrameIndex			= -1;
			m_bTouchReleaseRequired			= false;
			
			// Content
			
			if(m_bContentInitiated)
				ResetContent();
		}
		
		void ResetContent()
		{
			for(int i=0; i<LOGO_LETTER_COUNT; i++)
			{
				// Every letter is put into state 3 on reset and after loading.
				m_hLogoLetterArray[i].GotoState(3);
			}
		}
		
		// Management
		
		public override void LoadState()
		{
			Reset();
			
			if(DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
				LoadContent();
			
			// Uses profile parameter 6 and treats any current episode above 2 as already
			// completed.
			m_nPuzzleFlags = CoreLogic.GameProfile.GetParam(6);
			
			if(GameLogic.EpisodeHandler.GetCurrentEpisode() > 2)
				GotoState(STATE_Complete);
		}
		
		public override void SaveState()
		{
			CoreLogic.GameProfile.SetParam(6, m_nPuzzleFlags);
		}
		
		public override void LoadContent()
		{
			if(m_bContentInitiated)
				return;
			
			m_bContentInitiated = true;
			
			// Logo
			
			GameObject hLogoParentObject = GameObject.Find("gameworld/puzzle");
			
			// The logo is built from the "logo" mesh hierarchy with scene material 18, parented
			// under the puzzle object and placed at local zero.
			m_hLogo = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("logo", GameLogic.GetSceneMaterial(18), 18);
			m_hLogo.hTransform.parent = hLogoParentObject.transform;
			// Both the initial transition position and the transition data are set to zero so the
			// logo starts from the parent's origin.
			m_hLogo.vTransitionInitialPos = m_hLogo.hTransitionData.vPosition = Vector3.zero;
			
			m_hLogo.hTransform.localPosition = m_hLogo.hTransitionData.vPosition;
			
			m_hLogoLetterArray = new SGGameLogic.SGLogoLetter[LOGO_LETTER_COUNT];
			// Each array slot matches the indices in m_hLogoLetterOrderOfAppearance, so this order
			// must be kept when entries change.
			m_hLogoLetterArray[0] = new SGGameLogic.SGLogoLetter("logo", "Y", 		2, 	"y", 	"Y_blur");
			m_hLogoLetterArray[1] = new SGGameLogic.SGLogoLetter("logo", "E", 		2, 	"e", 	"E_blur");
			m_hLogoLetterArray[2] = new SGGameLogic.SGLogoLetter("logo", "Ayear", 	3, 	"a", 	"Ayear_blur");
			m_hLogoLetterArray[3] = new SGGameLogic.SGLogoLetter("logo", "R", 		3, 	"r", 	"R_blur");
			m_hLogoLetterArray[4] = new SGGameLogic.SGLogoLetter("logo", "W", 		4, 	"w", 	"W_blur");
			m_hLogoLetterArray[5] = new SGGameLogic.SGLogoLetter("logo", "AW", 		4, 	"aw", 	"X_blur");
			m_hLogoLetterArray[6] = new SGGameLogic.SGLogoLetter("logo", "L", 		2, 	"l", 	"L_blur");
			m_hLogoLetterArray[7] = new SGGameLogic.SGLogoLetter("logo", "K", 		4, 	"k", 	"K_blur");
			
			// Sound
			
			for(int i=SFX_LOGOLETTER_PART_01; i<=SFX_LOGOLETTER_LOOP; i++)
				GameUtils.AudioHandler.LoadAudio(i);
			
			// Reset
			
			ResetContent();
		}
		
		public override void UnloadContent()
		{
			if(m_bContentInitiated == false) return;

			// As in the daytime episode, bootloaded content is never unloaded and the loaded flag
			// stays set.
			if(DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
				return;
			
			// Remove flag
			m_bContentInitiated = false;
			
			// Logo
			
			m_hLogo.Release();
			m_hLogo = null;
			
			// Each letter is released before the array reference is dropped.
			for(int i=0; i<LOGO_LETTER_COUNT; i++)
			{
				m_hLogoLetterArray[i].Release();
			}
			
			m_hLogoLetterArray = null;
			
			// Sound
			
			for(int i=SFX_LOGOLETTER_PART_01; i<=SFX_LOGOLETTER_LOOP; i++)
				GameUtils.AudioHandler.UnloadAudio(i);
		}
		
		public override void OnEpisodeBegin()
		{
			LoadContent();
			
			// This episode has no saved branch point and always starts at the tap-to-logo state.
			GotoState(STATE_TapToLogo);
		}
		
		public override bool IsEpisodeActive()
		{
			// Active only between begin and STATE_Complete, the same rule as the daytime episode
			// with this class's own state numbers.
			return (m_nState != -1 && m_nState < STATE_Complete);
		}
		
		public override bool IsEpisodeFinished()
		{
			return (m_nState == STATE_Complete);
		}
		
		public override void OnResolutionChange()
		{
		}
	}
}
