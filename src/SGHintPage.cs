/*
 * Shows the hints for the current hint scenario as up to ten stacked rows under a scenario title;
 * each row is a button quad, a text line and a separator. The constructor builds every row once,
 * hidden. OnPageShow asks the episode handler for the scenario, then either restores the rows of
 * the scenario shown last time, keeping which hints are revealed, or rebuilds them for a new
 * scenario with all hints hidden. OnPageTransitionUpdate fades each row by the interpolator times
 * that row's own alpha, and OnPageScroll moves rows from their initial positions by the content
 * offset. Reset hides the visuals but keeps the scenario and reveal state.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGHintPage : SGGameLogic.SGCompanionContentPage
	{
		/// <summary>
		/// Hint count for each of the 23 scenarios. The running sum of the earlier entries also
		/// gives a scenario's first hint text, because the hint texts of all scenarios are stored
		/// back to back.
		/// </summary>
		private readonly int[] SCENARIO_HINT_COUNT = new int[]
		{
			2,
			1,
			1,
			2,
			3,
			3,
			7,
			4,
			9,
			1,
			2,
			2,
			1,
			1,
			3,
			3,
			3,
			2,
			2,
			2,
			2,
			2,
			1
		};

		/// <summary>
		/// -1 means no scenario has been set up; OnPageShow compares against it to decide whether
		/// reveal state is kept.
		/// </summary>
		private int m_nCurrentScenarioIndex = -1;

		private int m_nCurrentHintCount;

		/// <summary>
		/// Localization UID of the current scenario's first hint; hint i uses this value plus i.
		/// </summary>
		private int m_nFirstHintTextID = -1;

		private bool[] m_hHintRevealed;

		private float[] m_hTimeSinceHintReveal;

		private int m_nHighlightIndex = -1;

		private float m_fTimeSinceHighlightChange;

		/// <summary>
		/// Target alpha for each row, scaled by the transition interpolator during fades.
		/// </summary>
		private float[] m_hButtonAlpha;

		private global::SGGameUI.SGTextRect[] m_hButtonTextArray;

		private global::SGGameUtils.SGGameObject[] m_hButtonArray;

		private global::SGGameUtils.SGGameObject[] m_hSeparatorArray;

		private global::SGGameUI.SGTextRect m_hHintScenarioTitle;

		public SGHintPage(int nID, global::SGGameUtils.SGGameObject hParent)
		{
			this.m_hParent = hParent;
			this.m_hHintRevealed = new bool[10];
			this.m_hTimeSinceHintReveal = new float[10];
			float fTitleX = this.m_hParent.hTransitionData.vPosition.x;
			float fTitleY = this.m_hParent.hTransitionData.vPosition.y - 60f;
			this.m_hHintScenarioTitle = new global::SGGameUI.SGTextRect();
			this.m_hHintScenarioTitle.Init(fTitleX, fTitleY, -1, 0, 16, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
			this.m_hHintScenarioTitle.SetCustomRenderLayer(8);
			this.m_hHintScenarioTitle.SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			this.m_hHintScenarioTitle.SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
			this.m_hButtonAlpha = new float[10];
			this.m_hButtonTextArray = new global::SGGameUI.SGTextRect[10];
			this.m_hButtonArray = new global::SGGameUtils.SGGameObject[10];
			this.m_hSeparatorArray = new global::SGGameUtils.SGGameObject[10];
			for (int i = 0; i < 10; i++)
			{
				float fRowX = 0f;
				// Rows are 100 units apart, starting 140 below the parent: row 0 is at -140 and
				// row 2 at -340. Each separator sits 54 below its row.
				float fRowY = -140f - (float)i * 100f;
				this.m_hButtonArray[i] = SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
				this.m_hButtonArray[i].hGameObject.name = "btn" + i;
				this.m_hButtonArray[i].hTransform.parent = this.m_hParent.hTransform;
				this.m_hButtonArray[i].hGameObject.layer = 8;
				this.m_hButtonArray[i].hTransform.localPosition = (this.m_hButtonArray[i].hTransitionData.vPosition = (this.m_hButtonArray[i].vTransitionInitialPos = new Vector3(fRowX, fRowY, 0f)));
				this.m_hButtonArray[i].hTransform.localScale = (this.m_hButtonArray[i].hTransitionData.vScale = (this.m_hButtonArray[i].vTransitionInitialScale = new Vector3(32f, 32f, 1f)));
				this.m_hButtonArray[i].hRenderer.enabled = false;
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hButtonArray[i].hMesh, 0.03125f, 0.03125f, 0.09375f, 0.9375f);
				// Text rects are placed from the parent's position plus the row offset, while the
				// quads use local positions under the parent transform.
				float fTextX = this.m_hParent.hTransitionData.vPosition.x + fRowX;
				float fTextY = this.m_hParent.hTransitionData.vPosition.y + fRowY;
				this.m_hButtonTextArray[i] = new global::SGGameUI.SGTextRect();
				this.m_hButtonTextArray[i].Init(fTextX, fTextY - 26f, 400, 0, 12, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
				this.m_hButtonTextArray[i].SetCustomRenderLayer(8);
				this.m_hButtonTextArray[i].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
				this.m_hButtonTextArray[i].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
				this.m_hSeparatorArray[i] = SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
				this.m_hSeparatorArray[i].hGameObject.name = "sep" + i;
				this.m_hSeparatorArray[i].hTransform.parent = this.m_hParent.hTransform;
				this.m_hSeparatorArray[i].hGameObject.layer = 8;
				this.m_hSeparatorArray[i].hTransform.localPosition = (this.m_hSeparatorArray[i].hTransitionData.vPosition = (this.m_hSeparatorArray[i].vTransitionInitialPos = new Vector3(fRowX, -54f + fRowY, 0f)));
				this.m_hSeparatorArray[i].hTransform.localScale = (this.m_hSeparatorArray[i].hTransitionData.vScale = (this.m_hSeparatorArray[i].vTransitionInitialScale = new Vector3(32f, 16f, 1f)));
				this.m_hSeparatorArray[i].hRenderer.enabled = false;
				// Separators start at half alpha, but fades later overwrite this with the row
				// alpha.
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hSeparatorArray[i], 0.5f);
				SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hSeparatorArray[i].hMesh, 0.03125f, 0.015625f, 0.140625f, 0.953125f);
			}
		}

		public override void Reset()
		{
			base.Reset();
			// Only the visuals are hidden; the scenario index and reveal flags stay, so reopening
			// the same scenario restores them.
			this.m_hHintScenarioTitle.Hide();
			for (int i = 0; i < 10; i++)
			{
				this.m_hButtonTextArray[i].Hide();
				this.m_hButtonArray[i].hRenderer.enabled = false;
				this.m_hSeparatorArray[i].hRenderer.enabled = false;
			}
		}

		public override void OnPageShow()
		{
			this.m_nHighlightIndex = -1;
			this.m_fTimeSinceHighlightChange = 0f;
			int nHintScenarioIndex = SGGameLogic.SGCompanionContentPage.GameLogic.EpisodeHandler.GetCurrentHintScenarioIndex();
			// With no scenario the hint count is zero, so the fade and scroll loops do nothing and
			// no row or title of this page is shown.
			if (nHintScenarioIndex == -1)
			{
				this.m_nCurrentHintCount = 0;
				this.m_nFirstHintTextID = -1;
				this.m_nCurrentScenarioIndex = -1;
				base.SetupPageScroll(0f);
			}
			else
			{
				// Same scenario as last time: the title and hint texts are kept, and the rows are
				// rebuilt from the reveal flags.
				if (this.m_nCurrentScenarioIndex == nHintScenarioIndex)
				{
					this.m_hHintScenarioTitle.Show();
					this.m_hHintScenarioTitle.SetTextAlphaColor(0f);
					for (int i = 0; i < this.m_nCurrentHintCount; i++)
					{
						float fRowY = this.m_hParent.hTransitionData.vPosition.y - 140f - (float)i * 100f;
						this.m_hButtonTextArray[i].Show();
						this.m_hButtonTextArray[i].SetTextAlphaColor(0f);
						if (this.m_hHintRevealed[i])
						{
							// A revealed row shows its hint text 6 units below the row at alpha
							// 0.9, and its button quad is not enabled here.
							this.m_hTimeSinceHintReveal[i] = 1.5f;
							this.m_hButtonAlpha[i] = 0.9f;
							this.m_hButtonTextArray[i].SetPositionY(fRowY - 6f);
							this.m_hButtonTextArray[i].SetText(global::SGLocalization.TEXT[this.m_nFirstHintTextID + i]);
						}
						else
						{
							this.m_hTimeSinceHintReveal[i] = 0f;
							// Row 0, or the first unrevealed row after a revealed one, gets 0.5
							// and later rows get 0.1, so the next hint to open stands out.
							this.m_hButtonAlpha[i] = ((i != 0 && !this.m_hHintRevealed[i - 1]) ? 0.1f : 0.5f);
							this.m_hButtonArray[i].hRenderer.enabled = true;
							this.m_hButtonTextArray[i].SetPositionY(fRowY - 26f);
							SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[i], 0f);
						}
						// Only rows with another row after them get a separator.
						this.m_hSeparatorArray[i].hRenderer.enabled = (i < this.m_nCurrentHintCount - 1);
					}
				}
				else
				{
					this.m_nCurrentScenarioIndex = nHintScenarioIndex;
					for (int j = 0; j < 10; j++)
					{
						this.m_hHintRevealed[j] = false;
						this.m_hTimeSinceHintReveal[j] = 0f;
					}
					this.m_nCurrentHintCount = this.SCENARIO_HINT_COUNT[this.m_nCurrentScenarioIndex];
					// Example: for scenario 2 the first hint UID is the first hint's UID plus 2 +
					// 1, which skips the three hints of scenarios 0 and 1.
					this.m_nFirstHintTextID = global::SGLocalization.GetUID(global::SGLocalization.SGT_HINTSCENARIO_01_HINT_01);
					for (int k = 0; k < this.m_nCurrentScenarioIndex; k++)
					{
						this.m_nFirstHintTextID += this.SCENARIO_HINT_COUNT[k];
					}
					this.m_hHintScenarioTitle.Show();
					this.m_hHintScenarioTitle.SetTextAlphaColor(0f);
					// Scenario titles follow the first title's UID one after another.
					this.m_hHintScenarioTitle.SetText(global::SGLocalization.TEXT[global::SGLocalization.GetUID(global::SGLocalization.SGT_HINTSCENARIO_01) + this.m_nCurrentScenarioIndex]);
					for (int l = 0; l < this.m_nCurrentHintCount; l++)
					{
						this.m_hButtonAlpha[l] = ((l != 0) ? 0.1f : 0.5f);
						this.m_hButtonArray[l].hRenderer.enabled = true;
						this.m_hSeparatorArray[l].hRenderer.enabled = (l < this.m_nCurrentHintCount - 1);
						SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[l], 0f);
						this.m_hButtonTextArray[l].Show();
						this.m_hButtonTextArray[l].SetTextAlphaColor(0f);
						float fRowY = this.m_hParent.hTransitionData.vPosition.y - 140f - (float)l * 100f;
						this.m_hButtonTextArray[l].SetPositionY(fRowY - 26f);
						// Each unrevealed row shows a reveal prompt, with a separate text for each
						// row position.
						this.m_hButtonTextArray[l].SetText(global::SGLocalization.TEXT[global::SGLocalization.GetUID(global::SGLocalization.SGT_HINT_REVEAL_01) + l]);
					}
					// Up to two rows fit without scrolling. Otherwise the range is the depth of
					// the last row plus 200; for example, four hints put row 3 at -440, giving
					// 640.
					if (this.m_nCurrentHintCount < 3)
					{
						base.SetupPageScroll(0f);
					}
					else
					{
						base.SetupPageScroll(Mathf.Abs(this.m_hButtonArray[this.m_nCurrentHintCount - 1].vTransitionInitialPos.y) + 200f);
					}
				}
			}
			base.OnPageShow();
		}

		public override void OnPageTransitionUpdate(float fInterpolator)
		{
			base.OnPageTransitionUpdate(fInterpolator);
			this.m_hHintScenarioTitle.SetTextAlphaColor(fInterpolator);
			for (int i = 0; i < this.m_nCurrentHintCount; i++)
			{
				// Example: halfway through a fade, a row with alpha 0.1 is drawn at 0.05.
				float fButtonAlpha = fInterpolator * this.m_hButtonAlpha[i];
				this.m_hButtonTextArray[i].SetTextAlphaColor(fButtonAlpha);
				// Quads with a disabled renderer are skipped.
				if (this.m_hButtonArray[i].hRenderer.enabled)
				{
					SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[i], fButtonAlpha);
				}
				if (this.m_hSeparatorArray[i].hRenderer.enabled)
				{
					SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hSeparatorArray[i], fButtonAlpha);
				}
			}
		}

		protected override void OnPageScroll(float fContentOffset, float fContentDeltaOffset, bool bOnPageShow)
		{
			base.OnPageScroll(fContentOffset, fContentDeltaOffset, bOnPageShow);
			this.m_hHintScenarioTitle.SetSwipeOffsetY(fContentOffset);
			for (int i = 0; i < this.m_nCurrentHintCount; i++)
			{
				this.m_hButtonTextArray[i].SetSwipeOffsetY(fContentOffset);
				// Positions are rebuilt from the initial Y each time, so offsets do not build up.
				this.m_hButtonArray[i].hTransitionData.vPosition.y = this.m_hButtonArray[i].vTransitionInitialPos.y + fContentOffset;
				this.m_hButtonArray[i].hTransform.localPosition = this.m_hButtonArray[i].hTransitionData.vPosition;
				this.m_hSeparatorArray[i].hTransitionData.vPosition.y = this.m_hSeparatorArray[i].vTransitionInitialPos.y + fContentOffset;
				this.m_hSeparatorArray[i].hTransform.localPosition = this.m_hSeparatorArray[i].hTransitionData.vPosition;
			}
		}
	}
}
