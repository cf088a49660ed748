/*
 * Answers view, room and cursor queries for the main game logic and drives the per-frame visual
 * disturbance. A cutscene request records a scroll start, target and duration, which
 * IsCutsceneScrollComplete later compares against the elapsed cutscene time. Every camera change
 * ends in UpdateGameCameraCustomTransform, which combines the stored custom offset and scale with
 * shake, view rotation and walking sway, so both the setters and the disturbance step call it
 * last. Disturbance processing advances noise, writes flicker into the scene materials, and eases
 * random shake and tilt targets each frame. ProcessPathUI places, rotates and fades the forward
 * and reverse path arrows from the paths that are accessible at the current scroll offset.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{

  /// <summary>
  /// Only takes effect in Play or Cutscene state. A call made during a cutscene restarts the timer
  /// from the current scroll position without changing state.
  /// </summary>
  public void RequestCutscene(float fTargetScrollOffsetX, float fMinDuration)
  {
    if (m_nCurrentState == GAMESTATE_Play || m_nCurrentState == GAMESTATE_Cutscene)
    {
      m_fCutsceneScrollCurrentTime   = 0.0f;
      m_fCutsceneScrollMinTime       = fMinDuration;
      m_fCutsceneTargetScrollOffsetX = fTargetScrollOffsetX;
      // The start offset is read before the state request, so it reflects the room's scroll at the
      // moment of the call.
      m_fCutsceneStartScrollOffsetX  = GetActiveRoomScrollOffsetX();
      // Scroll time is distance over a fixed velocity, raised to at least fMinDuration. For
      // example, a 40-unit move at 20 units per second gives 2 s, and with fMinDuration 3 the
      // total becomes 3 s.
      m_fCutsceneScrollTotalTime     = Mathf.Abs(m_fCutsceneTargetScrollOffsetX - m_fCutsceneStartScrollOffsetX) / CUTSCENE_SCROLL_VELOCITY;
      m_fCutsceneScrollTotalTime     = Mathf.Max(m_fCutsceneScrollTotalTime, m_fCutsceneScrollMinTime);
      
      if (m_nCurrentState == GAMESTATE_Play)
      {
        RequestState(GAMESTATE_Cutscene);
      }
    }    
  }

  public bool IsCutsceneScrollComplete()
  {
    // The comparison is strict, so the scroll counts as complete only once the elapsed time passes
    // the total. Outside Cutscene state it is always false.
    return (m_nCurrentState == GAMESTATE_Cutscene && m_fCutsceneScrollCurrentTime > m_fCutsceneScrollTotalTime);
  }

  public int GetActiveRoomIndex()
  {
    return m_nActiveRoomIndex;
  }

  /// <summary>
  /// Layers 1 and 2 get 30% of the walking height, layers 3 and 4 get 50%, and layer 5 gets 60%,
  /// all negated. Any other layer gets 0. With a height of 10, layer 3 returns -5.
  /// </summary>
  public float GetCurrentWalkingHeight(int nLayerIndex)
  {
    float fValue = 0.0f;

    switch (nLayerIndex)
    {
      case 1:
      case 2:
        fValue = -m_fCurrentWalkingHeight * 0.3f;
        break;
      case 3:
      case 4:
        fValue = -m_fCurrentWalkingHeight * 0.5f;
        break;
      case 5:
        fValue = -m_fCurrentWalkingHeight * 0.6f;
        break;
      default:
        break;
    }

    return fValue;
  }

  public SGGameUtils.SGGameObject GetGameWorldInstance()
  {
    return m_hGameWorld;
  }

  public SGGameUtils.SGGameObject GetPortalWorldInstance()
  {
    return m_hPortalWorld;
  }

  /// <summary>
  /// Returns null for an index outside 0 to TOTAL_ROOM_COUNT-1 rather than throwing.
  /// </summary>
  public SGRoom GetRoomInstance(int nRoomIndex)
  {
    SGRoom hRoomInst = null;

    if (nRoomIndex >= 0 && nRoomIndex < TOTAL_ROOM_COUNT)
    {
      hRoomInst = m_hRoomArray[nRoomIndex];
    }

    return hRoomInst;
  }

  public bool IsHiddenByActiveRoomForegroundLayer(float fWorldPosX, float fWorldPosY, float fHalfWidth, float fHalfHeight)
  {
    // -1 marks that no room is active, so nothing can be hidden.
    if (m_nActiveRoomIndex == -1)
    {
      return false;
    }
    
    return m_hRoomArray[m_nActiveRoomIndex].IsHiddenByForegroundLayer(fWorldPosX, fWorldPosY, fHalfWidth, fHalfHeight);
  }

  public float GetRoomScrollOffsetX(int nRoomIndex)
  {
    float fScrollOffsetX = 0.0f;

    if (nRoomIndex >= 0 && nRoomIndex < TOTAL_ROOM_COUNT)
    {
      // While the active room is the church (20), the live scroll value is returned for every valid
      // index, not the requested room's stored offset.
      if (m_nActiveRoomIndex == ROOM_GRAVEYARD_02)
      {
        fScrollOffsetX = m_fCurrentScrollOffsetX;
      }
      else
      {
        fScrollOffsetX = m_hRoomArray[nRoomIndex].GetRoomScrollOffsetX();
      }
    }

    return fScrollOffsetX;
  }
  
  public float GetActiveRoomScrollOffsetX()
  {
    return GetRoomScrollOffsetX(m_nActiveRoomIndex);
  }

  /// <summary>
  /// Current and last-frame values receive the same offset, so the jump itself shows no difference
  /// between them. With no active room (-1) nothing is written.
  /// </summary>
  private void SetActiveRoomScrollOffsetX(float fScrollOffsetX)
  {
    if (m_nActiveRoomIndex != -1)
    {
      m_fCurrentScrollOffsetX = m_fLastFrameScrollOffsetX = fScrollOffsetX;
      m_hRoomArray[m_nActiveRoomIndex].SetScrollOffsetX(m_fCurrentScrollOffsetX);
    }    
  }

  public bool IsInteractableMode()
  {
    return m_bInteractableMode;
  }

  public bool IsFirstFrameOfInteractableMode()
  {
    return m_bFirstFrameOfInteractableMode;
  }

  /// <summary>
  /// True only for the six listed rooms. Any other index, valid or not, yields false.
  /// </summary>
  public bool IsRoomForceNoScroll(int nRoomIndex)
  {
    bool bValue = false;
    
    if (nRoomIndex >= 0 && nRoomIndex < TOTAL_ROOM_COUNT)
    {
      switch (nRoomIndex) {
        case ROOM_WOODS_07:
        case ROOM_WOODS_14:
        case ROOM_WOODS_13:
        case ROOM_WINDMILL_02:
        case ROOM_GRAVEYARD_01:
        case ROOM_SHED_01:
          bValue = true;
          break;
      }
    }

    return bValue;
  }

  public bool IsRoomTransitionInProgress()
  {
    // Still counts as in progress after completion until m_bTransitionComplete is cleared.
    return (m_bTransitionInProgress || m_bTransitionComplete);
  }
  
  /// <summary>
  /// Returns -1 when no transition is running or no destination path is set.
  /// </summary>
  private int GetTransitionDestRoomIndex()
  {
    if (!IsRoomTransitionInProgress() || m_nDestPathInTransition == -1) 
    {
      return -1;
    }
    
    return m_hPathArray[m_nDestPathInTransition].GetRoomIndex();
  }
  
  private float GetTransitionDestRoomScrollOffsetX()
  {
    if (!IsRoomTransitionInProgress() || m_nDestPathInTransition == -1) 
    {
      return 0.0f;
    }
    
    // The destination scroll is the negated X position of the destination path. This matches how
    // path queries elsewhere pass -m_fCurrentScrollOffsetX as a world X.
    return (-m_hPathArray[m_nDestPathInTransition].GetPositionX());
  }

  public float GetRoomTransitionEarlyFadeValue()
  {
    if (!IsRoomTransitionInProgress())
    {
      return 1.0f;
    }
    
    // Fades over the first 40% of the transition: a transition value of 0.2 passes 0.5 to the
    // interpolator. The ratio itself is not clamped here.
    return (1.0f - GameUtils.GetSmoothInterpolator(m_fCurrentTransitionValue/0.4f));
  }

  public float GetRoomTransitionLateFadeValue()
  {
    if (!IsRoomTransitionInProgress())
    {
      return 1.0f;
    }
    
    // Fades over the last 40%: values up to 0.6 pass 0, and 0.8 passes 0.5. At 1.0 the input is 1.
    return (1.0f - GameUtils.GetSmoothInterpolator(Mathf.Clamp01(m_fCurrentTransitionValue - 0.6f)/0.4f));
  }

  public float GetInputWorldPosX()
  {
    return m_vInputWorldPos.x;
  }

  public float GetInputWorldPosY()
  {
    return m_vInputWorldPos.y;
  }

  public Vector3 GetInputWorldPos()
  {
    return m_vInputWorldPos;
  }

  public float GetRelativeInputWorldPosX()
  {
    return m_vRelativeInputWorldPos.x;
  }

  public float GetRelativeInputWorldPosY()
  {
    return m_vRelativeInputWorldPos.y;
  }

  public float GetGameDisturbanceFlickerValue()
  {
    return m_fSceneFlickerValue;
  }
  
  public float GetGameViewOffsetX()
  {
    return m_hGameViewInst.hTransitionData.vPosition.x;
  }
  
  public float GetGameViewOffsetY()
  {
    return m_hGameViewInst.hTransitionData.vPosition.y;
  }
  
  /// <summary>
  /// Writes the cached transition position first and then pushes it to the transform, so the
  /// getters above stay in sync with the rendered offset.
  /// </summary>
  public void SetGameViewOffset(float fX, float fY)
  {
    m_hGameViewInst.hTransitionData.vPosition.x = fX;
    m_hGameViewInst.hTransitionData.vPosition.y = fY;
    m_hGameViewInst.hTransform.localPosition    = m_hGameViewInst.hTransitionData.vPosition;
  }

  /// <summary>
  /// Maps world X from [-half width, half width] to [0, 1]. With a width of 20, x = 5 gives
  /// (5+10)/20 = 0.75.
  /// </summary>
  public float ConvertWorldPosXToNormScreenPosX(float fX)
  {
    return ((fX + DeviceSpecific.GAMESCENE_HALFWIDTH)/DeviceSpecific.GAMESCENE_WIDTH);
  }

  public float ConvertWorldPosYToNormScreenPosY(float fY)
  {
    return ((fY + DeviceSpecific.GAMESCENE_HALFHEIGHT)/DeviceSpecific.GAMESCENE_HEIGHT);
  }

  /// <summary>
  /// Inverse of the mapping above about the centre: 0.75 gives (0.25)*20 = 5 for a width of 20.
  /// </summary>
  public float ConvertNormScreenPosXToWorldPosX(float fX)
  {
    return (fX - 0.5f)*DeviceSpecific.GAMESCENE_WIDTH;
  }
  
  public float ConvertNormScreenPosYToWorldPosY(float fY)
  {
    return (fY - 0.5f)*DeviceSpecific.GAMESCENE_HEIGHT;
  }

  /// <summary>
  /// Only the portal and future episodes can switch to dark UI. Every other episode returns false.
  /// </summary>
  public bool IsCurrentScenarioDarkModeUI()
  {
    bool bResult = false;
    
    switch (EpisodeHandler.GetCurrentEpisode())
    {
      case SGEpisodeHandler.EPISODE_08_PORTAL:
        bResult = !EpisodeHandler.IsClusterBehindMenu() && !EpisodeHandler.IsPortalTunnelVisible();
        break;

      case SGEpisodeHandler.EPISODE_09_FUTURE:
        bResult = (!EpisodeHandler.IsCreditsRolling() && !EpisodeHandler.IsWalkAgain()) || EpisodeHandler.IsFutureMessage();
        break;
    }

    return bResult;
  }
  
  public bool IsCurrentCursorPosWithinMainMenu()
  {  
    return m_hMainMenu.IsCurrentCursorWithin();
  }

  public bool IsCurrentCursorPosWithinGameView()
  {
    // Mouse Y in pixels is normalised by the screen height before conversion, so fWorldY is
    // relative to the scene centre.
    float fWorldY = ConvertNormScreenPosYToWorldPosY((Input.mousePosition.y/DeviceSpecific.SCREENHEIGHT));
    // In the portal episode, any cursor position outside the main menu counts as inside the view.
    // Otherwise the cursor must fall within half the game view height of the centre.
    return ((EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_08_PORTAL && !IsCurrentCursorPosWithinMainMenu()) || Mathf.Abs(fWorldY) < DeviceSpecific.GAMEVIEW_HEIGHT*0.5f);
  }

  public bool IsCurrentCursorPosInteractable()
  {
    bool bResult = false;
    
    if (IsCurrentCursorPosWithinGameView())
    {
      Vector3 vWorldPos = Vector3.zero;

      vWorldPos.x  = ConvertNormScreenPosXToWorldPosX((Input.mousePosition.x/DeviceSpecific.SCREENWIDTH));
      // Subtracting the scroll offset turns the screen-relative X into a room position.
      vWorldPos.x -= GetRoomScrollOffsetX(m_nActiveRoomIndex);

      vWorldPos.y  = ConvertNormScreenPosYToWorldPosY((Input.mousePosition.y/DeviceSpecific.SCREENHEIGHT));

      // During play in this woods room, the future box alone decides interactability. Everywhere
      // else the episode handler decides.
      if (m_nCurrentState == GAMESTATE_Play && m_nActiveRoomIndex == ROOM_WOODS_14)
      {
        bResult = m_hFutureBoxRoomInst.IsFutureBoxInteractable(vWorldPos.x, vWorldPos.y);
      }
      else 
      {
        bResult = EpisodeHandler.IsWorldPosInteractable(ref vWorldPos);
      }
    }

    return bResult;
  }

  public bool IsCursorVisibleDuringCutscene()
  {
    bool bValue = false;

    if (m_nCurrentState == GAMESTATE_Cutscene)
    {
      if (EpisodeHandler.IsKeyOutsideTree() || EpisodeHandler.IsKeyOnSurface()  || EpisodeHandler.IsMylingFirePuzzle() || EpisodeHandler.IsNightRavnRising() || EpisodeHandler.IsChurchDoorsOpen())
      {
        bValue = true;
      }
    }

    return bValue;
  }

  public void RequestCursorHideAndFade()
  {
    m_hScreenCursor.RequestHideAndFade();
  }

  public void RequestInteractiveCursor()
  {
    m_hScreenCursor.RequestInteractiveCursor();
  }

  public void ResetGameCameraCustomTransform()
  {
    // Zero offset and a scale of 1 restore the camera to its unmodified view.
    SetGameCameraCustomTransform(0.0f, 0.0f, 1.0f);
  }

  public float GetGameCameraCustomTransformOffsetX()
  {
    return m_vGameCameraCustomTransform.x;
  }

  public float GetGameCameraCustomTransformOffsetY()
  {
    return m_vGameCameraCustomTransform.y;
  }

  public float GetGameCameraCustomTransformUniformScale()
  {
    return m_vGameCameraCustomTransform.z;
  }

  /// <summary>
  /// Z of the stored vector holds the uniform scale, not a depth.
  /// </summary>
  public void SetGameCameraCustomTransform(float fOffsetX, float fOffsetY, float fUniformScale)
  {
    m_vGameCameraCustomTransform.x = fOffsetX;
    m_vGameCameraCustomTransform.y = fOffsetY;
    m_vGameCameraCustomTransform.z = fUniformScale;

    UpdateGameCameraCustomTransform();
  }

  private void UpdateGameCameraCustomTransform()
  {
    // Shake is added on top of the custom offset, so clearing either one leaves the other in
    // effect.
    float fX     = m_vGameCameraCustomTransform.x + m_fGameWorldCurrentShakeX;
    float fY     = m_vGameCameraCustomTransform.y + m_fGameWorldCurrentShakeY;
    // Rotation sums the shake rotation, the view rotation and the scaled walking sway, then clamps
    // it to the range [-0.4, 0.4].
    float fAngle = Mathf.Clamp(m_fGameWorldCurrentRotation + m_fGameViewRotation + m_fWalkingRotationValue*0.4f, -0.4f, 0.4f);
    m_hGameCamera.transform.localRotation = Quaternion.Euler(0, 0, fAngle);
    m_hGameCamera.transform.localPosition = new Vector3(fX, fY, m_hGameCamera.transform.localPosition.z);

    // Scale above 1 shrinks the orthographic size, which zooms in. With a base size of 5, a scale
    // of 2 removes 2.5, leaving 2.5. Scales at or below 1 remove nothing, and from 3 upward the
    // whole size is removed.
    float fSize = Mathf.Clamp((m_vGameCameraCustomTransform.z - 1.0f) * m_fGameCameraOrthoSize * 0.5f, 0.0f, m_fGameCameraOrthoSize);
    m_hGameCamera.orthographicSize = m_fGameCameraOrthoSize - fSize;
  }

  public void SetGameWorldVisible(bool bValue)
  {
    // Visibility is handled by moving the world along Z rather than by disabling the object.
    m_hGameWorld.hTransitionData.vPosition.z = bValue ? 0.0f : GAMECAMERA_DISABLE_OFFSET_Z;
    m_hGameWorld.hTransform.localPosition    = m_hGameWorld.hTransitionData.vPosition;
  }

  public void SetPortalWorldVisible(bool bValue)
  {
    m_hPortalWorld.hTransitionData.vPosition.z = bValue ? 100.0f : GAMECAMERA_DISABLE_OFFSET_Z;
    m_hPortalWorld.hTransform.localPosition    = m_hPortalWorld.hTransitionData.vPosition;

    if (bValue)
    {
      m_hGameCamera.rect                       = DeviceSpecific.GAMECAMERA_FULLRECT;
      // The new size is also stored in m_fGameCameraOrthoSize, because
      // UpdateGameCameraCustomTransform zooms from that base.
      m_hGameCamera.orthographicSize           = m_fGameCameraOrthoSize = DeviceSpecific.ORTHOGRAPHICSIZE;
      m_hGameViewInst.hTransitionData.vScale.y = DeviceSpecific.GAMESCENE_HEIGHT;
      m_hGameViewInst.hTransform.localScale    = m_hGameViewInst.hTransitionData.vScale;
      // The view mesh UVs follow the camera rect, so the rendered area matches the viewport just
      // set.
      GameUtils.GameObjectHandler.SetPolygonUV(m_hGameViewInst.hMesh, m_hGameCamera.rect.width, m_hGameCamera.rect.height, m_hGameCamera.rect.x, m_hGameCamera.rect.y);
    }
    else 
    {
      m_hGameCamera.rect                       = DeviceSpecific.GAMECAMERA_WIDERECT;
      m_hGameCamera.orthographicSize           = m_fGameCameraOrthoSize = DeviceSpecific.GAMECAMERA_ORTHOGRAPHICSIZE;
      m_hGameViewInst.hTransitionData.vScale.y = DeviceSpecific.GAMEVIEW_HEIGHT;
      m_hGameViewInst.hTransform.localScale    = m_hGameViewInst.hTransitionData.vScale;
      GameUtils.GameObjectHandler.SetPolygonUV(m_hGameViewInst.hMesh, m_hGameCamera.rect.width, m_hGameCamera.rect.height, m_hGameCamera.rect.x, m_hGameCamera.rect.y);
    }
  }

  /// <summary>
  /// Applies the same full or wide camera setup as the portal toggle, but leaves the world
  /// positions untouched.
  /// </summary>
  public void SetFutureMessageVisible(bool bValue)
  {
    if (bValue)
    {
      m_hGameCamera.rect                       = DeviceSpecific.GAMECAMERA_FULLRECT;
      m_hGameCamera.orthographicSize           = m_fGameCameraOrthoSize = DeviceSpecific.ORTHOGRAPHICSIZE;
      m_hGameViewInst.hTransitionData.vScale.y = DeviceSpecific.GAMESCENE_HEIGHT;
      m_hGameViewInst.hTransform.localScale    = m_hGameViewInst.hTransitionData.vScale;
      GameUtils.GameObjectHandler.SetPolygonUV(m_hGameViewInst.hMesh, m_hGameCamera.rect.width, m_hGameCamera.rect.height, m_hGameCamera.rect.x, m_hGameCamera.rect.y);
    }
    else
    {
      m_hGameCamera.rect                       = DeviceSpecific.GAMECAMERA_WIDERECT;
      m_hGameCamera.orthographicSize           = m_fGameCameraOrthoSize = DeviceSpecific.GAMECAMERA_ORTHOGRAPHICSIZE;
      m_hGameViewInst.hTransitionData.vScale.y = DeviceSpecific.GAMEVIEW_HEIGHT;
      m_hGameViewInst.hTransform.localScale    = m_hGameViewInst.hTransitionData.vScale;
      GameUtils.GameObjectHandler.SetPolygonUV(m_hGameViewInst.hMesh, m_hGameCamera.rect.width, m_hGameCamera.rect.height, m_hGameCamera.rect.x, m_hGameCamera.rect.y);
    }
  }

  /// <summary>
  /// Restores full brightness, with a flicker value of 1, on materials 0 through 22 and 34. It
  /// zeroes every shake and rotation target and current value, then reapplies the camera so the
  /// offset disappears at once.
  /// </summary>
  private void ResetGameWorldDisturbance()
  {
    m_hNoise.Reset();
    m_fSceneFlickerValue = 1.0f;
    m_fSceneFlickerScaler = 1.0f;
    for (int i = 0; i <= 22; ++i)
    {
      m_hSceneMaterialArray[i].SetFlickerValue(m_fSceneFlickerValue);
    }

    m_hSceneMaterialArray[34].SetFlickerValue(m_fSceneFlickerValue);

    m_fGameWorldTargetShakeX = 0.0f;
    m_fGameWorldTargetShakeY = 0.0f;
    m_fGameWorldCurrentShakeX = 0.0f;
    m_fGameWorldCurrentShakeY = 0.0f;
    m_fGameWorldTargetRotation = 0.0f;
    m_fGameWorldCurrentRotation = 0.0f;
    UpdateGameCameraCustomTransform();
  }

  public void SetDisturbanceFlickerScaler(float fValue)
  {
    // Clamped to [0, 1]. At 0, flicker is suppressed and the value stays at 1. At 1, the full
    // flicker applies.
    m_fSceneFlickerScaler = Mathf.Clamp01(fValue);
  }

  private void ProcessGameWorldDisturbance(float fDeltaTime)
  {
    // Default form: noise and random rotation enabled, no custom rotation.
    ProcessGameWorldDisturbance(fDeltaTime, true, true);
  }

  private void ProcessGameWorldDisturbance(float fDeltaTime, bool bNoise, bool bRotate)
  {
    ProcessGameWorldDisturbance(fDeltaTime, bNoise, bRotate, false, 0.0f);
  }

  private void ProcessGameWorldDisturbance(float fDeltaTime, bool bNoise, bool bRotate, bool bCustomRotation, float fCustomRotation)
  {
    // Only the noise update is gated. Flicker and shake advance whatever bNoise is.
    if (bNoise)
    {
      m_hNoise.Update(fDeltaTime);
    }

    m_fSceneFlickerTimer -= fDeltaTime;
    if (m_fSceneFlickerTimer < 0.0f)
    {
      // A new flicker target is chosen about every 0.1 s rather than every frame.
      m_fSceneFlickerTimer = 0.1f;
    
      float fTargetFlickerValue = 1.0f;
      // About three times in four a flicker uses the first base value. The summer field (26) and the
      // prologue always use it.
      if (Random.value > 0.25f || m_nActiveRoomIndex == ROOM_SUMMER_01 || EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_01_INTRO)
      {
        fTargetFlickerValue = 0.8f + (Random.value * 0.2f);
      }
      else 
      {
        fTargetFlickerValue = 0.6f + (Random.value * 0.2f);
      }

      // Eases toward the target by a fraction of dt*16; at 60 fps this is about 0.27 of the
      // remaining gap. The scaler then blends the result back toward 1.
      m_fSceneFlickerValue = Mathf.Lerp(m_fSceneFlickerValue, fTargetFlickerValue, Mathf.Clamp01(fDeltaTime * 16.0f));
      m_fSceneFlickerValue = Mathf.Lerp(1.0f, m_fSceneFlickerValue, m_fSceneFlickerScaler);
      for (int i = 0; i <= 22; ++i)
      {
        m_hSceneMaterialArray[i].SetFlickerValue(m_fSceneFlickerValue);
      }
      
      m_hSceneMaterialArray[34].SetFlickerValue(m_fSceneFlickerValue);
    }    

    m_fGameWorldShakeXTimer      -= fDeltaTime;
    m_fGameWorldShakeYTimer      -= fDeltaTime;
    m_fGameWorldShakeRotateTimer -= fDeltaTime;

    // Each axis picks its own target within ±0.5 on its own 0.1 to 0.3 s timer, so the X and Y
    // shakes drift out of step.
    if (m_fGameWorldShakeXTimer < 0.0f)
    {
      m_fGameWorldShakeXTimer  = Random.Range(0.1f, 0.3f);
      m_fGameWorldTargetShakeX = Random.Range(-0.5f, 0.5f);
    }
    if (m_fGameWorldShakeYTimer < 0.0f)
    {
      m_fGameWorldShakeYTimer  = Random.Range(0.1f, 0.3f);
      m_fGameWorldTargetShakeY = Random.Range(-0.5f, 0.5f);
    }

    // Without rotation, both values are zeroed at once instead of eased, so any tilt vanishes that
    // frame.
    if (!bRotate)
    {
      m_fGameWorldCurrentRotation = m_fGameWorldTargetRotation = 0.0f;
    }
    else if (m_fGameWorldShakeRotateTimer < 0.0f)
    {      
      m_fGameWorldShakeRotateTimer = Random.Range(0.15f, 0.3f);
      m_fGameWorldTargetRotation = Random.Range(-0.3f, 0.3f);
    }

    // A custom rotation is followed with the fast factor of 16, while random tilt uses 2, giving a
    // slow sway.
    if (bCustomRotation)
    {
      m_fGameWorldCurrentRotation = Mathf.Lerp(m_fGameWorldCurrentRotation, fCustomRotation, Mathf.Clamp01(fDeltaTime * 16.0f));
    }
    else 
    {
      m_fGameWorldCurrentRotation = Mathf.Lerp(m_fGameWorldCurrentRotation, m_fGameWorldTargetRotation, Mathf.Clamp01(fDeltaTime * 2.0f));
    }
    m_fGameWorldCurrentShakeX = Mathf.Lerp(m_fGameWorldCurrentShakeX, m_fGameWorldTargetShakeX, Mathf.Clamp01(fDeltaTime * 16.0f));
    m_fGameWorldCurrentShakeY = Mathf.Lerp(m_fGameWorldCurrentShakeY, m_fGameWorldTargetShakeY, Mathf.Clamp01(fDeltaTime * 16.0f));

    UpdateGameCameraCustomTransform();
  }

  private void ProcessPathUI(float fDeltaTime)
  {
    // In the church outro, six seconds into the state, the forward arrow is centred and unrotated,
    // then fades in over two seconds. At a state time of 7, the interpolator receives 0.5.
    if (m_nActiveRoomIndex == ROOM_GRAVEYARD_02 && EpisodeHandler.IsChurchOutro() && m_fStateTime > 6.0f)
    { 
      m_hPathForwardUI.hRenderer.enabled = true;
      m_hPathForwardUI.hTransitionData.vPosition.x = 0.0f;
      m_hPathForwardUI.hTransitionData.qRotation   = Quaternion.identity;
      GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathForwardUI, GameUtils.GetSmoothInterpolator((m_fStateTime-6.0f)/2.0f));
    }
    else if (!m_bTransitionInProgress || m_fCurrentTransitionValue < 0.7f)
    {
      // Path Forward
      int nPath = GetAccessiblePathIndex(0, m_fCurrentScrollOffsetX);
      if (nPath != -1)
      {
        // Accessibility drives both the tilt, at 30 degrees per unit, and the fade, so an arrow is
        // fully opaque only at an accessibility of 0.
        float fAccessibility = m_hPathArray[nPath].GetAccessibility(-m_fCurrentScrollOffsetX);

        m_hPathForwardUI.hRenderer.enabled           = true;
        m_hPathForwardUI.hTransitionData.qRotation   = Quaternion.Euler(0, 0, fAccessibility * -30.0f);
        m_hPathForwardUI.hTransitionData.vPosition.x = -m_hPathArray[nPath].GetDistance(-m_fCurrentScrollOffsetX);

        float fAlphaMod = 1.0f - Mathf.Abs(fAccessibility);
        if (m_bTransitionInProgress && m_fCurrentTransitionValue > 0.4f)
        {
          // Past 0.4 of a transition, the alpha drops to zero by 0.65. At 0.5, the multiplier is
          // 0.6.
          fAlphaMod *= Mathf.Clamp01(1.0f - ((m_fCurrentTransitionValue-0.4f)*4.0f));
        }
        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathForwardUI, fAlphaMod*m_fGlobalPathColorScaler);
      }
      else 
      {
        m_hPathForwardUI.hRenderer.enabled = false;
      }

      // Path Reverse
      nPath = GetAccessiblePathIndex(1, m_fCurrentScrollOffsetX);
      if (nPath != -1)
      {
        float fAccessibility = m_hPathArray[nPath].GetAccessibility(-m_fCurrentScrollOffsetX);

        // Both tree hollow rooms (21, 22) never enable the reverse arrow here, though it is still
        // positioned and faded.
        if (m_nActiveRoomIndex != ROOM_RAATREE_01 && m_nActiveRoomIndex != ROOM_RAATREE_02)
        {
          m_hPathReverseUI.hRenderer.enabled = true;
        }
        // Tilts opposite to the forward arrow, which uses -30.
        m_hPathReverseUI.hTransitionData.qRotation   = Quaternion.Euler(0, 0, fAccessibility * 30.0f);
        m_hPathReverseUI.hTransitionData.vPosition.x = -m_hPathArray[nPath].GetDistance(-m_fCurrentScrollOffsetX);

        float fAlphaMod = 1.0f - Mathf.Abs(fAccessibility);
        if (m_bTransitionInProgress && m_fCurrentTransitionValue > 0.4f)
        {
          fAlphaMod *= Mathf.Clamp01(1.0f - ((m_fCurrentTransitionValue-0.4f)*4.0f));
        }
        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathReverseUI, fAlphaMod*m_fGlobalPathColorScaler);
      }
      else 
      {
        m_hPathReverseUI.hRenderer.enabled = false;
      }
    }

    // Animate Forward and Reverse Indicators
    if (m_hPathForwardUI.hRenderer.enabled)
    {
        m_fPathForwardUIAnimTime += fDeltaTime;    
      // Both arrows share m_hPathUIStateTransition, so each arrow's values must be applied and
      // read before the next ApplyValues call.
      m_hPathUITransitionAnimation2D.ApplyValues(m_fPathForwardUIAnimTime, m_hPathUIStateTransition, true);
      // The animated X is added to the base position set earlier this frame, while Y and scale are
      // rebuilt from the initial values.
      m_hPathForwardUI.hTransitionData.vPosition.x += m_hPathUIStateTransition.vPosition.x;
      m_hPathForwardUI.hTransitionData.vPosition.y = m_hPathForwardUI.vTransitionInitialPos.y + m_hPathUIStateTransition.vPosition.y;
      m_hPathForwardUI.hTransitionData.vScale.x    = m_hPathForwardUI.vTransitionInitialScale.x * m_hPathUIStateTransition.vScale.x;
      m_hPathForwardUI.hTransitionData.vScale.y    = m_hPathForwardUI.vTransitionInitialScale.y * m_hPathUIStateTransition.vScale.y;
      m_hPathForwardUI.hTransform.localScale       = m_hPathForwardUI.hTransitionData.vScale;
      m_hPathForwardUI.hTransform.localPosition    = m_hPathForwardUI.hTransitionData.vPosition;
      m_hPathForwardUI.hTransform.localRotation    = m_hPathForwardUI.hTransitionData.qRotation;
    }
    if (m_hPathReverseUI.hRenderer.enabled)
    {
        m_fPathReverseUIAnimTime += fDeltaTime;
      m_hPathUITransitionAnimation2D.ApplyValues(m_fPathReverseUIAnimTime, m_hPathUIStateTransition, true);
      m_hPathReverseUI.hTransitionData.vPosition.x += m_hPathUIStateTransition.vPosition.x;
      m_hPathReverseUI.hTransitionData.vPosition.y = m_hPathReverseUI.vTransitionInitialPos.y + m_hPathUIStateTransition.vPosition.y;
      m_hPathReverseUI.hTransitionData.vScale.x    = m_hPathReverseUI.vTransitionInitialScale.x * m_hPathUIStateTransition.vScale.x;
      m_hPathReverseUI.hTransitionData.vScale.y    = m_hPathReverseUI.vTransitionInitialScale.y * m_hPathUIStateTransition.vScale.y;
      m_hPathReverseUI.hTransform.localScale       = m_hPathReverseUI.hTransitionData.vScale;
      m_hPathReverseUI.hTransform.localPosition    = m_hPathReverseUI.hTransitionData.vPosition;
      m_hPathReverseUI.hTransform.localRotation    = m_hPathReverseUI.hTransitionData.qRotation;
    }
  }
}
