using UnityEngine;

/// <summary>
/// One-shot setup. It waits until the "core" object exists and SGGameUtils has initialized, then
/// applies the UV, vertex colour and sprite-animation settings once and removes itself.
/// </summary>
public class _GameObjectDesc : MonoBehaviour 
{
	//******************************************
	// MODULE PARAMETERS
	public const int MAX_SPRITEANIM_SEQUENCES = 20; // Max sprite animation sequences we support

	//******************************************
	// INTERFACE - PARAMETERS
	public bool useBatchHandler = false;				// Use or not batchid/batchindex? 
	/// <summary>
	/// -1 means unset. The batch path needs both batchID and batchIndex.
	/// </summary>
	public int batchID = -1;
	public int batchIndex = -1;
	public bool useUV = false;							// update UV for this object ?
	public bool useFlip = false; 						// flip UV vertically. Used for RTT to accommodate for Unity horizontal texel flip
	public float tilingX;
	public float tilingY;
	public float offsetX = 0.0f;
	public float offsetY = 0.0f;
	public bool useVertexColor = false;	    			// update Vertex color for this object ?
	public Color vertexColor = Color.white;
	public bool useSpriteAnimation = false; 			// update Sprite animation for this object ?
	public int numberOfRows = 0;						// total div in sprite-sheet - rows
	public int numberOfColumns = 0;						// total div in sprite-sheet - columns
	public float gridOffsetX = 0.0f;					// how much offset do I have on the sprite-sheet horizontally
	public float gridOffsetY = 0.0f;					// how much offset do I have on the sprite-sheet vertically
    /// <summary>
    /// Read in order up to the first empty name. Names after a gap are ignored, and at most
    /// MAX_SPRITEANIM_SEQUENCES are used.
    /// </summary>
    public string[] spriteAnimationSequences = new string[MAX_SPRITEANIM_SEQUENCES]; // names of the animations to play
	public float predefinedAnimationFramerate = 0.0f;	// Expected animation framerate if no frames define one
	public bool usePredefinedTileSize = false;			// Warning! Do not use this unless you are sure what you are doing! 
	public float predefinedTileSizeX = 0.0f;			// Screen area of sprite in XZ
	public float predefinedTileSizeY = 0.0f;			// Screen area of sprite in XZ

	//******************************************
	//******************************************
	//MEMBER VARIABLES PROTO
	bool bScriptExecuted = false;
	
	//******************************************
	//******************************************
	// MEMBER VARIABLES - GLOBAL SCRIPTS
	// Dynamic global references. These should be shared across scripts 
	static SGGameUtils GameUtils;

	//******************************************
	//******************************************
	// ON LATE UPDATE
	void LateUpdate()
	{
		//******************************************
		// FIRST RUN - GLOBALS
		// Setup global references
		GameObject hCoreGameObject = GameObject.Find("core");
		if ( hCoreGameObject==null )
		{
			// Without "core" the component stays attached and tries again next frame.
			return; 
		}

		//******************************************
		// FIRST RUN - GLOBALS
		if (GameUtils==null)
		{
			// Static, so the lookup is done once and shared by every instance.
			GameUtils = (SGGameUtils) hCoreGameObject.GetComponent("SGGameUtils");
		} 

		//******************************************
		// FIRST RUN - GLOBALS
		// Validate GameUtils reference
		if (GameUtils==null)
		{
			Debug.LogError("GameUtils not found!");
			return;
		}

		//******************************************
		// SCRIPT INCOMPLETE. WAIT
		if ( GameUtils.m_bScriptInitiated==false )
		{
			// The component stays until SGGameUtils reports it is initiated, so setup never runs
			// against an unready handler.
			return;
		}

		//******************************************
		// CALL SCRIPTING CODE IMPLEMENTATION
		if (!bScriptExecuted)
		{
			// Destroy below takes effect at the end of the frame, and this flag keeps
			// ProcessScript from running twice before then.
			ProcessScript(gameObject);
		}
			
		//******************************************
		// DESTROY SCRIPT COMPONENT WHEN INTERFACE DONE
		Destroy(this);
	}

