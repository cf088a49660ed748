/*
 * Runs the top-level game flow once boot code enables this component. Each frame, Update first
 * advances the shared subsystems (utilities, UI, game logic, Steam helper), then applies any
 * pending state request through GotoCoreState, then acts on the current state. The states normally
 * go INIT, INITGAME, SPLASH, INGAME, each step requested by the state before it. The nested
 * profile class keeps a fixed array of integer parameters and reads or writes it as a binary file.
 * The nested session class keeps per-session counters, copies them into that profile, and posts
 * completed achievements through the Steam helper.
 */
using System.IO;
using UnityEngine;

public class SGCoreLogic : MonoBehaviour
{	
	// States
	const int INIT			= 0;
	const int INITGAME		= 1;
	const int SPLASH		= 2;
	const int LOADING		= 3;
	const int INGAME		= 4;
	
	const int LOADSTATE_Game = 0;
	
	// Game layers 
	public const int 		RENDERLAYER_DEFAULT		= 0;
	public const int 		RENDERLAYER_OVERLAY 	= 8;
	public const int		RENDERLAYER_IGNORERAYCAST = 2;
	
	// Input IDs
	public const int		IID_START				= 9000;
	
	const int				LOADSCENE_HALFTEXTURE_OFFSET = 1;
	const int				LOADSCENE_DEFAULT 			= 3;
	
	/// <summary>
	/// Public static copies of the private state IDs, so other classes can compare against
	/// GetCurrentCoreState.
	/// </summary>
	public static int 		STATE_Init = INIT; 
	public static int 		STATE_InitGame = INITGAME; 
	public static int 		STATE_Splash = SPLASH;
	public static int 		STATE_Loading = LOADING;
	public static int 		STATE_Ingame = INGAME;
	
// Classes
	public SGGameUI			GameUI;
	public SGGameUtils		GameUtils;
	public SGGameLogic		GameLogic;
	public SGDeviceSpecific	DeviceSpecific;
	public SGSteamHelper	SteamHelper;
	
	public SGGameProfile	GameProfile;
	public SGGameSession	GameSession;

// Private variables	
	int						m_nCurrentLoadState = -1;
	
	/// <summary>
	/// Current starts at -1 and the requested state starts at INIT, so the first Update sees a
	/// difference and enters INIT.
	/// </summary>
	int						m_nCurrentCoreState = -1; 
	int						m_nPreviousCoreState = -1;
	int						m_nRequestedCoreState = STATE_Init;
	
	/// <summary>
	/// Cleared whenever the LOADING state is entered.
	/// </summary>
	float 					m_fLoadingTransitionValue;
	
	AsyncOperation			m_hAsyncLevelLoad;
	float					m_fStateTime;
	
	/// <summary>
	/// Real startup time recorded at the previous Update. The difference from it measures the true
	/// gap between frames, unaffected by delta smoothing.
	/// </summary>
	float					m_fRealTimeSinceStart;
	
