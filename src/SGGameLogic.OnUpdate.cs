/*
 * Runs one frame of the game: first the companion overlay, which while shown or fading suspends
 * everything else, then a switch on the current state that loads an episode, fades the intro in,
 * and runs walking, scrolling, path transitions between rooms, scripted cutscene scrolling and the
 * cellar climb. Fields carry the work from frame to frame: the scroll offset and velocity, the key
 * and touch flags of the previous frame, and the path indices and progress value of a transition
 * in flight. Each scrolling state ends by passing the frame's scroll delta to the environment,
 * active room, episode and effect handlers, then stores last-frame values so the next delta is
 * measured from them. When the current state differs from m_nRequestedState, the requested one is
 * entered just before the switch runs.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    // Key flags and path types under the names the update below reads them by. W/Up walks back
    // into the scene along a path's "from" end (SGPath type 0, the one that carries the front
    // transition ground offset); S/Down comes forward out of it along the "to" end (type 1).
    private const int K_BACK = KEYINPUTFLAG_UP;
    private const int K_FORWARD = KEYINPUTFLAG_DOWN;
    private const int K_LEFT = KEYINPUTFLAG_LEFT;
    private const int K_RIGHT = KEYINPUTFLAG_RIGHT;
    /// <summary>
    /// PATHTYPE_BACK aliases SGPath.PATHTYPE_FORWARD and PATHTYPE_FRONT aliases PATHTYPE_REVERSE,
    /// so every GetPathType comparison below reads by walking direction. Swapping them would swap
    /// which room gets UpdateDuringFrontTransition and which path marker is shown.
    /// </summary>
    private const int PATHTYPE_BACK = SGPath.PATHTYPE_FORWARD;
    private const int PATHTYPE_FRONT = SGPath.PATHTYPE_REVERSE;

    //------------------------------------------------------------------------------------------------------
    #region Main Update

    public void OnUpdate(float fDeltaTime)
    {
        //update stateful stuff
        if(m_nCurrentState > GAMESTATE_LoadComplete)
        {
            // The companion, main menu and screen cursor update only once loading is complete.
            // They keep updating while the companion is shown or fading, because everything after
            // the early return further down is skipped in those cases.
            m_hCompanion.Update(fDeltaTime);
            m_hMainMenu.Update(fDeltaTime, m_bCompanionActive, m_bCompanionTransitionInProgress);
            // The cursor is told whether the companion is showing or fading, and whether it
            // currently lies inside the main menu.
            m_hScreenCursor.Update(fDeltaTime, m_bCompanionActive||m_bCompanionTransitionInProgress, m_hMainMenu.IsCurrentCursorWithin ());
        }

        // There are three exclusive companion phases: fully shown, fading in or out, or idle with
        // an open request pending. Only the first matching branch runs each frame, so a new open
        // request waits until any fade has finished.
        if(m_bCompanionActive)
        {
            // Closing the menu starts the hide fade. With m_bCompanionShow false, the transition
            // branch counts m_fCompanionTransitionValue down from 1 on the following frames.
            if(m_hCompanion.IsActiveMenuClosing())
            {
                //leave companion mode
                m_bCompanionShow = false;
                m_bCompanionActive = false;
                m_bCompanionTransitionInProgress = true;

                // Re-applies the game view at m_fCurrentGameViewFadeValue, the base value that the
                // active branch multiplies by flicker when it writes the view's vertex colour.
                ApplyGameViewFade(m_fCurrentGameViewFadeValue);

                // Reverses the frozen-view setup. The camera clears to a solid colour again and
                // both worlds return to their stored positions, which cancels the Z push applied
                // when the companion became active.
                m_hGameCamera.clearFlags = CameraClearFlags.SolidColor;
                m_hGameWorld.hTransform.localPosition = m_hGameWorld.hTransitionData.vPosition;
                m_hPortalWorld.hTransform.localPosition = m_hPortalWorld.hTransitionData.vPosition;

                // Categories 102 to 104 were paused when the companion became active. They resume
                // at volume 0, and the hide fade then ramps them back to the volumes saved in
                // m_hPreCompanionAudioCategoryVolume.
                for(int i=102; i<=104; i++)
                {
                    GameUtils.AudioHandler.ResumePauseAudioCategory(i);
                    GameUtils.AudioHandler.SetAudioCategoryVolume(i, 0.0f);
                }

                PlayGameAudio(SFX_COMPANION_HIDE, false);
            }
            else
            {
                // Seconds since the last game view update request. It feeds a 0.5 second fade-in
                // of the game view's colour in the flicker step below.
                m_fTimeSinceUpdateGameViewRequest += fDeltaTime;

                // While an update was requested on this frame or the previous one, the camera
                // renders normally with the worlds in their real places. Once requests stop, the
                // else branch freezes the view: clear flags Nothing keeps the last image, and the
                // worlds are pushed away by GAMECAMERA_DISABLE_OFFSET_Z.
                if(m_nUpdateGameViewRequestFrameIndex >= Time.frameCount - 1)
                {
                    m_hGameCamera.clearFlags = CameraClearFlags.SolidColor;
                    m_hGameWorld.hTransform.localPosition = m_hGameWorld.hTransitionData.vPosition;
                    m_hPortalWorld.hTransform.localPosition = m_hPortalWorld.hTransitionData.vPosition;
                }
                else if(m_nUpdateGameViewRequestFrameIndex != -1)
                {
                    // Resetting the index to -1 makes this branch run once per request. Translate
                    // is relative, so running it every frame would keep moving the worlds further
                    // along Z.
                    m_nUpdateGameViewRequestFrameIndex = -1;

                    m_hGameCamera.clearFlags = CameraClearFlags.Nothing;
                    m_hGameWorld.hTransform.Translate(0.0f, 0.0f, GAMECAMERA_DISABLE_OFFSET_Z);
                    m_hPortalWorld.hTransform.Translate(0.0f, 0.0f, GAMECAMERA_DISABLE_OFFSET_Z);
                }

                // The flicker only picks a new target when the timer runs out, so its rate is set
                // by the 0.1 second timer rather than by frame rate.
                m_fCompanionFlickerTimer -= fDeltaTime;

                // The flicker only changes when its timer expires, so the colour write below also
                // happens only on those frames.
                if(m_fCompanionFlickerTimer < 0.0f)
                {
                    m_fCompanionFlickerTimer = 0.1f;

                    float fFlickerTarget = 1.0f;

                    // On average three timer ticks in four, and always in room 26, the target lies
                    // between 0.8 and 1.0. Otherwise it is a dimmer dip between 0.6 and 0.8.
                    if(Random.value > 0.25f || m_nActiveRoomIndex == 26)
                    {
                        fFlickerTarget = 0.8f + Random.value * 0.2f;
                    }
                    else
                    {
                        fFlickerTarget = 0.6f + Random.value * 0.2f;
                    }

                    // Each tick moves the flicker only part of the way to its target; at dt 0.0167
                    // the factor is about 0.27. The written colour is fade × flicker × fade-in.
                    // For example, fade 1, flicker 0.9 and 0.25 s since the request give 1 × 0.9 ×
                    // 0.5 = 0.45.
                    m_fCompanionFlickerValue = Mathf.Lerp(m_fCompanionFlickerValue, fFlickerTarget, Mathf.Clamp01(fDeltaTime * 16.0f));
                    GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGameViewInst, m_fCurrentGameViewFadeValue * m_fCompanionFlickerValue * Mathf.Clamp01(m_fTimeSinceUpdateGameViewRequest / 0.5f));
                }
            }
        }
        else if(m_bCompanionTransitionInProgress)
        {
            if(m_bCompanionShow)
            {
                // The transition value moves 8 per second, so a full show or hide takes about
                // 0.125 s. Showing counts up from 0 and hiding counts down from 1.
                m_fCompanionTransitionValue += fDeltaTime * 8.0f;
            }
            else
            {
                m_fCompanionTransitionValue -= fDeltaTime * 8.0f;
            }

            // Game audio fades opposite to the overlay. At value 0.25 the categories play at 75%
            // of the volume saved when the companion opened. The index i - 102 maps categories 102
            // to 104 to slots 0 to 2.
            float fVolume = 1.0f - Mathf.Clamp01(m_fCompanionTransitionValue);

            for(int i=102; i<=104; i++)
            {
                GameUtils.AudioHandler.SetAudioCategoryVolume(i, fVolume * m_hPreCompanionAudioCategoryVolume[i - 102]);
            }

            // The fade ends once the value leaves 0..1, so its last step may overshoot; the value
            // is clamped before it is applied below. A show ends by marking the companion active,
            // pausing game audio and freezing the view as the active branch does. A hide only
            // clears the in-progress flag.
            if(m_fCompanionTransitionValue < 0.0f || m_fCompanionTransitionValue > 1.0f)
            {
                if(m_bCompanionShow)
                {
                    m_bCompanionActive = true;

                    for(int i=102; i<=104; i++)
                    {
                        GameUtils.AudioHandler.PauseAudioCategory(i);
                    }

                    m_hGameCamera.clearFlags = CameraClearFlags.Nothing;
                    m_hGameWorld.hTransform.Translate(0.0f, 0.0f, GAMECAMERA_DISABLE_OFFSET_Z);
                    m_hPortalWorld.hTransform.Translate(0.0f, 0.0f, GAMECAMERA_DISABLE_OFFSET_Z);
                }

                m_bCompanionTransitionInProgress = false;
                m_fCompanionTransitionValue = Mathf.Clamp01(m_fCompanionTransitionValue);
            }

            // The overlay and the episode handler receive the same progress every fade frame,
            // including the final clamped value.
            ApplyCompanionTransition(m_fCompanionTransitionValue);
            EpisodeHandler.OnCompanionTransition(m_fCompanionTransitionValue);

            // In the state range from Play through CellarClimb, path markers fade out quickly
            // (rate 24 per second) during the fade. Path UI is processed with a zero time step.
            if(m_nCurrentState >= GAMESTATE_Play && m_nCurrentState <= GAMESTATE_CellarClimb)
            {
                m_fGlobalPathColorScaler = Mathf.Lerp(m_fGlobalPathColorScaler, 0.0f, Mathf.Clamp01(fDeltaTime * 24.0f));
                ProcessPathUI(0.0f);
            }

            // World disturbance keeps running during the fade, with its two flags passed as false.
            ProcessGameWorldDisturbance(fDeltaTime, false, false);
        }
        else if (m_nCurrentState > GAMESTATE_LoadComplete && m_hCompanion.IsActiveMenuPending())
        {
            //enter companion mode
            m_bCompanionShow = true;
            // Opening requires loading to be complete. The show fade starts on the next frame.
            // Motion, look-around and key history are zeroed here so that walking does not resume
            // with stale speed or held keys when the companion closes.
            m_bCompanionTransitionInProgress = true;
            m_hNoise.Reset();

            m_fScrollVelocityX          = 0;
            m_fCurrentWalkingSpeed      = 0;
            m_fWalkingRotateDuration    = 0;
            m_fGameViewLookAroundScaler = 0;
            m_fHorizontalKeyInputDuration = 0;

            m_fTimeSinceHorizontalKeyInput = 0;

            // Hands the current scroll offset to the active room before the player's scroll stops
            // updating.
            if(m_nActiveRoomIndex != -1) m_hRoomArray[m_nActiveRoomIndex].SetScrollOffsetX(m_fCurrentScrollOffsetX);

            // Clearing the touch and key history means that the first touch or key after the
            // companion closes counts as a fresh press.
            m_bLastFrameTouchInProgress = false;

            m_nCurrentKeyInput = m_nLastFrameKeyInput = 0;

            PlayGameAudio(SFX_COMPANION_SHOW, false);

            for(int i=102; i<=104; i++)
            {
                // Volumes are captured before the fade touches them. Both fade directions scale
                // from these values, so they must be saved on this frame.
                m_hPreCompanionAudioCategoryVolume[i - 102] = GameUtils.AudioHandler.GetAudioCategoryVolume(i);
            }
        }


        // Everything below is suspended while the companion is shown or fading, including state
        // time, total game time and pending state changes.
        if(m_bCompanionActive || m_bCompanionTransitionInProgress)
        {
            return;
        }

        m_fStateTime += fDeltaTime;
        m_fTotalGameTime += fDeltaTime;

        //check for pending state change
        if(m_nCurrentState != m_nRequestedState)
        {
            // A differing requested state is entered here, before the switch, so this frame
            // already runs the new state's case.
            GotoState(m_nRequestedState);
        }

        // no updates while initializing
        if(m_nCurrentState < GAMESTATE_Load)
        {
            // States before Load do nothing beyond the timers above.
            return;
        }

        // A short alias for the frame's delta time, used by every state below.
        float s = fDeltaTime;

        // Cleared every frame. Play sets it again only on the frame a touch starts interactable
        // mode, so it is true for exactly that one update.
        m_bFirstFrameOfInteractableMode = false;

        if (m_nCurrentState > GAMESTATE_Intro)
        {
            // After the intro, this counts seconds since the last touch ended. Any touch in
            // progress holds it at zero.
            if (GameUtils.InputHandler.IsTouchInProgress())
            {
                m_fTimeSinceTouchRelease = 0.0f;
            }
            else
            {
                m_fTimeSinceTouchRelease += s;
            }
        }

        switch (m_nCurrentState)
        {
            //--------------------------------------------------
            case GAMESTATE_Load:
                {
                    //setup profile specific vars for current episode
                    EpisodeHandler.LoadState();

                    // The episode stored in the profile picks which load state to set up.
                    int nEpisodeIndex = EpisodeHandler.GetCurrentEpisode();


                    // Episode indices map to load states as follows: 0 to 3 map to the same
                    // number, 4 to 6 share 4, 7 and 8 share 5, and 9 uses 6. Any other index calls
                    // no SetLoadState but still moves on to LoadComplete.
                    switch (nEpisodeIndex)
                    {
                        case 0:
                            {
                                SetLoadState(0);
                                break;
                            }

                        case 1:
                            {
                                SetLoadState(1);
                                break;
                            }

                        case 2:
                            {
                                SetLoadState(2);
                                break;
                            }

                        case 3:
                            {
                                SetLoadState(3);
                                break;
                            }

                        case 4:
                        case 5:
                        case 6:
                            {
                                SetLoadState(4);
                                break;
                            }

                        case 7:
                        case 8:
                            {
                                SetLoadState(5);
                                break;
                            }

                        case 9:
                            {
                                SetLoadState(6);
                                break;
                            }
                    }

                    // Load lasts a single update; LoadComplete follows at once.
                    RequestState(GAMESTATE_LoadComplete);
                    break;
                }
            //--------------------------------------------------
            case GAMESTATE_LoadComplete:
                {
                    // The loading overlay's alpha falls as 1 − stateTime × 2, reaching 0 at 0.5 s;
                    // at 0.3 s it is 0.4. From 0.6 s the renderer is switched off and the first
                    // state of the episode is chosen.
                    if (m_fStateTime < 0.6f)
                    {
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLoading, 1.0f - Mathf.Clamp01(m_fStateTime * 2.0f));
                    }
                    else
                    {
                        m_hLoading.hRenderer.enabled = false;


                        // Episodes with their own opening state go straight to it. All others, and
                        // the future episode without saved flags, start with the Intro fade.
                        switch (EpisodeHandler.GetCurrentEpisode())
                        {
                            case SGEpisodeHandler.EPISODE_01_INTRO:
                                RequestState(GAMESTATE_Prologue);
                                break;
                            case SGEpisodeHandler.EPISODE_03_YEARWALK:
                                RequestState(GAMESTATE_YearWalk);
                                break;
                            case SGEpisodeHandler.EPISODE_08_PORTAL:
                                RequestState(GAMESTATE_Finale);
                                break;
                            case SGEpisodeHandler.EPISODE_09_FUTURE:
                                // The future episode only goes to the credits state when its
                                // saved flags are non-zero (credits reached, which is where its
                                // OnEpisodeBegin resumes); otherwise it falls back to the intro.
                                if (CoreLogic.GameProfile.GetParam(SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_09) != 0)
                                    RequestState(GAMESTATE_Credits);
                                else
                                    RequestState(GAMESTATE_Intro);
                                break;
                            case SGEpisodeHandler.EPISODE_10_BOX:
                                RequestState(GAMESTATE_Box);
                                break;
                            default:
                                RequestState(GAMESTATE_Intro);
                                break;
                        }
                    }
                    break;
                }
            //--------------------------------------------------
            case GAMESTATE_Intro:
                {
                    // During the intro nothing scrolls, so the environment, room, episode and
                    // effect handlers are all given a scroll delta of zero.
                    ProcessAudioAmbience(s);
                    ProcessGameWorldDisturbance(s);


                    EnviroHandler.Update(s, m_fCurrentScrollOffsetX, 0.0f);

                    if (m_nActiveRoomIndex != -1)
                    {
                        m_hRoomArray[m_nActiveRoomIndex].Update(s, m_fCurrentScrollOffsetX, 0.0f);
                    }

                    EpisodeHandler.Update(s, m_fCurrentScrollOffsetX, 0.0f);
                    EffectHandler.Update(s, 0.0f);


                    switch (m_nActiveRoomIndex)
                    {
                        case 26: //yelllow field
                            {
                                // With the white blind fade, the first 4 s run ApplyBlindFade.
                                // From 4 s to 10 s the upper and lower blinds open while flicker
                                // and the three audio categories rise together. Play begins after
                                // 10.2 s, just after the ramp ends.
                                if (m_bWhiteBlindFadeDuringIntro)
                                {
                                    if (m_fStateTime > 4.0f)
                                    {
                                        float lerpVal = GameUtils.GetSmoothInterpolator((m_fStateTime - 4.0f) / 6.0f);
                                        // The blind offset is (1 − lerp) × half the game view
                                        // height. Lerp 0 keeps each blind covering its half of the
                                        // view; lerp 1 brings both to 0, fully open.
                                        float blindOffset = (1.0f - lerpVal) * DeviceSpecific.GAMEVIEW_HEIGHT * 0.5f;
                                        ApplyUpperBlindOffset(blindOffset);
                                        ApplyLowerBlindOffset(blindOffset);
                                        SetDisturbanceFlickerScaler(lerpVal);

                                        float val = lerpVal;
                                        // Sound effects, background and top layer all follow the
                                        // same curve as the blinds.
                                        GameUtils.AudioHandler.SetAudioCategoryVolume(104, val);    //sfx
                                        GameUtils.AudioHandler.SetAudioCategoryVolume(102, val);    //bgnd
                                        GameUtils.AudioHandler.SetAudioCategoryVolume(103, val);    //toplayer
                                    }
                                    else
                                    {
                                        ApplyBlindFade(GameUtils.GetSmoothInterpolator(m_fStateTime / 4.0f));
                                    }

                                    if (m_fStateTime > 10.2f)
                                    {
                                        // The switch to Play happens here, inside this frame's
                                        // Intro case, without going through a request.
                                        GotoState(GAMESTATE_Play);
                                    }
                                }
                                else
                                {
                                    // Without the white blind, the blinds and audio open over 6 s
                                    // from the start of the state, and Play follows at 6.2 s.
                                    float lerpVal = GameUtils.GetSmoothInterpolator(m_fStateTime / 6.0f);
                                    float blindOffset = (1.0f - lerpVal) * DeviceSpecific.GAMEVIEW_HEIGHT * 0.5f;
                                    ApplyUpperBlindOffset(blindOffset);
                                    ApplyLowerBlindOffset(blindOffset);
                                    SetDisturbanceFlickerScaler(lerpVal);

                                    float val = lerpVal;
                                    GameUtils.AudioHandler.SetAudioCategoryVolume(104, val);    //sfx
                                    GameUtils.AudioHandler.SetAudioCategoryVolume(102, val);    //bgnd
                                    GameUtils.AudioHandler.SetAudioCategoryVolume(103, val);    //toplayer

                                    if (m_fStateTime > 6.2f)
                                    {
                                        GotoState(GAMESTATE_Play);
                                    }
                                }
                                break;
                            }
                        default:
                            {
                                // Every other room fades in the game view, vignette, colour
                                // correction, flicker and the three audio categories together over
                                // 3 s, then switches to Play.
                                float fLerpVal = GameUtils.GetSmoothInterpolator(m_fStateTime / 3.0f);
                                ApplyGameViewFade(fLerpVal);
                                ApplyVignetteFade(fLerpVal);
                                ApplyColorCorrectionFade(fLerpVal);
                                SetDisturbanceFlickerScaler(fLerpVal);

                                float val = GameUtils.GetSmoothInterpolator(m_fStateTime / 3.0f);
                                GameUtils.AudioHandler.SetAudioCategoryVolume(104, val);    //sfx
                                GameUtils.AudioHandler.SetAudioCategoryVolume(102, val);    //bgnd
                                GameUtils.AudioHandler.SetAudioCategoryVolume(103, val);    //toplayer

                                if (m_fStateTime > 3.0f)
                                {
                                    GotoState(GAMESTATE_Play);
                                }

                                break;
                            }
                    }

                    break;
                }
            //--------------------------------------------------
            case GAMESTATE_Play:
                {
                    float fGestureAngle = GetInputGestureAngle();


                    // While m_fVerticalScrollBlockTimer is positive, it blocks path transitions
                    // (bVertScroll needs it below 0) and fades path markers out at rate 8. Once it
                    // is negative, the markers fade back in at rate 2.
                    m_fVerticalScrollBlockTimer -= s;

                    if (m_fVerticalScrollBlockTimer < 0.0f)
                    {
                        m_fGlobalPathColorScaler = Mathf.Lerp(m_fGlobalPathColorScaler, 1.0f, Mathf.Clamp01(s * 2.0f));
                    }
                    else
                    {
                        m_fGlobalPathColorScaler = Mathf.Lerp(m_fGlobalPathColorScaler, 0.0f, Mathf.Clamp01(s * 8.0f));
                    }

                    ProcessGameWorldDisturbance(s);



                    bool bVertScroll = false;
                    bool bHoriScroll = false;
                    bool bWalking = false;


                    // Key flags are rebuilt each frame. When both keys of a pair are held, only
                    // the one already held last frame is kept, so pressing the opposite key does
                    // not cancel the move in progress. If neither was held last frame, neither
                    // flag is set.
                    m_nCurrentKeyInput = 0;

                    bool bGoBack = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow);
                    bool bGoForward = Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow);
                    bool bGoLeft = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow);
                    bool bGoRight = Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow);


                    if (bGoBack)
                    {
                        if (!bGoForward || (m_nLastFrameKeyInput & K_BACK) != 0)
                        {
                            m_nCurrentKeyInput |= K_BACK;


                            // A path transition also needs some key held on the previous frame
                            // (m_nLastFrameKeyInput non-zero), so the very first frame of a press
                            // never starts one.
                            bVertScroll = m_nLastFrameKeyInput != 0 && m_fVerticalScrollBlockTimer < 0.0f;
                        }
                    }

                    if (bGoForward)
                    {
                        if (!bGoBack || (m_nLastFrameKeyInput & K_FORWARD) != 0)
                        {
                            m_nCurrentKeyInput |= K_FORWARD;

                            bVertScroll = m_nLastFrameKeyInput != 0 && m_fVerticalScrollBlockTimer < 0.0f;
                        }
                    }

                    if (bGoLeft)
                    {
                        if (!bGoRight || (m_nLastFrameKeyInput & K_LEFT) != 0)
                        {
                            m_nCurrentKeyInput |= K_LEFT;

                            // Any left or right flag counts as horizontal key scrolling. It drives
                            // walking speed, the idle timer and step sounds below.
                            bHoriScroll = true;
                        }
                    }

                    if (bGoRight)
                    {
                        if (!bGoLeft || (m_nLastFrameKeyInput & K_RIGHT) != 0)
                        {
                            m_nCurrentKeyInput |= K_RIGHT;

                            bHoriScroll = true;
                        }
                    }



                    // With no horizontal key, or during a transition, the hold time resets, the
                    // idle timer grows and walking speed decays toward 0 at rate 16. The idle
                    // timer later lets step sounds continue for 0.25 s after release.
                    if (bHoriScroll == false || m_bTransitionInProgress)
                    {
                        m_fHorizontalKeyInputDuration = 0.0f;

                        m_fTimeSinceHorizontalKeyInput += s;

                        m_fCurrentWalkingSpeed = Mathf.Lerp(m_fCurrentWalkingSpeed, 0, Mathf.Clamp01(s * 16.0f));
                    }
                    else
                    {
                        m_fTimeSinceHorizontalKeyInput = 0.0f;

                        m_fHorizontalKeyInputDuration += s;
                    }

                    //horizontal 
                    if(GameUtils.InputHandler.IsTouchInProgress() || m_nCurrentKeyInput != 0)
                    {
                        if(GameUtils.InputHandler.IsTouchInProgress())
                        {
                            float nTouchX = GameUtils.InputHandler.GetNormalizedTouchPositionX();
                            float nTouchY = GameUtils.InputHandler.GetNormalizedTouchPositionY();



                            // Touch x from 0 to 1 maps to scene units from −halfwidth to
                            // +halfwidth, so 0.75 lands a quarter of the scene width right of
                            // centre. Subtracting the room scroll offset converts it to room world
                            // space, while m_vRelativeInputWorldPos keeps the screen-relative
                            // value.
                            m_vInputWorldPos.x = m_vRelativeInputWorldPos.x = nTouchX * DeviceSpecific.GAMESCENE_WIDTH - DeviceSpecific.GAMESCENE_HALFWIDTH;
                            m_vInputWorldPos.x -= GetRoomScrollOffsetX(m_nActiveRoomIndex);

                            m_vInputWorldPos.y = m_vRelativeInputWorldPos.y = nTouchY * DeviceSpecific.GAMESCENE_HEIGHT - DeviceSpecific.GAMESCENE_HALFHEIGHT;

                            // Interactable mode starts only on the first frame of a touch that
                            // lands on something interactable. A touch that started elsewhere and
                            // is dragged onto it never enters the mode.
                            if(!m_bLastFrameTouchInProgress && EpisodeHandler.IsWorldPosInteractable(ref m_vInputWorldPos))
                            {
                                m_bInteractableMode = true;
                                m_bFirstFrameOfInteractableMode = true;
                            }
                        }
                        else
                        {
                            // Key input without a touch leaves interactable mode.
                            m_bInteractableMode = false;
                        }


                        // Interaction or a pending episode change cancels all movement this frame
                        // and resets step spacing to its base value. Neither a scroll nor a path
                        // transition can start.
                        if(m_bInteractableMode || EpisodeHandler.IsEpisodeChangePending())
                        {
                            bVertScroll = false;
                            bHoriScroll = false;

                            m_fScrollVelocityX = 0.0f;
                            m_fCurrentWalkingSpeed = 0.0f;

                            m_fHorizontalKeyInputDuration = 0.0f;

                            m_fScrollSinceLastStepSound = BASE_SCROLL_BETWEEN_STEPSOUNDS;
                        }


                        //path transition request start
                        if(!m_bAutoAdjustInProgress && !m_bTransitionInProgress && bVertScroll)
                        {
                            // Needs no adjust or transition already running. The direction stays
                            // −1 unless exactly one of back and forward is flagged.
                            // GetAccessiblePathIndex then looks for a path in that direction at
                            // the current scroll offset; a result of −1 starts nothing.
                            int nDirection = -1;

                            if((m_nCurrentKeyInput & K_BACK) != 0 && (m_nCurrentKeyInput & K_FORWARD) == 0)
                            {
                                nDirection = PATHTYPE_BACK; 
                            }

                            if((m_nCurrentKeyInput & K_FORWARD) != 0 && (m_nCurrentKeyInput & K_BACK) == 0)
                            {
                                nDirection = PATHTYPE_FRONT; 
                            }

                            m_nPathInTransition = GetAccessiblePathIndex(nDirection, m_fCurrentScrollOffsetX);

                            //if path is valid we can proceed
                            if(m_nPathInTransition != -1)
                            {
                                // Both flags are set. The auto-adjust step below slides the scroll
                                // onto the path, and the transition stays in progress until that
                                // adjust completes.
                                m_bTransitionInProgress = true;
                                m_bAutoAdjustInProgress = true;

                                m_fCurrentAdjustMinValue        = 0;

                                m_fTimeSinceTransitionStart     = 0.0f;

                                m_fTransitionStartScrollOffset  = m_fCurrentScrollOffsetX;
                                m_fTransitionStartWalkingHeight = m_fCurrentWalkingHeight;

                                // The destination is the other end of the chosen path. Its room is
                                // the one being entered, and the environment, the current room and
                                // that room all receive OnTransitionBegin with the starting path.
                                m_nDestPathInTransition         = m_hPathArray[m_nPathInTransition].GetDestPath().GetPathIndex();

                                EnviroHandler.OnTransitionBegin(m_hPathArray[m_nPathInTransition]);
                                m_hRoomArray[m_nActiveRoomIndex].OnTransitionBegin(m_hPathArray[m_nPathInTransition]);
                                m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].OnTransitionBegin(m_hPathArray[m_nPathInTransition]);

                                // Progress is saved when the transition starts and again when it
                                // completes.
                                SaveProgress();

                                // A transition with room 25 at either end is handed to the cellar
                                // climb state. The last-frame input and offset are stored now
                                // because the return skips the end-of-frame bookkeeping and the
                                // fog update. The transition fields set above stay live for that
                                // state.
                                if (m_hPathArray[m_nDestPathInTransition].GetRoomIndex() == 25 || m_nActiveRoomIndex == 25)
                                {
                                    m_nLastFrameKeyInput = m_nCurrentKeyInput;
                                    m_fLastFrameScrollOffsetX = m_fCurrentScrollOffsetX;
                                    RequestState(GAMESTATE_CellarClimb, false);
                                    return;
                                }
                                else
                                {
                                    // Ordinary transitions play their sound at once. The cellar
                                    // case returns before reaching this.
                                    PlayGameAudio(SFX_PATH_TRANSITION, false);
                                }
                            }

                            //path transition request end
                        }



                        //scroll start
                        if(bHoriScroll && !m_bForceNoScroll && !m_bTransitionInProgress)
                        {
                            float fDeltaVelocity = 0.0f;

                            if((m_nCurrentKeyInput & K_LEFT) != 0)
                            {
                                // A fresh press of left restarts the turn timer, which tilts the
                                // walker toward −1 for the first 0.5 s of the hold.
                                if(((m_nCurrentKeyInput & K_LEFT) != 0 && (m_nLastFrameKeyInput & K_LEFT) == 0))
                                {
                                    m_fWalkingRotateDuration = 0.0f;
                                }

                                // Suppose the scroll already moves the other way faster than 128,
                                // or sits in the right rubber band still moving outward. Pressing
                                // left then snaps speed to 2048 and hold time to a full 0.2 s so
                                // the direction reverses at once, and flags bWalking for the step
                                // sounds.
                                if(m_fScrollVelocityX < -128 || (m_fCurrentScrollOffsetX < m_fCurrentRightRubberBandBegin && m_fScrollVelocityX < -0.5f))
                                {
                                    bWalking = true;

                                    m_fHorizontalKeyInputDuration = 0.2f;
                                    m_fCurrentWalkingSpeed = 2048.0f;


                                    if(m_fCurrentScrollOffsetX < m_fCurrentRightRubberBandBegin && m_fScrollVelocityX < -0.5f)
                                    {
                                        // Inside the band, the outward velocity is dropped
                                        // entirely instead of being worked against.
                                        m_fScrollVelocityX = 0.0f;
                                    }
                                }

                                m_fWalkingRotateDuration += s;

                                if(m_fWalkingRotateDuration < 0.5f)
                                {
                                    m_fWalkingRotationValue = Mathf.Lerp(m_fWalkingRotationValue, -1.0f, Mathf.Clamp01(s * 4.0f));
                                }

                                // Speed rises with how long the key has been held, reaching
                                // MAX_WALKINGSPEED once the duration hits
                                // 0.2. The lerp at 16 × dt smooths the
                                // change.
                                m_fCurrentWalkingSpeed = Mathf.Lerp(m_fCurrentWalkingSpeed, Mathf.Clamp01(m_fHorizontalKeyInputDuration / 0.2f) * (MAX_WALKINGSPEED), Mathf.Clamp01(s * 16.0f));
                            }

                            if((m_nCurrentKeyInput & K_RIGHT) != 0)
                            {
                                if(((m_nCurrentKeyInput & K_RIGHT) != 0 && (m_nLastFrameKeyInput & K_RIGHT) == 0))
                                {
                                    m_fWalkingRotateDuration = 0.0f;
                                }

                                // Right mirrors left with the signs reversed. The reverse snap is
                                // −2048, the tilt target is 1, and the full speed target is −8192.
                                if(m_fScrollVelocityX > 128.0f || (m_fCurrentScrollOffsetX > m_fCurrentLeftRubberBandBegin && m_fScrollVelocityX > 0.5f))
                                {
                                    bWalking = true;

                                    m_fHorizontalKeyInputDuration = 0.2f;
                                    m_fCurrentWalkingSpeed = -2048.0f;


                                    if(m_fCurrentScrollOffsetX > m_fCurrentLeftRubberBandBegin && m_fScrollVelocityX > 0.5f)
                                    {
                                        m_fScrollVelocityX = 0.0f;
                                    }
                                }

                                m_fWalkingRotateDuration += s;

                                if(m_fWalkingRotateDuration < 0.5f)
                                {
                                    m_fWalkingRotationValue = Mathf.Lerp(m_fWalkingRotationValue, 1.0f, Mathf.Clamp01(s * 4.0f));
                                }

                                // Example: after 0.1 s held the target is 0.5 × −8192 = −4096, and
                                // at 60 fps each frame closes about 27% of the remaining gap.
                                m_fCurrentWalkingSpeed = Mathf.Lerp(m_fCurrentWalkingSpeed, Mathf.Clamp01(m_fHorizontalKeyInputDuration / 0.2f) * (-8192.0f), Mathf.Clamp01(s * 16.0f));
                            }

                            // Walking speed acts as acceleration: velocity changes by speed × dt
                            // each frame.
                            fDeltaVelocity = m_fCurrentWalkingSpeed*s;

                            float fScalar = m_fWalkingSpeedScaler;

                            // Room 20 reverses the direction the keys push the scroll and doubles
                            // the allowed velocity range.
                            if(m_nActiveRoomIndex == 20)
                            {
                                fDeltaVelocity *= -1;
                                fScalar = fScalar*2;
                            }

                            if(m_bTransitionInProgress)
                            {
                                fDeltaVelocity = 0.0f;
                            }

                            m_fScrollVelocityX += fDeltaVelocity;
                            // Velocity is limited to −512 × scaler on one side and
                            // MAX_SCROLL_VELOCITY × scaler on the other.
                            m_fScrollVelocityX = Mathf.Clamp(m_fScrollVelocityX, -512.0f*fScalar, MAX_SCROLL_VELOCITY*fScalar);


                            float fInterpolator = 1.0f;

                            // This is the rubber band. Past the left band's start with velocity
                            // still outward, motion is scaled by 1 − distance /
                            // SCROLL_RUBBERBAND_LENGTH; halfway into the band it runs at half
                            // speed, and at full length it stops. The right band works the same on
                            // the low side. Moving back inward is never slowed.
                            if(m_fCurrentScrollOffsetX > m_fCurrentLeftRubberBandBegin && m_fScrollVelocityX > 0.5f)
                            {
                                fInterpolator = 1.0f - Mathf.Clamp01(Mathf.Abs(m_fCurrentScrollOffsetX - m_fCurrentLeftRubberBandBegin) / SCROLL_RUBBERBAND_LENGTH);
                            }
                            else if(m_fCurrentScrollOffsetX < m_fCurrentRightRubberBandBegin && m_fScrollVelocityX < -0.5f)
                            {
                                fInterpolator = 1.0f - Mathf.Clamp01(Mathf.Abs(m_fCurrentScrollOffsetX - m_fCurrentRightRubberBandBegin) / SCROLL_RUBBERBAND_LENGTH);
                            }


                            m_fCurrentScrollOffsetX += m_fScrollVelocityX * fInterpolator * s;
                            // The offset is then hard-limited to the band ends. The right end is
                            // the lower bound and the left end the upper bound.
                            m_fCurrentScrollOffsetX = Mathf.Clamp(m_fCurrentScrollOffsetX, m_fCurrentRightRubberBandEnd, m_fCurrentLeftRubberBandEnd);
                        }
                    }
                    else
                    {
                        m_bInteractableMode = false;
                    }
                    //scroll end


                    //rubberband scroll start
                    if(!m_bForceNoScroll && !m_bInteractableMode && !bHoriScroll && !m_bTransitionInProgress)
                    {
                        // Runs when no key scroll, interaction or transition drives the offset.
                        // The offset coasts with the same rubber-band slowdown while velocity
                        // decays at rate 3, about 5% per frame at 60 fps.
                        float fInterpolator = 1.0f;

                        if(m_fCurrentScrollOffsetX > m_fCurrentLeftRubberBandBegin && m_fScrollVelocityX > 0.5f)
                        {
                            fInterpolator = 1.0f - Mathf.Clamp01(Mathf.Abs(m_fCurrentScrollOffsetX - m_fCurrentLeftRubberBandBegin) / SCROLL_RUBBERBAND_LENGTH);
                        }
                        else if(m_fCurrentScrollOffsetX < m_fCurrentRightRubberBandBegin && m_fScrollVelocityX < -0.5f)
                        {
                            fInterpolator = 1.0f - Mathf.Clamp01(Mathf.Abs(m_fCurrentScrollOffsetX - m_fCurrentRightRubberBandBegin) / SCROLL_RUBBERBAND_LENGTH);
                        }


                        m_fCurrentScrollOffsetX += m_fScrollVelocityX * fInterpolator * s;
                        m_fCurrentScrollOffsetX = Mathf.Clamp(m_fCurrentScrollOffsetX, m_fCurrentRightRubberBandEnd, m_fCurrentLeftRubberBandEnd);

                        m_fScrollVelocityX = Mathf.Lerp(m_fScrollVelocityX, 0.0f, Mathf.Clamp01(s * 3.0f));
                    }
                    //rubberband scroll end


                    //handle a pending autoadjust / autoadjust start
                    if(m_bAutoAdjustInProgress)
                    {
                        // m_fCurrentTransitionValue rises 1.5 per second, so a transition takes
                        // about 0.67 s. The scroll slides from its start offset to the negated
                        // path x, plus a velocity term that damps to zero, and walking height
                        // settles to 0.
                        m_fTimeSinceTransitionStart += s;

                        m_fCurrentTransitionValue += s * 1.5f;

                        float fDampedScrollVelocity = Mathf.Lerp(m_fScrollVelocityX, 0.0f, Mathf.Clamp01(m_fCurrentTransitionValue));

                        m_fCurrentScrollOffsetX = Mathf.Lerp(m_fTransitionStartScrollOffset, -m_hPathArray[m_nPathInTransition].GetPositionX() + fDampedScrollVelocity * s, Mathf.Clamp01(m_fCurrentTransitionValue));
                        m_fCurrentWalkingHeight = Mathf.Lerp(m_fTransitionStartWalkingHeight, 0.0f, Mathf.Clamp01(m_fCurrentTransitionValue));



                        // Passing 1 marks the transition complete and clears both flags. The block
                        // below still runs once more to apply the final values and switch rooms.
                        if(m_fCurrentTransitionValue > 1)
                        {
                            m_bTransitionComplete = true;

                            m_bTransitionInProgress = false;
                            m_bAutoAdjustInProgress = false;
                        }
                    }
                    //handle a pending autoadjust / autoadjust end






                    //transition start
                    //m_bTransitionComplete can be true because of the above autoadjust update logic
                    //so, transition updates still required for offset
                    if(m_bTransitionInProgress || m_bTransitionComplete)
                    {
                        // Progress is smoothed once, then drives both rooms with complementary
                        // values: as the leaving room goes from 0 to 1, the destination goes from
                        // 1 to 0.
                        float fTransitionInterpolatorFast = GameUtils.GetSmoothInterpolator(m_fCurrentTransitionValue);

                        // A back path moves into the scene, so the current room plays its front
                        // transition and the destination room its back transition.
                        if(m_hPathArray[m_nPathInTransition].GetPathType() == PATHTYPE_BACK)
                        {
                            m_hRoomArray[m_nActiveRoomIndex].UpdateDuringFrontTransition(fTransitionInterpolatorFast, m_hPathArray[m_nPathInTransition]);
                            m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].UpdateDuringBackTransition(1.0f - fTransitionInterpolatorFast, m_hPathArray[m_nDestPathInTransition]);

                            // In rooms 21 and 22 the reverse marker is not switched on here; it is
                            // only placed and faded.
                            if(m_nActiveRoomIndex != 21 && m_nActiveRoomIndex != 22)
                            {
                                m_hPathReverseUI.hRenderer.enabled = true;
                            }

                            m_hPathReverseUI.hTransitionData.vPosition.x = 0;
                            m_hPathReverseUI.hTransitionData.qRotation = Quaternion.identity;

                            // The path marker fades in over the last fifth of progress. Progress
                            // 0.9 gives alpha (0.9 − 0.8) × 5 = 0.5, which is then multiplied by
                            // the global path colour.
                            float fColorInterpolator = Mathf.Clamp01((m_fCurrentTransitionValue - 0.8f) * 5.0f);
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathReverseUI, fColorInterpolator * m_fGlobalPathColorScaler);
                        }
                        else
                        {
                            m_hRoomArray[m_nActiveRoomIndex].UpdateDuringBackTransition(fTransitionInterpolatorFast, m_hPathArray[m_nPathInTransition]);
                            m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].UpdateDuringFrontTransition(1.0f - fTransitionInterpolatorFast, m_hPathArray[m_nDestPathInTransition]);

                            m_hPathForwardUI.hRenderer.enabled = true;

                            m_hPathForwardUI.hTransitionData.vPosition.x = 0;
                            m_hPathForwardUI.hTransitionData.qRotation = Quaternion.identity;

                            float fColorInterpolator = Mathf.Clamp01((m_fCurrentTransitionValue - 0.8f) * 5.0f);
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathForwardUI, fColorInterpolator * m_fGlobalPathColorScaler);
                        }


                        // The environment blends toward the destination room's background with the
                        // same smoothed progress.
                        EnviroHandler.UpdateDuringTransition(fTransitionInterpolatorFast, m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].GetBgndType(), m_nActiveRoomIndex, m_hPathArray[m_nDestPathInTransition].GetRoomIndex());


                        float fVignetteLerp = 0.0f;

                        // The vignette rises over the first half of the transition, then falls
                        // back over the next 0.4 of progress.
                        if(fTransitionInterpolatorFast < 0.5f)
                        {
                            fVignetteLerp = fTransitionInterpolatorFast/0.5f;
                        }
                        else
                        {
                            fVignetteLerp = 1.0f - Mathf.Clamp01((fTransitionInterpolatorFast - 0.5f)/0.4f);
                        }

                        // Example: smoothed progress 0.25 gives lerp 0.5 and parameters 1.0, 0.25
                        // and 0.6. Progress 0.7 gives 1 − 0.2 / 0.4 = 0.5. From 0.9 on, all three
                        // parameters are 0.
                        SetVignetteScriptParams(fVignetteLerp  * 2.0f, fVignetteLerp  * 0.5f, fVignetteLerp * 1.2f);


                        if(m_bTransitionComplete)
                        {
                            // Below zero the player stays. Both rooms are told which one ends
                            // active, and the current room's background is set again. Otherwise
                            // the destination room becomes active and the scroll jumps to the
                            // negated destination path x. The last-frame offset is matched so the
                            // jump does not count as a scroll delta.
                            if(m_fCurrentTransitionValue < 0.0f)
                            {
                                m_hRoomArray[m_nActiveRoomIndex].OnTransitionComplete(false, m_nActiveRoomIndex);
                                m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].OnTransitionComplete(true, m_nActiveRoomIndex);


                                EnviroHandler.SetActiveBgnd(m_hRoomArray[m_nActiveRoomIndex].GetBgndType(), m_nActiveRoomIndex);

                            }
                            else
                            {
                                m_hRoomArray[m_nActiveRoomIndex].OnTransitionComplete(true, m_hPathArray[m_nDestPathInTransition].GetRoomIndex());
                                m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].OnTransitionComplete(false, m_hPathArray[m_nDestPathInTransition].GetRoomIndex());

                                SetActiveRoom(m_hPathArray[m_nDestPathInTransition].GetRoomIndex());

                                m_fCurrentScrollOffsetX = -m_hPathArray[m_nDestPathInTransition].GetPositionX();
                                m_fLastFrameScrollOffsetX = m_fCurrentScrollOffsetX;
                            }


                            // Path indices go back to −1, and all walking, tilt and transition
                            // values are zeroed, so the next frame starts from rest at the new
                            // spot.
                            m_nPathInTransition = -1;
                            m_nDestPathInTransition = -1;
                            m_bTransitionComplete = false;

                            m_fScrollVelocityX = 0.0f;

                            //transition has reposition the walker so move back to the start
                            m_fWalkingCycleValue = 0.0f;
                            m_fCurrentWalkingSpeed = 0.0f;
                            m_fCurrentWalkingHeight = 0.0f;
                            m_fWalkingRotationValue = 0.0f;
                            m_fWalkingRotateDuration = 0.0f;

                            m_fCurrentTransitionValue = 0.0f;
                            m_fTimeSinceTransitionStart = 0.0f;

                            SaveProgress();
                        }
                    }
                    //transition end


                    float fFrameScrollDelta = m_fCurrentScrollOffsetX - m_fLastFrameScrollOffsetX;

                    // The frame's scroll delta is measured against the offset stored at the end of
                    // the previous frame, and every handler below receives it.
                    ProcessPathUI(s);

                    if(!m_bTransitionInProgress)
                    {
                        EnviroHandler.Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);
                    }
                    else
                    {
                        // During a transition the environment's scroll delta is scaled by 1 −
                        // progress, so its response dies out as the move finishes; at 0.6 it
                        // receives 40% of the delta.
                        EnviroHandler.Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta*(1.0f - m_fCurrentTransitionValue));
                    }

                    if (m_nActiveRoomIndex != -1)
                    {
                        m_hRoomArray[m_nActiveRoomIndex].Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);
                    }

                    EpisodeHandler.Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);
                    EffectHandler.Update(s, fFrameScrollDelta);

                    // Rooms 20, 21 and 22 loop. Room 20 wraps by 4096 past
                    // GRAVEYARD_CHURCH_WRAP_OFFSET or −2048; rooms 21 and 22 wrap by 9180 past
                    // RAATREE_WRAP_OFFSET or −4590. The wrap runs after the handlers and before
                    // the last-frame offset is stored, so the jump never shows up as next frame's
                    // delta.
                    switch(m_nActiveRoomIndex)
                    {
                        case 20:
                        {
                            if (m_fCurrentScrollOffsetX > GRAVEYARD_CHURCH_WRAP_OFFSET)
                            {
                                m_fCurrentScrollOffsetX -= 4096.0f;
                            }

                            if (m_fCurrentScrollOffsetX < -2048.0f)
                            {
                                m_fCurrentScrollOffsetX += 4096.0f;
                            }
                            break;
                        }
                        case 21:
                        case 22:
                        {
                            if (m_fCurrentScrollOffsetX > RAATREE_WRAP_OFFSET)
                            {
                                m_fCurrentScrollOffsetX -= 9180.0f;
                            }

                            if (m_fCurrentScrollOffsetX < -4590.0f)
                            {
                                m_fCurrentScrollOffsetX += 9180.0f;
                            }
                            break;
                        }
                    }

                    ProcessAudioAmbience(s);


                    // The tilt eases back to 0 once 0.5 s have passed since the press, or whenever
                    // horizontal key walking is not active.
                    if(m_fWalkingRotateDuration >= 0.5f || m_bForceNoScroll || m_bInteractableMode || !bHoriScroll || m_bTransitionInProgress)
                    {
                        m_fWalkingRotationValue = Mathf.Lerp(m_fWalkingRotationValue, 0.0f, Mathf.Clamp01(s * 2.0f));
                    }

                    bool bPlaySound = false;
                    // The cycle advances by distance divided by stride length. The stride grows
                    // with speed, from BASE_SCROLL_BETWEEN_STEPSOUNDS at rest to twice that at
                    // MAX_SCROLL_VELOCITY, so fast scrolling takes longer strides.
                    float fScrollVelocityScalar = Mathf.Abs(m_fScrollVelocityX) / MAX_SCROLL_VELOCITY;

                    m_fWalkingCycleValue += fFrameScrollDelta / (BASE_SCROLL_BETWEEN_STEPSOUNDS + fScrollVelocityScalar * BASE_SCROLL_BETWEEN_STEPSOUNDS);

                    // Each whole step in either direction picks a new bob height between 4 and 10.
                    // It may also request a step sound, but only while keys scroll or within 0.25
                    // s of releasing them. The loops cover several steps within one frame.
                    while(m_fWalkingCycleValue > 1)
                    {
                        m_fWalkingCycleValue --;

                        m_fWalkingCycleHeight = Random.Range(4.0f, 10.0f);


                        bPlaySound = bHoriScroll || m_fTimeSinceHorizontalKeyInput < 0.25f;
                    }
                    while(m_fWalkingCycleValue < -1)
                    {
                        m_fWalkingCycleValue ++;

                        m_fWalkingCycleHeight = Random.Range(4.0f, 10.0f);


                        bPlaySound = bHoriScroll || m_fTimeSinceHorizontalKeyInput < 0.25f;
                    }

                    // At rest the cycle settles to the nearest of −1, 0 or 1. All three give
                    // height 0, so the walker ends up standing.
                    if(!bHoriScroll && Mathf.Abs(m_fScrollVelocityX) < 10)
                    {
                        if(m_fWalkingCycleValue < -0.5f)
                        {
                            m_fWalkingCycleValue = Mathf.Lerp(m_fWalkingCycleValue, -1.0f, Mathf.Clamp01(s * 4.0f));
                        }
                        else if(m_fWalkingCycleValue > 0.5f)
                        {
                            m_fWalkingCycleValue = Mathf.Lerp(m_fWalkingCycleValue, 1.0f, Mathf.Clamp01(s * 4.0f));
                        }
                        else
                        {
                            m_fWalkingCycleValue = Mathf.Lerp(m_fWalkingCycleValue, 0.0f, Mathf.Clamp01(s * 4.0f));
                        }
                    }

                    if(!m_bTransitionInProgress)
                    {
                        if(Mathf.Abs(m_fWalkingCycleValue) < 0.5f)
                        {
                            // Bob height is a triangle over the cycle: |v| × 2h up to 0.5, then (1
                            // − |v|) × 2h. With h = 8, v = 0.25 or 0.75 gives 4, and v = 0.5 gives
                            // the peak of 8.
                            m_fCurrentWalkingHeight = Mathf.Abs(m_fWalkingCycleValue) * 2.0f * m_fWalkingCycleHeight;
                        }
                        else
                        {
                            m_fCurrentWalkingHeight = Mathf.Abs(0.5f - (Mathf.Abs(m_fWalkingCycleValue) - 0.5f))*2.0f*m_fWalkingCycleHeight;
                        }

                        if(m_nActiveRoomIndex == 24)
                        {
                            // Room 24 uses 40% of the bob height.
                            m_fCurrentWalkingHeight *= 0.4f;
                        }
                    }

                    m_fTimeSinceLastStepSound += s;

                    // Extra step sounds play every 0.25 s on a frame with a reverse snap or during
                    // a transition. They also play every 0.5 s within the first 0.5 s of a key
                    // hold.
                    if((m_fTimeSinceLastStepSound > 0.25f && (bWalking || m_bTransitionInProgress)) || (bHoriScroll && !m_bForceNoScroll && m_fHorizontalKeyInputDuration < 0.5f && m_fTimeSinceLastStepSound > 0.5f))
                    {
                        bPlaySound = true;
                    }




                    if(bPlaySound)
                    {
                        m_fTimeSinceLastStepSound = 0;

                        // Each room's footstep set rotates through six variants. The default set
                        // uses eight running variants above velocity 400, on a reverse snap or
                        // during a transition, and six walking variants otherwise. The walk index
                        // is shared across all sets.
                        switch(m_nActiveRoomIndex)
                        {
                            case 24: //cellar walking sounds
                            {
                                m_nCurrentWalkIndex = (m_nCurrentWalkIndex+1)%6;
                                PlayGameAudio(SFX_CELLAR_WALK_01 + m_nCurrentWalkIndex, false);
                                break;
                            }

                            case 21:
                            case 22: //raawoods trees walking sounds
                            {
                                m_nCurrentWalkIndex = (m_nCurrentWalkIndex+1)%6;
                                PlayGameAudio(SFX_RAAWOODS_WALK_01 + m_nCurrentWalkIndex, false);
                                break;
                            }
                            case 26: //grass walking sounds
                            {
                                m_nCurrentWalkIndex = (m_nCurrentWalkIndex+1)%6;
                                PlayGameAudio(SFX_GRASS_WALK_01 + m_nCurrentWalkIndex, false);
                                break;
                            }
                            default:
                            {
                                if(Mathf.Abs(m_fScrollVelocityX) > 400.0f || bWalking || m_bTransitionInProgress)
                                {
                                    m_nCurrentRunningIndex = (m_nCurrentRunningIndex+1)%8;
                                    PlayGameAudio(SFX_RUNNING_01 + m_nCurrentRunningIndex, false);
                                }
                                else
                                {
                                    m_nCurrentWalkIndex = (m_nCurrentWalkIndex+1)%6;
                                    PlayGameAudio(SFX_WALK_01 + m_nCurrentWalkIndex, false);
                                }
                                break;
                            }
                        }
                    }




                    // The mouse position is clamped to the screen and mapped to −0.5..0.5 of the
                    // screen size around its centre. The vertical value is further limited to half
                    // the game view's normalized height.
                    float nViewOffsetX = (Mathf.Clamp(Input.mousePosition.x, 0.0f, DeviceSpecific.SCREENWIDTH) - DeviceSpecific.SCREENWIDTH/2.0f) / DeviceSpecific.SCREENWIDTH;
                    float nViewOffsetY = (Mathf.Clamp(Input.mousePosition.y, 0.0f, DeviceSpecific.SCREENHEIGHT) - DeviceSpecific.SCREENHEIGHT/2.0f) / DeviceSpecific.SCREENHEIGHT;
                    nViewOffsetY = Mathf.Clamp(nViewOffsetY, DeviceSpecific.GAMEVIEW_HEIGHT_NORMALIZED * -0.5f, DeviceSpecific.GAMEVIEW_HEIGHT_NORMALIZED * 0.5f);



                    // Look-around strength grows 0.2 per second. After it is zeroed on opening the
                    // companion, it takes 5 s to reach full strength.
                    m_fGameViewLookAroundScaler += s*0.2f;
                    m_fGameViewLookAroundScaler = Mathf.Clamp01(m_fGameViewLookAroundScaler);




                    // The view target moves opposite to the mouse. X spans about ±10; y is scaled
                    // by −30 and then clamped to ±10.
                    m_vGameViewTargetPos.x = nViewOffsetX * -20.0f;
                    m_vGameViewTargetPos.y = Mathf.Clamp(nViewOffsetY * -30.0f, -10.0f, 10.0f);



                    // No look-around offset is applied in room 26, in a no-scroll room, or during
                    // a transition into a no-scroll room.
                    if((m_bTransitionInProgress && IsRoomForceNoScroll(GetTransitionDestRoomIndex())) || (m_bForceNoScroll || m_nActiveRoomIndex == 26))
                    {
                        m_vGameViewTargetPos.x = 0.0f;
                        m_vGameViewTargetPos.y = 0.0f;
                    }

                    // Rotation follows 0.4 × the x offset at rate 2. Position moves toward the
                    // target at rate 8, scaled by look-around strength.
                    m_fGameViewRotation = Mathf.Lerp(m_fGameViewRotation, nViewOffsetX * 0.4f, Mathf.Clamp01(s * 2.0f));
                    m_hGameViewInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hGameViewInst.hTransitionData.vPosition.x, m_vGameViewTargetPos.x, Mathf.Clamp01(s * 8.0f) * m_fGameViewLookAroundScaler);
                    m_hGameViewInst.hTransitionData.vPosition.y = Mathf.Lerp(m_hGameViewInst.hTransitionData.vPosition.y, m_vGameViewTargetPos.y, Mathf.Clamp01(s * 8.0f) * m_fGameViewLookAroundScaler);

                    m_hGameViewInst.hTransform.localPosition = m_hGameViewInst.hTransitionData.vPosition;


                    // Input and offset are stored last, so next frame's fresh-press checks and
                    // scroll delta compare against this frame.
                    m_nLastFrameKeyInput = m_nCurrentKeyInput;
                    m_fLastFrameScrollOffsetX = m_fCurrentScrollOffsetX;
                    m_bLastFrameTouchInProgress = GameUtils.InputHandler.IsTouchInProgress();

                    break;
                }

            //--------------------------------------------------
            case GAMESTATE_Cutscene:
                {
                    // In a cutscene the path markers fade out, and both the view target and
                    // rotation return to centre at rate 4 while the view follows at rate 8.
                    m_fGlobalPathColorScaler = Mathf.Lerp(m_fGlobalPathColorScaler, 0.0f, Mathf.Clamp01(s*4.0f));

                    m_fGameViewRotation = Mathf.Lerp(m_fGameViewRotation, 0.0f, Mathf.Clamp01(s * 4.0f));
                    m_vGameViewTargetPos.x = Mathf.Lerp(m_vGameViewTargetPos.x, 0.0f, Mathf.Clamp01(s * 4.0f));
                    m_vGameViewTargetPos.y = Mathf.Lerp(m_vGameViewTargetPos.y, 0.0f, Mathf.Clamp01(s * 4.0f));
                    m_hGameViewInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hGameViewInst.hTransitionData.vPosition.x, m_vGameViewTargetPos.x, Mathf.Clamp01(s * 8.0f));
                    m_hGameViewInst.hTransitionData.vPosition.y = Mathf.Lerp(m_hGameViewInst.hTransitionData.vPosition.y, m_vGameViewTargetPos.y, Mathf.Clamp01(s * 8.0f));

                    m_hGameViewInst.hTransform.localPosition = m_hGameViewInst.hTransitionData.vPosition;


                    // Disturbance pauses while the raa woods tree opening or the graveyard stone
                    // outro plays.
                    if (!EpisodeHandler.IsRaaWoodsTreeOpening() && !EpisodeHandler.IsGraveyardStoneOutro())
                    {
                        ProcessGameWorldDisturbance(s);
                    }


                    if(GameUtils.InputHandler.IsTouchInProgress())
                    {
                        float nTouchX = GameUtils.InputHandler.GetNormalizedTouchPositionX();
                        float nTouchY = GameUtils.InputHandler.GetNormalizedTouchPositionY();

                        // Touch is mapped to room world space the same way as in Play, but it only
                        // updates the input positions here.
                        m_vInputWorldPos.x = m_vRelativeInputWorldPos.x = nTouchX * DeviceSpecific.GAMESCENE_WIDTH - DeviceSpecific.GAMESCENE_HALFWIDTH;
                        m_vInputWorldPos.x -= GetRoomScrollOffsetX(m_nActiveRoomIndex);

                        m_vInputWorldPos.y = m_vRelativeInputWorldPos.y = nTouchY * DeviceSpecific.GAMESCENE_HEIGHT - DeviceSpecific.GAMESCENE_HALFHEIGHT;
                    }

                    // With more than 16 units per second of velocity left, the scroll coasts
                    // first. Drag is rate 6 in the open area and up to three times that deep in a
                    // rubber band, using factor 1 + 2 × depth.
                    if(Mathf.Abs(m_fScrollVelocityX) > 16)
                    {
                        float fInterpolator = 1.0f;

                        m_fCurrentScrollOffsetX += m_fScrollVelocityX * s;

                        if(m_fCurrentScrollOffsetX > m_fCurrentLeftRubberBandBegin)
                        {
                            fInterpolator += Mathf.Clamp01(Mathf.Abs(m_fCurrentScrollOffsetX - m_fCurrentLeftRubberBandBegin) / SCROLL_RUBBERBAND_LENGTH) * 2.0f;
                        }
                        else if(m_fCurrentScrollOffsetX < m_fCurrentRightRubberBandBegin)
                        {
                            fInterpolator += Mathf.Clamp01(Mathf.Abs(m_fCurrentScrollOffsetX - m_fCurrentRightRubberBandBegin) / SCROLL_RUBBERBAND_LENGTH) * 2.0f;
                        }

                        m_fCurrentScrollOffsetX = Mathf.Clamp(m_fCurrentScrollOffsetX, m_fCurrentRightRubberBandEnd, m_fCurrentLeftRubberBandEnd);

                        m_fScrollVelocityX = Mathf.Lerp(m_fScrollVelocityX, 0.0f, Mathf.Clamp01(s * 6.0f * fInterpolator));


                        // The scripted scroll plan is recomputed from the current offset on every
                        // coasting frame. It lasts distance / CUTSCENE_SCROLL_VELOCITY, but never
                        // less than m_fCutsceneScrollMinTime.
                        m_fCutsceneScrollTotalTime = Mathf.Abs(m_fCutsceneTargetScrollOffsetX - m_fCurrentScrollOffsetX) / CUTSCENE_SCROLL_VELOCITY;
                        m_fCutsceneScrollTotalTime = Mathf.Max(m_fCutsceneScrollTotalTime, m_fCutsceneScrollMinTime);
                        m_fCutsceneStartScrollOffsetX = m_fCurrentScrollOffsetX;
                    }
                    else
                    {
                        // After coasting, the offset eases from the recorded start to the target
                        // over the planned time. The +0.01 keeps the divisor above zero when the
                        // plan length is 0; 1 s into a 2 s plan eases at 1 / 2.01.
                        m_fScrollVelocityX = 0.0f;
                        m_fCutsceneScrollCurrentTime += s;

                        if(m_fCutsceneScrollCurrentTime <= m_fCutsceneScrollTotalTime)
                        {
                            float fInterpolator = GameUtils.GetSmoothInterpolator(m_fCutsceneScrollCurrentTime/(m_fCutsceneScrollTotalTime+0.01f));
                            m_fCurrentScrollOffsetX = Mathf.Lerp(m_fCutsceneStartScrollOffsetX, m_fCutsceneTargetScrollOffsetX, fInterpolator);
                        }
                    }

                    float fFrameScrollDelta = m_fCurrentScrollOffsetX - m_fLastFrameScrollOffsetX;

                    ProcessPathUI(s);


                    EnviroHandler.Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);

                    if (m_nActiveRoomIndex != -1)
                    {
                        m_hRoomArray[m_nActiveRoomIndex].Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);
                    }

                    EpisodeHandler.Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);
                    EffectHandler.Update(s, fFrameScrollDelta);


                    ProcessAudioAmbience(s);


                    // Only the scroll offset is stored as last-frame state here. Key and touch
                    // history keep their values from the last Play frame.
                    m_fLastFrameScrollOffsetX = m_fCurrentScrollOffsetX;
                    break;
                }
            //--------------------------------------------------
            case GAMESTATE_CellarClimb:
                {
                    // Set on the frame the climb completes, so that Play is requested after this
                    // frame's bookkeeping.
                    bool bSnapLastFrame = false;

                    m_fGlobalPathColorScaler = Mathf.Lerp(m_fGlobalPathColorScaler, 1.0f, Mathf.Clamp01(s*2.0f));

                    // The shake follows progress from 0.2 to 0.8. Sine over that span × 12π gives
                    // six full oscillations at amplitude 0.3. Outside the span it sits at sin 0 or
                    // sin 12π, both of which are 0.
                    float fShakeValue = Mathf.Clamp01((m_fCurrentTransitionValue-0.2f)/0.6f);
                    float fShakeMultiplier = Mathf.Sin(fShakeValue * Mathf.PI * 12) * 0.3f;
                    ProcessGameWorldDisturbance(s, true, true, true, fShakeMultiplier);





                    // Only back and forward keys count here, with the same rule as Play when both
                    // are held.
                    m_nCurrentKeyInput = 0;

                    bool bGoBack = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow);
                    bool bGoForward = Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow);

                    if(bGoBack)
                    {
                        if(!bGoForward || (m_nLastFrameKeyInput & K_BACK) != 0)
                        {
                            m_nCurrentKeyInput |= K_BACK;
                        }
                    }

                    if(bGoForward)
                    {
                        if(!bGoBack || (m_nLastFrameKeyInput & K_FORWARD) != 0)
                        {
                            m_nCurrentKeyInput |= K_FORWARD;
                        }
                    }

                    if(m_nCurrentKeyInput != 0)
                    {
                        // Which key climbs depends on the path type: on a back path the back key
                        // raises velocity, and on a front path the forward key does; the other key
                        // lowers it. Acceleration is 0.75 per second squared with a cap of ±0.25.
                        // From rest, top speed comes after 1/3 s, and a full climb at top speed
                        // takes 4 s.
                        if((m_nCurrentKeyInput & K_BACK) != 0) 
                        {
                            if (m_hPathArray[m_nPathInTransition].GetPathType() == PATHTYPE_FRONT)
                            {
                                m_fCellarClimbVelocity -= 0.75f*s;
                            }
                            else
                            {
                                m_fCellarClimbVelocity += 0.75f*s;
                            }
                        } 
                        else if((m_nCurrentKeyInput & K_FORWARD) != 0) 
                        {
                            if(m_hPathArray[m_nPathInTransition].GetPathType() == PATHTYPE_FRONT)
                            {
                                m_fCellarClimbVelocity += 0.75f*s;
                            }
                            else
                            {
                                m_fCellarClimbVelocity -= 0.75f*s;
                            }
                        }

                        // The cap keeps manual climbing slow; auto adjust is the only faster way
                        // to move progress.
                        m_fCellarClimbVelocity = Mathf.Clamp(m_fCellarClimbVelocity, -0.25f, 0.25f);


                        //auto adjust start
                        if(!m_bAutoAdjustInProgress)
                        {
                            // Auto adjust takes over only near the ends, outside 0.25..0.75.
                            // Pressing the climbing key below 0.25 targets 0.25 and slides the
                            // scroll onto the path; above 0.75 it targets 1. Pressing the other
                            // key beyond 0.125 pulls back, to 0.75 from above 0.875 and otherwise
                            // to 0. For example, the forward key on a back path targets 0.75 at
                            // 0.9 and does nothing at 0.1.
                            if(m_fCurrentTransitionValue < 0.25f || m_fCurrentTransitionValue > 0.75f)
                            {
                                if(m_hPathArray[m_nPathInTransition].GetPathType() == PATHTYPE_BACK)
                                {
                                    if((m_nCurrentKeyInput & K_BACK) != 0)
                                    {
                                        m_bAutoAdjustInProgress = true;

                                        if(m_fCurrentTransitionValue < 0.25f)
                                        {
                                            m_fCellarClimbVelocity = 0.25f;
                                            m_fCellarClimbAutoAdjustTargetValue = 0.25f;
                                            m_bCellarClimbAdjustScroll = true;
                                            m_fTransitionStartScrollOffset = m_fCurrentScrollOffsetX;
                                        }
                                        else
                                        {
                                            m_fCellarClimbAutoAdjustTargetValue = 1;
                                        }
                                    }
                                    else if(m_fCurrentTransitionValue > 0.125f)
                                    {
                                        m_bAutoAdjustInProgress = true;

                                        m_fCellarClimbAutoAdjustTargetValue = (m_fCurrentTransitionValue > 0.875f)?0.75f:0;
                                    }
                                }
                                else
                                {
                                    if((m_nCurrentKeyInput & K_FORWARD) != 0)
                                    {
                                        m_bAutoAdjustInProgress = true;

                                        if(m_fCurrentTransitionValue < 0.25f)
                                        {
                                            m_fCellarClimbVelocity = 0.25f;
                                            m_fCellarClimbAutoAdjustTargetValue = 0.25f;
                                            m_bCellarClimbAdjustScroll = true;
                                            m_fTransitionStartScrollOffset = m_fCurrentScrollOffsetX;
                                        }
                                        else
                                        {
                                            m_fCellarClimbAutoAdjustTargetValue = 1;
                                        }
                                    }
                                    else if(m_fCurrentTransitionValue > 0.125f)
                                    {
                                        m_bAutoAdjustInProgress = true;

                                        m_fCellarClimbAutoAdjustTargetValue = (m_fCurrentTransitionValue > 0.875f)?0.75f:0;
                                    }
                                }

                                if(m_bAutoAdjustInProgress)
                                {
                                    // The adjust timer restarts from the current progress. The
                                    // start value is captured so the lerp below runs from here to
                                    // the target.
                                    m_fCellarClimbAutoAdjustTimer = 0;
                                    m_fCellarClimbAutoAdjustStartValue = m_fCurrentTransitionValue;
                                }
                            }
                        }
                        //auto adjust end
                    }
                    else if(!m_bAutoAdjustInProgress)
                    {
                        // With no key and no adjust, climb velocity decays at rate 4 and progress
                        // drifts to a stop.
                        m_fCellarClimbVelocity = Mathf.Lerp(m_fCellarClimbVelocity, 0, Mathf.Clamp01(s*4.0f));
                    }




                    float fTransitionValueDelta = 0;

                    if(m_bAutoAdjustInProgress)
                    {
                        // An adjust takes about 0.67 s. For targets near 0 or 1, the timer uses
                        // only the upper half of GetSmoothInterpolator rescaled to 0..1. Other
                        // targets move linearly.
                        m_fCellarClimbAutoAdjustTimer += (s * 1.5f);
                        float fAutoAdjustTimer = Mathf.Clamp01(m_fCellarClimbAutoAdjustTimer);

                        if(m_fCellarClimbAutoAdjustTargetValue < 0.1f || m_fCellarClimbAutoAdjustTargetValue > 0.9f)
                        {
                            fAutoAdjustTimer = Mathf.Clamp01((GameUtils.GetSmoothInterpolator(0.5f + Mathf.Clamp01(m_fCellarClimbAutoAdjustTimer)*0.5f) - 0.5f) * 2.0f);
                        }

                        m_fCurrentTransitionValue = Mathf.Lerp(m_fCellarClimbAutoAdjustStartValue, m_fCellarClimbAutoAdjustTargetValue, fAutoAdjustTimer);

                        if(m_bCellarClimbAdjustScroll)
                        {
                            // Only adjusts started near the bottom with the climbing key also
                            // slide the scroll onto the path.
                            m_fCurrentScrollOffsetX = Mathf.Lerp(m_fTransitionStartScrollOffset, -m_hPathArray[m_nPathInTransition].GetPositionX(), fAutoAdjustTimer);
                        }

                        // When the timer ends, progress within 0.1 of either end completes the
                        // transition. Otherwise manual climbing resumes from the value reached.
                        if(m_fCellarClimbAutoAdjustTimer >= 1)
                        {
                            m_bAutoAdjustInProgress = false;
                            m_bCellarClimbAdjustScroll = false;

                            if(m_fCurrentTransitionValue < 0.1f || m_fCurrentTransitionValue > 0.9f)
                            {
                                m_bTransitionComplete = true;

                                m_bTransitionInProgress = false;
                            }
                        }
                    }
                    else
                    {
                        // The manual step is added to progress in the blocks below, but only while
                        // no adjust or completion is pending.
                        fTransitionValueDelta += m_fCellarClimbVelocity * s;

                    }
                    //cellarclimb logic end




                    if(m_bTransitionInProgress)
                    {
                        if(m_hPathArray[m_nPathInTransition].GetPathType() == PATHTYPE_BACK)
                        {
                            if(!m_bAutoAdjustInProgress && !m_bTransitionComplete) m_fCurrentTransitionValue += fTransitionValueDelta;

                            if(m_fCurrentTransitionValue < 0.8f)
                            {
                                EnviroHandler.ApplySnowFade(0);

                                // Progress from 0 to 0.8 lowers cellar room 24 from 0 to −1450
                                // units; 0.4 gives −725.
                                m_hRoomArray[24].SetRoomOffsetY(Mathf.Clamp01(m_fCurrentTransitionValue/0.8f) * -1450.0f);

                                //transition where we come back down the cellar entrance
                                if(m_hRoomArray[24].GetRoomOffsetY() > -208.0f)
                                {
                                    // Materials 19 and 20 dip and recover. They go from 1 at
                                    // offset 0 to 0 at −208, back to 1 at −416 (−312 gives 0.5),
                                    // then from 1 at −1350 to 0 at −1450 (−1400 gives 0.5).
                                    float fColorValue = 1.0f - m_hRoomArray[24].GetRoomOffsetY()/-208.0f;
                                    SetSceneMaterialColorScaler(19, fColorValue);
                                    SetSceneMaterialColorScaler(20, fColorValue);
                                }
                                else if(m_hRoomArray[24].GetRoomOffsetY() > -416.0f)
                                {
                                    float fColorValue = (m_hRoomArray[24].GetRoomOffsetY() + 208.0f)/-208.0f;
                                    SetSceneMaterialColorScaler(19, fColorValue);
                                    SetSceneMaterialColorScaler(20, fColorValue);
                                }
                                else if(m_hRoomArray[24].GetRoomOffsetY() < -1350.0f)
                                {
                                    float fColorValue = 1.0f - (m_hRoomArray[24].GetRoomOffsetY() + 1350.0f)/-100.0f;
                                    SetSceneMaterialColorScaler(19, fColorValue);
                                    SetSceneMaterialColorScaler(20, fColorValue);
                                }
                                else
                                {
                                    SetSceneMaterialColorScaler(19, 1);
                                    SetSceneMaterialColorScaler(20, 1);
                                }
                            }
                            else
                            {
                                // Past 0.8 the room holds at −1450, and materials 0, 1, 20 and 8
                                // fade in over the last 0.2; 0.9 gives 0.5.
                                m_hRoomArray[24].SetRoomOffsetY(-1450.0f);

                                float fColorValue = Mathf.Clamp01((m_fCurrentTransitionValue - 0.8f)/0.2f);
                                SetSceneMaterialColorScaler(0, fColorValue);
                                SetSceneMaterialColorScaler(1, fColorValue);
                                SetSceneMaterialColorScaler(20, fColorValue);
                                SetSceneMaterialColorScaler(8, fColorValue);
                            }
                        }
                        else
                        {
                            if(!m_bAutoAdjustInProgress && !m_bTransitionComplete) m_fCurrentTransitionValue += fTransitionValueDelta;

                            // A front path uses the same offset bands, running from −1450 at 0.2
                            // up to 0 at 1. Below 0.2, materials 0, 1, 20 and 8 fade out instead;
                            // 0.1 gives 0.5.
                            if(m_fCurrentTransitionValue > 0.2f)
                            {
                                EnviroHandler.ApplySnowFade(0);

                                // The forward climb runs the cellar slide in reverse, starting
                                // once progress is past 0.2.
                                m_hRoomArray[24].SetRoomOffsetY(-1450.0f + Mathf.Clamp01((m_fCurrentTransitionValue - 0.2f)/0.8f) * 1450.0f);

                                //transition where we come back down the cellar entrance
                                if(m_hRoomArray[24].GetRoomOffsetY() > -208.0f)
                                {
                                    float fColorValue = 1.0f - m_hRoomArray[24].GetRoomOffsetY()/-208.0f;
                                    SetSceneMaterialColorScaler(19, fColorValue);
                                    SetSceneMaterialColorScaler(20, fColorValue);
                                }
                                else if(m_hRoomArray[24].GetRoomOffsetY() > -416.0f)
                                {
                                    float fColorValue = (m_hRoomArray[24].GetRoomOffsetY() + 208.0f)/-208.0f;
                                    SetSceneMaterialColorScaler(19, fColorValue);
                                    SetSceneMaterialColorScaler(20, fColorValue);
                                }
                                else if(m_hRoomArray[24].GetRoomOffsetY() < -1350.0f)
                                {
                                    float fColorValue = 1.0f - (m_hRoomArray[24].GetRoomOffsetY() + 1350.0f)/-100.0f;
                                    SetSceneMaterialColorScaler(19, fColorValue);
                                    SetSceneMaterialColorScaler(20, fColorValue);
                                }
                                else
                                {
                                    SetSceneMaterialColorScaler(19, 1);
                                    SetSceneMaterialColorScaler(20, 1);
                                }
                            }
                            else
                            {
                                m_hRoomArray[24].SetRoomOffsetY(-1450.0f);

                                float fColorValue = 1.0f - Mathf.Clamp01(m_fCurrentTransitionValue/0.2f);
                                SetSceneMaterialColorScaler(0, fColorValue);
                                SetSceneMaterialColorScaler(1, fColorValue);
                                SetSceneMaterialColorScaler(20, fColorValue);
                                SetSceneMaterialColorScaler(8, fColorValue);
                            }
                        }
                    }

                    //transition start
                    //m_bTransitionComplete can be true because of the above autoadjust update logic
                    //so, transition updates still required for offset
                    if((m_bTransitionInProgress || m_bTransitionComplete))
                    {
                        // Progress is used linearly here, not smoothed as in Play.
                        float fTransitionInterpolatorFast = Mathf.Clamp01(m_fCurrentTransitionValue);

                        if(m_hPathArray[m_nPathInTransition].GetPathType() == PATHTYPE_BACK)
                        {
                            m_hRoomArray[m_nActiveRoomIndex].UpdateDuringFrontTransition(fTransitionInterpolatorFast, m_hPathArray[m_nPathInTransition]);
                            m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].UpdateDuringBackTransition(1.0f - fTransitionInterpolatorFast, m_hPathArray[m_nDestPathInTransition]);


                            // On a back path, environment, vignette and colour correction blend
                            // over progress 0.7..0.9, and snow fades in over 0.8..1.0. At 0.8 the
                            // blend is 0.5 and the snow still 0.
                            float fEnviroLerp = Mathf.Clamp01((m_fCurrentTransitionValue-0.7f)/0.2f);
                            EnviroHandler.UpdateDuringTransition(fEnviroLerp, m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].GetBgndType(), m_nActiveRoomIndex, m_hPathArray[m_nDestPathInTransition].GetRoomIndex());



                            EnviroHandler.ApplySnowFade(Mathf.Clamp01((m_fCurrentTransitionValue - 0.8f)*5.0f));
                            ApplyVignetteFade(fEnviroLerp);
                            ApplyColorCorrectionFade(fEnviroLerp);





                            m_hPathReverseUI.hRenderer.enabled = true;

                            m_hPathReverseUI.hTransitionData.vPosition.x = 0;
                            m_hPathReverseUI.hTransitionData.qRotation = Quaternion.identity;

                            float fPathFadeIn = Mathf.Clamp01((m_fCurrentTransitionValue - 0.8f) * 5.0f);
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathReverseUI, fPathFadeIn *m_fGlobalPathColorScaler);
                        }
                        else
                        {
                            m_hRoomArray[m_nActiveRoomIndex].UpdateDuringBackTransition(fTransitionInterpolatorFast, m_hPathArray[m_nPathInTransition]);
                            m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].UpdateDuringFrontTransition(1.0f - fTransitionInterpolatorFast, m_hPathArray[m_nDestPathInTransition]);


                            // On a front path the blend runs over 0.1..0.3 and is inverted for
                            // vignette and colour correction. Snow fades out over 0..0.2.
                            float fEnviroLerp = Mathf.Clamp01((m_fCurrentTransitionValue-0.1f)/0.2f);
                            EnviroHandler.UpdateDuringTransition(fEnviroLerp, m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].GetBgndType(), m_nActiveRoomIndex, m_hPathArray[m_nDestPathInTransition].GetRoomIndex());

                            EnviroHandler.ApplySnowFade(1.0f-Mathf.Clamp01(m_fCurrentTransitionValue/0.2f));
                            ApplyVignetteFade(1.0f-fEnviroLerp);
                            ApplyColorCorrectionFade(1.0f-fEnviroLerp);




                            m_hPathForwardUI.hRenderer.enabled = true;

                            m_hPathForwardUI.hTransitionData.vPosition.x = 0;
                            m_hPathForwardUI.hTransitionData.qRotation = Quaternion.identity;

                            float fPathFadeIn = Mathf.Clamp01((m_fCurrentTransitionValue - 0.8f) * 5.0f);
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPathForwardUI, fPathFadeIn * m_fGlobalPathColorScaler);
                        }


                        if(m_bTransitionComplete)
                        {
                            // The threshold here is 0.5. Auto adjust completes only near 0 or 1,
                            // so below half the player stays in the current room, and otherwise
                            // moves to the destination room with the scroll snapped as in Play.
                            if(m_fCurrentTransitionValue < 0.5f)
                            {
                                m_hRoomArray[m_nActiveRoomIndex].OnTransitionComplete(false, m_nActiveRoomIndex);
                                m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].OnTransitionComplete(true, m_nActiveRoomIndex);


                                EnviroHandler.SetActiveBgnd(m_hRoomArray[m_nActiveRoomIndex].GetBgndType(), m_nActiveRoomIndex);

                            }
                            else
                            {
                                m_hRoomArray[m_nActiveRoomIndex].OnTransitionComplete(true, m_hPathArray[m_nDestPathInTransition].GetRoomIndex());
                                m_hRoomArray[m_hPathArray[m_nDestPathInTransition].GetRoomIndex()].OnTransitionComplete(false, m_hPathArray[m_nDestPathInTransition].GetRoomIndex());

                                SetActiveRoom(m_hPathArray[m_nDestPathInTransition].GetRoomIndex());

                                m_fCurrentScrollOffsetX = -m_hPathArray[m_nDestPathInTransition].GetPositionX();
                                m_fLastFrameScrollOffsetX = m_fCurrentScrollOffsetX;
                            }


                            // Ending in room 24 resets colour correction and puts the room back at
                            // vertical offset 0.
                            if (m_nActiveRoomIndex == 24)
                            {
                                SetColorCorrection(0);
                                m_hRoomArray[m_nActiveRoomIndex].SetRoomOffsetY(0.0f);
                            }


                            // Every material scaler the climb changed is restored to 1, whichever
                            // way it ended.
                            SetSceneMaterialColorScaler(0, 1);
                            SetSceneMaterialColorScaler(1, 1);
                            SetSceneMaterialColorScaler(19, 1);
                            SetSceneMaterialColorScaler(20, 1);
                            SetSceneMaterialColorScaler(8, 1);


                            // Clearing the path indices and progress leaves no transition for Play
                            // to pick up.
                            m_nPathInTransition = -1;
                            m_nDestPathInTransition = -1;
                            m_bTransitionComplete = false;

                            m_fCurrentTransitionValue = 0.0f;

                            bSnapLastFrame = true;
                        }
                    }
                    //transition end



                    float fFrameScrollDelta = m_fCurrentScrollOffsetX - m_fLastFrameScrollOffsetX;

                    ProcessPathUI(s);

                    EnviroHandler.Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);

                    if (m_nActiveRoomIndex != -1)
                    {
                        m_hRoomArray[m_nActiveRoomIndex].Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);
                    }

                    EpisodeHandler.Update(s, m_fCurrentScrollOffsetX, fFrameScrollDelta);
                    EffectHandler.Update(s, fFrameScrollDelta);


                    ProcessAudioAmbience(s);




                    // During the climb the view rotation returns to 0, and the view position
                    // follows the last look-around target without the strength scaling.
                    m_fGameViewRotation = Mathf.Lerp(m_fGameViewRotation, 0.0f, Mathf.Clamp01(s * 2.0f));

                    m_hGameViewInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hGameViewInst.hTransitionData.vPosition.x, m_vGameViewTargetPos.x, Mathf.Clamp01(s * 8.0f));
                    m_hGameViewInst.hTransitionData.vPosition.y = Mathf.Lerp(m_hGameViewInst.hTransitionData.vPosition.y, m_vGameViewTargetPos.y, Mathf.Clamp01(s * 8.0f));

                    m_hGameViewInst.hTransform.localPosition = m_hGameViewInst.hTransitionData.vPosition;


                    m_nLastFrameKeyInput = m_nCurrentKeyInput;
                    m_fLastFrameScrollOffsetX = m_fCurrentScrollOffsetX;
                    m_bLastFrameTouchInProgress = GameUtils.InputHandler.IsTouchInProgress();

                    // Play is requested only after the last-frame values are stored, so Play's
                    // first delta compares against this final frame.
                    if(bSnapLastFrame)
                    {
                        RequestState(GAMESTATE_Play, false);
                    }

                    break;
                }
            //--------------------------------------------------
            case GAMESTATE_Prologue:
            case GAMESTATE_YearWalk:
                {
                    ProcessGameWorldDisturbance(s);

                    // Touch is mapped to scene space without subtracting a scroll offset, since
                    // these states update the episode with zero scroll.
                    if(GameUtils.InputHandler.IsTouchInProgress())
                    {
                        float nTouchX = GameUtils.InputHandler.GetNormalizedTouchPositionX();
                        float nTouchY = GameUtils.InputHandler.GetNormalizedTouchPositionY();

                        m_vInputWorldPos.x = m_vRelativeInputWorldPos.x = nTouchX * DeviceSpecific.GAMESCENE_WIDTH - DeviceSpecific.GAMESCENE_HALFWIDTH;
                        m_vInputWorldPos.y = m_vRelativeInputWorldPos.y = nTouchY * DeviceSpecific.GAMESCENE_HEIGHT - DeviceSpecific.GAMESCENE_HALFHEIGHT;
                    }

                    EpisodeHandler.Update(s, 0, 0);
                    break;
                }

            case GAMESTATE_Finale:  //graveyard final
                {
                    // Finale disturbance runs only until the portal opens.
                    if(!EpisodeHandler.IsPortalOpen())
                    {
                        ProcessGameWorldDisturbance(s, false, true);
                    }

                    if(GameUtils.InputHandler.IsTouchInProgress())
                    {
                        float nTouchX = GameUtils.InputHandler.GetNormalizedTouchPositionX();
                        float nTouchY = GameUtils.InputHandler.GetNormalizedTouchPositionY();

                        m_vInputWorldPos.x = m_vRelativeInputWorldPos.x = nTouchX * DeviceSpecific.GAMESCENE_WIDTH - DeviceSpecific.GAMESCENE_HALFWIDTH;
                        m_vInputWorldPos.y = m_vRelativeInputWorldPos.y = nTouchY * DeviceSpecific.GAMESCENE_HEIGHT - DeviceSpecific.GAMESCENE_HALFHEIGHT;
                    }


                    EpisodeHandler.Update(s, 0, 0);
                    EffectHandler.Update(s, 0.0f);


                    break;
                }

            case GAMESTATE_Box:
            case GAMESTATE_Credits:
                {
                    // Box and credits keep disturbance running and pass touches to the episode.
                    // Nothing scrolls in these states.
                    ProcessGameWorldDisturbance(s, true, false);


                    if(GameUtils.InputHandler.IsTouchInProgress())
                    {
                        float nTouchX = GameUtils.InputHandler.GetNormalizedTouchPositionX();
                        float nTouchY = GameUtils.InputHandler.GetNormalizedTouchPositionY();

                        m_vInputWorldPos.x = m_vRelativeInputWorldPos.x = nTouchX * DeviceSpecific.GAMESCENE_WIDTH - DeviceSpecific.GAMESCENE_HALFWIDTH;
                        m_vInputWorldPos.y = m_vRelativeInputWorldPos.y = nTouchY * DeviceSpecific.GAMESCENE_HEIGHT - DeviceSpecific.GAMESCENE_HALFHEIGHT;
                    }


                    EpisodeHandler.Update(s, 0, 0);
                    EffectHandler.Update(s, 0.0f);


                    break;
                }
        }

        if ((m_nCurrentState >= GAMESTATE_Intro && m_nCurrentState <= GAMESTATE_Cutscene) || m_nCurrentState == GAMESTATE_Finale)
        {
            // Fog layers update in every state from Intro through Cutscene, and in Finale.
            SGCustomFogLayer.AllInstanceUpdate(s);
        }
    }
    #endregion
    //------------------------------------------------------------------------------------------------------
}
