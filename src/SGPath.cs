/*
 * Describes one doorway on a room's horizontal axis: its type (0 named forward, 1 named reverse),
 * its room, its x position and a link to the path it leads to, plus distance tests for reach and
 * spacing.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public class SGPath
	{
		public const int PATHTYPE_FORWARD = 0;

		public const int PATHTYPE_REVERSE = 1;

		private const float PATH_ACCESS_HALFWIDTH = 224f;

		private const float MIN_DISTANCE_BETWEEN_PATHS = 464f;

		/// <summary>
		/// The parameterless constructor leaves type, path and room at -1.
		/// </summary>
		private int m_nType = -1;

		private int m_nPathIndex = -1;

		private int m_nRoomIndex = -1;

		private float m_fPositionX;

		private float m_fFrontTransitionGroundOffsetY;

		private SGPath m_hDestPath;

		public SGPath()
		{
		}

		public SGPath(int nPathIndex, int nRoomIndex, int nType, float fX)
		{
			m_nType = nType;
			m_fPositionX = fX;
			m_nPathIndex = nPathIndex;
			m_nRoomIndex = nRoomIndex;
		}

		public void SetDestPath(SGPath hInst)
		{
			m_hDestPath = hInst;
		}

		public SGPath GetDestPath()
		{
			return m_hDestPath;
		}

		public int GetPathType()
		{
			return m_nType;
		}

		public int GetPathIndex()
		{
			return m_nPathIndex;
		}

		public int GetRoomIndex()
		{
			return m_nRoomIndex;
		}

		public float GetPositionX()
		{
			return m_fPositionX;
		}

		/// <summary>
		/// This value is signed: positive when fX lies to the right of the path.
		/// </summary>
		public float GetDistance(float fX)
		{
			return fX - m_fPositionX;
		}

		/// <summary>
		/// Paths of another type never count as too close. The literal 464 matches
		/// MIN_DISTANCE_BETWEEN_PATHS.
		/// </summary>
		public bool IsPositionToClose(int nType, float fX)
		{
			if (m_nType != nType)
			{
				return false;
			}
			return Mathf.Abs(m_fPositionX - fX) < 464f;
		}

		public bool IsAccessible(int nType, float fX)
		{
			if (m_nType != nType)
			{
				return false;
			}
			return Mathf.Abs(m_fPositionX - fX) < 224f;
		}

		/// <summary>
		/// This maps offset to [-1, 1]; for example, 112 units right gives 0.5 and anything beyond
		/// ±224 clamps.
		/// </summary>
		public float GetAccessibility(float fX)
		{
			return Mathf.Clamp((fX - m_fPositionX) / 224f, -1f, 1f);
		}

		public float GetFrontTransitionGroundOffsetY()
		{
			return m_fFrontTransitionGroundOffsetY;
		}

		public void SetFrontTransitionGroundOffsetY(float fOffset)
		{
			// Only type 0 paths store the offset; for others the call is ignored and the getter
			// keeps returning 0.
			if (m_nType == 0)
			{
				m_fFrontTransitionGroundOffsetY = fOffset;
			}
		}
	}
}