	float					m_fTimeSinceDebugToggle;
	
//=========================================================================
	public void ScriptInit()
	{	
		// Link classes
		GameUI 				= (SGGameUI)this.gameObject.GetComponent("SGGameUI");
		GameUtils 			= (SGGameUtils)this.gameObject.GetComponent("SGGameUtils");
		GameLogic 			= (SGGameLogic)this.gameObject.GetComponent("SGGameLogic");
		SteamHelper 		= (SGSteamHelper)this.gameObject.GetComponent("SGSteamHelper");
		
		// Device specific
		DeviceSpecific		= (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
	}
//-------------------------------------------------------------------------
	public void OnResolutionChange()
	{
		// Notify
		GameUI.OnResolutionChange();
		GameLogic.OnResolutionChange();
	}
//-------------------------------------------------------------------------
	void OnApplicationFocus(bool bInFocus)
	{
		// Hide mouse when outside game 
		Screen.showCursor = !bInFocus;
		
		// Notify game logic
		if(m_nCurrentCoreState > STATE_Splash)
		if(GameLogic.GetCurrentState() > SGGameLogic.GAMESTATE_LoadComplete)
		{
			// Forwarded only when the core state is past splash and game logic is past
			// LoadComplete. On losing focus during or after the intro, progress is also saved.
			GameLogic.OnFocusChange(bInFocus);
			if(!bInFocus)
			if(GameLogic.GetCurrentState() >= SGGameLogic.GAMESTATE_Intro)
			{
				GameLogic.SaveProgress(true);
			}
		}
	}
//-------------------------------------------------------------------------
	void OnApplicationQuit()
	{
		SteamHelper.OnQuit();
	}
//-------------------------------------------------------------------------
	void InitMenuUI()
	{
	}
//-------------------------------------------------------------------------
	void InitMenuAudio()
	{

	}
//-------------------------------------------------------------------------
	void Update () 
	{
		// Smoothed delta drives the subsystems and the state timer. Unsmoothed real time is kept
		// separately to detect long pauses.
		float fDeltaTime = Time.smoothDeltaTime;
		// On the first frame the stored value is 0, so the gap equals the whole time since
		// startup. The resume check below ignores it because the state is not yet INGAME.
		float fDeltaTimeRealtime = Time.realtimeSinceStartup - m_fRealTimeSinceStart;
		m_fStateTime += fDeltaTime;
		
		m_fRealTimeSinceStart = Time.realtimeSinceStartup;
		
		// Check drop in framerate when application sleeps, signals game logic when done
		if(m_nCurrentCoreState == STATE_Ingame) 
		if(fDeltaTimeRealtime > 0.5f)
		if(GameLogic.GetCurrentState() > SGGameLogic.GAMESTATE_LoadComplete)
		{
			// A real gap above 0.5 s, for example after the application was suspended, is reported
			// as a resume. This happens only in game and after loading has completed.
			GameLogic.OnDetectApplicationResume();
		}
				
		// Update core systems
		GameUtils.OnEarlyUpdate(fDeltaTime);
		GameUI.OnUpdate(fDeltaTime);
		GameLogic.OnUpdate(fDeltaTime);
		GameUtils.OnUpdate(fDeltaTime);
		SteamHelper.OnUpdate(fDeltaTime);
		
		// Goto requested state
		if(m_nCurrentCoreState != m_nRequestedCoreState)
		{
			// At most one pending request is applied per frame, before the switch. A request made
			// inside the switch therefore takes effect on the next frame.
			GotoCoreState(m_nRequestedCoreState);
		}
		
		switch(m_nCurrentCoreState) 
		{
			// Init
			case INIT:
			// INIT lasts only one frame; its real work happened in GotoCoreState.
			RequestCoreState(STATE_InitGame);
			break;
						
			// Game init
			case INITGAME:
				// Don't process anymore messages if steam auth is in process
				if(SteamHelper.IsSteamAuthInProgress() == false)
				{
					// Check if user is authorized later, otherwise we can't show the splash
					if(SteamHelper.IsSteamUserAuthorized() == true)
					{
						// While Steam authorisation is in progress the state waits here. Once it
						// ends, an unauthorised user causes Application.Quit.
						RequestCoreState(STATE_Splash);					
					}
					else
					{
						Application.Quit();
					}
				}
			break;
			
			// Splash and menus
			case SPLASH:
				{
					if(m_fStateTime > 1f)
					{
						// Splash lasts just over one second of smoothed time, then goes straight
						// to INGAME. LOADING is not part of this path.
						RequestCoreState(STATE_Ingame);
					}
				}
			break;
			
			// Loading 
			case LOADING:
			break;
			
			// Game play
			case INGAME:
			{
				// GameSession is created when INIT is entered, so it exists by the time this state
				// runs.
				GameSession.Update(fDeltaTime);
			}
			break;
		}
	}			
//-------------------------------------------------------------------------
	public void OnTextChar()
	{

	}
//-------------------------------------------------------------------------
	public void OnInteractionFocus()
	{
		
	}
//-------------------------------------------------------------------------
	public void OnInteractionLostFocus()
	{

	}
//-------------------------------------------------------------------------
	public void OnInteraction(int nInteractionID, int nParam)
	{
		// In game, every interaction goes to game logic. Otherwise it falls into the title switch,
		// where IID_START has no action.
		if(m_nCurrentCoreState == STATE_Ingame)
		{
			GameLogic.OnInteraction(nInteractionID, nParam);
		}
		else
		// Title stuff
		switch(nInteractionID)
		{
			case IID_START:
			break;
		}
	}	
//-------------------------------------------------------------------------
	public int GetCurrentCoreState()
	{
		return m_nCurrentCoreState;
	}
//-------------------------------------------------------------------------
	public int GetPreviousCoreState()
	{
		return m_nPreviousCoreState;
	}
//-------------------------------------------------------------------------
	public bool IsLoadingInProgress()
	{
		// True both while LOADING is only requested and while it is current.
		return m_nRequestedCoreState == STATE_Loading || m_nCurrentCoreState == STATE_Loading;
	}
//-------------------------------------------------------------------------
	public void RequestCoreState(int nState)
	{
		// Only records the target; Update applies it. Several requests in one frame overwrite each
		// other, and the last one wins.
		m_nRequestedCoreState = nState;
	}
//-------------------------------------------------------------------------
	void GotoCoreState(int nState)
	{
		// Entry work runs before the state fields are updated, so during it GetCurrentCoreState
		// still returns the old state.
		switch(nState)
		{
		
			case INIT: // ..
				InitMenuUI();
				InitMenuAudio();
				
				// Load game profile
				GameProfile = new SGGameProfile();
				// If no file exists, Load returns false and every parameter stays 0, so language 0
				// is applied.
				GameProfile.Load();
				int nLanguage = GameProfile.GetParam(SGGameProfile.PARAM_LANGUAGE);
				SGLocalization.SetLanguage(nLanguage);
				
				// Create game session
				GameSession = new SGGameSession();
				// Reads the session counters from the profile, which must already be created and
				// loaded just above.
				GameSession.LoadState();
				
				// Cleanup memory
				System.GC.Collect();
			break;
			
			case INITGAME: // ..			
				GameLogic.Init();
				Shader.WarmupAllShaders();
				
				// Cleanup memory
				System.GC.Collect();
			break;
			
			case SPLASH: // ..
				// Cleanup memory
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				
				// The device layer is notified only after unused assets have been unloaded on
				// entering splash.
				DeviceSpecific.OnCoreInitiated();
			break;
			
			case LOADING: // ..
				m_hAsyncLevelLoad = null;
				m_fLoadingTransitionValue = 0f;
			break;
			
			case INGAME: // ..
				// All completed achievements are posted again on each entry to INGAME, before game
				// logic is asked to load.
				GameSession.ProcessStatsAndAchievements();
				GameSession.DumpStateToLog();
				
				GameLogic.RequestState(SGGameLogic.GAMESTATE_Load, true);
			break;
		}
		
		m_nPreviousCoreState = m_nCurrentCoreState;
		// Sets both current and requested, clearing any pending request so Update does not
		// re-enter the state.
		m_nCurrentCoreState = m_nRequestedCoreState = nState;
		m_fStateTime = 0f;
	}	
//-------------------------------------------------------------------------
	public void DebugLog(string s)
	{		
		// The time after the label is m_fStateTime, the smoothed time since the last
		// GotoCoreState, printed with two decimals.
		Debug.Log(""+s+" [Time: "+Time.realtimeSinceStartup.ToString("f2")+" Time spent in previous state: "+m_fStateTime.ToString("f2")+"]");
	}
//=========================================================================
	public class SGGameSession
	{
		/// <summary>
		/// Event IDs accepted by ReportGameEvent; any other ID changes nothing.
		/// </summary>
		public const int GAME_EVENT_MAP_USED		= 0;
		public const int GAME_EVENT_HINT_USED		= 1;
		public const int GAME_EVENT_SEEN_DOLL 		= 2;
		public const int GAME_EVENT_SEEN_RUNESTONE 	= 3;
		
		float 			m_fSessionTime;
		
		int				m_nUsedMapCount;
		int				m_nUsedHintCount;
		int				m_nSeenDollCount;
		int				m_nSeenRunestoneCount;
		
		/// <summary>
		/// Static, so all sessions share the references. They are fetched from the "core" object
		/// only on the first construction, when they are still null.
		/// </summary>
		static SGCoreLogic 	CoreLogic;
		static SGGameLogic 	GameLogic;
//------------------------------------------------------------------------
		public SGGameSession()
		{
			Debug.Log("ACTIVATED: GameSession");
			if(CoreLogic==null){CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");}
			if(GameLogic==null){GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");}
		}
//------------------------------------------------------------------------
		public void Reset()
		{
			// Reset and Restart do the same thing: zero the counters and copy them into the
			// profile. This does not write the file; that needs the profile's Save.
			m_fSessionTime = 0f;
			m_nUsedMapCount = 0;
			m_nUsedHintCount = 0;
			m_nSeenDollCount = 0;
			m_nSeenRunestoneCount = 0;
						
			SaveState();
		}
//------------------------------------------------------------------------
		public void Restart()
		{
			m_fSessionTime = 0f;
			m_nUsedMapCount = 0;
			m_nUsedHintCount = 0;
			m_nSeenDollCount = 0;
			m_nSeenRunestoneCount = 0;
			
			SaveState();
		}
//------------------------------------------------------------------------
		public void LoadState()
		{
			// Session time comes back as whole seconds because the profile stores ints.
			m_fSessionTime				= CoreLogic.GameProfile.GetParam(SGGameProfile.PARAM_GAMESESSION_TIME);
			m_nUsedMapCount				= CoreLogic.GameProfile.GetParam(SGGameProfile.PARAM_GAMESESSION_MAP);
			m_nUsedHintCount			= CoreLogic.GameProfile.GetParam(SGGameProfile.PARAM_GAMESESSION_HINT);
			m_nSeenDollCount			= CoreLogic.GameProfile.GetParam(SGGameProfile.PARAM_GAMESESSION_DOLL);
			m_nSeenRunestoneCount		= CoreLogic.GameProfile.GetParam(SGGameProfile.PARAM_GAMESESSION_RUNESTONE);
		}
//------------------------------------------------------------------------
		public void SaveState()
		{
			// The cast truncates, so 125.7 seconds is stored as 125.
			CoreLogic.GameProfile.SetParam(SGGameProfile.PARAM_GAMESESSION_TIME, (int)m_fSessionTime);
			CoreLogic.GameProfile.SetParam(SGGameProfile.PARAM_GAMESESSION_MAP, m_nUsedMapCount);
			CoreLogic.GameProfile.SetParam(SGGameProfile.PARAM_GAMESESSION_HINT, m_nUsedHintCount);
			CoreLogic.GameProfile.SetParam(SGGameProfile.PARAM_GAMESESSION_DOLL, m_nSeenDollCount);		
			CoreLogic.GameProfile.SetParam(SGGameProfile.PARAM_GAMESESSION_RUNESTONE, m_nSeenRunestoneCount);				
		}
//------------------------------------------------------------------------
		public float GetSessionTimeInSeconds()
		{
			return m_fSessionTime;
		}	
//------------------------------------------------------------------------
		public int GetMapUsedCount()
		{
			return m_nUsedMapCount;
		}	
//------------------------------------------------------------------------
		public int GetHintUsedCount()
		{
			return m_nUsedHintCount;
		}	
//------------------------------------------------------------------------
		public int GetSeenDollCount()
		{
			return m_nSeenDollCount;
		}	
//------------------------------------------------------------------------
		public int GetSeenRunestoneCount()
		{
			return m_nSeenRunestoneCount;
		}	
//------------------------------------------------------------------------
		public void Update(float fDeltaTime)
		{
			// Track time spent in game
			if(GameLogic.GetCurrentState() >= SGGameLogic.GAMESTATE_Intro)
			{
				// Time counts only from the intro game state onward; loading and earlier states
				// add nothing.
				m_fSessionTime += fDeltaTime;				
			}
		}
//------------------------------------------------------------------------
		public void ReportGameEvent(int nEvent)
		{
			// Reports the event with data -1; the switch does not read the data value.
			ReportGameEvent(nEvent, -1);
		}	
//------------------------------------------------------------------------
		public void ReportGameEvent(int nEvent, int nData)
		{
			// Counters change only in memory; SaveState is needed to copy them into the profile.
			switch(nEvent)
			{
			case GAME_EVENT_MAP_USED:
				m_nUsedMapCount++;
			break;
					
			case GAME_EVENT_HINT_USED:
				m_nUsedHintCount++;
			break;
			
			case GAME_EVENT_SEEN_DOLL:
				m_nSeenDollCount++;
			break;
			
			case GAME_EVENT_SEEN_RUNESTONE:
				m_nSeenRunestoneCount++;
			break;
			}
		}
//------------------------------------------------------------------------
		public void ProcessStatsAndAchievements()
		{
			// Go through all achievements and post the completed ones to steam
			
			for(int i=0; i<SGSteamHelper.ACHIEVEMENT_COUNT; i++)
			{	
				// Checks every achievement index from 0 to ACHIEVEMENT_COUNT-1 against the
				// profile's bitmask.
				if(CoreLogic.GameProfile.IsAchievementCompleted(i))
				{
					CoreLogic.SteamHelper.RequestPostAchievement(i);
				}				
			}
		}
//-------------------------------------------------------------------------
		public void DumpStateToLog()
		{
		}
	}
//=========================================================================
	public class SGGameProfile
	{
		/// <summary>
		/// Written first in the file. Load reads slots only when the stored version is at least
		/// this value.
		/// </summary>
		const int PROFILEVERSION				= 12;
		
		/// <summary>
		/// Indices into the parameter array. Each must be below NUMBER_OF_PARAMSLOTS or Get and Set
		/// reject it.
		/// </summary>
		public const int PARAM_LANGUAGE						= 0;
		public const int PARAM_EPISODE						= 1;
		public const int PARAM_ROOM							= 2;
		public const int PARAM_SCROLLOFFSET					= 3;
		
		public const int PARAM_EPISODEFLAGS_01				= 4;
		public const int PARAM_EPISODEFLAGS_02				= 5;
		public const int PARAM_EPISODEFLAGS_03				= 6;
		public const int PARAM_EPISODEFLAGS_04				= 7;
		public const int PARAM_EPISODEFLAGS_05				= 8;
		public const int PARAM_EPISODEFLAGS_06				= 9;
		public const int PARAM_EPISODEFLAGS_07				= 10;
		public const int PARAM_EPISODEFLAGS_08				= 11;
		public const int PARAM_EPISODEFLAGS_09				= 12;
		public const int PARAM_EPISODEFLAGS_10				= 13;
		
		public const int PARAM_ACHIEVEMENTS					= 14;
		
		public const int PARAM_GAMESESSION_TIME				= 15;
		public const int PARAM_GAMESESSION_MAP				= 16;
		public const int PARAM_GAMESESSION_HINT				= 17;
		public const int PARAM_GAMESESSION_DOLL 			= 18;
		public const int PARAM_GAMESESSION_RUNESTONE 		= 19;
		
		public const int PARAM_SETTINGS_WALK				= 20;
		public const int PARAM_SETTINGS_QUALITY				= 21;
		
		/// <summary>
		/// Size of the parameter array and number of pairs written by Save; a new parameter needs
		/// this raised.
		/// </summary>
		const int NUMBER_OF_PARAMSLOTS						= 22;

		/// <summary>
		/// On disk each slot is stored as its index plus 1000, so slot 5 is written as 1005.
		/// </summary>
		const int SERIALIZE_BASEID							= 1000;
		
		string	PROFILEPATH;
		
		int[]	m_hProfileParamArray;
//------------------------------------------------------------------------
		public SGGameProfile()
		{
			Debug.Log("ACTIVATED: GameProfile");
			// The profile file lives under the platform's persistent data path.
			PROFILEPATH 		= Application.persistentDataPath+"/gamedata.bin";
			
			m_hProfileParamArray 	= new int[NUMBER_OF_PARAMSLOTS];
			for(int i=0; i<NUMBER_OF_PARAMSLOTS; i++)
			{
				m_hProfileParamArray[i] = 0;
			}
		}
//------------------------------------------------------------------------
		public bool Load()
		{
			// Stays -1 if the file is missing, in which case Load returns false before the version
			// check.
			int nVersion = -1;
			if(File.Exists(PROFILEPATH))
			{
				using (BinaryReader hBinaryReader = new BinaryReader(File.Open(PROFILEPATH, FileMode.Open)))
				{
					nVersion = hBinaryReader.ReadInt32();
					// An older file is not read at all and all values stay 0. Load still returns
					// true, after the warning below.
					if(nVersion >= PROFILEVERSION)
					{
						try
						{
							// File layout: a 4-byte version, then 22 pairs of 4-byte ID and value,
							// 180 bytes in all. A shorter file stops at EndOfStreamException and
							// keeps the values already read.
							for (int i = 0; i < NUMBER_OF_PARAMSLOTS; i++)
							{
								int nID = hBinaryReader.ReadInt32();
								int nValue = hBinaryReader.ReadInt32();
								
								// An unknown ID is skipped. ID 1005 maps to slot 5, while 1030
								// maps to 30, which is out of range and ignored.
								int nParamID = nID-SERIALIZE_BASEID;
								if(ValidateParamID(nParamID))
								{
									m_hProfileParamArray[nParamID] = nValue;
								}
							}
						} 
						catch (EndOfStreamException) 
						{
						}
					}
				}
			} 
			else 
			{
				Debug.Log("GameProfile::Load() - No profile found.");
				
				return false;
			}
			
			// The warning fires for any mismatch, including a newer version.
			if(nVersion!=PROFILEVERSION)
			{
				Debug.LogWarning("GameProfile::Load() - Old profile identified.");
			}
			
			return true;
		}
//-------------------------------------------------------------------------
		public bool Save()
		{
			try
			{
				// FileMode.Create overwrites an existing file with the full current array.
				using (BinaryWriter hBinaryWriter = new BinaryWriter(File.Open(PROFILEPATH, FileMode.Create)))
				{
					hBinaryWriter.Write(PROFILEVERSION);
					for (int i = 0; i < NUMBER_OF_PARAMSLOTS; i++)
					{
						int nID = i+SERIALIZE_BASEID;
						hBinaryWriter.Write(nID);
						hBinaryWriter.Write(m_hProfileParamArray[i]);
					}
				}
			}
			catch(IOException)
			{
				// Only IOException is caught and reported as false; other exceptions propagate.
				Debug.Log("GameProfile::Save() - I/O exception.");
				return false;
			}
			
			return true;
		}
//-------------------------------------------------------------------------	
		public void SetParam(int nID, int nValue)
		{
			// An out-of-range ID is silently ignored.
			if(ValidateParamID(nID))
			{
				m_hProfileParamArray[nID] = nValue;
			}
		}
//-------------------------------------------------------------------------
		public int GetParam(int nID)
		{
			if(ValidateParamID(nID))
			{
				return m_hProfileParamArray[nID];
			}
			
			// Debug.Break pauses the editor player. The -1 returned here cannot be told apart from
			// a stored value of -1.
			Debug.Break();
			return -1;
		}
//-------------------------------------------------------------------------
		public void AddValueToParam(int nID, int nValue)
		{
			int nParam = GetParam(nID);
			// The sum is floored at zero, so a value of 3 plus -5 becomes 0.
			int nNewValue = Mathf.Max(nParam+nValue, 0);
			
			// The write is skipped when GetParam returned -1, which also happens when -1 was the
			// stored value.
			if(nParam!=-1)
			{
				SetParam(nID, nNewValue);
			}
		}
//-------------------------------------------------------------------------
		bool ValidateParamID(int nID)
		{
			return nID >= 0 && nID < NUMBER_OF_PARAMSLOTS;
		}	
//-------------------------------------------------------------------------
		public void SetAchievementCompleted(int nAchievement)
		{
			// Not valid?
			if(nAchievement < 0 || nAchievement >= SGSteamHelper.ACHIEVEMENT_COUNT)
			{
				return;
			}
			
			// Create bit
			int nBit = (1<<nAchievement);
			
			// Get data
			int nCurrentAchievements = GetParam(PARAM_ACHIEVEMENTS);
			// OR keeps the bits already set, so marking the same achievement twice changes
			// nothing.
			nCurrentAchievements |= nBit;
			
			// Update
			SetParam(PARAM_ACHIEVEMENTS, nCurrentAchievements);
		}
//-------------------------------------------------------------------------
		public bool IsAchievementCompleted(int nAchievement)
		{
			// Not valid?
			if(nAchievement < 0 || nAchievement >= SGSteamHelper.ACHIEVEMENT_COUNT)
			{
				return false;
			}		
			
			// Create bit
			int nBit = (1<<nAchievement);
			
			// Out-of-range indices return false before the shift.
			return (GetParam(PARAM_ACHIEVEMENTS) & nBit) != 0;
		}
	}
//=========================================================================
}
