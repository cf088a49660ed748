/*
 * Bundles the per-frame services of the game into one component: input from the mouse buttons
 * treated as touches, pooled audio playback, sprite-sheet animation and mesh helpers, keyframed
 * transition animations read from binary resources, and quads gathered into shared batch meshes.
 * ScriptInit builds the four handlers, and OnEarlyUpdate (input) and OnUpdate (audio, batch
 * commit, sprite animation) then drive them, so ScriptInit has to run first. The handlers reach
 * one another and the scene through GameObject.Find: "core" holds this component, and the
 * game-object handler reaches the batch handler through it. Batch geometry is written into plain
 * arrays marked by dirty flags, and those arrays are pushed to their meshes once per frame when
 * the batch handler updates.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class SGGameUtils : MonoBehaviour
{
    /// <summary>
    /// The handlers are plain objects, not components, and stay null until ScriptInit runs;
    /// OnEarlyUpdate and OnUpdate dereference them without a check.
    /// </summary>
    public SGInputHandler		    InputHandler;
    public SGAudioHandler 		    AudioHandler;
    public SGBatchHandler 		    BatchHandler;
    public SGGameObjectHandler 	    GameObjectHandler;
    /// <summary>
    /// Only ScriptInit sets this to true; nothing in these classes reads it, so any guard against
    /// early updates has to be done by the caller.
    /// </summary>
    public bool					    m_bScriptInitiated = false;

    /// <summary>
    /// Every handler constructor runs scene lookups. The audio handler needs "core", "device",
    /// "maincamera/audio" and the pfAudio prefab, and the batch handler needs every batch parent
    /// path, so a missing object throws here. BatchHandler is assigned before GameObjectHandler is
    /// built, and the game-object handler later reads BatchHandler through the "core" component.
    /// </summary>
    public void ScriptInit()
    {
        InputHandler		= new SGInputHandler();
        AudioHandler		= new SGAudioHandler();
        BatchHandler		= new SGBatchHandler();
        GameObjectHandler	= new SGGameObjectHandler();
        m_bScriptInitiated	= true;
    }
    /// <summary>
    /// Only input is refreshed here, so touch state for the frame can be read by game logic that
    /// runs before OnUpdate is called.
    /// </summary>
    public void OnEarlyUpdate(float fDeltaTime)
    {
        InputHandler.OnUpdate(fDeltaTime);
    }
    /// <summary>
    /// The order is audio, then batch CommitData, then sprite animation. UVs that sprite animation
    /// writes into batch arrays during this call therefore reach the batch mesh in the next frame's
    /// commit, not this one.
    /// </summary>
    public void OnUpdate(float fDeltaTime)
    {
        AudioHandler.OnUpdate(fDeltaTime);
        BatchHandler.OnUpdate(fDeltaTime);
        GameObjectHandler.OnUpdate(fDeltaTime);
    }
    /// <summary>
    /// Eases the clamped input along half a sine wave. 0 gives (sin(-1.57)+1)/2, about 0; 0.5 gives
    /// (sin(0)+1)/2 = 0.5; 1 gives (sin(1.57)+1)/2, about 1. Values outside 0..1 are clamped first,
    /// so the curve is flat beyond the ends.
    /// </summary>
    public float GetSmoothInterpolator(float fValue)
    {
        float fClamped = Mathf.Clamp01(fValue);
        return (Mathf.Sin(-1.57f + 3.14f * fClamped) + 1.0f) * 0.5f;
    }
    /// <summary>
    /// Standard 2D rotation by fAngle degrees, counter-clockwise for positive angles. Rotating (1,
    /// 0) by 90 gives roughly (0, 1), and by 180 gives roughly (-1, 0). The result goes only into
    /// vResult; the inputs are not changed.
    /// </summary>
    public void GetRotatedVector2D(float fX, float fY, float fAngle, ref Vector2 vResult)
    {
        float fRadians	= Mathf.Deg2Rad * fAngle;
        vResult.x		= fX * Mathf.Cos(fRadians) - fY * Mathf.Sin(fRadians);
        vResult.y		= fX * Mathf.Sin(fRadians) + fY * Mathf.Cos(fRadians);
    }
    public void GetTimeFormattedStringFromValue(int nValue, ref string sOut)
    {
        // value in hundredths of a second: minutes.seconds.hundredths
        int nMinutes	= nValue / 6000;
        // Seconds are whatever remains after the whole minutes are removed, divided by 100.
        int nSeconds	= (nValue - nMinutes * 6000) / 100;
        // Example: 12345 gives 2 minutes (12000), then 345 / 100 = 3 seconds, leaving 45
        // hundredths, which prints as "02.03.45".
        int nHundredths	= nValue - nMinutes * 6000 - nSeconds * 100;
        // "d02" sets a minimum width, so 100 or more minutes prints with three or more digits
        // rather than wrapping.
        sOut			= nMinutes.ToString("d02") + "." + nSeconds.ToString("d02") + "." + nHundredths.ToString("d02");
    }
    /// <summary>
    /// Splits a count of seconds into days, hours, minutes and seconds by successive subtraction.
    /// Example: 90061 gives 1 day (86400), leaving 3661, which is 1 hour, then 61 seconds, which is
    /// 1 minute and 1 second.
    /// </summary>
    public void GetDaysHoursMinutesSecondsFromValue(int nValue, ref int nDays, ref int nHours, ref int nMinutes, ref int nSeconds)
    {
        nDays		= nValue / 86400;
        nHours		= (nValue - nDays * 86400) / 3600;
        nMinutes	= (nValue - nDays * 86400 - nHours * 3600) / 60;
        nSeconds	= nValue - nDays * 86400 - nHours * 3600 - nMinutes * 60;
    }
    /// <summary>
    /// Builds the output one character at a time, and the result always goes to sOut. When c does
    /// not occur, the first loop copies all of sIn and nothing is inserted. Example: "x=#!" with c
    /// '#' and 5 gives "x=5!".
    /// </summary>
    public void ReplaceCharacterInStringWithValue(string sIn, ref string sOut, char c, int nValue)
    {
        // replaces the first occurrence of c only
        sOut			= string.Empty;
        // -1 marks "not found" so the second phase can be skipped; a null sIn throws at
        // sIn.Length.
        int nFoundIndex	= -1;
        for (int i = 0; i < sIn.Length; i++)
        {
            if (sIn[i] == c)
            {
                nFoundIndex = i;
                break;
            }
            // Characters before the first match are appended here; the loop stops at the match, so
            // the match itself is never copied.
            sOut += sIn[i];
        }

        // The matched character is replaced by the decimal text of nValue, and everything after
        // it, including later copies of c, is copied unchanged.
        if (nFoundIndex != -1)
        {
            sOut += nValue.ToString();
            for (int i = nFoundIndex + 1; i < sIn.Length; i++)
            {
                sOut += sIn[i];
            }
        }
    }
    /// <summary>
    /// Forwards with bForceNoFlipAxis set to false.
    /// </summary>
    public SGTransitionAnimation2D CreateSGTransitionAnimation2DViaResource(string sResourceName, string sAnimName)
    {
        return CreateSGTransitionAnimation2DViaResource(sResourceName, sAnimName, false);
    }
    /// <summary>
    /// Reads "animations/cache/&lt;resource&gt;_&lt;anim&gt;" as a TextAsset and fills a new
    /// SGTransitionAnimation2D from its bytes through the BinaryReader overload of Serialize. When
    /// the asset is missing, the animation comes back uninitialised with zero keyframes rather than
    /// null, and GetLengthInSeconds then reports 0.
    /// </summary>
    public SGTransitionAnimation2D CreateSGTransitionAnimation2DViaResource(string sResourceName, string sAnimName, bool bForceNoFlipAxis)
    {
        string sPath						= "animations/cache/" + sResourceName + "_" + sAnimName;
        SGTransitionAnimation2D hAnimation	= new SGTransitionAnimation2D();
        UnityEngine.TextAsset hTextAsset	= (UnityEngine.TextAsset)Resources.Load(sPath, typeof(UnityEngine.TextAsset));
        if (hTextAsset != null)
        {
            // The reader wraps the asset's byte array in memory; closing the reader also closes
            // this stream.
            Stream oStream			= new MemoryStream(hTextAsset.bytes);
            BinaryReader hReader	= new BinaryReader(oStream);

            if (hReader != null)
            {
                hAnimation.Serialize(ref hReader);
                hReader.Close();
            }
        }
        // The asset is released after reading. The animation keeps only the floats it copied into
        // its own curve arrays, so it stays usable.
        Resources.UnloadAsset(hTextAsset);
        return hAnimation;
    }
    /// <summary>
    /// Forwards with bForceNoFlipAxis set to false.
    /// </summary>
    public SGTransitionAnimation2D CreateSGTransitionAnimation2DViaResource(string sResourceName, string sAnimObject, string sAnimName)
    {
        return CreateSGTransitionAnimation2DViaResource(sResourceName, sAnimObject, sAnimName, false);
    }
    /// <summary>
    /// Same as the two-name overload, except that the path has three underscore-joined parts:
    /// "animations/cache/&lt;resource&gt;_&lt;object&gt;_&lt;anim&gt;".
    /// </summary>
    public SGTransitionAnimation2D CreateSGTransitionAnimation2DViaResource(string sResourceName, string sAnimObject, string sAnimName, bool bForceNoFlipAxis)
    {
        string sPath						= "animations/cache/" + sResourceName + "_" + sAnimObject + "_" + sAnimName;
        SGTransitionAnimation2D hAnimation	= new SGTransitionAnimation2D();
        UnityEngine.TextAsset hTextAsset	= (UnityEngine.TextAsset)Resources.Load(sPath, typeof(UnityEngine.TextAsset));
        if (hTextAsset != null)
        {
            Stream oStream			= new MemoryStream(hTextAsset.bytes);
            BinaryReader hReader	= new BinaryReader(oStream);

            if (hReader != null)
            {
                hAnimation.Serialize(ref hReader);
                hReader.Close();
            }
        }
        Resources.UnloadAsset(hTextAsset);
        return hAnimation;
    }
	
    /// <summary>
    /// Tracks the left and right mouse buttons as up to two touches in a five-slot table. It picks
    /// one primary touch for the plain getters and lets special zones claim touches that begin
    /// inside them, so those touches are kept away from normal input.
    /// </summary>
    public class SGInputHandler
    {
        /// <summary>
        /// One slot of the touch table. nUID -1 means the slot is free; the mouse UIDs mark slots
        /// in use.
        /// </summary>
        struct TOUCHDESC
        {
            public int 			nUID;   // UID of touch, -1 if inactive
            public int			nFlags;	// FLAG_ACTIVE, FLAG_ACTIVE_BUT_IGNORED, FLAG_ENDED_OR_CANCELLED, special input flags
            /// <summary>
            /// Holds the Time.frameCount of the last refresh. IdentifyTouchEvents resets any
            /// occupied slot whose stamp is not the current frame.
            /// </summary>
            public int			nAliveIndex;
            /// <summary>
            /// vBeginPos feeds the swipe getters, vLastFramePos feeds the per-frame delta getters,
            /// and vCurrentPos feeds the position getters. All are in screen pixels from
            /// Input.mousePosition.
            /// </summary>
            public Vector2		vBeginPos;
            public Vector2		vCurrentPos;
            public Vector2		vLastFramePos;
            /// <summary>
            /// Returns the slot to the free state, including clearing every flag bit.
            /// </summary>
            public void			Reset() { this.nUID = -1; nFlags = 0; nAliveIndex = -1; vBeginPos = Vector2.zero; vCurrentPos = Vector2.zero; vLastFramePos = Vector2.zero; }
        };
        /*
          Special Zone:
	        Any zone that can be queried back to check for activity (buttons, sticks, dials...)
        */
        struct SPECIALZONE
        {
            /// <summary>
            /// The frame on which an UpdateSpecialZone call last touched this zone. The zone counts
            /// as alive until that stamp is more than SPECIAL_ZONE_ACTIVE_FRAMECOUNT frames old;
            /// the constructor's -1 keeps it dead until the first update.
            /// </summary>
            public int			nAliveIndex;
            /// <summary>
            /// The SPECIAL_INPUT bit that a touch starting inside this zone receives.
            /// </summary>
            public int			nSpecialFlag;
            /// <summary>
            /// Chooses between the rectangle test (half extents) and the circle test (fRadius). The
            /// extents are compared in pixels, because the pivot is converted from normalized to
            /// pixel coordinates when the zone is updated.
            /// </summary>
            public bool         bUseRect;
            public float        fRadius;
            public float        fHalfWidth;
            public float        fHalfHeight;
            public Vector2		vCurrentPivot;
        };
        /*
         manages 3 main types of inputs: normal inputs, special inputs, special zones
         normal input
            - no reserved flags
         special input (for analog-stick-Item-System)
            - special zones need to be ALIVE and have some special flags, any touch events outside of these cant make it
         vice versa - special zones RESERVE a certain type of input for themselves
         */
        private const int MAX_TOUCH_COUNT					= 5;
        /// <summary>
        /// Zone handles are never released, so at most 32 zones can be registered for the life of
        /// the handler.
        /// </summary>
        private const int MAX_SPECIAL_ZONE_COUNT			= 32;
        /// <summary>
        /// A zone updated on frame 100 still counts on frame 106 (100 &lt; 106 - 6 is false) but is
        /// skipped on frame 107 (100 &lt; 101).
        /// </summary>
        private const int SPECIAL_ZONE_ACTIVE_FRAMECOUNT	= 6;

        /// <summary>
        /// State bits in TOUCHDESC.nFlags. They share the field with the SPECIAL_INPUT bits, so
        /// every one of them is a distinct power of two.
        /// </summary>
        private const int FLAG_ACTIVE						= 1;
        private const int FLAG_ACTIVE_BUT_IGNORED			= 2;
        private const int FLAG_ENDED_OR_CANCELLED			= 4;

        /// <summary>
        /// Public so that zone owners can pass these as nSpecialFlag and as the nID of the
        /// special-touch getters, which test them as bit masks.
        /// </summary>
        public  const int SPECIAL_INPUT_0					= 8;	// analog item system see: SGItemManager.cs
        public  const int SPECIAL_INPUT_1					= 16;

        /// <summary>
        /// These go into nUID, not nFlags; they only have to differ from each other and from -1.
        /// </summary>
        private const int UID_MOUSE_LEFTBUTTON				= 64;
        private const int UID_MOUSE_RIGHTBUTTON				= 128;		// right mouse button in editor version
        
        /// <summary>
        /// The slot whose touch drives the plain getters, or -1. Special touches never become
        /// primary.
        /// </summary>
        private int			m_nPrimaryIndex		= -1;
        private int			m_nActiveTouchCount;
        private int			m_nSpecialZoneCount;

        /// <summary>
        /// The upside-down detector must first see x acceleration above 0.5 (armed) before a
        /// reading below -0.5 can count; this flag is true while it is not armed.
        /// </summary>
        private bool		m_bAccDownRequired	= true;
        private bool		m_bAccUpsideDown;
        private bool		m_bAccShakeDetected;
        /// <summary>
        /// A decaying sum of frame-to-frame x/y acceleration changes, used for the shake threshold
        /// in OnUpdate.
        /// </summary>
        private Vector2		m_vAccMovement		= Vector2.zero;
        private Vector3		m_vLastFrameAcc		= Vector3.zero;

        /// <summary>
        /// m_fNoTouchDuration counts up while no slot is occupied, and m_fTimeSinceAnyTouchBegin
        /// counts up while any slot is occupied. Each resets to 0 when the other starts counting.
        /// </summary>
        private float		m_fNoTouchDuration;
        private float		m_fTimeSinceAnyTouchBegin;

        private TOUCHDESC[]	m_hTouchDescArray;
        private SPECIALZONE[] m_hSpecialZoneArray;

        /// <summary>
        /// Static, so it is looked up once and shared by every instance.
        /// </summary>
        private static SGCoreLogic		CoreLogic		= null;

        /// <summary>
        /// Requires a GameObject named "core" carrying SGCoreLogic the first time any instance is
        /// built, because GetComponent is called on the result of Find. Both tables start in their
        /// free or dead state.
        /// </summary>
        public  SGInputHandler()
        {
            Debug.Log("ACTIVATED: Input Handler");

            if (CoreLogic == null)
            {
                CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
            }

            m_hTouchDescArray = new TOUCHDESC[MAX_TOUCH_COUNT];
            for (int i = 0; i < MAX_TOUCH_COUNT; i++)
            {
                m_hTouchDescArray[i].Reset();
            }

            m_hSpecialZoneArray = new SPECIALZONE[MAX_SPECIAL_ZONE_COUNT];
            for (int i = 0; i < MAX_SPECIAL_ZONE_COUNT; i++)
            {
                m_hSpecialZoneArray[i].nAliveIndex		= -1;
                m_hSpecialZoneArray[i].nSpecialFlag		= 0;
                m_hSpecialZoneArray[i].bUseRect			= false;
                m_hSpecialZoneArray[i].fRadius			= 0.0f;
                m_hSpecialZoneArray[i].fHalfWidth		= 0.0f;
                m_hSpecialZoneArray[i].fHalfHeight		= 0.0f;
                m_hSpecialZoneArray[i].vCurrentPivot	= Vector2.zero;
            }
        }

        /// <summary>
        /// The order matters. Slots flagged as ended during the previous call are freed first, then
        /// a waiting touch is promoted if the primary went away, then new mouse events are read,
        /// and only then are counts, timers and the accelerometer updated.
        /// </summary>
        public void OnUpdate(float fDeltaTime)
        {
            bool primaryindexremoved = false;
            for (int i = 0; i < MAX_TOUCH_COUNT; i++)
            {
                // A slot flagged as ended in IdentifyTouchEvents is freed here one call later, so
                // during the frame in which the button was released the getters still report the
                // touch and its last position.
                if (((m_hTouchDescArray[i].nFlags & FLAG_ENDED_OR_CANCELLED) > 0))
                {
                    m_hTouchDescArray[i].Reset();
                    if (m_nPrimaryIndex == i)
                    {
                        primaryindexremoved = true;
                        m_nPrimaryIndex = -1;
                    }
                }
            }

            // The first slot in index order that is active but ignored becomes primary. Its
            // vBeginPos is still the point where that button was pressed, so swipe values continue
            // from there.
            if (primaryindexremoved)
            {
                for (int i = 0; i < MAX_TOUCH_COUNT; i++)
                {
                    if ((m_hTouchDescArray[i].nFlags & FLAG_ACTIVE_BUT_IGNORED) > 0)
                    {
                        m_nPrimaryIndex = i;
                        m_hTouchDescArray[i].nFlags |= FLAG_ACTIVE;
                        m_hTouchDescArray[i].nFlags &= ~FLAG_ACTIVE_BUT_IGNORED;
                        break;
                    }
                }
            }

            IdentifyTouchEvents();

            // Counts every occupied slot: primary, ignored and special touches, plus touches
            // flagged as ended during this call, since those are only freed on the next call.
            m_nActiveTouchCount = 0;
            for (int i = 0; i < MAX_TOUCH_COUNT; i++)
            {
                if (m_hTouchDescArray[i].nUID != -1)
                    m_nActiveTouchCount++;
            }

            // Example: with a touch held through three 0.02 s frames, m_fTimeSinceAnyTouchBegin
            // reads 0.06 and m_fNoTouchDuration reads 0. The first frame with no slot occupied
            // sets the former to 0.
            if (m_nActiveTouchCount > 0)
            {
                m_fNoTouchDuration = 0.0f;
                m_fTimeSinceAnyTouchBegin += fDeltaTime;
            }
            else
            {
                m_fNoTouchDuration += fDeltaTime;
                m_fTimeSinceAnyTouchBegin = 0.0f;
            }

            // Adds this frame's change in acceleration to the running sum. m_vLastFrameAcc still
            // holds the previous reading at this point.
            m_vAccMovement.x += Input.acceleration.x - m_vLastFrameAcc.x;
            m_vAccMovement.y += Input.acceleration.y - m_vLastFrameAcc.y;
            // The sum decays toward zero by Clamp01(deltaTime * 8) each frame; at 60 fps that is
            // about 0.133, so roughly 87% survives a frame. A shake is flagged when the squared
            // length exceeds 2, that is, a length above about 1.41.
            m_vAccMovement = Vector3.Lerp(m_vAccMovement, Vector2.zero, Mathf.Clamp01(Time.deltaTime * 8.0f));
            m_bAccShakeDetected = m_vAccMovement.sqrMagnitude > 2.0f;

            // Arming compares against the previous frame's x, because m_vLastFrameAcc is
            // overwritten only further down.
            if (m_bAccDownRequired)
            {
                if (m_vLastFrameAcc.x > 0.5f)
                    m_bAccDownRequired = false;
            }

            // Once armed, an x reading below -0.5 reports upside-down and disarms, so the state
            // cannot re-trigger until x has been above 0.5 again.
            if (!m_bAccDownRequired)
            {
                if (Input.acceleration.x < -0.5f)
                {
                    m_bAccUpsideDown = true;
                    m_bAccDownRequired = true;
                }
            }
            // Must come after the arming check above and before the next frame, because the arming
            // test reads the previous frame's reading.
            m_vLastFrameAcc = Input.acceleration;

            // Example sequence of x: 0.6, then -0.6 (the detector arms on the 0.6 and reports
            // upside-down in this same frame), then -0.6 (still set), then 0.0 (cleared, because
            // 0.0 > -0.5).
            if (m_bAccUpsideDown)
            {
                if (Input.acceleration.x > -0.5f)
                {
                    m_bAccUpsideDown = false;
                    m_bAccDownRequired = true;
                }
            }
        }
        public int GetTouchCount()
        {
            return m_nActiveTouchCount;
        }
        public float GetNoTouchDuration()
        {
            return m_fNoTouchDuration;
        }
        public float GetTimeSinceAnyTouchBegin()
        {
            return m_fTimeSinceAnyTouchBegin;
        }
        public bool IsShakeInProgress()
        {
            return Input.GetKeyUp(KeyCode.Space);
        }
        public bool IsUpsideDownInProgress()
        {
            return m_bAccUpsideDown;
        }
        public bool IsTouchInProgress()
        {
            return (m_nPrimaryIndex != -1);
        }
        /// <summary>
        /// When there is no primary touch, vTouchPos is left unchanged, so callers need to preset
        /// it.
        /// </summary>
        public void GetTouchPosition(ref Vector2 vTouchPos)
        {
            if (m_nPrimaryIndex != -1)
                vTouchPos = m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos;
        }
        public float GetTouchPositionX()
        {
            if (m_nPrimaryIndex != -1)
                return m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.x;
            return 0.0f;
        }
        public float GetTouchPositionY()
        {
            if (m_nPrimaryIndex != -1)
                return m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.y;
            return 0.0f;
        }
        /// <summary>
        /// Pixel position divided by screen size. Example: x = 480 on a 960-wide screen gives 0.5.
        /// It returns 0 without a primary touch, which cannot be told apart from the left edge.
        /// </summary>
        public float GetNormalizedTouchPositionX()
        {
            if (m_nPrimaryIndex != -1)
                return m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.x / Screen.width;
            return 0.0f;
        }
        public float GetNormalizedTouchPositionY()
        {
            if (m_nPrimaryIndex != -1)
                return m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.y / Screen.height;
            return 0.0f;
        }
        /// <summary>
        /// Movement since the previous refresh in pixels, which is 0 on the frame the touch began,
        /// because vLastFramePos is set equal to the current position then.
        /// </summary>
        public float GetTouchPositionDeltaX()
        {
            if (m_nPrimaryIndex != -1)
                return m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.x - m_hTouchDescArray[m_nPrimaryIndex].vLastFramePos.x;
            return 0.0f;
        }
        public float GetTouchPositionDeltaY()
        {
            if (m_nPrimaryIndex != -1)
                return m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.y - m_hTouchDescArray[m_nPrimaryIndex].vLastFramePos.y;
            return 0.0f;
        }
        /// <summary>
        /// The pixel delta is divided by the screen size and clamped to -1..1.
        /// </summary>
        public float GetNormalizedTouchPositionDeltaX()
        {
            if (m_nPrimaryIndex != -1)
                return Mathf.Clamp((m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.x - m_hTouchDescArray[m_nPrimaryIndex].vLastFramePos.x) / Screen.width, -1.0f, 1.0f);
            return 0.0f;
        }
        public float GetNormalizedTouchPositionDeltaY()
        {
            if (m_nPrimaryIndex != -1)
                return Mathf.Clamp((m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.y - m_hTouchDescArray[m_nPrimaryIndex].vLastFramePos.y) / Screen.height, -1.0f, 1.0f);
            return 0.0f;
        }
        /// <summary>
        /// Measured from the press point. Example: begin 100, current 340, width 960 gives 0.25. It
        /// is clamped to -1..1.
        /// </summary>
        public float GetHorizontalSwipeDeltaNormalized()
        {
            if (m_nPrimaryIndex != -1)
                return Mathf.Clamp((m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.x - m_hTouchDescArray[m_nPrimaryIndex].vBeginPos.x) / Screen.width, -1.0f, 1.0f);
            return 0.0f;
        }
        public float GetVerticalSwipeDeltaNormalized()
        {
            if (m_nPrimaryIndex != -1)
                return Mathf.Clamp((m_hTouchDescArray[m_nPrimaryIndex].vCurrentPos.y - m_hTouchDescArray[m_nPrimaryIndex].vBeginPos.y) / Screen.height, -1.0f, 1.0f);
            return 0.0f;
        }
        /// <summary>
        /// Tests the primary touch and any active-but-ignored touches, not special ones, against a
        /// circle whose centre is given in normalized coordinates and whose fRadius is in pixels.
        /// It returns true when no such touch exists.
        /// </summary>
        public bool IsEveryTouchWithinRadius(float fNormX, float fNormY, float fRadius)
        {
            Vector2 v = new Vector2(fNormX * Screen.width, fNormY * Screen.height);
            for(int i = 0; i < MAX_TOUCH_COUNT; i++)
            {
                // m_nPrimaryIndex may be -1, which no loop index matches, so only ignored touches
                // are tested in that case.
                if ((i == m_nPrimaryIndex)
                    || ((m_hTouchDescArray[i].nUID != -1) && (0 < (m_hTouchDescArray[i].nFlags & FLAG_ACTIVE_BUT_IGNORED))))
                {
                    if ((m_hTouchDescArray[i].vCurrentPos - v).sqrMagnitude > (fRadius * fRadius))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the lowest occupied slot whose flags share any bit with nID. nID is treated as a
        /// mask, so passing one SPECIAL_INPUT bit finds the touch holding that bit.
        /// </summary>
        private int GetSpecialIndex(int nID)
        {
            for (int i = 0; i < MAX_TOUCH_COUNT; i++)
            {
                if (m_hTouchDescArray[i].nUID != -1 && 0 < (m_hTouchDescArray[i].nFlags & nID))
                {
                    return i;
                }
            }
            return -1;
        }
        public bool IsSpecialTouchInProgress(int nID)
        {
            int nTouchIndex = GetSpecialIndex(nID);
            return nTouchIndex != -1;
        }
        /// <summary>
        /// Compares the special touch with the zone's current pivot, inclusive for rectangles and
        /// strict for circles. It does not check whether the zone is still alive; an unknown flag
        /// or a zone index outside 0..count-1 gives false.
        /// </summary>
        public bool IsSpecialTouchWithinSpecialZone(int nID, int nSpecialZoneIndex)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1 && nSpecialZoneIndex >= 0 && nSpecialZoneIndex < m_nSpecialZoneCount)
            {
                Vector2 v = m_hTouchDescArray[nIndex].vCurrentPos - m_hSpecialZoneArray[nSpecialZoneIndex].vCurrentPivot;
                if (m_hSpecialZoneArray[nSpecialZoneIndex].bUseRect)
                    return Mathf.Abs(v.x) <= m_hSpecialZoneArray[nSpecialZoneIndex].fHalfWidth
                        && Mathf.Abs(v.y) <= m_hSpecialZoneArray[nSpecialZoneIndex].fHalfHeight;
                else
                    return v.sqrMagnitude < m_hSpecialZoneArray[nSpecialZoneIndex].fRadius * m_hSpecialZoneArray[nSpecialZoneIndex].fRadius;
            }
            return false;
        }
        /// <summary>
        /// vTouchPos is left unchanged when no touch holds the flag.
        /// </summary>
        public void GetSpecialTouchPosition(int nID, ref Vector2 vTouchPos)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                vTouchPos = m_hTouchDescArray[nIndex].vCurrentPos;
        }
        public float GetSpecialTouchPositionX(int nID)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                return m_hTouchDescArray[nIndex].vCurrentPos.x;
            return 0.0f;
        }
        public float GetSpecialTouchPositionY(int nID)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                return m_hTouchDescArray[nIndex].vCurrentPos.y;
            return 0.0f;
        }
        /// <summary>
        /// Same pixel-to-normalized division as the primary getters, applied to the touch that
        /// holds nID.
        /// </summary>
        public float GetNormalizedSpecialTouchPositionX(int nID)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                return m_hTouchDescArray[nIndex].vCurrentPos.x / Screen.width;
            return 0.0f;
        }
        public float GetNormalizedSpecialTouchPositionY(int nID)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                return m_hTouchDescArray[nIndex].vCurrentPos.y / Screen.height;
            return 0.0f;
        }
        public float GetSpecialTouchPositionDeltaX(int nID)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                return m_hTouchDescArray[nIndex].vCurrentPos.x - m_hTouchDescArray[nIndex].vLastFramePos.x;
            return 0.0f;
        }
        public float GetSpecialTouchPositionDeltaY(int nID)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                return m_hTouchDescArray[nIndex].vCurrentPos.y - m_hTouchDescArray[nIndex].vLastFramePos.y;
            return 0.0f;
        }
        /// <summary>
        /// The per-frame pixel delta of the special touch, normalized by screen size and clamped to
        /// -1..1.
        /// </summary>
        public float GetNormalizedSpecialTouchPositionDeltaX(int nID)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                return Mathf.Clamp((m_hTouchDescArray[nIndex].vCurrentPos.x - m_hTouchDescArray[nIndex].vLastFramePos.x) / Screen.width, -1.0f, 1.0f);
            return 0.0f;
        }
        public float GetNormalizedSpecialTouchPositionDeltaY(int nID)
        {
            int nIndex = GetSpecialIndex(nID);
            if (nIndex != -1)
                return Mathf.Clamp((m_hTouchDescArray[nIndex].vCurrentPos.y - m_hTouchDescArray[nIndex].vLastFramePos.y) / Screen.height, -1.0f, 1.0f);
            return 0.0f;
        }
        /// <summary>
        /// Handles are sequential indices that are never released; once 32 are taken it returns -1.
        /// A new zone stays dead until one of the UpdateSpecialZone methods stamps it.
        /// </summary>
        public int GetSpecialZoneHandle(int nSpecialFlag)
        {
            int nIndex = -1;
            if (m_nSpecialZoneCount < MAX_SPECIAL_ZONE_COUNT)
            {
                nIndex = m_nSpecialZoneCount++;
                m_hSpecialZoneArray[nIndex].nSpecialFlag = nSpecialFlag;
            }
            return nIndex;
        }
        /// <summary>
        /// Has to be called at least once every SPECIAL_ZONE_ACTIVE_FRAMECOUNT frames to keep the
        /// zone alive. The pivot is converted to pixels (0.1, 0.2 on 960x640 gives 96, 128), while
        /// fRadius is stored as given and compared in pixels.
        /// </summary>
        public void UpdateSpecialZoneRadial(int nIndex, float fNormX, float fNormY, float fRadius)
        {
            if (nIndex < 0 || nIndex >= m_nSpecialZoneCount) return;

            m_hSpecialZoneArray[nIndex].nAliveIndex			= Time.frameCount;
            m_hSpecialZoneArray[nIndex].bUseRect			= false;
            m_hSpecialZoneArray[nIndex].fRadius				= fRadius;
            m_hSpecialZoneArray[nIndex].vCurrentPivot.x		= fNormX * Screen.width;
            m_hSpecialZoneArray[nIndex].vCurrentPivot.y		= fNormY * Screen.height;
        }
        /// <summary>
        /// The rectangle variant: same aliveness stamp and pixel pivot, with the half extents
        /// stored for the inclusive abs-distance test.
        /// </summary>
        public void UpdateSpecialZoneRect(int nIndex, float fNormX, float fNormY, float fHalfWidth, float fHalfHeight)
        {
            if (nIndex < 0 || nIndex >= m_nSpecialZoneCount) return;

            m_hSpecialZoneArray[nIndex].nAliveIndex			= Time.frameCount;
            m_hSpecialZoneArray[nIndex].bUseRect			= true;
            m_hSpecialZoneArray[nIndex].fHalfWidth			= fHalfWidth;
            m_hSpecialZoneArray[nIndex].fHalfHeight			= fHalfHeight;
            m_hSpecialZoneArray[nIndex].vCurrentPivot.x		= fNormX * Screen.width;
            m_hSpecialZoneArray[nIndex].vCurrentPivot.y		= fNormY * Screen.height;
        }
        /// <summary>
        /// Returns the flag of the first zone, in registration order, that is alive, whose flag no
        /// current touch holds yet, and that contains the point. It returns 0 for no match, which
        /// the callers' switch treats as a normal touch.
        /// </summary>
        private int CheckIfSpecialInput(ref Vector2 vInput)
        {
            for (int i = 0; i < m_nSpecialZoneCount; i++)
            {
                if (m_hSpecialZoneArray[i].nAliveIndex < (Time.frameCount - SPECIAL_ZONE_ACTIVE_FRAMECOUNT)) continue;
                // Skipping flags that are already held means each special flag can be held by at
                // most one touch at a time.
                if (GetSpecialIndex(m_hSpecialZoneArray[i].nSpecialFlag) != -1) continue;

                // The direction of the difference does not matter, because only absolute values
                // and the squared length are compared.
                Vector2 v = m_hSpecialZoneArray[i].vCurrentPivot - vInput;
                if (m_hSpecialZoneArray[i].bUseRect)
                {
                    if (Mathf.Abs(v.x) <= m_hSpecialZoneArray[i].fHalfWidth && Mathf.Abs(v.y) <= m_hSpecialZoneArray[i].fHalfHeight)
                        return m_hSpecialZoneArray[i].nSpecialFlag;
                }
                else if (v.sqrMagnitude < m_hSpecialZoneArray[i].fRadius * m_hSpecialZoneArray[i].fRadius)
                    return m_hSpecialZoneArray[i].nSpecialFlag;
            }
            return 0;
        }
        /// <summary>
        /// A touch without special bits is always valid. A special touch stays valid while at least
        /// one zone carrying its bit is alive; its position is not checked here. A touch carrying
        /// SPECIAL_INPUT_0 is judged by that bit alone.
        /// </summary>
        private bool IsTouchEventValid(int nIndex)
        {
            // all "special events" must always reside within a special zone - otherwise they should be ignored and not treated as an normal touch input
            if (0 < (m_hTouchDescArray[nIndex].nFlags & SPECIAL_INPUT_0))
            {
                for (int i = 0; i < m_nSpecialZoneCount; i++)
                {
                    if (0 < (m_hSpecialZoneArray[i].nSpecialFlag & SPECIAL_INPUT_0))
                        if (m_hSpecialZoneArray[i].nAliveIndex >= (Time.frameCount - SPECIAL_ZONE_ACTIVE_FRAMECOUNT))
                            return true;
                }
                return false;
            }
            else if (0 < (m_hTouchDescArray[nIndex].nFlags & SPECIAL_INPUT_1))
            {
                for (int i = 0; i < m_nSpecialZoneCount; i++)
                {
                    if (0 < (m_hSpecialZoneArray[i].nSpecialFlag & SPECIAL_INPUT_1))
                        if (m_hSpecialZoneArray[i].nAliveIndex >= (Time.frameCount - SPECIAL_ZONE_ACTIVE_FRAMECOUNT))
                            return true;
                }
                return false;
            }
            return true;
        }
        /* DEBUG TESTER */
        public bool IsMouseOverSpecialTouch(int nSpecialFlag)
        {
            Vector2 v = Vector2.zero;
            v.x = Input.mousePosition.x;
            v.y = Input.mousePosition.y;
            return nSpecialFlag == CheckIfSpecialInput(ref v);
        }
        /// <summary>
        /// Each button is handled in two parts: an existing slot is refreshed (and possibly flagged
        /// as ended), or else a slot is created on the frame the button goes down. The left button
        /// is processed before the right, so the left button wins the primary role when both go
        /// down in the same frame.
        /// </summary>
        private void IdentifyTouchEvents()
        {
            // MOUSE MULTI-TOUCH START / RUNNING / ENDED HANDLER
            // FIRST LEFT SINGLE-TOUCH
            int nIndex = GetTouchDescIndex(UID_MOUSE_LEFTBUTTON);
            if (nIndex != -1)
            {
                // Shifts the current position into vLastFramePos before reading the mouse, which
                // is what the per-frame delta getters rely on.
                m_hTouchDescArray[nIndex].nAliveIndex		= Time.frameCount;
                m_hTouchDescArray[nIndex].vLastFramePos		= m_hTouchDescArray[nIndex].vCurrentPos;
                m_hTouchDescArray[nIndex].vCurrentPos.x		= Input.mousePosition.x;
                m_hTouchDescArray[nIndex].vCurrentPos.y		= Input.mousePosition.y;
                // Ending a touch only sets the flag; the slot is freed at the start of the next
                // OnUpdate. A special touch also ends as soon as no zone carrying its bit is alive
                // any more.
                if (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0) || !IsTouchEventValid(nIndex))  // no valid special zone environment?
                    m_hTouchDescArray[nIndex].nFlags		|= FLAG_ENDED_OR_CANCELLED;
            }
            else if (Input.GetMouseButtonDown(0))
            {
                int nIndexToBeFilled = GetFirstAvailable();
                if (nIndexToBeFilled != -1)
                {
                    m_hTouchDescArray[nIndexToBeFilled].nUID			= UID_MOUSE_LEFTBUTTON;
                    m_hTouchDescArray[nIndexToBeFilled].nAliveIndex		= Time.frameCount;
                    // Begin, current and last-frame positions all start at the press point, so
                    // every delta is 0 on the first frame.
                    m_hTouchDescArray[nIndexToBeFilled].vBeginPos.x		= m_hTouchDescArray[nIndexToBeFilled].vCurrentPos.x = Input.mousePosition.x;
                    m_hTouchDescArray[nIndexToBeFilled].vBeginPos.y		= m_hTouchDescArray[nIndexToBeFilled].vCurrentPos.y = Input.mousePosition.y;
                    m_hTouchDescArray[nIndexToBeFilled].vLastFramePos	= m_hTouchDescArray[nIndexToBeFilled].vCurrentPos;
                    // Classified once by the press point. A special touch keeps its bit for its
                    // whole life even if it moves out of the zone.
                    int specialflag										= CheckIfSpecialInput(ref m_hTouchDescArray[nIndexToBeFilled].vBeginPos);
                    switch (specialflag)
                    {
                        case SPECIAL_INPUT_0:
                        case SPECIAL_INPUT_1:
                            m_hTouchDescArray[nIndexToBeFilled].nFlags |= FLAG_ACTIVE;
                            m_hTouchDescArray[nIndexToBeFilled].nFlags |= specialflag;
                            break;
                        // The first normal press becomes primary; later ones wait as
                        // active-but-ignored until OnUpdate promotes one of them.
                        default:
                            if (m_nPrimaryIndex == -1)
                            {
                                m_nPrimaryIndex = nIndexToBeFilled;
                                m_hTouchDescArray[nIndexToBeFilled].nFlags |= FLAG_ACTIVE;
                            }
                            else
                            {
                                m_hTouchDescArray[nIndexToBeFilled].nFlags |= FLAG_ACTIVE_BUT_IGNORED;
                            }
                            break;
                    }
                }
            }
            // SECOND RIGHT SINGLE-TOUCH
            nIndex = GetTouchDescIndex(UID_MOUSE_RIGHTBUTTON);
            if (nIndex != -1)
            {
                m_hTouchDescArray[nIndex].nAliveIndex = Time.frameCount;
                m_hTouchDescArray[nIndex].vLastFramePos = m_hTouchDescArray[nIndex].vCurrentPos;
                m_hTouchDescArray[nIndex].vCurrentPos.x = Input.mousePosition.x;
                m_hTouchDescArray[nIndex].vCurrentPos.y = Input.mousePosition.y;
                if (Input.GetMouseButtonUp(1) || !Input.GetMouseButton(1) || !IsTouchEventValid(nIndex))  // no valid special zone environment?
                    m_hTouchDescArray[nIndex].nFlags |= FLAG_ENDED_OR_CANCELLED;
            }
            else if (Input.GetMouseButtonDown(1))
            {
                int nIndexToBeFilled = GetFirstAvailable();
                if (nIndexToBeFilled != -1)
                {
                    m_hTouchDescArray[nIndexToBeFilled].nUID = UID_MOUSE_RIGHTBUTTON;
                    m_hTouchDescArray[nIndexToBeFilled].nAliveIndex = Time.frameCount;
                    m_hTouchDescArray[nIndexToBeFilled].vBeginPos.x = m_hTouchDescArray[nIndexToBeFilled].vCurrentPos.x = Input.mousePosition.x;
                    m_hTouchDescArray[nIndexToBeFilled].vBeginPos.y = m_hTouchDescArray[nIndexToBeFilled].vCurrentPos.y = Input.mousePosition.y;
                    m_hTouchDescArray[nIndexToBeFilled].vLastFramePos = m_hTouchDescArray[nIndexToBeFilled].vCurrentPos;
                    int specialflag = CheckIfSpecialInput(ref m_hTouchDescArray[nIndexToBeFilled].vBeginPos);
                    switch (specialflag)
                    {
                        case SPECIAL_INPUT_0:
                        case SPECIAL_INPUT_1:
                            m_hTouchDescArray[nIndexToBeFilled].nFlags |= FLAG_ACTIVE;
                            m_hTouchDescArray[nIndexToBeFilled].nFlags |= specialflag;
                            break;
                        default:
                            if (m_nPrimaryIndex == -1)
                            {
                                m_nPrimaryIndex = nIndexToBeFilled;
                                m_hTouchDescArray[nIndexToBeFilled].nFlags |= FLAG_ACTIVE;
                            }
                            else
                            {
                                m_hTouchDescArray[nIndexToBeFilled].nFlags |= FLAG_ACTIVE_BUT_IGNORED;
                            }
                            break;
                    }
                }
            }
            // RESET TOUCHDESC IF TOUCHEND EVENT IS MISSING/UNRECOGNIZED
            for (int i = 0; i < MAX_TOUCH_COUNT; i++)
            {
                if ((m_hTouchDescArray[i].nUID != -1) && (m_hTouchDescArray[i].nAliveIndex != Time.frameCount))
                {
                    m_hTouchDescArray[i].Reset();
                }
            }
        }
        /// <summary>
        /// Returns the lowest free slot, or -1 when all five are occupied.
        /// </summary>
        private int GetFirstAvailable()
        {
            for (int i = 0; i < MAX_TOUCH_COUNT; i++)
            {
                if (m_hTouchDescArray[i].nUID == -1)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Returns the lowest slot carrying nUID, or -1; each UID occupies at most one slot because
        /// a new slot is made only when this lookup fails.
        /// </summary>
        private int GetTouchDescIndex(int nUID)
        {
            for (int i = 0; i < MAX_TOUCH_COUNT; i++)
            {
                if (m_hTouchDescArray[i].nUID == nUID)
                    return i;
            }
            return -1;
        }
    };

    /// <summary>
    /// Plays clips through two pools of pre-made AudioSources parented under "maincamera/audio": 64
    /// managed instances assigned by resource ID and 32 user instances handed out by index.
    /// Resources are registered by ID, with a Hashtable mapping each ID to its array slot, and
    /// categories add a shared volume multiplier and pause/resume together.
    /// </summary>
    public class SGAudioHandler
    {
        /*
            managed audio resources that can be played/controlled back via a resource ID
            managed audio resources have an playing instance that stores its playback metrics, so the instance can be checked
                for being active playing or if there are free instances available for playing when requested

            an managed audio resource can have the values volume/pitch/pan accessed (if currently playing) dynamically by its resource ID

            custom instances dont have the IDs - they are manually created and tracked via instance list indices (for example to play
                the same resource multiple times with different metrics)
            custom instance list indices wont change anything of the managed instances
        */

        private const int MAX_AUDIO_CATEGORIES			= 8;
        /// <summary>
        /// Registration slots are never freed, so at most 384 resources can be added.
        /// </summary>
        private const int MAX_AUDIO_RESOURCES			= 384;
        private const int MAX_USER_AUDIO_INSTANCES		= 32;
        private const int MAX_MANAGED_AUDIO_INSTANCES	= 64;

        /// <summary>
        /// Bit in SGAudioInstance.nFilterFlags recording that a low-pass filter component has been
        /// added.
        /// </summary>
        private const int AUDIOFILTER_LOWPASS			= 1;

        /// <summary>
        /// nID -1 marks an unused entry; fVolume multiplies the stored instance volume of every
        /// sound in the category.
        /// </summary>
        struct SGAudioCategory
        {
            public int			nID;
            public bool			bPaused;
            public float		fVolume;
        };
        /// <summary>
        /// fCurrentTime and fTotalTime are in seconds. Managed instances end by comparing them,
        /// while user instances derive fCurrentTime from sample position. nResumeTimeInPCM is the
        /// sample position saved by a category pause, and nLastFrameTimeInPCM is the previous
        /// frame's sample position, used by OnUpdate to spot stalls and wraps.
        /// </summary>
        struct SGAudioInstance
        {
            public bool					bActive;
            public bool					bPaused;
            public int					nResourceIndex;

            public float				fVolume;
            public float				fTotalTime;
            public float				fCurrentTime;

            public GameObject			hGameObject;
            public AudioSource			hAudioSource;

            public int					nResumeTimeInPCM;
            public int					nLastFrameTimeInPCM;		// audiosource does not loop the audiofile if the volume is set too low!
            public float				fTimeSinceKeepAliveDetect;	// this is only a problem for loop behavior and can be fixed by issuing a replay
            public int					nFilterFlags;
            public 	AudioLowPassFilter	hLowPassFilter;
        };
        /// <summary>
        /// nManagedInstanceIndex points at the managed instance most recently started for this
        /// resource, or -1. The ID-based controls act only on that instance.
        /// </summary>
        struct SGAudioResource
        {
            public int					nID;
            public int					nCategoryIndex;
            public int					nManagedInstanceIndex;
			public AudioClip			hAudioClip;
            public string				sResourceLoadPath;
        };
        
        
        /// <summary>
        /// Maps a resource ID to its slot in m_hAudioResources; values are read back through
        /// ToString and int.Parse.
        /// </summary>
        private Hashtable				m_hLookupTable;
        
        /// <summary>
        /// Readonly and set to false in the constructor, so the ContainsKey check in every ID
        /// lookup always runs.
        /// </summary>
        private readonly bool			m_bFastLookupTables;
        private int						m_nAudioResourceCount;
        private int						m_nAudioCategoryCount;
        private int						m_nUserAudioInstanceCount;
        private SGAudioResource[]       m_hAudioResources;
        private SGAudioCategory[]		m_hAudioCategories;
        private SGAudioInstance[]       m_hUserAudioInstances;
        private SGAudioInstance[]       m_hManagedAudioInstances;

        private static SGCoreLogic		CoreLogic		= null;
        private static SGDeviceSpecific	DeviceSpecific	= null;
        /// <summary>
        /// Creates 96 copies of prefabs/pfAudio (32 named userN and 64 named managedN), each
        /// expected to carry an AudioSource, under "maincamera/audio". The finds and the prefab
        /// load throw if those objects are missing.
        /// </summary>
        public  SGAudioHandler()
        {
            Debug.Log("ACTIVATED: Audio Handler");

            if (CoreLogic == null)
            {
                CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
            }
            if (DeviceSpecific == null)
            {
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
            }

            GameObject hAudioParent = GameObject.Find("maincamera/audio");

            GameObject hPrefab = (GameObject)Resources.Load("prefabs/pfAudio", typeof(GameObject));

            m_hLookupTable		= new Hashtable();
            m_bFastLookupTables	= false;

            m_hAudioCategories	= new SGAudioCategory[MAX_AUDIO_CATEGORIES];
            for (int i = 0; i < MAX_AUDIO_CATEGORIES; i++)
            {
                m_hAudioCategories[i].nID		= -1;
                m_hAudioCategories[i].fVolume	= 1.0f;
                m_hAudioCategories[i].bPaused	= false;
            }

            m_hAudioResources	= new SGAudioResource[MAX_AUDIO_RESOURCES];
            for (int i = 0; i < MAX_AUDIO_RESOURCES; i++)
            {
                m_hAudioResources[i].nID					= -1;
                m_hAudioResources[i].nCategoryIndex			= -1;
                m_hAudioResources[i].nManagedInstanceIndex	= -1;
                m_hAudioResources[i].hAudioClip				= null;
                m_hAudioResources[i].sResourceLoadPath	= string.Empty;
            }

            m_hUserAudioInstances = new SGAudioInstance[MAX_USER_AUDIO_INSTANCES];
            for (int i = 0; i < MAX_USER_AUDIO_INSTANCES; i++)
            {
                m_hUserAudioInstances[i].bActive		= false;
                m_hUserAudioInstances[i].bPaused		= false;
                m_hUserAudioInstances[i].nResourceIndex	= -1;
                m_hUserAudioInstances[i].fVolume		= 1.0f;
                m_hUserAudioInstances[i].fTotalTime		= -1.0f;
                m_hUserAudioInstances[i].fCurrentTime	= -1.0f;

                m_hUserAudioInstances[i].hGameObject	= (GameObject)UnityEngine.Object.Instantiate(hPrefab, Vector3.zero, UnityEngine.Quaternion.identity);
                m_hUserAudioInstances[i].hGameObject.transform.parent = hAudioParent.transform;
                m_hUserAudioInstances[i].hGameObject.name = "user" + i;
                m_hUserAudioInstances[i].hAudioSource	= (AudioSource)m_hUserAudioInstances[i].hGameObject.GetComponent(typeof(AudioSource));
                m_hUserAudioInstances[i].hAudioSource.loop = false;

                m_hUserAudioInstances[i].nResumeTimeInPCM			= -1;
                m_hUserAudioInstances[i].nLastFrameTimeInPCM		= -1;
                m_hUserAudioInstances[i].fTimeSinceKeepAliveDetect	= -1.0f;
                m_hUserAudioInstances[i].nFilterFlags				= 0;
                m_hUserAudioInstances[i].hLowPassFilter				= null;
            }

            m_hManagedAudioInstances = new SGAudioInstance[MAX_MANAGED_AUDIO_INSTANCES];
            for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
            {
                m_hManagedAudioInstances[i].bActive = false;
                m_hManagedAudioInstances[i].bPaused = false;
                m_hManagedAudioInstances[i].nResourceIndex	= -1;
                m_hManagedAudioInstances[i].fVolume			= 1.0f;
                m_hManagedAudioInstances[i].fTotalTime		= -1.0f;
                m_hManagedAudioInstances[i].fCurrentTime	= -1.0f;

                m_hManagedAudioInstances[i].hGameObject		= (GameObject)UnityEngine.Object.Instantiate(hPrefab, Vector3.zero, UnityEngine.Quaternion.identity);
                m_hManagedAudioInstances[i].hGameObject.transform.parent = hAudioParent.transform;
                m_hManagedAudioInstances[i].hGameObject.name = "managed" + i;
                m_hManagedAudioInstances[i].hAudioSource	= (AudioSource)m_hManagedAudioInstances[i].hGameObject.GetComponent(typeof(AudioSource));
                m_hManagedAudioInstances[i].hAudioSource.loop = false;

                m_hManagedAudioInstances[i].nResumeTimeInPCM			= -1;
                m_hManagedAudioInstances[i].nLastFrameTimeInPCM			= -1;
                m_hManagedAudioInstances[i].fTimeSinceKeepAliveDetect	= -1.0f;
                m_hManagedAudioInstances[i].nFilterFlags				= 0;
                m_hManagedAudioInstances[i].hLowPassFilter				= null;
            }
        }

        /// <summary>
        /// Appends a category. Duplicates and a full table are logged and return false, and
        /// categories cannot be removed.
        /// </summary>
        public bool AddAudioCategory(int nID)
        {
            bool bSuccess = false;

            if (m_nAudioCategoryCount < MAX_AUDIO_CATEGORIES)
            {
                // make sure added ids dont already exist
                bool bExists = false;
                for (int i = 0; i < m_nAudioCategoryCount; i++)
                {
                    if (m_hAudioCategories[i].nID == nID)
                    {
                        bExists = true;
                        break;
                    }
                }

                if (!bExists)
                {
                    bSuccess = true;
                    m_hAudioCategories[m_nAudioCategoryCount].nID = nID;
                    m_nAudioCategoryCount++;
                }
                else
                {
                    Debug.LogError("AudioHandler failed to add category due to duplicate IDs!");
                }
            }
            else
            {
                Debug.LogError("AudioHandler failed to add category! Max categories reached.");
            }

            return bSuccess;
        }

        /// <summary>
        /// Linear search returning -1 for an unknown ID, so a resource added with category -1 or an
        /// unregistered category gets no category scaling.
        /// </summary>
        private int GetAudioCategoryIndex(int nID)
        {
            int nIndex = -1;
            for (int i = 0; i < m_nAudioCategoryCount; i++)
            {
                if (m_hAudioCategories[i].nID == nID)
                {
                    nIndex = i;
                    break;
                }
            }
            return nIndex;
        }

        public bool AddAudio(int nID, string sResourceName)
        {
            return AddAudio(nID, -1, sResourceName, false);
        }
        public bool AddAudio(int nID, int nCategoryID, string sResourceName)
        {
            return AddAudio(nID, nCategoryID, sResourceName, false);
        }
        public bool AddAudio(int nID, string sResourceName, bool bManualLoad)
        {
            return AddAudio(nID, -1, sResourceName, bManualLoad);
        }
        /// <summary>
        /// Registers the path "sound/"+name under nID. With bManualLoad the clip stays null until
        /// LoadAudio, yet the registration still succeeds. The category is resolved now, so it must
        /// be added before the sound, and a failed load leaves the slot free for reuse.
        /// </summary>
        public bool AddAudio(int nID, int nCategoryID, string sResourceName, bool bManualLoad)
        {
            bool bSuccess = false;

            if (m_nAudioResourceCount < MAX_AUDIO_RESOURCES)
            {
                if (!m_hLookupTable.ContainsKey(nID))
                {
                    int nIndex = m_nAudioResourceCount;
                    m_hAudioResources[nIndex].sResourceLoadPath = "sound/" + sResourceName;
                    if (!bManualLoad)
                    {
                        m_hAudioResources[nIndex].hAudioClip = (AudioClip)Resources.Load(m_hAudioResources[nIndex].sResourceLoadPath, typeof(AudioClip));
                    }

                    if (bManualLoad || m_hAudioResources[nIndex].hAudioClip != null)
                    {
                        bSuccess = true;
                        m_hAudioResources[nIndex].nID = nID;
                        m_hAudioResources[nIndex].nCategoryIndex = GetAudioCategoryIndex(nCategoryID);
                        // The slot count only advances on success, so a failed attempt does not
                        // use up one of the 384 slots.
                        m_hLookupTable.Add(nID, nIndex);
                        m_nAudioResourceCount++;
                    }
                    else
                    {
                        Debug.LogError("AudioHandler failed to load: resources/sound/" + sResourceName);
                    }
                    
                }
                else
                {
                    Debug.LogError("AudioHandler failed to add: resources/sound/" + sResourceName + " due to duplicate IDs");
                }
            }
            else
            {
                Debug.LogError("AudioHandler failed to add: resources/sound/" + sResourceName + " | max resources reached");
            }

            return bSuccess;
        }
        /// <summary>
        /// Picks a managed instance in three steps: reuse this resource's own instance if it is
        /// within its last 0.25 s, else take the first inactive one, else steal an active clip
        /// shorter than 0.5 s that is within its last 0.25 s. If all fail, it returns false.
        /// Example: a 2.0 s clip at 1.8 s is past 1.75 and is reused.
        /// </summary>
        public bool PlayAudio(int nID, bool bLoop)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip != null)
                {
                    int nListIndex = -1;
					bool bReset = true;
                    // fCurrentTime keeps growing for looped playback, so a looped instance whose
                    // elapsed time has passed its length minus 0.25 also meets this test and is
                    // reused.
                    if (m_hAudioResources[nResourceIndex].nManagedInstanceIndex != -1 && (m_hManagedAudioInstances[m_hAudioResources[nResourceIndex].nManagedInstanceIndex].fCurrentTime > m_hManagedAudioInstances[m_hAudioResources[nResourceIndex].nManagedInstanceIndex].fTotalTime - 0.25f))
                    {
                        // re-play instances that are in the process of ending
                        nListIndex = m_hAudioResources[nResourceIndex].nManagedInstanceIndex;
						// A reused instance that is paused is not rewound, so Play continues from
						// its paused sample position; otherwise playback restarts at sample 0.
						bReset = m_hManagedAudioInstances[m_hAudioResources[nResourceIndex].nManagedInstanceIndex].bPaused ? false : true;
                    }

                    // When the resource's current instance is still mid-way, a second instance is
                    // taken, so the same sound can overlap itself, and the resource link moves to
                    // the newer instance.
                    if (nListIndex == -1)
                    {
                        for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
                        {
                            // find free managed instance
                            if (!m_hManagedAudioInstances[i].bActive)
                            {
                                nListIndex = i;
                                break;
                            }
                        }
                    }

                    if (nListIndex == -1)
                    {
                        for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
                        {
                            // take over short effects that are about to end
                            if (m_hManagedAudioInstances[i].bActive
                                && m_hManagedAudioInstances[i].fCurrentTime > m_hManagedAudioInstances[i].fTotalTime - 0.25f
                                && m_hManagedAudioInstances[i].fTotalTime < 0.5f)
                            {
                                nListIndex = i;
                                break;
                            }
                        }
                    }

                    if (nListIndex != -1)
                    {
                        m_hManagedAudioInstances[nListIndex].nResourceIndex = nResourceIndex;
                        m_hManagedAudioInstances[nListIndex].hAudioSource.clip = m_hAudioResources[nResourceIndex].hAudioClip;
                        if (bReset)
                        {
                            m_hManagedAudioInstances[nListIndex].hAudioSource.Stop();
                            m_hManagedAudioInstances[nListIndex].hAudioSource.timeSamples = 0;
                        }

                        // Every start resets pan to 0, pitch to 1 and volume to 1 times the
                        // category, so any per-sound settings must be applied again after each
                        // PlayAudio.
                        m_hManagedAudioInstances[nListIndex].bActive			= true;
                        m_hManagedAudioInstances[nListIndex].bPaused			= false;
                        m_hManagedAudioInstances[nListIndex].nResumeTimeInPCM	= -1;
                        m_hManagedAudioInstances[nListIndex].nLastFrameTimeInPCM = -1;
                        m_hManagedAudioInstances[nListIndex].fTimeSinceKeepAliveDetect = -1.0f;
                        m_hManagedAudioInstances[nListIndex].hAudioSource.loop	= bLoop;
                        // End detection uses the clip length against time added per frame, which
                        // OnUpdate advances by frame time whatever the pitch.
                        m_hManagedAudioInstances[nListIndex].fTotalTime			= m_hAudioResources[nResourceIndex].hAudioClip.length;
                        m_hManagedAudioInstances[nListIndex].fCurrentTime		= 0.0f;
                        m_hManagedAudioInstances[nListIndex].hAudioSource.Play();
                        m_hManagedAudioInstances[nListIndex].hAudioSource.pan	= 0.0f;
                        m_hManagedAudioInstances[nListIndex].hAudioSource.pitch = 1.0f;
                        SetManagedAudioVolume(nListIndex, 1.0f);

                        m_hAudioResources[nResourceIndex].nManagedInstanceIndex = nListIndex;
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Decided from the tracked times rather than the AudioSource. A looped instance reports
        /// true for as long as it stays linked and unpaused, and a paused one reports false.
        /// </summary>
        public bool IsAudioPlaying(int nID)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip != null && m_hAudioResources[nResourceIndex].nManagedInstanceIndex != -1)
                {
                    int nListIndex = m_hAudioResources[nResourceIndex].nManagedInstanceIndex;
                    if (!m_hManagedAudioInstances[nListIndex].bPaused)
                    {
                        // do these checks manually: if ( m_hManagedAudioInstances[nListIndex].hAudioSource.isPlaying )
                        if (m_hManagedAudioInstances[nListIndex].fCurrentTime < m_hManagedAudioInstances[nListIndex].fTotalTime || m_hManagedAudioInstances[nListIndex].hAudioSource.loop)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Changes only the instance the resource currently links to; overlapping older instances
        /// keep their volume.
        /// </summary>
        public bool SetAudioVolume(int nID, float fValue)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip != null && m_hAudioResources[nResourceIndex].nManagedInstanceIndex != -1)
                {
                    SetManagedAudioVolume(m_hAudioResources[nResourceIndex].nManagedInstanceIndex, fValue);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The clamped request is kept in fVolume and the source gets fVolume times the category
        /// volume, so a later category change can recompute it. Example: request 0.8 with category
        /// 0.5 gives a source volume of 0.4.
        /// </summary>
        private void SetManagedAudioVolume(int nListIndex, float fValue)
        {
            int nCategoryIndex = m_hAudioResources[m_hManagedAudioInstances[nListIndex].nResourceIndex].nCategoryIndex;
            if (nCategoryIndex != -1)
            {
                m_hManagedAudioInstances[nListIndex].fVolume = Mathf.Clamp01(fValue);
                m_hManagedAudioInstances[nListIndex].hAudioSource.volume = m_hManagedAudioInstances[nListIndex].fVolume * m_hAudioCategories[nCategoryIndex].fVolume;
            }
            else
            {
                m_hManagedAudioInstances[nListIndex].hAudioSource.volume = m_hManagedAudioInstances[nListIndex].fVolume = Mathf.Clamp01(fValue);
            }
        }
        /// <summary>
        /// Pitch is passed through unclamped; the panning setter below clamps to -1..1.
        /// </summary>
        public bool SetAudioPitch(int nID, float fValue)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip != null && m_hAudioResources[nResourceIndex].nManagedInstanceIndex != -1)
                {
                    int nListIndex = m_hAudioResources[nResourceIndex].nManagedInstanceIndex;
                    m_hManagedAudioInstances[nListIndex].hAudioSource.pitch = fValue;
                    return true;
                }
            }
            return false;
        }
        public bool SetAudioPanning(int nID, float fValue)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip != null && m_hAudioResources[nResourceIndex].nManagedInstanceIndex != -1)
                {
                    int nListIndex = m_hAudioResources[nResourceIndex].nManagedInstanceIndex;
                    m_hManagedAudioInstances[nListIndex].hAudioSource.pan = Mathf.Clamp(fValue, -1.0f, 1.0f);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// OnUpdate skips paused instances, so their elapsed time freezes. Unlike a category pause,
        /// no resume sample position is saved here.
        /// </summary>
        public bool PauseAudio(int nID)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip != null && m_hAudioResources[nResourceIndex].nManagedInstanceIndex != -1)
                {
                    int nListIndex = m_hAudioResources[nResourceIndex].nManagedInstanceIndex;
                    m_hManagedAudioInstances[nListIndex].bPaused = true;
                    m_hManagedAudioInstances[nListIndex].hAudioSource.Pause();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A paused instance is only stopped when bOverridePause is true. Stopping frees the
        /// instance and unlinks the resource.
        /// </summary>
        public bool StopAudio(int nID, bool bOverridePause)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip != null && m_hAudioResources[nResourceIndex].nManagedInstanceIndex != -1)
                {
                    int nListIndex = m_hAudioResources[nResourceIndex].nManagedInstanceIndex;
                    if (!m_hManagedAudioInstances[nListIndex].bPaused || (m_hManagedAudioInstances[nListIndex].bPaused && bOverridePause != false))
                    {
                        ResetManagedAudioInstance(nListIndex);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the instance to the free pool and clears the resource's link to it. The clip
        /// reference is dropped from the source.
        /// </summary>
        private void ResetManagedAudioInstance(int nIndex)
        {
            if (m_hManagedAudioInstances[nIndex].nResourceIndex != -1)
            {
                m_hAudioResources[m_hManagedAudioInstances[nIndex].nResourceIndex].nManagedInstanceIndex = -1;
            }
            if (m_hManagedAudioInstances[nIndex].hAudioSource.clip != null)
            {
                m_hManagedAudioInstances[nIndex].hAudioSource.Stop();
                m_hManagedAudioInstances[nIndex].hAudioSource.timeSamples = 0;
            }

            m_hManagedAudioInstances[nIndex].bActive = false;
            m_hManagedAudioInstances[nIndex].bPaused = false;
            m_hManagedAudioInstances[nIndex].fTotalTime = -1.0f;
            m_hManagedAudioInstances[nIndex].fCurrentTime = -1.0f;
            m_hManagedAudioInstances[nIndex].nResourceIndex = -1;

            m_hManagedAudioInstances[nIndex].hAudioSource.clip = null;
            m_hManagedAudioInstances[nIndex].hAudioSource.loop = false;

            m_hManagedAudioInstances[nIndex].nResumeTimeInPCM			= -1;
            m_hManagedAudioInstances[nIndex].nLastFrameTimeInPCM		= -1;
            m_hManagedAudioInstances[nIndex].fTimeSinceKeepAliveDetect	= -1.0f;
        }




        /// <summary>
        /// Hands out the next index and never takes it back. The instance does not count as valid
        /// for the other calls until SetUserAudioInstanceResource gives it a resource.
        /// </summary>
        public int CreateEmptyUserAudioInstance()
        {
            if (m_nUserAudioInstanceCount < MAX_USER_AUDIO_INSTANCES)
            {
                return m_nUserAudioInstanceCount++;
            }
            else
            {
                Debug.LogError("CreateEmptyUserAudioInstance() failed! Max instances used.");
                return -1;
            }
        }
        /// <summary>
        /// Resets the instance before assigning. The resource index is stored even when the clip is
        /// not loaded yet, which makes the instance valid but clipless and returns false; a later
        /// LoadAudio attaches the clip.
        /// </summary>
        public bool SetUserAudioInstanceResource(int nListIndex, int nID)
        {
            if (nListIndex >= 0 && nListIndex < m_nUserAudioInstanceCount)
            {
                if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
                {
                    int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());

                    ResetUserAudioInstance(nListIndex);
                    m_hUserAudioInstances[nListIndex].nResourceIndex = nResourceIndex;

                    if (m_hAudioResources[nResourceIndex].hAudioClip != null)
                    {
                        m_hUserAudioInstances[nListIndex].hAudioSource.clip = m_hAudioResources[nResourceIndex].hAudioClip;
                        m_hUserAudioInstances[nListIndex].fTotalTime = m_hAudioResources[nResourceIndex].hAudioClip.length;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Adds the filter component once per instance. Neither reset nor stop removes it or clears
        /// the flag, so it stays for the life of the instance.
        /// </summary>
        public bool AddLowPassFilterToUserAudioInstance(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex) && (m_hUserAudioInstances[nListIndex].nFilterFlags & AUDIOFILTER_LOWPASS) == 0)
            {
                m_hUserAudioInstances[nListIndex].nFilterFlags |= AUDIOFILTER_LOWPASS;
                m_hUserAudioInstances[nListIndex].hLowPassFilter = (AudioLowPassFilter)m_hUserAudioInstances[nListIndex].hGameObject.AddComponent(typeof(AudioLowPassFilter));
                return true;
            }
            return false;
        }
        /// <summary>
        /// A paused instance resumes from its current sample; otherwise it rewinds to 0.
        /// nResumeTimeInPCM is not applied here, and volume, pan and pitch are reset on every call.
        /// </summary>
        public bool PlayUserAudioInstance(int nListIndex, bool bLoop)
        {
            if (ValidUserAudioInstance(nListIndex))
            {
                if (m_hUserAudioInstances[nListIndex].hAudioSource.clip != null)
                {
                    bool bReset = !m_hUserAudioInstances[nListIndex].bPaused;

                    m_hUserAudioInstances[nListIndex].bActive					= true;
                    m_hUserAudioInstances[nListIndex].bPaused					= false;
                    m_hUserAudioInstances[nListIndex].nLastFrameTimeInPCM		= -1;
                    m_hUserAudioInstances[nListIndex].fTimeSinceKeepAliveDetect = -1.0f;
                    if (bReset)
                    {
                        m_hUserAudioInstances[nListIndex].hAudioSource.Stop();
                        m_hUserAudioInstances[nListIndex].hAudioSource.timeSamples = 0;
                    }
                    m_hUserAudioInstances[nListIndex].hAudioSource.loop = bLoop;
                    m_hUserAudioInstances[nListIndex].hAudioSource.Play();
                    m_hUserAudioInstances[nListIndex].fCurrentTime		= 0.0f;
                    m_hUserAudioInstances[nListIndex].hAudioSource.pan	= 0.0f;
                    m_hUserAudioInstances[nListIndex].hAudioSource.pitch = 1.0f;
                    SetUserAudioInstanceVolume(nListIndex, 1.0f);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Valid, has a clip, active and not paused; this is also the gate for seeking and for
        /// pausing.
        /// </summary>
        public bool IsUserAudioInstancePlaying(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex) && m_hUserAudioInstances[nListIndex].hAudioSource.clip != null && !m_hUserAudioInstances[nListIndex].bPaused && m_hUserAudioInstances[nListIndex].bActive)
            {
                return true;
            }
            return false;
        }
        public bool IsUserAudioInstancePaused(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex))
                return m_hUserAudioInstances[nListIndex].bActive && m_hUserAudioInstances[nListIndex].bPaused;
            return false;
        }
        /// <summary>
        /// Reads the AudioSource position directly, so it stays current even while the instance is
        /// paused.
        /// </summary>
        public int GetUserAudioInstanceCurrentTimeInPCM(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex))
                return m_hUserAudioInstances[nListIndex].hAudioSource.timeSamples;
            return -1;
        }
        public float GetUserAudioInstanceLength(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex) && m_hUserAudioInstances[nListIndex].hAudioSource.clip != null)
                return m_hUserAudioInstances[nListIndex].hAudioSource.clip.length;
            return -1.0f;
        }
        public int GetUserAudioInstanceLengthInPCM(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex) && m_hUserAudioInstances[nListIndex].hAudioSource.clip != null)
                return m_hUserAudioInstances[nListIndex].hAudioSource.clip.samples;
            return -1;
        }
        public float GetUserAudioInstanceVolume(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex))
                return m_hUserAudioInstances[nListIndex].hAudioSource.volume;
            return 0.0f;
        }
        public float GetUserAudioInstancePitch(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex))
                return m_hUserAudioInstances[nListIndex].hAudioSource.pitch;
            return 0.0f;
        }
        /// <summary>
        /// Only while playing. fCurrentTime is derived as samples / 22050, so 44100 gives 2.0.
        /// </summary>
        public bool SetUserAudioInstanceCurrentTimeInPCM(int nListIndex, int nValue)
        {
            if (ValidUserAudioInstance(nListIndex) && IsUserAudioInstancePlaying(nListIndex))
            {
                m_hUserAudioInstances[nListIndex].hAudioSource.timeSamples = nValue;
                m_hUserAudioInstances[nListIndex].fCurrentTime = ((float)nValue / 22050.0f);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same volume scheme as the managed instances: the clamped value times the category volume
        /// of the assigned resource.
        /// </summary>
        public bool SetUserAudioInstanceVolume(int nListIndex, float fValue)
        {
            if (ValidUserAudioInstance(nListIndex))
            {
                int nCategoryIndex = m_hAudioResources[m_hUserAudioInstances[nListIndex].nResourceIndex].nCategoryIndex;
                if (nCategoryIndex != -1)
                {
                    m_hUserAudioInstances[nListIndex].fVolume = Mathf.Clamp01(fValue);
                    m_hUserAudioInstances[nListIndex].hAudioSource.volume = m_hUserAudioInstances[nListIndex].fVolume * m_hAudioCategories[nCategoryIndex].fVolume;
                }
                else
                {
                    m_hUserAudioInstances[nListIndex].hAudioSource.volume = m_hUserAudioInstances[nListIndex].fVolume = Mathf.Clamp01(fValue);
                }
                return true;
            }
            return false;
        }
        public bool SetUserAudioInstancePitch(int nListIndex, float fValue)
        {
            if (ValidUserAudioInstance(nListIndex))
            {
                m_hUserAudioInstances[nListIndex].hAudioSource.pitch = fValue;
                return true;
            }
            return false;
        }
        public bool SetUserAudioInstancePanning(int nListIndex, float fValue)
        {
            if (ValidUserAudioInstance(nListIndex))
            {
                m_hUserAudioInstances[nListIndex].hAudioSource.pan = Mathf.Clamp(fValue, -1.0f, 1.0f);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Succeeds only after AddLowPassFilterToUserAudioInstance has run for this index.
        /// </summary>
        public bool SetUserAudioInstanceLowPassCutoffFrequency(int nListIndex, float fCutoffFrequency)
        {
            if (ValidUserAudioInstance(nListIndex) && (m_hUserAudioInstances[nListIndex].nFilterFlags & AUDIOFILTER_LOWPASS) > 0)
            {
                m_hUserAudioInstances[nListIndex].hLowPassFilter.cutoffFrequency = fCutoffFrequency;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true for any valid index, even when nothing was playing and so nothing was
        /// paused.
        /// </summary>
        public bool PauseUserAudioInstance(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex))
            {
                if (IsUserAudioInstancePlaying(nListIndex))
                {
                    m_hUserAudioInstances[nListIndex].bPaused = true;
                    m_hUserAudioInstances[nListIndex].hAudioSource.Pause();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Keeps the clip and resource, so the instance can be played again; a paused instance
        /// needs bOverridePause.
        /// </summary>
        public bool StopUserAudioInstance(int nListIndex, bool bOverridePause)
        {
            if (ValidUserAudioInstance(nListIndex))
            {
                if (m_hUserAudioInstances[nListIndex].hAudioSource.clip != null)
                {
                    if (!m_hUserAudioInstances[nListIndex].bPaused || (m_hUserAudioInstances[nListIndex].bPaused && bOverridePause != false))
                    {
                        m_hUserAudioInstances[nListIndex].bActive						= false;
                        m_hUserAudioInstances[nListIndex].bPaused						= false;
                        m_hUserAudioInstances[nListIndex].fCurrentTime					= -1.0f;

                        m_hUserAudioInstances[nListIndex].hAudioSource.loop				= false;
                        m_hUserAudioInstances[nListIndex].hAudioSource.Stop();
                        m_hUserAudioInstances[nListIndex].hAudioSource.timeSamples		= 0;

                        m_hUserAudioInstances[nListIndex].nResumeTimeInPCM				= -1;
                        m_hUserAudioInstances[nListIndex].nLastFrameTimeInPCM			= -1;
                        m_hUserAudioInstances[nListIndex].fTimeSinceKeepAliveDetect		= -1.0f;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike stop, this clears the resource, so the instance is invalid for the other calls
        /// until a new resource is set.
        /// </summary>
        public bool ResetUserAudioInstance(int nListIndex)
        {
            if (ValidUserAudioInstance(nListIndex))
            {
                if (m_hUserAudioInstances[nListIndex].hAudioSource.clip != null)
                {
                    m_hUserAudioInstances[nListIndex].hAudioSource.Stop();
                    m_hUserAudioInstances[nListIndex].hAudioSource.timeSamples = 0;
                }

                m_hUserAudioInstances[nListIndex].bActive			= false;
                m_hUserAudioInstances[nListIndex].bPaused			= false;
                m_hUserAudioInstances[nListIndex].fTotalTime		= -1.0f;
                m_hUserAudioInstances[nListIndex].fCurrentTime		= -1.0f;
                m_hUserAudioInstances[nListIndex].nResourceIndex	= -1;

                m_hUserAudioInstances[nListIndex].hAudioSource.clip = null;
                m_hUserAudioInstances[nListIndex].hAudioSource.loop = false;

                m_hUserAudioInstances[nListIndex].nResumeTimeInPCM			= -1;
                m_hUserAudioInstances[nListIndex].nLastFrameTimeInPCM		= -1;
                m_hUserAudioInstances[nListIndex].fTimeSinceKeepAliveDetect = -1.0f;
                return true;
            }
            return false;
        }
        /// <summary>
        /// The index must have been handed out by CreateEmptyUserAudioInstance and a resource must
        /// be assigned.
        /// </summary>
        private bool ValidUserAudioInstance(int nListIndex)
        {
            return nListIndex >= 0 && nListIndex < m_nUserAudioInstanceCount && m_hUserAudioInstances[nListIndex].nResourceIndex != -1;
        }


        /// <summary>
        /// Loads the clip for a resource registered with bManualLoad and only acts while the clip
        /// is null. On success, user instances already pointing at the resource get the clip and
        /// are rewound to 0.
        /// </summary>
        public void LoadAudio(int nID)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip == null)
                {
                    m_hAudioResources[nResourceIndex].hAudioClip = (AudioClip)Resources.Load(m_hAudioResources[nResourceIndex].sResourceLoadPath, typeof(AudioClip));
                    if (m_hAudioResources[nResourceIndex].hAudioClip != null)
                    {
                        // Frees any active managed instance of this resource whose source still
                        // has no clip.
                        for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
                        {
                            if (m_hManagedAudioInstances[i].bActive && m_hManagedAudioInstances[i].nResourceIndex == nResourceIndex && m_hManagedAudioInstances[i].hAudioSource.clip == null)
                            {
                                ResetManagedAudioInstance(i);
                            }
                        }

                        for (int i = 0; i < m_nUserAudioInstanceCount; i++)
                        {
                            if (m_hUserAudioInstances[i].nResourceIndex == nResourceIndex)
                            {
                                m_hUserAudioInstances[i].hAudioSource.clip = m_hAudioResources[nResourceIndex].hAudioClip;
                                m_hUserAudioInstances[i].hAudioSource.Stop();
                                m_hUserAudioInstances[i].hAudioSource.timeSamples = 0;
                                m_hUserAudioInstances[i].fTotalTime = m_hAudioResources[nResourceIndex].hAudioClip.length;
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("AudioHandler failed to MANUALLY load: resources/" + m_hAudioResources[nResourceIndex].sResourceLoadPath);
                    }
                }
            }
        }
        /// <summary>
        /// Frees managed instances using the resource and force-stops its user instances, detaching
        /// their clip but keeping their resource index so a later LoadAudio can reattach it. The
        /// resource stays registered with a null clip.
        /// </summary>
        public void UnloadAudio(int nID)
        {
            if (m_bFastLookupTables || m_hLookupTable.ContainsKey(nID))
            {
                int nResourceIndex = int.Parse(m_hLookupTable[nID].ToString());
                if (m_hAudioResources[nResourceIndex].hAudioClip != null)
                {

                    for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
                    {
                        if (m_hManagedAudioInstances[i].bActive && m_hManagedAudioInstances[i].nResourceIndex == nResourceIndex)
                        {
                            ResetManagedAudioInstance(i);
                        }
                    }

                    for (int i = 0; i < m_nUserAudioInstanceCount; i++)
                    {
                        if (m_hUserAudioInstances[i].nResourceIndex == nResourceIndex)
                        {
                            StopUserAudioInstance(i, true);
                            m_hUserAudioInstances[i].hAudioSource.clip = null;
                        }
                    }

                    Resources.UnloadAsset(m_hAudioResources[nResourceIndex].hAudioClip);
                    m_hAudioResources[nResourceIndex].hAudioClip = null;
                }
            }
        }



        /// <summary>
        /// Clamps and stores the category volume, then reapplies it to every active managed
        /// instance and every assigned user instance of that category, using their stored fVolume.
        /// Example: category 0.5 and stored 0.8 give 0.4.
        /// </summary>
        public void SetAudioCategoryVolume(int nCategoryID, float fValue)
        {
            int nIndex = GetAudioCategoryIndex(nCategoryID);
            if (nIndex != -1)
            {
                m_hAudioCategories[nIndex].fVolume = Mathf.Clamp01(fValue);
                // for all audios with mapped resource to this category actively change their volume
                for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
                {
                    if (m_hManagedAudioInstances[i].bActive && m_hManagedAudioInstances[i].nResourceIndex != -1 && m_hAudioResources[m_hManagedAudioInstances[i].nResourceIndex].nCategoryIndex == nIndex)
                    {
                        SetManagedAudioVolume(i, m_hManagedAudioInstances[i].fVolume);
                    }
                }
                for (int i = 0; i < m_nUserAudioInstanceCount; i++)
                {
                    if (m_hUserAudioInstances[i].nResourceIndex != -1 && m_hAudioResources[m_hUserAudioInstances[i].nResourceIndex].nCategoryIndex == nIndex)
                    {
                        SetUserAudioInstanceVolume(i, m_hUserAudioInstances[i].fVolume);
                    }
                }
            }
        }
        /// <summary>
        /// Returns 0 for an unknown category ID.
        /// </summary>
        public float GetAudioCategoryVolume(int nCategoryID)
        {
            int nIndex = GetAudioCategoryIndex(nCategoryID);
            if (nIndex != -1)
                return m_hAudioCategories[nIndex].fVolume;
            return 0.0f;
        }




        /// <summary>
        /// The user loop runs over all 32 slots; indices that were never handed out fail validation
        /// inside StopUserAudioInstance and are skipped.
        /// </summary>
        public void StopAll(bool bOverridePause)
        {
            for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
            {
                if (m_hManagedAudioInstances[i].bActive)
                {
                    if (!m_hManagedAudioInstances[i].bPaused || (m_hManagedAudioInstances[i].bPaused && bOverridePause != false))
                    {
                        ResetManagedAudioInstance(i);
                    }
                }
            }

            for (int i = 0; i < MAX_USER_AUDIO_INSTANCES; i++)
            {
                StopUserAudioInstance(i, bOverridePause);
            }
        }
        /// <summary>
        /// Does nothing if the category is already paused. Each affected instance saves its sample
        /// position for ResumePauseAudioCategory.
        /// </summary>
        public void PauseAudioCategory(int nCategoryID)
        {
            int nCategoryIndex = GetAudioCategoryIndex(nCategoryID);
            if (nCategoryIndex != -1 && !m_hAudioCategories[nCategoryIndex].bPaused)
            {
                // 2 separated counts, for debug purposes only
                int nUserAudios = 0;
                int nManagedAudios = 0;

                m_hAudioCategories[nCategoryIndex].bPaused = true;
                for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
                {
                    // Active managed instances of the category are paused even when they were
                    // already paused on their own, and their saved position is overwritten.
                    if (m_hManagedAudioInstances[i].bActive && m_hManagedAudioInstances[i].nResourceIndex != -1 && m_hAudioResources[m_hManagedAudioInstances[i].nResourceIndex].nCategoryIndex == nCategoryIndex)
                    {
                        m_hManagedAudioInstances[i].bPaused = true;
                        m_hManagedAudioInstances[i].nResumeTimeInPCM = m_hManagedAudioInstances[i].hAudioSource.timeSamples;
                        m_hManagedAudioInstances[i].hAudioSource.Pause();
                        nManagedAudios++;
                    }
                }
                for (int i = 0; i < m_nUserAudioInstanceCount; i++)
                {
                    // Only user instances that are currently playing are paused.
                    if (IsUserAudioInstancePlaying(i) && m_hAudioResources[m_hUserAudioInstances[i].nResourceIndex].nCategoryIndex == nCategoryIndex)
                    {
                        m_hUserAudioInstances[i].bPaused = true;
                        m_hUserAudioInstances[i].nResumeTimeInPCM = m_hUserAudioInstances[i].hAudioSource.timeSamples;
                        m_hUserAudioInstances[i].hAudioSource.Pause();
                        nUserAudios++;
                    }
                }
            }
        }
        /// <summary>
        /// Restarts every paused instance of the category and seeks back to the saved sample. Play
        /// comes before the seek, and the stall detector state is reset so the resumed sound starts
        /// with a clean count.
        /// </summary>
        public void ResumePauseAudioCategory(int nCategoryID)
        {
            int nCategoryIndex = GetAudioCategoryIndex(nCategoryID);
            if (nCategoryIndex != -1 && m_hAudioCategories[nCategoryIndex].bPaused)
            {
                // 2 separated counts, for debug purposes only
                int nUserAudios = 0;
                int nManagedAudios = 0;

                m_hAudioCategories[nCategoryIndex].bPaused = false;
                for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
                {
                    if (m_hManagedAudioInstances[i].bActive && m_hManagedAudioInstances[i].bPaused && m_hManagedAudioInstances[i].nResourceIndex != -1 && m_hAudioResources[m_hManagedAudioInstances[i].nResourceIndex].nCategoryIndex == nCategoryIndex)
                    {
                        m_hManagedAudioInstances[i].bPaused = false;
                        m_hManagedAudioInstances[i].hAudioSource.Play();
                        m_hManagedAudioInstances[i].hAudioSource.timeSamples = m_hManagedAudioInstances[i].nResumeTimeInPCM;
                        m_hManagedAudioInstances[i].nLastFrameTimeInPCM = -1;
                        m_hManagedAudioInstances[i].fTimeSinceKeepAliveDetect = -1.0f;
                        nManagedAudios++;
                    }
                }
                for (int i = 0; i < m_nUserAudioInstanceCount; i++)
                {
                    if (IsUserAudioInstancePaused(i) && m_hAudioResources[m_hUserAudioInstances[i].nResourceIndex].nCategoryIndex == nCategoryIndex)
                    {
                        m_hUserAudioInstances[i].bPaused = false;
                        m_hUserAudioInstances[i].hAudioSource.Play();
                        m_hUserAudioInstances[i].hAudioSource.timeSamples = m_hUserAudioInstances[i].nResumeTimeInPCM;
                        m_hUserAudioInstances[i].nLastFrameTimeInPCM = -1;
                        m_hUserAudioInstances[i].fTimeSinceKeepAliveDetect = -1.0f;
                        nUserAudios++;
                    }
                }
            }
        }







        /// <summary>
        /// Managed non-looping instances end once the accumulated time passes the clip length.
        /// Looping ones are checked for a stalled sample position, and if it has not changed for
        /// more than 0.5 s, playback is restarted at that position.
        /// </summary>
        public void OnUpdate(float fDeltaTime)
        {
            for (int i = 0; i < MAX_MANAGED_AUDIO_INSTANCES; i++)
            {
                if (m_hManagedAudioInstances[i].bActive && !m_hManagedAudioInstances[i].bPaused)
                {
                    m_hManagedAudioInstances[i].fCurrentTime += fDeltaTime;

                    if (!m_hManagedAudioInstances[i].hAudioSource.loop)
                    {
                        // Example: a 1.0 s clip at 60 fps ends on the frame where the summed
                        // deltas first exceed 1.0, and the instance is then returned to the pool.
                        if (m_hManagedAudioInstances[i].fCurrentTime > m_hManagedAudioInstances[i].fTotalTime)
                        {
                            // audiosource.isPlaying really doesnt work - must do this mannually - fire reset on last audio-frame-reached
                            m_hManagedAudioInstances[i].hAudioSource.Stop();
                            m_hManagedAudioInstances[i].hAudioSource.timeSamples = 0;
                            ResetManagedAudioInstance(i);
                        }
                    }
                    else
                    {
                        // if pcm time same each frame it is probably done playing (but couldnt be noticed) - restart the audio
                        if (m_hManagedAudioInstances[i].nLastFrameTimeInPCM == m_hManagedAudioInstances[i].hAudioSource.timeSamples)
                        {
                            m_hManagedAudioInstances[i].fTimeSinceKeepAliveDetect += fDeltaTime;
                            if (m_hManagedAudioInstances[i].fTimeSinceKeepAliveDetect > 0.5f) // if > .5 seconds said loop
                            {
                                m_hManagedAudioInstances[i].hAudioSource.Play();
                                m_hManagedAudioInstances[i].hAudioSource.timeSamples = m_hManagedAudioInstances[i].nLastFrameTimeInPCM;
                                m_hManagedAudioInstances[i].fTimeSinceKeepAliveDetect = 0.0f;
                            }
                        }
                        else
                        {
                            m_hManagedAudioInstances[i].fTimeSinceKeepAliveDetect = 0.0f;
                        }
                    }

                    // Recorded on every update of an active, unpaused instance, for both branches.
                    m_hManagedAudioInstances[i].nLastFrameTimeInPCM = m_hManagedAudioInstances[i].hAudioSource.timeSamples;
                }
            }

            // User instances take their time from the sample position. A non-looping one is
            // stopped when its position is lower than on the previous frame, and looping ones use
            // the same stall restart as managed instances.
            for (int i = 0; i < m_nUserAudioInstanceCount; i++)
            {
                if (m_hUserAudioInstances[i].bActive && !m_hUserAudioInstances[i].bPaused)
                {
                    // Example: 33075 samples gives 1.5 s.
                    m_hUserAudioInstances[i].fCurrentTime = (float)m_hUserAudioInstances[i].hAudioSource.timeSamples / 22050.0f;
                    if (!m_hUserAudioInstances[i].hAudioSource.loop)
                    {
                        // The first frame after a start compares against -1, so it can never stop
                        // the instance.
                        if (m_hUserAudioInstances[i].nLastFrameTimeInPCM > m_hUserAudioInstances[i].hAudioSource.timeSamples)
                        {
                            // audiosource.isPlaying really doesnt work - must do this mannually - fire reset on last audio-frame-reached
                            StopUserAudioInstance(i, true);
                        }
                    }
                    else
                    {
                        // if pcm time same each frame it is probably done playing (but couldnt be noticed) - restart the audio
                        if (m_hUserAudioInstances[i].nLastFrameTimeInPCM == m_hUserAudioInstances[i].hAudioSource.timeSamples)
                        {
                            m_hUserAudioInstances[i].fTimeSinceKeepAliveDetect += fDeltaTime;
                            if (m_hUserAudioInstances[i].fTimeSinceKeepAliveDetect > 0.5f) // if > .5 seconds said loop
                            {
                                m_hUserAudioInstances[i].hAudioSource.Play();
                                m_hUserAudioInstances[i].hAudioSource.timeSamples = m_hUserAudioInstances[i].nLastFrameTimeInPCM;
                                m_hUserAudioInstances[i].fTimeSinceKeepAliveDetect = 0.0f;
                            }
                        }
                        else
                        {
                            m_hUserAudioInstances[i].fTimeSinceKeepAliveDetect = 0.0f;
                        }
                    }

                    m_hUserAudioInstances[i].nLastFrameTimeInPCM = m_hUserAudioInstances[i].hAudioSource.timeSamples;
                }
            }
        }
    };

    /// <summary>
    /// Wraps either a GameObject with its mesh, or a batch slot given by nBatchID/nBatchIndex with
    /// no GameObject. hVertexColorData is a CPU copy of the mesh colors that the color setters edit
    /// and write back. vTransitionInitial* keep the starting position and scale.
    /// </summary>
    public class SGGameObject
    {
        public Mesh					hMesh;
        public Renderer				hRenderer;
        public Transform			hTransform;
        public GameObject			hGameObject;
        public Color[]				hVertexColorData;
        public SGTransitionData		hTransitionData;
        public int					nBatchID					= -1;
        public int					nBatchIndex					= -1;
        public Vector3				vMinBounds					= Vector3.zero;
        public Vector3				vMaxBounds					= Vector3.zero;
        public Vector3				vTransitionInitialPos		= Vector3.zero;
        public Vector3				vTransitionInitialScale		= Vector3.one;

        public SGGameObject()
        {
            hTransitionData = new SGTransitionData();
        }
        /// <summary>
        /// Destroys only the wrapped GameObject; a batch slot is not given back.
        /// </summary>
        public void Release()
        {
            if (hGameObject != null)
            {
                UnityEngine.Object.Destroy(hGameObject);
                hGameObject = null;
            }
        }
    };

    /// <summary>
    /// Local position, scale and rotation plus a vertex color. Transforms copy the first three from
    /// it, while color is kept only for callers.
    /// </summary>
    public class SGTransitionData
    {
        public Vector3				vScale;
        public Vector3				vPosition;
        public Quaternion			qRotation;
        public Color				clrVertices;

        public SGTransitionData()
        {
            Reset();
        }
        public void Reset()
        {
            vScale			= Vector3.one;
            vPosition		= Vector3.zero;
            clrVertices		= Color.white;
            qRotation		= Quaternion.identity;
        }
        /// <summary>
        /// Writes local scale, position and rotation; clrVertices is not applied to anything here.
        /// </summary>
        public void CopyToTransform(Transform hTransform)
        {
            hTransform.localScale		= vScale;
            hTransform.localPosition	= vPosition;
            hTransform.localRotation	= qRotation;
        }
        /// <summary>
        /// Unity's Vector3, Quaternion and Color Lerp clamp the factor to 0..1, so values outside
        /// that range stop at tdA or tdB. It pairs with GetSmoothInterpolator for eased
        /// transitions.
        /// </summary>
        public void Interpolate(SGTransitionData tdA, SGTransitionData tdB, float fInterpolator)
        {
            vScale			= Vector3.Lerp(tdA.vScale, tdB.vScale, fInterpolator);
            vPosition		= Vector3.Lerp(tdA.vPosition, tdB.vPosition, fInterpolator);
            qRotation		= Quaternion.Lerp(tdA.qRotation, tdB.qRotation, fInterpolator);
            clrVertices		= Color.Lerp(tdA.clrVertices, tdB.clrVertices, fInterpolator);
        }
    };

    /// <summary>
    /// Creates SGGameObjects from names, prefabs, batch slots and cached binary mesh files, offers
    /// mesh, UV and vertex-color helpers, and runs sprite-sheet animations. Each animation target
    /// is either a GameObject mesh or a batch quad, held in a table of up to 32 entries.
    /// </summary>
    public class SGGameObjectHandler
    {
        public  const int MAX_SPRITE_ANIMATION_INSTANCES = 32;


        /*
         *  SGGameObject encapsulates a GameObject instance and provides more easy access to its features.
         */
        private struct SpriteAnimData
        {
            /// <summary>
            /// One animation: hSequence holds tile indices, hMirrored marks horizontally mirrored
            /// frames, hTileOffset holds the precomputed UV corner of each frame, and
            /// fAnimThreshold is the time per frame, scaled by fAnimTimeScale.
            /// </summary>
            public int		nFrameCount;
            public int[]	hSequence;
            public bool[]	hMirrored;
            public float	fAnimThreshold;
            public Vector2[]hTileOffset;
        }


        /// <summary>
        /// Exactly one target is set: hInstance with hMesh, or nBatchID with nBatchIndex.
        /// nActiveAnim -1 means idle, and nLastFrame -1 forces the next UV write.
        /// </summary>
        private struct SpriteAnimDesc
        {
            public Mesh			hMesh;
            public GameObject	hInstance;
            public int			nBatchID;
            public int			nBatchIndex;
            public int          nAnimCount;
            public int          nActiveAnim;
            public int			nLastFrame;
            public int          nCurrentFrame;
            public bool         bLoop;
            public bool			bManualPlayback;
            public float        fAnimTime;
            public float        fAnimTimeScale;
            public Vector2      vTileSize;
            public Vector2		vMirroredTileSize;
            public SpriteAnimData[] hSpriteAnimData;
        };
        
        
        
        private int						m_nSpriteAnimationObjectsCount;    
        private SpriteAnimDesc[]		m_hSpriteAnimationArray;

        private static SGGameUtils		GameUtils		= null;
        private static SGDeviceSpecific DeviceSpecific	= null;
        /// <summary>
        /// Looks up the SGGameUtils on "core", which has to be the instance whose ScriptInit builds
        /// this handler, since its BatchHandler is used for batch targets.
        /// </summary>
        public  SGGameObjectHandler()
        {
            Debug.Log("ACTIVATED: Game Object Handler");

            if (GameUtils == null)
            {
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }
            if (DeviceSpecific == null)
            {
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
            }

            m_hSpriteAnimationArray = new SpriteAnimDesc[MAX_SPRITE_ANIMATION_INSTANCES];
        }
        

        /// <summary>
        /// Entries are processed in registration order. Automatic playback adds scaled time and
        /// advances at most one frame per call. Manual playback leaves time alone, but its UVs are
        /// still refreshed here.
        /// </summary>
        public void OnUpdate(float fDeltaTime)
        {
            // SPRITE-ANIMATION-HANDLER
            for (int i = 0; i < m_nSpriteAnimationObjectsCount; i++)
            {
                if (m_hSpriteAnimationArray[i].nActiveAnim != -1)
                {
                    // UPDATE TIME
                    bool done = false;
                    if (!m_hSpriteAnimationArray[i].bManualPlayback)
                    {
                        m_hSpriteAnimationArray[i].fAnimTime += fDeltaTime * m_hSpriteAnimationArray[i].fAnimTimeScale;
                        // Subtracting one threshold carries the remainder. Example: threshold 0.1
                        // and a 0.25 s frame give time 0.15 and one frame advanced; the next frame
                        // advances again.
                        if (m_hSpriteAnimationArray[i].fAnimTime >= m_hSpriteAnimationArray[i].hSpriteAnimData[m_hSpriteAnimationArray[i].nActiveAnim].fAnimThreshold)
                        {
                            m_hSpriteAnimationArray[i].fAnimTime -= m_hSpriteAnimationArray[i].hSpriteAnimData[m_hSpriteAnimationArray[i].nActiveAnim].fAnimThreshold;
                            m_hSpriteAnimationArray[i].nCurrentFrame++;

                            if (m_hSpriteAnimationArray[i].nCurrentFrame >= m_hSpriteAnimationArray[i].hSpriteAnimData[m_hSpriteAnimationArray[i].nActiveAnim].nFrameCount)
                            {
                                // A looping animation wraps to the start; a one-shot one goes idle
                                // with its last frame still showing, because no UV is written for
                                // the finishing step.
                                if (m_hSpriteAnimationArray[i].bLoop)
                                    m_hSpriteAnimationArray[i].nCurrentFrame = m_hSpriteAnimationArray[i].nCurrentFrame % m_hSpriteAnimationArray[i].hSpriteAnimData[m_hSpriteAnimationArray[i].nActiveAnim].nFrameCount;
                                else
                                {
                                    done = true;
                                    m_hSpriteAnimationArray[i].nActiveAnim = -1;
                                }
                            }
                        }
                    }
                    if (!done)
                    {
                        ProcessSpriteAnimUVData(i);
                    }
                }
            }
        }
        /// <summary>
        /// Writes UVs only when the frame index changed since the last write. Mirrored frames use
        /// the negative tile width, with the offset moved one tile right at registration, so U runs
        /// right to left over the quad.
        /// </summary>
        private void ProcessSpriteAnimUVData(int nIndex)
        {
            if (m_hSpriteAnimationArray[nIndex].nCurrentFrame != m_hSpriteAnimationArray[nIndex].nLastFrame)
            {
                m_hSpriteAnimationArray[nIndex].nLastFrame = m_hSpriteAnimationArray[nIndex].nCurrentFrame;

                if (m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hMirrored[m_hSpriteAnimationArray[nIndex].nCurrentFrame])
                {
                    if (m_hSpriteAnimationArray[nIndex].hInstance != null)
                    {
                        // The renderer, hidden at registration, becomes visible on the first frame
                        // shown.
                        m_hSpriteAnimationArray[nIndex].hInstance.renderer.enabled = true;
                        SetPolygonUV(m_hSpriteAnimationArray[nIndex].hMesh,
                                        m_hSpriteAnimationArray[nIndex].vMirroredTileSize.x, m_hSpriteAnimationArray[nIndex].vMirroredTileSize.y,
                                            m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hTileOffset[m_hSpriteAnimationArray[nIndex].nCurrentFrame].x,
                                                m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hTileOffset[m_hSpriteAnimationArray[nIndex].nCurrentFrame].y);
                    }
                    else
                    {
                        // Batch targets only update the batch UV arrays, which reach the mesh at
                        // the batch handler's next commit.
                        GameUtils.BatchHandler.UpdateBatchUVData(m_hSpriteAnimationArray[nIndex].nBatchID, m_hSpriteAnimationArray[nIndex].nBatchIndex, 
                                        m_hSpriteAnimationArray[nIndex].vMirroredTileSize.x, m_hSpriteAnimationArray[nIndex].vMirroredTileSize.y,
                                            m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hTileOffset[m_hSpriteAnimationArray[nIndex].nCurrentFrame].x,
                                                m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hTileOffset[m_hSpriteAnimationArray[nIndex].nCurrentFrame].y);
                    }
                }
                else
                {
                    if (m_hSpriteAnimationArray[nIndex].hInstance != null)
                    {
                        m_hSpriteAnimationArray[nIndex].hInstance.renderer.enabled = true;
                        SetPolygonUV(m_hSpriteAnimationArray[nIndex].hMesh,
                                        m_hSpriteAnimationArray[nIndex].vTileSize.x, m_hSpriteAnimationArray[nIndex].vTileSize.y,
                                            m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hTileOffset[m_hSpriteAnimationArray[nIndex].nCurrentFrame].x,
                                                m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hTileOffset[m_hSpriteAnimationArray[nIndex].nCurrentFrame].y);
                    }
                    else
                    {
                        GameUtils.BatchHandler.UpdateBatchUVData(m_hSpriteAnimationArray[nIndex].nBatchID, m_hSpriteAnimationArray[nIndex].nBatchIndex,
                                        m_hSpriteAnimationArray[nIndex].vTileSize.x, m_hSpriteAnimationArray[nIndex].vTileSize.y,
                                            m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hTileOffset[m_hSpriteAnimationArray[nIndex].nCurrentFrame].x,
                                                m_hSpriteAnimationArray[nIndex].hSpriteAnimData[m_hSpriteAnimationArray[nIndex].nActiveAnim].hTileOffset[m_hSpriteAnimationArray[nIndex].nCurrentFrame].y);
                    }
                }
            }
        }

        /// <summary>
        /// A bare GameObject with no mesh, renderer or color cache, so the vertex color setters
        /// return false for it.
        /// </summary>
        public SGGameObject CreateSGGameObject(string sName)
        {
            SGGameObject hObj = new SGGameObject();
            hObj.hGameObject							= new GameObject(sName);
            hObj.hTransform								= hObj.hGameObject.transform;
            return hObj;
        }
        /// <summary>
        /// Find must succeed or the transform access throws. GetMeshHandle gives the object its own
        /// mesh copy, the color cache is filled from the mesh colors (white when there are none),
        /// and the transition data starts from the current local transform.
        /// </summary>
        public SGGameObject CreateSGGameObjectViaFind(string sName)
        {
            SGGameObject hObj = new SGGameObject();
            hObj.hGameObject							= GameObject.Find(sName);
            hObj.hTransform								= hObj.hGameObject.transform;
            hObj.hRenderer								= hObj.hGameObject.renderer;
            hObj.hMesh									= GetMeshHandle(hObj.hGameObject);
            if (hObj.hMesh != null)
            {
                hObj.vMinBounds = hObj.hMesh.bounds.min;
                hObj.vMaxBounds = hObj.hMesh.bounds.max;

                hObj.hVertexColorData					= new Color[hObj.hMesh.vertexCount];
                for (int i = 0; i < hObj.hMesh.vertexCount; i++)
                {
                    hObj.hVertexColorData[i] = (hObj.hMesh.colors.Length == 0 ? Color.white : hObj.hMesh.colors[i]);
                }
            }
            hObj.hTransitionData.vPosition				= hObj.hTransform.localPosition;
            hObj.hTransitionData.vScale					= hObj.hTransform.localScale;
            hObj.hTransitionData.qRotation				= hObj.hTransform.localRotation;
            hObj.vTransitionInitialPos					= hObj.hTransform.localPosition;
            hObj.vTransitionInitialScale				= hObj.hTransform.localScale;
            return hObj;
        }

        /// <summary>
        /// Places the object at the origin, unit scale, no rotation.
        /// </summary>
        public SGGameObject CreateSGGameObjectViaResource(string sResourceName)
        {
            return CreateSGGameObjectViaResource(sResourceName, Vector3.zero, Vector3.one, Vector3.zero);
        }

        /// <summary>
        /// Loads prefabs/&lt;name&gt;. If it carries a _GameObjectDesc with useBatchHandler, no
        /// object is created: a batch slot is taken and its index is written into the prefab's
        /// component before ProcessScript runs. Otherwise the prefab is instantiated and given
        /// vPos, vScale and vRotation (Euler degrees).
        /// </summary>
        public SGGameObject CreateSGGameObjectViaResource(string sResourceName, Vector3 vPos, Vector3 vScale, Vector3 vRotation = default)
        {
            SGGameObject	hObj	= null;
            string sPath			= "prefabs/";

            GameObject hPrefab		= (GameObject)Resources.Load(sPath + sResourceName, typeof(GameObject));
            _GameObjectDesc desc	= hPrefab.GetComponent<_GameObjectDesc>( );
            if (desc != null && desc.useBatchHandler)
            {
                hObj        = CreateSGGameObjectViaBatchHandler(desc.batchID, vPos, vScale, vRotation, false, false);
                desc.batchIndex = hObj.nBatchIndex;
                desc.ProcessScript( null );
            }
            else
            {
                hObj = new SGGameObject();
                // Spawned at the origin, then positioned by CopyToTransform below, so the prefab's
                // own transform values are replaced.
                hObj.hGameObject			= (GameObject)UnityEngine.Object.Instantiate(hPrefab, Vector3.zero, Quaternion.identity);
                hObj.hTransform				= hObj.hGameObject.transform;
                hObj.hRenderer				= hObj.hGameObject.renderer;
                hObj.hMesh					= GetMeshHandle(hObj.hGameObject);
                if (hObj.hMesh != null)
                {
                    hObj.vMinBounds = hObj.hMesh.bounds.min;
                    hObj.vMaxBounds = hObj.hMesh.bounds.max;

                    hObj.hVertexColorData	= new Color[hObj.hMesh.vertexCount];
                    for (int i = 0; i < hObj.hMesh.vertexCount; i++)
                    {
                        hObj.hVertexColorData[i] = (hObj.hMesh.colors.Length == 0 ? Color.white : hObj.hMesh.colors[i]);
                    }
                }
                hObj.hTransitionData.vPosition		= vPos;
                hObj.hTransitionData.vScale			= vScale;
                hObj.hTransitionData.qRotation		= Quaternion.Euler(vRotation);
                hObj.vTransitionInitialPos			= hObj.hTransitionData.vPosition;
                hObj.vTransitionInitialScale		= hObj.hTransitionData.vScale;
                hObj.hTransitionData.CopyToTransform(hObj.hTransform);
            }
            return hObj;
        }

        /// <summary>
        /// Only reserves a slot, and nothing is written to the quad. A full batch yields
        /// nBatchIndex -1.
        /// </summary>
        public SGGameObject CreateSGGameObjectViaBatchHandler(int nBatchID)
        {
            SGGameObject hObj	= new SGGameObject();
            hObj.nBatchID		= nBatchID;
            hObj.nBatchIndex	= GameUtils.BatchHandler.GetNextAvailableBatchIndex(nBatchID);
            return hObj;
        }

        public SGGameObject CreateSGGameObjectViaBatchHandler(int nBatchID, Vector3 vPos, Vector3 vScale, Vector3 vRotation, bool bPrecalc = false, bool bIncludeScale = false)
        {
            return CreateSGGameObjectViaBatchHandler(nBatchID, vPos, vScale, vRotation, bPrecalc, bIncludeScale, false, Vector3.zero);
        }

        /// <summary>
        /// Reserves a slot and writes its corners immediately. The pivot must be stored first,
        /// because both the transition write and the optional precalc read it.
        /// </summary>
        public SGGameObject CreateSGGameObjectViaBatchHandler(int nBatchID, Vector3 vPos, Vector3 vScale, Vector3 vRotation, bool bPrecalc, bool bIncludeScale, bool bCustomPivot, Vector3 vPivotOffset)
        {
            SGGameObject hObj						= new SGGameObject();
            hObj.nBatchID							= nBatchID;
            hObj.nBatchIndex						= GameUtils.BatchHandler.GetNextAvailableBatchIndex(nBatchID);
            hObj.hTransitionData.vPosition			= vPos;
            hObj.hTransitionData.vScale				= vScale;
            hObj.hTransitionData.qRotation			= Quaternion.Euler(vRotation);
            hObj.vTransitionInitialPos				= hObj.hTransitionData.vPosition;
            hObj.vTransitionInitialScale			= hObj.hTransitionData.vScale;

            if ( bCustomPivot )
            {
                // The offset is applied to the unit quad before scaling, so it is divided by the
                // scale to keep it in world units. Example: offset x 0.5 at scale 2 is stored as
                // 0.25, then scaled back to 0.5.
                vPivotOffset.x /= vScale.x;
                vPivotOffset.y /= vScale.y;
                vPivotOffset.z = 0.0f;

                GameUtils.BatchHandler.UpdateBatchPivotData(hObj.nBatchID, hObj.nBatchIndex, vPivotOffset);
            }

            GameUtils.BatchHandler.UpdateBatchTransitionData(hObj.nBatchID, hObj.nBatchIndex, hObj.hTransitionData);
            // With bPrecalc, later transition updates for this slot add position to stored rotated
            // corners instead of building a full matrix.
            if (bPrecalc)
            {
                GameUtils.BatchHandler.UpdateBatchPrecalcData(hObj.nBatchID, hObj.nBatchIndex, bIncludeScale, hObj.hTransitionData);
            }
            return hObj;
        }
        /// <summary>
        /// Copies the template's children depth-first under hParent. Positions are mirrored on x
        /// unless bForceNoFlipAxisX, the rotation is the child's world z angle negated, and meshes
        /// are cloned with their x flipped the same way. The return value is the total number of
        /// descendants copied.
        /// </summary>
        private int RecursiveAddChildren(GameObject hParent, GameObject hTemplate, Material hMaterial, int nMaterialIndex, bool bForceNoFlipAxisX)
        {
            int nLength = 0;
            foreach (Transform child in hTemplate.transform)
            {
                GameObject hInstance						= new GameObject(child.gameObject.name);
                hInstance.transform.parent					= hParent.transform;
                hInstance.transform.localScale				= child.localScale;
                hInstance.transform.localRotation			= Quaternion.Euler(0.0f, 0.0f, -child.eulerAngles.z);
                hInstance.transform.localPosition			= new Vector3(child.localPosition.x * (bForceNoFlipAxisX ? 1.0f : -1.0f), child.localPosition.y, child.localPosition.z);

                MeshFilter hMeshFilter = (MeshFilter)child.gameObject.GetComponent(typeof(MeshFilter));
                if (hMeshFilter != null)
                {
                    hInstance.AddComponent(typeof(MeshFilter));
                    CloneMesh(hInstance, child.gameObject, !bForceNoFlipAxisX);
                    
                    MeshRenderer hMeshRendererOfChild = (MeshRenderer)hInstance.AddComponent(typeof(MeshRenderer));
                    hMeshRendererOfChild.castShadows			= false;
                    hMeshRendererOfChild.receiveShadows			= false;
                    hMeshRendererOfChild.sharedMaterial			= hMaterial;
                    // Optimize runs on the template child's shared mesh, not on the clone just
                    // added.
                    hMeshFilter.sharedMesh.Optimize();
                }
                nLength += RecursiveAddChildren(hInstance, child.gameObject, hMaterial, nMaterialIndex, bForceNoFlipAxisX);
                nLength++;
            }

            return nLength;
        }
        /// <summary>
        /// Writes a subtree in the layout RecursiveCacheLoad reads: the child count, then per child
        /// its name length and chars, position, scale, rotation (x, y, z, w), a material index (-1
        /// without a mesh), then for a mesh the vertex count, xyz, uv and rgb per vertex, the
        /// triangle index count and indices, then the child's own subtree.
        /// </summary>
        private int RecursiveCacheSave(ref BinaryWriter bw, GameObject hParent, int nMaterialIndex)
        {
            int nLength = 0;
            bw.Write(hParent.transform.childCount);
            foreach (Transform child in hParent.transform)
            {
                char[] nameChars = child.gameObject.name.ToCharArray();
                bw.Write(nameChars.Length);
                for (int i = 0; i < nameChars.Length; i++)
                {
                    bw.Write(nameChars[i]);
                }

                bw.Write(child.transform.localPosition.x);
                bw.Write(child.transform.localPosition.y);
                bw.Write(child.transform.localPosition.z);
                bw.Write(child.transform.localScale.x);
                bw.Write(child.transform.localScale.y);
                bw.Write(child.transform.localScale.z);
                bw.Write(child.transform.localRotation.x);
                bw.Write(child.transform.localRotation.y);
                bw.Write(child.transform.localRotation.z);
                bw.Write(child.transform.localRotation.w);

                int materialIndex   = -1;
                MeshFilter hMeshFilter = (MeshFilter)child.gameObject.GetComponent(typeof(MeshFilter));
                if (hMeshFilter != null)
                {
                    materialIndex = nMaterialIndex;
                }
                bw.Write(materialIndex);

                if (materialIndex != -1)
                {
                    Mesh hMesh  = hMeshFilter.sharedMesh;

                    bw.Write(hMesh.vertexCount);
                    // Alpha is never written, and meshes without colors store white, so loaded
                    // meshes always get alpha 1.
                    bool bColorInUse = hMesh.colors.Length > 0 ? true : false;
                    for (int i = 0; i < hMesh.vertexCount; i++)
                    {
                        bw.Write(hMesh.vertices[i].x);
                        bw.Write(hMesh.vertices[i].y);
                        bw.Write(hMesh.vertices[i].z);
                        bw.Write(hMesh.uv[i].x);
                        bw.Write(hMesh.uv[i].y);

                        if (bColorInUse)
                        {
                            bw.Write(hMesh.colors[i].r);
                            bw.Write(hMesh.colors[i].g);
                            bw.Write(hMesh.colors[i].b);
                        }
                        else
                        {
                            bw.Write(Color.white.r);
                            bw.Write(Color.white.g);
                            bw.Write(Color.white.b);
                        }
                    }
                    
                    bw.Write(hMesh.triangles.Length);
                    for (int i = 0; i < hMesh.triangles.Length; i++)
                    {
                        bw.Write(hMesh.triangles[i]);
                    }
                }
                nLength += RecursiveCacheSave(ref bw, child.gameObject, nMaterialIndex);
                nLength++;
            }

            return nLength;
        }
        /// <summary>
        /// Reads exactly the layout RecursiveCacheSave writes, in the same order, so a change to
        /// either must be mirrored in the other. Any material index other than -1 gets hMaterial;
        /// the index value itself is not used.
        /// </summary>
        private int RecursiveCacheLoad(ref BinaryReader br, GameObject hParent, Material hMaterial)
        {
            int nLength = 0;

            int childCount          = br.ReadInt32();
            for (int i = 0; i < childCount; i++)
            {
                int nameLength		= br.ReadInt32();
                // The name length counts characters, and ReadChars reads characters, matching the
                // per-char writes of the save side.
                GameObject hInstance	= new GameObject(new string(br.ReadChars(nameLength)));
                hInstance.transform.parent = hParent.transform; // set up parent

                Vector3 position				= Vector3.zero;
                position.x						= br.ReadSingle();
                position.y						= br.ReadSingle();
                position.z						= br.ReadSingle();
                hInstance.transform.localPosition	= position;

                Vector3 scale					= Vector3.zero;
                scale.x							= br.ReadSingle();
                scale.y							= br.ReadSingle();
                scale.z							= br.ReadSingle();
                hInstance.transform.localScale = scale;

                Quaternion rotation				= Quaternion.identity;
                rotation.x						= br.ReadSingle();
                rotation.y						= br.ReadSingle();
                rotation.z						= br.ReadSingle();
                rotation.w						= br.ReadSingle();
                hInstance.transform.localRotation = rotation;

                int materialIndex				= br.ReadInt32();
                if (materialIndex != -1)
                {
                    MeshFilter hMeshFilter		= (MeshFilter)hInstance.AddComponent(typeof(MeshFilter));
                    MeshRenderer hMeshRenderer	= (MeshRenderer)hInstance.AddComponent(typeof(MeshRenderer));
                    hMeshRenderer.castShadows	= false;
                    hMeshRenderer.receiveShadows = false;
                    hMeshRenderer.sharedMaterial = hMaterial;

                    Mesh hMesh					= new Mesh();
                    hMeshFilter.sharedMesh		= hMesh;
                    hMesh.name					= "cachemesh";
                    
                    int vertexCount				= br.ReadInt32();

                    Vector2[] uv				= new Vector2[vertexCount];
                    Color[] clrs				= new Color[vertexCount];
                    Vector3[] verts				= new Vector3[vertexCount];
                    for (int j = 0; j < vertexCount; j++)
                    {
                        verts[j] = Vector3.zero;
                        verts[j].x				= br.ReadSingle();
                        verts[j].y				= br.ReadSingle();
                        verts[j].z				= br.ReadSingle();

                        uv[j] = Vector2.zero;
                        uv[j].x					= br.ReadSingle();
                        uv[j].y					= br.ReadSingle();

                        // Starting from white leaves alpha at 1, since only rgb is read.
                        clrs[j] = Color.white;
                        clrs[j].r				= br.ReadSingle();
                        clrs[j].g				= br.ReadSingle();
                        clrs[j].b				= br.ReadSingle();
                    }
                    int triangleCount			= br.ReadInt32();
                    int[] tris					= new int[triangleCount];
                    for (int j = 0; j < triangleCount; j++)
                    {
                        tris[j]					= br.ReadInt32();
                    }

                    hMesh.vertices				= verts;
                    hMesh.uv					= uv;
                    hMesh.colors				= clrs;
                    hMesh.triangles				= tris;
                    hMesh.RecalculateBounds();
                    hMesh.Optimize();
                }

                nLength += RecursiveCacheLoad(ref br, hInstance.gameObject, hMaterial);
                nLength++;
            }
            
            return nLength;
        }
        public SGGameObject CreateSGGameObjectViaMeshHierarchy(string sMeshHierarchyName, Material hMaterial, int nMaterialIndex)
        {
            return CreateSGGameObjectViaMeshHierarchy(sMeshHierarchyName, hMaterial, nMaterialIndex, false);
        }
        /// <summary>
        /// Loads "mesharchies/cache/&lt;name&gt;" and rebuilds it under a new empty root named
        /// after the hierarchy. It returns null when the asset is missing.
        /// </summary>
        public SGGameObject CreateSGGameObjectViaMeshHierarchy(string sMeshHierarchyName, Material hMaterial, int nMaterialIndex, bool bForceNoFlipAxisX)
        {
            SGGameObject hObj				= null;

            string sPath				= "mesharchies/cache/" + sMeshHierarchyName;
            UnityEngine.TextAsset hTextAsset	= (UnityEngine.TextAsset)Resources.Load(sPath, typeof(UnityEngine.TextAsset));
            if (hTextAsset != null)
            {
                Stream oStream			= new MemoryStream(hTextAsset.bytes);
                BinaryReader hReader	= new BinaryReader(oStream);

                if (hReader != null)
                {
                    hObj				= CreateSGGameObject(sMeshHierarchyName);
                    int count			= RecursiveCacheLoad(ref hReader, hObj.hGameObject, hMaterial);
                    hReader.Close();
                }
            }
            Resources.UnloadAsset(hTextAsset);
            return hObj;
        }

        public SGGameObject CreateSGGameObjectViaMeshCollection(string sMeshCollectionName, string sChildPrefix, ref string[] hMaterialIndexTable, string sResourcePrefix)
        {
            return CreateSGGameObjectViaMeshCollection(sMeshCollectionName, sChildPrefix, ref hMaterialIndexTable, sResourcePrefix, false);
        }
        /// <summary>
        /// Succeeds only when the collection yields exactly one object. Otherwise it logs and
        /// returns an SGGameObject with no GameObject.
        /// </summary>
        public SGGameObject CreateSGGameObjectViaMeshCollection(string sMeshCollectionName, string sChildPrefix, ref string[] hMaterialIndexTable, string sResourcePrefix, bool bForceNoFlipAxisX)
        {
            SGGameObject[] hObjarray		= null;
            hObjarray = CreateSGGameObjectsViaMeshCollection(sMeshCollectionName, sChildPrefix, ref hMaterialIndexTable, sResourcePrefix, bForceNoFlipAxisX);
            if (hObjarray != null && hObjarray.Length == 1)
            {
                return hObjarray[0];
            }
            Debug.LogError("CreateSGGameObjectViaMeshCollection found zero or more than one instances with same prefix.");
            return new SGGameObject();
        }

        public SGGameObject[] CreateSGGameObjectsViaMeshCollection(string sMeshCollectionName, string sChildPrefix, ref string[] hMaterialIndexTable, string sResourcePrefix)
        {
            return CreateSGGameObjectsViaMeshCollection(sMeshCollectionName, sChildPrefix, ref hMaterialIndexTable, sResourcePrefix, false);
        }
        /// <summary>
        /// Reads "meshcollections/cache/&lt;name&gt;_&lt;prefix&gt;": an item count, then per item
        /// a material index choosing prefab &lt;sResourcePrefix&gt;&lt;index&gt;, the transform,
        /// the mesh, and the name last. It returns null when the asset is missing.
        /// </summary>
        public SGGameObject[] CreateSGGameObjectsViaMeshCollection(string sMeshCollectionName, string sChildPrefix, ref string[] hMaterialIndexTable, string sResourcePrefix, bool bForceNoFlipAxisX)
        {
            SGGameObject[] hObjarray				= null;

            string sPath						= "meshcollections/cache/" + sMeshCollectionName + "_" + sChildPrefix;
            UnityEngine.TextAsset hTextAsset	= (UnityEngine.TextAsset)Resources.Load( sPath, typeof(UnityEngine.TextAsset));
            if (hTextAsset != null)
            {
                Stream hStream				= new MemoryStream(hTextAsset.bytes);
                BinaryReader hReader		= new BinaryReader(hStream);

                if (hReader != null)
                {
                    int nArrayLength		= hReader.ReadInt32();
                    hObjarray				= new SGGameObject[nArrayLength];
                    for (int i = 0; i < nArrayLength; i++)
                    {
                        int nMaterialIndex	= hReader.ReadInt32();
                        // The GameObject and MeshFilter of the result are used below, so the
                        // prefab has to take the non-batch path of CreateSGGameObjectViaResource.
                        hObjarray[i]		= CreateSGGameObjectViaResource(sResourcePrefix + nMaterialIndex.ToString());

                        hObjarray[i].hTransitionData.vPosition.x		= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.vPosition.y		= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.vPosition.z		= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.vScale.x			= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.vScale.y			= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.vScale.z			= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.qRotation.x		= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.qRotation.y		= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.qRotation.z		= hReader.ReadSingle();
                        hObjarray[i].hTransitionData.qRotation.w		= hReader.ReadSingle();
                        hObjarray[i].vTransitionInitialPos				= hObjarray[i].hTransitionData.vPosition;
                        hObjarray[i].vTransitionInitialScale			= hObjarray[i].hTransitionData.vScale;
                        // Applies the transform read from the file, replacing the values
                        // CreateSGGameObjectViaResource set.
                        hObjarray[i].hTransitionData.CopyToTransform(hObjarray[i].hTransform);

                        MeshFilter hMeshFilter							= (MeshFilter)hObjarray[i].hGameObject.GetComponent(typeof(MeshFilter));
                        SGGameObject hObj								= hObjarray[i];

                        // A new mesh replaces the prefab's mesh in the filter and becomes both
                        // hMesh and the mesh the color setters write to.
                        Mesh hMesh = new Mesh();
                        hMeshFilter.sharedMesh							= hMesh;
                        hObj.hMesh										= hMesh;
                        hObjarray[i].hMesh.name							= "cachemesh";

                        int nVertexCount								= hReader.ReadInt32();
                        Vector2[] uv									= new Vector2[nVertexCount];
                        Vector3[] verts									= new Vector3[nVertexCount];
                        hObjarray[i].hVertexColorData					= new Color[nVertexCount];
                        for (int j = 0; j < nVertexCount; j++)
                        {
                            verts[j] = Vector3.zero;
                            verts[j].x									= hReader.ReadSingle();
                            verts[j].y									= hReader.ReadSingle();
                            verts[j].z									= hReader.ReadSingle();

                            uv[j] = Vector2.zero;
                            uv[j].x										= hReader.ReadSingle();
                            uv[j].y										= hReader.ReadSingle();

                            // Alpha stays 1 from Color.white, because only rgb is stored.
                            hObjarray[i].hVertexColorData[j] = Color.white;
                            hObjarray[i].hVertexColorData[j].r			= hReader.ReadSingle();
                            hObjarray[i].hVertexColorData[j].g			= hReader.ReadSingle();
                            hObjarray[i].hVertexColorData[j].b			= hReader.ReadSingle();
                        }

                        int nTriangleCount								= hReader.ReadInt32();
                        int[] tri										= new int[nTriangleCount];
                        for (int j = 0; j < nTriangleCount; j++)
                        {
                            tri[j] = hReader.ReadInt32();
                        }

                        hObjarray[i].hMesh.vertices						= verts;
                        hObjarray[i].hMesh.uv							= uv;
                        hObjarray[i].hMesh.colors						= hObjarray[i].hVertexColorData;
                        hObjarray[i].hMesh.triangles					= tri;
                        hObjarray[i].hMesh.RecalculateBounds();
                        hObjarray[i].hMesh.Optimize();
                        // Bounds are taken after RecalculateBounds, so they reflect the loaded
                        // vertices.
                        hObjarray[i].vMinBounds							= hObjarray[i].hMesh.bounds.min;
                        hObjarray[i].vMaxBounds							= hObjarray[i].hMesh.bounds.max;

                        // Unlike the hierarchy format, the name comes last in each record.
                        int nNameLength								= hReader.ReadInt32();
                        hObjarray[i].hGameObject.name					= new string(hReader.ReadChars(nNameLength));
                    }
                    hReader.Close();
                }
            }
            Resources.UnloadAsset( hTextAsset );
            return hObjarray;
        }
        public Material CreateMaterialViaResource(string sResourceName)
        {
            Material hMaterial  = null;
            string sPath        = "materials/";
            
            hMaterial = (Material)Resources.Load(sPath + sResourceName, typeof(Material));
            
            return hMaterial;
        }
        /// <summary>
        /// Reads the renderer of the prefab asset without instantiating it, preferring
        /// sharedMaterial; it returns null when the prefab or its renderer is missing.
        /// </summary>
        public Material GetSharedMaterialViaResource(string sResourceName)
        {
            Material hMaterial  = null;
            string sPath        = "prefabs/";
            
            GameObject hPrefab  = (GameObject)Resources.Load(sPath + sResourceName, typeof(GameObject));
            if (hPrefab != null)
            {
                if (hPrefab.renderer != null)
                {
                    if (hPrefab.renderer.sharedMaterial == null)
                        hMaterial = hPrefab.renderer.material;
                    else
                        hMaterial = hPrefab.renderer.sharedMaterial;
                }
            }

            return hMaterial;
        }
        /// <summary>
        /// Reading MeshFilter.mesh makes Unity create a per-object copy of an assigned shared mesh;
        /// that copy is then moved into sharedMesh. The returned mesh therefore belongs to this
        /// object only, and edits to it do not reach other users of the original.
        /// </summary>
        public Mesh GetMeshHandle(GameObject hInstance)
        {
            if (hInstance != null)
            {
                MeshFilter hMeshFilter = (MeshFilter)hInstance.GetComponent(typeof(MeshFilter));
                if (hMeshFilter != null)
                {
                    if (hMeshFilter.mesh != null)
                    {
                        Mesh mesh				= hMeshFilter.mesh;
                        hMeshFilter.mesh		= null;
                        hMeshFilter.sharedMesh	= mesh;
                    }
                    if (hMeshFilter.sharedMesh != null)
                    {
                        return hMeshFilter.sharedMesh;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Assigns hMesh as the shared mesh without copying it, so every object given the same mesh
        /// shows the same edits.
        /// </summary>
        public void ReplaceMesh(GameObject hInstance, Mesh hMesh)
        {
            if (hInstance != null)
            {
                MeshFilter hMeshFilter = (MeshFilter)hInstance.GetComponent(typeof(MeshFilter));
                if (hMeshFilter != null)
                {
                    hMeshFilter.mesh		= null;
                    hMeshFilter.sharedMesh	= hMesh;
                }
            }
        }
        public void CloneMesh(GameObject hInstance, GameObject hTemplate)
        {
            CloneMesh(hInstance, hTemplate, false);
        }
        /// <summary>
        /// Gives hInstance its own instantiated copy of the template's mesh, named "clonedmesh".
        /// With bFlipAxisX every vertex x is negated and bounds are recomputed; triangle order is
        /// left as it is.
        /// </summary>
        public void CloneMesh(GameObject hInstance, GameObject hTemplate, bool bFlipAxisX)
        {
            if (hInstance != null)
            {
                MeshFilter hMeshFilter = (MeshFilter)hInstance.GetComponent(typeof(MeshFilter));
                if (hMeshFilter != null)
                {
                    // GetMeshHandle also converts the template's mesh into a per-object copy as a
                    // side effect.
                    Mesh origMesh		        = GetMeshHandle(hTemplate);
                    hMeshFilter.mesh            = hMeshFilter.sharedMesh = null;
                    hMeshFilter.sharedMesh		= (Mesh)UnityEngine.Object.Instantiate(origMesh);
                    hMeshFilter.sharedMesh.name = "clonedmesh";

                    if (bFlipAxisX)
                    {
                        int nVertexCount					= hMeshFilter.sharedMesh.vertexCount;
                        Vector3[] newVertices				= new Vector3[nVertexCount];
                        for (int i = 0; i < nVertexCount; i++)
                        {
                            newVertices[i].x				= -hMeshFilter.sharedMesh.vertices[i].x;
                            newVertices[i].y				= hMeshFilter.sharedMesh.vertices[i].y;
                            newVertices[i].z				= hMeshFilter.sharedMesh.vertices[i].z;
                        }

                        hMeshFilter.sharedMesh.vertices		= newVertices;
                        hMeshFilter.sharedMesh.RecalculateBounds();
                    }
                }
            }
        }
        public bool MoveMeshPivotX(Mesh hMesh, float fPivotOffsetX)
        {
            return MoveMeshPivot(hMesh, new Vector3(fPivotOffsetX, 0.0f, 0.0f));
        }
        public bool MoveMeshPivotY(Mesh hMesh, float fPivotOffsetY)
        {
            return MoveMeshPivot(hMesh, new Vector3(0.0f, fPivotOffsetY, 0.0f));
        }
        /// <summary>
        /// Adds the offset to every vertex, which moves the geometry and so shifts the pivot by the
        /// negative offset relative to the shape. Example: offset x 0.5 turns a quad spanning
        /// -0.5..0.5 into 0..1, leaving the pivot at its left edge.
        /// </summary>
        public bool MoveMeshPivot(Mesh hMesh, Vector3 vPivotOffset)
        {
            if (hMesh == null)
                return false;

            Vector3[] newVertices	= new Vector3[hMesh.vertexCount];
            for (int i = 0; i < hMesh.vertexCount; i++)
            {
                newVertices[i]		= hMesh.vertices[i];
                newVertices[i]		+= vPivotOffset;
            }

            hMesh.vertices			= newVertices;
            hMesh.RecalculateBounds();

            return true;
        }
        public bool SetPolygonUV(Mesh hMesh, Vector4 vUV)
        {
            return SetPolygonUV(hMesh, vUV.x, vUV.y, vUV.z, vUV.w, false);
        }
        public bool SetPolygonUV(Mesh hMesh, float tx, float ty, float offsetx, float offsety)
        {
            return SetPolygonUV(hMesh, tx, ty, offsetx, offsety, false);
        }
        /// <summary>
        /// Only acts on 4-vertex meshes and assumes the corner order PrepareMeshToUsePolygonUV
        /// produces: 0 bottom-left, 1 bottom-right, 2 top-left, 3 top-right. Example: tiles 0.25 by
        /// 0.5 at offset (0.25, 0) give U 0.25..0.5 and V 0..0.5.
        /// </summary>
        public bool SetPolygonUV(Mesh hMesh, float tx, float ty, float offsetx, float offsety, bool bFlip)
        {
            if (hMesh == null)
                return false;
            if (hMesh.vertexCount != 4)
                return false;

            Vector2[] newUVs		= new Vector2[hMesh.vertexCount];
            // Flipping moves the offset to the opposite corner and negates both sizes, turning the
            // image on both axes. The example above becomes vertex 0 at (0.5, 0.5) and vertex 3 at
            // (0.25, 0).
            if (bFlip)
            {
                offsetx				+= tx;
                offsety				+= ty;
                tx					= -tx;
                ty					= -ty;
            }

            newUVs[0].x				= offsetx;
            newUVs[0].y				= offsety;
            newUVs[1].x				= offsetx + tx;
            newUVs[1].y				= offsety;
            newUVs[2].x				= offsetx;
            newUVs[2].y				= offsety + ty;
            newUVs[3].x				= offsetx + tx;
            newUVs[3].y				= offsety + ty;
            hMesh.uv				= newUVs;

            return true;
        }
        /// <summary>
        /// Marks the mesh as dynamic through Mesh.MarkDynamic; it returns false only for a null
        /// mesh.
        /// </summary>
        public bool OptimizeMeshForFrequentUpdate(Mesh hMesh)
        {
            if (hMesh == null)
                return false;

            hMesh.MarkDynamic();

            return true;
        }
        /// <summary>
        /// Reorders a quad's four vertices into the order SetPolygonUV expects: sorted by y, then
        /// each pair by x, giving bottom-left, bottom-right, top-left, top-right. The triangles are
        /// then rebuilt for that order.
        /// </summary>
        public bool PrepareMeshToUsePolygonUV(Mesh hMesh)
        {
            if (hMesh == null)
                return false;

            if (hMesh.vertexCount != 4)
                return false;

            // sort vertices to allow for SetPolygonUV() method (r.n. planes are mirrored, if scale -1.0f)
            int[] indices = new int[] { 0, 1, 2, 3 };
            // A simple exchange sort on y over the four indices; ties keep whichever order the
            // swaps leave.
            for (int i = 0; i < hMesh.vertexCount - 1; i++)
            {
                for (int j = i + 1; j < hMesh.vertexCount; j++)
                {
                    if (hMesh.vertices[indices[i]].y > hMesh.vertices[indices[j]].y)
                    {
                        int tmp			= indices[i];
                        indices[i]		= indices[j];
                        indices[j]		= tmp;
                    }
                }
            }

            if (hMesh.vertices[indices[0]].x > hMesh.vertices[indices[1]].x)
            {
                int tmp					= indices[0];
                indices[0]				= indices[1];
                indices[1]				= tmp;
            }
            if (hMesh.vertices[indices[2]].x > hMesh.vertices[indices[3]].x)
            {
                int tmp					= indices[2];
                indices[2]				= indices[3];
                indices[3]				= tmp;
            }

            Vector3[] newVertices		= new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                newVertices[i]			= hMesh.vertices[indices[i]];
            }

            // Only positions are reordered; uvs and colors keep their old index order until
            // SetPolygonUV rewrites the uvs.
            hMesh.vertices				= newVertices;
            hMesh.triangles				= new int[] { 1, 0, 3, 3, 0, 2 };

            // set actual uv: first uv must have been: { 0.0f, 1.0f }, { 1.0f, 1.0f }, { 0.0f, 0.0f }, { 1.0f, 0.0f }
            // set tx: 1.0f / numTilesX, ty: 1.0f / numTilesY
            return true;
        }
        /// <summary>
        /// Returns false when there is no color cache, as for bare, batch-backed or mesh-less
        /// objects. Otherwise it overwrites the cache and assigns it to the mesh, so the cache and
        /// the mesh always match after a call.
        /// </summary>
        public bool SetMeshVertexColor(SGGameObject hInst, Color clr)
        {
            if (hInst.hVertexColorData == null) return false;
            for (int i = 0; i < hInst.hVertexColorData.Length; i++)
                hInst.hVertexColorData[i] = clr;
            hInst.hMesh.colors = hInst.hVertexColorData;
            return true;
        }
        /// <summary>
        /// Channels from 0 to 255 are divided by 255 and alpha is forced to 1. Example: (255, 128,
        /// 0) gives (1, about 0.502, 0, 1).
        /// </summary>
        public bool SetMeshVertexColor(SGGameObject hInst, int r, int g, int b)
        {
            return SetMeshVertexColor(hInst, r/255.0f, g / 255.0f, b / 255.0f, 1.0f);
        }
        public bool SetMeshVertexColor(SGGameObject hInst, float r, float g, float b, float a)
        {
            if (hInst.hVertexColorData == null) return false;
            for (int i = 0; i < hInst.hVertexColorData.Length; i++)
            {
                hInst.hVertexColorData[i].r = r;
                hInst.hVertexColorData[i].g = g;
                hInst.hVertexColorData[i].b = b;
                hInst.hVertexColorData[i].a = a;
            }
            hInst.hMesh.colors = hInst.hVertexColorData;
            return true;
        }
        /// <summary>
        /// Sets r, g and b to one value and keeps each vertex's alpha.
        /// </summary>
        public bool SetMeshVertexColorSingleValue(SGGameObject hInst, float fValue)
        {
            if (hInst.hVertexColorData == null) return false;
            for (int i = 0; i < hInst.hVertexColorData.Length; i++)
            {
                hInst.hVertexColorData[i].r = 
                    hInst.hVertexColorData[i].g = 
                        hInst.hVertexColorData[i].b = fValue;
            }
            hInst.hMesh.colors = hInst.hVertexColorData;
            return true;
        }
        /// <summary>
        /// Changes only alpha; the cached rgb values are written back unchanged.
        /// </summary>
        public bool SetMeshVertexAlphaColor(SGGameObject hInst, float fValue)
        {
            if (hInst.hVertexColorData == null) return false;
            for (int i = 0; i < hInst.hVertexColorData.Length; i++)
                hInst.hVertexColorData[i].a = fValue;
            hInst.hMesh.colors = hInst.hVertexColorData;
            return true;
        }


        /// <summary>
        /// Linear search by GameObject, returning -1 when the object was not registered.
        /// </summary>
        public int GetListIndexOfSpriteAnimationObject(GameObject hInst)
        {
            for (int i = 0; i < m_nSpriteAnimationObjectsCount; i++)
            {
                if (m_hSpriteAnimationArray[i].hInstance == hInst)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Linear search for batch targets by batch ID and slot.
        /// </summary>
        public int GetListIndexOfSpriteAnimationObject(int nBatchID, int nBatchIndex)
        {
            for (int i = 0; i < m_nSpriteAnimationObjectsCount; i++)
            {
                if (m_hSpriteAnimationArray[i].nBatchID == nBatchID && m_hSpriteAnimationArray[i].nBatchIndex == nBatchIndex)
                {
                    return i;
                }
            }
            return -1;
        }
        public bool PlaySpriteAnimation(int nListIndex, int nAnimIndex, bool bPlayOnce)
        {
            return PlaySpriteAnimation(nListIndex, nAnimIndex, -1, 0.0f, bPlayOnce);
        }
        public bool PlaySpriteAnimation(int nListIndex, int nAnimIndex, int nAnimStartFrame, bool bPlayOnce)
        {
            return PlaySpriteAnimation(nListIndex, nAnimIndex, nAnimStartFrame, 0.0f, bPlayOnce);
        }
        /// <summary>
        /// Starts an animation only when it differs from the active one; asking for the active one
        /// returns false and changes nothing. A finished one-shot has gone idle, so it can be
        /// started again.
        /// </summary>
        public bool PlaySpriteAnimation(int nListIndex, int nAnimIndex, int nAnimStartFrame, float fAnimStartTime, bool bPlayOnce)
        {
            if (nListIndex >= 0 && nListIndex < m_nSpriteAnimationObjectsCount)
            {
                // only (re-)start if a different animation is requested
                if (nAnimIndex >= 0 && nAnimIndex < m_hSpriteAnimationArray[nListIndex].nAnimCount && m_hSpriteAnimationArray[nListIndex].nActiveAnim != nAnimIndex)
                {                    
                    m_hSpriteAnimationArray[nListIndex].nLastFrame = -1;

                    m_hSpriteAnimationArray[nListIndex].bLoop               = !bPlayOnce;
                    m_hSpriteAnimationArray[nListIndex].bManualPlayback     = false;
                    m_hSpriteAnimationArray[nListIndex].nActiveAnim			= nAnimIndex;
                    // A start time is accepted only within 0..fAnimThreshold; anything else,
                    // including the overloads' values, starts the frame timer at 0.
                    if (fAnimStartTime >= 0.0f && fAnimStartTime <= m_hSpriteAnimationArray[nListIndex].hSpriteAnimData[nAnimIndex].fAnimThreshold)
                    {
                        m_hSpriteAnimationArray[nListIndex].fAnimTime = fAnimStartTime;
                    }
                    else
                    {
                        m_hSpriteAnimationArray[nListIndex].fAnimTime = 0.0f;
                    }
                    // The overloads pass -1, so they start at frame 0; an out-of-range frame also
                    // falls back to 0.
                    if (nAnimStartFrame >= 0 && nAnimStartFrame < m_hSpriteAnimationArray[nListIndex].hSpriteAnimData[nAnimIndex].nFrameCount)
                    {
                        m_hSpriteAnimationArray[nListIndex].nCurrentFrame = nAnimStartFrame;
                    }
                    else
                    {
                        m_hSpriteAnimationArray[nListIndex].nCurrentFrame = 0;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Shows the frame for an externally driven time and switches the entry to manual playback,
        /// so OnUpdate stops advancing it. Example: threshold 0.1 and fTime 0.35 give frame 3,
        /// while fTime 5 with 8 frames clamps to 7.
        /// </summary>
        public bool PlaySpriteAnimationByTime(int nListIndex, int nAnimIndex, float fTime)
        {
            if (nListIndex >= 0 && nListIndex < m_nSpriteAnimationObjectsCount)
            {
                if (nAnimIndex >= 0 && nAnimIndex < m_hSpriteAnimationArray[nListIndex].nAnimCount)
                {
                    m_hSpriteAnimationArray[nListIndex].bManualPlayback = true;
                    if (m_hSpriteAnimationArray[nListIndex].nActiveAnim != nAnimIndex)
                    {
                        m_hSpriteAnimationArray[nListIndex].nLastFrame              = -1;
                        m_hSpriteAnimationArray[nListIndex].nActiveAnim             = nAnimIndex;
                    }

                    m_hSpriteAnimationArray[nListIndex].nCurrentFrame = (int)(fTime / m_hSpriteAnimationArray[nListIndex].hSpriteAnimData[nAnimIndex].fAnimThreshold);
                    m_hSpriteAnimationArray[nListIndex].nCurrentFrame = Mathf.Clamp(m_hSpriteAnimationArray[nListIndex].nCurrentFrame, 0, m_hSpriteAnimationArray[nListIndex].hSpriteAnimData[nAnimIndex].nFrameCount - 1);
                    // Batch targets get their UVs here at once; GameObject targets get them on the
                    // next OnUpdate, which still processes manual entries.
                    if ( m_hSpriteAnimationArray[nListIndex].nBatchID != -1 )
                    {
                        ProcessSpriteAnimUVData(nListIndex);
                    }
                    return true;
                }
            }
            return false;
        }
        public int GetCurrentAnimationFrame(int nListIndex)
        {
            if (nListIndex >= 0 && nListIndex < m_nSpriteAnimationObjectsCount)
            {
                if (m_hSpriteAnimationArray[nListIndex].nActiveAnim != -1)
                {
                    return m_hSpriteAnimationArray[nListIndex].nCurrentFrame;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns -1 for an idle entry and for manual playback, where fAnimTime is not advanced.
        /// </summary>
        public float GetCurrentAnimationTime(int nListIndex)
        {
            if (nListIndex >= 0 && nListIndex < m_nSpriteAnimationObjectsCount)
            {
                if (m_hSpriteAnimationArray[nListIndex].nActiveAnim != -1 && !m_hSpriteAnimationArray[nListIndex].bManualPlayback)
                {
                    return m_hSpriteAnimationArray[nListIndex].fAnimTime;
                }
            }
            return -1.0f;
        }
        /// <summary>
        /// Hides a GameObject target; a batch quad keeps its last UVs and stays visible.
        /// </summary>
        public bool StopSpriteAnimation(int nListIndex)
        {
            if (nListIndex >= 0 && nListIndex < m_nSpriteAnimationObjectsCount)
            {
                m_hSpriteAnimationArray[nListIndex].fAnimTime                   = 0.0f;
                m_hSpriteAnimationArray[nListIndex].nActiveAnim					= -1;
                m_hSpriteAnimationArray[nListIndex].nLastFrame					= -1;
                m_hSpriteAnimationArray[nListIndex].nCurrentFrame				= 0;
                m_hSpriteAnimationArray[nListIndex].bManualPlayback             = false;
                if ( m_hSpriteAnimationArray[nListIndex].hInstance != null )
                {
                    m_hSpriteAnimationArray[nListIndex].hInstance.renderer.enabled = false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 0 freezes automatic playback. A negative scale lowers fAnimTime, so the threshold is
        /// never reached and the frame stays where it is.
        /// </summary>
        public bool SetSpriteAnimationTimeScale(int nListIndex, float fTimeScale)
        {
            if (nListIndex >= 0 && nListIndex < m_nSpriteAnimationObjectsCount)
            {
                m_hSpriteAnimationArray[nListIndex].fAnimTimeScale = fTimeScale;
                return true;
            }
            return false;
        }



        /// <summary>
        /// Appends an entry for a GameObject target; entries are never removed. The renderer is
        /// hidden until a frame is shown. Each sequence string gives one animation's tile indices,
        /// with a negative index meaning mirrored, and spriteAnimationSequences must hold at least
        /// nAnimCount strings.
        /// </summary>
        public bool RegisterSpriteAnimationObject(GameObject hInst, int nAnimCount, ref string[] spriteAnimationSequences,
                                                        int nCols, int nRows, float fGridOffsetX, float fGridOffsetY,
                                                            float fPredefinedAnimationFramerate, 
                                                                bool bUsePredefinedTileSize, float fTileSizeX, float fTileSizeY)
        {
            int nIndex = m_nSpriteAnimationObjectsCount;
            if (nIndex < MAX_SPRITE_ANIMATION_INSTANCES)
            {
                if (nAnimCount <= 0 || nCols <= 0 || nRows <= 0)
                    return false;

                m_hSpriteAnimationArray[nIndex].hInstance               = hInst;
                m_hSpriteAnimationArray[nIndex].hInstance.renderer.enabled = false;
                m_hSpriteAnimationArray[nIndex].hMesh					= GetMeshHandle(hInst);

                m_hSpriteAnimationArray[nIndex].nBatchID				= -1;
                m_hSpriteAnimationArray[nIndex].nBatchIndex				= -1;

                m_hSpriteAnimationArray[nIndex].nAnimCount              = nAnimCount;
                m_hSpriteAnimationArray[nIndex].nActiveAnim				= -1;
                m_hSpriteAnimationArray[nIndex].nLastFrame				= -1;
                m_hSpriteAnimationArray[nIndex].nCurrentFrame			= 0;
                m_hSpriteAnimationArray[nIndex].bLoop                   = false;
                m_hSpriteAnimationArray[nIndex].bManualPlayback         = false;
                m_hSpriteAnimationArray[nIndex].fAnimTime				= 0.0f;
                m_hSpriteAnimationArray[nIndex].fAnimTimeScale			= 1.0f;
                // Without explicit sizes a tile is one grid cell: 4 columns and 2 rows give 0.25
                // by 0.5.
                if (!bUsePredefinedTileSize)
                {
                    m_hSpriteAnimationArray[nIndex].vTileSize			= new Vector2(1.0f / nCols, 1.0f / nRows);
                    m_hSpriteAnimationArray[nIndex].vMirroredTileSize	= new Vector2(-1.0f / nCols, 1.0f / nRows);
                }
                else
                {
                    m_hSpriteAnimationArray[nIndex].vTileSize			= new Vector2(fTileSizeX, fTileSizeY);
                    m_hSpriteAnimationArray[nIndex].vMirroredTileSize	= new Vector2(-fTileSizeX, fTileSizeY);
                }

                m_hSpriteAnimationArray[nIndex].hSpriteAnimData         = new SpriteAnimData[nAnimCount];
                for (int iAnim = 0; iAnim < nAnimCount; iAnim++)
                {
                    m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount	= GetFrameCountOfString(ref spriteAnimationSequences[iAnim]);
                    // A framerate above 0.5 sets the time per frame directly. Otherwise the
                    // animation lasts one scaled second, so 4 frames give 0.25 s each.
                    if (fPredefinedAnimationFramerate > 0.5f)
                    {
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].fAnimThreshold = 1.0f / fPredefinedAnimationFramerate;
                    }
                    else
                    {
                        // let framecount set the animspeed
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].fAnimThreshold = 1.0f / m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount;
                    }

                    m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence	= new int[m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount];
                    m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hMirrored	= new bool[m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount];
                    m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hTileOffset	= new Vector2[m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount];
                    ParseSequenceString(ref spriteAnimationSequences[iAnim], ref m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence, (nCols * nRows), m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount);

                    for (int iFrame = 0; iFrame < m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount; iFrame++)
                    {
                        float d										= 0.0f;
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hMirrored[iFrame]	= false;
                        // Index 0 cannot be mirrored, because -0 equals 0.
                        if (m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence[iFrame] < 0)
                        {
                            d											= m_hSpriteAnimationArray[nIndex].vTileSize.x;
                            m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hMirrored[iFrame] = true;
                            m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence[iFrame]     *= -1;
                        }
                        // Example: 4 columns, 2 rows, index 5 gives column 1 and row 1 counted
                        // from the top, so the offset is (0.25, 1 - 0.5 - 0.5) = (0.25, 0).
                        // Mirrored -5 moves x to 0.5, and the negative width then runs U back to
                        // 0.25.
                        int nSpriteX								= m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence[iFrame] % nCols;
                        int nSpriteY								= m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence[iFrame] / nCols;
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hTileOffset[iFrame].x	= fGridOffsetX + ((nSpriteX * m_hSpriteAnimationArray[nIndex].vTileSize.x) + d);
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hTileOffset[iFrame].y	= -fGridOffsetY + (1.0f - m_hSpriteAnimationArray[nIndex].vTileSize.y - (nSpriteY * m_hSpriteAnimationArray[nIndex].vTileSize.y));
                    }
                }

                // The entry becomes visible to OnUpdate and the lookups only once fully built.
                m_nSpriteAnimationObjectsCount++;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as RegisterSpriteAnimationObject for a batch quad, except that it returns the new
        /// list index (or -1) and leaves the quad's visibility alone.
        /// </summary>
        public int RegisterSpriteAnimationBatchObject(int nBatchID, int nBatchIndex, int nAnimCount, ref string[] spriteAnimationSequences,
                                                        int nCols, int nRows, float fGridOffsetX, float fGridOffsetY,
                                                            float fPredefinedAnimationFramerate,
                                                                bool bUsePredefinedTileSize, float fTileSizeX, float fTileSizeY)
        {
            int nIndex = m_nSpriteAnimationObjectsCount;
            if (nIndex < MAX_SPRITE_ANIMATION_INSTANCES)
            {
                if (nAnimCount <= 0 || nCols <= 0 || nRows <= 0)
                    return -1;

                m_hSpriteAnimationArray[nIndex].hMesh					= null;
                m_hSpriteAnimationArray[nIndex].hInstance				= null;
                m_hSpriteAnimationArray[nIndex].nBatchID				= nBatchID;
                m_hSpriteAnimationArray[nIndex].nBatchIndex				= nBatchIndex;

                m_hSpriteAnimationArray[nIndex].nAnimCount              = nAnimCount;
                m_hSpriteAnimationArray[nIndex].nActiveAnim				= -1;
                m_hSpriteAnimationArray[nIndex].nLastFrame				= -1;
                m_hSpriteAnimationArray[nIndex].nCurrentFrame			= 0;
                m_hSpriteAnimationArray[nIndex].bLoop                   = false;
                m_hSpriteAnimationArray[nIndex].bManualPlayback         = false;
                m_hSpriteAnimationArray[nIndex].fAnimTime				= 0.0f;
                m_hSpriteAnimationArray[nIndex].fAnimTimeScale			= 1.0f;
                if (!bUsePredefinedTileSize)
                {
                    m_hSpriteAnimationArray[nIndex].vTileSize			= new Vector2(1.0f / nCols, 1.0f / nRows);
                    m_hSpriteAnimationArray[nIndex].vMirroredTileSize	= new Vector2(-1.0f / nCols, 1.0f / nRows);
                }
                else
                {
                    m_hSpriteAnimationArray[nIndex].vTileSize			= new Vector2(fTileSizeX, fTileSizeY);
                    m_hSpriteAnimationArray[nIndex].vMirroredTileSize	= new Vector2(-fTileSizeX, fTileSizeY);
                }

                m_hSpriteAnimationArray[nIndex].hSpriteAnimData         = new SpriteAnimData[nAnimCount];
                for (int iAnim = 0; iAnim < nAnimCount; iAnim++)
                {
                    m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount	= GetFrameCountOfString(ref spriteAnimationSequences[iAnim]);
                    if (fPredefinedAnimationFramerate > 0.5f)
                    {
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].fAnimThreshold = 1.0f / fPredefinedAnimationFramerate;
                    }
                    else
                    {
                        // let framecount set the animspeed
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].fAnimThreshold = 1.0f / m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount;
                    }

                    m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence	= new int[m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount];
                    m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hMirrored	= new bool[m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount];
                    m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hTileOffset	= new Vector2[m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount];
                    ParseSequenceString(ref spriteAnimationSequences[iAnim], ref m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence, (nCols * nRows), m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount);

                    for (int iFrame = 0; iFrame < m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].nFrameCount; iFrame++)
                    {
                        float d										= 0.0f;
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hMirrored[iFrame]	= false;
                        if (m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence[iFrame] < 0)
                        {
                            d											= m_hSpriteAnimationArray[nIndex].vTileSize.x;
                            m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hMirrored[iFrame] = true;
                            m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence[iFrame]     *= -1;
                        }
                        int nSpriteX								= m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence[iFrame] % nCols;
                        int nSpriteY								= m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hSequence[iFrame] / nCols;
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hTileOffset[iFrame].x	= fGridOffsetX + ((nSpriteX * m_hSpriteAnimationArray[nIndex].vTileSize.x) + d);
                        m_hSpriteAnimationArray[nIndex].hSpriteAnimData[iAnim].hTileOffset[iFrame].y	= -fGridOffsetY + (1.0f - m_hSpriteAnimationArray[nIndex].vTileSize.y - (nSpriteY * m_hSpriteAnimationArray[nIndex].vTileSize.y));
                    }
                }

                m_nSpriteAnimationObjectsCount++;

                return nIndex;
            }
            return -1;
        }
        /// <summary>
        /// Counts the comma-separated entries: each comma counts one, and a final non-comma
        /// character counts the last entry. "1,2,3" gives 3, "1,2," gives 2 and "" gives 0.
        /// </summary>
        private int GetFrameCountOfString(ref string s)
        {
            string raw	= string.Empty;
            int counter	= 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == ',')
                {
                    counter++;
                    raw = string.Empty;
                }
                else if (i == s.Length - 1)
                {
                    raw += s[i];
                    counter++;
                }
                else
                {
                    raw += s[i];
                }
            }
            return counter;
        }
        /// <summary>
        /// Parses comma-separated integers into hSequence, clamped to ±(nSpriteCount - 1). A bad
        /// entry, such as an empty one between two commas, throws into the catch; entries before it
        /// stay, and the remaining frames stay 0.
        /// </summary>
        private void ParseSequenceString(ref string s, ref int[] hSequence, int nSpriteCount, int nMaxFrameCount)
        {
            string raw	= string.Empty;
            int counter	= 0;
            try
            {
                for (int i = 0; i < s.Length; i++)
                {
                    if (s[i] == ',')
                    {
                        hSequence[counter++] = Mathf.Clamp(System.Convert.ToInt32(raw), -nSpriteCount + 1, nSpriteCount - 1);
                        raw = string.Empty;
                        // Stops when a comma arrives with every frame slot already filled, which
                        // happens with a trailing comma, such as "1,2," for 2 frames.
                        if (counter >= nMaxFrameCount)
                        {
                            Debug.LogWarning("ParseSequenceString() reported invalid array size!");
                            return;
                        }
                    }
                    else if (i == s.Length - 1)
                    {
                        raw += s[i];
                        hSequence[counter++] = Mathf.Clamp(System.Convert.ToInt32(raw), -nSpriteCount + 1, nSpriteCount - 1);
                    }
                    else
                    {
                        raw += s[i];
                    }
                }
            }
            catch (System.Exception)
            {
                Debug.LogError("ParseSequenceString - Sequence includes NaN");
            }
        }
    };

    
    /// <summary>
    /// Holds fixed-rate keyframe curves for position x/y, scale x/y and rotation x/y/z/w, applied
    /// to an SGTransitionData by time. Triggers mark keyframe ranges that report raised, finished
    /// and progress states as playback crosses them.
    /// </summary>
    public class SGTransitionAnimation2D
    {
        /*
        SGTransitionAnimation2D is a transition data container and allows to apply keyframe-based interpolated values to a
            SGTransitionData-object provided as argument.

        - since its not sensitive to FPS, which is an advantage
        - since animations are detailled by default, any framerate up to 60fps is recommended

            m_nKeyFrameCount		= (int)(fLengthInSeconds / KEYFRAME_SAMPLE_TIME);
            
        - in this case fLengthInSeconds represents a container must that has to hold the full-length of the animation as hard restriction
        
        */
        public  const float KEYFRAME_SAMPLE_TIME		= (1.0f / 60.0f);

        /// <summary>
        /// Curve slots, also the order in which the curves are written and read by Serialize.
        /// </summary>
        private const int ANIMTRIGGER_MAX_COUNT			= 32;
        private const int ANIMCURVE_POS_X				= 0;
        private const int ANIMCURVE_POS_Y				= 1;
        private const int ANIMCURVE_SCALE_X				= 2;
        private const int ANIMCURVE_SCALE_Y				= 3;
        private const int ANIMCURVE_QUATERNION_X        = 4;
        private const int ANIMCURVE_QUATERNION_Y		= 5;
        private const int ANIMCURVE_QUATERNION_Z		= 6;
        private const int ANIMCURVE_QUATERNION_W		= 7;
        private const int ANIMCURVE_COUNT				= 8;



        /// <summary>
        /// A trigger moves from cleared to raised, then lowered, then optionally lowered-consumed.
        /// fInterpolator runs from 0 at raise to 1 at lower.
        /// </summary>
        private struct ANIMTRIGGER
        {
            public const int FLAG_RAISED				= 1;
            public const int FLAG_LOWERED				= 2;
            public const int FLAG_LOWERED_CONSUMED      = 4;

            public int nFlags;
            public int nRaiseIndex;
            public int nLowerIndex;
            public float fRaiseTime;
            public float fTotalTime;
            public float fInterpolator;
            
            public void     ClearTriggerFlags() { nFlags = 0; }
            public bool		IsRaised() { return (nFlags & FLAG_RAISED) != 0; }
            /// <summary>
            /// A consumed lowering no longer counts as lowered, so ApplyValues stops skipping the
            /// trigger and IsAnimationTriggerFinished reports it only once.
            /// </summary>
            public bool		IsLowered() { return (nFlags & FLAG_LOWERED) != 0 && !IsLoweredConsumed(); }
            public bool     IsLoweredConsumed() { return (nFlags & FLAG_LOWERED_CONSUMED) != 0; }
            public void		Raise() { fInterpolator = 0.0f; nFlags |= FLAG_RAISED; }
            public void		Lower() { fInterpolator = 1.0f; nFlags |= FLAG_LOWERED; }
            public void     ConsumeLower() { nFlags |= FLAG_LOWERED_CONSUMED; }
        };

        /// <summary>
        /// m_bInitiated makes SetLength one-shot; loading through Serialize also sets it.
        /// </summary>
        private bool							m_bInitiated;
        private bool							m_bIncludesScale;
        private bool							m_bIncludesPosition;
        private bool							m_bIncludesRotation;
        private int								m_nKeyFrameCount;
        private int								m_nActiveTriggerCount;
        /// <summary>
        /// Starting at -1 makes the first auto-looped ApplyValues clear the trigger flags.
        /// </summary>
        private int								m_nLastAutoLoopCount			= -1;
        private ANIMTRIGGER[]					m_hAnimationTriggerArray;
        private SGAnimationCurve[]				m_hAnimationCurveArray;

        public SGTransitionAnimation2D()
        {
            m_hAnimationCurveArray				= new SGAnimationCurve[ANIMCURVE_COUNT];
            for (int i = 0; i < ANIMCURVE_COUNT; i++)
            {
                m_hAnimationCurveArray[i]		= new SGAnimationCurve();
            }

            m_hAnimationTriggerArray			= new ANIMTRIGGER[ANIMTRIGGER_MAX_COUNT];
            for (int i = 0; i < ANIMTRIGGER_MAX_COUNT; i++)
            {
                m_hAnimationTriggerArray[i].nFlags			= 0;
                m_hAnimationTriggerArray[i].nRaiseIndex		= 0;
                m_hAnimationTriggerArray[i].nLowerIndex		= 0;
                m_hAnimationTriggerArray[i].fRaiseTime		= 0.0f;
                m_hAnimationTriggerArray[i].fTotalTime		= 0.0f;
                m_hAnimationTriggerArray[i].fInterpolator	= 0.0f;
            }
        }
        /// <summary>
        /// Clamps against the keyframe count, so it must run after SetLength or Serialize. Example:
        /// 120 keys, start 30, end 60 give raise time 0.5 s and a span of 0.5 s; start 200 clamps
        /// to 118 and the end to 119.
        /// </summary>
        public int RegisterAnimationTrigger(int nStartKeyIndex, int nEndKeyIndex)
        {
            int nIndex = -1;
            if (m_nActiveTriggerCount < ANIMTRIGGER_MAX_COUNT)
            {
                nIndex									= m_nActiveTriggerCount++;
                m_hAnimationTriggerArray[nIndex].nRaiseIndex    = Mathf.Clamp(nStartKeyIndex, 0, m_nKeyFrameCount - 2);
                // The lower index is kept at least one key after the raise index, so fTotalTime is
                // never 0 when the count allows it.
                m_hAnimationTriggerArray[nIndex].nLowerIndex    = Mathf.Clamp(nEndKeyIndex, m_hAnimationTriggerArray[nIndex].nRaiseIndex + 1, m_nKeyFrameCount - 1);

                int region=m_hAnimationTriggerArray[nIndex].nLowerIndex-m_hAnimationTriggerArray[nIndex].nRaiseIndex;

                m_hAnimationTriggerArray[nIndex].fRaiseTime				= m_hAnimationTriggerArray[nIndex].nRaiseIndex * KEYFRAME_SAMPLE_TIME;
                m_hAnimationTriggerArray[nIndex].fTotalTime				= region * KEYFRAME_SAMPLE_TIME;
            }
            else
            {
                Debug.Log("RegisterAnimationTrigger() out of triggers!");
            }
            return nIndex;
        }
        /// <summary>
        /// The key count is length / (1/60), truncated by the cast, so 2.0 s gives about 120 keys;
        /// a quotient just under a whole number loses one key.
        /// </summary>
        public void SetLength(float fLengthInSeconds)
        {
            if (m_bInitiated)
                return;
            m_nKeyFrameCount = (int)(fLengthInSeconds / KEYFRAME_SAMPLE_TIME);
            for (int i = 0; i < ANIMCURVE_COUNT; i++)
            {
                m_hAnimationCurveArray[i].Init(m_nKeyFrameCount);
            }
            m_bInitiated = true;
        }
        public float GetLengthInSeconds()
        {
            return m_nKeyFrameCount * KEYFRAME_SAMPLE_TIME;
        }
        /// <summary>
        /// Marks the channel as animated. Keys set before SetLength are dropped, because the curves
        /// then have a count of 0.
        /// </summary>
        public void SetPositionKeyValue(int nKeyIndex, float fX, float fY)
        {
            if (!m_bIncludesPosition)
                m_bIncludesPosition = true;
            m_hAnimationCurveArray[ANIMCURVE_POS_X].SetKeyValue(nKeyIndex, fX);
            m_hAnimationCurveArray[ANIMCURVE_POS_Y].SetKeyValue(nKeyIndex, fY);
        }
        public void SetScaleKeyValue(int nKeyIndex, float fX, float fY)
        {
            if (!m_bIncludesScale)
                m_bIncludesScale = true;
            m_hAnimationCurveArray[ANIMCURVE_SCALE_X].SetKeyValue(nKeyIndex, fX);
            m_hAnimationCurveArray[ANIMCURVE_SCALE_Y].SetKeyValue(nKeyIndex, fY);
        }
        public void SetRotationKeyValue(int nKeyIndex, float fX, float fY, float fZ, float fW)
        {
            if (!m_bIncludesRotation)
                m_bIncludesRotation = true;
            m_hAnimationCurveArray[ANIMCURVE_QUATERNION_X].SetKeyValue(nKeyIndex, fX);
            m_hAnimationCurveArray[ANIMCURVE_QUATERNION_Y].SetKeyValue(nKeyIndex, fY);
            m_hAnimationCurveArray[ANIMCURVE_QUATERNION_Z].SetKeyValue(nKeyIndex, fZ);
            m_hAnimationCurveArray[ANIMCURVE_QUATERNION_W].SetKeyValue(nKeyIndex, fW);
        }
        public void ClearAnimationTriggerFlags()
        {
            for (int i = 0; i < m_nActiveTriggerCount; i++)
            {
                m_hAnimationTriggerArray[i].ClearTriggerFlags();
            }
        }
        /// <summary>
        /// Returns the next key index if it is at or beyond the raise index, else -1; the lower
        /// index is not checked. Example: raise 30 and time 0.49 s give key 29, so it returns 30.
        /// </summary>
        public int PeekAnimationTriggerActiveNextFrame(int nIndex, float fCurrentTime)
        {
            if (nIndex < 0 || nIndex >= m_nActiveTriggerCount)
                return -1;

            int nCurrentFrame = (int)(fCurrentTime / KEYFRAME_SAMPLE_TIME);
            if (nCurrentFrame + 1 >= m_hAnimationTriggerArray[nIndex].nRaiseIndex)
                return nCurrentFrame+1;
            return -1;
        }
        public bool IsAnimationTriggerActive(int nIndex)
        {
            // only true in raise state
            if (nIndex < 0 || nIndex >= m_nActiveTriggerCount)
                return false;
            // Both lowered checks are needed, because IsLowered turns false again once the
            // lowering is consumed.
            return m_hAnimationTriggerArray[nIndex].IsRaised() && !m_hAnimationTriggerArray[nIndex].IsLowered() && !m_hAnimationTriggerArray[nIndex].IsLoweredConsumed();
        }
        public bool IsAnimationTriggerFinished(int nIndex)
        {
            return IsAnimationTriggerFinished(nIndex, false);
        }
        /// <summary>
        /// After consuming, this returns false until ClearAnimationTriggerFlags, so one caller can
        /// act on the end exactly once.
        /// </summary>
        public bool IsAnimationTriggerFinished(int nIndex, bool bConsume)
        {
            // true if trigger has already been finished or has finished just now
            if (nIndex < 0 || nIndex >= m_nActiveTriggerCount)
                return false;
            if (m_hAnimationTriggerArray[nIndex].IsLowered())
            {
                if ( bConsume )
                    m_hAnimationTriggerArray[nIndex].ConsumeLower();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads 0 before the raise and stays at 1 after the lower, until the flags are cleared.
        /// </summary>
        public float GetAnimationTriggerInterpolator(int nIndex)
        {
            if (nIndex < 0 || nIndex >= m_nActiveTriggerCount || !m_hAnimationTriggerArray[nIndex].IsRaised())
                return 0.0f;
            return m_hAnimationTriggerArray[nIndex].fInterpolator;
        }
        /// <summary>
        /// Wraps time into one length. Example: a length of 2 s and fTime 5.3 give loop 2 and time
        /// 1.3. The triggers are cleared whenever the loop number changes, so they fire again on
        /// every pass.
        /// </summary>
        public void ApplyValues(float fTime, SGTransitionData td, bool bAutoLoop)
        {
            if (bAutoLoop)
            {
                float riseTime		= m_nKeyFrameCount * KEYFRAME_SAMPLE_TIME;
                int nLoopCount		= (int)(fTime / riseTime);
                fTime				-= riseTime * nLoopCount;
                if (nLoopCount != m_nLastAutoLoopCount)
                {
                    ClearAnimationTriggerFlags();
                    m_nLastAutoLoopCount = nLoopCount; // listen to value-change
                }
            }
            ApplyValues(fTime, td);
        }
        /// <summary>
        /// Applies the key at floor(time * 60) and then steps each trigger at most one state per
        /// call. A jump past the lower index raises the trigger on this call and lowers it on the
        /// next.
        /// </summary>
        public void ApplyValues(float fTime, SGTransitionData td)
        {
            // track key index and time until reached
            int nKeyIndex           = (int)(fTime / KEYFRAME_SAMPLE_TIME);

            // apply transition data
            ApplyValuesBasedOnKey(nKeyIndex, td);

            // update animation triggers if any
            for (int i = 0; i < m_nActiveTriggerCount; i++)
            {
                if ( m_hAnimationTriggerArray[i].IsLowered() )
                {
                    continue; // done
                }

                if ( m_hAnimationTriggerArray[i].IsRaised() )
                {
                    // check lower
                    if (nKeyIndex >= m_hAnimationTriggerArray[i].nLowerIndex)
                    {
                        m_hAnimationTriggerArray[i].Lower();
                    }
                    else
                    {
                        // Example: raise time 0.5, span 0.5 and fTime 0.75 give 0.5.
                        m_hAnimationTriggerArray[i].fInterpolator = (fTime - m_hAnimationTriggerArray[i].fRaiseTime) / (m_hAnimationTriggerArray[i].fTotalTime);
                    }
                }
                else
                {
                    // check raise
                    if (nKeyIndex >= m_hAnimationTriggerArray[i].nRaiseIndex)
                    {
                        m_hAnimationTriggerArray[i].Raise();
                    }
                }
            }
        }
        /// <summary>
        /// Channels that were never keyed are reset: position x/y to 0 and scale x/y to 1. Rotation
        /// is left as it was, and the z components are never touched.
        /// </summary>
        public void ApplyValuesBasedOnKey(int nKeyIndex, SGTransitionData td)
        {
            if (td != null)
            {
                if (m_bIncludesPosition)
                {
                    td.vPosition.x	= m_hAnimationCurveArray[ANIMCURVE_POS_X].GetKeyValue(nKeyIndex);
                    td.vPosition.y	= m_hAnimationCurveArray[ANIMCURVE_POS_Y].GetKeyValue(nKeyIndex);
                }
                else
                {
                    td.vPosition.x	= td.vPosition.y = 0.0f;
                }

                if (m_bIncludesScale)
                {
                    td.vScale.x		= m_hAnimationCurveArray[ANIMCURVE_SCALE_X].GetKeyValue(nKeyIndex);
                    td.vScale.y		= m_hAnimationCurveArray[ANIMCURVE_SCALE_Y].GetKeyValue(nKeyIndex);
                }
                else
                {
                    td.vScale.x		= td.vScale.y = 1.0f;
                }

                if (m_bIncludesRotation)
                {
                    td.qRotation.x	= m_hAnimationCurveArray[ANIMCURVE_QUATERNION_X].GetKeyValue(nKeyIndex);
                    td.qRotation.y	= m_hAnimationCurveArray[ANIMCURVE_QUATERNION_Y].GetKeyValue(nKeyIndex);
                    td.qRotation.z	= m_hAnimationCurveArray[ANIMCURVE_QUATERNION_Z].GetKeyValue(nKeyIndex);
                    td.qRotation.w	= m_hAnimationCurveArray[ANIMCURVE_QUATERNION_W].GetKeyValue(nKeyIndex);
                }
            }
        }
        /// <summary>
        /// Writes the key count, the three channel flags, then only the keyed curves, each with its
        /// own count and floats, in curve order. Triggers are not saved.
        /// </summary>
        public void Serialize(ref System.IO.BinaryWriter bw)
        {
            bw.Write(m_nKeyFrameCount);
            bw.Write(m_bIncludesPosition);
            bw.Write(m_bIncludesScale);
            bw.Write(m_bIncludesRotation);
            if (m_bIncludesPosition)
            {
                m_hAnimationCurveArray[ANIMCURVE_POS_X].Serialize(ref bw);
                m_hAnimationCurveArray[ANIMCURVE_POS_Y].Serialize(ref bw);
            }
            if (m_bIncludesScale)
            {
                m_hAnimationCurveArray[ANIMCURVE_SCALE_X].Serialize(ref bw);
                m_hAnimationCurveArray[ANIMCURVE_SCALE_Y].Serialize(ref bw);
            }
            if (m_bIncludesRotation)
            {
                m_hAnimationCurveArray[ANIMCURVE_QUATERNION_X].Serialize(ref bw);
                m_hAnimationCurveArray[ANIMCURVE_QUATERNION_Y].Serialize(ref bw);
                m_hAnimationCurveArray[ANIMCURVE_QUATERNION_Z].Serialize(ref bw);
                m_hAnimationCurveArray[ANIMCURVE_QUATERNION_W].Serialize(ref bw);
            }
        }
        /// <summary>
        /// Reads back in the exact order of the writer above; any change to that format must be
        /// made on both sides.
        /// </summary>
        public void Serialize(ref System.IO.BinaryReader br)
        {
            m_bInitiated							= true;
            m_nKeyFrameCount						= br.ReadInt32();
            m_bIncludesPosition						= br.ReadBoolean();
            m_bIncludesScale						= br.ReadBoolean();
            m_bIncludesRotation						= br.ReadBoolean();
            if (m_bIncludesPosition)
            {
                m_hAnimationCurveArray[ANIMCURVE_POS_X].Serialize(ref br);
                m_hAnimationCurveArray[ANIMCURVE_POS_Y].Serialize(ref br);
            }
            if (m_bIncludesScale)
            {
                m_hAnimationCurveArray[ANIMCURVE_SCALE_X].Serialize(ref br);
                m_hAnimationCurveArray[ANIMCURVE_SCALE_Y].Serialize(ref br);
            }
            if (m_bIncludesRotation)
            {
                m_hAnimationCurveArray[ANIMCURVE_QUATERNION_X].Serialize(ref br);
                m_hAnimationCurveArray[ANIMCURVE_QUATERNION_Y].Serialize(ref br);
                m_hAnimationCurveArray[ANIMCURVE_QUATERNION_Z].Serialize(ref br);
                m_hAnimationCurveArray[ANIMCURVE_QUATERNION_W].Serialize(ref br);
            }
        }
    };

    /// <summary>
    /// One channel of keys as a fixed-length float array; reads and writes clamp their index into
    /// range.
    /// </summary>
    public class SGAnimationCurve
    {
        private int		m_nKeyFrameCount;
        private float[]	m_hDataArray;


        public SGAnimationCurve()
        {
        }
        /// <summary>
        /// Allocates only once and ignores counts of zero or below, so a second call cannot resize
        /// the array.
        /// </summary>
        public void Init(int nKeyFrameCount)
        {
            if (nKeyFrameCount > 0 && m_hDataArray == null)
            {
                m_nKeyFrameCount	= nKeyFrameCount;
                m_hDataArray		= new float[m_nKeyFrameCount];
                for (int i = 0; i < m_nKeyFrameCount; i++)
                {
                    m_hDataArray[i] = 0.0f;
                }
            }
        }
        /// <summary>
        /// Writes nothing before Init; out-of-range indices land on the first or last key.
        /// </summary>
        public void SetKeyValue(int nKeyIndex, float fValue)
        {
            if (m_nKeyFrameCount > 0)
            {
                nKeyIndex						= Mathf.Clamp(nKeyIndex, 0, m_nKeyFrameCount - 1);
                m_hDataArray[nKeyIndex]			= fValue;
            }
        }
        /// <summary>
        /// Clamping holds the end values. Example: with 120 keys, index 150 reads key 119 and -5
        /// reads key 0.
        /// </summary>
        public float GetKeyValue(int nKeyIndex)
        {
            nKeyIndex							= Mathf.Clamp(nKeyIndex, 0, m_nKeyFrameCount - 1);
            return m_hDataArray[nKeyIndex];
        }
        /// <summary>
        /// Writes the count, then every value, as the BinaryReader overload expects.
        /// </summary>
        public void Serialize(ref System.IO.BinaryWriter bw)
        {
            bw.Write(m_nKeyFrameCount);
            for (int i = 0; i < m_nKeyFrameCount; i++)
            {
                bw.Write(m_hDataArray[i]);
            }
        }
        /// <summary>
        /// The count is read before Init, which allocates the array when it does not exist yet.
        /// </summary>
        public void Serialize(ref System.IO.BinaryReader br)
        {
            m_nKeyFrameCount						= br.ReadInt32();
            Init(m_nKeyFrameCount);
            for (int i = 0; i < m_nKeyFrameCount; i++)
            {
                m_hDataArray[i]						= br.ReadSingle();
            }
        }
    };

    /*
     * SGBatchHandler and SGBatchData render large quantities of quads with few draw calls
     * by collecting them into shared batch meshes.
     * 
     * SGBatchHandler contains an array of SGBatchData, which provides vertex data, uv data and
     * color data; each item occupies a block of 4 vertices.
     * 
     */

    public struct SGBatchPivotData
    {
        /// <summary>
        /// When bInclude is set, offset is added to each unit-quad corner before the slot's
        /// transform is applied.
        /// </summary>
        public bool		bInclude;
        public Vector3  offset;
    };

    /// <summary>
    /// pos holds the slot's four corners with rotation, and optionally scale, already applied, so
    /// updates only add position (and scale when not included).
    /// </summary>
    public struct SGBatchPrecalcData
    {
        public Vector3[]pos;
        public bool		bIncludesScale;
        public bool		bIncludesRotation;
    };

    /// <summary>
    /// One batch mesh on a scene object. Quads take fixed 4-vertex blocks handed out in order and
    /// are never freed one by one. The handler edits pos, uv and clr directly and marks dirtyflag;
    /// CommitData pushes the marked arrays to the mesh.
    /// </summary>
    public class SGBatchData
    {
        private int					m_nItemCount;
        private int					m_nCurrentMaxCount;
        /// <summary>
        /// The capacity used whenever the mesh is built from scratch.
        /// </summary>
        private readonly int		m_nInitialMaxCount = 0;

        private GameObject			m_hParent;
        private MeshFilter			m_hMeshFilter;

        /// <summary>
        /// Index 0 means positions, 1 uvs and 2 colors have changed since the last commit.
        /// </summary>
        public bool[]				dirtyflag		= new bool[3];
        public Color[]				clr;
        public Vector2[]			uv;
        public Vector3[]			pos;
        public SGBatchPivotData[]	pivot;
        public SGBatchPrecalcData[] precalc;


        private static SGGameUtils	GameUtils		= null;

        public SGBatchData()
        {
        }
        /// <summary>
        /// Resolves the parent object and its MeshFilter now but builds no mesh until the first
        /// slot is requested; a missing parent path throws here.
        /// </summary>
        public SGBatchData(string sParent, int nBatchSize)
        {
            if (GameUtils == null)
            {
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }

            m_nInitialMaxCount		= nBatchSize;
            m_hParent				= GameObject.Find(sParent);
            m_hMeshFilter			= (MeshFilter)m_hParent.GetComponent(typeof(MeshFilter));
        }
        /// <summary>
        /// Builds arrays and a mesh for the full capacity. Each quad s owns vertices 4s..4s+3 and
        /// triangles (1,0,3) and (3,0,2) offset by 4s; for s = 2 that is 9, 8, 11, 11, 8, 10.
        /// </summary>
        private void CreateInitialBatch()
        {
            /*
             *  vertex layout of a quad:
             *          0       3
                        1       2
            */

            m_nCurrentMaxCount      = m_nInitialMaxCount;

            clr						= new Color[m_nCurrentMaxCount * 4];
            uv						= new Vector2[m_nCurrentMaxCount * 4];
            pos						= new Vector3[m_nCurrentMaxCount * 4];
            pivot					= new SGBatchPivotData[m_nCurrentMaxCount];
            precalc					= new SGBatchPrecalcData[m_nCurrentMaxCount];
            int[] tris				= new int[m_nCurrentMaxCount * 6];
            for (int s = 0; s < m_nCurrentMaxCount; s++)
            {
                tris[(s * 6) + 0]	= (s * 4) + 1;
                tris[(s * 6) + 1]	= (s * 4) + 0;
                tris[(s * 6) + 2]	= (s * 4) + 3;
                tris[(s * 6) + 3]	= (s * 4) + 3;
                tris[(s * 6) + 4]	= (s * 4) + 0;
                tris[(s * 6) + 5]	= (s * 4) + 2;

                // Corners are spread to ±50000 while the mesh is first filled and
                // RecalculateBounds runs.
                pos[(s * 4) + 0]	= new Vector3(50000.0f, 50000.0f, 0.0f);
                pos[(s * 4) + 1]	= new Vector3(-50000.0f, 50000.0f, 0.0f);
                pos[(s * 4) + 2]	= new Vector3(50000.0f, -50000.0f, 0.0f);
                pos[(s * 4) + 3]	= new Vector3(-50000.0f, -50000.0f, 0.0f);

                uv[(s * 4) + 0]		= Vector2.zero;
                uv[(s * 4) + 1]		= Vector2.zero;
                uv[(s * 4) + 2]		= Vector2.zero;
                uv[(s * 4) + 3]		= Vector2.zero;

                clr[(s * 4) + 0]	= Color.white;
                clr[(s * 4) + 1]	= Color.white;
                clr[(s * 4) + 2]	= Color.white;
                clr[(s * 4) + 3]	= Color.white;

                pivot[s].bInclude		= false;
                pivot[s].offset			= Vector3.zero;
                precalc[s].bIncludesScale	= false;
                precalc[s].bIncludesRotation	= false;
                precalc[s].pos			= new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            }

            Mesh mesh					= new Mesh();
            mesh.name					= "batchmesh[" + m_nCurrentMaxCount + "]";
            mesh.vertices				= pos;
            mesh.uv						= uv;
            mesh.colors					= clr;
            mesh.triangles				= tris;
            mesh.RecalculateBounds();
            mesh.Optimize();
            mesh.MarkDynamic();

            // Then every corner is reset to 0, so unused quads collapse to a point until a
            // transform is written.
            for (int s = 0; s < m_nCurrentMaxCount; s++)
            {
                pos[(s * 4) + 0]		= Vector3.zero;
                pos[(s * 4) + 1]		= Vector3.zero;
                pos[(s * 4) + 2]		= Vector3.zero;
                pos[(s * 4) + 3]		= Vector3.zero;
            }
            mesh.vertices				= pos;
            m_hMeshFilter.mesh			= null;
            m_hMeshFilter.sharedMesh	= mesh;
        }

        /// <summary>
        /// Drops the arrays and destroys the mesh. The next slot request rebuilds at the initial
        /// capacity with the count restarting at 0, so previously issued indices are handed out
        /// again.
        /// </summary>
        public void ClearAllData()
        {
            uv							= null;
            clr							= null;
            pos							= null;
            pivot						= null;
            precalc						= null;

            dirtyflag[0]				= dirtyflag[1] = dirtyflag[2] = false;
            m_nItemCount				= 0;
            m_nCurrentMaxCount			= 0;
            if (m_hMeshFilter.sharedMesh != null)
            {
                UnityEngine.Object.Destroy(m_hMeshFilter.sharedMesh);
                m_hMeshFilter.sharedMesh = null;
            }
        }

        /// <summary>
        /// Shrinks capacity to the number of slots handed out. Slots are sequential, so slots
        /// 0..count-1 keep their data; with no slots it clears everything. The batch is then full,
        /// and further slot requests fail.
        /// </summary>
        public void Optimize()
        {
            if (m_nItemCount < m_nCurrentMaxCount)
            {
                if (m_nItemCount == 0)
                {
                    ClearAllData();
                    return;
                }

                // shrink memory of batch-data if possible
                m_nCurrentMaxCount			= m_nItemCount;

                Color[] hNewBatchDataClr	= new Color[m_nCurrentMaxCount * 4];
                Vector2[] hNewBatchDataUV	= new Vector2[m_nCurrentMaxCount * 4];
                Vector3[] hNewBatchDataPos	= new Vector3[m_nCurrentMaxCount * 4];
                SGBatchPivotData[] hNewBatchDataPivot = new SGBatchPivotData[m_nCurrentMaxCount];
                SGBatchPrecalcData[] hNewBatchDataPrecalc = new SGBatchPrecalcData[m_nCurrentMaxCount];

                int[] hNewBatchTriangles    = new int[m_nCurrentMaxCount * 6];
                for (int s = 0; s < m_nCurrentMaxCount; s++)
                {
                    hNewBatchTriangles[(s * 6) + 0] = (s * 4) + 1;
                    hNewBatchTriangles[(s * 6) + 1] = (s * 4) + 0;
                    hNewBatchTriangles[(s * 6) + 2] = (s * 4) + 3;
                    hNewBatchTriangles[(s * 6) + 3] = (s * 4) + 3;
                    hNewBatchTriangles[(s * 6) + 4] = (s * 4) + 0;
                    hNewBatchTriangles[(s * 6) + 5] = (s * 4) + 2;

                    // The new mesh is built with the same wide spread as CreateInitialBatch before
                    // the real positions are copied back below.
                    hNewBatchDataPos[(s * 4) + 0]	= new Vector3(50000.0f, 50000.0f, 0.0f);
                    hNewBatchDataPos[(s * 4) + 1]	= new Vector3(-50000.0f, 50000.0f, 0.0f);
                    hNewBatchDataPos[(s * 4) + 2]	= new Vector3(50000.0f, -50000.0f, 0.0f);
                    hNewBatchDataPos[(s * 4) + 3]	= new Vector3(-50000.0f, -50000.0f, 0.0f);
                    hNewBatchDataUV[(s * 4) + 0]	= uv[(s * 4) + 0];
                    hNewBatchDataUV[(s * 4) + 1]	= uv[(s * 4) + 1];
                    hNewBatchDataUV[(s * 4) + 2]	= uv[(s * 4) + 2];
                    hNewBatchDataUV[(s * 4) + 3]	= uv[(s * 4) + 3];
                    hNewBatchDataClr[(s * 4) + 0]	= clr[(s * 4) + 0];
                    hNewBatchDataClr[(s * 4) + 1]	= clr[(s * 4) + 1];
                    hNewBatchDataClr[(s * 4) + 2]	= clr[(s * 4) + 2];
                    hNewBatchDataClr[(s * 4) + 3]	= clr[(s * 4) + 3];

                    hNewBatchDataPivot[s].bInclude	= pivot[s].bInclude;
                    hNewBatchDataPivot[s].offset	= pivot[s].offset;
                    hNewBatchDataPrecalc[s].bIncludesScale  = precalc[s].bIncludesScale;
                    hNewBatchDataPrecalc[s].bIncludesRotation  = precalc[s].bIncludesRotation;
                    hNewBatchDataPrecalc[s].pos				= new Vector3[4];
                    for (int i = 0; i < 4; i++)
                    {
                        hNewBatchDataPrecalc[s].pos[i]			= precalc[s].pos[i];
                    }
                }

                Mesh NewBatchMesh				= new Mesh();
                NewBatchMesh.name				= "batchmesh[" + m_nCurrentMaxCount + "]";
                NewBatchMesh.vertices			= hNewBatchDataPos;
                NewBatchMesh.uv					= hNewBatchDataUV;
                NewBatchMesh.colors				= hNewBatchDataClr;
                NewBatchMesh.triangles			= hNewBatchTriangles;
                NewBatchMesh.RecalculateBounds();
                NewBatchMesh.Optimize();
                NewBatchMesh.MarkDynamic();

                for (int s = 0; s < m_nCurrentMaxCount; s++)
                {
                    hNewBatchDataPos[(s * 4) + 0]	= pos[(s * 4) + 0];
                    hNewBatchDataPos[(s * 4) + 1]	= pos[(s * 4) + 1];
                    hNewBatchDataPos[(s * 4) + 2]	= pos[(s * 4) + 2];
                    hNewBatchDataPos[(s * 4) + 3]	= pos[(s * 4) + 3];
                }

                NewBatchMesh.vertices			= hNewBatchDataPos;
                uv								= hNewBatchDataUV;
                clr								= hNewBatchDataClr;
                pos								= hNewBatchDataPos;
                pivot							= hNewBatchDataPivot;
                precalc							= hNewBatchDataPrecalc;
                if (m_hMeshFilter.sharedMesh != null)
                {
                    UnityEngine.Object.Destroy(m_hMeshFilter.sharedMesh);
                    m_hMeshFilter.sharedMesh	= null;
                }

                m_hMeshFilter.mesh			= null;
                m_hMeshFilter.sharedMesh	= NewBatchMesh;

                // Forces a garbage collection after the old arrays and mesh are released.
                System.GC.Collect();
            }
        }
        /// <summary>
        /// Toggles the renderer of the parent object, hiding or showing every quad of the batch
        /// together.
        /// </summary>
        public void SetVisible(bool bValue)
        {
            m_hParent.renderer.enabled = bValue;
        }
        /// <summary>
        /// Builds the mesh on first use, then returns consecutive slots; when full it logs and
        /// returns -1.
        /// </summary>
        public int GetNextAvailableBatchIndex()
        {
            if (m_nCurrentMaxCount == 0)
            {
                CreateInitialBatch();
            }

            if (m_nItemCount < m_nCurrentMaxCount)
            {
                return m_nItemCount++;
            }
            else
            {
                Debug.LogError("Batch is full! Parent ID: " + m_hParent.name);
                return -1;
            }
        }
        /// <summary>
        /// Pushes only the arrays marked dirty and clears their flags, so several updates to one
        /// array within a frame cost a single upload.
        /// </summary>
        public void CommitData()
        {
            if (dirtyflag[0])
            {
                dirtyflag[0]					= false; // invaldiate flag
                m_hMeshFilter.sharedMesh.vertices = pos;
            }
            if (dirtyflag[1])
            {
                dirtyflag[1]					= false; // invaldiate flag
                m_hMeshFilter.sharedMesh.uv		= uv;
            }
            if (dirtyflag[2])
            {
                dirtyflag[2]					= false; // invaldiate flag
                m_hMeshFilter.sharedMesh.colors	= clr;
            }
        }
    };

    /// <summary>
    /// Owns 17 fixed batches, indexed by the constants below. It turns SGTransitionData into quad
    /// corners from a unit square centred on the origin and writes UVs and colors into the slot's
    /// four vertices; nIndex is not range-checked, so callers pass slots from
    /// GetNextAvailableBatchIndex.
    /// </summary>
    public class SGBatchHandler
    {
        /*
           * Each batch gets a fixed quad capacity when it is created.
           */

        public const int BATCH_UI			= 0;
        public const int BATCH_EFFECTLAYER  = 1;
        public const int BATCH_SNOWLAYER_0  = 2;
        public const int BATCH_SNOWLAYER_1  = 3;
        public const int BATCH_SNOWLAYER_2  = 4;
        public const int BATCH_SNOWLAYER_3  = 5;
        public const int BATCH_SNOWLAYER_4  = 6;
        public const int BATCH_SNOWLAYER_5  = 7;
        public const int BATCH_SNOWLAYER_BOX  = 8;
        public const int BATCH_RAA_LAYER_0  = 9;
        public const int BATCH_RAA_LAYER_1  = 10;
        public const int BATCH_RAA_LAYER_2  = 11;
        public const int BATCH_GRIM_LAYER   = 12;
        public const int BATCH_SUMMER_LAYER_0  = 13;
        public const int BATCH_SUMMER_LAYER_1  = 14;
        public const int BATCH_PORTALSPACE  = 15;
        public const int BATCH_PORTALEFFECT = 16;
        public const int BATCH_COUNT		= 17;


        private Vector3[]			m_hBaseSprite;
        private SGBatchData[]		m_hBatchDataArray;
        /// <summary>
        /// A scratch matrix reused by every transform call.
        /// </summary>
        private Matrix4x4			m_matTRS;


        public SGBatchHandler()
        {
            Debug.Log("ACTIVATED: Batch Handler");

            // The base quad below orders its corners bottom-left, bottom-right, top-left,
            // top-right, matching the UV corner order of UpdateBatchUVData and SetPolygonUV.
            m_matTRS	= new Matrix4x4();

            /*
             *          0       3
                        1       2
            */

            m_hBaseSprite	= new Vector3[]
                                {
                                    new Vector3(-0.5f, -0.5f, 0.0f),
                                    new Vector3(0.5f, -0.5f, 0.0f),
                                    new Vector3(-0.5f, 0.5f, 0.0f),
                                    new Vector3(0.5f, 0.5f, 0.0f)
                                };


            // Capacities are given in quads. Example: 1024 / 8 gives 128 quads, that is 512
            // vertices. Every parent path must exist when the handler is built.
            m_hBatchDataArray			= new SGBatchData[BATCH_COUNT];
            m_hBatchDataArray[0]		= new SGBatchData("maincamera/ui",              BATCH_PORTALEFFECT);
            m_hBatchDataArray[1]		= new SGBatchData("gameworld/fx_layer",         133);
            m_hBatchDataArray[2]		= new SGBatchData("gameworld/fx_snowlayer_0",   1024 / 8);
            m_hBatchDataArray[3]		= new SGBatchData("gameworld/fx_snowlayer_1",   768 / 8);
            m_hBatchDataArray[4]		= new SGBatchData("gameworld/fx_snowlayer_2",   512 / 8);
            m_hBatchDataArray[5]		= new SGBatchData("gameworld/fx_snowlayer_3",   256 / 8);
            m_hBatchDataArray[6]		= new SGBatchData("gameworld/fx_snowlayer_4",   384 / 8);
            m_hBatchDataArray[7]		= new SGBatchData("gameworld/fx_snowlayer_5",   320 / 8);
            m_hBatchDataArray[8]		= new SGBatchData("gameworld/fx_snowlayer_box", 512 / 8);
            m_hBatchDataArray[9]		= new SGBatchData("gameworld/fx_raa_0",         BATCH_PORTALEFFECT);
            m_hBatchDataArray[10]		= new SGBatchData("gameworld/fx_raa_1",         BATCH_PORTALEFFECT);
            m_hBatchDataArray[11]		= new SGBatchData("gameworld/fx_raa_2",         32);
            m_hBatchDataArray[12]		= new SGBatchData("gameworld/fx_grim",          1024/8);
            m_hBatchDataArray[13]		= new SGBatchData("gameworld/fx_summer_0",      8);
            m_hBatchDataArray[14]		= new SGBatchData("gameworld/fx_summer_1",      26);
            m_hBatchDataArray[15]		= new SGBatchData("portalworld/spacebatch",     53);
            m_hBatchDataArray[16]		= new SGBatchData("portalworld/effectbatch",    32);
        }


        public void SetVisible(int nID, bool bValue)
        {
            m_hBatchDataArray[nID].SetVisible(bValue);
        }


        /// <summary>
        /// Commits all 17 batches every frame; clean batches cost only the flag checks.
        /// </summary>
        public void OnUpdate(float fDeltaTime)
        {
            for (int i = 0; i < BATCH_COUNT; i++)
            {
                m_hBatchDataArray[i].CommitData();
            }
        }

        // added creation method for handler
        public int GetNextAvailableBatchIndex(int nID)
        {
            // A full batch returns -1.
            return m_hBatchDataArray[nID].GetNextAvailableBatchIndex();
        }

        // clears all batches instead of scaling memory down
        public void ClearBatch(int nID)
        {
            m_hBatchDataArray[nID].ClearAllData();
        }
        // scales down data, so this batch only stores really visible instances
        public void OptimizeBatch(int nID)
        {
            m_hBatchDataArray[nID].Optimize();
        }
        /// <summary>
        /// Collapses the quad to the origin so it draws nothing, while the slot stays reserved.
        /// </summary>
        public void InvalidateBatchData(int nID, int nIndex)
        {
            for (int i = 0; i < 4; i++)
            {
                m_hBatchDataArray[nID].pos[(nIndex * 4) + i].x = 0.0f;
                m_hBatchDataArray[nID].pos[(nIndex * 4) + i].y = 0.0f;
                m_hBatchDataArray[nID].pos[(nIndex * 4) + i].z = 0.0f;
            }
            m_hBatchDataArray[nID].dirtyflag[0] = true;
        }
        /// <summary>
        /// Used by later transition and precalc updates; corners that were already precalculated
        /// are not redone here.
        /// </summary>
        public void UpdateBatchPivotData(int nID, int nIndex, Vector3 vPivotOffset)
        {
            m_hBatchDataArray[nID].pivot[nIndex].bInclude	= true;
            m_hBatchDataArray[nID].pivot[nIndex].offset		= vPivotOffset;
        }
        public void UpdateBatchPrecalcData(SGGameObject hInst, bool bIncludeScale)
        {
            this.UpdateBatchPrecalcData(hInst.nBatchID, hInst.nBatchIndex, bIncludeScale, hInst.hTransitionData);
        }
        /// <summary>
        /// Stores the slot's rotated corners once. The flag set here makes
        /// UpdateBatchTransitionData take one of its fast paths from now on.
        /// </summary>
        public void UpdateBatchPrecalcData(int nID, int nIndex, bool bIncludeScale, SGTransitionData td)
        {
            m_hBatchDataArray[nID].precalc[nIndex].bIncludesRotation	= true;

            // With scale, a rotation-and-scale matrix without translation is baked in, so updates
            // only add position.
            if (bIncludeScale)
            {
                m_matTRS.SetTRS(Vector3.zero, td.qRotation, td.vScale);
                if (m_hBatchDataArray[nID].pivot[nIndex].bInclude)
                {
                    for (int i = 0; i < 4; i++)
                        m_hBatchDataArray[nID].precalc[nIndex].pos[i] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[i] + m_hBatchDataArray[nID].pivot[nIndex].offset);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                        m_hBatchDataArray[nID].precalc[nIndex].pos[i] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[i]);
                }
                m_hBatchDataArray[nID].precalc[nIndex].bIncludesScale		= true;
            }
            else
            {
                // Without scale, only rotation is baked in and updates multiply x and y by the
                // scale afterwards. With rotation, this differs from TRS: at 90° and scale (2, 1),
                // corner (0.5, -0.5) becomes (1, 0.5) here but (0.5, 1) through TRS.
                if (m_hBatchDataArray[nID].pivot[nIndex].bInclude)
                {
                    for (int i = 0; i < 4; i++)
                        m_hBatchDataArray[nID].precalc[nIndex].pos[i] = td.qRotation * (m_hBaseSprite[i] + m_hBatchDataArray[nID].pivot[nIndex].offset);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                        m_hBatchDataArray[nID].precalc[nIndex].pos[i] = td.qRotation * m_hBaseSprite[i];
                }
                m_hBatchDataArray[nID].precalc[nIndex].bIncludesScale		= false;
            }
            // Writes the corners right away, so the quad reflects the new precalc without waiting
            // for another transition update.
            this.UpdateBatchTransitionData(nID, nIndex, td);
        }
        public void UpdateBatchTransitionData(SGGameObject hInst)
        {
            this.UpdateBatchTransitionData(hInst.nBatchID, hInst.nBatchIndex, hInst.hTransitionData);
        }
        /// <summary>
        /// Without precalc, every corner is transformed by a full matrix. Example: position (10, 5,
        /// 0), scale (2, 2, 1) and no rotation put corner 0 at (9, 4, 0). With precalc, the stored
        /// corners only get position, or scale and then position, added.
        /// </summary>
        public void UpdateBatchTransitionData(int nID, int nIndex, SGTransitionData td)
        {
            if (!m_hBatchDataArray[nID].precalc[nIndex].bIncludesRotation)
            {
                m_matTRS.SetTRS(td.vPosition, td.qRotation, td.vScale);
                if (m_hBatchDataArray[nID].pivot[nIndex].bInclude)
                {
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + 0] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[0] + m_hBatchDataArray[nID].pivot[nIndex].offset);
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + 1] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[1] + m_hBatchDataArray[nID].pivot[nIndex].offset);
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + 2] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[2] + m_hBatchDataArray[nID].pivot[nIndex].offset);
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + 3] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[3] + m_hBatchDataArray[nID].pivot[nIndex].offset);
                }
                else
                {
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + 0] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[0]);
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + 1] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[1]);
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + 2] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[2]);
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + 3] = m_matTRS.MultiplyPoint3x4(m_hBaseSprite[3]);
                }
            }
            else if (m_hBatchDataArray[nID].precalc[nIndex].bIncludesScale)
            {
                // Here z is the precalculated z plus the position z.
                for (int i = 0; i < 4; i++)
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + i] = m_hBatchDataArray[nID].precalc[nIndex].pos[i] + td.vPosition;
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + i].x = (m_hBatchDataArray[nID].precalc[nIndex].pos[i].x * td.vScale.x) + td.vPosition.x;
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + i].y = (m_hBatchDataArray[nID].precalc[nIndex].pos[i].y * td.vScale.y) + td.vPosition.y;
                    // Here z is set from position alone, flattening the quad onto one depth.
                    m_hBatchDataArray[nID].pos[(nIndex * 4) + i].z = td.vPosition.z;
                }
            }
            m_hBatchDataArray[nID].dirtyflag[0] = true;
        }

        /// <summary>
        /// x and y carry the tile size, z and w the offset.
        /// </summary>
        public void UpdateBatchUVData(int nID, int nIndex, Vector4 vUV)
        {
            this.UpdateBatchUVData(nID, nIndex, vUV.x, vUV.y, vUV.z, vUV.w);
        }
        /// <summary>
        /// Same corner layout as SetPolygonUV: vertex 0 gets the offset, 1 adds the width, 2 adds
        /// the height and 3 adds both.
        /// </summary>
        public void UpdateBatchUVData(int nID, int nIndex, float fTilingX, float fTilingY, float fOffsetX, float fOffsetY)
        {
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 0].x = fOffsetX;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 0].y = fOffsetY;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 1].x = fOffsetX + fTilingX;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 1].y = fOffsetY;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 2].x = fOffsetX;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 2].y = fOffsetY + fTilingY;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 3].x = fOffsetX + fTilingX;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 3].y = fOffsetY + fTilingY;
            m_hBatchDataArray[nID].dirtyflag[1] = true;
        }

        /// <summary>
        /// Assigns the same UV corners to different vertices, so on an unrotated quad the image
        /// appears turned a quarter turn clockwise compared with UpdateBatchUVData.
        /// </summary>
        public void UpdateBatchRotatedUVData(int nID, int nIndex, float fTilingX, float fTilingY, float fOffsetX, float fOffsetY)
        {
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 2].x = fOffsetX;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 2].y = fOffsetY;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 0].x = fOffsetX + fTilingX;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 0].y = fOffsetY;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 3].x = fOffsetX;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 3].y = fOffsetY + fTilingY;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 1].x = fOffsetX + fTilingX;
            m_hBatchDataArray[nID].uv[(nIndex * 4) + 1].y = fOffsetY + fTilingY;
            m_hBatchDataArray[nID].dirtyflag[1] = true;
        }
        /// <summary>
        /// One color for all four corners; it reaches the mesh at the next commit.
        /// </summary>
        public void UpdateBatchColorData(int nID, int nIndex, Color clr)
        {
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 0] = clr;
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 1] = clr;
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 2] = clr;
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 3] = clr;
            m_hBatchDataArray[nID].dirtyflag[2] = true;
        }
        /// <summary>
        /// Sets r, g and b to one value on each corner and keeps alpha.
        /// </summary>
        public void UpdateBatchColorDataSingleValue(int nID, int nIndex, float fValue)
        {
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 0].r = 
                m_hBatchDataArray[nID].clr[(nIndex * 4) + 0].g = 
                    m_hBatchDataArray[nID].clr[(nIndex * 4) + 0].b = fValue;

            m_hBatchDataArray[nID].clr[(nIndex * 4) + 1].r = 
                m_hBatchDataArray[nID].clr[(nIndex * 4) + 1].g = 
                    m_hBatchDataArray[nID].clr[(nIndex * 4) + 1].b = fValue;

            m_hBatchDataArray[nID].clr[(nIndex * 4) + 2].r =
                m_hBatchDataArray[nID].clr[(nIndex * 4) + 2].g =
                    m_hBatchDataArray[nID].clr[(nIndex * 4) + 2].b = fValue;

            m_hBatchDataArray[nID].clr[(nIndex * 4) + 3].r =
                m_hBatchDataArray[nID].clr[(nIndex * 4) + 3].g =
                    m_hBatchDataArray[nID].clr[(nIndex * 4) + 3].b = fValue;

            m_hBatchDataArray[nID].dirtyflag[2] = true;
        }
        /// <summary>
        /// Changes only alpha on the four corners; rgb is kept.
        /// </summary>
        public void UpdateBatchAlphaColor(int nID, int nIndex, float fValue)
        {
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 0].a = fValue;
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 1].a = fValue;
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 2].a = fValue;
            m_hBatchDataArray[nID].clr[(nIndex * 4) + 3].a = fValue;
            m_hBatchDataArray[nID].dirtyflag[2] = true;
        }
    };
    
}
