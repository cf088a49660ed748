/*
 * Runs a multi-stage puzzle episode as a nested partial class of SGGameLogic. Current progress is
 * an integer state (m_nState) that moves through the ordered STATE_ values, and lasting progress
 * is a bit set (m_nPuzzleFlags) that SaveState writes to, and LoadState reads from, game profile
 * parameter 8. The constructor resolves shared components and room layer items once, and Reset and
 * ResetKilnPuzzle return puzzle fields and visuals to their starting values. LoadContent and
 * UnloadContent create and release the two ghost objects and the audio, guarded by
 * m_bContentInitiated. OnEpisodeBegin picks a resume state from the flags, OnChangeActiveRoom
 * advances or forwards state on room entry, and the query methods and IsWorldPosInteractable
 * expose that state to the rest of the game.
 */
using UnityEngine;
using SGGameObject = SGGameUtils.SGGameObject;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGRiverHorseEpisode : SGEpisode
    {
        #region Constants
        // - Hunt of mylings
        const int MYLING_FIRE_TEASECOUNT = 4;
        const int MYLING_FIRE_TOTALCOUNT = 5;
        const int MYLING_FIRE_MASTER_INDEX = 4;

        // - Clockwork
        const float KILNHATCH_MIN_ROTATION = 35.0f;
        const float KILNHATCH_MAX_ROTATION = 180.0f;
        const float KILNLOCK_HOLDKEY_THRESHOLD = 23.0f;
        const float KILNLOCK_MAX_POS_Y = 82.0f;

        // - Common
        public const float RIVERHORSE_CUTSCENE_SCROLL_OFFSET_X = -271.0f;
        /// <summary>
        /// The numeric order of these states matters. IsEpisodeActive, GetCurrentHintScenarioIndex,
        /// IsMylingTearsVisible and OnChangeActiveRoom all test ranges such as "&lt;
        /// STATE_KeyOnSurface", so inserting or renumbering a state changes which ranges it falls
        /// in.
        /// </summary>
        private const int STATE_Pull = 0;
        private const int STATE_PresentKey = 1;
        private const int STATE_FindMyling = 2;
        private const int STATE_CaughtMyling = 3;
        private const int STATE_MylingEscaped = 4;
        private const int STATE_MylingReturned = 5;
        private const int STATE_Retreat = 6;
        private const int STATE_KeyOnSurface = 7;
        private const int STATE_FirePuzzle = 8;
        private const int STATE_FireUnleashed = 9;
        private const int STATE_FireTransition = 10;
        private const int STATE_Complete = 11;
        // Names GotoState (SGGameLogic.SGRiverHorseEpisode.GotoState.cs) gives the same states.
        private const int EPISODE_STATE_RESET = STATE_Pull;
        private const int EPISODE_STATE_SETUP = STATE_PresentKey;
        private const int EPISODE_STATE_PLAY = STATE_FindMyling;
        private const int EPISODE_STATE_MYLING_NOM_START = STATE_CaughtMyling;
        private const int EPISODE_STATE_MYLING_NOM_END = STATE_MylingEscaped;
        private const int EPISODE_STATE_MYLING_RETURN_CUTSCENE = STATE_MylingReturned;
        private const int EPISODE_STATE_RETREAT = STATE_Retreat;
        private const int EPISODE_STATE_UNLEASH = STATE_KeyOnSurface;
        private const int EPISODE_STATE_TORCH = STATE_FirePuzzle;
        private const int EPISODE_STATE_ENCASE_REQUEST = STATE_FireUnleashed;
        private const int EPISODE_STATE_ENCASE_END = STATE_FireTransition;
        private const int EPISODE_STATE_ENCASE_CUTSCENE_END = STATE_Complete;
        
        /// <summary>
        /// Each flag is one bit of m_nPuzzleFlags, and the whole int is persisted as a single
        /// profile value. Bits 0 to 14 are in use, so a new flag must take an unused bit to avoid
        /// corrupting saved progress.
        /// </summary>
        private const int FLAG_KEY_PRESENTED = 1 << 0;
        private const int FLAG_FOUND_WINDMILL_MYLING = 1 << 1;
        private const int FLAG_FOUND_COMPANION_MYLING = 1 << 2;
        private const int FLAG_FOUND_KILN_MYLING = 1 << 3;
        private const int FLAG_FOUND_OLDCHARIOT_MYLING = 1 << 4;
        
        private const int FLAG_RETURNED_WINDMILL_MYLING = 1 << 5;
        private const int FLAG_RETURNED_COMPANION_MYLING = 1 << 6;
        private const int FLAG_RETURNED_KILN_MYLING = 1 << 7;
        private const int FLAG_RETURNED_OLDCHARIOT_MYLING = 1 << 8;

        /// <summary>
        /// Flags from here on record one-time events rather than myling progress. OnEpisodeBegin
        /// reads FLAG_HORSE_RETREATED, FLAG_KEY_STOLEN and FLAG_UNLEASHED_FIRE to choose where to
        /// resume.
        /// </summary>
        private const int FLAG_WINDMILL_GHOST = 1 << 9;
        private const int FLAG_OLDCHARIOT_SHOW_ONCE = 1 << 10;
        private const int FLAG_OLDCHARIOT_GHOST = 1 << 11;

        private const int FLAG_HORSE_RETREATED = 1 << 12;

        private const int FLAG_KEY_STOLEN = 1 << 13;
        private const int FLAG_UNLEASHED_FIRE = 1 << 14;
        #endregion

        #region Class member variables
        // - Transitions
        private float m_fHuntMusicBaseVolume;
        private float m_fHuntMusicVolumeScaler = 1.0f;
        private bool m_bHuntMusicFadeInProgress;

        // - Common
        private SGRiverHorse m_hRiverHorse;

        // - Hunt of mylings
        private const int MYLING_WINDMILL = 0;
        private const int MYLING_COMPANION = 1;
        private const int MYLING_KILN = 2;
        private const int MYLING_OLDCHARIOT = 3;
        private const int MYLING_COUNT = 4;
        private const int MYLING_MAX = MYLING_COUNT;
        private SGMyling[] m_hMylingArray;
        /// <summary>
        /// Holds -1 while no myling is caught. Otherwise it is a MYLING_ index into m_hMylingArray,
        /// for example MYLING_COMPANION once CatchMylingInCompanion runs.
        /// </summary>
        private int m_nCaughtMylingIndex = -1;
        private bool m_bCaughtMylingFire;
        private bool m_bSpecialTouchReleaseRequired;

        // - Mylings' fires
        private float m_fMasterMylingFireVisibleValue;
        private SGMylingFire[] m_hMylingFireArray;

        // - Windmill puzzle
        private bool m_bResetWindmillGearAngle = true;
        private float m_fLastWindmillGearAngle;
        private float m_fTotalWindmillGearRotation;
        private float m_fTimeSinceWindmillGhostVisible;
        /// <summary>
        /// Centre of the circular hit area that IsWorldPosInteractable tests in the windmill room,
        /// with a radius of 192 units.
        /// </summary>
        private Vector3 m_vWindmillGearPos = new Vector3(-269.0f, -183.0f, 0.0f);
        private SGGameObject m_hWindmillGhost;

        // - Old chariot puzzle
        private const int CHARIOTPART_WAGON = 0;
        private const int CHARIOTPART_WHEEL_01 = 1;
        private const int CHARIOTPART_WHEEL_02 = 2;
        private const int CHARIOTPART_COUNT = 3;
        private const int CHARIOTSTATE_INITIAL_MOVE = 0;
        private const int CHARIOTSTATE_GHOST_MOVE = 1;
        private const int CHARIOTSTATE_GHOST_APPEAR = 2;
        private const int CHARIOTSTATE_MOVE_TO_FIND_MYLING = 3;

        private float m_fChariotOffsetX;
        private float m_fChariotRotation;
        private float m_fChariotStateTime;
        private float m_fTargetChariotOffsetX;
        private float m_fTargetChariotRotation;
        private bool m_bChariotTouchInProgress;
        private bool m_bChariotTouchReleaseRequired;
        private float m_fTimeSinceChariotInteraction;
        private int m_nChariotState;
        private SGGameObject m_hChariotGhost;
        private SGGameObject[] m_hChariotPartArray;

        // - Clockwork puzzle
        const int KILNPART_HATCH = 0;
        const int KILNPART_UPPERKEY = 1;
        const int KILNPART_LOWERKEY = 2;
        const int KILNPART_UPPERLOCK = 3;
        const int KILNPART_LOWERLOCK = 4;
        const int KILNPART_COUNT = 5;
        /// <summary>
        /// A value of -1 is the value ResetKilnPuzzle restores for both key frames.
        /// </summary>
        private int m_nKilnUpperKeyAnimFrame = -1;
        private int m_nKilnLowerKeyAnimFrame = -1;
        private float m_fKilnUpperKeyValue;
        private float m_fKilnLowerKeyValue;
        /// <summary>
        /// The hatch starts at KILNHATCH_MAX_ROTATION (180). IsKilnMylingVisible becomes true only
        /// once the current rotation drops below 110.
        /// </summary>
        private float m_fKilnHatchTargetRotation = KILNHATCH_MAX_ROTATION;
        private float m_fKilnHatchCurrentRotation = KILNHATCH_MAX_ROTATION;
        private float m_fKilnHatchVelocity;
        private float m_fKilnUpperLockTargetPos;
        private float m_fKilnLowerLockTargetPos;
        private bool m_bKilnUpperLockInProgress;
        private bool m_bKilnLowerLockInProgress;
        private bool m_bKilnHatchRotateInProgress;
        private SGGameObject[] m_hKilnPartArray;
        private SGKilnInside m_hKilnInsideInst;
        private SGCellarInside m_hCellarInsideInst;

        // - Script cache
        private static SGCoreLogic CoreLogic;
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// The "core" and "device" GameObjects, and room instances 11, 24 and 27, must already
        /// exist when this runs, because their components and layer items are fetched here with no
        /// null checks.
        /// </summary>
        public SGRiverHorseEpisode() : base()
        {
            if (CoreLogic == null) {
                CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
            }
            if (GameLogic == null) {
                GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
            }
            if (GameUtils == null) {
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }
            if (DeviceSpecific == null) {
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
            }

            m_hRiverHorse = new SGRiverHorse();

            // The array slot for each myling is fixed by the MYLING_ constants.
            // GetCompanionMylingSpecialZoneIndex and CatchMylingInCompanion rely on slot
            // MYLING_COMPANION holding an SGCompanionMyling.
            m_hMylingArray = new SGMyling[MYLING_COUNT];
            m_hMylingArray[MYLING_WINDMILL] = new SGWindMillMyling();
            m_hMylingArray[MYLING_COMPANION] = new SGCompanionMyling();
            m_hMylingArray[MYLING_KILN] = new SGKilnMyling();
            m_hMylingArray[MYLING_OLDCHARIOT] = new SGOldChariotMyling();

            // Five fires are created. Entries 0 to 3 receive their own index as the second
            // constructor argument, while the master fire at MYLING_FIRE_MASTER_INDEX receives -1
            // instead.
            m_hMylingFireArray = new SGMylingFire[MYLING_FIRE_TOTALCOUNT];
            m_hMylingFireArray[0] = new SGMylingFire(14, 0, 28.0f, -4.0f);
            m_hMylingFireArray[1] = new SGMylingFire(14, 1, 128.0f, -26.0f);
            m_hMylingFireArray[2] = new SGMylingFire(14, 2, 428.0f, -26.0f);
            m_hMylingFireArray[3] = new SGMylingFire(14, 3, 528.0f, -4.0f);
            m_hMylingFireArray[MYLING_FIRE_MASTER_INDEX] = new SGMylingFire(14, -1, 278.0f, 12.0f);

            m_hChariotPartArray = new SGGameObject[CHARIOTPART_COUNT];
            m_hChariotPartArray[CHARIOTPART_WAGON] = GameLogic.GetRoomInstance(11).GetLayerItem("layer3_chariot01_decal");
            m_hChariotPartArray[CHARIOTPART_WHEEL_01] = GameLogic.GetRoomInstance(11).GetLayerItem("layer3_chariowheel01_decal");
            m_hChariotPartArray[CHARIOTPART_WHEEL_02] = GameLogic.GetRoomInstance(11).GetLayerItem("layer3_chariowheel02_decal");
            
            // Each part gets its depth in both the transition data and the initial transition
            // position, so that the two values agree. The loop below then copies the positions to
            // the transforms.
            m_hChariotPartArray[CHARIOTPART_WAGON].vTransitionInitialPos.z = m_hChariotPartArray[CHARIOTPART_WAGON].hTransitionData.vPosition.z = -3.0f;
            m_hChariotPartArray[CHARIOTPART_WHEEL_01].vTransitionInitialPos.z = m_hChariotPartArray[CHARIOTPART_WHEEL_01].hTransitionData.vPosition.z = -4.0f;
            m_hChariotPartArray[CHARIOTPART_WHEEL_02].vTransitionInitialPos.z = m_hChariotPartArray[CHARIOTPART_WHEEL_02].hTransitionData.vPosition.z = -2.0f;

            for (int i = 0; i < CHARIOTPART_COUNT; ++i) {
                m_hChariotPartArray[i].hTransform.localPosition = m_hChariotPartArray[i].hTransitionData.vPosition;
            }
            
            m_hKilnPartArray = new SGGameObject[KILNPART_COUNT];
            m_hKilnPartArray[KILNPART_HATCH] = GameLogic.GetRoomInstance(27).GetLayerItem("layer1_kilnhatch");
            m_hKilnPartArray[KILNPART_UPPERKEY] = GameLogic.GetRoomInstance(27).GetLayerItem("layer2_upperkey");
            m_hKilnPartArray[KILNPART_LOWERKEY] = GameLogic.GetRoomInstance(27).GetLayerItem("layer2_lowerkey");
            m_hKilnPartArray[KILNPART_UPPERLOCK] = GameLogic.GetRoomInstance(27).GetLayerItem("layer3_upperlock");
            m_hKilnPartArray[KILNPART_LOWERLOCK] = GameLogic.GetRoomInstance(27).GetLayerItem("layer3_lowerlock");
            // The key meshes are prepared for polygon UVs here. This must happen before
            // ResetKilnPuzzle calls SetPolygonUV on them.
            GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hKilnPartArray[KILNPART_UPPERKEY].hMesh);
            GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hKilnPartArray[KILNPART_LOWERKEY].hMesh);
            // These casts throw InvalidCastException if room 27 or room 24 is not the expected
            // subclass.
            m_hKilnInsideInst = (SGKilnInside)GameLogic.GetRoomInstance(27);
            m_hCellarInsideInst = (SGCellarInside)GameLogic.GetRoomInstance(24);
        }
        #endregion

        #region Class methods
        /// <summary>
        /// Returns every puzzle field, child object and visual to its initial value without
        /// touching m_bContentInitiated. Loaded content therefore stays loaded, and LoadState calls
        /// this before reading the saved flags.
        /// </summary>
        public override void Reset()
        {
            // A state of -1 means no state has been entered yet, so IsEpisodeActive returns false
            // until GotoState is called.
            m_nState = -1;
            m_nPuzzleFlags = 0;
            m_fStateTime = 0.0f;

            m_fHuntMusicBaseVolume = 0.0f;
            m_fHuntMusicVolumeScaler = 1.0f;
            m_bHuntMusicFadeInProgress = false;

            m_nCaughtMylingIndex = -1;
            
            // - Windmill puzzle
            m_bResetWindmillGearAngle = true;
            m_fLastWindmillGearAngle = 0.0f;
            m_fTotalWindmillGearRotation = 0.0f;
            m_fTimeSinceWindmillGhostVisible = 0.0f;

            // - Chariot puzzle
            m_fChariotOffsetX = 0.0f;
            m_fChariotRotation = 0.0f;
            m_fChariotStateTime = 0.0f;
            m_fTargetChariotOffsetX = 0.0f;
            m_fTargetChariotRotation = 0.0f;
            m_bChariotTouchInProgress = false;
            m_fTimeSinceChariotInteraction = 0.0f;
            m_bChariotTouchReleaseRequired = false;
            m_nChariotState = CHARIOTSTATE_INITIAL_MOVE;

            // - Common
            m_bCaughtMylingFire = false;
            m_bSpecialTouchReleaseRequired = false;

            // - Mylings' fire
            m_fMasterMylingFireVisibleValue = 0.0f;

            // - Common
            m_hRiverHorse.Reset();
            
            ResetKilnPuzzle();

            for (int i = 0; i < MYLING_COUNT; ++i) {
                m_hMylingArray[i].Reset();
            }

            // - Mylings' fires
            for (int i = 0; i < MYLING_FIRE_TOTALCOUNT; ++i) {
                m_hMylingFireArray[i].Reset();
            }

            // - Kiln
            for (int i = KILNPART_UPPERKEY; i < KILNPART_COUNT; ++i) {
                m_hKilnPartArray[i].hRenderer.enabled = false;
            }

            // - Chariot
            for (int i = 0; i < CHARIOTPART_COUNT; ++i) {
                m_hChariotPartArray[i].hRenderer.enabled = false;
            }

            // The ghost objects exist only while content is loaded. Calling ResetContent without
            // this guard would dereference the null references left by UnloadContent.
            if (m_bContentInitiated) {
                ResetContent();
            }
            
            GameLogic.StopGameAudio(256, true);
        }

        /// <summary>
        /// Restores the clockwork puzzle and writes the values straight to the transforms and
        /// meshes. The hatch is set to a Y rotation of 180, both locks to local y 0, and each key
        /// to a fixed UV region; the two key regions differ only in the third argument (2/16 versus
        /// 5/16). Any looping kiln sounds are also stopped.
        /// </summary>
        private void ResetKilnPuzzle()
        {
            m_fKilnUpperKeyValue = 0.0f;
            m_fKilnLowerKeyValue = 0.0f;
            m_fKilnHatchVelocity = 0.0f;
            m_nKilnUpperKeyAnimFrame = -1;
            m_nKilnLowerKeyAnimFrame = -1;
            m_fKilnUpperLockTargetPos = 0.0f;
            m_fKilnLowerLockTargetPos = 0.0f;
            m_fKilnHatchTargetRotation = KILNHATCH_MAX_ROTATION;
            m_fKilnHatchCurrentRotation = KILNHATCH_MAX_ROTATION;
            m_bKilnUpperLockInProgress = false;
            m_bKilnLowerLockInProgress = false;
            m_bKilnHatchRotateInProgress = false;

            m_hKilnPartArray[KILNPART_HATCH].hTransform.localRotation = Quaternion.Euler(0.0f, m_fKilnHatchCurrentRotation, 0.0f);
            m_hKilnPartArray[KILNPART_UPPERLOCK].hTransitionData.vPosition.y = 0.0f;
            m_hKilnPartArray[KILNPART_UPPERLOCK].hTransform.localPosition = m_hKilnPartArray[KILNPART_UPPERLOCK].hTransitionData.vPosition;
            m_hKilnPartArray[KILNPART_LOWERLOCK].hTransitionData.vPosition.y = 0.0f;
            m_hKilnPartArray[KILNPART_LOWERLOCK].hTransform.localPosition = m_hKilnPartArray[KILNPART_LOWERLOCK].hTransitionData.vPosition;
            GameUtils.GameObjectHandler.SetPolygonUV(m_hKilnPartArray[KILNPART_UPPERKEY].hMesh,
                                                     1.0f/16.0f, 1.0f/16.0f,
                                                     2.0f/16.0f, 7.5f/16.0f);
            GameUtils.GameObjectHandler.SetPolygonUV(m_hKilnPartArray[KILNPART_LOWERKEY].hMesh,
                                                     1.0f / 16.0f, 1.0f / 16.0f,
                                                     5.0f / 16.0f, 7.5f / 16.0f);

            GameLogic.StopGameAudio(SFX_KILNHATCH_MOVE, true);
            GameLogic.StopGameAudio(SFX_KILN_MOVE_UPPERLOCK, true);
            GameLogic.StopGameAudio(SFX_KILN_MOVE_LOWERLOCK, true);
        }

        /// <summary>
        /// Callers must ensure both ghosts exist, which LoadContent and Reset guarantee through
        /// m_bContentInitiated.
        /// </summary>
        private void ResetContent()
        {
            m_hChariotGhost.hRenderer.enabled = false;
            m_hWindmillGhost.hRenderer.enabled = false;
            GameLogic.StopGameAudio(SFX_FIRE_TEASE_LOOP, true);
        }

        /// <summary>
        /// The order is deliberate. Reset first clears the flags to 0, and the saved flags then
        /// overwrite them. Once the episode handler reports an episode number above 4, the state
        /// jumps directly to STATE_Complete regardless of the flags.
        /// </summary>
        public override void LoadState()
        {
            Reset();

            if (DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT()) {
                LoadContent();
            }

            m_nPuzzleFlags = CoreLogic.GameProfile.GetParam(8);

            if (GameLogic.EpisodeHandler.GetCurrentEpisode() > 4) {
                GotoState(STATE_Complete);
            }
        }

        public override void SaveState()
        {
            CoreLogic.GameProfile.SetParam(8, m_nPuzzleFlags);
        }

        /// <summary>
        /// Is idempotent: the flag is checked and then set before anything is created, so a second
        /// call returns at once and the ghosts are never created twice.
        /// </summary>
        public override void LoadContent()
        {
            if (m_bContentInitiated) {
                return;
            }

            m_bContentInitiated = true;

            // - Common
            m_hRiverHorse.LoadContent();

            for (int i = 0; i < MYLING_FIRE_TOTALCOUNT; ++i) {
                m_hMylingFireArray[i].LoadContent();
            }

            // - Chariot ghost
            GameObject hPuzzle = GameObject.Find("gameworld/puzzle");

            m_hWindmillGhost = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + 12);
            m_hWindmillGhost.hTransform.parent = hPuzzle.transform;
            m_hWindmillGhost.hGameObject.name = "windmillghost";
            m_hWindmillGhost.hTransitionData.vPosition.z = -45.0f;
            // The initial position and scale are stored alongside the live transition data, so
            // both ghosts start out with the same values in both places.
            m_hWindmillGhost.vTransitionInitialPos = m_hWindmillGhost.hTransitionData.vPosition;
            m_hWindmillGhost.vTransitionInitialScale = m_hWindmillGhost.hTransitionData.vScale = new Vector3(224.0f, 400.0f, 1.0f);
            m_hWindmillGhost.hTransform.localScale = m_hWindmillGhost.hTransitionData.vScale;
            m_hWindmillGhost.hTransform.localPosition = m_hWindmillGhost.hTransitionData.vPosition;
            GameUtils.GameObjectHandler.SetPolygonUV(m_hWindmillGhost.hMesh,
                                                     0.21875f, 0.390625f,
                                                     25.0f / 32.0f, 0.0f);

            m_hChariotGhost = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + 12);
            m_hChariotGhost.hTransform.parent = hPuzzle.transform;
            m_hChariotGhost.hGameObject.name = "chariotghost";
            m_hChariotGhost.vTransitionInitialPos = m_hChariotGhost.hTransitionData.vPosition = new Vector3(185.0f, 0.0f, -45.0f);
            m_hChariotGhost.hTransitionData.vScale = new Vector3(160.0f, 160.0f, 1.0f);
            m_hChariotGhost.hTransitionData.qRotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
            m_hChariotGhost.hTransform.localScale = m_hChariotGhost.hTransitionData.vScale;
            m_hChariotGhost.hTransform.localPosition = m_hChariotGhost.hTransitionData.vPosition;
            m_hChariotGhost.hTransform.localRotation = m_hChariotGhost.hTransitionData.qRotation;
            GameUtils.GameObjectHandler.SetPolygonUV(m_hChariotGhost.hMesh,
                                                     4.0f / 16.0f, 5.0f / 32.0f,
                                                     15.0f / 32.0f, 21.0f / 32.0f);
            
            // Load Audio
            GameUtils.AudioHandler.LoadAudio(MUSIC_NIGHTRAVN);
            GameUtils.AudioHandler.LoadAudio(MUSIC_HUNT_OF_MYLINGS);
            GameUtils.AudioHandler.LoadAudio(SFX_CHARIOT_GHOST);
            GameUtils.AudioHandler.LoadAudio(SFX_WINDMILL_GHOST);

            GameUtils.AudioHandler.LoadAudio(SFX_MYLING_TEASE_01);
            GameUtils.AudioHandler.LoadAudio(SFX_MYLING_TEASE_02);
            GameUtils.AudioHandler.LoadAudio(SFX_MYLING_TEASE_03);
            GameUtils.AudioHandler.LoadAudio(SFX_JINGLE_CELLAR);
            GameUtils.AudioHandler.LoadAudio(SFX_JINGLE_FOUND_NEW_MYLING);
            GameUtils.AudioHandler.LoadAudio(SFX_JINGLE_RIVERHORSE_RETREAT);

            // These inclusive loops rely on the SFX IDs between each pair of bounds being
            // contiguous. Any sound ID placed between them is loaded and unloaded too.
            for (int i = SFX_RIVERHORSE_INTRO_KEY; i <= SFX_MYLING_RETURN; ++i) {
                GameUtils.AudioHandler.LoadAudio(i);
            }
            
            for (int i = SFX_FIRE_TEASE_01; i <= SFX_FIRE_TEASE_DONE; ++i) {
                GameUtils.AudioHandler.LoadAudio(i);
            }

            // Calling ResetContent here starts both new ghosts hidden and stops the fire tease
            // loop.
            ResetContent();
        }

        /// <summary>
        /// Returns early when nothing is loaded or when the quality setting boot-loads all episode
        /// content. In the second case content stays resident for the whole run, matching
        /// LoadState, which loads it in that case.
        /// </summary>
        public override void UnloadContent()
        {
            if (!m_bContentInitiated || DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT()) {
                return;
            }
            
            m_bContentInitiated = false;

            // Both references are set to null after release, which is why Reset only calls
            // ResetContent while m_bContentInitiated is true.
            m_hChariotGhost.Release();
            m_hWindmillGhost.Release();
            m_hChariotGhost = null;
            m_hWindmillGhost = null;

            // - Common
            m_hRiverHorse.UnloadContent();

            // - Mylings' fire
            for (int i = 0; i < MYLING_FIRE_TOTALCOUNT; ++i) {
                m_hMylingFireArray[i].UnloadContent();
            }
            
            // Unload Audio
            GameUtils.AudioHandler.UnloadAudio(MUSIC_HUNT_OF_MYLINGS);
            GameUtils.AudioHandler.UnloadAudio(SFX_CHARIOT_GHOST);
            GameUtils.AudioHandler.UnloadAudio(SFX_WINDMILL_GHOST);
            
            GameUtils.AudioHandler.UnloadAudio(SFX_MYLING_TEASE_01);
            GameUtils.AudioHandler.UnloadAudio(SFX_MYLING_TEASE_02);
            GameUtils.AudioHandler.UnloadAudio(SFX_MYLING_TEASE_03);
            GameUtils.AudioHandler.UnloadAudio(SFX_JINGLE_CELLAR);
            GameUtils.AudioHandler.UnloadAudio(SFX_JINGLE_FOUND_NEW_MYLING);
            GameUtils.AudioHandler.UnloadAudio(SFX_JINGLE_RIVERHORSE_RETREAT);
            
            for (int i = SFX_RIVERHORSE_INTRO_KEY; i <= SFX_MYLING_RETURN; ++i) {
                GameUtils.AudioHandler.UnloadAudio(i);
            }
            
            for (int i = SFX_FIRE_TEASE_01; i <= SFX_FIRE_TEASE_DONE; ++i) {
                GameUtils.AudioHandler.UnloadAudio(i);
            }
        }

        /// <summary>
        /// Resumes at the first milestone whose flag is still clear, checked in order. For example,
        /// flags of FLAG_KEY_PRESENTED | FLAG_HORSE_RETREATED leave FLAG_KEY_STOLEN clear, so the
        /// episode resumes in STATE_KeyOnSurface. LoadContent runs first so the ghosts exist before
        /// any state is entered.
        /// </summary>
        public override void OnEpisodeBegin()
        {
            LoadContent();

            if ((m_nPuzzleFlags & FLAG_KEY_PRESENTED) == 0) {
                GotoState(STATE_Pull);
            } else if ((m_nPuzzleFlags & FLAG_HORSE_RETREATED) == 0) {
                GotoState(STATE_FindMyling);
            } else if ((m_nPuzzleFlags & FLAG_KEY_STOLEN) == 0) {
                GotoState(STATE_KeyOnSurface);
            } else if ((m_nPuzzleFlags & FLAG_UNLEASHED_FIRE) == 0) {
                GotoState(STATE_FirePuzzle);
            } else { // - also cleared
                GotoState(STATE_FireUnleashed);
            }
        }

        /// <summary>
        /// Is false before any state is entered (-1) and once STATE_Complete is reached. In between
        /// it is true for states 0 through 10.
        /// </summary>
        public override bool IsEpisodeActive()
        {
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
        /// Maps state ranges to hint scenarios. For example, STATE_Retreat (6) is not below
        /// STATE_FindMyling but is below STATE_FirePuzzle, so it returns 8. STATE_FireUnleashed (9)
        /// passes all three tests and returns 10, and -1 returns 7.
        /// </summary>
        public override int GetCurrentHintScenarioIndex()
        {
            if (m_nState < STATE_FindMyling) { // - during intro
                return 7;
            }
            if (m_nState < STATE_FirePuzzle) { // - catching mylings and returning
                return 8;
            }
            if (m_nState == STATE_FirePuzzle) { // - clockwork doors
                return 9;
            }
            return 10; // - to stones
        }

        public override void OnChangeActiveRoom(int nRoomIndex)
        {
            if (IsEpisodeActive()) {
                // This check uses GameLogic's active room index rather than nRoomIndex. It makes
                // the windmill gear angle tracking start over.
                if (GameLogic.GetActiveRoomIndex() == SGGameLogic.ROOM_WINDMILL_02) {
                    m_bResetWindmillGearAngle = true;
                }
                m_hRiverHorse.OnChangeActiveRoom(nRoomIndex);

                // Mylings are told about room changes only from the hunt through the retreat, that
                // is, states 2 to 6.
                if (m_nState >= STATE_FindMyling && m_nState <= STATE_Retreat) {
                    for (int i = 0; i < MYLING_COUNT; ++i) {
                        m_hMylingArray[i].OnChangeActiveRoom(nRoomIndex);
                    }
                }
                if (m_nState == STATE_FireUnleashed) {
                    // Entering the cellar while holding the caught fire ends the unleashed phase.
                    // Otherwise only the master fire is told about the new room.
                    if (nRoomIndex == SGGameLogic.ROOM_CELLAR_01 && m_bCaughtMylingFire) {
                        GotoState(STATE_FireTransition);
                    } else {
                        m_hMylingFireArray[MYLING_FIRE_MASTER_INDEX].OnChangeActiveRoom(nRoomIndex);
                    }
                }
                // Bringing a caught myling into the river room starts the return sequence.
                if (m_nState == STATE_CaughtMyling && nRoomIndex == SGGameLogic.ROOM_RIVER_01) {
                    GotoState(STATE_MylingReturned);
                }
            }

            // This block runs even when the episode is inactive or finished, so the chariot's
            // visibility in the woods room stays correct after completion.
            bool bShowChariot = GameLogic.EpisodeHandler.IsChariotVisible();
            if (nRoomIndex == SGGameLogic.ROOM_WOODS_12) {
                for (int i = 0; i < CHARIOTPART_COUNT; ++i) {
                    m_hChariotPartArray[i].hRenderer.enabled = bShowChariot;
                }
            } else if (bShowChariot) {
                GameLogic.StopGameAudio(256, true);
            }
            
            // The kiln's looping sounds are stopped on entering any room other than the kiln, so
            // they do not keep playing elsewhere.
            if (nRoomIndex != SGGameLogic.ROOM_KILN_01) {
                GameLogic.StopGameAudio(SFX_KILNHATCH_MOVE, true);
                GameLogic.StopGameAudio(SFX_KILN_MOVE_UPPERLOCK, true);
                GameLogic.StopGameAudio(SFX_KILN_MOVE_LOWERLOCK, true);
            }
        }

        public override void OnCompanionTransition(float fValue)
        {
        }

        public bool IsChariotVisible()
        {
            return m_nState >= STATE_FindMyling;
        }

        public bool IsKeyOnSurface()
        {
            return m_nState == STATE_KeyOnSurface;
        }

        public bool IsMylingFirePuzzle()
        {
            return m_nState == STATE_FirePuzzle;
        }

        public bool IsMylingHunt()
        {
            return m_nState == STATE_FindMyling;
        }

        public bool IsMylingTearsVisible()
        {
            return (m_nState >= STATE_FindMyling) && (m_nState < STATE_KeyOnSurface); 
        }

        public bool IsMylingFiresVisible()
        {
            return m_nState == STATE_FirePuzzle || m_nState == STATE_FireUnleashed;
        }

        public bool IsMylingFireInPosession()
        {
            return m_bCaughtMylingFire;
        }

        public bool IsKilnMylingFound()
        {
            return (m_nPuzzleFlags & FLAG_FOUND_KILN_MYLING) != 0;
        }

        public bool IsCompanionMylingReturned()
        {
            return (m_nPuzzleFlags & FLAG_RETURNED_COMPANION_MYLING) != 0;
        }

        public int GetCompanionMylingSpecialZoneIndex()
        {
            return (m_hMylingArray[MYLING_COMPANION] as SGCompanionMyling).GetSpecialZoneIndex();
        }

        /// <summary>
        /// The caught index is set before GotoState, so STATE_CaughtMyling is entered with
        /// m_nCaughtMylingIndex already naming the companion myling.
        /// </summary>
        public void CatchMylingInCompanion(float fX, float fY)
        {
            m_nCaughtMylingIndex = MYLING_COMPANION;
            (m_hMylingArray[MYLING_COMPANION] as SGCompanionMyling).OnCaughtInCompanion(fX, fY);
            GotoState(STATE_CaughtMyling);
        }

        public bool IsKilnMylingVisible()
        {
            return m_fKilnHatchCurrentRotation < 110.0f;
        }

        /// <summary>
        /// Clamps the hatch rotation past 110 into 0 to 70, divides by 35 and clamps the result to
        /// 0 to 1. At 127.5 degrees this gives 17.5/35 = 0.5, at 145 degrees or more it gives 1,
        /// and at 110 degrees or less it gives 0.
        /// </summary>
        public float GetKilnMylingHatchShadowFactor()
        {
            return Mathf.Clamp01(Mathf.Clamp(m_fKilnHatchCurrentRotation - 110.0f, 0.0f, 70.0f) / KILNHATCH_MIN_ROTATION);
        }

        /// <summary>
        /// Works in two stages. First a room-specific hit test runs for the active room. If that
        /// misses and the episode is active, a state-specific test runs instead, so either one can
        /// make the position interactable.
        /// </summary>
        public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
        {
            bool bIsWorldPosInteractable = false;

            int nRoomIndex = GameLogic.GetActiveRoomIndex();
            switch (nRoomIndex) {
                case SGGameLogic.ROOM_WOODS_12:
                    // The chariot can be touched only when no touch is active, no myling is
                    // caught, the chariot is visible, it has been shown once (or the episode is
                    // finished), and it is either in its initial move or moving to find the
                    // myling.
                    if (GameUtils.InputHandler.GetTouchCount() == 0 && m_nState != STATE_CaughtMyling && GameLogic.EpisodeHandler.IsChariotVisible()) {
                        if ((m_nPuzzleFlags & FLAG_OLDCHARIOT_SHOW_ONCE) != 0 || IsEpisodeFinished()) {
                            if (m_nChariotState == CHARIOTSTATE_INITIAL_MOVE || m_nChariotState == CHARIOTSTATE_MOVE_TO_FIND_MYLING) {
                                // The hit box runs from 100 units left to 300 units right of the
                                // wagon, and from 80 units below to 150 units above it. With the
                                // wagon at (0, 0), the point (250, 100) hits and (350, 0) misses.
                                if (vWorldPos.x > m_hChariotPartArray[CHARIOTPART_WAGON].hTransitionData.vPosition.x - 100.0f &&
                                    vWorldPos.x < m_hChariotPartArray[CHARIOTPART_WAGON].hTransitionData.vPosition.x + 300.0f &&
                                    vWorldPos.y < m_hChariotPartArray[CHARIOTPART_WAGON].hTransitionData.vPosition.y + 150.0f &&
                                    vWorldPos.y > m_hChariotPartArray[CHARIOTPART_WAGON].hTransitionData.vPosition.y - 80.0f) {
                                    bIsWorldPosInteractable = true;
                                }
                            }
                        }
                    }
                    break;
                case SGGameLogic.ROOM_WINDMILL_02:
                    if (m_nState != STATE_CaughtMyling && !GameLogic.EpisodeHandler.IsWindmillActive()) {
                        bIsWorldPosInteractable = GameLogic.IsPointsWithinRadius(m_vWindmillGearPos.x, m_vWindmillGearPos.y,
                                                                                 vWorldPos.x, vWorldPos.y, 192.0f);
                    }
                    break;
                case SGGameLogic.ROOM_RIVER_01:
                    // The horse head can be pulled only in STATE_Pull, with the horse within 400
                    // units of x = 20 and its own state at 0.
                    if (m_nState == STATE_Pull && Mathf.Abs(m_hRiverHorse.GetRelativeWorldPosX() - 20.0f) < 400.0f) {
                        if (m_hRiverHorse.GetCurrentState() == 0) {
                            Rect rRect = new Rect();
                            // The head box is 170 by 50 units, starting 110 units left of the
                            // horse's position relative to the room scroll and 10 units below its
                            // head height.
                            rRect.x = m_hRiverHorse.GetRelativeWorldPosX() - GameLogic.GetActiveRoomScrollOffsetX() - 110.0f;
                            rRect.y = m_hRiverHorse.GetHeadPositionY() - 10.0f;
                            rRect.width = 170.0f;
                            rRect.height = 50.0f;
                            bIsWorldPosInteractable = rRect.Contains(vWorldPos);
                        }
                    }
                    break;
                case SGGameLogic.ROOM_KILN_01:
                    // The hatch box spans the hatch renderer's horizontal bounds and covers y from
                    // -84 to 84.
                    Rect rKilnRect = new Rect();
                    rKilnRect.x = m_hKilnPartArray[KILNPART_HATCH].hRenderer.bounds.min.x;
                    rKilnRect.y = -84.0f;
                    rKilnRect.width = Mathf.Abs(m_hKilnPartArray[KILNPART_HATCH].hRenderer.bounds.max.x - m_hKilnPartArray[KILNPART_HATCH].hRenderer.bounds.min.x);
                    rKilnRect.height = 168.0f;

                    if (IsMylingTearsVisible()) {
                        // While the tears are visible, each lock also has an 88 by 160 box,
                        // starting 44 units left of the origin. The upper box starts 2 units above
                        // the upper lock. The lower box ends 2 units below the lower lock; with
                        // the lower lock at y = 0 it covers -162 to -2.
                        Rect rLockRect = new Rect(-44.0f, m_hKilnPartArray[KILNPART_UPPERLOCK].hTransitionData.vPosition.y + 2.0f, 88.0f, 160.0f);
                        Rect rLockRect2 = new Rect(-44.0f, m_hKilnPartArray[KILNPART_LOWERLOCK].hTransitionData.vPosition.y - 162.0f, 88.0f, 160.0f);

                        bIsWorldPosInteractable = rLockRect.Contains(vWorldPos) || rLockRect2.Contains(vWorldPos) || rKilnRect.Contains(vWorldPos);
                    } else {
                        bIsWorldPosInteractable = rKilnRect.Contains(vWorldPos);
                    }
                    break;
                default:
                    break;
            }

            if (!bIsWorldPosInteractable && IsEpisodeActive()) {
                switch (m_nState) {
                    case STATE_FindMyling:
                        bIsWorldPosInteractable = GameUtils.InputHandler.IsMouseOverSpecialTouch(8);
                        break;
                    case STATE_KeyOnSurface:
                        // The key box is 48 by 128 units, shifted left by the room scroll offset,
                        // and covers y from -76 to 52.
                        Rect rKeyRect = new Rect();
                        rKeyRect.x = -16.0f - GameLogic.GetActiveRoomScrollOffsetX();
                        rKeyRect.y = -76.0f;
                        rKeyRect.width = 48.0f;
                        rKeyRect.height = 128.0f;
                        bIsWorldPosInteractable = rKeyRect.Contains(vWorldPos);
                        break;
                    case STATE_FirePuzzle:
                    case STATE_FireUnleashed:
                        // Fire touches are ignored while a rune stone transition is running.
                        if (!GameLogic.EpisodeHandler.IsRuneStoneTransitionInProgress()) {
                            bIsWorldPosInteractable = GameUtils.InputHandler.IsMouseOverSpecialTouch(8);
                        }
                        break;
                    default:
                        break;
                }
            }

            return bIsWorldPosInteractable;
        }
        #endregion
    }
}
