/*
 * Drives the encyclopedia menu each frame while no close is requested. During a page switch it
 * runs a 0.4 s cross-fade: the active page fades out over the first half and the requested page
 * fades in over the second. The three navigation buttons fade to match, and while the myling tears
 * are shown and the companion has not returned, the myling voice volume glides to a per-page
 * target. Once the timer passes 0.4, the old page is Reset and the requested one becomes active.
 * Otherwise it handles the previous/home/next buttons on fact pages, the hover sound and the
 * active page's own update. Either of these can start a new switch by setting m_nRequestedPageID,
 * raising the switch flag and calling OnPageShow on the target.
 */
using UnityEngine;

public partial class SGGameLogic
{
public partial class SGEncyclopediaMenu : SGCompanionMenu
{
	public override void OnMenuUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY)
	{
		base.OnMenuUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY);

		if (!IsMenuCloseRequested())
		{
			if (m_bSwitchPageInProgress)
			{
				m_fSwitchPageTimer += fDeltaTime;
				// fInterpolator runs from 0 to 1 over 0.4 s. At 0.25 it is 0.625, so the old page
				// gets 1 − 1.25, clamped to 0, and the new page gets 0.25.
				float fInterpolator = Mathf.Clamp01(m_fSwitchPageTimer / 0.4f);

				m_hPageArray[m_nActivePageID].OnPageTransitionUpdate(Mathf.Clamp01(1f - fInterpolator * 2f));
				m_hPageArray[m_nRequestedPageID].OnPageTransitionUpdate(Mathf.Clamp01((fInterpolator - 0.5f) * 2f));

				// Leaving page 0 fades the buttons in from 0 to base alpha. Going to page 0 fades
				// them out from their current alpha. Between fact pages they fade only down to
				// base alpha.
				if (m_nActivePageID == 0)
				{
					for (int i = 0; i < 3; i++)
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], fInterpolator * COMPANION_MENU_BASE_ALPHA);
				}
				else
				{
					if (m_nRequestedPageID == 0)
					{
						for (int i = 0; i < 3; i++)
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], (1f - fInterpolator) * m_hButtonAlpha[i]);
					}
					else
					{
						for (int i = 0; i < 3; i++)
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], Mathf.Max((1f - fInterpolator) * m_hButtonAlpha[i], COMPANION_MENU_BASE_ALPHA));
					}
				}

				if (GameLogic.EpisodeHandler.IsMylingTearsVisible() && !GameLogic.EpisodeHandler.IsCompanionMylingReturned())
                {
                    float fVolume = 0f;
                    // Targets for pages outside 0 to 6 stay at 0. The lerp starts from the volume
                    // stored at the previous switch, and the target is stored as the new start
                    // once the timer passes 0.4.
                    switch (m_nRequestedPageID)
                    {
                        case 0: fVolume = 0.1f; break;
                        case 1: fVolume = 0.2f; break;
                        case 2: fVolume = 0.3f; break;
                        case 3: fVolume = 0.4f; break;
                        case 4: fVolume = 0.5f; break;
                        case 5: fVolume = 0.35f; break;
                        case 6: fVolume = 0.2f; break;
                    }

                    float fCurrentVolume = Mathf.Lerp(m_fMylingVoiceVolume, fVolume, Mathf.Clamp01(fInterpolator));
                    GameLogic.SetGameAudioVolume(SFX_COMPANION_MYLING_VOICE, fCurrentVolume);

                    if (m_fSwitchPageTimer > 0.4f)
			            m_fMylingVoiceVolume = fVolume;
				}
			

				// This is the same test as the volume commit above, so both land on the same
				// frame.
				if (m_fSwitchPageTimer > 0.4f)
				{
					m_hPageArray[m_nActivePageID].Reset();
					m_nActivePageID = m_nRequestedPageID;
					m_nRequestedPageID = -1;
					m_bSwitchPageInProgress = false;

					for (int i = 0; i < 3; i++)
					{
						// Buttons are invisible on page 0 and at base alpha elsewhere, with any
						// highlight scale dropped.
						m_hButtonAlpha[i] = (m_nActivePageID == 0) ? 0f : COMPANION_MENU_BASE_ALPHA;
                        m_hButtonArray[i].hTransitionData.vScale = m_hButtonArray[i].vTransitionInitialScale;
                        m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale;
					}
				}
			}
			else
			{
				int nHighlightIndex = -1;
				bool bKeyLeft = Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow);
				bool bKeyRight = Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow);

				// Navigation buttons are handled only on fact pages; page 0 takes its input
				// through its own OnPageUpdate below.
				if (m_nActivePageID != 0)
				{
					for (int i = 0; i < 3; i++)
					{
						float fButtonX = m_hParent.hTransitionData.vPosition.x + m_hButtonArray[i].vTransitionInitialPos.x;
						float fButtonY = m_hParent.hTransitionData.vPosition.y + m_hButtonArray[i].vTransitionInitialPos.y;

						// A/Left acts as button 0 and D/Right as button 2. Unlike the pointer, a
						// key switches at once without needing a touch.
						bool bHighlightButton = (i == 0 && bKeyLeft) || (i == 2 && bKeyRight);
						if (bHighlightButton || GameLogic.IsPointsWithinRadius(fButtonX, fButtonY, fInputWorldPosX, fInputWorldPosY, 16f))
						{
							nHighlightIndex = i;

							// Hovering raises alpha by fDeltaTime per second, up to 0.6. Leaving
							// lowers it twice as fast, down to base alpha.
							m_hButtonAlpha[i] += fDeltaTime;
							m_hButtonAlpha[i] = Mathf.Min(m_hButtonAlpha[i], 0.6f);
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);

							if (bHighlightButton || bTouchInProgress)
							{
								int nDstPage = m_nActivePageID;
								switch (i)
								{
									// Button 0 steps back and wraps from page 1 to
									// PAGEID_CHURCHGRIM. Button 2 steps forward and wraps past the
									// last page to PAGEID_YEARWALK. Button 1 returns to page 0, so
									// page 0 is never reached by stepping.
									case 0: { nDstPage--; if (nDstPage == 0) nDstPage = PAGEID_CHURCHGRIM; break; }
									case 2: { nDstPage = (nDstPage + 1) % PAGEID_COUNT; if (nDstPage == 0) nDstPage = PAGEID_YEARWALK; break; }
									case 1: { nDstPage = 0; break; }
								}
								m_nRequestedPageID = nDstPage;

								m_fSwitchPageTimer = 0f;
								m_bSwitchPageInProgress = true;
								GameLogic.PlayGameAudio(SFX_COMPANION_SWITCHPAGE);
								GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON);

								for (int j = 0; j < 3; j++)
								{
									m_hButtonAlpha[j] = COMPANION_MENU_BASE_ALPHA;
                                    m_hButtonArray[j].hTransitionData.vScale = m_hButtonArray[j].vTransitionInitialScale;
                                    m_hButtonArray[j].hTransform.localScale = m_hButtonArray[j].hTransitionData.vScale;
									GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[j], m_hButtonAlpha[j]);
								}

								m_hPageArray[m_nRequestedPageID].OnPageShow();
							}
						}
						else
						{
							m_hButtonAlpha[i] -= fDeltaTime * 2f;
							m_hButtonAlpha[i] = Mathf.Max(m_hButtonAlpha[i], COMPANION_MENU_BASE_ALPHA);
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);
						}

						// Once a switch starts the loop stops, so the remaining buttons skip this
						// frame's alpha and scale update.
						if (m_bSwitchPageInProgress)
							break;

						// Scale grows with how far alpha sits above base: 0.1 above base gives
						// (0.1 / 0.4) * 6 = 1.5, clamped to 1, which is full highlight scale.
						float fButtonAlphaInterpolator = Mathf.Clamp01(((m_hButtonAlpha[i] - COMPANION_MENU_BASE_ALPHA) / 0.4f) * 6f);
						m_hButtonArray[i].hTransitionData.vScale.x = m_hButtonArray[i].vTransitionInitialScale.x + fButtonAlphaInterpolator * m_hButtonArray[i].vTransitionInitialScale.x * COMPANION_HIGHLIGHT_SCALEFACTOR;
						m_hButtonArray[i].hTransitionData.vScale.y = m_hButtonArray[i].vTransitionInitialScale.y + fButtonAlphaInterpolator * m_hButtonArray[i].vTransitionInitialScale.x * COMPANION_HIGHLIGHT_SCALEFACTOR;
						m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale;
					}
				}

				if(m_nActivePageID == PAGEID_MYLING && GameLogic.EpisodeHandler.IsMylingTearsVisible() && !GameLogic.EpisodeHandler.IsCompanionMylingReturned())
                {
				    // Volume follows the scroll position: a normalized offset of 0.4 gives 0.5 +
				    // 0.2 = 0.7, and that value becomes the starting point of the next switch's
				    // lerp.
				    m_fMylingVoiceVolume = 0.5f + m_hPageArray[PAGEID_MYLING].GetNormalizedContentOffset() * 0.5f;
				    GameLogic.SetGameAudioVolume(SFX_COMPANION_MYLING_VOICE, m_fMylingVoiceVolume);
                }

				m_fTimeSinceHighlightChange += fDeltaTime;
				// The mouseover sound plays only when the highlight moves onto a button and more
				// than 0.08 s have passed since the last sound; the new index is stored either
				// way.
				if (m_nHighlightIndex != nHighlightIndex)
				{
					if (nHighlightIndex != -1)
					{
						if (m_fTimeSinceHighlightChange > 0.08f)
						{
							m_fTimeSinceHighlightChange = 0f;
							GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_DEFAULT);
						}
					}
					m_nHighlightIndex = nHighlightIndex;
				}

				// This is skipped on the frame a navigation button started a switch.
				if (!m_bSwitchPageInProgress)
				{
					int nUserData = -1;
					m_hPageArray[m_nActivePageID].OnPageUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY, out nUserData);

					if (nUserData == ID_REQUEST_CLOSE_MENU)
						RequestMenuClose();
					else if(nUserData != -1)
					{
						// Values other than the close request are select-page button indices 0 to
						// 5, mapped to page IDs by adding 1. Choosing the already active page does
						// nothing.
						if (m_nActivePageID != nUserData + 1)
						{
							m_nRequestedPageID = nUserData + 1;
							m_fSwitchPageTimer = 0f;
							m_bSwitchPageInProgress = true;
							GameLogic.PlayGameAudio(SFX_COMPANION_SWITCHPAGE);
							GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON);

							m_hPageArray[m_nRequestedPageID].OnPageShow();
						}
					}
				}
			}
		}
	}
}
}
