/*
 * Runs a one-time, frame-by-frame startup sequence. After ScriptInit finds the device component
 * and sets the started flag, Update moves an integer state forward in this order: boot cleanup and
 * camera sizing, an additive async load of the "game" scene, lookup of components on the "core"
 * object, a fade-in of a loading mesh, parenting the UI under the main camera, and then ScriptInit
 * calls on utilities, UI, the Steam helper, game logic and core logic. GotoState resets the state
 * timer, so each state starts timing from zero. The last state enables core logic and then does
 * nothing more.
 */
using UnityEngine;
public class SGBoot : MonoBehaviour
{	
	/// <summary>
	/// State IDs in the order Update walks through them; each case hands off to the next one
	/// through GotoState.
	/// </summary>
	const int BOOT			= 0;
	const int GAMESCENE		= 1;
	const int INIT 			= 2;
	const int LOADING		= 3;
	const int UI_PARENTING	= 4;
	const int GAMEUTILS		= 5;
	const int GAMEUI		= 6;
	const int PLUGINS		= 7;																		
	const int LOGIC			= 8;
	const int COMPLETE		= 9;
	
	/// <summary>
	/// Stays -1 until ScriptInit calls GotoState(BOOT). Update returns early before that, so no
	/// case runs while it is -1.
	/// </summary>
	int									m_nState = -1;
	/// <summary>
	/// Seconds spent in the current state. Update adds Time.deltaTime to it and GotoState sets it
	/// back to zero.
	/// </summary>
	float								m_fStateTime;
	AsyncOperation						m_hAsyncGameLoad;
	Mesh								m_hLoadingMesh;
	SGGameUI							GameUI;
	SGGameUtils							GameUtils;
	SGCoreLogic							CoreLogic;
	SGGameLogic							GameLogic;
	SGDeviceSpecific					DeviceSpecific;
	SGSteamHelper						SteamHelper;

