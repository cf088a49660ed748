/*
 * Advances one tear each frame through hidden, spawning, falling or rising, and splash states. A
 * spawn timer that tears share is advanced at most once per engine frame, and a tear spawns only
 * after its own delay and a minimum gap since the last spawn. The horizontal position follows
 * scroll changes through a target x that it eases toward. Respawn after a rise or a splash happens
 * only when bAutoRespawn is set.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour {
	//==========================================================================
	// SGGameLogic.SGMylingTear <<<<
	//==========================================================================

	public partial class SGMylingTear
	{
		//==========================================================================
		// Public Methods
		//==========================================================================

		public void Update( float fDeltaTime, float fDeltaScrollOffset, float fRespawnX, float fRespawnY, float fGroundY,
			bool bAutoRespawn, bool bUpdateRespawn )
		{
			// A hidden tear restarts only when both flags are set, and it returns at once, so no
			// timers advance on that call.
			if( bUpdateRespawn )
			{
				if( bAutoRespawn && m_nState == MTS_Hidden )
				{
					GotoState( MTS_Spawning );
					return;
				}
			}

			if( m_nState == MTS_Hidden )
			{
				return;
			}

			// Update SGMylingTearSpawn time-out timer if necessary... -->
			if( l_nLastSpawnTimerFrame < Time.frameCount )
			{
				l_fTimeSinceLastSpawn += fDeltaTime;
				l_nLastSpawnTimerFrame = Time.frameCount;
			}
			// <-- Update SGMylingTearSpawn time-out timer if necessary...

			m_fStateTime += fDeltaTime;

			switch( m_nState )
			{
			case MTS_Spawning :
				m_fRespawnDelay -= fDeltaTime;
				// Resetting the timer makes any other tear wait the full minimum gap again.
				if( m_fRespawnDelay < 0.0f && l_fTimeSinceLastSpawn > MYLINGTEAR_MIN_TIME_BETWEEN )
				{
					// Last mylingtear spawn...
					l_fTimeSinceLastSpawn = 0.0f; // Reset SGMylingTearSpawn time-out timer ...
					m_hTear.hRenderer.enabled = true; // Show the instance...
					// Position (with initial displacement for X...)...
					m_hTear.hTransitionData.vPosition.x = fRespawnX + Random.Range( -48.0f, 48.0f );
					m_hTear.hTransitionData.vPosition.y = fRespawnY;
					// Scale...
					m_hTear.hTransitionData.vScale.x = m_hTear.vTransitionInitialScale.x * m_fCurrentScaleFactor;
					m_hTear.hTransitionData.vScale.y = m_hTear.vTransitionInitialScale.y * m_fCurrentScaleFactor;
					m_hTear.hTransform.localScale = m_hTear.hTransitionData.vScale;
					// Apply the changes...
					m_hTear.hTransform.localPosition = m_hTear.hTransitionData.vPosition;
					m_fTargetPositionX = m_hTear.hTransitionData.vPosition.x;
					// Spawn below or above of ground level (ground level is at SCROLLFRAME bottom...)... -->
					m_fCurrentGroundY = fGroundY + Random.Range( 0.0f, 24.0f );
					if( m_fCurrentGroundY < fRespawnY )
					{
						GotoState( MTS_FallingDown ); // ... fall down...
					}
					else
					{
						GotoState( MTS_RisingUp ); // ... rise up...
					}
					// <-- Spawn below or above of ground level (ground level is at SCROLLFRAME bottom...)...
				}
				break;

			case MTS_FallingDown :
				// Speed builds up to the cap; the x easing factor fDeltaTime * 32 is about 0.53 at
				// 60 fps and reaches 1, an instant snap, at 31.25 fps or less.
				m_fFallVelocity += MYLINGTEAR_ACC * fDeltaTime;
				m_fFallVelocity = Mathf.Min( m_fFallVelocity, MYLINGTEAR_MAX_VELOCITY );
				m_fTargetPositionX += fDeltaScrollOffset;
				m_hTear.hTransitionData.vPosition.x = Mathf.Lerp( m_hTear.hTransitionData.vPosition.x, m_fTargetPositionX,
					Mathf.Clamp01( fDeltaTime * 32.0f ) );
				m_hTear.hTransitionData.vPosition.y -= m_fFallVelocity * fDeltaTime;
				m_hTear.hTransform.localPosition = m_hTear.hTransitionData.vPosition;
				if( m_hTear.hTransitionData.vPosition.y < m_fCurrentGroundY )
				{
					m_hTearSplash.hTransitionData.vPosition.x = m_hTear.hTransitionData.vPosition.x;
					// The splash sits half the tear's scaled height below the ground line.
					m_hTearSplash.hTransitionData.vPosition.y = m_fCurrentGroundY -
						( m_hTear.hTransitionData.vScale.y * 0.5f ); // Because of PolyWorld back plane rotation...
					// Scale...
					m_hTearSplash.hTransitionData.vScale.x = m_hTearSplash.vTransitionInitialScale.x * m_fCurrentScaleFactor;
					m_hTearSplash.hTransitionData.vScale.y = m_hTearSplash.vTransitionInitialScale.y * m_fCurrentScaleFactor;
					m_hTearSplash.hTransform.localScale = m_hTearSplash.hTransitionData.vScale;
					// Apply changes...
					m_hTearSplash.hTransform.localPosition = m_hTearSplash.hTransitionData.vPosition;
					GotoState( MTS_GroundCollide );
				}
				break;

			case MTS_RisingUp :
				// Rising reuses the same speed build-up and ends once the tear passes the ground
				// line.
				m_fFallVelocity += MYLINGTEAR_ACC * fDeltaTime;
				m_fFallVelocity = Mathf.Min( m_fFallVelocity, MYLINGTEAR_MAX_VELOCITY );
				m_fTargetPositionX += fDeltaScrollOffset;
				m_hTear.hTransitionData.vPosition.x = Mathf.Lerp( m_hTear.hTransitionData.vPosition.x, m_fTargetPositionX,
					Mathf.Clamp01( fDeltaTime * 32.0f ) );
				m_hTear.hTransitionData.vPosition.y += m_fFallVelocity * fDeltaTime;
				m_hTear.hTransform.localPosition = m_hTear.hTransitionData.vPosition;
				if( m_hTear.hTransitionData.vPosition.y > m_fCurrentGroundY )
				{
					if( bAutoRespawn )
					{
						GotoState( MTS_Spawning ); // ... start over...
					}
					else
					{
						GotoState( MTS_Hidden ); // ... hide...
					}
				}
				break;

			case MTS_GroundCollide :
				// The splash lasts 0.4 seconds.
				if( m_fStateTime < 0.4f )
				{
					m_fTargetPositionX += fDeltaScrollOffset;
					m_hTearSplash.hTransitionData.vPosition.x = Mathf.Lerp( m_hTearSplash.hTransitionData.vPosition.x, m_fTargetPositionX,
						Mathf.Clamp01( fDeltaTime * 32.0f ) );
					m_hTearSplash.hTransform.localPosition = m_hTearSplash.hTransitionData.vPosition;
					// Uses 50 ms frames on a 3-column strip: at 0.27 s, frame 5 gives u = 0.8125 +
					// 0.125 = 0.9375 and v = 0.5 - 0.03125 = 0.46875.
					int nMeshUVSet = Mathf.Clamp( (int)( m_fStateTime / 0.05f ), 0, 7 );
					GameUtils.GameObjectHandler.SetPolygonUV( m_hTearSplash.hMesh, 0.0625f, 0.03125f,
						0.8125f + ( 0.0625f * ( nMeshUVSet % 3 ) ), 0.5f - ( 0.03125f * ( nMeshUVSet / 3 ) ) );
				}
				else if( bAutoRespawn )
				{
					GotoState( MTS_Spawning ); // ... start over...
				}
				break;
			}
		}
	}

	// <<<< SGGameLogic.SGMylingTear
}
