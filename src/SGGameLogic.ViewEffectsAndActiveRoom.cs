/*
 * Drives the in-game overlay and post-effect layer and switches the active room. InitIngameUI
 * builds two blind quads and two path arrows under the main camera. The Apply and Set methods then
 * drive their vertex colour, scale and visibility, along with the blur, vignette, fisheye and
 * colour-correction components. SetLoadState swaps which scene materials are loaded and then frees
 * unused assets. SetActiveRoom stores m_nActiveRoomIndex first, because the path tables, scroll
 * rubber bands, vignette parameters and ambience choice all read it; ResetActiveRoom hides the
 * room and sets the index back to -1, which means no room.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour {

	/// <summary>
	/// Both blinds, both arrows and the path-UI animation are created here, so this must run before
	/// any blind, arrow or path-table method touches them; every quad is put on layer 8.
	/// </summary>
	private void InitIngameUI() {
		GameObject vMainCamera = GameObject.Find("maincamera");
		
		// UPPER AND LOWER BLIND INIT
		
		m_hUpperBlind = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
		// The width is max(GAMESCENE_WIDTH, 1024) + 16, so the blind is never narrower than 1040
		// units; the lower blind mirrors this at y -414 with the opposite pivot shift.
		ParentAndSetup(m_hUpperBlind, vMainCamera, "upperblind", new Vector3(0, 414, 2), Mathf.Max(DeviceSpecific.GAMESCENE_WIDTH, 1024f) + 16f, 232, 0, true);
		GameUtils.GameObjectHandler.MoveMeshPivotY(m_hUpperBlind.hMesh, -0.5f);
		// Both blinds sample the same small UV patch of the misc material, while the arrows sample
		// a larger central region.
		GameUtils.GameObjectHandler.SetPolygonUV(m_hUpperBlind.hMesh, 0.015625f, 0.015625f, 0.0625f, 0.015625f);
		m_hUpperBlind.hGameObject.layer = 8;
		
		m_hLowerBlind = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
		ParentAndSetup(m_hLowerBlind, vMainCamera, "lowerblind", new Vector3(0, -414, 2), Mathf.Max(DeviceSpecific.GAMESCENE_WIDTH, 1024f) + 16f, 232, 0, true);
		GameUtils.GameObjectHandler.MoveMeshPivotY(m_hLowerBlind.hMesh, 0.5f);
		GameUtils.GameObjectHandler.SetPolygonUV(m_hLowerBlind.hMesh, 0.015625f, 0.015625f, 0.0625f, 0.015625f);
		m_hLowerBlind.hGameObject.layer = 8;
		
		// Starting at 0 gives both blinds zero vertex colour and clears m_bWhiteBlindMode.
		ApplyBlindFade(0f);
		
		// PATH UI INIT
		
		m_hPathForwardUI = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
		// The arrows sit symmetrically at +PATHUI_OFFSET_Y and -PATHUI_OFFSET_Y, at depth 1 in
		// front of the blinds at depth 2.
		ParentAndSetup(m_hPathForwardUI, vMainCamera, "pathforward", new Vector3(0, DeviceSpecific.PATHUI_OFFSET_Y, 1), 48, 48, 0, false);
		GameUtils.GameObjectHandler.SetPolygonUV(m_hPathForwardUI.hMesh, 0.09375f, 0.09375f, 0.90625f, 0.90625f);
		m_hPathForwardUI.hGameObject.layer = 8;
		
		m_hPathReverseUI = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
		ParentAndSetup(m_hPathReverseUI, vMainCamera, "pathreverse", new Vector3(0, -DeviceSpecific.PATHUI_OFFSET_Y, 1), 48, 48, 0, false);
		// This uses the same UV rect as the forward arrow plus the extra true flag, which is the
		// only difference between the two arrow meshes.
		GameUtils.GameObjectHandler.SetPolygonUV(m_hPathReverseUI.hMesh, 0.09375f, 0.09375f, 0.90625f, 0.90625f, true);
		m_hPathReverseUI.hGameObject.layer = 8;
		
		// The transition state and the "arrow"/"idle" animation are kept for animating the path UI
		// between states.
		m_hPathUIStateTransition = new SGGameUtils.SGTransitionData();
		m_hPathUITransitionAnimation2D = GameUtils.CreateSGTransitionAnimation2DViaResource("arrow", "idle");
		
		// NOISE EFFECT INIT
		m_hNoise = new SGNoise();
	}
	
	/// <summary>
	/// Only menu IDs 0 to 5 are accepted, and a request is dropped while the companion is shown or
	/// mid-transition, so repeated taps cannot restart it.
	/// </summary>
	public void RequestCompanionMenu(int nMenuID) {
		if(nMenuID < 0 || nMenuID >= 6 || m_bCompanionActive || m_bCompanionTransitionInProgress) {
			return;
		}
		m_hCompanion.RequestShow(nMenuID);
	}
	
	/// <summary>
	/// Below 0.1 blur is switched off, even if ApplyGameViewBlur had enabled it. Above that, blur
	/// is the stored base plus (fValue - 0.1) * 6, clamped to 0..4: with base 0, fValue 0.6 gives
	/// 3.0 and fValue 1 gives 5.4, clamped to 4.
	/// </summary>
	private void ApplyCompanionTransition(float fValue) {
		if(fValue < 0.1f) {
			BlurScriptInst.enabled = false;
		} else {
			BlurScriptInst.blurSize = Mathf.Clamp(m_fCurrentGameViewBlurSize + (fValue - 0.1f) * 6f, 0f, 4f);
			if(!BlurScriptInst.enabled) {
				BlurScriptInst.enabled = true;
			}
		}
		
		// Brightness is scaled from the stored fade rather than replaced: with fade 1 and fValue 1
		// the view is drawn at 0.7.
		GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGameViewInst, m_fCurrentGameViewFadeValue * (1f - fValue * 0.3f));
	}
	
	public void ApplyGameViewFade(float fValue) {
		// The stored value is the reference that ApplyCompanionTransition darkens from.
		m_fCurrentGameViewFadeValue = fValue;
		GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGameViewInst, fValue);
	}
	
	/// <summary>
	/// 0.1 acts as a dead zone, so 0.5 yields blur size 0.4. The result is also kept as the base
	/// that ApplyCompanionTransition adds to.
	/// </summary>
	public void ApplyGameViewBlur(float fValue) {
		if(fValue < 0.1f) {
			BlurScriptInst.enabled = false;
			m_fCurrentGameViewBlurSize = 0f;
		} else {
			BlurScriptInst.blurSize = m_fCurrentGameViewBlurSize = fValue - 0.1f;
			if(!BlurScriptInst.enabled) {
				BlurScriptInst.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Both base and current intensity are set, so later additive parameter calls start from the
	/// new base. Types 1 and 2 give the same result, and unknown types change nothing before the
	/// fade is reapplied.
	/// </summary>
	public void SetVignette(int nType) {
		switch(nType) {
			case 0:
				FisheyeScriptInst.enabled = false;
				m_fVignetteCurrentIntensity = m_fVignetteBaseIntensity = 0f;
			break;
			case 1:
				FisheyeScriptInst.enabled = false;
				m_fVignetteCurrentIntensity = m_fVignetteBaseIntensity = VIGNETTE_DEFAULT_INTENSITY;
			break;
			case 2:
				FisheyeScriptInst.enabled = false;
				m_fVignetteCurrentIntensity = m_fVignetteBaseIntensity = VIGNETTE_DEFAULT_INTENSITY;
			break;
			case 3:
				// Only type 3 turns on the fisheye and stretches the game view to height 432; no
				// other case restores that scale.
				FisheyeScriptInst.enabled = true;
				m_fVignetteCurrentIntensity = m_fVignetteBaseIntensity = 6f;
				m_hGameViewInst.hTransitionData.vScale.y = 432;
				m_hGameViewInst.hTransform.localScale = m_hGameViewInst.hTransitionData.vScale;
			break;
			case 4:
				FisheyeScriptInst.enabled = false;
				m_fVignetteCurrentIntensity = m_fVignetteBaseIntensity = -1.8f;
			break;
			default:
			break;
		}
		// A fade of 1 pushes the new current intensity straight into the vignette component.
		ApplyVignetteFade(1.0f);
	}
	
	public void SetVignetteScriptParams(float fIntensity, float fAdditiveBlurredCorners, float fAdditiveBlurDistance) {
		// In rooms 21 and 22 the intensity is left as it was, but blur and spread are still
		// updated.
		if(m_nActiveRoomIndex != 21 && m_nActiveRoomIndex != 22) {
			// The extra amount is added to the base each call, not to the previous result, so
			// repeated calls do not stack.
			m_fVignetteCurrentIntensity = m_fVignetteBaseIntensity + fIntensity;
			VignettingScriptInst.intensity = m_fVignetteCurrentIntensity;
		}
		
		// Blur values are likewise offsets from the initial settings, so passing 0, 0 restores
		// them.
		VignettingScriptInst.blur = m_fVignetteInitialBlur + fAdditiveBlurredCorners;
		VignettingScriptInst.blurSpread = m_fVignetteInitialBlurSpread + fAdditiveBlurDistance;
	}
	
	public void ApplyVignetteFade(float fValue) {
		// Only the component is scaled; m_fVignetteCurrentIntensity is left alone, so any fade
		// from 0 to 1 can be reapplied at any time.
		VignettingScriptInst.intensity = m_fVignetteCurrentIntensity * fValue;
	}
	
	public void SetColorCorrection(int nType) {
		SetColorCorrection(nType, 1f);
	}
	
	/// <summary>
	/// Type 0 disables the effect without touching its scaler, type 1 enables it and applies the
	/// fade, and any other type does nothing.
	/// </summary>
	public void SetColorCorrection(int nType, float fFadeValue) {
		switch(nType) {
			case 0:
				ColorCorrectionScriptInst.enabled = false;
			break;
			case 1:
				ColorCorrectionScriptInst.enabled = true;
				ApplyColorCorrectionFade(fFadeValue);
				break;
			default:
			break;
		}
	}
	
	public void ApplyColorCorrectionFade(float fValue) {
		// The null check lets fades run even when no colour-correction component is assigned.
		if(ColorCorrectionScriptInst != null) {
			ColorCorrectionScriptInst.SetPostEffectScaler(fValue);
		}
	}
	
	public void ApplyBlindFade(float fValue) {
		// White mode switches on only above 0.9, and the colour reaches full strength at 0.9: 0.45
		// gives 0.5, while 0.95 gives 1 with white mode on.
		m_bWhiteBlindMode = fValue > 0.9f;
		float fLocalValue = Mathf.Clamp01(fValue / 0.9f);
		GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hUpperBlind, fLocalValue);
		GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLowerBlind, fLocalValue);
	}
	
	public void ApplyUpperBlindOffset(float fValue) {
		// Height is the initial scale plus the offset, recomputed from the initial value each call
		// so offsets never accumulate.
		m_hUpperBlind.hTransitionData.vScale.y = m_hUpperBlind.vTransitionInitialScale.y + fValue;
		// The blind is drawn and rescaled only while vPosition.y minus its height lies below
		// GAMESCENE_HALFHEIGHT. Otherwise the renderer is off and the transform keeps its last
		// scale.
		if(m_hUpperBlind.hTransitionData.vPosition.y - m_hUpperBlind.hTransitionData.vScale.y < DeviceSpecific.GAMESCENE_HALFHEIGHT) {
			m_hUpperBlind.hRenderer.enabled = true;
			m_hUpperBlind.hTransform.localScale = m_hUpperBlind.hTransitionData.vScale;
		} else {
			m_hUpperBlind.hRenderer.enabled = false;
		}
	}
	
	public void ApplyLowerBlindOffset(float fValue) {
		m_hLowerBlind.hTransitionData.vScale.y = m_hLowerBlind.vTransitionInitialScale.y + fValue;
		// This mirrors the upper blind: it becomes visible once vPosition.y plus its height rises
		// above -GAMESCENE_HALFHEIGHT.
		if(m_hLowerBlind.hTransitionData.vPosition.y + m_hLowerBlind.hTransitionData.vScale.y > -DeviceSpecific.GAMESCENE_HALFHEIGHT) {
			m_hLowerBlind.hRenderer.enabled = true;
			m_hLowerBlind.hTransform.localScale = m_hLowerBlind.hTransitionData.vScale;
		} else {
			m_hLowerBlind.hRenderer.enabled = false;
		}
	}
	
	public void HideBlinds() {
		m_hUpperBlind.hRenderer.enabled = false;
		m_hLowerBlind.hRenderer.enabled = false;
	}
	
	public bool IsBlindsHidden() {
		// This returns true only when both renderers are off; one visible blind makes it false.
		return !m_hUpperBlind.hRenderer.enabled && !m_hLowerBlind.hRenderer.enabled;
	}
	
	public bool IsSceneMaterialUI(int nMaterialIndex) {
		// Out-of-range indices report false instead of failing.
		if(nMaterialIndex < 0 || nMaterialIndex >= SCENEMATERIAL_COUNT) {
			return false;
		}
		
		bool bReturnValue = false;
		// Only indices 18, 29–32 and 35–42 count as UI materials.
		switch(nMaterialIndex) {
			case 18:
			case 29:
			case 30:
			case 31:
			case 32:
			case 35:
			case 36:
			case 37:
			case 38:
			case 39:
			case 40:
			case 41:
			case 42:
				bReturnValue = true;
			break;
			default:
			break;
		}
		
		return bReturnValue;
	}
	
	public Material GetSceneMaterial(int nMaterialIndex) {
		if(nMaterialIndex < 0 || nMaterialIndex >= SCENEMATERIAL_COUNT) {
			// Returns null when out of range, so callers that dereference the result, like
			// ApplyRiverColor, must pass a valid index.
			return null;
		}
		return m_hSceneMaterialArray[nMaterialIndex].GetMaterialInstance();
	}
	
	public int GetSceneMaterialMode(int nMaterialIndex) {
		if(nMaterialIndex < 0 || nMaterialIndex >= SCENEMATERIAL_COUNT) {
			// -1 is the out-of-range result, distinct from any mode passed to Load.
			return -1;
		}
		return m_hSceneMaterialArray[nMaterialIndex].GetCurrentMode();
	}
	
	public void SetSceneMaterialColorScaler(int nMaterialIndex, float fValue) {
		if(nMaterialIndex < 0 || nMaterialIndex >= SCENEMATERIAL_COUNT) {
			return;
		}
		m_hSceneMaterialArray[nMaterialIndex].SetColorScaler(fValue);
	}
	
	public void ApplyRedRiver() {
		ApplyRiverColor(m_clrRiverRetreatColor);
	}
	
	public void ApplyRiverColor(Color clr) {
		// The colour is stored and written to both material 2's _BaseColor and the river decal's
		// vertex colours, keeping the two in step.
		m_clrRiverBaseColor = clr;
		GetSceneMaterial(2).SetVector("_BaseColor", m_clrRiverBaseColor);
		GameUtils.GameObjectHandler.SetMeshVertexColor(m_hRiverPathDecalInst, m_clrRiverBaseColor);
	}
	
	public void SetLoadState(int nLoadState) {
		SetLoadState(nLoadState, false);
	}
	
	public void SetLoadState(int nLoadState, bool bForced) {
		// Only states 0 to 6 are accepted, and re-requesting the current state is ignored unless
		// bForced is set.
		if(nLoadState < 0 || nLoadState >= 7) {
			return;
		}
		
		if(!bForced && m_nCurrentLoadState == nLoadState) {
			return;
		}
		
		int i;
		// Only indices below SCENEMATERIAL_MISC and the map entry are unloaded, so the misc
		// material used by the blinds and arrows stays loaded across state changes.
		for(i = 0; i < SCENEMATERIAL_MISC; ++i) {
			m_hSceneMaterialArray[i].Unload();
		}
		m_hSceneMaterialArray[SCENEMATERIAL_MAP].Unload();
		
		// Each state loads its own set; the Load argument selects the mode that
		// GetSceneMaterialMode later reports.
		switch(nLoadState) {
			case 0:
				m_hSceneMaterialArray[SCENEMATERIAL_MAP].Load(1);
			break;
			case 1:
				m_hSceneMaterialArray[SCENEMATERIAL_MAP].Load(1);
				m_hSceneMaterialArray[0].Load(1);
				m_hSceneMaterialArray[1].Load(1);
				m_hSceneMaterialArray[3].Load(1);
				m_hSceneMaterialArray[4].Load(1);
				m_hSceneMaterialArray[8].Load(1);
				m_hSceneMaterialArray[9].Load(0);
				m_hSceneMaterialArray[13].Load(0);
			break;
			case 2:
				m_hSceneMaterialArray[SCENEMATERIAL_MAP].Load(1);
				m_hSceneMaterialArray[18].Load(0);
			break;
			case 3:
				m_hSceneMaterialArray[SCENEMATERIAL_MAP].Load(0);
				m_hSceneMaterialArray[6].Load(0);
				m_hSceneMaterialArray[0].Load(0);
				m_hSceneMaterialArray[1].Load(0);
				m_hSceneMaterialArray[3].Load(0);
				m_hSceneMaterialArray[4].Load(0);
				m_hSceneMaterialArray[5].Load(0);
				m_hSceneMaterialArray[17].Load(0);
				m_hSceneMaterialArray[13].Load(0);
				m_hSceneMaterialArray[15].Load(0);
				m_hSceneMaterialArray[2].Load(0);
				m_hSceneMaterialArray[19].Load(0);
				m_hSceneMaterialArray[7].Load(0);
				m_hSceneMaterialArray[8].Load(0);
				m_hSceneMaterialArray[9].Load(0);
				m_hSceneMaterialArray[16].Load(0);
			break;
			case 4:
				m_hSceneMaterialArray[SCENEMATERIAL_MAP].Load(0);
				m_hSceneMaterialArray[6].Load(0);
				m_hSceneMaterialArray[0].Load(0);
				m_hSceneMaterialArray[1].Load(0);
				m_hSceneMaterialArray[2].Load(0);
				m_hSceneMaterialArray[3].Load(0);
				m_hSceneMaterialArray[4].Load(0);
				m_hSceneMaterialArray[5].Load(0);
				m_hSceneMaterialArray[19].Load(0);
				m_hSceneMaterialArray[20].Load(0);
				m_hSceneMaterialArray[8].Load(0);
				m_hSceneMaterialArray[9].Load(0);
				m_hSceneMaterialArray[10].Load(0);
				m_hSceneMaterialArray[11].Load(0);
				m_hSceneMaterialArray[12].Load(0);
				m_hSceneMaterialArray[13].Load(0);
				m_hSceneMaterialArray[14].Load(0);
				m_hSceneMaterialArray[15].Load(0);
			break;
			case 5:
				m_hSceneMaterialArray[SCENEMATERIAL_FINALE].Load(0);
				m_hSceneMaterialArray[23].Load(0);
				m_hSceneMaterialArray[24].Load(0);
				m_hSceneMaterialArray[25].Load(0);
				m_hSceneMaterialArray[26].Load(0);
				m_hSceneMaterialArray[27].Load(0);
				m_hSceneMaterialArray[28].Load(0);
				m_hSceneMaterialArray[14].Load(0);
				m_hSceneMaterialArray[SCENEMATERIAL_CREDITS].Load(0);
				m_hSceneMaterialArray[21].Load(0);
				m_hSceneMaterialArray[22].Load(0);
			break;
			case 6:
				m_hSceneMaterialArray[SCENEMATERIAL_NOTE].Load(0);
				m_hSceneMaterialArray[SCENEMATERIAL_KNIFE].Load(0);
				m_hSceneMaterialArray[SCENEMATERIAL_ARTICLE].Load(0);
				m_hSceneMaterialArray[SCENEMATERIAL_CREDITS].Load(0);
				// m_nCurrentLoadState still holds the previous state here, so coming from state 1
				// keeps the map in mode 1 and every other origin gets mode 0.
				if(m_nCurrentLoadState == 1) {
					m_hSceneMaterialArray[SCENEMATERIAL_MAP].Load(1);
				} else {
					m_hSceneMaterialArray[SCENEMATERIAL_MAP].Load(0);
				}
			break;
			default:
			break;
		}
		
		// The state is recorded only after the switch because case 6 needs the old value.
		m_nCurrentLoadState = nLoadState;
		
		// Unloading the materials does not free memory by itself; asset cleanup and a garbage
		// collection follow each change.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	private void ResetActiveRoom() {
		// Scroll offsets and the background are reset even when no room is active.
		m_fCurrentScrollOffsetX = 0;
		m_fLastFrameScrollOffsetX = 0;
		EnviroHandler.ResetActiveBngd();
		EnviroHandler.ApplySnowFade(0f, true);
		EnviroHandler.ApplyBgndColor(1f, true);
		
		// The room is hidden and all seven ambience loops stopped only if a room was active; the
		// arrows below are hidden either way.
		if(m_nActiveRoomIndex != -1) {
			m_hRoomArray[m_nActiveRoomIndex].Hide();
			m_nActiveRoomIndex = -1;
			
			StopGameAudio(MUSIC_AMBIENCE_WOODS, true);
			StopGameAudio(MUSIC_AMBIENCE_RIVER, true);
			StopGameAudio(MUSIC_AMBIENCE_CELLAR, true);
			StopGameAudio(MUSIC_AMBIENCE_SUMMER, true);
			StopGameAudio(MUSIC_AMBIENCE_RAATREE, true);
			StopGameAudio(MUSIC_AMBIENCE_WINDMILL, true);
			StopGameAudio(MUSIC_AMBIENCE_INSIDEBOX, true);
		}
		
		m_hPathForwardUI.hRenderer.enabled = false;
		m_hPathReverseUI.hRenderer.enabled = false;
	}
	
	private void SetActiveRoom(int nRoomIndex) {
		SetActiveRoom(nRoomIndex, false, 0f);
	}
	
	/// <summary>
	/// Indices outside 0–27 return before any state changes. This method hides no previous room,
	/// which is left to ResetActiveRoom.
	/// </summary>
	private void SetActiveRoom(int nRoomIndex, bool bForceNoTransition, float fScrollOffsetX) {
		if(nRoomIndex < 0 || nRoomIndex >= 28) { 
			return;
		}
		m_nActiveRoomIndex = nRoomIndex;
		
		// Only with bForceNoTransition is the room shown and scrolled here, with both scroll
		// offsets set equal so no scroll delta appears on the next frame.
		if(bForceNoTransition) {
			m_fCurrentScrollOffsetX = m_fLastFrameScrollOffsetX = fScrollOffsetX;
			m_hRoomArray[m_nActiveRoomIndex].Show();
			m_hRoomArray[m_nActiveRoomIndex].SetScrollOffsetX(m_fCurrentScrollOffsetX);
		}
		
		// The index must already be stored, because both update calls read m_nActiveRoomIndex.
		m_bForceNoScroll = IsRoomForceNoScroll(nRoomIndex);
		UpdatePathLookupTable();
		UpdateActiveRoomBoundings();
		
		if(nRoomIndex == 19) {
			// Entering room 19 dims material 11's colour scaler to 0.2.
			SetSceneMaterialColorScaler(11, 0.2f);
		}
		
		EnviroHandler.SetActiveBgnd(m_hRoomArray[m_nActiveRoomIndex].GetBgndType(), m_nActiveRoomIndex);
		EpisodeHandler.OnChangeActiveRoom(m_nActiveRoomIndex);
		
		// Each loop starts only if it is not already playing, so walking between rooms that share
		// a loop never restarts it, while volumes are reset on every entry. Rooms 21, 22 and 26
		// stop nothing.
		switch(m_nActiveRoomIndex) {
			case 7:
				StopGameAudio(MUSIC_AMBIENCE_RIVER, true);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WOODS)) {
					PlayGameAudio(MUSIC_AMBIENCE_WOODS, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WOODS, 0.8f);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WINDMILL)) {
					PlayGameAudio(MUSIC_AMBIENCE_WINDMILL, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WINDMILL, 0.2f);
			break;
			case 8:
				StopGameAudio(MUSIC_AMBIENCE_RIVER, true);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WOODS)) {
					PlayGameAudio(MUSIC_AMBIENCE_WOODS, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WOODS, 0.5f);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WINDMILL)) {
					PlayGameAudio(MUSIC_AMBIENCE_WINDMILL, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WINDMILL, 0.5f);
			break;
			case 15:
				StopGameAudio(MUSIC_AMBIENCE_RIVER, true);
				StopGameAudio(MUSIC_AMBIENCE_WOODS, true);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WINDMILL)) {
					PlayGameAudio(MUSIC_AMBIENCE_WINDMILL, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WINDMILL, 1.0f);
			break;
			case 16:
				StopGameAudio(MUSIC_AMBIENCE_RIVER, true);
				StopGameAudio(MUSIC_AMBIENCE_WOODS, true);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WINDMILL)) {
					PlayGameAudio(MUSIC_AMBIENCE_WINDMILL, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WINDMILL, 0.5f);
			break;
			case 9:
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_RIVER)) {
					PlayGameAudio(MUSIC_AMBIENCE_RIVER, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_RIVER, 0.5f);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WOODS)) {
					PlayGameAudio(MUSIC_AMBIENCE_WOODS, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WOODS, 1.0f);
			break;
			case 14:
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_RIVER)) {
					PlayGameAudio(MUSIC_AMBIENCE_RIVER, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_RIVER, 1.0f);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WOODS)) {
					PlayGameAudio(MUSIC_AMBIENCE_WOODS, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WOODS, 0.7f);
			break;
			case 21:
			case 22:
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_RAATREE)) {
					PlayGameAudio(MUSIC_AMBIENCE_RAATREE, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_RAATREE, 1.0f);
			break;
			case 24:
				StopGameAudio(MUSIC_AMBIENCE_WOODS, true);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_CELLAR)) {
					PlayGameAudio(MUSIC_AMBIENCE_CELLAR, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_CELLAR, 0.5f);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WINDMILL)) {
					PlayGameAudio(MUSIC_AMBIENCE_WINDMILL, true);
				}
				// The windmill loop runs silent in room 24 so that room 25 can raise it to full
				// without restarting it.
				SetGameAudioVolume(MUSIC_AMBIENCE_WINDMILL, 0.0f);
			break;
			case 25:
				StopGameAudio(MUSIC_AMBIENCE_CELLAR, true);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WINDMILL)) {
					PlayGameAudio(MUSIC_AMBIENCE_WINDMILL, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WINDMILL, 1.0f);
			break;
			case 26:
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_SUMMER)) {
					PlayGameAudio(MUSIC_AMBIENCE_SUMMER, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_SUMMER, 1.0f);
			break;
			default:
				// Any room not listed stops river, cellar and windmill and plays woods at full
				// volume.
				StopGameAudio(MUSIC_AMBIENCE_RIVER, true);
				StopGameAudio(MUSIC_AMBIENCE_CELLAR, true);
				StopGameAudio(MUSIC_AMBIENCE_WINDMILL, true);
				if(!IsGameAudioPlaying(MUSIC_AMBIENCE_WOODS)) {
					PlayGameAudio(MUSIC_AMBIENCE_WOODS, true);
				}
				SetGameAudioVolume(MUSIC_AMBIENCE_WOODS, 1.0f);
			break;
		}
		
		// Colour correction is off in rooms 21–24 and 26 and on at full fade everywhere else.
		switch(nRoomIndex) {
			case 21:
			case 22:
			case 23:
			case 24:
			case 26:
				SetColorCorrection(0);
			break;
			default:
				SetColorCorrection(1);
			break;
		}
	}
	
	private void UpdateActiveRoomBoundings() {
		// With no active room the previous bands are kept.
		if(m_nActiveRoomIndex == -1) {
			return;
		}
		
		// If the room's left edge minus padding passes the screen's left edge, begin = -left - L -
		// P - H. For example, left -1000 with H 512, P 32 and L 64 gives 392, with end 456.
		// Otherwise the band starts at H and covers only the padding.
		if(m_hRoomArray[m_nActiveRoomIndex].GetRoomLeftBoundaryX() - SCROLL_EDGE_PADDING < -DeviceSpecific.GAMESCENE_HALFWIDTH) {
			m_fCurrentLeftRubberBandBegin = -m_hRoomArray[m_nActiveRoomIndex].GetRoomLeftBoundaryX() - SCROLL_RUBBERBAND_LENGTH - SCROLL_EDGE_PADDING - DeviceSpecific.GAMESCENE_HALFWIDTH;
			m_fCurrentLeftRubberBandEnd = m_fCurrentLeftRubberBandBegin + SCROLL_RUBBERBAND_LENGTH;
		} else {
			m_fCurrentLeftRubberBandBegin = DeviceSpecific.GAMESCENE_HALFWIDTH;
			m_fCurrentLeftRubberBandEnd = m_fCurrentLeftRubberBandBegin + SCROLL_EDGE_PADDING;
		}
		
		// The right side mirrors the left with signs flipped, so its end lies below its begin.
		if(m_hRoomArray[m_nActiveRoomIndex].GetRoomRightBoundaryX() + SCROLL_EDGE_PADDING > DeviceSpecific.GAMESCENE_HALFWIDTH) {
			m_fCurrentRightRubberBandBegin = -m_hRoomArray[m_nActiveRoomIndex].GetRoomRightBoundaryX() + SCROLL_RUBBERBAND_LENGTH + SCROLL_EDGE_PADDING + DeviceSpecific.GAMESCENE_HALFWIDTH;
			m_fCurrentRightRubberBandEnd = m_fCurrentRightRubberBandBegin - SCROLL_RUBBERBAND_LENGTH;
		} else {
			m_fCurrentRightRubberBandBegin = -DeviceSpecific.GAMESCENE_HALFWIDTH;
			m_fCurrentRightRubberBandEnd = m_fCurrentRightRubberBandBegin - SCROLL_EDGE_PADDING;
		}
		
		// Per-room overrides run after the general rule. Room 24, before episode 5 and without the
		// myling fire, pulls both bands 128 in from the screen edges; rooms 20, 21 and 22 push
		// them 4 or 9 scene widths out.
		switch(m_nActiveRoomIndex) {
			case 24:
				if(EpisodeHandler.GetCurrentEpisode() < 5 && !EpisodeHandler.IsMylingFireInPosession()) {
					m_fCurrentLeftRubberBandBegin = DeviceSpecific.GAMESCENE_HALFWIDTH - 128f;
					m_fCurrentLeftRubberBandEnd = m_fCurrentLeftRubberBandBegin + SCROLL_RUBBERBAND_LENGTH + SCROLL_EDGE_PADDING;
					
					m_fCurrentRightRubberBandBegin = -DeviceSpecific.GAMESCENE_HALFWIDTH + 128f;
					m_fCurrentRightRubberBandEnd = m_fCurrentRightRubberBandBegin - SCROLL_RUBBERBAND_LENGTH - SCROLL_EDGE_PADDING;
				}
			break;
			case 20:
				m_fCurrentLeftRubberBandBegin = DeviceSpecific.GAMESCENE_WIDTH * 4f;
				m_fCurrentLeftRubberBandEnd = m_fCurrentLeftRubberBandBegin + SCROLL_EDGE_PADDING;
				
				m_fCurrentRightRubberBandBegin = -DeviceSpecific.GAMESCENE_WIDTH * 4f;
				m_fCurrentRightRubberBandEnd = m_fCurrentRightRubberBandBegin - SCROLL_EDGE_PADDING;
			break;
			case 21:
			case 22:
				m_fCurrentLeftRubberBandBegin = DeviceSpecific.GAMESCENE_WIDTH * 9f;
				m_fCurrentLeftRubberBandEnd = m_fCurrentLeftRubberBandBegin + SCROLL_EDGE_PADDING;
				
				m_fCurrentRightRubberBandBegin = -DeviceSpecific.GAMESCENE_WIDTH * 9f;
				m_fCurrentRightRubberBandEnd = m_fCurrentRightRubberBandBegin - SCROLL_EDGE_PADDING;
			break;
			default:
			break;
		}
	}
	
	public void UpdatePathLookupTable() {
		int nForwardIndex = 0;
		int nReverseIndex = 0;
		int i;
		// All 8 slots of both tables are cleared to -1 first, so with no active room both tables
		// stay empty.
		for(i = 0; i < 8; ++i) {
			m_hForwardPathLookupTable[i] = m_hReversePathLookupTable[i] = -1;
		}
		
		if(m_nActiveRoomIndex != -1) {
			for(i = 0; i < TOTAL_PATH_COUNT; ++i) {
				// Paths without a destination, or belonging to another room, are never listed.
				if(m_hPathArray[i] == null || m_hPathArray[i].GetDestPath() == null) {
					continue;
				}
				
				if(m_hPathArray[i].GetRoomIndex() != m_nActiveRoomIndex) {
					continue;
				}
				
				bool bBlockedPath = false;
				
				int nPathType = m_hPathArray[i].GetPathType();
				int nDestRoomIndex = m_hPathArray[i].GetDestPath().GetRoomIndex();
				// In episode 1 only the daytime rule applies and the later checks are skipped.
				if(EpisodeHandler.GetCurrentEpisode() == 1 && IsBlockedDaytimePath(nPathType, nDestRoomIndex)) {
					bBlockedPath = true;
				}	else if(nPathType == 0 && nDestRoomIndex == 23 && !EpisodeHandler.IsShedVisible()) {
					bBlockedPath = true;
				} else {
					switch(nPathType) {
						case 1:
							// Reverse paths are blocked in rooms 21 and 22.
							if(m_nActiveRoomIndex == 21 || m_nActiveRoomIndex == 22) {
								bBlockedPath = true;
								break;
							}
						break;
						default:
						break;
					}
					
					// Forward paths into rooms 12, 25, 19 and 20 each wait for their own episode
					// flag.
					if(nPathType == 0 && nDestRoomIndex == 12 && !EpisodeHandler.IsRaaWoodsOpen()) {
						bBlockedPath = true;
					} else if (nPathType == 0 && nDestRoomIndex == 25 && !EpisodeHandler.IsCellarHatchOpen()) {
						bBlockedPath = true;
					} else if (nPathType == 0 && nDestRoomIndex == 19 && !EpisodeHandler.IsGateOpen()) {
						bBlockedPath = true;
					} else if (nPathType == 0 && nDestRoomIndex == 20 && !EpisodeHandler.IsInnerGraveyardOpen()) {
						bBlockedPath = true;
					}
				}
				
				if(bBlockedPath) {
					continue;
				}
				
				// Each table holds at most 8 entries in path-array order; further matching paths
				// are dropped.
				if(nForwardIndex < 8 && m_hPathArray[i].GetPathType() == 0) {
					m_hForwardPathLookupTable[nForwardIndex++] = i;
				}
				if(nReverseIndex < 8 && m_hPathArray[i].GetPathType() == 1) {
					m_hReversePathLookupTable[nReverseIndex++] = i;
				}
			}
		}
	}
	
	private bool IsBlockedDaytimePath(int nPathType, int nDestRoomIndex) {
		// Forward paths into rooms 18, 1 and 2, and reverse paths into room 9, are the daytime
		// blocks.
		if(nPathType == 0) {
			if(nDestRoomIndex == 18 || nDestRoomIndex == 1 || nDestRoomIndex == 2) {
				return true;
			}
		}
		
		if(nPathType == 1 && nDestRoomIndex == 9) {
			return true;
		}
		
		return false;
	}
	
	public void RequestBlockOfVerticalScroll(float fTimeInSeconds) {
		// A new request overwrites any running timer rather than extending it.
		m_fVerticalScrollBlockTimer = fTimeInSeconds;
	}
	
	public void RequestCutscene(float fTargetScrollOffsetX) {
		// This delegates with 0f as the second argument.
		RequestCutscene(fTargetScrollOffsetX, 0f);
	}
	
	public void RequestCutscene(float fTargetScrollOffsetX, bool bForceResetVelocityX) {
		// The velocity is zeroed before delegating, so the cutscene starts from rest.
		if(bForceResetVelocityX) {
			m_fScrollVelocityX = 0f;
		}
		RequestCutscene(fTargetScrollOffsetX, 0f);
	}
}
