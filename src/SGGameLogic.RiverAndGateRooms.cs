/*
 * Builds the river and gate rooms of the scrolling scene, and the river's middle layer with its
 * animated water. Each room constructor creates a named parent object under "gameworld" and fills
 * four layers, using layer indices 2 to 5 with a special layer in array slot 1, then hides the
 * room. SGRiverLayer's constructor loads six sub-layers of meshes, sorts them left to right, sets
 * their depths and flags, closes seams between ground pieces and picks one water mesh per water
 * sub-layer. It then tints and widens the water and flattens every kept item into the base layer's
 * item arrays. Afterwards, Update and UpdateDuringFrontTransition keep the water meshes still
 * against scrolling and feed time and offset values to the shared water material.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGRiverRoom : SGRoom
    {
        public SGRiverRoom(int nEnvType, int nBgndType, int nRoomIndex)
        {
            // The components are cached in fields and only looked up on the "core" object while
            // still null, so later rooms skip the GameObject.Find calls.
            if (GameLogic == null)
            {
                GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
            }
            if (GameUtils == null)
            {
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }

            GameObject hGameWorld = GameObject.Find("gameworld");

            m_nEnvType = nEnvType;
            m_nBgndType = nBgndType;
            m_nRoomIndex = nRoomIndex;

            m_nLayerCount = 4;
            m_nBoundaryLayerIndex = 1;
            m_nForegroundLayerIndex = m_nLayerCount - 1;

            // nIndexOffset is the room's position within its environment; adding one and
            // formatting with "d2" gives a two-digit suffix, e.g. offset 0 gives "01" and offset
            // 11 gives "12".
            int nIndexOffset = m_nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[m_nEnvType];

            m_hRoomParent = GameUtils.GameObjectHandler.CreateSGGameObject(ENV_PREFIX_TABLE[m_nEnvType] + (nIndexOffset + 1).ToString("d2"));
            m_hRoomParent.hTransform.parent = hGameWorld.transform;

            // Slot 1 is the boundary layer and holds the river layer, and slot 3 is the foreground
            // layer; the layer index passed to the river layer is 3, which gives its parent the
            // name "layer3".
            m_hLayerArray = new SGLayer[m_nLayerCount];
            m_hLayerArray[0] = new SGLayer(m_nEnvType, m_nRoomIndex, 2, m_hRoomParent);
            m_hLayerArray[1] = new SGRiverLayer(m_nEnvType, m_nRoomIndex, 3, m_hRoomParent);
            m_hLayerArray[2] = new SGLayer(m_nEnvType, m_nRoomIndex, 4, m_hRoomParent);
            m_hLayerArray[3] = new SGLayer(m_nEnvType, m_nRoomIndex, 5, m_hRoomParent);

            // Rooms are built hidden and stay so until something shows them.
            Hide();
        }
    }

    /// <summary>
    /// Flag bits used on items: 1 decal, 4 fades during a front transition, 8 already faded, 32
    /// already seam-shifted, 256 released low water, 512 perfedge.
    /// </summary>
    public class SGRiverLayer : SGLayer
    {
        private const int RIVER_LAYER_GROUND_BACK = 0;
        private const int RIVER_LAYER_WATER_0 = 1;
        private const int RIVER_LAYER_WATER_1 = 2;
        private const int RIVER_LAYER_WATER_2 = 3;
        private const int RIVER_LAYER_WATER_3 = 4;
        private const int RIVER_LAYER_GROUND_FRONT = 5;
        private const int RIVER_LAYER_COUNT = 6;  //Confirmed

        private const int RIVER_WATERLAYER_COUNT = 4; //Confirmed

        /// <summary>
        /// Depth given to decals outside the back ground sub-layer, one unit beyond the front
        /// ground's -10.
        /// </summary>
        private const float RIVER_LAYER_ITEM_OFFSET_Z = -11f;

        /// <summary>
        /// Holds one sub-layer's objects and their flag words, index-aligned, until they are
        /// flattened into the base arrays.
        /// </summary>
        private struct ITEMHOLDER
        {
            public int[] m_hItemFlags;
            public SGGameUtils.SGGameObject[] m_hItemArray;
        }

        /// <summary>
        /// Taken from sharedMaterial of the first water mesh, so the floats set on it reach every
        /// renderer that shares that material.
        /// </summary>
        private Material m_hWaterMaterial;
        /// <summary>
        /// One slot per water sub-layer, left null when that sub-layer gave no usable mesh.
        /// </summary>
        private SGGameUtils.SGGameObject[] m_hWaterArray;

        public SGRiverLayer()
        {

        }

        public SGRiverLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
        {
            if (SGLayer.GameUtils == null)
            {
                SGLayer.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }
            if (SGLayer.GameLogic == null)
            {
                SGLayer.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
            }
            if (SGLayer.DeviceSpecific == null)
            {
                SGLayer.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
            }

            m_nLayerIndex = nLayerIndex;
            //Base Level Parent
            m_hLayerParent = SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("layer" + m_nLayerIndex.ToString());
            m_hLayerParent.hTransform.parent = hParent.hTransform;
            //Layer Level Parent
            m_hLayerHolder = SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("holder");
            m_hLayerHolder.hTransform.parent = m_hLayerParent.hTransform;

            bool bDecalAvailable = true;
            // Set for both ground sub-layers, back and front, and it switches on the seam pass and
            // the bound trimming below.
            bool bGroundBackLayer;

            //Initialize Layer initial depth and transitional position
            m_hLayerParent.vTransitionInitialPos.z = m_hLayerParent.hTransitionData.vPosition.z = -20.0f;
            // The whole layer starts at depth -20, both as its current position and as the
            // transition start.
            m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

            int nIndexOffset = nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];

            // Each entry keeps one sub-layer's results until the flatten loop at the end.
            ITEMHOLDER[] hItemHolderArray = new ITEMHOLDER[RIVER_LAYER_COUNT];
            m_hWaterArray = new SGGameUtils.SGGameObject[RIVER_WATERLAYER_COUNT];


            //Create items
            bGroundBackLayer = false;
            for (int i = 0; i < RIVER_LAYER_COUNT; i++)
            {
                float fLayerDepth = 0.0f;

                // Sub-layer depths are 0 for back ground, -2, -3, -4 and -9 for the four waters,
                // and -10 for front ground, leaving a five-unit gap before the last water.
                switch (i)
                {
                    case RIVER_LAYER_GROUND_BACK:
                        bGroundBackLayer = true;
                        fLayerDepth = 0.0f;
                        break;
                    case RIVER_LAYER_WATER_0:
                        bGroundBackLayer = false;
                        fLayerDepth = -2f; // -1.0f - (0 + 1) * 1.0f
                        break;
                    case RIVER_LAYER_WATER_1:
                        bGroundBackLayer = false;
                        fLayerDepth = -3f; // -1.0f - (1 + 1) * 1.0f
                        break;
                    case RIVER_LAYER_WATER_2:
                        bGroundBackLayer = false;
                        fLayerDepth = -4f; // -1.0f - (2 + 1) * 1.0f
                        break;
                    case RIVER_LAYER_WATER_3:
                        bGroundBackLayer = false;
                        fLayerDepth = -9f; // -1.0f - (3 + 1) * 1.0f - 4.0f
                        break;
                    case RIVER_LAYER_GROUND_FRONT:
                        bGroundBackLayer = true;
                        fLayerDepth = -10f; // -1.0f - (4 + 1) * 1.0f - 4.0f
                        break;
                }


                // Loads the mesh group "layer30" to "layer35" from the collection named "room_"
                // plus the environment prefix and the two-digit room suffix.
                hItemHolderArray[i].m_hItemArray = GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection(("room_" + ENV_PREFIX_TABLE[nEnvType] + (nIndexOffset + 1).ToString("d2")), "layer3" + i, ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);

                // A layer with no mesh collection is skipped with empty flags, so the copy
                // loop further down adds nothing for it.
                if(hItemHolderArray[i].m_hItemArray == null)
                {
                    hItemHolderArray[i].m_hItemFlags = new int[0];
                    continue;
                }

                int nLayerItemCount = hItemHolderArray[i].m_hItemArray.Length;

                // This total still includes the low water mesh that is released further down.
                m_nLayerItemCount += nLayerItemCount;

                //Order everything from left to right
                for (int j = 0; j < nLayerItemCount - 1; j++)
                {
                    // An exchange sort on initial x, so the seam pass and water selection meet
                    // pieces strictly from left to right.
                    for (int k = j + 1; k < nLayerItemCount; k++)
                    {
                        if (hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.x > hItemHolderArray[i].m_hItemArray[k].vTransitionInitialPos.x)
                        {
                            SGGameUtils.SGGameObject hTemp = hItemHolderArray[i].m_hItemArray[j];
                            hItemHolderArray[i].m_hItemArray[j] = hItemHolderArray[i].m_hItemArray[k];
                            hItemHolderArray[i].m_hItemArray[k] = hTemp;
                        }
                    }
                }

                //Check whether perfedge is null or not and set available decal flags
                bool bPerfEdgeExist = false;

                // Perfedge pieces are only looked for in the two ground sub-layers.
                if (i == RIVER_LAYER_GROUND_BACK || i == RIVER_LAYER_GROUND_FRONT)
                {
                    for (int j = 0; j < nLayerItemCount; j++)
                    {
                        if (hItemHolderArray[i].m_hItemArray[j].hGameObject.name.Contains("perfedge"))
                        {
                            bPerfEdgeExist = true;
                            break;
                        }
                    }
                }

                hItemHolderArray[i].m_hItemFlags = new int[nLayerItemCount];

                for (int j = 0; j < nLayerItemCount; j++)
                {
                    // Each item starts with its sub-layer's depth and no flags.
                    float fDepth = fLayerDepth;

                    hItemHolderArray[i].m_hItemFlags[j] = 0;

                    // Decals win over the perfedge branch, so a decal is never switched to an
                    // opaque material; a back-ground decal sits at -1, just ahead of the ground at
                    // 0.
                    if (bDecalAvailable && hItemHolderArray[i].m_hItemArray[j].hGameObject.name.Contains("decal"))
                    {
                        if (i == RIVER_LAYER_GROUND_BACK)
                        {
                            fDepth = -1.0f;
                        }
                        else
                        {
                            fDepth = RIVER_LAYER_ITEM_OFFSET_Z;
                        }

                        hItemHolderArray[i].m_hItemFlags[j] |= 1;
                    }
                    else if (bPerfEdgeExist)
                    {
                        // When a sub-layer has a perfedge, its other non-decal pieces get an
                        // opaque material.
                        if (!hItemHolderArray[i].m_hItemArray[j].hGameObject.name.Contains("perfedge"))
                        {
                            SGLayer.GameLogic.SwitchToOpaqueMaterial(hItemHolderArray[i].m_hItemArray[j]);
                        }
                        else
                        {
                            // A perfedge is flagged and lowered by one seaming size; its initial
                            // position is updated too, so later resets keep the drop.
                            hItemHolderArray[i].m_hItemFlags[j] |= 512;

                            hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.y -= DeviceSpecific.MANUAL_SEAMING_SIZE;
                            hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos = hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition;
                        }
                    }

                    // Items hang under the holder so they move when the holder scrolls; depth is
                    // written to both the initial and the current position.
                    hItemHolderArray[i].m_hItemArray[j].hTransform.parent = m_hLayerHolder.hTransform;
                    hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.z = hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.z = fDepth;
                    hItemHolderArray[i].m_hItemArray[j].hTransform.localPosition = hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition;
                }

                if (bGroundBackLayer)
                {
                    // Counts the plain pieces shifted so far in this sub-layer, and so sets how
                    // far the next one moves.
                    int nLastTouchIndex = 0;

                    for (int j = 0; j < nLayerItemCount; j++)
                    {
                        // Only plain pieces that are not decals, not perfedges and not yet shifted
                        // act as anchors.
                        if ((hItemHolderArray[i].m_hItemFlags[j] & 1) != 0)
                        {
                            continue;
                        }
                        if ((hItemHolderArray[i].m_hItemFlags[j] & 512) != 0)
                        {
                            continue;
                        }
                        if ((hItemHolderArray[i].m_hItemFlags[j] & 32) != 0)
                        {
                            continue;
                        }

                        // Decals and perfedges whose x lies inside the anchor's bounds widened by
                        // one unit each side move by the same amount, so they stay on their piece;
                        // flag 32 makes each move only once, with the leftmost anchor that covers
                        // it.
                        for (int k = 0; k < nLayerItemCount; k++)
                        {
                            if ((hItemHolderArray[i].m_hItemFlags[k] & 1) == 0 && (hItemHolderArray[i].m_hItemFlags[k] & 512) == 0)
                            {
                                continue;
                            }
                            if ((hItemHolderArray[i].m_hItemFlags[k] & 32) != 0)
                            {
                                continue;
                            }

                            if (hItemHolderArray[i].m_hItemArray[k].hTransitionData.vPosition.x > hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x + hItemHolderArray[i].m_hItemArray[j].vMinBounds.x - 1.0f && hItemHolderArray[i].m_hItemArray[k].hTransitionData.vPosition.x < hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x + hItemHolderArray[i].m_hItemArray[j].vMaxBounds.x + 1.0f)
                            {
                                hItemHolderArray[i].m_hItemArray[k].vTransitionInitialPos.x -= (nLastTouchIndex * DeviceSpecific.MANUAL_SEAMING_SIZE);
                                hItemHolderArray[i].m_hItemArray[k].hTransitionData.vPosition.x = hItemHolderArray[i].m_hItemArray[k].vTransitionInitialPos.x;
                                hItemHolderArray[i].m_hItemArray[k].hTransform.localPosition = hItemHolderArray[i].m_hItemArray[k].hTransitionData.vPosition;

                                hItemHolderArray[i].m_hItemFlags[k] |= 32;
                            }
                        }

                        // With a seaming size of 2 and three plain pieces, the shifts are 0, -2
                        // and -4, so each piece overlaps its left neighbour by two more units than
                        // authored.
                        hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.x -= (nLastTouchIndex * DeviceSpecific.MANUAL_SEAMING_SIZE);
                        hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x = hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.x;
                        hItemHolderArray[i].m_hItemArray[j].hTransform.localPosition = hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition;

                        hItemHolderArray[i].m_hItemFlags[j] |= 32;

                        nLastTouchIndex++;
                    }

                }

                if (i == RIVER_LAYER_GROUND_BACK)
                {
                    //Set depth culling to ground back layer
                    for (int j = 0; j < nLayerItemCount; j++)
                    {
                        // Every back-ground item gets flag 4, which puts it in the darkening set
                        // of UpdateDuringFrontTransition.
                        hItemHolderArray[i].m_hItemFlags[j] |= 4;
                    }
                }

                //Bound calculation on ground front layer
                if (i == RIVER_LAYER_GROUND_FRONT)
                {
                    // Sentinels, so the first eligible item sets both edges; with no eligible item
                    // they stay at these values.
                    m_fLayerLeftBoundaryX = 999999.0f;
                    m_fLayerRightBoundaryX = -999999.0f;

                    for (int j = 0; j < nLayerItemCount; j++)
                    {
                        // Decals are left out; each edge uses position x plus the mesh's min or
                        // max bound x.
                        if (!bGroundBackLayer || (hItemHolderArray[i].m_hItemFlags[j] & 1) == 0)
                        {
                            m_fLayerLeftBoundaryX = Mathf.Min(m_fLayerLeftBoundaryX, (hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x + hItemHolderArray[i].m_hItemArray[j].vMinBounds.x));
                            m_fLayerRightBoundaryX = Mathf.Max(m_fLayerRightBoundaryX, (hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x + hItemHolderArray[i].m_hItemArray[j].vMaxBounds.x));
                        }
                    }

                    if (bGroundBackLayer)
                    {
                        // The right edge is pulled in by one seaming size.
                        m_fLayerRightBoundaryX -= DeviceSpecific.MANUAL_SEAMING_SIZE;
                    }
                }

                //Waters
                if (i >= RIVER_LAYER_WATER_0 && i <= RIVER_LAYER_WATER_3)
                {
                    if (i == RIVER_LAYER_WATER_0)
                    {
                        for (int j = 0; j < nLayerItemCount; j++)
                        {
                            // Matched by exact name; after Release the item is flagged 256 so
                            // water selection and the flatten loop skip it.
                            if (hItemHolderArray[i].m_hItemArray[j].hGameObject.name == "layer31_water_low")
                            {
                                //Destroy low-number water to manage identical vertex counts between water layers
                                hItemHolderArray[i].m_hItemArray[j].Release();
                                hItemHolderArray[i].m_hItemFlags[j] |= 256;
                            }
                        }
                    }

                    for (int j = 0; j < nLayerItemCount; j++)
                    {
                        // Picks the leftmost item that is neither a decal nor released as this
                        // sub-layer's water mesh.
                        if ((hItemHolderArray[i].m_hItemFlags[j] & 1) == 0 && (hItemHolderArray[i].m_hItemFlags[j] & 256) == 0)
                        {
                            m_hWaterArray[i - RIVER_LAYER_WATER_0] = hItemHolderArray[i].m_hItemArray[j];
                            break;
                        }
                    }
                }
            }


            //Validate identical water meshes
            bool bIdentical = true;

            for (int i = 0; i < RIVER_WATERLAYER_COUNT - 1; i++)
            {
                // Only neighbouring slots that are both non-null are compared, so with slot 1
                // null, slots 0 and 2 are never checked against each other.
                if (m_hWaterArray[i] != null && m_hWaterArray[i + 1] != null && m_hWaterArray[i].hMesh.vertexCount != m_hWaterArray[i + 1].hMesh.vertexCount)
                {
                    bIdentical = false;
                }
            }

            if (bIdentical)
            {
                // Reads water slot 0 directly, so water sub-layer 0 must have produced a mesh by
                // this point.
                int nVertexCount = m_hWaterArray[0].hMesh.vertexCount;
                m_hWaterMaterial = m_hWaterArray[0].hRenderer.sharedMaterial;

                //Assign deviated colors to water mesh in order to specify manipulating depth
                Color[] hColors = new Color[nVertexCount];

                for (int i = 0; i < RIVER_WATERLAYER_COUNT; i++)
                {
                    if (m_hWaterArray[i] == null)
                    {
                        continue;
                    }

                    // Red steps 0, 0.25, 0.5, 0.75 across the four waters and green alternates
                    // 0.75, 0.25, 0.75, 0.25; one colour array of the shared vertex count serves
                    // every mesh.
                    float fRChannel = i * 0.25f;
                    float fGChannel = (i % 2 == 1) ? 0.25f : 0.75f;

                    for (int j = 0; j < nVertexCount; j++)
                    {
                        hColors[j] = Color.white;
                        hColors[j].r = fRChannel;
                        hColors[j].g = fGChannel;
                    }

                    m_hWaterArray[i].hMesh.colors = hColors;
                }

                // For a scene width of 1136 the factor is about 1.183; widths of 960 or less give
                // 1, so the water is only ever widened.
                float fRelativeScale = Mathf.Max((SGLayer.DeviceSpecific.GAMESCENE_WIDTH / 960f), 1.0f);

				for(int i = 0 ; i < RIVER_WATERLAYER_COUNT ; i++) 
				{
                    if (m_hWaterArray[i] == null)
                    {
                        continue;
                    }

                    m_hWaterArray[i].hTransitionData.vScale.x *= fRelativeScale;

					// The widened scale goes to the transform and is stored as the initial scale.
					m_hWaterArray[i].hTransform.localScale = m_hWaterArray[i].vTransitionInitialScale = m_hWaterArray[i].hTransitionData.vScale;
				}

            }
            else
            {
                // On a mismatch the water gets no tint or scale, and m_hWaterMaterial is not
                // assigned here.
                Debug.LogError("Water meshes is not identical!");
            }


            // The flattened count matches the copy loop only when exactly one item carries flag
            // 256.
            m_nLayerItemCount--;  //except low water
            m_hLayerItemFlags = new int[m_nLayerItemCount];
            m_hLayerItemArray = new SGGameUtils.SGGameObject[m_nLayerItemCount];

            int nItemCounter = 0;

            for (int i = 0; i < RIVER_LAYER_COUNT; i++)
            {
                for (int j = 0, nLayerItemCount = hItemHolderArray[i].m_hItemFlags.Length; j < nLayerItemCount; j++)
                {
                    // Copying keeps sub-layer order from back to front and left-to-right order
                    // within each sub-layer.
                    if ((hItemHolderArray[i].m_hItemFlags[j] & 256) == 0)
                    {
                        m_hLayerItemFlags[nItemCounter] = hItemHolderArray[i].m_hItemFlags[j];
                        m_hLayerItemArray[nItemCounter] = hItemHolderArray[i].m_hItemArray[j];
                        nItemCounter++;
                    }
                }
            }
        }

        /// <summary>
        /// The base call moves the holder; setting each water mesh's local x to the negated holder
        /// x cancels that, e.g. holder x -300 gives water x 300, so the water stays put under the
        /// layer parent.
        /// </summary>
        public override void SetScrollOffsetX(float fScrollOffset)
        {
            base.SetScrollOffsetX(fScrollOffset);

            for (int i = 0; i < m_hWaterArray.Length; i++)
            {
                if (m_hWaterArray[i] == null)
                {
                    continue;
                }

                m_hWaterArray[i].hTransitionData.vPosition.x = -m_hLayerHolder.hTransitionData.vPosition.x;
                m_hWaterArray[i].hTransform.localPosition = m_hWaterArray[i].hTransitionData.vPosition;
            }
        }

        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            // A hidden layer skips the base update, the shader values and the water positions.
            if (m_bHidden)
            {
                return;
            }

            base.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);

            //Take water magazine dimension to calculate texture advance value
            float fWaterOffsetX = m_hLayerHolder.hTransitionData.vPosition.x / m_hWaterArray[0].hTransitionData.vScale.x;

            //Offset static coefficient (0.01f) to stop water texture abrupt transformation before critival value 1.0f
            //Count texture advance down to 0.0f in terms of scene calibration
            float fWaterTextureOffset = ((SGLayer.GameLogic.GetTotalGameTime() * 0.01f) - (fWaterOffsetX / 1024f));
            // Keeps only the fractional part; the int cast truncates toward zero, so 1.0 becomes 0
            // while -0.5 stays -0.5.
            fWaterTextureOffset -= (int)fWaterTextureOffset;

            //Set shader variables
            m_hWaterMaterial.SetFloat("_OffsetX", fWaterOffsetX);
            m_hWaterMaterial.SetFloat("_TextureOffset", fWaterTextureOffset);
            m_hWaterMaterial.SetFloat("_TotalTime", SGLayer.GameLogic.GetTotalGameTime());

            //Assign scroll position to water meshes
            for (int i = 0; i < m_hWaterArray.Length; i++)
            {
                if (m_hWaterArray[i] == null)
                {
                    continue;
                }

                // Water renderers are switched back on every frame, whatever the base update did
                // to them.
                m_hWaterArray[i].hRenderer.enabled = true;
                m_hWaterArray[i].hTransitionData.vPosition.x = -m_hLayerHolder.hTransitionData.vPosition.x;
                m_hWaterArray[i].hTransform.localPosition = m_hWaterArray[i].hTransitionData.vPosition;
            }
        }

        /// <summary>
        /// The empty override keeps the base back-transition behaviour from running for this layer.
        /// </summary>
        public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
        {

        }

        /// <summary>
        /// Repeats Update's water work, then zooms and drops the layer and darkens the back-ground
        /// items as the transition advances.
        /// </summary>
        public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
        {
            if (m_bHidden)
            {
                return;
            }

            //Take water magazine dimension to calculate texture advance value
            float fWaterOffsetX = m_hLayerHolder.hTransitionData.vPosition.x / m_hWaterArray[0].hTransitionData.vScale.x;
            //Offset static coefficient (0.01f) to stop water texture abrupt transformation before critival value 1.0f
            //Count texture advance down to 0.0f in terms of scene calibration
            float fWaterTextureOffset = ((SGLayer.GameLogic.GetTotalGameTime() * 0.01f) - (fWaterOffsetX / 1024f));
            fWaterTextureOffset -= (int)fWaterTextureOffset;

            //Set shader variables
            m_hWaterMaterial.SetFloat("_OffsetX", fWaterOffsetX);
            m_hWaterMaterial.SetFloat("_TextureOffset", fWaterTextureOffset);
            m_hWaterMaterial.SetFloat("_TotalTime", SGLayer.GameLogic.GetTotalGameTime());

            //Assign scroll position to water meshes
            for (int i = 0; i < m_hWaterArray.Length; i++)
            {
                if (m_hWaterArray[i] == null)
                {
                    continue;
                }

                m_hWaterArray[i].hRenderer.enabled = true;
                m_hWaterArray[i].hTransitionData.vPosition.x = -m_hLayerHolder.hTransitionData.vPosition.x;
                m_hWaterArray[i].hTransform.localPosition = m_hWaterArray[i].hTransitionData.vPosition;
            }

            // At a transition value of 0.5 the layer sits 180 units down at scale 1.5; at 1 it is
            // 360 down at scale 2.
            m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * -360f;
            m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
            m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1.0f + fTransitionValue;
            m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

            ApplyTransitionCulling(hPath);

            //Fade-out process for bottom items
            float fFontDarkness = 1.0f - fTransitionValue;
            // Maps the transition value from 0 to 1 onto darkness from 1 down to 0.5.
            fFontDarkness = 0.5f + fFontDarkness * 0.5f;

            // Flag 8 keeps an item in the darkening set even after its renderer is later disabled.
            for(int i = 0 ; i < m_nLayerItemCount ; i++) 
			{
				//RIVER water is first seen magazine that cannot be culled, and should check its bound
				if((m_hLayerItemArray[i].hRenderer.enabled && ((m_hLayerItemFlags[i] & 4) != 0)) || (m_hLayerItemFlags[i] & 8) != 0)
				{
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLayerItemArray[i], fFontDarkness);
					m_hLayerItemFlags[i] |= 8;
				}
			}
        }
    }
    /// <summary>
    /// Built the same way as the river room, except that slot 1 holds a gate layer.
    /// </summary>
    public class SGGateRoom : SGRoom
    {
        public SGGateRoom()
        {

        }

        public SGGateRoom(int nEnvType, int nBgndType, int nRoomIndex)
        {
            if (GameLogic == null)
            {
                GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
            }
            if (GameUtils == null)
            {
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }

            GameObject hGameWorld = GameObject.Find("gameworld");

            m_nEnvType = nEnvType;
            m_nBgndType = nBgndType;
            m_nRoomIndex = nRoomIndex;

            m_nLayerCount = 4;
            m_nBoundaryLayerIndex = 1;
            m_nForegroundLayerIndex = m_nLayerCount - 1;

            int nIndexOffset = m_nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[m_nEnvType];

            m_hRoomParent = GameUtils.GameObjectHandler.CreateSGGameObject(ENV_PREFIX_TABLE[m_nEnvType] + (nIndexOffset + 1).ToString("d2"));
            m_hRoomParent.hTransform.parent = hGameWorld.transform;

            m_hLayerArray = new SGLayer[m_nLayerCount];
            m_hLayerArray[0] = new SGLayer(m_nEnvType, m_nRoomIndex, 2, m_hRoomParent);
            m_hLayerArray[1] = new SGGateLayer(m_nEnvType, m_nRoomIndex, 3, m_hRoomParent);
            m_hLayerArray[2] = new SGLayer(m_nEnvType, m_nRoomIndex, 4, m_hRoomParent);
            m_hLayerArray[3] = new SGLayer(m_nEnvType, m_nRoomIndex, 5, m_hRoomParent);

            Hide();
        }

        /// <summary>
        /// The cast relies on the four-argument constructor having put an SGGateLayer in slot 1;
        /// the parameterless constructor does not set up the layer array here.
        /// </summary>
        public SGGameUtils.SGGameObject GetGateKeyHoleInstance()
        {
            return ((SGGateLayer)m_hLayerArray[1]).GetGateKeyHoleInstance();
        }

    }

    public partial class SGGateLayer : SGLayer
	{
		/// <summary>
		/// Sub-layer indices for the gate layer: ground, wall, and their count.
		/// </summary>
		private const int GATE_LAYER_GROUND = 0;
		private const int GATE_LAYER_WALL = 1;
		private const int GATE_LAYER_COUNT = 2;

		private ITEMHOLDER[]			m_hItemHolderArray;
        private SGGameUtils.SGGameObject m_hGateKeyHole;

		public SGGateLayer()
		{

		}
	}
};
