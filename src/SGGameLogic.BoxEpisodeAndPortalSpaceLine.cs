/*
 * Runs the closing episode of the game as a state machine that moves from the article to the
 * knife, then the credits, then a restart prompt. It also sets up one line of the portal space.
 * Update advances the active state each frame and calls GotoState when a time or scroll threshold
 * is crossed. GotoState does each state's one-time setup, then resets the state timer. The content
 * is built by LoadContent, which must run before Reset, ResetContent or GotoState touch any
 * instance. OnEpisodeBegin calls LoadContent first for that reason. The puzzle flags are the only
 * state kept across sessions, stored through the game profile.
 */
using UnityEngine;
using System;

public partial class SGGameLogic : MonoBehaviour
{
    /// <summary>
    /// Episode logic for the box contents. m_nState is -1 after Reset and then runs from
    /// STATE_Article up to STATE_Complete. The episode counts as active while the state is 0 to 3.
    /// </summary>
    public class SGBoxEpisode : SGEpisode
    {
        //--- state machine
        private const int STATE_Article =                                       0;
        /// <summary>
        /// The knife outro plays here. The credits-rolling check counts this state and
        /// STATE_Credits.
        /// </summary>
        private const int STATE_Knife =                                         1;
        private const int STATE_Credits =                                       2;
        private const int STATE_WalkAgain =                                     3;
        /// <summary>
        /// No GotoState case and no Update case handles this value. IsEpisodeFinished tests for it.
        /// </summary>
        private const int STATE_Complete =                                      4;

        //--- puzzle flags
        private const int FLAG_SHOW_BOXCODE =                                   1;

        //--- part indices
        private const int PART_ARTICLE =                                        0;
        /// <summary>
        /// Index order must match the lookups in LoadContent and the per-part loops, which run over
        /// 0 to PART_COUNT-1.
        /// </summary>
        private const int PART_NOTE =                                           1;
        private const int PART_KNIFE =                                          2;
        private const int PART_COUNT =                                          3;

        //--- scrolling
        private float m_fScrollVelocityY = 0f; 
        /// <summary>
        /// Vertical scroll position of the article. Update clamps it to 0..1830 while a touch is
        /// held. Thresholds on it decide which parts are visible and when the outro starts.
        /// </summary>
        private float m_fCurrentScrollOffsetY = 0f;
        /// <summary>
        /// Lets the touch branch tell a fresh touch from a continued drag, so a new touch starts
        /// with zero velocity.
        /// </summary>
        private bool m_bLastFrameTouchInProgress = false;
        
        //--- credits
        private const int CREDITS_TEXT_COUNT =                                  15;
        /// <summary>
        /// Seconds in STATE_Credits before the restart prompt. The last 2 seconds fade out the end
        /// logo.
        /// </summary>
        private const float CREDITS_TOTALTIME =                                 91.0f;
        /// <summary>
        /// Credits text rises at this many units per second, added to each entry's start Y.
        /// </summary>
        private const float CREDITS_TEXT_SCROLLSPEED =                          47.0f;
        /// <summary>
        /// Shifts every credits entry down by 500 at the start, so the first line begins below its
        /// listed position.
        /// </summary>
        private const float CREDITS_TEXT_INITIAL_OFFSET =                       -500.0f;
        /// <summary>
        /// After this many seconds the text stops scrolling and is hidden, and the end logo fades
        /// in over 5 seconds.
        /// </summary>
        private const float CREDITS_LOGO_FADEIN_TIME =                          72.0f;
        /// <summary>
        /// Start Y of each credits entry, one per text rect. The array needs CREDITS_TEXT_COUNT
        /// (15) values, because both loops index it by the same i.
        /// </summary>
        private readonly float[] m_hCreditsTextInitialPosY = new float[]
        {
            0.000f,
            -40.00f,
            -384.0f,
            -424.0f,
            -768.0f,
            -808.0f,
            -848.0f,
            -1152.0f,
            -1192.0f,
            -1536.0f,
            -1552.0f,
            -2220.0f,
            -2260.0f,
            -2604.0f,
            -2644.0f
        };
        /// <summary>
        /// Set and cleared only by Reset in this class. No code shown reads it.
        /// </summary>
        private bool m_bCreditsLogoFadeInRequest = false;
        /// <summary>
        /// Accumulated scroll of the credits text. For example, 72 s at 47 units/s gives 3384,
        /// which moves the last entry from -2644-500 to 240.
        /// </summary>
        private float m_fCurrentCreditsTextOffset = 0.000f;
        private SGGameUtils.SGGameObject m_hCreditsTheEnd;
        private SGGameUI.SGTextRect[] m_hCreditsTextArray;

        // knife outro
        private const float KNIFE_OUTRO_TOTALTIME =                             8.333334f;
        /// <summary>
        /// Passing this offset switches to STATE_Knife. It sits 88 past the bottom rubber-band
        /// edge, so during a drag the step is already damped to about 0.31.
        /// </summary>
        private const float KNIFE_OUTRO_TRIGGER_SCROLLOFFSET =                  1790.0f;
        private const float ARTICLE_MIN_SCROLLOFFSET =                          0.000f;
        private const float ARTICLE_MAX_SCROLLOFFSET =                          1830.0f;
        /// <summary>
        /// Offsets below this are the top rubber-band zone. Reset also starts the scroll here.
        /// </summary>
        private const float ARTICLE_RUBBERBAND_TOP_BEGIN =                      32.000f;
        /// <summary>
        /// Offsets above this are the bottom rubber-band zone. On release the scroll eases back
        /// toward this value.
        /// </summary>
        private const float ARTICLE_RUBBERBAND_BOTTOM_BEGIN =                   1702.0f;

