/*
 * Runs the Grim boss encounter every frame and loads, resets and releases the finale's cracking
 * scene. SGGrim.Update advances the state time and plays the idle morph on every part. It then
 * layers any active transition animation on top and runs the intro fade, the coat-and-heart fight
 * or the lit heart sequence, depending on state. Dragging the coats moves two interpolators; these
 * open the coats, widen their input zones and brighten the heart, and with both coats past 0.7 a
 * tap on the heart changes state. SGGrimFinale finds 113 parts in 12 clusters and loads a crack
 * animation for each; LoadContent must run before ResetContent touches those arrays, and
 * UnloadContent releases them before calling Reset.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    //*****************************************************************************************************************
    //  GRIM class'ses   
    //*****************************************************************************************************************
    public partial class SGGrim
    {
        /// <summary>
        /// Pairs a vertex's target position with its starting position so that a morph can move
        /// between the two.
        /// </summary>
        private struct MORPHVERTEX
        {
            public Vector3 vTargetPos;
            public Vector3 vInitialPos;
        }

        // Update's names for the states, parts, animations and triggers declared in .39 and .40
        private const int       GRIM_STATE_IDLEINTRO                = GRIM_STATE_INTRO;
        /// <summary>
        /// The fight state. Coat input, the heart idle frames and the heart-tap check run only
        /// here.
        /// </summary>
        private const int       GRIM_STATE_IDLEUNDERHAND            = GRIM_STATE_FIGHT;
        /// <summary>
        /// HITHEART and LIGHTSEQUENCE hold the same value, so GotoState(GRIM_STATE_HITHEART) lands
        /// in the LIGHTSEQUENCE case of Update's switch.
        /// </summary>
        private const int       GRIM_STATE_HITHEART                 = GRIM_STATE_HEART_IS_HIT;
        private const int       GRIM_STATE_LIGHTSEQUENCE            = GRIM_STATE_HEART_IS_HIT;  // The hit state lights the heart, then returns to the fight
        /// <summary>
        /// Update returns at its first line while in this state, so once won, Grim stops animating,
        /// spawning effects and reading input.
        /// </summary>
        private const int       GRIM_STATE_WON                      = GRIM_STATE_HIDDEN;

        /// <summary>
        /// Every loop over Grim parts uses this count, and it also bounds the part index used in
        /// the transition animation array lookups.
        /// </summary>
        private const int       GRIM_PARTCOUNT                      = PART_COUNT;
        private const int       GRIM_PART_HEAD                      = PART_HEAD;
        private const int       GRIM_PART_HEARTMAIN                 = PART_HEART;
        private const int       GRIM_PART_HEARTSSPECIAL             = PART_SPECIALHEART;
        private const int       GRIM_PART_MOUTH                     = PART_BG;          // Set dark by a hit, faded back in after it
        private const int       GRIM_PART_EYELEFTCLOSED             = PART_BG;          // The intro flashes the background against the figure
        private const int       GRIM_PART_EYELEFTOPEN1              = PART_HEAD;        // Head, collar and coats: the parts the intro starts dark
        private const int       GRIM_PART_EYELEFTOPEN4              = PART_RIGHTCOAT;
        private const int       GRIM_PART_EYERIGHTOPEN1             = PART_HEAD;
        private const int       GRIM_PART_EYERIGHTOPEN4             = PART_RIGHTCOAT;

        private const int       ANIMUSED_PERPART                    = TRANSANIM_COUNT;  // GetTransAnimIndex: part * 3 + animation
        /// <summary>
        /// The idle slot within each part's block of animations. Update adds part *
        /// ANIMUSED_PERPART to it.
        /// </summary>
        private const int       GRIM_IDLE_TRANSLATODEX_COMPONENTPOS_PARTIND = TRANSANIM_IDLE;
        private const int       GRIM_NOANIM                         = -1;               // As Reset leaves m_nCurrentTransitionAnimState
        private const int       GRIM_ANIM_FINALE                    = TRANSANIM_COUNT;  // No such animation; ChangeTransitionAnim refuses it
        private const int       GRIM_IDLE_PARTFRAMECOUNT            = 8;                // Entries in m_hGrimHeadIdleAnimSequence

        private const int       ANIMTRIGGER_EYESWAP_ID0             = ANIMTRIGGER_INTRO_GRIM_AND_BG_01;    // Nine swaps, _01 to _09
        private const int       ANIMTRIGGER_MINTROEND_START         = ANIMTRIGGER_INTRO_GRIM_AND_BG_10;
        private const int       ANIMTRIGGER_MFADEIN_START           = ANIMTRIGGER_INTRO_BG_FADEIN;
        private const int       ANIMTRIGGER_MEYESFADEIN_START       = ANIMTRIGGER_INTRO_GRIM_FADEIN;
        private const int       ANIMTRIGGER_PORTALHEARTIDLE_START   = ANIMTRIGGER_IDLE_HEART_01;
        private const int       HEARTBEAT_ANIMTRIGGERIND            = ANIMTRIGGER_IDLE_HEART_AUDIO_01;

        private const float     GRIM_TIMEPER_HEARTIDLEFRAME         = 1.0f / 7.0f;      // Seven heart frames over one trigger
        /// <summary>
        /// One frame of the head's open/closed flip in the light sequence lasts this long, the same
        /// as one hit step of the special heart.
        /// </summary>
        private const float     GRIM_TIMEPER_HEARTSPECIALFRAME      = GRIM_HITHEART_ANIMTIME_PER_HIT;
        /// <summary>
        /// The special heart frame advances in jumps of this many frames for each whole hit step of
        /// elapsed time.
        /// </summary>
        private const int       GRIMHEART_HIT_FRAMEANIMSKIPCOUNT    = GRIM_HITHEART_FRAMES_PER_HIT;
        private const int       GRIM_HITHEART_ANIMFRAMECOUNT        = GRIM_HITHEART_EXPLODE_FRAME;
        /// <summary>
        /// Head sprite indices that the light sequence alternates between: 4 on even steps and 0 on
        /// odd steps.
        /// </summary>
        private const int       GRIM_EYERIGHTOPEN2_OPENSPRITEINDEX  = 0;
        private const int       GRIM_EYERIGHTOPEN2_CLOSEDSPRITEINDEX = 4;
        /// <summary>
        /// Count of entries in m_hGrimFogArray that each fade loop walks.
        /// </summary>
        private const int       GRIM_FOGCOUNT                       = GRIM_FOG_TOTALCOUNT;
        private const float     GRIM_TIMEPEREFFECTSPAWN             = GRIM_TIME_BETWEEN_EFFECTSPAWN;
        private const float     GRIM_PARTICLE_INPUTZOOM_RADIUS      = 56.0f;            // Half the special heart's width of 112
        private const float     CONTROL_BLUR_MAXIMUMAMOUNT          = 4.0f;             // The game view blur's maximum elsewhere
        private const int       GRIM_COAT_TOUCH_ID                  = SGGameUtils.SGInputHandler.SPECIAL_INPUT_0;   // The left coat zone's flag (8)
        private const int       GRIM_COAT_SECOND_TOUCH_ID           = SGGameUtils.SGInputHandler.SPECIAL_INPUT_1;   // The right coat zone's flag (16)
        private const float     COAT_TOUCHDELTA_MODFIELD            = 1024.0f / GRIM_COAT_INPUTZONE_DISPLACEMENT;  // A drag across the zone's travel opens a coat fully
        /// <summary>
        /// A constant true, so the texture copy block in Update runs every frame.
        /// </summary>
        private const bool      MODIFYMATERIALVARIABLE              = true;

        //|||||
        public void Update(float fDeltaTime)
        {
            // check state:
            if (m_nState == GRIM_STATE_WON)
                return;

            // update state time:
            m_fStateTime += fDeltaTime;

            // check is material is set (due to hack to solve syncronization porblems:
            if (MODIFYMATERIALVARIABLE)
            {
                // Copies the characters material's texture onto both coat materials once that
                // texture exists. Until it does, the dirty flag stays set and the check is retried
                // every frame.
                if (m_bCoatMaterialDirtyFlag && GameLogic.GetSceneMaterial(SCENEMATERIAL_CHARACTERS_03).mainTexture != null)
                {
                    // Cleared before the copy so that the texture is assigned only once for each
                    // time the flag is set.
                    m_bCoatMaterialDirtyFlag = false;
                    m_hLeftCoatMaterial.SetTexture("_MainTex", GameLogic.GetSceneMaterial(SCENEMATERIAL_CHARACTERS_03).mainTexture);
                    m_hRightCoatMaterial.SetTexture("_MainTex", GameLogic.GetSceneMaterial(SCENEMATERIAL_CHARACTERS_03).mainTexture);
                }
            }

            // update idle (head) animation
            if (m_bIdleTransitionAnimActive)
            {
                // Idle time only grows while idle is active, and it is never wrapped here. The
                // head frame below and ApplyValues both take the running total.
                m_fIdleTransitionAnimTime += fDeltaTime;

                // In the light sequence the head sprite is driven by the open/closed flip further
                // down, so the idle frames are not written then.
                if (m_nState != GRIM_STATE_LIGHTSEQUENCE)   // note: heart animation is exclusive to light sequence state
                {
                    // One head frame lasts one GRIM_HITHEART_TOTALTIME, and the result wraps over
                    // 8 frames: 2.5 totals gives frame 2, and 9 totals gives frame 1.
                    int nHeadAnimFrameIndex = ((int)(m_fIdleTransitionAnimTime / GRIM_HITHEART_TOTALTIME)) % GRIM_IDLE_PARTFRAMECOUNT;
                    SetPartSprite(GRIM_PART_HEAD, m_hGrimHeadIdleAnimSequence[nHeadAnimFrameIndex]);
                }

                // animate all parts (even heart):
                for (int a = 0; a < GRIM_PARTCOUNT; a++)
                {
                    // Finds this part's idle animation in the flat array. With three animations
                    // per part, part 2 reads slot 6 + GRIM_IDLE_TRANSLATODEX_COMPONENTPOS_PARTIND.
                    int nAnimIndex = GRIM_IDLE_TRANSLATODEX_COMPONENTPOS_PARTIND + a * ANIMUSED_PERPART;
                    // grab animation transition data based on current animation time:
                    if (m_hTransitionAnimation2DArray[nAnimIndex] != null)
                    {
                        // grab my next morph position
                        m_hTransitionAnimation2DArray[nAnimIndex].ApplyValues(m_fIdleTransitionAnimTime, m_hCurrentTransitionData, true);

                        // update my depth so that morph api works and apply values to actur transform:
                        m_hCurrentTransitionData.vPosition.z = m_hPartArray[a].hTransitionData.vPosition.z;

                        // apply transform values:
                        m_hPartArray[a].hTransform.localScale = m_hPartArray[a].hTransitionData.vScale = m_hCurrentTransitionData.vScale;
                        // The idle scale and position are stored back into the part's
                        // hTransitionData. The transition block below reads them there as the idle
                        // offset to combine with its own values. Rotation is applied to the
                        // transform only.
                        m_hPartArray[a].hTransform.localPosition = m_hPartArray[a].hTransitionData.vPosition = m_hCurrentTransitionData.vPosition;
                        m_hPartArray[a].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                    }
                }

                // check for heartbeat audiofx:
                if (IsAnimationTriggerFinished(HEARTBEAT_ANIMTRIGGERIND))
                    if (m_hPartArray[GRIM_PART_HEARTMAIN].hRenderer.enabled)
                        GameLogic.PlayGameAudio(SFX_GRIM_HEARTBEAT, false);
                // Each of the four heartbeat triggers, the first checked just above and three
                // here, plays one heartbeat. A beat is skipped while the main heart's renderer is
                // off, which is the case during the special heart's hit animation.
                if (IsAnimationTriggerFinished(HEARTBEAT_ANIMTRIGGERIND + 1))
                    if (m_hPartArray[GRIM_PART_HEARTMAIN].hRenderer.enabled)
                        GameLogic.PlayGameAudio(SFX_GRIM_HEARTBEAT, false);
                if (IsAnimationTriggerFinished(HEARTBEAT_ANIMTRIGGERIND + 2))
                    if (m_hPartArray[GRIM_PART_HEARTMAIN].hRenderer.enabled)
                        GameLogic.PlayGameAudio(SFX_GRIM_HEARTBEAT, false);
                if (IsAnimationTriggerFinished(HEARTBEAT_ANIMTRIGGERIND + 3))
                    if (m_hPartArray[GRIM_PART_HEARTMAIN].hRenderer.enabled)
                        GameLogic.PlayGameAudio(SFX_GRIM_HEARTBEAT, false);

                // modify heartbeat audio volume according to morph position:
                GameLogic.SetGameAudioVolume(SFX_GRIM_HEARTBEAT, GetHeartBeatVolume());
            }

            // update current transition animation (spiralclouds, lightext, etc):
            if (m_nCurrentTransitionAnimState != GRIM_NOANIM)
            {
                // Transition time keeps growing for as long as any transition state is set. Each
                // part's animation evaluates itself at this shared time.
                m_fCurrentTransitionAnimTime += fDeltaTime;
                // The same per-part layout as the idle loop, but offset by the current transition
                // animation instead of the idle slot.
                for (int a = 0; a < GRIM_PARTCOUNT; a++)
                {
                    // calculate current anim index  
                    int nAnimIndex = m_nCurrentTransitionAnimState + a * ANIMUSED_PERPART;

                    // dont update finale (don't exist yet):
                    if (m_nCurrentTransitionAnimState == GRIM_ANIM_FINALE)
                        continue;

                    // grab animation transition data based on current animation time:
                    if (m_hTransitionAnimation2DArray[nAnimIndex] != null)
                    {
                        // grab my next morph position
                        m_hTransitionAnimation2DArray[nAnimIndex].ApplyValues(
                            m_fCurrentTransitionAnimTime,
                            m_hCurrentTransitionData);

                        // update my depth so that morph api works and apply values to actur transform:
                        m_hCurrentTransitionData.vPosition.z = m_hPartArray[a].hTransitionData.vPosition.z;

                        // combine current
                        if (m_bIdleTransitionAnimActive)
                        {
                            // if idle is active we need to combine (scale, position) with idle state:
                            m_hCurrentTransitionData.vScale.x *= m_hPartArray[a].hTransitionData.vScale.x;
                            // Scale from idle multiplies the transition's scale. For example,
                            // transition 1.2 and idle 0.9 give 1.08 on each axis.
                            m_hCurrentTransitionData.vScale.y *= m_hPartArray[a].hTransitionData.vScale.y;
                            // Position from idle is added as an offset from the part's initial
                            // position. Idle x 12, initial x 10 and transition x 50 put the part
                            // at 52.
                            m_hCurrentTransitionData.vPosition.x += (m_hPartArray[a].hTransitionData.vPosition.x - m_hPartArray[a].vTransitionInitialPos.x);
                            m_hCurrentTransitionData.vPosition.y += (m_hPartArray[a].hTransitionData.vPosition.y - m_hPartArray[a].vTransitionInitialPos.y);
                        }

                        // apply transform values:
                        m_hPartArray[a].hTransform.localScale = m_hCurrentTransitionData.vScale;
                        // The combined result goes to the transform only. hTransitionData keeps
                        // the pure idle values, so the next frame's combination does not compound.
                        m_hPartArray[a].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                        m_hPartArray[a].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                    }
                }
            }

            // update special animation for different states:  (e.g. touch detect to get light sequence)
            // * will take a state, and change it based on input
            if (m_nState == GRIM_STATE_IDLEUNDERHAND || m_nState == GRIM_STATE_LIGHTSEQUENCE)
            {

                // The left coat's touch zone starts 72 world units left of centre and slides a
                // further GRIM_COAT_INPUTZONE_DISPLACEMENT outward as the coat opens, so it stays
                // under the coat. Its size is 70 by 140, scaled for the device.
                GameUtils.InputHandler.UpdateSpecialZoneRect(m_nLeftCoatSpecialZoneIndex,
                                                             GameLogic.ConvertWorldPosXToNormScreenPosX(
                                                                -72.0f - GRIM_COAT_INPUTZONE_DISPLACEMENT * m_fCurrentLeftCoatMorphInterpolator),
                                                             GameLogic.ConvertWorldPosYToNormScreenPosY(-60.0f),
                                                             70.0f * DeviceSpecific.INPUTZONE_SCALER,
                                                             140.0f * DeviceSpecific.INPUTZONE_SCALER);

                // The same zone for the right coat, mirrored to +72 and moving right as the right
                // interpolator grows.
                GameUtils.InputHandler.UpdateSpecialZoneRect(m_nRightCoatSpecialZoneIndex,
                                                             GameLogic.ConvertWorldPosXToNormScreenPosX(
                                                                +72.0f + GRIM_COAT_INPUTZONE_DISPLACEMENT * m_fCurrentRightCoatMorphInterpolator),
                                                                GameLogic.ConvertWorldPosYToNormScreenPosY(-60.0f),
                                                                70.0f * DeviceSpecific.INPUTZONE_SCALER,
                                                                140.0f * DeviceSpecific.INPUTZONE_SCALER);


            }

            // Only the intro, fight and light sequence states have per-state work. Any other state
            // falls through to the shared updates below.
            switch (m_nState)
            {
                // The intro flashes the background against the figure on nine triggers, then hands
                // over to the fade-in triggers.
                case GRIM_STATE_IDLEINTRO:

                    // set portal eyes sprites based on their animations:
                    for (int a = 0; a < 9; a++)
                    {
                        // A trigger is handled only when IsAnimationTriggerFinished reports it.
                        // The parity of its index picks which side is lit.
                        if (IsAnimationTriggerFinished(ANIMTRIGGER_EYESWAP_ID0 + a))
                        {
                            // go to swapped eye sprite (based on ID):
                            if (a % 2 == 0)
                            {
                                // Even swaps (the 1st, 3rd, 5th, 7th and 9th) darken the
                                // background and light every part from head to right coat.
                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[GRIM_PART_EYELEFTCLOSED], 0.0f);
                                for (int b = GRIM_PART_EYELEFTOPEN1; b <= GRIM_PART_EYELEFTOPEN4; b++)
                                    GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[b], 1.0f);
                            }
                            else
                            {
                                // Odd swaps reverse this, lighting the background and darkening
                                // the figure.
                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[GRIM_PART_EYELEFTCLOSED], 1.0f);
                                for (int b = GRIM_PART_EYELEFTOPEN1; b <= GRIM_PART_EYELEFTOPEN4; b++)
                                    GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[b], 0.0f);
                            }
                        }
                    }

                    // start data transition:
                    if (IsAnimationTriggerFinished(ANIMTRIGGER_MINTROEND_START))
                    {
                        // The end of the intro starts the idle morph and blacks out both the
                        // background and the figure, ready for the fade-in triggers to bring them
                        // back.
                        m_bIdleTransitionAnimActive = true;
                        // The background part, listed here under the eye alias, is zeroed along
                        // with the figure's range.
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[GRIM_PART_EYELEFTCLOSED], 0.0f);
                        for (int a = GRIM_PART_EYELEFTOPEN1; a <= GRIM_PART_EYELEFTOPEN4; a++)
                            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[a], 0.0f);
                    }

                    // While the background fade trigger runs, its interpolator serves directly as
                    // the alpha for the particles, every fog layer, the gradient and the
                    // background part.
                    if (IsAnimationTriggerActive(ANIMTRIGGER_MFADEIN_START))
                    {
                        // Assumed to run from 0 to 1 over the trigger. A value of 0.4 gives the
                        // fog and the background 40% brightness.
                        float fCurrentAlpha = GetAnimationTriggerInterpolator(ANIMTRIGGER_MFADEIN_START);
                        m_hGrimParticleLayer.ApplyFade(fCurrentAlpha);
                        for (int a = 0; a < GRIM_FOGCOUNT; a++)
                            m_hGrimFogArray[a].ApplyFade(fCurrentAlpha);
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimGradient, fCurrentAlpha);

                        // update full color parts');
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[GRIM_PART_MOUTH], fCurrentAlpha);
                    }
                    else if (IsAnimationTriggerFinished(ANIMTRIGGER_MFADEIN_START))
                    {
                        // Once that trigger has finished, the fog and the background are pinned at
                        // full value, so a last active frame short of 1 does not leave them
                        // slightly dim.
                        for (int a = 0; a < GRIM_FOGCOUNT; a++)
                            m_hGrimFogArray[a].ApplyFade(1.0f);
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[GRIM_PART_MOUTH], 1.0f);
                    }

                    // The second fade trigger brings the head-to-right-coat range back up in the
                    // same way.
                    if (IsAnimationTriggerActive(ANIMTRIGGER_MEYESFADEIN_START))
                    {
                        // The same interpolator sets each figure part's brightness, so parts lit
                        // in step with each other stay in step.
                        float fCurrentAlpha = GetAnimationTriggerInterpolator(ANIMTRIGGER_MEYESFADEIN_START);
                        // update eyes parts');
                        for (int a = GRIM_PART_EYERIGHTOPEN1; a <= GRIM_PART_EYERIGHTOPEN4; a++)
                            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[a], fCurrentAlpha);
                    }
                    else if (IsAnimationTriggerFinished(ANIMTRIGGER_MEYESFADEIN_START))
                    {
                        // update eyes parts');
                        for (int a = GRIM_PART_EYERIGHTOPEN1; a <= GRIM_PART_EYERIGHTOPEN4; a++)
                            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[a], 1.0f);
                    }
                    // The intro never changes state itself. Leaving it depends on GotoState being
                    // called from outside this switch.
                    break;

                // The fight state reads both coats, drives the heart's look from how far they are
                // open, and checks for a tap on the heart.
                case GRIM_STATE_IDLEUNDERHAND:

                    // update other systems:
                    m_fCoatClothTimeScaler -= fDeltaTime * 3.0f;
                    // The cloth time scaler decays by 3 per second but not below 1. A scaler of 4
                    // reaches 1 after one second, which slows the coat shader's time back to
                    // normal speed.
                    m_fCoatClothTimeScaler = Mathf.Max(m_fCoatClothTimeScaler, 1.0f);

                    // HERE IS THE MAIN CONTROL FOR LEFT COAT!!!!!!
                    if (m_bLeftCoatTouchInProgress)
                    {
                        // check to see if touch can continue to happen:
                        if (GameUtils.InputHandler.IsSpecialTouchInProgress(GRIM_COAT_TOUCH_ID))
                        {
                            // Moving left (a negative delta) opens the left coat. The result is
                            // clamped to 0..1, so dragging past either end saves no extra travel.
                            m_fTargetLeftCoatMorphInterpolator -= GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaX(GRIM_COAT_TOUCH_ID) * COAT_TOUCHDELTA_MODFIELD;

                            // must clamp so that custom led value is not pushed beyond limit:
                            m_fTargetLeftCoatMorphInterpolator = Mathf.Clamp01(m_fTargetLeftCoatMorphInterpolator);
                        }
                        else
                        {
                            // Once the touch ends, the drag is dropped for this frame. The coat
                            // starts closing again on the next frame.
                            m_bLeftCoatTouchInProgress = false;
                        }
                    }
                    else if (GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone(GRIM_COAT_TOUCH_ID, m_nLeftCoatSpecialZoneIndex))
                    {
                        // On the frame a touch first lands inside the zone it is only claimed. Its
                        // movement is applied from the next frame.
                        m_bLeftCoatTouchInProgress = true;
                    }
                    else
                    {
                        // An untouched coat drifts closed at 1/15 per second, so a fully open coat
                        // shuts after 15 seconds.
                        m_fTargetLeftCoatMorphInterpolator -= fDeltaTime / 15.0f;

                        // must clamp so that custom led value is not pushed beyond limit:
                        m_fTargetLeftCoatMorphInterpolator = Mathf.Clamp01(m_fTargetLeftCoatMorphInterpolator);
                    }
                    // The shown coat eases toward its target by min(1, dt * 8) of the gap each
                    // frame. At 60 fps that is about 13%, and a frame of 0.125 s or longer snaps
                    // straight to the target.
                    m_fCurrentLeftCoatMorphInterpolator = Mathf.Lerp(m_fCurrentLeftCoatMorphInterpolator, m_fTargetLeftCoatMorphInterpolator, Mathf.Clamp01(fDeltaTime * 8.0f));


                    // The right coat mirrors the left but uses the second special touch flag and
                    // its own zone.
                    if (m_bRightCoatTouchInProgress)
                    {
                        if (GameUtils.InputHandler.IsSpecialTouchInProgress(GRIM_COAT_SECOND_TOUCH_ID))
                        {
                            // The sign is the reverse of the left coat's, so moving right opens
                            // the right coat.
                            m_fTargetRightCoatMorphInterpolator += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaX(GRIM_COAT_SECOND_TOUCH_ID) * COAT_TOUCHDELTA_MODFIELD;

                            // must clamp so that custom led value is not pushed beyond limit:
                            m_fTargetRightCoatMorphInterpolator = Mathf.Clamp01(m_fTargetRightCoatMorphInterpolator);
                        }
                        else
                        {
                            // As on the left, releasing ends the drag and skips the closing drift
                            // for one frame.
                            m_bRightCoatTouchInProgress = false;
                        }
                    }
                    else if (GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone(GRIM_COAT_SECOND_TOUCH_ID, m_nRightCoatSpecialZoneIndex))
                    {
                        // Claims a touch that starts inside the right zone. Its movement counts
                        // from the next frame.
                        m_bRightCoatTouchInProgress = true;
                    }
                    else
                    {
                        // The same 15-second drift to closed as the left coat.
                        m_fTargetRightCoatMorphInterpolator -= fDeltaTime / 15.0f;

                        // must clamp so that custom led value is not pushed beyond limit:
                        m_fTargetRightCoatMorphInterpolator = Mathf.Clamp01(m_fTargetRightCoatMorphInterpolator);
                    }
                    // The same dt * 8 easing, so both coats follow their targets at matching
                    // rates.
                    m_fCurrentRightCoatMorphInterpolator = Mathf.Lerp(m_fCurrentRightCoatMorphInterpolator, m_fTargetRightCoatMorphInterpolator, Mathf.Clamp01(fDeltaTime * 8.0f));


                    // apply the coat morph based on left/right coat morph interpolators
                    // **** Note: All coat blending code goes here:
                    ApplyCoatMorph();

                    // *** HARTBEAT ANIMATION TRIGGER CODE:
                    // check heartbeat trigger animations and animate heart accordingly:
                    if (IsAnimationTriggerActive(ANIMTRIGGER_PORTALHEARTIDLE_START))
                    {
                        // The heart frame is the trigger's interpolator divided by 1/7, clamped to
                        // 0..6. A value of 0.5 gives 3.5, which becomes frame 3, and 1.0 gives 7,
                        // clamped to 6. If several heartbeat triggers are active together, the
                        // last one checked sets the sprite.
                        int nHeartAnimFrameIndex = Mathf.Clamp((int)(GetAnimationTriggerInterpolator(ANIMTRIGGER_PORTALHEARTIDLE_START) / GRIM_TIMEPER_HEARTIDLEFRAME), 0, 6);
                        SetPartSprite(GRIM_PART_HEARTMAIN, m_hGrimHeartIdleAnimSequence[nHeartAnimFrameIndex]);
                    }
                    // The same frame mapping for the second of the four heartbeat triggers.
                    if (IsAnimationTriggerActive(ANIMTRIGGER_PORTALHEARTIDLE_START + 1))
                    {
                        int nHeartAnimFrameIndex = Mathf.Clamp((int)(GetAnimationTriggerInterpolator(ANIMTRIGGER_PORTALHEARTIDLE_START + 1) / GRIM_TIMEPER_HEARTIDLEFRAME), 0, 6);
                        SetPartSprite(GRIM_PART_HEARTMAIN, m_hGrimHeartIdleAnimSequence[nHeartAnimFrameIndex]);
                    }
                    if (IsAnimationTriggerActive(ANIMTRIGGER_PORTALHEARTIDLE_START + 2))
                    {
                        int nHeartAnimFrameIndex = Mathf.Clamp((int)(GetAnimationTriggerInterpolator(ANIMTRIGGER_PORTALHEARTIDLE_START + 2) / GRIM_TIMEPER_HEARTIDLEFRAME), 0, 6);
                        SetPartSprite(GRIM_PART_HEARTMAIN, m_hGrimHeartIdleAnimSequence[nHeartAnimFrameIndex]);
                    }
                    if (IsAnimationTriggerActive(ANIMTRIGGER_PORTALHEARTIDLE_START + 3))
                    {
                        int nHeartAnimFrameIndex = Mathf.Clamp((int)(GetAnimationTriggerInterpolator(ANIMTRIGGER_PORTALHEARTIDLE_START + 3) / GRIM_TIMEPER_HEARTIDLEFRAME), 0, 6);
                        SetPartSprite(GRIM_PART_HEARTMAIN, m_hGrimHeartIdleAnimSequence[nHeartAnimFrameIndex]);
                    }

                    // Glow starts only when the two coats' openness adds up to more than 1. Left
                    // 0.8 and right 0.7 give 0.5, and both fully open gives 1.
                    float fAlphaBlend = Mathf.Clamp01((m_fCurrentLeftCoatMorphInterpolator + m_fCurrentRightCoatMorphInterpolator) - 1.0f);

                    // HEART COLOR CODE
                    m_clrHeartCurrentColor = Color.Lerp(m_clrHeartDarkColor, m_clrHeartLightColor, fAlphaBlend);

                    // set grims's blob alpha colors:
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimBlob, fAlphaBlend);

                    // modify heart main sprite based on alphablend:
                    GameUtils.GameObjectHandler.SetMeshVertexColor(m_hPartArray[GRIM_PART_HEARTMAIN], m_clrHeartCurrentColor);
                    // The main and special hearts take the same color, so swapping between them
                    // during a hit causes no color jump.
                    GameUtils.GameObjectHandler.SetMeshVertexColor(m_hPartArray[GRIM_PART_HEARTSSPECIAL], m_clrHeartCurrentColor);


                    // HEART HIT ANIMATION CODE:
                    // decrease special heart hit trigle anim elasped time and update heart accordingly:
                    m_fCurrentSpecialHeartAnimTime -= fDeltaTime * 2.0f;

                    // check current special heart animaiton time:
                    if (m_fCurrentSpecialHeartAnimTime < 0.0f)
                    {
                        // reset tu defaults:
                        m_fCurrentSpecialHeartAnimTime = 0.0f;
                        // With no hit animation time left, the plain heart is shown and the
                        // special one hidden. This also gates the heartbeat sound above.
                        m_hPartArray[GRIM_PART_HEARTMAIN].hRenderer.enabled = true;
                        m_hPartArray[GRIM_PART_HEARTSSPECIAL].hRenderer.enabled = false;
                    }
                    else
                    {
                        // update animation frame:
                        int nCurrentHeartHiAnimFrame = ((int)(m_fCurrentSpecialHeartAnimTime / GRIM_HITHEART_ANIMTIME_PER_HIT)) * GRIMHEART_HIT_FRAMEANIMSKIPCOUNT;
                        // The special heart's transition data and sprite are updated only when its
                        // frame changes. The frame counts down, because the animation time falls
                        // at twice real speed.
                        if (nCurrentHeartHiAnimFrame != m_nCurrentSpecialHeartAnimFrame)
                        {
                            m_nCurrentSpecialHeartAnimFrame = nCurrentHeartHiAnimFrame;
                            UpdateSpecialHeartTransitionData(m_nCurrentSpecialHeartAnimFrame);
                            // The sprite index is the frame divided by half of
                            // GRIM_HITHEART_ANIMFRAMECOUNT, so the hit animation splits into
                            // sprite 0 for the first half, sprite 1 for the second and 2 at the
                            // final frame itself.
                            SetPartSprite(GRIM_PART_HEARTSSPECIAL, m_nCurrentSpecialHeartAnimFrame / (GRIM_HITHEART_ANIMFRAMECOUNT / 2));
                        }
                    }


                    // INPUT CONTROL FOR STATE TRANSITION:
                    if (m_fCurrentLeftCoatMorphInterpolator > 0.7f && m_fCurrentRightCoatMorphInterpolator > 0.7f)
                    {
                        // A tap counts only while both coats are past 0.7. The release gate means
                        // each touch is tested once, and only if it begins while the coats are
                        // open.
                        if (GameUtils.InputHandler.GetTouchCount() == 0)
                        {
                            // Lifting every finger re-arms the gate for the next touch.
                            m_bTouchReleaseRequired = false;
                        }
                        else if (!m_bTouchReleaseRequired)
                        {
                            // if this is the first touch, we need to hold until next touch:
                            m_bTouchReleaseRequired = true;

                            // check touch while output will be updated on fids;
                            if (GameLogic.IsPointsWithinRadius(
                                m_hPartArray[GRIM_PART_HEARTMAIN].hTransform.position.x,
                                m_hPartArray[GRIM_PART_HEARTMAIN].hTransform.position.y,
                                GameLogic.GetRelativeInputWorldPosX(),
                                GameLogic.GetRelativeInputWorldPosY(),
                                GRIM_PARTICLE_INPUTZOOM_RADIUS))
                            {
                                // While the special heart's frame is anything but the final one,
                                // the tap starts another hit. When it already shows that frame,
                                // the tap ends the fight.
                                if (m_nCurrentSpecialHeartAnimFrame != GRIM_HITHEART_ANIMFRAMECOUNT)
                                {
                                    // go to hit hits first:
                                    GotoState(GRIM_STATE_HITHEART);
                                }
                                else
                                {
                                    // hits already happened, so we won!
                                    GotoState(GRIM_STATE_WON);
                                }
                            }


                        }

                    }
                    else
                    {
                        // if coats arent in desired position we can trigger new presses:
                        m_bTouchReleaseRequired = true;
                    }

                    // With the coats below 0.7, the else branch below keeps the gate shut. A touch
                    // held while opening the coats therefore has to be lifted before it can count.
                    break;

                // The hit or light sequence lasts GRIM_HITHEART_TOTALTIME. It fades the scene back
                // in, relaxes the game blur and eases the heart from the hit color back to its
                // normal color.
                case GRIM_STATE_LIGHTSEQUENCE:
                    // calc state alpha and apply fade to blur, backgrounds, etc:
                    float fStateAlpha = Mathf.Clamp01(m_fStateTime / GRIM_HITHEART_TOTALTIME);
                    // The blur falls linearly from 4 to 0 as fStateAlpha goes from 0 to 1. Halfway
                    // through it is 2.
                    GameLogic.ApplyGameViewBlur(CONTROL_BLUR_MAXIMUMAMOUNT - fStateAlpha * CONTROL_BLUR_MAXIMUMAMOUNT);
                    m_hGrimParticleLayer.ApplyFade(fStateAlpha);
                    for (int a = 0; a < GRIM_FOGCOUNT; a++)
                        m_hGrimFogArray[a].ApplyFade(fStateAlpha);
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimGradient, fStateAlpha);

                    // change parts's colors
                    GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[GRIM_PART_MOUTH], fStateAlpha);
                    // Parts with index 1 up to the right coat brighten from 0.25 to 1. At
                    // fStateAlpha 0.5 they sit at 0.625.
                    for (int a = 1; a <= GRIM_PART_EYELEFTOPEN4; a++)
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[a], 0.25f + fStateAlpha * 0.75f);

                    // update coat control:
                    m_fCurrentLeftCoatMorphInterpolator = Mathf.Lerp(m_fCurrentLeftCoatMorphInterpolator, m_fTargetLeftCoatMorphInterpolator, Mathf.Clamp01(fDeltaTime * 8.0f));
                    // The coats keep easing toward their targets, but no input is read here, so
                    // the targets hold still for the whole sequence.
                    m_fCurrentRightCoatMorphInterpolator = Mathf.Lerp(m_fCurrentRightCoatMorphInterpolator, m_fTargetRightCoatMorphInterpolator, Mathf.Clamp01(fDeltaTime * 8.0f));
                    ApplyCoatMorph();

                    // The same glow rule as the fight state: openness above a combined 1, clamped
                    // to 0..1.
                    float fGrimsGlowAlphaBlend = Mathf.Clamp01((m_fCurrentLeftCoatMorphInterpolator + m_fCurrentRightCoatMorphInterpolator) - 1.0f);
                    Color clrHeartBaseColor = Color.Lerp(m_clrHeartDarkColor, m_clrHeartLightColor, fGrimsGlowAlphaBlend);

                    // hart hit color transitions from hit colro to heart colro:
                    m_clrHeartCurrentColor = Color.Lerp(m_clrHeartHitColor, clrHeartBaseColor, fStateAlpha);
                    // Only the special heart is recolored in this state. The blend runs from the
                    // hit color toward the coat-based color as the state goes on.
                    GameUtils.GameObjectHandler.SetMeshVertexColor(m_hPartArray[GRIM_PART_HEARTSSPECIAL], m_clrHeartCurrentColor);
                    // The blob's alpha is the coat glow scaled by the state's progress, so it
                    // rises from 0 even when both coats are already open.
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimBlob, fGrimsGlowAlphaBlend * fStateAlpha);

                    // INPUT CONTROL FOR STATE TRANSITION:
                    if (GameUtils.InputHandler.GetTouchCount() == 0)
                    {
                        // The same release gate as the fight state, shared through
                        // m_bTouchReleaseRequired.
                        m_bTouchReleaseRequired = false;
                    }
                    else if (!m_bTouchReleaseRequired)
                    {
                        // if this is the first touch, we need to hold until next touch:
                        m_bTouchReleaseRequired = true;

                        // Here the gate is consumed before the coat check, so a touch made while
                        // the coats are below 0.7 still has to be lifted before another counts.
                        if (m_fCurrentLeftCoatMorphInterpolator > 0.7f && m_fCurrentRightCoatMorphInterpolator > 0.7f)
                        {
                            // check touch while output will be updated on fids;
                            if (GameLogic.IsPointsWithinRadius(
                                    m_hPartArray[GRIM_PART_HEARTMAIN].hTransform.position.x,
                                    m_hPartArray[GRIM_PART_HEARTMAIN].hTransform.position.y,
                                    GameLogic.GetRelativeInputWorldPosX(),
                                    GameLogic.GetRelativeInputWorldPosY(),
                                    GRIM_PARTICLE_INPUTZOOM_RADIUS))
                            {
                                // The same choice as in the fight state between another hit and
                                // winning, based on whether the special heart has reached its
                                // final frame.
                                if (m_nCurrentSpecialHeartAnimFrame != GRIM_HITHEART_ANIMFRAMECOUNT)
                                {
                                    // go to hit hits first:
                                    GotoState(GRIM_STATE_HITHEART);
                                }
                                else
                                {
                                    // hits already happened, so we won!
                                    GotoState(GRIM_STATE_WON);
                                }
                            }
                        }
                    }

                    // animate special heart animation:

                    int nSpecialHeardFrameAnimIndex = ((int)(m_fCurrentTransitionAnimTime / GRIM_TIMEPER_HEARTSPECIALFRAME)) % 2;
                    // The step count comes from the transition animation time, not the state time,
                    // and alternates: even steps show the closed head sprite and odd steps the
                    // open one.
                    SetPartSprite(GRIM_PART_HEAD,
                                  (nSpecialHeardFrameAnimIndex == 0) ? GRIM_EYERIGHTOPEN2_CLOSEDSPRITEINDEX : GRIM_EYERIGHTOPEN2_OPENSPRITEINDEX);

                    // Once the full duration has passed, control returns to the fight state, where
                    // coat input and the heart idle frames resume.
                    if (m_fStateTime > GRIM_HITHEART_TOTALTIME)
                    {
                        GotoState(GRIM_STATE_IDLEUNDERHAND);
                    }
                    // The updates after this switch run in every state except won.
                    break;
            }

            // update basic systems:
            m_hGrimParticleLayer.Update(fDeltaTime);

            // check for material settings, is material is set (due to hack to solve synchronization issues (sammed issue within
            // particle material core)
            m_hLeftCoatMaterial.SetFloat("_TotalTime", m_fCoatClothTimer += fDeltaTime * m_fCoatClothTimeScaler);
            // Only the left material adds to the shared cloth timer. The right material reuses the
            // same value, which keeps both coats' cloth motion in step.
            m_hLeftCoatMaterial.SetFloat("_ColorScaler", GameLogic.GetGameDisturbanceFlickerValue());
            // Reads the timer as already advanced by the line above, so both coats get the same
            // time in a frame.
            m_hRightCoatMaterial.SetFloat("_TotalTime", m_fCoatClothTimer);
            m_hRightCoatMaterial.SetFloat("_ColorScaler", GameLogic.GetGameDisturbanceFlickerValue());


            // update whole grim special effect:
            if (m_nState >= GRIM_STATE_IDLEUNDERHAND)
            {
                // update time since last effect:
                m_fTimeSinceEffectSpawn += fDeltaTime;

                // One coat effect spawns at most once per interval, and the timer is zeroed rather
                // than reduced, so any leftover time is dropped. The check applies to states whose
                // value is at least the fight state's.
                if (m_fTimeSinceEffectSpawn > GRIM_TIMEPEREFFECTSPAWN)
                {
                    // reset timer:
                    m_fTimeSinceEffectSpawn = 0.0f;

                    // get grim parent position:
                    float fGrimParentX = m_hParent.hTransform.position.x;
                    // Effects spawn within 60 units either side of the parent's x and between 196
                    // and 52 units below its y, since 100 is subtracted before adding a value from
                    // -96 to 48.
                    float fGrimParentY = m_hParent.hTransform.position.y - 100.0f;

                    // spawn effect 1:
                    GameLogic.EffectHandler.SpawnEffect(SGEffectHandler.EFFECTID_GRIM_INSIDE_COAT,
                                                        fGrimParentX + Random.Range(-60.0f, 60.0f),
                                                        fGrimParentY + Random.Range(-96.0f, 48.0f));
                }
            }
        }
        //~~~~~
    }

    //*****************************************************************************************************************
    //  FINALE class
    //*****************************************************************************************************************
    public partial class SGGrimFinale
    {
        // content/logic constants
        private const float GRIMFINALE_INIT_TIME = 3.0f;
        /// <summary>
        /// Crush timing. Reset sets m_fTimeSinceClusterCrush to this same value.
        /// </summary>
        private const float GRIMFINALE_CRUSH_IMPACT_TIME = 0.8f;
        /// <summary>
        /// The total part count, which equals the sum of all twelve cluster counts:
        /// 16+18+9+8+6+9+9+7+8+6+10+7 = 113.
        /// </summary>
        private const int GRIMFINALE_PARTCOUNT = 113;
        private const int GRIMFINALE_CLUSTERCOUNT = 12;
        /// <summary>
        /// The two finale states. Reset always puts the finale in the hidden state.
        /// </summary>
        public const int GRIMFINALE_STATE_CRACK = 0;
        public const int GRIMFINALE_STATE_HIDDEN = 1;


        private const int CLUSTER_01_PARTCOUNT = 16;
        private const int CLUSTER_02_PARTCOUNT = 18;
        private const int CLUSTER_03_PARTCOUNT = 9;
        private const int CLUSTER_04_PARTCOUNT = 8;
        private const int CLUSTER_05_PARTCOUNT = 6;
        private const int CLUSTER_06_PARTCOUNT = 9;
        private const int CLUSTER_07_PARTCOUNT = 9;
        private const int CLUSTER_08_PARTCOUNT = 7;
        private const int CLUSTER_09_PARTCOUNT = 8;
        private const int CLUSTER_10_PARTCOUNT = 6;
        private const int CLUSTER_11_PARTCOUNT = 10;
        private const int CLUSTER_12_PARTCOUNT = 7;
        /// <summary>
        /// Each first index is the running total of the cluster counts before it. Cluster 3 starts
        /// at 16+18 = 34, and cluster 12 starts at 106 and ends at 112.
        /// </summary>
        private const int CLUSTER_01_FIRSTINDEX = 0;
        private const int CLUSTER_02_FIRSTINDEX = 16;
        private const int CLUSTER_03_FIRSTINDEX = 34;
        private const int CLUSTER_04_FIRSTINDEX = 43;
        private const int CLUSTER_05_FIRSTINDEX = 51;
        private const int CLUSTER_06_FIRSTINDEX = 57;
        private const int CLUSTER_07_FIRSTINDEX = 66;
        private const int CLUSTER_08_FIRSTINDEX = 75;
        private const int CLUSTER_09_FIRSTINDEX = 82;
        private const int CLUSTER_10_FIRSTINDEX = 90;
        private const int CLUSTER_11_FIRSTINDEX = 96;
        private const int CLUSTER_12_FIRSTINDEX = 106;
        /// <summary>
        /// Values for m_hClusterAnimStateArray. ResetContent puts every cluster back to idle.
        /// </summary>
        private const int CLUSTERANIM_IDLE = 0;
        private const int CLUSTERANIM_ACTIVE = 1;
        private const int CLUSTERANIM_FINISHED = 2;
        /// <summary>
        /// Per-cluster part counts in cluster order. They line up index for index with
        /// m_hClusterFirstIndexArray.
        /// </summary>
        private int[] m_hClusterPartCountArray = new int[]{
			CLUSTER_01_PARTCOUNT,
			CLUSTER_02_PARTCOUNT,
			CLUSTER_03_PARTCOUNT,
			CLUSTER_04_PARTCOUNT,
			CLUSTER_05_PARTCOUNT,
			CLUSTER_06_PARTCOUNT,
			CLUSTER_07_PARTCOUNT,
			CLUSTER_08_PARTCOUNT,
			CLUSTER_09_PARTCOUNT,
			CLUSTER_10_PARTCOUNT,
			CLUSTER_11_PARTCOUNT,
			CLUSTER_12_PARTCOUNT
		};
        /// <summary>
        /// The start of each cluster in m_hPartArray. Together with the counts above, cluster c
        /// covers first[c] to first[c] + count[c] - 1.
        /// </summary>
        private int[] m_hClusterFirstIndexArray = new int[]{
			CLUSTER_01_FIRSTINDEX,
			CLUSTER_02_FIRSTINDEX,
			CLUSTER_03_FIRSTINDEX,
			CLUSTER_04_FIRSTINDEX,
			CLUSTER_05_FIRSTINDEX,
			CLUSTER_06_FIRSTINDEX,
			CLUSTER_07_FIRSTINDEX,
			CLUSTER_08_FIRSTINDEX,
			CLUSTER_09_FIRSTINDEX,
			CLUSTER_10_FIRSTINDEX,
			CLUSTER_11_FIRSTINDEX,
			CLUSTER_12_FIRSTINDEX
		};
			
			

        // cluster data
        private bool m_bContentInitiated = false;
        /// <summary>
        /// Set to -1 until Reset runs, after which it is a GRIMFINALE_STATE value.
        /// </summary>
        private int m_nState = -1;
        private float m_fStateTime;
        private float m_fTimeSinceClusterCrush = GRIMFINALE_CRUSH_IMPACT_TIME;
        private bool m_bWorldPosInteractable;
        private float m_fTimeSinceWorldPosInteractableRequest;
        private Vector2 m_vClusterImpactTargetShake = Vector2.zero;
        private Vector2 m_vClusterImpactCurrentShake = Vector2.zero;
        private int m_nClusterCrushSoundIndex = 0;
        private float m_fCurrentPortalMusicVolume;
        private float m_fTimeSinceShakeUpdate;
        /// <summary>
        /// Reused hit record and fixed ray. The ray starts at z -100 and points along +z, straight
        /// into the scene.
        /// </summary>
        private RaycastHit m_hClusterHit = new RaycastHit();
        /// <summary>
        /// Only the direction is fixed here. Reset does not change the ray.
        /// </summary>
        private Ray m_hClusterRay = new Ray(new Vector3(0, 0, -100.0f), new Vector3(0, 0, 1.0f));
        private bool m_bTouchReleaseRequired = false;
        /// <summary>
        /// One state per cluster, 12 entries, allocated by LoadContent.
        /// </summary>
        private int[] m_hClusterAnimStateArray;
        /// <summary>
        /// One time per part, 113 entries despite the cluster name, allocated by LoadContent and
        /// zeroed by ResetContent.
        /// </summary>
        private float[] m_hClusterAnimTimeArray;
        private SGGameUtils.SGGameObject m_hParent;
        private SGGameUtils.SGGameObject[] m_hPartArray;
        private SGGameUtils.SGTransitionData m_hCurrentTransitionData;
        private SGGameUtils.SGTransitionAnimation2D[] m_hTransitionAnimation2DArray;

        // managers
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;


        //|||||
        public SGGrimFinale()
        {
            // grab handlers:
            if (GameLogic == null)
                GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
            // The handlers are static, so every SGGrimFinale instance shares them, and each is
            // looked up only while still null. Construction needs scene objects named core and
            // device carrying those components.
            if (GameUtils == null)
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            if (DeviceSpecific == null)
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
        }
        //~~~~~

        //|||||
        public void Reset()
        {
            // reset main consts
            m_nState = GRIMFINALE_STATE_HIDDEN;
            // Restores every runtime value to its starting state. Scene objects are touched only
            // when content is loaded, which keeps Reset usable both before LoadContent and after
            // UnloadContent.
            m_fStateTime = 0.0f;
            // Starts from the crush impact time, matching the field's initializer, instead of from
            // 0.
            m_fTimeSinceClusterCrush = GRIMFINALE_CRUSH_IMPACT_TIME;
            m_bWorldPosInteractable = false;
            m_fTimeSinceWorldPosInteractableRequest = 0.0f;
            m_vClusterImpactTargetShake = Vector2.zero;
            m_vClusterImpactCurrentShake = Vector2.zero;
            m_nClusterCrushSoundIndex = 0;
            m_fCurrentPortalMusicVolume = 0.0f;
            m_fTimeSinceShakeUpdate = 0.0f;
            m_bTouchReleaseRequired = false;

            // reset content if needed:
            if (m_bContentInitiated)
                ResetContent();
        }
        //~~~~~

        //|||||
        private void ResetContent()
        {
            // fist check for any change on initial cluster data:
            for (int a = 0; a < GRIMFINALE_CLUSTERCOUNT; a++)
                m_hClusterAnimStateArray[a] = CLUSTERANIM_IDLE;

            // restore all parts back to their reference transitions:
            for (int a = 0; a < GRIMFINALE_PARTCOUNT; a++)
            {
                // stop all rendereres:
                m_hPartArray[a].hRenderer.enabled = false;

                // restore transition data to their initial scale:
                m_hPartArray[a].hTransform.localRotation = Quaternion.identity;
                // Scale and position go back to their initial values on both the transform and the
                // stored transition data, so any later morph starts from the reference pose.
                m_hPartArray[a].hTransform.localScale = m_hPartArray[a].hTransitionData.vScale = m_hPartArray[a].vTransitionInitialScale;
                // Every part is hidden, unrotated and moved to the ignore-raycast layer. Any part
                // that should be hit by rays has to be moved off that layer before the ray can
                // reach it.
                m_hPartArray[a].hTransform.localPosition = m_hPartArray[a].hTransitionData.vPosition = m_hPartArray[a].vTransitionInitialPos;

                // reset common data:
                m_hClusterAnimTimeArray[a] = 0.0f;

                // make sure all falling mesh parts cannot be used in ramdom rays for portal find operations!!
                m_hPartArray[a].hGameObject.layer = SGCoreLogic.RENDERLAYER_IGNORERAYCAST;
            }
        }
        //~~~~~

        //|||||
        public void LoadContent()
        {
            #region LOADCONTENT
            // check if we aleady init content, if yes, skip initiation:
            if (m_bContentInitiated)
                return;
            // The flag is set at the start of loading, so a repeat call returns at once and Reset
            // knows the arrays exist.
            m_bContentInitiated = true;

            // get 3d containnner for sg gameobject:
            GameObject hPuzzleContainer3D = GameObject.Find("gameworld/puzzle");

            // create sgteamobject for the table parent:
            m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("finale",
                         GameLogic.GetSceneMaterial(SCENEMATERIAL_FINALE),
                         SCENEMATERIAL_FINALE);
            // The finale hangs under the puzzle container, so its local transforms are relative to
            // that container.
            m_hParent.hTransform.parent = hPuzzleContainer3D.transform;
            // The parent is scaled to 1.01 on x and y, with z left at 1.
            m_hParent.hTransitionData.vScale = new Vector3(1.01f, 1.01f, 1.0f);
            m_hParent.hTransform.localScale = m_hParent.hTransitionData.vScale;

            // create each part gameobject:
            m_hPartArray = new SGGameUtils.SGGameObject[GRIMFINALE_PARTCOUNT];
            // Each loop fills one cluster's slice by path, numbering from 01 in two digits. Index
            // 20 falls in cluster 2 and is found as cluster02_05, since 20 - 16 + 1 = 5.
            for (int a = CLUSTER_01_FIRSTINDEX; a < CLUSTER_02_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster01_" + (a - CLUSTER_01_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_02_FIRSTINDEX; a < CLUSTER_03_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster02_" + (a - CLUSTER_02_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_03_FIRSTINDEX; a < CLUSTER_04_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster03_" + (a - CLUSTER_03_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_04_FIRSTINDEX; a < CLUSTER_05_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster04_" + (a - CLUSTER_04_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_05_FIRSTINDEX; a < CLUSTER_06_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster05_" + (a - CLUSTER_05_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_06_FIRSTINDEX; a < CLUSTER_07_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster06_" + (a - CLUSTER_06_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_07_FIRSTINDEX; a < CLUSTER_08_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster07_" + (a - CLUSTER_07_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_08_FIRSTINDEX; a < CLUSTER_09_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster08_" + (a - CLUSTER_08_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_09_FIRSTINDEX; a < CLUSTER_10_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster09_" + (a - CLUSTER_09_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_10_FIRSTINDEX; a < CLUSTER_11_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster10_" + (a - CLUSTER_10_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_11_FIRSTINDEX; a < CLUSTER_12_FIRSTINDEX; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster11_" + (a - CLUSTER_11_FIRSTINDEX + 1).ToString("d2")); }
            for (int a = CLUSTER_12_FIRSTINDEX; a < GRIMFINALE_PARTCOUNT; a++)
            { m_hPartArray[a] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/finale/cluster12_" + (a - CLUSTER_12_FIRSTINDEX + 1).ToString("d2")); }

            // turn off all falling parts to synch with other systems, also add mesh collider to each:
            for (int a = 0; a < GRIMFINALE_PARTCOUNT; a++)
            {
                // Parts start hidden. ResetContent later hides them again in the same way.
                m_hPartArray[a].hRenderer.enabled = false;
                // Each part gets a mesh collider built from its own mesh, which ray hits against
                // the part will use.
                m_hPartArray[a].hGameObject.AddComponent("MeshCollider");

                // make sure all falling mesh parts cannot be used in ramdom rays for portal find operations!!
                m_hPartArray[a].hGameObject.layer = SGCoreLogic.RENDERLAYER_IGNORERAYCAST;
            }

            // create data holders for cluster animation data:
            m_hClusterAnimTimeArray = new float[GRIMFINALE_PARTCOUNT];
            // Sized by cluster count (12), while the time array above is sized by part count
            // (113).
            m_hClusterAnimStateArray = new int[GRIMFINALE_CLUSTERCOUNT];

            // A single scratch transition record, shared as the target of each animation's
            // evaluation.
            m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();

            // load transition data for every part:
            m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[GRIMFINALE_PARTCOUNT];
            for (int a = 0; a < GRIMFINALE_PARTCOUNT; a++)
            {
                // Each part's crack animation is loaded from the finale resources under that
                // part's object name, so the scene names and the resource names must match.
                m_hTransitionAnimation2DArray[a] =
                    GameUtils.CreateSGTransitionAnimation2DViaResource("finale",
                                                                        m_hPartArray[a].hGameObject.name,
                                                                        "crack");
            }

            // reset content
            ResetContent();
            #endregion LOADCONTENT
        }
        //~~~~~

        //|||||
        public void UnloadContent()
        {
            #region UNLOADCONTEENT
            // make sure content was actually loaded:
            if (!m_bContentInitiated)
                return;
            // Cleared before Reset runs at the end, so Reset skips ResetContent, which would
            // otherwise read the arrays nulled here.
            m_bContentInitiated = false;

            // release sg objects:
            m_hParent.Release();
            for (int a = 0; a < GRIMFINALE_PARTCOUNT; a++)
                m_hPartArray[a].Release();
            // The parent and every part are released first. Only then are the references dropped,
            // and the array loop needs m_hPartArray still in place.
            m_hParent = null;
            m_hPartArray = null;


            // release allocated objects:
            m_hClusterAnimTimeArray = null;
            // Dropping the remaining arrays means a later LoadContent rebuilds everything from the
            // scene and from resources.
            m_hClusterAnimStateArray = null;
            m_hCurrentTransitionData = null;
            m_hTransitionAnimation2DArray = null;

            // reset system (to put back in act-1 position)
            Reset();
            #endregion UNLOADCONTEENT
        }
    }
}
