/*
 * Builds the encyclopedia's entry page: a 3-by-2 grid of six buttons, four about paragraphs
 * stacked below, and a blood overlay drawn over the myling button. Each button has a name and a
 * description label taken from the same localization entries as the fact pages. The overlay shows
 * only while the myling tears are shown and the companion has not returned. OnPageShow makes
 * everything visible at alpha 0, OnPageTransitionUpdate fades it in by scaling each stored alpha,
 * and OnPageScroll shifts every element by the content offset. OnPageUpdate handles hover and
 * touch and reports the touched button index through nUserData, which the menu turns into a page
 * ID.
 */
using UnityEngine;
using SGGameObject = SGGameUtils.SGGameObject;

public partial class SGGameLogic
{
public class SGEncyclopediaSelect : SGCompanionContentPage
{
	const int ABOUTTEXT_COUNT = 4;
	/// <summary>
	/// Button indices double as the offset from the _01 localization entries and as the row step in
	/// the button UVs, so their order must match both.
	/// </summary>
	const int BTN_YEARWALK = 0;
	const int BTN_RAA = 1;
	const int BTN_BROOKHORSE = 2;
	const int BTN_MYLING = 3;
	const int BTN_NIGHTRAVN = 4;
	const int BTN_CHURCHGRIM = 5;
	const int BTN_COUNT = 6;

	/// <summary>
	/// Seconds since the last hover sound; reset by OnPageShow and whenever the sound plays.
	/// </summary>
	float m_fTimeSinceHighlightChange;

	/// <summary>
	/// Per-button resting or highlighted alpha, kept between 0.5 and 0.9 by OnPageUpdate and used
	/// as the fade target by OnPageTransitionUpdate.
	/// </summary>
	float[] m_hButtonAlpha;
	SGGameUI.SGTextRect[] m_hAboutTextArray;
	/// <summary>
	/// Two labels per button: the name at i*2 and the description at i*2+1.
	/// </summary>
	SGGameUI.SGTextRect[] m_hButtonTextArray;
	SGGameObject m_hMylingBlood;
	SGGameObject[] m_hButtonArray;

	/// <summary>
	/// Index of the button under the pointer in the last update, or -1 for none; the hover sound
	/// plays only when this changes onto a button.
	/// </summary>
	int m_nHighlightIndex = -1;

	/// <summary>
	/// Creates every element hidden; nothing is drawn until OnPageShow.
	/// </summary>
	public SGEncyclopediaSelect(int nID, SGGameObject hParent)
	{
		m_hParent = hParent;
		m_hButtonAlpha = new float[BTN_COUNT];
		m_hButtonArray = new SGGameObject[BTN_COUNT];
		m_hButtonTextArray = new SGGameUI.SGTextRect[BTN_COUNT * 2];

		// Buttons
		{
			for (int i = 0; i < BTN_COUNT; i++)
			{
				// Three columns 140 apart starting at −140, and rows 140 apart starting at −50, so
				// button 4 sits at (0, −190).
				float fLocalPosX = -140f + ((i % 3) * 140f);
				float fLocalPosY = -50f - ((i / 3) * 140f);

				// Init 1st 

				m_hButtonArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
				m_hButtonArray[i].hGameObject.name = "btn" + i;
				m_hButtonArray[i].hTransform.parent = m_hParent.hTransform;
				m_hButtonArray[i].hGameObject.layer = 8;
				m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition = m_hButtonArray[i].vTransitionInitialPos = new Vector3(fLocalPosX, fLocalPosY, 0f);
				m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale = m_hButtonArray[i].vTransitionInitialScale = new Vector3(64f, 64f, 1f);
				m_hButtonArray[i].hRenderer.enabled = false;
				// Each button's texture region starts 0.0625 lower than the previous one, from
				// 0.640625 for button 0 to 0.328125 for button 5.
				GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[i].hMesh, 0.0625f, 0.0625f, 0f, 0.640625f - (i * 0.0625f));

				// Init 2nd
				float fButtonWorldPosX = m_hParent.hTransitionData.vPosition.x + fLocalPosX;
				float fButtonWorldPosY = m_hParent.hTransitionData.vPosition.y + fLocalPosY;

				// Labels are placed in world coordinates, the name 48 and the description 68 below
				// the button center. OnPageScroll moves them with SetSwipeOffsetY rather than by
				// repositioning.
				m_hButtonTextArray[i * 2] = new SGGameUI.SGTextRect();
				m_hButtonTextArray[i * 2].Init(fButtonWorldPosX, fButtonWorldPosY - 48f, -1, 0, 16, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
				m_hButtonTextArray[i * 2].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTNAME_01) + i]);
				m_hButtonTextArray[i * 2].SetCustomRenderLayer(8);
				m_hButtonTextArray[i * 2].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);

