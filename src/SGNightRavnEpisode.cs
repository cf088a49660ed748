/*
 * Runs one episode's state machine, its animation-trigger lookups, a gate door squash, a moving
 * cellar light and a music fade. GotoState reads the previous state in m_nState before it stores
 * the new one. Depending on that state it sets puzzle flag bits, saves progress, places the key
 * from the raven or from saved profile values, or sets the doors straight to half width.
 * ProcessCellarLight rebuilds the light and the four border pieces around it from the fire
 * position. SetEpisodeMusicTargetVolume starts a fade, and ProcessDynamicSounds advances it
 * through shared fields on whichever music track the current state selects.
 */
using UnityEngine;


public partial class SGGameLogic : MonoBehaviour
{
    //-------------------------------------------------------------------------------------------------
    // state handlers
    //-------------------------------------------------------------------------------------------------
    public partial class SGNightRavnEpisode : SGEpisode
    {
        //-------------------------------------------------------------------------------------------------
        // Protected methods
        //-------------------------------------------------------------------------------------------------
        protected override void GotoState(int nState)
        {
            // These two locals are used only when state 4 is entered from a state other than 3.
            int nRoomIndex;
            float fRoomScrollOffsetX;

            switch (nState)
            {
                case 0: m_hNightRavn.GotoState(0); break;
                case 1: m_hNightRavn.GotoState(1); break;
                case 2:
                    // m_nState still holds the previous state here, because the new one is stored
                    // only at the end. Bit 0x2 is set and saved only on the step from 1 to 2.
                    if(m_nState == 1)
                    {
                        m_nPuzzleFlags |= 0x2;
                        GameLogic.SaveProgress(true, true);
                    }
                    m_hNightRavn.GotoState(2);
                    break;
                case 3:
                    // The raven's current key transform is copied into m_hGateKeyTransitionData.
                    // The key is then activated in the active room, at the raven's relative
                    // position.
                    m_hNightRavn.GetCurrentKeyTransform(m_hGateKeyTransitionData);
                    m_hRavnKey.Activate(GameLogic.GetActiveRoomIndex(), GameLogic.GetActiveRoomScrollOffsetX(), m_hNightRavn.GetRelativeWorldPosX(), m_hNightRavn.GetRelativeWorldPosY());
                    m_hNightRavn.GotoState(4);
                    // The fly effect is spawned at offset (0, 40).
                    GameLogic.EffectHandler.SpawnEffect(SGEffectHandler.EFFECTID_NIGHTRAVN_FLY, 0.0f, 40.0f);
                    break;
                case 4:
                    // Coming from 3, this sets bit 0x4, saves, returns to play and stops the raven
                    // music. From any other state the key is placed from profile parameters 2 and
                    // 3 instead.
                    if (m_nState == 3)
                    {
                        m_nPuzzleFlags |= 0x4;
                        GameLogic.SaveProgress(true, true);

                        GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
                        GameLogic.StopGameAudio(MUSIC_NIGHTRAVN, true);
                    }
                    else
                    {
                        nRoomIndex = CoreLogic.GameProfile.GetParam(2);
                        // The profile parameter is converted to float for use as a scroll offset.
                        fRoomScrollOffsetX = CoreLogic.GameProfile.GetParam(3);

                        // HARDFIX for a missed SGRoomID (Hero writing to the wrong file)
                        if (nRoomIndex == 24)
                        {
                            nRoomIndex = 2;
                            fRoomScrollOffsetX = 2240.0f;
                        }

                        // Zero relative offsets put the key at the stored room position itself.
                        m_hRavnKey.Activate(nRoomIndex, fRoomScrollOffsetX, 0.0f, 0.0f);
                    }
                    break;
                case 5:
                    m_hRavnKey.RequestDeselect();
                    // A fade scaler of 0.2 advances the fade interpolator by 0.2 per second of
                    // delta time, so fading to silence takes just over 5 seconds.
                    SetEpisodeMusicTargetVolume(0.0f, 0.2f);

                    GameLogic.RequestCutscene(0.0f, 0.5f);
                    break;
                case 6:
                    GameLogic.PlayGameAudio(SFX_GATE_UNLOCK, false);
                    // Clears the gate animation's trigger flags after the unlock sound is started.
                    m_hOpenGateTriggerAnim.ClearAnimationTriggerFlags();
                    break;
                case 7:
                    // The key hole is hidden on both paths. Coming from 6, play resumes. From any
                    // other state the doors are set directly to the result without animating.
                    m_hGateKeyHole.hRenderer.enabled = false;
                    if (m_nState == 6)
                    {
                        GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
                    }
                    else
                    {
                        m_nPuzzleFlags |= 0x1;
                        // ProcessGateDoorMorphing reads vScale.x, so the scale must be set before
                        // the call. At 0.5 the vertical factor is 0.8.
                        m_hGateDoorLeft.hTransitionData.vScale.x = m_hGateDoorRight.hTransitionData.vScale.x = 0.5f;
                        ProcessGateDoorMorphing();
                        m_hGateDoorLeft.hTransform.localScale = m_hGateDoorLeft.hTransitionData.vScale;
                        m_hGateDoorRight.hTransform.localScale = m_hGateDoorRight.hTransitionData.vScale;
                    }
                    break;
            }

            // Stored last so that every case above could compare against the previous state.
            m_nState = nState;
            m_fStateTime = 0.0f;
        }
        //-------------------------------------------------------------------------------------------------
        private bool IsAnimationTriggerActive(int nID)
        {
            // IDs 0 to 6 go to the gate animation and IDs 7 to 10 to the first cellar puzzle
            // animation. m_hAnimationTriggerIndexTable turns the ID into that animation's own
            // trigger index. Any other ID gives false.
            bool bRes = false;

            switch (nID)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    bRes = m_hOpenGateTriggerAnim.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
                    break;
                case 7:
                case 8:
                case 9:
                case 10:
                    bRes = m_hCellarPuzzleAnimArray[0].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
                    break;
            }

