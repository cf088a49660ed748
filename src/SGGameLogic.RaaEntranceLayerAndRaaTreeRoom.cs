/*
 * Builds layered room backgrounds from named mesh collections and animates them during scrolling
 * and room transitions. SGRaaEntranceLayer loads up to four holder groups of items, sorts each
 * group by x, assigns each group its own depth and initial hidden flag, and flattens them into one
 * item array and one flag array. SGRaaTreeRoom creates four SGRaaTreeLayer objects for layer
 * indices 2 to 5 under one room parent and hides them. Each SGRaaTreeLayer scrolls its items with
 * a per-layer parallax factor, wraps them between fixed boundaries and culls them against the
 * screen width. Front and back transitions each move, scale or fade the layer, cull it, and only
 * then write transforms for visible items.
 */
using UnityEngine;


public partial class SGGameLogic : MonoBehaviour
{
///////////////////////////////////////////////////////////////////////////////////////////////////
	
public partial class SGRaaEntranceLayer : SGLayer
{
	// Constructor ////////////////////////////////////////////////////////////////////////////////
	
	public SGRaaEntranceLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
	{
		// initialize game object references /////////////////////////////////////////////////////
		
		if (SGLayer.GameUtils == null)
		{
			// The component references are static and shared by every layer; they are looked up
			// once, on the first construction, and need GameObjects named "core" and "device" to
			// exist in the scene.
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
		
		// setup member values ///////////////////////////////////////////////////////////////////
		
		m_nLayerIndex = nLayerIndex;
		
		// Builds a two-level hierarchy: "layer<n>" under the given parent, then "holder" under
		// that; every item is later parented to the holder, so moving or scaling the layer parent
		// moves the whole layer.
		m_hLayerParent = SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("layer"+m_nLayerIndex);
		m_hLayerParent.hTransform.parent = hParent.hTransform;
		m_hLayerHolder = SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject("holder");
		m_hLayerHolder.hTransform.parent = m_hLayerParent.hTransform;
		
		bool bHasBlankItems = false;
		bool bSeamItems = false;
		
		// store initial transition data /////////////////////////////////////////////////////////
		
		m_hLayerParent.vTransitionInitialPos.z = m_hLayerParent.hTransitionData.vPosition.z = -20.0f;
		// The layer parent sits at z = -20, and its transition data and initial position are kept
		// in step so later transitions start from the same depth.
		m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
		
		// create holder objects /////////////////////////////////////////////////////////////////
		
		int nRoomPrefixMapIndex = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
		
		// Four holder groups are loaded from meshes named "layer30" to "layer33"; the group index
		// also sets the item depth.
		m_hItemHolderArray = new ITEMHOLDER[4];
		for (int nHolderIndex = 0; nHolderIndex < 4; nHolderIndex++)
		{
			// Depth falls by one unit per holder: holder 0 at z = 0, holder 3 at z = -3.
			float fHolderItemDepth = ((float)nHolderIndex) * -1.0f;
			
			m_hItemHolderArray[nHolderIndex] = new ITEMHOLDER();
			// The collection name is "room_" plus the environment prefix plus a two-digit room
			// number; a room index equal to its environment's table offset gives "01".
			m_hItemHolderArray[nHolderIndex].m_hItemArray = SGLayer.GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_"+SGGameLogic.ENV_PREFIX_TABLE[nEnvType]+(nRoomPrefixMapIndex + 1).ToString("d2"), "layer3"+ nHolderIndex, ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX);
			
			// A holder whose collection returns null adds no items and leaves both its arrays
			// null; the flattening loop below skips it in the same way.
			if (m_hItemHolderArray[nHolderIndex].m_hItemArray != null)
			{
				int nItemCount = m_hItemHolderArray[nHolderIndex].m_hItemArray.Length;
				m_nLayerItemCount += nItemCount;
				
				// store initial transition data /////////////////////////////////////////////////
				
				// sort list by transition initial X
				for (int nIndexA = 0; nIndexA < nItemCount - 1; nIndexA++)
				{
					for (int nIndexB = nIndexA + 1; nIndexB < nItemCount; nIndexB++)
					{
						// Exchange sort on the initial x position, ascending; it runs before the
						// flags array is allocated, so flag slot i always belongs to sorted item
						// i.
						if (m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].vTransitionInitialPos.x > m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB].vTransitionInitialPos.x)
						{
							SGGameUtils.SGGameObject hSwap = m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA];
							m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA] = m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB];
							m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB] = hSwap;
						}
					}
				}
				
				m_hItemHolderArray[nHolderIndex].m_hItemFlags = new int[nItemCount];
				
				for (int nItemIndex = 0; nItemIndex < nItemCount; nItemIndex++)
				{
					float fItemDepth = fHolderItemDepth;
					
					m_hItemHolderArray[nHolderIndex].m_hItemFlags[nItemIndex] = 0;
					
					if (bHasBlankItems && m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].hGameObject.name.Contains("decal"))
					{
						fItemDepth -= 1.0f;
						m_hItemHolderArray[nHolderIndex].m_hItemFlags[nItemIndex] |= 0x00000001;
					}
					
					// Items are reparented to the shared holder object no matter which holder
					// group they came from.
					m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].hTransform.parent = m_hLayerHolder.hTransform;
					
					// Only z is overwritten here; the x and y taken from the mesh collection are
					// kept.
					m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].vTransitionInitialPos.z = m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].hTransitionData.vPosition.z = fItemDepth;
					m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].hTransform.localPosition = m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].hTransitionData.vPosition;
				}
				
				// apply seaming //////////////////////////////////////////////////////////////
				
				if (bSeamItems)
				{
					int nSeamOffsetCount = 0;
					
					for (int nIndexA = 0; nIndexA < nItemCount; nIndexA++)
					{
						if ((m_hItemHolderArray[nHolderIndex].m_hItemFlags[nIndexA] & 0x00000001) != 0) continue; // this is a blank item, ignore it...
						if ((m_hItemHolderArray[nHolderIndex].m_hItemFlags[nIndexA] & 0x00000200) != 0) continue; // this has light mapping, ignore it...
						if ((m_hItemHolderArray[nHolderIndex].m_hItemFlags[nIndexA] & 0x00000020) != 0) continue; // this has already got seaming applied, ignore it...
						
						for (int nIndexB = 0; nIndexB < nItemCount; nIndexB++)
						{
							if (((m_hItemHolderArray[nHolderIndex].m_hItemFlags[nIndexB] & 0x00000001) == 0) && ((m_hItemHolderArray[nHolderIndex].m_hItemFlags[nIndexB] & 0x00000200) == 0)) continue; // this isn't a blank item, ignore it...
							if ((m_hItemHolderArray[nHolderIndex].m_hItemFlags[nIndexB] & 0x00000020) != 0) continue; // this has already got seaming applied, ignore it...
							
							if ((m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB].hTransitionData.vPosition.x > m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].hTransitionData.vPosition.x + m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].vMinBounds.x - (1.0f/1f))
							 && (m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB].hTransitionData.vPosition.x < m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].hTransitionData.vPosition.x + m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].vMaxBounds.x + (1.0f/1f)))
							{
								m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB].vTransitionInitialPos.x -= ((float)nSeamOffsetCount) * SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE;
								m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB].hTransitionData.vPosition.x = m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB].vTransitionInitialPos.x;
								m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB].hTransform.localPosition = m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexB].hTransitionData.vPosition;
								
								m_hItemHolderArray[nHolderIndex].m_hItemFlags[nIndexB] |= 0x00000020; // set has got seaming applied flag...
							}
						}
						
						m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].vTransitionInitialPos.x -= ((float)nSeamOffsetCount) * SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE;
						m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].hTransitionData.vPosition.x = m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].vTransitionInitialPos.x;
						m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].hTransform.localPosition = m_hItemHolderArray[nHolderIndex].m_hItemArray[nIndexA].hTransitionData.vPosition;
						
						m_hItemHolderArray[nHolderIndex].m_hItemFlags[nIndexA] |= 0x00000020; // set has got seaming applied flag...
						
						nSeamOffsetCount++;
					}
				}
				
				for (int nItemIndex = 0; nItemIndex < nItemCount; nItemIndex++)
				{
					// frames initially start out hidden...
					if ((nHolderIndex != 0)
					 || (!m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].hGameObject.name.Contains("ground")))
					{
						// Flag 0x4 marks an item as hidden at the start. Every item gets it except
						// a holder-0 item whose name contains "ground", so only those ground
						// pieces stay visible once the later part of a back transition re-enables
						// renderers.
						m_hItemHolderArray[nHolderIndex].m_hItemFlags[nItemIndex] |= 0x00000004;
					}
				}
				
				// store keyframe boundaries for transparency regions
				if (nHolderIndex == 0)
				{
					// The sentinels are replaced by the first real item's edges. If holder 0 has
					// no items they stay at ±999999; if its array is null, this code does not set
					// the boundaries at all.
					m_fLayerLeftBoundaryX = +999999.0f;
					m_fLayerRightBoundaryX = -999999.0f;
					
					for (int nItemIndex = 0; nItemIndex < nItemCount; nItemIndex++)
					{
						// since transparency boundaries may change during scroll...
						if ((!bSeamItems)
						 || ((m_hItemHolderArray[nHolderIndex].m_hItemFlags[nItemIndex] & 0x00000001) == 0))
						{
							// The boundaries are the outermost left and right edges, position plus
							// mesh bounds, over holder-0 items. An item is left out only when
							// seaming is on and it carries the blank flag 0x1.
							m_fLayerLeftBoundaryX  = Mathf.Min(m_fLayerLeftBoundaryX,  (m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].hTransitionData.vPosition.x + m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].vMinBounds.x));
							m_fLayerRightBoundaryX = Mathf.Max(m_fLayerRightBoundaryX, (m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].hTransitionData.vPosition.x + m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex].vMaxBounds.x));
						}
					}
					
					if (bSeamItems)
					{
						m_fLayerRightBoundaryX -= SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE;
					}
				}
			}
		}
		
		// The size comes from the count summed over non-null holders above, so the flat arrays
		// hold every loaded item. They are ordered holder 0 to 3, each group in its sorted x
		// order.
		m_hLayerItemFlags = new int[m_nLayerItemCount];
		m_hLayerItemArray = new SGGameUtils.SGGameObject[m_nLayerItemCount];
		
		int nLayerItemIndex = 0;
		
		for (int nHolderIndex = 0; nHolderIndex < 4; nHolderIndex++)
		{
			if (m_hItemHolderArray[nHolderIndex].m_hItemArray == null) continue;
			
			int nItemCount = m_hItemHolderArray[nHolderIndex].m_hItemArray.Length;
			for (int nItemIndex = 0; nItemIndex < nItemCount; nItemIndex++)
			{
				// The flags are copied by value, so any flag changes after this point live only in
				// m_hLayerItemFlags.
				m_hLayerItemFlags[nLayerItemIndex] = m_hItemHolderArray[nHolderIndex].m_hItemFlags[nItemIndex];
				m_hLayerItemArray[nLayerItemIndex] = m_hItemHolderArray[nHolderIndex].m_hItemArray[nItemIndex];
				nLayerItemIndex++;
			}
		}
	}
	
	
	// Virtual functions //////////////////////////////////////////////////////////////////////////

	public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
	{
		// A hidden layer skips the transition entirely and keeps whatever scale and colours it
		// last had.
		if (m_bHidden) return;
		
		// Only the first half of the back transition animates. The value is remapped so t = 0
		// gives 1 and t = 0.5 gives 0 before it is smoothed, and the scale runs from 1.0 at v = 1
		// down to 0.96 at v = 0.
		if (fTransitionValue <= 0.5f)
		{
			// handle transition value...
			fTransitionValue = SGLayer.GameUtils.GetSmoothInterpolator((((fTransitionValue - 0.5f) / 0.5f)) * -1.0f);
			
			// transform layer holder...
			m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 0.96f + (fTransitionValue * (1.0f-0.96f)); // NOTE : the use of -1 kicks-off a reverse smooth interpolation...
			m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;
			
			// apply post transition culling...
			ApplyTransitionCulling(hPath);
			
			// The colour reaches full value early: with v = 0.05 it is 0.5, and any v of 0.1 or
			// more gives 1.
			float fBlankItemColorTimeProgression = Mathf.Clamp01((fTransitionValue / 0.1f));
			
			for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
			{
				// if item is visible and has transparent or blank flag, or item has forced blanking flag
				if ((m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled && (((m_hLayerItemFlags[nLayerItemIndex]) & 0x00000004) != 0)) || ((m_hLayerItemFlags[nLayerItemIndex] & 0x00000008) != 0))
				{
					// modify item mesh colors...
					SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLayerItemArray[nLayerItemIndex], fBlankItemColorTimeProgression);
					
					// Flag 0x8 makes the item keep receiving colour updates on later frames even
					// after culling has disabled its renderer.
					m_hLayerItemFlags[nLayerItemIndex] |= 0x00000008;
				}
			}
		}
		else
		{
			for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
			{
				// In the second half, renderers come straight from the hidden flag 0x4, and
				// culling is ignored here.
				m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled = ((m_hLayerItemFlags[nLayerItemIndex] & 0x00000004) == 0);
			}
			
			m_nAppliedCullingFrameIndex = Time.frameCount;// force transition culling to be reapplied...
		}
	}
	
	
	// Class variables ////////////////////////////////////////////////////////////////////////////
	
	private struct ITEMHOLDER {
		/// <summary>
		/// Flags run parallel to m_hItemArray by index and are filled per holder before being
		/// copied into the flat layer arrays.
		/// </summary>
		public int[] m_hItemFlags;
		public SGGameUtils.SGGameObject[] m_hItemArray;
	};
}

