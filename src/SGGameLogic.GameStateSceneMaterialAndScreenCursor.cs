/*
 * Part of the game's central MonoBehaviour. It holds the numeric state machine: RequestState
 * records a target, and GotoState resets fades, blinds, vignettes, room data and audio category
 * volumes for the state being entered. GotoState then updates the current, previous and requested
 * state fields last, so each case can still read the state being left. The class also saves
 * progress to the profile, clears stale input when focus returns, and forwards audio calls to
 * GameUtils.AudioHandler, with small math helpers for angles, distances and path lookups. The
 * nested SGSceneMaterial keeps an alpha and an opaque copy of each scene material and loads or
 * unloads its texture per mode, and SGScreenCursor builds the cursor objects under the main
 * camera.
 */
using UnityEngine;
using System;


public partial class SGGameLogic : MonoBehaviour {

	public int GetCurrentState() {
		return m_nCurrentState;
	}

	public float GetStateTime() {
		return m_fStateTime;
	}

	public float GetTotalGameTime() {
		return m_fTotalGameTime;
	}
	
	/// <summary>
	/// Only stores the target; GotoState is not called here, so the current state and state time
	/// stay unchanged until the request is acted on.
	/// </summary>
	public void RequestState(int nState) {
		m_nRequestedState = nState;
	}
	
	/// <summary>
	/// With bForced the transition runs at once, and GotoState sets m_nRequestedState back to the
	/// new current state.
	/// </summary>
	public void RequestState(int nState, bool bForced) {
		m_nRequestedState = nState;
		if(bForced) GotoState(m_nRequestedState);
	}
	
	/// <summary>
	/// Input counts only in GAMESTATE_Play; every other state, including pause, returns false.
	/// </summary>
	public bool IsInputAllowed() {
		if(m_nCurrentState != GAMESTATE_Play) return false;

		return true;
	}
	