        //--- restart
        private bool m_bRestartRequested = false;
        /// <summary>
        /// Counts up only after a restart is requested. It drives the 2 s text fade, and the
        /// restart fires past 4 s.
        /// </summary>
        private float m_fTimeSinceRestartRequest = 0.000f;
        private SGGameUI.SGTextRect m_hRestartText;
        
        //--- instances
        private SGGameUtils.SGGameObject m_hParent;
        /// <summary>
        /// Holds the article, note and knife, indexed by the PART_ constants. It is null while the
        /// content is unloaded.
        /// </summary>
        private SGGameUtils.SGGameObject[] m_hPartArray;
        /// <summary>
        /// Scratch transform values. The knife outro animation writes into it, and the knife
        /// transform is then copied from it.
        /// </summary>
        private SGGameUtils.SGTransitionData m_hCurrentTransitionData;
        private SGGameUtils.SGTransitionAnimation2D m_hKnifeOutroAnim;
        
        //--- helpers
        private static SGCoreLogic CoreLogic;
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;
        
        public SGBoxEpisode()
        {
            // Looks up the "core" object for each missing helper. The lookup fails if that scene
            // object or component is not present when the episode is built.
            if (CoreLogic == null) CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent(typeof(SGCoreLogic));
            if (GameLogic == null) GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent(typeof(SGGameLogic));
            if (GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent(typeof(SGGameUtils));
            if (DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent(typeof(SGDeviceSpecific));
        }
        
        /// <summary>
        /// Returns the episode to its pre-start values and sets the credits material scaler back to
        /// full. Scene objects are touched only if content has been loaded.
        /// </summary>
        public override void Reset()
        {
            // -1 means not started, so IsEpisodeActive is false and Update does nothing until
            // GotoState is called.
            m_nState = -1;
            // Puzzle flags are zeroed here. LoadState then reads the stored value back after
            // calling Reset.
            m_nPuzzleFlags = 0;
            m_fStateTime = 0.0f;

            m_fScrollVelocityY = 0.0f;
            m_fCurrentScrollOffsetY = ARTICLE_RUBBERBAND_TOP_BEGIN;
            m_bLastFrameTouchInProgress = false;

            m_fCurrentCreditsTextOffset = 0.0f;
            m_bCreditsLogoFadeInRequest = false;

            m_bRestartRequested = false;
            m_fTimeSinceRestartRequest = 0.0f;

            //--- reset global material color scalers
            GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_CREDITS, 1.0f);

            // Skipping this guard would dereference part and text arrays that are null before
            // LoadContent or after UnloadContent.
            if (m_bContentInitiated)
            {
                ResetContent();
            }
        }

        /// <summary>
        /// Puts every loaded instance back to its starting look. Parts are hidden and their
        /// transform and transition data restored from the stored initial scale and position. The
        /// logo is hidden at full vertex color, the restart and credits texts are hidden and moved
        /// back to their start Y, and the episode sounds are stopped.
        /// </summary>
        private void ResetContent()
        {
            m_hCurrentTransitionData.Reset();

            for (int i = 0; i < PART_COUNT; ++i)
            {
                m_hPartArray[i].hRenderer.enabled = false;
                // Chained assignment writes the same initial scale to both the live transform and
                // the transition data, so the two agree.
                m_hPartArray[i].hTransform.localScale = m_hPartArray[i].hTransitionData.vScale = m_hPartArray[i].vTransitionInitialScale;
                m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition = m_hPartArray[i].vTransitionInitialPos;
            }

            m_hCreditsTheEnd.hRenderer.enabled = false;
            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsTheEnd, 1.0f);

            m_hRestartText.Hide();

            for (int i = 0; i < CREDITS_TEXT_COUNT; ++i)
            {
                m_hCreditsTextArray[i].Hide();
                // Uses the same formula as the credits scroll in Update with zero offset, so a
                // replay starts from the same place.
                m_hCreditsTextArray[i].SetPositionY(m_hCreditsTextInitialPosY[i] + CREDITS_TEXT_INITIAL_OFFSET);
            }

            //--- sound stops
            GameLogic.StopGameAudio(MUSIC_SECOND_CREDITS);
            GameLogic.StopGameAudio(SFX_FUTUREBOX_SCROLL);
            GameLogic.StopGameAudio(MUSIC_AMBIENCE_INSIDEBOX);
        }
        
