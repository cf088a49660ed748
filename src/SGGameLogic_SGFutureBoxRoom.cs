/*
 * Builds and drives the future box room: a room object that owns one puzzle layer and two snow
 * layers, and the layer that holds a two-part box with a code wheel. The room turns
 * back-transition progress into a 0..1 transition value and an ambient value, pushes the ambient
 * value to scene color slot 4 and uses it as the snow fade. The layer tracks touch drags to build
 * rotation state, reads which of nine codes sits under the wheel on each release, and matches
 * those codes against a five-step puzzle sequence and a five-step achievement sequence. A finished
 * puzzle starts an outro, and the room's Update reads the outro's fade each frame to fade the snow
 * out with it.
 */
using UnityEngine;

using static SGGameUtils;

public partial class SGGameLogic : MonoBehaviour {
    //----------------------------------------------------------------------------------------
    // SGFutureBoxRoom
    //   Manages the state of the Future Box Room.
    //----------------------------------------------------------------------------------------
    public class SGFutureBoxRoom : SGRoom {

        //------------------------------------
        // Constants
        //------------------------------------

        private const int FUTUREBOX_SNOW_LAYERCOUNT = 2;

        //------------------------------------
        // Private Members
        //------------------------------------

        private bool                m_bFutureBoxRoomHidden = true;

        /// <summary>
        /// Set by UpdateDuringBackTransition and cleared by Reset and OnTransitionComplete.
        /// </summary>
        private bool                m_bFutureBoxRoomTransitionInProgress;
        /// <summary>
        /// 0 when hidden and 1 when fully shown; during a back transition it is Clamp01(0.5 - t) *
        /// 2.
        /// </summary>
        private float               m_fFutureBoxRoomTransitionValue;
        /// <summary>
        /// Ambient scale for scene color slot 4, also used as the fade of both snow layers.
        /// </summary>
        private float               m_fFutureBoxRoomTransitionAmbientColor;

        /// <summary>
        /// Holds FUTUREBOX_SNOW_LAYERCOUNT snow layers, which this room updates and fades itself.
        /// </summary>
        private SGSnowLayer[]       m_hFutureBoxSnowLayerArray;
        /// <summary>
        /// The same object as m_hLayerArray[0], kept with its concrete type so puzzle queries can
        /// reach it.
        /// </summary>
        private SGFutureBoxRoomLayer m_hFutureBoxRoomLayerInst;


        //------------------------------------
        // Functions
        //------------------------------------

        // Default constructor
        public SGFutureBoxRoom() { }

