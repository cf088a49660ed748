/*
 * Plays the prologue: on begin, a text block is placed at y = -780, and each Update scrolls it up
 * at 40 per second while audio 101 plays. After 42.2 s it enters STATE_Complete, which the
 * handler's Update reads as finished. The text rect and audio 101 are created in LoadContent and
 * released in UnloadContent, unless the device loads all episode content up front. Reset and the
 * complete state check m_bContentInitiated before touching the text, since it is null while
 * unloaded.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{ 
    // =============================================================================================
    // =============================================================================================
    // =============================================================================================
    
    public class SGIntroEpisode : SGGameLogic.SGEpisode
    {
        private const float INTROTEXT_START_OFFSET_Y = -780f;
        private const float INTROTEXT_SCROLL_SPEED = 40f;
        /// <summary>
        /// At 40 per second the text travels about 42.2 × 40 = 1688, ending near y = 908.
        /// </summary>
        private const float INTROTEXT_SHOW_TOTALTIME = 42.2f;
        
        /// <summary>
        /// With the inherited -1 meaning not started, IsEpisodeActive is true only for 0 &lt;=
        /// m_nState &lt; STATE_Complete, that is while showing.
        /// </summary>
        private const int STATE_Show      = 0;
        private const int STATE_Complete  = 1;

        // =============================================================================================
        // =============================================================================================
        // =============================================================================================

        private static SGCoreLogic CoreLogic;
        /// <summary>
        /// Static and shared by every instance; the constructor fills each only once.
        /// </summary>
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;
        
        private float m_fIntroTextOffsetY;
        private SGGameUI.SGTextRect m_hIntroText;

        public SGIntroEpisode()
        {
            if (CoreLogic == null)
            {
                CoreLogic = (SGCoreLogic)GameObject.Find(SGCore.HIERARCHY_01).GetComponent(SGCore.SCRIPT_CORELOGIC);
            }

            if (GameLogic == null)
            {
                GameLogic = (SGGameLogic)GameObject.Find(SGCore.HIERARCHY_01).GetComponent(SGCore.SCRIPT_GAMELOGIC);
            }

            if (GameUtils == null)
            {
                GameUtils = (SGGameUtils)GameObject.Find(SGCore.HIERARCHY_01).GetComponent(SGCore.SCRIPT_GAMEUTILS);
            }

            if (DeviceSpecific == null)
            {
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find(SGCore.HIERARCHY_00).GetComponent(SGCore.SCRIPT_DEVICESPECIFIC);
            }
        }
        
        public override void Reset()
        {
            // Back to the not-started state. Text and audio are touched only when content exists,
            // since m_hIntroText is null otherwise.
            m_nState = -1;
            m_nPuzzleFlags = 0;
            
            m_fStateTime = 0f;
            
            if (m_bContentInitiated==true)
            {
                ResetContent();
            }
        }

        private void ResetContent()
        {
            m_hIntroText.Hide();
            // Zero here; STATE_Show sets the real start offset.
            m_fIntroTextOffsetY = 0f;

            GameLogic.StopGameAudio(101, true);
        }
        
        public override void LoadState()
        {
            // Starts from a clean state before the profile is read.
            Reset();
            
            if (DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT() == true)
            {
                LoadContent();
            }
            
            m_nPuzzleFlags = CoreLogic.GameProfile.GetParam(SGProfile.PUZZLE_MASK_01);
            
            // beware the duct tape
            if (GameLogic.EpisodeHandler.GetCurrentEpisode() > SGGameLogic.SGEpisodeHandler.EPISODE_01_INTRO)
            {
                // The handler assigns its index before calling LoadState, so a save from any later
                // episode puts the intro straight into STATE_Complete, which hides the text if it
                // is loaded and stops its audio.
                GotoState(STATE_Complete);
            }
        }
        
        public override void SaveState()
        {
            CoreLogic.GameProfile.SetParam(SGProfile.PUZZLE_MASK_01, m_nPuzzleFlags);
        }
        
        public override void LoadContent()
        {
            // A second call while content is loaded does nothing.
            if (m_bContentInitiated==true)
            {
                return;
            }
            
            m_bContentInitiated = true;

            m_hIntroText = new SGGameUI.SGTextRect();
            m_hIntroText.Init(0f, 0f, -1, 0, 32, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
            
            GameUtils.AudioHandler.LoadAudio(101);
            
            ResetContent();
        }
        
        public override void UnloadContent()
        {
            // Content is kept when BOOTLOAD_ALL_EPISODE_CONTENT is true, so what LoadState loaded
            // stays for the whole session.
            if (m_bContentInitiated==false || DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT()==true)
            {
                return;
            }
            
            m_bContentInitiated = false;

            m_hIntroText.Release();
            m_hIntroText = null;

            GameUtils.AudioHandler.UnloadAudio(101);
        }
        
        public override void OnEpisodeBegin()
        {
            // Content must exist before STATE_Show uses m_hIntroText.
            LoadContent();
            
            GotoState(STATE_Show);
        }
        
        public override bool IsEpisodeActive()
        {
            return (m_nState != -1 && m_nState<STATE_Complete);
        }
        
        public override bool IsEpisodeFinished()
        {
            return (m_nState == STATE_Complete);
        }
        
        public override void OnResolutionChange()
        {
        }
        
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
        
        public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
        {
            return false;
        }
        
        protected override void GotoState(int nState)
        {        
            switch (nState)
            {   
                case STATE_Show:
                {
                    m_hIntroText.Show();
                    m_fIntroTextOffsetY = INTROTEXT_START_OFFSET_Y;
                    m_hIntroText.SetPositionY(m_fIntroTextOffsetY);
                    
                    m_hIntroText.SetText(SGLocalization.TEXT[SGLocalization.SGT_PROLOGUE]);
                    
                } break;
                
                case STATE_Complete:
                {
                    if (m_bContentInitiated==true)
                    {
                        m_hIntroText.Hide();
                    }

                    // Audio 101 is stopped whether or not content is loaded.
                    GameLogic.StopGameAudio(101, true);
                    
                } break;
            }
            
            // State and timer are set after the switch, so m_fStateTime counts from 0 in the new
            // state.
            m_nState = nState;
            m_fStateTime = 0f;
        }
        
        protected override void ProcessDynamicSounds(float fDeltaTime)
        {
        }
        
        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            // Does nothing before the show and after completion.
            if (IsEpisodeActive() == false)
            {
                return;
            }

            m_fStateTime += fDeltaTime;

            switch (m_nState)
            {      
                case STATE_Show:
                {
                    // Audio 101 is started, or restarted if it stopped, only within the first 5 s
                    // of the show; if it stops later it stays silent.
                    if (GameLogic.IsGameAudioPlaying(101) == false && m_fStateTime < 5f)
                    {
                        GameLogic.PlayGameAudio(101, false);
                    }
                    
                    // Text brightness follows the game-wide disturbance flicker.
                    m_hIntroText.SetTextColorSingleValue(INGAME_TEXT_BASE_COLORVALUE * GameLogic.GetGameDisturbanceFlickerValue());

                    m_fIntroTextOffsetY += INTROTEXT_SCROLL_SPEED * fDeltaTime;
                    m_hIntroText.SetPositionY(m_fIntroTextOffsetY);

                    // Completion depends on time alone, after 42.2 s, whatever the text position.
                    if (m_fStateTime > INTROTEXT_SHOW_TOTALTIME)
                    {
                        GotoState(STATE_Complete);
                    }
                    
                } break;
            }
            
            ProcessDynamicSounds(fDeltaTime);
        }
    }
}
