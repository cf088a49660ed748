/*
 * Runs the environment behind the rooms of SGGameLogic: for each background type it keeps two
 * background layers under one parent object, plus shared snow and fog layers and a random ambient
 * wood sound. SetActiveBgnd switches straight to one background type and room.
 * UpdateDuringTransition takes a transition value, clamped to 0..1, and cross-fades colour, snow
 * and fog between the current and destination types; when both types are the same, it slides and
 * scales the background between the two rooms' setups instead. Update advances parallax scrolling
 * and the wood sound by fDeltaTime. Backgrounds not in use are not deactivated but parked at
 * HIDDEN_OFFSET_Z, and m_hBgndVisibilityArray records which parents are in place.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour {
    /// <summary>
    /// One instance owns all environment layers, while the three static references below are shared
    /// by every instance and filled only by a constructor that finds them null.
    /// </summary>
    public class SGEnviroHandler {
        /// <summary>
        /// Fog layers are indexed 0..2; index 2 is shown only at the full fog quality tier, and it
        /// is the fog layer whose scroll direction flips for ENVTYPE_HUT in Update.
        /// </summary>
        public const int FOG_LAYER_COUNT = 3;        
        /// <summary>
        /// Snow layers are indexed 0..5; snow parents 0..3 take their depth from the active
        /// background pair in ShowBgnd, layers 2 and up react to OnTransitionBegin, and layers 4
        /// and 5 scroll reversed for ENVTYPE_HUT.
        /// </summary>
        public const int SNOW_LAYER_COUNT = 6;

        /// <summary>
        /// The background types (a room's GetBgndType, BGTYPE_*) under the names this handler
        /// reads them by; NONE is the -1 of rooms without a background.
        /// </summary>
        private class SGEnvironmentTypes {
            public const int ENVTYPE_NONE = -1;
            public const int ENVTYPE_LAIR = BGTYPE_WINDMILL;
            public const int ENVTYPE_HUT = BGTYPE_GRAVEYARD;
            public const int ENVTYPE_STUMP = BGTYPE_RAAENTRANCE;
            public const int ENVTYPE_LUMBERYARD = BGTYPE_RAATREE;
            public const int ENVTYPE_CASTLE = BGTYPE_SUMMER;
            public const int ENVTYPE_LENGTH = BGTYPE_COUNT;
        }

        /// <summary>
        /// Each background type owns two consecutive slots in m_hBgndLayerArray, starting at type *
        /// 2; the second slot is null-checked everywhere, so a type may have just one layer.
        /// </summary>
        private const int BG_LAYER_COUNT = 2;
        
        /// <summary>
        /// Z given to a background parent to take it out of view; only the parent moves, and its
        /// layers keep their own state.
        /// </summary>
        protected const float HIDDEN_OFFSET_Z = -1024.0f;
        /// <summary>
        /// For a room's setup step s, the background moves by s * -8 in y and scales by 1 + s *
        /// 0.04; for s = 5 that gives y = -40 and scale 1.2.
        /// </summary>
        private const float OFFSET_Y_PER_SETUP = -8.0f;
        private const float SCALEFACTOR_PER_SETUP = 0.04f;

        /// <summary>
        /// Shared by all instances and looked up by object name in the constructor, so the scene
        /// needs objects named core and device when the first handler is built.
        /// </summary>
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;

        // background
        private bool m_bDestBgndDirtyFlag = false;
        /// <summary>
        /// The active flag is set while the first half of a transition dims the active background,
        /// and the destination flag is set while the second half tints the destination. Each flag
        /// is cleared by the opposite half after it forces that background back to full colour, so
        /// a background left mid-tint is restored only once.
        /// </summary>
        private bool m_bActiveBgndDirtyFlag = false;
        
        /// <summary>
        /// Indexed by background type: true while that type's parent sits at z 0 rather than
        /// HIDDEN_OFFSET_Z. ApplyBgndOffsetY and ApplyBgndScaleFactor do nothing for types marked
        /// false.
        /// </summary>
        private bool[] m_hBgndVisibilityArray;
        /// <summary>
        /// Per room index (28 entries): the setup step used for the background's y offset and
        /// scale. A value of -1 means the room has no setup, and the background then keeps whatever
        /// offset and scale it already has.
        /// </summary>
        private int[] m_hRoomTransitionSetupArray;

        // layers
        private SGFogLayer[] m_hFogLayerArray;
        private SGSnowLayer[] m_hSnowLayerArray;
        private SGBgndLayer[] m_hBgndLayerArray;

        /// <summary>
        /// One parent per background type, hung under gameworld; moving a parent in z shows or
        /// hides both of its layers at once.
        /// </summary>
        private SGGameUtils.SGGameObject[] m_hBgndParentArray;
        /// <summary>
        /// Scene objects found as gameworld/fx_snowlayer_0 to _5; ShowBgnd places the z of the
        /// first four relative to the shown background's layers.
        /// </summary>
        private SGGameUtils.SGGameObject[] m_hSnowLayerParentArray;

        // wood sound
        private int m_nActiveBgndType = -1;
        /// <summary>
        /// Ambient wood sound volume in 0..1. It rises by 0.2 per second in wood rooms (0 to 1 in 5
        /// s) and falls by 0.5 per second elsewhere (1 to 0 in 2 s).
        /// </summary>
        private float m_fWoodSoundVolume;
        /// <summary>
        /// Seconds left before the queued sound in m_nNextWoodSoundIndex plays; it counts down only
        /// while a wood sound room is active.
        /// </summary>
        private float m_fWoodSoundTriggerTimer;        
        /// <summary>
        /// Wood sound indices 0..9, or -1 for none. Next is queued and waiting for the timer,
        /// Current is playing, and Last finished most recently and is not picked again straight
        /// away.
        /// </summary>
        private int m_nNextWoodSoundIndex = -1;
        private int m_nLastWoodSoundIndex = -1;
        private int m_nCurrentWoodSoundIndex = -1;
        
        /// <summary>
        /// Builds every layer up front and leaves all backgrounds parked at HIDDEN_OFFSET_Z, so no
        /// background shows until SetActiveBgnd or UpdateDuringTransition unparks one. An object
        /// named gameworld must exist in the scene, because its transform is used without a null
        /// check.
        /// </summary>
        public SGEnviroHandler() {
            if(GameLogic == null) {
                GameLogic = (SGGameLogic) GameObject.Find("core").GetComponent("SGGameLogic");
            }

            if(GameUtils == null) {
                GameUtils = (SGGameUtils) GameObject.Find("core").GetComponent("SGGameUtils");
            }

            if(DeviceSpecific == null) {
                DeviceSpecific = (SGDeviceSpecific) GameObject.Find("device").GetComponent("SGDeviceSpecific");
            }

            // initialize room transition setup array
            m_hRoomTransitionSetupArray = new int[28];
            // Every room starts at -1 (no setup); only the rooms assigned below get a step value.
            for(int i = 0; i < 28; ++i) {
                m_hRoomTransitionSetupArray[i] = -1;
            }
            
            // Maps room index to setup step. For example, room 3 gets 5, so SetActiveBgnd places
            // its background at y = 5 * -8 = -40 with scale 1 + 5 * 0.04 = 1.2.
            m_hRoomTransitionSetupArray[ 0] = 2;
            m_hRoomTransitionSetupArray[ 1] = 3;
            m_hRoomTransitionSetupArray[ 2] = 4;
            m_hRoomTransitionSetupArray[ 3] = 5;
            m_hRoomTransitionSetupArray[ 4] = 2;
            m_hRoomTransitionSetupArray[ 5] = 3;
            m_hRoomTransitionSetupArray[ 6] = 3;
            m_hRoomTransitionSetupArray[ 7] = 4;
            m_hRoomTransitionSetupArray[ 9] = 1;
            m_hRoomTransitionSetupArray[10] = 2;
            m_hRoomTransitionSetupArray[11] = 3;
            m_hRoomTransitionSetupArray[14] = 0;
            m_hRoomTransitionSetupArray[17] = 1;
            m_hRoomTransitionSetupArray[18] = 6;

            
            // background initialization
            GameObject hGameWorldObject = GameObject.Find("gameworld");

            // Both arrays are indexed by background type, so a type used to index them must lie in
            // 0..ENVTYPE_LENGTH-1.
            m_hBgndVisibilityArray = new bool[SGEnvironmentTypes.ENVTYPE_LENGTH];
            m_hBgndParentArray = new SGGameUtils.SGGameObject[SGEnvironmentTypes.ENVTYPE_LENGTH];
            for(int i = 0; i < m_hBgndParentArray.Length; ++i) {
                // Each parent is named bg plus its index and parented to gameworld, so it follows
                // the world transform.
                m_hBgndParentArray[i] = GameUtils.GameObjectHandler.CreateSGGameObject("bg" + i);
                m_hBgndParentArray[i].hTransform.parent = hGameWorldObject.transform;
            }

            // Two slots per type. The first four arguments match the constructor shown below:
            // environment type, room index, layer index within the pair, and the parent that owns
            // the pair.
            m_hBgndLayerArray = new SGBgndLayer[SGEnvironmentTypes.ENVTYPE_LENGTH * BG_LAYER_COUNT];            
            m_hBgndLayerArray[0] = new SGBgndLayer(0,  0, 0, m_hBgndParentArray[0]);
            m_hBgndLayerArray[1] = new SGBgndLayer(0,  0, 1, m_hBgndParentArray[0]);
            
            m_hBgndLayerArray[2] = new SGBgndLayer(2, 15, 0, m_hBgndParentArray[1]);
            m_hBgndLayerArray[3] = new SGBgndLayer(2, 15, 1, m_hBgndParentArray[1]);
            
            m_hBgndLayerArray[4] = new SGBgndLayer(5, 19, 0, m_hBgndParentArray[2],  600.0f);
            m_hBgndLayerArray[5] = new SGBgndLayer(5, 19, 1, m_hBgndParentArray[2],  600.0f);
            
            m_hBgndLayerArray[6] = new SGBgndLayer(0, 12, 0, m_hBgndParentArray[3]);
            m_hBgndLayerArray[7] = new SGBgndLayer(0, 12, 1, m_hBgndParentArray[3]);
            
            m_hBgndLayerArray[8] = new SGBgndLayer(6, 21, 0, m_hBgndParentArray[4],    0.0f, 0.7f);
            m_hBgndLayerArray[9] = new SGBgndLayer(6, 21, 1, m_hBgndParentArray[4],    0.0f, 0.8f);
            
            m_hBgndLayerArray[10] = new SGBgndLayer(9, 26, 0, m_hBgndParentArray[5]);
            m_hBgndLayerArray[11] = new SGBgndLayer(9, 26, 1, m_hBgndParentArray[5]);
            
            // handle lair tree
            SGGameUtils.SGGameObject hLairTree = m_hBgndLayerArray[6].GetLayerItem("layer0_insidetree");
            // The layer0_insidetree item of slot 6 is pulled to z -5, and that position is written
            // both to its transform and to vTransitionInitialPos, so its initial position matches
            // where it is placed.
            hLairTree.hTransitionData.vPosition.z = -5.0f;
            hLairTree.hTransform.localPosition = hLairTree.vTransitionInitialPos = hLairTree.hTransitionData.vPosition;
            
            // Marks each of the first six background parents not visible and parks it;
            // hTransitionData keeps the full position, so later code can change one axis and
            // reapply the whole vector.
            for(int i = 0; i < 6; ++i) {
                m_hBgndVisibilityArray[i] = false;
                m_hBgndParentArray[i].hTransitionData.vPosition.z = HIDDEN_OFFSET_Z;            
                m_hBgndParentArray[i].hTransform.localPosition = m_hBgndParentArray[i].hTransitionData.vPosition;
            }

            
            // snow layer initialization
            m_hSnowLayerArray = new SGSnowLayer[SGEnvironmentTypes.ENVTYPE_LENGTH];
            // Layers 0 and 1 use parallax scaler 0; the later layers add 0.1 or 0.2 to entries 1,
            // 4 or 5 of LAYER_PARALLAX_SCALER.
            m_hSnowLayerArray[0] = new SGSnowLayer(2,   32.0f, 220.0f, SGGameLogic.LAYER_PARALLAX_SCALER[0], 128, 0, 0, 0);
            m_hSnowLayerArray[1] = new SGSnowLayer(3,   32.0f, 220.0f, SGGameLogic.LAYER_PARALLAX_SCALER[0] + 0.1f, 96, 0, 0, 0);           
            m_hSnowLayerArray[2] = new SGSnowLayer(4, -128.0f, 220.0f, SGGameLogic.LAYER_PARALLAX_SCALER[1] + 0.1f, 32, 32, 0, 0);
            m_hSnowLayerArray[3] = new SGSnowLayer(5, -128.0f, 220.0f, SGGameLogic.LAYER_PARALLAX_SCALER[1] + 0.2f, 16, 16, 0, 0);
            m_hSnowLayerArray[4] = new SGSnowLayer(6, -220.0f, 220.0f, SGGameLogic.LAYER_PARALLAX_SCALER[4] + 0.1f, 16, 16, 16, 0);
            m_hSnowLayerArray[5] = new SGSnowLayer(7, -220.0f, 220.0f, SGGameLogic.LAYER_PARALLAX_SCALER[5] + 0.2f, 0, 16, 12, 4);

            m_hSnowLayerParentArray = new SGGameUtils.SGGameObject[SNOW_LAYER_COUNT];
            for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {               
                m_hSnowLayerParentArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/fx_snowlayer_" + i);
            }
            
            // Quality tiers: the minimal tier keeps snow layers 1 and 4, the middle tier keeps 1,
            // 4 and 5, and the full tier keeps all six. SetActiveBgnd and OnResolutionChange apply
            // the same tiers.
            if(DeviceSpecific.QUALITYSETTINGS.USE_MINIMAL_SNOWLAYERS()) {
                m_hSnowLayerArray[0].Hide();
                m_hSnowLayerArray[2].Hide();
                m_hSnowLayerArray[3].Hide();
                m_hSnowLayerArray[5].Hide();
            } else if(!DeviceSpecific.QUALITYSETTINGS.USE_ALL_SNOWLAYERS()) {
                m_hSnowLayerArray[0].Hide();
                m_hSnowLayerArray[2].Hide();
                m_hSnowLayerArray[3].Hide();
            }
            
            // fog layer initialization
            m_hFogLayerArray = new SGFogLayer[FOG_LAYER_COUNT];
            for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                m_hFogLayerArray[i] = new SGFogLayer(i);
            }

            // The minimal tier keeps fog layer 0, the middle tier keeps 0 and 1, and the full tier
            // keeps all three; OnResolutionChange repeats this choice.
            if(DeviceSpecific.QUALITYSETTINGS.USE_MINIMAL_FOGLAYERS()) {
                m_hFogLayerArray[1].Hide();
                m_hFogLayerArray[2].Hide();
            } else if(!DeviceSpecific.QUALITYSETTINGS.USE_ALL_FOGLAYERS()) {
                m_hFogLayerArray[2].Hide();
            }
        }

        
        /// <summary>
        /// Shows both layers of one type and moves snow parents 0 and 1 to 5 below the first
        /// layer's z offset, and parents 2 and 3 to 5 below the second layer's. It does not touch
        /// the parent's z or visibility flag. Out-of-range types, ENVTYPE_NONE included, return at
        /// once.
        /// </summary>
        private void ShowBgnd(int nType) {
            if(nType < 0 || nType >= SGEnvironmentTypes.ENVTYPE_LENGTH) {
                return;
            }
            
            int nArrayIndex = nType * BG_LAYER_COUNT;
            m_hBgndLayerArray[nArrayIndex    ].Show();
            if(m_hBgndLayerArray[nArrayIndex + 1] != null) {
                m_hBgndLayerArray[nArrayIndex + 1].Show();
            }

            m_hSnowLayerParentArray[0].hTransitionData.vPosition.z = m_hBgndLayerArray[nArrayIndex    ].GetLayerOffsetZ() - 5.0f;
            m_hSnowLayerParentArray[1].hTransitionData.vPosition.z = m_hBgndLayerArray[nArrayIndex    ].GetLayerOffsetZ() - 5.0f;
            if(m_hBgndLayerArray[nArrayIndex + 1] != null) {
                m_hSnowLayerParentArray[2].hTransitionData.vPosition.z = m_hBgndLayerArray[nArrayIndex + 1].GetLayerOffsetZ() - 5.0f;
                m_hSnowLayerParentArray[3].hTransitionData.vPosition.z = m_hBgndLayerArray[nArrayIndex + 1].GetLayerOffsetZ() - 5.0f;
            }
            
            // All six snow parent transforms are rewritten from their stored positions, including
            // 4 and 5, whose z is not changed here.
            for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                m_hSnowLayerParentArray[i].hTransform.localPosition = m_hSnowLayerParentArray[i].hTransitionData.vPosition;
            }
        }

        /// <summary>
        /// Hides both layers of one type without moving its parent or clearing
        /// m_hBgndVisibilityArray. Like ShowBgnd, it ignores ENVTYPE_NONE and other out-of-range
        /// types, which lets UpdateDuringTransition call both with NONE.
        /// </summary>
        private void HideBgnd(int nType) {
            if(nType < 0 || nType >= SGEnvironmentTypes.ENVTYPE_LENGTH) {
                return;
            }
            
            int nArrayIndex = nType * BG_LAYER_COUNT;
            m_hBgndLayerArray[nArrayIndex    ].Hide();
            if(m_hBgndLayerArray[nArrayIndex + 1] != null) {
                m_hBgndLayerArray[nArrayIndex + 1].Hide();
            }
        }
        
        /// <summary>
        /// Switches at once, with no fade, to one background type for the given room. It unparks
        /// that type's parent, sets batch, snow and fog to their end state, applies the room's
        /// offset and scale, then parks every other visible parent. ENVTYPE_NONE is accepted and
        /// fades all snow and fog to 0; any other out-of-range type returns before state changes.
        /// nActiveRoomIndex is only read for a real type and must then be below 28.
        /// </summary>
        public void SetActiveBgnd(int nType, int nActiveRoomIndex) {
            if(nType != SGEnvironmentTypes.ENVTYPE_NONE) {
                if(nType < 0 || nType >= SGEnvironmentTypes.ENVTYPE_LENGTH) {
                    return;
                }
            }

            // apply new background
            m_nActiveBgndType = nType;                        
            if(m_nActiveBgndType != SGEnvironmentTypes.ENVTYPE_NONE) {
                // Only a parked background is moved to z 0 and shown; one that is already visible
                // is left where it is.
                if(!m_hBgndVisibilityArray[m_nActiveBgndType]) {
                    m_hBgndVisibilityArray[m_nActiveBgndType] = true;
                    m_hBgndParentArray[m_nActiveBgndType].hTransitionData.vPosition.z = 0.0f;
                    m_hBgndParentArray[m_nActiveBgndType].hTransform.localPosition = m_hBgndParentArray[m_nActiveBgndType].hTransitionData.vPosition;
                    ShowBgnd(m_nActiveBgndType);
                }
                
                // Batch ids 9, 10, 11, 13 and 14 are switched per type. ENVTYPE_LUMBERYARD and
                // ENVTYPE_CASTLE also hide every snow layer, while other types show the snow
                // layers the quality tier allows.
                switch(m_nActiveBgndType) {
                    case SGEnvironmentTypes.ENVTYPE_LUMBERYARD:
                        GameUtils.BatchHandler.SetVisible(9, true);     // hill04
                        GameUtils.BatchHandler.SetVisible(10, true);    // hill03
                        GameUtils.BatchHandler.SetVisible(11, true);    // shacks
                        GameUtils.BatchHandler.SetVisible(13, false);   // topmountains_01
                        GameUtils.BatchHandler.SetVisible(14, false);   // topmountains_02
                        for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                            m_hSnowLayerArray[i].Hide();
                        }
                        break;
                    case SGEnvironmentTypes.ENVTYPE_CASTLE:
                        GameUtils.BatchHandler.SetVisible(9, false);    // hill04
                        GameUtils.BatchHandler.SetVisible(10, false);   // hill03
                        GameUtils.BatchHandler.SetVisible(11, false);   // shacks
                        GameUtils.BatchHandler.SetVisible(13, true);    // topmountains_01
                        GameUtils.BatchHandler.SetVisible(14, true);    // topmountains_02
                        for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                            m_hSnowLayerArray[i].Hide();
                        }
                        break;
                    default:
                        GameUtils.BatchHandler.SetVisible(9, false);    // hill04
                        GameUtils.BatchHandler.SetVisible(10, false);   // hill03
                        GameUtils.BatchHandler.SetVisible(11, false);   // shacks
                        GameUtils.BatchHandler.SetVisible(13, false);   // topmountains_01
                        GameUtils.BatchHandler.SetVisible(14, false);   // topmountains_02

                        if(DeviceSpecific.QUALITYSETTINGS.USE_MINIMAL_SNOWLAYERS()) {
                            m_hSnowLayerArray[0].Hide();
                            m_hSnowLayerArray[1].Show();
                            m_hSnowLayerArray[2].Hide();
                            m_hSnowLayerArray[3].Hide();
                            m_hSnowLayerArray[4].Show();
                            m_hSnowLayerArray[5].Hide();
                        } else if(!DeviceSpecific.QUALITYSETTINGS.USE_ALL_SNOWLAYERS()) {
                            m_hSnowLayerArray[0].Hide();
                            m_hSnowLayerArray[1].Show();
                            m_hSnowLayerArray[2].Hide();
                            m_hSnowLayerArray[3].Hide();
                            m_hSnowLayerArray[4].Show();
                            m_hSnowLayerArray[5].Show();
                        } else {
                            for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                                m_hSnowLayerArray[i].Show();
                            }
                        }
                        break;
                }
                
                // reset values so that nothing blinks
                ApplyBgndColor(1.0f, true);
                
                // Snow and fog fades snap to 1 or 0 by the per-type visibility rules, so any fade
                // a transition left behind is replaced by the end state.
                for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                    m_hSnowLayerArray[i].ApplyFade(IsSnowLayerVisible(m_nActiveBgndType, i) ? 1.0f : 0.0f);
                }

                for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                    m_hFogLayerArray[i].ApplyFade(IsFogLayerVisible(m_nActiveBgndType, i) ? 1.0f : 0.0f);
                }
                
                // Skipped for rooms with setup -1. Because the visibility flag was set above,
                // ApplyBgndOffsetY and ApplyBgndScaleFactor do not return early here; for room 0
                // (setup 2) they give y = -16 and scale 1.08.
                if(m_hRoomTransitionSetupArray[nActiveRoomIndex] != -1) {
                    ApplyBgndOffsetY(m_nActiveBgndType, m_hRoomTransitionSetupArray[nActiveRoomIndex] * OFFSET_Y_PER_SETUP);
                    ApplyBgndScaleFactor(m_nActiveBgndType, 1.0f + m_hRoomTransitionSetupArray[nActiveRoomIndex] * SCALEFACTOR_PER_SETUP);
                }
            } else {
                // With no background, every snow and fog layer fades to 0, whatever the quality
                // tier.
                for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                    m_hSnowLayerArray[i].ApplyFade(0.0f);
                }

                for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                    m_hFogLayerArray[i].ApplyFade(0.0f);
                }
            }
            
            // hide all backgrounds except the destination one
            for(int i = 0; i < 6; ++i) {
                // Parks every other visible parent by moving its z only; its layers are not hidden
                // with HideBgnd. With ENVTYPE_NONE (-1) no index matches, so every visible parent
                // is parked.
                if(i != m_nActiveBgndType && m_hBgndVisibilityArray[i]) {
                    m_hBgndVisibilityArray[i] = false;
                    m_hBgndParentArray[i].hTransitionData.vPosition.z = HIDDEN_OFFSET_Z;
                    m_hBgndParentArray[i].hTransform.localPosition = m_hBgndParentArray[i].hTransitionData.vPosition;
                }
            }
        }

        /// <summary>
        /// Parks the active background and hides its layers but leaves m_nActiveBgndType unchanged,
        /// so Update and ApplyBgndColor still act on that pair. With ENVTYPE_NONE only the HideBgnd
        /// call runs, and it returns at once.
        /// </summary>
        public void ResetActiveBngd() {
            HideBgnd(m_nActiveBgndType);
            if(m_nActiveBgndType != SGEnvironmentTypes.ENVTYPE_NONE) {
                m_hBgndVisibilityArray[m_nActiveBgndType] = false;
                m_hBgndParentArray[m_nActiveBgndType].hTransitionData.vPosition.z = HIDDEN_OFFSET_Z;
                m_hBgndParentArray[m_nActiveBgndType].hTransform.localPosition = m_hBgndParentArray[m_nActiveBgndType].hTransitionData.vPosition;
            }
        }

        /// <summary>
        /// Snow rule per type: ENVTYPE_STUMP shows only layers 4 and 5, ENVTYPE_LUMBERYARD and
        /// ENVTYPE_CASTLE show none, and every other valid type shows all six. ENVTYPE_NONE and any
        /// out-of-range index give false.
        /// </summary>
        private bool IsSnowLayerVisible(int nType, int nLayerIndex) {
            if(nType < 0 || nType >= SGEnvironmentTypes.ENVTYPE_LENGTH || nLayerIndex < 0 || nLayerIndex >= SNOW_LAYER_COUNT) {
                return false;
            }

            bool bVisibility = true;
            switch(nType) {
                case SGEnvironmentTypes.ENVTYPE_STUMP:        bVisibility = nLayerIndex > 3; break;                
                case SGEnvironmentTypes.ENVTYPE_LUMBERYARD:   bVisibility = false;            break;
                case SGEnvironmentTypes.ENVTYPE_CASTLE:       bVisibility = false;            break;
            }
            
            return bVisibility;
        }

        /// <summary>
        /// Fog rule per type: ENVTYPE_LAIR shows all three layers when the active or destination
        /// room index is 25, and otherwise only layer 2. ENVTYPE_HUT and ENVTYPE_STUMP show only
        /// layer 2, ENVTYPE_LUMBERYARD and ENVTYPE_CASTLE show none, and other valid types show
        /// all. Because of the room check, the LAIR result can change between calls as GameLogic's
        /// room indices change.
        /// </summary>
        private bool IsFogLayerVisible(int nType, int nLayerIndex) {
            if(nType < 0 || nType >= SGEnvironmentTypes.ENVTYPE_LENGTH || nLayerIndex < 0 || nLayerIndex >= FOG_LAYER_COUNT) {
                return false;
            }

            bool bVisibility = true;
            switch(nType) {
                case SGEnvironmentTypes.ENVTYPE_LAIR:
                    if(GameLogic.GetActiveRoomIndex() == 25 || GameLogic.GetTransitionDestRoomIndex() == 25) {
                        bVisibility = true;
                    } else {
                        bVisibility = nLayerIndex > 1; 
                    }
                    break;
                
                case SGEnvironmentTypes.ENVTYPE_HUT:
                case SGEnvironmentTypes.ENVTYPE_STUMP:         bVisibility = nLayerIndex > 1;  break;               
                case SGEnvironmentTypes.ENVTYPE_LUMBERYARD:   bVisibility = false;            break;
                case SGEnvironmentTypes.ENVTYPE_CASTLE:       bVisibility = false;            break;
            }
            
            return bVisibility;
        }
        
        /// <summary>
        /// Room indices whose ambience includes the wood sound; Update asks this only during play
        /// in the episodes it lists.
        /// </summary>
        private bool IsWoodSoundRoom(int nRoomIndex) {
            bool bIsWoodRoom = false;
            switch(nRoomIndex) {
                case  0: /* village_01 */ case  1: /* village_02 */ case  2: /* village_03 */ case  3: /* village_04 */ case  4: /* village_05 */
                case  5: /* village_06 */ case  6: /* village_07 */ case  7: /* village_08 */ case  9: /* lair_01 */    case 10: /* lair_02 */
                case 11: /* lair_03 */    case 13: /* lair_05 */    case 17: /* lairinside_01 */    case 18: /* lairinside_02 */
                    bIsWoodRoom = true; break;
            }

            return bIsWoodRoom;
        }

        
        /// <summary>
        /// Unforced fade: only the layers that the active type's rules show are touched.
        /// </summary>
        public void ApplySnowFade(float fValue) {
            ApplySnowFade(fValue, false);
        }

        /// <summary>
        /// Forced applies fValue to all six snow and all three fog layers, including ones the
        /// active type keeps at 0. Unforced leaves those layers at whatever fade they already have.
        /// </summary>
        public void ApplySnowFade(float fValue, bool bForced) {
            for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                if(bForced || IsSnowLayerVisible(m_nActiveBgndType, i)) {
                    m_hSnowLayerArray[i].ApplyFade(fValue);
                }
            }
            
            for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                if(bForced || IsFogLayerVisible(m_nActiveBgndType, i)) {
                    m_hFogLayerArray[i].ApplyFade(fValue);
                }
            }
        }

        /// <summary>
        /// Tints both layers of the active type by fValue and passes bForced on to
        /// ApplyTransitionColor; it does nothing while no background is active. The active type is
        /// not range-checked here, since SetActiveBgnd stores only NONE or a valid type.
        /// </summary>
        public void ApplyBgndColor(float fValue, bool bForced) {
            if(m_nActiveBgndType != SGEnvironmentTypes.ENVTYPE_NONE) {
                int nArrayIndex = m_nActiveBgndType * BG_LAYER_COUNT;
                m_hBgndLayerArray[nArrayIndex    ].ApplyTransitionColor(fValue, bForced);                
                if(m_hBgndLayerArray[nArrayIndex + 1] != null) {
                    m_hBgndLayerArray[nArrayIndex + 1].ApplyTransitionColor(fValue, bForced);
                }     
            }
        }

        /// <summary>
        /// Sets only the y of the stored position and reapplies it, so the z used for showing or
        /// parking is kept. It is ignored for out-of-range types and for parked types, so callers
        /// must mark the type visible first.
        /// </summary>
        public void ApplyBgndOffsetY(int nType, float fOffset) {
            if(nType < 0 || nType >= SGEnvironmentTypes.ENVTYPE_LENGTH || !m_hBgndVisibilityArray[nType]) {
                return;
            }
            
            m_hBgndParentArray[nType].hTransitionData.vPosition.y = fOffset;
            m_hBgndParentArray[nType].hTransform.localPosition = m_hBgndParentArray[nType].hTransitionData.vPosition;
        }
        
        /// <summary>
        /// Scales x and y equally and keeps the stored z scale, with the same guard as
        /// ApplyBgndOffsetY.
        /// </summary>
        public void ApplyBgndScaleFactor(int nType, float fScaleFactor) {
            if(nType < 0 || nType >= SGEnvironmentTypes.ENVTYPE_LENGTH || !m_hBgndVisibilityArray[nType]) {
                return;
            }
            
            m_hBgndParentArray[nType].hTransitionData.vScale.x = m_hBgndParentArray[nType].hTransitionData.vScale.y = fScaleFactor;
            m_hBgndParentArray[nType].hTransform.localScale = m_hBgndParentArray[nType].hTransitionData.vScale;
        }
        
        /// <summary>
        /// Notifies snow layers 2 to 5, but not 0 and 1, that a transition starts. It passes
        /// bPathTypeMenu (true when the path type is PATHTYPE_FORWARD) and the path's x shifted by
        /// the active room's scroll offset.
        /// </summary>
        public void OnTransitionBegin(SGPath hPath) {
            bool bPathTypeMenu = hPath.GetPathType() == SGPath.PATHTYPE_FORWARD;
            for(int i = 2; i < SNOW_LAYER_COUNT; ++i) {
                m_hSnowLayerArray[i].OnTransitionBegin(bPathTypeMenu, hPath.GetPositionX() + GameLogic.GetActiveRoomScrollOffsetX());
            }
        }

        /// <summary>
        /// Shows every fog and snow layer again and lets each fog layer react to the new
        /// resolution, then hides layers by the same quality tiers the constructor uses.
        /// </summary>
        public void OnResolutionChange() {
            for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                m_hFogLayerArray[i].Show();
                m_hFogLayerArray[i].OnResolutionChange();
            }

            if(DeviceSpecific.QUALITYSETTINGS.USE_MINIMAL_FOGLAYERS()) {
                m_hFogLayerArray[1].Hide();
                m_hFogLayerArray[2].Hide();
            } else if(!DeviceSpecific.QUALITYSETTINGS.USE_ALL_FOGLAYERS()) {
                m_hFogLayerArray[2].Hide();
            }
            
            for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                m_hSnowLayerArray[i].Show();
            }
            
            if(DeviceSpecific.QUALITYSETTINGS.USE_MINIMAL_SNOWLAYERS()) {
                m_hSnowLayerArray[0].Hide();
                m_hSnowLayerArray[2].Hide();
                m_hSnowLayerArray[3].Hide();
                m_hSnowLayerArray[5].Hide();
            } else if(!DeviceSpecific.QUALITYSETTINGS.USE_ALL_SNOWLAYERS()) {
                m_hSnowLayerArray[0].Hide();
                m_hSnowLayerArray[2].Hide();
                m_hSnowLayerArray[3].Hide();
            }
        }

        /// <summary>
        /// Advances the active background pair with the scroll values, moves fog and snow by the
        /// scroll delta, then runs the wood sound cycle.
        /// </summary>
        public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset) {
            // update background layers
            if(m_nActiveBgndType != SGEnvironmentTypes.ENVTYPE_NONE) {
                int nArrayIndex = m_nActiveBgndType * BG_LAYER_COUNT;
                m_hBgndLayerArray[nArrayIndex    ].Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);                
                if(m_hBgndLayerArray[nArrayIndex + 1] != null) {
                    m_hBgndLayerArray[nArrayIndex + 1].Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
                }     
            }

            
            // Fog layer 2 and snow layers 4 and 5 get the scroll delta negated while ENVTYPE_HUT
            // is active, so they drift the other way; all other layers get it unchanged. Fog and
            // snow receive only the delta, never the absolute scroll offset.
            for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                if(i > 1) {
                    m_hFogLayerArray[i].Update(fDeltaTime, m_nActiveBgndType == SGEnvironmentTypes.ENVTYPE_HUT ? -fDeltaScrollOffset : fDeltaScrollOffset);
                } else {
                    m_hFogLayerArray[i].Update(fDeltaTime, fDeltaScrollOffset);
                }
            }

            for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                if(i > 3) {
                    m_hSnowLayerArray[i].Update(fDeltaTime, m_nActiveBgndType == SGEnvironmentTypes.ENVTYPE_HUT ? -fDeltaScrollOffset : fDeltaScrollOffset);
                } else {
                    m_hSnowLayerArray[i].Update(fDeltaTime, fDeltaScrollOffset);
                }
            }
            
            // The wood sound plays only in GAMESTATE_Play, during the four episodes listed, and in
            // a room IsWoodSoundRoom accepts; anywhere else the volume fades out.
            bool bWoodSoundRoom = false;
            if(GameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play) {
                switch(GameLogic.EpisodeHandler.GetCurrentEpisode()) {
                    case SGEpisodeHandler.EPISODE_04_RAA:   
                    case SGEpisodeHandler.EPISODE_05_RIVERHORSE:
                    case SGEpisodeHandler.EPISODE_06_NIGHTRAVN:
                    case SGEpisodeHandler.EPISODE_07_GRIM:                        
                        bWoodSoundRoom = IsWoodSoundRoom(GameLogic.GetActiveRoomIndex());                        
                        break;
                }
            }
            
            // Volume ramp: starting from 0, it reaches 0.5 after 2.5 s and is capped at 1. A
            // queued sound plays once the timer drops below zero, starting at the current volume.
            if(bWoodSoundRoom) {
                m_fWoodSoundVolume = m_fWoodSoundVolume + fDeltaTime * 0.2f;
                m_fWoodSoundVolume = Mathf.Min(m_fWoodSoundVolume, 1.0f);                
                
                if(m_nNextWoodSoundIndex != -1) {
                    m_fWoodSoundTriggerTimer -= fDeltaTime;
                    if(m_fWoodSoundTriggerTimer < 0.0f) {
                        GameLogic.PlayGameAudio(SFX_RANDOM_WOODSOUND_01 + m_nNextWoodSoundIndex, false);
                        GameLogic.SetGameAudioVolume(SFX_RANDOM_WOODSOUND_01 + m_nNextWoodSoundIndex, m_fWoodSoundVolume);
                        
                        m_nCurrentWoodSoundIndex = m_nNextWoodSoundIndex;
                        m_nNextWoodSoundIndex = -1;
                    }
                }
            } else {
                // Outside wood rooms the timer is frozen, so a queued sound waits until a wood
                // room is active again.
                m_fWoodSoundVolume -= fDeltaTime * 0.5f;
                m_fWoodSoundVolume = Mathf.Max(m_fWoodSoundVolume, 0.0f);
            }
            
            // A playing sound follows the volume every frame, so leaving a wood room fades it out
            // within 2 s. When it ends, its index moves to Last and the Current slot clears.
            if(m_nCurrentWoodSoundIndex != -1) {
                if(GameLogic.IsGameAudioPlaying(SFX_RANDOM_WOODSOUND_01 + m_nCurrentWoodSoundIndex)) {
                    GameLogic.SetGameAudioVolume(SFX_RANDOM_WOODSOUND_01 + m_nCurrentWoodSoundIndex, m_fWoodSoundVolume);
                } else {
                    m_nLastWoodSoundIndex = m_nCurrentWoodSoundIndex;
                    m_nCurrentWoodSoundIndex = -1;
                }
            } else if(m_nNextWoodSoundIndex == -1) {
                // With nothing playing or queued, picks an index in 0..9 (integer Random.Range
                // excludes 10) that differs from Last, plus a delay of 8 to 20 s. The first pick
                // can be any index because Last starts at -1. This also runs outside wood rooms,
                // so a sound can already be queued when one becomes active.
                while(m_nNextWoodSoundIndex == -1 || m_nNextWoodSoundIndex == m_nLastWoodSoundIndex) {
                    m_nNextWoodSoundIndex = Random.Range(0, 10);
                }
                m_fWoodSoundTriggerTimer = Random.Range(8.0f, 20.0f);
            }
        }


        /// <summary>
        /// Applies one step of a room transition from the active type to nDestBgndType. When the
        /// types differ, the first half shows only the active background, dimming it from 1 to 0
        /// and fading out its snow and fog by t = 0.4. The second half shows only the destination,
        /// brightening it from 0 to 1 and fading in its snow and fog from t = 0.6. When the types
        /// match, the background slides and scales between the rooms' setups. m_nActiveBgndType is
        /// not changed here.
        /// </summary>
        public void UpdateDuringTransition(float fTransitionValue, int nDestBgndType, int nActiveRoomIndex, int nDestRoomIndex) {
            fTransitionValue = Mathf.Clamp01(fTransitionValue);

            if(m_nActiveBgndType != nDestBgndType) {
                // make sure destination background is visible and has correct x and y offset positions
                if(nDestBgndType != SGEnvironmentTypes.ENVTYPE_NONE && !m_hBgndVisibilityArray[nDestBgndType]) {
                    // On the first call for a parked destination, unpark it and apply the
                    // destination room's setup, which needs the visibility flag set first. Its
                    // layers stay hidden until the second half calls ShowBgnd.
                    m_hBgndVisibilityArray[nDestBgndType] = true;
                    m_hBgndParentArray[nDestBgndType].hTransitionData.vPosition.z = 0.0f;
                    m_hBgndParentArray[nDestBgndType].hTransform.localPosition = m_hBgndParentArray[nDestBgndType].hTransitionData.vPosition;

                    if(m_hRoomTransitionSetupArray[nDestRoomIndex] != -1) {
                        ApplyBgndOffsetY(nDestBgndType, m_hRoomTransitionSetupArray[nDestRoomIndex] * OFFSET_Y_PER_SETUP);
                        ApplyBgndScaleFactor(nDestBgndType, 1.0f + m_hRoomTransitionSetupArray[nDestRoomIndex] * SCALEFACTOR_PER_SETUP);
                    }
                }
                
                // ShowBgnd and HideBgnd run on every call, so going back below 0.5 swaps which
                // background is shown.
                if(fTransitionValue < 0.5f) {
                    HideBgnd(nDestBgndType);
                    ShowBgnd(m_nActiveBgndType);

                    // active background transition
                    if(m_nActiveBgndType != SGEnvironmentTypes.ENVTYPE_NONE) {
                        // For example, t = 0.25 gives colour 0.5, and at t = 0.5 the active
                        // background reaches 0.
                        float fTransitionColorValue = 1.0f - Mathf.Clamp01(fTransitionValue / 0.5f);        // 1 -> 0
                        ApplyBgndColor(fTransitionColorValue, false);
                        m_bActiveBgndDirtyFlag = true;
                    }

                    // When fading to no background, every snow layer fades but only the fog layers
                    // the active type shows; for example, t = 0.2 gives 0.5, and from t = 0.4 on
                    // the fade is 0.
                    if(nDestBgndType == SGEnvironmentTypes.ENVTYPE_NONE) {
                        for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                            m_hSnowLayerArray[i].ApplyFade(1.0f - Mathf.Clamp01(fTransitionValue / 0.4f));       // 1 -> 0
                        }
                        for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                            if(IsFogLayerVisible(m_nActiveBgndType, i)) {
                                m_hFogLayerArray[i].ApplyFade(1.0f - Mathf.Clamp01(fTransitionValue / 0.4f));   // 1 -> 0
                            }
                        }
                    } else {
                        // If the second half left the destination tinted, it is set back to full
                        // colour once here and the flag is cleared.
                        if(m_bDestBgndDirtyFlag) {
                            m_bDestBgndDirtyFlag = false;
                            
                            int nArrayIndex = nDestBgndType * BG_LAYER_COUNT;
                            m_hBgndLayerArray[nArrayIndex    ].ApplyTransitionColor(1.0f, true);                
                            if(m_hBgndLayerArray[nArrayIndex + 1] != null) {
                                m_hBgndLayerArray[nArrayIndex + 1].ApplyTransitionColor(1.0f, true);
                            }
                        }
                        
                        // Only layers shown by the active type and not by the destination fade
                        // out; layers both types show keep their current fade.
                        for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                            if(IsSnowLayerVisible(m_nActiveBgndType, i) && !IsSnowLayerVisible(nDestBgndType, i)) {
                                m_hSnowLayerArray[i].ApplyFade(1.0f - Mathf.Clamp01(fTransitionValue / 0.4f));       // 1 -> 0
                            }
                        }
                        
                        for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                            if(IsFogLayerVisible(m_nActiveBgndType, i) && !IsFogLayerVisible(nDestBgndType, i)) {
                                m_hFogLayerArray[i].ApplyFade(1.0f - Mathf.Clamp01(fTransitionValue / 0.4f));   // 1 -> 0
                            }
                        }
                    }
                } else {
                    // HideBgnd and ShowBgnd ignore ENVTYPE_NONE, so this works when either side
                    // has no background.
                    ShowBgnd(nDestBgndType);
                    HideBgnd(m_nActiveBgndType);

                    // active background transition - destination background at full color
                    if(nDestBgndType != SGEnvironmentTypes.ENVTYPE_NONE) {
                        // For example, t = 0.75 gives colour 0.5.
                        float fTransitionColorValue = Mathf.Clamp01((fTransitionValue - 0.5f) / 0.5f);       // 0 -> 1
                        int nArrayIndex = nDestBgndType * BG_LAYER_COUNT;
                        m_hBgndLayerArray[nArrayIndex    ].ApplyTransitionColor(fTransitionColorValue, false);                
                        if(m_hBgndLayerArray[nArrayIndex + 1] != null) {
                            m_hBgndLayerArray[nArrayIndex + 1].ApplyTransitionColor(fTransitionColorValue, false);
                        }
                        
                        m_bDestBgndDirtyFlag = true;                        
                        // When coming from no background, every snow layer fades in but only the
                        // destination's fog layers. The fade stays 0 up to t = 0.6 and is, for
                        // example, 0.5 at t = 0.8.
                        if(m_nActiveBgndType == SGEnvironmentTypes.ENVTYPE_NONE) {
                            for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                                m_hSnowLayerArray[i].ApplyFade(Mathf.Clamp01((fTransitionValue - 0.6f) / 0.4f));       // 0 -> 1
                            }
                        
                            for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                                if(IsFogLayerVisible(nDestBgndType, i)) {
                                    m_hFogLayerArray[i].ApplyFade(Mathf.Clamp01((fTransitionValue - 0.6f) / 0.4f));     // 0 -> 1
                                }
                            }
                        } else {
                            // The active background, now hidden, is put back to full colour once
                            // so it is not left dimmed.
                            if(m_bActiveBgndDirtyFlag) {
                                m_bActiveBgndDirtyFlag = false;
                                ApplyBgndColor(1.0f, true);
                            }
                            
                            // Only layers the destination shows and the active type does not fade
                            // in.
                            for(int i = 0; i < SNOW_LAYER_COUNT; ++i) {
                                if(IsSnowLayerVisible(nDestBgndType, i) && !IsSnowLayerVisible(m_nActiveBgndType, i)) {
                                    m_hSnowLayerArray[i].ApplyFade(Mathf.Clamp01((fTransitionValue - 0.6f) / 0.4f));   // 0 -> 1
                                }
                            }

                            for(int i = 0; i < FOG_LAYER_COUNT; ++i) {
                                if(IsFogLayerVisible(nDestBgndType, i) && !IsFogLayerVisible(m_nActiveBgndType, i)) {
                                    m_hFogLayerArray[i].ApplyFade(Mathf.Clamp01((fTransitionValue - 0.6f) / 0.4f)); // 0 -> 1
                                }
                            }
                        }
                    }

                }                       
            } else if(m_hRoomTransitionSetupArray[nActiveRoomIndex] != -1 && m_hRoomTransitionSetupArray[nDestRoomIndex] != -1) {
                // background transition through positioning
                float fOffset = Mathf.Lerp(m_hRoomTransitionSetupArray[nActiveRoomIndex] * OFFSET_Y_PER_SETUP, m_hRoomTransitionSetupArray[nDestRoomIndex] * OFFSET_Y_PER_SETUP, fTransitionValue);
                // Both types match and both rooms have a setup, so the setup values are lerped.
                // From room 0 (setup 2) to room 1 (setup 3) at t = 0.5, y = lerp(-16, -24, 0.5) =
                // -20 and scale = 1 + lerp(0.08, 0.12, 0.5) = 1.10. If either room has -1, nothing
                // moves.
                float fScalaFactor = 1.0f + Mathf.Lerp(m_hRoomTransitionSetupArray[nActiveRoomIndex] * SCALEFACTOR_PER_SETUP, m_hRoomTransitionSetupArray[nDestRoomIndex] * SCALEFACTOR_PER_SETUP, fTransitionValue);
                
                // Both calls return early when the active type is ENVTYPE_NONE or parked.
                ApplyBgndOffsetY(m_nActiveBgndType, fOffset);
                ApplyBgndScaleFactor(m_nActiveBgndType, fScalaFactor);
            }
        }
    }





    
    public partial class SGBgndLayer : SGLayer {
        /// <summary>
        /// Parallax scaler for this layer; it stays 1.0 with the parameterless constructor.
        /// </summary>
        private float m_fLayerParallaxScaler = 1.0f;

        public SGBgndLayer() {}
        
        /// <summary>
        /// Reads m_nLayerIndex after the base constructor has run, so the layer index handed to the
        /// base picks the entry, and it must lie within LAYER_PARALLAX_SCALER.
        /// </summary>
        public SGBgndLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent) : base(nEnvType, nRoomIndex, nLayerIndex, hParent) {
            m_fLayerParallaxScaler = LAYER_PARALLAX_SCALER[m_nLayerIndex];
        }
    }
}
