/*
 * Runs the portal episode's state changes and its per-frame visual unrest. GotoState does the
 * entry setup for the target state first, then records that state and zeroes m_fStateTime, so any
 * test of m_nState inside it sees the state being left. ProcessPortalWorldDisturbance flickers the
 * portal materials on a 0.1 second timer and jitters the portal world's position and rotation, and
 * the jitter grows during the outro animation. SetPortalMaterialColorScaler and the flicker both
 * write material color as m_fPortalFlickerValue times m_fPortalColorScaler, so each of them reuses
 * the other's last value.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGPortalEpisode : SGEpisode
	{
		/// <summary>
		/// Target states that have no case here only update m_nState and reset m_fStateTime.
		/// Because m_nState is assigned after the switch, the STATE_WARP and STATE_COMPLETE
		/// branches can check which state they came from.
		/// </summary>
		protected override void GotoState(int nState)
		{
			switch (nState)
			{
				case STATE_ACTIVE:
					{
						m_fPortalTimeScaler = 1.0f;
						m_fPortalFlickerScaler = 1.0f;
						m_hGrimFinale.GotoState(SGGrimFinale.GRIMFINALE_STATE_CRACK);
						for (int i = 0; i < (int)MATERIAL_INDEX.MAX; i++)
							m_hPortalItemArray[i].hRenderer.enabled = true;
						// The sweeper gets a fresh random roll between 56 and 74 degrees each time
						// the portal becomes active.
						m_hPortalItemArray[(int)MATERIAL_INDEX.SWEEPER].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, Random.Range(56.0f, 74.0f));
						// Restores all five planets from their initial arrays. A planet is visible
						// at once only if its initial spawn delay is under 4.0; a delay of 2.5
						// shows it, while 6.0 leaves it hidden.
						for (int i = 0; i < 5; i++)
						{
							m_hCurrentPlanetSpeedArray[i] = m_hInitialPlanetSpeedArray[i];
							m_hCurrentPlanetRotationArray[i] = m_hInitialPlanetRotationArray[i];
							m_hCurrentPlanetSpawnDelayArray[i] = m_hInitialPlanetSpawnDelayArray[i];
							m_hPortalPlanetArray[i].hRenderer.enabled = m_hInitialPlanetSpawnDelayArray[i] < 4.0f;
							m_hPortalPlanetArray[i].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_hCurrentPlanetRotationArray[i]);
						}
						// Particles are scattered uniformly over x from -580 to 580 and y from
						// -384 to 384.
						for (int i = 0; i < PORTAL_PARTICLE_COUNT; i++)
							m_hPortalParticleArray[i].Spawn(Random.Range(-580.0f, 580.0f), Random.Range(-384.0f, 384.0f), true);
						for (int i = 0; i < 5; i++)
							m_hPortalSpaceLineArray[i].Respawn();
						// The puzzle sequence always restarts from the first puzzle when the
						// portal becomes active.
						m_nCurrentPuzzleIndex = 0;
						m_hPortalPuzzleArray[m_nCurrentPuzzleIndex].OnPuzzleStart();
					}
					break;

				case STATE_OUTRO:
					{
						// Hides the game world, clears its disturbance and sets the disturbance
						// flicker scaler to zero, so none of its flicker shows during the outro.
						GameLogic.SetGameWorldVisible(false);
						GameLogic.ResetGameWorldDisturbance();
						GameLogic.SetDisturbanceFlickerScaler(0.0f);
					}
					break;

				case STATE_WARP:
					{
						// This reset runs only when arriving from the warp animation; entering
						// STATE_WARP from any other state only records the state.
						if (m_nState == STATE_WARP_ANIM)
						{
							for (int i = 0; i < 3; i++)
								m_hPortalWarpTextArray[i].Hide();
							m_hPortalWarpBG.hRenderer.enabled = false;
							m_hPortalWarpSpace.hRenderer.enabled = false;
							m_fPortalTimeScaler = 1.0f;
							for (int i = 0; i < (int)MATERIAL_INDEX.MAX; i++)
								m_hPortalItemArray[i].hRenderer.enabled = true;
							for (int i = 0; i < 5; i++)
							{
								m_hCurrentPlanetSpeedArray[i] = m_hInitialPlanetSpeedArray[i];
								m_hCurrentPlanetRotationArray[i] = m_hInitialPlanetRotationArray[i];
								m_hCurrentPlanetSpawnDelayArray[i] = m_hInitialPlanetSpawnDelayArray[i];
								m_hPortalPlanetArray[i].hRenderer.enabled = m_hInitialPlanetSpawnDelayArray[i] < 4.0f;
								m_hPortalPlanetArray[i].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_hCurrentPlanetRotationArray[i]);
							}
							// The current puzzle is reset before the index advances. The index
							// wraps modulo 5, so after puzzle 4 the sequence returns to 0.
							m_hPortalPuzzleArray[m_nCurrentPuzzleIndex].Reset();
							m_nCurrentPuzzleIndex = (m_nCurrentPuzzleIndex + 1) % 5;
							m_hPortalPuzzleArray[m_nCurrentPuzzleIndex].OnPuzzleStart();
							// Pitch rises 0.1 for each puzzle from a base of 0.6: index 1 gives
							// 0.7 and index 4 gives 1.0. Clamp01 stops it from going above 1.
							m_hSeamlessPortalMusic.SetPitch(Mathf.Clamp01(0.6f + m_nCurrentPuzzleIndex * 0.1f));
							// A scaler of zero makes the product written to the portal materials
							// zero until the scaler is raised again.
							SetPortalMaterialColorScaler(0.0f);
							for (int i = 0; i < PORTAL_PARTICLE_COUNT; i++)
								m_hPortalParticleArray[i].ApplyFade(1.0f);
							for (int i = 0; i < 5; i++)
								m_hPortalSpaceLineArray[i].Respawn();
						}
					}
					break;

				case STATE_WARP_PREP:
					{
						// Clears the warp transition's trigger flags so its triggers start fresh
						// for this warp.
						m_hPortalWarpTransitionAnim.ClearAnimationTriggerFlags();
						GameLogic.PlayGameAudio(SFX_PORTAL_WARP);
					}
					break;

				case STATE_WARP_ANIM:
					{
						m_hPortalWarpBG.hRenderer.enabled = true;
						m_hPortalWarpSpace.hRenderer.enabled = true;
						// The transition data and the transform are both set to the initial scale,
						// so the animation starts from the same value that is shown on screen.
						m_hPortalWarpBG.hTransitionData.vScale = m_hPortalWarpBG.vTransitionInitialScale;
						m_hPortalWarpSpace.hTransitionData.vScale = m_hPortalWarpSpace.vTransitionInitialScale;
						m_hPortalWarpBG.hTransform.localScale = m_hPortalWarpBG.hTransitionData.vScale;
						m_hPortalWarpSpace.hTransform.localScale = m_hPortalWarpSpace.hTransitionData.vScale;
						// Both warp meshes start with zero vertex values and are brought up from
						// there.
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPortalWarpSpace, 0);
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalWarpBG, 0);
						for (int i = 0; i < 3; i++)
						{
							m_hPortalWarpTextArray[i].Show();
							// The text is found by adding the current puzzle index to the UID of
							// SGT_PORTALWARP_01, so puzzle 2 uses the third entry in that run. All
							// three text objects get the same string and start fully transparent.
							m_hPortalWarpTextArray[i].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_PORTALWARP_01) + m_nCurrentPuzzleIndex]);
							m_hPortalWarpTextArray[i].SetTextAlphaColor(0);
						}
						m_hPortalSymbolArray[m_nCurrentPuzzleIndex].hRenderer.enabled = false;
						// The chained assignment keeps the transition data and the transform equal
						// at the initial scale and position.
						m_hPortalWorldInst.hTransform.localScale = m_hPortalWorldInst.hTransitionData.vScale = m_hPortalWorldInst.vTransitionInitialScale;
						m_hPortalWorldInst.hTransform.localPosition = m_hPortalWorldInst.hTransitionData.vPosition = m_hPortalWorldInst.vTransitionInitialPos;
						m_hPortalWorldInst.hTransform.localRotation = Quaternion.identity;
						SetPortalMaterialColorScaler(1.0f);
						for (int i = 0; i < (int)MATERIAL_INDEX.MAX; i++)
							m_hPortalItemArray[i].hRenderer.enabled = false;
						for (int i = 0; i < PORTAL_PARTICLE_COUNT; i++)
							m_hPortalParticleArray[i].ApplyFade(0.0f);
						for (int i = 0; i < 5; i++)
							m_hPortalSpaceLineArray[i].Reset();
						for (int i = 0; i < 5; i++)
							m_hPortalPlanetArray[i].hRenderer.enabled = false;
						GameLogic.PlayGameAudio(SFX_PORTAL_TUNNEL);
					}
					break;

				case STATE_OUTRO_ANIM:
					{
						m_hPortalWarpBG.hRenderer.enabled = true;
						m_hPortalWarpSpace.hRenderer.enabled = true;
						m_hPortalWarpBG.hTransitionData.vScale = m_hPortalWarpBG.vTransitionInitialScale;
						m_hPortalWarpSpace.hTransitionData.vScale = m_hPortalWarpSpace.vTransitionInitialScale;
						m_hPortalWarpBG.hTransform.localScale = m_hPortalWarpBG.hTransitionData.vScale;
						m_hPortalWarpSpace.hTransform.localScale = m_hPortalWarpSpace.hTransitionData.vScale;
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPortalWarpSpace, 0);
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalWarpBG, 0);
						GameUtils.GameObjectHandler.SetPolygonUV(m_hPortalOutroBG.hMesh, 0.171875f, 0.515625f, 0.8125f, 0.015625f);
						m_hPortalWorldInst.hTransform.localScale = m_hPortalWorldInst.hTransitionData.vScale = m_hPortalWorldInst.vTransitionInitialScale;
						m_hPortalWorldInst.hTransform.localPosition = m_hPortalWorldInst.hTransitionData.vPosition = m_hPortalWorldInst.vTransitionInitialPos;
						m_hPortalWorldInst.hTransform.localRotation = Quaternion.identity;
						SetPortalMaterialColorScaler(1.0f);
						for (int i = 0; i < (int)MATERIAL_INDEX.MAX; i++)
							m_hPortalItemArray[i].hRenderer.enabled = false;
						for (int i = 0; i < PORTAL_PARTICLE_COUNT; i++)
							m_hPortalParticleArray[i].ApplyFade(0.0f);
						for (int i = 0; i < 5; i++)
							m_hPortalSpaceLineArray[i].Reset();
						for (int i = 0; i < 5; i++)
							m_hPortalPlanetArray[i].hRenderer.enabled = false;
						// The outro resets all five puzzles and hides every symbol, not only the
						// current one.
						for (int i = 0; i < 5; i++)
						{
							m_hPortalPuzzleArray[i].Reset();
							m_hPortalSymbolArray[i].hRenderer.enabled = false;
						}
						GameLogic.PlayGameAudio(SFX_PORTAL_OUTRO);
						GameLogic.PlayGameAudio(SFX_PORTAL_OUTRO_LOOP);
						m_hPortalOutroTransitionAnim.ClearAnimationTriggerFlags();
					}
					break;

				case STATE_COMPLETE:
					{
						// The blinds are closed only when the outro animation finishes: fade is
						// full and each blind is offset by half the view height, so together they
						// span the whole view.
						if (m_nState == STATE_OUTRO_ANIM)
						{
							GameLogic.ApplyBlindFade(1.0f);
							GameLogic.ApplyUpperBlindOffset(DeviceSpecific.GAMEVIEW_HEIGHT * 0.5f);
							GameLogic.ApplyLowerBlindOffset(DeviceSpecific.GAMEVIEW_HEIGHT * 0.5f);
							m_hPortalOutroBG.hRenderer.enabled = false;
						}
					}
					break;
			}
			m_nState = nState;
			m_fStateTime = 0.0f;
		}

		protected override void ProcessDynamicSounds(float fDeltaTime)
		{
			m_hSeamlessPortalMusic.Update(fDeltaTime);
		}

		private void ProcessPortalWorldDisturbance(float fDeltaTime)
		{
			// Each 0.1 seconds a new flicker target is drawn from 0.48 to 0.60.
			m_fPortalFlickerTimer -= fDeltaTime;
			if (m_fPortalFlickerTimer < 0.0f)
			{
				m_fPortalFlickerTimer = 0.1f;
				float fFlickerTarget = 0.48f + Random.value * 0.12f;
				// The smoothing factor is the delta time of the frame where the timer fires, times
				// 16. At 60 frames per second that is about 0.27.
				m_fPortalFlickerValue = Mathf.Lerp(m_fPortalFlickerValue, fFlickerTarget, Mathf.Clamp01(fDeltaTime * 16.0f));
				// The flicker scaler blends the result toward 1: at scaler 0 the value is 1 with
				// no flicker, and at 1 it is the full flicker. The blended value is stored, so the
				// next tick smooths from it.
				m_fPortalFlickerValue = Mathf.Lerp(1.0f, m_fPortalFlickerValue, m_fPortalFlickerScaler);
				float fColorValue = m_fPortalFlickerValue * m_fPortalColorScaler;
				// The material range is inclusive of both PORTAL_CORRIDOR_SCREEN_ANIMATED and
				// PORTAL_SPACE, matching SetPortalMaterialColorScaler.
				for (int i = (int)MATERIAL_ID.PORTAL_CORRIDOR_SCREEN_ANIMATED; i <= (int)MATERIAL_ID.PORTAL_SPACE; i++)
					GameLogic.SetSceneMaterialColorScaler(i, fColorValue);
				if (m_nState == STATE_WARP_ANIM)
				{
					// Warp text takes the raw target and not the smoothed value, so it flickers
					// more sharply than the materials.
					for (int i = 0; i < 3; i++)
						m_hPortalWarpTextArray[i].SetTextColorSingleValue(fFlickerTarget);
				}
				else if (m_nState == STATE_OUTRO_ANIM && m_nCurrentOutroTextIndex < 4)
				{
					// Outro text flickers only while m_nCurrentOutroTextIndex is below 4.
					for (int i = 0; i < 2; i++)
						m_hPortalOutroTextArray[i].SetTextColorSingleValue(fFlickerTarget);
				}
			}
			m_fPortalWorldShakeXTimer -= fDeltaTime;
			m_fPortalWorldShakeYTimer -= fDeltaTime;
			m_fPortalWorldShakeRotateTimer -= fDeltaTime;
			if (m_fPortalWorldShakeXTimer < 0.0f)
			{
				if (m_nState != STATE_OUTRO_ANIM)
				{
					m_fPortalWorldShakeXTimer = Random.Range(0.1f, 0.3f);
					m_hPortalWorldInst.hTransitionData.vPosition.x = Random.Range(-1.0f, 1.0f);
				}
				else
				{
					// Outside the outro, x jitters within ±1 and y within ±2. In the outro,
					// fTimeScale ramps from 0 to 1 over 15 seconds. At 7.5 seconds it is 0.5,
					// giving retarget intervals of 0.06 to 0.24 and offsets of ±9. From 15 seconds
					// on, intervals are 0.02 to 0.18 and offsets ±17.
					float fTimeScale = Mathf.Clamp01(m_fStateTime / 15.0f);
					m_fPortalWorldShakeXTimer = Random.Range(0.1f - fTimeScale * 0.08f, 0.3f - fTimeScale * 0.12f);
					m_hPortalWorldInst.hTransitionData.vPosition.x = Random.Range(-1.0f - 16.0f * fTimeScale, 1.0f + 16.0f * fTimeScale);
				}
			}
			if (m_fPortalWorldShakeYTimer < 0.0f)
			{
				if (m_nState != STATE_OUTRO_ANIM)
				{
					m_fPortalWorldShakeYTimer = Random.Range(0.1f, 0.3f);
					m_hPortalWorldInst.hTransitionData.vPosition.y = Random.Range(-2.0f, 2.0f);
				}
				else
				{
					float fTimeScale = Mathf.Clamp01(m_fStateTime / 15.0f);
					m_fPortalWorldShakeYTimer = Random.Range(0.1f - fTimeScale * 0.08f, 0.3f - fTimeScale * 0.12f);
					m_hPortalWorldInst.hTransitionData.vPosition.y = Random.Range(-1.0f - 16.0f * fTimeScale, 1.0f + 16.0f * fTimeScale);
				}
			}
			if (m_fPortalWorldShakeRotateTimer < 0.0f)
			{
				m_fPortalWorldShakeRotateTimer = Random.Range(0.1f, 0.3f);
				// The rotation target range is lopsided, from -0.2 to 0.12 degrees.
				m_fPortalWorldTargetRotation = Random.Range(-0.2f, 0.12f);
			}
			// Rotation eases toward its target at four times delta time per frame, slower than the
			// position's factor of 16.
			m_fPortalWorldCurrentRotation = Mathf.Lerp(m_fPortalWorldCurrentRotation, m_fPortalWorldTargetRotation, Mathf.Clamp01(fDeltaTime * 4.0f));
			m_hPortalWorldInst.hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_fPortalWorldCurrentRotation);
			// Position blends from the transform's current value toward the stored target. The
			// result is written back into vPosition and then applied, so vPosition holds the
			// position that is shown.
			m_hPortalWorldInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hPortalWorldInst.hTransform.localPosition.x, m_hPortalWorldInst.hTransitionData.vPosition.x, Mathf.Clamp01(fDeltaTime * 16.0f));
			m_hPortalWorldInst.hTransitionData.vPosition.y = Mathf.Lerp(m_hPortalWorldInst.hTransform.localPosition.y, m_hPortalWorldInst.hTransitionData.vPosition.y, Mathf.Clamp01(fDeltaTime * 16.0f));
			m_hPortalWorldInst.hTransform.localPosition = m_hPortalWorldInst.hTransitionData.vPosition;
		}

		public void SetPortalMusicVolume(float fValue)
		{
			// The music starts only if it is not already playing. Its starting pitch of 0.6
			// matches the pitch formula used for puzzle index 0.
			if (!m_hSeamlessPortalMusic.IsPlaying())
			{
				m_hSeamlessPortalMusic.Play();
				m_hSeamlessPortalMusic.SetPitch(0.6f);
			}
			m_hSeamlessPortalMusic.SetVolume(fValue);
		}

		private void SetPortalMaterialColorScaler(float fValue)
		{
			// The scaler is stored so the next flicker tick multiplies by the same value.
			m_fPortalColorScaler = fValue;
			float fColorValue = m_fPortalFlickerValue * m_fPortalColorScaler;
			for (int i = (int)MATERIAL_ID.PORTAL_CORRIDOR_SCREEN_ANIMATED; i <= (int)MATERIAL_ID.PORTAL_SPACE; i++)
				GameLogic.SetSceneMaterialColorScaler(i, fColorValue);
		}
	}
}