	//******************************************
	//******************************************
	// PROCESS SCRIPT CONTENT
	public void ProcessScript(GameObject hGameObject)
	{
		//******************************************
		// VALIDATE BATCH-ID
		if ( useBatchHandler )
		{
			// Missing batch IDs only log a warning.
			if ( batchID==-1 || batchIndex==-1 )
			{
				if (hGameObject!=null)
					Debug.LogWarning("Use of BatchHandler failed for game object with name: "+hGameObject.name);
				else 
					Debug.LogWarning("Use of BatchHandler failed.");
			}					
		}

		//******************************************
		// UV
		if ( useUV )
		{
			//******************************************
			// SET UV FOR OBJECT 
			if ( !useBatchHandler )
			{
				//******************************************
				// GET MESH HANDLE
				Mesh hMeshHandle = GameUtils.GameObjectHandler.GetMeshHandle(hGameObject);
				
				//******************************************
				// SET VERTEX UV
				if ( !GameUtils.GameObjectHandler.SetPolygonUV(hMeshHandle, tilingX, tilingY, offsetX, offsetY, useFlip) )
				{
					Debug.LogWarning("SetPolygonVertexColor() failed for game object with name: "+hGameObject.name);
				}
			}
			//******************************************
			// SET UV FOR BATCH OBJECT
			else
			{
				//******************************************
				// SET VERTEX UV
				GameUtils.BatchHandler.UpdateBatchUVData(batchID, batchIndex, tilingX, tilingY, offsetX, offsetY);
			}
		}

		//******************************************
		// COLOR
		if ( useVertexColor )
		{
			//******************************************
			// SET VERTEX COLOR FOR OBJECT 
			if ( !useBatchHandler )
			{
				//******************************************
				// GET MESH HANDLE
				Mesh hMeshHandle = GameUtils.GameObjectHandler.GetMeshHandle(hGameObject);

				//******************************************
				// SET VERTEX COLOR	
				if (hMeshHandle!=null)
				{
					// Every vertex gets the same colour, and the mesh's existing colour array is
					// replaced as a whole.
					Color[] vertexColors = new Color[hMeshHandle.vertexCount];
					for (int indexVertex=0; indexVertex<hMeshHandle.vertexCount; indexVertex++)
					{
						vertexColors[indexVertex] = vertexColor;
					}
					hMeshHandle.colors = vertexColors;
				}
				else
				{
					Debug.LogWarning("Set vertex color failed for game object with name: "+hGameObject.name);
				}
			}
			//******************************************
			// SET VERTEX COLOR FOR BATCHED OBJECT
			else
			{
				//******************************************
				// SET VERTEX COLOR
				GameUtils.BatchHandler.UpdateBatchColorData(batchID, batchIndex, vertexColor);
			}
		}
		
		//******************************************
		// SPRITE ANIMATION
		if ( useSpriteAnimation )
		{
			//******************************************
			// VALIDATE ANIMATION SEQUENCES
			int cNumAnimationSequences = 0;
			for ( int cIndex=0;cIndex<MAX_SPRITEANIM_SEQUENCES && cIndex<spriteAnimationSequences.Length;cIndex++ )
			{
				if (!string.IsNullOrEmpty(spriteAnimationSequences[cIndex]))
				{
					cNumAnimationSequences ++;
				}
				else 
				{
					// Stops at the first empty name. For example, names at 0, 1 and 3 give a count
					// of 2.
					break;
				}
			}

			//******************************************
			// VALIDATE ANIMATION SEQUENCES COUNT
			if (cNumAnimationSequences>0)
			{
				//******************************************
				// REGISTER SPRITE ANIMATION FOR OBJECT 
				if ( !useBatchHandler )
				{
					if ( !GameUtils.GameObjectHandler.RegisterSpriteAnimationObject(hGameObject, cNumAnimationSequences, ref spriteAnimationSequences,
							numberOfColumns, numberOfRows, gridOffsetX, gridOffsetY, predefinedAnimationFramerate, usePredefinedTileSize, predefinedTileSizeX, predefinedTileSizeY) )
					{
						Debug.LogWarning("RegisterSpriteAnimationObject() failed for game object with name: "+hGameObject.name);
					}
				}
				//******************************************
				// REGISTER SPRITE ANIMATION FOR BATCHED OBJECT
				else
				{
					// The batched variant reports failure as -1 rather than false.
					if ( GameUtils.GameObjectHandler.RegisterSpriteAnimationBatchObject(batchID, batchIndex, cNumAnimationSequences, ref spriteAnimationSequences, 
						numberOfColumns, numberOfRows, gridOffsetX, gridOffsetY, predefinedAnimationFramerate, usePredefinedTileSize, predefinedTileSizeX, predefinedTileSizeY)==-1 )
					{
						if (hGameObject!=null)
							Debug.LogWarning("RegisterSpriteAnimationObject() failed for game object with name: "+hGameObject.name);
						else 
							Debug.LogWarning("RegisterSpriteAnimationObject() failed for batched object.");
					}
				}
			}
		}

		//******************************************
		// FINALIZE
		// Script has now been executed
		bScriptExecuted = true;
	}
}
