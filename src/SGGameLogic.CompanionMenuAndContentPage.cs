/*
 * Runs an in-game companion overlay on top of Unity. SGCompanion.Update is a per-frame state
 * machine: it fades the active menu in, passes input to it while open, and fades it out and resets
 * once the menu asks to close. SGCompanionMenu supplies the shared title, icon and exit button,
 * and raises the close request that the state machine polls. SGCompanionContentPage adds a
 * three-part scroll bar with momentum, rubber-banding and a background texture scroll shared
 * through static fields. SGMapPinpointPath turns a room's world X position into a point along a
 * path of map pins.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////
//GameSection
///////////////////////////////////////////////////////////////////

		public partial class SGGameLogic : MonoBehaviour
		{
        	public partial class SGCompanion 
        	{
                /// <summary>
                /// Called once per frame. State 0 means idle, 1 fades out, 2 fades in and 3 means
                /// open. Each transition lasts 0.25 s and is timed by m_fStateTime, which GotoState
                /// is expected to reset.
                /// </summary>
                public void Update(float fDeltaTime)
                {
                    // The idle check returns before the timer advances, so m_fStateTime stays
                    // frozen while nothing is shown.
                    if(m_nState == 0)
                    {
                        return;
                    }

                    m_fStateTime += fDeltaTime;

                    switch(m_nState)
                    {
                        case 1:
                        {
                            // Fade-out runs the interpolator from 1 down to 0. For example, at 0.1
                            // s it is 1 - 0.1/0.25 = 0.6.
                            float fInterpolator = 1.0f - Mathf.Clamp01(m_fStateTime / 0.25f);
                            m_hMenuArray[m_nActiveMenuID].OnMenuTransitionUpdate(false, fInterpolator);

                            // Menu ID 0 leaves the seven parts alone; every other menu fades them,
                            // each scaled by its own entry in PART_BASEALPHA.
                            if(m_nActiveMenuID != 0)
                            {
                                for(int i = 0; i < 7; ++i)
                                {
                                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], fInterpolator * PART_BASEALPHA[i]); 
                                }
                            }
                            
                            // The test is strictly greater than 0.25, so the frame that reaches
                            // exactly 0.25 still draws with the interpolator clamped to 0 before
                            // Reset runs.
                            if(m_fStateTime > 0.25f)
                            {
                                Reset();
                            }
                        }
                        break;

                        case 2:
                        {
                            // Fade-in mirrors fade-out and runs from 0 up to 1 over the same 0.25
                            // s.
                            float fInterpolator = Mathf.Clamp01(m_fStateTime / 0.25f);
                            m_hMenuArray[m_nActiveMenuID].OnMenuTransitionUpdate(true, fInterpolator);

                            if(m_nActiveMenuID != 0)
                            {
                                for(int i = 0; i < 7; ++i)
                                {
                                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], fInterpolator * PART_BASEALPHA[i]); 
                                }
                            }

                            // Only after the fade-in ends does the menu receive input in state 3.
                            if(m_fStateTime > 0.25f)
                            {
                                GotoState(3);
                            }
                        }
                        break;
                            
                        case 3:
                        {
                            // The menu's own flag, set by its exit button or the Escape key, is
                            // what starts the fade-out.
                            if(m_hMenuArray[m_nActiveMenuID].IsMenuCloseRequested())
                            {
                                GotoState(1);
                            }
                            else
                            {
                                bool bTouchInProgress = false;
                                // The mouse position is normalised by the screen size before
                                // conversion to world space, so menus hit-test in the same world
                                // units as their parts.
                                float fInputWorldPosX = GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x / DeviceSpecific.SCREENWIDTH);
                                float fInputWorldPosY = GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y / DeviceSpecific.SCREENHEIGHT);
        
                                // This is press-edge detection. bTouchInProgress is true only on
                                // the first frame a touch is seen. m_bTouchReleaseRequired then
                                // holds it false until the touch count drops back to 0, so holding
                                // a press triggers a button once.
                                if(GameUtils.InputHandler.GetTouchCount() > 0)
                                {
                                    if(m_bTouchReleaseRequired == false)
                                    {
                                        bTouchInProgress = true;
                                    }
                                    
                                    m_bTouchReleaseRequired = true;
                                }
                                else
                                {
                                    m_bTouchReleaseRequired = false;
                                }

                                m_hMenuArray[m_nActiveMenuID].OnMenuUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY);
                            }                      
                        }
                        break;
                    }
                }
            }

            /// <summary>
            /// Base companion menu. It owns a parent object under maincamera/companion plus an
            /// icon, an exit button and a title. The exit button's alpha and scale respond to
            /// hover, and a press or Escape sets a close request for SGCompanion to poll.
            /// </summary>
            public class SGCompanionMenu
            {
                /// <summary>
                /// Remembers whether the pointer was over the exit button on the previous frame, so
                /// the mouseover sound plays only on the frame the hover starts.
                /// </summary>
                private bool m_bExitHighlighted = false;
                private bool m_bMenuCloseRequested = false;
                /// <summary>
                /// Current exit button alpha. It starts at COMPANION_MENU_BASE_ALPHA on show, rises
                /// while hovered up to 0.6, and falls back to the base alpha afterwards.
                /// </summary>
                private float m_fExitCurrentAlpha;
                private SGGameUtils.SGGameObject m_hIcon;
                private SGGameUtils.SGGameObject m_hExit;
                protected SGGameUI.SGTextRect m_hMenuTitle;
                protected SGGameUtils.SGGameObject m_hParent;

                /// <summary>
                /// These references are static, so they are looked up once with GameObject.Find and
                /// then shared by every menu instance.
                /// </summary>
                protected static SGCoreLogic                                            CoreLogic;
                protected static SGGameLogic                                            GameLogic;
                protected static SGGameUtils                                            GameUtils;
                protected static SGDeviceSpecific                                    DeviceSpecific;

                /// <summary>
                /// Creates no scene objects and leaves every handle null.
                /// </summary>
                public SGCompanionMenu()
                {
                    //do nothing...
                }

                public SGCompanionMenu(int nID)
                {
                    // Each reference is fetched only while still null, so later instances skip the
                    // scene search.
                    if(CoreLogic == null)
                    {
                        CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent(typeof(SGCoreLogic));
                    }

                    if(GameLogic == null)
                    {
                        GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent(typeof(SGGameLogic));
                    }

                    if(GameUtils == null)
                    {
                        GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent(typeof(SGGameUtils));
                    }

                    if(DeviceSpecific == null)
                    {
                        DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent(typeof(SGDeviceSpecific));
                    }

                    // ID 0 is the main menu and gets a wider, slightly lower layout than the
                    // others.
                    bool bMainMenu = nID == 0;

                    GameObject hCompanion = GameObject.Find("maincamera/companion");
                    // The parent object's name includes the ID, so each menu gets a separately
                    // named object under the companion.
                    m_hParent = GameUtils.GameObjectHandler.CreateSGGameObject("menu" + nID);
                    m_hParent.hTransform.parent = hCompanion.transform;
                    m_hParent.hGameObject.layer = 8;
                    // The parent sits 208 units up and slightly in front of the companion, on
                    // layer 8 like all of this menu's parts.
                    m_hParent.hTransitionData.vPosition = new Vector3(0.0f, 208.0f, -0.1f);
                    m_hParent.hTransform.localPosition = m_hParent.vTransitionInitialPos = m_hParent.hTransitionData.vPosition;

                    // The icon goes on the left, mirrored by the exit button on the right, at ±332
                    // for the main menu and ±236 otherwise.
                    float fPosX = !bMainMenu ? -236.0f : -332.0f;
                    float fPosY = !bMainMenu ? 52.0f : 42.0f;

                    m_hIcon = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
                    m_hIcon.hGameObject.name = "icon";
                    m_hIcon.hTransform.parent = m_hParent.hTransform;
                    m_hIcon.hGameObject.layer = 8;
                    m_hIcon.hTransform.localScale = m_hIcon.hTransitionData.vScale = m_hIcon.vTransitionInitialScale = new Vector3(32.0f, 32.0f, 1.0f);
                    m_hIcon.hTransform.localPosition = m_hIcon.hTransitionData.vPosition = m_hIcon.vTransitionInitialPos = new Vector3(fPosX, fPosY, -0.2f);
                    // The icon stays hidden until OnMenuShow, so building a menu shows nothing on
                    // screen.
                    m_hIcon.hRenderer.enabled = false;

                    float fPowerupPartUVOffset = 0.0f;
                    // IDs 1 to 5 shift the icon's fourth UV argument in 0.03125 steps; any other
                    // ID keeps 0. For example, ID 3 adds 0.09375, giving 0.34375.
                    switch(nID)
                    {
                        case 1:     fPowerupPartUVOffset = 0.03125f; break;
                        case 2:     fPowerupPartUVOffset = 0.06250f; break;
                        case 3:     fPowerupPartUVOffset = 0.09375f; break;
                        case 4:     fPowerupPartUVOffset = 0.12500f; break;
                        case 5:     fPowerupPartUVOffset = 0.15625f; break;
                    }
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hIcon.hMesh, 0.03125f, 0.03125f, 0.25f + fPowerupPartUVOffset, 0.96875f);

                    fPosX = !bMainMenu ? 236.0f : 332.0f;
                    fPosY = !bMainMenu ? 52.0f : 42.0f;

                    m_hExit = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
                    m_hExit.hGameObject.name = "exit";
                    m_hExit.hTransform.parent = m_hParent.hTransform;
                    m_hExit.hGameObject.layer = 8;
                    m_hExit.hTransform.localScale = m_hExit.hTransitionData.vScale = m_hExit.vTransitionInitialScale = new Vector3(32.0f, 32.0f, 1.0f);
                    m_hExit.hTransform.localPosition = m_hExit.hTransitionData.vPosition = m_hExit.vTransitionInitialPos = new Vector3(fPosX, fPosY, -0.2f);
                    // Like the icon, the exit button is hidden until the menu is shown. It uses a
                    // fixed UV offset of 0.21875.
                    m_hExit.hRenderer.enabled = false;
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hExit.hMesh, 0.03125f, 0.03125f, 0.21875f, 0.96875f);

                    float fTitlePosX = !bMainMenu ? -224.0f : -320.0f;
                    float fTitlePosY = !bMainMenu ? 258.0f : 248.0f;
                    m_hMenuTitle = new SGGameUI.SGTextRect();
                    // The title is anchored middle-left just above the icon, again with a separate
                    // position for the main menu.
                    m_hMenuTitle.Init(fTitlePosX, fTitlePosY, -1, 0, 12, TextAnchor.MiddleLeft, TextAlignment.Left, Color.white);
                    m_hMenuTitle.SetCustomDepth(-319.5f);
                    m_hMenuTitle.SetCustomRenderLayer(8);
                    // The title text is set to a dim grey level of 0.375.
                    m_hMenuTitle.SetTextColorSingleValue(0.375f);
                }

                /// <summary>
                /// Clears the close request as well as hiding the parts. If the flag stayed set,
                /// the next time this menu reached state 3 it would go straight back to fading out.
                /// </summary>
                public virtual void Reset()
                {
                    m_hMenuTitle.Hide();
                    m_bMenuCloseRequested = false;
                    m_hIcon.hRenderer.enabled = false;
                    m_hExit.hRenderer.enabled = false;
                }

                public void RequestMenuClose()
                {
                    m_bMenuCloseRequested = true;
                }

                public bool IsMenuCloseRequested()
                {
                    return m_bMenuCloseRequested;
                }

                /// <summary>
                /// Prepares the menu for the fade-in. The title, icon and exit button start fully
                /// transparent so OnMenuTransitionUpdate can raise them. The exit button's alpha
                /// and scale go back to base values so a highlight left from an earlier visit does
                /// not carry over.
                /// </summary>
                public virtual void OnMenuShow()
                {    
                    m_bExitHighlighted = false;
                    m_hMenuTitle.Show();
                    m_hMenuTitle.SetTextAlphaColor(0.0f);

                    m_hIcon.hRenderer.enabled = true;
                    m_hExit.hRenderer.enabled = true;
                    m_fExitCurrentAlpha = COMPANION_MENU_BASE_ALPHA;
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hIcon, 0.0f);
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hExit, 0.0f);

                    m_hExit.hTransitionData.vScale = m_hExit.vTransitionInitialScale;
                    m_hExit.hTransform.localScale = m_hExit.hTransitionData.vScale;
                }

                /// <summary>
                /// During fades, each part is scaled by the interpolator against its own target.
                /// The title goes to full alpha, the icon to the base alpha, and the exit button to
                /// whatever its current highlight alpha is.
                /// </summary>
                public virtual void OnMenuTransitionUpdate(bool bShow, float fInterpolator)
                {
                    m_hMenuTitle.SetTextAlphaColor(fInterpolator);
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hExit, fInterpolator * m_fExitCurrentAlpha);
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hIcon, fInterpolator * COMPANION_MENU_BASE_ALPHA);
                }

	            /// <summary>
	            /// Called each open frame. The exit button is hit-tested against the input point,
	            /// its highlight is animated, and a press or Escape becomes a close request.
	            /// </summary>
	            public virtual void OnMenuUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY)
                {
                    // The hit test uses the parent's transition position plus the exit button's
                    // initial local offset, not its live transform. The 16-unit radius is half the
                    // button's 32-unit scale.
                    float fPartWorldPosX = m_hParent.hTransitionData.vPosition.x + m_hExit.vTransitionInitialPos.x;
                    float fPartWorldPosY = m_hParent.hTransitionData.vPosition.y + m_hExit.vTransitionInitialPos.y;
                    if(GameLogic.IsPointsWithinRadius(fPartWorldPosX, fPartWorldPosY, fInputWorldPosX, fInputWorldPosY, 16.0f))
                    {
                        // While hovered, the alpha rises at 1 per second up to 0.6.
                        m_fExitCurrentAlpha += fDeltaTime;
                        m_fExitCurrentAlpha = Mathf.Min(m_fExitCurrentAlpha, 0.6f);
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hExit, m_fExitCurrentAlpha);

                        if(bTouchInProgress)
                        {
                            // Presses within 0.5 s of the last game view update request are
                            // ignored, so the button cannot fire during that window.
                            if(GameLogic.GetTimeSinceUpdateGameViewRequest() > 0.5f)
                            {
                                RequestMenuClose();
                                GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON, false);
                            }
                        }
                        else if(m_bExitHighlighted == false)
                        {
                            // The mouseover sound plays only when the hover begins without a
                            // press.
                            GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_DEFAULT, false);
                        }

                        m_bExitHighlighted = true;
                    }
                    else
                    {
                        m_bExitHighlighted = false;
                        // Away from the button, the alpha falls twice as fast as it rose and stops
                        // at COMPANION_MENU_BASE_ALPHA.
                        m_fExitCurrentAlpha -= (fDeltaTime * 2.0f);
                        m_fExitCurrentAlpha = Mathf.Max(m_fExitCurrentAlpha, COMPANION_MENU_BASE_ALPHA);
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hExit, m_fExitCurrentAlpha);
                    }

                    // Maps the alpha above base to a 0–1 growth factor, reaching 1 at one sixth of
                    // COMPANION_HIGHLIGHT_ALPHA above base. Both axes then grow by up to
                    // COMPANION_HIGHLIGHT_SCALEFACTOR times the initial x scale.
                    float fInterpolator = Mathf.Clamp01((m_fExitCurrentAlpha - COMPANION_MENU_BASE_ALPHA) / COMPANION_HIGHLIGHT_ALPHA * 6.0f);
                    m_hExit.hTransitionData.vScale.x = m_hExit.vTransitionInitialScale.x + (fInterpolator * m_hExit.vTransitionInitialScale.x * COMPANION_HIGHLIGHT_SCALEFACTOR);
                    m_hExit.hTransitionData.vScale.y = m_hExit.vTransitionInitialScale.y + (fInterpolator * m_hExit.vTransitionInitialScale.x * COMPANION_HIGHLIGHT_SCALEFACTOR);
                    m_hExit.hTransform.localScale = m_hExit.hTransitionData.vScale;

                    //handle remaining input...
                    if(!IsMenuCloseRequested())
                    {
                        // Escape follows the same 0.5 s rule as the button. The surrounding check
                        // keeps the push sound from playing again once a close is already pending.
                        if(Input.GetKeyUp(KeyCode.Escape))
                        {
                            if(GameLogic.GetTimeSinceUpdateGameViewRequest() > 0.5f)
                            {
                                RequestMenuClose();
                                GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON, false);
                            }
                        }
                    }
                } 
            }

            /// <summary>
            /// Base content page with vertical scrolling. Subclasses set m_hParent and call
            /// SetupPageScroll with their content height. OnPageUpdate turns input into a damped
            /// scroll velocity and offset, and OnPageScroll moves and deforms the three-part scroll
            /// bar and shifts the shared background mesh's UVs.
            /// </summary>
            public class SGCompanionContentPage
            {
                /// <summary>
                /// The scroll bar has three parts: a 16-unit top cap, a stretchable middle and a
                /// 16-unit bottom cap.
                /// </summary>
                private const int PAGESCROLL_PARTCOUNT = 3;
                private const float PAGESCROLL_BASE_ALPHA = 0.15f;
                /// <summary>
                /// How far the content may overshoot either end before clamping. Overshoot is drawn
                /// by shrinking the bar by up to 20 units.
                /// </summary>
                private const float PAGESCROLL_RUBBERBAND_LENGTH = 30.0f;

                private bool m_bPageScrollEnabled;
                /// <summary>
                /// Content distance from top to bottom, which is the page height minus the visible
                /// height. Zero when scrolling is off.
                /// </summary>
                private float m_fPageScrollMaxOffset;
                /// <summary>
                /// Distance the whole bar may travel down inside the visible area.
                /// </summary>
                private float m_fPageScrollPartMaxOffset;
                /// <summary>
                /// Content scroll offset: 0 is the top and m_fPageScrollMaxOffset the bottom. It
                /// may overshoot by up to PAGESCROLL_RUBBERBAND_LENGTH on either side.
                /// </summary>
                private float m_fCurrentPageScrollOffset;
                private float m_fCurrentPageScrollVelocity;
                private SGGameUtils.SGGameObject m_hPageScrollParent;
                private SGGameUtils.SGGameObject[] m_hPageScrollPartArray;

                protected SGGameUtils.SGGameObject m_hParent;

                protected static SGCoreLogic CoreLogic;
                protected static SGGameLogic GameLogic;
                protected static SGGameUtils GameUtils;
                protected static SGDeviceSpecific DeviceSpecific;
                /// <summary>
                /// Static, so the background mesh and its accumulated UV offset are shared by every
                /// page. SetCompanionBgndMesh must run before any page scrolls with bOnPageShow
                /// false.
                /// </summary>
                private static Mesh l_hCompanionBgndMeshInst;
                private static float l_fCompanionBgndMeshUVOffset;

                public SGCompanionContentPage()
                {
                    if(CoreLogic == null)
                    {
                        CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent(typeof(SGCoreLogic));
                    }

                    if(GameLogic == null)
                    {
                        GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent(typeof(SGGameLogic));
                    }

                    if(GameUtils == null)
                    {
                        GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent(typeof(SGGameUtils));
                    }

                    if(DeviceSpecific == null)
                    {
                        DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent(typeof(SGDeviceSpecific));
                    }
                }

                public static void SetCompanionBgndMesh(Mesh hMesh)
                {
                    l_hCompanionBgndMeshInst = hMesh;
                }

                /// <summary>
                /// Must be called after m_hParent has been created. The bar parts are built on the
                /// first call and reused later; each call only re-lays them out for the new content
                /// height.
                /// </summary>
                protected void SetupPageScroll(float fPageHeight)
                {
                    // The visible height runs from the scene's bottom edge up to the page parent,
                    // less 32 units of margin.
                    float fPageVisHeight = DeviceSpecific.GAMESCENE_HALFHEIGHT + m_hParent.hTransitionData.vPosition.y - 32.0f;
                    
                    if(m_hPageScrollParent == null)
                    {
                        m_hPageScrollParent = GameUtils.GameObjectHandler.CreateSGGameObject("scrollpartparent");
                        m_hPageScrollParent.hTransform.parent = m_hParent.hTransform;
                        m_hPageScrollParent.hGameObject.layer = 8;
                        m_hPageScrollParent.hTransform.localScale = m_hPageScrollParent.hTransitionData.vScale = m_hPageScrollParent.vTransitionInitialScale = Vector3.one;
                        m_hPageScrollParent.hTransform.localPosition = m_hPageScrollParent.hTransitionData.vPosition = m_hPageScrollParent.vTransitionInitialPos = Vector3.zero;

                        m_hPageScrollPartArray = new SGGameUtils.SGGameObject[PAGESCROLL_PARTCOUNT];
                        for(int i = 0; i < PAGESCROLL_PARTCOUNT; ++i)
                        {
                            m_hPageScrollPartArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
                            m_hPageScrollPartArray[i].hGameObject.name = "pagescroll";
                            m_hPageScrollPartArray[i].hTransform.parent = m_hPageScrollParent.hTransform;
                            m_hPageScrollPartArray[i].hGameObject.layer = 8;
                            m_hPageScrollPartArray[i].hRenderer.enabled = false;
                            // Each of the three parts takes a different row of the UI material:
                            // the fifth UV argument drops by 0.015625 per part.
                            GameUtils.GameObjectHandler.SetPolygonUV(m_hPageScrollPartArray[i].hMesh, 0.015625f, 0.015625f, 0.0f, 0.953125f - (i * 0.015625f));
                        }
                    }

                    // A bar is shown only when the content is taller than the visible area.
                    if(fPageHeight > fPageVisHeight)
                    {
                        float fPosX = 248.0f;
                        float fPosY = 16.0f;
                        float fScaleY = 16.0f;
                        for(int i = 0; i < PAGESCROLL_PARTCOUNT; ++i)
                        {
                            if( i == 1)
                            {
                                // The middle part shows the visible share of the content, kept
                                // between 32 units and the full visible height. For example,
                                // visible 400 and page 800 give 400 × 0.5 = 200.
                                fScaleY = Mathf.Clamp(fPageVisHeight * (fPageVisHeight / fPageHeight), 32.0f, fPageVisHeight);
                            }
                            else
                            {
                                fScaleY = 16.0f;
                            }

                            // Each part is stacked under the previous one by half of each height.
                            // This reads the previous part's transition scale, set in the previous
                            // iteration, so the loop order matters. With a 200-unit middle part:
                            // middle y = 16 - 100 - 8 = -92, and bottom y = -92 - 8 - 100 = -200.
                            if(i > 0)
                            {
                                fPosY -= fScaleY * 0.5f;
                                fPosY -= m_hPageScrollPartArray[i - 1].hTransitionData.vScale.y * 0.5f;
                            }

                            m_hPageScrollPartArray[i].hTransform.localPosition = m_hPageScrollPartArray[i].hTransitionData.vPosition = m_hPageScrollPartArray[i].vTransitionInitialPos = new Vector3(fPosX, fPosY, 0.0f);
                            m_hPageScrollPartArray[i].hTransform.localScale = m_hPageScrollPartArray[i].hTransitionData.vScale = m_hPageScrollPartArray[i].vTransitionInitialScale = new Vector3(16.0f, fScaleY, 1.0f);
                        }

                        m_bPageScrollEnabled          = true;
                        m_fPageScrollMaxOffset        = fPageHeight - fPageVisHeight;
                        // Bar travel is the visible height minus the distance between the top and
                        // bottom part centres, plus 32. Continuing the example: 400 - 216 + 32 =
                        // 216, with m_fPageScrollMaxOffset = 800 - 400 = 400.
                        m_fPageScrollPartMaxOffset    = fPageVisHeight - (m_hPageScrollPartArray[0].vTransitionInitialPos.y - m_hPageScrollPartArray[2].vTransitionInitialPos.y) + 32.0f;

                    }
                    else
                    {
                        m_bPageScrollEnabled          = false;
                        m_fPageScrollMaxOffset        = 0.0f;
                        m_fPageScrollPartMaxOffset    = 0.0f;

                        for(int i = 0; i < PAGESCROLL_PARTCOUNT; ++i)
                        {
                            m_hPageScrollPartArray[i].hRenderer.enabled = false;
                        }
                        // With scrolling off, the base OnPageScroll does nothing, so this call
                        // only matters to overrides.
                        OnPageScroll(0.0f, 0.0f, true);
                    }
                }
                
                /// <summary>
                /// Hides the bar. When scrolling is off the parts are already hidden.
                /// </summary>
                public virtual void Reset()
                {
                    if(m_bPageScrollEnabled)
                    {
                        for(int i = 0; i < PAGESCROLL_PARTCOUNT; ++i)
                        {
                            m_hPageScrollPartArray[i].hRenderer.enabled = false;
                        }
                    }
                }

                /// <summary>
                /// Gets the normalized content offset. 0 is at the top of the content, 1 is all the way at the bottom.
                /// </summary>
                /// <returns>
                /// The normalized content offset.
                /// </returns>
                public float GetNormalizedContentOffset()
                {
                    if(m_bPageScrollEnabled)
                    {
                        // Derived from how far the bar parent has moved, not from the content
                        // offset, so overshoot is clamped. For example, a 108-unit shift with 216
                        // of travel gives 0.5.
                        return Mathf.Clamp01(Mathf.Abs(m_hPageScrollParent.hTransitionData.vPosition.y - m_hPageScrollParent.vTransitionInitialPos.y) / m_fPageScrollPartMaxOffset);
                    }

                    return 0.0f;
                }
                
                /// <summary>
                /// Returns the page to the top with no momentum. The bar is left visible but
                /// transparent so OnPageTransitionUpdate can fade it in.
                /// </summary>
                public virtual void OnPageShow()
                {
                    if(m_bPageScrollEnabled)
                    {
                        m_fCurrentPageScrollOffset = 0.0f;
                        m_fCurrentPageScrollVelocity = 0.0f;
                        OnPageScroll(0.0f, 0.0f, true);

                        for(int i = 0; i < PAGESCROLL_PARTCOUNT; ++i)
                        {
                            m_hPageScrollPartArray[i].hRenderer.enabled = true;
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPageScrollPartArray[i], 0.0f);
                        }
                    }  
                }
                
                public virtual void OnPageTransitionUpdate(float fInterpolator)
                {
                    if(m_bPageScrollEnabled)
                    {
                        for(int i = 0; i < PAGESCROLL_PARTCOUNT; ++i)
                        {
                            // The bar fades toward PAGESCROLL_BASE_ALPHA (0.15), never toward full
                            // opacity.
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPageScrollPartArray[i], fInterpolator * PAGESCROLL_BASE_ALPHA);
                        }
                    }  
                }
                
                protected virtual void OnPageScroll(float fContentOffset, float fContentDeltaOffset, bool bOnPageShow)
                {
                    if(m_bPageScrollEnabled)
                    {
                        // Maps the content offset onto bar travel. For example, offset 200 of 400
                        // with 216 of travel moves the bar parent down 108. Overshoot is clamped
                        // here and shown by deformation below instead.
                        float fPartOffset = Mathf.Clamp01(fContentOffset / m_fPageScrollMaxOffset) * m_fPageScrollPartMaxOffset;
                        m_hPageScrollParent.hTransitionData.vPosition.y = m_hPageScrollParent.vTransitionInitialPos.y - fPartOffset;
                        m_hPageScrollParent.hTransform.localPosition = m_hPageScrollParent.hTransitionData.vPosition;

                        //Handle rubberbanding...
                        if(fContentOffset < 0.0f)
                        {
                            // Past the top, overshoot of up to 30 shrinks the bar by up to 20
                            // units. For example, offset -15 gives 10: the middle shrinks by 10
                            // and moves up 5, and the bottom cap moves up 10, so the bar
                            // compresses toward its top.
                            float fRubberbandAmount = Mathf.Clamp01(fContentOffset / -PAGESCROLL_RUBBERBAND_LENGTH) * 20.0f;
                            m_hPageScrollPartArray[1].hTransitionData.vScale.y = m_hPageScrollPartArray[1].vTransitionInitialScale.y - fRubberbandAmount;
                            m_hPageScrollPartArray[1].hTransitionData.vPosition.y = m_hPageScrollPartArray[1].vTransitionInitialPos.y + fRubberbandAmount * 0.5f;
                            m_hPageScrollPartArray[2].hTransitionData.vPosition.y = m_hPageScrollPartArray[2].vTransitionInitialPos.y + fRubberbandAmount;
                        }
                        else if(fContentOffset > m_fPageScrollMaxOffset)
                        {
                            // Past the bottom the same happens in mirror image: the middle moves
                            // down and the top cap moves down by the full amount.
                            float fRubberbandAmount = Mathf.Clamp01((fContentOffset - m_fPageScrollMaxOffset) / PAGESCROLL_RUBBERBAND_LENGTH) * 20.0f;
                            m_hPageScrollPartArray[1].hTransitionData.vScale.y = m_hPageScrollPartArray[1].vTransitionInitialScale.y - fRubberbandAmount;
                            m_hPageScrollPartArray[1].hTransitionData.vPosition.y = m_hPageScrollPartArray[1].vTransitionInitialPos.y - fRubberbandAmount * 0.5f;
                            m_hPageScrollPartArray[0].hTransitionData.vPosition.y = m_hPageScrollPartArray[0].vTransitionInitialPos.y - fRubberbandAmount;
                        }
                        else
                        {
                            // Within range, every part returns to its laid-out position and scale,
                            // which undoes any earlier rubber-band deformation.
                            for(int i = 0; i < PAGESCROLL_PARTCOUNT; ++i)
                            {
                                m_hPageScrollPartArray[i].hTransitionData.vScale = m_hPageScrollPartArray[i].vTransitionInitialScale;
                                m_hPageScrollPartArray[i].hTransitionData.vPosition = m_hPageScrollPartArray[i].vTransitionInitialPos;
                            }
                        }

                        for(int i = 0; i < PAGESCROLL_PARTCOUNT; ++i)
                        {
                            m_hPageScrollPartArray[i].hTransform.localScale = m_hPageScrollPartArray[i].hTransitionData.vScale;
                            m_hPageScrollPartArray[i].hTransform.localPosition = m_hPageScrollPartArray[i].hTransitionData.vPosition;
                        }

                        // The background scrolls with the content delta at 1/1024 UV per unit. It
                        // is skipped on show, so returning a page to the top does not move the
                        // background.
                        if(!bOnPageShow)
                        {
                            l_fCompanionBgndMeshUVOffset -= fContentDeltaOffset / 1024.0f;
                            GameUtils.GameObjectHandler.SetPolygonUV(l_hCompanionBgndMeshInst, 0.5f, 0.78125f, 0.484375f, l_fCompanionBgndMeshUVOffset);
                        }
                    }  
                }
                
                /// <summary>
                /// The base page reports no selection through nUserData (-1). Only one input source
                /// drives each frame, in this order: Up/PageUp, Down/PageDown, touch, then the
                /// scroll wheel.
                /// </summary>
                public virtual void OnPageUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY, out int nUserData)
                {
                    nUserData = -1;

                    if(m_bPageScrollEnabled)
                    {
                        //adjust velocity depending on if we're reaching screen bounds...
                        float fAcceleration = 0.0f;
                        float fVelocityModifier = 1.0f;
                        bool bEnableVelocity = false;
                        // Wheel input is scaled and clamped to ±2. For example, an axis value of
                        // 0.1 gives 8, clamped to 2.
                        float fScrollingInputDelta = Mathf.Clamp(Input.GetAxis("Mouse ScrollWheel") * 80.0f, -2.0f, 2.0f);

                        if(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.PageUp))
                        {
                            // Holding up cancels any downward momentum, and also any momentum once
                            // the overshoot past the top exceeds 15 units, so the push restarts
                            // from rest.
                            if(m_fCurrentPageScrollVelocity > 0.0f || m_fCurrentPageScrollOffset < -15.0f)
                            {
                                m_fCurrentPageScrollVelocity = 0.0f;
                            }

                            bEnableVelocity = true;
                            // Keys accelerate at 3000 units per second squared, negative toward
                            // the top.
                            fAcceleration = fDeltaTime * -3000.0f;
                        }
                        else if(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.PageDown))
                        {
                            if(m_fCurrentPageScrollVelocity < 0.0f || m_fCurrentPageScrollOffset > (m_fPageScrollMaxOffset + 15.0f))
                            {
                                m_fCurrentPageScrollVelocity = 0.0f;
                            }

                            bEnableVelocity = true;
                            fAcceleration = fDeltaTime * 3000.0f;
                        }
                        else if(GameUtils.InputHandler.GetTouchCount() > 0)
                        {
                            // Touch drag is converted from a normalised Y delta to scene units and
                            // amplified tenfold into acceleration. A drag against the current
                            // motion cancels the momentum.
                            float fDeltaOffset = GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY() * DeviceSpecific.GAMESCENE_HEIGHT;
                            bEnableVelocity = true;
                            fAcceleration = fDeltaOffset * 10.0f;

                            if(m_fCurrentPageScrollVelocity < 0.0f && fAcceleration > 0.5f || m_fCurrentPageScrollVelocity > 0.0f && fAcceleration < -0.5f)
                            {
                                m_fCurrentPageScrollVelocity = 0.0f;
                            }                         
                        }
                        else if(Mathf.Abs(fScrollingInputDelta) > 0.1f)
                        {
                            bEnableVelocity = true;
                            // A positive wheel delta pushes toward the top. For example, a clamped
                            // 2 gives an acceleration of -340.
                            fAcceleration = fScrollingInputDelta * -170.0f; 

                            if(m_fCurrentPageScrollVelocity < 0.0f && fAcceleration > 0.5f || m_fCurrentPageScrollVelocity > 0.0f && fAcceleration < -0.5f)
                            {
                                m_fCurrentPageScrollVelocity = 0.0f;
                            }  
                        }

                        // Pushing further into an overshoot is damped linearly to nothing at 21
                        // units. For example, offset -10.5 halves the acceleration.
                        if(m_fCurrentPageScrollOffset < 0.0f && fAcceleration < -0.5f)
                        {
                            fVelocityModifier = 1.0f - Mathf.Clamp01(m_fCurrentPageScrollOffset / -21.0f);
                        }
                        else if(m_fCurrentPageScrollOffset > m_fPageScrollMaxOffset && fAcceleration > 0.5f)
                        {
                            fVelocityModifier = 1.0f - Mathf.Clamp01((m_fCurrentPageScrollOffset - m_fPageScrollMaxOffset) / 21.0f);
                        }

                        m_fCurrentPageScrollVelocity += fAcceleration * fVelocityModifier;
                        m_fCurrentPageScrollVelocity = Mathf.Clamp(m_fCurrentPageScrollVelocity, -6000.0f, 6000.0f);
                        // Velocity is capped at ±6000, then decays toward 0 by a fraction of 8 ×
                        // dt each frame, about 13% at 60 frames per second.
                        m_fCurrentPageScrollVelocity = Mathf.Lerp(m_fCurrentPageScrollVelocity, 0.0f, Mathf.Clamp01(fDeltaTime * 8.0f));

                        float fOldPageScrollOffset = m_fCurrentPageScrollOffset;

                        m_fCurrentPageScrollOffset += m_fCurrentPageScrollVelocity * fDeltaTime;
                        // The offset is hard-limited to 30 units of overshoot at either end.
                        m_fCurrentPageScrollOffset = Mathf.Clamp(m_fCurrentPageScrollOffset, -PAGESCROLL_RUBBERBAND_LENGTH, m_fPageScrollMaxOffset + PAGESCROLL_RUBBERBAND_LENGTH);

                        // Spring-back toward the nearest bound happens only with no active input,
                        // so the user can hold the page in overshoot.
                        if(!bEnableVelocity)
                        {
                            if(m_fCurrentPageScrollOffset < 0.0f)
                            {
                                m_fCurrentPageScrollOffset = Mathf.Lerp(m_fCurrentPageScrollOffset, 0.0f, Mathf.Clamp01(fDeltaTime * 12.0f));
                            }
                            else if(m_fCurrentPageScrollOffset > m_fPageScrollMaxOffset)
                            {
                                m_fCurrentPageScrollOffset = Mathf.Lerp(m_fCurrentPageScrollOffset, m_fPageScrollMaxOffset, Mathf.Clamp01(fDeltaTime * 12.0f));
                            }
                        }
                        
                        // Passes the frame's change in offset so the shared background scrolls by
                        // the same amount.
                        OnPageScroll(m_fCurrentPageScrollOffset, m_fCurrentPageScrollOffset - fOldPageScrollOffset, false);
                    }
                }
            }

            /// <summary>
            /// Holds a list of map pin positions, each paired with a world X coordinate, and
            /// interpolates between neighbouring pins to place a marker for a given room position.
            /// </summary>
            public class SGMapPinpointPath
            {
                /// <summary>
                /// Fixed at construction. It sizes both arrays and bounds every index accepted by
                /// AddWorldCoordData.
                /// </summary>
                private readonly int m_nDataCount;
                private float[] m_hWorldCoordDataArray;
                private Vector3[] m_hPinPointPositionArray;
                private static SGGameLogic GameLogic;
                private static SGGameUtils GameUtils;
                private static SGDeviceSpecific DeviceSpecific;

                public SGMapPinpointPath()
                {
                    //do nothing...
                }

                /// <summary>
                /// Builds the "map_points" mesh collection only to read pin positions. Each index i
                /// is matched to the first object whose name contains the prefix, an underscore and
                /// i as at least two digits. For example, prefix "a" with i = 7 looks for "a_07".
                /// After reading, every created object is released.
                /// </summary>
                public SGMapPinpointPath(int nDataCount, string sPrefix)
                {
                    if(GameLogic == null)
                    {
                        GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent(typeof(SGGameLogic));
                    }

                    if(GameUtils == null)
                    {
                        GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent(typeof(SGGameUtils));
                    }

                    if(DeviceSpecific == null)
                    {
                        DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent(typeof(SGDeviceSpecific));
                    }

                    m_nDataCount = nDataCount;
                    m_hWorldCoordDataArray = new float[m_nDataCount];
                    m_hPinPointPositionArray = new Vector3[m_nDataCount];

                    SGGameUtils.SGGameObject[] hPinPointArray = GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("map_points", sPrefix, ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX);

                    for(int i = 0; i < m_nDataCount; ++i)
                    {
                        // The world coordinate starts at 0 until AddWorldCoordData sets it. The
                        // position keeps z at 0 and stays at the origin when no name matches.
                        m_hWorldCoordDataArray[i] = 0.0f;
                        ref Vector3 vPinPointPosition = ref m_hPinPointPositionArray[i];
                        vPinPointPosition = Vector3.zero;

                        for(int j = 0; j < m_nDataCount; ++j)
                        {
                            if(hPinPointArray[j].hGameObject.name.Contains(sPrefix + "_" + i.ToString("d2")))
                            {
                                m_hPinPointPositionArray[i].x = hPinPointArray[j].hTransitionData.vPosition.x;
                                m_hPinPointPositionArray[i].y = hPinPointArray[j].hTransitionData.vPosition.y;
                                break;
                            }
                        }
                    }

                    for(int i = 0; i < m_nDataCount; ++i)
                    {
                        hPinPointArray[i].Release();
                    }
                }

                /// <summary>
                /// Out-of-range indices are ignored without error.
                /// </summary>
                public void AddWorldCoordData(int nIndex, float fValue)
                {
                    if(nIndex < 0 || nIndex >= m_nDataCount)
                    {
                        return;
                    }

                    m_hWorldCoordDataArray[nIndex] = fValue;
                }

                /// <summary>
                /// Finds the first stored coordinate at or beyond the given X and lerps from the
                /// previous pin toward that pin. For example, coordinates 0, 100 and 300 with X =
                /// 200 give t = (200-100)/200 = 0.5, the midpoint of pins 1 and 2. Vector3.Lerp
                /// clamps t, so an X below the first coordinate yields pin 0. An X beyond every
                /// coordinate leaves the result at Vector3.zero.
                /// </summary>
                public Vector3 GetPinPointPosition(float fRoomWorldPosX)
                {
                    Vector3 vPinPointPosition = Vector3.zero;

                    if(m_nDataCount > 1)
                    {
                        for(int i = 1; i < m_nDataCount; ++i)
                        {
                            if(fRoomWorldPosX <= m_hWorldCoordDataArray[i])
                            {
                                float fInterpolator = (fRoomWorldPosX - m_hWorldCoordDataArray[i - 1]) / (m_hWorldCoordDataArray[i] - m_hWorldCoordDataArray[i - 1]);
                                vPinPointPosition = Vector3.Lerp(m_hPinPointPositionArray[i - 1], m_hPinPointPositionArray[i], fInterpolator);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With a single pin, that pin is returned whatever the X value.
                        vPinPointPosition = m_hPinPointPositionArray[0];
                    }

                    return vPinPointPosition;
                }
            }
        }
