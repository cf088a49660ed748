/*
 * Builds and animates the gate layer of a room. The constructor looks up the shared scene
 * components and creates a parent and holder object. It places a key-hole plane, then loads two
 * mesh collections for the room's variation. Each collection is sorted by x, given flags and
 * depths, shifted for seaming, and measured for horizontal boundaries (first collection only);
 * both are then flattened into the single item and flag arrays that the update code walks. Show
 * and Hide toggle the key-hole along with the base layer. UpdateDuringFrontTransition derives the
 * layer's offset, scale, vertex color and item x offsets from one transition value on each call.
 */
using UnityEngine;



public partial class SGGameLogic : MonoBehaviour
{
	#region SGGateLayer class definition
	public partial class SGGateLayer : SGGameLogic.SGLayer
	{
		/// <summary>
		/// Storage for one mesh collection: m_hItemArray holds its objects and m_hItemFlags a
		/// parallel bit set per object, so both arrays share index and length.
		/// </summary>
		private struct ITEMHOLDER
		{
			public int[] m_hItemFlags;
			public SGGameUtils.SGGameObject[] m_hItemArray;
		}


		/// <summary>
		/// nLayerIndex names the parent object, e.g. 3 gives "layer3". hParent must already exist,
		/// because the new layer parent is attached to its transform.
		/// </summary>
		public SGGateLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
		{
			// These handles are static on SGLayer and shared by every layer, so only the first
			// layer constructed performs the Find and GetComponent lookups.
			if(SGGameLogic.SGLayer.GameUtils == null) SGGameLogic.SGLayer.GameUtils = (SGGameUtils) GameObject.Find("core").GetComponent("SGGameUtils");
			if(SGGameLogic.SGLayer.GameLogic == null) SGGameLogic.SGLayer.GameLogic = (SGGameLogic) GameObject.Find("core").GetComponent("SGGameLogic");
			if(SGGameLogic.SGLayer.DeviceSpecific == null) SGGameLogic.SGLayer.DeviceSpecific = (SGDeviceSpecific) GameObject.Find("device").GetComponent("SGDeviceSpecific");


			// Store class members
			m_nLayerIndex = nLayerIndex;
			// The hierarchy is hParent, then the layer parent, then the holder; the transition
			// code moves and scales the parent while the items and the key-hole sit under the
			// holder.
			m_hLayerParent = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("layer" + m_nLayerIndex.ToString());
			m_hLayerParent.hTransform.parent = hParent.hTransform;
			m_hLayerHolder = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("holder");
			m_hLayerHolder.hTransform.parent = m_hLayerParent.hTransform;

			// ---> Create GateKeyHole
			m_hGateKeyHole = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource("pfPlane");
			m_hGateKeyHole.hTransform.parent = m_hLayerHolder.hTransform;
			m_hGateKeyHole.hGameObject.name = "gatekeyhole";
			m_hGateKeyHole.hRenderer.material = SGGameLogic.SGLayer.GameLogic.GetSceneMaterial(3);
			// The chained assignment stores the same value as the initial scale and as the current
			// transition scale, so both start equal.
			m_hGateKeyHole.vTransitionInitialScale = m_hGateKeyHole.hTransitionData.vScale = new Vector3(32.0f, 64.0f, 1.0f);
			m_hGateKeyHole.vTransitionInitialPos = m_hGateKeyHole.hTransitionData.vPosition = new Vector3(-2.0f, -54.0f, -3.0f);
			m_hGateKeyHole.hTransform.localScale = m_hGateKeyHole.hTransitionData.vScale;
			m_hGateKeyHole.hTransform.localPosition = m_hGateKeyHole.hTransitionData.vPosition;
			// The UV values are written as pixel counts divided by 1024.
			SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetPolygonUV(m_hGateKeyHole.hMesh, 32.0f/1024.0f, 64.0f/1024.0f, 432.0f/1024.0f, 192.0f/1024.0f);

			// ---> Layer renderables setup
			bool bTopEdgeSetup = true;
			// Both switches, and bFrontFaceTopEdgeBackSet below, are fixed to true, so every
			// decal, edge and seaming branch in this constructor runs.
			bool bManualSeamingSetup = true;


			// Applying layer transition Z
			m_hLayerParent.vTransitionInitialPos.z = m_hLayerParent.hTransitionData.vPosition.z = -20.0f;
			// Only z is set here; UpdateDuringFrontTransition later overwrites the y and scale of
			// the same transition data, leaving this z in place.
			m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;


			// Picks the collection by variation: nRoomIndex 5 with an offset of 3 gives variation
			// 2, so the name ends in "03", and sub-collections "layer30" and "layer31" are loaded
			// for i = 0 and 1.
			int nTargetVariation = nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			m_hItemHolderArray = new SGGateLayer.ITEMHOLDER[2];
			for(int i=0; i<2; i++)
			{
				// Each sub-collection gets its own depth: i = 0 sits at z 0 and i = 1 at z -2;
				// decals go one unit further, to -1 and -3.
				float fZ = ((float) i) * (-2.0f);

				#region Create current variation of each layer renderable meshes
				// Create and get current environment architectures
				m_hItemHolderArray[i] = new SGGateLayer.ITEMHOLDER();
				// A null result skips all setup for this sub-collection and leaves its flags array
				// null too.
				m_hItemHolderArray[i].m_hItemArray = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_" + ENV_PREFIX_TABLE[nEnvType] + (nTargetVariation+1).ToString("d2"), "layer3" + i, ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX);


				// Apply initial setup specification on each layer renderable meshes
				if(m_hItemHolderArray[i].m_hItemArray != null)
				{
					int nItemCount = m_hItemHolderArray[i].m_hItemArray.Length;
					// Running total over both sub-collections; it sizes the flattened arrays built
					// after the loop.
					m_nLayerItemCount += nItemCount;

					// Sort items
					{
						// Exchange sort by initial x, ascending, so x values 40, -10, 5 become
						// -10, 5, 40. The seaming pass depends on this left-to-right order,
						// because its shift grows with each base item it visits.
						for(int j=0; j<(nItemCount-1); j++)
						{
							for(int k=(j+1); k<nItemCount; k++)
							{
								if(m_hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.x > m_hItemHolderArray[i].m_hItemArray[k].vTransitionInitialPos.x)
								{
									SGGameUtils.SGGameObject hTempObj = m_hItemHolderArray[i].m_hItemArray[j];
									m_hItemHolderArray[i].m_hItemArray[j] = m_hItemHolderArray[i].m_hItemArray[k];
									m_hItemHolderArray[i].m_hItemArray[k] = hTempObj;
								}
							}
						}
					}

					bool bFrontFaceTopEdgeBackSet = true;

					// Flag bits: 1 marks a decal, 512 an edge piece, 32 an item already shifted by
					// seaming, 4 is later set on every item, and 8 marks an item whose vertex
					// color the transition has driven.
					m_hItemHolderArray[i].m_hItemFlags = new int[nItemCount];
					for(int j=0; j<nItemCount; j++)
					{
						float fRealZ = fZ;
						m_hItemHolderArray[i].m_hItemFlags[j] = 0;

						// Apply decals layer front
						if(bTopEdgeSetup && m_hItemHolderArray[i].m_hItemArray[j].hGameObject.name.Contains("decal"))
						{
							// Decals sit one unit nearer in z than the rest of their
							// sub-collection.
							fRealZ -= 1.0f;
							m_hItemHolderArray[i].m_hItemFlags[j] |= 1;
						}
						else if(bFrontFaceTopEdgeBackSet)
						{
							// Items that are neither decals nor edges get the opaque material;
							// edge pieces keep their own.
							if(!m_hItemHolderArray[i].m_hItemArray[j].hGameObject.name.Contains("perfedge"))
							{
								SGGameLogic.SGLayer.GameLogic.SwitchToOpaqueMaterial(m_hItemHolderArray[i].m_hItemArray[j]);
							}
							else
							{
								// Edge pieces move vertically by MANUAL_SEAMING_SIZE: pieces whose
								// name contains "down" move up, the others move down.
								m_hItemHolderArray[i].m_hItemFlags[j] |= 512;

								// Setup lower edge
								if(m_hItemHolderArray[i].m_hItemArray[j].hGameObject.name.Contains("down"))
									m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.y += SGGameLogic.SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE;
								else
									m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.y -= SGGameLogic.SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE;

								// The shifted y is copied into the initial position, so
								// transitions restore the seamed value rather than the mesh's own.
								m_hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos = m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition;
							}
						}

						// Apply initial top-left position and Z-axis
						m_hItemHolderArray[i].m_hItemArray[j].hTransform.parent = m_hLayerHolder.hTransform;
						// This z replaces the collection's own z for every item.
						m_hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.z = m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.z = fRealZ;
						m_hItemHolderArray[i].m_hItemArray[j].hTransform.localPosition = m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition;
					}

					// Apply manual seaming of architecture parts if required (only of type SAME on both SIDE)
					if(bManualSeamingSetup)
					{
						// Only items with neither flag 1 nor 512 count as base items. The k-th
						// base item in x order (0-based) moves left by k * MANUAL_SEAMING_SIZE, so
						// with a size of 2 the third base item moves 4 units.
						int nLoopMoveCount = 0;
						for(int j=0; j<nItemCount; j++)
						{
							// Skip transparent layer items
							if((m_hItemHolderArray[i].m_hItemFlags[j] & 1) != 0)
								continue;
							if((m_hItemHolderArray[i].m_hItemFlags[j] & 512) != 0)
								continue;
							if((m_hItemHolderArray[i].m_hItemFlags[j] & 32) != 0)
								continue;


							// Any decal or edge item inside the base item's bounds, widened by one
							// unit each side, moves by the same amount and gets flag 32, so a
							// later base item cannot move it again.
							for(int l=0; l<nItemCount; l++)
							{
								// Skip "seaming mover" and "transparent layer items" and "already moved items"
								if((m_hItemHolderArray[i].m_hItemFlags[l] & (1|512)) == 0)
									continue;
								if((m_hItemHolderArray[i].m_hItemFlags[l] & 32) != 0)
									continue;


								// For a base item at x 100 with bounds -50..50, this matches items
								// with x strictly between 49 and 151.
								if(m_hItemHolderArray[i].m_hItemArray[l].hTransitionData.vPosition.x > (m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x + m_hItemHolderArray[i].m_hItemArray[j].vMinBounds.x - 1.0f)
								&&  m_hItemHolderArray[i].m_hItemArray[l].hTransitionData.vPosition.x < (m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x + m_hItemHolderArray[i].m_hItemArray[j].vMaxBounds.x + 1.0f))
								{
									m_hItemHolderArray[i].m_hItemArray[l].vTransitionInitialPos.x -= (((float) nLoopMoveCount) * SGGameLogic.SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE);
									m_hItemHolderArray[i].m_hItemArray[l].hTransitionData.vPosition.x = m_hItemHolderArray[i].m_hItemArray[l].vTransitionInitialPos.x;
									m_hItemHolderArray[i].m_hItemArray[l].hTransform.localPosition = m_hItemHolderArray[i].m_hItemArray[l].hTransitionData.vPosition;

									m_hItemHolderArray[i].m_hItemFlags[l] |= 32;
								}
							}

							// The base item moves last, so its attached items were matched against
							// its unshifted position.
							m_hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.x -= (((float) nLoopMoveCount) * SGGameLogic.SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE);
							m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x = m_hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.x;
							m_hItemHolderArray[i].m_hItemArray[j].hTransform.localPosition = m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition;
							m_hItemHolderArray[i].m_hItemFlags[j] |= 32;
							nLoopMoveCount++;
						}
					}


					// Set item condition to be culled
					for(int j=0; j<nItemCount; j++)
						m_hItemHolderArray[i].m_hItemFlags[j] |= 4;


					// Set boundaries info for "base layer"
					if(i == 0)
					{
						// The sentinels let the first counted item set both values; if no item is
						// counted, they stay at 999999 and -999999.
						m_fLayerLeftBoundaryX = 999999.0f;
						m_fLayerRightBoundaryX = -999999.0f;

						// Boundaries come only from sub-collection 0 and use the post-seaming
						// positions, so they include the left shifts applied above.
						for(int j=0; j<nItemCount; j++)
						{
							// Skip top layer decals if ehancing setup has been set
							if(bManualSeamingSetup && (m_hItemHolderArray[i].m_hItemFlags[j] & 1) != 0)
								continue;


							m_fLayerLeftBoundaryX = Mathf.Min(m_fLayerLeftBoundaryX, (m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x + m_hItemHolderArray[i].m_hItemArray[j].vMinBounds.x));
							m_fLayerRightBoundaryX = Mathf.Max(m_fLayerRightBoundaryX, (m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.x + m_hItemHolderArray[i].m_hItemArray[j].vMaxBounds.x));
						}

						// Items spanning -500 to 700 with a seaming size of 2 give boundaries of
						// -500 and 698.
						if(bManualSeamingSetup)
							m_fLayerRightBoundaryX -= SGGameLogic.SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE;
					}
				}
				#endregion
			}


			// Flatten hItemHolderArray into "layer" item holder
			m_hLayerItemFlags = new int[m_nLayerItemCount];
			// Sub-collection 0's items come first, then those of 1, each in sorted x order, with
			// their flags copied alongside; the update code indexes only these flattened arrays.
			m_hLayerItemArray = new SGGameUtils.SGGameObject[m_nLayerItemCount];
			int nCopyCount = 0;
			for(int i=0; i<2; i++)
			{
				// A sub-layer whose mesh collection returned nothing contributes no items.
				int nItemCount = (m_hItemHolderArray[i].m_hItemArray != null) ? m_hItemHolderArray[i].m_hItemArray.Length : 0;
				for(int j=0; j<nItemCount; j++)
				{
					m_hLayerItemFlags[nCopyCount] = m_hItemHolderArray[i].m_hItemFlags[j];
					m_hLayerItemArray[nCopyCount] = m_hItemHolderArray[i].m_hItemArray[j];
					nCopyCount++;
				}
			}
		}