///////////////////////////////////////////////////////////////////////////////////////////////////

public class SGRaaTreeRoom : SGGameLogic.SGRoom
{
	// Constructor ////////////////////////////////////////////////////////////////////////////////
	
	public SGRaaTreeRoom()
	{
	}
	
	/// <summary>
	/// Builds the room by creating its parent object under "gameworld" and four tree layers, then
	/// hides everything until the room is shown.
	/// </summary>
	public SGRaaTreeRoom(int nEnvType, int nBgndType, int nRoomIndex)
	{
		// setup member values ///////////////////////////////////////////////////////////////////
		
		if (SGRoom.GameLogic == null)
		{
			// These statics belong to SGRoom and are separate from the ones SGLayer caches; they
			// too are filled only on the first construction.
			SGRoom.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
		}
		
		if (SGRoom.GameUtils == null)
		{
			SGRoom.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
		}
		
		GameObject hGameWorld = GameObject.Find("gameworld");
		
		m_nEnvType  = nEnvType;
		m_nBgndType = nBgndType;
		m_nRoomIndex = nRoomIndex;
		
		// Four layers, matching the four constructors below; m_nBoundaryLayerIndex 1 refers to
		// array slot 1, which holds layer index 3.
		m_nLayerCount = 4;
		m_nBoundaryLayerIndex = 1;
		
		int nRoomPrefixMapIndex = m_nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[m_nEnvType];
		
		// Unlike the layer's mesh collections, the room parent's name has no "room_" prefix: it is
		// the environment prefix plus the two-digit room number.
		m_hRoomParent = SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[m_nEnvType]+(nRoomPrefixMapIndex + 1).ToString("d2"));
		m_hRoomParent.hTransform.parent = hGameWorld.transform;
		
