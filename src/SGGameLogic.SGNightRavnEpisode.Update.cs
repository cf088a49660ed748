/*
 * Runs one frame of the night-raven episode in two stages. The first stage drives the cellar
 * whenever it is on screen or being entered or climbed: the timed hatch-opening cutscene, the
 * draggable hatch block, the cellar fire and light parts, the door light and the ladder step
 * sounds. When the cellar is not shown, this stage hides those parts instead. The second stage
 * runs only while the episode is active and steps a numbered state machine: the bird sequence in
 * room 25, the key being carried to the gate keyhole in room 18, and the gate-opening animation.
 * The stages share m_fLastCellarRoomOffsetY, stored at the very end so the next frame can compute
 * how far the cellar room scrolled, and bit 1 of m_nPuzzleFlags, which records that the hatch is
 * open and is saved with progress.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
   public partial class SGNightRavnEpisode : SGEpisode
   {
      private struct MORPHVERTEX {
         public bool bIgnore;
         public Vector3 vInitialPos;
      }

      #region Update
      
      /// <summary>
      /// The scroll arguments are only passed on to the fire, key and bird updates.
      /// m_fLastCellarRoomOffsetY must stay the last thing written, so next frame's fRoomDelta
      /// covers exactly one frame.
      /// </summary>
      public override void Update (float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
      {
         // With && binding tighter than ||, the cellar stage runs in three cases: room 24 is
         // active with no cellar-inside transition running, a transition is running and the inside
         // room is not hidden, or the state is GAMESTATE_CellarClimb.
         if (GameLogic.GetActiveRoomIndex() == 24 && !m_hCellarInsideRoom.IsCellarInsideTransitionInProgress() || (m_hCellarInsideRoom.IsCellarInsideTransitionInProgress() && !m_hCellarInsideRoom.IsCellarInsideRoomHidden() || GameLogic.GetCurrentState() == GAMESTATE_CellarClimb))
         {
            if (m_bCellarHatchCutsceneInProgress)
            {
               // The cutscene timer is the clock for all four puzzle-part animations and for the
               // end test below.
               m_fCellarHatchCutsceneTimer += fDeltaTime;
               for (int i = 0; i < 4; i++)
               {
                  // ApplyValues writes into the shared scratch m_hCellarPuzzleTransitionData. Each
                  // part's result therefore has to be copied to its transform before the next
                  // iteration overwrites it. z is then replaced with the part's own stored depth,
                  // so the animation never changes depth.
                  m_hCellarPuzzleAnimArray[i].ApplyValues(m_fCellarHatchCutsceneTimer, m_hCellarPuzzleTransitionData);
                  m_hCellarPuzzleTransitionData.vPosition.z = m_hCellarPuzzlePartArray[i].hTransitionData.vPosition.z;
                  m_hCellarPuzzlePartArray[i].hTransform.localScale = m_hCellarPuzzleTransitionData.vScale;
                  m_hCellarPuzzlePartArray[i].hTransform.localPosition = m_hCellarPuzzleTransitionData.vPosition;
                  m_hCellarPuzzlePartArray[i].hTransform.localRotation = m_hCellarPuzzleTransitionData.qRotation;
               }

               if (IsAnimationTriggerActive(7))
               {
                  // This fades the fire and material scalers 19 and 20 out. For example, an
                  // interpolator of 0.25 gives an alpha of 0.75.
                  float fAlpha = 1.0f - GetAnimationTriggerInterpolator(7);
                  m_hCellarFire.ApplyFade(fAlpha);
                  GameLogic.SetSceneMaterialColorScaler(19, fAlpha);
                  GameLogic.SetSceneMaterialColorScaler(20, fAlpha);
               }
               else if (IsAnimationTriggerFinished(7))
               {
                  // After trigger 7, the fire is moved 2048 units right of the room scroll offset.
                  // Cutscene parts 2 and 3 are placed 161 units either side of it.
                  m_hCellarFire.SetCurrentPos(GameLogic.GetActiveRoomScrollOffsetX() + 2048.0f, m_hCellarFire.GetCurrentPosY());
                  m_hCellarCutscenePartArray[2].hTransitionData.vPosition.x = m_hCellarFire.GetCurrentPosX() - 161.0f;
                  m_hCellarCutscenePartArray[3].hTransitionData.vPosition.x = m_hCellarFire.GetCurrentPosX() + 161.0f;

                  // Parts 0 and 1 are stretched to fill the gap from 192 units left and right of
                  // the fire out to the screen edge plus an 8-unit margin. Each scale clamps at 0
                  // when the fire lies past that edge. Example with the fire at 0 and a half-width
                  // of 480: each scale is 296, and part 0 is centred at -192 - 148 = -340,
                  // spanning -488 to -192.
                  float fCutscenePartScaleX = Mathf.Max(m_hCellarFire.GetCurrentPosX() - 192.0f + DeviceSpecific.GAMESCENE_HALFWIDTH + 8.0f, 0.0f);
                  float fCutscenePartScaleX2 = Mathf.Max(DeviceSpecific.GAMESCENE_HALFWIDTH + 8.0f - (m_hCellarFire.GetCurrentPosX() + 192.0f), 0.0f);

                  m_hCellarCutscenePartArray[0].hTransitionData.vScale.x = fCutscenePartScaleX;
                  m_hCellarCutscenePartArray[0].hTransform.localScale = m_hCellarCutscenePartArray[0].hTransitionData.vScale;
                  m_hCellarCutscenePartArray[1].hTransitionData.vScale.x = fCutscenePartScaleX2;
                  m_hCellarCutscenePartArray[1].hTransform.localScale = m_hCellarCutscenePartArray[1].hTransitionData.vScale;
                  m_hCellarCutscenePartArray[0].hTransitionData.vPosition.x = m_hCellarFire.GetCurrentPosX() - 192.0f - fCutscenePartScaleX * 0.5f;
                  m_hCellarCutscenePartArray[1].hTransitionData.vPosition.x = m_hCellarFire.GetCurrentPosX() + 192.0f + fCutscenePartScaleX2 * 0.5f;

                  // Light parts 1 to 5 are switched off, and part 0 keeps its current state.
                  for (int i = 1; i < 6; i++)
                  {
                     m_hCellarLightPartArray[i].hRenderer.enabled = false;
                  }

                  for (int i = 0; i < 4; i++)
                  {
                     m_hCellarCutscenePartArray[i].hTransform.localPosition = m_hCellarCutscenePartArray[i].hTransitionData.vPosition;
                     // fLeftGeometry is the position plus half the scale, and fRightGeometry is
                     // the position minus half. A part is disabled only when it lies wholly beyond
                     // one screen edge plus the 8-unit margin.
                     float fLeftGeometry = m_hCellarCutscenePartArray[i].hTransitionData.vPosition.x + m_hCellarCutscenePartArray[i].hTransitionData.vScale.x * 0.5f;
                     float fRightGeometry = m_hCellarCutscenePartArray[i].hTransitionData.vPosition.x - m_hCellarCutscenePartArray[i].hTransitionData.vScale.x * 0.5f;

                     if (fLeftGeometry < -DeviceSpecific.GAMESCENE_HALFWIDTH - 8.0f || fRightGeometry > DeviceSpecific.GAMESCENE_HALFWIDTH + 8.0f)
                     {
                        m_hCellarCutscenePartArray[i].hRenderer.enabled = false;
                     }
                     else
                     {
                        m_hCellarCutscenePartArray[i].hRenderer.enabled = true;
                     }
                  }
               }
               
               if (IsAnimationTriggerActive(8))
               {
                  // Trigger 8 brings scalers 19 and 20 back in, following the interpolator
                  // directly.
                  float fAlpha = GetAnimationTriggerInterpolator(8);
                  GameLogic.SetSceneMaterialColorScaler(19, fAlpha);
                  GameLogic.SetSceneMaterialColorScaler(20, fAlpha);
               }

               if (IsAnimationTriggerActive(9))
               {
                  // Trigger 9 fades them out again. When it finishes, the light parts 1 to 5 come
                  // back and all four cutscene parts are hidden.
                  float fAlpha = 1.0f - GetAnimationTriggerInterpolator(9);
                  GameLogic.SetSceneMaterialColorScaler(19, fAlpha);
                  GameLogic.SetSceneMaterialColorScaler(20, fAlpha);
               }
               else if (IsAnimationTriggerFinished(9))
               {
                  for (int i = 1; i < 6; i++)
                  {
                     m_hCellarLightPartArray[i].hRenderer.enabled = true;
                  }

                  for (int i = 0; i < 4; i++)
                  {
                     m_hCellarCutscenePartArray[i].hRenderer.enabled = false;
                  }
               }

               if (IsAnimationTriggerActive(10))
               {
                  // Trigger 10 fades the fire and both scalers back in.
                  float fAlpha = GetAnimationTriggerInterpolator(10);
                  m_hCellarFire.ApplyFade(fAlpha);
                  GameLogic.SetSceneMaterialColorScaler(19, fAlpha);
                  GameLogic.SetSceneMaterialColorScaler(20, fAlpha);
               }

               // Setting bit 1 of m_nPuzzleFlags is what later makes the non-cutscene branch pose
               // the parts at their final cutscene frame. It is saved before play resumes.
               if (m_fCellarHatchCutsceneTimer > CELLARHATCH_CUTSCENE_TOTALTIME)
               {
                  m_bCellarHatchCutsceneInProgress = false;
                  m_nPuzzleFlags |= 1;
                  GameLogic.SaveProgress(true);
                  GameLogic.RequestState(GAMESTATE_Play);
               }
            }
            else
            {
               // This is how far the inside room scrolled since last frame. For example, -100 last
               // frame and -90 now gives +10.
               float fRoomDelta = m_hCellarInsideRoom.GetRoomOffsetY() - m_fLastCellarRoomOffsetY;
               // Transforms are rebuilt only after the dirty flag is set, which happens when the
               // cellar was hidden, or on every frame of the climb.
               if (m_bCellarHatchTransformDirtyFlag || GameLogic.GetCurrentState() == GAMESTATE_CellarClimb)
               {
                  if ((m_nPuzzleFlags & 1) != 0)
                  {
                     for (int i = 0; i < 4; i++)
                     {
                        // If the hatch is open, each part is posed at the cutscene's total time,
                        // and z is reset to its initial value.
                        m_hCellarPuzzleAnimArray[i].ApplyValues(CELLARHATCH_CUTSCENE_TOTALTIME, m_hCellarPuzzlePartArray[i].hTransitionData);
                        m_hCellarPuzzlePartArray[i].hTransitionData.vPosition.z = m_hCellarPuzzlePartArray[i].vTransitionInitialPos.z;
                        m_hCellarPuzzlePartArray[i].hTransitionData.CopyToTransform(m_hCellarPuzzlePartArray[i].hTransform);
                     }
                  }
                  else
                  {
                     for (int i = 0; i < 4; i++)
                     {
                        // If the hatch is closed, the parts are reset to their initial pose. Part
                        // 1 then gets the stored block offset, so a partly dragged block keeps its
                        // place.
                        m_hCellarPuzzlePartArray[i].hTransitionData.vScale = m_hCellarPuzzlePartArray[i].vTransitionInitialScale;
                        m_hCellarPuzzlePartArray[i].hTransitionData.vPosition = m_hCellarPuzzlePartArray[i].vTransitionInitialPos;
                        m_hCellarPuzzlePartArray[i].hTransitionData.qRotation = Quaternion.identity;

                        if (i == 1)
                        {
                           m_hCellarPuzzlePartArray[i].hTransitionData.vPosition.x += m_fCellarHatchBlockOffsetX;
                        }

                        m_hCellarPuzzlePartArray[i].hTransitionData.CopyToTransform(m_hCellarPuzzlePartArray[i].hTransform);
                     }
                  }

                  m_bCellarHatchTransformDirtyFlag = false;
               }

               if (GameLogic.GetCurrentState() == GAMESTATE_CellarClimb)
               {
                  // Scroll distance accumulates in either direction. Crossing the threshold resets
                  // the counter to 0 rather than subtracting, so any excess is dropped. The index
                  // advances before playing and wraps from 5 to 0, selecting one of six
                  // consecutive sound ids starting at SFX_CELLAR_CLIMB_01.
                  m_fLadderStepSoundMovement += fRoomDelta;
                  if (Mathf.Abs(m_fLadderStepSoundMovement) > CELLAR_LADDER_MOVEMENT_THRESHOLD)
                  {
                     m_fLadderStepSoundMovement = 0.0f;
                     m_nLadderStepSoundIndex = (m_nLadderStepSoundIndex + 1) % 6;
                     GameLogic.PlayGameAudio(SFX_CELLAR_CLIMB_01 + m_nLadderStepSoundIndex);
                  }
               }

               // The light only applies while the inside room's Y offset is above -208.
               if (m_hCellarInsideRoom.GetRoomOffsetY() > -208.0f)
               {
                  if (GameLogic.EpisodeHandler.GetCurrentEpisode() >= 5 || GameLogic.EpisodeHandler.IsMylingFireInPosession())
                  {
                     // The renderer of light part 1 acts as the on/off marker for the whole light
                     // set. The fire and lights are therefore switched only on the frame the state
                     // changes, not every frame.
                     if (!m_hCellarLightPartArray[1].hRenderer.enabled)
                     {
                        // The fire is shown only while the key is neither in room 24 nor selected.
                        if (m_hRavnKey.GetCurrentRoomIndex() != 24 && !m_hRavnKey.IsSelected())
                        {
                           m_hCellarFire.Show();
                        }

                        for (int i = 0; i < 6; i++)
                        {
                           m_hCellarLightPartArray[i].hRenderer.enabled = true;
                        }
                     }

                     if (GameLogic.GetCurrentState() == GAMESTATE_CellarClimb)
                     {
                        // The flame fade rises as the room offset nears 0. At -104 it is 1 - 0.5 =
                        // 0.5, at -208 or lower it is 0, and at 0 or higher it is 1. The fire also
                        // shifts by fRoomDelta so it scrolls with the room.
                        float fFlameScaleAmount = 1.0f - Mathf.Clamp01(m_hCellarInsideRoom.GetRoomOffsetY() / -208.0f);
                        if (m_hRavnKey.GetCurrentRoomIndex() != 24 && !m_hRavnKey.IsSelected())
                        {
                           m_hCellarFire.ApplyFade(fFlameScaleAmount);
                           m_hCellarFire.SetCurrentPos(m_hCellarFire.GetCurrentPosX(), m_hCellarFire.GetCurrentPosY() + fRoomDelta);
                        }
                     }

                     // While the key is in room 24 or held, the fire is placed at the key's
                     // position every frame.
                     if (m_hRavnKey.GetCurrentRoomIndex() == 24 || m_hRavnKey.IsSelected())
                     {
                        m_hCellarFire.SetCurrentPos(m_hRavnKey.GetRelativeWorldPosX(), m_hRavnKey.GetRelativeWorldPosY());
                     }
                  }

                  m_hCellarDoorLight.hRenderer.enabled = !m_hCellarInsideRoom.IsCellarInsideRoomHidden();
               }
               else
               {
                  // Below the threshold, the fire is parked at (0, -232) every frame. Hiding
                  // happens once, keyed on light part 1.
                  m_hCellarFire.SetCurrentPos(0.0f, -232.0f);
                  if (m_hCellarLightPartArray[1].hRenderer.enabled)
                  {
                     m_hCellarFire.Hide();

                     for (int i = 0; i < 6; i++)
                     {
                        m_hCellarLightPartArray[i].hRenderer.enabled = false;
                     }
                  }
               }

               if (m_hCellarInsideRoom.IsCellarInsideTransitionInProgress())
               {
                  // The transition's ambient value drives the fire and scalers 19 and 20 only from
                  // episode 5 on. Before episode 5 they are held at 0. A hidden fire is never
                  // faded. The door light's vertex colour follows the value in every episode.
                  float fFireAmount = m_hCellarInsideRoom.GetCellarInsideTransitionAmbientColor();
                  if (GameLogic.EpisodeHandler.GetCurrentEpisode() >= 5)
                  {
                     if (!m_hCellarFire.IsHidden())
                     {
                        m_hCellarFire.ApplyFade(fFireAmount);
                     }
                     GameLogic.SetSceneMaterialColorScaler(19, fFireAmount);
                     GameLogic.SetSceneMaterialColorScaler(20, fFireAmount);
                  }
                  else
                  {
                     if (!m_hCellarFire.IsHidden())
                     {
                        m_hCellarFire.ApplyFade(0.0f);
                     }
                     GameLogic.SetSceneMaterialColorScaler(19, 0.0f);
                     GameLogic.SetSceneMaterialColorScaler(20, 0.0f);
                  }

                  GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCellarDoorLight, fFireAmount);
               }

               if (GameLogic.GetActiveRoomIndex() == 24)
               {
                  // The block can be grabbed only while the hatch is closed and the block is
                  // visible. The touch zone is refreshed either while the block is already held,
                  // or while the fire is within 200 units horizontally and above Y -160. Otherwise
                  // the selection is dropped.
                  if (!IsCellarHatchOpen() && m_hCellarPuzzlePartArray[1].hRenderer.enabled)
                  {
                     if (m_bHatchBlockSelected || Mathf.Abs(m_hCellarFire.GetCurrentPosX() - m_hCellarPuzzlePartArray[1].hTransform.position.x) < 200.0f && m_hCellarFire.GetCurrentPosY() > -160.0f)
                     {
                        // The zone is 112 by 24 times INPUTZONE_SCALER, placed at the block's
                        // world position lowered by 8 units and converted to normalised screen
                        // coordinates.
                        GameUtils.InputHandler.UpdateSpecialZoneRect(m_nCellarHatchBlockSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX(m_hCellarPuzzlePartArray[1].hTransform.position.x), GameLogic.ConvertWorldPosYToNormScreenPosY(m_hCellarPuzzlePartArray[1].hTransform.position.y - 8.0f), 112.0f * DeviceSpecific.INPUTZONE_SCALER, 24.0f * DeviceSpecific.INPUTZONE_SCALER);
                        m_bHatchBlockSelected = GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone(0x10, m_nCellarHatchBlockSpecialZoneIndex);
                     }
                     else
                     {
                        m_bHatchBlockSelected = false;
                     }

                     // This produces a jitter: the rotation eases toward a fresh random angle in
                     // -0.8 to 0.8 at rate dt*8, about 0.13 of the way per frame at 60 fps.
                     // Dragging below may overwrite the value, which then takes effect as the next
                     // frame's starting point.
                     m_fCellarHatchShakeRotation = Mathf.Lerp(m_fCellarHatchShakeRotation, UnityEngine.Random.Range(-0.8f, 0.8f), Mathf.Clamp01(fDeltaTime * 8.0f));
                     m_hCellarPuzzlePartArray[0].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_fCellarHatchShakeRotation);
                  }

                  if (m_bHatchBlockSelected && !m_bCellarHatchCutsceneInProgress)
                  {
                     float fCellarBlockPosY = 0.0f;
                     // The block moves half the touch's X delta. For example, a delta of 10 gives
                     // +5.
                     float fCellarBlockMoveSpeed = GameUtils.InputHandler.GetSpecialTouchPositionDeltaX(0x10);

                     // The drag sound fades toward full volume only while the touch moves at least
                     // 1 unit and the block is strictly between its limits. Otherwise it fades
                     // toward 0. Either way it eases at rate dt*16.
                     if (Mathf.Abs(fCellarBlockMoveSpeed) >= 1.0f && m_fCellarHatchBlockOffsetX > CELLARHATCH_BLOCK_MIN_OFFSET_X && m_fCellarHatchBlockOffsetX < CELLARHATCH_BLOCK_MAX_OFFSET_X)
                     {
                        m_fCellarHatchBlockVolume = Mathf.Lerp(m_fCellarHatchBlockVolume, 1.0f, Mathf.Clamp01(fDeltaTime * 16.0f));
                     }
                     else
                     {
                        m_fCellarHatchBlockVolume = Mathf.Lerp(m_fCellarHatchBlockVolume, 0.0f, Mathf.Clamp01(fDeltaTime * 16.0f));
                     }

                     if (!GameLogic.IsGameAudioPlaying(SFX_HATCHBLOCK_MOVE))
                     {
                        GameLogic.PlayGameAudio(SFX_HATCHBLOCK_MOVE, true);
                     }

                     GameLogic.SetGameAudioVolume(SFX_HATCHBLOCK_MOVE, m_fCellarHatchBlockVolume);
                     m_fCellarHatchBlockOffsetX += fCellarBlockMoveSpeed * 0.5f;              

                     // This test runs before the clamp, so only a drag past the maximum starts the
                     // cutscene. Clearing anim 0's trigger flags restarts the trigger tests used
                     // during the cutscene. The clamp then leaves the offset exactly at the
                     // maximum.
                     if (m_fCellarHatchBlockOffsetX > CELLARHATCH_BLOCK_MAX_OFFSET_X)
                     {
                        m_bHatchBlockSelected = false;
                        m_fCellarHatchCutsceneTimer = 0.0f;
                        m_bCellarHatchCutsceneInProgress = true;
                        GameLogic.PlayGameAudio(SFX_HATCH_OPEN);
                        GameLogic.StopGameAudio(SFX_HATCHBLOCK_MOVE, true);
                        GameLogic.RequestCutscene(GameLogic.GetActiveRoomScrollOffsetX());
                        m_hCellarPuzzleAnimArray[0].ClearAnimationTriggerFlags();
                     }

                     m_fCellarHatchBlockOffsetX = Mathf.Clamp(m_fCellarHatchBlockOffsetX, CELLARHATCH_BLOCK_MIN_OFFSET_X, CELLARHATCH_BLOCK_MAX_OFFSET_X);

                     // On the negative side, the tilt is the offset's ratio to the minimum times
                     // 2. On the positive side, the block also drops: at half the maximum, Y is
                     // -4.5 and the tilt is -0.75.
                     if (m_fCellarHatchBlockOffsetX < 0.0f)
                     {
                        m_fCellarHatchShakeRotation = m_fCellarHatchBlockOffsetX / CELLARHATCH_BLOCK_MIN_OFFSET_X * 2.0f;
                     }
                     else
                     {
                        fCellarBlockPosY = m_fCellarHatchBlockOffsetX / CELLARHATCH_BLOCK_MAX_OFFSET_X * -9.0f;
                        m_fCellarHatchShakeRotation = m_fCellarHatchBlockOffsetX / CELLARHATCH_BLOCK_MAX_OFFSET_X * -1.5f;
                     }

                     m_hCellarPuzzlePartArray[1].hTransitionData.vPosition.x = m_hCellarPuzzlePartArray[1].vTransitionInitialPos.x + m_fCellarHatchBlockOffsetX;
                     m_hCellarPuzzlePartArray[1].hTransitionData.vPosition.y = m_hCellarPuzzlePartArray[1].vTransitionInitialPos.y + fCellarBlockPosY;
                     m_hCellarPuzzlePartArray[1].hTransform.localPosition = m_hCellarPuzzlePartArray[1].hTransitionData.vPosition;
                  }
                  else
                  {
                     // When the block is not being dragged, the volume is zeroed and the looping
                     // sound is stopped.
                     m_fCellarHatchBlockVolume = 0.0f;
                     GameLogic.StopGameAudio(SFX_HATCHBLOCK_MOVE, true);
                  }
               }
               else
               {
                  // Leaving room 24 always drops the block selection.
                  m_bHatchBlockSelected = false;
               }
            }

            // The fire update and ProcessCellarLight run after this frame's fire position and
            // fades have been set.
            m_hCellarFire.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
            ProcessCellarLight();
         }
         else
         {
            // Hiding uses the same light part 1 marker, so it happens once. The dirty flag makes
            // the puzzle transforms rebuild when the cellar is next shown.
            m_bHatchBlockSelected = false;
            if (m_hCellarLightPartArray[1].hRenderer.enabled)
            {
               m_hCellarFire.Hide();
               for (int i = 0; i < 6; i++)
               {
                  m_hCellarLightPartArray[i].hRenderer.enabled = false;
               }

               m_bCellarHatchTransformDirtyFlag = true;
            }
            m_hCellarDoorLight.hRenderer.enabled = false;
         }

         if (IsEpisodeActive())
         {
            // m_fStateTime feeds state 6's animation clock and its end test.
            m_fStateTime += fDeltaTime;
            switch (m_nState)
            {
               case 0:
               {
                  // State 0 waits for room 25 in interactable mode.
                  if (GameLogic.GetActiveRoomIndex() == 25 && GameLogic.IsInteractableMode())
                  {
                     GotoState(1);
                  }
                  break;
               }
               case 1:
               {
                  // State 1 waits until the bird's current state completes.
                  if (m_hNightRavn.IsCurrentStateComplete())
                  {
                     GotoState(2);
                  }
                  break;
               }
               case 2:
               {
                  // If the bird is in state 2, reaching room 25 in interactable mode moves the
                  // bird to state 3 and requests a cutscene at NIGHTRAVN_CUTSCENE_SCROLL_OFFSET_X.
                  if (m_hNightRavn.GetCurrentState() == 2)
                  {
                     if (GameLogic.GetActiveRoomIndex() == 25 && GameLogic.IsInteractableMode())
                     {
                        m_hNightRavn.GotoState(3);
                        GameLogic.RequestCutscene(NIGHTRAVN_CUTSCENE_SCROLL_OFFSET_X, 1.0f);
                     }
                  }
                  else
                  {
                     if (GameUtils.InputHandler.IsTouchInProgress())
                     {
                        Rect hBirdRect = default(Rect);
                        // The tap box is 108 by 72. It starts 54 units left of the bird's x,
                        // shifted by the room scroll offset, and 16 units below its bird Y.
                        hBirdRect.x = -54.0f + m_hNightRavn.GetRelativeWorldPosX() - GameLogic.GetActiveRoomScrollOffsetX();
                        hBirdRect.y = m_hNightRavn.GetBirdPositionY() - 16.0f;
                        hBirdRect.width = 108.0f;
                        hBirdRect.height = 72.0f;

                        // m_bTouchReleaseRequired limits Puke to the first frame of a touch. A
                        // held finger has no further effect until it is released.
                        if (!m_bTouchReleaseRequired && hBirdRect.Contains(GameLogic.GetInputWorldPos()))
                        {
                           m_hNightRavn.Puke();
                        }

                        m_bTouchReleaseRequired = true;
                     }
                     else
                     {
                        m_bTouchReleaseRequired = false;
                     }

                     if (m_hNightRavn.IsCurrentStateComplete())
                     {
                        GotoState(3);
                     }
                  }
                  break;
               }
               case 3:
               {
                  // The key copies the bird's key transform each frame until the bird reaches
                  // state 5.
                  m_hNightRavn.GetCurrentKeyTransform(m_hGateKeyTransitionData);
                  m_hRavnKey.Animate(m_hGateKeyTransitionData);
                  if (m_hNightRavn.GetCurrentState() == 5)
                  {
                     GotoState(4);
                  }
                  break;
               }
               case 4:
               {
                  // The gate opens only in play state, with both the player and the key in room 18
                  // and the key within 64 units of the keyhole.
                  if (GameLogic.GetCurrentState() == GAMESTATE_Play && GameLogic.GetActiveRoomIndex() == 18 && m_hRavnKey.GetCurrentRoomIndex() == 18 && GameLogic.IsPointsWithinRadius(m_hRavnKey.GetRelativeWorldPosX(), m_hRavnKey.GetRelativeWorldPosY(), m_hGateKeyHole.hTransform.position.x, m_hGateKeyHole.hTransform.position.y, 64.0f))
                  {
                     GotoState(5);
                  }
                  break;
               }
               case 5:
               {
                  // State 5 waits until the key is no longer active.
                  if (!m_hRavnKey.IsActive())
                  {
                     GotoState(6);
                  }
                  break;
               }
               case 6:
               {
                  // This one animation, run on the state time, sets triggers 0 to 6 for the gate
                  // sequence.
                  m_hOpenGateTriggerAnim.ApplyValues(m_fStateTime, null);
                  if (IsAnimationTriggerActive(0))
                  {
                     // Interpolator × 2.5 truncated picks key sprites 0 to 2. Below 0.4 gives 0,
                     // 0.4 to below 0.8 gives 1, and 0.8 and above gives 2.
                     m_hRavnKey.SetSprite((int)(GetAnimationTriggerInterpolator(0) * 2.5f));
                  }
                  else if (IsAnimationTriggerFinished(0))
                  {
                     m_hRavnKey.SetSprite(2);
                  }

                  if (IsAnimationTriggerActive(1))
                  {
                     float fFadeToBlackAlpha = GetAnimationTriggerInterpolator(1);
                     // The fade falls from 1 at interpolator 0.8 to 0 at 1, so 0.9 gives 0.5. The
                     // scale shrinks by up to 0.7 along the smooth curve.
                     m_hRavnKey.ApplyFade(1.0f - (fFadeToBlackAlpha - 0.8f) / 0.2f);
                     m_hRavnKey.ApplyScaleFactor(1.0f - GameUtils.GetSmoothInterpolator(fFadeToBlackAlpha) * 0.7f);
                  }
                  else if (IsAnimationTriggerFinished(1))
                  {
                     m_hRavnKey.Hide();
                  }

                  if (IsAnimationTriggerActive(2))
                  {
                     // The interpolator picks one of eight keyhole frames, 0.125 each, stepping
                     // the third UV argument by 0.03125. For example, 0.5 gives frame 4 and
                     // 0.546875. The finished value 0.640625 equals frame 7.
                     int nOpenGateKeyAnimSpriteIndex = Mathf.Clamp((int)(GetAnimationTriggerInterpolator(2) / 0.125f), 0, 7);
                     GameUtils.GameObjectHandler.SetPolygonUV(m_hGateKeyHole.hMesh, 0.03125f, 0.0625f, 0.421875f + nOpenGateKeyAnimSpriteIndex * 0.03125f, 0.1875f);
                  }
                  else if (IsAnimationTriggerFinished(2))
                  {
                     GameUtils.GameObjectHandler.SetPolygonUV(m_hGateKeyHole.hMesh, 0.03125f, 0.0625f, 0.640625f, 0.1875f);
                  }

                  if (IsAnimationTriggerFinished(5))
                  {
                     GameLogic.PlayGameAudio(SFX_GATE_LOCK_DISAPPEAR);
                     GameLogic.EffectHandler.SpawnEffect(SGEffectHandler.EFFECTID_KEYHOLE_DISAPPEAR, m_hGateKeyHole.hTransitionData.vPosition.x, m_hGateKeyHole.hTransitionData.vPosition.y + 8.0f);
                     GameLogic.EffectHandler.SpawnEffect(SGEffectHandler.EFFECTID_KEYHOLE_DISAPPEAR, m_hGateKeyHole.hTransitionData.vPosition.x + 4.0f, m_hGateKeyHole.hTransitionData.vPosition.y - 16.0f);
                  }

                  if (IsAnimationTriggerFinished(6))
                  {
                     GameLogic.PlayGameAudio(SFX_GATE_OPEN);
                  }

                  bool bUpdateGateDoorMorph = false;
                  if (IsAnimationTriggerActive(3))
                  {
                     float fForce = GetAnimationTriggerInterpolator(3);
                     // Trigger 3 uses the first half of the smooth curve, doubled, and narrows
                     // both doors from 1 to 0.46 when it finishes.
                     fForce = GameUtils.GetSmoothInterpolator(fForce * 0.5f) * 2.0f;
                     bUpdateGateDoorMorph = true;
                     m_hGateDoorLeft.hTransitionData.vScale.x = m_hGateDoorRight.hTransitionData.vScale.x = 1.0f - fForce * 0.54f;
                  }
                  else if (IsAnimationTriggerFinished(3))
                  {
                     bUpdateGateDoorMorph = true;
                     m_hGateDoorLeft.hTransitionData.vScale.x = m_hGateDoorRight.hTransitionData.vScale.x = 0.46f;
                  }

                  if (IsAnimationTriggerActive(4))
                  {
                     float fForce = GetAnimationTriggerInterpolator(4);
                     // Trigger 4 uses the second half of the curve, and both doors settle from
                     // 0.46 to 0.5.
                     fForce = (GameUtils.GetSmoothInterpolator(0.5f + fForce * 0.5f) - 0.5f) * 2.0f;
                     bUpdateGateDoorMorph = true;
                     m_hGateDoorLeft.hTransitionData.vScale.x = m_hGateDoorRight.hTransitionData.vScale.x = 0.46f + fForce * 0.04f;
                  }
                  else if (IsAnimationTriggerFinished(4))
                  {
                     bUpdateGateDoorMorph = true;
                     m_hGateDoorLeft.hTransitionData.vScale.x = m_hGateDoorRight.hTransitionData.vScale.x = 0.5f;
                  }

                  // Door morphing and scale are applied only on frames where trigger 3 or 4 set a
                  // width, and ProcessGateDoorMorphing runs before the new scales reach the
                  // transforms.
                  if (bUpdateGateDoorMorph)
                  {
                     ProcessGateDoorMorphing();
                     m_hGateDoorLeft.hTransform.localScale = m_hGateDoorLeft.hTransitionData.vScale;
                     m_hGateDoorRight.hTransform.localScale = m_hGateDoorRight.hTransitionData.vScale;
                  }

                  // State 7 and any later state fall into the default case, which does nothing.
                  if (m_fStateTime > OPENGATE_TOTALTIME)
                  {
                     GotoState(7);
                  }
                  break;
               }
               default:
                  break;
            }

            // The key and bird update each frame while the episode is active, after the state
            // logic has steered them.
            m_hRavnKey.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
            m_hNightRavn.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
         }

         // Dynamic sounds run every frame whether or not the episode is active.
         ProcessDynamicSounds(fDeltaTime);
         m_fLastCellarRoomOffsetY = m_hCellarInsideRoom.GetRoomOffsetY();
      }
      #endregion Update
   }
}
