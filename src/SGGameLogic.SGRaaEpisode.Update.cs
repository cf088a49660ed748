/*
 * Drives a scripted sequence for one episode as a per-frame state machine. While the episode is
 * active, each Update call adds the frame time to m_fStateTime, updates the Raa character, the two
 * owls and the doll, and runs the case for m_nState. Each case calls GotoState when a timer runs
 * out, an animation trigger finishes, a room index matches, the Raa character reaches a state, or
 * the player acts. Camera zoom, blur, fades and audio volumes are recomputed every frame, many of
 * them straight from m_fStateTime. OnOwlSingCallback ORs bits into m_nOwlPuzzleFlag, and case 9
 * reads and clears them to check the owl sequence.
 */
using UnityEngine;
public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGRaaEpisode : SGGameLogic.SGEpisode
    {
        /// <summary>
        /// Called once per frame with the frame time and the scroll values. The inactive branch
        /// only hides renderers. The active branch advances the state clock, runs the shared
        /// updates, runs one switch case and then the dynamic sounds.
        /// </summary>
        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            // While the episode is inactive nothing advances. In episodes below 3 the shed
            // renderer is switched off, and so are the flower path renderers in room 11.
            if (!IsEpisodeActive())
            {
                // The renderer is only written when it is still enabled, so once it has been
                // switched off later frames skip the write.
                if (GameLogic.EpisodeHandler.GetCurrentEpisode() < 3 && m_hShedInTheWoodsInst.hRenderer.enabled)
                {
                    m_hShedInTheWoodsInst.hRenderer.enabled = false;
                }
                if (GameLogic.EpisodeHandler.GetCurrentEpisode() < 3 && GameLogic.GetActiveRoomIndex() == 11)
                {
                    // The flower path has nine instances, indices 0 to 8, and the same count is
                    // used in case 7 and in the active-branch check below.
                    for (int i = 0; i < 9; i++)
                    {
                        m_hFlowerPathInstArray[i].hRenderer.enabled = false;
                    }
                }
            }
            else
            {
                // Cases read m_fStateTime as the time spent in the current state. Cases 10 and 13
                // also set it to zero themselves while they wait on the game state.
                m_fStateTime += fDeltaTime;
                // These four actors are updated on every active frame, whatever the current state
                // is.
                m_hRaa.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
                m_hLeftOwl.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
                m_hRightOwl.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
                m_hScaryDoll.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
                // Fireflies, fog and particle layers are only animated in states 11 to 13. Case 13
                // fades them using the same arrays.
                if (m_nState >= 11 && m_nState <= 13)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        // During a room transition the scroll delta passed in is zero, so these
                        // layers are not shifted by the transition's scrolling.
                        m_hFireFlyArray[i].Update(fDeltaTime, (!GameLogic.IsRoomTransitionInProgress()) ? fDeltaScrollOffset : 0f);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        m_hRaaTreeFogArray[i].ApplyDeltaOffset((!GameLogic.IsRoomTransitionInProgress()) ? fDeltaScrollOffset : 0f);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        m_hParticleLayerArray[i].Update(fDeltaTime, (!GameLogic.IsRoomTransitionInProgress()) ? fDeltaScrollOffset : 0f);
                    }
                }
                // In room 11 the flower path stays hidden until state 7, where case 7 reveals it
                // one flower at a time.
                if (GameLogic.GetActiveRoomIndex() == 11 && m_nState < 7)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        m_hFlowerPathInstArray[i].hRenderer.enabled = false;
                    }
                }
                // Each case either waits for a condition or plays a timed effect, and then moves
                // on with GotoState. GotoState can be called part way through a case, and the rest
                // of that case still runs in the same frame.
                switch (m_nState)
                {
                    // The opening zoom. The zoom argument of 2 - GetSmoothInterpolator(t/6) goes
                    // from 2 toward 1 over six seconds. The blur stays at 4 until t = 2 and then
                    // falls linearly to 0 at t = 5: at t = 3.5, s = 0.5 and the blur is 2.
                    case 0:
                        {
                            float r = 2f - GameUtils.GetSmoothInterpolator(m_fStateTime / 6f);
                            GameLogic.SetGameCameraCustomTransform(0f, 0f, r);
                            float s = 1f - Mathf.Clamp01((m_fStateTime - 2f) / 3f);
                            GameLogic.ApplyGameViewBlur(s * 4f);
                            if (m_fStateTime > 6f)
                            {
                                GotoState(1);
                            }
                            else if (GameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play)
                            {
                                GameLogic.RequestCutscene(GameLogic.GetActiveRoomScrollOffsetX());
                            }
                            break;
                        }
                    case 1:
                        // The state waits until room 18 is active and its horizontal scroll offset
                        // is within 96 of zero, in either direction.
                        if (GameLogic.GetActiveRoomIndex() == 18 && Mathf.Abs(GameLogic.GetActiveRoomScrollOffsetX()) < 96f)
                        {
                            GotoState(2);
                        }
                        break;
                    case 2:
                        {
                            // For the first five seconds, w = 1 - GetSmoothInterpolator((t -
                            // 1)/3.8) drives the view, vignette and colour-correction fades and
                            // the volume of audio category 103 together. The blur uses the
                            // complement 1 - w, times 4.
                            if (m_fStateTime < 5f)
                            {
                                float w = 1f - GameUtils.GetSmoothInterpolator((m_fStateTime - 1f) / 3.8f);
                                GameLogic.ApplyGameViewFade(w);
                                GameLogic.ApplyVignetteFade(w);
                                GameLogic.ApplyColorCorrectionFade(w);
                                float x = 1f - w;
                                GameLogic.ApplyGameViewBlur(x * 4f);
                                GameUtils.AudioHandler.SetAudioCategoryVolume(103, w);
                            }
                            // The check is strictly greater than 5, so at exactly t = 5 neither
                            // block runs. After that, room 18 is reset and the fade and blur are
                            // pinned to 1 and 0 on every frame it is still the active room.
                            if (m_fStateTime > 5f)
                            {
                                if (GameLogic.GetActiveRoomIndex() == 18)
                                {
                                    GameLogic.ResetActiveRoom();
                                    GameLogic.ApplyGameViewFade(1f);
                                    GameLogic.ApplyGameViewBlur(0f);
                                }
                                // The key fades in over two seconds after t = 5. At t = 6, y =
                                // 0.5, and at t = 7 it is fully visible. The key is only updated
                                // from this point on.
                                float y = Mathf.Clamp01((m_fStateTime - 5f) / 2f);
                                m_hRaaKey.ApplyFade(y);
                                m_hRaaKey.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
                            }
                            // The state leaves at t > 11, six seconds after the key starts to
                            // appear.
                            if (m_fStateTime > 11f)
                            {
                                GotoState(3);
                            }
                            break;
                        }
                    case 3:
                        {
                            m_hRaaKey.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
                            // All 26 parts are posed from their animation at m_fStateTime. The z
                            // value is then put back to its initial value, so the animation cannot
                            // change the parts' depth order, and the result is copied to the
                            // transforms.
                            for (int i = 0; i < 26; i++)
                            {
                                m_hStealPartAnimArray[i].ApplyValues(m_fStateTime, m_hStealPartInstArray[i].hTransitionData);
                                m_hStealPartInstArray[i].hTransitionData.vPosition.z = m_hStealPartInstArray[i].vTransitionInitialPos.z;
                                m_hStealPartInstArray[i].hTransitionData.CopyToTransform(m_hStealPartInstArray[i].hTransform);
                            }
                            // Trigger 0 raises the colour scaler of scene material 16 along its
                            // interpolator. Once it has finished, the scaler is held at exactly 1.
                            if (IsAnimationTriggerActive(0))
                            {
                                GameLogic.SetSceneMaterialColorScaler(16, GetAnimationTriggerInterpolator(0));
                            }
                            else if (IsAnimationTriggerFinished(0))
                            {
                                GameLogic.SetSceneMaterialColorScaler(16, 1f);
                            }
                            if (IsAnimationTriggerActive(1))
                            {
                                // The interpolator times 5, truncated, picks sprite 0 to 4 during
                                // the trigger. For example, 0.5 gives sprite 2. Only an
                                // interpolator of exactly 1 reaches sprite 5, which the finished
                                // branch sets.
                                int nKeySprite = (int)(GetAnimationTriggerInterpolator(1) * 5f);
                                m_hRaaKey.SetSprite(nKeySprite);
                            }
                            else if (IsAnimationTriggerFinished(1))
                            {
                                m_hRaaKey.SetSprite(5);
                            }
                            // Trigger 5 fades the key out and shrinks it to 80% of its scale,
                            // using 1 - 0.2 × interpolator. When the trigger finishes, the key is
                            // Reset.
                            if (IsAnimationTriggerActive(5))
                            {
                                float fKeyFade = GetAnimationTriggerInterpolator(5);
                                m_hRaaKey.ApplyFade(1f - fKeyFade);
                                m_hRaaKey.ApplyScaleFactor(1f - fKeyFade * 0.2f);
                            }
                            else if (IsAnimationTriggerFinished(5))
                            {
                                m_hRaaKey.Reset();
                            }
                            // Trigger 6 takes the material scaler back down from 1 to 0. Its
                            // finishing is what ends the state, and triggers 2, 3 and 4 below are
                            // still applied in that final frame.
                            if (IsAnimationTriggerActive(6))
                            {
                                GameLogic.SetSceneMaterialColorScaler(16, 1f - GetAnimationTriggerInterpolator(6));
                            }
                            else if (IsAnimationTriggerFinished(6))
                            {
                                GotoState(4);
                            }
                            // Trigger 2 ramps a single vertex-colour value on steal parts 2 and 3
                            // together, and leaves them at 1 when it is done.
                            if (IsAnimationTriggerActive(2))
                            {
                                float fColor = GetAnimationTriggerInterpolator(2);
                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hStealPartInstArray[2], fColor);
                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hStealPartInstArray[3], fColor);
                            }
                            else if (IsAnimationTriggerFinished(2))
                            {
                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hStealPartInstArray[2], 1f);
                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hStealPartInstArray[3], 1f);
                            }
                            // Steal part 1's alpha is raised by trigger 3 and lowered by trigger
                            // 4. Both blocks write the same part, and in a frame where both act,
                            // trigger 4's value is the one kept because it is written last.
                            if (IsAnimationTriggerActive(3))
                            {
                                float alpha = GetAnimationTriggerInterpolator(3);
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hStealPartInstArray[1], alpha);
                            }
                            else if (IsAnimationTriggerFinished(3))
                            {
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hStealPartInstArray[1], 1f);
                            }
                            if (IsAnimationTriggerActive(4))
                            {
                                float alpha2 = 1f - GetAnimationTriggerInterpolator(4);
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hStealPartInstArray[1], alpha2);
                            }
                            else if (IsAnimationTriggerFinished(4))
                            {
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hStealPartInstArray[1], 0f);
                            }
                            break;
                        }
                    case 4:
                        {
                            // From t = 1 to t = 4 the fades and audio category 103 rise through
                            // the smooth interpolator, while the blur falls linearly from 4 to 0.
                            // The state ends just after the fade window, at t > 4.
                            float fFade = GameUtils.GetSmoothInterpolator((m_fStateTime - 1f) / 3f);
                            GameLogic.ApplyGameViewFade(fFade);
                            GameLogic.ApplyVignetteFade(fFade);
                            GameLogic.ApplyColorCorrectionFade(fFade);
                            GameUtils.AudioHandler.SetAudioCategoryVolume(103, fFade);
                            float fBlur = 1f - Mathf.Clamp01((m_fStateTime - 1f) / 3f);
                            GameLogic.ApplyGameViewBlur(fBlur * 4f);
                            if (m_fStateTime > 4f)
                            {
                                GotoState(5);
                            }
                            break;
                        }
                    case 5:
                        // Cases 5, 6 and 8 only wait on the Raa character. State 5 waits until its
                        // state is above 1. State 6 waits until it is back at state 0 while in
                        // room 12.
                        if (m_hRaa.GetCurrentState() > 1)
                        {
                            GotoState(6);
                        }
                        break;
                    case 6:
                        if (m_hRaa.GetCurrentState() == 0 && m_hRaa.GetCurrentRoomIndex() == 12)
                        {
                            GotoState(7);
                        }
                        break;
                    case 7:
                        {
                            // The target index is floor(t/0.25); at t = 0.6 it is 2. The index
                            // only moves by one per frame, so if a frame is longer than 0.25 s it
                            // catches up over the following frames instead of skipping a flower.
                            // One effect 5 is spawned at each flower's position, for indices up to
                            // 8.
                            if (m_nFlowerPathEffectIndex != (int)(m_fStateTime / 0.25f))
                            {
                                m_nFlowerPathEffectIndex++;
                                if (m_nFlowerPathEffectIndex < 9)
                                {
                                    GameLogic.EffectHandler.SpawnEffect(5, m_hFlowerPathInstArray[m_nFlowerPathEffectIndex].hTransform.position.x, m_hFlowerPathInstArray[m_nFlowerPathEffectIndex].hTransform.position.y);
                                }
                            }
                            for (int i = 0; i < 9; i++)
                            {
                                // Flower i starts to fade in at t = i × 0.25 and is fully opaque
                                // one second later. Flower 8 starts at t = 2 and is opaque at t =
                                // 3. A renderer is only enabled once its alpha is above zero.
                                float fAlpha = Mathf.Clamp01(m_fStateTime - (float)i * 0.25f);
                                m_hFlowerPathInstArray[i].hRenderer.enabled = (fAlpha > 0f);
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hFlowerPathInstArray[i], fAlpha);
                            }
                            if (m_fStateTime > 5f)
                            {
                                GotoState(8);
                            }
                            break;
                        }
                    case 8:
                        // This state waits for the Raa character to reach state 7 before the owl
                        // puzzle starts.
                        if (m_hRaa.GetCurrentState() == 7)
                        {
                            GotoState(9);
                        }
                        break;
                    case 9:
                        // Owl input is only used while room 12 is active. Until then, bits set by
                        // OnOwlSingCallback stay in m_nOwlPuzzleFlag.
                        if (GameLogic.GetActiveRoomIndex() == 12 && m_nOwlPuzzleFlag != 0)
                        {
                            // The achievement sequence is skipped once achievement 5 is completed.
                            // An entry of -1 expects the bit-1 owl and an entry of 1 expects the
                            // bit-16 owl. m_nOwlAchievementCorrectCount indexes the entry still to
                            // match, from 0 to 9, so the solution needs at least ten entries.
                            if (!CoreLogic.GameProfile.IsAchievementCompleted(5))
                            {
                                if ((m_nOwlPuzzleFlag & 1) != 0 && m_hOwlAchievementSolution[m_nOwlAchievementCorrectCount] == -1 || (m_nOwlPuzzleFlag & 16) != 0 && m_hOwlAchievementSolution[m_nOwlAchievementCorrectCount] == 1)
                                {
                                    // Ten matches in a row post achievement 5 and reset the count
                                    // to zero.
                                    m_nOwlAchievementCorrectCount++;
                                    if (m_nOwlAchievementCorrectCount >= 10)
                                    {
                                        m_nOwlAchievementCorrectCount = 0;
                                        GameLogic.SaveAndPostAchievement(5);
                                    }
                                }
                                else if ((m_nOwlPuzzleFlag & 1) != 0 && m_hOwlAchievementSolution[0] == -1 || (m_nOwlPuzzleFlag & 16) != 0 && m_hOwlAchievementSolution[0] == 1)
                                {
                                    m_nOwlAchievementCorrectCount = 1;
                                }
                                else
                                {
                                    m_nOwlAchievementCorrectCount = 0;
                                }
                            }
                            // The last eight inputs are kept as a sliding window. The oldest is
                            // dropped, the newest raw flag is added at index 7, and the flag is
                            // cleared so each song is counted only once. The window stores the raw
                            // value: 1, 16, or 17 if both owls sang in one frame.
                            for (int i = 0; i < 7; i++)
                            {
                                m_hOwlPuzzleCurrentInput[i] = m_hOwlPuzzleCurrentInput[i + 1];
                            }
                            m_hOwlPuzzleCurrentInput[7] = m_nOwlPuzzleFlag;
                            m_nOwlPuzzleFlag = 0;
                            bool bSolved = true;
                            // Every one of the eight slots must equal m_hOwlPuzzleSolution at the
                            // same position, so the last eight inputs must match the solution in
                            // order.
                            for (int i = 0; i < 8; i++)
                            {
                                if (m_hOwlPuzzleCurrentInput[i] != m_hOwlPuzzleSolution[i])
                                {
                                    bSolved = false;
                                }
                            }
                            if (bSolved)
                            {
                                GotoState(10);
                            }
                        }
                        break;
                    case 10:
                        {
                            // While the game state is below GAMESTATE_Play the clock is held at
                            // zero, so the sequence below does not start. On each frame the state
                            // equals GAMESTATE_Play, a cutscene is requested and the jingle is
                            // played.
                            if (GameLogic.GetCurrentState() < SGGameLogic.GAMESTATE_Play)
                            {
                                m_fStateTime = 0f;
                            }
                            else if (GameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play)
                            {
                                GameLogic.RequestCutscene(0f);
                                GameLogic.PlayGameAudio(SFX_JINGLE_OWLPUZZLE_COMPLETE, false);
                            }
                            if (m_fStateTime < 8f)
                            {
                                float fIntensity = 0f;
                                if (m_fStateTime < 6f)
                                {
                                    // The shake intensity rises from 1 to 2 over the first four
                                    // seconds and holds at 2 until t = 6. From t = 6 to t = 8 it
                                    // falls back to 1, using 2 - (t - 6)/2.
                                    fIntensity = 1f + Mathf.Clamp01(m_fStateTime / 4f);
                                    ProcessGameWorldShake(fDeltaTime, fIntensity);
                                }
                                else
                                {
                                    fIntensity = 2f - Mathf.Max(m_fStateTime - 6f, 0f) / 2f;
                                    ProcessGameWorldShake(fDeltaTime, fIntensity);
                                }
                                // The door scale argument is 1 until t = 1 and then drops by 0.125
                                // per second. It is 0.5 at t = 5 and 0.125 at t = 8, where the
                                // update stops.
                                float fDoorScale = GameUtils.GetSmoothInterpolator(1f - Mathf.Max(m_fStateTime - 1f, 0f) * 0.125f);
                                ApplyDoorEntranceScale(fDoorScale);
                            }
                            if (m_fStateTime > 14f)
                            {
                                GotoState(11);
                            }
                            else if (m_fStateTime > 4f)
                            {
                                // After t = 4 the zoom eases in with an argument that reaches 0.5
                                // at t = 9. After t = 9 a further 0.2 per second is added, so at t
                                // = 14 that extra term is 1.0. The camera offset takes the shake
                                // values stored by ProcessGameWorldShake.
                                float fZoom = 1f + GameUtils.GetSmoothInterpolator(Mathf.Min(m_fStateTime - 4f, 5f) * 0.1f);
                                if (m_fStateTime >= 9f)
                                {
                                    fZoom += (m_fStateTime - 9f) * 0.2f;
                                }
                                GameLogic.SetGameCameraCustomTransform(m_fGameWorldShakeX, m_fGameWorldShakeY, fZoom);
                                // The view, vignette, colour correction and the woods ambience all
                                // fade linearly from t = 4 and reach zero at t = 13.5, half a
                                // second before the state changes.
                                float fFade = 1f - Mathf.Clamp01((m_fStateTime - 4f) / 9.5f);
                                GameLogic.ApplyGameViewFade(fFade);
                                GameLogic.ApplyVignetteFade(fFade);
                                GameLogic.ApplyColorCorrectionFade(fFade);
                                GameLogic.SetGameAudioVolume(MUSIC_AMBIENCE_WOODS, fFade);
                            }
                            break;
                        }
                    case 11:
                        {
                            // The slide distance eases from 0 to GAMESCENE_HALFWIDTH + 64 over
                            // eight seconds. Parts 0 and 2 move left by it and parts 1 and 3 move
                            // right, and the new positions are written into their batch data.
                            float fSlide = GameUtils.GetSmoothInterpolator(m_fStateTime / 8f) * ((float)DeviceSpecific.GAMESCENE_HALFWIDTH + 64f);
                            m_hTreeIntroPartInstArray[0].hTransitionData.vPosition.x = m_hTreeIntroPartInstArray[0].vTransitionInitialPos.x - fSlide;
                            m_hTreeIntroPartInstArray[2].hTransitionData.vPosition.x = m_hTreeIntroPartInstArray[2].vTransitionInitialPos.x - fSlide;
                            m_hTreeIntroPartInstArray[1].hTransitionData.vPosition.x = m_hTreeIntroPartInstArray[1].vTransitionInitialPos.x + fSlide;
                            m_hTreeIntroPartInstArray[3].hTransitionData.vPosition.x = m_hTreeIntroPartInstArray[3].vTransitionInitialPos.x + fSlide;
                            for (int i = 0; i < 4; i++)
                            {
                                GameUtils.BatchHandler.UpdateBatchTransitionData(m_hTreeIntroPartInstArray[i].nBatchID, m_hTreeIntroPartInstArray[i].nBatchIndex, m_hTreeIntroPartInstArray[i].hTransitionData);
                            }
                            // The colour of parts 2 and 3 is 0 until the slide reaches 16 and
                            // rises to 1 at 48. At a slide of 32 it is 0.5. Past 48 it is no
                            // longer written, so the last value set below 48 remains.
                            if (fSlide < 48f)
                            {
                                float fColor = Mathf.Max(fSlide - 16f, 0f) / 32f;
                                GameUtils.BatchHandler.UpdateBatchColorDataSingleValue(m_hTreeIntroPartInstArray[2].nBatchID, m_hTreeIntroPartInstArray[2].nBatchIndex, fColor);
                                GameUtils.BatchHandler.UpdateBatchColorDataSingleValue(m_hTreeIntroPartInstArray[3].nBatchID, m_hTreeIntroPartInstArray[3].nBatchIndex, fColor);
                            }
                            if (m_fStateTime < 8f)
                            {
                                // The intro sound and the tree ambience rise linearly to full
                                // volume over the eight seconds of the slide.
                                GameLogic.SetGameAudioVolume(SFX_RAAWOODS_INTRO, m_fStateTime / 8f);
                                GameLogic.SetGameAudioVolume(MUSIC_AMBIENCE_RAATREE, m_fStateTime / 8f);
                            }
                            if (m_fStateTime > 8f)
                            {
                                GotoState(12);
                            }
                            break;
                        }
                    case 12:
                        {
                            // The current loop fades in over four seconds from when it started
                            // playing. The loop's audio id is SFX_RAATREE_PUZZLE_LOOP_01 plus the
                            // number of correct steps, so the loop ids for each step are
                            // consecutive.
                            m_fTimeSincePuzzleLoopPlay += fDeltaTime;
                            if (m_fTimeSincePuzzleLoopPlay < 4f)
                            {
                                m_fTreePuzzleCurrentLoopVolume = Mathf.Clamp01(m_fTimeSincePuzzleLoopPlay / 4f);
                                GameLogic.SetGameAudioVolume(SFX_RAATREE_PUZZLE_LOOP_01 + m_nTreePuzzleCorrectCount, m_fTreePuzzleCurrentLoopVolume);
                            }
                            // During a room transition the background layer 4 zooms one step
                            // further. With two correct steps, the offset moves from -16 to -24
                            // and the scale from 1.08 to 1.12 as the early fade value falls. The
                            // loop volume also follows the late fade value.
                            if (GameLogic.IsRoomTransitionInProgress())
                            {
                                float fZoomProgress = 1f - GameLogic.GetRoomTransitionEarlyFadeValue();
                                float fOffsetY = Mathf.Lerp((float)m_nTreePuzzleCorrectCount * -8f, (m_nTreePuzzleCorrectCount + 1) * -8f, fZoomProgress);
                                float fScale = 1f + Mathf.Lerp((float)m_nTreePuzzleCorrectCount * 0.04f, (m_nTreePuzzleCorrectCount + 1) * 0.04f, fZoomProgress);
                                GameLogic.EnviroHandler.ApplyBgndOffsetY(4, fOffsetY);
                                GameLogic.EnviroHandler.ApplyBgndScaleFactor(4, fScale);
                                GameLogic.SetGameAudioVolume(SFX_RAATREE_PUZZLE_LOOP_01 + m_nTreePuzzleCorrectCount, m_fTreePuzzleCurrentLoopVolume * GameLogic.GetRoomTransitionLateFadeValue());
                            }
                            else if (m_fTimeSinceWrongPath < 1f)
                            {
                                // After a wrong path, layer 4 eases back over one second from the
                                // depth of the old correct count plus one to its neutral offset
                                // and scale.
                                m_fTimeSinceWrongPath += fDeltaTime;
                                float fSmoothInterpolator = GameUtils.GetSmoothInterpolator(m_fTimeSinceWrongPath / 1f);
                                float fOffsetY = Mathf.Lerp((m_nTreePuzzleOldCorrectCount + 1) * -8f, 0f, fSmoothInterpolator);
                                float fScale = 1f + Mathf.Lerp((m_nTreePuzzleOldCorrectCount + 1) * 0.04f, 0f, fSmoothInterpolator);
                                GameLogic.EnviroHandler.ApplyBgndOffsetY(4, fOffsetY);
                                GameLogic.EnviroHandler.ApplyBgndScaleFactor(4, fScale);
                                float fBlur = Mathf.Clamp01(m_fTimeSinceWrongPath / 1f);
                                // The blur rises to 3 until the fraction reaches
                                // 0.4, then falls by 3 per 0.6 of the
                                // fraction.
                                if (fBlur < 0.4f)
                                {
                                    GameLogic.ApplyGameViewBlur(fBlur / 0.4f * 3f);
                                }
                                else
                                {
                                    GameLogic.ApplyGameViewBlur(3f - (fBlur - 0.4f) / 0.6f * 3f);
                                }
                                // On the frame the second is up, the offset and scale are set
                                // exactly to 0 and 1, and the branch does not run again until
                                // m_fTimeSinceWrongPath is set below 1.
                                if (m_fTimeSinceWrongPath >= 1f)
                                {
                                    GameLogic.EnviroHandler.ApplyBgndOffsetY(4, 0f);
                                    GameLogic.EnviroHandler.ApplyBgndScaleFactor(4, 1f);
                                }
                            }
                            // All eight puzzle paths are updated on every frame of this state,
                            // including during transitions.
                            for (int i = 0; i < 8; i++)
                            {
                                m_hTreePuzzlePathArray[i].Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
                            }
                            break;
                        }
                    case 13:
                        {
                            // By default the fade falls from 1 to 0 over eight seconds. Below
                            // GAMESTATE_Play it instead rises over five seconds, using t × 0.2.
                            float fFade = 1f - Mathf.Clamp01(m_fStateTime / 8f);
                            if (GameLogic.GetCurrentState() < SGGameLogic.GAMESTATE_Play)
                            {
                                fFade = Mathf.Clamp01(m_fStateTime * 0.2f);
                            }
                            else if (GameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play)
                            {
                                m_fStateTime = 0f;
                                GameLogic.RequestCutscene(0f, true);
                                m_hRaa.GotoState(5);
                            }
                            else
                            {
                                // Above GAMESTATE_Play the tree ambience fades out over eight
                                // seconds, on the same curve as the default fade.
                                GameLogic.SetGameAudioVolume(MUSIC_AMBIENCE_RAATREE, 1f - Mathf.Clamp01(m_fStateTime / 8f));
                            }
                            // The same fade value is applied to the vignette and to every firefly,
                            // fog and particle layer that the shared block updates in this state.
                            GameLogic.ApplyVignetteFade(fFade);
                            for (int i = 0; i < 12; i++)
                            {
                                m_hFireFlyArray[i].ApplyFade(fFade);
                            }
                            for (int i = 0; i < 3; i++)
                            {
                                m_hRaaTreeFogArray[i].ApplyFade(fFade);
                            }
                            for (int i = 0; i < 3; i++)
                            {
                                m_hParticleLayerArray[i].ApplyFade(fFade);
                            }
                            // The outro starts when the Raa character reaches state 7.
                            if (m_hRaa.GetCurrentState() == 7)
                            {
                                GotoState(14);
                            }
                            break;
                        }
                    case 14:
                        {
                            // A cutscene is requested on each frame of this state in which the
                            // game state equals GAMESTATE_Play.
                            if (GameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play)
                            {
                                GameLogic.RequestCutscene(0f);
                            }
                            if (m_fStateTime < 6f)
                            {
                                // The fade stays at 0 until t = 2 and reaches 1 at t = 5. The
                                // vignette is left alone while the game state is GAMESTATE_Intro.
                                float fFade = Mathf.Clamp01((m_fStateTime - 2f) / 3f);
                                if (GameLogic.GetCurrentState() != SGGameLogic.GAMESTATE_Intro)
                                {
                                    GameLogic.ApplyVignetteFade(fFade);
                                }
                                GameLogic.ApplyGameViewFade(fFade);
                                GameLogic.ApplyColorCorrectionFade(fFade);
                                GameUtils.AudioHandler.SetAudioCategoryVolume(103, fFade);
                            }
                            if (m_fStateTime < 12f)
                            {
                                // The zoom eases from 2 to 1 over eleven seconds. The vertical
                                // offset is (zoom - 1) × -128, so it moves from -128 to 0 as the
                                // camera zooms out.
                                float fZoom = 2f - GameUtils.GetSmoothInterpolator(m_fStateTime / 11f) * 1f;
                                GameLogic.SetGameCameraCustomTransform(0f, (fZoom - 1f) * -128f, fZoom);
                            }
                            // After t = 13 both blood renderers are switched off, on every frame
                            // from then on.
                            if (m_fStateTime > 13f)
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    m_hTreeOutroBloodArray[i].hRenderer.enabled = false;
                                }
                            }
                            else if (m_fStateTime > 11f)
                            {
                                // Between t = 11 and t = 13, the blood frame runs from 1 to 6 at
                                // three frames per second. For example, t = 12 gives (1/2) × 6 =
                                // 3, so frame 4. The sound only starts on a frame change when it
                                // is not already playing.
                                int nBloodFrame = 1 + Mathf.Clamp((int)((m_fStateTime - 11f) / 2f * 6f), 0, 5);
                                if (m_nCurrentBloodAnimFrame != nBloodFrame)
                                {
                                    SetTreeOutroBloodSprite(nBloodFrame);
                                    if (!GameLogic.IsGameAudioPlaying(SFX_RAAWOODS_OUTRO_BLOOD))
                                    {
                                        GameLogic.PlayGameAudio(SFX_RAAWOODS_OUTRO_BLOOD, false);
                                    }
                                }
                                // The alpha drops by 3 per second and is clamped at 0. Only the
                                // first blood element gets this alpha.
                                m_fTreeOutroBloodAlpha -= fDeltaTime * 3f;
                                m_fTreeOutroBloodAlpha = Mathf.Clamp01(m_fTreeOutroBloodAlpha);
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hTreeOutroBloodArray[0], m_fTreeOutroBloodAlpha);
                            }
                            // The tree outro parts are posed from their animations between t = 14
                            // and t = 18.5, timed from t = 14. Indices 12 to 15 and 31 are skipped
                            // and keep their poses. The z value is reset as in case 3.
                            if (m_fStateTime > 14f && m_fStateTime < 18.5f)
                            {
                                float fStateTime = Mathf.Max(m_fStateTime - 14f, 0f);
                                for (int i = 0; i < TREEOUTROPART_COUNT; i++)
                                {
                                    switch (i)
                                    {
                                        case 12:
                                        case 13:
                                        case 14:
                                        case 15:
                                        case 31:
                                            continue;
                                    }
                                    m_hTreeOutroPartAnimArray[i].ApplyValues(fStateTime, m_hTreeOutroPartInstArray[i].hTransitionData);
                                    m_hTreeOutroPartInstArray[i].hTransitionData.vPosition.z = m_hTreeOutroPartInstArray[i].vTransitionInitialPos.z;
                                    m_hTreeOutroPartInstArray[i].hTransitionData.CopyToTransform(m_hTreeOutroPartInstArray[i].hTransform);
                                }
                                if (!GameLogic.IsGameAudioPlaying(SFX_RAAWOODS_OUTRO_LEAVES))
                                {
                                    GameLogic.PlayGameAudio(SFX_RAAWOODS_OUTRO_LEAVES, false);
                                }
                            }
                            // The door entrance shrinks from 1 to 0.5 between t = 18 and t = 22.
                            // Case 14 later grows it back between t = 22 and t = 26.
                            if (m_fStateTime > 18f && m_fStateTime < 22f)
                            {
                                float fDoorScale = 1f - GameUtils.GetSmoothInterpolator((m_fStateTime - 18f) / 4f) * 0.5f;
                                ApplyDoorEntranceScale(fDoorScale);
                                if (!GameLogic.IsGameAudioPlaying(SFX_RAAWOODS_OUTRO_KEY))
                                {
                                    GameLogic.PlayGameAudio(SFX_RAAWOODS_OUTRO_KEY, false);
                                }
                            }
                            if (m_fStateTime > 20.5f)
                            {
                                // The key fades in over one second from t = 20.5. The blob alpha
                                // pulses between 0.1 and 0.5 and is scaled by the key fade. The
                                // key effects only start once the fade passes 0.25, at t = 20.75.
                                float fKeyFade = Mathf.Clamp01(m_fStateTime - 20.5f);
                                m_hWaterKeyBlobInst.hRenderer.enabled = true;
                                m_hWaterKeyPartArray[0].hRenderer.enabled = true;
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hWaterKeyPartArray[0], fKeyFade);
                                float alpha = 0.3f + Mathf.Sin(GameLogic.GetTotalGameTime() * 6f) * 0.2f;
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hWaterKeyBlobInst, alpha * fKeyFade);
                                if (fKeyFade > 0.25f)
                                {
                                    m_hWaterKeyEffects.Update(fDeltaTime, m_hWaterKeyParent);
                                }
                                // The scale grows from 0.6 over 2 s by 0.4.
                                float fKeyScale = 0.6f + Mathf.Clamp01((m_fStateTime - 20.5f) / 2f) * 0.4f;
                                m_hWaterKeyParent.hTransitionData.vScale.x = (m_hWaterKeyParent.hTransitionData.vScale.y = fKeyScale);
                                m_hWaterKeyParent.hTransform.localScale = m_hWaterKeyParent.hTransitionData.vScale;
                                // The key sways up to 10 units in x and in y, with y at three
                                // times the frequency of x. The sway is scaled by the fade, so it
                                // starts from the rest position.
                                float fWobbleX = Mathf.Sin(GameLogic.GetTotalGameTime()) * 10f;
                                float fWobbleY = Mathf.Sin(GameLogic.GetTotalGameTime() * 3f) * 10f;
                                m_hWaterKeyParent.hTransitionData.vPosition.x = m_hWaterKeyParent.vTransitionInitialPos.x + fWobbleX * fKeyFade;
                                m_hWaterKeyParent.hTransitionData.vPosition.y = m_hWaterKeyParent.vTransitionInitialPos.y + fWobbleY * fKeyFade;
                                m_hWaterKeyParent.hTransform.localPosition = m_hWaterKeyParent.hTransitionData.vPosition;
                            }
                            // Door entrance scale eases from 0.5 back to 1 over four seconds.
                            if (m_fStateTime > 22f && m_fStateTime < 26f)
                            {
                                float fDoorScale = 0.5f + GameUtils.GetSmoothInterpolator((m_fStateTime - 22f) / 4f) * 0.5f;
                                ApplyDoorEntranceScale(fDoorScale);
                            }
                            if (m_fStateTime > 26f)
                            {
                                GotoState(15);
                            }
                            break;
                        }
                    case 15:
                        {
                            // The key idles with the full sway and the pulsing blob, and waits for
                            // a tap.
                            float fWobbleX = Mathf.Sin(GameLogic.GetTotalGameTime()) * 10f;
                            float fWobbleY = Mathf.Sin(GameLogic.GetTotalGameTime() * 3f) * 10f;
                            m_hWaterKeyParent.hTransitionData.vPosition.x = m_hWaterKeyParent.vTransitionInitialPos.x + fWobbleX;
                            m_hWaterKeyParent.hTransitionData.vPosition.y = m_hWaterKeyParent.vTransitionInitialPos.y + fWobbleY;
                            m_hWaterKeyParent.hTransform.localPosition = m_hWaterKeyParent.hTransitionData.vPosition;
                            float alpha2 = 0.3f + Mathf.Sin(GameLogic.GetTotalGameTime() * 6f) * 0.2f;
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hWaterKeyBlobInst, alpha2);
                            m_hWaterKeyEffects.Update(fDeltaTime, m_hWaterKeyParent);
                            // The hit box is 48 wide and 128 high, centred on the key's transition
                            // position. m_bTouchReleaseRequired becomes true after the first frame
                            // of any touch, so only a touch that starts inside the box counts. A
                            // touch that starts outside and slides in does not count until the
                            // finger is lifted and pressed again.
                            if (GameUtils.InputHandler.IsTouchInProgress())
                            {
                                Rect rect = default(Rect);
                                rect.x = m_hWaterKeyParent.hTransitionData.vPosition.x - 24f;
                                rect.y = m_hWaterKeyParent.hTransitionData.vPosition.y - 64f;
                                rect.width = 48f;
                                rect.height = 128f;
                                if (!m_bTouchReleaseRequired && rect.Contains(GameLogic.GetInputWorldPos()))
                                {
                                    GotoState(16);
                                }
                                m_bTouchReleaseRequired = true;
                            }
                            else
                            {
                                m_bTouchReleaseRequired = false;
                            }
                            break;
                        }
                    case 16:
                        {
                            // All 27 water key parts are posed from their animations at
                            // m_fStateTime, with z reset to its initial value.
                            for (int i = 0; i < 27; i++)
                            {
                                m_hWaterKeyPartAnimArray[i].ApplyValues(m_fStateTime, m_hWaterKeyPartArray[i].hTransitionData);
                                m_hWaterKeyPartArray[i].hTransitionData.vPosition.z = m_hWaterKeyPartArray[i].vTransitionInitialPos.z;
                                m_hWaterKeyPartArray[i].hTransitionData.CopyToTransform(m_hWaterKeyPartArray[i].hTransform);
                            }
                            // Splash i is shown while trigger 11 + i is active and hidden once it
                            // has finished.
                            for (int i = 0; i < 5; i++)
                            {
                                if (IsAnimationTriggerActive(11 + i))
                                {
                                    m_hWaterSplashArray[i].hRenderer.enabled = true;
                                    // The interpolator times 8 gives frame 0 to 8 in a 3 × 3 grid
                                    // of 0.0625 × 0.03125 UV cells. The column is frame mod 3 and
                                    // the row is frame divided by 3. Frame 4 gives u = 0.484375, v
                                    // = 0.421875.
                                    int nSplashFrame = (int)(GetAnimationTriggerInterpolator(11 + i) * 8f);
                                    GameUtils.GameObjectHandler.SetPolygonUV(m_hWaterSplashArray[i].hMesh, 0.0625f, 0.03125f, 0.421875f + 0.0625f * (float)(nSplashFrame % 3), 0.453125f - 0.03125f * (float)(nSplashFrame / 3));
                                }
                                else if (IsAnimationTriggerFinished(11 + i))
                                {
                                    m_hWaterSplashArray[i].hRenderer.enabled = false;
                                }
                            }
                            if (IsAnimationTriggerActive(7))
                            {
                                // Trigger 7 moves the key sprite through 1 to 4 (5 only at an
                                // interpolator of exactly 1). Once the trigger has finished the
                                // sprite is set to 5.
                                int nKeySprite = 1 + (int)(GetAnimationTriggerInterpolator(7) * 4f);
                                SetWaterKeySprite(nKeySprite);
                            }
                            else if (IsAnimationTriggerFinished(7))
                            {
                                SetWaterKeySprite(5);
                            }
                            // Once trigger 8 has finished, parts 1 to 26 are enabled on every
                            // frame. Part 0, the whole key, is handled by trigger 9.
                            if (IsAnimationTriggerFinished(8))
                            {
                                for (int i = 0; i < 26; i++)
                                {
                                    m_hWaterKeyPartArray[1 + i].hRenderer.enabled = true;
                                }
                            }
                            // Trigger 9 fades out part 0 and then hides it. Trigger 10 does the
                            // same to parts 1 to 26. Because trigger 8's block runs earlier in the
                            // same frame, it re-enables parts 1 to 26, and trigger 10's hide only
                            // holds for the rest of that frame.
                            if (IsAnimationTriggerActive(9))
                            {
                                float alpha3 = 1f - GetAnimationTriggerInterpolator(9);
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hWaterKeyPartArray[0], alpha3);
                            }
                            else if (IsAnimationTriggerFinished(9))
                            {
                                m_hWaterKeyPartArray[0].hRenderer.enabled = false;
                            }
                            if (IsAnimationTriggerActive(10))
                            {
                                float alpha4 = 1f - GetAnimationTriggerInterpolator(10);
                                for (int i = 0; i < 26; i++)
                                {
                                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hWaterKeyPartArray[1 + i], alpha4);
                                }
                            }
                            else if (IsAnimationTriggerFinished(10))
                            {
                                for (int i = 0; i < 26; i++)
                                {
                                    m_hWaterKeyPartArray[1 + i].hRenderer.enabled = false;
                                }
                            }
                            // The shatter sequence ends after four seconds and the state moves to
                            // 17.
                            if (m_fStateTime > 4f)
                            {
                                GotoState(17);
                            }
                            break;
                        }
                }
                // Dynamic sounds are processed after the state logic on every active frame,
                // whichever state is current.
                ProcessDynamicSounds(fDeltaTime);
            }
        }

        /// <summary>
        /// Index 0 sets bit 1 and index 1 sets bit 16 of m_nOwlPuzzleFlag, and other indices are
        /// ignored. Bits accumulate until case 9 reads them, so two songs before the next read give
        /// 17.
        /// </summary>
        public void OnOwlSingCallback(int nIndex)
        {
            switch (nIndex)
            {
                case 0:
                    m_nOwlPuzzleFlag |= 1;
                    break;
                case 1:
                    m_nOwlPuzzleFlag |= 16;
                    break;
            }
        }
    }
}
