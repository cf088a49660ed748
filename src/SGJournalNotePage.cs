/*
 * Displays one journal note: a header line above a column of up to eight text blocks and four
 * pictures, each picture on a slightly larger backing quad. SetNoteEntryData reads the block order
 * from a SGJournalNoteEntry through FillData into the two scratch arrays. It then lays the blocks
 * out top to bottom and records how many text and picture slots are in use. OnPageShow, the fade
 * and the scroll handler work only on those slots. Reset hides everything and zeroes the counts,
 * so data must be set again before the next show.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public class SGJournalNotePage : SGGameLogic.SGCompanionContentPage
	{
		private const float SPACE_BETWEEN_BLOCKS = 20f;

		private int m_nTextBlockCount;

		private int m_nImageBlockCount;

		private SGGameUI.SGTextRect m_hHeaderText;

		private SGGameUI.SGTextRect[] m_hNoteTextArray;

		private SGGameUtils.SGGameObject[] m_hNoteImageArray;

		private SGGameUtils.SGGameObject[] m_hNoteImageBGArray;

		/// <summary>
		/// Block order filled by FillData: values below 100 index the text array, values of 100 and
		/// up are picture ids plus 100, and -1 marks an unused slot.
		/// </summary>
		private int[] m_hNoteEntryLookupTable = new int[12];

		private string[] m_hNoteEntryTextDataArray = new string[8];

		public SGJournalNotePage(int nID, SGGameUtils.SGGameObject hParent)
		{
			this.m_hParent = hParent;
			for (int i = 0; i < 12; i++)
			{
				this.m_hNoteEntryLookupTable[i] = -1;
			}
			for (int i = 0; i < 8; i++)
			{
				this.m_hNoteEntryTextDataArray[i] = string.Empty;
			}
			// All text blocks share a left edge 200 units left of the parent; the header sits at
			// the parent's height.
			float fTextX = this.m_hParent.hTransitionData.vPosition.x - 200f;
			float fHeaderY = this.m_hParent.hTransitionData.vPosition.y;
			this.m_hHeaderText = new global::SGGameUI.SGTextRect();
			this.m_hHeaderText.Init(fTextX, fHeaderY, -1, 0, 16, TextAnchor.MiddleLeft, TextAlignment.Left, Color.white);
			this.m_hHeaderText.SetCustomRenderLayer(8);
			this.m_hHeaderText.SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
			this.m_hHeaderText.SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			this.m_hNoteTextArray = new global::SGGameUI.SGTextRect[8];
			for (int i = 0; i < 8; i++)
			{
				this.m_hNoteTextArray[i] = new global::SGGameUI.SGTextRect();
				this.m_hNoteTextArray[i].Init(fTextX, 0f, 400, 0, 12, TextAnchor.UpperLeft, TextAlignment.Left, Color.white);
				this.m_hNoteTextArray[i].SetCustomRenderLayer(8);
				this.m_hNoteTextArray[i].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
				this.m_hNoteTextArray[i].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			}
			this.m_hNoteImageArray = new SGGameUtils.SGGameObject[4];
			this.m_hNoteImageBGArray = new SGGameUtils.SGGameObject[4];
			for (int i = 0; i < 4; i++)
			{
				this.m_hNoteImageArray[i] = SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_JOURNAL_01);
				this.m_hNoteImageArray[i].hGameObject.name = "noteimage" + i;
				this.m_hNoteImageArray[i].hTransform.parent = this.m_hParent.hTransform;
				this.m_hNoteImageArray[i].hGameObject.layer = 8;
				// Pictures are 320 units square; the 336-unit backing quad adds 8 units per side
				// and is offset 0.05 in z.
				this.m_hNoteImageArray[i].hTransform.localScale = (this.m_hNoteImageArray[i].hTransitionData.vScale = (this.m_hNoteImageArray[i].vTransitionInitialScale = new Vector3(320f, 320f, 1f)));
				this.m_hNoteImageArray[i].hTransform.localPosition = (this.m_hNoteImageArray[i].hTransitionData.vPosition = (this.m_hNoteImageArray[i].vTransitionInitialPos = new Vector3(0f, 0f, 0f)));
				this.m_hNoteImageArray[i].hRenderer.enabled = false;
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hNoteImageArray[i].hMesh, 0.3125f, 0.3125f, 0.015625f, 0.015625f);
				this.m_hNoteImageBGArray[i] = SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
				this.m_hNoteImageBGArray[i].hGameObject.name = "noteimagebg" + i;
				this.m_hNoteImageBGArray[i].hTransform.parent = this.m_hParent.hTransform;
				this.m_hNoteImageBGArray[i].hGameObject.layer = 8;
				this.m_hNoteImageBGArray[i].hTransform.localScale = (this.m_hNoteImageBGArray[i].hTransitionData.vScale = (this.m_hNoteImageBGArray[i].vTransitionInitialScale = new Vector3(336f, 336f, 1f)));
				this.m_hNoteImageBGArray[i].hTransform.localPosition = (this.m_hNoteImageBGArray[i].hTransitionData.vPosition = (this.m_hNoteImageBGArray[i].vTransitionInitialPos = new Vector3(0f, 0f, 0.0500000007f)));
				this.m_hNoteImageBGArray[i].hRenderer.enabled = false;
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hNoteImageBGArray[i].hMesh, 0.328125f, 0.328125f, 0.125f, 0.015625f);
			}
		}

		public override void Reset()
		{
			base.Reset();
			this.m_hHeaderText.Hide();
			this.m_nTextBlockCount = 0;
			this.m_nImageBlockCount = 0;
			for (int i = 0; i < 8; i++)
			{
				this.m_hNoteTextArray[i].Hide();
			}
			for (int i = 0; i < 4; i++)
			{
				this.m_hNoteImageArray[i].hRenderer.enabled = false;
				this.m_hNoteImageBGArray[i].hRenderer.enabled = false;
			}
		}

		public void SetNoteEntryData(SGGameLogic.SGJournalNoteEntry hNoteEntry)
		{
			this.m_hHeaderText.SetText(hNoteEntry.GetHeaderText());
			this.m_nTextBlockCount = 0;
			this.m_nImageBlockCount = 0;
			int nBlockCount = hNoteEntry.FillData(ref this.m_hNoteEntryLookupTable, ref this.m_hNoteEntryTextDataArray);
			// The cursor is the top of the next block relative to the parent, starting 30 below
			// the header.
			float fCursorY = -30f;
			for (int i = 0; i < nBlockCount; i++)
			{
				// Picture blocks are told apart from text blocks by comparing against 100,
				// so it has to match the image id base the entry uses; text indices are always
				// below 100.
				if (this.m_hNoteEntryLookupTable[i] >= GAMEMUSIC)
				{
					// The entry must have at most four picture blocks and eight text blocks, the
					// sizes of the slot arrays.
					int nImageBlockCount = this.m_nImageBlockCount;
					fCursorY -= 12f;
					// The picture's centre sits 160 below the cursor, half its height; the backing
					// quad sits 3 lower.
					this.m_hNoteImageArray[nImageBlockCount].hTransitionData.vPosition.y = (this.m_hNoteImageArray[nImageBlockCount].vTransitionInitialPos.y = -160f + fCursorY);
					this.m_hNoteImageArray[nImageBlockCount].hTransform.localPosition = this.m_hNoteImageArray[nImageBlockCount].hTransitionData.vPosition;
					this.m_hNoteImageBGArray[nImageBlockCount].hTransitionData.vPosition.y = (this.m_hNoteImageBGArray[nImageBlockCount].vTransitionInitialPos.y = -163f + fCursorY);
					this.m_hNoteImageBGArray[nImageBlockCount].hTransform.localPosition = this.m_hNoteImageBGArray[nImageBlockCount].hTransitionData.vPosition;
					int nImageIndex = this.m_hNoteEntryLookupTable[i] - 100;
					// Each material holds nine pictures in a 3 by 3 grid, with cells 0.328125
					// apart and 0.3125 of each cell used. Example: id 13 uses the material after
					// the first, cell 4, column 1 row 1, source corner (0.34375, 0.34375).
					this.m_hNoteImageArray[nImageBlockCount].hRenderer.sharedMaterial = SGGameLogic.SGCompanionContentPage.GameLogic.GetSceneMaterial(SCENEMATERIAL_JOURNAL_01 + nImageIndex / 9);
					float fSrcX = 0.015625f + (float)(nImageIndex % 9 % 3) * 0.328125f;
					float fSrcY = 0.671875f - (float)(nImageIndex % 9 / 3) * 0.328125f;
					SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hNoteImageArray[nImageBlockCount].hMesh, 0.3125f, 0.3125f, fSrcX, fSrcY);
					// A picture takes 320 units plus 40 of spacing, after the 12 added above it.
					fCursorY -= 320f;
					fCursorY -= 40f;
					this.m_nImageBlockCount++;
				}
				else
				{
					int nTextBlockCount = this.m_nTextBlockCount;
					// Text rects take a Y built from the parent position, unlike the quads' local
					// Y, and each text's height decides where the next block starts.
					this.m_hNoteTextArray[nTextBlockCount].SetPositionY(this.m_hParent.hTransitionData.vPosition.y + fCursorY);
					this.m_hNoteTextArray[nTextBlockCount].SetText(this.m_hNoteEntryTextDataArray[this.m_hNoteEntryLookupTable[i]]);
					fCursorY -= this.m_hNoteTextArray[nTextBlockCount].GetTextWorldHeight();
					fCursorY -= 20f;
					this.m_nTextBlockCount++;
				}
			}
			// Example: one 100-unit text and then one picture move the cursor to -30, -150, -162
			// and -522, so the scroll range is 572.
			base.SetupPageScroll(Mathf.Abs(fCursorY) + 50f);
		}

		public override void OnPageShow()
		{
			// The header shows even when no data was set; slots beyond the counts stay hidden.
			this.m_hHeaderText.Show();
			this.m_hHeaderText.SetTextAlphaColor(0f);
			for (int i = 0; i < this.m_nTextBlockCount; i++)
			{
				this.m_hNoteTextArray[i].Show();
				this.m_hNoteTextArray[i].SetTextAlphaColor(0f);
			}
			for (int i = 0; i < this.m_nImageBlockCount; i++)
			{
				this.m_hNoteImageArray[i].hRenderer.enabled = true;
				this.m_hNoteImageBGArray[i].hRenderer.enabled = true;
				// Everything starts fully transparent and is faded in by OnPageTransitionUpdate.
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hNoteImageArray[i], 0f);
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hNoteImageBGArray[i], 0f);
			}
			base.OnPageShow();
		}

		public override void OnPageTransitionUpdate(float fInterpolator)
		{
			base.OnPageTransitionUpdate(fInterpolator);
			// Every part fades straight to the interpolator's value, with no per-block alpha.
			this.m_hHeaderText.SetTextAlphaColor(fInterpolator);
			for (int i = 0; i < this.m_nTextBlockCount; i++)
			{
				this.m_hNoteTextArray[i].SetTextAlphaColor(fInterpolator);
			}
			for (int i = 0; i < this.m_nImageBlockCount; i++)
			{
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hNoteImageArray[i], fInterpolator);
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hNoteImageBGArray[i], fInterpolator);
			}
		}

		protected override void OnPageScroll(float fContentOffset, float fContentDeltaOffset, bool bOnPageShow)
		{
			base.OnPageScroll(fContentOffset, fContentDeltaOffset, bOnPageShow);
			this.m_hHeaderText.SetSwipeOffsetY(fContentOffset);
			for (int i = 0; i < this.m_nTextBlockCount; i++)
			{
				this.m_hNoteTextArray[i].SetSwipeOffsetY(fContentOffset);
			}
			for (int i = 0; i < this.m_nImageBlockCount; i++)
			{
				// Rebuilt from the initial Y set in SetNoteEntryData, so offsets do not build up.
				this.m_hNoteImageArray[i].hTransitionData.vPosition.y = this.m_hNoteImageArray[i].vTransitionInitialPos.y + fContentOffset;
				this.m_hNoteImageArray[i].hTransform.localPosition = this.m_hNoteImageArray[i].hTransitionData.vPosition;
				this.m_hNoteImageBGArray[i].hTransitionData.vPosition.y = this.m_hNoteImageBGArray[i].vTransitionInitialPos.y + fContentOffset;
				this.m_hNoteImageBGArray[i].hTransform.localPosition = this.m_hNoteImageBGArray[i].hTransitionData.vPosition;
			}
		}
	}
}
