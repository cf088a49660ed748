/*
 * Holds one fire object: the constructor finds the shared "core" and "device" components once for
 * all instances and, when the effect index is -1, builds a unit-sized deformable mesh plus 16
 * frames of UVs from "fire/fajer_NN" source objects, then releases those sources. LoadContent must
 * run before any method that touches m_hInst; it creates either a resource mesh with a child
 * effect mesh or a MeshRenderer on the built mesh, then hides it through ResetContent. GotoState
 * runs the entry work for a state, then stores it and zeroes the state timer. Reset restores the
 * fields, and UnloadContent releases the objects before calling Reset.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour {
	//==========================================================================
	// SGGameLogic.SGMylingFire <<<<
	//==========================================================================

	public partial class SGMylingFire
	{
		//==========================================================================
		// Constants
		//==========================================================================

		private const int MYLINGFIRE_SPRITEANIM_FRAMECOUNT = 16;

		/// <summary>
		/// The constructor divides the source vertices by these values and LoadContent sets them as
		/// the transform scale, so the mesh is stored at unit size and drawn at full size again;
		/// for example, a source vertex at y = 72 is stored as 0.5.
		/// </summary>
		private const float MYLINGFIRE_SCALE_X = 144.0f;
		private const float MYLINGFIRE_SCALE_Y = 144.0f;

		/// <summary>
		/// GotoState puts Spawn at -44 and TeaseSpawn at -26; TeaseRespawn keeps the z of
		/// vTransitionInitialPos, which is -44 from the constructor.
		/// </summary>
		private const float MYLINGFIRE_TEASE_Z = -26.0f;
		private const float MYLINGFIRE_DEFAULT_Z = -44.0f;

		/// <summary>
		/// Multiplied onto vTransitionInitialScale, so the tease factor gives 144 * 0.75 = 108
		/// units per axis; LoadContent divides the effect child's scale by the same 0.75.
		/// </summary>
		private const float MYLINGFIRE_TEASE_SCALEFACTOR = 0.75f;
		private const float MYLINGFIRE_DEFAULT_SCALEFACTOR = 1.0f; 

		private const float MYLINGFIRE_CATCH_RADIUS = 40.0f; // "Actual-R" radius for SGInputSpecialHandler...

		// Time between spark spawns...
		private const float MYLINGFIRE_TIME_BETWEEN_SPARKSPAWN = 0.08f;
		// Time between smoke spawns...
		private const float MYLINGFIRE_TIME_BETWEEN_SMOKESPAWN = 1.0f;

		// States...
		public const int MFS_Spawn = 0;
		/// <summary>
		/// m_nState holds one of these values, or -1 while inactive; every state in between is set
		/// only through GotoState.
		/// </summary>
		public const int MFS_Idle = 1;
		public const int MFS_Caught = 2;
		public const int MFS_TeaseSpawn = 3;
		public const int MFS_TeaseIdle = 4;
		public const int MFS_TeaseEscape = 5;
		public const int MFS_TeaseRespawn = 6;

		// Names Update (SGGameLogic.MylingFireAndCellarFire.cs) gives the same states...
		private static class STATE
		{
			/// <summary>
			/// Aliases for the MFS values; for example, IDLE equals MFS_Spawn (0) and BURNING
			/// equals MFS_TeaseIdle (4), and NOTCREATED matches the -1 that Reset stores.
			/// </summary>
			public const int NOTCREATED = -1;
			public const int IDLE = MFS_Spawn;
			public const int FLYIN = MFS_Idle;
			public const int CAUGHT = MFS_Caught;
			public const int IGNITE = MFS_TeaseSpawn;
			public const int BURNING = MFS_TeaseIdle;
			public const int LEAVE = MFS_TeaseEscape;
			public const int RESPAWN = MFS_TeaseRespawn;
		}

		//==========================================================================
		// Private Static Members
		//==========================================================================

		// SGMylingFire... references for lazy initialization...
		private static SGGameLogic GameLogic = null;
		/// <summary>
		/// Static, so they are shared by every instance and looked up only by the first constructor
		/// call that finds them null.
		/// </summary>
		private static SGGameUtils GameUtils = null;
		private static SGDeviceSpecific DeviceSpecific = null;

		//==========================================================================
		// Private Members
		//==========================================================================

		// General defaults...
		private bool m_bContentInitiated = false;

		// Output data...
		private int m_nState = -1;

		// Sprite animation data...
		private int m_nCurrentAnimFrame = 0;
		/// <summary>
		/// One UV array per animation frame, built only when m_nEffectIndex is -1; when it stays
		/// null, SetSprite computes atlas UVs instead.
		/// </summary>
		private UVDATA[] m_hSpriteAnimUVData = null;

		// Fire mesh deformation data...
		private int m_nFireVertexCount = 0;
		/// <summary>
		/// Deformation set: untouched vertices, a working copy, and a per-vertex weight computed
		/// from height in the constructor; ResetContent copies the untouched vertices back into the
		/// mesh.
		/// </summary>
		private Mesh m_hFireBaseMeshInst = null;
		private Vector3[] m_hFireInitialVertexData = null;
		private Vector3[] m_hFireCurrentVertexData = null;
		private float[] m_hFireVertexDisplacementScaler = null;
		private Vector2 m_vFireTargetDisplacement = Vector2.zero;
		private Vector2 m_vFireCurrentDisplacement = Vector2.zero;
	
		// General data...
		private float m_fStateTime = 0.0f;
		/// <summary>
		/// Room scroll offset X that is already included in the position; OnChangeActiveRoom moves
		/// the fire by the difference to a new offset.
		/// </summary>
		private float m_fScrollOffset = 0.0f;
		private float m_fCurrentScaleFactor = MYLINGFIRE_DEFAULT_SCALEFACTOR;
		private float m_fCurrentAlpha = 0.0f;
		private float m_fTargetPositionX = 0.0f;

		/// <summary>
		/// Only cleared by Reset here.
		/// </summary>
		private bool m_bHiddenByForeground = false;
		private float m_fHiddenByForegroundLastSign = 0.0f;

		private float m_fFlickerTimer = 0.0f;
		private float m_fFlickerValue = 1.0f;
		private float m_fTimeSinceSparkSpawn = 0.0f;
		private float m_fTimeSinceSmokeSpawn = 0.0f;

		private float m_fRandomPosOffsetTimer = 0.0f;
		private Vector2 m_vTargetPosOffset = Vector2.zero;
		private Vector2 m_vCurrentPosOffset = Vector2.zero;

		// Room data...
		private int m_nInitialRoomIndex = -1;
		/// <summary>
		/// m_nCurrentRoomIndex starts equal to the initial room; Reset and TeaseSpawn return it to
		/// the initial room, and a caught fire adopts new rooms.
		/// </summary>
		private int m_nCurrentRoomIndex = -1;

		// Misc data...
		private bool m_bNoRespawnRequested = false;
		/// <summary>
		/// Set when entering Spawn; while it is true, IsCatchable returns false.
		/// </summary>
		private bool m_bSpawnColorFadeActive = false;

		// Object instances...
		private SGGameUtils.SGGameObject m_hInst = null;
		/// <summary>
		/// Original and current UVs of the effect mesh: LoadContent fills them,
		/// ApplyEffectUVOffsetX shifts them, and UnloadContent clears them.
		/// </summary>
		private UVSCROLLDATA m_hEffectUVScrollData;
		private SGGameUtils.SGGameObject m_hEffectInst = null;

		// Special device response...
		private SGCellarInside m_hCellarInsideRoom = null;

		// Override data...
		private int m_nSpecialZoneIndex = -1;
		/// <summary>
		/// Fixed by the constructor: -1 selects the self-built sprite mesh, and any other value
		/// selects the resource mesh with effect mesh "bloss" plus the index + 1 in two digits.
		/// </summary>
		private readonly int m_nEffectIndex = -1;
		private readonly Vector3 m_vInitialPos = Vector3.zero;

		//==========================================================================
		// Public Methods
		//==========================================================================

		// World controller overload constuctor...
		public SGMylingFire( int nInitialRoomIndex, int nEffectIndex, float fInitialX, float fInitialY )
		{
			// Both components are read from the "core" object by type name and cast; later
			// instances skip the search.
			if( GameLogic == null )
			{
				GameLogic =
					(SGGameLogic)GameObject.Find( "core" ).GetComponent( "SGGameLogic" );
			}

			if( GameUtils == null )
			{
				GameUtils =
					(SGGameUtils)GameObject.Find( "core" ).GetComponent( "SGGameUtils" );
			}

			if( DeviceSpecific == null )
			{
				DeviceSpecific =
					(SGDeviceSpecific)GameObject.Find( "device" ).GetComponent( "SGDeviceSpecific" );
			}

			// Private members initialization...
			m_nCurrentRoomIndex = m_nInitialRoomIndex = nInitialRoomIndex;
			m_nEffectIndex = nEffectIndex;
			m_vInitialPos = new Vector3( fInitialX, fInitialY, MYLINGFIRE_DEFAULT_Z );

			// Fetches room instance 24 as SGCellarInside and special-zone handle 8; IsCatchable
			// passes this handle back to the input handler.
			m_hCellarInsideRoom = (SGCellarInside)GameLogic.GetRoomInstance( 24 );
			m_nSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle( 8 );

			// Only the sprite path needs mesh and UV data prepared before content loads.
			if( m_nEffectIndex == -1 )
			{
				SGGameUtils.SGGameObject[] hSourceObject = new SGGameUtils.SGGameObject[MYLINGFIRE_SPRITEANIM_FRAMECOUNT];

				// Recreate the sprite data fed from locale materials...
				SGGameUtils.SGGameObject hSourceSpriteList =
					GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy( "fire",
						GameLogic.GetSceneMaterial( SCENEMATERIAL_MISC ), SCENEMATERIAL_MISC );
				// Names run "fire/fajer_00" to "fire/fajer_15"; each frame mesh must have at least
				// as many UVs as frame 0 has vertices, or the UV copy below indexes out of range.
				for( int nObjectIndex = 0; nObjectIndex < MYLINGFIRE_SPRITEANIM_FRAMECOUNT; nObjectIndex++ )
				{
					hSourceObject[nObjectIndex] =
						GameUtils.GameObjectHandler.CreateSGGameObjectViaFind( "fire/fajer_" + nObjectIndex.ToString( "d2" ) );
				}

				// Use the first frame for template data...
				Mesh hSourceMesh = GameUtils.GameObjectHandler.GetMeshHandle( hSourceObject[0].hGameObject );

				// Mesh base data...
				m_nFireVertexCount = hSourceMesh.vertexCount;
				// Frame 0 supplies the geometry divided back to unit size; UVs start at zero and
				// colors at white, because SetSprite and the vertex-color helpers overwrite them
				// later.
				Vector2[] vUVData = new Vector2[m_nFireVertexCount];
				Color[] fColorData = new Color[m_nFireVertexCount];
				Vector3[] vVerticeData = new Vector3[m_nFireVertexCount];
				for( int nVertexDataIndex = 0; nVertexDataIndex < m_nFireVertexCount; nVertexDataIndex++ )
				{
					vUVData[nVertexDataIndex] = Vector2.zero;
					fColorData[nVertexDataIndex] = Color.white;
					vVerticeData[nVertexDataIndex] = hSourceMesh.vertices[nVertexDataIndex];
					vVerticeData[nVertexDataIndex].x /= MYLINGFIRE_SCALE_X;
					vVerticeData[nVertexDataIndex].y /= MYLINGFIRE_SCALE_Y;
				}

				// Breakout triangle array...
				int nTriangleDataCount = hSourceMesh.triangles.Length;
				int[] nTriangleData = new int[nTriangleDataCount];
				for( int nTriangleIndex = 0; nTriangleIndex < nTriangleDataCount; nTriangleIndex++ )
				{
					nTriangleData[nTriangleIndex] = hSourceMesh.triangles[nTriangleIndex];
				}

				// Generate fire mesh...
				m_hFireBaseMeshInst = new Mesh();
				m_hFireBaseMeshInst.vertices = vVerticeData;
				m_hFireBaseMeshInst.uv = vUVData;
				m_hFireBaseMeshInst.colors = fColorData;
				m_hFireBaseMeshInst.triangles = nTriangleData;
				m_hFireBaseMeshInst.RecalculateBounds();
				m_hFireBaseMeshInst.Optimize();
				m_hFireBaseMeshInst.MarkDynamic();

				// Generate mesh deformation data sets...
				m_hFireInitialVertexData = new Vector3[m_nFireVertexCount];
				m_hFireCurrentVertexData = new Vector3[m_nFireVertexCount];
				m_hFireVertexDisplacementScaler = new float[m_nFireVertexCount];
				for( int nVertexDataIndex = 0; nVertexDataIndex < m_nFireVertexCount; nVertexDataIndex++ )
				{
					// The weight is 0.5 * (y + 0.5)^3, so it grows quickly with height: y = -0.5
					// gives 0, y = 0 gives 0.0625 and y = 0.5 gives 0.5.
					m_hFireInitialVertexData[nVertexDataIndex] =
						m_hFireCurrentVertexData[nVertexDataIndex] = m_hFireBaseMeshInst.vertices[nVertexDataIndex];
					float fScaleValue = m_hFireInitialVertexData[nVertexDataIndex].y + 0.5f;
					m_hFireVertexDisplacementScaler[nVertexDataIndex] = fScaleValue * fScaleValue * fScaleValue;
					m_hFireVertexDisplacementScaler[nVertexDataIndex] *= 0.5f;
				}

				// Fill animation data...
				m_hSpriteAnimUVData = new UVDATA[MYLINGFIRE_SPRITEANIM_FRAMECOUNT];
				// Only the UVs of each frame are kept; geometry for every frame comes from the
				// single base mesh.
				for( int nAnimFrame = 0; nAnimFrame < MYLINGFIRE_SPRITEANIM_FRAMECOUNT; nAnimFrame++ )
				{
					m_hSpriteAnimUVData[nAnimFrame] = new UVDATA();
					m_hSpriteAnimUVData[nAnimFrame].hUVData = new Vector2[m_nFireVertexCount];
					for( int nUVIndex = 0; nUVIndex < m_nFireVertexCount; nUVIndex++ )
					{
						m_hSpriteAnimUVData[nAnimFrame].hUVData[nUVIndex] = hSourceObject[nAnimFrame].hMesh.uv[nUVIndex];
					}
				}

				// Clean poly body mesh...
				for( int nObjectIndex = 0; nObjectIndex < MYLINGFIRE_SPRITEANIM_FRAMECOUNT; nObjectIndex++ )
				{
					// The source objects can be released here because only copied arrays are kept
					// from them.
					hSourceObject[nObjectIndex].Release();
				}
				hSourceSpriteList.Release();
			}
		}

		// Resets the instance to it's initial state...
		public void Reset()
		{
			// Default states...
			m_nState = -1;
			// -1 makes IsActive return false and makes OnChangeActiveRoom ignore room changes.
			m_nCurrentAnimFrame = 0;
			// Timers...
			m_fStateTime = 0.0f;
			m_fScrollOffset = 0.0f;
			m_fCurrentAlpha = 0.0f;
			m_fCurrentScaleFactor = MYLINGFIRE_DEFAULT_SCALEFACTOR;
			m_fFlickerTimer = 0.0f;
			m_fFlickerValue = 1.0f;
			m_fTimeSinceSparkSpawn = 0.0f;
			m_fTimeSinceSmokeSpawn = 0.0f;
			// Fire mesh...
			m_vFireTargetDisplacement = Vector2.zero;
			m_vFireCurrentDisplacement = Vector2.zero;
			// Position offset timers...
			m_fRandomPosOffsetTimer = 0.0f;
			m_vTargetPosOffset = Vector2.zero;
			m_vCurrentPosOffset = Vector2.zero;
			// Room state...
			m_nCurrentRoomIndex = m_nInitialRoomIndex;
			// Misc...
			m_bNoRespawnRequested = false;
			m_bSpawnColorFadeActive = false;
			m_bHiddenByForeground = false;
			m_fHiddenByForegroundLastSign = 0.0f;

			// ResetContent reads m_hInst, which exists only while content is loaded; the scale
			// factor was set to 1 above, so it restores a 144 x 144 scale.
			if( m_bContentInitiated ) // Update content if loaded...
			{
				ResetContent();
			}

			// Runs on every Reset, whether or not the sound is playing.
			GameLogic.StopGameAudio( SFX_FIRE_HOLD, true );
		}

		// Resets the content to it's initial state...
		private void ResetContent()
		{
			// Hides the fire and the optional effect; the position returns to the initial one
			// without any scroll offset.
			m_hInst.hRenderer.enabled = false;

			if( m_hEffectInst != null )
			{
				m_hEffectInst.hRenderer.enabled = false;
			}

			// Reset scale...
			m_hInst.hTransitionData.vScale.x = m_hInst.vTransitionInitialScale.x * m_fCurrentScaleFactor;
			m_hInst.hTransitionData.vScale.y = m_hInst.vTransitionInitialScale.y * m_fCurrentScaleFactor;
			m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
			// Reset position...
			m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition = m_hInst.vTransitionInitialPos;
			m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;

			// After Reset the state is -1, which is below MFS_TeaseSpawn, so the atlas path picks
			// the non-tease row.
			SetSprite( 0 ); // Reset sprite...

			if( m_nEffectIndex == -1 )
			{
				// Reset fire mesh...
				m_hFireBaseMeshInst.vertices = m_hFireInitialVertexData;
			}
		}

		// Loads all content for related to the SGMylingFire instance...
		public void LoadContent()
		{
			// Repeated calls do nothing until UnloadContent clears the flag.
			if( m_bContentInitiated ) // Content already loaded...
				return;
			m_bContentInitiated = true;

			GameObject hRoomContainerRoot = GameObject.Find( "gameworld/puzzle" );

			// Resource path: m_hSpriteAnimUVData is null here, so SetSprite uses atlas UVs on the
			// resource mesh.
			if( m_nEffectIndex != -1 )
			{
				// New mesh collection...
				m_hInst = GameUtils.GameObjectHandler
					.CreateSGGameObjectViaResource( MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC );
				m_hInst.hTransform.parent = hRoomContainerRoot.transform; // Room container root level...
				m_hInst.hGameObject.name = "mylingfire";

				// Apply default position...
				m_hInst.hTransitionData.vPosition =
					m_hInst.vTransitionInitialPos = m_vInitialPos;
				m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

				// Apply default scale...
				m_hInst.hTransitionData.vScale =
					m_hInst.vTransitionInitialScale = new Vector3( MYLINGFIRE_SCALE_X, MYLINGFIRE_SCALE_Y, 1.0f );
				m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;

				// Adapt new mesh collection to older setup...
				m_hEffectInst = GameUtils.GameObjectHandler
					.CreateSGGameObjectViaMeshCollection( "mylingfire_effect", "bloss" + ( m_nEffectIndex + 1 ).ToString( "d2" ),
						ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX ); // Adapt and give names and indices...
				m_hEffectInst.hTransform.parent = m_hInst.hTransform; // Child of mylingfire...

				// Default transform...
				m_hEffectInst.hTransitionData.vPosition =
					m_hEffectInst.vTransitionInitialPos = Vector3.zero;
				m_hEffectInst.hTransform.localPosition = m_hEffectInst.hTransitionData.vPosition;
				// Reverse scale...
				m_hEffectInst.hTransitionData.vScale.x =
					m_hEffectInst.hTransform.localScale.x / MYLINGFIRE_TEASE_SCALEFACTOR;
				m_hEffectInst.hTransitionData.vScale.y =
					m_hEffectInst.hTransform.localScale.y / MYLINGFIRE_TEASE_SCALEFACTOR;
				m_hEffectInst.hTransform.localScale =
					m_hEffectInst.vTransitionInitialScale = m_hEffectInst.hTransitionData.vScale;

				// Black attack mesh...
				Color[] fVertexColor = new Color[m_hEffectInst.hMesh.vertexCount];
				for( int nVertexDataIndex = 0; nVertexDataIndex < m_hEffectInst.hMesh.vertexCount; nVertexDataIndex++ )
				{
					fVertexColor[nVertexDataIndex] = m_hEffectInst.hMesh.colors[nVertexDataIndex];
					if( fVertexColor[nVertexDataIndex].r < 0.5f ) // Strip highlights...
					{
						fVertexColor[nVertexDataIndex] = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
					}
					else
					{
						fVertexColor[nVertexDataIndex] = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
					}
				}
				m_hEffectInst.hMesh.colors = fVertexColor;

				// Resolve UVSCROLLDATA...
				m_hEffectUVScrollData.nUVCount = m_hEffectInst.hMesh.vertexCount;
				m_hEffectUVScrollData.hInitialUVData = new Vector2[m_hEffectUVScrollData.nUVCount];
				m_hEffectUVScrollData.hCurrentUVData = new Vector2[m_hEffectUVScrollData.nUVCount];
				for( int nUVDataIndex = 0; nUVDataIndex < m_hEffectUVScrollData.nUVCount; nUVDataIndex++ )
				{
					m_hEffectUVScrollData.hInitialUVData[nUVDataIndex] =
						m_hEffectUVScrollData.hCurrentUVData[nUVDataIndex] = m_hEffectInst.hMesh.uv[nUVDataIndex];
				}
			}
			else
			{
				// SGGameObject simple overload constuctor...
				m_hInst = GameUtils.GameObjectHandler.CreateSGGameObject( "mylingfire" );
				m_hInst.hTransform.parent = hRoomContainerRoot.transform;

				// Apply default position...
				m_hInst.vTransitionInitialPos =
					m_hInst.hTransitionData.vPosition = m_vInitialPos;
				m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

				// Apply default scale...
				m_hInst.vTransitionInitialScale =
					m_hInst.hTransitionData.vScale = new Vector3( MYLINGFIRE_SCALE_X, MYLINGFIRE_SCALE_Y, 1.0f );
				m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;

				// Build up the object...
				MeshFilter hMeshFilter =
					(MeshFilter)m_hInst.hGameObject.AddComponent( typeof( MeshFilter ) );
				m_hInst.hRenderer =
					(MeshRenderer)m_hInst.hGameObject.AddComponent( typeof( MeshRenderer ) );
				m_hInst.hRenderer.castShadows = false;
				m_hInst.hRenderer.receiveShadows = false;
				m_hInst.hRenderer.sharedMaterial = GameLogic.GetSceneMaterial( SCENEMATERIAL_MISC );
				m_hInst.hMesh = hMeshFilter.sharedMesh = m_hFireBaseMeshInst;

				// Bounds are cached from the unit-sized mesh, before the transform scale applies.
				m_hInst.vMinBounds = m_hInst.hMesh.bounds.min;
				m_hInst.vMaxBounds = m_hInst.hMesh.bounds.max;

				// Init fire vertex color data...
				m_hInst.hVertexColorData = new Color[m_nFireVertexCount];
				for( int nVertexDataIndex = 0; nVertexDataIndex < m_nFireVertexCount; nVertexDataIndex++ )
				{
					m_hInst.hVertexColorData[nVertexDataIndex] = m_hInst.hMesh.colors[nVertexDataIndex];
				}
			}

			// Leaves the newly built object hidden and at its initial pose until GotoState shows
			// it.
			ResetContent();
		}

		// Unloads all content for related to the SGMylingFire instance...
		public void UnloadContent()
		{
			// The flag is cleared before Reset, so Reset skips ResetContent, which would otherwise
			// read the now-null m_hInst.
			if( !m_bContentInitiated )
				return;
			m_bContentInitiated = false;

			// Releases the game object and related resources...
			m_hInst.Release();
			m_hInst = null;

			if( m_hEffectInst != null )
			{
				// Releases the optional effect game object and related resources...
				m_hEffectInst.Release();
				m_hEffectInst = null;
				// Reset UVSCROLLDATA...
				m_hEffectUVScrollData.nUVCount = 0;
				m_hEffectUVScrollData.hInitialUVData = null;
				m_hEffectUVScrollData.hCurrentUVData = null;
			}

			// Default states...
			Reset();
		}

		// Spawn scroll x-offset appiler...
		public void OnChangeActiveRoom( int nRoomIndex )
		{
			// Inactive fires do not follow room scrolling.
			if( m_nState == -1 )
				return;

			float fRoomScrollOffsetX = GameLogic.GetRoomScrollOffsetX( nRoomIndex );

			// Same room: the fire moves by the change in scroll offset; for example, stored offset
			// 0 and new offset 512 move x by +512.
			if( m_nCurrentRoomIndex == nRoomIndex )
			{
				// Translate...
				m_hInst.hTransitionData.vPosition.x +=
					( fRoomScrollOffsetX - m_fScrollOffset );
				m_hInst.hTransform.localPosition =
					m_hInst.hTransitionData.vPosition;
				m_fScrollOffset = fRoomScrollOffsetX;
				m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
			}
			else if( m_nState == MFS_Caught ) // New room request...
			{
				m_nCurrentRoomIndex = nRoomIndex;
				m_fScrollOffset = fRoomScrollOffsetX;
			}
		}

		// Checks if fire is currently visible and active...
		public bool IsActive()
		{
			return m_nState != -1;
		}

		// Checks if fire is currently visible and in general default state...
		public bool IsHidden()
		{
			// Returns true while the renderer is enabled, that is, while the fire is shown.
			return m_hInst.hRenderer.enabled;
		}

		// Checks if fire is spawning in idle mode...
		public bool IsSpawning()
		{
			return m_nState == MFS_Spawn || m_nState == MFS_TeaseSpawn || m_nState == MFS_TeaseRespawn;
		}

		// Checks if fire is currently catchable...
		public bool IsCatchable()
		{
			// All of these must hold: visible, spawn fade no longer flagged, state Idle or
			// TeaseIdle, and the special touch inside the zone handle found in the constructor.
			return m_hInst.hRenderer.enabled && !m_bSpawnColorFadeActive &&
				( ( m_nState == MFS_Idle || m_nState == MFS_TeaseIdle ) &&
				 GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone( 8, m_nSpecialZoneIndex ) );
		}

		// Current alpha value getter...
		public float GetCurrentAlpha()
		{
			return m_fCurrentAlpha;
		}

		// Current position X getter...
		public float GetCurrentPosX()
		{
			return m_hInst.hTransitionData.vPosition.x;
		}

		// Current position Y getter...
		public float GetCurrentPosY()
		{
			return m_hInst.hTransitionData.vPosition.y;
		}

		//==========================================================================
		// Protected Methods
		//==========================================================================

		// State machine...
		public void GotoState( int nState )
		{
			// Entry actions run before m_nState changes, so checks against m_nState here see the
			// previous state; every value, even an unlisted one, is stored and resets the timer.
			switch( nState )
			{
			case MFS_Spawn:
				// Mesh color fade active...
				m_bSpawnColorFadeActive = true;

				// Show instance...
				m_hInst.hRenderer.enabled = true;

				// Prepare position x using a scroll x-offset...
				m_fScrollOffset = GameLogic.GetActiveRoomScrollOffsetX();

				// Reset position...
				m_hInst.hTransitionData.vPosition =
					m_hInst.vTransitionInitialPos;
				// Adds the active room's offset; for example, initial x 100 with offset 1024
				// places the fire at 1124, which also becomes the x target.
				m_hInst.hTransitionData.vPosition.x += m_fScrollOffset;
				m_hInst.hTransitionData.vPosition.z = MYLINGFIRE_DEFAULT_Z;
				m_fTargetPositionX =
					m_hInst.hTransitionData.vPosition.x;

				// Default scale...
				m_fCurrentScaleFactor = MYLINGFIRE_DEFAULT_SCALEFACTOR;
				m_hInst.hTransitionData.vScale.x =
					m_hInst.vTransitionInitialScale.x * m_fCurrentScaleFactor;
				m_hInst.hTransitionData.vScale.y =
					m_hInst.vTransitionInitialScale.y * m_fCurrentScaleFactor;
				m_hInst.hTransform.localScale =
					m_hInst.hTransitionData.vScale;

				// Starts fully dark and transparent; the fade-in is driven elsewhere.
				m_fCurrentAlpha = 0.0f;
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hInst, 0.0f );
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hInst, m_fCurrentAlpha );

				break;

			case MFS_Idle:
				// Leaving Caught swaps the held sound for the release sound; otherwise a spawn
				// still fading is forced dark again.
				if( m_nState == MFS_Caught )
				{
					GameLogic.StopGameAudio( SFX_FIRE_HOLD, true );
					GameLogic.PlayGameAudio( SFX_FIRE_RELEASE, false );
				}
				else if( m_bSpawnColorFadeActive )
				{
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hInst, 0.0f );
				}

				break;

			case MFS_Caught:
				GameLogic.PlayGameAudio( SFX_FIRE_TOUCH, false );
				break;

			case MFS_TeaseSpawn:
				// Show instance...
				m_hInst.hRenderer.enabled = true;

				// Set room state...
				m_nCurrentRoomIndex = m_nInitialRoomIndex;

				// Prepare position x using a scroll x-offset...
				m_fScrollOffset = GameLogic.GetActiveRoomScrollOffsetX();

				// Reset position...
				m_hInst.hTransitionData.vPosition =
					m_hInst.vTransitionInitialPos;
				m_hInst.hTransitionData.vPosition.x += m_fScrollOffset;
				m_hInst.hTransitionData.vPosition.z = MYLINGFIRE_TEASE_Z;
				m_fTargetPositionX =
					m_hInst.hTransitionData.vPosition.x;

				// Default scale...
				m_fCurrentScaleFactor = MYLINGFIRE_TEASE_SCALEFACTOR;
				m_hInst.hTransitionData.vScale.x =
					m_hInst.vTransitionInitialScale.x * m_fCurrentScaleFactor;
				m_hInst.hTransitionData.vScale.y =
					m_hInst.vTransitionInitialScale.y * m_fCurrentScaleFactor;
				m_hInst.hTransform.localScale =
					m_hInst.hTransitionData.vScale;

				// Unlike Spawn, the vertex color starts at full value, so only the alpha fades in.
				m_fCurrentAlpha = 0.0f;
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hInst, 1.0f );
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hInst, m_fCurrentAlpha );

				break;

			case MFS_TeaseIdle:
				break;

			// Only the resource path has an effect child; the sprite path shows nothing extra.
			case MFS_TeaseEscape:
				// Show instance...
				if( m_hEffectInst != null )
				{
					m_hEffectInst.hRenderer.enabled = true;
				}

				break;

			// Keeps the current scale factor and alpha; only the position, the target x and the
			// vertex color are reset.
			case MFS_TeaseRespawn:
				// Show instance...
				m_hInst.hRenderer.enabled = true;

				// Prepare position x using a scroll x-offset...
				m_fScrollOffset = GameLogic.GetActiveRoomScrollOffsetX();

				// Reset position...
				m_hInst.hTransitionData.vPosition =
					m_hInst.vTransitionInitialPos;
				m_hInst.hTransitionData.vPosition.x += m_fScrollOffset;
				m_fTargetPositionX =
					m_hInst.hTransitionData.vPosition.x;

				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hInst, 1.0f );

				break;
			}

			m_nState = nState;
			m_fStateTime = 0.0f;
		}

		// Current alpha value setter...
		public void SetCurrentAlpha( float fValue )
		{
			// Only stores the value, clamped so that 1.3 becomes 1; it does not write to the mesh.
			m_fCurrentAlpha = Mathf.Clamp01( fValue );
		}

		// Current scale factor setter...
		public void SetCurrentScaleFactor( float fValue )
		{
			// Scale...
			m_fCurrentScaleFactor = fValue;
			m_hInst.hTransitionData.vScale.x =
				m_hInst.vTransitionInitialScale.x * m_fCurrentScaleFactor;
			m_hInst.hTransitionData.vScale.y =
				m_hInst.vTransitionInitialScale.y * m_fCurrentScaleFactor;
			m_hInst.hTransform.localScale =
				m_hInst.hTransitionData.vScale;
		}

		// Availability handling...
		public void RequestNoRespawn()
		{
			// Requests outside TeaseEscape are dropped; Reset clears the flag.
			if( m_nState == MFS_TeaseEscape )
			{
				m_bNoRespawnRequested = true;
			}
		}

		// Sprite UV offset apply helper...
		private void SetSprite( int nAnimFrame )
		{
			// The atlas cells are 1/16 wide and tall, 8 per row: frame 11 gives u = 3 * 0.0625 =
			// 0.1875 and v = 0.296875 - 0.0625 = 0.234375, shifted down by 0.125 for tease states
			// (3 and above).
			if( m_hSpriteAnimUVData == null )
			{
				float fUVOffsetYFactor = ( m_nState < MFS_TeaseSpawn ) ? 0.0f : -0.125f;

				GameUtils.GameObjectHandler.SetPolygonUV( m_hInst.hMesh,
					0.0625f,
					0.0625f,
					( nAnimFrame % 8 ) * 0.0625f,
					fUVOffsetYFactor + 0.296875f - ( nAnimFrame / 8 ) * 0.0625f );
			}
			else
			{
				// Sprite path: swaps in the precomputed UV array for the frame, which must be
				// within 0 to 15.
				m_hInst.hMesh.uv = m_hSpriteAnimUVData[nAnimFrame].hUVData;
			}
			m_nCurrentAnimFrame = nAnimFrame;
		}

		// Applies horizontal UV offset for the scrolling fire effect...
		private void ApplyEffectUVOffsetX( float fOffset )
		{
			// Without an effect child there are no UVs to scroll.
			if( m_hEffectInst == null )
			{
				return;
			}

			// The offset is absolute from the initial UVs, so passing 0.25 twice gives the same
			// result as passing it once.
			for( int nUVDataIndex = 0; nUVDataIndex < m_hEffectUVScrollData.nUVCount; nUVDataIndex++ )
			{
				m_hEffectUVScrollData.hCurrentUVData[nUVDataIndex].x =
					m_hEffectUVScrollData.hInitialUVData[nUVDataIndex].x + fOffset;
			}
			m_hEffectInst.hMesh.uv = m_hEffectUVScrollData.hCurrentUVData;
		}
	}

	// <<<< SGGameLogic.SGMylingFire
}