		/// <summary>
		/// Returns the key-hole plane made by the constructor.
		/// </summary>
		public SGGameUtils.SGGameObject GetGateKeyHoleInstance()
		{
			return m_hGateKeyHole;
		}

		 /// <summary>
		 /// After the base layer shows, the key-hole is switched on only while EpisodeHandler
		 /// reports the gate not open; otherwise its renderer is left as it was.
		 /// </summary>
		 public override void Show()
		 {
			base.Show();

			// Check if gatekey is still there and turn on render if available
			if(!SGGameLogic.SGLayer.GameLogic.EpisodeHandler.IsGateOpen())
				m_hGateKeyHole.hRenderer.enabled = true;
		 }

		 /// <summary>
		 /// The key-hole is hidden with the layer whatever the gate state.
		 /// </summary>
		 public override void Hide()
		 {
			base.Hide();
			m_hGateKeyHole.hRenderer.enabled = false;
		 }

		/// <summary>
		/// Each call rebuilds the offset, scale and item x from the initial values and
		/// fTransitionValue alone, so nothing accumulates across calls except flag 8.
		/// </summary>
		public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
		{
			// Avoid updating layer if layer has been hidden
			if(m_bHidden == true)
				return;


			// Transition off top-left position to offset pitch position
			float fLayerYOffsetPitchValue = Mathf.Clamp01(fTransitionValue/0.55f) * 16.0f;
			// Y ramps to 16 over the first 0.55 of the value, plus -216 times the interpolator of
			// (t-0.55)/0.45, whose argument runs from 0 to 1 over the last 0.45; at t = 1 the ramp
			// is 16 and the argument is 1.
			fLayerYOffsetPitchValue += SGGameLogic.SGLayer.GameUtils.GetSmoothInterpolator((fTransitionValue-0.55f)/0.45f) * (-216.0f);
			m_hLayerParent.hTransitionData.vPosition.y = fLayerYOffsetPitchValue;
			m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

			// Transition off scaling
			float fScale = 1.0f + fTransitionValue;
			// Scale grows linearly from 1 at t = 0 to 2 at t = 1; z scale is untouched.
			m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = fScale;
			m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;


			// Transition off position offsetting
			float fRealTrans = SGGameLogic.SGLayer.GameUtils.GetSmoothInterpolator(fTransitionValue-0.7f) * 1280.0f;
			// The sign of the path distance at each item's initial x picks the direction, and the
			// push is 1280 times the interpolator of t - 0.7. Starting from vTransitionInitialPos
			// keeps pushes from compounding.
			for(int i=0; i<m_nLayerItemCount; i++)
			{
				m_hLayerItemArray[i].hTransitionData.vPosition.x = m_hLayerItemArray[i].vTransitionInitialPos.x;
				m_hLayerItemArray[i].hTransitionData.vPosition.x += (Mathf.Sign(hPath.GetDistance(m_hLayerItemArray[i].vTransitionInitialPos.x)) * fRealTrans);
			}
			// Runs after every item's x is recomputed and before the renderer checks below.
			ApplyTransitionCulling(hPath);


			// Update render colors
			float fLayerRenderablesTransitionColorScalerGraveyard = 1.0f - fTransitionValue;
			// Falls from 1.0 at t = 0 to 0.5 at t = 1; for example, t = 0.4 gives 0.5 + 0.6 * 0.5
			// = 0.8.
			fLayerRenderablesTransitionColorScalerGraveyard = 0.5f + (fLayerRenderablesTransitionColorScalerGraveyard * 0.5f);
			for(int i=0; i<m_nLayerItemCount; i++)
			{
				// An item qualifies when it is rendered and has flag 4, or whenever it has flag 8,
				// so once colored it keeps being updated even after its renderer turns off.
				if(m_hLayerItemArray[i].hRenderer.enabled && ((m_hLayerItemFlags[i] & 4) != 0) || ((m_hLayerItemFlags[i] & 8) != 0))
				{
					SGGameLogic.SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLayerItemArray[i], fLayerRenderablesTransitionColorScalerGraveyard);

					m_hLayerItemFlags[i] |= 8;
				}
			}


			// Manual transform setup application
			for(int i=0; i<m_nLayerItemCount; i++)
			{
				// Only rendered items get transforms; hidden ones keep their last transform while
				// their transition data still changes.
				if(m_hLayerItemArray[i].hRenderer.enabled)
				{
					m_hLayerItemArray[i].hTransform.localPosition = m_hLayerItemArray[i].hTransitionData.vPosition;
				}
			}


			// Rotation is applied after this call's positions are written.
			ApplyItemContinuousRotation();
		}
	}
	#endregion
}