        // Constructor
        public SGFutureBoxRoom(int nEnvType, int nBgndType, int nRoomIndex) {

            // Shared references are looked up once from the "core" object, which must carry these
            // components.
            if(GameLogic == null)
                GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
            if(GameUtils == null)
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils"); 

            // Every room parent is attached under the "gameworld" object.
            GameObject hGameWorld = GameObject.Find("gameworld"); 

            m_nEnvType        = nEnvType;
            m_nBgndType       = nBgndType;
            m_nRoomIndex      = nRoomIndex;
            m_nLayerCount     = 1;
            m_nBoundaryLayerIndex = 0;

            // Names the room by its one-based position in its environment, e.g. a room at the
            // environment's first index gets the prefix plus "01".
            int nRoomIndexWithinEnv = nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
            m_hRoomParent = GameUtils.GameObjectHandler.CreateSGGameObject(ENV_PREFIX_TABLE[m_nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"));
            m_hRoomParent.hTransform.parent = hGameWorld.transform;

            // Instantiate our layers
            m_hLayerArray             = new SGLayer[m_nLayerCount];

            // With one layer the loop runs once, so m_hFutureBoxRoomLayerInst ends up pointing to
            // layer 0.
            for(int i = 0; i < m_nLayerCount; ++i) {
                m_hLayerArray[i] = m_hFutureBoxRoomLayerInst = new SGFutureBoxRoomLayer(nEnvType, nRoomIndex, i, m_hRoomParent);
            }

            // Switch the bg layer back to opaque
            SGGameObject hBGLayerObject = m_hLayerArray[0].GetLayerItem("layer0_boxbg");
            // The box background item is switched to an opaque material after the layer builds it.
            GameLogic.SwitchToOpaqueMaterial(hBGLayerObject);

            // Setup our snow effects
            m_hFutureBoxSnowLayerArray = new SGSnowLayer[FUTUREBOX_SNOW_LAYERCOUNT];
            // Two snow layers with different settings; both use 220 as their
            // maximum Y.
            m_hFutureBoxSnowLayerArray[0] = new SGSnowLayer(8, -32.0f, 220.0f, 0.0f, 0, 32, 32, 0);
            // Differs from the first layer in the first four and the last arguments.
            m_hFutureBoxSnowLayerArray[1] = new SGSnowLayer(7, -220.0f, 220.0f, 0.0f, 0, 0, 0, 8);
            for(int i = 0; i < FUTUREBOX_SNOW_LAYERCOUNT; ++i) {
                // Both snow layers start fully faded out.
                m_hFutureBoxSnowLayerArray[i].ApplyFade(0.0f);
            }


            // Called last, after the layer and snow exist, so whatever Hide touches is already
            // built.
            Hide();
        }

        /// <summary>
        /// Snaps every transition value to its end point at once: hidden gives 0, shown gives 1.
        /// Unlike OnTransitionComplete, it does not push the scene color scaler.
        /// </summary>
        public override void Reset(bool bHidden) {
            m_bFutureBoxRoomHidden = bHidden;
            m_bFutureBoxRoomTransitionInProgress = false;
            m_fFutureBoxRoomTransitionValue = (bHidden)?(0.0f):(1.0f);
            m_fFutureBoxRoomTransitionAmbientColor = (bHidden)?(0.0f):(1.0f);
            for(int i = 0; i < FUTUREBOX_SNOW_LAYERCOUNT; ++i) {
                m_hFutureBoxSnowLayerArray[i].ApplyFade((bHidden)?(0.0f):(1.0f));
            }
        }

        public override void Show() {
            base.Show();

            // The room counts as visible only when room index 13 is active, so Show under any
            // other active room leaves the hidden flag true.
            if(GameLogic.GetActiveRoomIndex() == 13) {
                m_bFutureBoxRoomHidden = false;
            }
            else {
                m_bFutureBoxRoomHidden = true;
            }
        }

        public bool IsFutureBoxRoomHidden() {
            return m_bFutureBoxRoomHidden;
        }

        public bool IsFutureBoxRoomTransitionInProgress() {
            return m_bFutureBoxRoomTransitionInProgress;
        }

        /// <summary>
        /// Delegates the hit test to the puzzle layer.
        /// </summary>
        public bool IsFutureBoxInteractable(float fInputWorldX, float fInputWorldY) {
            return m_hFutureBoxRoomLayerInst.IsFutureBoxInteractable(fInputWorldX, fInputWorldY);
        }

        public float GetFutureBoxRoomTransitionValue() {
            return m_fFutureBoxRoomTransitionValue;
        }

        public float GetFutureBoxRoomTransitionAmbientColor() {
            return m_fFutureBoxRoomTransitionAmbientColor;
        }



        /// <summary>
        /// Ends a transition at its end point and pushes the final ambient value to color slot 4,
        /// so the scene keeps no part-way value.
        /// </summary>
        public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex) {
            base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);

            m_bFutureBoxRoomHidden = bHide;
            m_bFutureBoxRoomTransitionInProgress = false;
            m_fFutureBoxRoomTransitionValue = (bHide)?(0.0f):(1.0f);
            m_fFutureBoxRoomTransitionAmbientColor = (bHide)?(0.0f):(1.0f);
            for(int i = 0; i < FUTUREBOX_SNOW_LAYERCOUNT; ++i) {
                m_hFutureBoxSnowLayerArray[i].ApplyFade((bHide)?(0.0f):(1.0f));
            }

            GameLogic.SetSceneMaterialColorScaler(4, m_fFutureBoxRoomTransitionAmbientColor);
        }

        /// <summary>
        /// Called each frame of a back transition with t. Example: t = 0.4 gives value 0.2 and
        /// ambient 0.5; t = 0.3 or lower gives ambient 1; t = 0.6 marks the room hidden, with value
        /// and ambient both 0.
        /// </summary>
        public override void UpdateDuringBackTransition(float fTransitionValue, SGPath hPath) {
            m_bFutureBoxRoomTransitionInProgress = true;

            // The room counts as hidden for the second half of the transition; exactly 0.5 still
            // counts as shown, with ambient 0.
            m_bFutureBoxRoomHidden = (fTransitionValue > 0.5f);
            m_fFutureBoxRoomTransitionValue = Mathf.Clamp01(0.5f-fTransitionValue)*2.0f;

            // While the room is hidden, ambient and snow stay at 0. Otherwise they scale with the
            // distance from 0.5 divided by 0.2, clamped to 0..1.
            if(m_bFutureBoxRoomHidden)
                m_fFutureBoxRoomTransitionAmbientColor = 0.0f;
            else
                m_fFutureBoxRoomTransitionAmbientColor = Mathf.Clamp01((0.5f-fTransitionValue)/0.2f);

            // Pushed every frame so the scene color tracks the transition.
            GameLogic.SetSceneMaterialColorScaler(4, m_fFutureBoxRoomTransitionAmbientColor);

            // Each layer gets the raw transition value, not the derived one.
            for(int i = 0; i < m_nLayerCount; ++i) {
                m_hLayerArray[i].UpdateDuringBackTransition(fTransitionValue, hPath);
            }

            for(int i = 0; i < FUTUREBOX_SNOW_LAYERCOUNT; ++i) {
                // Uses Time.deltaTime because this method receives no delta, so the snow keeps
                // moving during the transition.
                m_hFutureBoxSnowLayerArray[i].Update(Time.deltaTime, 0.0f);
                m_hFutureBoxSnowLayerArray[i].ApplyFade(m_fFutureBoxRoomTransitionAmbientColor);
            }
        }

