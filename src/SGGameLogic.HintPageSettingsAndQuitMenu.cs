/*
 * Runs three companion-screen UIs each frame: a hint page that reveals hints one at a time in
 * order, a settings menu that cycles display, quality and walking-speed options and applies them,
 * and a quit menu that offers quit or continue. Each keeps a per-button alpha array that hover
 * raises and idle time lowers, and pushes it to both the button meshes and their text labels. The
 * constructors build the buttons and text rects. OnMenuShow resets state and zeroes what is drawn,
 * OnMenuTransitionUpdate scales the stored alphas while showing or hiding, and OnMenuUpdate
 * handles hover, clicks and a debounced hover sound.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour {
	public partial class SGHintPage : SGCompanionContentPage {
		/// <summary>
		/// Walks the hints in order. A hint can be hovered or revealed only when it is the first or
		/// its predecessor is already revealed, so hints unlock one after another. A revealed hint
		/// then plays a 1.5 second animation: its button hides, the hint text appears and the next
		/// hint's button fades in.
		/// </summary>
		public override void OnPageUpdate(
			float fDeltaTime,
			bool bTouchInProgress,
			float fInputWorldPosX, float fInputWorldPosY,
			out int nUserData
		) {
			base.OnPageUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY, out nUserData);

			// Index of the hint hovered this frame, or -1; compared with m_nHighlightIndex at the
			// end to decide on the hover sound.
			int nAlphaMaskHighlightIndex = -1;

			for (int nIndex = 0; nIndex < m_nCurrentHintCount; ++nIndex) {
				// Button positions are local to the parent, so adding the parent position gives
				// the world point that the input position is tested against.
				float fIndexX = (
					m_hParent.hTransitionData.vPosition.x +
					m_hButtonArray[nIndex].hTransitionData.vPosition.x
				);
				float fIndexY = (
					m_hParent.hTransitionData.vPosition.y +
					m_hButtonArray[nIndex].hTransitionData.vPosition.y
				);

				if (!m_hHintRevealed[nIndex]) {
					if (
						nIndex == 0 ||
						m_hHintRevealed[nIndex - 1]
					) {
						// Hover needs the button to sit below COMPANION_BUTTON_THRESHOLD_Y and the
						// input to be within 32 units of its center.
						if (
							fIndexY < COMPANION_BUTTON_THRESHOLD_Y &&
							SGCompanionContentPage.GameLogic.IsPointsWithinRadius(
								fIndexX, fIndexY,
								fInputWorldPosX, fInputWorldPosY,
								32f
							)
						) {
							nAlphaMaskHighlightIndex = nIndex;
							// Hover raises alpha by one unit per second, capped at 0.9; e.g. from
							// 0.5 it reaches the cap after 0.4 seconds.
							m_hButtonAlpha[nIndex] += fDeltaTime;
							m_hButtonAlpha[nIndex] = Mathf.Min(
								m_hButtonAlpha[nIndex],
								0.9f
							);
							m_hButtonTextArray[nIndex].SetTextAlphaColor(m_hButtonAlpha[nIndex]);
							SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
								m_hButtonArray[nIndex],
								m_hButtonAlpha[nIndex]
							);

							// A touch while hovering reveals the hint, plays the reveal and push
							// sounds and reports GAME_EVENT_HINT_USED. The continue below skips
							// the reveal block this frame, so the animation starts on the next
							// frame.
							if (bTouchInProgress) {
								m_hHintRevealed[nIndex] = true;
								SGCompanionContentPage.GameLogic.PlayGameAudio(
									SFX_COMPANION_REVEAL_HINT,
									false
								);
								SGCompanionContentPage.GameLogic.PlayGameAudio(
									SFX_COMPANION_PUSH_BUTTON,
									false
								);
								SGCompanionContentPage.CoreLogic.GameSession.ReportGameEvent(
									SGCoreLogic.SGGameSession.GAME_EVENT_HINT_USED
								);
							}
							// Skips the rest of the loop for this hint, so the idle decay below
							// cannot undo the hover brightening in the same frame.
							continue;
						}
					}
				}
				if (m_hHintRevealed[nIndex]) {
					// The timer keeps growing past 1.5 seconds; the next hint reads it to know
					// when this hint's animation has finished.
					m_hTimeSinceHintReveal[nIndex] += fDeltaTime;
					if (m_hTimeSinceHintReveal[nIndex] < 1.5f) {
						float fTime = m_hTimeSinceHintReveal[nIndex];

						// For the first 0.25 seconds, the button and text fade from the alpha held
						// at reveal to zero over 0.2 seconds, then stay at zero; e.g. alpha 0.9 at
						// t = 0.1 gives (1 - 0.5) * 0.9 = 0.45.
						if (fTime < 0.25f) {
							float fFadeOutAlpha = (
								(1f - Mathf.Clamp01(fTime / 0.2f)) *
								m_hButtonAlpha[nIndex]
							);
							m_hButtonTextArray[nIndex].SetTextAlphaColor(fFadeOutAlpha);
							SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
								m_hButtonArray[nIndex],
								fFadeOutAlpha
							);
						} else {
							// Runs once, on the first frame past 0.25 seconds, because it disables
							// the very renderer it checks. It moves the label to the hint row and
							// replaces it with text m_nFirstHintTextID + nIndex.
							if (m_hButtonArray[nIndex].hRenderer.enabled) {
								// Hint rows are 100 units apart, starting 140 below the parent;
								// e.g. hint 2 lands at parent y - 340, and its text is drawn 6
								// units lower.
								float fTextY = (
									m_hParent.hTransitionData.vPosition.y -
										(140f) -
										(nIndex * 100f)
								);
								m_hButtonTextArray[nIndex].SetPositionY(fTextY - 6f);
								m_hButtonTextArray[nIndex].SetText(SGLocalization.TEXT[m_nFirstHintTextID + nIndex]);
								m_hButtonArray[nIndex].hRenderer.enabled = false;
							}

							// The hint text fades in over 0.75 seconds up to 0.9; e.g. t = 0.625
							// gives 0.5 * 0.9 = 0.45, and t = 1.0 reaches 0.9.
							m_hButtonAlpha[nIndex] = Mathf.Clamp01(
								(fTime - 0.25f) / 0.75f)
							*
							0.9f;
							m_hButtonTextArray[nIndex].SetTextAlphaColor(m_hButtonAlpha[nIndex]);

							// The last hint has no successor to fade in.
							if (nIndex < m_nCurrentHintCount - 1) {
								// From t = 0.7 the next hint's button and separator rise from 0.1
								// toward 0.5; e.g. t = 1.0 gives a factor of 0.4 and an alpha of
								// 0.26. By the time updates stop at t = 1.5 the factor has reached
								// 1, so the alpha is 0.5.
								float fFadeOutDelayNormalized = (
									Mathf.Clamp01(
										(fTime - 0.7f) /
										0.75f
									)
								);

								m_hButtonAlpha[nIndex + 1] = Mathf.Lerp(
									0.1f,
									0.5f,
									fFadeOutDelayNormalized
								);
								m_hButtonTextArray[nIndex + 1].SetTextAlphaColor(
									m_hButtonAlpha[nIndex + 1]
								);
								SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
									m_hButtonArray[nIndex + 1],
									m_hButtonAlpha[nIndex + 1]
								);
								SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
									m_hSeparatorArray[nIndex + 1],
									m_hButtonAlpha[nIndex + 1]
								);
							}
						}
					}
				} else if (
					nIndex == 0 ||
					(
						m_hHintRevealed[nIndex - 1] &&
						(m_hTimeSinceHintReveal[nIndex - 1] > 1.5f)
					)
				) {
					// Idle hints that are unlocked decay at 2 alpha units per second down to a
					// floor. Unlocked means the first hint, or one whose predecessor finished its
					// 1.5 second animation. Hints still waiting are left to their predecessor's
					// reveal animation.
					m_hButtonAlpha[nIndex] -= fDeltaTime * 2f;
					m_hButtonAlpha[nIndex] = Mathf.Max(
						m_hButtonAlpha[nIndex],
						(nIndex != 0 && !m_hHintRevealed[nIndex - 1])
						? 0.1f
						: 0.5f
					);
					m_hButtonTextArray[nIndex].SetTextAlphaColor(m_hButtonAlpha[nIndex]);
					SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
						m_hButtonArray[nIndex],
						m_hButtonAlpha[nIndex]
					);
				}
			}

			// Hover sound debounce: the sound plays only when the highlight moves onto a hint and
			// more than 0.08 seconds have passed since the last sound. The timer resets only when
			// the sound plays, and the highlight index updates either way, so moving off a hint is
			// silent.
			m_fTimeSinceHighlightChange += fDeltaTime;
			if (m_nHighlightIndex != nAlphaMaskHighlightIndex) {
				if (
					nAlphaMaskHighlightIndex != -1 &&
					m_fTimeSinceHighlightChange > 0.08f
				) {
					m_fTimeSinceHighlightChange = 0f;
					SGCompanionContentPage.GameLogic.PlayGameAudio(
						SFX_COMPANION_MOUSEOVER_DEFAULT,
						false
					);
				}
				m_nHighlightIndex = nAlphaMaskHighlightIndex;
			}
		}
	}

	/// <summary>
	/// Settings screen with four option rows, each with a prev and a next arrow, plus an apply
	/// button. Arrow clicks change the pending indices; apply writes them out and makes them the
	/// new baseline.
	/// </summary>
	public class SGSettingsMenu : SGCompanionMenu {
		/// <summary>
		/// Four option value labels plus the apply label; the value label for a row is its arrow
		/// index divided by 2.
		/// </summary>
		private const int BUTTONTEXT_COUNT = 5;
		/// <summary>
		/// Row captions, read as consecutive localization entries starting at
		/// SGT_SETTINGS_RESOLUTION, one per row.
		/// </summary>
		private const int SETTINGTEXT_COUNT = 4;

		/// <summary>
		/// Arrows come in prev/next pairs per row, so even indices are prev and odd indices are
		/// next; apply comes last.
		/// </summary>
		private const int BTN_RESOLUTION_PREV = 0;
		private const int BTN_RESOLUTION_NEXT = 1;
		private const int BTN_DISPLAYMODE_PREV = 2;
		private const int BTN_DISPLAYMODE_NEXT = 3;
		private const int BTN_QUALITYSETTINGS_PREV = 4;
		private const int BTN_QUALITYSETTINGS_NEXT = 5;
		private const int BTN_WALKINGSPEED_PREV = 6;
		private const int BTN_WALKINGSPEED_NEXT = 7;
		private const int BTN_APPLY_CHANGES = 8;
		private const int BTN_COUNT = 9;

		/// <summary>
		/// Pending choices, edited by the arrows.
		/// </summary>
		private int m_nResolutionIndex;
		private int m_nDisplayModeIndex;
		private int m_nWalkingSpeedIndex;
		private int m_nQualitySettingIndex;
		/// <summary>
		/// Baseline captured in OnMenuShow and after apply. Apply is available only while some
		/// pending index differs from these.
		/// </summary>
		private int m_nCurrentResolutionIndex;
		private int m_nCurrentDisplayModeIndex;
		private int m_nCurrentWalkingSpeedIndex;
		private int m_nCurrentQualitySettingIndex;
		private float m_fTimeSinceHighlightChange;
		/// <summary>
		/// -1 means no button is hovered.
		/// </summary>
		private int m_nHighlightIndex = -1;
		/// <summary>
		/// Per-button alpha driven by hover and decay; OnMenuTransitionUpdate multiplies it by the
		/// transition factor.
		/// </summary>
		private float[] m_hButtonAlpha;
		/// <summary>
		/// Filled on first show from DeviceSpecific and indexed by m_nResolutionIndex.
		/// </summary>
		private string[] m_hResolutionDescArray;
		private SGGameUI.SGTextRect[] m_hButtonTextArray;
		private SGGameUI.SGTextRect[] m_hSettingTextArray;
		private SGGameUtils.SGGameObject[] m_hButtonArray;

		public SGSettingsMenu() : base() {}
		public SGSettingsMenu(int nID) : base(nID) {
			m_hMenuTitle.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_SETTINGS]);

			m_hButtonAlpha = new float[BTN_COUNT];

			m_hButtonArray = new SGGameUtils.SGGameObject[BTN_COUNT];
			for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
				float fIndexX = 0f;
				// Two buttons per row, rows 80 units apart: rows 0 to 3 sit at y -32, -112, -192
				// and -272, with arrows at x -96 and 96 and scale 24. Apply (index 8) would fall
				// at -352 but is moved up 12 to -340, at x 0 and scale 32.
				float fIndexY = -32 - ((nIndex / 2) * 80f);
				float fScale = 32f;
				if (nIndex < BTN_APPLY_CHANGES) {
					fIndexX = (nIndex % 2 == 0 ? -96f : 96f);
					fScale = 24f;
				} else {
					fIndexY += 12f;
				}

				m_hButtonArray[nIndex] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
					SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI
				);
				m_hButtonArray[nIndex].hGameObject.name = "btn" + nIndex;
				m_hButtonArray[nIndex].hTransform.parent = m_hParent.hTransform;
				m_hButtonArray[nIndex].hGameObject.layer = 8;
				m_hButtonArray[nIndex].hTransform.localPosition = m_hButtonArray[nIndex].hTransitionData.vPosition = m_hButtonArray[nIndex].vTransitionInitialPos = (
					new Vector3(fIndexX, fIndexY, 0.0f)
				);
				m_hButtonArray[nIndex].hTransform.localScale = m_hButtonArray[nIndex].hTransitionData.vScale = m_hButtonArray[nIndex].vTransitionInitialScale = (
					new Vector3(fScale, fScale, 1.0f)
				);
				// Buttons stay hidden until OnMenuShow enables them.
				m_hButtonArray[nIndex].hRenderer.enabled = false;

				float fPolyStartX = 0f;
				float fPolyEndX = 0f;
				float fPolyUVWidth = 0.03125f;
				// NEXT arrows differ from PREV arrows only by a negated first argument and a start
				// offset of 0.0625 instead of 0.03125; apply uses its own start offset.
				switch (nIndex) {
					case BTN_RESOLUTION_NEXT:
					case BTN_DISPLAYMODE_NEXT:
					case BTN_QUALITYSETTINGS_NEXT:
					case BTN_WALKINGSPEED_NEXT:
						fPolyUVWidth = -0.03125f;
						fPolyStartX = 0.0625f;
						fPolyEndX = 0.9375f;
						break;
					case BTN_RESOLUTION_PREV:
					case BTN_DISPLAYMODE_PREV:
					case BTN_QUALITYSETTINGS_PREV:
					case BTN_WALKINGSPEED_PREV:
						fPolyStartX = 0.03125f;
						fPolyEndX = 0.9375f;
						break;
					case BTN_APPLY_CHANGES:
						fPolyStartX = 0.09375f;
						fPolyEndX = 0.9375f;
						break;
				}
				SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(
					m_hButtonArray[nIndex].hMesh,
					fPolyUVWidth,
					0.03125f,
					fPolyStartX,
					fPolyEndX
				);
			}

			m_hButtonTextArray = new SGGameUI.SGTextRect[BUTTONTEXT_COUNT];
			for (int nIndex = 0; nIndex < BUTTONTEXT_COUNT; ++nIndex) {
				float fTextX = m_hParent.hTransitionData.vPosition.x;
				// Value labels start 40 units below the parent and step 80 units per row, centered
				// between the row's two arrows; row 0 is nudged 8 lower. The apply label is drawn
				// 16 lower at size 12, ending at parent y - 376.
				float fTextY = (
					m_hParent.hTransitionData.vPosition.y -
						40f +
						(nIndex * -80f)
				);

				m_hButtonTextArray[nIndex] = new SGGameUI.SGTextRect();
				if (nIndex == BUTTONTEXT_COUNT - 1) {
					m_hButtonTextArray[nIndex].Init(
						fTextX,
						fTextY - 16f,
						-1,
						0,
						12,
						TextAnchor.MiddleCenter,
						TextAlignment.Center,
						Color.white
					);
					m_hButtonTextArray[nIndex].SetText(SGLocalization.TEXT[SGLocalization.SGT_SETTINGS_APPLY_CHANGES]);
				} else {
					if (nIndex == BTN_RESOLUTION_PREV) {
						fTextY -= 8f;
					}
					m_hButtonTextArray[nIndex].Init(
						fTextX,
						fTextY,
						-1,
						0,
						16,
						TextAnchor.MiddleCenter,
						TextAlignment.Center,
						Color.white
					);
				}
				m_hButtonTextArray[nIndex].SetCustomRenderLayer(8);
				m_hButtonTextArray[nIndex].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
				m_hButtonTextArray[nIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
			}

			m_hSettingTextArray = new SGGameUI.SGTextRect[SETTINGTEXT_COUNT];

			float fSettingTextX = m_hParent.hTransitionData.vPosition.x;
			// Captions start 16 below the parent and step 80 units per row, so each sits above its
			// row's value label.
			float fSettingTextY = m_hParent.hTransitionData.vPosition.y - 16f;
			for (int nIndex = 0; nIndex < SETTINGTEXT_COUNT; ++nIndex) {
				m_hSettingTextArray[nIndex] = new SGGameUI.SGTextRect();
				m_hSettingTextArray[nIndex].Init(
					fSettingTextX,
					fSettingTextY,
					-1,
					0,
					16,
					TextAnchor.MiddleCenter,
					TextAlignment.Center,
					Color.white
				);
				m_hSettingTextArray[nIndex].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_SETTINGS_RESOLUTION) + nIndex]);
				fSettingTextY -= 80f;

				m_hSettingTextArray[nIndex].SetCustomRenderLayer(8);
				m_hSettingTextArray[nIndex].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
				m_hSettingTextArray[nIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
			}
		}

		/// <summary>
		/// Hides every label and disables every button renderer; OnMenuShow turns them back on.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			for (int nIndex = 0; nIndex < BUTTONTEXT_COUNT; ++nIndex) {
				m_hButtonTextArray[nIndex].Hide();
			}
			for (int nIndex = 0; nIndex < SETTINGTEXT_COUNT; ++nIndex) {
				m_hSettingTextArray[nIndex].Hide();
			}
			for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
				m_hButtonArray[nIndex].hRenderer.enabled = false;
			}
		}

		public override void OnMenuShow()
		{
			base.OnMenuShow();

			// Clears the hover state so the first hover after opening can play the sound.
			m_nHighlightIndex = -1;
			m_fTimeSinceHighlightChange = 0f;

			// Resolution descriptions are built once and kept for later shows.
			if (m_hResolutionDescArray == null) {
				m_hResolutionDescArray = new string[SGCompanionMenu.DeviceSpecific.VALIDRESOLUTIONCOUNT];
				SGCompanionMenu.DeviceSpecific.GetValidResolutions(ref m_hResolutionDescArray);
			}

			// Pending and baseline start equal, so apply starts unavailable. PlayerPrefs.GetInt
			// returns 0 for a missing key, so a first run shows resolution 0 and the windowed
			// label.
			m_nResolutionIndex = m_nCurrentResolutionIndex = PlayerPrefs.GetInt("SGRESOLUTION");
			m_nDisplayModeIndex = m_nCurrentDisplayModeIndex = PlayerPrefs.GetInt("SGFULLSCREEN");
			m_nWalkingSpeedIndex = m_nCurrentWalkingSpeedIndex = SGCompanionMenu.GameLogic.CoreLogic.GameProfile.GetParam(
				SGCoreLogic.SGGameProfile.PARAM_SETTINGS_WALK
			);
			m_nQualitySettingIndex = m_nCurrentQualitySettingIndex = SGCompanionMenu.GameLogic.CoreLogic.GameProfile.GetParam(
				SGCoreLogic.SGGameProfile.PARAM_SETTINGS_QUALITY
			);

			// Must come after the index loads, because the labels are built from them and from
			// m_hResolutionDescArray.
			UpdateSettingOptionTexts();

			for (int nIndex = 0; nIndex < BUTTONTEXT_COUNT; ++nIndex) {
				m_hButtonTextArray[nIndex].Show();
				m_hButtonTextArray[nIndex].SetTextAlphaColor(0f);
			}
			for (int nIndex = 0; nIndex < SETTINGTEXT_COUNT; ++nIndex) {
				m_hSettingTextArray[nIndex].Show();
				m_hSettingTextArray[nIndex].SetTextAlphaColor(0f);
			}
			// Meshes start invisible. The stored alphas (0.25 for apply, 0.5 for arrows) are the
			// resting levels that the transition scales in.
			for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
				m_hButtonArray[nIndex].hRenderer.enabled = true;
				m_hButtonAlpha[nIndex] = (nIndex == BTN_APPLY_CHANGES ?
					0.25f :
					0.5f
				);
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
					m_hButtonArray[nIndex],
					0f
				);
			}
		}

		/// <summary>
		/// Writes the four value labels from the pending indices. Quality and walking speed each
		/// read consecutive localization entries from their option 01 ID, so each index must stay
		/// between 0 and 2.
		/// </summary>
		private void UpdateSettingOptionTexts()
		{
			m_hButtonTextArray[0].SetText(m_hResolutionDescArray[m_nResolutionIndex]);
			if (m_nDisplayModeIndex == 0) {
				m_hButtonTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.SGT_SETTINGS_WINDOWED]);
			} else {
				m_hButtonTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.SGT_SETTINGS_FULLSCREEN]);
			}
			m_hButtonTextArray[2].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_SETTINGS_QUALITYSETTINGS_OPTION_01) + m_nQualitySettingIndex]);
			m_hButtonTextArray[3].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_SETTINGS_WALKINGSPEED_OPTION_01) + m_nWalkingSpeedIndex]);
		}

		public override void OnMenuTransitionUpdate(
			bool bShow,
			float fInterpolator
		) {
			base.OnMenuTransitionUpdate(bShow, fInterpolator);

			// While showing, texts follow the interpolator. While hiding, they stay at zero up to
			// 0.75 and ramp to full between 0.75 and 1; e.g. 0.875 gives 0.5.
			float fTextInterpolator = (bShow
				? fInterpolator
				: Mathf.Clamp01((fInterpolator - 0.75f) / 0.25f)
			);

			for (int nIndex = 0; nIndex < SETTINGTEXT_COUNT; ++nIndex) {
				m_hSettingTextArray[nIndex].SetTextAlphaColor(fTextInterpolator);
			}
			// Each value label takes the brighter of its row's two arrows; e.g. arrows at 0.5 and
			// 0.9 give 0.9. BTN_APPLY_CHANGES / 2 equals the four rows.
			for (int nIndex = 0; nIndex < (BTN_APPLY_CHANGES / 2); ++nIndex) {
				float fButtonAlpha = Mathf.Max(
					m_hButtonAlpha[2 * nIndex],
					m_hButtonAlpha[2 * nIndex + 1]
				);
				m_hButtonTextArray[nIndex].SetTextAlphaColor(fTextInterpolator * fButtonAlpha);
			}
			m_hButtonTextArray[BUTTONTEXT_COUNT - 1].SetTextAlphaColor(fTextInterpolator * m_hButtonAlpha[BTN_APPLY_CHANGES]);

			for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
					m_hButtonArray[nIndex],
					fTextInterpolator * m_hButtonAlpha[nIndex]
				);
			}
		}

		/// <summary>
		/// Ignores all input once a close has been requested. Otherwise it tests each button
		/// against the input within 16 units, applies the pressed button's change, and refreshes
		/// labels and alphas.
		/// </summary>
		public override void OnMenuUpdate(
			float fDeltaTime,
			bool bTouchInProgress,
			float fInputWorldPosX,
			float fInputWorldPosY
		) {
			base.OnMenuUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY);

			if (!IsMenuCloseRequested()) {
				int nAlphaMaskHighlightIndex = -1;

				// Apply can be hovered or pressed only while this is true; otherwise it decays to
				// a 0.25 floor instead of 0.5.
				bool bHasSettingChanges = (
					m_nResolutionIndex  	  != m_nCurrentResolutionIndex  	||
					m_nDisplayModeIndex       != m_nCurrentDisplayModeIndex     ||
					m_nWalkingSpeedIndex      != m_nCurrentWalkingSpeedIndex 	||
					m_nQualitySettingIndex    != m_nCurrentQualitySettingIndex
				);

				for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
					float fIndexX = (
						m_hParent.hTransitionData.vPosition.x +
						m_hButtonArray[nIndex].hTransitionData.vPosition.x
					);
					float fIndexY = (
						m_hParent.hTransitionData.vPosition.y +
						m_hButtonArray[nIndex].hTransitionData.vPosition.y
					);

					bool bAvailable = (nIndex == BTN_APPLY_CHANGES ? bHasSettingChanges : true);
					if (bAvailable && SGCompanionMenu.GameLogic.IsPointsWithinRadius(
						fIndexX, fIndexY,
						fInputWorldPosX, fInputWorldPosY,
						16f
					)) {
						nAlphaMaskHighlightIndex = nIndex;
						m_hButtonAlpha[nIndex] += fDeltaTime;
						m_hButtonAlpha[nIndex] = Mathf.Min(
							m_hButtonAlpha[nIndex],
							0.9f
						);
						SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
							m_hButtonArray[nIndex],
							m_hButtonAlpha[nIndex]
						);

						if (bTouchInProgress) {
							switch (nIndex) {
								// NOTE: switch resolution index
								case BTN_RESOLUTION_PREV:
									// Adding count - 1 before the modulo steps back without going
									// negative; e.g. with 5 resolutions, index 0 becomes 4.
									m_nResolutionIndex = (
										m_nResolutionIndex +
										SGCompanionMenu.DeviceSpecific.VALIDRESOLUTIONCOUNT - 1
									) % SGCompanionMenu.DeviceSpecific.VALIDRESOLUTIONCOUNT;
									break;
								case BTN_RESOLUTION_NEXT:
									m_nResolutionIndex = (
										m_nResolutionIndex + 1
									) % SGCompanionMenu.DeviceSpecific.VALIDRESOLUTIONCOUNT;
									break;
								// NOTE: switch display mode index
								case BTN_DISPLAYMODE_PREV:
								// There are only two display modes, so either arrow toggles
								// between 0 and 1.
								case BTN_DISPLAYMODE_NEXT:
									m_nDisplayModeIndex = (
										m_nDisplayModeIndex + 1
									) % 2;
									break;
								// NOTE: switch qualitysetting index
								case BTN_QUALITYSETTINGS_PREV:
									m_nQualitySettingIndex = (
										m_nQualitySettingIndex + 2 // NOTE: -1 -> +2 = +1, need to do this to keep in mode (works since array in index is a multiple of 3 | 3 - 1 = 2)
									) % 3;
									break;
								case BTN_QUALITYSETTINGS_NEXT:
									m_nQualitySettingIndex = (
										m_nQualitySettingIndex + 1
									) % 3;
									break;
								// NOTE: switch walkingspeed index
								case BTN_WALKINGSPEED_PREV:
									m_nWalkingSpeedIndex = (
										m_nWalkingSpeedIndex + 2 // NOTE: -1 -> +2 = +1, need to do this to keep in mode (works since array in index is a multiple of 3 | 3 - 1 = 2)
									) % 3;
									break;
								case BTN_WALKINGSPEED_NEXT:
									m_nWalkingSpeedIndex = (
										m_nWalkingSpeedIndex + 1
									) % 3;
									break;
								// NOTE: applying the changes
								case BTN_APPLY_CHANGES:
									{
										// Display changes are checked against the stored
										// PlayerPrefs values and written back only when they
										// differ.
										bool bHasDisplayChanges = (
											m_nResolutionIndex != PlayerPrefs.GetInt("SGRESOLUTION") ||
											m_nDisplayModeIndex != PlayerPrefs.GetInt("SGFULLSCREEN")
										);
										bool bHasQualityChanges = m_nQualitySettingIndex != m_nCurrentQualitySettingIndex;

										if (bHasDisplayChanges) {
											PlayerPrefs.SetInt("SGRESOLUTION", m_nResolutionIndex);
											PlayerPrefs.SetInt("SGFULLSCREEN", m_nDisplayModeIndex);
										}

										// Walking speed and quality are saved to the profile on
										// every apply. Only display or quality changes set the
										// flag passed to ApplySettingChanges.
										SGCompanionMenu.GameLogic.CoreLogic.GameProfile.SetParam(
											SGCoreLogic.SGGameProfile.PARAM_SETTINGS_WALK,
											m_nWalkingSpeedIndex
										);
										SGCompanionMenu.GameLogic.CoreLogic.GameProfile.SetParam(
											SGCoreLogic.SGGameProfile.PARAM_SETTINGS_QUALITY,
											m_nQualitySettingIndex
										);
										SGCompanionMenu.GameLogic.CoreLogic.GameProfile.Save();

										SGCompanionMenu.GameLogic.ApplySettingChanges(
											bHasDisplayChanges || bHasQualityChanges
										);

										// The pending values become the baseline, which makes
										// bHasSettingChanges false and leaves apply unavailable.
										m_nCurrentResolutionIndex = m_nResolutionIndex;
										m_nCurrentDisplayModeIndex = m_nDisplayModeIndex;
										m_nCurrentWalkingSpeedIndex = m_nWalkingSpeedIndex;
										m_nCurrentQualitySettingIndex = m_nQualitySettingIndex;

										// The menu closes at once when walking speed was the only
										// change; with display or quality changes it stays open.
										if (!bHasDisplayChanges && !bHasQualityChanges) {
											RequestMenuClose();
										}
									}
									break;
							}

							// Refreshes the labels and plays the push sound for any pressed
							// button, apply included.
							UpdateSettingOptionTexts();

							SGCompanionMenu.GameLogic.PlayGameAudio(
								SFX_COMPANION_PUSH_BUTTON,
								false
							);
						}
					} else {
						// A button that is not hovered, or is unavailable, decays at 2 units per
						// second to 0.5, or to 0.25 for an unavailable apply.
						m_hButtonAlpha[nIndex] -= fDeltaTime * 2f;
						m_hButtonAlpha[nIndex] = Mathf.Max(
							m_hButtonAlpha[nIndex],
							(bAvailable
							? 0.5f
							: 0.25f
							)
						);
						SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
							m_hButtonArray[nIndex],
							m_hButtonAlpha[nIndex]
						);
					}
				}

				// Labels copy the button alphas directly here; the transition factor is applied
				// only in OnMenuTransitionUpdate.
				for (int nIndex = 0; nIndex < (BTN_APPLY_CHANGES / 2); ++nIndex) {
					float fButtonAlpha = Mathf.Max(
						m_hButtonAlpha[2 * nIndex],
						m_hButtonAlpha[2 * nIndex + 1]
					);
					m_hButtonTextArray[nIndex].SetTextAlphaColor(fButtonAlpha);
				}
				m_hButtonTextArray[BUTTONTEXT_COUNT - 1].SetTextAlphaColor(
					m_hButtonAlpha[BTN_APPLY_CHANGES]
				);

				// Same debounced hover sound as the hint page: it plays only when the highlight
				// moves onto a button and more than 0.08 seconds have passed since the last sound.
				m_fTimeSinceHighlightChange += fDeltaTime;
				if (m_nHighlightIndex != nAlphaMaskHighlightIndex) {
					if (
						nAlphaMaskHighlightIndex != -1 &&
						m_fTimeSinceHighlightChange > 0.08f
					) {
						m_fTimeSinceHighlightChange = 0f;
						SGCompanionMenu.GameLogic.PlayGameAudio(
							SFX_COMPANION_MOUSEOVER_DEFAULT,
							false
						);
					}
					m_nHighlightIndex = nAlphaMaskHighlightIndex;
				}
			}
		}
	}

	/// <summary>
	/// Two-button confirm menu: quit saves progress and exits the application, continue closes the
	/// menu.
	/// </summary>
	public class SGQuitMenu : SGCompanionMenu {
		private const int QUITTEXT_COUNT = 1;

		private const int BTN_QUIT = 0;
		private const int BTN_CONTINUE = 1;
		private const int BTN_COUNT = 2;

		private float[] m_hButtonAlpha;
		private float m_fTimeSinceHighlightChange;
		private int m_nHighlightIndex = -1;
		private SGGameUI.SGTextRect[] m_hQuitTextArray;
		private SGGameUI.SGTextRect[] m_hButtonTextArray;
		private SGGameUtils.SGGameObject[] m_hButtonArray;

		public SGQuitMenu() : base() {}
		public SGQuitMenu(int nID) : base(nID) {
			m_hMenuTitle.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_QUITGAME]);

			m_hButtonAlpha = new float[BTN_COUNT];

			m_hButtonTextArray = new SGGameUI.SGTextRect[BTN_COUNT];

			m_hButtonArray = new SGGameUtils.SGGameObject[BTN_COUNT];
			for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
				float fIndexX = 0f;

				// The quit button sits at y -140 and continue at -240; each label is drawn 32
				// units below its button.
				float fIndexY = (-140f - (nIndex * 100f));

				m_hButtonArray[nIndex] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
					SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI
				);
				m_hButtonArray[nIndex].hGameObject.name = "btn" + nIndex;
				m_hButtonArray[nIndex].hTransform.parent = m_hParent.hTransform;
				m_hButtonArray[nIndex].hGameObject.layer = 8;
				m_hButtonArray[nIndex].hTransform.localPosition = m_hButtonArray[nIndex].hTransitionData.vPosition = m_hButtonArray[nIndex].vTransitionInitialPos = (
					new Vector3(fIndexX, fIndexY, 0.0f)
				);

				float fScale = 32f;
				m_hButtonArray[nIndex].hTransform.localScale = m_hButtonArray[nIndex].hTransitionData.vScale = m_hButtonArray[nIndex].vTransitionInitialScale = new Vector3(
					fScale, fScale, 1.0f
				);
				m_hButtonArray[nIndex].hRenderer.enabled = false;
				SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(
					m_hButtonArray[nIndex].hMesh,
					0.03125f, 0.03125f,
					0.09375f, 0.9375f
				);

				float fTextX = m_hParent.hTransitionData.vPosition.x + fIndexX;
				float fTextY = m_hParent.hTransitionData.vPosition.y + fIndexY;

				m_hButtonTextArray[nIndex] = new SGGameUI.SGTextRect();
				m_hButtonTextArray[nIndex].Init(
					fTextX,
					fTextY - 32f,
					-1,
					0,
					12,
					TextAnchor.MiddleCenter,
					TextAlignment.Center,
					Color.white
				);
				// Labels are consecutive localization entries from SGT_QUITGAME_02, so quit uses
				// the first and continue the second, matching BTN_QUIT = 0 and BTN_CONTINUE = 1.
				m_hButtonTextArray[nIndex].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_QUITGAME_02) + nIndex]);
				m_hButtonTextArray[nIndex].SetCustomRenderLayer(8);
				m_hButtonTextArray[nIndex].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			}

			{
				float fTextX = m_hParent.hTransitionData.vPosition.x;
				// The prompt sits 60 units below the parent, above both buttons.
				float fTextY = m_hParent.hTransitionData.vPosition.y - 60f;

				m_hQuitTextArray = new SGGameUI.SGTextRect[QUITTEXT_COUNT];
				m_hQuitTextArray[0] = new SGGameUI.SGTextRect();
				m_hQuitTextArray[0].Init(
					fTextX,
					fTextY,
					-1,
					0,
					16,
					TextAnchor.MiddleCenter,
					TextAlignment.Center,
					Color.white
				);
				m_hQuitTextArray[0].SetText(SGLocalization.TEXT[SGLocalization.SGT_QUITGAME_01]);
			}

			for (int nIndex = 0; nIndex < QUITTEXT_COUNT; ++nIndex) {
				m_hQuitTextArray[nIndex].SetCustomRenderLayer(8);
				m_hQuitTextArray[nIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
				m_hQuitTextArray[nIndex].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			}
		}

		public override void Reset()
		{
			base.Reset();

			for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
				m_hButtonTextArray[nIndex].Hide();
				m_hButtonArray[nIndex].hRenderer.enabled = false;
			}
			for (int nIndex = 0; nIndex < QUITTEXT_COUNT; ++nIndex) {
				m_hQuitTextArray[nIndex].Hide();
			}
		}

		public override void OnMenuShow()
		{
			base.OnMenuShow();

			m_nHighlightIndex = -1;
			m_fTimeSinceHighlightChange = 0f;
			for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
				// The resting alpha of 0.5 is stored while text and mesh start at zero, so the
				// show transition scales them in.
				m_hButtonAlpha[nIndex] = 0.5f;
				m_hButtonTextArray[nIndex].Show();
				m_hButtonTextArray[nIndex].SetTextAlphaColor(0f);
				m_hButtonArray[nIndex].hRenderer.enabled = true;
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
					m_hButtonArray[nIndex],
					0f
				);
			}
			for (int nIndex = 0; nIndex < QUITTEXT_COUNT; ++nIndex) {
				m_hQuitTextArray[nIndex].Show();
				m_hQuitTextArray[nIndex].SetTextAlphaColor(0f);
			}
		}

		public override void OnMenuTransitionUpdate(
			bool bShow,
			float fInterpolator
		) {
			base.OnMenuTransitionUpdate(bShow, fInterpolator);

			// Same text timing as the settings menu; here each button's mesh and label share one
			// faded alpha.
			float fTextInterpolator = (bShow
				? fInterpolator
				: Mathf.Clamp01((fInterpolator - 0.75f) / 0.25f)
			);

			for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
				float fButtonAlpha = fTextInterpolator * m_hButtonAlpha[nIndex];
				m_hButtonTextArray[nIndex].SetTextAlphaColor(fButtonAlpha);
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
					m_hButtonArray[nIndex],
					fButtonAlpha
				);
			}
			for (int nIndex = 0; nIndex < QUITTEXT_COUNT; ++nIndex) {
				m_hQuitTextArray[nIndex].SetTextAlphaColor(fTextInterpolator);
			}
		}

		public override void OnMenuUpdate(
			float fDeltaTime,
			bool bTouchInProgress,
			float fInputWorldPosX,
			float fInputWorldPosY
		) {
			base.OnMenuUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY);

			if (!IsMenuCloseRequested()) {
				int nAlphaMaskHighlightIndex = -1;
				for (int nIndex = 0; nIndex < BTN_COUNT; ++nIndex) {
					float fIndexX = (
						m_hParent.hTransitionData.vPosition.x +
						m_hButtonArray[nIndex].hTransitionData.vPosition.x
					);
					float fIndexY = (
						m_hParent.hTransitionData.vPosition.y +
						m_hButtonArray[nIndex].hTransitionData.vPosition.y
					);

					// 16-unit hit radius around the button center.
					if (SGCompanionMenu.GameLogic.IsPointsWithinRadius(
						fIndexX, fIndexY,
						fInputWorldPosX, fInputWorldPosY,
						16f
					)) {
						nAlphaMaskHighlightIndex = nIndex;
						m_hButtonAlpha[nIndex] += fDeltaTime;
						m_hButtonAlpha[nIndex] = Mathf.Min(
							m_hButtonAlpha[nIndex],
							0.9f
						);
						m_hButtonTextArray[nIndex].SetTextAlphaColor(m_hButtonAlpha[nIndex]);
						SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
							m_hButtonArray[nIndex],
							m_hButtonAlpha[nIndex]
						);

						// Continue requests a close; quit calls SaveProgress(true) and then
						// Application.Quit. The push sound call runs after either choice.
						if (bTouchInProgress) {
							switch (nIndex) {
								case BTN_CONTINUE:
									RequestMenuClose();
									break;
								case BTN_QUIT:
									SGCompanionMenu.GameLogic.SaveProgress(true);
									Application.Quit();
									break;
							}

							SGCompanionMenu.GameLogic.PlayGameAudio(
								SFX_COMPANION_PUSH_BUTTON,
								false
							);
						}
					} else {
						// Idle buttons decay at 2 units per second to 0.5; e.g. from 0.9 they are
						// back at 0.5 after 0.2 seconds.
						m_hButtonAlpha[nIndex] -= fDeltaTime * 2f;
						m_hButtonAlpha[nIndex] = Mathf.Max(
							m_hButtonAlpha[nIndex],
							0.5f
						);
						m_hButtonTextArray[nIndex].SetTextAlphaColor(m_hButtonAlpha[nIndex]);
						SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(
							m_hButtonArray[nIndex],
							m_hButtonAlpha[nIndex]
						);
					}
				}

				// Plays the hover sound under the same 0.08 second debounce as the other menus.
				m_fTimeSinceHighlightChange += fDeltaTime;
				if (m_nHighlightIndex != nAlphaMaskHighlightIndex) {
					if (
						nAlphaMaskHighlightIndex != -1 &&
						m_fTimeSinceHighlightChange > 0.08f
					) {
						m_fTimeSinceHighlightChange = 0f;
						SGCompanionMenu.GameLogic.PlayGameAudio(
							SFX_COMPANION_MOUSEOVER_DEFAULT,
							false
						);
					}
					m_nHighlightIndex = nAlphaMaskHighlightIndex;
				}
			}
		}
	}
}
