/*
 * SGRoom builds a room as a parent object holding four SGLayer objects and hides or shows it by
 * moving the parent in z. It forwards scrolling, updates and transition poses to every layer, and
 * takes its x boundaries from one layer. SGLayer loads a layer's mesh items for the room and sorts
 * them by x. It tags each item with bit flags taken from its name, shifts items left to close
 * seams, and computes the layer's x extent. Hide on both classes restores items to their stored
 * initial positions and undoes flagged scale and colour changes.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public class SGRoom
	{
		protected const float HIDDEN_OFFSET_Z = -1024f;

		protected const float TRANSITION_OFFSET_Z = 50f;

		/// <summary>
		/// These are static and shared by every room; the first constructor call fills them from
		/// the "core" object.
		/// </summary>
		protected static SGGameLogic GameLogic;

		protected static SGGameUtils GameUtils;

		protected int m_nEnvType = -1;

		protected int m_nBgndType = -1;

		protected int m_nRoomIndex = -1;

		protected int m_nLayerCount;

		protected int m_nBoundaryLayerIndex = 0;

		protected int m_nForegroundLayerIndex = -1;

		protected SGLayer[] m_hLayerArray;

		protected SGGameUtils.SGGameObject m_hRoomParent;

		public SGRoom()
		{
		}

		public SGRoom(int nEnvType, int nBgndType, int nRoomIndex)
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
			// The room always has four layers. m_hLayerArray[1] (SGLayer index 3) supplies the
			// boundaries, and m_hLayerArray[3] (SGLayer index 5) is the foreground.
			m_nLayerCount = 4;
			m_nBoundaryLayerIndex = 1;
			m_nForegroundLayerIndex = 3;
			// The room number is 1-based and two digits within its environment; for example, local
			// index 0 gives prefix + "01".
			int nLocalRoomIndex = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			m_hRoomParent = GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[m_nEnvType] + (nLocalRoomIndex + 1).ToString("d2"));
			m_hRoomParent.hTransform.parent = hGameWorld.transform;
			m_hLayerArray = new SGLayer[m_nLayerCount];
			for (int i = 0; i < m_nLayerCount; i++)
			{
				// Passing 2 + i gives the layers SGLayer indices 2 to 5, so the cases for 0 and 1
				// in SGLayer's constructor are not reached from here.
				m_hLayerArray[i] = new SGLayer(m_nEnvType, m_nRoomIndex, 2 + i, m_hRoomParent);
			}
			// Every room starts hidden and must be shown with Show or OnTransitionBegin.
			Hide();
		}

		static SGRoom()
		{
		}

		public virtual void Reset(bool bHidden)
		{
		}

		public virtual void Show()
		{
			// z = 0 is the visible position; Hide uses -1024, and transitions use 50.
			m_hRoomParent.hTransitionData.vPosition.z = 0f;
			m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;
			for (int i = 0; i < m_nLayerCount; i++)
			{
				m_hLayerArray[i].Show();
			}
		}

		public virtual void Hide()
		{
			m_hRoomParent.hTransitionData.vPosition.z = -1024f;
			m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;
			for (int i = 0; i < m_nLayerCount; i++)
			{
				m_hLayerArray[i].Hide();
			}
		}

		public SGGameUtils.SGGameObject GetRoomParent()
		{
			return m_hRoomParent;
		}

		public SGGameUtils.SGGameObject GetLayerItem(string sName)
		{
			SGGameUtils.SGGameObject result = null;
			// Layers are searched in order, and the first match wins; null means no layer has the
			// name.
			for (int i = 0; i < m_nLayerCount; i++)
			{
				if ((result = m_hLayerArray[i].GetLayerItem(sName)) != null)
				{
					break;
				}
			}
			return result;
		}

		public SGGameUtils.SGGameObject[] GetLayerItemsBasedOnKeyword(int nLayerIndex, string sKeyword)
		{
			// An out-of-range layer index returns null rather than throwing.
			if (nLayerIndex < 0 || nLayerIndex >= m_nLayerCount)
			{
				return null;
			}
			return m_hLayerArray[nLayerIndex].GetLayerItemsBasedOnKeyword(sKeyword);
		}

		public int GetBgndType()
		{
			return m_nBgndType;
		}

		public float GetRoomLeftBoundaryX()
		{
			return m_hLayerArray[m_nBoundaryLayerIndex].GetLayerLeftBoundaryX();
		}

		public float GetRoomRightBoundaryX()
		{
			return m_hLayerArray[m_nBoundaryLayerIndex].GetLayerRightBoundaryX();
		}

		public float GetRoomScrollOffsetX()
		{
			return m_hLayerArray[m_nBoundaryLayerIndex].GetScrollOffsetX();
		}

		public float GetRoomOffsetY()
		{
			return m_hRoomParent.hTransitionData.vPosition.y;
		}

		public void SetScrollOffsetX(float fScrollOffset)
		{
			for (int i = 0; i < m_nLayerCount; i++)
			{
				m_hLayerArray[i].SetScrollOffsetX(fScrollOffset);
			}
		}

		public void SetRoomOffsetY(float fOffsetY)
		{
			m_hRoomParent.hTransitionData.vPosition.y = fOffsetY;
			m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;
		}

		public void SetItemContinuousRotation(float fValue)
		{
			for (int i = 0; i < m_nLayerCount; i++)
			{
				m_hLayerArray[i].SetItemContinuousRotation(fValue);
			}
		}

		public bool IsHiddenByForegroundLayer(float fWorldPosX, float fWorldPosY, float fHalfWidth, float fHalfHeight)
		{
			// The parameterless constructor leaves this at -1, so such a room never reports
			// anything as hidden.
			if (m_nForegroundLayerIndex == -1)
			{
				return false;
			}
			return m_hLayerArray[m_nForegroundLayerIndex].IsHiddenByForegroundLayer(fWorldPosX, fWorldPosY, fHalfWidth, fHalfHeight);
		}

		public virtual void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			for (int i = 0; i < m_nLayerCount; i++)
			{
				m_hLayerArray[i].Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);
			}
		}

		public virtual void OnTransitionBegin(SGPath hPath)
		{
			// When the path starts in this room, only a reverse path changes this room, pushing it
			// back to z = 50.
			if (hPath.GetRoomIndex() == m_nRoomIndex)
			{
				if (hPath.GetPathType() == 1)
				{
					m_hRoomParent.hTransitionData.vPosition.z = 50f;
					m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;
				}
				return;
			}
			Show();
			// The room is scrolled so its destination path's x sits at the origin; a destination
			// at x = 1200 gives an offset of -1200.
			SetScrollOffsetX(0f - hPath.GetDestPath().GetPositionX());
			if (hPath.GetPathType() == 0)
			{
				// A forward path poses this room at the end of the back transition and parks it at
				// z = 50. Otherwise it is posed at the end of the front transition at its current
				// z.
				UpdateDuringBackTransition(1f, hPath.GetDestPath());
				m_hRoomParent.hTransitionData.vPosition.z = 50f;
				m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;
			}
			else
			{
				UpdateDuringFrontTransition(1f, hPath.GetDestPath());
			}
		}

		public virtual void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			// Rooms not hidden are moved back from z = 50 to the visible z = 0.
			if (bHide)
			{
				Hide();
				return;
			}
			m_hRoomParent.hTransitionData.vPosition.z = 0f;
			m_hRoomParent.hTransform.localPosition = m_hRoomParent.hTransitionData.vPosition;
		}

		public virtual void UpdateDuringBackTransition(float fTransitionValue, SGPath hPath)
		{
			for (int i = 0; i < m_nLayerCount; i++)
			{
				m_hLayerArray[i].UpdateDuringBackTransition(fTransitionValue, hPath);
			}
		}

		public virtual void UpdateDuringFrontTransition(float fTransitionValue, SGPath hPath)
		{
			for (int i = 0; i < m_nLayerCount; i++)
			{
				m_hLayerArray[i].UpdateDuringFrontTransition(fTransitionValue, hPath);
			}
		}
	}

	public partial class SGLayer
	{
		/// <summary>
		/// These item flag bits are combined per item in m_hLayerItemFlags. Later tests use hex
		/// (0x20 = 32, 0x40 = 64, 0x80 = 128, 0x200 = 512), and `&amp;= -65` and `&amp;= -9` clear
		/// 64 and 8.
		/// </summary>
		protected const int ITEMFLAG_DECAL = 1;

		protected const int ITEMFLAG_STATIC_FG = 2;

		protected const int ITEMFLAG_TRANSITION_COLOR = 4;

		protected const int ITEMFLAG_RESTORE_TRANSITION_COLOR = 8;

		protected const int ITEMFLAG_CONTINUOUS_ROTATION = 16;

		protected const int ITEMFLAG_MANUAL_SEAM_APPLIED = 32;

		protected const int ITEMFLAG_RESTORE_SCALE = 64;

		protected const int ITEMFLAG_MYLING_TEARS = 128;

		protected const int ITEMFLAG_DESTROY = 256;

		protected const int ITEMFLAG_PERFEDGE = 512;

		protected static SGGameLogic GameLogic;

		protected static SGGameUtils GameUtils;

		protected static SGDeviceSpecific DeviceSpecific;

		protected bool m_bHidden;

		protected int m_nAppliedCullingFrameIndex = -1;

		protected int m_nAppliedItemContinuousRotationFrameIndex = -1;

		protected int m_nLayerIndex;

		protected int m_nLayerItemCount;

		protected float m_fLayerLeftBoundaryX;

		protected float m_fLayerRightBoundaryX;

		protected bool m_bItemContinuousRotation;

		protected float m_fItemContinuousRotation;

		/// <summary>
		/// The parent carries the layer's z and scale, and the items are reparented under the
		/// holder.
		/// </summary>
		protected SGGameUtils.SGGameObject m_hLayerParent;

		protected SGGameUtils.SGGameObject m_hLayerHolder;

		protected int[] m_hLayerItemFlags;

		protected SGGameUtils.SGGameObject[] m_hLayerItemArray;

		public SGLayer()
		{
		}

		public SGLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
		{
			if (GameLogic == null)
			{
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (GameUtils == null)
			{
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if (DeviceSpecific == null)
			{
				// The static lookups also read SGDeviceSpecific from the "device" object for the
				// seaming size.
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
			m_nLayerIndex = nLayerIndex;
			string sName = "layer" + m_nLayerIndex;
			// The parent's object name is later passed to the mesh-collection loader to pick this
			// layer's items.
			m_hLayerParent = GameUtils.GameObjectHandler.CreateSGGameObject(sName);
			m_hLayerParent.hTransform.parent = hParent.hTransform;
			m_hLayerHolder = GameUtils.GameObjectHandler.CreateSGGameObject("holder");
			m_hLayerHolder.hTransform.parent = m_hLayerParent.hTransform;
			float vTransitionInitialPosZ = 0f;
			bool bForegroundLayer = false;
			bool bBackgroundLayer = false;
			bool bPerspectiveSeaming = false;
			// Each layer index sets a starting z and its roles. For SGRoom's layers: 2 → -10,
			// background; 3 → -20, background and seamed; 4 → -40, background; 5 → -50, neither.
			switch (nLayerIndex)
			{
			case 0:
				vTransitionInitialPosZ = 60f;
				bPerspectiveSeaming = true;
				break;
			case 1:
				vTransitionInitialPosZ = 50f;
				bBackgroundLayer = true;
				bPerspectiveSeaming = true;
				break;
			case 2:
				vTransitionInitialPosZ = -10f;
				bBackgroundLayer = true;
				break;
			case 3:
				vTransitionInitialPosZ = -20f;
				bBackgroundLayer = true;
				bPerspectiveSeaming = true;
				break;
			case 4:
				vTransitionInitialPosZ = -40f;
				bBackgroundLayer = true;
				break;
			case 5:
				vTransitionInitialPosZ = -50f;
				break;
			}
			// Both the stored initial z and the current z are set, so Hide and transitions start
			// from the same depth.
			m_hLayerParent.vTransitionInitialPos.z = (m_hLayerParent.hTransitionData.vPosition.z = vTransitionInitialPosZ);
			m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
			int nLocalRoomIndex = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
			if (!bForegroundLayer)
			{
				m_hLayerItemArray = GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_" + SGGameLogic.ENV_PREFIX_TABLE[nEnvType] + (nLocalRoomIndex + 1).ToString("d2"), m_hLayerParent.hGameObject.name, ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX);
			}
			// If loading yields nothing, the layer is empty with zero boundaries; the flag array
			// stays null, but every loop then runs zero times.
			if (m_hLayerItemArray == null)
			{
				m_nLayerItemCount = 0;
				m_fLayerLeftBoundaryX = 0f;
				m_fLayerRightBoundaryX = 0f;
			}
			else
			{
				// Sentinels ensure the first counted item sets both boundaries.
				m_fLayerLeftBoundaryX = 999999f;
				m_fLayerRightBoundaryX = -999999f;
				m_nLayerItemCount = m_hLayerItemArray.Length;
				// A swap sort orders items by ascending initial x, so the seaming pass shifts
				// items from left to right.
				for (int i = 0; i < m_nLayerItemCount - 1; i++)
				{
					for (int j = i + 1; j < m_nLayerItemCount; j++)
					{
						if (m_hLayerItemArray[i].vTransitionInitialPos.x > m_hLayerItemArray[j].vTransitionInitialPos.x)
						{
							SGGameUtils.SGGameObject hSwapItem = m_hLayerItemArray[i];
							m_hLayerItemArray[i] = m_hLayerItemArray[j];
							m_hLayerItemArray[j] = hSwapItem;
						}
					}
				}
				bool bHasPerfEdge = false;
				// Only layers 1 and 3 check for "perfedge" items.
				if (m_nLayerIndex == 1 || m_nLayerIndex == 3)
				{
					for (int k = 0; k < m_nLayerItemCount; k++)
					{
						if (m_hLayerItemArray[k].hGameObject.name.Contains("perfedge"))
						{
							bHasPerfEdge = true;
							break;
						}
					}
				}
				m_hLayerItemFlags = new int[m_nLayerItemCount];
				for (int l = 0; l < m_nLayerItemCount; l++)
				{
					if (m_nLayerIndex == 0)
					{
						GameLogic.SwitchToOpaqueMaterial(m_hLayerItemArray[l]);
					}
					float fItemPosZ = 0f;
					m_hLayerItemFlags[l] = 0;
					// Name checks run in order, and an item matching an earlier branch skips later
					// ones. In background layers, "decal" gives z -1; "wing" adds z -2 and
					// continuous rotation; "tear" marks the item as a myling tear. "static" counts
					// only in layer 5.
					if (bBackgroundLayer && m_hLayerItemArray[l].hGameObject.name.Contains("decal"))
					{
						fItemPosZ = -1f;
						m_hLayerItemFlags[l] |= 1;
						if (m_hLayerItemArray[l].hGameObject.name.Contains("wing"))
						{
							fItemPosZ = -2f;
							m_hLayerItemFlags[l] |= 16;
							m_bItemContinuousRotation = true;
						}
						else if (m_hLayerItemArray[l].hGameObject.name.Contains("tear"))
						{
							m_hLayerItemFlags[l] |= 128;
						}
					}
					else if (m_nLayerIndex == 5 && m_hLayerItemArray[l].hGameObject.name.Contains("static"))
					{
						m_hLayerItemFlags[l] |= 2;
					}
					else if (bHasPerfEdge)
					{
						// In a layer with perfedge items, other non-decal items become opaque.
						// Perfedge items move down by one seaming size, and that lowered position
						// becomes their initial position.
						if (!m_hLayerItemArray[l].hGameObject.name.Contains("perfedge"))
						{
							GameLogic.SwitchToOpaqueMaterial(m_hLayerItemArray[l]);
						}
						else
						{
							m_hLayerItemFlags[l] |= 512;
							SGGameUtils.SGGameObject hPerfEdgeItem = m_hLayerItemArray[l];
							hPerfEdgeItem.hTransitionData.vPosition.y = hPerfEdgeItem.hTransitionData.vPosition.y - DeviceSpecific.MANUAL_SEAMING_SIZE;
							m_hLayerItemArray[l].vTransitionInitialPos = m_hLayerItemArray[l].hTransitionData.vPosition;
						}
					}
					m_hLayerItemArray[l].hTransform.parent = m_hLayerHolder.hTransform;
					// Every item is moved under the holder with z forced to 0, -1 or -2.
					m_hLayerItemArray[l].vTransitionInitialPos.z = (m_hLayerItemArray[l].hTransitionData.vPosition.z = fItemPosZ);
					m_hLayerItemArray[l].hTransform.localPosition = m_hLayerItemArray[l].hTransitionData.vPosition;
				}
			}
			// Each plain item (not decal, perfedge or already seamed), taken in x order, shifts
			// left by one seaming size per plain item before it; the third moves left by 2 × size.
			// Decal or perfedge items whose x lies within that item's bounds ±1 get the same
			// shift. The flag 32 stops any item shifting twice.
			if (bPerspectiveSeaming)
			{
				int nSeamCount = 0;
				for (int m = 0; m < m_nLayerItemCount; m++)
				{
					if ((m_hLayerItemFlags[m] & 1) == 0 && (m_hLayerItemFlags[m] & 0x200) == 0 && (m_hLayerItemFlags[m] & 0x20) == 0)
					{
						for (int n = 0; n < m_nLayerItemCount; n++)
						{
							if (((m_hLayerItemFlags[n] & 1) != 0 || (m_hLayerItemFlags[n] & 0x200) != 0) && (m_hLayerItemFlags[n] & 0x20) == 0 && m_hLayerItemArray[n].hTransitionData.vPosition.x > m_hLayerItemArray[m].hTransitionData.vPosition.x + m_hLayerItemArray[m].vMinBounds.x - 1f && m_hLayerItemArray[n].hTransitionData.vPosition.x < m_hLayerItemArray[m].hTransitionData.vPosition.x + m_hLayerItemArray[m].vMaxBounds.x + 1f)
							{
								SGGameUtils.SGGameObject hAttachedItem = m_hLayerItemArray[n];
								hAttachedItem.vTransitionInitialPos.x = hAttachedItem.vTransitionInitialPos.x - (float)nSeamCount * DeviceSpecific.MANUAL_SEAMING_SIZE;
								m_hLayerItemArray[n].hTransitionData.vPosition.x = m_hLayerItemArray[n].vTransitionInitialPos.x;
								m_hLayerItemArray[n].hTransform.localPosition = m_hLayerItemArray[n].hTransitionData.vPosition;
								m_hLayerItemFlags[n] |= 32;
							}
						}
						SGGameUtils.SGGameObject hSeamedItem = m_hLayerItemArray[m];
						hSeamedItem.vTransitionInitialPos.x = hSeamedItem.vTransitionInitialPos.x - (float)nSeamCount * DeviceSpecific.MANUAL_SEAMING_SIZE;
						m_hLayerItemArray[m].hTransitionData.vPosition.x = m_hLayerItemArray[m].vTransitionInitialPos.x;
						m_hLayerItemArray[m].hTransform.localPosition = m_hLayerItemArray[m].hTransitionData.vPosition;
						m_hLayerItemFlags[m] |= 32;
						nSeamCount++;
					}
				}
			}
			if (nLayerIndex == 3)
			{
				// Every item in layer 3 is tagged with the transition colour flag.
				for (int nFlagIndex = 0; nFlagIndex < m_nLayerItemCount; nFlagIndex++)
				{
					m_hLayerItemFlags[nFlagIndex] |= 4;
				}
			}
			for (int nBoundsIndex = 0; nBoundsIndex < m_nLayerItemCount; nBoundsIndex++)
			{
				// In seamed layers, decals are left out of the extent, but perfedge items count.
				if (!bPerspectiveSeaming || (m_hLayerItemFlags[nBoundsIndex] & 1) == 0)
				{
					m_fLayerLeftBoundaryX = Mathf.Min(m_fLayerLeftBoundaryX, m_hLayerItemArray[nBoundsIndex].hTransitionData.vPosition.x + m_hLayerItemArray[nBoundsIndex].vMinBounds.x);
					m_fLayerRightBoundaryX = Mathf.Max(m_fLayerRightBoundaryX, m_hLayerItemArray[nBoundsIndex].hTransitionData.vPosition.x + m_hLayerItemArray[nBoundsIndex].vMaxBounds.x);
				}
			}
			if (bPerspectiveSeaming)
			{
				m_fLayerRightBoundaryX -= DeviceSpecific.MANUAL_SEAMING_SIZE;
			}
		}

		static SGLayer()
		{
		}

		public virtual void Show()
		{
			m_bHidden = false;
			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				// Myling tear items turn on only when the episode handler says they are visible.
				m_hLayerItemArray[i].hRenderer.enabled = ((m_hLayerItemFlags[i] & 0x80) == 0 || GameLogic.EpisodeHandler.IsMylingTearsVisible());
			}
		}

		public virtual void Hide()
		{
			// Repeated Hide calls are skipped until Show clears the flag.
			if (m_bHidden)
			{
				return;
			}
			m_bHidden = true;
			// The parent's y and x/y scale go back to their defaults; its z is left unchanged.
			m_hLayerParent.hTransitionData.vPosition.y = 0f;
			m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
			m_hLayerParent.hTransitionData.vScale.x = (m_hLayerParent.hTransitionData.vScale.y = 1f);
			m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;
			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				m_hLayerItemArray[i].hRenderer.enabled = false;
				// Items return to their initial x and y; z is not changed here.
				m_hLayerItemArray[i].hTransitionData.vPosition.x = m_hLayerItemArray[i].vTransitionInitialPos.x;
				m_hLayerItemArray[i].hTransitionData.vPosition.y = m_hLayerItemArray[i].vTransitionInitialPos.y;
				m_hLayerItemArray[i].hTransform.localPosition = m_hLayerItemArray[i].hTransitionData.vPosition;
				// Scale is reset only for items flagged with 64, and the flag is cleared so this
				// runs once.
				if ((m_hLayerItemFlags[i] & 0x40) != 0)
				{
					m_hLayerItemArray[i].hTransitionData.vScale.x = (m_hLayerItemArray[i].hTransitionData.vScale.y = 1f);
					m_hLayerItemArray[i].hTransform.localScale = m_hLayerItemArray[i].hTransitionData.vScale;
					m_hLayerItemFlags[i] &= -65;
				}
				// Items flagged with 8 get vertex colour 1, then the flag is cleared.
				if ((m_hLayerItemFlags[i] & 8) != 0)
				{
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLayerItemArray[i], 1f);
					m_hLayerItemFlags[i] &= -9;
				}
			}
		}

		public float GetLayerLeftBoundaryX()
		{
			return m_fLayerLeftBoundaryX;
		}

		public float GetLayerRightBoundaryX()
		{
			return m_fLayerRightBoundaryX;
		}
	}
}