        /// <summary>
        /// The snow is moved every frame here, but its fade changes only while the outro runs.
        /// </summary>
        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset) {
            base.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);

            for(int i = 0; i < FUTUREBOX_SNOW_LAYERCOUNT; ++i) {
                m_hFutureBoxSnowLayerArray[i].Update(fDeltaTime, 0.0f);
            }

            // Once the puzzle is solved, the snow fade follows the box outro fade from 1 down to
            // 0.
            if(m_hFutureBoxRoomLayerInst.IsFutureBoxOutro()) {
                float fSnowFade = m_hFutureBoxRoomLayerInst.GetFutureBoxOutroFadeValue();
                for(int i = 0; i < FUTUREBOX_SNOW_LAYERCOUNT; ++i) {
                    m_hFutureBoxSnowLayerArray[i].ApplyFade(fSnowFade);
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------
    // SGFutureBoxRoomLayer
    //   Manages the state of the Future Box Room Layer.
    //----------------------------------------------------------------------------------------
    public partial class SGFutureBoxRoomLayer : SGLayer {

        //------------------------------------
        // Constants
        //------------------------------------

        // Misc
        private const int   WHEEL_CODE_COUNT                = 9;
        /// <summary>
        /// Equals the length of both solution arrays, so a counter that reaches it marks a full
        /// sequence.
        /// </summary>
        private const int   BOXPUZZLE_SOLUTION_STEPS        = 5;

        /// <summary>
        /// A code counts as selected when the wheel angle is within 7 degrees either side of its
        /// entry in m_hWheelCodeAngleArray.
        /// </summary>
        private const float WHEEL_CODE_SELECTION_HALFANGLE  = 7.0f;
        private const float WHEEL_CODE_TICK_THRESHOLD       = 8.0f;
        private const float WHEEL_CODE_SNAP_THRESHOLD       = 36.0f;

        private const float MAX_ROTATION_SPEED              = 360.0f;

        /// <summary>
        /// 6.7 equals the 2.0 start plus the 4.7 length of the fade in GetFutureBoxOutroFadeValue.
        /// </summary>
        private const float BOX_OUTRO_TOTALTIME             = 6.70f;

        // Layer Parts
        private const int PART_BG                           = 0;
        /// <summary>
        /// Part indices address m_hPartArray and m_hBoxOutroTransitionAnimArray. PART_TOP_BOX and
        /// PART_BOTTOM_BOX are empty parent objects; every other part is the same object as a layer
        /// item.
        /// </summary>
        private const int PART_TOP_BOX                      = 1;
        private const int PART_TOP_BASE                     = 2;
        private const int PART_TOP_CODE                     = 3;
        private const int PART_TOP_WHEEL                    = 4;
        private const int PART_TOP_BORDER                   = 5;
        private const int PART_BOTTOM_BOX                   = 6;
        private const int PART_BOTTOM_BASE                  = 7;
        private const int PART_BOTTOM_CODE                  = 8;
        private const int PART_BOTTOM_WHEEL                 = 9;
        private const int PART_BOTTOM_BORDER                = 10;
        private const int PART_COUNT                        = 11;

        // Layer Items
        private const int ITEM_BG                           = 0;
        /// <summary>
        /// Item indices follow a different order from the part indices, e.g. ITEM_TOP_BASE 5 is the
        /// object at PART_TOP_BASE 2.
        /// </summary>
        private const int ITEM_BOTTOM_BASE                  = 1;
        private const int ITEM_BOTTOM_CODE                  = 2;
        private const int ITEM_BOTTOM_WHEEL                 = 3;
        private const int ITEM_BOTTOM_BORDER                = 4;
        private const int ITEM_TOP_BASE                     = 5;
        private const int ITEM_TOP_CODE                     = 6;
        private const int ITEM_TOP_WHEEL                    = 7;
        private const int ITEM_TOP_BORDER                   = 8;
        private const int ITEM_COUNT                        = 9;


        //------------------------------------
        // Private Members
        //------------------------------------

        private readonly int[] m_hBoxPuzzleSolution = { 1, 8, 5, 7, 3 };
        /// <summary>
        /// A second code sequence that is checked next to the puzzle sequence; completing it posts
        /// achievement 7.
        /// </summary>
        private readonly int[] m_hBoxAchievementSolution = { 1, 4, 2, 4, 6 };
        /// <summary>
        /// The wheel angle for each code index, all between -360 and 0 and 34 to 39 degrees apart,
        /// so the ±7 degree windows never overlap.
        /// </summary>
        private readonly float[] m_hWheelCodeAngleArray = { -33.0f, -71.0f, -109.0f, -144.0f, -180.0f, -215.0f, -249.0f, -285.0f, -321.0f };

        // Gameplay State
        bool                m_bTouchActive = false;
        /// <summary>
        /// Set on release and checked by IsFutureBoxInteractable, so no new touch starts while it
        /// holds; in this file only Hide clears it.
        /// </summary>
        bool                m_bWheelResetMode = false;
        /// <summary>
        /// Touch positions are world coordinates read from GameLogic.
        /// </summary>
        Vector2             m_vInitialTouchWorldPos = Vector2.zero;
        Vector2             m_vCurrentTouchWorldPos = Vector2.zero;
        Vector2             m_vLastFrameTouchWorldPos = Vector2.zero;
        /// <summary>
        /// Lowered by each drag step, with the step size set in CalculateRotationBasedOnInput.
        /// </summary>
        float               m_fTargetRotation = 0.0f;
        /// <summary>
        /// The angle GetCurrentCodeIndex reads to pick the code.
        /// </summary>
        float               m_fCurrentRotation = 0.0f;
        /// <summary>
        /// Touch angle around the world origin on the previous frame, used to get each frame's
        /// angle change.
        /// </summary>
        float               m_fRotateStartOffset = 0.0f;
        /// <summary>
        /// Kept within -360..360 by every change made to it here.
        /// </summary>
        float               m_fCurrentRotationSpeed = 0.0f;
        /// <summary>
        /// Set to 0 when a touch starts and then to Mathf.Sign of each frame's angle change; it
        /// gives the direction of drag steps and flicks.
        /// </summary>
        float               m_fLastRotationDirection = 0.0f;
        /// <summary>
        /// Lets a release within 0.25 s count as a flick.
        /// </summary>
        float               m_fTimeSinceTouchActivate = 0.0f;
        /// <summary>
        /// How many leading entries of each solution have been matched in a row.
        /// </summary>
        int                 m_nBoxPuzzleCorrectCount = 0;
        int                 m_nBoxAchievementCorrectCount = 0;
        int                 m_nCurrentSnapIndex = 0;
        int                 m_nCurrentTickIndex = 0;
        int                 m_nCurrentSnapSoundIndex = 0;
        int                 m_nCurrentTickSoundIndex = 0;

        float               m_fBoxOutroAnimTime = 0.0f;
        /// <summary>
        /// True from the moment the puzzle is solved; blocks interaction and drives the snow fade
        /// in the room.
        /// </summary>
        bool                m_bBoxOutroInProgress = false;


        // Layer Parts
        SGTransitionData          m_hCurrentTransitionData;
        /// <summary>
        /// One outro animation per part index; only the box, wheel and border entries are filled.
        /// </summary>
        SGTransitionAnimation2D[] m_hBoxOutroTransitionAnimArray;
        SGGameObject[]            m_hPartArray;

        // External References
        static SGCoreLogic CoreLogic;

        //------------------------------------
        // Functions
        //------------------------------------

        // Default constructor
        public SGFutureBoxRoomLayer() { }

        // Constructor
        public SGFutureBoxRoomLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameObject hParent) {

            // Each shared reference is fetched only when still null; DeviceSpecific comes from the
            // "device" object instead of "core".
            if(CoreLogic == null)
                CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic"); 

            if(GameUtils == null)
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils"); 
            
            if(GameLogic == null)
                GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");

            if(DeviceSpecific == null)
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");

            // Setup our layer parts
            m_hPartArray = new SGGameObject[PART_COUNT];

            m_nLayerIndex   = nLayerIndex;
            // Hierarchy: layer parent under the room, a holder under it, and the background and
            // two box parents under the holder.
            m_hLayerParent  = GameUtils.GameObjectHandler.CreateSGGameObject("layer"+m_nLayerIndex);
            m_hLayerParent.hTransform.parent = hParent.hTransform;

            m_hLayerHolder = GameUtils.GameObjectHandler.CreateSGGameObject("holder");
            m_hLayerHolder.hTransform.parent = m_hLayerParent.hTransform;

            // The layer parent sits at z 0, and both its starting and its transition positions
            // record that.
            m_hLayerParent.vTransitionInitialPos.z = m_hLayerParent.hTransitionData.vPosition.z = 0.0f;
            m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;


            // Create our boxes
            m_hPartArray[PART_TOP_BOX] = GameUtils.GameObjectHandler.CreateSGGameObject("top_box");
            m_hPartArray[PART_TOP_BOX].hTransform.parent = m_hLayerHolder.hTransform;

            m_hPartArray[PART_BOTTOM_BOX] = GameUtils.GameObjectHandler.CreateSGGameObject("bottom_box");
            m_hPartArray[PART_BOTTOM_BOX].hTransform.parent = m_hLayerHolder.hTransform;


            // Create our layer items via mesh collection
            int nRoomIndexWithinEnv = nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
            // Meshes come from a collection named "room_" plus the same prefix and two-digit
            // number the room uses.
            m_nLayerItemCount = ITEM_COUNT;
            m_hLayerItemArray = new SGGameObject[m_nLayerItemCount];
            // The chained assignment stores each object under both its item index and its part
            // index.
            m_hLayerItemArray[ITEM_BG]            = m_hPartArray[PART_BG]            = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer0_boxbg", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hLayerItemArray[ITEM_BOTTOM_BASE]   = m_hPartArray[PART_BOTTOM_BASE]   = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer1_bottom_base", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hLayerItemArray[ITEM_BOTTOM_CODE]   = m_hPartArray[PART_BOTTOM_CODE]   = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer3_bottom_code", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hLayerItemArray[ITEM_BOTTOM_WHEEL]  = m_hPartArray[PART_BOTTOM_WHEEL]  = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer4_bottom_wheel", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hLayerItemArray[ITEM_BOTTOM_BORDER] = m_hPartArray[PART_BOTTOM_BORDER] = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer5_bottom_border", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hLayerItemArray[ITEM_TOP_BASE]      = m_hPartArray[PART_TOP_BASE]      = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer2_top_base", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hLayerItemArray[ITEM_TOP_CODE]      = m_hPartArray[PART_TOP_CODE]      = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer3_top_code", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hLayerItemArray[ITEM_TOP_WHEEL]     = m_hPartArray[PART_TOP_WHEEL]     = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer6_top_wheel", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hLayerItemArray[ITEM_TOP_BORDER]    = m_hPartArray[PART_TOP_BORDER]    = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_"+ENV_PREFIX_TABLE[nEnvType]+(nRoomIndexWithinEnv+1).ToString("d2"), "layer7_top_border", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX); 

            m_hCurrentTransitionData = new SGTransitionData();
            m_hBoxOutroTransitionAnimArray = new SGTransitionAnimation2D[PART_COUNT];
            // Entries for the background, bases and codes stay null after the animations below are
            // loaded.
            for(int i = 0; i < PART_COUNT; ++i)
                m_hBoxOutroTransitionAnimArray[i] = null;

            // Each outro animation is loaded from the "future_box" resource, keyed by the part's
            // object name and "outro".
            m_hBoxOutroTransitionAnimArray[PART_TOP_BOX]        = GameUtils.CreateSGTransitionAnimation2DViaResource("future_box", m_hPartArray[PART_TOP_BOX].hGameObject.name, "outro");
            m_hBoxOutroTransitionAnimArray[PART_TOP_WHEEL]      = GameUtils.CreateSGTransitionAnimation2DViaResource("future_box", m_hPartArray[PART_TOP_WHEEL].hGameObject.name, "outro");
            m_hBoxOutroTransitionAnimArray[PART_TOP_BORDER]     = GameUtils.CreateSGTransitionAnimation2DViaResource("future_box", m_hPartArray[PART_TOP_BORDER].hGameObject.name, "outro");
            m_hBoxOutroTransitionAnimArray[PART_BOTTOM_BOX]     = GameUtils.CreateSGTransitionAnimation2DViaResource("future_box", m_hPartArray[PART_BOTTOM_BOX].hGameObject.name, "outro");
            m_hBoxOutroTransitionAnimArray[PART_BOTTOM_WHEEL]   = GameUtils.CreateSGTransitionAnimation2DViaResource("future_box", m_hPartArray[PART_BOTTOM_WHEEL].hGameObject.name, "outro");
            m_hBoxOutroTransitionAnimArray[PART_BOTTOM_BORDER]  = GameUtils.CreateSGTransitionAnimation2DViaResource("future_box", m_hPartArray[PART_BOTTOM_BORDER].hGameObject.name, "outro");


            // Flags start at 0 and the switch reparents each item: the background under the
            // holder, each box's four items under their box.
            m_hLayerItemFlags = new int[m_nLayerItemCount];
            for(int i = 0; i < m_nLayerItemCount; ++i) {
                m_hLayerItemFlags[i] = 0;
                switch(i) {
                    case ITEM_BG: {
                        m_hLayerItemArray[i].hTransform.parent = m_hLayerHolder.hTransform;
                    } break;

                    case ITEM_BOTTOM_BASE:
                    case ITEM_BOTTOM_CODE:
                    case ITEM_BOTTOM_WHEEL:
                    case ITEM_BOTTOM_BORDER: {
                        m_hLayerItemArray[i].hTransform.parent = m_hPartArray[PART_BOTTOM_BOX].hTransform;
                    } break;

                    case ITEM_TOP_BASE:
                    case ITEM_TOP_CODE:
                    case ITEM_TOP_WHEEL:
                    case ITEM_TOP_BORDER: {
                        m_hLayerItemArray[i].hTransform.parent = m_hPartArray[PART_TOP_BOX].hTransform;
                    } break;
                }
            }

            // Adjust our transition data as necessary
            m_hLayerItemArray[ITEM_BG].vTransitionInitialPos.z             = m_hLayerItemArray[ITEM_BG].hTransitionData.vPosition.z               = 150.0f;

            m_hLayerItemArray[ITEM_BOTTOM_BASE].vTransitionInitialPos.z    = m_hLayerItemArray[ITEM_BOTTOM_BASE].hTransitionData.vPosition.z      =  45.0f;
            m_hLayerItemArray[ITEM_BOTTOM_CODE].vTransitionInitialPos.z    = m_hLayerItemArray[ITEM_BOTTOM_CODE].hTransitionData.vPosition.z      =  35.0f;
            m_hLayerItemArray[ITEM_BOTTOM_WHEEL].vTransitionInitialPos.z   = m_hLayerItemArray[ITEM_BOTTOM_WHEEL].hTransitionData.vPosition.z     =  30.0f;
            m_hLayerItemArray[ITEM_BOTTOM_BORDER].vTransitionInitialPos.z  = m_hLayerItemArray[ITEM_BOTTOM_BORDER].hTransitionData.vPosition.z    =  20.0f;

            m_hLayerItemArray[ITEM_TOP_BASE].vTransitionInitialPos.z       = m_hLayerItemArray[ITEM_TOP_BASE].hTransitionData.vPosition.z         =  40.0f;
            m_hLayerItemArray[ITEM_TOP_CODE].vTransitionInitialPos.z       = m_hLayerItemArray[ITEM_TOP_CODE].hTransitionData.vPosition.z         =  35.0f;
            m_hLayerItemArray[ITEM_TOP_WHEEL].vTransitionInitialPos.z      = m_hLayerItemArray[ITEM_TOP_WHEEL].hTransitionData.vPosition.z        =  25.0f;
            m_hLayerItemArray[ITEM_TOP_BORDER].vTransitionInitialPos.z     = m_hLayerItemArray[ITEM_TOP_BORDER].hTransitionData.vPosition.z       =  15.0f;

            for(int i = 0; i < m_nLayerItemCount; ++i) {
                // Copies each transition position into the transform so items are placed at once.
                m_hLayerItemArray[i].hTransform.localPosition = m_hLayerItemArray[i].hTransitionData.vPosition;
            }

            // Update the BG layer item scale
            float fScaleFactor = Mathf.Max((DeviceSpecific.GAMESCENE_WIDTH+128.0f)/1024.0f, 1.0f);
            m_hLayerItemArray[ITEM_BG].hTransitionData.vScale.x *= fScaleFactor;
            m_hLayerItemArray[ITEM_BG].hTransitionData.vScale.y *= fScaleFactor;
            // Stored as the initial scale too, so Hide restores the widened scale and not the mesh
            // default.
            m_hLayerItemArray[ITEM_BG].hTransform.localScale = m_hLayerItemArray[ITEM_BG].vTransitionInitialScale = m_hLayerItemArray[ITEM_BG].hTransitionData.vScale;


            // Figure out our left and right bounds - we only need to do the calculation once since the layer never moves
            m_fLayerLeftBoundaryX  =  999999.0f;
            m_fLayerRightBoundaryX = -999999.0f;
            for(int i = 0; i < m_nLayerItemCount; ++i) {
                m_fLayerLeftBoundaryX  = Mathf.Min(m_fLayerLeftBoundaryX, m_hLayerItemArray[i].hTransitionData.vPosition.x+m_hLayerItemArray[i].vMinBounds.x);
                m_fLayerRightBoundaryX = Mathf.Max(m_fLayerRightBoundaryX, m_hLayerItemArray[i].hTransitionData.vPosition.x+m_hLayerItemArray[i].vMaxBounds.x);
            }
        }



        /// <summary>
        /// Clears all puzzle, touch and outro state, so a hidden box always starts again at step
        /// zero. Then every part gets its initial scale and position back and an identity rotation,
        /// which undoes outro movement.
        /// </summary>
        public override void Hide() {
            base.Hide();

            // Reset our puzzle state
            m_bTouchActive              = false;
            m_bWheelResetMode           = false;
            m_fTargetRotation           = 0.0f;
            m_fCurrentRotation          = 0.0f;
            m_fRotateStartOffset        = 0.0f;       
            m_fCurrentRotationSpeed     = 0.0f;       
            m_fLastRotationDirection    = 0.0f;     
            m_fTimeSinceTouchActivate   = 0.0f;    
            m_nBoxPuzzleCorrectCount    = 0;   
            m_nBoxAchievementCorrectCount = 0;
            m_nCurrentSnapIndex         = 0;         
            m_nCurrentTickIndex         = 0;         
            m_nCurrentSnapSoundIndex    = 0;               
            m_nCurrentTickSoundIndex    = 0;                
            m_vInitialTouchWorldPos.x   = m_vInitialTouchWorldPos.y = 0.0f;            
            m_vCurrentTouchWorldPos.x   = m_vCurrentTouchWorldPos.y = 0.0f; 
            m_vLastFrameTouchWorldPos.x = m_vLastFrameTouchWorldPos.y = 0.0f;           
            m_fBoxOutroAnimTime         = 0.0f;
            m_bBoxOutroInProgress       = false;


            // Reset our parts
            for(int i = 0; i < PART_COUNT; ++i) {
                m_hPartArray[i].hTransitionData.vScale      = m_hPartArray[i].vTransitionInitialScale;
                m_hPartArray[i].hTransitionData.vPosition   = m_hPartArray[i].vTransitionInitialPos;
                m_hPartArray[i].hTransform.localScale       = m_hPartArray[i].hTransitionData.vScale;
                m_hPartArray[i].hTransform.localPosition    = m_hPartArray[i].hTransitionData.vPosition;
                m_hPartArray[i].hTransform.localRotation    = Quaternion.identity;
            }

        }

        /// <summary>
        /// True only when the box is idle (no touch, reset or outro, no room transition, no special
        /// touch with id 8) and the input lies within 160 units of (-40, -8); e.g. (100, -8) is 140
        /// away and qualifies.
        /// </summary>
        public bool IsFutureBoxInteractable(float fInputWorldX, float fInputWorldY) {
            return !m_bTouchActive && 
                   !m_bWheelResetMode &&
                   !m_bBoxOutroInProgress &&
                   !GameLogic.IsRoomTransitionInProgress() &&
                   !GameUtils.InputHandler.IsSpecialTouchInProgress(8) &&
                    GameLogic.IsPointsWithinRadius(-40.0f, -8.0f, fInputWorldX, fInputWorldY, 160.0f);
        }

        public bool IsFutureBoxOutro() {
            return m_bBoxOutroInProgress;
        }

        /// <summary>
        /// Stays 1 for the first 2.0 of outro time, then falls in a straight line to 0 at 6.7; e.g.
        /// time 4.35 gives 1 - 2.35/4.7 = 0.5.
        /// </summary>
        public float GetFutureBoxOutroFadeValue() {
            return 1.0f-Mathf.Clamp01((m_fBoxOutroAnimTime-2.0f)/4.7f);
        }

        /// <summary>
        /// Each call handles at most one of a release or a new touch, then, if a touch is active,
        /// applies that frame's drag.
        /// </summary>
        private void CalculateRotationBasedOnInput(float fDeltaTime) {
            // If the player just let go, do checks and start our reset phase
            if(m_bTouchActive && !GameUtils.InputHandler.IsTouchInProgress()) {
                m_bTouchActive      = false;
                m_bWheelResetMode   = true;

                // If the player was moving the wheel quickly, we'll use the touch velocity as the rotation velocity for the wheel
                float fTouchDistance = Vector2.Distance(m_vInitialTouchWorldPos, m_vCurrentTouchWorldPos);
                // A flick is a release within 0.25 s after moving more than 100 units in a
                // straight line. E.g. 250 units with direction -1 subtracts 250 from the speed
                // before the ±360 clamp.
                if(m_fTimeSinceTouchActivate < 0.25f && fTouchDistance > 100.0f) {
                    float fMagnitude = Mathf.Min(fTouchDistance, 360.0f);
                    m_fCurrentRotationSpeed += fMagnitude*m_fLastRotationDirection;
                    m_fCurrentRotationSpeed = Mathf.Clamp(m_fCurrentRotationSpeed, -360, 360);
                }

                // Check c figure out if the player correctly landed on a 'code'
                int nCurrentCodeIndex = GetCurrentCodeIndex();
                if(nCurrentCodeIndex != -1) {
                    GameLogic.PlayGameAudio(SFX_FUTUREBOX_CODE, false);
                    GameLogic.EffectHandler.SpawnEffect(SGEffectHandler.EFFECTID_BOXCODE_01+nCurrentCodeIndex, -40.0f, 128.0f);
                }
                // Matching the next expected code moves the sequence on; reaching five starts the
                // outro from time 0 and requests a cutscene. Example: after 1, 8 the count is 2,
                // and landing on 5 makes it 3.
                if(nCurrentCodeIndex == m_hBoxPuzzleSolution[m_nBoxPuzzleCorrectCount]) {
                    ++m_nBoxPuzzleCorrectCount;
                    if(m_nBoxPuzzleCorrectCount >= BOXPUZZLE_SOLUTION_STEPS) {
                        m_fBoxOutroAnimTime = 0.0f;
                        m_bBoxOutroInProgress = true;
                        GameLogic.RequestCutscene(0.0f);
                    }
                } else if(nCurrentCodeIndex == m_hBoxPuzzleSolution[0]) {
                    m_nBoxPuzzleCorrectCount = 1;
                } else {
                    // Any other miss, including -1, which matches no entry, clears the progress.
                    m_nBoxPuzzleCorrectCount = 0;
                }

                // If the achievement isn't complete yet, do the logic for that too
                if(!CoreLogic.GameProfile.IsAchievementCompleted(7)) {
                    if(nCurrentCodeIndex == m_hBoxAchievementSolution[m_nBoxAchievementCorrectCount]) {
                        ++m_nBoxAchievementCorrectCount;
                        if(m_nBoxAchievementCorrectCount >= BOXPUZZLE_SOLUTION_STEPS) {
                            // Cleared before posting, so the counter never stays at the sequence
                            // length.
                            m_nBoxAchievementCorrectCount = 0;
                            GameLogic.SaveAndPostAchievement(7);
                        }
                    } else if(nCurrentCodeIndex == m_hBoxAchievementSolution[0]) {
                        m_nBoxAchievementCorrectCount = 1;
                    } else {
                        m_nBoxAchievementCorrectCount = 0;
                    }
                }

            // Otherwise, if a touch has just been activated, update our state 
            } else if(GameUtils.InputHandler.IsTouchInProgress() && IsFutureBoxInteractable(GameLogic.GetInputWorldPosX(), GameLogic.GetInputWorldPosY())) {
                m_bTouchActive              = true;
                m_fLastRotationDirection    = 0.0f;
                m_fTimeSinceTouchActivate   = 0.0f;
                m_vInitialTouchWorldPos.x = GameLogic.GetInputWorldPosX();
                m_vInitialTouchWorldPos.y = GameLogic.GetInputWorldPosY();
                m_vLastFrameTouchWorldPos = m_vCurrentTouchWorldPos = m_vInitialTouchWorldPos;
                // The drag angle is measured around the world origin, while the hit circle is
                // centred at (-40, -8).
                m_fRotateStartOffset = GameLogic.GetAngleFromPoints(0.0f, 0.0f, m_vInitialTouchWorldPos.x, m_vInitialTouchWorldPos.y);
            }

            // Update our target rotation value while a touch is active
            if(m_bTouchActive) {
                m_fTimeSinceTouchActivate += fDeltaTime;
                m_vCurrentTouchWorldPos.x = GameLogic.GetInputWorldPosX();
                m_vCurrentTouchWorldPos.y = GameLogic.GetInputWorldPosY();

                // The angle change is wrapped into -180..180 so crossing the ±180 seam does not
                // jump; e.g. 170 to -170 gives -340 + 360 = 20.
                float fCurrentRotateAngle = GameLogic.GetAngleFromPoints(0.0f, 0.0f, m_vCurrentTouchWorldPos.x, m_vCurrentTouchWorldPos.y);
                float fDeltaTouchAngle = fCurrentRotateAngle - m_fRotateStartOffset;
                if(fDeltaTouchAngle > 180.0f)
                    fDeltaTouchAngle -= 360.0f;
                if(fDeltaTouchAngle < -180.0f)
                    fDeltaTouchAngle += 360.0f;
                // Only the sign is kept; the step size comes from the distance moved, not from the
                // angle.
                m_fLastRotationDirection = Mathf.Sign(fDeltaTouchAngle);

                // Movement within 60 units of the origin is ignored, since small moves there swing
                // the angle widely.
                if(!GameLogic.IsPointsWithinRadius(0.0f, 0.0f, m_vCurrentTouchWorldPos.x, m_vCurrentTouchWorldPos.y, 60.0f)) {
                    float fTouchDistance = Vector2.Distance(m_vCurrentTouchWorldPos, m_vLastFrameTouchWorldPos);
                    // Step = distance × 0.24 × direction, clamped to ±32; e.g. a 50-unit move with
                    // direction +1 lowers the target by 12 and adds 48 to the speed.
                    fTouchDistance = Mathf.Clamp(fTouchDistance*0.24f*m_fLastRotationDirection, -16.0f*2.0f, 16.0f*2.0f);
                    m_fTargetRotation -= fTouchDistance;
                    m_fCurrentRotationSpeed += fTouchDistance*4.0f;
                    m_fCurrentRotationSpeed = Mathf.Clamp(m_fCurrentRotationSpeed, -360, 360);
                }
                // The references move on every frame, so each frame measures only its own change.
                m_fRotateStartOffset = fCurrentRotateAngle;
                m_vLastFrameTouchWorldPos = m_vCurrentTouchWorldPos;
            }
        }
        /// <summary>
        /// Folds the current rotation into roughly -360..0 and returns the first code whose window
        /// contains it, or -1 when it falls between windows.
        /// </summary>
        private int GetCurrentCodeIndex() {
            float fCodeCheckAngle = m_fCurrentRotation;

            // Wrap our input to code rotation if ncessary
            if(fCodeCheckAngle < -360.0f) {
                // Adds back whole turns below -360; e.g. -400 becomes -40, which lies within 7 of
                // -33, so code 0.
                fCodeCheckAngle += (int)(-fCodeCheckAngle/360.0f)*360.0f;
            } else if(fCodeCheckAngle > 0.0f) {
                // Positive angles drop whole turns and then one more; e.g. 40 becomes -320, within
                // 1 of -321, so code 8. Angles from -360 to 0 are left unchanged.
                fCodeCheckAngle -= (int)(fCodeCheckAngle/360.0f)*360.0f;
                fCodeCheckAngle -= 360.0f;
            }

            for(int i = 0; i < WHEEL_CODE_COUNT; ++i) {
                if(Mathf.Abs(m_hWheelCodeAngleArray[i]-fCodeCheckAngle) <= WHEEL_CODE_SELECTION_HALFANGLE) {
                    return i;
                }
            }
            
            // Returned when no window matches; it never equals a solution entry, so a release
            // there clears the progress.
            return -1;
        }
    }
}
