/*
 * Drives the future episode as a state machine. GotoState runs the one-time setup for a state, and
 * Update polls each frame for the condition that moves to the next state. The states run from a
 * scroll-triggered intro and cutscene, through the outro transition, achievements and save, to
 * scrolling credits with a logo. They continue through an animated future-message log with random
 * screen disturbance and end at a restart prompt. GotoState reads m_nState before overwriting it,
 * so several entries behave differently depending on the previous state. m_hCurrentTransitionData
 * is shared scratch that each animation call fills and the caller copies onto a transform at once.
 */
using UnityEngine;

//------------------------------------------------------------------------
// SGGameLogic
//
// Handles triggering event logic for the current episode. As well as
// handles the parallax animation at the start of the game.
// Houses instance of all our custom 3d scene's logic
//------------------------------------------------------------------------
public partial class SGGameLogic : MonoBehaviour
{
    // Single future episode logic
    public partial class SGFutureEpisode : SGEpisode
    {
        /// <summary>
        /// Runs the entry actions for nState and then records it. The switch still sees the
        /// previous state in m_nState, and the checks in the EPISODE_CREDITS and FUTUREMESSAGE
        /// entries depend on that. Moving the assignment above the switch would make those checks
        /// compare the new state with itself. Resetting m_fStateTime makes every timed wait in
        /// Update count from entry.
        /// </summary>
        protected override void GotoState(int nState)
        {
            switch (nState)
            {
                case(SGFUTUREEPISODESTATE.INTRO):
                {
                    // Clear summer particles
                    for(int i = 0; i < SGFUTURESCENEARRAYITEMCOUNT.PARTICLELAYER; ++ i)
                    {
                        // A fade value of 1 brings the parallax particle layers fully in. The
                        // EPISODE_CREDITS entry fades them back to 0 before Update stops ticking
                        // them.
                        m_hParticleLayerArray[i].ApplyFade(1.0f);
                    }
                    // Spawn some summerflies
                    for(int i = 0; i < SGFUTURESCENEARRAYITEMCOUNT.SUMMERFLY; ++ i)
                    {
                        // Each fly gets a float x drawn from the full scene width, inclusive at
                        // both ends, so the flies start spread across the screen.
                        m_hSummerFlyArray[i].Spawn(UnityEngine.Random.Range(-DeviceSpecific.GAMESCENE_HALFWIDTH, DeviceSpecific.GAMESCENE_HALFWIDTH));
                    }
                    // Make sure sprite text and future indicator text are visible
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.SPRITE_TEXT],       1.0f);
                    // Only these two parts are forced visible here. The robot, indicator text and
                    // blind parts are faded in later by the OUTRO case in Update through their
                    // triggers.
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.INDICATOR_BG],      1.0f);
                }
                break;
                // Scroll cutscene
                case(SGFUTUREEPISODESTATE.TRANSITION):
                {
                    // Request a smooth scroll cutscene up to 2 seconds, so we can see the future puzzle before continuing
                    GameLogic.RequestCutscene(-4990.0f, 2.0f);
                }
                break;
                // Transition swipe to top of blind logic
                case(SGFUTUREEPISODESTATE.OUTRO):
                {
                    // Selects the outro transition animation. Update's OUTRO case then fades parts
                    // by their triggers and waits for the TRANSITION trigger to finish before
                    // moving to EPISODE_CREDITS.
                    ChangeTransitionAnim(TRANSANIM_OUTRO);
                    // Fade out music
                    GameLogic.StopGameAudio(MUSIC_AMBIENCE_SUMMER, true);
                    // The found stinger plays without looping, while ProcessDynamicSounds spends
                    // OUTRO's first 7 seconds fading the near loop to silence.
                    GameLogic.PlayGameAudio(SFX_FUTURE_FOUND_STINA, false);
                }
                break;
                // Update's OUTRO case enters this state once its TRANSITION trigger finishes. Only
                // arrival from OUTRO fades the scene, switches the game state, sets the credits
                // flag, logs, tries the achievements and saves. From any other state, only the
                // blind, vignette and audio setup below runs.
                case(SGFUTUREEPISODESTATE.EPISODE_CREDITS):
                {
                    // If outro is done, switch to credits
                    if(m_nState == SGFUTUREEPISODESTATE.OUTRO)
                    {
                        // Turn off summer particles
                        for(int i = 0; i < SGFUTURESCENEARRAYITEMCOUNT.PARTICLELAYER; ++ i)
                        {
                            // Particles and flies are faded to 0 here because Update stops ticking
                            // them from EPISODE_CREDITS onward.
                            m_hParticleLayerArray[i].ApplyFade(0.0f);
                        }
                        for(int i = 0; i < SGFUTURESCENEARRAYITEMCOUNT.SUMMERFLY; ++ i)
                        {
                            m_hSummerFlyArray[i].ApplyFade(0.0f);
                        }
                        // Switch episode
                        GameLogic.RequestState(SGGameLogic.GAMESTATE_Credits);

                        // Mark episode as finished
                        m_nPuzzleFlags |= FLAG_SHOW_CREDITS;
                        CoreLogic.GameSession.DumpStateToLog();

                        // 1. Was the memory complete in less than 20 minutes?
                        if(!CoreLogic.GameProfile.IsAchievementCompleted(3) &&
                            CoreLogic.GameSession.GetSessionTimeInSeconds() <= (20.0f * 60.0f))
                        {
                            // Each achievement check is skipped when the profile already reports
                            // that achievement complete. The time test is inclusive: a session of
                            // exactly 1200 seconds (20 × 60) qualifies, while 1201 does not.
                            GameLogic.SaveAndPostAchievement(3);
                        }
                        // 2. Try to submit no map used achievement
                        if(!CoreLogic.GameProfile.IsAchievementCompleted(2) &&
                            CoreLogic.GameSession.GetMapUsedCount() == 0)
                        {
                            // Qualifies only with zero map uses. The four checks are independent,
                            // so one finished run can post several achievements at once.
                            GameLogic.SaveAndPostAchievement(2);
                        }
                        // 3. Try to submit no hint used achievement
                        if(!CoreLogic.GameProfile.IsAchievementCompleted(1) &&
                            CoreLogic.GameSession.GetHintUsedCount() == 0)
                        {
                            GameLogic.SaveAndPostAchievement(1);
                        }
                        // 4. Did you finish without seeing any dolls or runestones?
                        if(!CoreLogic.GameProfile.IsAchievementCompleted(4) &&
                            CoreLogic.GameSession.GetSeenDollCount() == 0 &&
                            CoreLogic.GameSession.GetSeenRunestoneCount() == 0)
                        {
                            // Both seen counts must be zero, so seeing a single doll or a single
                            // runestone rules this achievement out.
                            GameLogic.SaveAndPostAchievement(4);
                        }
                        // Update progress and save game with episode completed boolean flag
                        GameLogic.SaveProgress(true);
                    }

                    // Fade away viewport blinds in case it isnt already
                    GameLogic.ApplyBlindFade(0.0f);
                    // The blind fade and both blind offsets are zeroed, the same three calls the
                    // FUTUREMESSAGE_OUTRO_FADE entry makes, so the viewport is unblinded whichever
                    // path arrives here.
                    GameLogic.ApplyUpperBlindOffset(0.0f);
                    GameLogic.ApplyLowerBlindOffset(0.0f);
                    // Apply vignette fade
                    GameLogic.SetVignette(2);
                    // Fade in credits music
                    GameLogic.PlayGameAudio(MUSIC_CREDITS, false);
                    // The near loop stays stopped from here on, because ProcessDynamicSounds
                    // restarts it only in states below OUTRO.
                    GameLogic.StopGameAudio(SFX_FUTURE_NEAR_STINA, true);
                }
                break;
                // Entry shows every credits line and hides the logo. Turning the logo renderer off
                // is what enables the scrolling block in Update, which runs only while that
                // renderer is off. The zero vertex color keeps the logo dark until its fade-in
                // raises it.
                case(SGFUTUREEPISODESTATE.CREDITS):
                {
                    // Turn on credits
                    for(int i = 0; i < CREDITS_TEXT_COUNT; ++ i)
                    {
                        m_hCreditsTextArray[i].Show();
                    }

                    m_hCreditsLogo.hRenderer.enabled = false;
                    GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsLogo, 0.0f);
                }
                break;
                // When entered from CREDITS after CREDITS_TOTALTIME, this hides the credits, sets
                // the future-message flag and saves. From any other state, the logo is instead
                // switched on at zero color with a fade-in request, which Update plays over one
                // second before the intro animation starts.
                case(SGFUTUREEPISODESTATE.FUTUREMESSAGE):
                {
                    if(m_nState == SGFUTUREEPISODESTATE.CREDITS)
                    {
                        // Hide credits texts
                        for(int i = 0; i < CREDITS_TEXT_COUNT; ++ i)
                        {
                            m_hCreditsTextArray[i].Hide();
                        }
                        // Add done future flag
                        m_nPuzzleFlags |= FLAG_FUTURE_MESSAGE;
                        GameLogic.SaveProgress(true);
                    }
                    else
                    {
                        // This flag makes Update fade the logo in first and then reset
                        // m_fStateTime to 0, so the INTRO animation below still starts from time
                        // zero.
                        m_bCreditsLogoFadeInRequest = true;
                        m_hCreditsLogo.hRenderer.enabled = true;
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsLogo, 0.0f);
                    }
                    GameLogic.HideBlinds();
                    GameLogic.SetVignette(0);
                    GameLogic.SetFutureMessageVisible(true);
                    // The INTRO animation's trigger flags are cleared here, before Update's
                    // FUTUREMESSAGE case starts sampling the animation at m_fStateTime and polling
                    // those triggers.
                    m_hFutureMessageAnimation2DArray[SGFUTURESCENEFUTUREMESSAGE.INTRO].ClearAnimationTriggerFlags();
                    // The background starts at 0.2. The CREDITS_LOGO, FLASH, FLASH_ADD and OUTRO
                    // triggers in Update overwrite this value while each one is active.
                    GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, 0.2f);
                }
                break;
                case(SGFUTUREEPISODESTATE.FUTUREMESSAGE_MESSAGELOG):
                {
                    // Reset to first message
                    m_nActiveMessageIndex = 0;
                    // Intro animation done, kick off log animation
                    m_hFutureMessageDeliveryAnim.ClearAnimationTriggerFlags();
                    // Make sure backdrop is visible
                    GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, 1.0f);
                    // The visible line and its delayed copy both start on the first message, index
                    // 0. Update swaps in each later message as that message's trigger finishes.
                    m_hFutureMessageTextArray[0].SetText(SGLocalization.TEXT[SGLocalization.SGT_FUTUREMESSAGE_01]);
                    m_hFutureMessageTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.SGT_FUTUREMESSAGE_01]);
                    // Fade in futureadmin music
                    GameLogic.PlayGameAudio(MUSIC_FUTUREMESSAGE, true);
                }
                break;
                // Leaving the message log: ProcessFutureMessageDisturbance is called only in
                // MESSAGELOG, so the effects it drives are switched off or reset here by hand.
                case(SGFUTUREEPISODESTATE.FUTUREMESSAGE_OUTRO):
                {
                    // Hide sprite text
                    for(int i = 0; i < SGFUTURESCENEARRAYITEMCOUNT.FUTUREMESSAGE_TEXT; ++ i)
                    {
                        m_hFutureMessageTextArray[i].Hide();
                    }
                    // The garble line and the noise sprite may still be enabled from their last
                    // burst, since only the disturbance routine turns them off again.
                    m_hFutureMessageLine.hRenderer.enabled = false;
                    m_hFutureMessageNoise.hRenderer.enabled = false;
                    // Make sure text and halftone is 100%
                    GameLogic.SetSceneMaterialColorScaler(29, 1.0f);
                    // Kick off outro continue
                    m_hFutureMessageAnimation2DArray[SGFUTURESCENEFUTUREMESSAGE.CONTINUE].ClearAnimationTriggerFlags();
                    // Stop music
                    GameLogic.StopGameAudio(MUSIC_FUTUREMESSAGE, true);
                    GameLogic.PlayGameAudio(SFX_FUTUREMESSAGE_OUTRO, false);
                    // Stop voice
                    for(int i = 0; i < 6; ++ i)
                    {
                        // Stopping all six talk clips matches the index % 6 voice choice in
                        // MESSAGELOG, so whichever clip the last message used is cut off.
                        GameLogic.StopGameAudio(SFX_FUTUREMESSAGE_TALK_01 + i, true);
                    }
                }
                break;
                case(SGFUTUREEPISODESTATE.FUTUREMESSAGE_OUTRO_FADE):
                {
                    // Turn off every blind and transition back into the scene view
                    GameLogic.ApplyBlindFade(0.0f);
                    GameLogic.ApplyUpperBlindOffset(0.0f);
                    GameLogic.ApplyLowerBlindOffset(0.0f);
                    GameLogic.SetFutureMessageVisible(false);
                    // Hiding the future message and showing m_hRestartText sets up the prompt that
                    // Update's OUTRO_FADE case flickers and watches for a touch.
                    m_hRestartText.Show();
                    m_hFutureMessageBG.hRenderer.enabled = false;

                    // Restore future episode box code state
                    GameLogic.EpisodeHandler.SetFutureBoxCodeVisible();

                    // Save game with current state
                    GameLogic.SaveProgress(true);
                }
                break;
            }
            m_nState = nState;
            m_fStateTime = 0.0f;
        }

        // Futuremessage disturbance
        void ProcessFutureMessageDisturbance(float fDeltaTime)
        {
            // Text/Contrast disturbance
            m_fFutureMessageFlickerTimer -= fDeltaTime;
            // Called each frame only from FUTUREMESSAGE_MESSAGELOG. Four independent countdown
            // timers each fire a random effect: contrast and text-alpha flicker every 0.1 s, a
            // garbled log text every 4 to 8 s, a scan line every 1.5 to 3 s, and a noise sprite
            // every 0.1 to 0.3 s. The text, line and noise bursts store the frame they fired on
            // and are hidden again a few frames later.
            if(m_fFutureMessageFlickerTimer < 0.0f)
            {
                m_fFutureMessageFlickerTimer = 0.1f;
                float fNewValue =   0.8f + 
                                    UnityEngine.Random.value * 0.2f;
                // The new target lies in [0.8, 1.0] and is approached by a frame-rate-dependent
                // lerp factor. At a dt of 1/60 the factor is 16/60, about 0.27, so a current 1.0
                // with a target of 0.8 gives about 0.947. Any dt of 0.0625 s or more clamps the
                // factor to 1 and jumps straight to the target.
                m_fFutureMessageFlickerValue = Mathf.Lerp(m_fFutureMessageFlickerValue, fNewValue, Mathf.Clamp01(fDeltaTime * 16.0f));
                // Scaler index 29 is the same one the FUTUREMESSAGE_OUTRO entry resets to 1 once
                // this flicker stops running.
                GameLogic.SetSceneMaterialColorScaler(29, m_fFutureMessageFlickerValue);

                // Text opacity scaler
                for(int i = 0; i < 2; ++ i)
                {
                    // Only the two message lines flicker here, each to its own alpha in [0.1,
                    // 0.7]. Slot 2 is the garble text and gets a separate, fainter alpha below.
                    m_hFutureMessageTextArray[i].SetTextAlphaColor(0.1f + UnityEngine.Random.value * 0.6f);
                }
            }
            // Text garble search - position and log message
            m_fFutureMessageTextTimer -= fDeltaTime;
            if(m_fFutureMessageTextTimer < 0.0f)
            {
                m_nFutureMessageTextFrame = UnityEngine.Time.frameCount;
                // Recording the firing frame lets the check below hide the garble a fixed number
                // of frames later, independent of the 4 to 8 second timer.
                m_fFutureMessageTextTimer = UnityEngine.Random.Range(4.0f, 8.0f);

                // Randomize text line
                if(UnityEngine.Random.value < 0.8f)
                {
                    // First write the current log message so we can have some variety
                    int nIndex = SGLocalization.GetUID(SGLocalization.SGT_FUTUREMESSAGE_01);
                    // The garble shows the message at the same offset from SGT_FUTUREMESSAGE_01's
                    // UID as the active log line, so with m_nActiveMessageIndex 4 it repeats the
                    // fifth message.
                    nIndex += m_nActiveMessageIndex;
                    m_hFutureMessageTextArray[2].SetText(SGLocalization.TEXT[nIndex]);
                }
                else
                {
                    // Lorem ipsum - for random annoyance
                    m_hFutureMessageTextArray[2].SetText(SGLocalization.TEXT[SGLocalization.SGT_FUTUREMESSAGE_11]);
                }
                // Randomize scale
                m_hFutureMessageTextArray[2].SetTextScale(UnityEngine.Random.Range(1.5f, 2.5f));
                // Now randomize rotation/position
                float fModeRotSwitch = UnityEngine.Random.value;
                // One random draw picks the layout. Below 0.2 (20%) the text stands vertical at x
                // -400. Above 0.8 (20%) it takes the opposite rotation at x 400. The middle 60%
                // lies flat at a random x in [-320, 320], with y kept 64 units inside the scene's
                // top and bottom.
                if(fModeRotSwitch < 0.2f)
                {
                    // Rotate 90, move to left third of screen
                    m_hFutureMessageTextArray[2].SetTextRotation(90.0f);
                    m_hFutureMessageTextArray[2].SetPositionX(-400.0f);
                    m_hFutureMessageTextArray[2].SetPositionY(UnityEngine.Random.Range(-128.0f, 128.0f));
                }
                else if(fModeRotSwitch > 0.8f)
                {
                    // Rotate -90, move to right third of screen
                    m_hFutureMessageTextArray[2].SetTextRotation(-90.0f);
                    m_hFutureMessageTextArray[2].SetPositionX(400.0f);
                    m_hFutureMessageTextArray[2].SetPositionY(UnityEngine.Random.Range(-128.0f, 128.0f));
                }
                else
                {
                    // No rotation, move to center
                    m_hFutureMessageTextArray[2].SetTextRotation(0.0f);
                    m_hFutureMessageTextArray[2].SetPositionX(UnityEngine.Random.Range(-320.0f, 320.0f));
                    m_hFutureMessageTextArray[2].SetPositionY(UnityEngine.Random.Range(-DeviceSpecific.GAMESCENE_HALFHEIGHT + 64.0f, DeviceSpecific.GAMESCENE_HALFHEIGHT - 64.0f));
                }
                // Now show text
                m_hFutureMessageTextArray[2].Show();
                // An alpha in [0.05, 0.15] keeps the garble much fainter than the real message
                // lines.
                m_hFutureMessageTextArray[2].SetTextAlphaColor(0.05f + UnityEngine.Random.value * 0.1f);
            }

            // Hide text garble after a few frames
            if(m_nFutureMessageTextFrame < UnityEngine.Time.frameCount - 3)
            {
                // The garble is hidden once the frame count is more than 3 past the firing frame.
                // It is therefore visible on the firing frame and the next three, four frames in
                // all. This check runs on every call, so the garble stays hidden until the next
                // burst.
                m_hFutureMessageTextArray[2].Hide();
            }

            // Line garble search - position
            m_fFutureMessageLineTimer -= fDeltaTime;
            if(m_fFutureMessageLineTimer < 0.0f)
            {
                m_nFutureMessageLineFrame = UnityEngine.Time.frameCount;
                // The line stays within ±20 of the centre while either message line is shown. It
                // roams the full height, 64 units in from each edge, only when both lines are
                // hidden.
                m_fFutureMessageLineTimer = UnityEngine.Random.Range(1.5f, 3.0f);

                // Limit line flicker to the text area while text is visible
                if(m_hFutureMessageTextArray[0].IsHidden() && m_hFutureMessageTextArray[1].IsHidden())
                {
                    // Our text is hidden, randomize over the whole screen
                    m_hFutureMessageLine.hTransitionData.vPosition.y = UnityEngine.Random.Range(-DeviceSpecific.GAMESCENE_HALFHEIGHT + 64.0f, DeviceSpecific.GAMESCENE_HALFHEIGHT - 64.0f);
                }
                else
                {
                    // Our text is visible, dont go above and below it
                    m_hFutureMessageLine.hTransitionData.vPosition.y = UnityEngine.Random.Range(-20.0f, 20.0f);
                }

                m_hFutureMessageLine.hRenderer.enabled = true;
                // The new y is written into the stored transition data first, and the whole stored
                // vector is then copied to the transform, so x and z keep their stored values.
                m_hFutureMessageLine.hTransform.localPosition = m_hFutureMessageLine.hTransitionData.vPosition;
                // Alpha is random in [0.2, 0.8]. The integer Range below excludes 3, so the UV
                // call's third argument is 0.9375, 0.953125 or 0.96875, one of three line strips.
                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hFutureMessageLine, 0.2f + UnityEngine.Random.value * 0.6f);
                // Adjust line uv's as well
                GameUtils.GameObjectHandler.SetPolygonUV(   m_hFutureMessageLine.hMesh,
                                                            0.015625f, 1.0f,
                                                            0.9375f + UnityEngine.Random.Range(0, 3) * 0.015625f, 0.00f);
            }
            // Ensure we dont take our sweet time
            if(m_nFutureMessageLineFrame < UnityEngine.Time.frameCount - 1)
            {
                // The line is hidden once the frame count is more than one past the firing frame,
                // so each burst shows for exactly two frames.
                m_hFutureMessageLine.hRenderer.enabled = false;
            }

            // Noise search - position
            m_fFutureMessageNoiseTimer -= fDeltaTime;
            if(m_fFutureMessageNoiseTimer < 0.0f)
            {
                m_nFutureMessageNoiseFrame = UnityEngine.Time.frameCount;
                m_fFutureMessageNoiseTimer = UnityEngine.Random.Range(0.1f, 0.3f);

                // Range on ints excludes the upper bound, so the type lies in
                // [0, 37). A value that matches no branch below keeps the
                // previous UV and scale.
                int nRandomTextureType = UnityEngine.Random.Range(0, 37);

                // Types 0 to 6 pick one of seven noise tiles, stepping the third UV argument by
                // 0.03125. For example, type 3 gives 0.578125 + 0.09375 = 0.671875, drawn at scale
                // 32.
                if(nRandomTextureType < 7)
                {
                    // Noise
                    m_hFutureMessageNoise.hTransitionData.vScale.x = m_hFutureMessageNoise.hTransitionData.vScale.y = 32.0f;
                    GameUtils.GameObjectHandler.SetPolygonUV(   m_hFutureMessageNoise.hMesh,
                                                                0.03125f, 0.0625f,
                                                                0.5781250f + (float)(nRandomTextureType) * 0.03125f, 0.9375f);
                }
                else if(nRandomTextureType < 21)
                {
                    // Circle
                    m_hFutureMessageNoise.hTransitionData.vScale.x = m_hFutureMessageNoise.hTransitionData.vScale.y = 16.0f;
                    // Types 7 to 20 are fourteen circle tiles at half that step. Type 20 gives
                    // 0.578125 + 13 × 0.015625 = 0.78125, drawn at scale 16.
                    GameUtils.GameObjectHandler.SetPolygonUV(   m_hFutureMessageNoise.hMesh,
                                                                0.015625f, 0.03125f,
                                                                0.5781250f + (float)(nRandomTextureType - 7) * 0.015625f, 0.875f);
                }
                else if(nRandomTextureType < 35)
                {
                    // Square
                    m_hFutureMessageNoise.hTransitionData.vScale.x = m_hFutureMessageNoise.hTransitionData.vScale.y = 16.0f;
                    // Types 21 to 34 reuse the circle spacing on another row, so type 21 starts
                    // back at 0.578125.
                    GameUtils.GameObjectHandler.SetPolygonUV(   m_hFutureMessageNoise.hMesh,
                                                                0.015625f, 0.03125f,
                                                                0.5781250f + (float)(nRandomTextureType - 21) * 0.015625f, 0.8125f);
                }
                else if(nRandomTextureType == 35)
                {
                    // Big noise
                    m_hFutureMessageNoise.hTransitionData.vScale.x = m_hFutureMessageNoise.hTransitionData.vScale.y = 112.0f;
                    // Types 35 and 36 are single fixed sprites, so each turns up with a 1-in-37
                    // chance per burst.
                    GameUtils.GameObjectHandler.SetPolygonUV(   m_hFutureMessageNoise.hMesh,
                                                                0.109375f, 0.21875f,
                                                                0.5781250f, 0.5625f);
                }
                else if(nRandomTextureType == 36)
                {
                    // Crosshair
                    m_hFutureMessageNoise.hTransitionData.vScale.x = 80.0f;
                    m_hFutureMessageNoise.hTransitionData.vScale.y = 48.0f;
                    GameUtils.GameObjectHandler.SetPolygonUV(   m_hFutureMessageNoise.hMesh,
                                                                0.078125f, 0.09375f,
                                                                0.703125f, 0.6875f);
                }

                m_hFutureMessageNoise.hRenderer.enabled = true;
                m_hFutureMessageNoise.hTransitionData.vPosition.x = UnityEngine.Random.Range(-DeviceSpecific.GAMESCENE_HALFWIDTH + 64.0f, DeviceSpecific.GAMESCENE_HALFWIDTH - 64.0f);
                m_hFutureMessageNoise.hTransitionData.vPosition.y = UnityEngine.Random.Range(-DeviceSpecific.GAMESCENE_HALFHEIGHT + 64.0f, DeviceSpecific.GAMESCENE_HALFHEIGHT - 64.0f);
                m_hFutureMessageNoise.hTransform.localScale = m_hFutureMessageNoise.hTransitionData.vScale;
                // Position is random within the scene minus a 64-unit margin on each side. Scale
                // and position are copied from the stored transition data, so z keeps its stored
                // value.
                m_hFutureMessageNoise.hTransform.localPosition = m_hFutureMessageNoise.hTransitionData.vPosition;
            }
            // Ensure we dont take our sweet time
            if(m_nFutureMessageNoiseFrame < UnityEngine.Time.frameCount - 1)
            {
                if(m_hFutureMessageNoise.hRenderer.enabled == true)
                {
                    // Like the line, the noise sprite is visible for two frames per burst.
                    m_hFutureMessageNoise.hRenderer.enabled = false;
                }
            }
        }

        /// <summary>
        /// Crossfades the near loop against the summer ambience while the player scrolls toward the
        /// box, then fades the loop out during OUTRO. Both branches depend on state order: INTRO
        /// and TRANSITION compare below OUTRO, and every state after OUTRO leaves these volumes
        /// alone.
        /// </summary>
        protected override void ProcessDynamicSounds(float fDeltaTime)
        {
            // Custom loop design is fun
            if((m_nState) < SGFUTUREEPISODESTATE.OUTRO)
            {
                if(GameLogic.IsGameAudioPlaying(SFX_FUTURE_NEAR_STINA) == false)
                {
                    // The loop is restarted whenever it is not playing, so it keeps running
                    // through INTRO and TRANSITION.
                    GameLogic.PlayGameAudio(SFX_FUTURE_NEAR_STINA, true);
                }

                // Volume is 1 at a scroll offset of -4990 and falls linearly to 0 at 4096 units
                // away. At -2942 the distance is 2048, giving 0.5 for both sounds. At -894 or
                // further, only the ambience is heard.
                float fDistToLoop = 1.0f - Mathf.Clamp01(   Mathf.Abs((GameLogic.GetActiveRoomScrollOffsetX() + 4990.0f) / 4096.0f));
                GameLogic.SetGameAudioVolume(SFX_FUTURE_NEAR_STINA, fDistToLoop);
                GameLogic.SetGameAudioVolume(MUSIC_AMBIENCE_SUMMER, 1.0f - fDistToLoop);
            }
            else if((m_nState) == SGFUTUREEPISODESTATE.OUTRO)
            {
                // Now fade out the loop
                float fLerpBackFade = 1.0f - Mathf.Clamp01(m_fStateTime / 7.0f);
                // Over OUTRO's first 7 seconds the loop volume falls linearly from 1 to 0. At 3.5
                // s it is 0.5, and after 7 s it stays at 0.
                GameLogic.SetGameAudioVolume(SFX_FUTURE_NEAR_STINA, fLerpBackFade);
            }
        }

        // Update the future episode
        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            // Dont process if we are not visible/playing
            if(IsEpisodeActive() == false)
            {
                // Returning before m_fStateTime advances means state timers do not run while the
                // episode is inactive, and ProcessDynamicSounds is skipped as well.
                return;
            }

            m_fStateTime += fDeltaTime;

            // Active transition?
            if(m_nCurrentTransitionAnimState != -1)
            {
                // Transition time accumulates separately from m_fStateTime, which GotoState
                // resets, so a state change does not restart a running transition animation.
                m_fCurrentTransitionAnimTime += fDeltaTime;
                for(int i = 0; i < SGFUTURESCENEARRAYITEMCOUNT.PART_SCENE; ++ i)
                {
                    // The animation table is flattened: part i in transition state k reads slot k
                    // + i × STATE, so each part owns STATE consecutive slots. A null slot leaves
                    // that part untouched.
                    int nIndex = m_nCurrentTransitionAnimState + (i * SGFUTURESCENEARRAYITEMCOUNT.STATE);
                    if(m_hTransitionAnimation2DArray[nIndex] != null)
                    {
                        m_hTransitionAnimation2DArray[nIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
                        // ApplyValues writes into the shared scratch data. Copying the part's own
                        // stored z back before assignment keeps the animation from changing the
                        // part's depth.
                        m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;
                        m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
                        m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                    }
                }
            }

            // Process floating particles
            if(m_nState < SGFUTUREEPISODESTATE.EPISODE_CREDITS)
            {
                // Particle parallax layers
                for(int i = 0; i < SGFUTURESCENEARRAYITEMCOUNT.PARTICLELAYER; ++ i)
                {
                    // Particles and flies tick only before EPISODE_CREDITS; the entry from OUTRO
                    // fades them out first.
                    m_hParticleLayerArray[i].Update(fDeltaTime, fDeltaScrollOffset);
                }
                // Summer flies
                for(int i = 0; i < SGFUTURESCENEARRAYITEMCOUNT.SUMMERFLY; ++ i)
                {
                    m_hSummerFlyArray[i].Update(fDeltaTime, fDeltaScrollOffset);
                }
            }

            switch(m_nState)
            {
                case(SGFUTUREEPISODESTATE.INTRO):
                {
                    // Wait for us to be close enough to the data export box
                    if(Mathf.Abs(GameLogic.GetActiveRoomScrollOffsetX() + 4940.0f) < 96.0f)
                    {
                        // Fires when the scroll offset is within 96 of -4940, that is, strictly
                        // between -5036 and -4844.
                        GotoState(SGFUTUREEPISODESTATE.TRANSITION);
                    }
                }
                break;
                // Scroll cutscene
                case(SGFUTUREEPISODESTATE.TRANSITION):
                {
                    // Wait for scroll cutscene to finish, then resume
                    if(GameLogic.IsCutsceneScrollComplete() == false)
                    {
                        // Holding m_fStateTime at 0 while the cutscene scrolls makes the 2-second
                        // wait count from the moment the scroll completes, not from state entry.
                        m_fStateTime = 0.0f;
                    }
                    else if(m_fStateTime > 2.0f)
                    {
                        GotoState(SGFUTUREEPISODESTATE.OUTRO);
                    }
                }
                break;
                case(SGFUTUREEPISODESTATE.OUTRO):
                {
                    // Run any transition animation we currently have modifying the current transition data
                    if(IsAnimationTriggerActive(SGFUTURESCENETRIGGER.ROBOT_BODY))
                    {
                        // Each OUTRO part follows its trigger's interpolator while the trigger is
                        // active and is pinned to alpha 1 once it finishes. A part whose trigger
                        // has not yet started is left as it is.
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.ROBOT_BODY], GetAnimationTriggerInterpolator(SGFUTURESCENETRIGGER.ROBOT_BODY));
                    }
                    else
                    {
                        if(IsAnimationTriggerFinished(SGFUTURESCENETRIGGER.ROBOT_BODY))
                        {
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.ROBOT_BODY], 1.0f);
                        }
                    }
                    if(IsAnimationTriggerActive(SGFUTURESCENETRIGGER.ROBOT_HEAD))
                    {
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.ROBOT_HEAD], GetAnimationTriggerInterpolator(SGFUTURESCENETRIGGER.ROBOT_HEAD));
                    }
                    else
                    {
                        if(IsAnimationTriggerFinished(SGFUTURESCENETRIGGER.ROBOT_HEAD))
                        {
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.ROBOT_HEAD], 1.0f);
                        }
                    }
                    if(IsAnimationTriggerActive(SGFUTURESCENETRIGGER.ROBOT_EYE))
                    {
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.ROBOT_EYE], GetAnimationTriggerInterpolator(SGFUTURESCENETRIGGER.ROBOT_EYE));
                    }
                    else
                    {
                        if(IsAnimationTriggerFinished(SGFUTURESCENETRIGGER.ROBOT_EYE))
                        {
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.ROBOT_EYE], 1.0f);
                        }
                    }
                    if(IsAnimationTriggerActive(SGFUTURESCENETRIGGER.INDICATOR_BG))
                    {
                        // The indicator text's alpha is driven by the INDICATOR_BG trigger.
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.INDICATOR_TEXT], GetAnimationTriggerInterpolator(SGFUTURESCENETRIGGER.INDICATOR_BG));
                    }
                    else
                    {
                        if(IsAnimationTriggerFinished(SGFUTURESCENETRIGGER.INDICATOR_BG))
                        {
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.INDICATOR_TEXT], 1.0f);
                        }
                    }
                    // The four blinds are addressed as BLIND_LEFT + i in both the trigger list and
                    // the part list, so both must keep those four entries consecutive and in the
                    // same order.
                    for(int i = 0; i < 4; ++ i)
                    {
                        if(IsAnimationTriggerActive(SGFUTURESCENETRIGGER.BLIND_LEFT + i))
                        {
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.BLIND_LEFT + i], GetAnimationTriggerInterpolator(SGFUTURESCENETRIGGER.BLIND_LEFT + i));
                        }
                        else
                        {
                            if(IsAnimationTriggerFinished(SGFUTURESCENETRIGGER.BLIND_LEFT + i))
                            {
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[SGFUTURESCENEPART.BLIND_LEFT + i], 1.0f);
                            }
                        }
                    }
                    
                    // Resume
                    if(IsAnimationTriggerFinished(SGFUTURESCENETRIGGER.TRANSITION))
                    {
                        // Only the TRANSITION trigger gates leaving OUTRO; the part fades above
                        // need not have finished.
                        GotoState(SGFUTUREEPISODESTATE.EPISODE_CREDITS);
                    }
                }
                break;
                case(SGFUTUREEPISODESTATE.EPISODE_CREDITS):
                {
                    if(m_fStateTime > 4.0f)
                    {
                        // EPISODE_CREDITS just waits 4 seconds after its entry setup before the
                        // credits appear.
                        GotoState(SGFUTUREEPISODESTATE.CREDITS);
                    }
                }
                break;
                // Credits
                case(SGFUTUREEPISODESTATE.CREDITS):
                {
                    // Tick credits text
                    if(m_hCreditsLogo.hRenderer.enabled == false)
                    {
                        // Process scrolling text
                        float fNewColor = INGAME_TEXT_BASE_COLORVALUE * GameLogic.GetGameDisturbanceFlickerValue();

                        // The shared offset grows by CREDITS_TEXT_SCROLLSPEED per second. Every
                        // line sits at its initial y plus CREDITS_TEXT_INITIAL_OFFSET plus that
                        // offset, so all lines scroll together. Their brightness is the base value
                        // scaled by the game flicker.
                        m_fCurrentCreditsTextOffset += fDeltaTime * CREDITS_TEXT_SCROLLSPEED;
                        for(int i = 0; i < CREDITS_TEXT_COUNT; ++ i)
                        {
                            m_hCreditsTextArray[i].SetTextColorSingleValue(fNewColor);
                            m_hCreditsTextArray[i].SetPositionY(m_hCreditsTextInitialPosY[i] + CREDITS_TEXT_INITIAL_OFFSET + m_fCurrentCreditsTextOffset);
                        }
                    }

                    // The total-time check comes first, so once CREDITS_TOTALTIME passes the logo
                    // fade stops and FUTUREMESSAGE begins.
                    if(m_fStateTime > CREDITS_TOTALTIME)
                    {
                        GotoState(SGFUTUREEPISODESTATE.FUTUREMESSAGE);
                    }
                    else if(m_fStateTime > CREDITS_LOGO_FADEIN_TIME)
                    {
                        if(m_hCreditsLogo.hRenderer.enabled == false)
                        {
                            // Enabling the logo renderer also switches off the scroll block above,
                            // and the credits text is hidden once, on that frame.
                            m_hCreditsLogo.hRenderer.enabled = true;
                            // Hide text so it looks better
                            for(int i = 0; i < CREDITS_TEXT_COUNT; ++ i)
                            {
                                m_hCreditsTextArray[i].Hide();
                            }
                        }

                        // Process logo vertex color fade in
                        float fProgress = GameUtils.GetSmoothInterpolator((m_fStateTime - CREDITS_LOGO_FADEIN_TIME) / 5.0f);
                        // Progress is the smooth interpolator of the time since
                        // CREDITS_LOGO_FADEIN_TIME divided by 5, so its input reaches 1 five
                        // seconds into the fade. The vignette fade runs the opposite way, and the
                        // logo brightness is additionally scaled by the game flicker.
                        GameLogic.ApplyVignetteFade(1.0f - fProgress);
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsLogo, fProgress * GameLogic.GetGameDisturbanceFlickerValue());
                    }
                }
                break;
                // Future message - Handle intro
                case(SGFUTUREEPISODESTATE.FUTUREMESSAGE):
                {
                    if(m_bCreditsLogoFadeInRequest == true)
                    {
                        m_bCreditsLogoFadeInRequest = true;
                        // The logo brightens with the smooth interpolator of m_fStateTime. After
                        // one second the request is cleared and m_fStateTime returns to 0, so the
                        // INTRO animation's timeline starts from zero.
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsLogo, GameUtils.GetSmoothInterpolator(m_fStateTime) * GameLogic.GetGameDisturbanceFlickerValue());
                        if(m_fStateTime > 1.0f)
                        {
                            m_fStateTime = 0.0f;
                            m_bCreditsLogoFadeInRequest = false;
                        }
                    }
                    else
                    {
                        // Transition start
                        m_hFutureMessageAnimation2DArray[SGFUTURESCENEFUTUREMESSAGE.INTRO].ApplyValues(m_fStateTime, m_hCurrentTransitionData);
                        // The animation's scale is applied as a factor on the background's stored
                        // scale, and its z is replaced by the stored z. The SCREENBG and VANISH
                        // animations repeat this same pattern.
                        m_hCurrentTransitionData.vScale.x *= m_hFutureMessageBG.hTransitionData.vScale.x;
                        m_hCurrentTransitionData.vScale.y *= m_hFutureMessageBG.hTransitionData.vScale.y;
                        m_hCurrentTransitionData.vPosition.z = m_hFutureMessageBG.hTransitionData.vPosition.z;
                        m_hFutureMessageBG.hTransform.localScale = m_hCurrentTransitionData.vScale;
                        m_hFutureMessageBG.hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                        // Disturbance animation
                        for(int i = 0; i < 3; ++ i)
                        {
                            if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.NOISE_01 + i))
                            {
                                // The renderer check makes each noise trigger play its disturbance
                                // sound only on the frame that switches the background on. When a
                                // noise trigger finishes, the background is hidden again until the
                                // next trigger.
                                if(m_hFutureMessageBG.hRenderer.enabled == false)
                                {
                                    m_hFutureMessageBG.hRenderer.enabled = true;
                                    GameLogic.PlayGameAudio(SFX_FUTUREMESSAGE_DISTURBANCE_01 + i, false);
                                }
                            }
                            else if(IsAnimationTriggerFinished(SGFUTURESCENEFUTUREMESSAGE.NOISE_01 + i))
                            {
                                m_hFutureMessageBG.hRenderer.enabled = false;
                            }
                        }
                        // Credits scene logo fade away
                        if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.CREDITS_LOGO))
                        {
                            // On the first active frame of CREDITS_LOGO, the logo is swapped for
                            // the background and the intro sound plays. The background brightness
                            // then rises from 0.5 to 0.7 over the trigger.
                            if(m_hCreditsLogo.hRenderer.enabled == true)
                            {
                                // Begin transition
                                m_hCreditsLogo.hRenderer.enabled = false;
                                m_hFutureMessageBG.hRenderer.enabled = true;
                                GameLogic.PlayGameAudio(SFX_FUTUREMESSAGE_INTRO, false);
                            }
                            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, 0.5f + GetAnimationTriggerInterpolator(SGFUTURESCENEFUTUREMESSAGE.CREDITS_LOGO) * 0.2f);
                        }
                        // Background white out
                        if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.FLASH))
                        {
                            // FLASH takes the background from 0.5 to 1.0, FLASH_ADD from 0.6 to
                            // 1.0 and OUTRO from 0 to 1. When several are active in one frame, the
                            // last one set wins.
                            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, 0.5f + GetAnimationTriggerInterpolator(SGFUTURESCENEFUTUREMESSAGE.FLASH) * 0.5f);
                        }
                        // Black
                        if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD))
                        {
                            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, 0.6f + GetAnimationTriggerInterpolator(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD) * 0.4f);
                        }
                        // Background white out
                        if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.OUTRO))
                        {
                            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, GetAnimationTriggerInterpolator(SGFUTURESCENEFUTUREMESSAGE.OUTRO));
                        }
                        else
                        {
                            if(IsAnimationTriggerFinished(SGFUTURESCENEFUTUREMESSAGE.OUTRO))
                            {
                                // The message log starts only once the OUTRO trigger has finished,
                                // not merely when it stops being active.
                                GotoState(SGFUTUREEPISODESTATE.FUTUREMESSAGE_MESSAGELOG);
                            }
                        }
                    }
                    
                }
                break;
                case(SGFUTUREEPISODESTATE.FUTUREMESSAGE_MESSAGELOG):
                {
                    // Every animation in this state is sampled at m_fStateTime, which the
                    // MESSAGELOG entry reset to 0.
                    ProcessFutureMessageDisturbance(fDeltaTime);

                    // Run future screen animations
                    m_hFutureMessageDeliveryAnim.ApplyValues(m_fStateTime, null);
                    m_hFutureMessageAnimation2DArray[SGFUTURESCENEFUTUREMESSAGE.SCREENBG].ApplyValues(m_fStateTime, m_hCurrentTransitionData, true);
                    m_hCurrentTransitionData.vScale.x *= m_hFutureMessageBG.hTransitionData.vScale.x;
                    m_hCurrentTransitionData.vScale.y *= m_hFutureMessageBG.hTransitionData.vScale.y;
                    m_hCurrentTransitionData.vPosition.z = m_hFutureMessageBG.hTransitionData.vPosition.z;
                    m_hFutureMessageBG.hTransform.localScale = m_hCurrentTransitionData.vScale;
                    m_hFutureMessageBG.hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                    // Run lines
                    for(int i = 0; i < 2; ++ i)
                    {
                        m_hFutureMessageAnimation2DArray[SGFUTURESCENEFUTUREMESSAGE.TEXT_TOP + i].ApplyValues(m_fStateTime, m_hCurrentTransitionData, true);
                        m_hFutureMessageTextArray[i].SetPosition(m_hCurrentTransitionData.vPosition);
                    }
                    // Log texts
                    m_hFutureMessageTextArray[2].SetSwipeOffset(m_hCurrentTransitionData.vPosition.x,
                                                                m_hCurrentTransitionData.vPosition.y);
                    // Message triggers follow the SGFUTURESCENEFUTUREMESSAGE entries, one per
                    // message at COUNT + index, for indices 0 to 10.
                    if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.COUNT + m_nActiveMessageIndex))
                    {
                        float fProcess = GetAnimationTriggerInterpolator(SGFUTURESCENEFUTUREMESSAGE.COUNT + m_nActiveMessageIndex);
                        // Show current line
                        if(fProcess <= 0.95f && m_hFutureMessageTextArray[0].IsHidden())
                        {
                            m_hFutureMessageTextArray[0].Show();
                            // Play voice
                            GameLogic.PlayGameAudio(SFX_FUTUREMESSAGE_TALK_01 + (m_nActiveMessageIndex % 6), false);
                        }
                        // Unhide line at 5%
                        if(fProcess > 0.05f && m_hFutureMessageTextArray[1].IsHidden())
                        {
                            // The second copy of the line appears only after 5% of the trigger,
                            // which gives a short offset between the two copies.
                            m_hFutureMessageTextArray[1].Show();
                        }
                        if(fProcess > 0.95f && !m_hFutureMessageTextArray[0].IsHidden() && m_nActiveMessageIndex < 10)
                        {
                            m_hFutureMessageTextArray[0].Hide();
                        }
                    }
                    else
                    {
                        if(IsAnimationTriggerFinished(SGFUTURESCENEFUTUREMESSAGE.COUNT + m_nActiveMessageIndex))
                        {
                            if(m_nActiveMessageIndex < 10)
                            {
                                // Next animation segment
                                m_nActiveMessageIndex ++;
                                m_hFutureMessageTextArray[1].Hide();
                                int nIndex = SGLocalization.GetUID(SGLocalization.SGT_FUTUREMESSAGE_01) + m_nActiveMessageIndex;
                                m_hFutureMessageTextArray[0].SetText(SGLocalization.TEXT[nIndex]);
                                m_hFutureMessageTextArray[1].SetText(SGLocalization.TEXT[nIndex]);

                                // Reaching index 10 resets the idle timer once, so the waits below
                                // count from the moment the final message is set.
                                if(m_nActiveMessageIndex == 10)
                                {
                                    // Just set idle, keep some noise up while we wait for input
                                    m_fFutureMessageOutroAutoTrigger = 0.0f;
                                }
                            }
                        }
                    }
                    if(m_nActiveMessageIndex == 10)
                    {
                        // If we stop receiving any input, lets continue out of the game...
                        m_fFutureMessageOutroAutoTrigger += fDeltaTime;
                        // At the final message, a touch ends the log only after 3 seconds. With no
                        // touch, the outro starts by itself after 15 seconds.
                        if((GameUtils.InputHandler.IsTouchInProgress() && m_fFutureMessageOutroAutoTrigger > 3.0f) ||
                            m_fFutureMessageOutroAutoTrigger > 15.0f)
                        {
                            GotoState(SGFUTUREEPISODESTATE.FUTUREMESSAGE_OUTRO);
                        }
                    }
                }
                break;
                // Future message - Handle outro
                case(SGFUTUREEPISODESTATE.FUTUREMESSAGE_OUTRO):
                {
                    // Run screen flicker animation
                    m_hFutureMessageAnimation2DArray[SGFUTURESCENEFUTUREMESSAGE.VANISH].ApplyValues(m_fStateTime, m_hCurrentTransitionData);
                    m_hCurrentTransitionData.vScale.x *= m_hFutureMessageBG.hTransitionData.vScale.x;
                    m_hCurrentTransitionData.vScale.y *= m_hFutureMessageBG.hTransitionData.vScale.y;
                    m_hCurrentTransitionData.vPosition.z = m_hFutureMessageBG.hTransitionData.vPosition.z;
                    m_hFutureMessageBG.hTransform.localScale = m_hCurrentTransitionData.vScale;
                    // VANISH drives the background transform the same way SCREENBG did in the log,
                    // relative to its stored scale and z.
                    m_hFutureMessageBG.hTransform.localPosition = m_hCurrentTransitionData.vPosition;

                    // Flicker out?
                    if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD + 13))
                    {
                        // FLASH_ADD + 13, + 14 and + 15 dim the background from 1 toward 0.4, 0.5
                        // and 0.4 while each is active. The outro fade begins once + 15 has
                        // finished.
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, 1.0f - GetAnimationTriggerInterpolator(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD + 13) * 0.6f);
                    }
                    if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD + 14))
                    {
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, 1.0f - GetAnimationTriggerInterpolator(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD + 14) * 0.5f);
                    }
                    if(IsAnimationTriggerActive(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD + 15))
                    {
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hFutureMessageBG, 1.0f - GetAnimationTriggerInterpolator(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD + 15) * 0.6f);
                    }
                    else
                    {
                        if(IsAnimationTriggerFinished(SGFUTURESCENEFUTUREMESSAGE.FLASH_ADD + 15))
                        {
                            GotoState(SGFUTUREEPISODESTATE.FUTUREMESSAGE_OUTRO_FADE);
                        }
                    }
                }
                break;
                case(SGFUTUREEPISODESTATE.FUTUREMESSAGE_OUTRO_FADE):
                {
                    // The swipe animation runs from m_fStateTime for the whole state, and the
                    // restart prompt follows its position.
                    m_hFutureMessageAnimation2DArray[SGFUTURESCENEFUTUREMESSAGE.SWIPE].ApplyValues(m_fStateTime, m_hCurrentTransitionData, true);
                    // The restart prompt follows the swipe position, scaled down by
                    // 0.2.
                    m_hRestartText.SetPosition(m_hCurrentTransitionData.vPosition * 0.2f);

                    // Restart text flicker
                    m_fFutureMessageFlickerTimer -= fDeltaTime;
                    if(m_fFutureMessageFlickerTimer < 0.0f)
                    {
                        // Every 0.1 s the prompt gets a new alpha in [0.7, 1.0]. After a restart
                        // request, that alpha is multiplied by one minus the smooth interpolator
                        // of half the elapsed request time, which fades the prompt over the first
                        // 2 seconds.
                        m_fFutureMessageFlickerTimer = 0.1f;
                        // Text opacity scaler
                        float fNewVolume = 0.7f + UnityEngine.Random.value * 0.3f;

                        if(m_bRestartRequested == true)
                        {
                            fNewVolume *= 1.0f - GameUtils.GetSmoothInterpolator(m_fTimeSinceRestartRequest / 2.0f);
                        }
                        m_hRestartText.SetTextAlphaColor(fNewVolume);
                    }
                    
                    if(m_bRestartRequested == true)
                    {
                        m_fTimeSinceRestartRequest += fDeltaTime;
                        if(m_fTimeSinceRestartRequest > 4.0f)
                        {
                            // The restart waits until more than 4 seconds after the request, which
                            // leaves room for the 2-second prompt fade.
                            GameLogic.EpisodeHandler.Restart();
                        }
                    }
                    else if(m_fStateTime > 2.0f && GameUtils.InputHandler.IsTouchInProgress())
                    {
                        // Only restart if the click is within the screen view, so the popup scene wont be affected
                        if(GameLogic.IsCurrentCursorPosWithinGameView())
                        {
                            // A touch counts only after 2 seconds in this state and only inside
                            // the game view. Once a restart is requested, this branch is no longer
                            // reached.
                            m_bRestartRequested = true;
                        }
                    }
                }
                break;
            }
            
            // Deal with dynamic sounds
            ProcessDynamicSounds(fDeltaTime);
        }
    }
}
