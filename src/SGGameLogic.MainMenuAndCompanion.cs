/*
 * Runs the in-game main menu, a strip of seven buttons, and builds and sequences the companion
 * overlay that those buttons open. SGMainMenu.Update takes the frame time and the companion's
 * active and transition flags. It steps through hidden, show, visible and hide states, fading and
 * moving the buttons and reading mouse, touch and hotkey input. When a button is chosen it calls
 * GameLogic.RequestCompanionMenu. SGCompanion builds its background parts and six menu objects
 * once, RequestShow records which menu to open and enters the show state only while the companion
 * is hidden, and Reset returns it to hidden with every background part switched off.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGMainMenu
	{
		/// <summary>
		/// Advances the main menu by fDeltaTime seconds. States are plain numbers here, matching
		/// the inline labels: 0 hidden, 1 hide, 2 show, 3 visible. bCompanionActive and
		/// bCompanionTransition are the only inputs that move the menu out of the visible state.
		/// </summary>
		public void Update(float fDeltaTime, bool bCompanionActive, bool bCompanionTransition)
		{
			//#critical # if mainmenu is hidden, show it as soon as no companion menu is active
			if (m_nState == 0)
			{
				// The state timer is not advanced while hidden, and the return means the show
				// state first runs on the next call.
				if (!bCompanionActive)
				{
					GotoState(2);
				}
				return;
			}

			m_fStateTime += fDeltaTime;
			switch (m_nState)
			{
				//#critical # state hide
				case 1:
				{
					//#critical # fade out buttons and highlights
					for (int i = 0; i < 7; i++)
					{
						// Buttons fade at one alpha unit per second and stop at zero. The hide
						// lasts just over 0.25 s, so a button above 0.25 alpha is not fully faded
						// when Reset runs.
						m_hButtonAlpha[i] -= fDeltaTime;
						m_hButtonAlpha[i] = Mathf.Max(m_hButtonAlpha[i], 0.0f);

						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);

						// Highlight strength is the part of the button alpha above
						// MAINMENU_BASE_ALPHA, divided by MAINMENU_HIGHLIGHT_ALPHA and clamped to
						// 0..1. The highlight sprite is drawn at half of it, so it is gone once
						// the button is at or below base alpha.
						float nHighlightAlpha = Mathf.Clamp01((m_hButtonAlpha[i] - MAINMENU_BASE_ALPHA) / MAINMENU_HIGHLIGHT_ALPHA);
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHighlightArray[i], nHighlightAlpha * 0.5f);

						// MENU_BUTTON_ORDER maps a slot to its function. Function 2 is the slot
						// that opens the encyclopedia, and the blood overlay follows that slot
						// only while its renderer is on.
						if ((MENU_BUTTON_ORDER[i] == 2) && m_hMylingBlood.hRenderer.enabled)
						{
							// The blood fades linearly over the 0.25 s hide: at m_fStateTime 0.1
							// the factor is 1 - 0.4 = 0.6 of m_fMylingBloodAlpha.
							float nBloodAlpha = 1.0f - Mathf.Clamp01(m_fStateTime / 0.25f);
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMylingBlood, nBloodAlpha * m_fMylingBloodAlpha);
						}
					}

					//#critical # update tooltip
					m_fButtonTooltipAlpha -= fDeltaTime * 4.0f;
					// The tooltip fades four times faster than the buttons, so from full alpha it
					// reaches zero in 0.25 s, when the hide ends.
					m_fButtonTooltipAlpha = Mathf.Max(m_fButtonTooltipAlpha, 0.0f);
					m_hButtonTooltip.SetTextAlphaColor(m_fButtonTooltipAlpha);

					//#critical # if finished, reset
					if (m_fStateTime > 0.25f)
					{
						Reset();
					}
				} break;
				//#critical # state show
				case 2:
				{
					//#critical # fade in buttons
					for (int i = 0; i < 7; i++)
					{
						// Disabled buttons fade in to only half of MAINMENU_BASE_ALPHA. The same
						// cap is the baseline the visible state eases toward.
						bool bButtonEnabled = IsButtonEnabled(i);

						// The fade-in runs at 0.5 per second. During the intro fade the alpha
						// still rises but is not written to the mesh; the visible state draws it
						// scaled by the intro timer instead.
						m_hButtonAlpha[i] += fDeltaTime * 0.5f;
						m_hButtonAlpha[i] = Mathf.Min(m_hButtonAlpha[i], MAINMENU_BASE_ALPHA * (bButtonEnabled ? 1.0f : 0.5f));
						if (!m_bIntroFadeInProgress)
						{
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);
						}

						if (m_bFirstTime)
						{
							// On a first showing the buttons also move toward their initial y. The
							// offset is 4 at zero alpha and 0 at base alpha; at half of base alpha
							// a button sits 2 units off its initial y.
							float nMenuOffset = 4.0f - (Mathf.Clamp01(m_hButtonAlpha[i]) / MAINMENU_BASE_ALPHA) * 4.0f;
							m_hButtonArray[i].hTransitionData.vPosition.y = m_hButtonArray[i].vTransitionInitialPos.y + nMenuOffset;
							m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition;
						}

						if ((MENU_BUTTON_ORDER[i] == 2) && m_hMylingBlood.hRenderer.enabled)
						{
							// The blood fades in over the 0.5 s show state and reaches full
							// m_fMylingBloodAlpha as the state ends.
							float nBloodAlpha = Mathf.Clamp01(m_fStateTime / 0.5f);
							if (!m_bIntroFadeInProgress)
							{
								GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMylingBlood, nBloodAlpha * m_fMylingBloodAlpha);
							}
						}
					}

					//#critical # if finished, switch to visible
					if (m_fStateTime > 0.5f)
					{
						GotoState(3);
					}
				} break;
				//#critical # state visible
				case 3:
				{
					//#critical # if companion menu active or in transition, hide menu
					if (bCompanionActive || bCompanionTransition)
					{
						// Any companion activity, including a transition still running, starts the
						// hide fade. None of the input handling below runs on that frame.
						GotoState(1);
					}
					else
					{
						//#critical # if fading, wait for all mainmenu buttons to fade
						if (m_bIntroFadeInProgress)
						{
							// The intro fade lasts four seconds. Until it ends, clicks, hotkeys
							// and Escape are ignored, and button alphas are drawn scaled by this
							// timer.
							m_fIntroFadeInTimer += fDeltaTime;
							if (m_fIntroFadeInTimer > 4.0f)
							{
								m_bIntroFadeInProgress = false;
							}
						}

						//#critical # update list collapsing
						if (m_bMinimizeInProgress)
						{
							//#critical # calc scroll list offset
							if (!m_bMinimized)
							{
								// The interpolator runs from 0 to 1 while minimizing and from 1 to
								// 0 while restoring, at 4 per second, so each slide takes 0.25 s.
								// m_bMinimized keeps its old value until the slide finishes.
								m_fMinimizeInterpolator += fDeltaTime * 4.0f;
							}
							else
							{
								m_fMinimizeInterpolator -= fDeltaTime * 4.0f;
							}
							// The whole strip slides along x by up to 188 units, eased through
							// GetSmoothInterpolator.
							m_hParent.hTransitionData.vPosition.x = m_hParent.vTransitionInitialPos.x + GameUtils.GetSmoothInterpolator(m_fMinimizeInterpolator) * 188.0f;
							m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;

							//#critical # update arrow button
							const int ARROW_BUTTONINDEX = 6;

							// The arrow fades out over the first 40% of a slide and back in over
							// the last 40%, in either direction. For example, at 0.2 its alpha is
							// 1 - 0.5 = 0.5, and at 0.8 it is (0.8 - 0.6) / 0.4 = 0.5. In the
							// middle band its alpha is left as it was, and its UVs are swapped
							// there.
							if (m_fMinimizeInterpolator < 0.4f)
							{
								GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[ARROW_BUTTONINDEX], 1.0f - Mathf.Clamp01(m_fMinimizeInterpolator) / 0.4f);
							}
							else if (m_fMinimizeInterpolator > 0.6f)
							{
								GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[ARROW_BUTTONINDEX], (Mathf.Clamp01(m_fMinimizeInterpolator) - 0.6f) / 0.4f);
							}

							//#critical # make change UVs
							else if (m_bMinimizeUVDirtyFlag)
							{
								// The dirty flag limits the UV swap to one call per slide. Because
								// m_bMinimized still holds the pre-slide state, that value picks
								// which UVs are applied.
								m_bMinimizeUVDirtyFlag = false;
								if (m_bMinimized)
								{
									GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[ARROW_BUTTONINDEX].hMesh, 0.015625f, 0.03125f, 0.125f, 0.9375f);
								}
								else
								{
									GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[ARROW_BUTTONINDEX].hMesh, -0.015625f, 0.03125f, 0.140625f, 0.9375f);
								}
							}
							// The arrow's own x is offset by up to 10 units against the strip's
							// direction, using the same eased interpolator.
							m_hButtonArray[ARROW_BUTTONINDEX].hTransitionData.vPosition.x = m_hButtonArray[ARROW_BUTTONINDEX].vTransitionInitialPos.x - GameUtils.GetSmoothInterpolator(m_fMinimizeInterpolator) * 10.0f;
							m_hButtonArray[ARROW_BUTTONINDEX].hTransform.localPosition = m_hButtonArray[ARROW_BUTTONINDEX].hTransitionData.vPosition;

							// The end of a slide is detected by overshooting 0 or 1. Only then
							// does the flag flip, and clamping leaves the interpolator exactly at
							// the new end, ready for the reverse slide.
							if ((m_fMinimizeInterpolator < 0.0f) || (m_fMinimizeInterpolator > 1.0f))
							{
								m_bMinimized = !m_bMinimized;
								m_bMinimizeInProgress = false;
								m_fMinimizeInterpolator = Mathf.Clamp01(m_fMinimizeInterpolator);
							}
						}

						//#critical # update highlight/select of companion menu
						float nMouseX = GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x / DeviceSpecific.SCREENWIDTH);
						float nMouseY = GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y / DeviceSpecific.SCREENHEIGHT);

						int nNewHighLight = -1;
						bool bMenuActivated = false;
						bool bMenuSelected = false;

						//#critical # if left-mouse pressed/touch begin
						if (GameUtils.InputHandler.GetTouchCount() > 0)
						{
							// A selection counts only on the first frame of a touch.
							// m_bTouchReleaseRequired then blocks further selections until the
							// touch count drops to zero.
							if (!m_bTouchReleaseRequired)
							{
								//#critical # allow menu interaction
								bMenuSelected = true;
							}
							m_bTouchReleaseRequired = true;
						}
						else
						{
							m_bTouchReleaseRequired = false;
						}

						//#critical # iterate over all buttons and check for mouse hit
						//#critical # skip highlight detection if companion fading
						for (int i = 0; i < 7; i++)
						{
							// The hit centre uses the button's current x, which includes the arrow
							// shift, but its initial y. This way the highlight lift of up to 4
							// units does not move the hit area.
							float px = (m_hParent.hTransitionData.vPosition.x + m_hButtonArray[i].hTransitionData.vPosition.x);
							float py = (m_hParent.hTransitionData.vPosition.y + m_hButtonArray[i].vTransitionInitialPos.y);
							bool bKeyboardHit = false;
							bool bButtonHighlighted = false;
							bool bButtonEnabled = IsButtonEnabled(i);

							//#critical # enable hotkeys
							if (MENU_BUTTON_ORDER[i] != 0)
							{
								// Slots with functions 1 to 6 answer to the matching digit on the
								// number row or keypad, because KeyCode's digit values are
								// consecutive; function 0 has no hotkey. Hotkeys bypass the radius
								// test, so they still open menus while the strip is minimized.
								bKeyboardHit = Input.GetKeyDown(KeyCode.Alpha0 + MENU_BUTTON_ORDER[i]) ||
											   Input.GetKeyDown(KeyCode.Keypad0 + MENU_BUTTON_ORDER[i]);
							}

							//#critical # detect mouse over with dynamically adapted radius
							float nButtonRadius = 14.0f;

							//#critical # arrow button is smaller, other buttons are inactive in minimized state
							if (MENU_BUTTON_ORDER[i] == 0)
							{
								nButtonRadius = 10.0f;
							}
							else if (m_bMinimized)
							{
								// In the minimized strip only the arrow keeps a hit radius; the
								// other buttons get a radius of zero.
								nButtonRadius = 0.0f;
							}

							// No highlight or selection happens while the intro fade or a slide is
							// running. During those, buttons only ease toward their baseline
							// below.
							if (!m_bIntroFadeInProgress && !m_bMinimizeInProgress)
							{
								//#critical # if enabled
								if (bButtonEnabled)
								{
									//#critical # if hotkey or mouse over button
									if (bKeyboardHit || GameLogic.IsPointsWithinRadius(nMouseX, nMouseY, px, py, nButtonRadius))
									{
										//#critical # store highlighted button info
										nNewHighLight = i;
										bButtonHighlighted = true;

										//#critical # update alpha value
										m_hButtonAlpha[i] += fDeltaTime;
										// A hovered button climbs at one unit per second up to
										// COMPANION_HIGHLIGHT_ALPHA, which drives the lift and
										// highlight below.
										m_hButtonAlpha[i] = Mathf.Min(m_hButtonAlpha[i], COMPANION_HIGHLIGHT_ALPHA);

										GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);

										//#critical # if button selected
										if (bMenuSelected || bKeyboardHit)
										{
											//#critical # if not Return to Myling while Myling "Blood" is visible
											if ((MENU_BUTTON_ORDER[i] != 2) || !GameLogic.EpisodeHandler.IsMylingTearsVisible() || GameLogic.EpisodeHandler.IsCompanionMylingReturned() ||
												(GameLogic.EpisodeHandler.IsMylingHunt() && !GameLogic.IsRoomTransitionInProgress()))
											{
												// Function 2 is refused while Myling tears are
												// visible and the companion Myling has not returned.
												// The exception is a Myling hunt with no room
												// transition running. Every other function passes
												// this check.
												bMenuActivated = true;
												switch (MENU_BUTTON_ORDER[i])
												{
												// Function 0 toggles the strip instead of opening a
												// menu. Clearing bMenuActivated keeps the loop going
												// and plays SFX_COMPANION_MAINMENU instead of the
												// push sound.
												case 0:
													bMenuActivated = false;
													m_bMinimizeInProgress = true;
													m_bMinimizeUVDirtyFlag = true;

													//#critical # play sound
													GameLogic.PlayGameAudio(SFX_COMPANION_MAINMENU, false);
													break;
												case 1:
													// Functions 1 to 6 map to companion menu IDs one
													// lower; for example, function 1 opens MENUID_MAP,
													// which is 0.
													GameLogic.RequestCompanionMenu(SGCompanion.MENUID_MAP);
													break;
												case 2:
													GameLogic.RequestCompanionMenu(SGCompanion.MENUID_ENCYCLOPEDIA);
													break;
												case 3:
													GameLogic.RequestCompanionMenu(SGCompanion.MENUID_JOURNAL);
													break;
												case 4:
													GameLogic.RequestCompanionMenu(SGCompanion.MENUID_HINTS);
													break;
												case 5:
													GameLogic.RequestCompanionMenu(SGCompanion.MENUID_SETTINGS);
													break;
												case 6:
													GameLogic.RequestCompanionMenu(SGCompanion.MENUID_QUIT);
													break;
												}

												//#critical # play sound if no arrow button
												if (bMenuActivated)
												{
													GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON, false);
												}
											}
										}
									}
								}
							}

							//#critical # alpha to baseline if not highlighted
							if (!bButtonHighlighted)
							{
								// Buttons that are not highlighted ease back toward their baseline
								// at 2 per second from either side. A button left at base plus 0.2
								// returns in 0.1 s.
								float nBaseAlpha = MAINMENU_BASE_ALPHA * (bButtonEnabled ? 1.0f : 0.5f);
								if (m_hButtonAlpha[i] > nBaseAlpha)
								{
									m_hButtonAlpha[i] -= fDeltaTime * 2.0f;
									m_hButtonAlpha[i] = Mathf.Max(m_hButtonAlpha[i], nBaseAlpha);
								}
								else
								{
									m_hButtonAlpha[i] += fDeltaTime * 2.0f;
									m_hButtonAlpha[i] = Mathf.Min(m_hButtonAlpha[i], nBaseAlpha);
								}
								if (!m_bIntroFadeInProgress)
								{
									GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);
								}
								else
								{
									// During the intro fade the drawn alpha is scaled by timer /
									// 4, so after one second a button at baseline shows at a
									// quarter of it.
									GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i] * Mathf.Clamp01(m_fIntroFadeInTimer / 4.0f));
								}
							}

							//#critical # update button y-offset
							float nHighlightAlpha = Mathf.Clamp01((m_hButtonAlpha[i] - MAINMENU_BASE_ALPHA) / MAINMENU_HIGHLIGHT_ALPHA);
							// The button rises by up to 4 units as its highlight strength goes
							// from 0 to 1, and settles back as its alpha eases to baseline.
							m_hButtonArray[i].hTransitionData.vPosition.y = m_hButtonArray[i].vTransitionInitialPos.y + nHighlightAlpha * 4.0f;
							m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition;

							//#critical # update highlight translucency
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHighlightArray[i], nHighlightAlpha * 0.5f);

							if ((MENU_BUTTON_ORDER[i] == 2) && m_hMylingBlood.hRenderer.enabled)
							{
								// Blood brightness follows the encyclopedia slot's alpha. An alpha
								// of 0.11 or below gives half strength, 0.165 gives 0.75, and 0.22
								// or above gives full m_fMylingBloodAlpha.
								float nBloodAlpha = 0.5f + Mathf.Clamp01((m_hButtonAlpha[i] - 0.11f) / 0.11f) * 0.5f;
								GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMylingBlood, m_fMylingBloodAlpha * nBloodAlpha);
							}

							//#critical # skip remaining buttons if menu activated
							if (bMenuActivated)
							{
								// Breaking here skips the alpha, position and highlight updates of
								// later buttons for this frame and leaves the activating slot as
								// the new highlight.
								break;
							}
						}

						//#critical # handle menu switch via ESC key
						if (!bMenuActivated && !m_bMinimizeInProgress && !m_bIntroFadeInProgress && Input.GetKeyDown(KeyCode.Escape))
						{
							// Escape opens the quit menu, as function 6 does, whenever no button
							// fired this frame and no slide or intro fade is running.
							GameLogic.RequestCompanionMenu(SGCompanion.MENUID_QUIT);
							GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON, false);
						}

						//#critical # button mouseover sound & tooltip
						m_fTimeSinceHighlightChange += fDeltaTime;

						// Highlights are tracked by slot index. Leaving all buttons sets the index
						// to -1, which only starts the tooltip fade-out.
						if (m_nHighlightIndex != nNewHighLight)
						{
							m_nHighlightIndex = nNewHighLight;

							if (m_nHighlightIndex != -1)
							{
								// The hover sound is rate limited: it plays only if more than 0.08
								// s have passed since it last played, because the timer is reset
								// only here.
								if (!m_bMinimizeInProgress && (m_fTimeSinceHighlightChange > 0.08f))
								{
									m_fTimeSinceHighlightChange = 0.0f;
									GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_DEFAULT, false);
								}

								//#critical # update tooltip - text & begin tween
								m_fButtonTooltipAlpha = 0.0f;

								// Tooltip alpha restarts at zero before the new text is set, so
								// each new label fades in from nothing.
								switch (MENU_BUTTON_ORDER[m_nHighlightIndex])
								{
								case 0:
									// The arrow's label is chosen from m_bMinimized at the moment
									// the highlight changes. It is not refreshed when a later
									// slide flips that flag.
									if (m_bMinimized)
									{
										m_hButtonTooltip.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_SHOW]);
									}
									else
									{
										m_hButtonTooltip.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_HIDE]);
									}
									break;
								case 1:
									m_hButtonTooltip.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_MAP]);
									break;
								case 2:
									m_hButtonTooltip.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_ENCYCLOPEDIA]);
									break;
								case 3:
									m_hButtonTooltip.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_JOURNAL]);
									break;
								case 4:
									m_hButtonTooltip.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_HINTS]);
									break;
								case 5:
									m_hButtonTooltip.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_SETTINGS]);
									break;
								case 6:
									m_hButtonTooltip.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_QUITGAME]);
									break;
								}
							}
						}

						//#critical # highlight tweening
						if ((m_nHighlightIndex != -1) && !m_bMinimizeInProgress)
						{
							// The tooltip fades in at 4 per second and out at 8, taking 0.25 s and
							// 0.125 s end to end. During a slide it fades out even while a slot
							// stays highlighted.
							m_fButtonTooltipAlpha += fDeltaTime * 4.0f;
						}
						else
						{
							m_fButtonTooltipAlpha -= fDeltaTime * 8.0f;
						}
						m_fButtonTooltipAlpha = Mathf.Clamp01(m_fButtonTooltipAlpha);

						m_hButtonTooltip.SetTextAlphaColor(m_fButtonTooltipAlpha);

						//#critical # dark mode tweening
						if (m_bDarkModeTransitionInProgress)
						{
							// Dark mode uses the same overshoot pattern as the slide. The value
							// climbs toward 1 while entering dark mode and falls toward 0 while
							// leaving it, at 4 per second.
							if (m_bDarkMode)
							{
								m_fDarkModeTransitionValue -= fDeltaTime * 4.0f;
							}
							else
							{
								m_fDarkModeTransitionValue += fDeltaTime * 4.0f;
							}

							// Vertex colour is one minus the value, so buttons and highlights go
							// from 1 to 0 over 0.25 s; at value 0.3 they are drawn at 0.7.
							float nNormColorValue = 1.0f - Mathf.Clamp01(m_fDarkModeTransitionValue);

							//#critical # update mainmenu
							for (int i = 0; i < 7; i++)
							{
								GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hButtonArray[i], nNormColorValue);
								GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hHighlightArray[i], nNormColorValue);
							}

							//#critical # check for exit
							if ((m_fDarkModeTransitionValue < 0.0f) || (m_fDarkModeTransitionValue > 1.0f))
							{
								// m_bDarkMode flips only once the value overshoots, so throughout
								// the transition it names the state being left.
								m_bDarkMode = !m_bDarkMode;

								m_bDarkModeTransitionInProgress = false;
								m_fDarkModeTransitionValue = Mathf.Clamp01(m_fDarkModeTransitionValue);
							}
						}

						//#critical # switch level DarkMode state if necessary
						else if (GameLogic.IsCurrentScenarioDarkModeUI())
						{
							// A transition starts only when none is running and m_bDarkMode
							// disagrees with the scenario's dark-mode setting. The tween itself
							// begins on the next call.
							if (!m_bDarkMode)
							{
								m_bDarkModeTransitionInProgress = true;
							}
						}
						else if (m_bDarkMode)
						{
							m_bDarkModeTransitionInProgress = true;
						}

						//#critical # Myling blood tweening
						if (GameLogic.EpisodeHandler.IsMylingTearsVisible())
						{
							if (!GameLogic.EpisodeHandler.IsCompanionMylingReturned())
							{
								m_hMylingBlood.hRenderer.enabled = true;
								// The blood fades in at 0.1 per
								// second. Once the companion has returned it fades out at 0.5 per
								// second and the renderer is switched off at zero.
								m_fMylingBloodAlpha += fDeltaTime * 0.1f;
								m_fMylingBloodAlpha = Mathf.Clamp01(m_fMylingBloodAlpha);
							}
							else if (m_hMylingBlood.hRenderer.enabled)
							{
								m_fMylingBloodAlpha -= fDeltaTime * 0.5f;
								if (m_fMylingBloodAlpha < 0.0f)
								{
									m_fMylingBloodAlpha = 0.0f;
									m_hMylingBlood.hRenderer.enabled = false;
								}
							}
						}
						else if (m_hMylingBlood.hRenderer.enabled)
						{
							// When no tears are visible the blood is cut off at once, with no
							// fade.
							m_fMylingBloodAlpha = 0.0f;
							m_hMylingBlood.hRenderer.enabled = false;
						}
					}
				} break;
			}
		}
	}

	public partial class SGCompanion
	{
		//#critical # ui companion menu ids
		public const int MENUID_MAP = 0;
		public const int MENUID_ENCYCLOPEDIA = 1;
		public const int MENUID_JOURNAL = 2;
		public const int MENUID_HINTS = 3;
		public const int MENUID_SETTINGS = 4;
		public const int MENUID_QUIT = 5;
		/// <summary>
		/// MENUID_COUNT sizes m_hMenuArray, and each ID is also an index into that array, so IDs
		/// must stay contiguous from zero.
		/// </summary>
		public const int MENUID_COUNT = 6;

		//#critical # compound objects
		private const int PART_BG = 0;
		private const int PART_BG_BAR = 1;
		private const int PART_BG_LEFT = 2;
		private const int PART_BG_RIGHT = 3;
		private const int PART_BG_BOTTOM = 4;
		private const int PART_BG_GAMEVIEW_TOP = 5;
		private const int PART_BG_GAMEVIEW_BOTTOM = 6;
		/// <summary>
		/// PART_COUNT sizes both m_hPartArray and PART_BASEALPHA. GotoState relies on the two
		/// game-view strips being the last indexes.
		/// </summary>
		private const int PART_COUNT = 7;

		//#critical # companion-specific states
		private const int STATE_Hidden = 0;
		private const int STATE_Hide = 1;
		private const int STATE_Show = 2;
		private const int STATE_Visible = 3;

		/// <summary>
		/// Holds one of the STATE_ values and is changed only by GotoState and Reset.
		/// </summary>
		private int m_nState;

		private float m_fStateTime;

		/// <summary>
		/// Set on entering the show state and cleared by Reset.
		/// </summary>
		private bool m_bTouchReleaseRequired;

		/// <summary>
		/// -1 means no menu. Otherwise it is an index into m_hMenuArray, set by RequestShow and
		/// cleared by Reset.
		/// </summary>
		private int m_nActiveMenuID = -1;

		private SGGameUtils.SGGameObject m_hParent;

		private SGGameLogic.SGCompanionMenu[] m_hMenuArray;

		private SGGameUtils.SGGameObject[] m_hPartArray;

		/// <summary>
		/// These three are static, so they are shared by every instance; only the first constructor
		/// looks them up, and later ones reuse them.
		/// </summary>
		private static SGGameLogic GameLogic;

		private static SGGameUtils GameUtils;

		private static SGDeviceSpecific DeviceSpecific;

		/// <summary>
		/// Base alpha per part: 0.8 for the backdrop and 1.0 for every other part. GotoState
		/// multiplies these by zero, so shown parts start fully transparent.
		/// </summary>
		private readonly float[] PART_BASEALPHA = new float[PART_COUNT] { 0.8f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };

		/// <summary>
		/// Builds the whole companion once. It finds the shared components, parents a root with no
		/// mesh under the maincamera object, and creates the six menus. It also creates the seven
		/// background parts with every renderer off. GameObject.Find returns null for a missing
		/// object, so the core, device and maincamera objects must exist in the scene first.
		/// </summary>
		public SGCompanion()
		{
			//#critical # retrieve global utils and objects
			if (GameLogic == null) GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			if (GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			if (DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");

			//#critical # retrieve companion unique object "maincamera"
			GameObject hCompanionParent = GameObject.Find("maincamera");

			//#critical # create/prepare new root object (no mesh) and default/neutral position
			m_hParent = GameUtils.GameObjectHandler.CreateSGGameObject("companion");
			m_hParent.hTransform.parent = hCompanionParent.transform;
			// Every companion object goes on layer 8, as does each part below.
			m_hParent.hGameObject.layer = 8;
			m_hParent.hTransitionData.vPosition = new Vector3(0.0f, 0.0f, 1.0f);
			// The chained assignment stores the same value as the live transition position and as
			// the initial position that later offsets are measured from. Each part below does the
			// same for scale and position.
			m_hParent.hTransform.localPosition = m_hParent.vTransitionInitialPos = m_hParent.hTransitionData.vPosition;

			//#critical # instantiate all menu items
			m_hMenuArray = new SGGameLogic.SGCompanionMenu[MENUID_COUNT];

			//#critical # instantiate all 6
			//#critical # attention: IDs must match given order of instantiation here
			m_hMenuArray[MENUID_MAP] = new SGGameLogic.SGMapMenu(MENUID_MAP);
			m_hMenuArray[MENUID_ENCYCLOPEDIA] = new SGGameLogic.SGEncyclopediaMenu(MENUID_ENCYCLOPEDIA);
			m_hMenuArray[MENUID_JOURNAL] = new SGGameLogic.SGJournalMenu(MENUID_JOURNAL);
			m_hMenuArray[MENUID_HINTS] = new SGGameLogic.SGHintsMenu(MENUID_HINTS);
			m_hMenuArray[MENUID_SETTINGS] = new SGGameLogic.SGSettingsMenu(MENUID_SETTINGS);
			m_hMenuArray[MENUID_QUIT] = new SGGameLogic.SGQuitMenu(MENUID_QUIT);

			//#critical # create background elements
			m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];

			m_hPartArray[PART_BG] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			m_hPartArray[PART_BG].hGameObject.name = "bg";
			m_hPartArray[PART_BG].hTransform.parent = m_hParent.hTransform;
			m_hPartArray[PART_BG].hGameObject.layer = 8;
			m_hPartArray[PART_BG].hTransform.localScale = m_hPartArray[PART_BG].hTransitionData.vScale = m_hPartArray[PART_BG].vTransitionInitialScale = new Vector3(794.0f, 800.0f, 1.0f);
			m_hPartArray[PART_BG].hTransform.localPosition = m_hPartArray[PART_BG].hTransitionData.vPosition = m_hPartArray[PART_BG].vTransitionInitialPos = Vector3.zero;
			// Parts stay hidden here; GotoState switches them on when a menu other than the map is
			// shown.
			m_hPartArray[PART_BG].hRenderer.enabled = false;

			GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[PART_BG].hMesh, 0.5f, 0.78125f, 0.484375f, 0.0f);

			//#critical # set proper companion bgnd texture
			SGGameLogic.SGCompanionContentPage.SetCompanionBgndMesh(m_hPartArray[PART_BG].hMesh);

			m_hPartArray[PART_BG_BAR] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			m_hPartArray[PART_BG_BAR].hGameObject.name = "bgbar";
			m_hPartArray[PART_BG_BAR].hTransform.parent = m_hParent.hTransform;
			m_hPartArray[PART_BG_BAR].hGameObject.layer = 8;
			// The bar is rotated a quarter turn, so its 192 by 794 scale covers the same footprint
			// as the bottom strip's 794 by 192.
			m_hPartArray[PART_BG_BAR].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
			m_hPartArray[PART_BG_BAR].hTransform.localScale = m_hPartArray[PART_BG_BAR].hTransitionData.vScale = m_hPartArray[PART_BG_BAR].vTransitionInitialScale = new Vector3(192.0f, 794.0f, 1.0f);
			// The bar sits 292 units (384 - 92) above the centre and the bottom strip the same
			// distance below, both at z -0.2.
			m_hPartArray[PART_BG_BAR].hTransform.localPosition = m_hPartArray[PART_BG_BAR].hTransitionData.vPosition = m_hPartArray[PART_BG_BAR].vTransitionInitialPos = new Vector3(0.0f, 384.0f - 92.0f, -0.2f);
			m_hPartArray[PART_BG_BAR].hRenderer.enabled = false;

			GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[PART_BG_BAR].hMesh, 3.0f * 0.0625f, 16.0f * 0.03125f, 9.0f * 0.03125f, 0.25f + 0.109375f);

			m_hPartArray[PART_BG_LEFT] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			m_hPartArray[PART_BG_LEFT].hGameObject.name = "bgleft";
			m_hPartArray[PART_BG_LEFT].hTransform.parent = m_hParent.hTransform;
			m_hPartArray[PART_BG_LEFT].hGameObject.layer = 8;
			m_hPartArray[PART_BG_LEFT].hTransform.localScale = m_hPartArray[PART_BG_LEFT].hTransitionData.vScale = m_hPartArray[PART_BG_LEFT].vTransitionInitialScale = new Vector3(48.0f, 800.0f, 1.0f);
			m_hPartArray[PART_BG_LEFT].hTransform.localPosition = m_hPartArray[PART_BG_LEFT].hTransitionData.vPosition = m_hPartArray[PART_BG_LEFT].vTransitionInitialPos = new Vector3(-280.0f, 0.0f, 0.0f);
			m_hPartArray[PART_BG_LEFT].hRenderer.enabled = false;

			GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[PART_BG_LEFT].hMesh, -0.046875f, 0.015625f, 0.09375f, 0.828125f);

			m_hPartArray[PART_BG_RIGHT] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			m_hPartArray[PART_BG_RIGHT].hGameObject.name = "bgright";
			m_hPartArray[PART_BG_RIGHT].hTransform.parent = m_hParent.hTransform;
			m_hPartArray[PART_BG_RIGHT].hGameObject.layer = 8;
			m_hPartArray[PART_BG_RIGHT].hTransform.localScale = m_hPartArray[PART_BG_RIGHT].hTransitionData.vScale = m_hPartArray[PART_BG_RIGHT].vTransitionInitialScale = new Vector3(48.0f, 800.0f, 1.0f);
			m_hPartArray[PART_BG_RIGHT].hTransform.localPosition = m_hPartArray[PART_BG_RIGHT].hTransitionData.vPosition = m_hPartArray[PART_BG_RIGHT].vTransitionInitialPos = new Vector3(+280.0f, 0.0f, 0.0f);
			m_hPartArray[PART_BG_RIGHT].hRenderer.enabled = false;

			GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[PART_BG_RIGHT].hMesh, 0.046875f, 0.015625f, 0.046875f, 0.828125f);

			m_hPartArray[PART_BG_BOTTOM] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			m_hPartArray[PART_BG_BOTTOM].hGameObject.name = "bgbottom";
			m_hPartArray[PART_BG_BOTTOM].hTransform.parent = m_hParent.hTransform;
			m_hPartArray[PART_BG_BOTTOM].hGameObject.layer = 8;
			m_hPartArray[PART_BG_BOTTOM].hTransform.localScale = m_hPartArray[PART_BG_BOTTOM].hTransitionData.vScale = m_hPartArray[PART_BG_BOTTOM].vTransitionInitialScale = new Vector3(794.0f, 192.0f, 1.0f);
			m_hPartArray[PART_BG_BOTTOM].hTransform.localPosition = m_hPartArray[PART_BG_BOTTOM].hTransitionData.vPosition = m_hPartArray[PART_BG_BOTTOM].vTransitionInitialPos = new Vector3(0.0f, -384.0f + 92.0f, -0.2f);
			m_hPartArray[PART_BG_BOTTOM].hRenderer.enabled = false;

			GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[PART_BG_BOTTOM].hMesh, 0.015625f, 0.1875f, 0.015625f, 0.71875f);

			m_hPartArray[PART_BG_GAMEVIEW_TOP] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			m_hPartArray[PART_BG_GAMEVIEW_TOP].hGameObject.name = "bg_gv_top";
			m_hPartArray[PART_BG_GAMEVIEW_TOP].hTransform.parent = m_hParent.hTransform;
			m_hPartArray[PART_BG_GAMEVIEW_TOP].hGameObject.layer = 8;
			m_hPartArray[PART_BG_GAMEVIEW_TOP].hTransform.localScale = m_hPartArray[PART_BG_GAMEVIEW_TOP].hTransitionData.vScale = m_hPartArray[PART_BG_GAMEVIEW_TOP].vTransitionInitialScale = new Vector3(1026.0f, 80.0f, 1.0f);
			// The two game-view strips sit 144 units above and below the centre at z 0.1.
			// GotoState keeps them off in episodes 7 and 8.
			m_hPartArray[PART_BG_GAMEVIEW_TOP].hTransform.localPosition = m_hPartArray[PART_BG_GAMEVIEW_TOP].hTransitionData.vPosition = m_hPartArray[PART_BG_GAMEVIEW_TOP].vTransitionInitialPos = new Vector3(0.0f, 144.0f, 0.1f);
			m_hPartArray[PART_BG_GAMEVIEW_TOP].hRenderer.enabled = false;

			GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[PART_BG_GAMEVIEW_TOP].hMesh, 0.015625f, -2.50f * 0.03125f, 0.046875f, 30.0f * 0.03125f);

			m_hPartArray[PART_BG_GAMEVIEW_BOTTOM] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hGameObject.name = "bg_gv_bottom";
			m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hTransform.parent = m_hParent.hTransform;
			m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hGameObject.layer = 8;
			m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hTransform.localScale = m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hTransitionData.vScale = m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].vTransitionInitialScale = new Vector3(1026.0f, 80.0f, 1.0f);
			m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hTransform.localPosition = m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hTransitionData.vPosition = m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].vTransitionInitialPos = new Vector3(0.0f, -144.0f, 0.1f);
			m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hRenderer.enabled = false;

			GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[PART_BG_GAMEVIEW_BOTTOM].hMesh, 0.015625f, 2.50f * 0.03125f, 0.046875f, 27.5f * 0.03125f);
		}

		//#critical # Reset components and state
		//#critical # Called on very init and after menu closed
		private void Reset()
		{
			// Setting STATE_Hidden directly, without GotoState, skips any entry work and lets
			// RequestShow accept the next request.
			m_fStateTime = 0.0f;
			m_nState = STATE_Hidden;

			//#critical # reset all bgnd parts to hidden
			for (int i = 0; i < PART_COUNT; i++)
			{
				m_hPartArray[i].hRenderer.enabled = false;
			}

			//#critical # reset any active companion menu if valid
			if (m_nActiveMenuID != -1)
			{
				// The active menu is reset before its ID is cleared. With no active menu, nothing
				// is indexed.
				m_hMenuArray[m_nActiveMenuID].Reset();
			}
			m_nActiveMenuID = -1;

			//#critical # reset release flag
			m_bTouchReleaseRequired = false;
		}

		//#critical # Set status so that menu can be requested within Update()
		public void RequestShow(int nMenuID)
		{
			//#critical # set active companion menu if no menu active/selected and no transition in progress
			if (m_nState == STATE_Hidden)
			{
				// Requests made while showing, visible or hiding are dropped, not queued. The ID
				// is stored before GotoState because the show step indexes m_hMenuArray with it,
				// so an ID outside 0..5 would fail there.
				m_nActiveMenuID = nMenuID;
				GotoState(STATE_Show);
			}
		}

		//#critical # return true if menu prepared to appear
		public bool IsActiveMenuPending()
		{
			// True for the whole show state after an accepted request, since RequestShow sets the
			// ID together with that state.
			return ((m_nActiveMenuID != -1) && (m_nState == STATE_Show));
		}

		//#critical # return true if menu starts closing
		public bool IsActiveMenuClosing()
		{
			// Reports only the hide state itself, not the hidden state that follows it.
			return ((m_nState == STATE_Hide));
		}

		//#critical # switch companion menu state
		private void GotoState(int nState)
		{
			// Only STATE_Show does work on entry. Every call, including one to the current state,
			// sets m_nState and zeroes m_fStateTime.
			switch (nState)
			{
			case STATE_Hidden:
				break;
			case STATE_Hide:
				break;
			case STATE_Show:

				//#critical # set release required flag
				m_bTouchReleaseRequired = true;

				//#critical # init active menu
				m_hMenuArray[m_nActiveMenuID].OnMenuShow();

				//#critical # if any other menu than map
				if (m_nActiveMenuID != SGCompanion.MENUID_MAP)
				{
					//#critical # if episode #7 or episode #8
					bool bPortalOrFutureEpisode = ((GameLogic.EpisodeHandler.GetCurrentEpisode() == 7) || (GameLogic.EpisodeHandler.GetCurrentEpisode() == 8));

					//#critical # apply flag to avoid incomplete rendering of fading-in ui elements
					for (int i = 0; i < PART_COUNT; i++)
					{
						// In episodes 7 and 8 only the first five parts render, leaving both
						// game-view strips off; in other episodes all seven render. The map menu
						// turns none of them on here.
						m_hPartArray[i].hRenderer.enabled = (bPortalOrFutureEpisode == false) || (i < PART_BG_GAMEVIEW_TOP);
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], PART_BASEALPHA[i] * 0.0f);
					}
				}
				break;
			case STATE_Visible:
				break;
			}
			m_nState = nState;
			m_fStateTime = 0.0f;
		}
	}
}
