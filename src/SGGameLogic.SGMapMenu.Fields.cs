/*
 * Holds the constants and per-instance state of a map menu nested inside SGGameLogic. The state
 * covers the map and its background parts, a pinpoint marker with its circle and paths, hover
 * highlights with a tooltip, and a secret-login group with alpha, flicker and volume values. Fixed
 * counts size the groups of parts, pinpoint circles, locations and secret-login pieces.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
  public partial class SGMapMenu : SGCompanionMenu
  {
    private const int PINPOINT_CIRCLE_COUNT = 3;
    private const int SECRETLOGIN_PARTCOUNT = 13;
    private const float MAP_BASE_ALPHA = 0.9f;
    private const float PINPOINT_BASE_ALPHA = 0.6f;

    /// <summary>
    /// The part indices run from 0 to 3, and PART_COUNT is one past the last, so it matches the
    /// number of parts.
    /// </summary>
    private const int PART_BG_LEFT = 0;
    private const int PART_BG_RIGHT = 1;
    private const int PART_BG_GAMEVIEW_TOP = 2;
    private const int PART_BG_GAMEVIEW_BOTTOM = 3;
    private const int PART_COUNT = 4;

    /// <summary>
    /// The location indices run contiguously from 0 to 19, with LOCATION_COUNT = 20 one past the
    /// last. The numbers don't follow the name suffixes: for example, WOODS_06 is 2 while WOODS_02
    /// is 10.
    /// </summary>
    private const int LOCATION_CABIN = 0;
    private const int LOCATION_WOODS_01 = 1;
    private const int LOCATION_WOODS_06 = 2;
    private const int LOCATION_WOODS_05 = 3;
    private const int LOCATION_WOODS_07 = 4;
    private const int LOCATION_WOODS_08 = 5;
    private const int LOCATION_WOODS_09 = 6;
    private const int LOCATION_WINDMILL = 7;
    private const int LOCATION_GATE = 8;
    private const int LOCATION_RIVER = 9;
    private const int LOCATION_WOODS_02 = 10;
    private const int LOCATION_WOODS_03 = 11;
    private const int LOCATION_WOODS_04 = 12;
    private const int LOCATION_WOODS_10 = 13;
    private const int LOCATION_WOODS_11 = 14;
    private const int LOCATION_WOODS_12 = 15;
    private const int LOCATION_WOODS_13 = 16;
    private const int LOCATION_CELLAR_02 = 17;
    private const int LOCATION_GRAVEYARD_01 = 18;
    private const int LOCATION_GRAVEYARD_02 = 19;
    private const int LOCATION_COUNT = 20;

    private float m_fTimeSinceHighlightChange;
    /// <summary>
    /// -1 is below every valid zero-based index, so at start it matches no entry.
    /// </summary>
    private int m_nHighlightIndex = -1;

    private SGGameUtils.SGGameObject m_hMap;
    private SGGameUtils.SGGameObject[] m_hPartArray;

    private float m_fPinPointTimer;
    private float m_fPinPointCircleAlpha;
    private SGGameUtils.SGGameObject m_hPinPoint;
    private SGGameUtils.SGGameObject m_hPinPointCircle;
    private SGMapPinpointPath[] m_hPinPointPathArray;

    private float[] m_hHighlightAlpha;
    /// <summary>
    /// default(RaycastHit) starts with every field zeroed, before any cast fills it.
    /// </summary>
    private RaycastHit m_hHighlightHit = default(RaycastHit);
    private SGGameUtils.SGGameObject[] m_hHighlightArray;
    private float m_fHighlightTooltipAlpha;
    private SGGameUI.SGTextRect m_hHighlightTooltipDesc;
    private SGGameUI.SGTextRect m_hHighlightTooltipHeader;
    /// <summary>
    /// The ray starts at z = -320 and points along +z. Unity's Ray normalizes its direction, so the
    /// 100 doesn't set a cast distance.
    /// </summary>
    private Ray m_hHighlightRay = new Ray(new Vector3(0f, 0f, -320f), new Vector3(0f, 0f, 100f));
    private SGGameUtils.SGGameObject m_hHighlightRayCastParent;
    private SGGameUtils.SGGameObject[] m_hHighlightRayCastArray;

    private float m_fSecretLoginVolume;
    private float[] m_hSecretLoginAlpha;
    private float m_fSecretFlickerValue;
    private float m_fTimeSinceSecretFlicker;
    private SGGameUtils.SGGameObject[] m_hSecretLoginArray;
    /// <summary>
    /// Two zero vectors are allocated once here rather than on each use.
    /// </summary>
    private Vector2[] m_hSecretLoginTempDist = new Vector2[] { Vector2.zero, Vector2.zero };
  }
}