            return bRes;
        }
        //-------------------------------------------------------------------------------------------------
        private bool IsAnimationTriggerFinished(int nID)
        {
            // Uses the same routing as IsAnimationTriggerActive. IDs outside 0 to 10 give false
            // without touching either animation.
            bool bRes = false;

            switch (nID)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    bRes = m_hOpenGateTriggerAnim.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
                    break;
                case 7:
                case 8:
                case 9:
                case 10:
                    bRes = m_hCellarPuzzleAnimArray[0].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
                    break;
            }

            return bRes;
        }
        //-------------------------------------------------------------------------------------------------
        private float GetAnimationTriggerInterpolator(int nID)
        {
            // IDs outside 0 to 10 return 0.
            float fRes = 0.0f;

            switch (nID)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    fRes = m_hOpenGateTriggerAnim.GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
                    break;
                case 7:
                case 8:
                case 9:
                case 10:
                    fRes = m_hCellarPuzzleAnimArray[0].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
                    break;
            }

            return fRes;
        }
        //-------------------------------------------------------------------------------------------------
        private void ProcessGateDoorMorphing()
        {
            // The vertical squash follows the door's X scale, weighted by
            // 0.4. For example, a scale of 0.5 with a weight of 0.4 gives 1
            // - 0.5 * 0.4 = 0.8 of the initial height. Vertices flagged bIgnore keep their current
            // Y.
            float fMinFactor = 1.0f - (1.0f - m_hGateDoorLeft.hTransitionData.vScale.x) * 0.4f;
            int nIndex;
            for (nIndex = 0; nIndex < m_nGateDoorLeftVertexCount; nIndex++)
            {
                if (m_hGateDoorLeftMorphData[nIndex].bIgnore)
                    continue;

                // Y is computed from the initial position, not the current one, so repeated calls
                // do not compound. X and Z stay as they are.
                m_hGateDoorLeftVertexArray[nIndex].y = m_hGateDoorLeftMorphData[nIndex].vInitialPos.y * fMinFactor;
            }
            // Unity's Mesh.vertices returns a copy, so the edited array has to be assigned back
            // for the change to show.
            m_hGateDoorLeft.hMesh.vertices = m_hGateDoorLeftVertexArray;

            // The right door uses its own X scale, so the two doors can squash by different
            // amounts.
            fMinFactor = 1.0f - (1.0f - m_hGateDoorRight.hTransitionData.vScale.x) * 0.4f;
            for (nIndex = 0; nIndex < m_nGateDoorRightVertexCount; nIndex++)
            {
                if (m_hGateDoorRightMorphData[nIndex].bIgnore)
                    continue;

                m_hGateDoorRightVertexArray[nIndex].y = m_hGateDoorRightMorphData[nIndex].vInitialPos.y * fMinFactor;
            }
            m_hGateDoorRight.hMesh.vertices = m_hGateDoorRightVertexArray;
        }
        //-------------------------------------------------------------------------------------------------
        private void ProcessCellarLight()
        {
            // Maps fire Y to the range -1 to 1. For example, Y = 80 gives 0.5 and Y = -320 clamps
            // to -1.
            float fFireTransitionInterpolator = Mathf.Clamp(m_hCellarFire.GetCurrentPosY() / 160.0f, -1.0f, 1.0f);
            // The light grows wider by up to 0.1 and flatter by up to
            // 30% as the flame moves away from Y = 0. The result is always scaled from the initial
            // size, so it never builds up across frames.
            m_hCellarLightPartArray[1].hTransitionData.vScale.x = m_hCellarLightPartArray[1].vTransitionInitialScale.x * (1.0f + Mathf.Abs(fFireTransitionInterpolator) * 0.1f);
            m_hCellarLightPartArray[1].hTransitionData.vScale.y = m_hCellarLightPartArray[1].vTransitionInitialScale.y * (1.0f - Mathf.Abs(fFireTransitionInterpolator) * 0.3f);
            // A sine at 16 radians per second adds a flicker of plus or minus 2% to both axes
            // together. At an interpolator of 0.5, width is 1.05 and height 0.85 of the initial
            // size before this flicker.
            m_hCellarLightPartArray[1].hTransitionData.vScale.x *= 1.0f + Mathf.Sin(GameLogic.GetTotalGameTime() * 16.0f) * 0.02f;
            m_hCellarLightPartArray[1].hTransitionData.vScale.y *= 1.0f + Mathf.Sin(GameLogic.GetTotalGameTime() * 16.0f) * 0.02f;
            m_hCellarLightPartArray[1].hTransform.localScale = m_hCellarLightPartArray[1].hTransitionData.vScale;

            // Width and height are read after the flicker, so the border pieces below track the
            // flickering size.
            float fLightWidth = m_hCellarLightPartArray[1].hTransitionData.vScale.x;
            float fLightHeight = m_hCellarLightPartArray[1].hTransitionData.vScale.y;

            float fLightPosX = m_hCellarLightPartArray[1].hTransitionData.vPosition.x = m_hCellarFire.GetCurrentPosX();
            // The light sits 24 above the flame and is pulled back by up to 40
            // units as the flame nears either vertical limit, so a flame at +160 moves it down by
            // 40.
            float fLightPosY = m_hCellarLightPartArray[1].hTransitionData.vPosition.y = m_hCellarFire.GetCurrentPosY() + 24.0f - fFireTransitionInterpolator * 40.0f;

            // The framed area reaches 32 units past the scene's half width on each side and spans
            // from -208 to 208 vertically.
            float fBorderOffsetX1 = -DeviceSpecific.GAMESCENE_HALFWIDTH - 32.0f;
            float fBorderOffsetX2 = DeviceSpecific.GAMESCENE_HALFWIDTH + 32.0f;
            float fBorderOffsetY1 = -208.0f;
            float fBorderOffsetY2 = 208.0f;

            float fScreenWidth = fBorderOffsetX2 - fBorderOffsetX1;
            float fScreenHeight = fBorderOffsetY2 - fBorderOffsetY1;

            // fBlackAreaLeft is the distance from the left border to the light's left edge.
            // fBlackAreaTop is the distance from the lower border at -208 to the light's lower
            // edge.
            float fBlackAreaLeft = fLightPosX - fLightWidth * 0.5f - fBorderOffsetX1;
            float fBlackAreaTop = fLightPosY - fLightHeight * 0.5f - fBorderOffsetY1;

            // Part 2 fills the area left of the light and part 3 the area to its right. Both
            // widths are clamped to 0 through the frame width, so a light outside the frame gives
            // one empty piece and one full-width piece.
            m_hCellarLightPartArray[2].hTransitionData.vScale.x = Mathf.Clamp(fBlackAreaLeft, 0.0f, fScreenWidth);
            m_hCellarLightPartArray[3].hTransitionData.vScale.x = Mathf.Clamp(fScreenWidth - fLightWidth - fBlackAreaLeft, 0.0f, fScreenWidth);

            // Parts 4 and 5 take the light's width and sit below and above it, with heights
            // clamped the same way.
            m_hCellarLightPartArray[4].hTransitionData.vScale.x = fLightWidth;
            m_hCellarLightPartArray[4].hTransitionData.vScale.y = Mathf.Clamp(fBlackAreaTop, 0.0f, fScreenHeight);
            m_hCellarLightPartArray[5].hTransitionData.vScale.x = fLightWidth;
            m_hCellarLightPartArray[5].hTransitionData.vScale.y = Mathf.Clamp(fScreenHeight - fLightHeight - fBlackAreaTop, 0.0f, fScreenHeight);

            // Each piece is centred half its size in from its border and moved 4 units inward.
            // Unclamped, the left piece's right edge lands 4 units inside the light's left edge,
            // so the pieces overlap the light slightly.
            m_hCellarLightPartArray[2].hTransitionData.vPosition.x = fBorderOffsetX1 + m_hCellarLightPartArray[2].hTransitionData.vScale.x * 0.5f + 4.0f;
            m_hCellarLightPartArray[3].hTransitionData.vPosition.x = fBorderOffsetX2 - m_hCellarLightPartArray[3].hTransitionData.vScale.x * 0.5f - 4.0f;

            m_hCellarLightPartArray[4].hTransitionData.vPosition.x = m_hCellarLightPartArray[1].hTransitionData.vPosition.x;
            m_hCellarLightPartArray[5].hTransitionData.vPosition.x = m_hCellarLightPartArray[1].hTransitionData.vPosition.x;

            m_hCellarLightPartArray[4].hTransitionData.vPosition.y = fBorderOffsetY1 + m_hCellarLightPartArray[4].hTransitionData.vScale.y * 0.5f + 4.0f;
            m_hCellarLightPartArray[5].hTransitionData.vPosition.y = fBorderOffsetY2 - m_hCellarLightPartArray[5].hTransitionData.vScale.y * 0.5f - 4.0f;

            int nIndex;
            // The Z offset applies only during a room transition in which neither the current room
            // nor the destination room is 25.
            bool bTransitionActive = (GameLogic.IsRoomTransitionInProgress() && GameLogic.GetActiveRoomIndex() != 25 && GameLogic.GetTransitionDestRoomIndex() != 25);
            for (nIndex = 0; nIndex < 6; nIndex++)
            {
                // Z restarts from its initial value every frame, so
                // CELLARLIGHT_TRANSITION_OFFSET_Z is added once and never builds up.
                m_hCellarLightPartArray[nIndex].hTransitionData.vPosition.z = m_hCellarLightPartArray[nIndex].vTransitionInitialPos.z;
                if (bTransitionActive)
                {
                    m_hCellarLightPartArray[nIndex].hTransitionData.vPosition.z += CELLARLIGHT_TRANSITION_OFFSET_Z;
                }

                m_hCellarLightPartArray[nIndex].hTransform.localPosition = m_hCellarLightPartArray[nIndex].hTransitionData.vPosition;
                // Only parts 2 to 5 have their scale written here. Part 1 was written above, and
                // part 0 is left unchanged.
                if(nIndex >= 2)
                    m_hCellarLightPartArray[nIndex].hTransform.localScale = m_hCellarLightPartArray[nIndex].hTransitionData.vScale;
            }

            // Part 0 had its position written in the loop. Here X and Y are replaced and the
            // position written again, keeping the Z set in the loop.
            m_hCellarLightPartArray[0].hTransitionData.vPosition.x = m_hCellarLightPartArray[1].hTransitionData.vPosition.x;
            m_hCellarLightPartArray[0].hTransitionData.vPosition.y = m_hCellarInsideRoom.GetRoomOffsetY();
            m_hCellarLightPartArray[0].hTransform.localPosition = m_hCellarLightPartArray[0].hTransitionData.vPosition;

            // U offset example: a light X that is 256 beyond 704 plus the scroll offset of room 24
            // gives 256 / 1024 = 0.25.
            float fUVOffsetU = (fLightPosX - 704.0f - GameLogic.GetRoomScrollOffsetX(24)) / 1024.0f;
 
            GameUtils.GameObjectHandler.SetPolygonUV(m_hCellarLightPartArray[0].hMesh, 0.375f, 0.328125f, fUVOffsetU, 0.671875f);
        }
        //-------------------------------------------------------------------------------------------------
        private void SetEpisodeMusicTargetVolume(float fVolume, float fFadeScaler)
        {
            // Targets within 0.05 of the current volume are ignored and leave any running fade as
            // it is. For example, a current volume of 0.03 with a target of 0 returns here.
            if (Mathf.Abs(fVolume - m_fEpisodeMusicCurrentVolume) < 0.05f)
                return;

            m_bEpisodeMusicFadeInProgress = true;
            m_fEpisodeMusicFadeInterpolator = 0.0f;
            m_fEpisodeMusicFadeScaler = fFadeScaler;
            m_fEpisodeMusicTargetVolume = fVolume;
            // The fade always starts from the present volume, so restarting it mid-fade causes no
            // jump.
            m_fEpisodeMusicPreviousVolume = m_fEpisodeMusicCurrentVolume;
        }
        //-------------------------------------------------------------------------------------------------
        protected override void ProcessDynamicSounds(float fDeltaTime)
        {
            // Raven music plays while the episode is active in states 0 to 3, or whenever the
            // myling fires are visible, whatever the state. The gate music in states 4 to 6 uses
            // the same fade fields, so a fade applies to whichever track is selected.
            if ((IsEpisodeActive() && m_nState <= 3) || GameLogic.EpisodeHandler.IsMylingFiresVisible())
            {
                // A stopped track restarts at the current faded volume, except in room 14.
                if (!GameLogic.IsGameAudioPlaying(MUSIC_NIGHTRAVN) && GameLogic.GetActiveRoomIndex() != 14)
                {
                    GameLogic.PlayGameAudio(MUSIC_NIGHTRAVN, true);
                    GameLogic.SetGameAudioVolume(MUSIC_NIGHTRAVN, m_fEpisodeMusicCurrentVolume);
                }

                if (m_bEpisodeMusicFadeInProgress)
                {
                    // Example with a scaler of 0.2 and a delta of 0.016: the interpolator grows by
                    // 0.0032 per frame. It is clamped for the lerp, and the fade ends on the frame
                    // it passes 1, when the volume already equals the target.
                    m_fEpisodeMusicFadeInterpolator += fDeltaTime * m_fEpisodeMusicFadeScaler;
                    m_fEpisodeMusicCurrentVolume = Mathf.Lerp(m_fEpisodeMusicPreviousVolume, m_fEpisodeMusicTargetVolume, Mathf.Clamp01(m_fEpisodeMusicFadeInterpolator));
                    GameLogic.SetGameAudioVolume(MUSIC_NIGHTRAVN, m_fEpisodeMusicCurrentVolume);
                    if (m_fEpisodeMusicFadeInterpolator > 1.0f)
                    {
                        m_bEpisodeMusicFadeInProgress = false;
                        m_fEpisodeMusicFadeInterpolator = 0.0f;
                    }
                }
            }
            else if ((IsEpisodeActive() && (m_nState >= 4 && m_nState <= 6)))
            {
                // The gate music is not started while the active room is 24 or 25.
                if (!GameLogic.IsGameAudioPlaying(MUSIC_OPENGATE) && GameLogic.GetActiveRoomIndex() != 24 && GameLogic.GetActiveRoomIndex() != 25)
                {
                    GameLogic.PlayGameAudio(MUSIC_OPENGATE,true);
                    GameLogic.SetGameAudioVolume(MUSIC_OPENGATE, m_fEpisodeMusicCurrentVolume);
                }

                if (m_bEpisodeMusicFadeInProgress)
                {
                    m_fEpisodeMusicFadeInterpolator += fDeltaTime * m_fEpisodeMusicFadeScaler;
                    m_fEpisodeMusicCurrentVolume = Mathf.Lerp(m_fEpisodeMusicPreviousVolume, m_fEpisodeMusicTargetVolume, Mathf.Clamp01(m_fEpisodeMusicFadeInterpolator));
                    GameLogic.SetGameAudioVolume(MUSIC_OPENGATE, m_fEpisodeMusicCurrentVolume);
                    if (m_fEpisodeMusicFadeInterpolator > 1.0f)
                    {
                        m_bEpisodeMusicFadeInProgress = false;
                        m_fEpisodeMusicFadeInterpolator = 0.0f;
                    }
                }
            }
        }
    }
}
