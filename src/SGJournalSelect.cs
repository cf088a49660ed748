/*
 * Builds and runs a scrollable list page of 95 note entries under a header of five text lines. The
 * constructor creates every entry's quad, highlight quad and text once, all hidden, and sets the
 * scroll range from the lowest entry. Reset hides everything, and OnPageShow shows it at zero
 * alpha and clears the touch state. OnPageTransitionUpdate fades items in by the interpolator, and
 * OnPageScroll shifts them all by the content offset. Meshes move through their transforms, while
 * text rects move through swipe offsets; entry labels come from SetNoteEntryHeaderText.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGJournalSelect : SGCompanionContentPage
    {
        const int SELECTTEXT_COUNT = 5;

        const float HIGHLIGHT_BASE_ALPHA = 0.4f;

        const int BTN_COUNT = 95;

        float   m_fTimeSinceHighlightChange;
        /// <summary>
        /// Together with m_fTouchBeginDeltaScrollOffset this tells a drag from a tap. Once the
        /// summed scroll since the touch passes 4 units, the next release is marked to be ignored.
        /// </summary>
        bool    m_bIgnoreNextTouchRelease;
        bool    m_bLastFrameTouchInProgress;
        float   m_fTouchBeginDeltaScrollOffset;
        bool    m_bFirstTime = true;
        int     m_nHighlightIndex = -1;

        /// <summary>
        /// Highlight strength for each entry, multiplied by the transition interpolator; OnPageShow
        /// clears it to 0.
        /// </summary>
        float[]                     m_hHighlightAlpha;

        SGGameUI.SGTextRect[]       m_hSelectTextArray;
        SGGameUI.SGTextRect[]       m_hButtonTextArray;
        SGGameUtils.SGGameObject[]  m_hButtonArray;
        SGGameUtils.SGGameObject[]  m_hHighlightArray;

        /// <summary>
        /// Entry i sits at x -20 and y -140 - 32i under the parent, so entry 1 is at -172 and the
        /// last, entry 94, at -3148.
        /// </summary>
        public SGJournalSelect(int nID, SGGameUtils.SGGameObject hParent)
        {
            m_hParent = hParent;

            m_hButtonTextArray  = new SGGameUI.SGTextRect[BTN_COUNT];
            m_hButtonArray      = new SGGameUtils.SGGameObject[BTN_COUNT];
            for (int i = 0; i < BTN_COUNT; i++)
            {
                float fPosX = -20.0f;
                float fPosY = -140.0f - (i * 32.0f);

                m_hButtonArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
                m_hButtonArray[i].hGameObject.name = "noteentry" + i;
                m_hButtonArray[i].hTransform.parent = m_hParent.hTransform;
                m_hButtonArray[i].hGameObject.layer = 8;//UILAYER
                m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition = m_hButtonArray[i].vTransitionInitialPos = new Vector3(fPosX, fPosY, 0.0f);
                // Even entries use an unrotated 400 by 32 quad. Odd entries are turned 90 degrees
                // with x and y scale swapped, so they cover the same 400 by 32 area but sample a
                // different UV region.
                if (i % 2 == 0)
                {
                    m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale = m_hButtonArray[i].vTransitionInitialScale = new Vector3(400.0f, 32.0f, 1.0f);
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[i].hMesh, 1.0f / 768.0f * 300.0f, 1.0f / 768.0f * 24.0f, 0.078125f, 0.890625f);
                }
                else
                {
                    m_hButtonArray[i].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
                    m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale = m_hButtonArray[i].vTransitionInitialScale = new Vector3(32.0f, 400.0f, 1.0f);
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[i].hMesh, 1.0f / 768.0f * 24.0f, 0.375f, 0.078125f, 0.0f);
                }
                // Entries stay hidden until OnPageShow enables them.
                m_hButtonArray[i].hRenderer.enabled = false;

                // Text is not parented. Its position is computed once from the parent's current
                // position, 190 left of the entry, which is why scrolling moves text with
                // SetSwipeOffsetY.
                float fTextPosX = m_hParent.hTransitionData.vPosition.x + fPosX - 190.0f;
                float fTextPosY = m_hParent.hTransitionData.vPosition.y + fPosY;

                m_hButtonTextArray[i] = new SGGameUI.SGTextRect();
                m_hButtonTextArray[i].Init(fTextPosX, fTextPosY, -1, 0, 16, TextAnchor.MiddleLeft, TextAlignment.Left, Color.white);
                m_hButtonTextArray[i].SetCustomRenderLayer(8);//UILAYER
                m_hButtonTextArray[i].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
                m_hButtonTextArray[i].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
            }

            m_hHighlightAlpha = new float[BTN_COUNT];
            m_hHighlightArray = new SGGameUtils.SGGameObject[BTN_COUNT];
            for (int i = 0; i < BTN_COUNT; i++)
            {
                float fPosX = -20.0f;
                float fPosY = -140.0f - (i * 32.0f);
                m_hHighlightArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
                m_hHighlightArray[i].hGameObject.name = "notehihglight" + i;
                m_hHighlightArray[i].hTransform.parent = m_hParent.hTransform;
                m_hHighlightArray[i].hGameObject.layer = 8;//UILAYER
                // Highlights take the entries' positions at z -0.1 and are created hidden.
                m_hHighlightArray[i].hTransform.localPosition = m_hHighlightArray[i].hTransitionData.vPosition = m_hHighlightArray[i].vTransitionInitialPos = new Vector3(fPosX, fPosY, -0.1f);
                m_hHighlightArray[i].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
                m_hHighlightArray[i].hTransform.localScale = m_hHighlightArray[i].hTransitionData.vScale = m_hHighlightArray[i].vTransitionInitialScale = new Vector3(32.0f, 400.0f, 1.0f);
                m_hHighlightArray[i].hRenderer.enabled = false;
                GameUtils.GameObjectHandler.SetPolygonUV(m_hHighlightArray[i].hMesh, 1.0f / 768.0f * 12.0f, 0.265625f, 1.0f / 768.0f * 12.0f, 1.0f / 768.0f * 36.0f);

            }

            float fHeaderPosX = m_hParent.hTransitionData.vPosition.x - 240.0f;
            float fHeaderPosY = m_hParent.hTransitionData.vPosition.y - 10.0f;

            m_hSelectTextArray = new SGGameUI.SGTextRect[SELECTTEXT_COUNT];

            m_hSelectTextArray[0] = new SGGameUI.SGTextRect();
            m_hSelectTextArray[0].Init(fHeaderPosX, fHeaderPosY, -1, 0, 16, TextAnchor.MiddleLeft, TextAlignment.Left, Color.white);
            m_hSelectTextArray[0].SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_SELECT_TEXT_01]);
            fHeaderPosY -= 16.0f + 10.0f;
            m_hSelectTextArray[1] = new SGGameUI.SGTextRect();
            m_hSelectTextArray[1].Init(fHeaderPosX, fHeaderPosY, -1, 0, 12, TextAnchor.MiddleLeft, TextAlignment.Left, Color.white);
            m_hSelectTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_SELECT_TEXT_02]);
            fHeaderPosY -= 20.0f;
            m_hSelectTextArray[2] = new SGGameUI.SGTextRect();
            m_hSelectTextArray[2].Init(fHeaderPosX, fHeaderPosY, -1, 0, 12, TextAnchor.MiddleLeft, TextAlignment.Left, Color.white);
            m_hSelectTextArray[2].SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_SELECT_TEXT_03]);
            fHeaderPosY -= 20.0f;
            m_hSelectTextArray[3] = new SGGameUI.SGTextRect();
            m_hSelectTextArray[3].Init(fHeaderPosX, fHeaderPosY, -1, 0, 12, TextAnchor.MiddleLeft, TextAlignment.Left, Color.white);
            m_hSelectTextArray[3].SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_SELECT_TEXT_04]);
            fHeaderPosY -= 32.0f;
            m_hSelectTextArray[4] = new SGGameUI.SGTextRect();
            m_hSelectTextArray[4].Init(fHeaderPosX + 20.0f, fHeaderPosY, -1, 0, 16, TextAnchor.MiddleLeft, TextAlignment.Left, Color.white);
            m_hSelectTextArray[4].SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_SELECT_TEXT_05]);

            // All header lines share the UI layer, base colour and depth. The scroll range is then
            // set from the last entry: -(-3148) + 100 = 3248 units.
            for (int i = 0; i < SELECTTEXT_COUNT; i++)
            {
                m_hSelectTextArray[i].SetCustomRenderLayer(8);//UILAYER
                m_hSelectTextArray[i].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
                m_hSelectTextArray[i].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
            }

            //SETUP SCROLLING BOUNDARY
            SetupPageScroll(-m_hButtonArray[BTN_COUNT - 1].hTransitionData.vPosition.y + 100.0f);
        }
        /// <summary>
        /// Hides every entry, highlight and header text; OnPageShow shows entries and headers
        /// again.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            for (int i = 0; i < BTN_COUNT; i++)
            {
                m_hButtonTextArray[i].Hide();
                m_hButtonArray[i].hRenderer.enabled = false;
                m_hHighlightArray[i].hRenderer.enabled = false;
            }
            for (int i = 0; i < SELECTTEXT_COUNT; i++)
            {
                m_hSelectTextArray[i].Hide();
            }
        }

        /// <summary>
        /// Indices outside 0 to 94 are ignored. The text is stored with a bullet and two spaces in
        /// front.
        /// </summary>
        public void SetNoteEntryHeaderText(int nIndex, string sText)
        {
            if (nIndex < 0 || nIndex >= BTN_COUNT) //OUTSIDE ARRAY RANGE
                return;

            m_hButtonTextArray[nIndex].SetText("●  " + sText);
        }
        /// <summary>
        /// Clears hover and touch state and makes every entry and header visible but fully
        /// transparent, ready for the transition to fade them in. base.OnPageShow runs only after
        /// this.
        /// </summary>
        public override void OnPageShow()
        {
            m_nHighlightIndex = -1;
            m_fTimeSinceHighlightChange = 0.0f;
            m_bIgnoreNextTouchRelease = false;
            m_bLastFrameTouchInProgress = false;
            m_fTouchBeginDeltaScrollOffset = 0.0f;

            //RESET DEFAULT ALPHA
            for (int i = 0; i < BTN_COUNT; i++)
            {
                m_hHighlightAlpha[i] = 0.0f ;
                m_hButtonTextArray[i].Show();
                m_hButtonTextArray[i].SetSwipeOffsetX(0.0f);
                m_hButtonTextArray[i].SetTextAlphaColor(0.0f);
                m_hButtonArray[i].hRenderer.enabled = true;
                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], 0.0f);
            }
            for (int i = 0; i < SELECTTEXT_COUNT; i++)
            {
                m_hSelectTextArray[i].Show();
                m_hSelectTextArray[i].SetTextAlphaColor(0.0f);
            }
            base.OnPageShow();
        }
        /// <summary>
        /// At an interpolator of 0.5, texts and entry quads are at half alpha and each highlight is
        /// at half its own m_hHighlightAlpha.
        /// </summary>
        public override void OnPageTransitionUpdate(float fInterpolator)
        {
            base.OnPageTransitionUpdate(fInterpolator);

            for (int i = 0; i < BTN_COUNT; i++)
            {
                m_hButtonTextArray[i].SetTextAlphaColor(fInterpolator);
                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], fInterpolator);
                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHighlightArray[i], fInterpolator * m_hHighlightAlpha[i]);
            }
            for (int i = 0; i < SELECTTEXT_COUNT; i++)
            {
                m_hSelectTextArray[i].SetTextAlphaColor(fInterpolator);
            }
        }
        /// <summary>
        /// Positions are rebuilt from the initial positions plus fContentOffset, so repeated
        /// scrolls add no error. The header lines scroll with the list.
        /// </summary>
        protected override void OnPageScroll(float fContentOffset, float fContentDeltaOffset, bool bOnPageShow)
        {
            base.OnPageScroll(fContentOffset, fContentDeltaOffset, bOnPageShow);

            for (int i = 0; i < BTN_COUNT; i++)
            {
                m_hButtonTextArray[i].SetSwipeOffsetY(fContentOffset);
                m_hButtonArray[i].hTransitionData.vPosition.y = m_hButtonArray[i].vTransitionInitialPos.y + fContentOffset;
                m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition;

                m_hHighlightArray[i].hTransitionData.vPosition.y = m_hHighlightArray[i].vTransitionInitialPos.y + fContentOffset;
                m_hHighlightArray[i].hTransform.localPosition = m_hHighlightArray[i].hTransitionData.vPosition;
            }
            for (int i = 0; i < SELECTTEXT_COUNT; i++)
            {
                m_hSelectTextArray[i].SetSwipeOffsetY(fContentOffset);
            }
            // Deltas are summed with their sign, so a drag of 3 units one way and 3 back sums to 0
            // and still counts as a tap.
            if (m_bLastFrameTouchInProgress && !m_bIgnoreNextTouchRelease)
            {
                m_fTouchBeginDeltaScrollOffset += fContentDeltaOffset;
                if (Mathf.Abs(m_fTouchBeginDeltaScrollOffset) > 4.0f) //SINCE TOUCH BEGIN DELTA POS GREATER THAN THRESHOLD, IGNORE NEXT TOUCH UP OPERATION
                {
                    m_bIgnoreNextTouchRelease = true;
                }
            }
        }
    }
}