		// create layers ...
		m_hLayerArray = new SGGameLogic.SGLayer[m_nLayerCount];
		// Array slots 0 to 3 hold layer indices 2 to 5. Those layer indices select both the
		// per-layer behaviour and the parallax factor inside SGRaaTreeLayer.
		m_hLayerArray[0] = new SGGameLogic.SGRaaTreeLayer(m_nEnvType, m_nRoomIndex, 2, m_hRoomParent);
		m_hLayerArray[1] = new SGGameLogic.SGRaaTreeLayer(m_nEnvType, m_nRoomIndex, 3, m_hRoomParent);
		m_hLayerArray[2] = new SGGameLogic.SGRaaTreeLayer(m_nEnvType, m_nRoomIndex, 4, m_hRoomParent);
		m_hLayerArray[3] = new SGGameLogic.SGRaaTreeLayer(m_nEnvType, m_nRoomIndex, 5, m_hRoomParent);
		
		// Hide runs after all four layers exist, so each layer's override can reset its light
		// items.
		Hide();
	}
	
	public override void OnTransitionBegin(SGGameLogic.SGPath hPath)
	{
		// The base call comes first; then, only for a type-0 path into this room, every layer
		// snapshots its current item positions as the start point for the front transition.
		base.OnTransitionBegin(hPath);
		
		if ((hPath.GetRoomIndex() == m_nRoomIndex) && (hPath.GetPathType() == 0))
		{
			for (int nLayerIndex = 0; nLayerIndex < m_nLayerCount; nLayerIndex++)
			{
				((SGGameLogic.SGRaaTreeLayer)m_hLayerArray[nLayerIndex]).OnFrontTransitionBegin();
			}
		}
	}
}