        /// <summary>
        /// Reset runs first so that stale runtime values from a previous run are cleared. The flags
        /// read afterwards are the only persisted state.
        /// </summary>
        public override void LoadState()
        {
            Reset();

            // When the quality setting preloads every episode, content is built now instead of at
            // OnEpisodeBegin. UnloadContent then keeps it.
            if (DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
            {
                LoadContent();
            }

            // Profile slot 13 holds this episode's puzzle flags. SaveState writes the same slot.
            m_nPuzzleFlags = CoreLogic.GameProfile.GetParam(13);
        }

        public override void SaveState()
        {
            CoreLogic.GameProfile.SetParam(13, m_nPuzzleFlags);
        }
        
        /// <summary>
        /// Builds all scene objects once, guarded by m_bContentInitiated. It ends with ResetContent
        /// so the new objects start in the same state as after a reset.
        /// </summary>
        public override void LoadContent()
        {
            if (m_bContentInitiated) return;

            m_bContentInitiated = true;

            // Every episode object is parented under this anchor.
            GameObject puzzleAnchorObj = GameObject.Find("gameworld/puzzle");

            //--- create parent instance (which will hold all parts as children)
            m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("boxcontents", GameLogic.GetSceneMaterial(SCENEMATERIAL_KNIFE), SCENEMATERIAL_KNIFE);
            m_hParent.hTransform.parent = puzzleAnchorObj.transform;
            // Rotates the box contents half a turn about Y relative to the puzzle anchor.
            m_hParent.hTransform.localRotation = Quaternion.Euler(0, 180, 0);

            //--- create part instances
            m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];

            // The parts are child objects found by path under the hierarchy that
            // CreateSGGameObjectViaMeshHierarchy just built. That call must happen first.
            m_hPartArray[PART_NOTE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/boxcontents/note");
            m_hPartArray[PART_NOTE].hRenderer.material = GameLogic.GetSceneMaterial(SCENEMATERIAL_NOTE);
            // The start position is stored both as the initial value and in transition data.
            // Update adds scroll offsets on top of vTransitionInitialPos.y.
            m_hPartArray[PART_NOTE].vTransitionInitialPos = m_hPartArray[PART_NOTE].hTransitionData.vPosition = new Vector3(40, -410, -10);

            m_hPartArray[PART_KNIFE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/boxcontents/knife");
            // Only the knife's z is set, to -100. Its x and y come from the outro animation keys.
            m_hPartArray[PART_KNIFE].vTransitionInitialPos.z = m_hPartArray[PART_KNIFE].hTransitionData.vPosition.z = -100;

            m_hPartArray[PART_ARTICLE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/boxcontents/article");
            m_hPartArray[PART_ARTICLE].hRenderer.material = GameLogic.GetSceneMaterial(SCENEMATERIAL_ARTICLE);
            m_hPartArray[PART_ARTICLE].vTransitionInitialPos = m_hPartArray[PART_ARTICLE].hTransitionData.vPosition = new Vector3(-30, -400, 0);
            
            for (int i = 0; i < PART_COUNT; ++i)
            {
                m_hPartArray[i].hRenderer.enabled = false;
                // Every part starts hidden at its start position. Update turns each one on by
                // scroll thresholds.
                m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
            }
            
            //--- create other content
            m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
            // Keyframe animation that STATE_Knife samples over time, and whose key 0 places the
            // knife when the article state begins.
            m_hKnifeOutroAnim = GameUtils.CreateSGTransitionAnimation2DViaResource("boxcontents", "knife", "outro");

            m_hCreditsTheEnd = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_CREDITS,
                                                                                            new Vector3(0, 8, 0),
                                                                                            new Vector3(256.0f, 96, 1)
                                                                                        );
            m_hCreditsTheEnd.hGameObject.name = "boxcreditstheend";
            m_hCreditsTheEnd.hTransform.parent = puzzleAnchorObj.transform;
            // Sets the logo quad's texture rectangle from four values. Their meaning depends on
            // SetPolygonUV.
            GameUtils.GameObjectHandler.SetPolygonUV(m_hCreditsTheEnd.hMesh, 0.250f, 0.1875f, 0.0f, 0.0f);
            
            //--- credits
            m_hCreditsTextArray = new SGGameUI.SGTextRect[CREDITS_TEXT_COUNT];
            for (int i = 0; i < CREDITS_TEXT_COUNT; i++)
            {
                m_hCreditsTextArray[i] = new SGGameUI.SGTextRect();
            }
            // Entries use size 26 or 42, except entry 4 at size 32. Entry 10 is anchored to its
            // upper edge rather than its middle.
            m_hCreditsTextArray[0].Init(0, 0, -1, 0, 26, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[1].Init(0, 0, -1, 0, 42, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[2].Init(0, 0, -1, 0, 26, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[3].Init(0, 0, -1, 0, 42, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[4].Init(0, 0, -1, 0, 32, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[5].Init(0, 0, -1, 0, 26, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[6].Init(0, 0, -1, 0, 42, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[7].Init(0, 0, -1, 0, 26, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[8].Init(0, 0, -1, 0, 42, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[9].Init(0, 0, -1, 0, 26, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[10].Init(0, 0, -1, 0, 42, TextAnchor.UpperCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[11].Init(0, 0, -1, 0, 26, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[12].Init(0, 0, -1, 0, 42, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[13].Init(0, 0, -1, 0, 26, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hCreditsTextArray[14].Init(0, 0, -1, 0, 42, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            // Loops to a literal 15, which must stay equal to CREDITS_TEXT_COUNT for the array
            // bounds.
            for (int i = 0; i < 15; ++i)
            {
                // Maps rect index to localisation offset and skips two entries. For example, i=3
                // gives j=3, i=4 gives j=6 and i=14 gives j=16, so offsets 4 and 5 are never
                // shown.
                int j = i >= 4 ? (i + 2) : i;
                m_hCreditsTextArray[i].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_CREDITS_01) + j]);
            }

            // restarting
            m_hRestartText = new SGGameUI.SGTextRect();
            m_hRestartText.Init(0, 0, -1, 0, 42, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            m_hRestartText.SetText(SGLocalization.TEXT[SGLocalization.SGT_RESTART]);

            //--- init sound(s)
            GameUtils.AudioHandler.LoadAudio(MUSIC_SECOND_CREDITS);
            GameUtils.AudioHandler.LoadAudio(MUSIC_AMBIENCE_INSIDEBOX);

            // Brings the new objects to the same hidden, positioned state that Reset produces.
            ResetContent();
        }
        
        /// <summary>
        /// Releases everything LoadContent created and nulls the references. This returns early if
        /// nothing is loaded or if the preload-all quality setting is on, in which case content
        /// stays resident.
        /// </summary>
        public override void UnloadContent()
        {
            if (!m_bContentInitiated || DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT()) return;
            
            m_bContentInitiated = false;

            // The parts are found under the parent hierarchy and are released as well as the
            // parent.
            m_hParent.Release();
            for (int i = 0;  i < PART_COUNT; ++i)
            {
                m_hPartArray[i].Release();
            }
            m_hParent = null;
            m_hPartArray = null;
            m_hKnifeOutroAnim = null;
            m_hCurrentTransitionData = null;

            m_hCreditsTheEnd.Release();
            m_hCreditsTheEnd = null;
            for (int i = 0; i < CREDITS_TEXT_COUNT; i++)
            {
                m_hCreditsTextArray[i].Release();
            }
            m_hCreditsTextArray = null;

            m_hRestartText.Release();
            m_hRestartText = null;

            //--- release sound(s)
            GameUtils.AudioHandler.UnloadAudio(MUSIC_SECOND_CREDITS);
            GameUtils.AudioHandler.UnloadAudio(MUSIC_AMBIENCE_INSIDEBOX);
        }
        
        public override void OnEpisodeBegin()
        {
            // LoadContent is idempotent, so calling it again when content was preloaded costs only
            // the flag check.
            LoadContent();
            GotoState(STATE_Article);
        }
        
        public override bool IsEpisodeActive()
        {
            // True for states 0 to 3. It is false both before start (-1) and at STATE_Complete.
            return m_nState != -1 && m_nState < STATE_Complete;
        }
        
        public override bool IsEpisodeFinished()
        {
            return m_nState == STATE_Complete;
        }

        public override void OnResolutionChange()
        {

        }

        /// <summary>
        /// -1 here means the episode supplies no hint scenario.
        /// </summary>
        public override int GetCurrentHintScenarioIndex()
        {
            return -1;
        }

        public override void OnChangeActiveRoom(int nRoomIndex)
        {
        }
        
        public override void OnCompanionTransition(float fValue)
        {
        }
        
        
        
        
        //===========================================================
        //===========================================================
        //===========================================================
        public void SetFutureBoxCodeVisible()
        {
            // Sets a bit that is persisted through SaveState. It stays set until Reset, and
            // LoadState then restores the stored value.
            m_nPuzzleFlags |= FLAG_SHOW_BOXCODE;
        }
        
        public bool IsFutureBoxCodeVisible()
        {
            return (m_nPuzzleFlags & FLAG_SHOW_BOXCODE) != 0;
        }

        public bool IsCreditsRolling()
        {
            // True during the knife outro and the credits (states 1 and 2).
            return m_nState >= STATE_Knife && m_nState < STATE_WalkAgain;
        }

        public bool IsWalkAgain()
        {
            return m_nState == STATE_WalkAgain;
        }
        
        /// <summary>
        /// World input is accepted only after the article has been shown for 5 s, or 2 s after the
        /// restart prompt appears. Every other state, including -1, returns false.
        /// </summary>
        public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
        {
            bool bInteractable = false;
            
            switch (m_nState)
            {
                case STATE_Article:    bInteractable = m_fStateTime > 5.0f; break;
                case STATE_WalkAgain:    bInteractable = m_fStateTime > 2.0f; break;
            }

            return bInteractable;
        }
        //===========================================================
        //===========================================================
        //===========================================================


        
        
        protected override void GotoState(int nState)
        {
            int i;

            switch (nState)
            {
                case STATE_Article:
                    // Sets all three part materials to zero brightness, so Update's fade-in and
                    // scroll thresholds alone make them visible.
                    GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_NOTE, 0.0f);
                    GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_KNIFE, 0.0f);
                    GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_ARTICLE, 0.0f);

                    // Poses the knife at the outro's first key. Z is then forced back to its
                    // initial -100 before the values are copied to the transform.
                    m_hKnifeOutroAnim.ApplyValuesBasedOnKey(0, m_hCurrentTransitionData);
                    m_hCurrentTransitionData.vPosition.z = m_hPartArray[PART_KNIFE].vTransitionInitialPos.z;
                    
                    //-- store current animation values
                    m_hPartArray[PART_KNIFE].hTransform.localScale = m_hCurrentTransitionData.vScale;
                    m_hPartArray[PART_KNIFE].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                    m_hPartArray[PART_KNIFE].hTransform.localRotation = m_hCurrentTransitionData.qRotation;

                    //--- sound inits
                    GameLogic.PlayGameAudio(SFX_FUTUREBOX_SCROLL, true);
                    GameLogic.SetGameAudioVolume(SFX_FUTUREBOX_SCROLL, 0.0f);

                    break;

                case STATE_Knife:
                    //--- sound stops
                    GameLogic.StopGameAudio(SFX_FUTUREBOX_SCROLL);
                    break;

                case STATE_Credits:
                    for (i = 0; i < CREDITS_TEXT_COUNT; i++) m_hCreditsTextArray[i].Show();
                    // Hides all three parts before the credits text is shown.
                    for (i = 0; i < PART_COUNT; i++) m_hPartArray[i].hRenderer.enabled = false;

                    m_hCreditsTheEnd.hRenderer.enabled = false;
                    // The logo starts hidden with zero vertex color, ready for the fade-in in
                    // Update at CREDITS_LOGO_FADEIN_TIME.
                    GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsTheEnd, 0.0f);

                    //--- sound starts
                    GameLogic.PlayGameAudio(MUSIC_SECOND_CREDITS, false);
                    GameLogic.StopGameAudio(MUSIC_AMBIENCE_INSIDEBOX);

                    break;

                case STATE_WalkAgain:
                    m_hCreditsTheEnd.hRenderer.enabled = false;

                    m_hRestartText.Show();
                    // The restart text is shown fully dark. Update fades it in over the first 2 s
                    // of the state.
                    m_hRestartText.SetTextColorSingleValue(0.0f);
                    break;
            }
            
            m_nState = nState;
            m_fStateTime = 0.0f;
            
        }
        
        protected override void ProcessDynamicSounds(float fDeltaTime)
        {
        }

        /// <summary>
        /// Advances whichever state is active by fDeltaTime. The scroll parameters are not used
        /// here, because the article uses its own touch-driven scroll.
        /// </summary>
        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            if (!IsEpisodeActive()) return;

            m_fStateTime += fDeltaTime;
            // The flicker value is floored at 0.7, so disturbances never black the
            // scene out completely during this episode.
            float fCurFlickerValue = Mathf.Max(GameLogic.GetGameDisturbanceFlickerValue(), 0.7f);
            
            switch (m_nState)
            {
                case STATE_Article:

                    // For the first 5 s the article fades in and settles while scrolling is
                    // ignored. Note that the 4.8 s divisor reaches its end slightly before the 5 s
                    // switch to touch input.
                    if (m_fStateTime < 5.0f) // make article appear
                    {
                        float fZoomin = GameUtils.GetSmoothInterpolator(m_fStateTime / 4.8f);
                        if (!GameLogic.IsGameAudioPlaying(MUSIC_AMBIENCE_INSIDEBOX))
                        {
                            GameLogic.PlayGameAudio(MUSIC_AMBIENCE_INSIDEBOX, true);
                            // The ambience is started silent so the following line can raise it
                            // with the same zoom factor as the article.
                            GameLogic.SetGameAudioVolume(MUSIC_AMBIENCE_INSIDEBOX, 0.0f);
                        }
                        GameLogic.SetGameAudioVolume(MUSIC_AMBIENCE_INSIDEBOX, fZoomin);
                        GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_ARTICLE, fZoomin * fCurFlickerValue);
                        // Slides the scroll offset from 112 down to 32 as fZoomin goes from 0 to 1
                        // (32 + 80).
                        m_fCurrentScrollOffsetY = ARTICLE_RUBBERBAND_TOP_BEGIN + (1.0f - fZoomin) * 80.0f;
                        // The article scales from 0.8 to 1.0 times its initial size as fZoomin
                        // goes from 0 to 1.
                        m_hPartArray[PART_ARTICLE].hTransitionData.vScale.x = m_hPartArray[PART_ARTICLE].vTransitionInitialScale.x * (0.8f + (fZoomin) * 0.2f);
                        m_hPartArray[PART_ARTICLE].hTransitionData.vScale.y = m_hPartArray[PART_ARTICLE].vTransitionInitialScale.y * (0.8f + (fZoomin) * 0.2f);
                        m_hPartArray[PART_ARTICLE].hTransform.localScale = m_hPartArray[PART_ARTICLE].hTransitionData.vScale;
                        m_hPartArray[PART_ARTICLE].hTransform.localPosition = m_hPartArray[PART_ARTICLE].hTransitionData.vPosition;
                    }
                    else if (GameUtils.InputHandler.IsTouchInProgress())
                    {
                        
                        // Converts the normalised touch delta into scene units for this frame's
                        // scroll step.
                        float deltaScroll = GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY() * DeviceSpecific.GAMESCENE_HEIGHT;

                        // stop rubberband scrolls if input direction changes
                        if (!m_bLastFrameTouchInProgress || (deltaScroll > 1f && m_fScrollVelocityY < -1f) || (deltaScroll < -1f && m_fScrollVelocityY > 1f))
                        {
                            m_fScrollVelocityY = 0.0f;
                        }
                        else if(Math.Abs(deltaScroll) < 8.0f) // smooth scroll stops if we are almost still at the very end of a input move
                        {
                            // When the finger nearly stops, velocity eases toward zero. At 60 fps
                            // the factor is about 0.27 per frame, so a release after a pause
                            // carries little momentum.
                            m_fScrollVelocityY = Mathf.Lerp(m_fScrollVelocityY, 0.0f, Mathf.Clamp01(fDeltaTime * 16.0f));
                        }

                        // Velocity builds as 20 times the per-frame delta. For example, a 10-unit
                        // step adds 200, capped by the clamp below.
                        m_fScrollVelocityY += deltaScroll * 20.0f;
                        m_fScrollVelocityY = Mathf.Clamp(m_fScrollVelocityY, -512.0f, MAX_SCROLL_VELOCITY);

                        // Past a rubber-band edge, movement toward the outside is damped. Damping
                        // grows with the overshoot and reaches zero at
                        // 128 past the bottom edge, or at offset 0 at
                        // the top (32 past the top edge).
                        if (m_fCurrentScrollOffsetY > ARTICLE_RUBBERBAND_BOTTOM_BEGIN && deltaScroll > 0.0f)
                        {
                            // For example, at offset 1766 the overshoot is 64, giving a factor of
                            // 1-64/128 = 0.5, so half of the drag is applied.
                            float fRubberBand = 1.0f - Mathf.Clamp01(Mathf.Abs(m_fCurrentScrollOffsetY - ARTICLE_RUBBERBAND_BOTTOM_BEGIN) / 128.0f);
                            m_fCurrentScrollOffsetY += deltaScroll * fRubberBand; // rubber-band
                        }
                        else if (m_fCurrentScrollOffsetY < ARTICLE_RUBBERBAND_TOP_BEGIN && deltaScroll < 0.0f)
                        {
                            // For example, at offset 16 the overshoot is 16 of 32, so half of the
                            // drag is applied. At 0 nothing more is applied.
                            float fRubberBand = 1.0f - Mathf.Clamp01(Mathf.Abs(m_fCurrentScrollOffsetY - ARTICLE_RUBBERBAND_TOP_BEGIN) / ARTICLE_RUBBERBAND_TOP_BEGIN);
                            m_fCurrentScrollOffsetY += deltaScroll * fRubberBand; // rubber-band
                        }
                        else
                        {
                            m_fCurrentScrollOffsetY += deltaScroll;
                        }

                        // The hard limits hold only while touching. The release branch can pass
                        // them by momentum until its spring pulls the offset back.
                        m_fCurrentScrollOffsetY = Mathf.Clamp(m_fCurrentScrollOffsetY, ARTICLE_MIN_SCROLLOFFSET, ARTICLE_MAX_SCROLLOFFSET);
                    }
                    else
                    {
                        // After release the article keeps moving with the stored velocity. The
                        // velocity decays by a factor of about 0.05 per frame at 60 fps.
                        m_fCurrentScrollOffsetY += m_fScrollVelocityY * fDeltaTime;

                        m_fScrollVelocityY = Mathf.Lerp(m_fScrollVelocityY, 0.0f, Mathf.Clamp01(fDeltaTime * 3.0f));

                        if (m_fCurrentScrollOffsetY > ARTICLE_RUBBERBAND_BOTTOM_BEGIN)
                        {
                            // Springs back toward the rubber-band edge with a per-frame factor of
                            // fDeltaTime*16, clamped to 1.
                            m_fCurrentScrollOffsetY = Mathf.Lerp(m_fCurrentScrollOffsetY, ARTICLE_RUBBERBAND_BOTTOM_BEGIN, Mathf.Clamp01(fDeltaTime * 16.0f));
                        }
                        else if (m_fCurrentScrollOffsetY < ARTICLE_RUBBERBAND_TOP_BEGIN)
                        {
                            m_fCurrentScrollOffsetY = Mathf.Lerp(m_fCurrentScrollOffsetY, ARTICLE_RUBBERBAND_TOP_BEGIN, Mathf.Clamp01(fDeltaTime * 16.0f));
                        }
                    }
                    
                    // Scroll sound volume follows speed, reaching full at MAX_SCROLL_VELOCITY.
                    float fVolumeScroll = Mathf.Clamp01(Math.Abs(m_fScrollVelocityY) / MAX_SCROLL_VELOCITY);
                    GameLogic.SetGameAudioVolume(SFX_FUTUREBOX_SCROLL, fVolumeScroll);

                    m_hPartArray[PART_ARTICLE].hTransitionData.vPosition.y = m_hPartArray[PART_ARTICLE].vTransitionInitialPos.y + m_fCurrentScrollOffsetY;
                    m_hPartArray[PART_ARTICLE].hTransform.localPosition = m_hPartArray[PART_ARTICLE].hTransitionData.vPosition;
                    
                    // The note starts moving once the offset passes 840. For example, at 1770 the
                    // progress is (1770-840)/1860 = 0.5 before smoothing, and the note rises by
                    // the smoothed fraction of 1860.
                    float fBendInTime = Mathf.Max(m_fCurrentScrollOffsetY - 840.0f, 0.0f);
                    float fBendedOffset = GameUtils.GetSmoothInterpolator(fBendInTime / 1860.0f);
                    m_hPartArray[PART_NOTE].hTransitionData.vPosition.y = m_hPartArray[PART_NOTE].vTransitionInitialPos.y + fBendedOffset * 1860.0f;
                    m_hPartArray[PART_NOTE].hTransform.localPosition = m_hPartArray[PART_NOTE].hTransitionData.vPosition;
                    // Visibility windows by offset: the note above 580, the knife above 1700, the
                    // article below 1100. Between 580 and 1100 the note and article are both
                    // visible.
                    m_hPartArray[PART_NOTE].hRenderer.enabled = m_fCurrentScrollOffsetY > 580.0f;

                    m_hPartArray[PART_KNIFE].hRenderer.enabled = m_fCurrentScrollOffsetY > 1700.0f;
                    m_hPartArray[PART_ARTICLE].hRenderer.enabled = m_fCurrentScrollOffsetY < 1100.0f;

                    if (m_fStateTime > 5.0f && m_hPartArray[PART_ARTICLE].hRenderer.enabled)
                    {
                        // After the fade-in ends, the article material only follows the flicker.
                        // During the first 5 s the fade-in code sets it instead.
                        GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_ARTICLE, fCurFlickerValue);
                    }
                    if (m_hPartArray[PART_NOTE].hRenderer.enabled)
                    {
                        // Note brightness ramps from 0.1 at offset 780 to 1.0 at 980. For example,
                        // offset 880 gives 0.1 + 0.5*0.9 = 0.55.
                        float lightColor = 0.1f + Mathf.Clamp01(Mathf.Max(m_fCurrentScrollOffsetY - 780.0f, 0.0f) / 200.0f) * 0.90f;
                        GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_NOTE, lightColor * fCurFlickerValue);
                    }
                    if (m_hPartArray[PART_KNIFE].hRenderer.enabled)
                    {
                        GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_KNIFE, 0.2f * fCurFlickerValue);
                    }

                    // trigger outro
                    if (m_fCurrentScrollOffsetY > KNIFE_OUTRO_TRIGGER_SCROLLOFFSET) GotoState(STATE_Knife);
                    m_bLastFrameTouchInProgress = GameUtils.InputHandler.IsTouchInProgress();
                    break;
                
                case STATE_Knife:
                    // For the first second the note accelerates upward. The per-frame step is
                    // stateTime*384*dt, which adds up to roughly 192 units, while its brightness
                    // drops from 1.0 to 0.1.
                    if (m_fStateTime < 1.0f)
                    {
                        m_hPartArray[PART_NOTE].hTransitionData.vPosition.y += m_fStateTime * 384.0f * fDeltaTime;
                        m_hPartArray[PART_NOTE].hTransform.localPosition = m_hPartArray[PART_NOTE].hTransitionData.vPosition;
                        float fColorVal = 1.0f - m_fStateTime * 0.9f;
                        GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_NOTE, fColorVal * fCurFlickerValue);
                        
                    }
                    else
                    {
                        // Runs once: the note is hidden and the outro sound played on the first
                        // frame after 1 s.
                        if (m_hPartArray[PART_NOTE].hRenderer.enabled)
                        {
                            m_hPartArray[PART_NOTE].hRenderer.enabled = false;
                            GameLogic.PlayGameAudio(SFX_FUTUREBOX_OUTRO);
                        }

                        float fTime = m_fStateTime - 1.0f;                        
                        m_hKnifeOutroAnim.ApplyValues(fTime, m_hCurrentTransitionData);
                        // Copies the animated x scale into z so the knife scales evenly in depth.
                        m_hCurrentTransitionData.vScale.z = m_hCurrentTransitionData.vScale.x;
                        m_hCurrentTransitionData.vPosition.z = m_hPartArray[PART_KNIFE].vTransitionInitialPos.z;
                        
                        //-- store current animation values
                        m_hPartArray[PART_KNIFE].hTransform.localScale = m_hCurrentTransitionData.vScale;
                        m_hPartArray[PART_KNIFE].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                        m_hPartArray[PART_KNIFE].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                        
                        
                        // Over 6 s of animation time the ambience fades out while the knife
                        // brightens from 0.2 to 1.0. Both use the same smoothed factor.
                        GameLogic.SetGameAudioVolume(MUSIC_AMBIENCE_INSIDEBOX, 1.0f - GameUtils.GetSmoothInterpolator(fTime / 6.0f));
                            
                        float transitionFactor = GameUtils.GetSmoothInterpolator(fTime / 6.0f);
                        GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_KNIFE, (0.2f + transitionFactor * 0.8f) * fCurFlickerValue);
                    }
                    
                    // Leaves for the credits after 8.33 s total, which is 1 s of note movement
                    // plus 7.33 s of knife animation.
                    if (m_fStateTime > KNIFE_OUTRO_TOTALTIME) GotoState(STATE_Credits);
                    break;
                
                case STATE_Credits:
                    // Text scrolls only until the logo is switched on at 72 s, which freezes the
                    // text in place.
                    if (!m_hCreditsTheEnd.hRenderer.enabled) // if the logo is not displayed
                    {
                        // The credits text uses the raw flicker value, without the 0.7 floor that
                        // fCurFlickerValue applies.
                        float col = INGAME_TEXT_BASE_COLORVALUE * GameLogic.GetGameDisturbanceFlickerValue();
                        m_fCurrentCreditsTextOffset += fDeltaTime * CREDITS_TEXT_SCROLLSPEED;
                        for (int i = 0; i < CREDITS_TEXT_COUNT; i++)
                        {
                            m_hCreditsTextArray[i].SetTextColorSingleValue(col);
                            m_hCreditsTextArray[i].SetPositionY(m_hCreditsTextInitialPosY[i] + CREDITS_TEXT_INITIAL_OFFSET + m_fCurrentCreditsTextOffset);
                        }
                    }

                    // Branch order matters. The fade-out window from 89 s to 91 s is checked
                    // before the fade-in, so the fade-in code stops running at 89 s.
                    if (m_fStateTime > CREDITS_TOTALTIME)
                    {
                        GotoState(STATE_WalkAgain);
                    }
                    else if (m_fStateTime > CREDITS_TOTALTIME - 2f) // fade out
                    {
                        // Logo color falls from 1 to 0 over the last 2 s. For example, 90 s gives
                        // the smoothed value of 0.5.
                        float col = 1.0f - GameUtils.GetSmoothInterpolator((m_fStateTime - (CREDITS_TOTALTIME - 2f)) / 2f);
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsTheEnd, col * GameLogic.GetGameDisturbanceFlickerValue());
                    }
                    else if (m_fStateTime > CREDITS_LOGO_FADEIN_TIME) // fade in
                    {
                        // On the first fade-in frame the logo is enabled and all credits text is
                        // hidden. The enabled renderer also stops the text scroll above.
                        if (!m_hCreditsTheEnd.hRenderer.enabled)
                        {
                            m_hCreditsTheEnd.hRenderer.enabled = true;
                            for (int i = 0; i < CREDITS_TEXT_COUNT; i++)
                            {
                                m_hCreditsTextArray[i].Hide();
                            }
                        }

                        float col = GameUtils.GetSmoothInterpolator((m_fStateTime - CREDITS_LOGO_FADEIN_TIME) / 5f);
                        // The vignette fade moves opposite to the logo, going from 1 to 0 as the
                        // logo goes from 0 to 1 over 5 s.
                        GameLogic.ApplyVignetteFade(1f - col);
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCreditsTheEnd, col * GameLogic.GetGameDisturbanceFlickerValue());
                    }
                    break;

                case STATE_WalkAgain:

                    // From 0 to 2 s the text fades in. Touches are accepted only after 3 s, and a
                    // touch must fall inside the game view.
                    if (m_fStateTime > 2.0f) // fade-in done, restarting becomes possible shortly after
                    {
                        float colorValue = GameLogic.GetGameDisturbanceFlickerValue();

                        // fade out when the user has requested restarting
                        if (m_bRestartRequested)
                        {
                            // After a request the text fades to dark over 2 s. The restart itself
                            // waits until 4 s have passed.
                            colorValue *= 1.0f - GameUtils.GetSmoothInterpolator(m_fTimeSinceRestartRequest / 2.0f);
                        }

                        m_hRestartText.SetTextColorSingleValue(colorValue);

                        if (m_bRestartRequested)
                        {
                            m_fTimeSinceRestartRequest += fDeltaTime;

                            if (m_fTimeSinceRestartRequest > 4.0f)
                            {
                                // Stays in this state and calls Restart on every frame once 4 s
                                // have passed. What happens then depends on EpisodeHandler.
                                GameLogic.EpisodeHandler.Restart();
                            }
                        }
                        else if(m_fStateTime > 3.0f && GameUtils.InputHandler.IsTouchInProgress() && GameLogic.IsCurrentCursorPosWithinGameView())
                        {
                            m_bRestartRequested = true;
                        }
                    }
                    else
                    {
                        float col = GameUtils.GetSmoothInterpolator(m_fStateTime / 2f);
                        m_hRestartText.SetTextColorSingleValue(col * GameLogic.GetGameDisturbanceFlickerValue());
                    }

                    break;
            }
        }
    };

    public partial class SGPortalSpaceLine
    {
        /// <summary>
        /// Index of this line, set once by the constructor. It narrows the quad width by 4 per
        /// step.
        /// </summary>
        private int m_nIndex = -1;

        private bool m_bActive = false;
        private float m_fCurrentSpeed = 0.0f;
        private float m_fCurrentRadius = 0.0f;
        private float m_fCurrentRotation = 0.0f;
        private Vector3 m_vCurrentPivot = Vector3.zero;
        private SGGameUtils.SGGameObject m_hInst;
        
        //--- helpers
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;

        /// <summary>
        /// Creates this line's quad in batch 15 at the origin. The width is 32 - 4*index (32 for
        /// index 0, 20 for index 3) and the height is 1536.
        /// </summary>
        public SGPortalSpaceLine(int nIndex)
        {
            // Shares the lazily found helper references among every line, as the episode class
            // does.
            if (GameLogic == null) GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent(typeof(SGGameLogic));
            if (GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent(typeof(SGGameUtils));
            if (DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent(typeof(SGDeviceSpecific));

            m_nIndex = nIndex;
            m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(15, Vector3.zero, new Vector3(32.0f - m_nIndex * 4.0f, 1536.0f, 1.0f), Vector3.zero, false, false);
            // Writes this quad's texture rectangle into the batch, then marks the batch entry
            // invalid so the new UVs are picked up.
            GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, 0.015625f, 0.046875f, 0.96875f, 0.90625f);
            GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
        }
    }
}
