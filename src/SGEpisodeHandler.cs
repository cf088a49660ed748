/*
 * Owns the ten episode objects, tracks which one is current, and moves the game from one episode
 * to the next. Update polls the current episode's IsEpisodeFinished. It may fade in a loading
 * image first, then increments the index and calls OnEpisodeChange, which unloads content, picks a
 * load state and start room, writes them to the profile and requests a game state. Many public
 * queries forward to one episode and answer false unless that episode is current, so game code can
 * ask them from any room. The handler also drives the shared windmill rotation and its gear and
 * wing sounds each frame, and declares the abstract SGEpisode contract with the scene-lookup and
 * profile-slot constants.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    // =============================================================================================
    // =============================================================================================
    // =============================================================================================
    
    public class SGEpisodeHandler
    {
        /// <summary>
        /// Indices into m_hEpisodeArray and the value saved in the EPISODE_INDEX profile slot.
        /// Their order is the play order: Update advances with ++ and many queries compare with
        /// &lt; or &gt;, so renumbering changes both the sequence and those queries.
        /// </summary>
        public const int EPISODE_01_INTRO     = 0;
        public const int EPISODE_02_DAYTIME   = 1;
        public const int EPISODE_03_YEARWALK  = 2;
        public const int EPISODE_04_RAA       = 3;
        public const int EPISODE_05_RIVERHORSE= 4;
        public const int EPISODE_06_NIGHTRAVN = 5;
        public const int EPISODE_07_GRIM      = 6;
        public const int EPISODE_08_PORTAL    = 7;
        public const int EPISODE_09_FUTURE    = 8;
        public const int EPISODE_10_BOX       = 9;
        /// <summary>
        /// Array length and the bound of every broadcast loop; it must stay one past the last
        /// index.
        /// </summary>
        public const int EPISODE_COUNT        = 10;
        
        // =============================================================================================
        // =============================================================================================
        // =============================================================================================
        
        private static SGCoreLogic CoreLogic;
        /// <summary>
        /// Static, so all instances share them; the constructor looks each up once, from the scene
        /// objects named in SGCore.
        /// </summary>
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;
        
        /// <summary>
        /// -1 until Restart, RequestBoxEpisode or LoadState sets it. Update and
        /// GetCurrentHintScenarioIndex index the array with it unchecked, so one of those must run
        /// first.
        /// </summary>
        private int m_nCurrentEpisode = -1;
        
        /// <summary>
        /// Holds the same objects as the typed fields below, slot n being the episode of constant
        /// n. Loops broadcast through the array, while forwarding methods reach episode-specific
        /// members through the typed fields.
        /// </summary>
        private SGGameLogic.SGEpisode[] m_hEpisodeArray;
        
        private SGGameLogic.SGBoxEpisode m_hBoxEpisode;
        private SGGameLogic.SGRaaEpisode m_hRaaEpisode;
        private SGGameLogic.SGGrimEpisode m_hGrimEpisode;
        private SGGameLogic.SGIntroEpisode m_hIntroEpisode;
        private SGGameLogic.SGPortalEpisode m_hPortalEpisode;
        private SGGameLogic.SGFutureEpisode m_hFutureEpisode;
        private SGGameLogic.SGDaytimeEpisode m_hDaytimeEpisode;
        private SGGameLogic.SGYearWalkEpisode m_hYearWalkEpisode;
        private SGGameLogic.SGNightRavnEpisode m_hNightRavnEpisode;
        private SGGameLogic.SGRiverHorseEpisode m_hRiverHorseEpisode;

        /// <summary>
        /// Added to the rotation per second of fDeltaTime while the windmill is active; negative,
        /// so the angle decreases.
        /// </summary>
        private const float WINDMILL_ROTATION_SPEED = -10f;
        private const float WINDMILL_START_ROTATION = 120f;
        /// <summary>
        /// Amount of accumulated gear rotation, in either direction, past which the next wheel
        /// click plays.
        /// </summary>
        private const float WINDMILL_GEARTICK_THRESHOLD = 40f;
        
        /// <summary>
        /// m_fWindmillRotation is what the rooms draw. m_fTargetWindmillRotation is where gear
        /// input wants it, and it is only chased while IsWindmillActive is false.
        /// </summary>
        private float m_fWindmillRotation = WINDMILL_START_ROTATION;
        private float m_fTargetWindmillRotation = WINDMILL_START_ROTATION;
        /// <summary>
        /// Click accumulator, reset to 0 at each click; m_nCurrentGearTickIndex cycles 0 to 5 over
        /// the six wheel sounds counted from SFX_WINDMILL_WHEEL_01.
        /// </summary>
        private float m_fWindmillGearTickRotation = 0f;
        private int m_nCurrentGearTickIndex = 0;
        // =============================================================================================
        // =============================================================================================
        // =============================================================================================
        
        private bool m_bEpisodeChangePending = false;
        /// <summary>
        /// Seconds since the loading fade began; once it reaches 0.5 the next episode is started.
        /// </summary>
        private float m_fTimeSinceEpisodeChangePending = 0f;
        
        /// <summary>
        /// Vertex alpha of the loading image. The fade-in in Update raises it, and it drops by
        /// fDeltaTime every frame while the renderer is enabled.
        /// </summary>
        private float m_fLoadingCurrentAlpha = 0f;
        private SGGameUtils.SGGameObject m_hLoading;
       
         // =============================================================================================
        // =============================================================================================
        // =============================================================================================
        
        public SGEpisodeHandler()
        {
            // Only the first instance pays for GameObject.Find; later instances reuse the static
            // references.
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
            
            // Picks the retina or normal loading object by DeviceSpecific.RETINA_UI_MODE; Update
            // toggles its renderer.
            m_hLoading = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(DeviceSpecific.RETINA_UI_MODE ? "loading_retina" : "loading");

            // Each episode is built once here and kept for the handler's life; content is loaded
            // and released separately through LoadContent and UnloadContent.
            m_hEpisodeArray = new SGGameLogic.SGEpisode[EPISODE_COUNT];
            
            m_hEpisodeArray[EPISODE_01_INTRO]       = m_hIntroEpisode = new SGGameLogic.SGIntroEpisode();
            m_hEpisodeArray[EPISODE_02_DAYTIME]     = m_hDaytimeEpisode = new SGGameLogic.SGDaytimeEpisode();
            m_hEpisodeArray[EPISODE_03_YEARWALK]    = m_hYearWalkEpisode = new SGGameLogic.SGYearWalkEpisode();
            m_hEpisodeArray[EPISODE_04_RAA]         = m_hRaaEpisode = new SGGameLogic.SGRaaEpisode();
            m_hEpisodeArray[EPISODE_05_RIVERHORSE]  = m_hRiverHorseEpisode = new SGGameLogic.SGRiverHorseEpisode();
            m_hEpisodeArray[EPISODE_06_NIGHTRAVN]   = m_hNightRavnEpisode = new SGGameLogic.SGNightRavnEpisode();
            m_hEpisodeArray[EPISODE_07_GRIM]        = m_hGrimEpisode = new SGGameLogic.SGGrimEpisode();
            m_hEpisodeArray[EPISODE_08_PORTAL]      = m_hPortalEpisode = new SGGameLogic.SGPortalEpisode();
            m_hEpisodeArray[EPISODE_09_FUTURE]      = m_hFutureEpisode = new SGGameLogic.SGFutureEpisode();
            m_hEpisodeArray[EPISODE_10_BOX]         = m_hBoxEpisode = new SGGameLogic.SGBoxEpisode();
        }

        // =============================================================================================
        // =============================================================================================
        // =============================================================================================
        
        public void Restart()
        {
            // Forced change: besides starting the intro, OnEpisodeChange then resets every
            // episode, several rooms and the puzzle profile slots.
            m_nCurrentEpisode = EPISODE_01_INTRO;
            OnEpisodeChange(true);
        }

        public void RequestBoxEpisode()
        {
            // Jumps straight to the box episode without that reset; OnEpisodeChange then requests
            // GAMESTATE_Box.
            m_nCurrentEpisode = EPISODE_10_BOX;
            OnEpisodeChange(false);
        }
        
        public void LoadState()
        {
            // The saved index is used unchecked to index the array below, so it must be 0 to 9.
            int nEpisodeIndex = CoreLogic.GameProfile.GetParam(SGProfile.EPISODE_INDEX);
            
            // Content of all episodes is unloaded only when the saved episode differs from the one
            // in memory, so reloading the same episode keeps what is already loaded.
            if (m_nCurrentEpisode != nEpisodeIndex)
            {
                m_nCurrentEpisode = nEpisodeIndex;
            
                for (int i=0; i<EPISODE_COUNT; ++i)
                {
                    m_hEpisodeArray[i].UnloadContent();
                }
            }
            
            // Every episode restores its own saved flags, not only the current one, because
            // getters such as IsRaaWoodsOpen read past episodes. The index is assigned above first
            // because an episode's LoadState may read GetCurrentEpisode, as the intro's does.
            for (int i=0; i<EPISODE_COUNT; ++i)
            {
                m_hEpisodeArray[i].LoadState();
            }

            // Only the current episode is begun; the others stay in their restored state.
            m_hEpisodeArray[m_nCurrentEpisode].OnEpisodeBegin();
        }
        
        // =============================================================================================
        // =============================================================================================
        // =============================================================================================
        
        public void SaveState()
        {
            // Written before the branches below, which override the saved room and scroll with
            // fixed resume points in three situations; the first matching branch wins.
            CoreLogic.GameProfile.SetParam(SGProfile.EPISODE_INDEX, m_nCurrentEpisode);
            
            // Daytime while IsIntroducedToStina and IsFutureBoxCodeVisible are both false resumes
            // in room 17 at scroll -216, the same spot OnEpisodeChange gives the start of
            // EPISODE_02_DAYTIME.
            if (m_nCurrentEpisode==EPISODE_02_DAYTIME && !m_hDaytimeEpisode.IsIntroducedToStina() && !GameLogic.EpisodeHandler.IsFutureBoxCodeVisible())
            {
                CoreLogic.GameProfile.SetParam(SGProfile.ROOM_INDEX, 17);
                CoreLogic.GameProfile.SetParam(SGProfile.SCROLLPOSITION, -216);
            }
            else if (IsMylingTearsVisible() || IsMylingFiresVisible())
            {
                // Either myling query can only be true in EPISODE_05_RIVERHORSE; the reload then
                // resumes in room 14 at scroll -271.
                CoreLogic.GameProfile.SetParam(SGProfile.ROOM_INDEX, 14);
                CoreLogic.GameProfile.SetParam(SGProfile.SCROLLPOSITION, -271);
            }
            else if (IsFollowingRaa())
            {
                // Reached only when neither earlier case held; the reload resumes in room 9 at
                // scroll -4578.
                CoreLogic.GameProfile.SetParam(SGProfile.ROOM_INDEX, 9);
                CoreLogic.GameProfile.SetParam(SGProfile.SCROLLPOSITION, -4578);
            }
            
            // Every episode writes its own profile slots, whatever episode is current.
            for (int i=0; i<EPISODE_COUNT; ++i)
            {
                m_hEpisodeArray[i].SaveState();
            }
        }
        
        // =============================================================================================
        // =============================================================================================
        // =============================================================================================
        
        public int GetCurrentEpisode()
        {
            return m_nCurrentEpisode;
        }
        
        public SGGameLogic.SGEpisode GetEpisodeInstance(int nEpisodeIndex)
        {
            // Out-of-range indices, including -1, give null instead of throwing.
            if (nEpisodeIndex < 0 || nEpisodeIndex >= EPISODE_COUNT)
            {
                return null;
            }
            
            return m_hEpisodeArray[nEpisodeIndex];
        }
        
        public int GetCurrentHintScenarioIndex()
        {
            // Delegated to the current episode; the intro always answers -1.
            return m_hEpisodeArray[m_nCurrentEpisode].GetCurrentHintScenarioIndex();
        }
        
        public bool IsEpisodeChangePending()
        {
            return m_bEpisodeChangePending;
        }
        
        public bool IsWorldPosInteractable(ref Vector3 vWorldPos)
        {
            // Asks every episode, not just the current one, and stops at the first that claims the
            // position. vWorldPos is passed by ref, so a change made by one episode reaches the
            // episodes after it and the caller.
            for (int i=0; i<EPISODE_COUNT; ++i)
            {
                if (m_hEpisodeArray[i].IsWorldPosInteractable(ref vWorldPos) == true)
                {
                    return true;
                }
            }
            
            return false;
        }
        
        public bool IsWindmillActive()
        {
            // The windmill turns by itself except while the myling tears show, which needs
            // EPISODE_05_RIVERHORSE to be current. ProcessWindmillMovement then eases it toward
            // the gear-driven target instead.
            return !IsMylingTearsVisible();
        }

        public bool IsShedVisible()
        {
            // True from EPISODE_04_RAA on, that is index 3 and higher.
            return m_nCurrentEpisode > EPISODE_03_YEARWALK;
        }

        public bool IsCellarHatchOpen()
        {
            return m_hNightRavnEpisode.IsCellarHatchOpen();
        }
        
        public bool IsFollowingRaa()
        {
            // The episode check makes this false outside EPISODE_04_RAA, whatever state the Raa
            // episode still holds. Getters without such a check, like IsRaaWoodsOpen below, answer
            // from that episode's state in any episode.
            return m_nCurrentEpisode==EPISODE_04_RAA && m_hRaaEpisode.IsFollowingRaa();
        }
        
        public bool IsRaaStealScene()
        {
            return m_nCurrentEpisode==EPISODE_04_RAA && m_hRaaEpisode.IsRaaStealScene();
        }
        
        public bool IsRaaWoodsOpen()
        {
            // No episode check, so this answers from the Raa episode's state before, during and
            // after EPISODE_04_RAA.
            return m_hRaaEpisode.IsRaaWoodsOpen();
        }
        
        public bool IsRaaWoodsTreeOpening()
        {
            return m_nCurrentEpisode==EPISODE_04_RAA && m_hRaaEpisode.IsRaaWoodsTreeOpening();
        }
        
        public bool IsKeyOutsideTree()
        {
            return m_nCurrentEpisode==EPISODE_04_RAA && m_hRaaEpisode.IsKeyOutsideTree();
        }
        
        public int GetCurrentRoomIndexOfRaa()
        {
            return m_hRaaEpisode.GetCurrentRoomIndexOfRaa();
        }
        
        public bool IsKeyOnSurface()
        {
            return m_nCurrentEpisode==EPISODE_05_RIVERHORSE && m_hRiverHorseEpisode.IsKeyOnSurface();
        }
        
        public bool IsMylingFirePuzzle()
        {
            return m_nCurrentEpisode==EPISODE_05_RIVERHORSE && m_hRiverHorseEpisode.IsMylingFirePuzzle();
        }

        public bool IsMylingHunt()
        {
            return m_nCurrentEpisode==EPISODE_05_RIVERHORSE && m_hRiverHorseEpisode.IsMylingHunt();
        }

        public bool IsMylingTearsVisible()
        {
            return m_nCurrentEpisode==EPISODE_05_RIVERHORSE && m_hRiverHorseEpisode.IsMylingTearsVisible();
        }

        public bool IsMylingFiresVisible()
        {
            return m_nCurrentEpisode==EPISODE_05_RIVERHORSE && m_hRiverHorseEpisode.IsMylingFiresVisible();
        }
        
        public bool IsMylingFireInPosession()
        {
            return m_nCurrentEpisode==EPISODE_05_RIVERHORSE && m_hRiverHorseEpisode.IsMylingFireInPosession();
        }

        public bool IsCellarFireVisible()
        {
            return m_hNightRavnEpisode.IsCellarFireVisible();
        }
        
        public bool IsChariotVisible()
        {
            // True in every episode after EPISODE_05_RIVERHORSE without asking it; during or
            // before it, the episode decides.
            return m_nCurrentEpisode>EPISODE_05_RIVERHORSE || m_hRiverHorseEpisode.IsChariotVisible();
        }
        
        /// <summary>
        /// Same rule as IsChariotVisible: forced true once past EPISODE_05_RIVERHORSE.
        /// </summary>
        public bool IsKilnMylingFound()
        {
            return m_nCurrentEpisode>EPISODE_05_RIVERHORSE || m_hRiverHorseEpisode.IsKilnMylingFound();
        }
        
        public bool IsCompanionMylingReturned()
        {
            return m_nCurrentEpisode>EPISODE_05_RIVERHORSE || m_hRiverHorseEpisode.IsCompanionMylingReturned();
        }
        
        public int GetCompanionMylingSpecialZoneIndex()
        {
            return m_hRiverHorseEpisode.GetCompanionMylingSpecialZoneIndex();
        }
        
        public void CatchMylingInCompanion(float fX, float fY)
        {
            m_hRiverHorseEpisode.CatchMylingInCompanion(fX, fY);
        }
        
        public bool IsKilnMylingVisible()
        {
            return m_nCurrentEpisode==EPISODE_05_RIVERHORSE && m_hRiverHorseEpisode.IsKilnMylingVisible();
        }       
        
        public float GetKilnMylingHatchShadowFactor()
        {
            return m_hRiverHorseEpisode.GetKilnMylingHatchShadowFactor();
        }

        public bool IsRuneStoneTransitionInProgress()
        {
            return m_hGrimEpisode.IsRuneStoneTransitionInProgress();
        }

        public bool IsNightRavnRising()
        {
            return m_nCurrentEpisode==EPISODE_06_NIGHTRAVN && m_hNightRavnEpisode.IsNightRavnRising();
        }
        
        public bool IsGateOpen()
        {
            // The gate counts as open once EPISODE_06_NIGHTRAVN reports finished, and stays so in
            // later episodes as long as that episode keeps reporting it.
            return m_hEpisodeArray[EPISODE_06_NIGHTRAVN].IsEpisodeFinished();
        }

        public bool IsGraveyardStoneOutro()
        {
            return m_nCurrentEpisode==EPISODE_07_GRIM && m_hGrimEpisode.IsGraveyardStoneOutro();
        }
        
        public bool IsInnerGraveyardOpen()
        {
            return m_hGrimEpisode.IsInnerGraveyardOpen();
        }
        
        public bool IsChurchOutro()
        {
            return m_nCurrentEpisode==EPISODE_07_GRIM && m_hGrimEpisode.IsChurchOutro();
        }
        
        public bool IsChurchDoorsOpen()
        {
            return m_nCurrentEpisode==EPISODE_07_GRIM && m_hGrimEpisode.IsChurchDoorsOpen();
        }
        
        public bool IsGrimVisible()
        {
          return m_nCurrentEpisode==EPISODE_07_GRIM && m_hGrimEpisode.IsGrimVisible();
        }
        
        public bool IsPortalOpen()
        {
            return m_nCurrentEpisode==EPISODE_08_PORTAL && m_hPortalEpisode.IsPortalOpen();
        }
        
        public bool IsPortalTunnelVisible()
        {
            return m_nCurrentEpisode==EPISODE_08_PORTAL && m_hPortalEpisode.IsPortalTunnelVisible();
        }
        
        public bool IsPortalDarkModeCursor()
        {
            return m_nCurrentEpisode==EPISODE_08_PORTAL && m_hPortalEpisode.IsPortalDarkModeCursor();
        }
        
        public bool IsClusterBehindMenu()
        {
            // Inverted default: true in every episode except EPISODE_08_PORTAL, where the portal
            // episode decides.
            return m_nCurrentEpisode!=EPISODE_08_PORTAL || m_hPortalEpisode.IsClusterBehindMenu();
        }
        
        public bool IsAnyClusterDestroyed()
        {
            return m_nCurrentEpisode==EPISODE_08_PORTAL && m_hPortalEpisode.IsAnyClusterDestroyed();
        }
        
        public void SetFutureBoxCodeVisible()
        {
            m_hBoxEpisode.SetFutureBoxCodeVisible();
        }
        
        public bool IsFutureBoxCodeVisible()
        {
            return m_hBoxEpisode.IsFutureBoxCodeVisible();
        }
        
        public bool IsFutureBoxOutro()
        {
          // Not tied to an episode index: true whenever the active room is 13 and the game state
          // is GAMESTATE_Cutscene.
          return GameLogic.GetActiveRoomIndex()==13 && GameLogic.GetCurrentState()==SGGameLogic.GAMESTATE_Cutscene;
        }
        
        public bool IsFutureMessage()
        {
            return m_nCurrentEpisode==EPISODE_09_FUTURE && m_hFutureEpisode.IsFutureMessage();
        }
        
        public bool IsCreditsRolling()
        {
            // Both the future and the box episode can roll credits; each is asked only while it is
            // current.
            return (m_nCurrentEpisode==EPISODE_09_FUTURE && m_hFutureEpisode.IsCreditsRolling()) || (m_nCurrentEpisode==EPISODE_10_BOX && m_hBoxEpisode.IsCreditsRolling());
        }
        
        public bool IsWalkAgain()
        {
            return (m_nCurrentEpisode==EPISODE_09_FUTURE && m_hFutureEpisode.IsWalkAgain()) || (m_nCurrentEpisode==EPISODE_10_BOX && m_hBoxEpisode.IsWalkAgain());
        }
        
        public float GetPortalDisturbanceFlickerValue()
        {
            // Outside EPISODE_08_PORTAL the neutral factor 1 is returned.
            return m_nCurrentEpisode==EPISODE_08_PORTAL ? m_hPortalEpisode.GetPortalDisturbanceFlickerValue() : 1f;
        }
        
        public float GetWindmillRotation()
        {
            return m_fWindmillRotation;
        }
        
        public void ResetWindmillRotation()
        {
            // Setting both leaves the easing in ProcessWindmillMovement with nothing to chase.
            m_fWindmillRotation = m_fTargetWindmillRotation = WINDMILL_START_ROTATION;
        }
        
        public void SetWindmillRotation(float fValue)
        {
            m_fWindmillRotation = m_fTargetWindmillRotation = fValue;
        }
        
        public void AddWindmillRotationViaGear(float fValue)
        {
            // Gear input moves the target by a quarter of its value but the click accumulator by
            // the full value. Turning the gear by 41 moves the target by 10.25 and, since |41| >
            // 40, plays one click and steps to the next of the six sounds. The target is only
            // followed while IsWindmillActive is false; otherwise ProcessWindmillMovement
            // overwrites it every frame.
            m_fTargetWindmillRotation += fValue * 0.25f;
            m_fWindmillGearTickRotation += fValue;
            
            if (Mathf.Abs(m_fWindmillGearTickRotation) > WINDMILL_GEARTICK_THRESHOLD)
            {
                m_fWindmillGearTickRotation = 0f;
                // Cycles 0 to 5; added to SFX_WINDMILL_WHEEL_01 it picks the sound.
                m_nCurrentGearTickIndex = (m_nCurrentGearTickIndex + 1) % 6;
                
                GameLogic.PlayGameAudio(SFX_WINDMILL_WHEEL_01 + m_nCurrentGearTickIndex, false);
            }
        }
        
        public void SetCellarFireFade(float fValue)
        {
            m_hNightRavnEpisode.SetCellarFireFade(fValue);
        }
        
        public void SetPositionOfCellarFire(float fX, float fY)
        {
            m_hNightRavnEpisode.SetPositionOfCellarFire(fX, fY);
        }
        
        public void SetPortalMusicVolume(float fValue)
        {
            m_hPortalEpisode.SetPortalMusicVolume(fValue);
        }
        
        public void OnChangeActiveRoom(int nRoomIndex)
        {
            // Every episode is told of room changes, current or not.
            for (int i=0; i<EPISODE_COUNT; ++i)
            {
                m_hEpisodeArray[i].OnChangeActiveRoom(nRoomIndex);
            }
            
            // The looping wing sound belongs to rooms 15 and 16 only; ProcessWindmillMovement
            // restarts it when one of them is active again.
            if (nRoomIndex != 15 && nRoomIndex != 16)
            {
                GameLogic.StopGameAudio(SFX_WINDMILL_WINGS, true);
            }
        }
        
        public void OnCompanionTransition(float fValue)
        {
            for (int i=0; i<EPISODE_COUNT; ++i)
            {
                m_hEpisodeArray[i].OnCompanionTransition(fValue);
            }
        }
        
        private void OnEpisodeChange(bool bForced)
        {
            // Cleared first. When reached from Update this ends the loading-fade wait, so the next
            // Update polls the new episode instead of the finished one.
            m_bEpisodeChangePending = false;
            
            // Drops content of all episodes, including the one about to start, which loads again
            // when begun, as the intro does in OnEpisodeBegin. An episode may keep its content
            // when BOOTLOAD_ALL_EPISODE_CONTENT is set, as the intro's UnloadContent does.
            for (int i=0; i<EPISODE_COUNT; ++i)
            {
                m_hEpisodeArray[i].UnloadContent();
            }
            
            // Selects the load state. EPISODE_05 to EPISODE_07 share one value, and EPISODE_08 and
            // EPISODE_09 share another.
            switch (m_nCurrentEpisode)
            {
                case EPISODE_01_INTRO:
                {
                    // Only the intro also restarts the core game session.
                    CoreLogic.GameSession.Restart();
                    GameLogic.SetLoadState(SGGameLogic.LOADSTATE_INTRO);
                    
                } break;
                
                case EPISODE_02_DAYTIME:
                {
                    GameLogic.SetLoadState(SGGameLogic.LOADSTATE_DAYTIME);
                    
                } break;
                
                case EPISODE_03_YEARWALK:
                {
                    GameLogic.SetLoadState(SGGameLogic.LOADSTATE_YEARWALK);
                } break;
                
                case EPISODE_04_RAA:
                {
                    GameLogic.SetLoadState(SGGameLogic.LOADSTATE_RAA);
                } break;

                case EPISODE_05_RIVERHORSE:
                case EPISODE_06_NIGHTRAVN:
                case EPISODE_07_GRIM:
                {
                    GameLogic.SetLoadState(SGGameLogic.LOADSTATE_HORSE_RAVN_GRIM);
                    
                } break;
                
                case EPISODE_08_PORTAL:
                case EPISODE_09_FUTURE:
                {
                    GameLogic.SetLoadState(SGGameLogic.LOADSTATE_PORTAL_FUTURE);
                } break;
                
                case EPISODE_10_BOX:
                {
                    GameLogic.SetLoadState(SGGameLogic.LOADSTATE_BOX);
                } break;
            }
            
            // =============================================================================================
            
            int nRoomIndex = 0;
            // Starting room and scroll. EPISODE_01_INTRO, EPISODE_03_YEARWALK, EPISODE_08_PORTAL
            // and EPISODE_10_BOX have no case, so they start in room 0 at scroll 0.
            float fScrollOffset = 0f;
            
            switch (m_nCurrentEpisode)
            {
                case EPISODE_02_DAYTIME:
                case EPISODE_04_RAA:
                {
                    fScrollOffset = -216f;
                    nRoomIndex = 17;
                } break;
                
                case EPISODE_05_RIVERHORSE:
                {
                    nRoomIndex = 12;
                } break;
                
                case EPISODE_06_NIGHTRAVN:
                {
                    fScrollOffset = 2240f;
                    nRoomIndex = 2;
                } break;
                
                case EPISODE_07_GRIM:
                {
                    nRoomIndex = 18;
                } break;
                
                case EPISODE_09_FUTURE:
                {
                    fScrollOffset = 6940f;
                    nRoomIndex = 26;
                } break;
            }
            
            // =============================================================================================
            
            CoreLogic.GameProfile.SetParam(SGProfile.EPISODE_INDEX, m_nCurrentEpisode);
            // Overwrites whatever room and scroll the profile held, so a reload after this change
            // resumes at the new episode's start point; the cast drops any fraction, and all
            // offsets above are whole.
            CoreLogic.GameProfile.SetParam(SGProfile.ROOM_INDEX, nRoomIndex);
            CoreLogic.GameProfile.SetParam(SGProfile.SCROLLPOSITION, (int)fScrollOffset);
            
            // =============================================================================================
            
            if (bForced == false)
            {
                // Unforced path, reached from Update and RequestBoxEpisode. Episodes with a
                // lead-in get a game state requested; the remaining episodes start at once through
                // OnEpisodeBegin.
                if (m_nCurrentEpisode==EPISODE_10_BOX)
                {
                    GameLogic.RequestState(SGGameLogic.GAMESTATE_Box);
                }
                else if (m_nCurrentEpisode==EPISODE_03_YEARWALK)
                {
                    GameLogic.RequestState(SGGameLogic.GAMESTATE_YearWalk);
                }
                else if (m_nCurrentEpisode==EPISODE_02_DAYTIME || m_nCurrentEpisode==EPISODE_04_RAA || m_nCurrentEpisode==EPISODE_09_FUTURE)
                {
                    GameLogic.RequestState(SGGameLogic.GAMESTATE_Intro);
                }
                else
                {
                    m_hEpisodeArray[m_nCurrentEpisode].OnEpisodeBegin();
                }
            }
            else
            {
                // Forced path, which only Restart takes: every episode is reset, not just the new
                // one, and all game audio stops.
                for (int i=0; i<EPISODE_COUNT; ++i)
                {
                    m_hEpisodeArray[i].Reset();
                }
                
                GameLogic.StopAllGameAudio(true);
                
                GameLogic.ApplyRiverColor(GameLogic.m_clrRiverDefaultColor);

                // =============================================================================================

                GameLogic.GetRoomInstance(23).Reset(nRoomIndex != 23);
                // Rooms 23, 0, 12, 13, 24, 15 and 16 are reset. Each gets true except the room the
                // episode starts in, so after Restart, with nRoomIndex 0, only room 0 gets false.
                GameLogic.GetRoomInstance(0).Reset(nRoomIndex != 0);
                GameLogic.GetRoomInstance(12).Reset(nRoomIndex != 12);
                GameLogic.GetRoomInstance(13).Reset(nRoomIndex != 13);
                GameLogic.GetRoomInstance(24).Reset(nRoomIndex != 24);
                GameLogic.GetRoomInstance(15).Reset(nRoomIndex != 15);
                GameLogic.GetRoomInstance(16).Reset(nRoomIndex != 16);

                // Clears nine profile slots, PUZZLE_MASK_01 and the eight after it, for i from 0
                // to 8 inclusive.
                for (int i=0; i<=8; ++i)
                {
                    CoreLogic.GameProfile.SetParam(SGProfile.PUZZLE_MASK_01 + i, 0);
                }

                // =============================================================================================
                
                switch (m_nCurrentEpisode)
                {
                    // Forced state requests: the intro gets GAMESTATE_Prologue. EPISODE_08_PORTAL
                    // both requests GAMESTATE_Finale and begins the episode right away.
                    case EPISODE_01_INTRO:
                    {
                        GameLogic.RequestState(SGGameLogic.GAMESTATE_Prologue);
                    } break;
                    
                    case EPISODE_03_YEARWALK:
                    {
                        GameLogic.RequestState(SGGameLogic.GAMESTATE_YearWalk);
                    } break;
                    
                    case EPISODE_08_PORTAL:
                    {
                        GameLogic.RequestState(SGGameLogic.GAMESTATE_Finale);
                        m_hEpisodeArray[EPISODE_08_PORTAL].OnEpisodeBegin();
                    } break;
                    
                    case EPISODE_10_BOX:
                    {
                        GameLogic.RequestState(SGGameLogic.GAMESTATE_Box);
                     } break;

                    default:
                    {
                        // Every other episode goes through GAMESTATE_Intro here, including those
                        // the unforced path begins directly.
                        GameLogic.RequestState(SGGameLogic.GAMESTATE_Intro);
                    } break;
                }
            }
            
            // Every change, forced or not, is written to the profile before returning.
            CoreLogic.GameProfile.Save();
        }
        
        // =============================================================================================
        // =============================================================================================
        // =============================================================================================
        
        private void ProcessWindmillMovement(float fDeltaTime)
        {
            // No windmill work in these four episodes, so rotation, wing volume and the room items
            // keep their last values.
            if (m_nCurrentEpisode == EPISODE_01_INTRO ||
                m_nCurrentEpisode == EPISODE_03_YEARWALK ||
                m_nCurrentEpisode == EPISODE_08_PORTAL ||
                m_nCurrentEpisode == EPISODE_09_FUTURE)
            {
                return;
            }
            
            float fWindmillVolume = 1f;
            
            if (IsWindmillActive() == true)
            {
                // At 60 frames per second a frame adds about -0.167. The target is pinned to the
                // rotation, so gear input made earlier leaves no lasting offset.
                float fValue = WINDMILL_ROTATION_SPEED * fDeltaTime;
                
                m_fWindmillRotation += fValue;
                m_fTargetWindmillRotation = m_fWindmillRotation;
                
                // Only in room 16 does the automatic turning also click the gear. The accumulator
                // grows four times faster, 40 per second, so a click plays roughly once a second,
                // at volume 0.1.
                if (GameLogic.GetActiveRoomIndex() == 16)
                {
                    m_fWindmillGearTickRotation += fValue * 4f;
                    
                    if (Mathf.Abs(m_fWindmillGearTickRotation) > WINDMILL_GEARTICK_THRESHOLD)
                    {
                        m_fWindmillGearTickRotation = 0f;
                        m_nCurrentGearTickIndex = (m_nCurrentGearTickIndex + 1) % 6;
                        
                        GameLogic.PlayGameAudio(SFX_WINDMILL_WHEEL_01 + m_nCurrentGearTickIndex, false);
                        GameLogic.SetGameAudioVolume(SFX_WINDMILL_WHEEL_01 + m_nCurrentGearTickIndex, 0.1f);
                    }
                }
            }
            else
            {
                float fBeforeRotation = m_fWindmillRotation;
                // Eases toward the gear-driven target with factor clamp01(dt * 6). At dt = 1/60
                // that is 0.1, so a gap of 20 closes by 2 this frame.
                m_fWindmillRotation = Mathf.Lerp(m_fWindmillRotation, m_fTargetWindmillRotation, Mathf.Clamp01(fDeltaTime * 6f));
                
                // Wing volume follows how far the windmill moved this frame: a step of 2 clamps to
                // 1, a step of 0.5 gives 0.5, and a still windmill is silent.
                fWindmillVolume = Mathf.Clamp01(Mathf.Abs(fBeforeRotation - m_fWindmillRotation));
            }
            
            // The wing loop plays only while room 15 or 16 is active; OnChangeActiveRoom stops it
            // elsewhere.
            if (GameLogic.GetActiveRoomIndex() == 15 || GameLogic.GetActiveRoomIndex() == 16)
            {
                if (GameLogic.IsGameAudioPlaying(SGGameLogic.SFX_WINDMILL_WINGS) == false)
                {
                    GameLogic.PlayGameAudio(SGGameLogic.SFX_WINDMILL_WINGS, true);
                }
                
                // special windmill wing stuff
                if (GameLogic.GetActiveRoomIndex() == 15)
                {
                    // Room 15 fades the wing sound in with horizontal scroll: an offset of -540 or
                    // less gives 0, -120 gives 0.5, and 300 or more gives 1.
                    float fValue = Mathf.Clamp(GameLogic.GetActiveRoomScrollOffsetX() + 540f, 0f, 840f) / 840f;
                    fWindmillVolume *= fValue;
                }
                
                GameLogic.SetGameAudioVolume(SGGameLogic.SFX_WINDMILL_WINGS, fWindmillVolume);
            }
            
            // Rooms 8 and 15 draw the windmill angle and room 16 draws four times it, matching the
            // fourfold click accumulation above.
            GameLogic.GetRoomInstance(8).SetItemContinuousRotation(m_fWindmillRotation);
            GameLogic.GetRoomInstance(15).SetItemContinuousRotation(m_fWindmillRotation);
            GameLogic.GetRoomInstance(16).SetItemContinuousRotation(m_fWindmillRotation * 4f);
        }
        
        // =============================================================================================
        // =============================================================================================
        // =============================================================================================
        
        public void OnResolutionChange()
        {
            // Forwarded to every episode.
            for (int i=0; i<EPISODE_COUNT; ++i)
            {
                m_hEpisodeArray[i].OnResolutionChange();
            }
        }
        
        public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {       
            // Only the current episode can trigger an advance.
            if (m_hEpisodeArray[m_nCurrentEpisode].IsEpisodeFinished())
            {            
                // =============================================================================================
                
                if (m_nCurrentEpisode>=EPISODE_03_YEARWALK && DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT()==false)
                {
                    // From EPISODE_03_YEARWALK on, and only when content is loaded on demand, the
                    // switch waits behind a 0.5 s fade-in of the loading image. Otherwise the next
                    // episode starts in the same frame.
                    if (!m_bEpisodeChangePending)
                    {
                        // First frame of the wait: the image is shown fully transparent and the
                        // timer starts. m_bEpisodeChangePending stays true until OnEpisodeChange
                        // clears it.
                        m_fLoadingCurrentAlpha = 0f;
                        
                        m_bEpisodeChangePending = true;
                        m_fTimeSinceEpisodeChangePending = 0f;

                        m_hLoading.hRenderer.enabled = true;
                    
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLoading, m_fLoadingCurrentAlpha);
                    }
                    
                    m_fTimeSinceEpisodeChangePending += fDeltaTime;
                    
                    if (m_fTimeSinceEpisodeChangePending < 0.5f)
                    {
                        // Linear fade-in, alpha = t / 0.5, so 0.25 s gives 0.5. The fade-out block
                        // below then subtracts this frame's fDeltaTime before drawing.
                        m_fLoadingCurrentAlpha = m_fTimeSinceEpisodeChangePending / 0.5f;
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLoading, m_fLoadingCurrentAlpha);
                    }
                    else
                    {
                        // The chain stops at EPISODE_09_FUTURE; finishing it or EPISODE_10_BOX
                        // never advances the index.
                        if (m_nCurrentEpisode<EPISODE_09_FUTURE) // stop
                        {
                            ++m_nCurrentEpisode;
                            
                            OnEpisodeChange(false);
                        }
                    }
                }
                else
                {
                    // Same stop as above when there is no loading fade.
                    if (m_nCurrentEpisode<EPISODE_09_FUTURE) // stop
                    {
                        ++m_nCurrentEpisode;
                        
                        OnEpisodeChange(false);
                    }
                }
            }
            
            // =============================================================================================
            // =============================================================================================
            // =============================================================================================
            
            if (m_hLoading.hRenderer.enabled==true)
            {
                // Runs every frame the image is shown, the fade-in included, which it trails by
                // one fDeltaTime. After the switch, alpha starts near 1 and drops by fDeltaTime
                // per frame, so the image fades out in about one second and is then disabled.
                m_fLoadingCurrentAlpha -= fDeltaTime;
                
                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLoading, Mathf.Clamp01(m_fLoadingCurrentAlpha));
                
                if (m_fLoadingCurrentAlpha < 0f)
                {
                    m_fLoadingCurrentAlpha = 0f;
                    
                    m_hLoading.hRenderer.enabled = false;
                }
            }
            
            // =============================================================================================
            // =============================================================================================
            // =============================================================================================
            
            for (int i=0; i<EPISODE_COUNT; ++i)
            {
                // All episodes are updated, current or not; each decides for itself whether to
                // act, as the intro does with IsEpisodeActive.
                m_hEpisodeArray[i].Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
            }
            
            ProcessWindmillMovement(fDeltaTime);
        }
    }
    
    // =============================================================================================
    // =============================================================================================
    // =============================================================================================
    
    public abstract class SGEpisode
    {
        /// <summary>
        /// -1 means no state entered yet; the intro's IsEpisodeActive treats it as inactive, and
        /// GotoState replaces it.
        /// </summary>
        protected int m_nState = -1;
        /// <summary>
        /// Episode flags saved to the episode's profile slot; the intro's Reset clears them.
        /// </summary>
        protected int m_nPuzzleFlags;
        /// <summary>
        /// Seconds spent in the current state; the intro's GotoState sets it to 0 and its Update
        /// adds fDeltaTime.
        /// </summary>
        protected float m_fStateTime;
        /// <summary>
        /// True between LoadContent and UnloadContent; the intro guards both with it, so repeated
        /// calls are harmless.
        /// </summary>
        protected bool m_bContentInitiated;
        
        /// <summary>
        /// Contract as the handler uses it: Reset on forced restart, LoadState and SaveState for
        /// every episode on profile load and save, UnloadContent on each change, OnEpisodeBegin for
        /// the episode being started, IsEpisodeFinished polled on the current one, and Update plus
        /// the room, companion and resolution notifications sent to all.
        /// </summary>
        public abstract void Reset();
        public abstract void LoadState();
        public abstract void SaveState();
        public abstract void LoadContent();
        public abstract void UnloadContent();
        public abstract void OnEpisodeBegin();
        public abstract bool IsEpisodeActive();
        public abstract bool IsEpisodeFinished();
        public abstract void OnResolutionChange();
        public abstract int GetCurrentHintScenarioIndex();
        public abstract void OnChangeActiveRoom(int nRoomIndex);
        public abstract void OnCompanionTransition(float fValue);
        public abstract bool IsWorldPosInteractable(ref Vector3 vWorldPos);
        protected abstract void GotoState(int nState);
        protected abstract void ProcessDynamicSounds(float fDeltaTime);
        public abstract void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset);
    }
    
    // =============================================================================================
    // =============================================================================================
    // =============================================================================================
    
    /// <summary>
    /// Scene objects and script names the episodes look their components up by: "device" holds
    /// SGDeviceSpecific, "core" the game scripts.
    /// </summary>
    public class SGCore
    {
        public const string HIERARCHY_00 = "device";
        public const string HIERARCHY_01 = "core";
        
        public const string SCRIPT_CORELOGIC = "SGCoreLogic";
        public const string SCRIPT_GAMELOGIC = "SGGameLogic";
        public const string SCRIPT_GAMEUTILS = "SGGameUtils";
        public const string SCRIPT_DEVICESPECIFIC = "SGDeviceSpecific";
    }
    
    /// <summary>
    /// The profile slots the episodes save to, as SGCoreLogic.SGGameProfile numbers them;
    /// PUZZLE_MASK_01 is the first of the per-episode flag slots, one a following slot.
    /// </summary>
    public class SGProfile
    {
        public const int EPISODE_INDEX = SGCoreLogic.SGGameProfile.PARAM_EPISODE;
        public const int ROOM_INDEX = SGCoreLogic.SGGameProfile.PARAM_ROOM;
        public const int SCROLLPOSITION = SGCoreLogic.SGGameProfile.PARAM_SCROLLOFFSET;
        /// <summary>
        /// A forced restart zeroes this slot and the eight after it.
        /// </summary>
        public const int PUZZLE_MASK_01 = SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_01;
    }
}
