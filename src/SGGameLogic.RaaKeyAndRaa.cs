/*
 * Drives two puzzle-scene actors inside SGGameLogic: a floating key sprite, and the constants,
 * fields and reset logic of a multi-part creature. The key builds its plane and a child glow plane
 * once in LoadContent under the gameworld/puzzle object. ResetContent returns them to a hidden,
 * transparent starting pose, and UnloadContent releases them and then calls Reset. Callers step
 * the key with GotoState, pick frames with SetSprite, and drive ApplyFade and ApplyScaleFactor,
 * while Update bobs it every frame and pulses the glow against the fade value. The creature
 * resolves shared components in its constructor and restores its fields in Reset, touching scene
 * objects only once content is loaded.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGRaaKey
    {
        /// <summary>
        /// Hides both planes and zeroes their vertex alpha, so the key stays invisible until
        /// GotoState(0) enables the renderers and ApplyFade raises the alpha. Scale and position go
        /// into both the transform and hTransitionData, because Update and ApplyScaleFactor read
        /// the transition data. The material returns to CHARACTERS_04 because SetSprite in state 1
        /// swaps it to CHARACTERS_05.
        /// </summary>
        private void ResetContent()
        {
            m_hInst.hRenderer.enabled = false;
            m_hBlobInst.hRenderer.enabled = false;

            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, 0.0f);
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlobInst, 0.0f);

            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale = m_hInst.vTransitionInitialScale;
            m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition = m_hInst.vTransitionInitialPos;
            m_hInst.hRenderer.material = GameLogic.GetSceneMaterial(SCENEMATERIAL_CHARACTERS_04);
        }

        public void LoadContent()
        {
            // Makes LoadContent idempotent; a second pass would create duplicate objects and
            // overwrite the first handles.
            if (m_bContentInitiated == true)
            {
                return;
            }

            m_bContentInitiated = true;

            // GameObject.Find returns null when the path is missing, and the parent assignment
            // below would then throw.
            GameObject hRoomParent = GameObject.Find("gameworld/puzzle");
            
            m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource("pfPlane");
            m_hInst.hTransform.parent = hRoomParent.transform;
            m_hInst.hGameObject.name = "raakey";
            // The initial pose is also kept in vTransitionInitialPos and vTransitionInitialScale,
            // which ResetContent restores from and ApplyScaleFactor scales from.
            m_hInst.vTransitionInitialPos = m_hInst.hTransitionData.vPosition = new Vector3(0.0f, -15.0f, RAAKEY_STEALINTRO_Z);
            m_hInst.vTransitionInitialScale = m_hInst.hTransitionData.vScale = new Vector3(RAAKEY_SCALE_X, 128.0f, 1.0f);
            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
            m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

            m_hBlobInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
            // Parented to the key, so the glow follows its bob and scale; only the z of its local
            // position is set here.
            m_hBlobInst.hTransform.parent = m_hInst.hTransform;
            m_hBlobInst.hGameObject.name = "effect";
            m_hBlobInst.vTransitionInitialPos.z = m_hBlobInst.hTransitionData.vPosition.z = -1.0f;
            m_hBlobInst.vTransitionInitialScale = m_hBlobInst.hTransitionData.vScale = new Vector3(1.5f, 1.25f, 1.0f);
            m_hBlobInst.hTransform.localScale = m_hBlobInst.hTransitionData.vScale;
            m_hBlobInst.hTransform.localPosition = m_hBlobInst.hTransitionData.vPosition;

            // The glow's UVs are set once, since no other method changes them.
            GameUtils.GameObjectHandler.SetPolygonUV(m_hBlobInst.hMesh, 9.375f * 0.01f, 0.15625f, 0.609375f, 0.609375f);
            
            ResetContent();
        }

        public void UnloadContent()
        {
            if (m_bContentInitiated == false)
            {
                return;
            }

            // Cleared before releasing, so a repeated UnloadContent returns early instead of
            // dereferencing the nulled handles.
            m_bContentInitiated = false;

            m_hInst.Release();
            m_hInst = null;

            m_hBlobInst.Release();
            m_hBlobInst = null;

            Reset();
        }

        public void OnChangeActiveRoom(int nRoomIndex)
        {
        }

        public int GetCurrentState()
        {
            return m_nState;
        }

        public void GotoState(int nState)
        {
            // Only states 0 and 1 touch the scene objects, so LoadContent must have run first; any
            // other value is only stored, with its timer restarted.
            switch (nState)
            {
                case 0:
                    m_hInst.hRenderer.enabled = true;
                    m_hBlobInst.hRenderer.enabled = true;
                    m_hInst.hTransitionData.vPosition.z = RAAKEY_STEALINTRO_Z;
                    m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

                    // Matches what SetSprite(0) produces outside state 1, so the first frame shows
                    // before any SetSprite call.
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hInst.hMesh, 4.0f * (1.0f / 64.0f), 8.0f * (1.0f / 64.0f), 40.0f * (1.0f / 64.0f), 23.0f * (1.0f / 64.0f));

                    break;

                case 1:
                    m_hInst.hTransitionData.vPosition.z = RAAKEY_STEALSCENE_Z;
                    m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

                    break;
            }

            // Set after the switch for every value, so re-entering the same state also restarts
            // m_fStateTime.
            m_nState = nState;
            m_fStateTime = 0.0f;
        }

        public void SetSprite(int nAnimFrame)
        {
            if (m_nState != 1)
            {
                // Only the third UV value moves, by 4/64 per frame: frame 2 gives 40/64 + 8/64 =
                // 0.75.
                GameUtils.GameObjectHandler.SetPolygonUV(m_hInst.hMesh, 4.0f * (1.0f / 64.0f), 8.0f * (1.0f / 64.0f), 40.0f * (1.0f / 64.0f) + ((float)nAnimFrame) * (4.0f / 64.0f), 23.0f * (1.0f / 64.0f));
            }
            else
            {
                // Frames sit three to a row, stepping right by 0.0625 and down by 0.125 per row;
                // frame 4 gives column 1 and row 1, so fU = 0.875 and fV = 0.75.
                float fU = 0.8125f + ((float)(nAnimFrame % 3)) * 0.0625f;
                float fV = 0.875f + ((float)(nAnimFrame / 3)) * -0.125f;

                // Assigned on every call in state 1; only ResetContent switches back to
                // CHARACTERS_04.
                m_hInst.hRenderer.material = GameLogic.GetSceneMaterial(SCENEMATERIAL_CHARACTERS_05);
                GameUtils.GameObjectHandler.SetPolygonUV(m_hInst.hMesh, 4.0f * (1.0f / 64.0f), 8.0f * (1.0f / 64.0f), fU, fV);
            }
        }

        public void ApplyFade(float fValue)
        {
            // Kept clamped to 0..1 because Update multiplies the glow alpha by it and gates the
            // key effects on it; the glow itself is not faded here.
            m_fCurrentAlpha = Mathf.Clamp01(fValue);

            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, m_fCurrentAlpha);
        }

        public void ApplyScaleFactor(float fScaleFactor)
        {
            // Scales from the stored initial scale, not the current one, so repeated calls don't
            // compound; z is left unchanged. With factor 0.5, y becomes 128 * 0.5 = 64.
            m_hInst.hTransitionData.vScale.x = m_hInst.vTransitionInitialScale.x * fScaleFactor;
            m_hInst.hTransitionData.vScale.y = m_hInst.vTransitionInitialScale.y * fScaleFactor;
            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
        }

        public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            // -1 means no state has been entered, so nothing moves or updates.
            if (m_nState == -1)
            {
                return;
            }

            m_fStateTime += fDeltaTime;

            float fMoveX = Mathf.Sin(GameLogic.GetTotalGameTime()) * 4.0f;
            float fMoveY = Mathf.Sin(GameLogic.GetTotalGameTime() * 3.0f) * 4.0f;

            // The base position is restored before each translation, so the bob doesn't
            // accumulate: x and y each swing up to 4 units, with y three times faster.
            m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
            m_hInst.hTransform.Translate(fMoveX, fMoveY, 0.0f);

            // Effects run only while the key is clearly visible, with alpha above 0.25.
            if (m_fCurrentAlpha > 0.25f)
            {
                m_hKeyEffects.Update(fDeltaTime, m_hInst);
            }

            if (m_hBlobInst.hRenderer.enabled == true)
            {
                // Oscillates between 0.1 and 0.5, then scales by the key's alpha: at alpha 0.5 the
                // glow ranges from 0.05 to 0.25.
                float fAlphaBlob = 0.3f + Mathf.Sin(GameLogic.GetTotalGameTime() * 6.0f) * 0.2f;

                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlobInst, fAlphaBlob * m_fCurrentAlpha);
            }
        }
    }

    public partial class SGRaa
    {
        /// <summary>
        /// Resolved by the first constructed instance and shared by every later one.
        /// </summary>
        static SGGameLogic GameLogic;
        static SGGameUtils GameUtils;
        static SGDeviceSpecific DeviceSpecific;

        const float RAA_BASE_OFFSET_Y = -60;
        const float RAA_BASE_OFFSET_Z = -43.0f;

        const float RAA_BASE_ENTRANCE_TRANSITION_Z = -18.0f;

        const float RAA_TREEWALK_SCALEFACTOR = 0.7f;
        const float RAA_TREEWALK_BASE_OFFSET_Y = -20.0f;

        const float RAA_CULLING_THRESHOLD = 112.0f;

        const float RAA_IDLE_ANIM_TIME = 1.9833333f;

        const float RAA_TIME_BETWEEN_TRAILSPAWN = 0.4f;

        const float RAA_SCARYFACE_TOTALTIME = 5.5f;

        public const int RAA_STATE_IDLE = 0;
        public const int RAA_STATE_PREPARE = 1;
        public const int RAA_STATE_FINDPATH = 2;
        public const int RAA_STATE_PATHWALK = 3;
        public const int RAA_STATE_TREEWALK = 4;
        public const int RAA_STATE_OUTRO = 5;
        public const int RAA_STATE_SCARYFACE = 6;

        public const int RAA_STATE_HIDDEN = 7;

        // Names GotoState and Update use for the states above.
        const int RAAROOM_STATE_IDLE = RAA_STATE_IDLE;
        const int RAAROOM_STATE_PREPAREMOVE = RAA_STATE_PREPARE;
        const int RAAROOM_STATE_FINDPATH = RAA_STATE_FINDPATH;
        const int RAAROOM_STATE_PATHWALK = RAA_STATE_PATHWALK;
        const int RAAROOM_STATE_FADEOUT = RAA_STATE_TREEWALK;
        const int RAAROOM_STATE_DANCEIN = RAA_STATE_OUTRO;
        const int RAAROOM_STATE_INTENSEFACE = RAA_STATE_SCARYFACE;
        const int RAAROOM_STATE_HIDDEN = RAA_STATE_HIDDEN;

        // The creature's rooms; ROOM_COUNT is the entrance room past the last of them.
        static class Rooms
        {
            public const int ROOM_INDEX_RAAROOM09 = ROOM_WOODS_10;
            public const int ROOM_INDEX_RAAROOM10 = ROOM_WOODS_11;
            public const int ROOM_INDEX_RAAROOM11 = ROOM_WOODS_12;
            public const int ROOM_COUNT = ROOM_WOODS_13;
        }

        /// <summary>
        /// Indices into m_hPartArray; ResetContent hides every index from 1 up to PART_COUNT,
        /// leaving only PART_ROOT's renderer untouched.
        /// </summary>
        const int PART_ROOT = 0;
        const int PART_BODY_01 = 1;
        const int PART_BODY_02 = 2;
        const int PART_BODY_03 = 3;
        const int PART_NECK = 4;
        const int PART_FACE = 5;
        const int PART_HAIR = 6;
        const int PART_STICK_01 = 7;
        const int PART_STICK_02 = 8;
        const int PART_STICK_03 = 9;
        const int PART_STICK_04 = 10;
        const int PART_STICK_05 = 11;
        const int PART_SCARYFACE = 12;
        const int PART_COUNT = 13;

        // The root carries the base position and the triggers of the root tracks.
        const int PART_BODY = PART_ROOT;
        const int TRANSANIM_PART_01 = PART_ROOT;

        /// <summary>
        /// Track indices; TRANSANIM_COUNT is one past the last.
        /// </summary>
        const int TRANSANIM_IDLE = 0;
        const int TRANSANIM_MOVE_01 = 1;
        const int TRANSANIM_MOVE_02 = 2;
        const int TRANSANIM_MOVE_03 = 3;
        const int TRANSANIM_PATHWALK = 4;
        const int TRANSANIM_TREEWALK = 5;
        const int TRANSANIM_SCARYIDLE = 6;
        const int TRANSANIM_SCARYFACE = 7;
        const int TRANSANIM_COUNT = 8;

        // Names GotoState and Update use for the tracks above.
        const int TRANSITIONANIM_IDLE = TRANSANIM_IDLE;
        const int TRANSITIONANIM_FINDPATH_01 = TRANSANIM_MOVE_01;
        const int TRANSITIONANIM_FINDPATH_02 = TRANSANIM_MOVE_02;
        const int TRANSITIONANIM_FINDPATH_03 = TRANSANIM_MOVE_03;
        const int TRANSITIONANIM_PATHWALK = TRANSANIM_PATHWALK;
        const int TRANSITIONANIM_DANCE_IN = TRANSANIM_TREEWALK;
        const int TRANSITIONANIM_DANCE = TRANSANIM_SCARYIDLE;
        const int TRANSITIONANIM_INTENSEFACE = TRANSANIM_SCARYFACE;

        /// <summary>
        /// Trigger ids; ANIMTRIGGER_COUNT is one past the last.
        /// </summary>
        const int ANIMTRIGGER_PATHWALK_FADEOUT = 0;
        const int ANIMTRIGGER_TREEWALK_FADEOUT = 1;
        const int ANIMTRIGGER_TREEWALK_EFFECTS = 2;
        const int ANIMTRIGGER_SCARYFACE_EYES = 3;
        const int ANIMTRIGGER_SCARYFACE_MOUTH = 4;
        const int ANIMTRIGGER_SCARYFACE_HEAD = 5;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_01 = 6;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_02 = 7;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_03 = 8;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_04 = 9;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_05 = 10;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_06 = 11;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_07 = 12;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_08 = 13;
        const int ANIMTRIGGER_SCARYFACE_FLICKER_09 = 14;
        const int ANIMTRIGGER_SCARYFACE_EYES_AUDIO = 15;
        const int ANIMTRIGGER_SCARYFACE_SCARE_AUDIO = 16;
        const int ANIMTRIGGER_COUNT = 17;

        /// <summary>
        /// -1 holds only until the first Reset, which sets RAA_STATE_HIDDEN.
        /// </summary>
        int m_nState = -1;

        float m_fStateTime;

        bool m_bAwaitingPathWalk;
        bool m_bTransitionDirtyFlag;

        float m_fFindPathTotalTime;
        float m_fPrepareMoveRemainingTime;

        Vector3 m_vBasePos = Vector3.zero;
        SGGameUtils.SGGameObject[] m_hPartArray;

        /// <summary>
        /// Reset copies the initial room into the current one, so both start equal.
        /// </summary>
        int m_nInitialRoomIndex = 9;
        int m_nCurrentRoomIndex = 9;

        float m_fShineEffectTimer;
        float m_fTimeSinceTrailSpawn;

        float m_fCurrentAlpha = 1.0f;

        SGGameUtils.SGGameObject m_hRaaShineEffectInst;

        /// <summary>
        /// -1 marks no active transition track; Reset returns to it.
        /// </summary>
        int m_nCurrentTransitionAnimState = -1;
        float m_fCurrentTransitionAnimTime;

        SGGameUtils.SGTransitionData m_hCurrentTransitionData;
        SGGameUtils.SGTransitionAnimation2D[] m_hTransitionAnimation2DArray;
        int[] m_hAnimationTriggerIndexTable;

        SGGameLogic.SGRaaEntranceRoom m_hRaaEntranceRoomInstance;

        bool m_bContentInitiated;

        /// <summary>
        /// Sets the static handles on first use, fills in the base offset, and fetches the entrance
        /// room.
        /// </summary>
        public SGRaa()
        {
            // Each static is looked up only while still null; GetComponent by type name returns a
            // Component that the cast narrows.
            if (GameLogic == null) GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
            if (GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            if (DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");

            m_vBasePos.y = RAA_BASE_OFFSET_Y;
            m_vBasePos.z = RAA_BASE_OFFSET_Z;

            // Fetched through the same room index as Rooms.ROOM_COUNT; the explicit cast throws if
            // that room instance is of another type.
            m_hRaaEntranceRoomInstance = (SGGameLogic.SGRaaEntranceRoom)GameLogic.GetRoomInstance(ROOM_WOODS_13);
        }

        public void Reset()
        {
            // Field state is always restored, with or without loaded content, so Reset is valid
            // before LoadContent.
            m_nState = RAA_STATE_HIDDEN;
            m_fStateTime = 0.0f;
            m_fPrepareMoveRemainingTime = 0.0f;

            m_bAwaitingPathWalk = false;
            m_bTransitionDirtyFlag = false;

            m_vBasePos.y = RAA_BASE_OFFSET_Y;
            m_vBasePos.z = RAA_BASE_OFFSET_Z;

            m_nCurrentRoomIndex = m_nInitialRoomIndex;

            m_nCurrentTransitionAnimState = -1;
            m_fCurrentTransitionAnimTime = 0.0f;

            m_fCurrentAlpha = 1.0f;

            m_fShineEffectTimer = 0.0f;
            m_fTimeSinceTrailSpawn = 0.0f;

            // ResetContent dereferences m_hPartArray and the shine effect, so it runs only while
            // content is loaded.
            if (m_bContentInitiated == true)
            {
                ResetContent();
            }
        }

        private void ResetContent()
        {

            m_hCurrentTransitionData.Reset();

            // The base offset is added on the transform only, so hTransitionData keeps the root's
            // position relative to m_vBasePos.
            m_hPartArray[PART_ROOT].hTransitionData.vPosition = m_hPartArray[PART_ROOT].vTransitionInitialPos;
            m_hPartArray[PART_ROOT].hTransform.localPosition = m_hPartArray[PART_ROOT].hTransitionData.vPosition + m_vBasePos;

            // Starts at 1, leaving the root's renderer as it is while every other part is hidden
            // at full alpha and colour.
            for(int i = 1; i < PART_COUNT; ++i)
            {
                m_hPartArray[i].hRenderer.enabled = false;

                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], 1.0f);
                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1.0f);
            }

            m_hRaaShineEffectInst.hRenderer.enabled = false;

            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRaaShineEffectInst, 1.0f);
            GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRaaShineEffectInst, 1.0f);

            // Returns the face to its first frame.
            SetPartSprite(PART_FACE, 0);
        }
    }
}
