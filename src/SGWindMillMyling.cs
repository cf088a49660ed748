/*
 * Extends the windmill myling's per-frame update. The myling hangs from the wing pin on a cloth
 * and swings like a damped pendulum. A touch can drag it until the cloth stretches past 112, which
 * switches it to grabbing. During a windmill transition, the cloth and myling are hidden or tinted
 * with the room's ambient value, and the tint is reapplied once when the transition ends. In its
 * own room or during a transition, it updates the pendulum, the length damper, scale recovery and
 * the cloth's shape. While visibility state is 3, it also drives its touch zone and three tears.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGWindMillMyling: SGGameLogic.SGMyling
	{
		public override void Update( float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset )
		{
			base.Update( fDeltaTime, fScrollOffset, fDeltaScrollOffset );

			if( m_hWindmillRoomInstance.IsWindmillTransitionInProgress())
			{
				// This flag lets the branch below run exactly once, on the first frame after the
				// transition ends.
				m_bWindmillTransitionInProgress = true;
				
				if( m_hWindmillRoomInstance.IsWindmillRoomHidden())
				{
					m_hCloth.hRenderer.enabled = false;
					
					if( m_nState != (int)SGMyling.STATE.STATE_FOUND_ANIM )
						GameUtils.GameObjectHandler.StopSpriteAnimation( m_nSpriteAnimIndex );
				}
				else
				{
					m_hCloth.hRenderer.enabled = true;
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hCloth, m_hWindmillRoomInstance.GetWindmillTransitionAmbientColor());

					if( m_nState == (int)SGMyling.STATE.STATE_SHOWING_SELF )
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hInst, m_hWindmillRoomInstance.GetWindmillTransitionAmbientColor());
					else if( m_nState != (int)SGMyling.STATE.STATE_FOUND_ANIM && m_nState < (int)SGMyling.STATE.STATE_INSIDE )
					{
						m_fCurrentAlpha		= 1.0f;
						m_nVisibilityState	= 3;

						if( m_nSpriteAnimIndex == -1 )
							m_nSpriteAnimIndex = GameUtils.GameObjectHandler.GetListIndexOfSpriteAnimationObject( m_hInst.hGameObject );
							
						GameUtils.GameObjectHandler.PlaySpriteAnimation( m_nSpriteAnimIndex, m_nCurrentSpriteAnimState, false );
						// An ambient value of 1 gives an alpha of 0.75; a value of 0 leaves 1.
						float fColor = 1.0f - m_hWindmillRoomInstance.GetWindmillTransitionAmbientColor() * 0.25f;
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hInst, fColor );
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hInst, m_hWindmillRoomInstance.GetWindmillTransitionAmbientColor());
					}
				}
			}
			else if( m_bWindmillTransitionInProgress )
			{
				m_bWindmillTransitionInProgress = false;
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hCloth, m_hWindmillRoomInstance.GetWindmillTransitionAmbientColor());
				
				if( m_nState != (int)SGMyling.STATE.STATE_FOUND_ANIM )
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hInst, m_hWindmillRoomInstance.GetWindmillTransitionAmbientColor());			
			}

			if(( m_nInitialRoomIndex == GameLogic.GetActiveRoomIndex()) || m_hWindmillRoomInstance.IsWindmillTransitionInProgress())
			{
				if( m_nState == (int)SGMyling.STATE.STATE_HIDDEN )
				{
					// Recalculate pendulum position and rotation
					m_vClothPivotPoint.x	= m_hWingPin.hTransform.position.x;
					m_vClothPivotPoint.y	= m_hWingPin.hTransform.position.y;

					// Dragging is possible only outside a windmill transition, during the myling
					// hunt, and with special touch 8 inside the zone.
					if( !m_hWindmillRoomInstance.IsWindmillTransitionInProgress() && GameLogic.EpisodeHandler.IsMylingHunt() && // Check for input within special zone
						GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone(8, m_nSpecialZoneIndex))
					{
						if( !m_bGrabInProgress )
						{
							// The attach point is captured from the current position only on the
							// first dragged frame, then moved by deltas.
							m_vClothAttachPoint.x	= m_hInst.hTransitionData.vPosition.x;
							m_vClothAttachPoint.y	= m_hInst.hTransitionData.vPosition.y;
						}

						m_bGrabInProgress	 = true;

						// Subtracting the scroll delta keeps the drag anchored in the world as the
						// view scrolls. Normalised touch deltas are scaled to scene units.
						m_vClothAttachPoint.x	-= fDeltaScrollOffset;
						m_vClothAttachPoint.x	+= GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaX(8)*DeviceSpecific.GAMESCENE_WIDTH;
						m_vClothAttachPoint.y	+= GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaY(8)*DeviceSpecific.GAMESCENE_HEIGHT;
						// Keeps the attach point at least 64 below the pivot.
						m_vClothAttachPoint.y	= Mathf.Min( m_vClothAttachPoint.y, m_vClothPivotPoint.y - 64.0f );

						Vector2 vVector	= m_vClothAttachPoint - m_vClothPivotPoint;
						// The length is held to 72–120 around a rest length of 96. For example,
						// 108 compresses the damper by 0.5 and 84 stretches it by 0.5.
						m_fCurrentClothLength	= Mathf.Clamp( vVector.magnitude, 72.0f, 120.0f );

						if( m_fCurrentClothLength > 96.0f )
							m_hClothLengthDamper.Compress( Mathf.Abs(( m_fCurrentClothLength - 96.0f ) / 24.0f ));
						else
							m_hClothLengthDamper.Stretch( Mathf.Abs(( m_fCurrentClothLength - 96.0f ) / 24.0f ));

						// Projects the attach point onto the circle of the clamped length around
						// the pivot.
						m_vClothAttachPoint = m_vClothPivotPoint + vVector.normalized*m_fCurrentClothLength;
						// The drag angle becomes the starting swing amplitude, with the swing
						// timer restarted.
						m_fCurrentClothRotation	= GameLogic.GetAngleFromPoints( m_vClothPivotPoint.x, m_vClothPivotPoint.y, m_vClothAttachPoint.x, m_vClothAttachPoint.y ) - 180.0f;

						m_fTimeSinceResetRotation	= 0.0f;
						m_fDeltaResetRotation		= m_fCurrentClothRotation;
						
						m_hInst.hTransitionData.vPosition.x = m_vClothAttachPoint.x;
						m_hInst.hTransitionData.vPosition.y = m_vClothAttachPoint.y;
					}	
					else
					{
						m_bGrabInProgress = false;
						// Not dragged: the myling hangs at the cloth length below the pin, rotated
						// by the swing angle, at z -44.
						m_hInst.hTransitionData.vPosition = m_hWingPin.hTransform.position + Quaternion.Euler( 0.0f, 0.0f, -m_fCurrentClothRotation ) * (new Vector3( 0.0f, -m_fCurrentClothLength, 0.0f ));
						m_hInst.hTransitionData.vPosition.z = -44.0f;
					}

					m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

					// The jingle plays once, when the myling first sits below the catchable
					// threshold in its own room.
					if( m_nInitialRoomIndex == GameLogic.GetActiveRoomIndex() && m_bJingleWhenVisible && ( m_hInst.hTransitionData.vPosition.y < CATCHABLE_THRESHOLD_POS_Y ))
					{
						m_bJingleWhenVisible = false;
						GameLogic.PlayGameAudio( SFX_JINGLE_FOUND_NEW_MYLING, false );
					}
				}

				// Update cloth string
				m_hClothLengthDamper.Update( fDeltaTime );
				
				// The swing decays for 2 s as amplitude·sin(1.57+6t)·(1-t/2): about the full
				// amplitude at t=0 and about 0.48 of it at t=1. After 2 s the angle is held at its
				// last value.
				if( !m_bGrabInProgress || m_nState != (int)SGMyling.STATE.STATE_HIDDEN )
				{
					m_fTimeSinceResetRotation += fDeltaTime;
	
					if( m_fTimeSinceResetRotation < 2.0f )
					{
						float fAmpModifier		= 1.0f - m_fTimeSinceResetRotation/2.0f;
						m_fCurrentClothRotation	= m_fDeltaResetRotation*Mathf.Sin( 1.57f + m_fTimeSinceResetRotation*6.0f ) * fAmpModifier;
					}

					// When not dragged, the length is set back to the rest length plus the
					// damper's current value.
					m_fCurrentClothLength = 96.0f + m_hClothLengthDamper.GetValue();	
				}
				
				if( m_bRestoreScale )
				{
					// Get back a normal Myling when in unlocked state 
					m_fTimeSinceRestoreScale					+= fDeltaTime;
					// The scale eases back to 1 at a rate of clamp(dt*6) per frame, for just over
					// one second after a grab.
					m_fCurrentScaleFactor					= Mathf.Lerp( m_fCurrentScaleFactor, 1.0f, Mathf.Clamp01( fDeltaTime * 6.0f ));
					m_hInst.hTransitionData.vScale.x		= m_hInst.vTransitionInitialScale.x * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.y		= m_hInst.vTransitionInitialScale.y * m_fCurrentScaleFactor;
					m_hInst.hTransform.localScale			= m_hInst.hTransitionData.vScale;
					
					if( m_fTimeSinceRestoreScale > 1.0f )
					{
						m_bRestoreScale				= false;
						m_fTimeSinceRestoreScale	= 0.0f;
					}
				}

				// Update cloth
				float fClothScaleFactor						= m_fCurrentClothLength/m_hCloth.vTransitionInitialScale.y;
				// The width scales inversely with the stretch, limited to ±10%. For example, if
				// the initial height were 96, a length of 120 gives a factor of 1.25, and the
				// width of 0.8 is clamped to 0.9.
				m_hCloth.hTransitionData.vScale.x		= Mathf.Clamp( m_hCloth.vTransitionInitialScale.x/fClothScaleFactor, m_hCloth.vTransitionInitialScale.x*0.9f, m_hCloth.vTransitionInitialScale.x*1.1f );
				m_hCloth.hTransitionData.vScale.y		= m_hCloth.vTransitionInitialScale.y*fClothScaleFactor;
				m_hCloth.hTransform.localScale			= m_hCloth.hTransitionData.vScale;
				
				// The cloth angle combines the windmill rotation and the swing angle, both
				// negated.
				m_hCloth.hTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, -GameLogic.EpisodeHandler.GetWindmillRotation() - m_fCurrentClothRotation ); 
			}

			if( m_nVisibilityState == 3 )
			{
				// The zone is live once grabbing, or in its own room with no transition and the
				// myling below the catchable threshold.
				if( m_nState >= (int)SGMyling.STATE.STATE_GRABBING || 
					( m_nInitialRoomIndex == GameLogic.GetActiveRoomIndex() && !GameLogic.IsRoomTransitionInProgress() && ( m_hInst.hTransitionData.vPosition.y < CATCHABLE_THRESHOLD_POS_Y )))
				{
					GameUtils.InputHandler.UpdateSpecialZoneRadial( m_nSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX( m_hInst.hTransitionData.vPosition.x ), GameLogic.ConvertWorldPosYToNormScreenPosY( m_hInst.hTransitionData.vPosition.y ), 48.0f*DeviceSpecific.INPUTZONE_SCALER );
				}
			}

			if( m_nVisibilityState == 3 )
			{
				float fEarlyFade	= GameLogic.GetRoomTransitionEarlyFadeValue();

				for( int i = 0; i < 3; ++i )
				{	
					m_hTearArray[i].ApplyFade( fEarlyFade );
					// The next-to-last flag is true only while hidden, with no room transition,
					// and with the world y above 216.
					m_hTearArray[i].Update( fDeltaTime, fDeltaScrollOffset, m_hInst.hTransitionData.vPosition.x, m_hInst.hTransform.position.y, -176.0f, ( m_nState == (int)SGMyling.STATE.STATE_HIDDEN && !GameLogic.IsRoomTransitionInProgress() && m_hInst.hTransform.position.y > 216.0f ) ? true : false, true );
				}
			}
			
			// Runs after all updates: stretching past 112 (within the 120 limit) ends the drag,
			// starts scale recovery and switches to grabbing.
			if( m_bGrabInProgress && m_fCurrentClothLength > 112.0f )
			{
				m_bRestoreScale				= true;
				m_bGrabInProgress			= false;
				m_fTimeSinceRestoreScale	= 0.0f;
				GotoState( (int)SGMyling.STATE.STATE_GRABBING );
			}
		}
	}
}