///////////////////////////////////////////////////////////////////////////////////////////////////

public class SGRaaTreeLayer : SGLayer
{
	// Constructor ////////////////////////////////////////////////////////////////////////////////
	
	public SGRaaTreeLayer()
	{
	}
	
	/// <summary>
	/// The base constructor receives the fixed room index 21; the nRoomIndex argument is not used
	/// here.
	/// </summary>
	public SGRaaTreeLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent) : base(nEnvType, 21, nLayerIndex, hParent)
	{
		// post layer construction adjustments...
		switch (m_nLayerIndex)
		{
			case 2:
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// accommodate companion highlight flags...
					if (m_hLayerItemArray[nLayerItemIndex].hGameObject.name.Contains("light"))
					{
						// Only layer index 2 tags items whose names contain "light". This flag
						// later gives them alpha fades and counter-offsets instead of scaling and
						// spreading.
						m_hLayerItemFlags[nLayerItemIndex] |= ITEMFLAG_RAATREE_LIGHT;
					}
				}
			break;
			
			case 3:
			{
				// The Abs makes this shift always non-negative. For example, base boundaries of
				// -1000 and 600 give |−400| × 0.5 = 200, so every item in layer 3 moves 200 units
				// right. This uses the base boundaries, so it must run before they are overwritten
				// below.
				float fHalfDelta = Mathf.Abs(m_fLayerLeftBoundaryX + m_fLayerRightBoundaryX) * 0.5f;
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// offset items by half of total width...
					m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x += fHalfDelta;
					
					// The initial position is reset to the shifted position so transitions that
					// start from vTransitionInitialPos agree with it.
					m_hLayerItemArray[nLayerItemIndex].vTransitionInitialPos = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
					m_hLayerItemArray[nLayerItemIndex].hTransform.localPosition = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
				}
			}
			break;
		}
		
		// These fixed wrap limits replace the boundaries computed from the meshes. They scale with
		// the parallax factor: for layer 5 the left limit is -4590 × 1.2 = -5508.
		m_fLayerLeftBoundaryX = -4590.0f * CUSTOM_PARALLAX_SCALER[m_nLayerIndex];
		m_fLayerRightBoundaryX = RAATREE_WRAP_OFFSET * CUSTOM_PARALLAX_SCALER[m_nLayerIndex];
		
		// One saved start position per item, matching the flat item array, taken after any layer-3
		// shift.
		m_hItemTransitionBeginPos = new Vector3[m_nLayerItemCount];
		for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
		{
			m_hItemTransitionBeginPos[nLayerItemIndex] = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
		}
	}	
	
	
	// Virtual functions //////////////////////////////////////////////////////////////////////////
	
	public override void Hide()
	{
		// After the base hide, light items are reset to full alpha, which the transitions fade
		// toward 0.
		base.Hide();
		
		for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
		{
			if ((m_hLayerItemFlags[nLayerItemIndex] & ITEMFLAG_RAATREE_LIGHT) != 0)
			{
				// modify item mesh colors...
				SGLayer.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLayerItemArray[nLayerItemIndex], 1.0f);
			}
		}
	}
	
	/// <summary>
	/// An empty override: this layer scrolls only by the per-frame delta passed to Update, not by
	/// an absolute offset.
	/// </summary>
	public override void SetScrollOffsetX(float fScrollOffset)
	{
	}
	
	public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
	{
		if (m_bHidden) return;
		
		// The parallax factor is indexed by m_nLayerIndex. For example, a scroll delta of 10 moves
		// layer 2 by 9 and layer 5 by 12.
		float fLayerDeltaScrollOffset = fDeltaScrollOffset * CUSTOM_PARALLAX_SCALER[m_nLayerIndex];
		
		for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
		{
			// The saved start positions follow the scroll, so a front transition starts from where
			// items are now. They are not wrapped, though.
			m_hItemTransitionBeginPos[nLayerItemIndex].x += fLayerDeltaScrollOffset;
			
			// add movement...
			m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x += fLayerDeltaScrollOffset;
			
			// check positive wrap around...
			if ((m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x + m_hLayerItemArray[nLayerItemIndex].vMinBounds.x) > m_fLayerRightBoundaryX)
			{
				// An item whose left edge passes the right limit jumps back by the full span
				// (right minus left). This keeps the items cycling endlessly across the span.
				m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x -= (m_fLayerRightBoundaryX - m_fLayerLeftBoundaryX);
			}
			// or check negative wrap around...
			else if ((m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x + m_hLayerItemArray[nLayerItemIndex].vMaxBounds.x) < m_fLayerLeftBoundaryX)
			{
				// The mirror case: an item whose right edge falls below the left limit jumps
				// forward by the same span. Only one of the two wraps can happen per item per
				// frame.
				m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x += (m_fLayerRightBoundaryX - m_fLayerLeftBoundaryX);
			}
		}
		
		// apply culling...
		ApplyCulling();
		
		for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
		{
			// Only visible items get their transform written, so culled items keep an out-of-date
			// local position until they come back into view.
			if (m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled) m_hLayerItemArray[nLayerItemIndex].hTransform.localPosition = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
		}
	}
	
	protected override void ApplyCulling()
	{
		// The frame stamp makes repeated calls within one frame do nothing; an earlier stamp for
		// the same frame suppresses the culling pass.
		if (m_bHidden || (m_nAppliedCullingFrameIndex == Time.frameCount)) return;
		
		for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
		{
			// The test uses the holder's x plus the item's x, because items are children of the
			// holder.
			float fItemPositionX = m_hLayerHolder.hTransitionData.vPosition.x + m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x;
			
			// check if item is outside view space...
			if (((fItemPositionX + m_hLayerItemArray[nLayerItemIndex].vMinBounds.x) > (8.0f + SGLayer.DeviceSpecific.GAMESCENE_HALFWIDTH))
			 || ((fItemPositionX + m_hLayerItemArray[nLayerItemIndex].vMaxBounds.x) < (-8.0f - SGLayer.DeviceSpecific.GAMESCENE_HALFWIDTH)))
			{
				// Items are culled only when they lie entirely outside the half-width plus an
				// 8-unit margin. With a half-width of 240, an item is visible if its left edge is
				// at or below 248 and its right edge is at or above -248.
				m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled = false;
			}
			else
			{
				m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled = true;
			}
		}
		
		m_nAppliedCullingFrameIndex = Time.frameCount;
	}
	
	public void OnFrontTransitionBegin()
	{
		for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
		{
			// Overwrites the scroll-tracked snapshot with the exact current positions, which the
			// front transition spreads items away from.
			m_hItemTransitionBeginPos[nLayerItemIndex] = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
		}
	}
	
	public override void UpdateDuringBackTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
	{
		if (m_bHidden) return;
		
		switch (m_nLayerIndex)
		{
			// special background...
			case 2:
			{
				// transform layer holder...
				float fScaleValue = 0.6f + (SGGameLogic.SGLayer.GameUtils.GetSmoothInterpolator((1.0f - fTransitionValue) / 0.6f) * 0.4f);
				
				// handle y rotation...
				float fYRotation = (1.0f-fScaleValue) * -360.0f;
				// The scale is 0.6 + 0.4 × smooth((1 − t) / 0.6). Despite its name, fYRotation is
				// applied as a vertical offset of the layer parent: a scale of 0.6 gives (1 − 0.6)
				// × −360 = −144, and a scale of 1 gives 0.
				m_hLayerParent.hTransitionData.vPosition.y = fYRotation;
				m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
				
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// accommodate companion highlight flags...
					if ((m_hLayerItemFlags[nLayerItemIndex] & ITEMFLAG_RAATREE_LIGHT) == 0)
					{
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vScale.x = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vScale.y = fScaleValue;
						// Non-light items only store the new scale here; it reaches the transform
						// in the presentation pass, and only if the item survives culling. They
						// are also marked with flag 0x40.
						m_hLayerItemFlags[nLayerItemIndex] |= 0x00000040;
					}
					else
					{
						// Light items subtract the parent's vertical offset, so their height
						// relative to the room stays fixed while the rest of the layer moves.
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.y = m_hLayerItemArray[nLayerItemIndex].vTransitionInitialPos.y - fYRotation;
					}
				}
			}
			break;
			
			// menu background...
			case 3:
			{
				// handle transition value...
				fTransitionValue = SGLayer.GameUtils.GetSmoothInterpolator((fTransitionValue - 0.3f) * 1.5f); // offset & reown transition value...
				
				// transform layer holder...
				m_hLayerParent.hTransitionData.vPosition.y = (fTransitionValue * -56.0f);
				// For layer 3, the value is remapped to smooth((t − 0.3) × 1.5): t = 0.3 maps to 0
				// and t ≈ 0.967 maps to 1. With a result between 0 and 1, the parent drops by up
				// to 56 units and shrinks from 1.0 to 0.8.
				m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
				
				m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 0.8f + ((1.0f-fTransitionValue) * 0.2f);
				m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;
			}
			break;
			
			// customization background...
			case 4:
			{
				// Layer 4 uses the same remap, but it drops the parent by up to 384 units and
				// scales the items, not the parent.
				fTransitionValue = SGLayer.GameUtils.GetSmoothInterpolator((fTransitionValue - 0.3f) * 1.5f); // offset & reown transition value...
				
				// transform layer holder...
				m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * -384.0f;
				m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
				
				// The item scale runs from 1.0 when the smoothed value is 0 down to 0.5 when it is
				// 1.
				float fScaleValue = 0.5f + ((1.0f-fTransitionValue) * 0.5f);
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// transform items...
					m_hLayerItemArray[nLayerItemIndex].hTransitionData.vScale.x = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vScale.y = fScaleValue;
					m_hLayerItemFlags[nLayerItemIndex] |= 0x00000040;
				}
			}
			break;
			
			// main background...
			case 5:
			{
				// calculate distances...
				float fHorzOffset = SGLayer.GameUtils.GetSmoothInterpolator(fTransitionValue) * 512.0f;
				// The vertical offset waits until halfway: at t = 0.5 or below, the clamp gives 0;
				// at t = 0.75, the input is 0.5 before smoothing. At most it reaches −256.
				float fVertOffset = SGLayer.GameUtils.GetSmoothInterpolator(Mathf.Clamp01((fTransitionValue - 0.5f) * 2.0f)) * -256.0f;
				
				// Items without flag 0x2 move horizontally by up to 512 units. The direction is
				// the sign of the path distance measured at the item's initial x divided by layer
				// 5's parallax factor of 1.2. Items with flag 0x2 move down instead.
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// accommodate companion highlight flags...
					if ((m_hLayerItemFlags[nLayerItemIndex] & 0x00000002) == 0)
					{
						// update position...
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x = m_hLayerItemArray[nLayerItemIndex].vTransitionInitialPos.x + (Mathf.Sign(hPath.GetDistance(m_hLayerItemArray[nLayerItemIndex].vTransitionInitialPos.x / CUSTOM_PARALLAX_SCALER[5])) * fHorzOffset);
					}
					else
					{
						// update position...
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.y = m_hLayerItemArray[nLayerItemIndex].vTransitionInitialPos.y + fVertOffset;
					}
				}
			}
			break;
		}
		
		// apply post transition culling...
		ApplyTransitionCulling(hPath);
		
		// update transition presentation...
		switch (m_nLayerIndex)
		{
			// special background...
			case 2:
			{
				// In the back transition, light alpha falls linearly from 1 at t = 0 to 0 at t =
				// 1.
				float fColorValue = 1.0f - fTransitionValue;
				
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// Only items left enabled by ApplyTransitionCulling get their stored scale,
					// position or alpha applied in this pass.
					if (m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled)
					{
						if ((m_hLayerItemFlags[nLayerItemIndex] & ITEMFLAG_RAATREE_LIGHT) == 0)
						{
							m_hLayerItemArray[nLayerItemIndex].hTransform.localScale = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vScale;
						}
						else
						{
							m_hLayerItemArray[nLayerItemIndex].hTransform.localPosition = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
							
							// modify item mesh colors...
							SGLayer.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLayerItemArray[nLayerItemIndex], fColorValue);
						}
					}
				}
			}
			break;
			
			// customization background...
			case 4:
			{
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					if (m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled) m_hLayerItemArray[nLayerItemIndex].hTransform.localScale = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vScale;
				}
			}
			break;
			
			// main background...
			case 5:
			{
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					if (m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled) m_hLayerItemArray[nLayerItemIndex].hTransform.localPosition = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
				}
			}
			break;
		}
		
		// Runs for every layer index, after the transforms for this frame have been written.
		ApplyItemContinuousRotation();
	}
	
	public override void UpdateDuringFrontTransition(float fTransitionValue, SGGameLogic.SGPath hPath)
	{
		// As in the back transition, a hidden layer skips every step, including culling and
		// rotation.
		if (m_bHidden) return;
		
		switch (m_nLayerIndex)
		{
			// special background...
			case 2:
			{
				// translate layer holder...
				float fPositionY = fTransitionValue * -512.0f;
				// Layer 2 drops linearly, reaching −512 at t = 1.
				m_hLayerParent.hTransitionData.vPosition.y = fPositionY;
				m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
				
				// Non-light items spread away from x = 0 by up to 400 units from their saved start
				// positions. Mathf.Sign returns 1 for 0, so an item starting exactly at 0 moves
				// right.
				float fHorzOffset = SGLayer.GameUtils.GetSmoothInterpolator(fTransitionValue) * 400.0f;
				// Light items undo the parent's drop instead: at t = 0.5 the parent is at −256 and
				// each light sits 256 above its initial local y.
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// accommodate companion highlight flags...
					if ((m_hLayerItemFlags[nLayerItemIndex] & ITEMFLAG_RAATREE_LIGHT) == 0)
					{
						// update position...
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x = m_hItemTransitionBeginPos[nLayerItemIndex].x + (Mathf.Sign(m_hItemTransitionBeginPos[nLayerItemIndex].x) * fHorzOffset);
					}
					else
					{
						// update position...
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.y = m_hLayerItemArray[nLayerItemIndex].vTransitionInitialPos.y - fPositionY;
					}
				}
			}
			break;
			
			// menu background...
			case 3:
			{
				// create altering transition values for group holder...
				float fLayerFrontTransitionGroundOffsetY = hPath.GetFrontTransitionGroundOffsetY();
				
				// transform layer holder...
				m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * fLayerFrontTransitionGroundOffsetY;
				// Layer 3 follows the path's ground offset linearly and grows to twice its size at
				// t = 1.
				m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
				
				m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1.0f + fTransitionValue;
				m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;
			}
			break;
			
			// customization background...
			case 4:
			{
				// create altering transition values for group holder...
				float fLayerFrontTransitionGroundOffsetY = hPath.GetFrontTransitionGroundOffsetY();
				
				// transform layer holder...
				m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * fLayerFrontTransitionGroundOffsetY + (Mathf.Clamp01(fTransitionValue - 0.3f) * -512.0f);
				// Layer 4 adds an extra drop once t passes 0.3. For example, t = 0.8 gives 0.8 ×
				// ground offset + 0.5 × −512, which is 0.8 × ground offset − 256.
				m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
				
				m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1.0f + fTransitionValue;
				m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;
				
				// The spread input t − 0.3 is negative below t = 0.3; the items then move outward
				// by up to 360 units from their saved positions.
				float fHorzOffset = SGLayer.GameUtils.GetSmoothInterpolator(fTransitionValue - 0.3f) * 360.0f;
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// update position...
					m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x = m_hItemTransitionBeginPos[nLayerItemIndex].x + (Mathf.Sign(m_hItemTransitionBeginPos[nLayerItemIndex].x) * fHorzOffset);
				}
			}
			break;
			
			// main background...
			case 5:
			{
				// calculate distances...
				float fHorzOffset = SGLayer.GameUtils.GetSmoothInterpolator(fTransitionValue) * 512.0f;
				// Unlike the back transition, the vertical offset here starts together with the
				// horizontal one.
				float fVertOffset = SGLayer.GameUtils.GetSmoothInterpolator(fTransitionValue) * -256.0f;
				
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// accommodate companion highlight flags...
					if ((m_hLayerItemFlags[nLayerItemIndex] & 0x00000002) == 0)
					{
						// update position...
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x = m_hItemTransitionBeginPos[nLayerItemIndex].x + (Mathf.Sign(m_hItemTransitionBeginPos[nLayerItemIndex].x) * fHorzOffset);
					}
					else
					{
						// update position...
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.x = m_hItemTransitionBeginPos[nLayerItemIndex].x + (Mathf.Sign(m_hItemTransitionBeginPos[nLayerItemIndex].x) * fHorzOffset * 0.25f);
						// Flag 0x2 items move a quarter of the horizontal distance (up to 128
						// units) and drop by up to 256 units from their saved start positions.
						m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition.y = m_hItemTransitionBeginPos[nLayerItemIndex].y + fVertOffset;
					}
				}
			}
			break;
		}
		
		// apply post transition culling...
		ApplyTransitionCulling(hPath);
		
		// update transition presentation...
		switch (m_nLayerIndex)
		{
			// menu background...
			case 3:
			{
				float fBlankItemColorTimeProgression = 1.0f - fTransitionValue;
				// The colour is squeezed into the range 0.5 to 1: t = 0 gives 1.0, t = 1 gives
				// 0.5, and t = 0.5 gives 0.75.
				fBlankItemColorTimeProgression = 0.5f + (fBlankItemColorTimeProgression * ((1.0f/1.0f) - 0.5f)); // reset fade boundaries...
				
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					// if item is visible and has transparent or blank flag, or item has forced blanking flag
					if ((m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled && (((m_hLayerItemFlags[nLayerItemIndex]) & 0x00000004) != 0)) || ((m_hLayerItemFlags[nLayerItemIndex] & 0x00000008) != 0))
					{
						// modify item mesh colors...
						SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLayerItemArray[nLayerItemIndex], fBlankItemColorTimeProgression);
						
						// As in the entrance layer, flag 0x8 keeps an item in the colour updates
						// once it has started fading, even after it is culled.
						m_hLayerItemFlags[nLayerItemIndex] |= 0x00000008;
					}
				}
			}
			break;
			
			// special background...
			case 2:
			{
				// Lights fade twice as fast going forward: t = 0.25 gives 0.5, and any t of 0.5 or
				// more gives 0.
				float fColorValue = Mathf.Clamp01(1.0f - (fTransitionValue * 2.0f));
				
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					if (m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled)
					{
						// Every visible item in layer 2 gets its position written, including
						// lights, whose y was counter-offset above.
						m_hLayerItemArray[nLayerItemIndex].hTransform.localPosition = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
						
						if ((m_hLayerItemFlags[nLayerItemIndex] & ITEMFLAG_RAATREE_LIGHT) != 0)
						{
							// modify item mesh colors...
							SGLayer.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLayerItemArray[nLayerItemIndex], fColorValue);
						}
					}
				}
			}
			break;
			
			// customization background...
			case 4:
			// main background...
			case 5:
			{
				// Layers 4 and 5 share this pass; for layer 4, only item x changed, while its
				// scale and drop act on the parent.
				for (int nLayerItemIndex = 0; nLayerItemIndex < m_nLayerItemCount; nLayerItemIndex++)
				{
					if (m_hLayerItemArray[nLayerItemIndex].hRenderer.enabled) m_hLayerItemArray[nLayerItemIndex].hTransform.localPosition = m_hLayerItemArray[nLayerItemIndex].hTransitionData.vPosition;
				}
			}
			break;
		}
		
		// As in the back transition, this runs for every layer index after this frame's positions
		// have been written.
		ApplyItemContinuousRotation();
	}
	
	
	// Class variables ////////////////////////////////////////////////////////////////////////////
	
	private static readonly float[] CUSTOM_PARALLAX_SCALER = {
		0.7f, // m_nLayerIndex == 0
		0.8f, // m_nLayerIndex == 1
		0.9f, // m_nLayerIndex == 2
		1.0f, // m_nLayerIndex == 3
		1.0f, // m_nLayerIndex == 4
		1.2f, // m_nLayerIndex == 5
	};
	
	/// <summary>
	/// This bit sits above the low flag bits used in this code (0x1 to 0x200), so it can be
	/// combined with them without overlap.
	/// </summary>
	protected const int ITEMFLAG_RAATREE_LIGHT   = 0x00010000;
	
	/// <summary>
	/// Indexed like m_hLayerItemArray. It is filled in the constructor, reset by
	/// OnFrontTransitionBegin and shifted by each scroll delta in Update.
	/// </summary>
	private Vector3[] m_hItemTransitionBeginPos;
}

///////////////////////////////////////////////////////////////////////////////////////////////////

public partial class SGRiverRoom : SGRoom
{
	/// <summary>
	/// Parameterless constructor that sets nothing up.
	/// </summary>
	public SGRiverRoom()
	{
	}
}

///////////////////////////////////////////////////////////////////////////////////////////////////
}
