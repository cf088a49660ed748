/*
 * Animates two characters as per-frame state machines. SGNightRavn.Update runs only in room 25,
 * and only until state 5. It eases a parent object toward a scroll-driven target and plays keyed
 * transition animations over seven parts. In state 3 it turns buffered Puke calls into animation
 * time, which drives sprite frames, three layered audio loops and a vignette. State 4 fades those
 * out and fires sounds and sprite changes from animation triggers until the state completes.
 * SGGrim's constructor caches scene components and builds fog, particle and input-zone handles;
 * Reset returns timers and flags to the hidden state and restores meshes and transforms through
 * ResetContent once content exists.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGNightRavn
    {
        //Check if an animation trigger is active based on ID.  Returns a value between 0-1.
        private float GetAnimationTriggerInterpolator(int nID)
        {
            // Maps a global trigger ID to the part animation that owns it. The result stays 0 for
            // any ID outside 0-27.
            float result = 0f;
            switch(nID)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                    // IDs 0-18 all live in part 3's slot-1 animation. GetTransAnimIndex picks that
                    // animation and m_hAnimationTriggerIndexTable turns the global ID into the
                    // trigger's index within it, so the table needs at least 28 entries.
                    result = m_hTransitionAnimation2DArray[GetTransAnimIndex(3, 1)].GetAnimationTriggerInterpolator(
                        m_hAnimationTriggerIndexTable[nID]);
                    break;
                    
                case 19:
                    // ID 19 is read from part 5's slot-1 animation; Update uses it to switch part
                    // 5's sprite between frames 12 and 13.
                    result = m_hTransitionAnimation2DArray[GetTransAnimIndex(5, 1)].GetAnimationTriggerInterpolator(
                        m_hAnimationTriggerIndexTable[nID]);
                    break;
                    
                case 20:
                    // ID 20 comes from part 6's slot-1 animation and is the one trigger that plays
                    // the key-appear sound.
                    result = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 1)].GetAnimationTriggerInterpolator(
                        m_hAnimationTriggerIndexTable[nID]);
                    break;
                    
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                    // IDs 21-27 come from part 4's slot-1 animation and drive the seven wing-flap
                    // sound cues in state 4.
                    result = m_hTransitionAnimation2DArray[GetTransAnimIndex(4, 1)].GetAnimationTriggerInterpolator(
                        m_hAnimationTriggerIndexTable[nID]);
                    break;
                    
                default:
                    break;
            }
            return result;
        }
        

        public void Puke()
        {
            // Cycles the sound index through 0..3 (3 wraps to 0), so the four sounds starting at
            // SFX_NIGHTRAVN_INTERACT_01 must have consecutive IDs. The sound plays in every state.
            m_nCurrentPukeSoundIndex = (m_nCurrentPukeSoundIndex + 1) % 4;
            GameLogic.PlayGameAudio(SFX_NIGHTRAVN_INTERACT_01 + m_nCurrentPukeSoundIndex, false);
            // A call counts only in state 3 once the intro is over. It restarts the idle timer
            // that Update compares with NIGHTRAVN_PUKE_INCREMENT and adds one increment of
            // buffered time, capped at 1, so rapid calls cannot buffer more than one second.
            if(m_nState == 3 && !m_bPukeIntroInProgress)
            {
                m_fTimeSinceLastPuke = 0f;
                m_fStoredPukeAnimTime += NIGHTRAVN_PUKE_INCREMENT;
                m_fStoredPukeAnimTime = Mathf.Clamp(m_fStoredPukeAnimTime, 0f, 1f);
            }
        }

        public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            // Outside room 25 or in state 5 nothing runs, not even the parent position write at
            // the end, so the bird stays where it was left.
            if(GameLogic.GetActiveRoomIndex() != 25 || m_nState == 5) { return; }

            // Elapsed time in the current state; states 1, 2 and 4 derive their frames and fades
            // from it.
            m_fStateTime += fDeltaTime;

            //Handle the animation interpolator (multiplied coordinates, rotations, etc)
            if (m_nCurrentTransitionAnimState != -1)
            {
                // Transition animations sit two per part, so part i reads index
                // m_nCurrentTransitionAnimState + i*2; for example, offset 1 and part 3 give index
                // 7. Null entries are parts with no animation in that slot.
                m_fCurrentTransitionAnimTime += fDeltaTime;
                for (int i = 0; i < 7; i++)
                {
                    int transAnimIndex = m_nCurrentTransitionAnimState + (i * 2);
                    if (m_hTransitionAnimation2DArray[transAnimIndex] != null)
                    {
                        // m_hCurrentTransitionData is one scratch record reused by every part, so
                        // each part's values must reach its transform before the next ApplyValues
                        // overwrites them.
                        m_hTransitionAnimation2DArray[transAnimIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);

                        //Force the depth to be static as to not flicker
                        m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;

                        //Update in the world
                        m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
                        m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                        m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                    }
                }
            }

            //Update parent position
            m_fTargetPositionX += fDeltaScrollOffset;
            // The target follows every scroll delta, and the parent eases toward it with factor
            // clamp01(dt*32). At dt 0.016 that closes about half the gap per frame (0.512); at dt
            // of 1/32 s or more it snaps onto the target.
            m_hParent.hTransitionData.vPosition.x = Mathf.Lerp(m_hParent.hTransitionData.vPosition.x, m_fTargetPositionX, Mathf.Clamp01(fDeltaTime * 32f));
            // Height is not eased: each frame it is the initial y plus GetCurrentWalkingHeight(4).
            m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y + GameLogic.GetCurrentWalkingHeight(4);
            
            switch(m_nState)
            {
                case 1:
                {
                    // Plays part 5's sprites 0-5 once at 16 frames per second, then holds frame 5.
                    // For example, 0.2 s gives (int)3.2 = 3, and from 0.3125 s on the clamp keeps
                    // 5.
                    int currentFrame = Mathf.Clamp((int)(m_fStateTime / 0.0625f), 0, 5);
                    SetPartSprite(5, currentFrame);
                    break;
                }
                case 2:
                {
                    // Loops the four-entry idle sequence at 8 frames per second, a full cycle
                    // every 0.5 s; for example, 0.9 s gives 7 % 4 = 3.
                    int currentFrame = (int)(m_fStateTime / 0.125f) % 4;
                    SetPartSprite(5, m_hBirdIdleAnimSequence[currentFrame]);
                    break;
                }
                case 3:
                {
                    // Time since the last accepted Puke, which Puke resets to 0.
                    m_fTimeSinceLastPuke += fDeltaTime;

                    //Update animation timer
                    if(m_bPukeIntroInProgress)
                    {
                        // During the intro the animation time runs for 0.5 s, the length of the
                        // four lead-in frames of 0.125 s each; Puke calls are not buffered
                        // meanwhile.
                        m_fPukeAnimTime += fDeltaTime;
                        
                        // When the intro ends, the buffer and idle timer are cleared, so only Puke
                        // calls after this point feed the animation.
                        if(m_fPukeAnimTime > 0.5f)
                        {
                            m_fTimeSinceLastPuke = 0f;
                            m_fStoredPukeAnimTime = 0f;
                            m_bPukeIntroInProgress = false;
                        }
                    }
                    else if(m_fTimeSinceLastPuke > NIGHTRAVN_PUKE_INCREMENT)
                    {   //If there isn't stored puke, continue descending and cease effect
                        // With no accepted Puke for one increment, any buffered time is dropped
                        // and the animation plays backwards.
                        m_fStoredPukeAnimTime = 0f;
                        // The reverse rate is the animation time itself clamped to 1.5-4, so
                        // far-advanced animations fall faster; for example, at 3.0 it drops by
                        // 3*dt and at 0.5 by 1.5*dt.
                        m_fPukeAnimTime -= fDeltaTime * Mathf.Clamp(m_fPukeAnimTime, 1.5f, 4f);
                        //Update audio
                        m_fPukeUserAudioCurrentPitch = Mathf.Lerp(m_fPukeUserAudioCurrentPitch, -1f, Mathf.Clamp01(fDeltaTime * 2f));
                        // Pitch eases toward -1, and volume follows animation time, so the sound
                        // only gets quieter once animation time drops below 1.
                        GameUtils.AudioHandler.SetUserAudioInstancePitch(m_nPukeUserAudioIndex, m_fPukeUserAudioCurrentPitch);
                        GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nPukeUserAudioIndex, Mathf.Clamp01(m_fPukeAnimTime));

                        // Below 0.125, before lead-in frame 1, the bird returns to idle state 2.
                        if(m_fPukeAnimTime < 0.125f) { GotoState(2); }
                    }
                    else if(m_fStoredPukeAnimTime > 0f)
                    {   //If there is stored puke, increase animation timer
                        m_fPukeAnimTime += fDeltaTime;
                        m_fStoredPukeAnimTime -= fDeltaTime;
                        //Update audio
                        m_fPukeUserAudioCurrentPitch = Mathf.Lerp(m_fPukeUserAudioCurrentPitch, 1f, Mathf.Clamp01(fDeltaTime * 4f));
                        // Pitch eases back toward 1 at twice the rate used while decaying.
                        GameUtils.AudioHandler.SetUserAudioInstancePitch(m_nPukeUserAudioIndex, m_fPukeUserAudioCurrentPitch);
                        GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nPukeUserAudioIndex, Mathf.Clamp01(m_fPukeAnimTime));
                    }

                    //Determine current frame
                    int getCurFrame = (int)(m_fPukeAnimTime / 0.125f);
                    // Each frame step is 0.125 s of animation time; for example, 1.3 gives step
                    // 10. Steps 0-3 are the lead-in sequence.
                    if(getCurFrame < 4)
                    {   //Animation before bird moves down to puke
                        // Setting the remembered frame to -1 during the lead-in makes the part
                        // poses get reapplied when step 4 is reached again after a decay.
                        m_nCurrentRavnAnimFrame = -1;
                        SetPartSprite(5, m_hBirdInitialPukeAnimSequence[getCurFrame]);
                    }
                    else
                    {
                        // From step 4 on, the four-entry puke sequence loops while getFrame counts
                        // steps past the lead-in; for example, step 10 gives sprite entry 2 and
                        // getFrame 6.
                        SetPartSprite(5, m_hBirdPukeAnimSequence[getCurFrame % 4]);
                        int getFrame = getCurFrame - 4;
                        // Part poses and visibility are recomputed only when getFrame changes, not
                        // on every Update.
                        if(getFrame != m_nCurrentRavnAnimFrame)
                        {
                            // Each getFrame maps to key 5*getFrame of the parts' slot-0
                            // animations; for example, getFrame 6 uses key 30.
                            int keyFrame = getFrame * 5;
                            //Apply transitions for all parts
                            for (int i = 0; i < 7; i++)
                            {
                                int transAnimIndex = GetTransAnimIndex(i, 0);
                                if (m_hTransitionAnimation2DArray[transAnimIndex] != null)
                                {
                                    m_hTransitionAnimation2DArray[transAnimIndex].ApplyValuesBasedOnKey(keyFrame, m_hCurrentTransitionData);

                                    //Force the depth to be static as to not flicker
                                    m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;

                                    //Update in the world
                                    m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
                                    m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                                    m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                                }
                            }

                            // The cases reveal parts 1, 3 and 4 step by step. A getFrame above 21
                            // matches no case, so renderers and sprites keep their previous
                            // settings.
                            switch(getFrame)
                            {
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                {
                                    m_hPartArray[1].hRenderer.enabled = false;
                                    m_hPartArray[3].hRenderer.enabled = false;
                                    m_hPartArray[4].hRenderer.enabled = false;
                                    // In frames 0-3 the second UV argument scales with part 2's y
                                    // scale, which the pose just applied has set. Frames 4-5 fix
                                    // it at 0.125, and later frames leave the UVs as they were.
                                    GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[2].hMesh, 0.0468750000f, (0.125f * m_hPartArray[2].hTransform.localScale.y), 
                                        0.8593750000f, 0.875000000f);
                                    break;
                                }
                                case 4:
                                case 5:
                                {
                                    SetPartSprite(1, 0);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = false;
                                    m_hPartArray[4].hRenderer.enabled = false;
                                    GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[2].hMesh, 0.0468750000f, 0.125f, 
                                        0.8593750000f, 0.875000000f);
                                    break;
                                }
                                case 6:
                                case 7:
                                {
                                    SetPartSprite(1, 1);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = false;
                                    m_hPartArray[4].hRenderer.enabled = false;
                                    break;
                                }
                                case 8:
                                {
                                    SetPartSprite(1, 2);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = false;
                                    m_hPartArray[4].hRenderer.enabled = false;
                                    break;
                                }
                                case 9:
                                {
                                    SetPartSprite(1, 2);
                                    SetPartSprite(3, 0);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = false;
                                    break;
                                }
                                case 10:
                                case 11:
                                {
                                    SetPartSprite(1, 3);
                                    SetPartSprite(3, 0);
                                    SetPartSprite(4, 0);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                                case 12:
                                {
                                    SetPartSprite(1, 4);
                                    SetPartSprite(3, 0);
                                    SetPartSprite(4, 0);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                                case 13:
                                {
                                    SetPartSprite(1, 4);
                                    SetPartSprite(3, 1);
                                    SetPartSprite(4, 1);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                                case 14:
                                case 15:
                                {
                                    SetPartSprite(1, 5);
                                    SetPartSprite(3, 1);
                                    SetPartSprite(4, 1);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                                case 16:
                                {
                                    SetPartSprite(1, 6);
                                    SetPartSprite(3, 1);
                                    SetPartSprite(4, 1);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                                case 17:
                                {
                                    SetPartSprite(1, 6);
                                    SetPartSprite(3, 0);
                                    SetPartSprite(4, 0);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                                case 18:
                                case 19:
                                {
                                    SetPartSprite(1, 7);
                                    SetPartSprite(3, 1);
                                    SetPartSprite(4, 1);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                                case 20:
                                {
                                    SetPartSprite(1, 8);
                                    SetPartSprite(3, 2);
                                    SetPartSprite(4, 2);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                                case 21:
                                {
                                    SetPartSprite(1, 8);
                                    SetPartSprite(3, 3);
                                    SetPartSprite(4, 3);
                                    m_hPartArray[1].hRenderer.enabled = true;
                                    m_hPartArray[3].hRenderer.enabled = true;
                                    m_hPartArray[4].hRenderer.enabled = true;
                                    break;
                                }
                            }

                            // Remembered so the pose work above runs once per frame change.
                            m_nCurrentRavnAnimFrame = getFrame;
                        }
                    }

                    //Update audio
                    float tempInterpolator = Mathf.Clamp01(m_fPukeAnimTime / NIGHTRAVN_PUKE_TOTALTIME);
                    // Animation time is normalised by NIGHTRAVN_PUKE_TOTALTIME and split into
                    // three bands one increment wide, so the loops fade in one after another. At
                    // 1.5 increments, loop 1 is at 1, loop 2 at 0.5 and loop 3 at 0.
                    GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_LOOP_01, Mathf.Clamp01(tempInterpolator / NIGHTRAVN_PUKE_INCREMENT));
                    GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_LOOP_02, Mathf.Clamp01((tempInterpolator - NIGHTRAVN_PUKE_INCREMENT) / NIGHTRAVN_PUKE_INCREMENT));
                    GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_LOOP_03, Mathf.Clamp01((tempInterpolator - (NIGHTRAVN_PUKE_INCREMENT * 2f)) / NIGHTRAVN_PUKE_INCREMENT));

                    //Update effect for vignette (storm effect)
                    float stormOpacity = Mathf.Clamp01(m_fPukeAnimTime / NIGHTRAVN_PUKE_TOTALTIME);
                    // Vignette strength rises linearly with animation time, reaching 3.5, 1.5 and
                    // 2 at full opacity.
                    GameLogic.SetVignetteScriptParams(stormOpacity * 1f * 3.5f, 
                        stormOpacity * 1.5f, stormOpacity * 2f);
                    break;
                }
                case 4:
                {
                    //Handle vignette for ravn
                    float stormOpacity = 1f - Mathf.Clamp01(m_fStateTime / 0.75f);
                    // The vignette fades out over the first 0.75 s of state 4; for example, at 0.3
                    // s opacity is 0.6, giving 2.1, 0.9 and 1.2.
                    GameLogic.SetVignetteScriptParams(stormOpacity * 1f * 3.5f, 
                        stormOpacity * 1.5f, stormOpacity * 2f);

                    // The three loops fade linearly over the first second of the state, and their
                    // volume is not written again after that.
                    if(m_fStateTime < 1f)
                    {
                        float tempInterpolator = Mathf.Clamp01(1f - m_fStateTime);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_LOOP_01, tempInterpolator);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_LOOP_02, tempInterpolator);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_LOOP_03, tempInterpolator);
                    }

                    //For wing open
                    for (int i = 0; i <= 18; i++)
                    {
                        // Each of triggers 0-18 that reports finished sets both wing parts to its
                        // entry in m_hOutroWingFlapAnimSequence, so that array needs at least 19
                        // entries. If several report in one frame, the highest ID wins because it
                        // is written last.
                        if(IsAnimationTriggerFinished(i))
                        {   //Wings flap
                            SetPartSprite(3, m_hOutroWingFlapAnimSequence[i]);
                            SetPartSprite(4, m_hOutroWingFlapAnimSequence[i]);
                        }
                    }

                    //Key (dis)appears
                    if(IsAnimationTriggerActive(19))
                    {
                        // Part 5 shows sprite 12 while trigger 19 is active and sprite 13 once it
                        // has finished.
                        SetPartSprite(5, 12);
                    }
                    else if(IsAnimationTriggerFinished(19))
                    {
                        SetPartSprite(5, 13);
                    }

                    //Bird key sound -> key appear
                    if(IsAnimationTriggerFinished(20))
                    {
                        GameLogic.PlayGameAudio(SFX_NIGHTRAVN_KEY_APPEAR, false);
                    }

                    //Bird sfx: downward motion -> wingflapping begins
                    if(IsAnimationTriggerFinished(21))
                    {
                        // Triggers 21-27 replay the three wing-flap sounds in rotation with
                        // volumes stepping down 1, 1, 0.8, 0.6, 0.4, 0.4, 0.2. Each volume is set
                        // right after its sound starts.
                        GameLogic.PlayGameAudio(SFX_NIGHTRAVN_WINGFLAP_01, false);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_WINGFLAP_01, 1f);
                    }

                    //Bird sfx: wingflapping up good times
                    if(IsAnimationTriggerFinished(22))
                    {
                        GameLogic.PlayGameAudio(SFX_NIGHTRAVN_WINGFLAP_02, false);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_WINGFLAP_02, 1f);
                    }

                    //Bird sfx: wingflapping up good times
                    if(IsAnimationTriggerFinished(23))
                    {
                        GameLogic.PlayGameAudio(SFX_NIGHTRAVN_WINGFLAP_03, false);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_WINGFLAP_03, 0.8f);
                    }

                    //Bird sfx: wingflapping up good times
                    if(IsAnimationTriggerFinished(24))
                    {
                        GameLogic.PlayGameAudio(SFX_NIGHTRAVN_WINGFLAP_01, false);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_WINGFLAP_01, 0.6f);
                    }

                    //Bird sfx: wingflapping up good times
                    if(IsAnimationTriggerFinished(25))
                    {
                        GameLogic.PlayGameAudio(SFX_NIGHTRAVN_WINGFLAP_02, false);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_WINGFLAP_02, 0.4f);
                    }

                    //Bird sfx: wingflapping up good times
                    if(IsAnimationTriggerFinished(26))
                    {
                        GameLogic.PlayGameAudio(SFX_NIGHTRAVN_WINGFLAP_03, false);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_WINGFLAP_03, 0.4f);
                    }

                    //Bird sfx: wingflapping up good times
                    if(IsAnimationTriggerFinished(27))
                    {
                        GameLogic.PlayGameAudio(SFX_NIGHTRAVN_WINGFLAP_01, false);
                        GameLogic.SetGameAudioVolume(SFX_NIGHTRAVN_WINGFLAP_01, 0.2f);
                    }

                    // State 5 makes Update return at its first line, so nothing changes after this
                    // state completes.
                    if(IsCurrentStateComplete())
                    {
                        GotoState(5);
                    }
                    break;
                }
            }

            // The parent transform is written once, after every state branch has adjusted its
            // transition data.
            m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
        }
    }
    
    public partial class SGGrim
    {
        /// <summary>
        /// Shared by every SGGrim instance and filled by the constructor from the "core" and
        /// "device" scene objects.
        /// </summary>
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;

        private const int       GRIM_FOG_TOTALCOUNT                 = 2;
        private const int       GRIM_HITHEART_FRAMES_PER_HIT        = 5;
        private const int       GRIM_HITHEART_EXPLODE_FRAME         = 40;

        private const float     GRIM_INTRO_TOTALTIME                = 3.8f;
        private const float     GRIM_COAT_INPUTZONE_DISPLACEMENT    = 80f;
        /// <summary>
        /// Equals GRIM_HITHEART_FRAMES_PER_HIT times GRIM_HITHEART_ANIMTIME_PER_HIT: 5 ×
        /// 0.083333336 ≈ 0.4166667.
        /// </summary>
        private const float     GRIM_HITHEART_TOTALTIME             = 0.41666666f;
        private const float     GRIM_HITHEART_ANIMTIME_PER_HIT      = 0.083333336f;
        private const float     GRIM_TIME_BETWEEN_EFFECTSPAWN       = 0.1f;

        /// <summary>
        /// m_nState stays -1 until Reset sets GRIM_STATE_HIDDEN.
        /// </summary>
        public const int        GRIM_STATE_INTRO                    = 0;
        public const int        GRIM_STATE_FIGHT                    = 1;
        public const int        GRIM_STATE_HEART_IS_HIT             = 2;
        public const int        GRIM_STATE_HIDDEN                   = 3;

        /// <summary>
        /// Indices into m_hPartArray, which needs PART_COUNT entries. ResetContent starts hiding
        /// renderers at PART_BODY, so the root renderer is left as it is.
        /// </summary>
        private const int       PART_ROOT                           = 0;
        private const int       PART_BODY                           = 1;
        private const int       PART_HEART                          = 2;
        private const int       PART_HEAD                           = 3;
        private const int       PART_COLLAR                         = 4;
        private const int       PART_LEFTCOAT                       = 5;
        private const int       PART_RIGHTCOAT                      = 6;
        private const int       PART_BG                             = 7;
        private const int       PART_SPECIALHEART                   = 8;
        private const int       PART_COUNT                          = 9;

        /// <summary>
        /// Indices for the transition animation array, TRANSANIM_COUNT in total.
        /// </summary>
        private const int       TRANSANIM_INTRO                     = 0;
        private const int       TRANSANIM_IDLE                      = 1;
        private const int       TRANSANIM_HITHEART                  = 2;
        private const int       TRANSANIM_COUNT                     = 3;

        /// <summary>
        /// Trigger IDs 0-11 belong to the intro and 12-19 to the idle heart; ANIMTRIGGER_COUNT
        /// covers all 20.
        /// </summary>
        private const int       ANIMTRIGGER_INTRO_BG_FADEIN         = 0;
        private const int       ANIMTRIGGER_INTRO_GRIM_FADEIN       = 1;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_01    = 2;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_02    = 3;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_03    = 4;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_04    = 5;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_05    = 6;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_06    = 7;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_07    = 8;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_08    = 9;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_09    = 10;
        private const int       ANIMTRIGGER_INTRO_GRIM_AND_BG_10    = 11;
        private const int       ANIMTRIGGER_IDLE_HEART_01           = 12;
        private const int       ANIMTRIGGER_IDLE_HEART_02           = 13;
        private const int       ANIMTRIGGER_IDLE_HEART_03           = 14;
        private const int       ANIMTRIGGER_IDLE_HEART_04           = 15;
        private const int       ANIMTRIGGER_IDLE_HEART_AUDIO_01     = 16;
        private const int       ANIMTRIGGER_IDLE_HEART_AUDIO_02     = 17;
        private const int       ANIMTRIGGER_IDLE_HEART_AUDIO_03     = 18;
        private const int       ANIMTRIGGER_IDLE_HEART_AUDIO_04     = 19;
        private const int       ANIMTRIGGER_COUNT                   = 20;

        /// <summary>
        /// Reset calls ResetContent only when this is true, because ResetContent reads parts,
        /// meshes and coat arrays.
        /// </summary>
        private bool    m_bContentInitiated                         = false;

        private int     m_nState                                    = -1;
        private float   m_fStateTime                                = 0f;

        private float   m_fCoatClothTimer                           = 0f;
        private float   m_fCoatClothTimeScaler                      = 1f;

        private float   m_fTimeSinceEffectSpawn                     = 0f;

        private bool    m_bTouchReleaseRequired                     = false;

        /// <summary>
        /// Raised by Reset.
        /// </summary>
        private bool    m_bCoatMaterialDirtyFlag                    = false;

        /// <summary>
        /// The current heart colour starts white, but Reset replaces it with the dark colour. The
        /// other colours are 0-255 channel values divided by 255.
        /// </summary>
        private Color   m_clrHeartCurrentColor                      = Color.white;
        private Color   m_clrHeartLightColor                        = Color.white;
        private Color   m_clrHeartHitColor                          = new Color(180f/255f, 170f/255f, 190f/255f);
        private Color   m_clrHeartDarkColor                         = new Color(17f/255f, 5f/255f, 12f/255f);

        /// <summary>
        /// Eight frame indices for the head idle loop.
        /// </summary>
        private readonly int[]  m_hGrimHeadIdleAnimSequence         = new int[] { 0, 3, 4, 
                                                                        3, 0, 1,
                                                                        2, 1 };

        /// <summary>
        /// Seven frame indices for the heart idle loop, rising from 0 to 3 and back to 0.
        /// </summary>
        private readonly int[]  m_hGrimHeartIdleAnimSequence        = new int[] { 0, 1, 
                                                                        2, 3, 
                                                                        2, 1, 
                                                                        0 };

        private int     m_nCurrentSpecialHeartAnimFrame             = 0;
        private float   m_fCurrentSpecialHeartAnimTime              = 0f;

        private int     m_nCurrentHitHeartSoundIndex                = 0;

        private SGGameUtils.SGTransitionAnimation2D                 m_hSpecialHeartExplodeTransAnim;

        private SGGameUtils.SGGameObject    m_hParent;
        private SGGameUtils.SGGameObject[]  m_hPartArray;

        /// <summary>
        /// -1 means no transition animation is playing; Reset restores this value.
        /// </summary>
        private int     m_nCurrentTransitionAnimState                   = -1;
        private float   m_fIdleTransitionAnimTime                       = 0f;
        private bool    m_bIdleTransitionAnimActive                     = false;
        private float   m_fCurrentTransitionAnimTime                    = 0f;

        /// <summary>
        /// Scratch record for transition values, cleared by ResetContent.
        /// </summary>
        private SGGameUtils.SGTransitionData                            m_hCurrentTransitionData;
        private SGGameUtils.SGTransitionAnimation2D[]                   m_hTransitionAnimation2DArray;

        //More animation trigger variables
        private int[]   m_hAnimationTriggerIndexTable;

        //Coat left and right
        private int                                                     m_nLeftCoatVertexCount                          = 0;
        private bool                                                    m_bLeftCoatTouchInProgress                      = false;
        private float                                                   m_fTargetLeftCoatMorphInterpolator              = 0f;
        private float                                                   m_fCurrentLeftCoatMorphInterpolator             = 0f;
        /// <summary>
        /// Handle from GetSpecialZoneHandle, set in the constructor and -1 before that.
        /// </summary>
        private int                                                     m_nLeftCoatSpecialZoneIndex                     = -1;
        private Material                                                m_hLeftCoatMaterial;
        private Vector3[]                                               m_hLeftCoatVertexArray;
        private MORPHVERTEX[]                                           m_hLeftCoatMorphData;

        /// <summary>
        /// Each vertex count bounds the loop that copies morph start positions into its vertex
        /// array, so both the array and the morph data need at least that many entries.
        /// </summary>
        private int                                                     m_nRightCoatVertexCount                         = 0;
        private bool                                                    m_bRightCoatTouchInProgress                     = false;
        private float                                                   m_fTargetRightCoatMorphInterpolator             = 0f;
        private float                                                   m_fCurrentRightCoatMorphInterpolator            = 0f;
        private int                                                     m_nRightCoatSpecialZoneIndex                    = -1;
        private Material                                                m_hRightCoatMaterial;
        private Vector3[]                                               m_hRightCoatVertexArray;
        private MORPHVERTEX[]                                           m_hRightCoatMorphData;

        //Room main fog
        private SGGameLogic.SGCustomFogLayer[]                          m_hGrimFogArray;
        private SGGameLogic.SGGrimParticleLayer                         m_hGrimParticleLayer;
        
        //Grim character blob gradient effects
        private SGGameUtils.SGGameObject                                m_hGrimBlob;
        private SGGameUtils.SGGameObject                                m_hGrimGradient;

        public SGGrim()
        {
            // Each lookup runs only while its static is null, so later instances reuse the
            // components the first one found.
            if (GameLogic == null) { GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic"); }
            if (GameUtils == null) { GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils"); }
            if (DeviceSpecific == null) { DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific"); }

            m_hGrimParticleLayer = new SGGrimParticleLayer(12, -220f, 220f, 112, 16);

            GameObject levelRoot = GameObject.Find("puzzle");
            // Holds GRIM_FOG_TOTALCOUNT layers. Both are attached under the "puzzle" object, use
            // the same "grimfog" name and have their first two arguments mirrored in sign.
            m_hGrimFogArray = new SGGameLogic.SGCustomFogLayer[GRIM_FOG_TOTALCOUNT];
            m_hGrimFogArray[0] = new SGGameLogic.SGCustomFogLayer(levelRoot, "grimfog", 0.5f,  1f, -120f,  -50f, 1f, 0.5f, Color.white, false);
            m_hGrimFogArray[1] = new SGGameLogic.SGCustomFogLayer(levelRoot, "grimfog", -0.5f, -1f, -120f,  -50f, 1f, 0.5f, Color.white, false);

            // The left and right coat input zones are requested with 8 and 16, and their handles
            // are kept in the coat fields.
            m_nLeftCoatSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle(8);
            m_nRightCoatSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle(16);
        }

        public void Reset()
        {
            // Puts Grim into the hidden state with every timer, touch flag and coat morph value
            // cleared.
            m_nState = GRIM_STATE_HIDDEN;
            m_fStateTime = 0f;

            m_fCoatClothTimer = 0f;
            m_fCoatClothTimeScaler = 1f;

            m_fTimeSinceEffectSpawn = 0f;

            m_bTouchReleaseRequired = false;

            m_nCurrentHitHeartSoundIndex = 0;

            m_nCurrentSpecialHeartAnimFrame = 0;
            m_fCurrentSpecialHeartAnimTime = 0f;

            m_fIdleTransitionAnimTime = 0f;
            m_bIdleTransitionAnimActive = false;
            m_nCurrentTransitionAnimState = -1;
            m_fCurrentTransitionAnimTime = 0f;

            // Marks the coat materials as needing a refresh after a reset.
            m_bCoatMaterialDirtyFlag = true;

            m_bLeftCoatTouchInProgress = false;
            m_fTargetLeftCoatMorphInterpolator = 0f;
            m_fCurrentLeftCoatMorphInterpolator = 0f;

            m_bRightCoatTouchInProgress = false;
            m_fTargetRightCoatMorphInterpolator = 0f;
            m_fCurrentRightCoatMorphInterpolator = 0f;

            // The heart colour restarts at the dark colour, matching the vertex colour
            // ResetContent writes.
            m_clrHeartCurrentColor = m_clrHeartDarkColor;

            for (int i = 0; i < GRIM_FOG_TOTALCOUNT; i++)
            {
                // Every fog layer is faded to 0.
                m_hGrimFogArray[i].ApplyFade(0f);
            }

            // Hides batch 12.
            GameUtils.BatchHandler.SetVisible(12, false);

            // Content reset runs last, and only once content has been initiated.
            if(m_bContentInitiated) { ResetContent(); }
        }

        private void ResetContent()
        {
            m_hCurrentTransitionData.Reset();

            GameUtils.GameObjectHandler.SetMeshVertexColor(m_hPartArray[PART_HEART], m_clrHeartDarkColor);

            // The chained assignment puts the parent's initial position into both its transition
            // data and its transform, so code reading either one sees the same start.
            m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition = m_hParent.vTransitionInitialPos;
            
            //Disable all mesh renderers
            for (int i = PART_BODY; i < PART_COUNT; i++)
            {
                // Starts at PART_BODY, so the root renderer keeps its setting.
                m_hPartArray[i].hRenderer.enabled = false;
            }
            
            //Setup initial position, rotation and scale
            for (int i = 0; i < PART_COUNT; i++)
            {
                // Every part, root included, gets its initial scale and position in both transform
                // and transition data, plus identity rotation.
                m_hPartArray[i].hTransform.localScale   = m_hPartArray[i].hTransitionData.vScale    = m_hPartArray[i].vTransitionInitialScale;
                m_hPartArray[i].hTransform.localPosition= m_hPartArray[i].hTransitionData.vPosition = m_hPartArray[i].vTransitionInitialPos;
                m_hPartArray[i].hTransform.localRotation= Quaternion.identity;
            }

            //Idle transition
            SetPartSprite(PART_HEAD, 0);
            SetPartSprite(PART_HEART, 0);
            SetPartSprite(PART_SPECIALHEART, 0);

            //Coat
            for (int i = 0; i < m_nLeftCoatVertexCount;  i++) { m_hLeftCoatVertexArray[i]  = m_hLeftCoatMorphData[i].vInitialPos; }
            // Unity copies the array assigned to Mesh.vertices, so these assignments after
            // restoring each vertex from vInitialPos are what reset the coat meshes.
            m_hPartArray[PART_LEFTCOAT].hMesh.vertices = m_hLeftCoatVertexArray;
            for (int i = 0; i < m_nRightCoatVertexCount; i++) { m_hRightCoatVertexArray[i] = m_hRightCoatMorphData[i].vInitialPos; }
            m_hPartArray[PART_RIGHTCOAT].hMesh.vertices = m_hRightCoatVertexArray;

            //Black hole effect
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimBlob, 0f);
            // The blob and gradient vertex alpha is set to 0.
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimGradient, 0f);
        }
    };
}