	/// <summary>
	/// On regaining focus, touch and key history is cleared so input held before the focus loss is
	/// not read as continuing. When the companion is active, the game view update request timer
	/// restarts from the current frame and the game view's vertex colour is set to 0. On losing
	/// focus only the cursor is hidden.
	/// </summary>
	public void OnFocusChange(bool bInFocus) {


		if (bInFocus)
		{
			m_hScreenCursor.OnResumeFocus();
			m_bLastFrameTouchInProgress = false;
			m_nLastFrameKeyInput = m_nCurrentKeyInput = 0;

			if(m_bCompanionActive) {
				m_fTimeSinceUpdateGameViewRequest = 0f;
				m_nUpdateGameViewRequestFrameIndex = Time.frameCount;
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGameViewInst, 0f);
			}
		}
		else m_hScreenCursor.OnLostFocus();
	}
	
	/// <summary>
	/// Same input and companion reset as the focus-gain branch of OnFocusChange, but the screen
	/// cursor is left alone.
	/// </summary>
	public void OnDetectApplicationResume() {
		m_bLastFrameTouchInProgress = false;
		m_nLastFrameKeyInput = m_nCurrentKeyInput = 0;
		
		if(m_bCompanionActive) {
			m_fTimeSinceUpdateGameViewRequest = 0f;
			m_nUpdateGameViewRequestFrameIndex = Time.frameCount;
			GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGameViewInst, 0f);
		}
	}

	public void OnInteraction(int nInteractionID, int nParam) {
	}
	
	/// <summary>
	/// Profile parameter 20 selects the walking speed scaler (0 normal, 1 fast, 2 slow); any other
	/// value leaves the current scaler unchanged. Parameter 21 is passed to the quality settings as
	/// it is, and the device resolution is refreshed only when the caller says it changed.
	/// </summary>
	public void ApplySettingChanges(bool bResolutionChanged) {
		// apply gamespeed change
		int nGameSpeed = CoreLogic.GameProfile.GetParam(20);
		switch(nGameSpeed) {
			case 0: { m_fWalkingSpeedScaler = 1f; } break;
			case 1: { m_fWalkingSpeedScaler = WALKINGSPEED_FAST; } break;			
			case 2: { m_fWalkingSpeedScaler = WALKINGSPEED_SLOW; } break;
		}	
		
		// apply quality change
		int nQuality = CoreLogic.GameProfile.GetParam(21);
		DeviceSpecific.QUALITYSETTINGS.SetQuality(nQuality);
		
		// perform resolution change
		if(bResolutionChanged) DeviceSpecific.OnResolutionChange();
	}

	public float GetTimeSinceUpdateGameViewRequest() {
		return m_fTimeSinceUpdateGameViewRequest;
	}

	/// <summary>
	/// IDs outside 0 to 9 are ignored. The profile is written to disk before the Steam post is
	/// requested, so the local record is kept even if posting does nothing.
	/// </summary>
	public void SaveAndPostAchievement(int nID) { 
		if(nID < 0 || nID >= 10) return;

		// save local
		CoreLogic.GameProfile.SetAchievementCompleted(nID);
		CoreLogic.GameProfile.Save();

		// post steamworks (if available)
		CoreLogic.SteamHelper.RequestPostAchievement(nID);
	}
	
	/// <summary>
	/// The short overloads never force room data; only the single-argument form can write the
	/// profile to disk.
	/// </summary>
	public void SaveProgress() {
		SaveProgress(false, false);
	}
	
	public void SaveProgress(bool bSaveToDisk) {
		SaveProgress(bSaveToDisk, false);
	}
	
	/// <summary>
	/// Room and scroll are written to profile params 2 and 3 only in Play state (or when forced)
	/// and only while a room is active. The scroll is truncated toward zero by the int cast.
	/// Example: standing in room 22 at any scroll saves room 21 with offset 0. Episode and session
	/// state are saved in every case.
	/// </summary>
	public void SaveProgress(bool bSaveToDisk, bool bForceIncludeRoomData) {
		// NOTE: some rooms are only passed through mid-sequence, so for those we save the room + offset
		//       we're actually going to resume from, NOT the one where the player is currently located
		if(bForceIncludeRoomData || m_nCurrentState == GAMESTATE_Play) {
			if(m_nActiveRoomIndex != -1) {
				int nSaveRoomIndex = m_nActiveRoomIndex;
				float fScrollX = m_fCurrentScrollOffsetX;
				
				// special case(s)				
				switch(m_nActiveRoomIndex) {
					case 23: { fScrollX = -140f; nSaveRoomIndex = 3; } break;
					case 24: { fScrollX = 2240f; nSaveRoomIndex = 2; } break;
					case 20: { fScrollX = 0f; nSaveRoomIndex = 19; } break;
					case 21: case 22: { fScrollX = 0f; nSaveRoomIndex = 21; } break;
					case 13: { fScrollX = 1420f; nSaveRoomIndex = 0; } break;				
				}
				
				CoreLogic.GameProfile.SetParam(2, nSaveRoomIndex);
				CoreLogic.GameProfile.SetParam(3, (int)(fScrollX));
			}
		}
		
		EpisodeHandler.SaveState();
		
		CoreLogic.GameSession.SaveState();
		
		if(bSaveToDisk)	CoreLogic.GameProfile.Save();
	}

	/// <summary>
	/// Each case prepares the state being entered. m_nCurrentState still holds the old state
	/// throughout the switch because the trackers are updated at the very end, and the "greater
	/// than" checks depend on the GAMESTATE constants being ordered.
	/// </summary>
	private void GotoState(int nState) {
		switch(nState) {
			case 0: {} break; // internal
			case 1: {} break; // internal
			
			// Restores the saved room and offset from profile params 2 and 3; these are the same
			// params that SaveProgress writes. Handlers are reset only when coming from a state
			// after Intro, and episode progress is reloaded only when coming from a state after
			// LoadComplete.
			case 2: {
				// reset game-application if we are coming back into loadcomplete state
				if(m_nCurrentState > GAMESTATE_Intro) ResetHandlers();
			
				// reload episode progress if coming from anything but these states
				if(m_nCurrentState > GAMESTATE_LoadComplete) EpisodeHandler.LoadState();
			
				// apply saved data
				int nSavedRoom = CoreLogic.GameProfile.GetParam(2);
				// The offset is stored as an int, so a saved scroll is whole units after a save
				// and load.
				float fSavedRoomOffset = CoreLogic.GameProfile.GetParam(3);
				
				// activate level
				SetActiveRoom(nSavedRoom, true, fSavedRoomOffset);
				
				// setup vignette and reset transitions
				if(nSavedRoom != 26) {
					// Every room except 26 starts with blinds open, no colour correction and the
					// game view fade at 0, and bloom follows both the quality setting and the
					// current episode.
					ApplyBlindFade(0f);
					ApplyUpperBlindOffset(0f);
					ApplyLowerBlindOffset(0f);
					ApplyColorCorrectionFade(0f);
				
					switch(nSavedRoom) {
						case 21: case 22: { SetVignette(3); } break;
						default: { SetVignette(1); } break;
					}
				
					ApplyGameViewFade(0f);
					
					BloomScriptInst.enabled = DeviceSpecific.QUALITYSETTINGS.USE_POSTFX_BLOOM() && EpisodeHandler.GetCurrentEpisode() != 1;
				}
				else {
					// Room 26 closes both blinds by half the game view height each, so together
					// they cover it, unless white blind mode is on. The flag records which of the
					// two setups the intro is using.
					if(!m_bWhiteBlindMode) {
						ApplyBlindFade(0f);
						ApplyUpperBlindOffset(DeviceSpecific.GAMEVIEW_HEIGHT * 0.5f);
						ApplyLowerBlindOffset(DeviceSpecific.GAMEVIEW_HEIGHT * 0.5f);
						m_bWhiteBlindFadeDuringIntro = true;
					}
					else m_bWhiteBlindFadeDuringIntro = false;
					
					SetVignette(4);
					
					BloomScriptInst.enabled = false;
					
					ApplyGameViewFade(1f);
				}
				
				ResetGameWorldDisturbance();
				SetDisturbanceFlickerScaler(0f);
				
				// mute base volumes
				GameUtils.AudioHandler.SetAudioCategoryVolume(104, 0f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(102, 0f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(103, 0f);
			} break;
			
			// Audio categories are restored only when arriving from Intro; other entries keep
			// whatever volumes were set before.
			case 3: {
				// update gameview lookaround state
				m_fGameViewLookAroundScaler = 0f;
				
				// reset ui paths
				m_hPathForwardUI.hRenderer.enabled = false;
				m_hPathReverseUI.hRenderer.enabled = false;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathForwardUI, 0f);
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathReverseUI, 0f);
			
				// update lookups
				UpdatePathLookupTable();
				
				// restore base audio volume levels
				if(m_nCurrentState == GAMESTATE_Intro) {
					// Undoes the muting applied when the load-complete branch ran.
					GameUtils.AudioHandler.SetAudioCategoryVolume(104, 1f);
					GameUtils.AudioHandler.SetAudioCategoryVolume(102, 1f);
					GameUtils.AudioHandler.SetAudioCategoryVolume(103, 1f);
				}
			} break;
			
			// Zeroes walking speed and all key and touch history so that no movement carries over
			// into this state.
			case 4: {
				// force motion stopped
				m_bInteractableMode = false;
				m_bLastFrameTouchInProgress = false;
				m_fCurrentWalkingSpeed = 0f;
				m_fHorizontalKeyInputDuration = 0f;
				m_fTimeSinceHorizontalKeyInput = 0f;
				m_nLastFrameKeyInput = m_nCurrentKeyInput = 0;
				
				// setup state
				m_fScrollSinceLastStepSound = BASE_SCROLL_BETWEEN_STEPSOUNDS;
			} break;
			
			case 5: {
				// setup data
				m_bAutoAdjustInProgress = false; 
				// Clears all scroll, walking, look-around and cellar-climb motion so that this
				// state starts from rest. Colour correction is reset only when room 24 is active.
				m_bCellarClimbAdjustScroll = false; 

				m_fScrollVelocityX = 0f;
				m_fWalkingCycleValue = 0f;
				m_fCurrentWalkingSpeed = 0f;
				m_fCurrentWalkingHeight = 0f;
				m_fWalkingRotationValue = 0f;
				m_fWalkingRotateDuration = 0f;
 				m_fGameViewLookAroundScaler = 0f;
				m_fHorizontalKeyInputDuration = 0f;
				m_fTimeSinceHorizontalKeyInput = 0f;

				m_fScrollSinceLastStepSound = BASE_SCROLL_BETWEEN_STEPSOUNDS;

				m_vGameViewTargetPos.x = 0f;
				m_vGameViewTargetPos.y = 0f;
				
				// reset data -> color correction
				if(m_nActiveRoomIndex == 24) SetColorCorrection(1, 0f);

				// reset data -> cellar climb
				m_fCellarClimbVelocity = 0f;
				m_fCellarClimbAutoAdjustTimer = 0f;
				m_fCellarClimbAutoAdjustStartValue = 0f;
				m_fCellarClimbAutoAdjustTargetValue = 0f;
			} break;
			
			// States 6 and 7 share setup; only state 6 gets the pause vignette.
			case 6:
			case 7: {
				// reset game-application if we are coming from anything but pause/lookaround
				if(m_nCurrentState > GAMESTATE_LoadComplete) {
					// Reached only when coming from a state after LoadComplete, so entering from
					// earlier states keeps the current room and episode data.
					ResetHandlers();
					ResetActiveRoom();

					EpisodeHandler.LoadState();
				}
				
				// fade out remaining blinds
				ApplyBlindFade(0f);
				ApplyGameViewFade(1f);
				ApplyUpperBlindOffset(0f);
				ApplyLowerBlindOffset(0f);
				
				// fade in pause vignette
				if(nState == 6) SetVignette(2);

				// restore base audio volume levels
				GameUtils.AudioHandler.SetAudioCategoryVolume(104, 1f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(102, 1f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(103, 1f);
			} break;
			
			// Besides resetting the room, this case strips vignette, colour correction and the
			// finale and 27 scene material scalers, so no effect from play survives into this
			// state.
			case 8: {
				// reset data
				ResetActiveRoom();
				ResetGameWorldDisturbance();

				ApplyGameViewFade(1f);
				
				// absolute removal of fx that may have been applied until this point
				SetVignette(0);
				SetColorCorrection(0);
				SetSceneMaterialColorScaler(SCENEMATERIAL_FINALE, 0f);
				SetSceneMaterialColorScaler(27, 0f);
				
				// restore base audio volume levels
				GameUtils.AudioHandler.SetAudioCategoryVolume(104, 1f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(102, 1f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(103, 1f);
			} break;

			// Like the case above, but vignette, colour correction and scene material scalers are
			// left as they are.
			case 9: {
				// reset data
				ResetActiveRoom();
				ResetGameWorldDisturbance();

				ApplyGameViewFade(1f);
				
				// restore base audio volume levels
				GameUtils.AudioHandler.SetAudioCategoryVolume(104, 1f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(102, 1f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(103, 1f);
			} break;
			
			// Same reload rule as states 6 and 7, then forces the pause vignette and clears colour
			// correction.
			case 10: {
				// reset game-application if we are coming from anything but pause/lookaround
				if(m_nCurrentState > GAMESTATE_LoadComplete) {
					ResetHandlers();
					ResetActiveRoom();

					EpisodeHandler.LoadState();
				}

				// fade out remaining blinds
				SetVignette(2);
				SetColorCorrection(0);
				ApplyBlindFade(0f);
				ApplyGameViewFade(1f);
				ApplyUpperBlindOffset(0f);
				ApplyLowerBlindOffset(0f);

				// restore base audio volume levels
				GameUtils.AudioHandler.SetAudioCategoryVolume(104, 1f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(102, 1f);
				GameUtils.AudioHandler.SetAudioCategoryVolume(103, 1f);
			} break;
		}
		
		// handle resume destinations
		if(m_nResumeState != nState) m_fStateTime = 0f;
		else {
			// A resume target is used once: entering m_nResumeState restores its stored state time
			// and clears it to -1, while any other state starts its timer at 0.
			m_nResumeState = -1;
			m_fStateTime = m_fResumeStateTime;
		}
		
		// grant christmas achievement?
		if(!CoreLogic.GameProfile.IsAchievementCompleted(0) && nState >= GAMESTATE_Intro) {
			// Uses local device time and is checked on every transition at or after Intro until
			// achievement 0 is recorded; SaveAndPostAchievement also writes the profile to disk.
			DateTime hDateTime = DateTime.Now;
			if(hDateTime.Month == 12) {
				if(DateTime.Now.Day == 25) {
					SaveAndPostAchievement(0);
				}
			}
		}

		// finally update state trackers
		m_nPreviousState = m_nCurrentState;
		// Setting the requested state to the new current state clears any pending request.
		m_nRequestedState = m_nCurrentState = nState;		
	}
	
	/// <summary>
	/// These audio members pass straight through to GameUtils.AudioHandler with the same IDs and
	/// values.
	/// </summary>
	public void PlayGameAudio(int nID, bool bLoop = false) {
		GameUtils.AudioHandler.PlayAudio(nID, bLoop);
	}

	public void PauseGameAudio(int nID) {
		GameUtils.AudioHandler.PauseAudio(nID);
	}
	
	public void SetGameAudioVolume(int nID, float fValue) {
		GameUtils.AudioHandler.SetAudioVolume(nID, fValue);
	}
	
	public void SetGameAudioPitch(int nID, float fValue) {
		GameUtils.AudioHandler.SetAudioPitch(nID, fValue);
	}
	
	public void SetGameAudioPanning(int nID, float fValue) {
		GameUtils.AudioHandler.SetAudioPanning(nID, fValue);
	}
	
	public void StopGameAudio(int nID, bool bOverridePause = true) {
		GameUtils.AudioHandler.StopAudio(nID, bOverridePause);
	}
	
	public bool IsGameAudioPlaying(int nID) {
		return GameUtils.AudioHandler.IsAudioPlaying(nID);
	}
	
	public void StopAllGameAudio(bool bOverridePause) {	
		GameUtils.AudioHandler.StopAll(bOverridePause);
	}

	/// <summary>
	/// Falls linearly from 1 at distance 0 to 0 at the threshold or beyond, using absolute values
	/// on both sides. Example: distance -30 with threshold 100 gives 0.7.
	/// </summary>
	public float GetDistanceBasedVolume(float fDist, float fThreshold) {
		return 1f - Mathf.Clamp01(Mathf.Abs(fDist) / Mathf.Abs(fThreshold));
	}
	
	/// <summary>
	/// Keeps the sign of the distance and clamps to -1..1. Example: -50 with threshold 100 gives
	/// -0.5, and -150 gives -1.
	/// </summary>
	public float GetDistanceBasedPanning(float fDist, float fThreshold) {
		return Mathf.Clamp(fDist / Mathf.Abs(fThreshold), -1f, 1f);
	}
	
	/// <summary>
	/// Type 0 scans the forward table and type 1 the reverse table, stopping at the first -1 or
	/// after 8 entries, and returns the first path index that reports itself accessible. The scroll
	/// offset is negated before it is passed on. Other types, or no accessible entry, return -1.
	/// </summary>
	public int GetAccessiblePathIndex(int nType, float fScrollOffset) {
		int nResult = -1;
		
		switch(nType) {
			case 0: {
				for(int i=0; i<8; ++i) {
					if(m_hForwardPathLookupTable[i] == -1) break;
				
					if(m_hPathArray[m_hForwardPathLookupTable[i]].IsAccessible(0, -fScrollOffset) == true) {
						nResult = m_hForwardPathLookupTable[i];
						break;
					}
				}
			} break;
			
			case 1: {
				for(int i=0; i<8; ++i) {
					if(m_hReversePathLookupTable[i] == -1) break;
				
					if(m_hPathArray[m_hReversePathLookupTable[i]].IsAccessible(1, -fScrollOffset) == true) {
						nResult = m_hReversePathLookupTable[i];
						break;
					}
				}
			} break;				
		}
		
		return nResult;
	}
	
	/// <summary>
	/// Angle of the current touch delta measured from the origin, using the convention of
	/// GetAngleFromPoints.
	/// </summary>
	public float GetInputGestureAngle() {
		return GetAngleFromPoints(0f, 0f, GameUtils.InputHandler.GetTouchPositionDeltaX(), GameUtils.InputHandler.GetTouchPositionDeltaY());
	}
	
	/// <summary>
	/// Measures the angle clockwise from the +Y axis in degrees, in the range 0 to 360. For
	/// example, a delta of (1, 0) gives about 90. 0.1 is added to the
	/// divisor to avoid dividing by zero when the X delta is 0.
	/// </summary>
	public float GetAngleFromPoints(float fOrigoX, float fOrigoY, float fX, float fY) {
		float fReturnAngle = 0f;

		float fXDelta = fX - fOrigoX;
		float fYDelta = fY - fOrigoY;

		// Positive X with positive Y is the upper-right quadrant. Example: delta (1, 1) gives 90 −
		// atan(1/1.1) ≈ 90 − 42.27 = 47.73.
		if(fXDelta > 0f) {
			if(fYDelta > 0f) {
				fReturnAngle = 90f - Mathf.Atan(fYDelta / (fXDelta + 0.1f)) * Mathf.Rad2Deg;
			}
			else {
				// Lower right, where Y is zero or negative. Example: delta (1, −1) gives 42.27 +
				// 90 = 132.27.
				fReturnAngle = Mathf.Atan(-fYDelta / (fXDelta + 0.1f)) * Mathf.Rad2Deg;
				fReturnAngle += 90f;
			}
		}
		else {
			if(fYDelta > 0f) {
				// Upper left, which includes X exactly 0. Example: delta (−1, 1) gives 42.27 + 270
				// = 312.27.
				fReturnAngle = Mathf.Atan(fYDelta / (-fXDelta + 0.1f)) * Mathf.Rad2Deg;
				fReturnAngle += 270f;
			}
			else {
				// Lower left. Example: delta (−1, −1) gives 90 − 42.27 + 180 = 227.73.
				fReturnAngle = 90f - Mathf.Atan(-fYDelta / (-fXDelta + 0.1f)) * Mathf.Rad2Deg;
				fReturnAngle += 180f;
			}
		}
	
		return fReturnAngle;
	}

	/// <summary>
	/// Uses the shared m_vTempDistCalc scratch pair instead of new vectors, and compares squared
	/// lengths to avoid a square root. The test is strict: (0,0) and (3,4) with radius 5 give 25
	/// &lt; 25, which is false.
	/// </summary>
	public bool IsPointsWithinRadius(float fX0, float fY0, float fX1, float fY1, float fRadius) {
		m_vTempDistCalc[0].x = fX0;
		m_vTempDistCalc[0].y = fY0;
		m_vTempDistCalc[1].x = fX1;
		m_vTempDistCalc[1].y = fY1;
		
		return ((m_vTempDistCalc[0] - m_vTempDistCalc[1]).sqrMagnitude < fRadius*fRadius);
	}

	/// <summary>
	/// Finds the scene material whose default instance is the renderer's shared material and swaps
	/// in its opaque version; the scan stops at the first match. Objects with no match are left
	/// untouched, and for custom-shader materials the opaque getter returns the same default, so
	/// nothing changes.
	/// </summary>
	public void SwitchToOpaqueMaterial(SGGameUtils.SGGameObject hInst) {
		if(hInst == null || hInst.hRenderer == null) return;
		
		for(int i=0; i<SCENEMATERIAL_COUNT; ++i) {
			if(hInst.hRenderer.sharedMaterial == m_hSceneMaterialArray[i].GetMaterialInstance()) {
				hInst.hRenderer.sharedMaterial = m_hSceneMaterialArray[i].GetMaterialOpaqueInstance();
				break;
			}
		}
	}

	/// <summary>
	/// Wraps one indexed scene material. For the two standard shaders it keeps an alpha and an
	/// opaque material pair that share one texture and one "_ColorScaler" value. Any other shader
	/// is used through its single default material.
	/// </summary>
	public class SGSceneMaterial {
		public const int MODE_DEFAULT = 0;
		public const int MODE_DAYTIME = 1;
		public const int MODE_COUNT = 2;
		
		private static Shader SCENE_ALPHA_SHADER;
		private static Shader SCENE_OPAQUE_SHADER;
	
		/// <summary>
		/// Static, so the first constructed instance looks these up once and every later instance
		/// reuses them.
		/// </summary>
		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;

		private int m_nIndex = -1;
		private int m_nCurrentMode = -1;

		private float m_fColorScaler = 1f;
		private float m_fFlickerValue = 1f;
		
		private bool m_bLoaded;
		private bool m_bCustomShader;
		
		private Material m_hAlphaInst;
		private Material m_hOpaqueInst;
		private Material m_hDefaultInst;
		private Texture m_hActiveTexture;
		
		private string[] m_hResourceNameArray;
		private string[] m_hRetinaResourceNameArray;

		public SGSceneMaterial() {}

		/// <summary>
		/// The shader lookups require the "core" and "device" objects and the two custom shaders to
		/// exist when the first instance is built.
		/// </summary>
		public SGSceneMaterial(int nIndex, string sResourceName) {
			
			// game references
			if(GameLogic == null) GameLogic = (SGGameLogic)(GameObject.Find("core").GetComponent("SGGameLogic"));
			if(GameUtils == null) GameUtils = (SGGameUtils)(GameObject.Find("core").GetComponent("SGGameUtils"));
			if(DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)(GameObject.Find("device").GetComponent("SGDeviceSpecific"));
			if(SCENE_ALPHA_SHADER == null) SCENE_ALPHA_SHADER = Shader.Find("Custom/SGDefault");
			if(SCENE_OPAQUE_SHADER == null) SCENE_OPAQUE_SHADER = Shader.Find("Custom/SGDefaultOpaque");
			
			// basic setup
			m_nIndex = nIndex;
			
			// load default (alpha or opaque, this is just how it was originally set up in all the prefabs)
			m_hDefaultInst = GameUtils.GameObjectHandler.GetSharedMaterialViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + nIndex);
			// Whichever standard shader the loaded material uses, that material is kept and a
			// runtime copy is made with the other shader. The copies are what Unload later clears.
			if(m_hDefaultInst.shader == SCENE_ALPHA_SHADER) {
				m_hAlphaInst = m_hDefaultInst;
				m_hOpaqueInst = (Material)Instantiate(m_hDefaultInst);
				m_hOpaqueInst.shader = SCENE_OPAQUE_SHADER;
			}
			else if(m_hDefaultInst.shader == SCENE_OPAQUE_SHADER) {
				m_hOpaqueInst = m_hDefaultInst;
				m_hAlphaInst = (Material)Instantiate(m_hDefaultInst);
				m_hAlphaInst.shader = SCENE_ALPHA_SHADER;
			}
			else m_bCustomShader = true;
		
			// setup resource data
			m_hResourceNameArray = new string[MODE_COUNT];
			// One texture path per mode, plus a "_retina" variant of each, all under "textures/",
			// with daytime textures in a subfolder.
			m_hRetinaResourceNameArray = new string[MODE_COUNT];
			
			m_hResourceNameArray[MODE_DEFAULT] = "textures/" + sResourceName;
			m_hResourceNameArray[MODE_DAYTIME] = "textures/daytime/" + sResourceName;
			m_hRetinaResourceNameArray[MODE_DEFAULT] = "textures/" + sResourceName + "_retina";
			m_hRetinaResourceNameArray[MODE_DAYTIME] = "textures/daytime/" + sResourceName + "_retina";
		}

		/// <summary>
		/// Rejects out-of-range modes and refuses to load twice, so changing mode needs Unload
		/// first.
		/// </summary>
		public bool Load(int nMode) {
			if(nMode < 0 || nMode >= MODE_COUNT || m_bLoaded) return false;
			
			// load texture data (nb! must set shaderparam as well, but only required if we allow for texture swaps to occur)
			if(DeviceSpecific.RETINATEXTUREMODE || (GameLogic.IsSceneMaterialUI(m_nIndex) && DeviceSpecific.RETINA_UI_MODE)) {
				// Retina textures are used globally in retina texture mode, or only for UI
				// materials when retina UI mode is on.
				m_hActiveTexture = (Texture)(Resources.Load(m_hRetinaResourceNameArray[nMode], typeof(Texture)));
			}
			else {
				m_hActiveTexture = (Texture)(Resources.Load(m_hResourceNameArray[nMode], typeof(Texture)));
			}
			
			// - default is a hard-reference so we don't have to unload it, simply kill the reference instead
			// - instances on the other hand are instantiated runtime, so they "DO" have to be unloaded
			if(m_bCustomShader) m_hDefaultInst.mainTexture = m_hActiveTexture;
			else {
				// The texture is assigned even if Resources.Load returned null, but the material
				// then counts as not loaded.
				m_hAlphaInst.mainTexture = m_hActiveTexture;
				m_hOpaqueInst.mainTexture = m_hActiveTexture;
			}
			
			// update state
			if(m_bLoaded = (m_hActiveTexture != null)) {
				// Pushes the stored scalers to the shader again, because SetColorScaler and
				// SetFlickerValue only store their value while nothing is loaded.
				m_nCurrentMode = nMode;
				
				// nb! must refresh shaderparams to ensure consitency
				SetColorScaler(m_fColorScaler);
				SetFlickerValue(m_fFlickerValue);
			}
			
			return m_bLoaded;
		}
		
		/// <summary>
		/// Does nothing unless loaded. Otherwise it resets both scalers to 1, so values set before
		/// unloading do not survive a reload.
		/// </summary>
		public void Unload() {
			if(m_bLoaded) {
				// reset data
				m_bLoaded = false;
				m_nCurrentMode = -1;

				m_fColorScaler = 1f;
				m_fFlickerValue = 1f;

				// remove reference -> if we don't kill any references, most of the memory won't be freed at all!
				Resources.UnloadAsset(m_hActiveTexture);
				
				// - default is a hard-reference so we don't have to unload it, simply kill the reference instead
				// - instances on the other hand are instantiated runtime, so they "DO" have to be unloaded
				if(m_bCustomShader) m_hDefaultInst.mainTexture = null;
				else {
					m_hAlphaInst.mainTexture = null;
					m_hOpaqueInst.mainTexture = null;
				}
			}
		}
		
		public bool IsLoaded() {
			return m_bLoaded;
		}
		
		public int GetCurrentMode() {
			return m_nCurrentMode;
		}
		
		/// <summary>
		/// Shader receives the product of flicker and colour scaler: flicker 0.5 with colour 0.8
		/// gives 0.4. The value is always stored, and the shader is only updated while loaded.
		/// </summary>
		public void SetFlickerValue(float fValue) {
			m_fFlickerValue = fValue;
			
			if(m_bLoaded) {
				if(m_bCustomShader) m_hDefaultInst.SetFloat("_ColorScaler", m_fFlickerValue * m_fColorScaler);
				else {
					m_hAlphaInst.SetFloat("_ColorScaler", m_fFlickerValue * m_fColorScaler);
					m_hOpaqueInst.SetFloat("_ColorScaler", m_fFlickerValue * m_fColorScaler);
				}
			}
		}
		
		/// <summary>
		/// Mirrors SetFlickerValue: stores the value and writes the same product to whichever
		/// materials are in use.
		/// </summary>
		public void SetColorScaler(float fValue) {
			m_fColorScaler = fValue;
			
			if(m_bLoaded) {
				if(m_bCustomShader) m_hDefaultInst.SetFloat("_ColorScaler", m_fFlickerValue * m_fColorScaler);
				else {
					m_hAlphaInst.SetFloat("_ColorScaler", m_fFlickerValue * m_fColorScaler);
					m_hOpaqueInst.SetFloat("_ColorScaler", m_fFlickerValue * m_fColorScaler);
				}
			}
		}

		public Material GetMaterialInstance() {
			return m_hDefaultInst;
		}
		
		/// <summary>
		/// Custom-shader materials have no alpha or opaque copies, so both getters return the
		/// default material.
		/// </summary>
		public Material GetMaterialAlphaInstance() {
			return m_bCustomShader ? m_hDefaultInst : m_hAlphaInst;
		}

		public Material GetMaterialOpaqueInstance() {
			return m_bCustomShader ? m_hDefaultInst : m_hOpaqueInst;
		}
	}

	public partial class SGScreenCursor {
		/// <summary>
		/// Screen cursor made of a dot, a circle, two trails and two interact sprites, all parented
		/// to one transform attached to the main camera.
		/// </summary>
		private const float SCREENCURSOR_FADE_TOTALTIME = 4f;

		private bool m_bFirstTime = true;
		
		private bool m_bCursorFadeInProgress;
		
		private float m_fTrailAlpha;
		private float m_fCurrentAlpha;
		private float m_fInteractAlpha;
		private float m_fCursorVelocity;
		private float m_fCursorFadeInTimer = -2f;
		private float m_fCursorInteractTimer;
		private float m_fLostFocusResumeDelay;
		private float m_fHighlightAlpha = 1f;
		private float m_fCurrentScaleFactor = 1f;
		
		private bool m_bDarkMode;
		private float m_fDarkModeTransitionValue;
		private bool m_bDarkModeTransitionInProgress;
		private bool m_bLostFocusHide;
		
		private bool m_bLastFrameCursorPressed;
		private bool m_bLastFrameCursorInteractive;
		
		private int m_nInteractiveCursorRequestOnFrame = -1;
		
		private SGGameUtils.SGGameObject m_hDot;
		private SGGameUtils.SGGameObject m_hCircle;
		private SGGameUtils.SGGameObject[] m_hTrail;
		private SGGameUtils.SGGameObject[] m_hInteract;
		private SGGameUtils.SGGameObject m_hParent;

		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;

		public SGScreenCursor() {
			// The "core", "device" and "maincamera" objects must exist before construction; the
			// static references are shared by all cursors.
			if(GameLogic == null) GameLogic = (SGGameLogic)(GameObject.Find("core").GetComponent("SGGameLogic"));
			if(GameUtils == null) GameUtils = (SGGameUtils)(GameObject.Find("core").GetComponent("SGGameUtils"));
			if(DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)(GameObject.Find("device").GetComponent("SGDeviceSpecific"));
			
			// attach instance to main camera
			GameObject hMainCameraRef = GameObject.Find("maincamera");
		
			// create and configure parent
			m_hParent = GameUtils.GameObjectHandler.CreateSGGameObject("screencursor");
			m_hParent.hTransform.parent = hMainCameraRef.transform;
			m_hParent.hGameObject.layer = 8;
			
			// Parent sits 0.5 in front of the camera on layer 8, and each sprite's transition data
			// is seeded with the same start values as its transform.
			m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition = m_hParent.vTransitionInitialPos = new Vector3(0f, 0f, 0.5f);
		
			// create and configure dot
			m_hDot = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			// Dot, circle and interact sprites come from the UI scene material and start fully
			// transparent. Their SetPolygonUV arguments pick different regions of that texture.
			m_hDot.hGameObject.name = "cursor";
			m_hDot.hTransform.parent = m_hParent.hTransform;
			m_hDot.hGameObject.layer = 8;
			m_hDot.hTransform.localPosition = m_hDot.hTransitionData.vPosition = m_hDot.vTransitionInitialPos = Vector3.zero;
			m_hDot.hTransform.localScale = m_hDot.hTransitionData.vScale = m_hDot.vTransitionInitialScale = new Vector3(32f, 32f, 1f);
			m_hDot.hRenderer.enabled = true;
			
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hDot, 0f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hDot.hMesh, 0.03125f, 0.03125f, 0f, 1f - 0.03125f);
			
			// create and configure circle
			m_hCircle = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			m_hCircle.hGameObject.name = "circle";
			m_hCircle.hTransform.parent = m_hParent.hTransform;
			m_hCircle.hGameObject.layer = 8;
			m_hCircle.hTransform.localPosition = m_hCircle.hTransitionData.vPosition = m_hCircle.vTransitionInitialPos = Vector3.zero;
			m_hCircle.hTransform.localScale = m_hCircle.hTransitionData.vScale = m_hCircle.vTransitionInitialScale = new Vector3(32f, 32f, 1f);
			m_hCircle.hRenderer.enabled = true;
			
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hCircle, 0f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hCircle.hMesh, 0.03125f, 0.03125f, 0.03125f, 1f - 0.03125f);
			
			// create and configure trail
			m_hTrail = new SGGameUtils.SGGameObject[2];
			// The trails are built from their own prefabs, and unlike the other parts their layer
			// is not set here.
			m_hTrail[0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource("pfCursorTrail");
			m_hTrail[1] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource("pfCursorTrailDark");

			for(int i=0; i<m_hTrail.Length; ++i) {
				m_hTrail[i].hGameObject.name = "trail";
				m_hTrail[i].hTransform.parent = m_hParent.hTransform;
				
				m_hTrail[i].hTransform.localScale = m_hTrail[i].hTransitionData.vScale = m_hTrail[i].vTransitionInitialScale = Vector3.one;
				m_hTrail[i].hTransform.localPosition = m_hTrail[i].hTransitionData.vPosition = m_hTrail[i].vTransitionInitialPos = Vector3.zero;
				
				m_hTrail[i].hRenderer.enabled = true;
				
				// The alpha is set on the shared material, so it applies to every renderer that
				// uses that trail material.
				m_hTrail[i].hRenderer.sharedMaterial.SetFloat("_AlphaScaler", 0f);
			}
			
			// create and configure interact feedback
			m_hInteract = new SGGameUtils.SGGameObject[2];

			for(int i=0; i<2; ++i) {
				m_hInteract[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
				m_hInteract[i].hGameObject.name = "interact";
				m_hInteract[i].hTransform.parent = m_hParent.hTransform;
				m_hInteract[i].hGameObject.layer = 8;
				m_hInteract[i].hTransform.localPosition = m_hInteract[i].hTransitionData.vPosition = m_hInteract[i].vTransitionInitialPos = Vector3.zero;
				m_hInteract[i].hTransform.localScale = m_hInteract[i].hTransitionData.vScale = m_hInteract[i].vTransitionInitialScale = new Vector3(32f, 32f, 1f);
				m_hInteract[i].hRenderer.enabled = true;
				
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInteract[i], 0f);
				GameUtils.GameObjectHandler.SetPolygonUV(m_hInteract[i].hMesh, 0.0625f, 0.0625f, 0.09375f, 0.40625f);
			}
		}

		/// <summary>
		/// Hides the trails at once by zeroing "_AlphaScaler" on both trail materials.
		/// </summary>
		public void OnLostFocus() {
			m_bLostFocusHide = true;
			m_fTrailAlpha = 0f;
			
			for(int i=0; i<m_hTrail.Length; ++i) {
				m_hTrail[i].hRenderer.sharedMaterial.SetFloat("_AlphaScaler", m_fTrailAlpha);
			}
		}
		
		public void OnResumeFocus() {
			// Acts only after OnLostFocus has run; a repeated resume call leaves the delay as it
			// is.
			if(m_bLostFocusHide) {
				m_bLostFocusHide = false;
				m_fLostFocusResumeDelay = 0.2f;
			}
		}
	}
}
