/*
 * Drives ambient audio every frame from the game state, the active room, scroll offsets and
 * room-transition progress, and rebuilds screen-size-dependent visuals when the resolution
 * changes. ProcessAudioAmbience first ramps audio category 103 up or down from the current and
 * previous state. It then takes a per-room branch that crossfades the looping sounds 116, 117, 118
 * and 120, using m_fCurrentTransitionValue clamped to 0..1 or the scroll offsets. Several branches
 * start a loop when a transition to a given room begins and stop it otherwise, so sounds hand over
 * between neighbouring rooms. OnResolutionChange passes the event on to other handlers, scales
 * post-effect settings from screen width and repositions the path UI.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	private void ProcessAudioAmbience(float fDeltaTime)
	{
		if (this.m_nCurrentState == 3)
		{
			// The fade-in only happens after a cutscene and only in the first second of state 3;
			// at 0.4 per second, Clamp01 caps it at 1.
			if (this.m_nPreviousState == SGGameLogic.GAMESTATE_Cutscene && this.m_fStateTime < 1f)
			{
				this.m_fAmbienceVolume += fDeltaTime * 0.4f;
				this.m_fAmbienceVolume = Mathf.Clamp01(this.m_fAmbienceVolume);
				this.GameUtils.AudioHandler.SetAudioCategoryVolume(103, this.m_fAmbienceVolume);
			}
		}
		else if (this.m_nCurrentState == 4 && this.m_fStateTime < 1f)
		{
			// Fading down in state 4 stops at a floor of 0.7: starting from 1.0, the floor is
			// reached after 0.75 seconds and then holds.
			this.m_fAmbienceVolume -= fDeltaTime * 0.4f;
			this.m_fAmbienceVolume = Mathf.Max(this.m_fAmbienceVolume, 0.7f);
			this.GameUtils.AudioHandler.SetAudioCategoryVolume(103, this.m_fAmbienceVolume);
		}
		// Rooms with no case here leave every loop volume as it was last set.
		switch (this.m_nActiveRoomIndex)
		{
		case 6:
		case 18:
			if (this.m_bTransitionInProgress && this.m_nDestPathInTransition != -1 && this.m_hPathArray[this.m_nDestPathInTransition].GetRoomIndex() == 7)
			{
				if (!this.IsGameAudioPlaying(118))
				{
					this.PlayGameAudio(118, true);
				}
				// Sound 116 dips only to 0.8 while 118 rises to 0.2, the same split that room 7's
				// branch starts from.
				this.SetGameAudioVolume(116, 1f - Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.2f);
				this.SetGameAudioVolume(118, Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.2f);
			}
			break;
		case 2:
			// Leaving room 2 for room 24 fully swaps 116 for 120 at half volume; at any other time
			// 120 is stopped, so it does not linger in room 2.
			if (this.m_bTransitionInProgress && this.m_nDestPathInTransition != -1 && this.m_hPathArray[this.m_nDestPathInTransition].GetRoomIndex() == 24)
			{
				if (!this.IsGameAudioPlaying(120))
				{
					this.PlayGameAudio(120, true);
				}
				this.SetGameAudioVolume(116, 1f - Mathf.Clamp01(this.m_fCurrentTransitionValue));
				this.SetGameAudioVolume(120, Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.5f);
			}
			else
			{
				this.StopGameAudio(120, true);
			}
			break;
		case 7:
			if (this.m_bTransitionInProgress && this.m_nDestPathInTransition != -1)
			{
				int nDestRoomIndex = this.m_hPathArray[this.m_nDestPathInTransition].GetRoomIndex();
				// From 0.8/0.2, going to room 8 ends at 0.5/0.5, the split room 8's crossfade
				// gives at offset −900; going back to 6 or 18 restores 1.0/0.0.
				if (nDestRoomIndex == 8)
				{
					this.SetGameAudioVolume(116, 0.8f - Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.3f);
					this.SetGameAudioVolume(118, 0.2f + Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.3f);
				}
				else if (nDestRoomIndex == 6 || nDestRoomIndex == 18)
				{
					this.SetGameAudioVolume(116, 0.8f + Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.2f);
					this.SetGameAudioVolume(118, 0.2f - Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.2f);
				}
			}
			break;
		case 8:
		{
			// Scroll offset −900 gives 0 and +550 gives full scale, so the two loops shift from
			// 0.5/0.5 to 0.0/1.0; at offset −175, fCrossfade is 0.25.
			float fCrossfade = Mathf.Clamp(this.m_fCurrentScrollOffsetX + 900f, 0f, 1450f) / 1450f * 0.5f;
			this.SetGameAudioVolume(116, 0.5f - fCrossfade);
			this.SetGameAudioVolume(118, 0.5f + fCrossfade);
			break;
		}
		case 9:
		{
			float fVolume = 0f;
			float pan = 0f;
			// Left and right use different spans, 2110 and 3316. Volume falls from 0.5 at centre
			// to 0 at either end while pan moves to −0.8 or +0.8; at offset 1658, volume is 0.25
			// and pan 0.4.
			if (this.m_fCurrentScrollOffsetX < 0f)
			{
				fVolume = 0.5f - Mathf.Clamp01(this.m_fCurrentScrollOffsetX / -2110f) * 0.5f;
				pan = Mathf.Clamp01(this.m_fCurrentScrollOffsetX / -2110f) * -0.8f;
			}
			else
			{
				fVolume = 0.5f - Mathf.Clamp01(this.m_fCurrentScrollOffsetX / 3316f) * 0.5f;
				pan = Mathf.Clamp01(this.m_fCurrentScrollOffsetX / 3316f) * 0.8f;
			}
			if (this.m_bTransitionInProgress && this.m_nDestPathInTransition != -1 && this.m_hPathArray[this.m_nDestPathInTransition].GetRoomIndex() == 14)
			{
				// Heading to room 14 adds up to 0.5 on top of the scroll-based volume, so at full
				// transition 117 lies between 0.5 and 1.0.
				fVolume += Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.5f;
				this.SetGameAudioVolume(116, 1f - Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.3f);
			}
			this.SetGameAudioVolume(117, fVolume);
			this.SetGameAudioPanning(117, pan);
			break;
		}
		case 14:
			if (this.m_bTransitionInProgress)
			{
				// Takes 117 from 1.0 down to 0.5 and 116 from 0.7 up to 1.0, reversing the levels
				// room 9's branch ends at.
				this.SetGameAudioVolume(117, 1f - Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.5f);
				this.SetGameAudioVolume(116, 0.7f + Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.3f);
			}
			break;
		case 15:
			if (this.m_bTransitionInProgress && this.m_nDestPathInTransition != -1 && this.m_hPathArray[this.m_nDestPathInTransition].GetRoomIndex() == 16)
			{
				this.SetGameAudioVolume(118, 1f - Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.5f);
			}
			break;
		case 16:
			if (this.m_bTransitionInProgress)
			{
				this.SetGameAudioVolume(118, 0.5f + Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.5f);
			}
			break;
		case 24:
			if (this.m_bTransitionInProgress && this.m_nDestPathInTransition != -1 && this.m_hPathArray[this.m_nDestPathInTransition].GetRoomIndex() == 2)
			{
				if (!this.IsGameAudioPlaying(116))
				{
					this.PlayGameAudio(116, true);
				}
				// This is the reverse of room 2's branch: 116 rises to full while 120 falls from
				// 0.5 to 0.
				this.SetGameAudioVolume(116, Mathf.Clamp01(this.m_fCurrentTransitionValue));
				this.SetGameAudioVolume(120, 0.5f - Mathf.Clamp01(this.m_fCurrentTransitionValue) * 0.5f);
			}
			else
			{
				this.StopGameAudio(116, true);
				// fVerticalFade is 0 at vertical offset 0 and 1 at −1450 or below; it fades sound
				// 120 out and carries sound 118 up to 0.6 as the room scrolls vertically.
				float fVerticalFade = Mathf.Clamp01(this.m_hRoomArray[24].GetRoomOffsetY() / -1450f);
				// Horizontal scroll raises 120 from 0.5 to 1.0 over 1024 units on either side,
				// before the vertical fade scales it; at X offset 512 with fVerticalFade 0.5, the
				// result is 0.75 × 0.5 = 0.375.
				float fCellarVolume = 0.5f + Mathf.Clamp01(Mathf.Abs(this.m_fCurrentScrollOffsetX / 1024f)) * 0.5f;
				fCellarVolume *= 1f - fVerticalFade;
				this.SetGameAudioVolume(120, fCellarVolume);
				// Only leftward scroll contributes here, since positive offsets clamp to 0. It
				// adds up to 0.4, and the vertical fade adds up to 0.6, so the sum stays within 1.
				float fWindmillVolume = Mathf.Clamp01(this.m_fCurrentScrollOffsetX / -2048f) * 0.4f;
				fWindmillVolume += fVerticalFade * 0.6f;
				this.SetGameAudioVolume(118, fWindmillVolume);
			}
			break;
		case 25:
			if (this.m_bTransitionInProgress)
			{
				if (!this.IsGameAudioPlaying(120))
				{
					this.PlayGameAudio(120, true);
				}
				// Uses room 24's vertical offset rather than room 25's own, so this fade follows
				// that room's scroll.
				float fVerticalFade = Mathf.Clamp01(this.m_hRoomArray[24].GetRoomOffsetY() / -1450f);
				this.SetGameAudioVolume(120, 1f - fVerticalFade);
				this.SetGameAudioVolume(118, 0.4f + fVerticalFade * 0.6f);
			}
			else
			{
				this.StopGameAudio(120, true);
			}
			break;
		}
	}

	public void OnResolutionChange()
	{
		this.m_hMainMenu.OnResolutionChange();
		SGGameLogic.SGCustomFogLayer.OnResolutionChange();
		// fWidthScale is 0 at width 1024 and 1 at 2048, so at 2048 bloom blur is 5.5 and vignette
		// blur is 0.75.
		float fWidthScale = (this.DeviceSpecific.SCREENWIDTH - 1024f) / 1024f;
		this.BloomScriptInst.blurSize = 3f + fWidthScale * 2.5f;
		// Bloom stays off in room 26 and in episode 1, whatever the quality setting.
		this.BloomScriptInst.enabled = (this.DeviceSpecific.QUALITYSETTINGS.USE_POSTFX_BLOOM() && this.m_nActiveRoomIndex != 26 && this.EpisodeHandler.GetCurrentEpisode() != 1);
		// The width-scaled blur and spread are also kept as the initial vignette values.
		this.m_fVignetteInitialBlur = (this.VignettingScriptInst.blur = 0.5f + fWidthScale * 0.25f);
		this.m_fVignetteInitialBlurSpread = (this.VignettingScriptInst.blurSpread = 0.8f + fWidthScale * 0.6f);
		this.VignettingScriptInst.chromaticAberration = 1.2f + fWidthScale * 0.7f;
		this.VignettingScriptInst.enabled = this.DeviceSpecific.QUALITYSETTINGS.USE_POSTFX_VIGNETTE();
		if (this.EpisodeHandler.GetCurrentEpisode() == 7)
		{
			this.SetPortalWorldVisible(true);
		}
		else if (this.EpisodeHandler.IsFutureMessage())
		{
			this.SetFutureMessageVisible(true);
		}
		else
		{
			this.SetPortalWorldVisible(false);
		}
		this.UpdateActiveRoomBoundings();
		// The forward and reverse path UI sit mirrored at plus and minus PATHUI_OFFSET_Y. Both the
		// live transition position and the initial position are reset, so later transitions start
		// from the new offset.
		this.m_hPathForwardUI.hTransitionData.vPosition.y = (this.m_hPathForwardUI.vTransitionInitialPos.y = this.DeviceSpecific.PATHUI_OFFSET_Y);
		this.m_hPathForwardUI.hTransform.localPosition = this.m_hPathForwardUI.hTransitionData.vPosition;
		this.m_hPathReverseUI.hTransitionData.vPosition.y = (this.m_hPathReverseUI.vTransitionInitialPos.y = -this.DeviceSpecific.PATHUI_OFFSET_Y);
		this.m_hPathReverseUI.hTransform.localPosition = this.m_hPathReverseUI.hTransitionData.vPosition;
		this.SetLoadState(this.m_nCurrentLoadState, true);
		// Scene materials 34 through 41, eight entries, are unloaded and then loaded again with
		// argument 0.
		for (int i = 34; i <= 41; i++)
		{
			this.m_hSceneMaterialArray[i].Unload();
			this.m_hSceneMaterialArray[i].Load(0);
		}
		this.EnviroHandler.OnResolutionChange();
		this.EpisodeHandler.OnResolutionChange();
		if (this.m_bCompanionActive)
		{
			// With the companion active, the game-view update timer restarts from the current
			// frame, and the game view's vertex colour is set to 0.
			this.m_fTimeSinceUpdateGameViewRequest = 0f;
			this.m_nUpdateGameViewRequestFrameIndex = Time.frameCount;
			this.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hGameViewInst, 0f);
		}
	}
}
