/*
 * Runs the journal menu's per-frame logic and builds the login page. Each frame the menu either
 * animates a running cross-fade from the active page to the requested page, or reads pointer,
 * touch and key input on its three navigation buttons and on the active page to start a new
 * switch. Pages 0 and 1 lead into the note pages 2 and 3, which take turns, so the next note is
 * loaded into whichever note page is not showing. The login page creates all its meshes and text
 * rects hidden in the constructor. OnPageShow resets its input state and turns everything on at
 * zero alpha, OnPageTransitionUpdate fades it in, and Reset hides it again. m_nActivePageID,
 * m_nRequestedPageID and m_bSwitchPageInProgress change together: the requested id is only valid
 * while a switch is in progress.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGJournalMenu : SGGameLogic.SGCompanionMenu
	{
		/// <summary>
		/// Each frame does one of two jobs: it advances a running page switch, or it handles button
		/// and page input. It does nothing beyond the base update once a close is requested.
		/// </summary>
		public override void OnMenuUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY)
		{
			base.OnMenuUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY);
			if (!this.IsMenuCloseRequested())
			{
				if (this.m_bSwitchPageInProgress)
				{
					this.m_fSwitchPageTimer += fDeltaTime;
					// Transition runs 0.4 s; fSwitchInterpolator goes 0 to 1. The outgoing page
					// fades over the first half (1 - 2*fSwitchInterpolator) and the incoming page
					// over the second half ((fSwitchInterpolator - 0.5) * 2), so the two are never
					// both fully visible; at fSwitchInterpolator 0.25 the old page is at 0.5 and
					// the new one at 0.
					float fSwitchInterpolator = Mathf.Clamp01(this.m_fSwitchPageTimer / 0.4f);
					this.m_hPageArray[this.m_nActivePageID].OnPageTransitionUpdate(Mathf.Clamp01(1f - fSwitchInterpolator * 2f));
					this.m_hPageArray[this.m_nRequestedPageID].OnPageTransitionUpdate(Mathf.Clamp01((fSwitchInterpolator - 0.5f) * 2f));
					// Button alphas are only animated when the switch starts from page 1 or from a
					// note page. When leaving page 0 the buttons keep their current alpha.
					if (this.m_nActivePageID != 0)
					{
						// From the list page to a note, the buttons fade in from 0 to the base
						// alpha, or half of it when disabled. At fSwitchInterpolator 0.5 an
						// enabled button is at 0.5 * COMPANION_MENU_BASE_ALPHA.
						if (this.m_nActivePageID == 1 && this.m_nRequestedPageID >= 2)
						{
							for (int i = 0; i < 3; i++)
							{
								SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[i], fSwitchInterpolator * COMPANION_MENU_BASE_ALPHA * ((!this.IsButtonEnabled(i)) ? 0.5f : 1f));
							}
						}
						else if (this.m_nActivePageID >= 2 && this.m_nRequestedPageID == 1)
						{
							// From a note back to the list, each button fades out from whatever
							// hover alpha it had stored.
							for (int j = 0; j < 3; j++)
							{
								SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[j], (1f - fSwitchInterpolator) * this.m_hButtonAlpha[j]);
							}
						}
						else
						{
							// From one note to another, each button blends from its stored alpha
							// toward its resting alpha, so any hover highlight settles during the
							// switch.
							for (int k = 0; k < 3; k++)
							{
								float newAlphaValue = Mathf.Lerp(this.m_hButtonAlpha[k], COMPANION_MENU_BASE_ALPHA * ((!this.IsButtonEnabled(k)) ? 0.5f : 1f), fSwitchInterpolator);
								SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[k], newAlphaValue);
							}
						}
					}
					// Finish only after the timer passes 0.4 so the last frame has drawn
					// fSwitchInterpolator at 1. The old page is reset before the ids swap, because
					// after the swap m_nActivePageID points at the new page.
					if (this.m_fSwitchPageTimer > 0.4f)
					{
						this.m_hPageArray[this.m_nActivePageID].Reset();
						this.m_nActivePageID = this.m_nRequestedPageID;
						this.m_nRequestedPageID = -1;
						this.m_bSwitchPageInProgress = false;
						// The stored alphas are rebased for the new page: 0 on pages 0 and 1, and
						// the resting alpha on note pages. Scales are restored so no hover
						// enlargement carries over.
						for (int l = 0; l < 3; l++)
						{
							this.m_hButtonAlpha[l] = ((this.m_nActivePageID < 2) ? 0f : (COMPANION_MENU_BASE_ALPHA * ((!this.IsButtonEnabled(l)) ? 0.5f : 1f)));
							this.m_hButtonArray[l].hTransitionData.vScale = this.m_hButtonArray[l].vTransitionInitialScale;
							this.m_hButtonArray[l].hTransform.localScale = this.m_hButtonArray[l].hTransitionData.vScale;
						}
					}
				}
				else
				{
					int nHoverIndex = -1;
					// Back is KeyCode.A or the key code held in SFX_NIGHTRAVN_RISE. Forward is the
					// code in GAMEMUSIC or in SFX_NIGHTRAVN_AWAKEN. Both are read once per frame
					// and shared by the button loop.
					bool bBackKeyPressed = Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown((KeyCode)SFX_NIGHTRAVN_RISE);
					bool bForwardKeyPressed = Input.GetKeyDown((KeyCode)GAMEMUSIC) || Input.GetKeyDown((KeyCode)SFX_NIGHTRAVN_AWAKEN);
					// The navigation buttons only take input on the note pages. On pages 0 and 1,
					// nHoverIndex stays -1.
					if (this.m_nActivePageID >= 2)
					{
						for (int m = 0; m < 3; m++)
						{
							// Hit testing uses the parent's animated position plus the button's
							// initial local offset. A pointer within 16 units of that point counts
							// as hovering.
							float fButtonX = this.m_hParent.hTransitionData.vPosition.x + this.m_hButtonArray[m].vTransitionInitialPos.x;
							float fButtonY = this.m_hParent.hTransitionData.vPosition.y + this.m_hButtonArray[m].vTransitionInitialPos.y;
							bool bButtonEnabled = this.IsButtonEnabled(m);
							// Only button 0 (back) and button 2 (forward) have keys. Button 1
							// responds to the pointer alone.
							bool bKeyPressed = (m == 0 && bBackKeyPressed) || (m == 2 && bForwardKeyPressed);
							if (bButtonEnabled && (bKeyPressed || SGCompanionMenu.GameLogic.IsPointsWithinRadius(fButtonX, fButtonY, fInputWorldPosX, fInputWorldPosY, 16f)))
							{
								nHoverIndex = m;
								// A hovered button brightens at 1 alpha per second, capped at 0.6.
								this.m_hButtonAlpha[m] += fDeltaTime;
								this.m_hButtonAlpha[m] = Mathf.Min(this.m_hButtonAlpha[m], 0.6f);
								SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[m], this.m_hButtonAlpha[m]);
								// A key press, or a touch while hovering, triggers the button's
								// action.
								if (bKeyPressed || bTouchInProgress)
								{
									// The target starts as the active page, so a back press on the
									// first note or a forward press on the last leaves no switch
									// to start.
									int nTargetPageID = this.m_nActivePageID;
									switch (m)
									{
									case 0:
										// Back stops at entry 0 and forward at 94, so the index
										// stays within the note array when that holds at least 95
										// entries. At a limit nTargetPageID stays the active page
										// and no switch starts.
										if (this.m_nCurrentNoteEntryIndex > 0)
										{
											this.m_nCurrentNoteEntryIndex--;
											// The note pages alternate: from page 2 the next note
											// goes to page 3, and from any other page it goes to
											// page 2.
											nTargetPageID = ((this.m_nActivePageID != 2) ? 2 : 3);
											((SGJournalNotePage)this.m_hPageArray[nTargetPageID]).SetNoteEntryData(this.m_hNoteEntryDataArray[this.m_nCurrentNoteEntryIndex]);
										}
										break;
									case 1:
										// The middle button returns to the list page and clears
										// the current note index.
										nTargetPageID = 1;
										this.m_nCurrentNoteEntryIndex = -1;
										break;
									case 2:
										if (this.m_nCurrentNoteEntryIndex < 94)
										{
											this.m_nCurrentNoteEntryIndex++;
											nTargetPageID = ((this.m_nActivePageID != 2) ? 2 : 3);
											((SGJournalNotePage)this.m_hPageArray[nTargetPageID]).SetNoteEntryData(this.m_hNoteEntryDataArray[this.m_nCurrentNoteEntryIndex]);
										}
										break;
									}
									// On a real switch, both sounds play, button scales are reset
									// and the incoming page's OnPageShow runs. This happens before
									// the first transition frame drives its alpha.
									if (this.m_nActivePageID != nTargetPageID)
									{
										this.m_nRequestedPageID = nTargetPageID;
										this.m_fSwitchPageTimer = 0f;
										this.m_bSwitchPageInProgress = true;
										SGCompanionMenu.GameLogic.PlayGameAudio(SFX_COMPANION_SWITCHPAGE, false);
										SGCompanionMenu.GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON, false);
										for (int n = 0; n < 3; n++)
										{
											this.m_hButtonArray[n].hTransitionData.vScale = this.m_hButtonArray[n].vTransitionInitialScale;
											this.m_hButtonArray[n].hTransform.localScale = this.m_hButtonArray[n].hTransitionData.vScale;
										}
										this.m_hPageArray[this.m_nRequestedPageID].OnPageShow();
									}
								}
							}
							else
							{
								// A button that is not hovered dims at 2 alpha per second, down to
								// the base alpha, or to 0.1 when disabled. Max also lifts any
								// value below that floor straight up to it.
								this.m_hButtonAlpha[m] -= fDeltaTime * 2f;
								this.m_hButtonAlpha[m] = Mathf.Max(this.m_hButtonAlpha[m], (!bButtonEnabled) ? 0.1f : COMPANION_MENU_BASE_ALPHA);
								SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[m], this.m_hButtonAlpha[m]);
							}
							// Once this frame has started a switch, the loop stops. The remaining
							// buttons are skipped and no hover scale is applied, because the
							// scales were just reset.
							if (this.m_bSwitchPageInProgress)
							{
								break;
							}
							// Alpha above the base is turned into a 0..1 grow factor at 15 per
							// unit of alpha (6 / 0.4). For example, base + 0.03 gives 0.45, and
							// full growth is reached at base + 0.067. A dimmed disabled button
							// clamps to 0.
							float fScaleRatio = Mathf.Clamp01((this.m_hButtonAlpha[m] - COMPANION_MENU_BASE_ALPHA) / 0.4f * 6f);
							this.m_hButtonArray[m].hTransitionData.vScale.x = this.m_hButtonArray[m].vTransitionInitialScale.x + fScaleRatio * this.m_hButtonArray[m].vTransitionInitialScale.x * COMPANION_HIGHLIGHT_SCALEFACTOR;
							this.m_hButtonArray[m].hTransitionData.vScale.y = this.m_hButtonArray[m].vTransitionInitialScale.y + fScaleRatio * this.m_hButtonArray[m].vTransitionInitialScale.x * COMPANION_HIGHLIGHT_SCALEFACTOR;
							this.m_hButtonArray[m].hTransform.localScale = this.m_hButtonArray[m].hTransitionData.vScale;
						}
					}
					// The hover sound plays only when the pointer moves onto a button and more
					// than 0.08 s have passed since it last played. Moving off a button updates
					// the index silently and does not reset the timer.
					this.m_fTimeSinceHighlightChange += fDeltaTime;
					if (this.m_nHighlightIndex != nHoverIndex)
					{
						if (nHoverIndex != -1 && this.m_fTimeSinceHighlightChange > 0.08f)
						{
							this.m_fTimeSinceHighlightChange = 0f;
							SGCompanionMenu.GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_DEFAULT, false);
						}
						this.m_nHighlightIndex = nHoverIndex;
					}
					if (!this.m_bSwitchPageInProgress)
					{
						int nSelectedEntry;
						// The active page gets input only when no switch is running;
						// nSelectedEntry is -1 when the page chose nothing.
						this.m_hPageArray[this.m_nActivePageID].OnPageUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY, out nSelectedEntry);
						// A selection on page 0 always opens the list page. A selection on page 1
						// opens that entry, and its parity picks the note page: entry 5 gives 5 %
						// 2 = 1, so page 3.
						if (nSelectedEntry != -1)
						{
							switch (this.m_nActivePageID)
							{
							case 0:
								this.m_nCurrentNoteEntryIndex = -1;
								this.m_nRequestedPageID = 1;
								break;
							case 1:
								this.m_nCurrentNoteEntryIndex = nSelectedEntry;
								this.m_nRequestedPageID = 2 + nSelectedEntry % 2;
								((SGJournalNotePage)this.m_hPageArray[this.m_nRequestedPageID]).SetNoteEntryData(this.m_hNoteEntryDataArray[this.m_nCurrentNoteEntryIndex]);
								// Only the list-to-note switch plays the page sound here. The page
								// 0 to list switch is silent.
								SGCompanionMenu.GameLogic.PlayGameAudio(SFX_COMPANION_SWITCHPAGE, false);
								break;
							}
							this.m_fSwitchPageTimer = 0f;
							this.m_bSwitchPageInProgress = true;
							this.m_hPageArray[this.m_nRequestedPageID].OnPageShow();
						}
					}
				}
			}
		}
	}

	public partial class SGJournalLogin : SGGameLogic.SGCompanionContentPage
	{
		/// <summary>
		/// Builds the login page under hParent: two input fields, a sign-in button, a cursor, two
		/// captions, a status icon with its text, and a hint. Every mesh starts with its renderer
		/// off, so nothing is visible before OnPageShow.
		/// </summary>
		public SGJournalLogin(int nID, SGGameUtils.SGGameObject hParent)
		{
			this.m_hParent = hParent;
			this.m_hButtonAlpha = new float[3];
			this.m_hButtonTextArray = new SGGameUI.SGTextRect[3];
			this.m_hButtonArray = new SGGameUtils.SGGameObject[3];
			for (int i = 0; i < 3; i++)
			{
				float fButtonX = 0f;
				// Rows sit 80 units apart going down from -80; the sign-in button is moved by
				// 24 and its label moved back, so the text stays on the unpadded
				// row.
				float fButtonY = -80f - (float)i * 80f;
				// The username and password fields are 280 wide, while the sign-in button is a 32
				// by 32 square.
				float fButtonWidth = (float)((i >= 2) ? 32 : 280);
				if (i == 2)
				{
					fButtonY += 24f;
				}
				// Position and scale are written to the transform, the transition data and the
				// initial values in one chain. Code that restores from vTransitionInitialPos or
				// vTransitionInitialScale therefore returns to this layout.
				this.m_hButtonArray[i] = SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
				this.m_hButtonArray[i].hGameObject.name = "btn" + i;
				this.m_hButtonArray[i].hTransform.parent = this.m_hParent.hTransform;
				this.m_hButtonArray[i].hGameObject.layer = 8;
				this.m_hButtonArray[i].hTransform.localPosition = (this.m_hButtonArray[i].hTransitionData.vPosition = (this.m_hButtonArray[i].vTransitionInitialPos = new Vector3(fButtonX, fButtonY, 0f)));
				this.m_hButtonArray[i].hTransform.localScale = (this.m_hButtonArray[i].hTransitionData.vScale = (this.m_hButtonArray[i].vTransitionInitialScale = new Vector3(fButtonWidth, 32f, 1f)));
				this.m_hButtonArray[i].hRenderer.enabled = false;
				// The two fields share one region of the UI texture, and the sign-in button uses
				// another.
				if (i < 2)
				{
					SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hButtonArray[i].hMesh, 0.015625f, 0.03125f, 0.046875f, 0.78125f);
				}
				else
				{
					SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hButtonArray[i].hMesh, 0.03125f, 0.03125f, 0.09375f, 0.9375f);
				}
				// The text rects are not parented. They are placed at the parent's current
				// position plus the button offset, so their coordinates are fixed here.
				float fTextX = this.m_hParent.hTransitionData.vPosition.x + fButtonX;
				float fTextY = this.m_hParent.hTransitionData.vPosition.y + fButtonY;
				this.m_hButtonTextArray[i] = new SGGameUI.SGTextRect();
				if (i < 2)
				{
					// Field text is size 16 and sits 5 units above the row center. It starts empty
					// and is filled from m_hLoginFieldValue in OnPageShow.
					this.m_hButtonTextArray[i].Init(fTextX, fTextY + 5f, -1, 0, 16, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
					this.m_hButtonTextArray[i].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
				}
				else
				{
					this.m_hButtonTextArray[i].Init(fTextX, fTextY - 24f, -1, 0, 12, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
					this.m_hButtonTextArray[i].SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_LOGIN_SIGNIN]);
					this.m_hButtonTextArray[i].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
				}
				this.m_hButtonTextArray[i].SetCustomRenderLayer(8);
				this.m_hButtonTextArray[i].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
			}
			this.m_hCursor = SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			this.m_hCursor.hGameObject.name = "logincursor";
			this.m_hCursor.hTransform.parent = this.m_hParent.hTransform;
			this.m_hCursor.hGameObject.layer = 8;
			this.m_hCursor.hTransform.localPosition = (this.m_hCursor.hTransitionData.vPosition = (this.m_hCursor.vTransitionInitialPos = new Vector3(0f, 0f, -0.1f)));
			this.m_hCursor.hTransform.localScale = (this.m_hCursor.hTransitionData.vScale = (this.m_hCursor.vTransitionInitialScale = new Vector3(8f, 14f, 1f)));
			this.m_hCursor.hRenderer.enabled = false;
			SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hCursor, 0.9f);
			SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hCursor.hMesh, 0.015625f, 0.015625f, 0.015625f, 0.015625f);
			// The two captions sit 30 units above their field rows. At j = 0 the caption is at
			// parent y - 50, above the username row at -80. At j = 1 it is at -130, above the
			// password row at -160.
			this.m_hLoginTextArray = new SGGameUI.SGTextRect[2];
			for (int j = 0; j < 2; j++)
			{
				float fCaptionX = this.m_hParent.hTransitionData.vPosition.x;
				float fCaptionY = this.m_hParent.hTransitionData.vPosition.y - 50f - (float)j * 80f;
				this.m_hLoginTextArray[j] = new SGGameUI.SGTextRect();
				this.m_hLoginTextArray[j].Init(fCaptionX, fCaptionY, -1, 0, 16, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
				// The password caption's text id is the username id plus j, so the two entries
				// must be consecutive in SGLocalization.
				this.m_hLoginTextArray[j].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_JOURNAL_LOGIN_USER) + j]);
				this.m_hLoginTextArray[j].SetCustomRenderLayer(8);
				this.m_hLoginTextArray[j].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
				this.m_hLoginTextArray[j].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
			}
			this.m_hLoginStatus = SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			this.m_hLoginStatus.hGameObject.name = "loginstatus";
			this.m_hLoginStatus.hTransform.parent = this.m_hParent.hTransform;
			this.m_hLoginStatus.hGameObject.layer = 8;
			// The status icon is 48 by 48, centered at y -130, and set 0.1 in front of the buttons
			// on z. The cursor uses the same z offset.
			this.m_hLoginStatus.hTransform.localPosition = (this.m_hLoginStatus.hTransitionData.vPosition = (this.m_hLoginStatus.vTransitionInitialPos = new Vector3(0f, -130f, -0.1f)));
			this.m_hLoginStatus.hTransform.localScale = (this.m_hLoginStatus.hTransitionData.vScale = (this.m_hLoginStatus.vTransitionInitialScale = new Vector3(48f, 48f, 1f)));
			this.m_hLoginStatus.hRenderer.enabled = false;
			SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hLoginStatus, 0.9f);
			SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hLoginStatus.hMesh, 0.046875f, 0.046875f, 0.09375f, 0.8125f);
			this.m_hLoginStatusText = new SGGameUI.SGTextRect();
			// The status text is placed at fixed coordinates (0, 20), not relative to the parent,
			// and starts empty.
			this.m_hLoginStatusText.Init(0f, 20f, -1, 0, 16, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
			this.m_hLoginStatusText.SetCustomRenderLayer(8);
			this.m_hLoginStatusText.SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			this.m_hLoginStatusText.SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
			this.m_hLoginSecretHint = SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
			this.m_hLoginSecretHint.hGameObject.name = "loginsecrethint";
			this.m_hLoginSecretHint.hTransform.parent = this.m_hParent.hTransform;
			this.m_hLoginSecretHint.hGameObject.layer = 8;
			// The hint is a tall 32 by 208 strip at (236, -330), in front of the buttons. It is
			// only shown when OnPageShow finds the box code visible.
			this.m_hLoginSecretHint.hTransform.localPosition = (this.m_hLoginSecretHint.hTransitionData.vPosition = (this.m_hLoginSecretHint.vTransitionInitialPos = new Vector3(236f, -330f, -0.1f)));
			this.m_hLoginSecretHint.hTransform.localScale = (this.m_hLoginSecretHint.hTransitionData.vScale = (this.m_hLoginSecretHint.vTransitionInitialScale = new Vector3(32f, 208f, 1f)));
			this.m_hLoginSecretHint.hRenderer.enabled = false;
			SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hLoginSecretHint.hMesh, 0.03125f, 0.203125f, 0.15625f, 0.65625f);
		}

		/// <summary>
		/// Hides every mesh and text rect that OnPageShow turns on, except the status text, which
		/// this method leaves as it is.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.m_hCursor.hRenderer.enabled = false;
			this.m_hLoginStatus.hRenderer.enabled = false;
			this.m_hLoginSecretHint.hRenderer.enabled = false;
			for (int i = 0; i < 3; i++)
			{
				this.m_hButtonTextArray[i].Hide();
				this.m_hButtonArray[i].hRenderer.enabled = false;
			}
			for (int j = 0; j < 2; j++)
			{
				this.m_hLoginTextArray[j].Hide();
			}
		}

		public bool IsLoggedIn()
		{
			return this.m_bLoggedIn;
		}

		/// <summary>
		/// Resets input, highlight, key-repeat and access-denied state. It turns on every element
		/// at alpha 0 so OnPageTransitionUpdate can fade it in. base.OnPageShow runs last, after
		/// the fields are ready.
		/// </summary>
		public override void OnPageShow()
		{
			this.m_nHighlightIndex = -1;
			this.m_fTimeSinceHighlightChange = 0f;
			this.m_nSelectedButtonIndex = -1;
			this.m_nCurrentKeyPressed = -1;
			this.m_fKeyPressDuration = 0f;
			this.m_bAccessDenied = false;
			this.m_fTimeSinceAccessDenied = 0f;
			this.m_hLoginStatus.hRenderer.enabled = true;
			SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hLoginStatus, 0f);
			// The hint appears only before login, and only while the episode handler reports the
			// box code as visible.
			if (!this.m_bLoggedIn && SGGameLogic.SGCompanionContentPage.GameLogic.EpisodeHandler.IsFutureBoxCodeVisible())
			{
				this.m_hLoginSecretHint.hRenderer.enabled = true;
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hLoginSecretHint, 0f);
			}
			this.m_hLoginStatusText.Show();
			this.m_hLoginStatusText.SetText(string.Empty);
			for (int i = 0; i < 3; i++)
			{
				// The stored alpha is 0.5 for the sign-in button and LOGINFIELD_BASE_ALPHA (0.25)
				// for the fields. The typed values are cleared each time the page is shown.
				this.m_hButtonAlpha[i] = 0.5f;
				this.m_hButtonTextArray[i].Show();
				this.m_hButtonTextArray[i].SetTextAlphaColor(0f);
				if (i < 2)
				{
					this.m_hButtonAlpha[i] = 0.25f;
					this.m_hLoginFieldValue[i] = string.Empty;
					this.m_hButtonTextArray[i].SetText(this.m_hLoginFieldValue[i]);
				}
				this.m_hButtonArray[i].hRenderer.enabled = true;
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[i], 0f);
			}
			for (int j = 0; j < 2; j++)
			{
				this.m_hLoginTextArray[j].Show();
				this.m_hLoginTextArray[j].SetTextAlphaColor(0f);
			}
			base.OnPageShow();
		}

		/// <summary>
		/// Before login, the field texts and captions follow fInterpolator directly. The sign-in
		/// text and all button meshes are scaled by their stored alpha: at 0.5 a field mesh reaches
		/// 0.125 and the sign-in button 0.25. After login, only the status text and icon fade.
		/// </summary>
		public override void OnPageTransitionUpdate(float fInterpolator)
		{
			base.OnPageTransitionUpdate(fInterpolator);
			if (!this.m_bLoggedIn)
			{
				for (int i = 0; i < 3; i++)
				{
					float fButtonAlpha = fInterpolator * this.m_hButtonAlpha[i];
					this.m_hButtonTextArray[i].SetTextAlphaColor((i < 2) ? fInterpolator : fButtonAlpha);
					SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[i], fButtonAlpha);
				}
				for (int j = 0; j < 2; j++)
				{
					this.m_hLoginTextArray[j].SetTextAlphaColor(fInterpolator);
				}
				if (SGGameLogic.SGCompanionContentPage.GameLogic.EpisodeHandler.IsFutureBoxCodeVisible())
				{
					SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hLoginSecretHint, fInterpolator);
				}
			}
			else
			{
				this.m_hLoginStatusText.SetTextAlphaColor(fInterpolator);
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hLoginStatus, fInterpolator);
			}
		}

		private const int LOGINTEXT_COUNT = 2;

		/// <summary>
		/// The two field text values and their caption rects use the same index order as
		/// BTN_USERNAME and BTN_PASSWORD. The sign-in button is index 2 in the button arrays.
		/// </summary>
		private const int LOGIN_INPUT_MAXLENGTH = 16;

		private const float LOGINFIELD_BASE_ALPHA = 0.25f;

		private const float LOGINFIELD_HIGHLIGHT_ALPHA = 0.15f;

		private const float LOGINTEXT_SELECTED_COLORVALUE = 0.9f;

		private const float KEYPRESS_THRESHOLD = 0.2f;

		private const float KEYPRESS_REPEATTIME = 0.1f;

		private const int BTN_USERNAME = 0;

		private const int BTN_PASSWORD = 1;

		private const int BTN_LOGIN = 2;

		private const int BTN_COUNT = 3;

		private float m_fTimeSinceHighlightChange;

		private float m_fKeyPressDuration;

		private bool m_bAccessDenied;

		private float m_fTimeSinceAccessDenied;

		private bool m_bLoggedIn;

		private float m_fTimeSinceLoggedIn;

		private SGGameUI.SGTextRect m_hLoginStatusText;

		private SGGameUtils.SGGameObject m_hLoginStatus;

		private float[] m_hButtonAlpha;

		/// <summary>
		/// -1 means no button is highlighted. The same sentinel is used for the selected button and
		/// the held key, and OnPageShow restores it.
		/// </summary>
		private int m_nHighlightIndex = -1;

		private int m_nSelectedButtonIndex = -1;

		private int m_nCurrentKeyPressed = -1;

		private int m_nLoginStatusTextIndex = -1;

		private float m_fCursorBlinkTimer;

		private SGGameUtils.SGGameObject m_hCursor;

		/// <summary>
		/// Holds the typed username and password, indexed like the first two buttons. OnPageShow
		/// empties both.
		/// </summary>
		private string[] m_hLoginFieldValue = new string[]
		{
			string.Empty,
			string.Empty
		};

		private SGGameUI.SGTextRect[] m_hLoginTextArray;

		private SGGameUI.SGTextRect[] m_hButtonTextArray;

		private SGGameUtils.SGGameObject[] m_hButtonArray;

		private SGGameUtils.SGGameObject m_hLoginSecretHint;
	}
}
