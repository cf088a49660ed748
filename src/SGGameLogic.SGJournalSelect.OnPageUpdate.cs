/*
 * Runs each frame for the journal list's 95 entry buttons. It hit-tests the pointer against each
 * button, fades each button's highlight in or out, and reports a pick through nUserData when a
 * touch ends over a button. The touch flag is re-read from the input handler, and last frame's
 * flag is kept so that a release shows up as pressed-then-not. A hover sound plays when the
 * hovered button changes, at most once per 0.08 s.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGJournalSelect : SGGameLogic.SGCompanionContentPage
	{
		public override void OnPageUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY, out int nUserData)
		{
			base.OnPageUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY, out nUserData);
			if (this.m_bFirstTime)
			{
				this.m_bFirstTime = false;
				SGGameLogic.SGCompanionContentPage.GameLogic.PlayGameAudio(SFX_COMPANION_JOURNAL_FIRSTTIME, false);
			}
			bTouchInProgress = (SGGameLogic.SGCompanionContentPage.GameUtils.InputHandler.GetTouchCount() > 0);
			int nHoverIndex = -1;
			for (int i = 0; i < 95; i++)
			{
				Rect rect = default(Rect);
				rect.x = this.m_hButtonArray[i].hRenderer.bounds.min.x;
				rect.y = this.m_hButtonArray[i].hRenderer.bounds.min.y;
				// The hit area is the renderer bounds with 64 units cut off the right edge.
				rect.width = this.m_hButtonArray[i].hRenderer.bounds.max.x - this.m_hButtonArray[i].hRenderer.bounds.min.x - 64f;
				rect.height = this.m_hButtonArray[i].hRenderer.bounds.max.y - this.m_hButtonArray[i].hRenderer.bounds.min.y;
				if (!this.m_bIgnoreNextTouchRelease && rect.Contains(new Vector2(fInputWorldPosX, fInputWorldPosY)))
				{
					nHoverIndex = i;
					// Alpha grows by 2 per second and is clamped to 0.4, so a full highlight takes
					// 0.2 s; at 0.4 the text slides 10 units right.
					this.m_hHighlightAlpha[i] += fDeltaTime * 2f;
					if (!bTouchInProgress && this.m_bLastFrameTouchInProgress)
					{
						nUserData = i;
						SGGameLogic.SGCompanionContentPage.GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON, false);
					}
				}
				else
				{
					this.m_hHighlightAlpha[i] -= fDeltaTime * 2f;
				}
				// This is checked before the clamp, so an alpha that fell to zero or below hides
				// the highlight and is then reset to 0.
				this.m_hHighlightArray[i].hRenderer.enabled = (this.m_hHighlightAlpha[i] > 0f);
				this.m_hHighlightAlpha[i] = Mathf.Clamp(this.m_hHighlightAlpha[i], 0f, 0.4f);
				if (this.m_hHighlightArray[i].hRenderer.enabled)
				{
					float fSmoothInterpolator = SGGameLogic.SGCompanionContentPage.GameUtils.GetSmoothInterpolator(this.m_hHighlightAlpha[i] / 0.4f);
					this.m_hButtonTextArray[i].SetSwipeOffsetX(fSmoothInterpolator * 10f);
					SGGameLogic.SGCompanionContentPage.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hHighlightArray[i], this.m_hHighlightAlpha[i]);
				}
				// A pick stops the loop, so later buttons' highlights are not updated this frame.
				if (nUserData != -1)
				{
					break;
				}
			}
			this.m_fTimeSinceHighlightChange += fDeltaTime;
			if (this.m_nHighlightIndex != nHoverIndex)
			{
				if (nHoverIndex != -1 && this.m_fTimeSinceHighlightChange > 0.08f)
				{
					this.m_fTimeSinceHighlightChange = 0f;
					SGGameLogic.SGCompanionContentPage.GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_JOURNALENTRY, false);
				}
				this.m_nHighlightIndex = nHoverIndex;
			}
			this.m_bLastFrameTouchInProgress = bTouchInProgress;
			// Once the touch ends, hovering is allowed again.
			if (!bTouchInProgress)
			{
				this.m_bIgnoreNextTouchRelease = false;
				this.m_fTouchBeginDeltaScrollOffset = 0f;
			}
		}
	}
}
