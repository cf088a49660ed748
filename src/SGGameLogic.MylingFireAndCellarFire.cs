using UnityEngine;
#if WP8

#else
#endif

public partial class SGGameLogic : MonoBehaviour
{
    #region @@@Mylingfire@@@
    public partial class SGMylingFire
    {
        #region Struct

        private struct UVDATA
        {
            public Vector2[] hUVData;
        }

        private struct UVSCROLLDATA
        {
            public int nUVCount;
            public Vector2[] hInitialUVData;
            public Vector2[] hCurrentUVData;
        }

        #endregion

        #region Functions

        public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            if (m_nState == STATE.NOTCREATED)
            {
                return;
            }

            m_fStateTime += fDeltaTime;

            if (m_nCurrentRoomIndex == GameLogic.GetActiveRoomIndex())
            {
                m_fScrollOffset = fScrollOffset;

                if (m_nState != STATE.CAUGHT)
                {
                    // do evasion
                    if (m_nEffectIndex == -1 && (Mathf.Abs(fDeltaScrollOffset) < 1.0f) && !GameLogic.IsRoomTransitionInProgress())
                    {
                        if (Mathf.Abs(m_hInst.hTransitionData.vPosition.x) > DeviceSpecific.GAMESCENE_HALFWIDTH)
                        {
                            m_bHiddenByForeground = false;
                            m_fHiddenByForegroundLastSign = Mathf.Sign(m_hInst.hTransitionData.vPosition.x) * -1.0f;
                            m_fTargetPositionX += (fDeltaTime * 32.0f) * m_fHiddenByForegroundLastSign;
                        }
                        else
                        {
                            if (GameLogic.IsHiddenByActiveRoomForegroundLayer(m_hInst.hTransitionData.vPosition.x, m_hInst.hTransitionData.vPosition.y,
                                                                              20.0f, 20.0f))
                            {
                                if (!m_bHiddenByForeground)
                                {
                                    m_bHiddenByForeground = true;
                                    m_fHiddenByForegroundLastSign = m_fTargetPositionX > 0.0f ? -1.0f : 1.0f;
                                }

                                m_fTargetPositionX += (fDeltaTime * 32.0f) * m_fHiddenByForegroundLastSign;
                            }
                            else
                            {
                                m_bHiddenByForeground = false;
                            }
                        }
                    }
                    else
                    {
                        m_bHiddenByForeground = false;
                    }

                    m_fTargetPositionX += fDeltaScrollOffset;
                    m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hInst.hTransitionData.vPosition.x, m_fTargetPositionX, Mathf.Clamp01(fDeltaTime * 32.0f)); // lazy evaluation
                }
                else
                {
                    m_bHiddenByForeground = false;

                    float fPrevX = m_hInst.hTransitionData.vPosition.x;
                    float fPrevY = m_hInst.hTransitionData.vPosition.y;

                    float fCaughtPosX = GameLogic.ConvertNormScreenPosXToWorldPosX(GameUtils.InputHandler.GetNormalizedSpecialTouchPositionX(8));
                    float fCaughtPosY = GameLogic.ConvertNormScreenPosYToWorldPosY(GameUtils.InputHandler.GetNormalizedSpecialTouchPositionY(8));

                    m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hInst.hTransitionData.vPosition.x, fCaughtPosX, Mathf.Clamp01(fDeltaTime * 4.0f));
                    m_hInst.hTransitionData.vPosition.y = Mathf.Lerp(m_hInst.hTransitionData.vPosition.y, fCaughtPosY + DeviceSpecific.MYLINGFIRE_CAUGHT_OFFSET_Y, Mathf.Clamp01(fDeltaTime * 4.0f));

                    m_hInst.hTransitionData.vPosition.x += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaX(8) * DeviceSpecific.GAMESCENE_WIDTH;
                    m_hInst.hTransitionData.vPosition.y += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaY(8) * DeviceSpecific.GAMESCENE_HEIGHT;

                    m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
                    m_hInst.hTransitionData.vPosition.x = Mathf.Clamp(m_hInst.hTransitionData.vPosition.x, -(DeviceSpecific.GAMESCENE_HALFWIDTH - 20.0f), DeviceSpecific.GAMESCENE_HALFWIDTH - 20.0f);
                    m_hInst.hTransitionData.vPosition.y = Mathf.Clamp(m_hInst.hTransitionData.vPosition.y, -176.0f, 160.0f);

