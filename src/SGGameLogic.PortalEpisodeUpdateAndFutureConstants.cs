/*
 * Runs the portal episode's per-frame update and declares the constants and fields of the future
 * episode. While the episode is active, Update advances m_fStateTime, animates the portal items,
 * orbiting planets, particles and space lines, then runs a state switch on m_nState. State 0 waits
 * for the grim finale to reach its state 1, and state 1 passes to state 2. States 2 and 3 play a
 * two-part outro for the current puzzle. State 3 ends in state 4, which returns to state 2, while
 * m_nCurrentPuzzleIndex is below 4, and in state 5 once it is not. State 5 plays a trigger-driven
 * closing sequence until PORTAL_OUTRO_TOTALTIME and then moves to state 6. Planet, particle and
 * space-line motion is multiplied by m_fPortalTimeScaler, which state 3 accelerates, so the whole
 * scene speeds up during each warp.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGPortalEpisode : SGEpisode
	{
		/// <summary>
		/// Called once per frame with the frame's delta time; fScrollOffset and fDeltaScrollOffset
		/// are not read. The shared visuals run before the state switch and ProcessDynamicSounds
		/// runs after it, so every state works with the already-advanced m_fStateTime.
		/// </summary>
		public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			if (!IsEpisodeActive())
			{
				return;
			}

			// Every timing threshold in the switch below compares against this running total, so
			// it must be advanced before the switch reads it.
			m_fStateTime += fDeltaTime;

			ProcessPortalWorldDisturbance(fDeltaTime);

			// IDLE ANIMATION

			m_hPortalItemArray[0].hTransitionData.vScale.x
			= m_hPortalItemArray[0].vTransitionInitialScale.x * (1.02f + Mathf.Sin(GameLogic.GetTotalGameTime() * 0.5f) * 0.02f);
			// The pulse factor 1.02 + sin(0.5·t)·0.02 swings between 1.00 and 1.04 of the initial
			// scale, with one cycle every 4π (about 12.6) units of total game time. Both axes use
			// the same factor, so the item keeps its proportions. vScale is rebuilt from
			// vTransitionInitialScale every frame, so the extra scaling state 3 applies later in
			// the frame never compounds across frames.
			m_hPortalItemArray[0].hTransitionData.vScale.y
			= m_hPortalItemArray[0].vTransitionInitialScale.y * (1.02f + Mathf.Sin(GameLogic.GetTotalGameTime() * 0.5f) * 0.02f);
			// hTransitionData.vScale keeps the current value so that state 3 can multiply it
			// further in the same frame before writing it again.
			m_hPortalItemArray[0].hTransform.localScale = m_hPortalItemArray[0].hTransitionData.vScale;

			// Item 1 turns at -1 degree per unit of delta time. Only in state 3 does its speed
			// grow with the square of how far m_fPortalTimeScaler has risen above 1.
			if (m_nState != 3)
			{
				m_hPortalItemArray[1].hTransform.Rotate(0f, 0f, -1f * fDeltaTime);
			}
			else
			{
				// Example: with a scaler of 11, fSpeed = 1 + 10·10·0.1 = 11, so the item spins
				// eleven times faster. With a scaler of 1 the factor stays at 1.
				float fSpeed = 1f + ((m_fPortalTimeScaler - 1f) * (m_fPortalTimeScaler - 1f)) * 0.1f;
				m_hPortalItemArray[1].hTransform.Rotate(0f, 0f, -1f * fDeltaTime * fSpeed);
			}

			int i, j;

			// Planets, particles and space lines only move in states 0 to 3. From state 4 on they
			// hold their last pose.
			if (m_nState < 4)
			{
				// This counts the planets that are shown this frame, including any that pass 2
				// spawns. Pass 2 uses it to keep at most three planets on screen.
				int nBehindCount = 0;

				// PASS 1 - update visible planets
				for (i = 0; i < 5; i++)
				{
					if (m_hPortalPlanetArray[i].hRenderer.enabled)
					{
						// The angle in degrees advances by speed × delta × m_fPortalTimeScaler, so
						// planets sweep faster while state 3 raises the scaler.
						m_hCurrentPlanetRotationArray[i] += m_hCurrentPlanetSpeedArray[i] * fDeltaTime * m_fPortalTimeScaler;
						// When CheckPlanetVisibility returns true, the planet stays shown at its
						// new angle. When it returns false, the planet is hidden and waits a
						// random 4 to 8 units of time before it may respawn.
						if (CheckPlanetVisibility(i, m_hCurrentPlanetRotationArray[i]))
						{
							nBehindCount++;
							m_hPortalPlanetArray[i].hTransform.localRotation = Quaternion.Euler(0f, 0f, m_hCurrentPlanetRotationArray[i]);
						}
						else
						{
							m_hPortalPlanetArray[i].hRenderer.enabled = false;
							m_hCurrentPlanetSpawnDelayArray[i] = UnityEngine.Random.Range(4f, 8f);
						}
					}
				}

				// PASS 2 - spawn new planets, making sure that no more than three planets are displayed at any given time
				for (j = 0; j < 5; j++)
				{
					// Once three planets are shown, spawning stops for this frame. Because the
					// loop breaks here, hidden planets do not count down their spawn delay while
					// the cap is reached.
					if (nBehindCount >= 3)
					{
						break;
					}

					if (!m_hPortalPlanetArray[j].hRenderer.enabled)
					{
						// The delay only decreases while the planet is hidden and fewer than three
						// planets are shown, so a respawn needs that many units of uncapped time.
						m_hCurrentPlanetSpawnDelayArray[j] -= fDeltaTime;
						if (m_hCurrentPlanetSpawnDelayArray[j] < 0f)
						{
							// The speed magnitude is between 1.2 and 1.8, and a coin flip makes it
							// negative half of the time.
							m_hCurrentPlanetSpeedArray[j] = UnityEngine.Random.Range(1.2f, 1.8f);
							if (UnityEngine.Random.value > 0.5f)
							{
								m_hCurrentPlanetSpeedArray[j] *= -1f;
							}

							// Because the speed magnitude is at least 1.2, the test against 0.5 is
							// true exactly when the speed is positive. A planet moving in the
							// positive direction starts at a negative angle and moves up, for
							// example planet 0 at -15. A planet moving in the negative direction
							// starts at a positive angle and moves down, for example planet 0 at
							// 32. Each planet therefore starts on the side opposite to where it is
							// heading.
							switch (j)
							{
								case 0: m_hCurrentPlanetRotationArray[j] = m_hCurrentPlanetSpeedArray[j] > 0.5f ? -15f : 32f; break;
								case 1: m_hCurrentPlanetRotationArray[j] = m_hCurrentPlanetSpeedArray[j] > 0.5f ? -41f : 42f; break;
								case 2: m_hCurrentPlanetRotationArray[j] = m_hCurrentPlanetSpeedArray[j] > 0.5f ? -9f : 33f; break;
								case 3: m_hCurrentPlanetRotationArray[j] = m_hCurrentPlanetSpeedArray[j] > 0.5f ? -54f : 48f; break;
								case 4: m_hCurrentPlanetRotationArray[j] = m_hCurrentPlanetSpeedArray[j] > 0.5f ? -25f : 30f; break;
							}

							// The new planet counts toward the cap straight away, so later indices
							// in this same pass see the updated total.
							nBehindCount++;
							m_hPortalPlanetArray[j].hRenderer.enabled = true;
							// The rotation is set in the same frame the renderer is enabled, so
							// the planet never appears at a stale angle.
							m_hPortalPlanetArray[j].hTransform.localRotation = Quaternion.Euler(0f, 0f, m_hCurrentPlanetRotationArray[j]);
						}
					}
				}

				// PASS 3 - update portal particles & space lines
				for (int k = 0; k < PORTAL_PARTICLE_COUNT; k++)
				{
					// The particles receive delta time scaled by m_fPortalTimeScaler, so they
					// accelerate together with the planets.
					m_hPortalParticleArray[k].Update(fDeltaTime * m_fPortalTimeScaler);
				}
				for (int l = 0; l < 5; l++)
				{
					m_hPortalSpaceLineArray[l].Update(fDeltaTime * m_fPortalTimeScaler);
				}
			}

			switch (m_nState)
			{
				default:
					break;

				// The grim finale and the active puzzle both update every frame. The state machine
				// leaves this state only when the finale reports state 1.
				case 0: // wait for portal puzzle to be completed
				{
					m_hGrimFinale.Update(fDeltaTime);
					m_hPortalPuzzleArray[m_nCurrentPuzzleIndex].Update(fDeltaTime);

					if (m_hGrimFinale.GetCurrentState() == 1)
					{
						GotoState(1);
					}

					break;
				}

				case 1: // prepare portal outro
				{
					// No work happens here. The state 2 body first runs on the next frame.
					GotoState(2);
					break;
				}

				case 2: // portal outro part 1
				{
					// This ramp is skipped for puzzle index 0 and only runs during the first 3
					// units of state time. Over the first 2.9 units, the color scaler goes from 0
					// to 1 and the music volume from 0.4 to 1.0, both clamped. Example: at 1.45
					// the color scaler is 0.5 and the volume is 0.7.
					if ((m_fStateTime < 3f) && (m_nCurrentPuzzleIndex > 0))
					{
						SetPortalMaterialColorScaler(Mathf.Clamp01(m_fStateTime/2.9f));
						m_hSeamlessPortalMusic.SetVolume(0.4f+Mathf.Clamp01(m_fStateTime/2.9f)*0.6f);

						// The portal world's x and y scale are 1.04 minus 0.04 times the smoothed
						// fraction of 2.9 units, so the world shrinks slightly toward 1.0 as it
						// fades in.
						float fWhiteoutScaler = 1.04f-GameUtils.GetSmoothInterpolator(m_fStateTime/2.9f)*0.04f;
						m_hPortalWorldInst.hTransitionData.vScale.x
						= m_hPortalWorldInst.hTransitionData.vScale.y = fWhiteoutScaler;
						m_hPortalWorldInst.hTransform.localScale = m_hPortalWorldInst.hTransitionData.vScale;
					}

					// puzzle
					m_hPortalPuzzleArray[m_nCurrentPuzzleIndex].Update(fDeltaTime);

					// While the puzzle's outro plays, its matching portal symbol is shown. The
					// move to state 3 needs three things at once: the outro no longer in progress,
					// more than 1 unit of state time, and the puzzle reporting completion.
					if (m_hPortalPuzzleArray[m_nCurrentPuzzleIndex].IsOutroInProgress())
					{
						m_hPortalSymbolArray[m_nCurrentPuzzleIndex].hRenderer.enabled = true;
					}
					else
					{
						if ((m_fStateTime > 1f) && m_hPortalPuzzleArray[m_nCurrentPuzzleIndex].IsCompleted())
						{
							GotoState(3);
						}
					}

					break;
				}

				case 3: // portal outro part 2
				{
					// The scaler grows at a rate of 1 + clamp01(t)·31, which is 1 at the start of
					// the state and 32 from t = 1 on. Example: after two units the scaler has
					// gained about 16.5 in the first unit and 32 in the second, roughly 48.5 in
					// total. This in turn speeds up item 1's spin, the planets, the particles and
					// the space lines.
					m_fPortalTimeScaler += fDeltaTime * (1f+Mathf.Clamp01(m_fStateTime)*(4f*8f-1f));
					// The warp animation is sampled at the state time into the shared scratch
					// data. Its z is then replaced with the world's own z, so only x and y
					// position, scale and rotation come from the animation.
					m_hPortalWarpTransitionAnim.ApplyValues(m_fStateTime, m_hCurrentTransitionData);
					m_hCurrentTransitionData.vPosition.z = m_hPortalWorldInst.hTransitionData.vPosition.z;
					m_hPortalWorldInst.hTransform.localScale = m_hCurrentTransitionData.vScale;
					m_hPortalWorldInst.hTransform.localPosition = m_hCurrentTransitionData.vPosition;
					m_hPortalWorldInst.hTransform.localRotation = m_hCurrentTransitionData.qRotation;

					// This divides by the world's current scale, clamped to 1, so the item keeps
					// its apparent size while the world shrinks. At a world scale of 1 or more the
					// factor is 1. At 0.5 it doubles the pulse scale set at the top of this frame.
					m_hPortalItemArray[0].hTransitionData.vScale.x *= (1f/Mathf.Clamp01(m_hCurrentTransitionData.vScale.x));
					m_hPortalItemArray[0].hTransitionData.vScale.y *= (1f/Mathf.Clamp01(m_hCurrentTransitionData.vScale.y));
					m_hPortalItemArray[0].hTransform.localScale = m_hPortalItemArray[0].hTransitionData.vScale;

					// The vignette strength is 0 at a world scale of 1 and reaches 1 at a world
					// scale of 10. Example: a scale of 5.5 gives 0.5, which sends the parameters
					// (0, 0.75, 1.0).
					float fVignetteScaler = Mathf.Clamp01((m_hCurrentTransitionData.vScale.x - 1f) / 9f);
					GameLogic.SetVignetteScriptParams(0f, fVignetteScaler * 1.5f, fVignetteScaler * 2f);

					// Trigger 0 drives the music. For puzzle indices below 4, volume falls from 1
					// toward 0.2, and pitch goes from 0.6 + 0.1·index up by 0.05, clamped to 1.
					// Example: index 2 moves the pitch from 0.8 to 0.85. For the last puzzle, the
					// volume fades to 0.
					if (IsAnimationTriggerActive(0))
					{
						if (m_nCurrentPuzzleIndex < 4)
						{
							m_hSeamlessPortalMusic.SetVolume(1f-GetAnimationTriggerInterpolator(0)*0.8f);

							float fTargetPitch = 0.6f+(float)m_nCurrentPuzzleIndex * 0.1f;
							m_hSeamlessPortalMusic.SetPitch(Mathf.Clamp01(fTargetPitch + GetAnimationTriggerInterpolator(0) * 0.05f));
						}
						else
						{
							m_hSeamlessPortalMusic.SetVolume(1f-GetAnimationTriggerInterpolator(0));
						}
					}
					else if (IsAnimationTriggerFinished(0))
					{
						// The finished values, volume 0.2 and pitch 0.65 + 0.1·index, equal the
						// end of the active ramp, and they are also where state 4's music ramp
						// starts, so there is no audible jump. For the last puzzle the music stops
						// instead.
						if (m_nCurrentPuzzleIndex < 4)
						{
							m_hSeamlessPortalMusic.SetVolume(0.2f);

							float fTargetPitch = Mathf.Clamp01(0.65f+(float)m_nCurrentPuzzleIndex * 0.1f);
							m_hSeamlessPortalMusic.SetPitch(fTargetPitch);
						}
						else
						{
							m_hSeamlessPortalMusic.Stop();
						}
					}

					// Trigger 1 fades the portal material color scaler from 1 to 0. When the
					// trigger finishes, the vignette is cleared and the next state depends on
					// whether more puzzles remain.
					if (IsAnimationTriggerActive(1))
					{
						SetPortalMaterialColorScaler(1f-GetAnimationTriggerInterpolator(1));
					}
					else if (IsAnimationTriggerFinished(1))
					{
						GameLogic.SetVignetteScriptParams(0f, 0f, 0f);
						if (m_nCurrentPuzzleIndex < 4)
						{
							GotoState(4);
						}
						else
						{
							GotoState(5);
						}
					}

					break;
				}

				case 4: // between puzzles text
				{
					// fade in and out
					if (m_fStateTime < 3f)
					{
						// From 0 to 3 units the warp meshes fade in. Between 3 and 7.3 units
						// nothing is written, so they keep their last value. From 7.3 to 8.3 units
						// they fade out linearly, for example to 0.5 at 7.8.
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPortalWarpSpace, m_fStateTime/(3f));
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalWarpBG, m_fStateTime/(3f));
					}
					else if (m_fStateTime > 7.3f)
					{
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPortalWarpSpace, (1f-(m_fStateTime-7.3f)));
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalWarpBG, (1f-(m_fStateTime-7.3f)));
					}

					// background scale in and out
					float fScaleTimer = (m_fStateTime/8.3f)*0.2f;
					// fScaleTimer goes from 0 to 0.2 over 8.3 units. The background grows toward
					// 1.2 times its initial size while the warp space shrinks toward 0.8, so the
					// two layers move in opposite directions.
					m_hPortalWarpBG.hTransitionData.vScale.x
					= m_hPortalWarpBG.vTransitionInitialScale.x * (1f+fScaleTimer);
					m_hPortalWarpBG.hTransitionData.vScale.y
					= m_hPortalWarpBG.vTransitionInitialScale.y * (1f+fScaleTimer);
					m_hPortalWarpSpace.hTransitionData.vScale.x
					= m_hPortalWarpSpace.vTransitionInitialScale.x * (1f-fScaleTimer);
					m_hPortalWarpSpace.hTransitionData.vScale.y
					= m_hPortalWarpSpace.vTransitionInitialScale.y * (1f-fScaleTimer);
					m_hPortalWarpBG.hTransform.localScale = m_hPortalWarpBG.hTransitionData.vScale;
					m_hPortalWarpSpace.hTransform.localScale = m_hPortalWarpSpace.hTransitionData.vScale;

					// PART 1
					if ((m_fStateTime > 1f) && (m_fStateTime < 5.2f))
					{
						// Text 0 is shown between 1 and 5.2 units. Its scale grows from 1 to 1.3
						// over 4.2 units. Its alpha rises to 0.3 by 3.2 units and falls back to 0
						// over the next 2 units, ending exactly at 5.2.
						float fTextScale = 1f+Mathf.Clamp01((m_fStateTime-1f)/4.2f)*0.3f;
						m_hPortalWarpTextArray[0].SetTextScale(fTextScale);

						if (m_fStateTime < 1f+2.2f)
						{
							m_hPortalWarpTextArray[0].SetTextAlphaColor(Mathf.Clamp01((m_fStateTime-1f)/2.2f)*0.3f);
						}
						else
						{
							m_hPortalWarpTextArray[0].SetTextAlphaColor(0.3f-Mathf.Clamp01((m_fStateTime-(1f+2.2f))/(0.5f+1.5f))*0.3f);
						}
					}
					else if ((m_fStateTime > 5.2f) && (!m_hPortalWarpTextArray[0].IsHidden()))
					{
						// The IsHidden check makes Hide run only once rather than on every later
						// frame.
						m_hPortalWarpTextArray[0].Hide();
					}

					// PART 2
					if ((m_fStateTime > 1.5f) && (m_fStateTime < 5.7f))
					{
						// Text 1 follows the same pattern 0.5 units later and peaks at alpha 0.45.
						// Its rise reaches 1 exactly at 3.7 units, (3.7 − 1.5) / 2.2 = 1, which is
						// where the fade-out begins.
						float fTextScale = 1f+Mathf.Clamp01((m_fStateTime-1.5f)/4.2f)*0.3f;
						m_hPortalWarpTextArray[1].SetTextScale(fTextScale);

						if (m_fStateTime < 1f+2.7f)
						{
							m_hPortalWarpTextArray[1].SetTextAlphaColor(Mathf.Clamp01((m_fStateTime-1.5f)/2.2f)*0.45f);
						}
						else
						{
							m_hPortalWarpTextArray[1].SetTextAlphaColor(0.45f-Mathf.Clamp01((m_fStateTime-(1f+2.7f))/(0.5f+1.5f))*0.45f);
						}
					}
					else if ((m_fStateTime > 5.7f) && (!m_hPortalWarpTextArray[1].IsHidden()))
					{
						m_hPortalWarpTextArray[1].Hide();
					}

					// PART 3
					if ((m_fStateTime > 1.9f) && (m_fStateTime < 1.9f+5.4f+0.8f))
					{
						// Text 2 is shown from 1.9 to 8.1 units, with its scale growing over 6.2
						// units. Its alpha reaches full 1 at 6.1 units, then falls to 0 over 2
						// units, ending at 8.1.
						float fTextScale = 1f+Mathf.Clamp01((m_fStateTime-1.9f)/(5.4f+0.8f))*0.3f;
						m_hPortalWarpTextArray[2].SetTextScale(fTextScale);

						if (m_fStateTime < 6.1f)
						{
							m_hPortalWarpTextArray[2].SetTextAlphaColor(Mathf.Clamp01((m_fStateTime-1.9f)/(1.5f+2.7f)));
						}
						else
						{
							m_hPortalWarpTextArray[2].SetTextAlphaColor(1f-Mathf.Clamp01((m_fStateTime-6.1f)/(0.5f+1.5f)));
						}
					}
					else if ((m_fStateTime > 1.9f+5.4f+0.8f) && (!m_hPortalWarpTextArray[2].IsHidden()))
					{
						m_hPortalWarpTextArray[2].Hide();
					}

					// portal music
					if (m_fStateTime < 8.1f)
					{
						// Until 8.1 units, the volume rises from 0.2 to 0.4 and the pitch target
						// 0.65 + 0.1·index rises by up to 0.05, clamped to 1. Example: index 3
						// goes from 0.95 to 1.0.
						m_hSeamlessPortalMusic.SetVolume(0.2f+Mathf.Clamp01(m_fStateTime/8f)*0.2f);

						float fTargetPitch = 0.65f+(float)m_nCurrentPuzzleIndex * 0.1f;
						m_hSeamlessPortalMusic.SetPitch(Mathf.Clamp01(fTargetPitch + Mathf.Clamp01(m_fStateTime/8f) * 0.05f));
					}
					else if (m_fStateTime > 8.3f)
					{
						// After 8.3 units the state machine returns to state 2 for the next puzzle
						// outro. Between 8.1 and 8.3 units the music keeps its last settings.
						GotoState(2);
					}

					break;
				}

				case 5: // outro
				{
					m_hPortalOutroTransitionAnim.ApplyValues(m_fStateTime, m_hCurrentTransitionData);

					// trigger 7
					if (IsAnimationTriggerActive(0+7))
					{
						float fMeshColorInterpolator = GetAnimationTriggerInterpolator(0+7);

						// The mesh color rises to 1 over the first quarter of trigger 7 and falls
						// to 0 over the remaining three quarters. Example: an interpolator of
						// 0.625 gives 0.5.
						if (fMeshColorInterpolator < 0.25f)
						{
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPortalWarpSpace, fMeshColorInterpolator/(0.25f));
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalWarpBG, fMeshColorInterpolator/(0.25f));
						}
						else
						{
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPortalWarpSpace, (1f-(fMeshColorInterpolator-0.25f)/0.75f));
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalWarpBG, (1f-(fMeshColorInterpolator-0.25f)/0.75f));
						}
					}
					else if (IsAnimationTriggerFinished(0+7))
					{
						// When trigger 7 finishes, the warp meshes are swapped for the outro
						// background, which starts fully dark so that trigger 8 can fade it in.
						m_hPortalWarpBG.hRenderer.enabled = false;
						m_hPortalWarpSpace.hRenderer.enabled = false;
						m_hPortalOutroBG.hRenderer.enabled = true;

						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalOutroBG, 0f);
					}

					// trigger 8
					if (IsAnimationTriggerActive(8))
					{
						float fMeshColorInterpolator = GetAnimationTriggerInterpolator(8);

						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalOutroBG, fMeshColorInterpolator);
					}
					else if (IsAnimationTriggerFinished(8))
					{
						// Once trigger 8 has finished, the background is held at full brightness.
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPortalOutroBG, 1f);
					}

					// trigger 9
					if (IsAnimationTriggerActive(9))
					{
						float fInterpolator = GetAnimationTriggerInterpolator(9);
						// During trigger 9 the flicker scaler drops from 1 to 0 and the outro
						// background's UV rectangle is interpolated from its start rectangle to
						// its end rectangle. The finished branch writes the same end rectangle, so
						// the final frame matches.
						m_fPortalFlickerScaler = 1f - fInterpolator;

						float fX = Mathf.Lerp(0.171875f, 0.001f, fInterpolator);
						float fY = Mathf.Lerp(0.515625f, 0.001f, fInterpolator);
						float fW = Mathf.Lerp(0.8125f, 0.8984375f, fInterpolator);
						float fH = Mathf.Lerp(0.015625f, 0.2734375f, fInterpolator);

						GameUtils.GameObjectHandler.SetPolygonUV(m_hPortalOutroBG.hMesh, fX, fY, fW, fH);
					}
					else if (IsAnimationTriggerFinished(9))
					{
						m_fPortalFlickerScaler = 0f;

						// When trigger 9 finishes, the blind fade is applied at full strength and
						// both blinds are offset by half the game view height.
						GameLogic.ApplyBlindFade(1f);

						GameLogic.ApplyUpperBlindOffset(DeviceSpecific.GAMEVIEW_HEIGHT * 0.5f);
						GameLogic.ApplyLowerBlindOffset(DeviceSpecific.GAMEVIEW_HEIGHT * 0.5f);

						GameUtils.GameObjectHandler.SetPolygonUV(m_hPortalOutroBG.hMesh, 0.001f, 0.001f, 0.8984375f, 0.2734375f);
					}

					// trigger 10
					if (IsAnimationTriggerActive(10))
					{
						// Trigger 10 fades the outro loop from full volume to silence and stops it
						// once the trigger finishes.
						GameLogic.SetGameAudioVolume(SFX_PORTAL_OUTRO_LOOP, 1f-GetAnimationTriggerInterpolator(10));
					}
					else if (IsAnimationTriggerFinished(10))
					{
						GameLogic.StopGameAudio(SFX_PORTAL_OUTRO_LOOP, true);
					}

					// scale
					float fScale = 1f+Mathf.Clamp01((m_fStateTime-0.8f)/15f);
					// fScale is 1 until 0.8 units and grows to 2 at 15.8 units, for example 1.5 at
					// 8.3. The text offset factor is 0.2 for text index 0 and rises by 0.2 per
					// text up to 1.0 for index 4, so later texts drift further.
					float fScaledTextOffset = 0.2f+0.2f*(float)m_nCurrentOutroTextIndex;

					// offset
					for (i = 0; i < 2; i++)
					{
						// Each of the two outro texts samples its own animation into the shared
						// scratch data. Its x and y are then scaled by the offset factor, so the
						// two copies separate.
						m_hPortalOutroTextTransitionAnimArray[i].ApplyValues(m_fStateTime, m_hCurrentTransitionData, true);

						m_hPortalOutroTextArray[i].SetPositionX(m_hCurrentTransitionData.vPosition.x * fScaledTextOffset);
						m_hPortalOutroTextArray[i].SetPositionY(m_hCurrentTransitionData.vPosition.y * fScaledTextOffset);
					}

					// trigger 2 - 5
					for (j = 0; j < 4; j++)
					{
						// Triggers 2 to 5 map to outro texts 0 to 3. Comparing with
						// m_nCurrentOutroTextIndex makes the text change, the localized string
						// lookup at SGT_PORTALWARP_05's UID plus j, and the sound happen only on
						// the first active frame of each trigger.
						if (IsAnimationTriggerActive(2+j))
						{
							if (m_nCurrentOutroTextIndex != j)
							{
								m_hPortalOutroTextArray[0].Show();
								m_hPortalOutroTextArray[1].Show();
								m_hPortalOutroTextArray[0].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_PORTALWARP_05)+j]);
								m_hPortalOutroTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_PORTALWARP_05)+j]);
								m_nCurrentOutroTextIndex = j;

								GameLogic.PlayGameAudio(SFX_PORTAL_OUTRO_TEXT_01+j, false);
							}

							m_hPortalOutroTextArray[0].SetTextScale(fScale);
							m_hPortalOutroTextArray[1].SetTextScale(fScale);

							float fColorInterpolator = GetAnimationTriggerInterpolator(2+j);

							// Below 0.45 the alpha climbs to 0.6. From 0.45 on it is computed from
							// 0.3 down to 0 at the end of the trigger. Example: 0.725 gives (0.5 −
							// 0.5·0.5)·0.6 = 0.15.
							if (fColorInterpolator < 0.45f)
							{
								float fColorScaler = fColorInterpolator/(0.45f)*0.6f;
								m_hPortalOutroTextArray[0].SetTextAlphaColor(fColorScaler);
								m_hPortalOutroTextArray[1].SetTextAlphaColor(fColorScaler);
							}
							else
							{
								float fColorScaler = (0.5f-Mathf.Clamp01((fColorInterpolator-0.45f)/(1f-0.45f))*0.5f)*0.6f;
								m_hPortalOutroTextArray[0].SetTextAlphaColor(fColorScaler);
								m_hPortalOutroTextArray[1].SetTextAlphaColor(fColorScaler);
							}
						}
					}

					// trigger 6
					if (IsAnimationTriggerActive(6))
					{
						// Index 4 marks the final text, so the text change, the darkening to 0 and
						// SFX_PORTAL_OUTRO_TEXT_05 happen once.
						if (m_nCurrentOutroTextIndex != 4)
						{
							m_hPortalOutroTextArray[0].SetText(SGLocalization.TEXT[SGLocalization.SGT_PORTALWARP_09]);
							m_hPortalOutroTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.SGT_PORTALWARP_09]);
							m_nCurrentOutroTextIndex = 4;
							m_hPortalOutroTextArray[0].SetTextColorSingleValue(0f);
							m_hPortalOutroTextArray[1].SetTextColorSingleValue(0f);

							GameLogic.PlayGameAudio(SFX_PORTAL_OUTRO_TEXT_05, false);
						}

						m_hPortalOutroTextArray[0].SetTextScale(fScale);
						m_hPortalOutroTextArray[1].SetTextScale(fScale);

						float fColorInterpolator = GetAnimationTriggerInterpolator(6);
						float fScaleInterpolator = 1f;

						// This uses the same alpha shape as triggers 2 to 5 but splits at 0.35.
						// Alpha reaches 0.6 at 0.35, and from there it is computed from 0.3 down
						// to 0.
						if (fColorInterpolator < 0.35f)
						{
							fScaleInterpolator = 1f+fColorInterpolator/0.1f;
							float fColorScaler = fColorInterpolator/(0.35f)*0.6f;
							m_hPortalOutroTextArray[0].SetTextAlphaColor(fColorScaler);
							m_hPortalOutroTextArray[1].SetTextAlphaColor(fColorScaler);
						}
						else
						{
							fScaleInterpolator = 1f-((fColorInterpolator-0.35f)/(1f-0.35f));
							float fColorScaler = (0.5f-Mathf.Clamp01((fColorInterpolator-0.35f)/(1f-0.35f))*0.5f)*0.6f;
							m_hPortalOutroTextArray[0].SetTextAlphaColor(fColorScaler);
							m_hPortalOutroTextArray[1].SetTextAlphaColor(fColorScaler);
						}
					}
					else if (IsAnimationTriggerFinished(6))
					{
						// Both text copies are hidden once trigger 6 has finished.
						m_hPortalOutroTextArray[0].Hide();
						m_hPortalOutroTextArray[1].Hide();
					}

					// ending
					if (m_fStateTime > PORTAL_OUTRO_TOTALTIME)
					{
						// No case handles state 6, and states from 4 up skip the planet block, so
						// from then on only the portal item animation, m_fStateTime and the
						// dynamic sounds keep running.
						GotoState(6);
					}
					
					break;
				}
			}

			// Dynamic sounds update on every active frame, after the state logic, whatever the
			// state.
			ProcessDynamicSounds(fDeltaTime);
		}
	}

	public partial class SGFutureEpisode : SGEpisode
	{
		/// <summary>
		/// These counts size the arrays declared further down in this class.
		/// </summary>
		private const int PARTICLE_LAYER_COUNT = 2;
		private const int NUMBER_OF_SUMMERFLIES = 8;
		private const int CREDITS_TEXT_COUNT = 17;
		private const int FUTUREMESSAGE_COUNT = 11;
		private const int FUTUREMESSAGE_TEXT_COUNT = 3;
		/// <summary>
		/// The credits timing values: the logo fade-in at 73 falls 8 before the credits total of
		/// 81.
		/// </summary>
		private const float CREDITS_TOTALTIME = 81f;
		private const float CREDITS_TEXT_SCROLLSPEED = 50f;
		private const float CREDITS_TEXT_INITIAL_OFFSET = -360f;
		private const float CREDITS_LOGO_FADEIN_TIME = 73f;

		/// <summary>
		/// The states are numbered 0 to 9 without gaps.
		/// </summary>
		private const int STATE_Summer = 0;
		private const int STATE_PrepareOutro = 1;
		private const int STATE_Outro = 2;
		private const int STATE_PrepareCredits = 3;
		private const int STATE_Credits = 4;
		private const int STATE_MessageIntro = 5;
		private const int STATE_MessageDelivery = 6;
		private const int STATE_MessageOutro = 7;
		private const int STATE_WalkAgain = 8;
		private const int STATE_Complete = 9;

		/// <summary>
		/// The part indices 0 to 10 address m_hPartArray, which has PART_COUNT entries. The four
		/// stomach parts occupy 3 to 6.
		/// </summary>
		private const int PART_BODY = 0;
		private const int PART_BLOOD_01 = 1;
		private const int PART_BLOOD_02 = 2;
		private const int PART_STOMACH_01 = 3;
		private const int PART_STOMACH_02 = 4;
		private const int PART_STOMACH_03 = 5;
		private const int PART_STOMACH_04 = 6;
		private const int PART_HAIR = 7;
		private const int PART_ARM = 8;
		private const int PART_SKIRT_01 = 9;
		private const int PART_SKIRT_02 = 10;
		private const int PART_COUNT = 11;

		/// <summary>
		/// Each flag is a distinct bit, so the two can be combined with OR and tested with AND.
		/// </summary>
		private const int FLAG_SHOW_CREDITS = 0x01;
		private const int FLAG_FUTURE_MESSAGE = 0x02;

		private const int TRANSANIM_OUTRO = 0;
		private const int TRANSANIM_COUNT = 1;

		/// <summary>
		/// The trigger indices 0 to 29 are contiguous, and ANIMTRIGGER_COUNT sizes
		/// m_hAnimationTriggerIndexTable. The message triggers 16 to 26 number exactly
		/// FUTUREMESSAGE_COUNT.
		/// </summary>
		private const int ANIMTRIGGER_CREDITS = 0;

		private const int ANIMTRIGGER_ARM_FADEIN = 1;
		private const int ANIMTRIGGER_HAIR_FADEIN = 2;
		private const int ANIMTRIGGER_SKIRT_01_FADEIN = 3;
		private const int ANIMTRIGGER_SKIRT_02_FADEIN = 4;
		private const int ANIMTRIGGER_STOMACH_01_FADEIN = 5;
		private const int ANIMTRIGGER_STOMACH_02_FADEIN = 6;
		private const int ANIMTRIGGER_STOMACH_03_FADEIN = 7;
		private const int ANIMTRIGGER_STOMACH_04_FADEIN = 8;

		private const int ANIMTRIGGER_MESSAGE_INTRO_01 = 9;
		private const int ANIMTRIGGER_MESSAGE_INTRO_02 = 10;
		private const int ANIMTRIGGER_MESSAGE_INTRO_03 = 11;
		private const int ANIMTRIGGER_MESSAGE_INTRO_04 = 12;
		private const int ANIMTRIGGER_MESSAGE_INTRO_05 = 13;
		private const int ANIMTRIGGER_MESSAGE_INTRO_06 = 14;
		private const int ANIMTRIGGER_MESSAGE_INTRO_07 = 15;

		private const int ANIMTRIGGER_MESSAGE_01 = 16;
		private const int ANIMTRIGGER_MESSAGE_02 = 17;
		private const int ANIMTRIGGER_MESSAGE_03 = 18;
		private const int ANIMTRIGGER_MESSAGE_04 = 19;
		private const int ANIMTRIGGER_MESSAGE_05 = 20;
		private const int ANIMTRIGGER_MESSAGE_06 = 21;
		private const int ANIMTRIGGER_MESSAGE_07 = 22;
		private const int ANIMTRIGGER_MESSAGE_08 = 23;
		private const int ANIMTRIGGER_MESSAGE_09 = 24;
		private const int ANIMTRIGGER_MESSAGE_10 = 25;
		private const int ANIMTRIGGER_MESSAGE_11 = 26;

		private const int ANIMTRIGGER_MESSAGE_OUTRO_01 = 27;
		private const int ANIMTRIGGER_MESSAGE_OUTRO_02 = 28;
		private const int ANIMTRIGGER_MESSAGE_OUTRO_03 = 29;

		private const int ANIMTRIGGER_COUNT = 30;

		/// <summary>
		/// These index m_hFutureMessageAnimation2DArray, which has FUTUREMESSAGE_ANIM_COUNT slots.
		/// </summary>
		private const int FUTUREMESSAGE_ANIMINTRO_BG = 0;
		private const int FUTUREMESSAGE_ANIMIDLE_BG = 1;
		private const int FUTUREMESSAGE_ANIMOUTRO_BG = 2;
		private const int FUTUREMESSAGE_ANIMIDLE_TEXT_01 = 3;
		private const int FUTUREMESSAGE_ANIMIDLE_TEXT_02 = 4;
		private const int FUTUREMESSAGE_ANIM_COUNT = 5;

		/// <summary>
		/// The names the state machine (GotoState, Update) reads, pointed at the constants above.
		/// </summary>
		private static class SGFUTUREEPISODESTATE
		{
			/// <summary>
			/// STATE_Complete has no alias in this class.
			/// </summary>
			public const int INTRO = STATE_Summer;
			public const int TRANSITION = STATE_PrepareOutro;
			public const int OUTRO = STATE_Outro;
			public const int EPISODE_CREDITS = STATE_PrepareCredits;
			public const int CREDITS = STATE_Credits;
			public const int FUTUREMESSAGE = STATE_MessageIntro;
			public const int FUTUREMESSAGE_MESSAGELOG = STATE_MessageDelivery;
			public const int FUTUREMESSAGE_OUTRO = STATE_MessageOutro;
			public const int FUTUREMESSAGE_OUTRO_FADE = STATE_WalkAgain;
		}

		private static class SGFUTURESCENEARRAYITEMCOUNT
		{
			public const int PARTICLELAYER = PARTICLE_LAYER_COUNT;
			public const int SUMMERFLY = NUMBER_OF_SUMMERFLIES;
			public const int PART_SCENE = PART_COUNT;
			/// <summary>
			/// STATE equals TRANSANIM_COUNT, which is 1, the length of
			/// m_hTransitionAnimation2DArray.
			/// </summary>
			public const int STATE = TRANSANIM_COUNT;
			public const int FUTUREMESSAGE_TEXT = FUTUREMESSAGE_TEXT_COUNT;
		}

		/// <summary>
		/// Parts faded by the outro. BLIND_LEFT starts the four consecutive stomach parts.
		/// </summary>
		private static class SGFUTURESCENEPART
		{
			public const int SPRITE_TEXT = PART_BLOOD_01;
			public const int INDICATOR_BG = PART_BLOOD_02;
			public const int ROBOT_BODY = PART_ARM;
			public const int ROBOT_HEAD = PART_HAIR;
			public const int ROBOT_EYE = PART_SKIRT_01;
			public const int INDICATOR_TEXT = PART_SKIRT_02;
			public const int BLIND_LEFT = PART_STOMACH_01;
		}

		/// <summary>
		/// The outro triggers of each part above, in the order LoadContent registers them.
		/// </summary>
		private static class SGFUTURESCENETRIGGER
		{
			public const int TRANSITION = ANIMTRIGGER_CREDITS;
			public const int ROBOT_BODY = ANIMTRIGGER_ARM_FADEIN;
			public const int ROBOT_HEAD = ANIMTRIGGER_HAIR_FADEIN;
			public const int ROBOT_EYE = ANIMTRIGGER_SKIRT_01_FADEIN;
			public const int INDICATOR_BG = ANIMTRIGGER_SKIRT_02_FADEIN;
			/// <summary>
			/// BLIND_LEFT is trigger 5, and the stomach triggers 5 to 8 follow it consecutively,
			/// like the parts they fade.
			/// </summary>
			public const int BLIND_LEFT = ANIMTRIGGER_STOMACH_01_FADEIN;
		}

		/// <summary>
		/// Future message animations (indices into m_hFutureMessageAnimation2DArray) and triggers.
		/// FLASH_ADD + 13..15 reach the three message outro triggers, COUNT + n the message n.
		/// </summary>
		private static class SGFUTURESCENEFUTUREMESSAGE
		{
			public const int INTRO = FUTUREMESSAGE_ANIMINTRO_BG;
			public const int SCREENBG = FUTUREMESSAGE_ANIMIDLE_BG;
			/// <summary>
			/// CONTINUE and VANISH resolve to the same animation index, 2.
			/// </summary>
			public const int CONTINUE = FUTUREMESSAGE_ANIMOUTRO_BG;
			public const int VANISH = FUTUREMESSAGE_ANIMOUTRO_BG;
			public const int TEXT_TOP = FUTUREMESSAGE_ANIMIDLE_TEXT_01;
			public const int SWIPE = FUTUREMESSAGE_ANIMIDLE_TEXT_02;

			public const int NOISE_01 = ANIMTRIGGER_MESSAGE_INTRO_01;
			public const int CREDITS_LOGO = ANIMTRIGGER_MESSAGE_INTRO_04;
			public const int FLASH = ANIMTRIGGER_MESSAGE_INTRO_05;
			public const int FLASH_ADD = ANIMTRIGGER_MESSAGE_INTRO_06;
			public const int OUTRO = ANIMTRIGGER_MESSAGE_INTRO_07;
			public const int COUNT = ANIMTRIGGER_MESSAGE_01;
		}

		/// <summary>
		/// The array lengths come from the constants above, so changing a count resizes the
		/// matching array.
		/// </summary>
		private SGSummerFly[] m_hSummerFlyArray = new SGSummerFly[NUMBER_OF_SUMMERFLIES];
		private SGSummerParticleLayer[] m_hParticleLayerArray = new SGSummerParticleLayer[PARTICLE_LAYER_COUNT];

		private SGGameUtils.SGGameObject[] m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];

		private bool m_bRestartRequested;
		private float m_fTimeSinceRestartRequest;
		private SGGameUI.SGTextRect m_hRestartText;

		private bool m_bCreditsLogoFadeInRequest;
		private float m_fCurrentCreditsTextOffset;
		private SGGameUtils.SGGameObject m_hCreditsLogo;
		private SGGameUI.SGTextRect[] m_hCreditsTextArray = new SGGameUI.SGTextRect[CREDITS_TEXT_COUNT];

		private int m_nActiveMessageIndex;
		private float m_fFutureMessageTextTimer;
		private float m_fFutureMessageLineTimer;
		private float m_fFutureMessageNoiseTimer;
		private float m_fFutureMessageFlickerTimer;
		private float m_fFutureMessageOutroAutoTrigger;
		private SGGameUtils.SGGameObject m_hFutureMessageBG;
		private SGGameUtils.SGGameObject m_hFutureMessageLine;
		private SGGameUtils.SGGameObject m_hFutureMessageNoise;
		private SGGameUI.SGTextRect[] m_hFutureMessageTextArray = new SGGameUI.SGTextRect[FUTUREMESSAGE_TEXT_COUNT];

		private SGGameUtils.SGTransitionAnimation2D m_hFutureMessageDeliveryAnim;
		private float m_fCurrentTransitionAnimTime;
		/// <summary>
		/// This single instance is reused as scratch output for the transition animations.
		/// </summary>
		private SGGameUtils.SGTransitionData m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
		private SGGameUtils.SGTransitionAnimation2D[] m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[TRANSANIM_COUNT];
		private SGGameUtils.SGTransitionAnimation2D[] m_hFutureMessageAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[FUTUREMESSAGE_ANIM_COUNT];
		private int[] m_hAnimationTriggerIndexTable = new int[ANIMTRIGGER_COUNT];

		/// <summary>
		/// These are static, so every SGFutureEpisode instance shares the same references.
		/// </summary>
		private static SGCoreLogic CoreLogic;
		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;
	}
}
