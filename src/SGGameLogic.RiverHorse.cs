/*
 * Runs one frame of the river horse episode. It first decides whether the current touch has
 * grabbed the chariot, and the result, m_bChariotTouchInProgress, is read later in the same frame.
 * Then it takes one of two paths: the prologue, while the episode is inactive, or the active
 * phase. Both paths let the player spin the kiln hatch in room 27 with momentum and bounces, and
 * push the chariot in room 11. The active phase adds the two kiln locks and their keys, the
 * windmill gear and its ghost, the chariot ghost sequence, and the m_nState machine that drives
 * the river horse, the mylings and the myling fires. Progress bits in m_nPuzzleFlags are persisted
 * through GameLogic.SaveProgress as each one is earned.
 */
using UnityEngine;

//  *** SGRiverHorseEpisode class ***
/////////////////////////////////////////////////////////////////////////////////////////
public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGRiverHorseEpisode : SGEpisode
	{
		/// <summary>
		/// fDeltaTime is the frame time in seconds. fScrollOffset places the chariot ghost and sets
		/// the chariot's on-screen threshold. fDeltaScrollOffset is only passed on to the child
		/// Update calls.
		/// </summary>
		public override void Update( float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset )
		{
			// Reused for several unrelated per-frame booleans: the chariot grab starting, a lock
			// being past its key threshold, and the special touch being held.
			bool bWasTouchInProgress;
			Rect kChariotTouchRect;
			int i, iTemp;
			float fAngle, fOldAngle;
			float fTempPos, fTempRotation;
			float fTempNewPos, fTempNewRotation, fTempNewVelocity;
			float fTempFloat, fTempVolume;
			int iTempNewAnimFrame;

			float fTempX1, fTempX2, fTempY2;

			// Update touch handling for the chariot
			if( ( GameLogic.GetActiveRoomIndex() == 11 ) && ( GameUtils.InputHandler.IsTouchInProgress() ) )
			{
				// A touch can only take the chariot on a fresh press or while it is already
				// holding it. For example, a press that starts off the chariot sets the
				// release-required flag, so sliding onto the chariot later does nothing until the
				// finger lifts.
				if( !m_bChariotTouchReleaseRequired || m_bChariotTouchInProgress )
				{
					// True when the chariot was not held last frame, so together with the new hit
					// test it detects the frame a grab begins.
					bWasTouchInProgress = !m_bChariotTouchInProgress;
					// The grab is cleared and re-tested every frame, so the chariot is let go as
					// soon as the finger leaves its rectangle.
					m_bChariotTouchInProgress = false;

					// Chariot (Old)
					if( ( m_nState != 3 ) && ( GameLogic.EpisodeHandler.IsChariotVisible() ) && ( ( (uint)m_nPuzzleFlags & FLAG_OLDCHARIOT_SHOW_ONCE ) != 0 || IsEpisodeFinished() ) )
					{
						// Only chariot states 0 and 3 accept a grab. During the automatic
						// roll-back (1) and the ghost fade (2) touches are ignored.
						switch( m_nChariotState )
						{
						case 0:
						case 3:
							// The hit area is anchored to chariot part 0 and is offset from it.
							// With part 0 at (50, 10) it covers x from -50 to 350 and y from -70
							// to 160.
							kChariotTouchRect = new Rect();
							kChariotTouchRect.x = m_hChariotPartArray[0].hTransitionData.vPosition.x - 100f;
							kChariotTouchRect.y = m_hChariotPartArray[0].hTransitionData.vPosition.y - 80f;
							kChariotTouchRect.width = 400f;
							kChariotTouchRect.height = 230f;
							
							m_bChariotTouchInProgress = kChariotTouchRect.Contains( GameLogic.GetInputWorldPos() );
							break;
						}
					}

					// The touch sound plays only on the first frame of a grab, not for every frame
					// the chariot is held.
					if( bWasTouchInProgress && m_bChariotTouchInProgress )
					{
						GameLogic.PlayGameAudio( SFX_CHARIOT_TOUCH, false );
					}
				}

				// Set on every frame with a touch down, so the next grab needs a release first.
				m_bChariotTouchReleaseRequired = true;
			}
			else
			{
				// With no touch, or outside room 11, both flags clear so that the next press is
				// able to grab.
				m_bChariotTouchInProgress = false;
				m_bChariotTouchReleaseRequired = false;
			}


			/////////////////////////////////////////
			/////////////////////////////////////////
			/////////////////////////////////////////
			// Prologue phase
			if( !IsEpisodeActive() )
			{
				// Update Kiln features
				if( !m_hKilnInsideInst.IsKilnInsideHidden() )
				{
					// In the prologue, kiln parts 1 to 4 (the locks and keys) are hidden, and only
					// the hatch, part 0, responds.
					for( i = 1; i < 5; ++i )
						m_hKilnPartArray[i].hRenderer.enabled = false;

					if( GameLogic.GetActiveRoomIndex() == 27 )	// In storeroom
					{
						// The hatch hit area spans the full rendered width of part 0 and runs from
						// y -84 to 84.
						Rect kTouchRectRotateKilnHatch;
						kTouchRectRotateKilnHatch = new Rect();
						kTouchRectRotateKilnHatch.x = m_hKilnPartArray[0].hRenderer.bounds.min.x;
						kTouchRectRotateKilnHatch.y = -84f;
						kTouchRectRotateKilnHatch.width = Mathf.Abs( m_hKilnPartArray[0].hRenderer.bounds.max.x - m_hKilnPartArray[0].hRenderer.bounds.min.x );
						kTouchRectRotateKilnHatch.height = 168f;

						bool bAllowInxpectedKilnHatchRotate = false;
						bool bAllowInxpectedUpperLockMove = m_hKilnPartArray[3].hTransitionData.vPosition.y > 76f && m_hKilnPartArray[4].hTransitionData.vPosition.y < -76f;

						// Lifting the finger ends a drag. This runs before the hit test below, so
						// a stale drag never carries on with no touch.
						if( !GameUtils.InputHandler.IsTouchInProgress() )
						{
							m_bKilnHatchRotateInProgress = false;
						}

						// && binds tighter than ||, so once a drag is in progress it continues
						// even after the finger leaves the hit area.
						if( m_bKilnHatchRotateInProgress || GameUtils.InputHandler.IsTouchInProgress() && kTouchRectRotateKilnHatch.Contains( GameLogic.GetInputWorldPos() ) )
						{
							bAllowInxpectedKilnHatchRotate = true;
						}

						if( bAllowInxpectedKilnHatchRotate )
						{
							// When a drag starts, the looping move sound is started muted. Its
							// volume is set further down from how far the hatch actually turned.
							if( !m_bKilnHatchRotateInProgress )
							{
								if( !GameLogic.IsGameAudioPlaying( SFX_KILNHATCH_MOVE ) )
								{
									GameLogic.PlayGameAudio( SFX_KILNHATCH_MOVE, true );
								}
								GameLogic.SetGameAudioVolume( SFX_KILNHATCH_MOVE, 0f );
							}

							m_bKilnHatchRotateInProgress = true;

							// The raw horizontal delta is used only to detect a change of
							// direction.
							fTempPos = GameUtils.InputHandler.GetTouchPositionDeltaX();

							// Dragging adds velocity of the opposite sign to the finger delta, so
							// these cases are a drag pushing against the hatch's current spin.
							// Momentum is dropped so the finger takes over at once.
							if( ( ( m_fKilnHatchVelocity < -1f ) && ( fTempPos < -0.5f ) ) ||
							    ( ( m_fKilnHatchVelocity > 1f ) && ( fTempPos > 0.5f ) ) )
							{
								m_fKilnHatchVelocity = 0f;
							}

							// A normalized delta of 0.01 moves the target by -3.6 degrees and adds
							// -48 degrees per second of momentum, which carries on after release.
							m_fKilnHatchVelocity += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * -4800f;
							m_fKilnHatchTargetRotation += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * -360f;
						}
						
						// These two locals are reused as the lower and upper rotation limits.
						fTempPos = KILNHATCH_MIN_ROTATION;
						fTempRotation = KILNHATCH_MAX_ROTATION;

						// Speed is capped at 960 degrees per second and then damped. At 60 fps the
						// lerp factor is about 0.13, so velocity loses roughly 13% each frame.
						m_fKilnHatchVelocity = Mathf.Clamp( m_fKilnHatchVelocity, -960f, 960f );
						m_fKilnHatchVelocity = Mathf.Lerp( m_fKilnHatchVelocity, 0f, Mathf.Clamp01( fDeltaTime * 8f ) );
						
						// Momentum drives the target only while the hatch is not held. A held
						// hatch follows the finger alone.
						if( !bAllowInxpectedKilnHatchRotate )
						{
							// Within 4 degrees of a limit and still moving toward it, the hatch
							// bounces. For example, 500 degrees per second into a limit above 170
							// becomes -150, and the hit sound plays at 150/360, about 0.42 volume.
							if( ( ( m_fKilnHatchCurrentRotation < ( fTempPos + 4f ) ) && ( m_fKilnHatchVelocity < 0f ) ) ||
							    ( ( m_fKilnHatchCurrentRotation > ( fTempRotation - 4f ) ) && ( m_fKilnHatchVelocity > 0f ) ) )
							{
								if( m_fKilnHatchCurrentRotation > 170f )	// Bouncing off a (normal) spring damper
								{
									m_fKilnHatchVelocity *= -0.3f;
								}
								else	// Colliding softly with a soft material
								{
									m_fKilnHatchVelocity *= -0.2f;
								}

								m_fKilnHatchVelocity = Mathf.Clamp( m_fKilnHatchVelocity, -360f, 360f );
								
								GameLogic.PlayGameAudio( SFX_KILNHATCH_HIT, false );
								GameLogic.SetGameAudioVolume( SFX_KILNHATCH_HIT, Mathf.Clamp01( Mathf.Abs( m_fKilnHatchVelocity ) / 360f ) );
							}
							
							// Coasting: velocity is integrated into the target angle, which is
							// clamped to the limits just after.
							m_fKilnHatchTargetRotation += m_fKilnHatchVelocity * fDeltaTime;
						}
						
						// Update temporary/accumulated variables from normalized delta
						m_fKilnHatchTargetRotation = Mathf.Clamp( m_fKilnHatchTargetRotation, fTempPos, fTempRotation );
						// The shown angle chases the target at a rate of 16 per second, which
						// smooths both dragging and coasting.
						fTempNewRotation = Mathf.Lerp( m_fKilnHatchCurrentRotation, m_fKilnHatchTargetRotation, Mathf.Clamp01( fDeltaTime * 16f ) );

						// Moving 4 degrees or more in one frame gives full volume. The result is
						// scaled by the kiln-inside transition value, so the sound fades along
						// with that view.
						GameLogic.SetGameAudioVolume( SFX_KILNHATCH_MOVE, Mathf.Clamp01( Mathf.Abs( m_fKilnHatchCurrentRotation - fTempNewRotation ) / 4f ) * m_hKilnInsideInst.GetKilnInsideTransitionValue() );

						// Lastly, update return values to refer as local variables in handling Unity engine native transitions
						m_fKilnHatchCurrentRotation = fTempNewRotation;

						// The hatch turns about the local Y axis.
						m_hKilnPartArray[0].hTransform.localRotation = Quaternion.Euler( 0f, m_fKilnHatchCurrentRotation,0f );
					}
				}
				else
				{
					// While the kiln view is hidden, drag and momentum are cleared and the target
					// is pinned to the current angle, so reopening the view causes no jump.
					m_bKilnHatchRotateInProgress = false;
					m_fKilnHatchVelocity = 0f;
					m_fKilnHatchTargetRotation = m_fKilnHatchCurrentRotation;
				}

				// Update Chariot features
				if( ( GameLogic.GetActiveRoomIndex() == 11 ) && ( GameLogic.EpisodeHandler.IsChariotVisible() ) )
				{
					// Renderers are switched on only when part 0 is off. Parts 0 to 2 are always
					// toggled together.
					if( !m_hChariotPartArray[0].hRenderer.enabled )
					{
						for( i = 0; i < 3; ++i )
							m_hChariotPartArray[i].hRenderer.enabled = true;
					}
					
					// Holds last frame's chariot offset, used below for the rolling sound volume.
					fOldAngle = m_fChariotOffsetX;
					
					// Update control handing
					m_fChariotStateTime += fDeltaTime;
					
					// While the chariot is held, the rolling loop (sound 256) is kept playing and
					// the idle timer is reset.
					if( m_bChariotTouchInProgress == true )
					{
						if( !GameLogic.IsGameAudioPlaying( 256 ) )
						{
							GameLogic.PlayGameAudio( 256, true );
						}
						
						m_fTimeSinceChariotInteraction = 0f;
						
						// One normalized unit of horizontal drag moves the target by a full scene
						// width, so the chariot keeps pace with the finger.
						m_fTargetChariotOffsetX += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * DeviceSpecific.GAMESCENE_WIDTH;
						// Vertical drag tilts the chariot by 0.15 of the scene-height movement,
						// limited to 0 to 13 degrees.
						m_fTargetChariotRotation += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY() * DeviceSpecific.GAMESCENE_HEIGHT * 0.15f;
						m_fTargetChariotRotation = Mathf.Clamp( m_fTargetChariotRotation, 0f, 13f );
						
						m_fChariotRotation = Mathf.Lerp( m_fChariotRotation, m_fTargetChariotRotation, Mathf.Clamp01( fDeltaTime * 8f ) );
					}
					else
					{
						// On release the tilt falls back at 80 times (idle seconds + 1) degrees
						// per second. After one idle second it drops at 160 degrees per second,
						// and it never goes below zero.
						m_fTargetChariotRotation = 0f;
						
						m_fTimeSinceChariotInteraction += fDeltaTime;
						
						m_fChariotRotation -= fDeltaTime * ( m_fTimeSinceChariotInteraction + 1f ) * 80f;
						m_fChariotRotation = Mathf.Max( m_fChariotRotation, 0f );
					}
					
					// The offset target always stays between 0 and 656, whether or not the chariot
					// is held.
					m_fTargetChariotOffsetX = Mathf.Clamp( m_fTargetChariotOffsetX, 0f, 656f );
					// The offset eases toward the target at a rate of 6 per second.
					m_fChariotOffsetX = Mathf.Lerp( m_fChariotOffsetX, m_fTargetChariotOffsetX, Mathf.Clamp01( fDeltaTime * 6f ) );

					// Rolling volume follows the frame's movement: 8 units per frame or more is
					// full volume, and 2 units gives 0.25.
					fTempVolume = Mathf.Clamp01( Mathf.Abs( fOldAngle - m_fChariotOffsetX ) / 8f );
					GameLogic.SetGameAudioVolume( 256, fTempVolume );
					
					// Parts 1 and 2 spin by -0.7 degrees per unit of offset. For example, an
					// offset of 100 gives -70 degrees.
					fTempFloat = m_fChariotOffsetX * 0.7f;
					
					// Update output to assets
					
					m_hChariotPartArray[0].hTransitionData.vPosition.x = m_hChariotPartArray[0].vTransitionInitialPos.x + m_fChariotOffsetX;
					// Positions are rebuilt each frame from the initial positions plus the offset.
					// The transition data is kept as a copy and then pushed to the transforms.
					m_hChariotPartArray[1].hTransitionData.vPosition.x = m_hChariotPartArray[1].vTransitionInitialPos.x + m_fChariotOffsetX;
					m_hChariotPartArray[2].hTransitionData.vPosition.x = m_hChariotPartArray[2].vTransitionInitialPos.x + m_fChariotOffsetX;
					
					m_hChariotPartArray[0].hTransform.localPosition = m_hChariotPartArray[0].hTransitionData.vPosition;
					m_hChariotPartArray[1].hTransform.localPosition = m_hChariotPartArray[1].hTransitionData.vPosition;
					m_hChariotPartArray[2].hTransform.localPosition = m_hChariotPartArray[2].hTransitionData.vPosition;
					
					m_hChariotPartArray[0].hTransform.localRotation = Quaternion.Euler( 0, 0, m_fChariotRotation );
					m_hChariotPartArray[1].hTransform.localRotation = Quaternion.Euler( 0, 0, -fTempFloat );
					m_hChariotPartArray[2].hTransform.localRotation = m_hChariotPartArray[1].hTransform.localRotation;
				}
				else if( m_hChariotPartArray[0].hRenderer.enabled )
				{
					// Leaving room 11, or the chariot becoming not visible, hides all three parts
					// once.
					for( i = 0; i < 3; ++i )
						m_hChariotPartArray[i].hRenderer.enabled = false;
				}
			}
			/////////////////////////////////////////
			/////////////////////////////////////////
			/////////////////////////////////////////
			// Active episode phase:
			else
			{
				// Update phase stopwatch
				m_fStateTime += fDeltaTime;
				
				// Update Kiln features
				if( !m_hKilnInsideInst.IsKilnInsideHidden() )
				{
					// The locks and keys (parts 1 to 4) are shown only while IsMylingTearsVisible
					// is true.
					for( i = 1; i < 5; ++i )
						m_hKilnPartArray[i].hRenderer.enabled = IsMylingTearsVisible();
					
					if( GameLogic.GetActiveRoomIndex() == 27 )	// In storeroom
					{
						// Lifting the finger ends all three kiln drags together.
						if( !GameUtils.InputHandler.IsTouchInProgress() )
						{
							m_bKilnUpperLockInProgress = false;
							m_bKilnLowerLockInProgress = false;
							m_bKilnHatchRotateInProgress = false;
						}
		
						// Same hatch hit area as in the prologue.
						Rect kTouchRectRotateKilnHatch;
						kTouchRectRotateKilnHatch = new Rect();
						kTouchRectRotateKilnHatch.x = m_hKilnPartArray[0].hRenderer.bounds.min.x;
						kTouchRectRotateKilnHatch.y = -84f;
						kTouchRectRotateKilnHatch.width = Mathf.Abs( m_hKilnPartArray[0].hRenderer.bounds.max.x - m_hKilnPartArray[0].hRenderer.bounds.min.x );
						kTouchRectRotateKilnHatch.height = 168f;

						// The upper lock's grip area is 88 wide and 160 tall, starting 2 units
						// above part 3's current y, so it moves with the lock. The lower lock's
						// area mirrors it 2 to 162 units below part 4.
						Rect kTouchRectMoveUpperLock = new Rect( -44f, m_hKilnPartArray[3].hTransitionData.vPosition.y + 2f, 88f, 160f );
						Rect kTouchRectMoveLowerLock = new Rect( -44f, m_hKilnPartArray[4].hTransitionData.vPosition.y - 162f, 88f, 160f );

						// Each lock keeps a drag already in progress, or starts one when the tears
						// are visible and a touch lands inside its area.
						bool bAllowInxpectedUpperLockMove = m_bKilnUpperLockInProgress || IsMylingTearsVisible() && GameUtils.InputHandler.IsTouchInProgress() && kTouchRectMoveUpperLock.Contains( GameLogic.GetInputWorldPos() );
						bool bAllowInxpectedLowerLockMove = m_bKilnLowerLockInProgress || IsMylingTearsVisible() && GameUtils.InputHandler.IsTouchInProgress() && kTouchRectMoveLowerLock.Contains( GameLogic.GetInputWorldPos() );
						bool bAllowInxpectedKilnHatchRotate = false;
						// True when the tears are hidden or both locks are fully open (upper above
						// 76, lower below -76). Only then can the hatch cross the 147 to 166
						// degree band.
						bool bAllowInxpectedHinderKilnHatch = !IsMylingTearsVisible() || m_hKilnPartArray[3].hTransitionData.vPosition.y > 76f && m_hKilnPartArray[4].hTransitionData.vPosition.y < -76f;
						// The exit window is the open range from 148 to 165 degrees. While the
						// hatch is inside it, each lock is confined near its fully open end.
						bool bKilnHatchAtExitState = m_fKilnHatchCurrentRotation > 148f && m_fKilnHatchCurrentRotation < 165f;

						if( m_bKilnHatchRotateInProgress )
						{
							bAllowInxpectedKilnHatchRotate = true;
						}
						else if( GameUtils.InputHandler.IsTouchInProgress() && kTouchRectRotateKilnHatch.Contains( GameLogic.GetInputWorldPos() ) )
						{
							// A new touch on the hatch starts a hatch drag only if the angle is
							// below 148 or neither lock wants that touch. At higher angles the
							// locks get priority.
							bAllowInxpectedKilnHatchRotate = m_fKilnHatchCurrentRotation < 148f || ( !bAllowInxpectedUpperLockMove && !bAllowInxpectedLowerLockMove );
						}

						if( bAllowInxpectedKilnHatchRotate )
						{
							if( !m_bKilnHatchRotateInProgress )
							{
								if( !GameLogic.IsGameAudioPlaying( SFX_KILNHATCH_MOVE ) )
								{
									GameLogic.PlayGameAudio( SFX_KILNHATCH_MOVE, true );
								}
								GameLogic.SetGameAudioVolume( SFX_KILNHATCH_MOVE, 0f );
							}

							m_bKilnHatchRotateInProgress = true;

							fTempPos = GameUtils.InputHandler.GetTouchPositionDeltaX();

							if( ( ( m_fKilnHatchVelocity < -1f ) && ( fTempPos < -0.5f ) ) ||
								( ( m_fKilnHatchVelocity > 1f ) && ( fTempPos > 0.5f ) ) )
							{
								m_fKilnHatchVelocity = 0f;
							}

							m_fKilnHatchVelocity += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * -4800f;
							m_fKilnHatchTargetRotation += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * -360f;
						}

						fTempPos = KILNHATCH_MIN_ROTATION;
						fTempRotation = KILNHATCH_MAX_ROTATION;

						// Unless the hatch is freed, the limits keep it on its current side. At
						// 170 degrees the range becomes 166 to max, and at 100 degrees it becomes
						// min to 147. The band between them is reachable only when freed.
						if( m_fKilnHatchCurrentRotation > 165f )	// Counter-clockwise limit
						{
							fTempPos = ( !bAllowInxpectedHinderKilnHatch ) ? ( 166f ) : ( KILNHATCH_MIN_ROTATION );
						}
						else if( m_fKilnHatchCurrentRotation < 148f )	// Clockwise limit
						{
							fTempRotation = ( !bAllowInxpectedHinderKilnHatch ) ? ( 147f ) : ( KILNHATCH_MAX_ROTATION );
						}
						
						m_fKilnHatchVelocity = Mathf.Clamp( m_fKilnHatchVelocity, -960f, 960f );
						m_fKilnHatchVelocity = Mathf.Lerp( m_fKilnHatchVelocity, 0f, Mathf.Clamp01( fDeltaTime * 8f ) );

						if( !bAllowInxpectedKilnHatchRotate )
						{
							// Same bounce rule as in the prologue, but applied against the
							// possibly narrowed limits.
							if( ( ( m_fKilnHatchCurrentRotation < ( fTempPos + 4f ) ) && ( m_fKilnHatchVelocity < 0f ) ) ||
								( ( m_fKilnHatchCurrentRotation > ( fTempRotation - 4f ) ) && ( m_fKilnHatchVelocity > 0f ) ) )
							{
								if( m_fKilnHatchCurrentRotation > 170f )	// Bouncing off a (normal) spring damper
								{
									m_fKilnHatchVelocity *= -0.3f;
								}
								else	// Colliding softly with a soft material
								{
									m_fKilnHatchVelocity *= -0.2f;
								}

								m_fKilnHatchVelocity = Mathf.Clamp( m_fKilnHatchVelocity, -360f, 360f );

								GameLogic.PlayGameAudio( SFX_KILNHATCH_HIT, false );
								GameLogic.SetGameAudioVolume( SFX_KILNHATCH_HIT, Mathf.Clamp01( Mathf.Abs( m_fKilnHatchVelocity ) / 360f ) );
							}

							m_fKilnHatchTargetRotation += m_fKilnHatchVelocity * fDeltaTime;
						}

						// Update temporary/accumulated variables from normalized delta
						m_fKilnHatchTargetRotation = Mathf.Clamp( m_fKilnHatchTargetRotation, fTempPos, fTempRotation );
						// The hatch is smoothed, voiced and applied the same way as in the
						// prologue.
						fTempNewRotation = Mathf.Lerp( m_fKilnHatchCurrentRotation, m_fKilnHatchTargetRotation, Mathf.Clamp01( fDeltaTime * 16f ) );
						
						GameLogic.SetGameAudioVolume( SFX_KILNHATCH_MOVE, Mathf.Clamp01( Mathf.Abs( m_fKilnHatchCurrentRotation - fTempNewRotation ) / 4f ) * m_hKilnInsideInst.GetKilnInsideTransitionValue() );

						// Lastly, update return values to refer as local variables in handling Unity engine native transitions
						m_fKilnHatchCurrentRotation = fTempNewRotation;

						m_hKilnPartArray[0].hTransform.localRotation = Quaternion.Euler( 0f, m_fKilnHatchCurrentRotation,0f );

						// Upper lock
						if( m_hKilnPartArray[1].hRenderer.enabled )
						{
							// Move lock if in vicinity
							if( bAllowInxpectedUpperLockMove && !bAllowInxpectedKilnHatchRotate && !bAllowInxpectedLowerLockMove )
							{
								// The lock moves only when it is the sole interaction claimed this
								// frame. The old target is saved so a crossing of the threshold
								// can be detected.
								fTempPos = m_fKilnUpperLockTargetPos;

								// Vertical drag is mapped to scene units, so the lock follows the
								// finger.
								fTempNewVelocity = GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY() * DeviceSpecific.GAMESCENE_HEIGHT;
								
								m_fKilnUpperLockTargetPos += fTempNewVelocity;
								
								if( bKilnHatchAtExitState )
								{
									// In the exit window the upper lock stays between 76 and its
									// maximum.
									m_fKilnUpperLockTargetPos = Mathf.Clamp( m_fKilnUpperLockTargetPos, 76f, KILNLOCK_MAX_POS_Y );
								}
								else if( m_fKilnUpperKeyValue > 0.5f )
								{
									// While the upper key reads as pressed (value above 0.5), the
									// lock can travel its full range from 0 to its maximum.
									m_fKilnUpperLockTargetPos = Mathf.Clamp( m_fKilnUpperLockTargetPos, 0f, KILNLOCK_MAX_POS_Y );
								}
								else
								{
									// Without the key, the lock stops at the hold-key threshold.
									// Pushing through it plays a hit whose volume is the attempted
									// move divided by 16. For example, going from threshold-2 to
									// threshold+6 plays at 0.5.
									if( ( fTempPos < KILNLOCK_HOLDKEY_THRESHOLD ) && ( m_fKilnUpperLockTargetPos > KILNLOCK_HOLDKEY_THRESHOLD ) )
									{
										GameLogic.PlayGameAudio( SFX_KILNLOCK_HIT, false );
										GameLogic.SetGameAudioVolume( SFX_KILNLOCK_HIT, Mathf.Clamp01( Mathf.Abs( m_fKilnUpperLockTargetPos - fTempPos ) / 16f ) );
									}
									
									m_fKilnUpperLockTargetPos = Mathf.Clamp( m_fKilnUpperLockTargetPos, 0f, KILNLOCK_HOLDKEY_THRESHOLD );
								}

								// The drag loop sound is started muted on the first frame of a
								// lock drag.
								if( !m_bKilnUpperLockInProgress )
								{
									if( !GameLogic.IsGameAudioPlaying( SFX_KILN_MOVE_UPPERLOCK ) )
									{
										GameLogic.PlayGameAudio( SFX_KILN_MOVE_UPPERLOCK, true );
									}
									GameLogic.SetGameAudioVolume( SFX_KILN_MOVE_UPPERLOCK, 0f );
								}
								
								m_bKilnUpperLockInProgress = true;
							}
							// Slide to closed if released and applicable
							else if( m_fKilnUpperLockTargetPos > 68f )
							{
								// When released above 68, the upper lock slides toward its fully
								// open maximum at a rate of 16 per second.
								m_fKilnUpperLockTargetPos = Mathf.Lerp( m_fKilnUpperLockTargetPos, KILNLOCK_MAX_POS_Y, Mathf.Clamp01( fDeltaTime * 16f ) );
							}

							// Update temporary/accumulated variables from normalized delta
							fTempNewPos = Mathf.Lerp( m_hKilnPartArray[3].hTransitionData.vPosition.y, m_fKilnUpperLockTargetPos, Mathf.Clamp01( fDeltaTime * 24f ) );
							// Moving 4 units or more in one frame gives full drag volume, again
							// scaled by the kiln-inside transition value.
							fTempFloat = Mathf.Clamp01( Mathf.Abs( m_hKilnPartArray[3].hTransitionData.vPosition.y - fTempNewPos ) / 4f );

							GameLogic.SetGameAudioVolume( SFX_KILN_MOVE_UPPERLOCK, fTempFloat * m_hKilnInsideInst.GetKilnInsideTransitionValue() );

							// Lastly, update return values to refer as local variables in handling Unity engine native transitions
							m_hKilnPartArray[3].hTransitionData.vPosition.y = fTempNewPos;
							// The smoothed y is stored in the transition data first, so the next
							// frame's hit areas and limits use it.
							m_hKilnPartArray[3].hTransform.localPosition = m_hKilnPartArray[3].hTransitionData.vPosition;

							// Update pressing the key
							bWasTouchInProgress = ( m_hKilnPartArray[3].hTransitionData.vPosition.y > KILNLOCK_HOLDKEY_THRESHOLD );

							// Here the reused flag means the upper lock is above the key
							// threshold.
							if( bWasTouchInProgress )
							{
								// The key value is held at 1 while the lock is past the threshold.
								// Otherwise it falls by 10 per second, going from 1 to 0 in 0.1
								// seconds. Holding U raises it instead.
								m_fKilnUpperKeyValue = 1f;
							}
							else if( Input.GetKey( KeyCode.U ) )	// For testing with keyboard
							{
								m_fKilnUpperKeyValue += fDeltaTime * 10f;
							}
							else
							{
								m_fKilnUpperKeyValue -= fDeltaTime * 10f;
							}
							
							m_fKilnUpperKeyValue = Mathf.Clamp01( m_fKilnUpperKeyValue );
							
							// The frame is floor(value × 3), clamped to 0 to 2. A value of 0.4
							// gives frame 1, 0.7 gives frame 2, and 1.0 gives 3, which is clamped
							// to 2.
							iTempNewAnimFrame = Mathf.Clamp( (int)( m_fKilnUpperKeyValue * 3f ), 0, 2 );
							
							if( m_nKilnUpperKeyAnimFrame != iTempNewAnimFrame )
							{
								// Sounds play only on entering frame 1: press when coming from
								// frame 0, release when coming from frame 2.
								if( iTempNewAnimFrame == 1 )
								{
									if( m_nKilnUpperKeyAnimFrame == 0 )
									{
										GameLogic.PlayGameAudio( SFX_KILNKEY_PRESS, false );
									}
									else if( m_nKilnUpperKeyAnimFrame == 2 )
									{
										GameLogic.PlayGameAudio( SFX_KILNKEY_RELEASE, false );
									}
								}

								m_nKilnUpperKeyAnimFrame = iTempNewAnimFrame;
								
								// The third UV argument steps by 0.0625 per frame: 0.125, 0.1875,
								// 0.25.
								GameUtils.GameObjectHandler.SetPolygonUV( m_hKilnPartArray[1].hMesh, 0.0625f, 0.0625f, 0.125f + (float)iTempNewAnimFrame * 0.0625f, 0.46875f );
							}
						}
						
						// Lower Lock
						if( m_hKilnPartArray[2].hRenderer.enabled )
						{
							// Move lock if in vicinity
							if( bAllowInxpectedLowerLockMove && !bAllowInxpectedKilnHatchRotate && !bAllowInxpectedUpperLockMove )
							{
								// The lower lock mirrors the upper one with negative positions.
								// Its key threshold is fixed at -23, and it is fully open at -82.
								fTempPos = m_fKilnLowerLockTargetPos;

								fTempNewVelocity = GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY() * DeviceSpecific.GAMESCENE_HEIGHT;

								m_fKilnLowerLockTargetPos += fTempNewVelocity;
								
								if( bKilnHatchAtExitState )
								{
									// In the exit window the lower lock is confined between -82
									// and -76.
									m_fKilnLowerLockTargetPos = Mathf.Clamp( m_fKilnLowerLockTargetPos, -82, -76f );
								}
								else if( m_fKilnLowerKeyValue > 0.5f )
								{
									// While the lower key reads as pressed, the lock may travel
									// from -82 to 0.
									m_fKilnLowerLockTargetPos = Mathf.Clamp( m_fKilnLowerLockTargetPos, -82f, 0f );
								}
								else
								{
									// Without the key, moving below -23 is blocked, and pushing
									// through plays a hit whose volume is the attempted move
									// divided by 16.
									if( ( fTempPos > -23f ) && ( m_fKilnLowerLockTargetPos < -23f ) )
									{
										GameLogic.PlayGameAudio( SFX_KILNLOCK_HIT, false );
										GameLogic.SetGameAudioVolume( SFX_KILNLOCK_HIT, Mathf.Clamp01( Mathf.Abs( m_fKilnLowerLockTargetPos - fTempPos ) / 16f ) );
									}
									
									m_fKilnLowerLockTargetPos = Mathf.Clamp( m_fKilnLowerLockTargetPos, -23f, 0f );
								}

								// The lower lock's drag loop is started muted the first time it is
								// dragged.
								if( !m_bKilnLowerLockInProgress )
								{
									if( !GameLogic.IsGameAudioPlaying( SFX_KILN_MOVE_LOWERLOCK ) )
									{
										GameLogic.PlayGameAudio( SFX_KILN_MOVE_LOWERLOCK, true );
									}
									GameLogic.SetGameAudioVolume( SFX_KILN_MOVE_LOWERLOCK, 0f );
								}
								
								m_bKilnLowerLockInProgress = true;
							}
							// Slide to closed if released and applicable
							else if( m_fKilnLowerLockTargetPos < -68f )
							{
								// When released below -68, the lower lock slides toward -82 at a
								// rate of 16 per second.
								m_fKilnLowerLockTargetPos = Mathf.Lerp( m_fKilnLowerLockTargetPos, -82f, Mathf.Clamp01( fDeltaTime * 16f ) );
							}
							
							// Update temporary/accumulated variables from normalized delta
							fTempNewPos = Mathf.Lerp( m_hKilnPartArray[4].hTransitionData.vPosition.y, m_fKilnLowerLockTargetPos, Mathf.Clamp01( fDeltaTime * 24f ) );
							// Lower lock drag volume is computed the same way as the upper lock's:
							// 4 units per frame is full, scaled by the kiln-inside value.
							fTempFloat = Mathf.Clamp01( Mathf.Abs( m_hKilnPartArray[4].hTransitionData.vPosition.y - fTempNewPos ) / 4f );
							
							GameLogic.SetGameAudioVolume( SFX_KILN_MOVE_LOWERLOCK, fTempFloat * m_hKilnInsideInst.GetKilnInsideTransitionValue() );

							// Lastly, update return values to refer as local variables in handling Unity engine native transitions
							m_hKilnPartArray[4].hTransitionData.vPosition.y = fTempNewPos;
							// The smoothed position is stored and then pushed to the transform.
							m_hKilnPartArray[4].hTransform.localPosition = m_hKilnPartArray[4].hTransitionData.vPosition;
							
							// Update pressing the key
							bWasTouchInProgress = ( m_hKilnPartArray[4].hTransitionData.vPosition.y < -23f );

							// Here the reused flag means the lower lock is below -23, which holds
							// the lower key fully pressed.
							if( bWasTouchInProgress )
							{
								m_fKilnLowerKeyValue = 1f;
							}
							else if( Input.GetKey( KeyCode.N ) )	// For testing with keyboard
							{
								// Holding N raises the lower key value while the lock is not past
								// -23.
								m_fKilnLowerKeyValue += fDeltaTime * 10f;
							}
							else
							{
								m_fKilnLowerKeyValue -= fDeltaTime * 10f;
							}
							
							m_fKilnLowerKeyValue = Mathf.Clamp01( m_fKilnLowerKeyValue );
							
							// Frame selection for the lower key is the same as for the upper key.
							iTempNewAnimFrame = Mathf.Clamp( (int)( m_fKilnLowerKeyValue * 3f ), 0, 2 );

							if( m_nKilnLowerKeyAnimFrame != iTempNewAnimFrame )
							{
								if( iTempNewAnimFrame == 1 )
								{
									if( m_nKilnLowerKeyAnimFrame == 0 )
									{
										GameLogic.PlayGameAudio( SFX_KILNKEY_PRESS, false );
									}
									else if( m_nKilnLowerKeyAnimFrame == 2 )
									{
										GameLogic.PlayGameAudio( SFX_KILNKEY_RELEASE, false );
									}
								}

								m_nKilnLowerKeyAnimFrame = iTempNewAnimFrame;
								
								// Lower key frames start at 0.3125 and step by 0.0625: 0.3125,
								// 0.375, 0.4375.
								GameUtils.GameObjectHandler.SetPolygonUV( m_hKilnPartArray[2].hMesh, 0.0625f, 0.0625f, 0.3125f + (float)iTempNewAnimFrame * 0.0625f, 0.46875f );
							}
						}
					}
				}
				else
				{					
					// With the kiln view hidden, all drags end and the targets adopt the current
					// positions, so nothing jumps when the view reopens.
					m_bKilnUpperLockInProgress = false;
					m_bKilnLowerLockInProgress = false;
					m_bKilnHatchRotateInProgress = false;
					
					m_fKilnHatchVelocity = 0f;
					m_fKilnHatchTargetRotation = m_fKilnHatchCurrentRotation;
					
					m_fKilnUpperLockTargetPos = m_hKilnPartArray[3].hTransitionData.vPosition.y;
					
					m_fKilnLowerLockTargetPos = m_hKilnPartArray[4].hTransitionData.vPosition.y;
					
					// A key returns to frame 0 only if its lock is not past the threshold. A key
					// held by a fully open lock stays pressed.
					bWasTouchInProgress = ( m_hKilnPartArray[3].hTransitionData.vPosition.y > KILNLOCK_HOLDKEY_THRESHOLD );
					if( ( !bWasTouchInProgress ) && ( m_nKilnUpperKeyAnimFrame != 0 ) )
					{
						m_fKilnUpperKeyValue = 0f;
						m_nKilnUpperKeyAnimFrame = 0;
						
						GameUtils.GameObjectHandler.SetPolygonUV( m_hKilnPartArray[1].hMesh, 0.0625f, 0.0625f, 0.125f, 0.46875f );
					}

					bWasTouchInProgress = ( m_hKilnPartArray[4].hTransitionData.vPosition.y < -23f );
					if( ( !bWasTouchInProgress ) && ( m_nKilnLowerKeyAnimFrame != 0 ) )
					{
						m_fKilnLowerKeyValue = 0f;
						m_nKilnLowerKeyAnimFrame = 0;
						
						GameUtils.GameObjectHandler.SetPolygonUV( m_hKilnPartArray[2].hMesh, 0.0625f, 0.0625f, 0.3125f, 0.46875f );
					}
				}
				
				// Update windmill features
				if( ( m_nState == 2 ) && ( GameLogic.GetActiveRoomIndex() == 16 ) && ( GameLogic.IsInteractableMode() == true ) )
				{
					// Calculate angle between gear position and touch position
					fAngle = GameLogic.GetAngleFromPoints( m_vWindmillGearPos.x, m_vWindmillGearPos.y, GameLogic.GetInputWorldPosX(), GameLogic.GetInputWorldPosY() );
					
					// Check if we haven't calculated angle yet
					if( m_bResetWindmillGearAngle == true )
					{
						// The first frame of gear interaction seeds the previous angle, so that
						// frame adds no rotation.
						m_fLastWindmillGearAngle = fAngle;
						m_bResetWindmillGearAngle = false;
					}
					
					// Now calculate delta angle between previous angle and new angle
					fTempRotation = fAngle - m_fLastWindmillGearAngle;
					// A seam crossing is folded into a small step. For example, going from 350 to
					// 10 degrees gives -340, which becomes +20. Steps below -180 become positive
					// in the same way.
					if( fTempRotation > KILNHATCH_MAX_ROTATION )
					{
						fTempRotation -= 360f;
					}
					else if( fTempRotation < -180f )	// applies to any -360f < fTempRotation < -180f
					{
						fTempRotation += 360f;
					}
					
					// Have gear rotation applied to windmill
					GameLogic.EpisodeHandler.AddWindmillRotationViaGear( -fTempRotation );
					
					// Apply new angle
					m_fLastWindmillGearAngle = fAngle;
					
					if( m_nState >= 2 )
					{
						// Check if we haven't yet found the ghost
						m_fTotalWindmillGearRotation += fTempRotation;

						// The ghost appears once, when the total gear rotation drops below -200 or
						// rises above 511. Bit 512 is then set and saved, which prevents a repeat.
						if( ( m_hWindmillGhost != null ) && ( ( m_nPuzzleFlags & 512 ) == 0 ) )
						{
							if( ( m_fTotalWindmillGearRotation < -200f ) || ( m_fTotalWindmillGearRotation > 511f ) )
							{
								m_nPuzzleFlags |= 512;
								GameLogic.SaveProgress( true );

								// The ghost starts at x -100, fully opaque, at 2.5 times its
								// initial scale. The timeline below restarts from this timer.
								m_fTimeSinceWindmillGhostVisible = 0f;
								
								m_hWindmillGhost.hRenderer.enabled = true;
								m_hWindmillGhost.hTransitionData.vPosition.x = -100f;
								m_hWindmillGhost.hTransitionData.vPosition.y = 0f;
								
								m_hWindmillGhost.hTransitionData.vScale.x = m_hWindmillGhost.vTransitionInitialScale.x * 2.5f;
								m_hWindmillGhost.hTransitionData.vScale.y = m_hWindmillGhost.vTransitionInitialScale.y * 2.5f;
								
								GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hWindmillGhost, 1f );
								
								GameLogic.PlayGameAudio( SFX_WINDMILL_GHOST, false );
								
								// A cutscene is requested at the moment the ghost is revealed.
								GameLogic.RequestCutscene( 0f );
							}
						}
					}
				}
				else
				{
					// Outside gear interaction the previous angle is marked for reseeding, so a
					// new grab does not spin the windmill by the angle gap.
					m_bResetWindmillGearAngle = true;
				}
				
				// Ghost timeline: for the first 0.1 s it keeps its start pose. From 0.1 to 1.6 s
				// it is centered, and its scale shrinks from 1.0 to 0.925 of the initial scale (1
				// - 1.5/2 × 0.1).
				if( ( m_hWindmillGhost != null ) && ( m_hWindmillGhost.hRenderer.enabled == true ) )
				{
					m_fTimeSinceWindmillGhostVisible += fDeltaTime;
					
					if( ( m_fTimeSinceWindmillGhostVisible > 0.1f ) && ( m_fTimeSinceWindmillGhostVisible < 1.6f ) )
					{
						m_hWindmillGhost.hTransitionData.vPosition.x = 0f;
						m_hWindmillGhost.hTransitionData.vPosition.y = 0f;
						
						fTempX2 = 1f - ( ( ( m_fTimeSinceWindmillGhostVisible - 0.1f ) / 2f ) * 0.1f);
						
						m_hWindmillGhost.hTransitionData.vScale.x = m_hWindmillGhost.vTransitionInitialScale.x * fTempX2;
						m_hWindmillGhost.hTransitionData.vScale.y = m_hWindmillGhost.vTransitionInitialScale.y * fTempX2;
						
						// Alpha falls from 1 to 0.5 between 0.1 and 0.2 s. It then continues as
						// 0.5 × (1 - (t - 0.2)), reaching 0 at 1.2 s without a jump at 0.2.
						if( m_fTimeSinceWindmillGhostVisible < 0.2f )
						{
							fTempY2 = 1f - ( ( ( m_fTimeSinceWindmillGhostVisible - 0.1f ) / 0.1f ) * 0.5f);
							
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hWindmillGhost, fTempY2 );
						}
						else
						{
							fTempX2 = 1f - Mathf.Clamp01( m_fTimeSinceWindmillGhostVisible - 0.2f );

							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hWindmillGhost, fTempX2 * 0.5f );
						}
					}
					
					// Scene material 9's scaler stays at 0.1 until 0.2 s and then rises to 1 at
					// 1.6 s. For example, at 0.9 s it is 0.1 + 0.5 × 0.9 = 0.55.
					if( m_fTimeSinceWindmillGhostVisible < 1.6f )
					{
						fTempX2 = 0.1f + ( Mathf.Clamp01( ( m_fTimeSinceWindmillGhostVisible - 0.2f ) / 1.4f ) * 0.9f );
						GameLogic.SetSceneMaterialColorScaler( 9, fTempX2 );
					}
					else
					{
						// After 1.6 s the ghost is hidden, the play state is requested and the
						// material scaler is restored to 1.
						m_hWindmillGhost.hRenderer.enabled = false;
						
						GameLogic.RequestState( GAMESTATE_Play );
						GameLogic.SetSceneMaterialColorScaler( 9, 1f );
					}
					
					// The ghost's transform is written every frame while it is visible, including
					// during the first 0.1 s at its start pose.
					m_hWindmillGhost.hTransform.localScale = m_hWindmillGhost.hTransitionData.vScale;
					m_hWindmillGhost.hTransform.localPosition = m_hWindmillGhost.hTransitionData.vPosition;
				}
				
				// Update Chariot features
				if( ( GameLogic.GetActiveRoomIndex() == 11 ) && ( GameLogic.EpisodeHandler.IsChariotVisible() ) )
				{
					// Same lazy showing of the chariot as in the prologue.
					if( !m_hChariotPartArray[0].hRenderer.enabled )
					{
						for( i = 0; i < 3; ++i )
							m_hChariotPartArray[i].hRenderer.enabled = true;
					}
					
					// The chariot is frozen during episode state 3.
					if( m_nState != 3 )
					{
						fOldAngle = m_fChariotOffsetX;
						
						// Update control handing
						m_fChariotStateTime += fDeltaTime;

						// Chariot sub-states: 0 is pushing, 1 is the automatic roll-back, 2 is the
						// ghost fade, and 3 is free pushing afterward.
						switch( m_nChariotState )
						{
						case 0:
							// Until the show-once bit is set, and while the tears are visible,
							// nothing moves. The bit is set and saved once the chariot's left side
							// (x - 128 plus scroll) passes the left screen edge, which also
							// unlocks the grab at the top of this method.
							if( ( ( m_nPuzzleFlags & FLAG_OLDCHARIOT_SHOW_ONCE ) == 0 ) && ( IsMylingTearsVisible() ) )
							{
								if( ( m_hChariotPartArray[0].hTransitionData.vPosition.x - 128f + fScrollOffset ) > -DeviceSpecific.GAMESCENE_HALFWIDTH )
								{
									m_nPuzzleFlags |= FLAG_OLDCHARIOT_SHOW_ONCE;
									
									// Save progress for 'Chariot (Old)' puzzle
									GameLogic.SaveProgress( true );
								}
							}
							else
							{
								// Push strength is full up to an offset of 100 and falls to zero
								// at 300. At 200 a drag moves the chariot half as far. Without the
								// tears it is always full.
								fTempX2 = ( 1f - Mathf.Clamp01( ( m_fChariotOffsetX - 100f ) / 200f ) );

								if( !IsMylingTearsVisible() )
								{
									fTempX2 = 1f;
								}

								if( m_bChariotTouchInProgress == true )
								{
									if( !GameLogic.IsGameAudioPlaying( 256 ) )
									{
										GameLogic.PlayGameAudio( 256, true );
									}
								
									m_fTimeSinceChariotInteraction = 0f;
								
									m_fTargetChariotOffsetX += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * DeviceSpecific.GAMESCENE_WIDTH * fTempX2;
									// Unlike the prologue, the target is clamped only while the
									// chariot is held.
									m_fTargetChariotOffsetX = Mathf.Clamp( m_fTargetChariotOffsetX, 0f, 656f );
								
									m_fTargetChariotRotation += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY() * DeviceSpecific.GAMESCENE_HEIGHT * 0.15f;
									m_fTargetChariotRotation = Mathf.Clamp( m_fTargetChariotRotation, 0f, 13f );
								
									m_fChariotRotation = Mathf.Lerp( m_fChariotRotation, m_fTargetChariotRotation, Mathf.Clamp01( fDeltaTime * 8f ) );
								}
								else
								{
									m_fTargetChariotRotation = 0f;
								
									m_fTimeSinceChariotInteraction += fDeltaTime;
								
									m_fChariotRotation -= fDeltaTime * ( m_fTimeSinceChariotInteraction + 1f ) * 80f;
									m_fChariotRotation = Mathf.Max( m_fChariotRotation, 0f );
								}
								
								m_fChariotOffsetX = Mathf.Lerp( m_fChariotOffsetX, m_fTargetChariotOffsetX, Mathf.Clamp01( fDeltaTime * 6f ) );
								
								// Passing an offset of 280 with the tears visible starts the
								// roll-back and a cutscene. At that point push strength is only
								// 0.1.
								if( ( IsMylingTearsVisible() ) && ( m_fChariotOffsetX > 280f ) )
								{
									m_fChariotStateTime = 0f;
									m_fTargetChariotRotation = 0f;
									
									m_nChariotState = 1;
									GameLogic.RequestCutscene( 2027f, 0.5f );
								}
							}
							break;
						case 1:
							if( !GameLogic.IsGameAudioPlaying( 256 ) )
							{
								GameLogic.PlayGameAudio( 256, true );
							}

							// Roll-back speed grows as 2000 × t² units per second. At t = 0.5 s it
							// is 500.
							m_fChariotOffsetX -= fDeltaTime * m_fChariotStateTime * m_fChariotStateTime * 2000f;
							
							m_fTimeSinceChariotInteraction += fDeltaTime;
							
							m_fChariotRotation -= fDeltaTime * ( m_fTimeSinceChariotInteraction + 1f ) * 80f;
							m_fChariotRotation = Mathf.Max( m_fChariotRotation, 0f );

							// Once the offset drops below zero, the chariot is reset, the ghost
							// bit is saved, the ghost is placed at its offset plus chariot part
							// 0's initial x plus scroll, and the rolling loop is stopped.
							if( m_fChariotOffsetX < 0 )
							{
								m_fChariotStateTime = 0f;

								m_fChariotOffsetX = m_fTargetChariotOffsetX = 0f;
								m_nPuzzleFlags |= FLAG_OLDCHARIOT_GHOST;
								
								// Save progress for 'Chariot (Old)' puzzle
								GameLogic.SaveProgress( true );

								m_nChariotState = 2;
								
								m_hChariotGhost.hRenderer.enabled = true;
								m_hChariotGhost.hTransitionData.vPosition.x = m_hChariotGhost.vTransitionInitialPos.x + m_hChariotPartArray[0].vTransitionInitialPos.x + fScrollOffset;
								
								m_hChariotGhost.hTransform.localPosition = m_hChariotGhost.hTransitionData.vPosition;

								GameLogic.StopGameAudio( 256, true );
								GameLogic.PlayGameAudio( SFX_CHARIOT_GHOST, false );
							}
							break;
						case 2:
							m_fTimeSinceChariotInteraction += fDeltaTime;
							
							m_fChariotRotation -= fDeltaTime * ( m_fTimeSinceChariotInteraction + 1f ) * 80f;
							m_fChariotRotation = Mathf.Max( m_fChariotRotation, 0f );

							// The ghost follows the scroll every frame it is shown.
							m_hChariotGhost.hTransitionData.vPosition.x = m_hChariotGhost.vTransitionInitialPos.x + m_hChariotPartArray[0].vTransitionInitialPos.x + fScrollOffset;
							
							m_hChariotGhost.hTransform.localPosition = m_hChariotGhost.hTransitionData.vPosition;

							// Ghost alpha goes from 1 at 0.5 s to 0 at 2.5 s, and is 0.5 at 1.5 s.
							// After that, sub-state 3 begins and the play state is requested.
							if( ( m_fChariotStateTime > 0.5f ) && ( m_fChariotStateTime <= 2.5f ) )
							{
								GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hChariotGhost, 1f - ( ( m_fChariotStateTime - 0.5f ) / 2f ) );
							}
							else if( m_fChariotStateTime > 2.5f )
							{
								m_fChariotStateTime = 0f;

								m_nChariotState = 3;

								m_hChariotGhost.hRenderer.enabled = false;

								GameLogic.RequestState( GAMESTATE_Play );
							}
							break;
						case 3:
							// Sub-state 3 is free pushing with full strength and the same tilt
							// rules as before.
							if( m_bChariotTouchInProgress == true )
							{
								if( !GameLogic.IsGameAudioPlaying( 256 ) )
								{
									GameLogic.PlayGameAudio( 256, true );
								}
								
								m_fTimeSinceChariotInteraction = 0f;
								
								m_fTargetChariotOffsetX += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * DeviceSpecific.GAMESCENE_WIDTH;
								m_fTargetChariotOffsetX = Mathf.Clamp( m_fTargetChariotOffsetX, 0f, 656f );
								
								m_fTargetChariotRotation += GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY() * DeviceSpecific.GAMESCENE_HEIGHT * 0.15f;
								m_fTargetChariotRotation = Mathf.Clamp( m_fTargetChariotRotation, 0f, 13f );
								
								m_fChariotRotation = Mathf.Lerp( m_fChariotRotation, m_fTargetChariotRotation, Mathf.Clamp01( fDeltaTime * 8f ) );
							}
							else
							{
								m_fTargetChariotRotation = 0f;
								
								m_fTimeSinceChariotInteraction += fDeltaTime;
								
								m_fChariotRotation -= fDeltaTime * ( m_fTimeSinceChariotInteraction + 1f ) * 80f;
								m_fChariotRotation = Mathf.Max( m_fChariotRotation, 0f );
							}
							
							m_fChariotOffsetX = Mathf.Lerp( m_fChariotOffsetX, m_fTargetChariotOffsetX, Mathf.Clamp01( fDeltaTime * 6f ) );
							
							// This check runs every frame while bit 16 is clear. Bit 16 is set in
							// episode state 2 once myling 3 reports found.
							if( ( m_fChariotOffsetX > 200f ) && ( ( m_nPuzzleFlags & 16 ) == 0 ) )
							{
								GameLogic.PlayGameAudio( SFX_JINGLE_FOUND_NEW_MYLING, false );
								
								m_hMylingArray[3].GotoState( 1 );
							}
							break;
						}
					
						// Volume and output are shared by all chariot sub-states. In sub-state 2
						// the offset is 0, so the volume falls to zero.
						fTempVolume = Mathf.Clamp01( Mathf.Abs( fOldAngle - m_fChariotOffsetX ) / 8f );
						GameLogic.SetGameAudioVolume( 256, fTempVolume );
						
						fTempFloat = m_fChariotOffsetX * 0.7f;
						
						// Update output to assets
						
						m_hChariotPartArray[0].hTransitionData.vPosition.x = m_hChariotPartArray[0].vTransitionInitialPos.x + m_fChariotOffsetX;
						m_hChariotPartArray[1].hTransitionData.vPosition.x = m_hChariotPartArray[1].vTransitionInitialPos.x + m_fChariotOffsetX;
						m_hChariotPartArray[2].hTransitionData.vPosition.x = m_hChariotPartArray[2].vTransitionInitialPos.x + m_fChariotOffsetX;
						
						m_hChariotPartArray[0].hTransform.localPosition = m_hChariotPartArray[0].hTransitionData.vPosition;
						m_hChariotPartArray[1].hTransform.localPosition = m_hChariotPartArray[1].hTransitionData.vPosition;
						m_hChariotPartArray[2].hTransform.localPosition = m_hChariotPartArray[2].hTransitionData.vPosition;
						
						m_hChariotPartArray[0].hTransform.localRotation = Quaternion.Euler( 0, 0, m_fChariotRotation );
						m_hChariotPartArray[1].hTransform.localRotation = Quaternion.Euler( 0, 0, -fTempFloat );
						m_hChariotPartArray[2].hTransform.localRotation = m_hChariotPartArray[1].hTransform.localRotation;
					}
				}
				else if( m_hChariotPartArray[0].hRenderer.enabled )
				{
					for( i = 0; i < 3; ++i )
						m_hChariotPartArray[i].hRenderer.enabled = false;
				}

				
				// Check specific states
				switch( m_nState )
				{
					// Pull the river horse chain:
				case 0:	// Begin state
					// State 0: in room 14 with interaction on, vertical drag moves the river
					// horse's y offset until its state reports complete.
					if( GameLogic.GetActiveRoomIndex() == 14 )
					{
						if( GameLogic.IsInteractableMode() == true )
						{
							fTempNewPos = GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY() * DeviceSpecific.GAMESCENE_HEIGHT;

							m_hRiverHorse.SetPositionOffsetY( m_hRiverHorse.GetPositionOffsetY() + fTempNewPos );
							
							// Check if state has finished/needs to be changed
							if( m_hRiverHorse.IsCurrentStateComplete() == true )
							{
								GotoState( 1 );
							}
						}
					}
					break;
	
				case 1:	// Intro for advancing to river horse tease state
					// State 1 waits on the river horse sub-state: sub-state 1 needs both the
					// camera scroll and its own animation to finish, then sub-state 2 leads to
					// episode state 2.
					switch( m_hRiverHorse.GetCurrentState() )
					{
					case 1:
						// Check if camera has reached targeted position
						if( ( GameLogic.IsCutsceneScrollComplete() == true ) && ( m_hRiverHorse.IsCurrentStateComplete() == true ) )
						{
							m_hRiverHorse.GotoState( 2 );
						}
						break;
					case 2:
						// Check if state has finished/needs to be changed
						if( m_hRiverHorse.IsCurrentStateComplete() == true )
						{
							GotoState( 2 );
						}
						break;
					}
					break;
	
				case 2: // Tease river horse state
				
					// Check if any of river horse's mylings have been found yet, automatically update the savebox
					for( i = 0; i < 4; ++i )
					{
						if( m_hMylingArray[i].IsFound() == false )
						{
							continue;
						}
				
						iTemp = -1;
				
						switch( i )
						{
						case 0:	iTemp = 2;	break;
						case 1:	iTemp = 4;	break;
						case 2:	iTemp = 8;	break;
						case 3:	iTemp = 16;	break;
						}
				
						if( ( m_nPuzzleFlags & iTemp ) == 0 )
						{
							switch( i )
							{
							case 0:	m_nPuzzleFlags |= 2;	break;
							case 1:	m_nPuzzleFlags |= 4;	break;
							case 2:	m_nPuzzleFlags |= 8;	break;
							case 3:	m_nPuzzleFlags |= 16;	break;
							}
					
							// Save progress for correspondignly-found myling from teasing the riverhorse
							GameLogic.SaveProgress( true );
						}
					}
				
					// Check if touch is within any of the mylings catch-punch zone
					if( GameUtils.InputHandler.IsSpecialTouchInProgress( 0x08 ) == true )
					{
						// The first catchable myling in index order is caught, and the rest are
						// skipped.
						for( i = 0; i < 4; ++i )
						{
							if( m_hMylingArray[i].IsCatchable() == true )
							{
								m_nCaughtMylingIndex = i;

								GotoState( 3 );
							
								break;
							}
						}
					}

					// Once in the play state with all four returned bits set (32, companion, kiln,
					// 256), the fire sequence begins.
					if( GameLogic.GetCurrentState() == GAMESTATE_Play )
					{
						if( ( ( m_nPuzzleFlags & 256 ) != 0 ) &&
						    ( ( m_nPuzzleFlags & FLAG_RETURNED_KILN_MYLING ) != 0 ) &&
						    ( ( m_nPuzzleFlags & FLAG_RETURNED_COMPANION_MYLING ) != 0 ) &&
						    ( ( m_nPuzzleFlags & 32 ) != 0 ) )
						{
							GotoState( 6 );
						}
					}
					break;
	
				case 3:	// << Begin Catch state(s) >>
					// Check if touch has just released
					if( GameUtils.InputHandler.IsSpecialTouchInProgress( 0x08 ) == false )
					{
						// Releasing the special touch fails the catch. Still holding it in room 14
						// starts the return. Otherwise the state is checked again next frame.
						GotoState( 4 );
					}
					else if( GameLogic.GetActiveRoomIndex() == 14 )
					{
						GotoState( 5 );
					}
					break;
	
				case 4: // <<!CATCH-FAILED! >>
					// Wait until state time is finished before moving on
					if( m_fStateTime > 1f )
					{
						GotoState( 2 );
					}
					break;
	
				case 5:	// State to return a myling from a touch controlled riverhorse
					// A valid index means a return is in progress. -1 means the return finished
					// and the code waits for the camera.
					if( m_nCaughtMylingIndex != -1 )
					{
						// Update the river horses's input-controlled touch position and check if myling return is complete
						m_hMylingArray[m_nCaughtMylingIndex].UpdateReturnTargetPos(
							m_hRiverHorse.GetMylingReturnedPositionX( m_nCaughtMylingIndex ),
							m_hRiverHorse.GetMylingReturnedPositionY( m_nCaughtMylingIndex )
							);

						if( m_hMylingArray[m_nCaughtMylingIndex].IsReturnCompleted() == true )
						{
							// Returned mylings map to bits: 0 to 32, 1 to companion, 2 to kiln, 3
							// to 256.
							switch( m_nCaughtMylingIndex )
							{
							case 0:	m_nPuzzleFlags |= 32;	break;
							case 1:	m_nPuzzleFlags |= FLAG_RETURNED_COMPANION_MYLING;	break;
							case 2:	m_nPuzzleFlags |= FLAG_RETURNED_KILN_MYLING;	break;
							case 3:	m_nPuzzleFlags |= 256;	break;
							}
							
							// Save progress for registering a returned myling
							GameLogic.SaveProgress( true );

							// Tell the river horse about this event, signal the myling to just disappear
							m_hRiverHorse.OnMylingReturned( m_nCaughtMylingIndex );
							// Clearing the index moves the next frame to the camera wait and
							// prevents the same return being counted twice.
							m_nCaughtMylingIndex = -1;
						}
					}
					else if( GameLogic.IsCutsceneScrollComplete() == true )
					{
						// When the camera settles, having all four bits leads to the fire state,
						// and otherwise play returns to teasing.
						if( ( ( m_nPuzzleFlags & 256 ) != 0 ) &&
						    ( ( m_nPuzzleFlags & FLAG_RETURNED_KILN_MYLING ) != 0 ) &&
						    ( ( m_nPuzzleFlags & FLAG_RETURNED_COMPANION_MYLING ) != 0 ) &&
						    ( ( m_nPuzzleFlags & 32 ) != 0 ) )
						{
							GotoState( 6 );
						}
						else
						{
							GotoState( 2 );
						}
					}
					break;
					
				case 6:	// Fire state
					// Logic update for animation state timings
					switch( m_hRiverHorse.GetCurrentState() )
					{
					// River horse sub-state 4 hands off to 5 when its animation completes.
					case 4:
						// Check if state has finished/needs to be changed
						if( m_hRiverHorse.IsCurrentStateComplete() == true )
						{
							m_hRiverHorse.GotoState( 5 );
						}
						break;
						
					case 5:
						// In sub-state 5, each of fires 0 to 3 starts when its myling begins
						// descending. State 7 follows once the river horse finishes.
						for( i = 0; i < 4; ++i )
						{
							if( ( m_hRiverHorse.IsMylingDescending( i ) == true ) && ( m_hMylingFireArray[i].IsActive() == false ) )
							{
								m_hMylingFireArray[i].GotoState( 3 );
							}
						}
						
						// Check if state had changed
						if( m_hRiverHorse.IsCurrentStateComplete() == true )
						{
							GotoState( 7 );
						}
						break;
					}
					break;
					
				case 7: // Myling fire appear state
					// Below the play state, fires 0 to 3 are forced on after 2 seconds. In the
					// play state, the camera is held at the room's scroll offset every frame.
					if( GameLogic.GetCurrentState() < GAMESTATE_Play )
					{
						if( m_fStateTime > 2.0f )
						{
							for( i = 0; i < 4; ++i )
							{
								if( m_hMylingFireArray[i].IsActive() == false )
								{
									m_hMylingFireArray[i].GotoState( 3 );
								}
							}
						}
					}
					else if( GameLogic.GetCurrentState() == GAMESTATE_Play )
					{
						// During this event state, force move camera to the far side of the stairs
						GameLogic.RequestCutscene( GameLogic.GetActiveRoomScrollOffsetX() );
					}

					// Check if state has finished/needs to be changed
					if( m_hRiverHorse.IsCurrentStateComplete() == true )
					{
						GotoState( 8 );
					}
					break;
					
				case 8: // Myling fire appear state
					// Like state 7, but this also brings in fire 4 with state 0.
					if( GameLogic.GetCurrentState() < GAMESTATE_Play )
					{
						if( m_fStateTime > 2.0f )
						{
							for( i = 0; i < 4; ++i )
							{
								if( m_hMylingFireArray[i].IsActive() == false )
								{
									m_hMylingFireArray[i].GotoState( 3 );
								}
							}
							
							if( m_hMylingFireArray[4].IsActive() == false )
							{
								m_hMylingFireArray[4].GotoState( 0 );
							}
						}
					}
					else if( GameLogic.GetCurrentState() == GAMESTATE_Play )
					{
						// In the play state, fires 0 to 3 are sent to state 4 every frame and the
						// camera is pinned.
						for( i = 0; i < 4; ++i )
						{
							m_hMylingFireArray[i].GotoState( 4 );
						}

						GameLogic.RequestCutscene( GameLogic.GetActiveRoomScrollOffsetX() );
					}
					else
					{
						// Above the play state, the reused flag means the special touch is held.
						// Releasing it re-arms catching, so each press teases at most one fire.
						bWasTouchInProgress = GameUtils.InputHandler.IsSpecialTouchInProgress( 0x08 );
						if( !bWasTouchInProgress )
						{
							m_bSpecialTouchReleaseRequired = false;
						}
						
						if( !m_bSpecialTouchReleaseRequired )
						{
							for( i = 0; i < 4; ++i )
							{
								if( bWasTouchInProgress )
								{
									if( m_hMylingFireArray[i].IsCatchable() == true )
									{
										m_bSpecialTouchReleaseRequired = true;
										
										m_hMylingFireArray[i].GotoState( 5 );

										// The tease sound for fire i is SFX_FIRE_TEASE_01 + i.
										GameLogic.PlayGameAudio( SFX_FIRE_TEASE_01 + i, false );
										
										break;
									}
								}
							}
						}

						// Each fire that is inactive or not spawning adds 0.3 × (1 - alpha). For
						// example, four fully faded fires give 1.2, while three give 0.9.
						fTempX1 = 0f;
						for( i = 0; i < 4; ++i )
						{
							if( !m_hMylingFireArray[i].IsActive() || !m_hMylingFireArray[i].IsSpawning() )
							{
								fTempX1 += ( 1f - m_hMylingFireArray[i].GetCurrentAlpha() ) * 0.3f;
							}
						}

						// Above 1, no active fire is allowed to respawn.
						if( fTempX1 > 1f )
						{
							for( i = 0; i < 4; ++i )
							{
								if( m_hMylingFireArray[i].IsActive() == true )
								{
									m_hMylingFireArray[i].RequestNoRespawn();
								}
							}
						}

						// The master value eases toward the sum at a rate of 4 per second. Because
						// it is a lerp, it passes 1 only while the sum stays above 1.
						m_fMasterMylingFireVisibleValue = Mathf.Lerp( m_fMasterMylingFireVisibleValue, fTempX1, Mathf.Clamp01( fDeltaTime * 4f ) );
						
						if( GameLogic.IsGameAudioPlaying( SFX_FIRE_TEASE_LOOP ) == false )
						{
							GameLogic.PlayGameAudio( SFX_FIRE_TEASE_LOOP, true );
							GameLogic.SetGameAudioVolume( SFX_FIRE_TEASE_LOOP, 0f );
						}
						
						GameLogic.SetGameAudioVolume( SFX_FIRE_TEASE_LOOP, Mathf.Clamp01( m_fMasterMylingFireVisibleValue ) );

						// Fire 4 is invisible until the value reaches 0.12 and fully opaque at
						// 0.62. Its scale grows from 0.5 to 1 as the value goes from 0 to 1.
						m_hMylingFireArray[4].SetCurrentAlpha( Mathf.Clamp01( ( m_fMasterMylingFireVisibleValue - 0.12f ) / 0.5f ) );
						m_hMylingFireArray[4].SetCurrentScaleFactor( 0.5f + ( Mathf.Clamp01( m_fMasterMylingFireVisibleValue ) * 0.5f ) );
						
						if( m_fMasterMylingFireVisibleValue > 1f )
						{
							GotoState( 9 );
						}
					}
					break;
					
				case 9: // Final myling fire object state
					bWasTouchInProgress = GameUtils.InputHandler.IsSpecialTouchInProgress( 0x08 );
					if( GameLogic.GetCurrentState() < GAMESTATE_Play )
					{
						// Below the play state, fire 4 fades in from 0 at 1 s to full at 5 s of
						// m_fStateTime.
						m_fMasterMylingFireVisibleValue = Mathf.Clamp01( ( m_fStateTime - 1f ) * 0.25f );
						
						m_hMylingFireArray[4].SetCurrentAlpha( m_fMasterMylingFireVisibleValue );
					}
					else if( GameLogic.GetCurrentState() == GAMESTATE_Play )
					{
						// In the play state, holding the touch grabs fire 4 once (state 2), and
						// releasing it sends fire 4 to state 1. m_bCaughtMylingFire keeps the grab
						// from repeating.
						if( bWasTouchInProgress )
						{
							if( ( m_bCaughtMylingFire == false ) && ( m_hMylingFireArray[4].IsCatchable() == true ) )
							{
								m_bCaughtMylingFire = true;
								
								m_hMylingFireArray[4].GotoState( 2 );
							}
						}
						else if( m_bCaughtMylingFire == true )
						{
							m_bCaughtMylingFire = false;
							
							m_hMylingFireArray[4].GotoState( 1 );
						}
					}

					break;

				case 10:
					// Materials 19 and 20 ramp from 0 to 1 over 2 seconds (0.25 at 0.5 s), are
					// then set exactly to 1, and the state moves to 11.
					if( m_fStateTime < 2f )
					{
						fTempX2 = Mathf.Clamp01( m_fStateTime / 2f );

						GameLogic.SetSceneMaterialColorScaler( 19, fTempX2 );
						GameLogic.SetSceneMaterialColorScaler( 20, fTempX2 );
					}
					else
					{
						GameLogic.SetSceneMaterialColorScaler( 19, 1f );
						GameLogic.SetSceneMaterialColorScaler( 20, 1f );

						GotoState( 11 );
					}
					break;
				}
				
				// Logic update for animation state timings
				m_hRiverHorse.Update( fDeltaTime, fScrollOffset, fDeltaScrollOffset );
			
				// Mylings are updated only in states 2 through 6.
				if( ( m_nState >= 2 ) && ( m_nState <= 6 ) )
				{
					for( i = 0; i < 4; ++i )
					{
						m_hMylingArray[i].Update( fDeltaTime, fScrollOffset, fDeltaScrollOffset );
					}
				}
				
				if( m_nState >= 6 )
				{
					// All five fires, including the final one at index 4, are updated from state 6
					// on.
					for( i = 0; i < 5; ++i )
					{
						m_hMylingFireArray[i].Update( fDeltaTime, fScrollOffset, fDeltaScrollOffset );
					}
				}

				// Update lower speed sound effect updating:
				ProcessDynamicSounds( fDeltaTime );
			}
		}
	}
}
