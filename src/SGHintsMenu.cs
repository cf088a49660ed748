public partial class SGGameLogic : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Hints menu that holds one SGHintPage under the menu's parent object and passes reset, show,
	/// transition and per-frame update on to it.
	/// </summary>
	public class SGHintsMenu : global::SGGameLogic.SGCompanionMenu
	{
		/// <summary>
		/// Matches the 23 entries of the hint page's per-scenario count table.
		/// </summary>
		public const int HINT_SCENARIO_COUNT = 23;

		/// <summary>
		/// Matches the ten row slots the hint page creates.
		/// </summary>
		public const int MAX_HINTS_PER_SCENARIO = 10;

		private global::SGGameLogic.SGHintPage m_hHintPage;

		public SGHintsMenu()
		{
		}

		public SGHintsMenu(int nID) : base(nID)
		{
			this.m_hMenuTitle.SetText(global::SGLocalization.TEXT[global::SGLocalization.SGT_MAINMENU_HINTS]);
			// The page is created with ID -1 and attached to this menu's parent object.
			this.m_hHintPage = new global::SGGameLogic.SGHintPage(-1, this.m_hParent);
		}

		public override void Reset()
		{
			base.Reset();
			this.m_hHintPage.Reset();
		}

		public override void OnMenuShow()
		{
			base.OnMenuShow();
			// Called each time the menu opens, after the menu's own show, so the page reads the
			// current scenario again.
			this.m_hHintPage.OnPageShow();
		}

		public override void OnMenuTransitionUpdate(bool bShow, float fInterpolator)
		{
			base.OnMenuTransitionUpdate(bShow, fInterpolator);
			// When hiding, the page fades over a 0.25-wide stretch of the interpolator starting at
			// 0.75, clamped to 0..1; when showing, it follows the
			// interpolator directly.
			float fPageInterpolator = bShow ? fInterpolator : UnityEngine.Mathf.Clamp01((fInterpolator - 0.75f) / 0.25f);
			this.m_hHintPage.OnPageTransitionUpdate(fPageInterpolator);
		}

		public override void OnMenuUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY)
		{
			base.OnMenuUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY);
			// The page gets no input once the menu is closing.
			if (!base.IsMenuCloseRequested())
			{
				int nUserData = -1;
				this.m_hHintPage.OnPageUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY, out nUserData);
			}
		}
	}
}
