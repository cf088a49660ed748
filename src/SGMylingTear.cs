/*
 * Builds one tear and its splash as two game objects from the same material resource under
 * gameworld/puzzle, and moves them through the states hidden, respawn, falling down, falling up
 * and grounded. GotoState applies each state's entry effects: renderer visibility, velocity reset,
 * a random respawn delay and scale, and UV windows for the tear or splash. It then records the
 * state and zeroes its timer. The spawn timer fields and the GameUtils reference are static, so
 * all tears share them; GameUtils is looked up by the first tear built.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGMylingTear
	{
		const float MYLINGTEAR_DEFAULT_Z		= -44.0f;
		const float MYLINGTEAR_MAX_VELOCITY		= 800.0f;
		/// <summary>
		/// 6 × 800 = 4800 units/s², so the tear reaches its maximum velocity from rest in 1/6 s.
		/// </summary>
		const float MYLINGTEAR_ACC				= MYLINGTEAR_MAX_VELOCITY*6.0f;
		/// <summary>
		/// Lower bound of the random respawn delay; the upper bound is 1.5 s.
		/// </summary>
		const float MYLINGTEAR_MIN_TIME_BETWEEN	= 0.30f;

		const int TEARSTATE_Hidden				= 0;
		const int TEARSTATE_Respawn				= 1;
		const int TEARSTATE_FallDown			= 2;
		const int TEARSTATE_FallUp				= 3;
		const int TEARSTATE_Grounded			= 4;
		// Names Update (SGGameLogic.SGMylingTear.cs) gives the same states
		const int MTS_Hidden					= TEARSTATE_Hidden;
		const int MTS_Spawning					= TEARSTATE_Respawn;
		const int MTS_FallingDown				= TEARSTATE_FallDown;
		const int MTS_RisingUp					= TEARSTATE_FallUp;
		const int MTS_GroundCollide				= TEARSTATE_Grounded;

		/// <summary>
		/// Stays -1 only until the constructor's Hide sets it to hidden.
		/// </summary>
		private int						m_nState								= -1;
		private float					m_fStateTime;
		private float					m_fRespawnDelay;
		private float					m_fFallVelocity;
		private float					m_fCurrentGroundY;
		private float					m_fTargetPositionX;
		private float					m_fCurrentScaleFactor	= 1.0f;
		private SGGameUtils.SGGameObject	m_hTear;
		private SGGameUtils.SGGameObject	m_hTearSplash;
		
		private static float			l_fTimeSinceLastSpawn	= 0.0f;
		private static int				l_nLastSpawnTimerFrame	= -1;
		private static SGGameUtils		GameUtils;

		public SGMylingTear()
		{	
			// The first tear needs an object named core with an SGGameUtils component; later tears
			// reuse the cached reference.
			if( GameUtils == null )
				GameUtils = (SGGameUtils)GameObject.Find( "core" ).GetComponent( "SGGameUtils" );

			GameObject hRoot;
			// gameworld/puzzle must exist, because both objects are parented to its transform.
			hRoot = GameObject.Find( "gameworld/puzzle" );
			m_hTear						= GameUtils.GameObjectHandler.CreateSGGameObjectViaResource( MATERIAL_RESOURCE_PREFIX + "12" );
			m_hTear.hTransform.parent	= hRoot.transform;
			m_hTear.hGameObject.name	= "tear";
			m_hTear.vTransitionInitialPos.z = m_hTear.hTransitionData.vPosition.z = MYLINGTEAR_DEFAULT_Z;
			// The tear is 48 × 64 and the splash 64 × 32. Each size is written to both the initial
			// and the transition scale, so later scaling can be based on the initial size.
			m_hTear.vTransitionInitialScale.x = m_hTear.hTransitionData.vScale.x = 48.0f;
			m_hTear.vTransitionInitialScale.y = m_hTear.hTransitionData.vScale.y = 64.0f;
			m_hTear.hTransform.localScale = m_hTear.hTransitionData.vScale;
			
			m_hTearSplash					= GameUtils.GameObjectHandler.CreateSGGameObjectViaResource( MATERIAL_RESOURCE_PREFIX + "12" );
			m_hTearSplash.hTransform.parent	= hRoot.transform;
			m_hTearSplash.hGameObject.name	= "tearsplash";
			m_hTearSplash.vTransitionInitialPos.z = m_hTearSplash.hTransitionData.vPosition.z = MYLINGTEAR_DEFAULT_Z;
			m_hTearSplash.vTransitionInitialScale.x = m_hTearSplash.hTransitionData.vScale.x = 64.0f;
			m_hTearSplash.vTransitionInitialScale.y = m_hTearSplash.hTransitionData.vScale.y = 32.0f;
			m_hTearSplash.hTransform.localScale = m_hTearSplash.hTransitionData.vScale;
	
			// Starts hidden, with both renderers off until Show is called.
			Hide();
		}

		public void Show()
		{
			// Respawn keeps both renderers off while it picks a fresh delay and size.
			GotoState( TEARSTATE_Respawn );
		}
		
		public void Hide()
		{
			GotoState( TEARSTATE_Hidden );
		}

		public void ApplyFade( float fValue )
		{
			// The same alpha goes to both objects, so the tear and its splash fade together.
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hTear, fValue );
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hTearSplash, fValue );
		}	
		
		private void GotoState( int nState )
		{
			switch( nState )
			{
				case TEARSTATE_Hidden:
					m_hTear.hRenderer.enabled = false;
					m_hTearSplash.hRenderer.enabled = false;
					break;
					
				case TEARSTATE_Respawn:
					m_fFallVelocity = 0.0f;
					
					m_hTear.hRenderer.enabled = false;
					m_hTearSplash.hRenderer.enabled = false;
					// UnityEngine.Random.Range with floats includes both ends, giving a delay of
					// 0.30–1.5 s and a scale factor of 0.5–1.0.
					m_fRespawnDelay	= UnityEngine.Random.Range( MYLINGTEAR_MIN_TIME_BETWEEN, 1.5f );
					m_fCurrentScaleFactor = UnityEngine.Random.Range( 0.5f, 1.0f );
					break;
					
				case TEARSTATE_FallDown:
					// Each falling state sets its own UV window on the tear mesh.
					GameUtils.GameObjectHandler.SetPolygonUV( m_hTear.hMesh, 0.03125f, 0.046875f, 0.96875f, 0.953125f );
					break;

				case TEARSTATE_FallUp:
					GameUtils.GameObjectHandler.SetPolygonUV( m_hTear.hMesh, 0.03125f, -0.046875f, 0.96875f, 1.0f );
					break;

				case TEARSTATE_Grounded:
					m_fFallVelocity = 0.0f;
				
					// On landing, the tear is hidden and the splash shown with its own UV window;
					// the velocity is zeroed.
					m_hTear.hRenderer.enabled = false;
					m_hTearSplash.hRenderer.enabled = true;
					
					GameUtils.GameObjectHandler.SetPolygonUV( m_hTearSplash.hMesh, 0.0625f, 0.03125f, 0.8125f, 0.5f );
					break;
			}
			
			// Recorded after the entry effects; the timer resets even when the same state is
			// entered again.
			m_nState		= nState;
			m_fStateTime	= 0.0f;
		}
	}
}
