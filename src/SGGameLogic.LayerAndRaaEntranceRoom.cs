/*
 * Positions, culls and animates the parallax layers of a room, and adds a room type that fades an
 * entrance area in and out. In normal play SGLayer.Update eases the holder's X toward the scroll
 * offset times the layer's parallax scaler and takes Y from the walking height. It then culls
 * items and applies the continuous rotation. The two transition updates instead move and scale the
 * parent and the items by layer index 2, 3, 4 or 5, run ApplyTransitionCulling, and write
 * transforms only for items still enabled. Culling and rotation each record Time.frameCount so
 * they run at most once per frame, and both culling methods share one frame stamp.
 * SGRaaEntranceRoom builds three layers and two fog layers, and during a back transition it
 * derives a fade value that drives the fog before it forwards to every layer.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGLayer
	{
		/// <summary>
		/// Scans only the first m_nLayerItemCount slots with an exact, case-sensitive name match
		/// and returns the first hit, or null when nothing matches; later duplicates are never
		/// found.
		/// </summary>
		public SGGameUtils.SGGameObject GetLayerItem(string sName)
		{
			SGGameUtils.SGGameObject hGameObject = null;

			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				if (m_hLayerItemArray[i].hGameObject.name == sName)
				{
					hGameObject = m_hLayerItemArray[i];

					break;
				}
			}

			return hGameObject;
		}

		/// <summary>
		/// Works in two passes: the first counts matches and the second fills an array of exactly
		/// that size. It returns null, not an empty array, when nothing matches. An empty keyword
		/// matches every item, since string.Contains("") is true.
		/// </summary>
		public SGGameUtils.SGGameObject[] GetLayerItemsBasedOnKeyword(string sKeyword)
		{
			SGGameUtils.SGGameObject[] hLayerItemArray = null;

			int nLayerItemCount = 0;

			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				if (m_hLayerItemArray[i].hGameObject.name.Contains(sKeyword))
				{
					nLayerItemCount++;
				}
			}

			if (nLayerItemCount > 0)
			{
				hLayerItemArray = new SGGameUtils.SGGameObject[nLayerItemCount];

				// The counter is reused as the write index, so the second pass must keep the same
				// predicate as the first or the array size and the fill will differ.
				nLayerItemCount = 0;

				for (int i = 0; i < m_nLayerItemCount; i++)
				{
					if (m_hLayerItemArray[i].hGameObject.name.Contains(sKeyword))
					{
						hLayerItemArray[nLayerItemCount++] = m_hLayerItemArray[i];
					}
				}
			}

			return hLayerItemArray;
		}

		/// <summary>
		/// Releases the old item before its slot takes the replacement, and only the first item
		/// with that name is replaced. On false nothing is released or stored, so the caller still
		/// holds hReplacementInst.
		/// </summary>
		public bool ReplaceLayerItem(string sName, SGGameUtils.SGGameObject hReplacementInst)
		{
			bool bResult = false;

			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				if (m_hLayerItemArray[i].hGameObject.name == sName)
				{
					m_hLayerItemArray[i].Release();
					m_hLayerItemArray[i] = hReplacementInst;

					bResult = true;

					break;
				}
			}

			return bResult;
		}

		/// <summary>
		/// Returns the cached holder X, which Update only eases toward its target, so it can lag
		/// the scroll offset by a few frames.
		/// </summary>
		public float GetScrollOffsetX()
		{
			return m_hLayerHolder.hTransitionData.vPosition.x;
		}

		/// <summary>
		/// Unlike Update this applies the position at once with no easing; for example, offset 100
		/// with a scaler of 0.5 puts the holder at X 50.
		/// </summary>
		public virtual void SetScrollOffsetX(float fScrollOffset)
		{
			m_hLayerHolder.hTransitionData.vPosition.x = fScrollOffset * LAYER_PARALLAX_SCALER[m_nLayerIndex];
			m_hLayerHolder.hTransform.localPosition = m_hLayerHolder.hTransitionData.vPosition;
		}

		/// <summary>
		/// Only stores the angle. Items change on the next ApplyItemContinuousRotation, and only
		/// while m_bItemContinuousRotation is set.
		/// </summary>
		public void SetItemContinuousRotation(float fValue)
		{
			m_fItemContinuousRotation = fValue;
		}

		public void ApplyItemContinuousRotation()
		{
			// Update and both transition updates call this, so the frame stamp stops a second pass
			// in the same frame. The angle is absolute about Z, so a caller must advance the value
			// itself to make items spin.
			if (!m_bItemContinuousRotation || m_nAppliedItemContinuousRotationFrameIndex == Time.frameCount)
			{
				return;
			}

			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				// Bit 0x10 picks the rotating items; the same bit also exempts them from
				// horizontal culling.
				if ((m_hLayerItemFlags[i] & 0x10) != 0)
				{
					m_hLayerItemArray[i].hTransitionData.qRotation = Quaternion.Euler(0, 0, m_fItemContinuousRotation);
					m_hLayerItemArray[i].hTransform.localRotation = m_hLayerItemArray[i].hTransitionData.qRotation;
				}
			}

			m_nAppliedItemContinuousRotationFrameIndex = Time.frameCount;
		}

		/// <summary>
		/// Only layer index 5 can hide anything. The test checks the box's left edge (fWorldPosX -
		/// fHalfWidth) and its right edge separately: it returns true if an enabled item spans
		/// either edge and the item's top lies above the box bottom. For example, a box at X 100
		/// with half width 10 is hidden by an item spanning X 80 to 95 whose top is above
		/// fWorldPosY - fHalfHeight.
		/// </summary>
		public bool IsHiddenByForegroundLayer(float fWorldPosX, float fWorldPosY, float fHalfWidth, float fHalfHeight)
		{
			if (m_nLayerIndex != 5)
			{
				return false;
			}

			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				// Items disabled by the last culling pass are ignored, so the result depends on
				// when culling last ran.
				if (!m_hLayerItemArray[i].hRenderer.enabled)
				{
					continue;
				}

				// X adds the holder's scroll offset, but the vertical checks use the item's own Y
				// without the holder's Y.
				float fAbsPositionX = m_hLayerHolder.hTransitionData.vPosition.x + m_hLayerItemArray[i].hTransitionData.vPosition.x;

				if ((fAbsPositionX + (m_hLayerItemArray[i].vMinBounds.x) < (fWorldPosX - fHalfWidth)) &&
					(fAbsPositionX + (m_hLayerItemArray[i].vMaxBounds.x) > ((fWorldPosX - fHalfWidth))) &&
					(((m_hLayerItemArray[i].hTransitionData.vPosition.y + m_hLayerItemArray[i].vMaxBounds.y) > (fWorldPosY - fHalfHeight))))
				{
					return true;
				}
				else
				if ((fAbsPositionX + (m_hLayerItemArray[i].vMaxBounds.x) > (fWorldPosX + fHalfWidth)) &&
					(fAbsPositionX + (m_hLayerItemArray[i].vMinBounds.x) < ((fWorldPosX + fHalfWidth))) &&
					(((m_hLayerItemArray[i].hTransitionData.vPosition.y + m_hLayerItemArray[i].vMaxBounds.y) > (fWorldPosY - fHalfHeight))))
				{
					return true;
				}
			}

			return false;
		}

		public virtual void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			// A hidden layer skips culling as well, so its renderers keep whatever state they had.
			if (m_bHidden)
			{
				return;
			}

			// horizontal parallax
			m_hLayerHolder.hTransitionData.vPosition.x = Mathf.Lerp(m_hLayerHolder.hTransitionData.vPosition.x, fScrollOffset * LAYER_PARALLAX_SCALER[m_nLayerIndex], Mathf.Clamp01(fDeltaTime * 32.0f));

			// vertical walking
			m_hLayerHolder.hTransitionData.vPosition.y = GameLogic.GetCurrentWalkingHeight(m_nLayerIndex);
			// Both axes are computed in hTransitionData and copied to the transform in one write.
			// The X lerp above moves clamp(dt*32) of the remaining gap, about 0.53 at 60 fps, and
			// snaps once dt reaches 1/32 s.
			m_hLayerHolder.hTransform.localPosition = m_hLayerHolder.hTransitionData.vPosition;

			// Culling comes after the holder move so the bounds checks see this frame's scroll
			// position.
			ApplyCulling();
			ApplyItemContinuousRotation();
		}

		/// <summary>
		/// Treats ±(GAMESCENE_HALFWIDTH + 8) around zero as the visible band. An item is disabled
		/// only when its whole extent lies beyond one side of that band; every other item is
		/// enabled, unless it carries ITEMFLAG_MYLING_TEARS while the tears are not visible. Such
		/// an item is not touched and keeps its current renderer state.
		/// </summary>
		protected virtual void ApplyCulling()
		{
			// we don't have to apply culling if the layer is not visible
			// also we don't have to apply culling everyframe so enforce culling once per frame

			if (m_bHidden || m_nAppliedCullingFrameIndex == Time.frameCount)
			{
				return;
			}

			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				float fAbsPositionX = m_hLayerHolder.hTransitionData.vPosition.x + m_hLayerItemArray[i].hTransitionData.vPosition.x;

				// continue with all accepted global items

				if ((m_hLayerItemFlags[i] & 0x10) == 0)
				{
					// skip culling for all rotated items as their pivoting causes computation errors

					if ((fAbsPositionX + m_hLayerItemArray[i].vMinBounds.x) > (8.0f + DeviceSpecific.GAMESCENE_HALFWIDTH) || (fAbsPositionX + m_hLayerItemArray[i].vMaxBounds.x) < (-8.0f - DeviceSpecific.GAMESCENE_HALFWIDTH))
					{
						// out of view, cull it
						m_hLayerItemArray[i].hRenderer.enabled = false;

						continue;
					}
				}

				// regular visible item, if it has the flag ITEMFLAG_MYLING_TEARS only render it when it's visible

				if ((m_hLayerItemFlags[i] & ITEMFLAG_MYLING_TEARS) == 0 || GameLogic.EpisodeHandler.IsMylingTearsVisible())
				{
					m_hLayerItemArray[i].hRenderer.enabled = true;
				}
			}

			// This stamp is shared with ApplyTransitionCulling, so whichever of the two runs first
			// in a frame blocks the other.
			m_nAppliedCullingFrameIndex = Time.frameCount;
		}

		/// <summary>
		/// Works like ApplyCulling, but the transitions scale and move m_hLayerParent, so positions
		/// and extents are multiplied by the parent scale. An item is also culled when its top
		/// falls below Y -200.
		/// </summary>
		protected virtual void ApplyTransitionCulling(SGPath hPath)
		{
			// we don't have to apply culling if the layer is not visible
			// also we don't have to apply culling everyframe so enforce culling once per frame

			if (m_bHidden || m_nAppliedCullingFrameIndex == Time.frameCount)
			{
				return;
			}

			for (int i = 0; i < m_nLayerItemCount; i++)
			{
				// parent related transforms have to be applied in the culling part as well

				float fAbsPositionX = (m_hLayerHolder.hTransitionData.vPosition.x + m_hLayerItemArray[i].hTransitionData.vPosition.x) * m_hLayerParent.hTransitionData.vScale.x;
				// Y is the parent's Y plus the item's Y scaled by the parent; the holder's Y is
				// not part of it.
				float fAbsPositionY = m_hLayerParent.hTransitionData.vPosition.y + (m_hLayerItemArray[i].hTransitionData.vPosition.y * m_hLayerParent.hTransitionData.vScale.y);
				// The item's X scale times the parent's X scale gives the factor applied to the
				// bounds below.
				float fAbsPositionScaleX = m_hLayerParent.hTransitionData.vScale.x * m_hLayerItemArray[i].hTransitionData.vScale.x;

				if ((m_hLayerItemFlags[i] & 0x10) == 0)
				{
					// skip culling for all rotated items as their pivoting causes computation errors

					if (fAbsPositionX + fAbsPositionScaleX * m_hLayerItemArray[i].vMinBounds.x > (8.0f + DeviceSpecific.GAMESCENE_HALFWIDTH) ||
						fAbsPositionX + fAbsPositionScaleX * m_hLayerItemArray[i].vMaxBounds.x < (-8.0f - DeviceSpecific.GAMESCENE_HALFWIDTH) || fAbsPositionY + fAbsPositionScaleX * m_hLayerItemArray[i].vMaxBounds.y < -200.0f)
					{
						// out of view, cull it
						m_hLayerItemArray[i].hRenderer.enabled = false;

						continue;
					}
				}

				// regular visible item, if it has the flag ITEMFLAG_MYLING_TEARS only render it when it's visible

				if ((m_hLayerItemFlags[i] & ITEMFLAG_MYLING_TEARS) == 0 || GameLogic.EpisodeHandler.IsMylingTearsVisible())
				{
					m_hLayerItemArray[i].hRenderer.enabled = true;
				}
			}

			m_nAppliedCullingFrameIndex = Time.frameCount;
		}

		/// <summary>
		/// t is fTransitionValue; each layer index gets its own move, scale or spread. Layer 3
		/// changes only its parent, which is written at once, while layers 2, 4 and 5 change item
		/// data that is written after culling.
		/// </summary>
		public virtual void UpdateDuringBackTransition(float fTransitionValue, SGPath hPath)
		{
			if (m_bHidden)
			{
				return;
			}

			switch (m_nLayerIndex)
			{
				case 2:
				{
					// fade & shift
					float fArtScale = 0.6f + (GameUtils.GetSmoothInterpolator((1.0f - fTransitionValue) / 0.6f) * 0.4f);
					float fArtOffsetY = (1.0f - fArtScale) * -460;

					m_hLayerParent.hTransitionData.vPosition.y = fArtOffsetY;
					m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						// The scale goes only into hTransitionData here; the transform gets it
						// after culling, and only while the item is enabled.
						m_hLayerItemArray[i].hTransitionData.vScale.x = m_hLayerItemArray[i].hTransitionData.vScale.y = fArtScale;

						m_hLayerItemFlags[i] |= ITEMFLAG_RESTORE_SCALE;
					}

					break;
				}

				case 3:
				{
					// The input is remapped by (t - 0.3) * 1.5, so t = 0.3 maps to 0 and t ≈ 0.967
					// maps to 1 before smoothing.
					fTransitionValue = GameUtils.GetSmoothInterpolator((fTransitionValue - 0.3f) * 1.5f);

					// shift up and back & scale
					m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * -56.0f;
					m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

					// With smoothed value s the parent scale is 0.8 + 0.2(1 - s), from 1.0 at s =
					// 0 to 0.8 at s = 1, while Y drops to s * -56.
					m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 0.8f + ((1.0f - fTransitionValue) * 0.2f);
					m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

					break;
				}

				case 4:
				{
					fTransitionValue = GameUtils.GetSmoothInterpolator((fTransitionValue - 0.3f) * 1.5f);

					// shift up and back & scale
					m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * -384.0f;
					m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

					// Scale runs from 1.0 at s = 0 down to 0.5 at s = 1, while the parent's Y
					// drops to s * -384.
					float fArtScale = 0.5f + ((1.0f - fTransitionValue) * 0.5f);

					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						m_hLayerItemArray[i].hTransitionData.vScale.x = m_hLayerItemArray[i].hTransitionData.vScale.y = fArtScale;

						m_hLayerItemFlags[i] |= ITEMFLAG_RESTORE_SCALE;
					}

					break;
				}

				case 5:
				{
					// spread out and up & maintain height
					float fTransitionValuePosX = GameUtils.GetSmoothInterpolator(fTransitionValue) * 512.0f;
					float fTransitionValuePosY = GameUtils.GetSmoothInterpolator(Mathf.Clamp01((fTransitionValue - 0.5f) * 2.0f)) * -256.0f;

					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						// Items without bit 0x02 are pushed sideways: the sign of the path
						// distance at their unscaled start X picks the side. Mathf.Sign returns 1
						// for zero, so an item at distance 0 moves right. Items with 0x02 move
						// only vertically.
						if ((m_hLayerItemFlags[i] & 0x02) == 0)
						{
							// Each call starts again from vTransitionInitialPos, so the offset
							// stays absolute and does not pile up across frames.
							m_hLayerItemArray[i].hTransitionData.vPosition.x = m_hLayerItemArray[i].vTransitionInitialPos.x;
							m_hLayerItemArray[i].hTransitionData.vPosition.x += (Mathf.Sign(hPath.GetDistance(m_hLayerItemArray[i].vTransitionInitialPos.x / LAYER_PARALLAX_SCALER[5]))) * fTransitionValuePosX;
						}
						else
						{
							m_hLayerItemArray[i].hTransitionData.vPosition.y = m_hLayerItemArray[i].vTransitionInitialPos.y + fTransitionValuePosY;
						}
					}

					break;
				}
			}

			// Culling runs after the new values are in hTransitionData but before they reach the
			// transforms, so a culled item keeps its old transform.
			ApplyTransitionCulling(hPath);

			switch (m_nLayerIndex)
			{
				case 2:
				case 4:
				{
					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						if (m_hLayerItemArray[i].hRenderer.enabled)
						{
							m_hLayerItemArray[i].hTransform.localScale = m_hLayerItemArray[i].hTransitionData.vScale;
						}
					}

					break;
				}

				case 5:
				{
					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						if (m_hLayerItemArray[i].hRenderer.enabled)
						{
							m_hLayerItemArray[i].hTransform.localPosition = m_hLayerItemArray[i].hTransitionData.vPosition;
						}
					}

					break;
				}
			}

			ApplyItemContinuousRotation();
		}

		/// <summary>
		/// Mirrors the back transition with a different move per layer index, again culling before
		/// any item transform is written.
		/// </summary>
		public virtual void UpdateDuringFrontTransition(float fTransitionValue, SGPath hPath)
		{
			if (m_bHidden)
			{
				return;
			}

			switch (m_nLayerIndex)
			{
				case 2:
				{
					// shift down
					m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * -512.0f;
					m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

					// spread out
					float fSpreadValue = GameUtils.GetSmoothInterpolator(fTransitionValue) * 400.0f;

					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						m_hLayerItemArray[i].hTransitionData.vPosition.x = m_hLayerItemArray[i].vTransitionInitialPos.x;
						m_hLayerItemArray[i].hTransitionData.vPosition.x += (Mathf.Sign(hPath.GetDistance(m_hLayerItemArray[i].vTransitionInitialPos.x / LAYER_PARALLAX_SCALER[2]))) * fSpreadValue;
					}

					break;
				}

				case 3:
				{
					// shift up
					m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * hPath.GetFrontTransitionGroundOffsetY();
					m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

					// scale
					m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1.0f + fTransitionValue;
					m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

					break;
				}

				case 4:
				{
					// shift up and back
					m_hLayerParent.hTransitionData.vPosition.y = (fTransitionValue * hPath.GetFrontTransitionGroundOffsetY()) + (Mathf.Clamp01(fTransitionValue - 0.3f) * -512.0f);
					m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

					// scale
					m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1.0f + fTransitionValue;
					m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

					// spread out
					float fSpreadValue = GameUtils.GetSmoothInterpolator(fTransitionValue - 0.3f) * 360.0f;

					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						m_hLayerItemArray[i].hTransitionData.vPosition.x = m_hLayerItemArray[i].vTransitionInitialPos.x;
						m_hLayerItemArray[i].hTransitionData.vPosition.x += (Mathf.Sign(hPath.GetDistance(m_hLayerItemArray[i].vTransitionInitialPos.x / LAYER_PARALLAX_SCALER[4]))) * fSpreadValue;
					}

					break;
				}

				case 5:
				{
					// spread out & shift down
					float fTransitionValuePosX = GameUtils.GetSmoothInterpolator(fTransitionValue) * 512.0f;
					float fTransitionValuePosY = GameUtils.GetSmoothInterpolator(fTransitionValue) * -256.0f;

					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						// Both item groups spread sideways; items with 0x02 spread at a quarter of
						// the rate and also drop by up to 256 as smooth(t) rises.
						if ((m_hLayerItemFlags[i] & 0x02) == 0)
						{
							m_hLayerItemArray[i].hTransitionData.vPosition.x = m_hLayerItemArray[i].vTransitionInitialPos.x;
							m_hLayerItemArray[i].hTransitionData.vPosition.x += (Mathf.Sign(hPath.GetDistance(m_hLayerItemArray[i].vTransitionInitialPos.x / LAYER_PARALLAX_SCALER[5]))) * fTransitionValuePosX;
						}
						else
						{
							m_hLayerItemArray[i].hTransitionData.vPosition.x = m_hLayerItemArray[i].vTransitionInitialPos.x;
							m_hLayerItemArray[i].hTransitionData.vPosition.x += (Mathf.Sign(hPath.GetDistance(m_hLayerItemArray[i].vTransitionInitialPos.x / LAYER_PARALLAX_SCALER[5]))) * fTransitionValuePosX * 0.25f;

							m_hLayerItemArray[i].hTransitionData.vPosition.y = m_hLayerItemArray[i].vTransitionInitialPos.y + fTransitionValuePosY;
						}
					}

					break;
				}
			}

			ApplyTransitionCulling(hPath);

			switch (m_nLayerIndex)
			{
				case 3:
				{
					// darken
					float fColorValue = 1.0f - fTransitionValue;
					// The colour runs from 1.0 at t = 0 to 0.5 at t = 1; for example, t = 0.4
					// gives 0.5 + 0.6 * 0.5 = 0.8.
					fColorValue = 0.5f + (fColorValue * 0.5f);

					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						// An item darkens when it is enabled and flagged 0x04, or once it already
						// carries 0x08. The second case keeps it darkening on frames when culling
						// has disabled it.
						if ((m_hLayerItemArray[i].hRenderer.enabled && (m_hLayerItemFlags[i] & 0x04) != 0) || (m_hLayerItemFlags[i] & 0x08) != 0)
						{
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLayerItemArray[i], fColorValue);

							// set flag to continue darken if initially not rendered
							m_hLayerItemFlags[i] |= 0x08;
						}
					}

					break;
				}

				// Layer 3 is not listed here because its front transition moves only the parent,
				// which is written above.
				case 2:
				case 4:
				case 5:
				{
					for (int i = 0; i < m_nLayerItemCount; i++)
					{
						if (m_hLayerItemArray[i].hRenderer.enabled)
						{
							m_hLayerItemArray[i].hTransform.localPosition = m_hLayerItemArray[i].hTransitionData.vPosition;
						}
					}
					break;
				}
			}

			ApplyItemContinuousRotation();
		}
	}

	/// <summary>
	/// Keeps a hidden flag, an in-progress flag and two 0-to-1 values that callers read through the
	/// getters. Reset, Show and OnTransitionComplete set them to their end values, and
	/// UpdateDuringBackTransition animates them and the fog.
	/// </summary>
	public class SGRaaEntranceRoom : SGGameLogic.SGRoom
	{
		private const int RAAENTRANCE_FOG_TOTALCOUNT = 2;

		/// <summary>
		/// Starts as true, matching the Hide() call at the end of the constructor.
		/// </summary>
		private bool m_bRaaEntranceRoomHidden = true;

		private bool m_bRaaEntranceTransitionInProgress;
		private float m_fRaaEntranceTransitionValue;
		private float m_fRaaEntranceTransitionAmbientColor;

		private SGCustomFogLayer[] m_hRaaEntranceFogArray;

		public SGRaaEntranceRoom()
		{
			// empty
		}

		public SGRaaEntranceRoom(int nEnvType, int nBgndType, int nRoomIndex)
		{
			// The shared GameLogic and GameUtils statics are looked up on the "core" object only
			// when still null, so only the first room pays for the lookup.
			if (SGRoom.GameLogic == null)
			{
				SGRoom.GameLogic = (SGGameLogic)(GameObject.Find("core")).GetComponent("SGGameLogic");
			}

			if (SGRoom.GameUtils == null)
			{
				SGRoom.GameUtils = (SGGameUtils)(GameObject.Find("core")).GetComponent("SGGameUtils");
			}

			GameObject gameWorldRoot = GameObject.Find("gameworld");

			m_nEnvType = nEnvType;
			m_nBgndType = nBgndType;
			m_nRoomIndex = nRoomIndex;

			// Array slots 0 to 2 hold layer indices 2, 3 and 5. The boundary layer in slot 1 is
			// therefore the SGRaaEntranceLayer with layer index 3.
			m_nLayerCount = 3;
			m_nBoundaryLayerIndex = 1;

			// The room index is made relative to its environment's offset. The parent name below
			// adds one and pads it to two digits, so relative index 4 gives the suffix "05".
			int nRelativeRoomIndex = m_nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[m_nEnvType];

			m_hRoomParent = SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject(SGGameLogic.ENV_PREFIX_TABLE[m_nEnvType] + (nRelativeRoomIndex + 1).ToString("d2"));
			m_hRoomParent.hTransform.parent = gameWorldRoot.transform;

			m_hLayerArray = new SGLayer[m_nLayerCount];

			m_hLayerArray[0] = new SGLayer(m_nEnvType, m_nRoomIndex, 2, m_hRoomParent);
			m_hLayerArray[1] = new SGRaaEntranceLayer(m_nEnvType, m_nRoomIndex, 3, m_hRoomParent);
			m_hLayerArray[2] = new SGLayer(m_nEnvType, m_nRoomIndex, 5, m_hRoomParent);

			// make ground layer opaque

			SGGameUtils.SGGameObject hGroundLayerItem = m_hLayerArray[1].GetLayerItem("layer30_ground");

			SGRoom.GameLogic.SwitchToOpaqueMaterial(hGroundLayerItem);

			// setup custom fog

			m_hRaaEntranceFogArray = new SGCustomFogLayer[RAAENTRANCE_FOG_TOTALCOUNT];

			m_hRaaEntranceFogArray[0] = new SGCustomFogLayer(m_hRoomParent.hGameObject, "raaentrancefog", 0.5f, 0.5f, -40.0f, 0.0f, 1.0f, 1.0f, Color.white, false);
			// The second fog layer has the same settings as the first except the two leading
			// values, which are negated.
			m_hRaaEntranceFogArray[1] = new SGCustomFogLayer(m_hRoomParent.hGameObject, "raaentrancefog", -0.5f, -0.5f, -40.0f, 0.0f, 1.0f, 1.0f, Color.white, false);

			// hide this room environment

			Hide();
		}

		/// <summary>
		/// Jumps straight to an end state, 0 when hidden and 1 when shown, and clears the
		/// in-progress flag; the fog is left unchanged here.
		/// </summary>
		public override void Reset(bool bHidden)
		{
			m_bRaaEntranceRoomHidden = bHidden;
			m_bRaaEntranceTransitionInProgress = false;

			m_fRaaEntranceTransitionValue = bHidden ? 0.0f : 1.0f;
			m_fRaaEntranceTransitionAmbientColor = bHidden ? 0.0f : 1.0f;
		}

		/// <summary>
		/// After the base Show, the entrance counts as visible only when the active room index is
		/// 0x0c, and the fog is set fully on or off to match.
		/// </summary>
		public override void Show()
		{
			// base call

			base.Show();

			// raa room specific handling

			m_bRaaEntranceRoomHidden = !(SGRoom.GameLogic.GetActiveRoomIndex() == 0x0c);

			// custom fog

			for (int i = 0; i < RAAENTRANCE_FOG_TOTALCOUNT; i++)
			{
				m_hRaaEntranceFogArray[i].ApplyFade(m_bRaaEntranceRoomHidden ? 0.0f : 1.0f);
			}
		}

		public bool IsRaaEntranceRoomHidden()
		{
			return m_bRaaEntranceRoomHidden;
		}

		public bool IsRaaEntranceTransitionInProgress()
		{
			return m_bRaaEntranceTransitionInProgress;
		}

		public float GetRaaEntranceTransitionValue()
		{
			return m_fRaaEntranceTransitionValue;
		}

		public float GetRaaEntranceTransitionAmbientColor()
		{
			return m_fRaaEntranceTransitionAmbientColor;
		}

		/// <summary>
		/// Snaps the flags, both values and the fog to the end state given by bHide, and ends the
		/// in-progress state.
		/// </summary>
		public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
		{
			// base call

			base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);

			// raa room specific handling

			m_bRaaEntranceRoomHidden = bHide;
			m_bRaaEntranceTransitionInProgress = false;

			m_fRaaEntranceTransitionValue = bHide ? 0.0f : 1.0f;
			m_fRaaEntranceTransitionAmbientColor = bHide ? 0.0f : 1.0f;

			// custom fog

			for (int i = 0; i < RAAENTRANCE_FOG_TOTALCOUNT; i++)
			{
				m_hRaaEntranceFogArray[i].ApplyFade(bHide ? 0.0f : 1.0f);
			}
		}

		public override void UpdateDuringBackTransition(float fTransitionValue, SGPath hPath)
		{
			// update flags and values

			m_bRaaEntranceTransitionInProgress = true;
			// The entrance is hidden once t passes 0.5, so it fades out as the transition value
			// rises. The in-progress flag stays true until OnTransitionComplete or Reset clears
			// it.
			m_bRaaEntranceRoomHidden = (fTransitionValue > 0.5f);

			if (m_bRaaEntranceRoomHidden)
			{
				m_fRaaEntranceTransitionValue = 0.0f;
				m_fRaaEntranceTransitionAmbientColor = 0.0f;
			}
			else
			{
				// For t ≤ 0.5 the interpolator gets (0.5 - t) * 2, so t = 0.25 feeds 0.5 and t = 0
				// feeds 1. The ambient value is value / 0.1 clamped, so it reaches 1 once the
				// value hits 0.1; a value of 0.05 gives 0.5.
				m_fRaaEntranceTransitionValue = SGRoom.GameUtils.GetSmoothInterpolator(-((fTransitionValue - 0.5f) / 0.5f));
				m_fRaaEntranceTransitionAmbientColor = Mathf.Clamp01(m_fRaaEntranceTransitionValue / 0.1f);
			}

			// custom fog

			for (int i = 0; i < RAAENTRANCE_FOG_TOTALCOUNT; i++)
			{
				// The fog follows the faster ambient value rather than the smoothed transition
				// value.
				m_hRaaEntranceFogArray[i].ApplyFade(m_fRaaEntranceTransitionAmbientColor);
			}

			// update all layers

			for (int i = 0; i < m_nLayerCount; i++)
			{
				m_hLayerArray[i].UpdateDuringBackTransition(fTransitionValue, hPath);
			}
		}
	}

	public partial class SGRaaEntranceLayer : SGLayer
	{
    	/// <summary>
    	/// Slot constants counting up from 0, with RAAENTRANCE_LAYER_COUNT set to their total of
    	/// four.
    	/// </summary>
    	private const int RAAENTRANCE_LAYER_GROUND = 0;
		private const int RAAENTRANCE_LAYER_ITEMS_01 = 1;
		private const int RAAENTRANCE_LAYER_ITEMS_02 = 2;
		private const int RAAENTRANCE_LAYER_ITEMS_03 = 3;
		private const int RAAENTRANCE_LAYER_COUNT = 4;

		private ITEMHOLDER[] m_hItemHolderArray;

		public SGRaaEntranceLayer()
		{
		}
	}
}