                    m_vFireTargetDisplacement.x += fDeltaScrollOffset / 128.0f;

                    m_vFireTargetDisplacement.x += (fPrevX - m_hInst.hTransitionData.vPosition.x) / 96.0f;
                    m_vFireTargetDisplacement.y += (m_hInst.hTransitionData.vPosition.y - fPrevY) / 96.0f;
                }

                // do fire displacement
                if ((m_nEffectIndex == -1) && (m_nState != STATE.IDLE))
                {
                    m_vFireTargetDisplacement.x = Mathf.Clamp(m_vFireTargetDisplacement.x, -0.7f, 0.7f);  // controls the maximum deviation from the middle to the side
                    m_vFireTargetDisplacement.y = Mathf.Clamp(m_vFireTargetDisplacement.y, -0.4f, 0.4f);  // controls the maximum deviation up and down

                    m_vFireCurrentDisplacement.x = Mathf.Lerp(m_vFireCurrentDisplacement.x, m_vFireTargetDisplacement.x, Mathf.Clamp01(fDeltaTime * 24.0f)); // make before setting to zero
                    m_vFireTargetDisplacement.x = Mathf.Lerp(m_vFireTargetDisplacement.x, 0.0f, Mathf.Clamp01(fDeltaTime * 24.0f));

                    m_vFireCurrentDisplacement.y = Mathf.Lerp(m_vFireCurrentDisplacement.y, m_vFireTargetDisplacement.y, Mathf.Clamp01(fDeltaTime * 24.0f));
                    m_vFireTargetDisplacement.y = Mathf.Lerp(m_vFireTargetDisplacement.y, 0.0f, Mathf.Clamp01(fDeltaTime * 24.0f));

                    for (int i = 0; i < m_nFireVertexCount; ++i)
                    {
                        m_hFireCurrentVertexData[i].x = m_hFireInitialVertexData[i].x + (m_hFireVertexDisplacementScaler[i] * m_vFireCurrentDisplacement.x);
                    }

                    m_hFireBaseMeshInst.vertices = m_hFireCurrentVertexData;

                    m_hInst.hTransitionData.vScale.x = (m_hInst.vTransitionInitialScale.x + m_vFireTargetDisplacement.y * 144.0f) * UnityEngine.Random.Range(0.97f, 1.03f);
                    m_hInst.hTransitionData.vScale.y = (m_hInst.vTransitionInitialScale.y - m_vFireTargetDisplacement.y * 144.0f) * UnityEngine.Random.Range(0.97f, 1.03f);
                    m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;

                    m_hInst.hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_vFireCurrentDisplacement.x * -30.0f);
                }

                switch (m_nState)
                {
                    case STATE.IDLE:
                        {
                        }
                        break;

                    case STATE.FLYIN:
                        {
                            // fade in
                            if (m_fStateTime < 3.1f && m_bSpawnColorFadeActive)
                            {
                                float fFadeInScaler = Mathf.Clamp01((m_fStateTime - 2.6f) / 0.5f);
                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hInst, fFadeInScaler);
                            }
                            else if (m_bSpawnColorFadeActive)
                            {
                                m_bSpawnColorFadeActive = false;
                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hInst, 1.0f);
                            }

                            m_hInst.hRenderer.enabled = true;

                            if (m_fCurrentAlpha < 1.0f)
                            {
                                m_fCurrentAlpha += fDeltaTime * 2.0f;
                                m_fCurrentAlpha = Mathf.Clamp01(m_fCurrentAlpha);

                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, m_fCurrentAlpha * m_fFlickerValue);
                            }
                        }
                        break;

                    case STATE.CAUGHT:
                        {
                            if (!GameLogic.IsGameAudioPlaying(SFX_FIRE_HOLD))
                            {
                                GameLogic.PlayGameAudio(SFX_FIRE_HOLD, true);
                            }

                            if (m_hCellarInsideRoom.IsCellarInsideTransitionInProgress() && !m_hCellarInsideRoom.IsCellarInsideRoomHidden())
                            {
                                GameLogic.EpisodeHandler.SetPositionOfCellarFire(m_hInst.hTransitionData.vPosition.x, m_hInst.hTransitionData.vPosition.y);
                            }
                        }
                        break;

                    case STATE.IGNITE:
                        {
                            if (m_fStateTime < 3.2f)
                            {
                                m_fCurrentAlpha = Mathf.Clamp01(m_fStateTime / 2.0f);

                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, m_fCurrentAlpha * m_fFlickerValue);

                                float fSlideDown = Mathf.Clamp01(1.0f - (m_fStateTime / 3.0f)) * -40.0f;
                                m_hInst.hTransitionData.vPosition.y = m_hInst.vTransitionInitialPos.y + fSlideDown;
                            }
                        }
                        break;

                    case STATE.BURNING:
                        {
                        }
                        break;

                    case STATE.LEAVE:
                        {
                            // controls the fade out effect
                            if (m_fStateTime < 0.3f)
                            {
                                float fFadeTowardsBlackValue = Mathf.Clamp01(1.0f - (m_fStateTime / 0.1f));

                                m_fCurrentAlpha = Mathf.Clamp01(1.0f - (m_fStateTime / 0.25f));

                                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hInst, fFadeTowardsBlackValue);
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, Mathf.Clamp01(m_fCurrentAlpha * m_fFlickerValue));

                                m_hInst.hTransitionData.vPosition.y = m_hInst.vTransitionInitialPos.y + (m_fStateTime * 128.0f);
                            }
                            else
                            {
                                m_hInst.hRenderer.enabled = false;
                            }

                            // controls the UV scrolling effect
                            if (m_fStateTime < 0.5f)
                            {
                                ApplyEffectUVOffsetX(m_fStateTime * 0.25f);
                            }
                            else if (m_hEffectInst != null)
                            {
                                m_hEffectInst.hRenderer.enabled = false;
                            }

                            // goto next state
                            if (m_fStateTime > 3.0f)
                            {
                                if (m_bNoRespawnRequested)
                                {
                                    Reset();
                                }
                                else
                                {
                                    GotoState(STATE.RESPAWN);
                                }
                            }
                        }
                        break;

                    case STATE.RESPAWN:
                        {

                            if (m_fStateTime < 0.3f)
                            {
                                m_fCurrentAlpha = Mathf.Clamp01(m_fStateTime * 4.0f);
                                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, Mathf.Clamp01(m_fCurrentAlpha * m_fFlickerValue));
                            }
                            else
                            {
                                GotoState(STATE.BURNING);
                            }
                        }
                        break;
                }
            }

            if ((m_hInst.hRenderer.enabled) && ((m_nCurrentRoomIndex != GameLogic.GetActiveRoomIndex()) || GameLogic.EpisodeHandler.IsFutureBoxOutro() || (m_nState != STATE.CAUGHT && GameLogic.IsRoomTransitionInProgress())))
            {
                // roomchange
                m_fCurrentAlpha -= fDeltaTime * 12.0f;
                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, Mathf.Clamp01(m_fCurrentAlpha * m_fFlickerValue));

                if (m_fCurrentAlpha < 0.0f)
                {
                    m_fCurrentAlpha = 0.0f;
                    m_hInst.hRenderer.enabled = false;
                }
            }
            
            if (m_hInst.hRenderer.enabled)
            {
                // controls the flicker fading the entire fire effect object
                m_fFlickerTimer -= fDeltaTime;
                if (m_fFlickerTimer < 0.0f)
                {
                    m_fFlickerTimer = 0.1f;
                    m_fFlickerValue = 0.7f + (UnityEngine.Random.value * 0.3f);

                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, m_fCurrentAlpha * m_fFlickerValue);
                }

                // controls the little randomized offset
                m_fRandomPosOffsetTimer -= fDeltaTime;
                if (m_fRandomPosOffsetTimer < 0.0f)
                {
                    m_fRandomPosOffsetTimer = 0.25f;

                    m_vTargetPosOffset.x = UnityEngine.Random.Range(-8.0f, 8.0f);
                    m_vTargetPosOffset.y = UnityEngine.Random.Range(-8.0f, 8.0f);
                }

                m_vCurrentPosOffset = Vector2.Lerp(m_vCurrentPosOffset, m_vTargetPosOffset, Mathf.Clamp01(fDeltaTime * 2.0f));

                m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
                m_hInst.hTransform.Translate(m_vCurrentPosOffset.x, m_vCurrentPosOffset.y, 0.0f);

                // updates input zone
                if (!GameLogic.EpisodeHandler.IsRuneStoneTransitionInProgress())
                {
                    GameUtils.InputHandler.UpdateSpecialZoneRadial(
                        m_nSpecialZoneIndex,
                        GameLogic.ConvertWorldPosXToNormScreenPosX(m_hInst.hTransitionData.vPosition.x),
                        GameLogic.ConvertWorldPosYToNormScreenPosY(m_hInst.hTransitionData.vPosition.y),
                        MYLINGFIRE_CATCH_RADIUS * m_fCurrentScaleFactor * DeviceSpecific.INPUTZONE_SCALER
                    );
                }

                // do texture update
                int nNextAnimFrame = (int)(GameLogic.GetTotalGameTime() / 0.05f) % 16;

                if (m_nCurrentAnimFrame != nNextAnimFrame)
                {
                    SetSprite(nNextAnimFrame);
                }

                if (m_fCurrentAlpha > 0.25f)
                {
                    m_fTimeSinceSparkSpawn += fDeltaTime;
                    if (m_fTimeSinceSparkSpawn > MYLINGFIRE_TIME_BETWEEN_SPARKSPAWN)
                    {
                        m_fTimeSinceSparkSpawn = 0.0f;
                        GameLogic.EffectHandler.SpawnEffect(
                            SGEffectHandler.EFFECTID_MYLINGFIRE_DUST,
                            m_hInst.hTransform.position.x + UnityEngine.Random.Range(-10.0f, 10.0f),
                            m_hInst.hTransform.position.y + UnityEngine.Random.Range(0.0f, 16.0f),
                            m_fCurrentScaleFactor,
                            m_fCurrentAlpha
                            );
                    }

                    m_fTimeSinceSmokeSpawn += fDeltaTime;
                    if (m_fTimeSinceSmokeSpawn > 1.0f)
                    {
                        m_fTimeSinceSmokeSpawn = UnityEngine.Random.Range(-0.25f, 0.25f);
                        GameLogic.EffectHandler.SpawnEffect(
                            SGEffectHandler.EFFECTID_MYLINGFIRE_SMOKE,
                            m_hInst.hTransform.position.x,
                            m_hInst.hTransform.position.y,
                            m_fCurrentScaleFactor,
                            m_fCurrentAlpha
                            );
                    }
                }
            }
        }

        #endregion
    }
    #endregion

    #region @@@Cellarfire@@@
    public partial class SGCellarFire
    {
        #region Const

        private const int CELLARFIRE_SPRITEANIM_FRAMECOUNT = 16;
        private const float CELLARFIRE_SCALE_X = 144.0f;
        private const float CELLARFIRE_SCALE_Y = 144.0f;
        private const float CELLARFIRE_DEFAULT_Z = -44.0f;
        private const float CELLARFIRE_CATCH_RADIUS = 40.0f;
        private const float CELLARFIRE_TIME_BETWEEN_SPARKSPAWN = 0.08f;
        private const float CELLARFIRE_TIME_BETWEEN_SMOKESPAWN = 1.0f;

        #endregion

        #region Struct


        #endregion

        #region ClassMembers

        private bool m_bFirstTimeSelected = true;
        private bool m_bSelected = false;

        private int m_nCurrentAnimFrame = 0;
        private UVDATA[] m_hSpriteAnimUVData = null;
        private int m_nFireVertexCount = 0;
        private Mesh m_hFireBaseMeshInst = null;
        private Vector3[] m_hFireInitialVertexData = null;
        private Vector3[] m_hFireCurrentVertexData = null;
        private float[] m_hFireVertexDisplacementScaler = null;

        private Vector2 m_vFireTargetDisplacement = Vector2.zero;
        private Vector2 m_vFireCurrentDisplacement = Vector2.zero;
        private float m_fCurrentAlpha = 0.0f;
        private float m_fTargetPositionX = 0.0f;
        private float m_fFlickerTimer = 0.0f;
        private float m_fFlickerValue = 1.0f;
        private float m_fTimeSinceSparkSpawn = 0.0f;
        private float m_fTimeSinceSmokeSpawn = 0.0f;
        private Vector2 m_vTargetPosOffset = Vector2.zero;
        private Vector2 m_vCurrentPosOffset = Vector2.zero;
        private float m_fRandomPosOffsetTimer = 0.0f;

        private SGGameUtils.SGGameObject m_hInst = null;

        private static SGGameLogic GameLogic = null;
        private static SGGameUtils GameUtils = null;
        private static SGDeviceSpecific DeviceSpecific = null;

        private int m_nSpecialZoneIndex = -1;
        #endregion

        #region Members
        
        #endregion

        #region Functions

        public SGCellarFire()
        {
            if (GameLogic == null)
            {
                GameObject hCore = GameObject.Find("core");
                GameLogic = (SGGameLogic)hCore.GetComponent("SGGameLogic");
            }
            if (GameUtils == null)
            {
                GameObject hCore = GameObject.Find("core");
                GameUtils = (SGGameUtils)hCore.GetComponent("SGGameUtils");
            }
            if (DeviceSpecific == null)
            {
                GameObject hDevice = GameObject.Find("device");
                DeviceSpecific = (SGDeviceSpecific)hDevice.GetComponent("SGDeviceSpecific");
            }

            SGGameUtils.SGGameObject[] hSourceSGGameObjectAnimData = new SGGameUtils.SGGameObject[CELLARFIRE_SPRITEANIM_FRAMECOUNT];

            // create a more efficient copy of the displayed meshitems, this way we just need to reassign vertices & uvs etc. to restore its previous state
            SGGameUtils.SGGameObject hSourceSGGameObjectBase = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy(
                "fire", GameLogic.GetSceneMaterial(SCENEMATERIAL_MISC), SCENEMATERIAL_MISC
            );

            for (int i = 0; i < CELLARFIRE_SPRITEANIM_FRAMECOUNT; ++i)
            {
                hSourceSGGameObjectAnimData[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("fire/fajer_" + i.ToString("d2"));
            }

            Mesh hMeshHandle = GameUtils.GameObjectHandler.GetMeshHandle(hSourceSGGameObjectAnimData[0].hGameObject);

            m_nFireVertexCount = hMeshHandle.vertexCount;

            Vector2[] hUVInstData = new Vector2[m_nFireVertexCount];
            Color[] hVertexColorInstData = new Color[m_nFireVertexCount];
            Vector3[] hVertexPositionData = new Vector3[m_nFireVertexCount];
            for (int i = 0; i < m_nFireVertexCount; ++i)
            {
                hUVInstData[i] = Vector2.zero;
                hVertexColorInstData[i] = Color.white;

                hVertexPositionData[i] = hMeshHandle.vertices[i];
                hVertexPositionData[i].x /= 144.0f;
                hVertexPositionData[i].y /= 144.0f;
            }

            int nIndicesCount = hMeshHandle.triangles.Length;
            int[] nTrianglesData = new int[nIndicesCount];
            for (int i = 0; i < nIndicesCount; ++i)
            {
                nTrianglesData[i] = hMeshHandle.triangles[i];
            }

            m_hFireBaseMeshInst = new Mesh();
            m_hFireBaseMeshInst.vertices = hVertexPositionData;
            m_hFireBaseMeshInst.uv = hUVInstData;
            m_hFireBaseMeshInst.colors = hVertexColorInstData;
            m_hFireBaseMeshInst.triangles = nTrianglesData;
            m_hFireBaseMeshInst.RecalculateBounds();
            m_hFireBaseMeshInst.Optimize();
            m_hFireBaseMeshInst.MarkDynamic();

            // initialize utility data
            m_hFireInitialVertexData = new Vector3[m_nFireVertexCount];
            m_hFireCurrentVertexData = new Vector3[m_nFireVertexCount];
            m_hFireVertexDisplacementScaler = new float[m_nFireVertexCount];

            m_hSpriteAnimUVData = new UVDATA[CELLARFIRE_SPRITEANIM_FRAMECOUNT];

            for (int i = 0; i < m_nFireVertexCount; ++i)
            {
                m_hFireInitialVertexData[i] = m_hFireCurrentVertexData[i] = m_hFireBaseMeshInst.vertices[i];

                float fYPosScaler = m_hFireInitialVertexData[i].y + 0.5f;
                m_hFireVertexDisplacementScaler[i] = fYPosScaler * fYPosScaler * fYPosScaler;
                m_hFireVertexDisplacementScaler[i] *= 0.5f;
            }

            for(int i = 0; i < CELLARFIRE_SPRITEANIM_FRAMECOUNT; ++i)
            {
                m_hSpriteAnimUVData[i] = new UVDATA();
                m_hSpriteAnimUVData[i].hUVData = new Vector2[m_nFireVertexCount];

                for (int j = 0; j < m_nFireVertexCount; ++j)
                {
                    m_hSpriteAnimUVData[i].hUVData[j] = hSourceSGGameObjectAnimData[i].hMesh.uv[j];
                }
            }

            for (int i = 0; i < CELLARFIRE_SPRITEANIM_FRAMECOUNT; ++i)
            {
                hSourceSGGameObjectAnimData[i].Release();
            }

            hSourceSGGameObjectBase.Release();

            // create new cellarfire instance
            GameObject hPuzzleLayer = GameObject.Find("gameworld/puzzle");

            m_hInst = GameUtils.GameObjectHandler.CreateSGGameObject("cellarfire");
            m_hInst.hTransform.parent = hPuzzleLayer.transform;

            m_hInst.vTransitionInitialPos = m_hInst.hTransitionData.vPosition = new Vector3(0.0f, 0.0f, CELLARFIRE_DEFAULT_Z);
            m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

            m_hInst.vTransitionInitialScale = m_hInst.hTransitionData.vScale = new Vector3(CELLARFIRE_SCALE_X, CELLARFIRE_SCALE_Y, 1.0f);
            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;

            MeshFilter hMeshFilterHandle = (MeshFilter)m_hInst.hGameObject.AddComponent(typeof(MeshFilter));
            m_hInst.hRenderer = (MeshRenderer)m_hInst.hGameObject.AddComponent(typeof(MeshRenderer));
            m_hInst.hRenderer.castShadows = false;
            m_hInst.hRenderer.receiveShadows = false;
            m_hInst.hRenderer.sharedMaterial = GameLogic.GetSceneMaterial(SCENEMATERIAL_MISC);

            m_hInst.hMesh = hMeshFilterHandle.sharedMesh = m_hFireBaseMeshInst;

            m_hInst.vMinBounds = m_hInst.hMesh.bounds.min;
            m_hInst.vMaxBounds = m_hInst.hMesh.bounds.max;

            m_hInst.hVertexColorData = new Color[m_nFireVertexCount];
            for (int i = 0; i < m_nFireVertexCount; ++i)
            {
                m_hInst.hVertexColorData[i] = m_hInst.hMesh.colors[i];
            }

            m_nSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle(8);
        }

        public void Reset()
        {
            m_bSelected = false;
            m_bFirstTimeSelected = true;

            m_nCurrentAnimFrame = 0;
            m_fCurrentAlpha = 0.0f;
            m_fFlickerTimer = 0.0f;
            m_fFlickerValue = 1.0f;
            m_fTimeSinceSparkSpawn = 0.0f;
            m_fTimeSinceSmokeSpawn = 0.0f;
            m_fRandomPosOffsetTimer = 0.0f;
            m_vTargetPosOffset = Vector2.zero;
            m_vCurrentPosOffset = Vector2.zero;

            m_vFireTargetDisplacement = Vector2.zero;
            m_vFireCurrentDisplacement = Vector2.zero;

            m_hFireBaseMeshInst.vertices = m_hFireInitialVertexData;

            m_hInst.hRenderer.enabled = false;
            m_hInst.hMesh.uv = m_hSpriteAnimUVData[m_nCurrentAnimFrame].hUVData;

            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale = m_hInst.vTransitionInitialScale;
            m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition = m_hInst.vTransitionInitialPos;
            m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;

            GameLogic.StopGameAudio(SFX_FIRE_HOLD, true);
        }

        public void OnChangeActiveRoom(int nRoomIndex)
        {
        }

        public void Show()
        {
            m_hInst.hRenderer.enabled = true;
        }

        public void Hide()
        {
            m_hInst.hRenderer.enabled = false;
        }

        public bool IsHidden()
        {
            return !m_hInst.hRenderer.enabled;
        }

        public bool IsSelected()
        {
            return m_bSelected;
        }

        public float GetCurrentPosX()
        {
            return m_hInst.hTransitionData.vPosition.x;
        }

        public float GetCurrentPosY()
        {
            return m_hInst.hTransitionData.vPosition.y;
        }

        public void SetCurrentPos(float fX, float fY)
        {
            m_fTargetPositionX = fX;
            m_hInst.hTransitionData.vPosition.x = fX;
            m_hInst.hTransitionData.vPosition.y = fY;
            m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
        }

        public void ApplyFade(float fValue)
        {
            m_fCurrentAlpha = Mathf.Clamp01(fValue);
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, m_fCurrentAlpha * m_fFlickerValue);
        }
        #endregion
    }
    #endregion
}