	public bool m_bScriptInitiated = false;

//--------------------------------------------------------------
	public void ScriptInit()
	{
		// ScriptInit must run before Update does anything. It needs an object named "device" that
		// carries this component, because BOOT and OnResolutionChange read sizes from it.
		DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
		
		m_bScriptInitiated = true;
		
		GotoState(BOOT);
	}
//--------------------------------------------------------------
	public void OnResolutionChange()
	{
		// Update all cameras
		Camera.main.orthographicSize = DeviceSpecific.ORTHOGRAPHICSIZE;
		// Uses the same camera sizing as BOOT. CoreLogic is assigned only in the INIT state, so
		// this method must be called only after Update has passed INIT.
		Camera[] hCameraArray = Camera.allCameras;
		for(int i=0; i<hCameraArray.Length; i++)
		{
			// Besides Camera.main, only cameras tagged "PostFXCamera" are resized; other cameras
			// keep their size.
			if(hCameraArray[i].tag == "PostFXCamera")
			{
				hCameraArray[i].orthographicSize = DeviceSpecific.ORTHOGRAPHICSIZE;
			}
		}
		// Notify
		CoreLogic.OnResolutionChange();
	}
//--------------------------------------------------------------
	void GotoState(int nState)
	{
		m_nState = nState;
		
		m_fStateTime = 0f;
	}
//--------------------------------------------------------------
	void Update () 
	{
		if(m_bScriptInitiated == false)
		{
			return;
		}
		
		// Update
		m_fStateTime += Time.deltaTime;
		
		switch(m_nState)
		{
			case BOOT: //..
				// Boot work starts on the first frame after more than 0.2 seconds have passed
				// since ScriptInit.
				if(m_fStateTime > 0.2f)
				{
					DeviceSpecific.OnBoot();
					
					// Cleanup unused resources
					Resources.UnloadUnusedAssets();
	   				// The collection runs after assets are unloaded, so memory released by the
	   				// unload can be reclaimed too.
	   				System.GC.Collect();	
					
					// Set orthographic size (bad performance if done during runtime)
					Camera.main.orthographicSize = DeviceSpecific.ORTHOGRAPHICSIZE;
					Camera[] hCameraArray = Camera.allCameras;
					for(int i=0; i<hCameraArray.Length; i++)
					{
						if(hCameraArray[i].tag == "PostFXCamera")
						{
							hCameraArray[i].orthographicSize = DeviceSpecific.ORTHOGRAPHICSIZE;
						}
					}
					
					// Create audio gameobject
					GameObject hAudioGameObject = new GameObject("audio");					
					// The audio object sits at zero offset under "maincamera", so it moves and
					// turns with the camera.
					hAudioGameObject.transform.parent = GameObject.Find("maincamera").transform;
					hAudioGameObject.transform.localPosition = Vector3.zero;
					hAudioGameObject.transform.localRotation = Quaternion.identity;
					
					// Create text pool 
					GameObject hTextPool = new GameObject("textpool");		
					// The text pool has no parent, so these local values are also its world
					// position.
					hTextPool.transform.localPosition = Vector3.zero;
					hTextPool.transform.localRotation = Quaternion.identity;
					
					GotoState(GAMESCENE);
				}
			break;
			
			case GAMESCENE: //..
				// The first frame in this state starts the load, and later frames poll isDone. The
				// handle is never cleared, so the scene is requested only once.
				if(m_hAsyncGameLoad == null)
				{
					m_hAsyncGameLoad = Application.LoadLevelAdditiveAsync("game");
				}
				else
				if(m_hAsyncGameLoad.isDone == true)
				{
				GotoState(INIT);
				}
			break;
				
			case INIT: //..			
				// Initiate loc strings
				SGLocalization.Init();
					
				// Init core logic
				GameObject hCoreGameObject = GameObject.Find("core");
				// These lookups happen only after the additive load has finished, and each
				// component is fetched from the single "core" object.
				GameUI = (SGGameUI)hCoreGameObject.GetComponent("SGGameUI");
				GameUtils = (SGGameUtils)hCoreGameObject.GetComponent("SGGameUtils");
				CoreLogic = (SGCoreLogic)hCoreGameObject.GetComponent("SGCoreLogic");
				GameLogic = (SGGameLogic)hCoreGameObject.GetComponent("SGGameLogic");
				SteamHelper = (SGSteamHelper)hCoreGameObject.GetComponent("SGSteamHelper");			
						
				// Create loading render object
				GameObject hLoadingGameObject = GameObject.Find(DeviceSpecific.RETINA_UI_MODE==false ? "loading":"loading_retina");	
				MeshFilter hMeshFilter = (MeshFilter)hLoadingGameObject.GetComponent(typeof(MeshFilter));
				MeshRenderer hMeshRenderer = (MeshRenderer)hLoadingGameObject.GetComponent(typeof(MeshRenderer));
				// Places the loading mesh relative to the scene's half-extents. For example,
				// half-width 512 and half-height 384 give (448, -352, -319).
				hLoadingGameObject.transform.localPosition = new Vector3(DeviceSpecific.GAMESCENE_HALFWIDTH-64f, -DeviceSpecific.GAMESCENE_HALFHEIGHT+32.0f,-319f);
				m_hLoadingMesh = hMeshFilter.mesh;
				// The mesh starts fully transparent; the LOADING state raises its alpha.
				SetMeshVertexAlphaColor(m_hLoadingMesh, 0.0f);
				SetPolygonUV(m_hLoadingMesh, 0.109375f, 0.046875f, 0.21875f, 0.0f);
				hMeshRenderer.enabled = true;
				
			    GotoState(LOADING);
			break;
			
			case LOADING: //..
				{
					if(m_fStateTime < 0.6f)
					{
						// Alpha is twice the state time, clamped. At 0.25 s it is 0.5, and from
						// 0.5 s it is 1. The mesh then stays opaque until 0.6 s, when the state
						// moves on.
						SetMeshVertexAlphaColor(m_hLoadingMesh, Mathf.Clamp01(m_fStateTime*2f));	
					}
					else
					{
						GotoState(UI_PARENTING);
					}
				}
			break;
			
			case UI_PARENTING: //..
			// Local z of 2 puts the UI two units in front of the main camera once it is parented.
			GameObject hUIGameObject = GameObject.Find("ui");	
			GameObject hMainCameraGameObject = GameObject.Find("maincamera");
			hUIGameObject.transform.parent = hMainCameraGameObject.transform;
			hUIGameObject.transform.localPosition = new Vector3(0f,0f,2f);
			hUIGameObject.transform.localRotation = Quaternion.identity;
			
			GotoState(GAMEUTILS);
			break;
			
			case GAMEUTILS: //..
				{
					// Each subsystem's ScriptInit runs on its own frame, in the order utilities,
					// UI, Steam helper, game logic and then core logic.
					GameUtils.ScriptInit();
				
			    	GotoState(GAMEUI);
				}
			break;
			
			case GAMEUI: //..
				{
					GameUI.ScriptInit();
				
			    	GotoState(PLUGINS);
				}
			break;
			
			case PLUGINS: //..
				{
					SteamHelper.ScriptInit();

			    	GotoState(LOGIC);
				}
			break;
										
			case LOGIC: //..
				{
					// Final initiation
					GameLogic.ScriptInit();
					CoreLogic.ScriptInit();
					// Core logic is enabled only after its ScriptInit, so its own Update starts
					// with the references already set.
					CoreLogic.enabled = true;
				
					GotoState(COMPLETE);
				}
			break;
			
			case COMPLETE: //..
			// End state: the boot object does nothing further.
			break;
		}		
	}
//--------------------------------------------------------------
	bool SetPolygonUV(Mesh hMesh, float tx, float ty, float offsetx, float offsety)
	{
		// CCW
		Vector2[] hUVS = new Vector2[4];	
		// Writes four UVs: 0 at the offset, 1 shifted by tx, 2 shifted by ty, and 3 shifted by
		// both. The mesh must have exactly four vertices for the assignment to match.
		hUVS[0].x = offsetx;
		hUVS[0].y = offsety;
		hUVS[1].x = offsetx+tx;
		hUVS[1].y = offsety;
		hUVS[2].x = offsetx;
		hUVS[2].y = offsety+ty;
		hUVS[3].x = offsetx+tx;
		hUVS[3].y = offsety+ty;

		hMesh.uv = hUVS;
		
		return true;
	}
//--------------------------------------------------------------
	void SetPolygonVertexColor(Mesh hMesh, Color clr)
	{
		// Set colors
		Color[] hClr = new Color[4];
		// Gives all four vertices the same colour.
		for(int i=0;i<4;i++)
		{
			hClr[i] = clr;
		}
	
		hMesh.colors = hClr;
	}
//--------------------------------------------------------------
	void SetMeshVertexAlphaColor(Mesh hMesh, float fValue)
	{
		// Set colors
		Color[] hClr = new Color[4];
		for(int i=0; i<4; i++)
		{
			// Copies each existing vertex colour so only alpha changes; the mesh must already hold
			// four vertex colours.
			hClr[i] = hMesh.colors[i];
			hClr[i].a = fValue;	
		}
	
		hMesh.colors = hClr;
	}	
//--------------------------------------------------------------
	float GetSmoothInterpolator(float fValue)
	{
		// Clamp 0..1
		float fValueClamped = Mathf.Clamp01(fValue);
		// Sine ease-in-out: an input of 0.5 gives about 0.5. Because 1.57 and 3.14 only
		// approximate π/2 and π, inputs of 0 and 1 give values very close to, but not exactly, 0
		// and 1.
		return (Mathf.Sin(-1.57f+3.14f*fValueClamped)+1f)*0.5f;
	}
}
