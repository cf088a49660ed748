/*
 * Drives a collectible character called a myling through a game state machine and a separate
 * fade-in/fade-out visibility state machine, across a set of scrolling rooms. GotoState runs the
 * entry work for each state: animation indices, sounds and effects. Update advances one frame: it
 * tracks the room's scroll offset, follows the touch while caught, applies a transition animation,
 * fades the mesh alpha, spawns trail effects, and times the Escape and Return states.
 * OnChangeActiveRoom re-bases positions or hides the myling when the active room changes.
 * SGWindMillMyling pins index 0 to one room, shrinks it, and adds a cloth and tears that exist
 * only while that room is active.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    //
    // Inner class
    //
    public class SGMyling
    {
        //
        // Constants
        //
        // Fixed settings
        public const float MYLING_ALPHA = 0.75f;
        /// <summary>
        /// Base scale of a myling mesh in world units; the constructor copies it into both the live
        /// and the initial transition scale.
        /// </summary>
        protected const float MYLING_SCALE_X = 96f;
        protected const float MYLING_SCALE_Y = 128f;
        protected const float MYLING_DEFAULT_Z = -44f;
        protected const float MYLING_CATCH_RADIUS = 48f;
        /// <summary>
        /// Units per second used to size the return flight, with a lower bound of two seconds
        /// applied in Update.
        /// </summary>
        protected const float MYLING_RETURNED_SCROLL_VELOCITY = 256f;
        /// <summary>
        /// Distance passed to GetDistanceBasedVolume when computing the voice volume from the
        /// myling's x position.
        /// </summary>
        protected const float MYLING_VOICE_VOLUME_DISTANCE = 1600f;
        /// <summary>
        /// Seconds that must pass in the visible state before the next trail effect spawns.
        /// </summary>
        protected const float MYLING_TIME_BETWEEN_TRAILSPAWN = 0.08f;
        // Sprite animation states
        protected const int SPRITEANIM_PASSIVE = 0;
        /// <summary>
        /// Sprite animation index values passed to PlaySpriteAnimation.
        /// </summary>
        protected const int SPRITEANIM_IDLE = 1;
        protected const int SPRITEANIM_GHOST = 2;
        // Transition animation states
        protected const int TRANSANIM_IDLE = 0;
        /// <summary>
        /// These values index l_hTransitionAnimation2DArray, so they must stay in step with the
        /// load order in the constructor; -1 means no transition animation.
        /// </summary>
        protected const int TRANSANIM_CAUGHT = 1;
        protected const int TRANSANIM_FALL = 2;
        protected const int TRANSANIM_COUNT = 3;
        // Myling states
        public const int MS_Puzzle = 0;
        /// <summary>
        /// States are ordered: IsFound and the sound checks compare with &gt;= and &lt;=, so the
        /// numeric order Puzzle &lt; Found &lt; Caught &lt; Escape &lt; Return &lt; ReturnCompleted
        /// carries meaning.
        /// </summary>
        public const int MS_Found = 1;
        public const int MS_Caught = 2;
        public const int MS_Escape = 3;
        public const int MS_Return = 4;
        public const int MS_ReturnCompleted = 5;
        // Names the myling subclasses read for the same states
        public enum STATE { STATE_HIDDEN = MS_Puzzle, STATE_GRABBING = MS_Found, STATE_FOUND_ANIM = MS_Caught, STATE_SHOWING_SELF = MS_Escape, STATE_INSIDE = MS_Return }
        // Visibility states
        protected const int VS_Hidden = 0;
        /// <summary>
        /// The ordering also matters here: code tests "&gt; VS_Hide" to mean "Show or Visible" and
        /// "&lt; VS_Show" to mean "Hidden or Hide".
        /// </summary>
        protected const int VS_Hide = 1;
        protected const int VS_Show = 2;
        protected const int VS_Visible = 3;

        //
        // Members
        //
        protected int m_nState;				// Myling state
        /// <summary>
        /// Stays -1 only until the constructor stores the index. The index also offsets the voice
        /// sound and the effect ids.
        /// </summary>
        protected int m_nIndex = -1;
        protected int m_nVisibilityState;
        protected float m_fStateTime;
        protected float m_fScrollOffset;
        /// <summary>
        /// Fade amount that may briefly pass 0 or 1 between frames. The mesh receives Clamp01 of it
        /// times MYLING_ALPHA, so full visibility gives mesh alpha 0.75.
        /// </summary>
        protected float m_fCurrentAlpha;
        protected float m_fCurrentVoiceVolume;
        protected float m_fCurrentScaleFactor = 1f;
        protected float m_fTimeSinceTrailSpawn;
        /// <summary>
        /// X position the non-caught myling eases toward each frame. Shifting it by the scroll
        /// delta keeps it fixed relative to the room.
        /// </summary>
        protected float m_fTargetPositionX;
        protected bool  m_bHiddenWhenNotFound;
        /// <summary>
        /// Both room indices stay -1 unless a subclass sets them; Reset copies the initial index
        /// into the current one.
        /// </summary>
        protected int m_nInitialRoomIndex = -1;
        protected int m_nCurrentRoomIndex = -1;
        /// <summary>
        /// All four positions start at z = MYLING_DEFAULT_Z; m_vReturnTargetPos keeps that z
        /// because UpdateReturnTargetPos writes only x and y.
        /// </summary>
        protected Vector3 m_vInitialPos = new Vector3( 0.0f, 0.0f, MYLING_DEFAULT_Z );
        protected Vector3 m_vEscapedPos = new Vector3( 0.0f, 0.0f, MYLING_DEFAULT_Z );
        protected Vector3 m_vReturnStartPos = new Vector3( 0.0f, 0.0f, MYLING_DEFAULT_Z );
        protected Vector3 m_vReturnTargetPos = new Vector3( 0.0f, 0.0f, MYLING_DEFAULT_Z );
        /// <summary>
        /// Duration of the return flight, computed on the first Return frame in Update.
        /// </summary>
        protected float m_fReturnTotalTime;
        /// <summary>
        /// False until Update captures the start position and duration for the return flight.
        /// GotoState(MS_Return) clears it, so each return re-captures them.
        /// </summary>
        protected bool m_bReturnInitiated;
        protected bool m_bCameraFollowInitiated;
        protected int m_nSpecialZoneIndex = -1;
        /// <summary>
        /// Looked up lazily from the game object handler the first time the myling is shown or
        /// caught.
        /// </summary>
        protected int m_nSpriteAnimIndex = -1;
        protected int m_nCurrentSpriteAnimState;
        /// <summary>
        /// Scratch data that the transition animation fills each frame before the base position and
        /// scale are added in.
        /// </summary>
        protected SGGameUtils.SGTransitionData m_hCurrentTransitionData;
        protected int m_nCurrentTransitionAnimState = -1;
        protected SGGameUtils.SGGameObject m_hInst;
        // Singleton types
        protected static SGGameLogic GameLogic;
        protected static SGGameUtils GameUtils;
        protected static SGDeviceSpecific DeviceSpecific;
        protected static SGGameUtils.SGTransitionAnimation2D[] l_hTransitionAnimation2DArray;

        //
        // C'tor/D'tor
        //
        public SGMyling( int nIndex )
        {
            // Singleton pointers
            if( GameLogic == null )
            {
                // Resolved only once, by the first myling constructed. A "core" object with this
                // component must already exist, and the same applies to "device" below.
                GameLogic = (SGGameLogic)GameObject.Find( "core" ).GetComponent( "SGGameLogic" );
            }
            if( GameUtils == null )
            {
                GameUtils = (SGGameUtils)GameObject.Find( "core" ).GetComponent( "SGGameUtils" );
            }
            if( DeviceSpecific == null )
            {
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find( "device" ).GetComponent( "SGDeviceSpecific" );
            }

            // Load animation array
            if( l_hTransitionAnimation2DArray == null )
            {
                // Load order fixes the index: 0 idle, 1 caught, 2 fall, matching TRANSANIM_IDLE,
                // TRANSANIM_CAUGHT and TRANSANIM_FALL.
                l_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[TRANSANIM_COUNT];
                l_hTransitionAnimation2DArray[0] = GameUtils.CreateSGTransitionAnimation2DViaResource( "myling", "idle" );
                l_hTransitionAnimation2DArray[1] = GameUtils.CreateSGTransitionAnimation2DViaResource( "myling", "caught" );
                l_hTransitionAnimation2DArray[2] = GameUtils.CreateSGTransitionAnimation2DViaResource( "myling", "fall" );
            }

            // Create instance
            m_nIndex = nIndex;
            // The puzzle root must exist before any myling is built, because the new instance is
            // parented under it.
            GameObject hPuzzleRoot = GameObject.Find( "gameworld/puzzle" );
            // The prefab name comes from the index; index 0 loads "pfMyling0" and the object is
            // renamed "myling0".
            m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource( "pfMyling" + nIndex.ToString() );
            m_hInst.hTransform.parent = hPuzzleRoot.transform;
            m_hInst.hGameObject.name = "myling" + nIndex;
            // The chained assignment stores the same scale as the initial scale and as the live
            // scale, so Reset can later restore the live scale from the initial one.
            m_hInst.vTransitionInitialScale = m_hInst.hTransitionData.vScale = new Vector3( MYLING_SCALE_X, MYLING_SCALE_Y, 1.0f );
            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;

            // Register new special zone
            m_nSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle( 8 );

            // This object is reused every frame as the output of the transition animation, so it
            // is allocated once here.
            m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
        }

        //
        // Functions
        //
        public virtual void Reset()
        {
            // Returns the myling to its starting state and starting room. It also restores the
            // transform that the instance's initial position and scale describe, which a subclass
            // constructor must have set beforehand.
            m_nState = MS_Puzzle;
            m_nVisibilityState = VS_Hidden;
            m_fStateTime = 0.0f;
            m_fScrollOffset = 0f;
            m_fCurrentAlpha = 0.0f;
            m_fCurrentVoiceVolume = 0.0f;
            m_fCurrentScaleFactor = 1f;
            m_fTimeSinceTrailSpawn = 0.0f;
            // The current room returns to the initial room, so after a reset the myling is again
            // inside the room it started in.
            m_nCurrentRoomIndex = m_nInitialRoomIndex;
            m_fReturnTotalTime = 0.0f;
            m_bReturnInitiated = false;
            m_bCameraFollowInitiated = false;
            m_nCurrentSpriteAnimState = SPRITEANIM_PASSIVE;
            m_hCurrentTransitionData.Reset();
            m_nCurrentTransitionAnimState = (-1);
            GameUtils.GameObjectHandler.StopSpriteAnimation( m_nSpriteAnimIndex );
            // Restores the live scale from the initial copy, which undoes any scale change applied
            // since construction.
            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale = m_hInst.vTransitionInitialScale;
            m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition = m_hInst.vTransitionInitialPos;
            // Syncing the target x with the restored position stops the follow lerp in Update from
            // sliding the myling back toward an old target.
            m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
            // Stops the shared hold loop and this myling's own voice, whose id is
            // SFX_MYLING_VOICE_01 offset by the index.
            GameLogic.StopGameAudio( SFX_MYLING_HOLD, true );
            GameLogic.StopGameAudio( SFX_MYLING_VOICE_01 + m_nIndex, true );
        }

        /// <summary>
        /// Re-bases the myling when the active room changes. It can return to Found, shift by the
        /// difference in scroll offsets, move along while caught, or hide at once.
        /// </summary>
        public virtual void OnChangeActiveRoom( int nRoomIndex )
        {
            // After a completed return, room changes are ignored.
            if( m_nState == MS_ReturnCompleted )
            {
                return;
            }
            // Scroll offset of the room being entered. The branches below use it to convert
            // between room-relative and scrolled positions.
            float fScrollOffset = GameLogic.GetRoomScrollOffsetX( nRoomIndex );

            // Moving back to initial room while escaping
            if( m_nState == MS_Escape && m_nInitialRoomIndex == nRoomIndex )
            {
                // GotoState(MS_Found) reads m_fScrollOffset to place the myling at its escaped
                // position, so the offset has to be stored first.
                m_fScrollOffset = fScrollOffset;
                GotoState( MS_Found );
            }
            // Moving back to room that we're still on
            else if( m_nCurrentRoomIndex == nRoomIndex )
            {
                // Adds the change in scroll offset to x. For example, a stored offset of 200 and a
                // new offset of -300 move x by -500, so the myling keeps its place within the
                // room.
                m_hInst.hTransitionData.vPosition.x += fScrollOffset - m_fScrollOffset;
                m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
                m_fScrollOffset = fScrollOffset;
                m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
            }
            // Escaping
            else if( m_nState == MS_Caught )
            {
                // A caught myling is carried along by the player, so it now belongs to the entered
                // room. Its position is left to the touch-follow code in Update.
                m_nCurrentRoomIndex = nRoomIndex;
                m_fScrollOffset = fScrollOffset;
            }
            // Hide myling if we're not in any of those cases
            else
            {
                // Hides at once without the VS_Hide fade and stops the sprite animation. If the
                // myling is already Hidden, this changes nothing.
                m_fCurrentAlpha = 0f;
                m_nVisibilityState = VS_Hidden;
                GameUtils.GameObjectHandler.StopSpriteAnimation( m_nSpriteAnimIndex );
            }

            // Stop tears sound
            if( m_nState <= MS_Found && GameLogic.GetActiveRoomIndex() != m_nInitialRoomIndex )
            {
                m_fCurrentVoiceVolume = 0f;
                GameLogic.StopGameAudio( SFX_MYLING_VOICE_01 + m_nIndex, true );
            }
        }

        public bool IsFound()
        {
            // True from Found onward, which includes Caught, Escape, Return and ReturnCompleted.
            return m_nState >= MS_Found;
        }

        public bool IsCatchable()
        {
            // Catching needs all three conditions: fully faded in, in the Found state, and the
            // touch with id 8 inside this myling's zone. A fading-in myling therefore cannot be
            // caught yet.
            return m_nVisibilityState == VS_Visible && m_nState == MS_Found && GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone( 8, m_nSpecialZoneIndex );
        }

        public bool IsReturnCompleted()
        {
            return m_nState == MS_ReturnCompleted;
        }

        /// <summary>
        /// Virtual so a subclass can redefine which room counts as active for the position and
        /// visibility logic in Update.
        /// </summary>
        protected virtual bool IsInsideActiveRoom()
        {
            return m_nCurrentRoomIndex == GameLogic.GetActiveRoomIndex();
        }

        public int GetSpecialZoneIndex()
        {
            return m_nSpecialZoneIndex;
        }

        public float GetCurrentPosX()
        {
            // Reads the live transition position, not the transform, so the transition animation's
            // per-frame offsets are not included.
            return m_hInst.hTransitionData.vPosition.x;
        }

        public float GetCurrentPosY()
        {
            return m_hInst.hTransitionData.vPosition.y;
        }

        /// <summary>
        /// Only x and y change; z stays at the value the vector already holds.
        /// </summary>
        public void UpdateReturnTargetPos( float fX, float fY )
        {
            m_vReturnTargetPos.x = fX;
            m_vReturnTargetPos.y = fY;
        }

        /// <summary>
        /// Places the myling directly at the given point, fully visible, with the caught transition
        /// animation selected. m_nState and m_fStateTime are not changed here.
        /// </summary>
        public void OnCaughtInCompanion( float fX, float fY )
        {
            m_nVisibilityState = VS_Visible;
            m_fCurrentAlpha = 1f;
            m_fTimeSinceTrailSpawn = 0f;
            m_nCurrentSpriteAnimState = SPRITEANIM_IDLE;
            m_nCurrentTransitionAnimState = TRANSANIM_CAUGHT;
            // Set position and alpha as if we just returned from changing active room
            m_nCurrentRoomIndex = GameLogic.GetActiveRoomIndex();
            m_fScrollOffset = GameLogic.GetActiveRoomScrollOffsetX();
            m_hInst.hTransitionData.vPosition.x = fX;
            m_hInst.hTransitionData.vPosition.y = fY;
            m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
            // The lazy lookup is needed because this path can run before the myling has ever
            // passed through VS_Show in Update.
            if( m_nSpriteAnimIndex == (-1) )
            {
                m_nSpriteAnimIndex = GameUtils.GameObjectHandler.GetListIndexOfSpriteAnimationObject( m_hInst.hGameObject );
            }
            GameUtils.GameObjectHandler.PlaySpriteAnimation( m_nSpriteAnimIndex, m_nCurrentSpriteAnimState, false );
            // The mesh alpha becomes 1 × MYLING_ALPHA = 0.75 immediately instead of fading in.
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hInst, Mathf.Clamp01( m_fCurrentAlpha ) * MYLING_ALPHA );
        }

        /// <summary>
        /// The entry work for each state reads m_nState as the previous state, because the new
        /// state is stored only after the switch. The Escape, Found and ReturnCompleted branches
        /// depend on that order.
        /// </summary>
        public void GotoState( int nState )
        {
            switch( nState )
            {
                case MS_Puzzle:
                {
                    // Puzzle has no transition animation, and the sprite goes back to passive.
                    m_nCurrentTransitionAnimState = (-1);
                    m_nCurrentSpriteAnimState = SPRITEANIM_PASSIVE;
                }
                break;
                case MS_Found:
                {
                    // Set variables if we escaped
                    if( m_nState == MS_Escape )
                    {
                        // Coming back from Escape, the myling returns to its initial room at the
                        // escaped position plus the current scroll offset. For example, the
                        // windmill's escaped x of -80 with an offset of 1024 gives 944.
                        m_nCurrentRoomIndex = m_nInitialRoomIndex;
                        m_hInst.hTransitionData.vPosition = m_vEscapedPos;
                        m_hInst.hTransitionData.vPosition.x += m_fScrollOffset;
                        m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
                        m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
                        // The effect is spawned only if the player is looking at that room.
                        if( GameLogic.GetActiveRoomIndex() == m_nCurrentRoomIndex )
                        {
                            GameLogic.EffectHandler.SpawnEffect( 15, m_hInst.hTransform.position.x, m_hInst.hTransform.position.y );
                        }
                    }
                    m_nCurrentSpriteAnimState = SPRITEANIM_IDLE;
                    m_nCurrentTransitionAnimState = TRANSANIM_IDLE;
                }
                break;
                case MS_Caught:
                {
                    // Set local position so it will appear to be at origo
                    m_hInst.hTransitionData.vPosition.z = -45f;
                    m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
                    m_nCurrentTransitionAnimState = TRANSANIM_CAUGHT;
                    // Start sounds
                    if( !GameLogic.IsGameAudioPlaying( SFX_MYLING_HOLD ) )
                    {
                        GameLogic.PlayGameAudio( SFX_MYLING_HOLD, true );
                    }
                    GameLogic.PlayGameAudio( SFX_MYLING_CATCH, false );
                    // Catching silences the tears voice and zeroes its smoothed volume.
                    m_fCurrentVoiceVolume = 0f;
                    GameLogic.StopGameAudio( SFX_MYLING_VOICE_01 + m_nIndex, true );
                }
                break;
                case MS_Escape:
                {
                    m_nCurrentTransitionAnimState = (-1);
                    m_nCurrentSpriteAnimState = SPRITEANIM_GHOST;
                    // Start sounds
                    if( m_nState == MS_Caught )
                    {
                        GameLogic.StopGameAudio( SFX_MYLING_HOLD, true );
                        GameLogic.PlayGameAudio( SFX_MYLING_ESCAPE, false );
                        GameLogic.EffectHandler.SpawnEffect( 14, m_hInst.hTransform.position.x, m_hInst.hTransform.position.y );
                    }
                    // Reset scale
                    else
                    {
                        // Only index 0 is rescaled. The live scale goes back to the initial scale,
                        // which drops the 0.8 factor the windmill subclass applies, for example
                        // from 76.8 × 102.4 back to 96 × 128.
                        if( m_nIndex == 0 )
                        {
                            m_hInst.hTransitionData.vScale.x = m_hInst.vTransitionInitialScale.x;
                            m_hInst.hTransitionData.vScale.y = m_hInst.vTransitionInitialScale.y;
                            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
                        }
                    }
                }
                break;
                case MS_Return:
                {
                    // Clearing both flags makes Update capture a fresh start position and
                    // duration, and allows one camera-follow request during this return.
                    m_bReturnInitiated = false;
                    m_bCameraFollowInitiated = false;
                    m_nCurrentSpriteAnimState = SPRITEANIM_IDLE;
                    m_nCurrentTransitionAnimState = TRANSANIM_IDLE;
                    GameLogic.EffectHandler.SpawnEffect( 16, m_hInst.hTransform.position.x, m_hInst.hTransform.position.y );
                }
                break;
                case MS_ReturnCompleted:
                {
                    // Start sounds
                    if( m_nState == MS_Return )
                    {
                        GameLogic.StopGameAudio( SFX_MYLING_HOLD, true );
                        GameLogic.PlayGameAudio( SFX_MYLING_RETURN, false );
                        GameLogic.EffectHandler.SpawnEffect( 10 + m_nIndex, m_hInst.hTransform.position.x, m_hInst.hTransform.position.y );
                    }
                    m_nCurrentTransitionAnimState = (-1);
                    m_nCurrentSpriteAnimState = SPRITEANIM_PASSIVE;
                    // Snaps to the return target and writes the live scale, position and rotation
                    // to the transform. This removes any transition animation offsets still on the
                    // transform.
                    m_hInst.hTransitionData.vPosition = m_vReturnTargetPos;
                    m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
                    m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
                    m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
                    m_hInst.hTransform.localRotation = m_hInst.hTransitionData.qRotation;
                }
                break;
            }

            m_nState = nState;
            m_fStateTime = 0.0f;
            // Changes the sprite only in Show or Visible. In those states the index has already
            // been looked up, either by the VS_Show branch in Update or by OnCaughtInCompanion.
            // Otherwise the VS_Show branch starts it later.
            if( m_nVisibilityState > VS_Hide )
            {
                GameUtils.GameObjectHandler.PlaySpriteAnimation( m_nSpriteAnimIndex, m_nCurrentSpriteAnimState, false );
            }
        }

        public virtual float GetVoiceVolume()
        {
            // Uses the same condition as ProcessDynamicSounds, so the reported volume is zero
            // whenever that method stops updating the voice.
            if( m_nState <= MS_Found && GameLogic.GetActiveRoomIndex() == m_nInitialRoomIndex && GameLogic.EpisodeHandler.IsMylingTearsVisible() )
            {
                return m_fCurrentVoiceVolume * GameLogic.GetRoomTransitionEarlyFadeValue();
            }
            else
            {
                return 0f;
            }
        }

        /// <summary>
        /// Keeps the looping tears voice running with a distance-based volume and stereo panning
        /// while the myling is uncaught in its own room and the tears are visible.
        /// </summary>
        protected virtual void ProcessDynamicSounds( float fDeltaTime )
        {
            if( m_nState <= MS_Found && GameLogic.GetActiveRoomIndex() == m_nInitialRoomIndex && GameLogic.EpisodeHandler.IsMylingTearsVisible() )
            {
                // (Re)start tears sound if it is stopped
                if( !GameLogic.IsGameAudioPlaying( SFX_MYLING_VOICE_01 + m_nIndex ) )
                {
                    GameLogic.PlayGameAudio( SFX_MYLING_VOICE_01 + m_nIndex, true );
                }
                // Update volume and panning
                float fNewVolume = GameLogic.GetDistanceBasedVolume( m_hInst.hTransitionData.vPosition.x, MYLING_VOICE_VOLUME_DISTANCE );
                // Smooths the volume. The factor is dt × 8, so at dt = 0.016 it closes about 12.8%
                // of the gap per frame, and at dt of 0.125 or more it jumps straight to the
                // target.
                m_fCurrentVoiceVolume = Mathf.Lerp( m_fCurrentVoiceVolume, fNewVolume, Mathf.Clamp01( fDeltaTime * 8.0f ) );
                GameLogic.SetGameAudioVolume( SFX_MYLING_VOICE_01 + m_nIndex, m_fCurrentVoiceVolume * GameLogic.GetRoomTransitionEarlyFadeValue() );
                // Panning uses a distance of 1024 and is then clamped to ±0.6, so the voice never
                // pans fully to one side.
                float fNewPanning = GameLogic.GetDistanceBasedPanning( m_hInst.hTransitionData.vPosition.x, 1024f );
                GameLogic.SetGameAudioPanning( SFX_MYLING_VOICE_01 + m_nIndex, Mathf.Clamp( fNewPanning, (-0.6f), 0.6f ) );
            }
        }

        /// <summary>
        /// Advances one frame in four stages: position, visibility fade, state timers, then sounds.
        /// fDeltaScrollOffset is the change in the room scroll since the previous frame.
        /// </summary>
        public virtual void Update( float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset )
        {
            // Hide instance when myling has returned
            if( m_nState == MS_ReturnCompleted )
            {
                // A completed myling is hidden without a fade. Skipping the rest also stops state
                // time, trails and dynamic sounds.
                if( m_nVisibilityState > VS_Hide )
                {
                    m_fCurrentAlpha = 0f;
                    m_nVisibilityState = VS_Hidden;
                    GameUtils.GameObjectHandler.StopSpriteAnimation( m_nSpriteAnimIndex );
                }

                // Skip rest of the update
                return;
            }

            // Update state time
            m_fStateTime += fDeltaTime;

            // Update position
            if( IsInsideActiveRoom() )
            {
                // Keeps the stored offset current, so OnChangeActiveRoom can later compute the
                // shift when coming back to this room.
                m_fScrollOffset = fScrollOffset;
                // Return state
                if( m_nState == MS_Return )
                {
                    // During the return flight the start point moves with the scroll, so the lerp
                    // in the Return state below travels along with the room.
                    m_vReturnStartPos.x += fDeltaScrollOffset;
                }
                // Follow scrolling
                else if( m_nState != MS_Caught )
                {
                    // The target moves by the scroll delta and the position eases toward it. With
                    // a factor of dt × 32, a frame at dt = 0.016 covers about 51% of the gap, and
                    // any dt of 1/32 or more snaps to the target.
                    m_fTargetPositionX += fDeltaScrollOffset;
                    m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(
                        m_hInst.hTransitionData.vPosition.x,
                        m_fTargetPositionX,
                        Mathf.Clamp01( fDeltaTime * 32f )
                        );
                    m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
                }
                // Caught state
                else if( m_nState == MS_Caught )
                {
                    // Follow touch
                    float fNormalizedInputPosX = GameLogic.ConvertNormScreenPosXToWorldPosX(GameUtils.InputHandler.GetNormalizedSpecialTouchPositionX( 8 ));
                    float fNormalizedInputPosY = GameLogic.ConvertNormScreenPosYToWorldPosY(GameUtils.InputHandler.GetNormalizedSpecialTouchPositionY( 8 ));
                    m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(
                        m_hInst.hTransitionData.vPosition.x,
                        fNormalizedInputPosX,
                        Mathf.Clamp01( fDeltaTime * 4f )
                        );
                    m_hInst.hTransitionData.vPosition.y = Mathf.Lerp(
                        m_hInst.hTransitionData.vPosition.y,
                        fNormalizedInputPosY + DeviceSpecific.MYLING_CAUGHT_OFFSET_Y,
                        Mathf.Clamp01( fDeltaTime * 4f )
                        );
                    // The raw touch delta for this frame is added on top of the slow lerp, so
                    // quick drags move the myling at once while it keeps settling toward the
                    // finger.
                    m_hInst.hTransitionData.vPosition.x += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaX( 8 ) * DeviceSpecific.GAMESCENE_WIDTH;
                    m_hInst.hTransitionData.vPosition.y += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaY( 8 ) * DeviceSpecific.GAMESCENE_HEIGHT;

                    // Clamp position
                    m_hInst.hTransitionData.vPosition.x = Mathf.Clamp( 
                        m_hInst.hTransitionData.vPosition.x,
                        (-DeviceSpecific.GAMESCENE_HALFWIDTH + 20f),
                        (DeviceSpecific.GAMESCENE_HALFWIDTH - 20f)
                        );
                    m_hInst.hTransitionData.vPosition.y = Mathf.Clamp(
                        m_hInst.hTransitionData.vPosition.y,
                        -176f,
                        176f
                        );
                    m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
                    // Syncing the target x means that if the myling leaves Caught, the follow lerp
                    // starts from where it was dropped.
                    m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
                }
                // The animation output is added to the base position and multiplied into the base
                // scale, then written only to the transform. The live transition data stays
                // untouched, so the offsets do not build up from frame to frame.
                if( m_nCurrentTransitionAnimState != (-1) )
                {
                    l_hTransitionAnimation2DArray[m_nCurrentTransitionAnimState].ApplyValues( m_fStateTime, m_hCurrentTransitionData, true );
                    m_hCurrentTransitionData.vPosition.x += m_hInst.hTransitionData.vPosition.x;
                    m_hCurrentTransitionData.vPosition.y += m_hInst.hTransitionData.vPosition.y;
                    m_hCurrentTransitionData.vPosition.z = m_hInst.hTransitionData.vPosition.z;
                    m_hCurrentTransitionData.vScale.x *= m_hInst.hTransitionData.vScale.x;
                    m_hCurrentTransitionData.vScale.y *= m_hInst.hTransitionData.vScale.y;
                    m_hInst.hTransform.localScale = m_hCurrentTransitionData.vScale;
                    m_hInst.hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                    m_hInst.hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                }
                // Hide while escaping, otherwise show
                if( m_nState == MS_Escape )
                {
                    if( m_nVisibilityState > VS_Hide )
                    {
                        m_nVisibilityState = VS_Hide;
                    }
                }
                else if( m_nVisibilityState < VS_Show )
                {
                    if( m_nState != MS_Puzzle || !m_bHiddenWhenNotFound )
                    {
                        m_nVisibilityState = VS_Show;
                    }
                }
            }
            else if( m_nVisibilityState > VS_Hide )
            {
                // Outside the active room a visible myling fades out, and a hidden one stays
                // hidden.
                m_nVisibilityState = VS_Hide;
            }

            // Update visibility
            // Fade
            switch( m_nVisibilityState )
            {
                case VS_Hide:
                {
                    // Fades out at 16 per second, so full alpha reaches zero in about 0.0625 s.
                    // After that the sprite animation stops and the state becomes Hidden.
                    m_fCurrentAlpha -= fDeltaTime * 16f;
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hInst, Mathf.Clamp01( m_fCurrentAlpha ) * MYLING_ALPHA );
                    if( m_fCurrentAlpha < 0f )
                    {
                        m_fCurrentAlpha = 0f;
                        m_nVisibilityState = VS_Hidden;
                        GameUtils.GameObjectHandler.StopSpriteAnimation( m_nSpriteAnimIndex );
                    }
                }
                break;
                case VS_Show:
                {
                    // The sprite index is looked up the first time the myling is shown.
                    if( m_nSpriteAnimIndex == (-1) )
                    {
                        m_nSpriteAnimIndex = GameUtils.GameObjectHandler.GetListIndexOfSpriteAnimationObject( m_hInst.hGameObject );
                    }
                    GameUtils.GameObjectHandler.PlaySpriteAnimation( m_nSpriteAnimIndex, m_nCurrentSpriteAnimState, false );
                    // Fades in at 4 per second, so it takes about 0.25 s to reach Visible. The
                    // sprite animation is re-issued each frame during the fade.
                    m_fCurrentAlpha += fDeltaTime * 4f;
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hInst, Mathf.Clamp01( m_fCurrentAlpha ) * MYLING_ALPHA );
                    if( m_fCurrentAlpha > 1f )
                    {
                        m_fCurrentAlpha = 1f;
                        m_nVisibilityState = VS_Visible;
                    }
                }
                break;
                case VS_Visible:
                {
                    // Spawn trail
                    m_fTimeSinceTrailSpawn += fDeltaTime;
                    // No trails while escaping. During a room transition only a caught myling
                    // spawns them. The timer resets whenever spawning is allowed, but Puzzle
                    // spawns nothing, so no backlog builds up.
                    if( m_fTimeSinceTrailSpawn > MYLING_TIME_BETWEEN_TRAILSPAWN && m_nState != MS_Escape )
                    {
                        if( !GameLogic.IsRoomTransitionInProgress() || m_nState == MS_Caught )
                        {
                            m_fTimeSinceTrailSpawn = 0f;
                            if( m_nState != MS_Puzzle )
                            {
                                // Effect ids are offset by the myling index, so each myling spawns
                                // its own trail effect.
                                GameLogic.EffectHandler.SpawnEffect( 6 + m_nIndex, m_hInst.hTransform.position.x, m_hInst.hTransform.position.y );
                            }
                        }
                    }
                }
                break;
            }

            // Update state
            switch( m_nState )
            {
                case MS_Puzzle:
                {
                }
                break;
                case MS_Found:
                {
                }
                break;
                case MS_Caught:
                {
                }
                break;
                case MS_Escape:
                {
                    // Restore state when timer has passed
                    if( m_fStateTime > 1.0f && !GameLogic.IsRoomTransitionInProgress() && GameLogic.GetActiveRoomIndex() == m_nInitialRoomIndex )
                    {
                        GotoState( MS_Found );
                    }
                }
                break;
                case MS_Return:
                {
                    if( !m_bReturnInitiated )
                    {
                        // On the first Return frame, the start position and duration are captured.
                        // The duration is the distance divided by the return velocity, with a
                        // two-second floor. For example, a 1024-unit gap takes 4 s, and a 300-unit
                        // gap gets 2 s instead of about 1.17 s.
                        m_vReturnStartPos = m_hInst.hTransitionData.vPosition;
                        m_fReturnTotalTime = Mathf.Max( Mathf.Abs( m_vReturnStartPos.x - m_vReturnTargetPos.x ) / MYLING_RETURNED_SCROLL_VELOCITY, 2.0f );
                        m_bReturnInitiated = true;
                    }
                    else
                    {
                        // Update position
                        float fInterpolator = GameUtils.GetSmoothInterpolator( m_fStateTime / m_fReturnTotalTime );
                        // The position follows a smoothed interpolator from the start to the
                        // target. The same interpolator fades the hold loop from 1 down to 0.
                        m_hInst.hTransitionData.vPosition = Vector3.Lerp( m_vReturnStartPos, m_vReturnTargetPos, fInterpolator );
                        m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
                        float fNewVolume = 1.0f - fInterpolator;
                        GameLogic.SetGameAudioVolume( SFX_MYLING_HOLD, fNewVolume );
                        // Smoothly switch transition to follow camera update
                        if( !m_bCameraFollowInitiated )
                        {
                            // Requested at most once per return: when the active room's scroll
                            // offset drops below 500, or when x passes 15% of the scene's
                            // half-width.
                            if( GameLogic.GetActiveRoomScrollOffsetX() < 500f || m_hInst.hTransitionData.vPosition.x > ( DeviceSpecific.GAMESCENE_HALFWIDTH * 0.15f ) )
                            {
                                m_bCameraFollowInitiated = true;
                                GameLogic.RequestCutscene( -271f );
                            }
                        }
                        // Restore state when timer has passed
                        if( m_fStateTime > m_fReturnTotalTime )
                        {
                            GotoState( MS_ReturnCompleted );
                        }
                    }
                }
                break;
            }

            // Process sounds that are updated dynamically
            ProcessDynamicSounds( fDeltaTime );
        }
    }

    public partial class SGWindMillMyling : SGMyling
    {
        //
        // Constants
        //
        private const int		TEAR_COUNT = 3;
        /// <summary>
        /// Constants for the windmill variant, which keeps three tears.
        /// </summary>
        private const float		DEFAULT_CLOTH_LENGTH = 96f;
        private const float		CATCHABLE_THRESHOLD_POS_Y = 180f;

        //
        // Members
        //
        private bool	m_bJingleWhenVisible = true;
        /// <summary>
        /// Per-instance state for the cloth swing and scale restore, cleared by Reset and partly by
        /// OnChangeActiveRoom.
        /// </summary>
        private bool	m_bGrabInProgress;
        private bool	m_bRestoreScale;
        private float	m_fTimeSinceRestoreScale;
        private float	m_fCurrentClothLength;
        private float	m_fCurrentClothRotation;
        private float	m_fDeltaResetRotation;
        private float	m_fTimeSinceResetRotation;
        private bool	m_bWindmillTransitionInProgress;
        private Vector2 m_vClothPivotPoint = Vector2.zero;
        private Vector2 m_vClothAttachPoint = Vector2.zero;
        private SGDampedSpring m_hClothLengthDamper;
        private SGMylingTear[] m_hTearArray;
        private SGGameUtils.SGGameObject m_hCloth;
        private SGGameUtils.SGGameObject m_hWingPin;
        private SGWindmillRoom m_hWindmillRoomInstance;

        //
        // C'tor/D'tor
        //
        public SGWindMillMyling()
            : base( 0 )
        {
            // The windmill myling is index 0, so it loads "pfMyling0" and uses the first voice. It
            // starts and belongs in room 15.
            m_nInitialRoomIndex = m_nCurrentRoomIndex = 15;
            m_vInitialPos.x = 0f;
            m_vInitialPos.y = 0f;
            // Escaped position, used by GotoState(MS_Found) plus the room's scroll offset when the
            // myling comes back from Escape.
            m_vEscapedPos.x = -80f;
            m_vEscapedPos.y = 80f;
            // Also stores the initial position on the instance, which base Reset restores on every
            // reset.
            m_hInst.hTransform.localPosition = m_hInst.vTransitionInitialPos = m_hInst.hTransitionData.vPosition = m_vInitialPos;
            // The live scale is 0.8 of the base scale, 96 × 128 becoming 76.8 × 102.4. The initial
            // scale stays 96 × 128.
            m_fCurrentScaleFactor = 0.8f;
            m_hInst.hTransitionData.vScale.x *= m_fCurrentScaleFactor;
            m_hInst.hTransitionData.vScale.y *= m_fCurrentScaleFactor;
            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
            m_hClothLengthDamper.Init( 48f, 20f, 2000f, 150f, 0.5f );
            
            // The cast requires the room instance at the initial index to be an SGWindmillRoom.
            // Otherwise the cast throws at construction.
            m_hWindmillRoomInstance = (SGWindmillRoom)GameLogic.GetRoomInstance( m_nInitialRoomIndex );
            m_hWingPin = m_hWindmillRoomInstance.GetWingPinInstance();
            
            // Create cloth
            m_hCloth = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource( "pfMyling0_Cloth" );
            // Parenting to the wing pin makes the cloth follow the pin's transform.
            m_hCloth.hTransform.parent = m_hWingPin.hTransform;
            m_hCloth.hGameObject.name = "cloth";
            m_hCloth.vTransitionInitialPos = m_hCloth.hTransitionData.vPosition = Vector3.zero;
            m_hCloth.vTransitionInitialScale = m_hCloth.hTransitionData.vScale = new Vector3(32f,112f,1.0f);
            m_hCloth.hTransform.localScale = m_hCloth.hTransitionData.vScale;
            m_hCloth.hTransform.localPosition = m_hCloth.hTransitionData.vPosition;
            // Moves the cloth mesh pivot by -0.38 in y relative to the mesh.
            GameUtils.GameObjectHandler.MoveMeshPivot( m_hCloth.hMesh, new Vector3( 0.0f, -0.38f, 0.0f ) );
            
            // Create tears
            m_hTearArray = new SGMylingTear[ TEAR_COUNT ];
            for( int i = 0; i < TEAR_COUNT; ++i )
            {
                m_hTearArray[i] = new SGMylingTear();
            }
            
            // Replaces the passive sprite state, so the first time the myling is shown it plays
            // idle.
            m_nCurrentSpriteAnimState = SPRITEANIM_IDLE;
        }

        //
        // Functions
        //
        public override void Reset()
        {
            // base.Reset must run first: it restores the initial scale, so the 0.8 factor below
            // applies once per reset, giving 76.8 × 102.4 each time instead of compounding.
            base.Reset();
            m_bRestoreScale = false;
            m_bGrabInProgress = false;
            m_bJingleWhenVisible = true;
            m_bWindmillTransitionInProgress = false;
            m_fDeltaResetRotation = 0f;
            m_fCurrentClothLength = 0f;
            m_fCurrentClothRotation = 0f;
            m_fTimeSinceRestoreScale = 0f;
            m_fTimeSinceResetRotation = 0f;
            m_hClothLengthDamper.Reset();
            m_fCurrentScaleFactor = 0.8f;
            m_hInst.hTransitionData.vScale.x *= m_fCurrentScaleFactor;
            m_hInst.hTransitionData.vScale.y *= m_fCurrentScaleFactor;
            m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
            // The cloth and tears start hidden. OnChangeActiveRoom shows the cloth when the
            // windmill room becomes active.
            m_hCloth.hRenderer.enabled = false;
            for(int i = 0; i < TEAR_COUNT; ++i )
            {
                m_hTearArray[i].Hide();
            }
            // Overrides the passive state that base.Reset sets.
            m_nCurrentSpriteAnimState = SPRITEANIM_IDLE;
        }

        public override void OnChangeActiveRoom( int nRoomIndex )
        {
            // Runs the shared room logic first. The cloth and tears then follow whether the
            // windmill room is now the active one.
            base.OnChangeActiveRoom( nRoomIndex );

            if( m_nInitialRoomIndex == GameLogic.GetActiveRoomIndex() )
            {
                m_hCloth.hRenderer.enabled = true;
            }
            else
            {
                // Leaving the windmill room resets the cloth's spring and rotation and hides every
                // tear, so the cloth starts at rest on return.
                m_hClothLengthDamper.Reset();
                m_fDeltaResetRotation = 0f;
                m_fCurrentClothRotation = 0f;
                m_fTimeSinceResetRotation = 0f;
                m_hCloth.hRenderer.enabled = false;
                for(int i = 0; i < TEAR_COUNT; ++i )
                {
                    m_hTearArray[i].Hide();
                }
            }
        }
    }
}
