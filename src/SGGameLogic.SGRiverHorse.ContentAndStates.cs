#define USE_PUZZLE_MOVEMENT_CONSTRAINT
using UnityEngine;
#if !UNITY_STANDALONE_WIN
#endif

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGRiverHorse
    {
        // public methods
        public void LoadContent()
        {
            if (m_bContentInitiated == true) { return; }
            m_bContentInitiated = true;

            GameObject hPuzzleRootGameObject = GameObject.Find("gameworld/puzzle");

            // create root gameobject
            m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("riverhorse", GameLogic.GetSceneMaterial(12), 12);
            m_hParent.hTransform.parent = hPuzzleRootGameObject.transform;

            // create gameobjects
            m_hPartArray = new SGGameUtils.SGGameObject[12];
            m_hPartArray[0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/horse_body");
            m_hPartArray[1] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/horse_head");
            m_hPartArray[2] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/horse_leftarm");
            m_hPartArray[3] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/horse_lefthand");
            m_hPartArray[4] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/horse_rightarm");
            m_hPartArray[5] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/horse_righthand");
            m_hPartArray[6] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/key");
            m_hPartArray[7] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/myling01");
            m_hPartArray[8] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/myling02");
            m_hPartArray[9] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/myling03");
            m_hPartArray[10] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/myling04");
            m_hPartArray[11] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/riverhorse/bird");

            // Initialise positions.
            m_hParent.vTransitionInitialPos.y = m_hParent.hTransitionData.vPosition.y = -22.0f;
            m_hParent.hTransitionData.vPosition.y += RIVERHORSE_MAX_OFFSET_Y;
            m_hParent.vTransitionInitialPos.z = m_hParent.hTransitionData.vPosition.z = -26.0f;
            m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;

            m_hPartArray[0].vTransitionInitialPos.z = m_hPartArray[0].hTransitionData.vPosition.z = 0.0f;
            m_hPartArray[1].vTransitionInitialPos.z = m_hPartArray[1].hTransitionData.vPosition.z = -1.0f;
            m_hPartArray[2].vTransitionInitialPos.z = m_hPartArray[2].hTransitionData.vPosition.z = -1.0f;
            m_hPartArray[3].vTransitionInitialPos.z = m_hPartArray[3].hTransitionData.vPosition.z = 0.0f;
            m_hPartArray[4].vTransitionInitialPos.z = m_hPartArray[4].hTransitionData.vPosition.z = -1.0f;
            m_hPartArray[5].vTransitionInitialPos.z = m_hPartArray[5].hTransitionData.vPosition.z = 0.0f;
            m_hPartArray[6].vTransitionInitialPos.z = m_hPartArray[6].hTransitionData.vPosition.z = 0.0f;
            m_hPartArray[11].vTransitionInitialPos.z = m_hPartArray[11].hTransitionData.vPosition.z = -1.0f;
            m_hPartArray[7].vTransitionInitialPos.x = m_hPartArray[7].hTransitionData.vPosition.x = -250.0f;
            m_hPartArray[8].vTransitionInitialPos.x = m_hPartArray[8].hTransitionData.vPosition.x = -150.0f;
            m_hPartArray[9].vTransitionInitialPos.x = m_hPartArray[9].hTransitionData.vPosition.x = 150.0f;
            m_hPartArray[10].vTransitionInitialPos.x = m_hPartArray[10].hTransitionData.vPosition.x = 250.0f;
            m_hPartArray[7].vTransitionInitialPos.y = m_hPartArray[7].hTransitionData.vPosition.y = 8.0f;
            m_hPartArray[8].vTransitionInitialPos.y = m_hPartArray[8].hTransitionData.vPosition.y = 32.0f;
            m_hPartArray[9].vTransitionInitialPos.y = m_hPartArray[9].hTransitionData.vPosition.y = 32.0f;
            m_hPartArray[10].vTransitionInitialPos.y = m_hPartArray[10].hTransitionData.vPosition.y = 8.0f;
            for (int i = 0; i < 4; i++)
            {
                m_hPartArray[7 + i].vTransitionInitialPos.z = m_hPartArray[7 + i].hTransitionData.vPosition.z = -1.0f;
            }

            for (int i = 0; i <= 6; i++)
            {
                m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
            }

            // Turn off rendering for all.
            for (int i = 0; i < 12; i++)
            {
                m_hPartArray[i].hRenderer.enabled = false;
            }

            // Set up sprite meshes.
            GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[1].hMesh);
            GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[11].hMesh);
            GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[7].hMesh);
            GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[8].hMesh);
            GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[9].hMesh);
            GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[10].hMesh);

            // make blob effect
            m_hHorseKeyBlobInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
            m_hHorseKeyBlobInst.hTransform.parent = m_hPartArray[6].hTransform;
            m_hHorseKeyBlobInst.hGameObject.name = "effect";
            m_hHorseKeyBlobInst.vTransitionInitialPos.z = m_hHorseKeyBlobInst.hTransitionData.vPosition.z = 1.0f;
            m_hHorseKeyBlobInst.vTransitionInitialScale = m_hHorseKeyBlobInst.hTransitionData.vScale = new Vector3((float)(1.5 * 64.0) / m_hPartArray[6].vTransitionInitialScale.x, (float)(2.5 * 64.0) / m_hPartArray[6].vTransitionInitialScale.y, 1.0f);
            m_hHorseKeyBlobInst.hTransform.localScale = m_hHorseKeyBlobInst.hTransitionData.vScale;
            m_hHorseKeyBlobInst.hTransform.localPosition = m_hHorseKeyBlobInst.hTransitionData.vPosition;
            GameUtils.GameObjectHandler.SetPolygonUV(m_hHorseKeyBlobInst.hMesh, 6.0f / 64.0f, 10.0f / 64.0f, 39.0f / 64.0f, (float)(39.0 / 64.0));

            // make surface blob effect
            m_hHorseSurfaceBlobInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(SGGameLogic.MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
            m_hHorseSurfaceBlobInst.hTransform.parent = m_hParent.hTransform;
            m_hHorseSurfaceBlobInst.hGameObject.name = "effect";
            m_hHorseSurfaceBlobInst.vTransitionInitialScale = m_hHorseSurfaceBlobInst.hTransitionData.vScale = new Vector3(256.0f, 128.0f, 1.0f);
            m_hHorseSurfaceBlobInst.vTransitionInitialPos = m_hHorseSurfaceBlobInst.hTransitionData.vPosition = new Vector3(0.0f, -35.0f - 29.0f, -5.0f);
            m_hHorseSurfaceBlobInst.hTransform.localScale = m_hHorseSurfaceBlobInst.hTransitionData.vScale;
            m_hHorseSurfaceBlobInst.hTransform.localPosition = m_hHorseSurfaceBlobInst.hTransitionData.vPosition;
            GameUtils.GameObjectHandler.SetPolygonUV(m_hHorseSurfaceBlobInst.hMesh, 8.0f / 64.0f, 4.0f / 64.0f, 26.0f / 64.0f, (float)(49.0 / 64.0));

            // Prepare animations.
            m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
            m_hMylingIdleTransitionAnim = GameUtils.CreateSGTransitionAnimation2DViaResource("myling", "idle");
            m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[12 * 5];
            // horse body
            m_hTransitionAnimation2DArray[0] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_body", "wateridle");
            m_hTransitionAnimation2DArray[1] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_body", "idle");
            m_hTransitionAnimation2DArray[2] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_body", "intro");
            m_hTransitionAnimation2DArray[3] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_body", "outro");
            m_hTransitionAnimation2DArray[4] = null;
            // horse head
            m_hTransitionAnimation2DArray[5 + 0] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_head", "wateridle");
            m_hTransitionAnimation2DArray[5 + 1] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_head", "idle");
            m_hTransitionAnimation2DArray[5 + 2] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_head", "intro");
            m_hTransitionAnimation2DArray[5 + 3] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_head", "outro");
            m_hTransitionAnimation2DArray[5 + 4] = null;
            // left arm
            m_hTransitionAnimation2DArray[10 + 0] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_leftarm", "wateridle");
            m_hTransitionAnimation2DArray[10 + 1] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_leftarm", "idle");
            m_hTransitionAnimation2DArray[10 + 2] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_leftarm", "intro");
            m_hTransitionAnimation2DArray[10 + 3] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_leftarm", "outro");
            m_hTransitionAnimation2DArray[10 + 4] = null;
            // left hand
            m_hTransitionAnimation2DArray[15 + 0] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_lefthand", "wateridle");
            m_hTransitionAnimation2DArray[15 + 1] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_lefthand", "idle");
            m_hTransitionAnimation2DArray[15 + 2] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_lefthand", "intro");
            m_hTransitionAnimation2DArray[15 + 3] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_lefthand", "outro");
            m_hTransitionAnimation2DArray[15 + 4] = null;
            // right arm
            m_hTransitionAnimation2DArray[20 + 0] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_rightarm", "wateridle");
            m_hTransitionAnimation2DArray[20 + 1] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_rightarm", "idle");
            m_hTransitionAnimation2DArray[20 + 2] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_rightarm", "intro");
            m_hTransitionAnimation2DArray[20 + 3] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_rightarm", "outro");
            m_hTransitionAnimation2DArray[20 + 4] = null;
            // right hand
            m_hTransitionAnimation2DArray[25 + 0] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_righthand", "wateridle");
            m_hTransitionAnimation2DArray[25 + 1] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_righthand", "idle");
            m_hTransitionAnimation2DArray[25 + 2] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_righthand", "intro");
            m_hTransitionAnimation2DArray[25 + 3] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "horse_righthand", "outro");
            m_hTransitionAnimation2DArray[25 + 4] = null;
            // key
            m_hTransitionAnimation2DArray[30 + 0] = null;
            m_hTransitionAnimation2DArray[30 + 1] = null;
            m_hTransitionAnimation2DArray[30 + 2] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "key", "intro");
            m_hTransitionAnimation2DArray[30 + 3] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "key", "outro");
            m_hTransitionAnimation2DArray[30 + 4] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "key", "thief");
            // myling
            for (int i = 0; i < 4; i++)
            {
                m_hTransitionAnimation2DArray[(7 + i) * 5 + 0] = null;
                m_hTransitionAnimation2DArray[(7 + i) * 5 + 1] = null;
                m_hTransitionAnimation2DArray[(7 + i) * 5 + 2] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "myling0" + (i + 1), "intro");
                m_hTransitionAnimation2DArray[(7 + i) * 5 + 3] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "myling0" + (i + 1), "outro");
                m_hTransitionAnimation2DArray[(7 + i) * 5 + 4] = null;
            }
            // bird
            m_hTransitionAnimation2DArray[55 + 0] = null;
            m_hTransitionAnimation2DArray[55 + 1] = null;
            m_hTransitionAnimation2DArray[55 + 2] = null;
            m_hTransitionAnimation2DArray[55 + 3] = null;
            m_hTransitionAnimation2DArray[55 + 4] = GameUtils.CreateSGTransitionAnimation2DViaResource("riverhorse", "bird", "thief");

            m_hAnimationTriggerIndexTable = new int[23];
            m_hAnimationTriggerIndexTable[0] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 2)].RegisterAnimationTrigger(24, 25);
            m_hAnimationTriggerIndexTable[1] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 2)].RegisterAnimationTrigger(25, 55);
            m_hAnimationTriggerIndexTable[2] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 2)].RegisterAnimationTrigger(145, 175);

            m_hAnimationTriggerIndexTable[3] = m_hTransitionAnimation2DArray[GetTransAnimIndex(7, 2)].RegisterAnimationTrigger(219, 220);
            m_hAnimationTriggerIndexTable[7] = m_hTransitionAnimation2DArray[GetTransAnimIndex(7, 2)].RegisterAnimationTrigger(242, 272);

            m_hAnimationTriggerIndexTable[4] = m_hTransitionAnimation2DArray[GetTransAnimIndex(8, 2)].RegisterAnimationTrigger(279, 280);
            m_hAnimationTriggerIndexTable[8] = m_hTransitionAnimation2DArray[GetTransAnimIndex(8, 2)].RegisterAnimationTrigger(302, 332);

            m_hAnimationTriggerIndexTable[5] = m_hTransitionAnimation2DArray[GetTransAnimIndex(9, 2)].RegisterAnimationTrigger(339, 340);
            m_hAnimationTriggerIndexTable[9] = m_hTransitionAnimation2DArray[GetTransAnimIndex(9, 2)].RegisterAnimationTrigger(362, 392);

            m_hAnimationTriggerIndexTable[6] = m_hTransitionAnimation2DArray[GetTransAnimIndex(10, 2)].RegisterAnimationTrigger(399, 400);
            m_hAnimationTriggerIndexTable[10] = m_hTransitionAnimation2DArray[GetTransAnimIndex(10, 2)].RegisterAnimationTrigger(422, 452);

            m_hAnimationTriggerIndexTable[11] = m_hTransitionAnimation2DArray[GetTransAnimIndex(7, 3)].RegisterAnimationTrigger(118, 119);

            m_hAnimationTriggerIndexTable[12] = m_hTransitionAnimation2DArray[GetTransAnimIndex(8, 3)].RegisterAnimationTrigger(152, 153);

            m_hAnimationTriggerIndexTable[13] = m_hTransitionAnimation2DArray[GetTransAnimIndex(9, 3)].RegisterAnimationTrigger(182, 183);

            m_hAnimationTriggerIndexTable[14] = m_hTransitionAnimation2DArray[GetTransAnimIndex(10, 3)].RegisterAnimationTrigger(212, 213);

            m_hAnimationTriggerIndexTable[15] = m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 3)].RegisterAnimationTrigger(184, 185);

            m_hAnimationTriggerIndexTable[16] = m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 3)].RegisterAnimationTrigger(475, 505);

            m_hAnimationTriggerIndexTable[17] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 3)].RegisterAnimationTrigger(535, 536);
            m_hAnimationTriggerIndexTable[18] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 3)].RegisterAnimationTrigger(531, 691);
            m_hAnimationTriggerIndexTable[19] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 3)].RegisterAnimationTrigger(300, 880);
            m_hAnimationTriggerIndexTable[20] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 3)].RegisterAnimationTrigger(619, 620);
            m_hAnimationTriggerIndexTable[21] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 3)].RegisterAnimationTrigger(639, 640);

            m_hAnimationTriggerIndexTable[22] = m_hTransitionAnimation2DArray[GetTransAnimIndex(11, 4)].RegisterAnimationTrigger(0, 66);

            ResetContent();
        }

        public void UnloadContent()
        {
            if (m_bContentInitiated == false) { return; }
            m_bContentInitiated = false;

            m_hParent.Release();
            for (int i = 0; i < 12; i++)
            {
                m_hPartArray[i].Release();
            }
            m_hParent = null;
            m_hPartArray = null;
            m_hHorseKeyBlobInst.Release();
            m_hHorseKeyBlobInst = null;
            m_hHorseSurfaceBlobInst.Release();
            m_hHorseSurfaceBlobInst = null;
            m_hCurrentTransitionData = null;
            m_hMylingIdleTransitionAnim = null;
            m_hTransitionAnimation2DArray = null;
            m_hAnimationTriggerIndexTable = null;
            Reset();
        }

        // private methods
        private int GetTransAnimIndex(int nPartIndex, int nTransAnim)
        {
            return nTransAnim + nPartIndex * 5;
        }

        private void SetPartSprite(int nPartIndex, int nAnimFrame)
        {
            float fU = 0.0f, fV = 0.0f;
            switch (nPartIndex)
            {
                case 1:
                    fU = nAnimFrame * (float)(7.0 / 64.0);
                    fV = (float)(53.0 / 64.0);
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, (float)(7.0 / 64.0), 11.0f / 64.0f, fU, fV);
                    break;
                case 7:
                case 8:
                case 9:
                case 10:
                    fU = nAnimFrame * (float)(6.0 / 64.0);
                    fV = 27.0f / 64.0f - (nPartIndex - 7) * 9.0f / 64.0f;
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, (float)(6.0 / 64.0), 8.0f / 64.0f, fU, fV);
                    break;
                case 11:
                    fU = nAnimFrame * (float)(8.0 / 64.0);
                    fV = (float)(35.0 / 64.0);
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 8.0f / 64.0f, 7.0f / 64.0f, fU, fV);
                    break;
            }
        }

        public void OnChangeActiveRoom(int nRoomIndex)
        {
            if (nRoomIndex == ROOM_RIVER_01 && m_nState != 7)
            {
                switch (m_nState)
                {
                    case 0:
                        for (int i = 0; i <= 5; i++)
                        {
                            m_hPartArray[i].hRenderer.enabled = true;
                        }
                        m_hHorseSurfaceBlobInst.hRenderer.enabled = true;
                        break;
                    case 3:
                        for (int i = 0; i <= 5; i++)
                        {
                            m_hPartArray[i].hRenderer.enabled = true;
                        }
                        for (int i = 7; i <= 10; i++)
                        {
                            m_hPartArray[i].hRenderer.enabled = true;
                        }
                        m_hHorseSurfaceBlobInst.hRenderer.enabled = true;
                        break;
                    case 6:
                        m_hPartArray[6].hRenderer.enabled = true;
                        break;
                }
                m_hParent.hTransitionData.vPosition.x = GameLogic.GetActiveRoomScrollOffsetX() + RIVERHORSE_ROOM_POS_X;
                m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
                m_fTargetPositionX = m_hParent.hTransitionData.vPosition.x;
            }
            else
            {
                for (int i = 0; i < 12; i++)
                {
                    m_hPartArray[i].hRenderer.enabled = false;
                }
                m_hHorseSurfaceBlobInst.hRenderer.enabled = false;

                GameLogic.StopGameAudio(SFX_RIVERHORSE_BREATH, true);
            }
        }

        public void OnMylingReturned(int nIndex)
        {
            m_hMylingReturnArray[nIndex] = true;
            m_hMylingCurrentAlphaArray[nIndex] = 1.0f;
            m_hTimeSinceMylingReturnArray[nIndex] = 0.0f;
            m_hPartArray[7 + nIndex].hTransitionData.vScale = m_hPartArray[7 + nIndex].vTransitionInitialScale;
            m_hPartArray[7 + nIndex].hTransform.localScale = m_hPartArray[7 + nIndex].hTransitionData.vScale;
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[7 + nIndex], m_hMylingCurrentAlphaArray[nIndex] * 0.75f);
        }

        public bool IsMylingDescending(int nIndex)
        {
            return (m_nState >= 5) && (m_hMylingDescendArray[nIndex] == true);
        }

        public float GetRelativeWorldPosX()
        {
            return (m_hParent.hTransitionData.vPosition.x);
        }

        public float GetRelativeWorldPosY()
        {
            return (m_hParent.hTransitionData.vPosition.y);
        }

        public float GetHeadPositionY()
        {
            return (m_hParent.hTransitionData.vPosition.y + 140.0f);
        }

        public float GetPositionOffsetY()
        {
            return (m_hParent.hTransitionData.vPosition.y - m_hParent.vTransitionInitialPos.y);
        }

        public void SetPositionOffsetY(float fOffset)
        {
            m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y + fOffset;
            m_hParent.hTransitionData.vPosition.y = Mathf.Clamp(m_hParent.hTransitionData.vPosition.y, (m_hParent.vTransitionInitialPos.y + RIVERHORSE_MAX_OFFSET_Y), (m_hParent.vTransitionInitialPos.y + 24.0f));
        }

        public float GetMylingReturnedPositionX(int nIndex)
        {
            return (m_hParent.hTransitionData.vPosition.x + m_hPartArray[7 + nIndex].hTransform.localPosition.x);
        }

        public float GetMylingReturnedPositionY(int nIndex)
        {
            return (m_hParent.hTransitionData.vPosition.y + m_hPartArray[7 + nIndex].hTransform.localPosition.y);
        }

        private void ChangeTransitionAnim(int nTransAnim)
        {
            if (nTransAnim < 0 || nTransAnim >= 5)
            {
                return;
            }
            m_fCurrentTransitionAnimTime = 0;
            m_nCurrentTransitionAnimState = nTransAnim;
            for (int i = 0; i < 12; i++)
            {
                int index = i * 5;
                if (m_hTransitionAnimation2DArray[nTransAnim + index] != null)
                {
                    m_hTransitionAnimation2DArray[nTransAnim + index].ClearAnimationTriggerFlags();
                }
            }
        }

        public void GotoState(int nState)
        {
            switch (nState)
            {
                case 0:
                    ChangeTransitionAnim(0);
                    SetPartSprite(1, 0);
                    m_hHorseSurfaceBlobInst.hRenderer.enabled = false;
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHorseSurfaceBlobInst, 0.0f);

                    break;
                case 1:
                    ChangeTransitionAnim(1);
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHorseSurfaceBlobInst, 1.0f);
                    m_hHorseSurfaceBlobInst.hTransitionData.vPosition.y = m_hHorseSurfaceBlobInst.vTransitionInitialPos.y;
                    m_hHorseSurfaceBlobInst.hTransform.localPosition = m_hHorseSurfaceBlobInst.hTransitionData.vPosition;
                    break;
                case 2:
                    ChangeTransitionAnim(2);
                    for (int i = 0; i < 12; i++)
                    {
                        int index = i * 5;
                        if (m_hTransitionAnimation2DArray[2 + index] != null)
                        {
                            m_hTransitionAnimation2DArray[2 + index].ClearAnimationTriggerFlags();
                        }
                    }
                    break;
                case 3:
                    if (m_nState != 2)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            m_hMylingCurrentAlphaArray[i] = 1.0f;
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[7 + i], m_hMylingCurrentAlphaArray[i] * 0.75f);
                        }
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHorseSurfaceBlobInst, 0.0f);
                        m_hHorseSurfaceBlobInst.hTransitionData.vPosition.y = m_hHorseSurfaceBlobInst.vTransitionInitialPos.y;
                        m_hHorseSurfaceBlobInst.hTransform.localPosition = m_hHorseSurfaceBlobInst.hTransitionData.vPosition;
                    }
                    ChangeTransitionAnim(1);
                    m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y;
                    for (int i = 0; i < 4; i++)
                    {
                        m_hPartArray[7 + i].vTransitionInitialPos.y = m_hPartArray[7 + i].hTransitionData.vPosition.y;
                    }

                    break;
                case 4:
                    float fTimeFromAnimStart = m_fCurrentTransitionAnimTime - (int)(m_fCurrentTransitionAnimTime / 2.0f) * 2.0f;
                    m_fPrepareOutroRemainingTime = 2.0f - fTimeFromAnimStart + 2.0f;
                    break;
                case 5:
                    ChangeTransitionAnim(3);
                    for (int i = 0; i < 4; i++)
                    {
                        m_hMylingReturnArray[i] = true;
                    }

                    GameLogic.PlayGameAudio(SFX_RIVERHORSE_OUTRO_MYLING, false);
                    break;
                case 6:
                    if (m_nState != 5)
                    {
                        m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y;
                        m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 4)].ApplyValuesBasedOnKey(0, m_hCurrentTransitionData);
                        m_hCurrentTransitionData.vPosition.z = m_hPartArray[6].hTransitionData.vPosition.z;
                        m_fHorseKeyCurrentAlpha = 1.0f;

                        m_hPartArray[6].hTransform.localScale = m_hCurrentTransitionData.vScale;
                        m_hPartArray[6].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                        m_hPartArray[6].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                    }
                    m_nCurrentTransitionAnimState = -1;
                    m_fCurrentTransitionAnimTime = 0.0f;
                    m_hHorseSurfaceBlobInst.hRenderer.enabled = false;
                    m_hPartArray[6].hTransitionData.vPosition = m_hPartArray[6].hTransform.localPosition;
                    m_hPartArray[11].hTransitionData.vPosition.x = DeviceSpecific.GAMESCENE_WIDTH;
                    m_hPartArray[11].hTransform.localPosition = m_hPartArray[11].hTransitionData.vPosition;
                    GameLogic.ApplyRedRiver();
                    break;
                case 7:
                    for (int i = 0; i < 12; i++)
                    {
                        m_hPartArray[i].hRenderer.enabled = false;
                    }
                    m_hHorseKeyBlobInst.hRenderer.enabled = false;
                    m_hHorseSurfaceBlobInst.hRenderer.enabled = false;
                    GameLogic.ApplyRedRiver();
                    break;
            }
            m_nState = nState;
            m_fStateTime = 0.0f;
        }

        public int GetCurrentState()
        {
            return m_nState;
        }
    }
}