				m_hButtonTextArray[i * 2 + 1] = new SGGameUI.SGTextRect();
				m_hButtonTextArray[i * 2 + 1].Init(fButtonWorldPosX, fButtonWorldPosY - 68f, -1, 0, 12, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
				m_hButtonTextArray[i * 2 + 1].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTDESC_01) + i]);
				m_hButtonTextArray[i * 2 + 1].SetCustomRenderLayer(8);
				m_hButtonTextArray[i * 2 + 1].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			}
		}

		// Company about text
		{
			// About paragraphs start 200 left of and 320 below the parent's position, each placed
			// below the measured height of the one before.
			float fTextWorldPosX = m_hParent.hTransitionData.vPosition.x - 200f;
			float fTextWorldPosY = m_hParent.hTransitionData.vPosition.y - 320f;

			m_hAboutTextArray = new SGGameUI.SGTextRect[ABOUTTEXT_COUNT];
			m_hAboutTextArray[0] = new SGGameUI.SGTextRect();
			m_hAboutTextArray[0].Init(fTextWorldPosX, fTextWorldPosY, 400, 0, 12, TextAnchor.UpperLeft, TextAlignment.Left, Color.white);
			m_hAboutTextArray[0].SetText(SGLocalization.TEXT[SGLocalization.SGT_ENCYCLOPEDIA_ABOUT_01]);

			fTextWorldPosY -= m_hAboutTextArray[0].GetTextWorldHeight();
			// A 16-unit gap follows paragraphs 1, 3 and 4 but not the larger-font paragraph 2,
			// which sits directly on paragraph 3.
			fTextWorldPosY -= 16f;

			m_hAboutTextArray[1] = new SGGameUI.SGTextRect();
			m_hAboutTextArray[1].Init(fTextWorldPosX, fTextWorldPosY, 400, 0, 16, TextAnchor.UpperLeft, TextAlignment.Left, Color.white);
			m_hAboutTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.SGT_ENCYCLOPEDIA_ABOUT_02]);

			fTextWorldPosY  -= m_hAboutTextArray[1].GetTextWorldHeight();

			m_hAboutTextArray[2] = new SGGameUI.SGTextRect();
			m_hAboutTextArray[2].Init(fTextWorldPosX, fTextWorldPosY, 400, 0, 12, TextAnchor.UpperLeft, TextAlignment.Left, Color.white);
			m_hAboutTextArray[2].SetText(SGLocalization.TEXT[SGLocalization.SGT_ENCYCLOPEDIA_ABOUT_03]);

			fTextWorldPosY -= m_hAboutTextArray[2].GetTextWorldHeight();
			fTextWorldPosY -= 16f;

			m_hAboutTextArray[3] = new SGGameUI.SGTextRect();
			m_hAboutTextArray[3].Init(fTextWorldPosX, fTextWorldPosY, 400, 0, 12, TextAnchor.UpperLeft, TextAlignment.Left, Color.white);
			m_hAboutTextArray[3].SetText(SGLocalization.TEXT[SGLocalization.SGT_ENCYCLOPEDIA_ABOUT_04]);

			fTextWorldPosY -= m_hAboutTextArray[3].GetTextWorldHeight();
			fTextWorldPosY -= 16f;

			for (int i = 0; i < 4; i++)
			{
				m_hAboutTextArray[i].SetCustomRenderLayer(8);
				m_hAboutTextArray[i].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
				m_hAboutTextArray[i].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			}

			// Myling blood
			{
				m_hMylingBlood = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MAP);
				m_hMylingBlood.hGameObject.name = "mylingblood";
				m_hMylingBlood.hTransform.parent = m_hParent.hTransform;
				m_hMylingBlood.hGameObject.layer = 8;
				// Vector3 is a struct, so this copies button 3's position; the offsets below move
				// only the overlay, 2 left, 21 up and 0.1 in z from the button.
				m_hMylingBlood.hTransitionData.vPosition = m_hButtonArray[BTN_MYLING].hTransitionData.vPosition;
				m_hMylingBlood.hTransitionData.vPosition.x -= 2f;
				m_hMylingBlood.hTransitionData.vPosition.y += 21f;
				m_hMylingBlood.hTransitionData.vPosition.z = 0.1f;
				m_hMylingBlood.hTransform.localPosition = m_hMylingBlood.vTransitionInitialPos = m_hMylingBlood.hTransitionData.vPosition;
				m_hMylingBlood.hTransform.localScale = m_hMylingBlood.hTransitionData.vScale = m_hMylingBlood.vTransitionInitialScale =  new Vector3(80, 144, 1); 
				// The overlay stays hidden until OnPageShow finds the tears condition true.
				m_hMylingBlood.hRenderer.enabled = false;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hMylingBlood.hMesh, 0.078125f, 0.140625f, 0.921875f, 0.34375f);
			}

			// Scroll length is the distance from the parent down to below the last about
			// paragraph, plus 50.
			SetupPageScroll(Mathf.Abs(m_hParent.hTransitionData.vPosition.y - fTextWorldPosY) + 50f);
		}
	}

	public override void Reset()
	{
		// Hides every label, button and the overlay; stored alphas are left for OnPageShow to
		// reset.
		base.Reset();

		for (int i = 0; i < ABOUTTEXT_COUNT; i++)
            m_hAboutTextArray[i].Hide();

        for (int i = 0; i < BTN_COUNT; i++)
		{
			m_hButtonTextArray[i * 2].Hide();
			m_hButtonTextArray[i * 2 + 1].Hide();
			m_hButtonArray[i].hRenderer.enabled = false;
		}

		m_hMylingBlood.hRenderer.enabled = false;
	}

	public override void OnPageShow()
	{
		m_nHighlightIndex = -1;
		m_fTimeSinceHighlightChange = 0f;

		for (int i = 0; i < BTN_COUNT; i++)
		{
			// The stored alpha is the resting 0.5 while the drawn alpha starts at 0, so the
			// transition fades each button and its labels up to 0.5.
			m_hButtonAlpha[i] = 0.5f;
			m_hButtonTextArray[i * 2].Show();
			m_hButtonTextArray[i * 2 + 1].Show();
			m_hButtonTextArray[i * 2].SetTextAlphaColor(0f);
			m_hButtonTextArray[i * 2 + 1].SetTextAlphaColor(0f);

			m_hButtonArray[i].hRenderer.enabled = true;
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], 0f);
            m_hButtonArray[i].hTransitionData.vScale = m_hButtonArray[i].vTransitionInitialScale;
            m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale;
		}

		for (int i = 0; i < ABOUTTEXT_COUNT; i++)
        {
            m_hAboutTextArray[i].Show();
            m_hAboutTextArray[i].SetTextAlphaColor(0f);
        }

		if (GameLogic.EpisodeHandler.IsMylingTearsVisible() && !GameLogic.EpisodeHandler.IsCompanionMylingReturned())
			m_hMylingBlood.hRenderer.enabled = true;

		// The base call comes last, after all elements are made visible.
		base.OnPageShow();
	}

	public override void OnPageTransitionUpdate(float fInterpolator)
	{
		base.OnPageTransitionUpdate(fInterpolator);

		for (int i = 0; i < BTN_COUNT; i++)
		{
			// For example, interpolator 0.5 with stored alpha 0.5 draws 0.25. The about paragraphs
			// fade to the full interpolator instead.
			float fAlpha = fInterpolator * m_hButtonAlpha[i];
			m_hButtonTextArray[i * 2].SetTextAlphaColor(fAlpha);
			m_hButtonTextArray[i * 2 + 1].SetTextAlphaColor(fAlpha);
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], fAlpha);
		}
		for (int i = 0; i < ABOUTTEXT_COUNT; i++)
			m_hAboutTextArray[i].SetTextAlphaColor(fInterpolator);

		// Overlay alpha changes only under the same condition that enabled it in OnPageShow.
		if (GameLogic.EpisodeHandler.IsMylingTearsVisible() && !GameLogic.EpisodeHandler.IsCompanionMylingReturned())
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMylingBlood, fInterpolator);
	}

	protected override void OnPageScroll(float fContentOffset, float fContentDeltaOffset, bool bOnPageShow)
	{
		base.OnPageScroll(fContentOffset, fContentDeltaOffset, bOnPageShow);

		for (int i = 0; i < BTN_COUNT; i++)
		{
			m_hButtonTextArray[i * 2].SetSwipeOffsetY(fContentOffset);
			m_hButtonTextArray[i * 2 + 1].SetSwipeOffsetY(fContentOffset);

			// Buttons are set to the offset from their initial local y, so repeated calls do not
			// accumulate.
			m_hButtonArray[i].hTransitionData.vPosition.y = m_hButtonArray[i].vTransitionInitialPos.y + fContentOffset;
			m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition;
		}
		for (int i = 0; i < ABOUTTEXT_COUNT; i++)
			m_hAboutTextArray[i].SetSwipeOffsetY(fContentOffset);

		m_hMylingBlood.hTransitionData.vPosition.y = m_hMylingBlood.vTransitionInitialPos.y + fContentOffset;
		m_hMylingBlood.hTransform.localPosition = m_hMylingBlood.hTransitionData.vPosition;
	}

	public override void OnPageUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY, out int nUserData)
	{
		base.OnPageUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY, out nUserData);
		int nHighlightIndex = -1;

		for (int i = 0; i < BTN_COUNT; i++)
		{
			// Uses the scrolled position, so hit testing follows the content. Buttons whose world
			// y is not below COMPANION_BUTTON_THRESHOLD_Y ignore the pointer.
			float fButtonX = m_hParent.hTransitionData.vPosition.x + m_hButtonArray[i].hTransitionData.vPosition.x;
			float fButtonY = m_hParent.hTransitionData.vPosition.y + m_hButtonArray[i].hTransitionData.vPosition.y;

			if (fButtonY < COMPANION_BUTTON_THRESHOLD_Y && GameLogic.IsPointsWithinRadius(fButtonX, fButtonY, fInputWorldPosX, fInputWorldPosY, 32f))
			{
				nHighlightIndex = i;

				// Hovering raises alpha by fDeltaTime per second to at most 0.9; otherwise alpha
				// falls at twice that rate to the 0.5 resting value. Both labels track the
				// button's alpha.
				m_hButtonAlpha[i] += fDeltaTime;
				m_hButtonAlpha[i] = Mathf.Min(m_hButtonAlpha[i], 0.9f);
				m_hButtonTextArray[i * 2].SetTextAlphaColor(m_hButtonAlpha[i]);
				m_hButtonTextArray[i * 2 + 1].SetTextAlphaColor(m_hButtonAlpha[i]);
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);

				// Only a touch reports the index; the menu adds 1 to get the fact page ID.
				if (bTouchInProgress)
					nUserData = i;
			}
			else
			{
				m_hButtonAlpha[i] -= fDeltaTime * 2f;
				m_hButtonAlpha[i] = Mathf.Max(m_hButtonAlpha[i], 0.5f);
				m_hButtonTextArray[i * 2].SetTextAlphaColor(m_hButtonAlpha[i]);
				m_hButtonTextArray[i * 2 + 1].SetTextAlphaColor(m_hButtonAlpha[i]);
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);
			}

			// Stops at the first button that leaves nUserData set, including a value set by the
			// base update, so later buttons skip this frame entirely.
			if (nUserData != -1)
				break;

			// Scale follows alpha above rest: alpha 0.5 gives no growth, and growth is full once
			// alpha exceeds 0.5 by a sixth of COMPANION_HIGHLIGHT_ALPHA.
			float fButtonAlphaInterpolator = Mathf.Clamp01(((m_hButtonAlpha[i] - 0.5f) / COMPANION_HIGHLIGHT_ALPHA) * 6f);
			m_hButtonArray[i].hTransitionData.vScale.x = m_hButtonArray[i].vTransitionInitialScale.x + fButtonAlphaInterpolator * m_hButtonArray[i].vTransitionInitialScale.x * COMPANION_HIGHLIGHT_SCALEFACTOR;
			m_hButtonArray[i].hTransitionData.vScale.y = m_hButtonArray[i].vTransitionInitialScale.y + fButtonAlphaInterpolator * m_hButtonArray[i].vTransitionInitialScale.x * COMPANION_HIGHLIGHT_SCALEFACTOR;
			m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale;
		}

		m_fTimeSinceHighlightChange += fDeltaTime;
		// The sound needs the highlight to move onto a button and more than 0.08 s since the last
		// sound; the index is updated either way.
		if (m_nHighlightIndex != nHighlightIndex)
		{
			if (nHighlightIndex != -1)
			{
				if (m_fTimeSinceHighlightChange > 0.08f)
				{
					m_fTimeSinceHighlightChange = 0f;
					GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_ENCYCLOFACT);
				}
			}
			m_nHighlightIndex = nHighlightIndex;
		}
	}
}
}
