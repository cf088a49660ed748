using System;
using UnityEngine;
using ManagedSteam;
using ManagedSteam.Exceptions;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

/// <summary>
/// Owns the Steam session and the achievement queue. ScriptInit must run once before OnUpdate, and
/// OnUpdate must be called every frame so callbacks fire. Achievements are only sent after stats
/// arrive and the user is authorized.
/// </summary>
public class SGSteamHelper : MonoBehaviour {
	//******************************************
	// ACHIEVEMENT CONSTANTS
	// NOTE: id must match achievement file
	public const int ACHIEVEMENT_NEW_YEAR = 0;
	public const int ACHIEVEMENT_NO_CLUES = 1;
	public const int ACHIEVEMENT_NO_MAP = 2;
	public const int ACHIEVEMENT_YEAR_RUN = 3;
	public const int ACHIEVEMENT_CHEAT_WALK = 4;	
	public const int ACHIEVEMENT_OWL_6 = 5;	
	public const int ACHIEVEMENT_CRYPTOGRAM = 6;	
	public const int ACHIEVEMENT_CLOCK_BOX = 7;	
	public const int ACHIEVEMENT_DIGITAL_RUNE = 8;	
	public const int ACHIEVEMENT_LOGOTYPE = 9;	  
	/// <summary>
	/// The constants above are indices into m_hAchievementDescArray, not Steam IDs.
	/// ACHIEVEMENT_COUNT must stay one past the last index, because it sizes the array and bounds
	/// every loop and RequestPostAchievement.
	/// </summary>
	public const int ACHIEVEMENT_COUNT = 10;

	//******************************************
	//******************************************
	// STEAM MEMBER VARIABLES
	// Steam status
	bool m_bSteamAvailable;			// Steam API available ?
	bool m_bSteamStatsReceived;		// Steam statistics received?
	bool m_bSteamAuthInProgress;	// Is user authentication with Steam in progress ?
	bool m_bSteamUserAuthorized;	    // Is user logged in and authenticated (valid) ?

	// Forwarding request (if sent too early)
	float m_fTimeSinceLastStatsRequest;

	// Achievements
	public struct SGAchievementDesc {
		/// <summary>
		/// Steam achievement name as a decimal string, e.g. 1001 is sent as "1001".
		/// </summary>
		public int nID;
		public bool bEarned;
		/// <summary>
		/// Set only when Steam confirms the unlock, either from the received stats or from
		/// cbAchievementStored. Once set, the entry is never sent again.
		/// </summary>
		public bool bPosted;
		public bool bPostPending;
		/// <summary>
		/// Countdown to the next send attempt. A value below zero sends on the next OnUpdate.
		/// </summary>
		public float fPostPendingTimer;			
	};
	SGAchievementDesc[] m_hAchievementDescArray;

	//******************************************
	//******************************************
	// Steamworks
	ManagedSteam.Steam SteamWorks;
	
	//******************************************
	// OBJECT REFERENCES
	// core logic reference
	SGCoreLogic CoreLogic;
    //******************************************
    // EXECUTION CONTROL
    public bool m_bScriptInitiated = false;

	//******************************************
	//******************************************
	// SCRIPT INIT
	public void ScriptInit() {
		Debug.Log("ACTIVATED: SteamHelper");	
		
		// cache references
		CoreLogic = (SGCoreLogic) GameObject.Find( "core" ).GetComponent( "SGCoreLogic" );

		//******************************************
		// STEAM INITIALIZATION
		// This should be done first
		Boolean bHasError = false;
		try
		{
			SteamWorks = ManagedSteam.Steam.Initialize(); 
		}

		catch(AlreadyLoadedException e)
		{
			bHasError = true;
			Debug.LogError("The native dll is already loaded, this should not happen if ReleaseManagedResources is used and Steam.Initialize() is only called once.");
			Debug.LogError(e.Message);
		}

		catch(SteamInitializeFailedException e)
		{
			bHasError = true;
			Debug.LogError("Could not initialize the native Steamworks API. This is usually caused by a missing steam_appid.txt file or if the Steam client is not running.");
			Debug.LogError(e.Message);
		}

		catch(SteamInterfaceInitializeFailedException e)
		{
			bHasError = true;
			Debug.LogError("Could not initialize the wanted versions of the Steamworks API. Make sure that you have the correct Steamworks SDK version. See the documentation for more info.");
			Debug.LogError(e.Message);
		}
            
		catch(System.DllNotFoundException e) 
		{ 
			bHasError = true;
			Debug.LogError("Could not load a dll file. Make sure that the steam_api.dll/libsteam_api.dylib file is placed at the correct location. See the documentation for more info.");
			Debug.LogError(e.Message);
		}
			
		// Any caught init exception leaves m_bSteamAvailable false, so no handlers, achievements
		// or stats request are set up and the quit below runs.
		if ( !bHasError )
		{
			m_bSteamAvailable = true;

			//******************************************
			// STEAMWORKS EVENTS
			SteamWorks.ExceptionThrown += new Steam.ExceptionDelegate(cbExceptionThrown);
			// Handlers are attached before RequestCurrentStats so its reply is not missed. They
			// run from inside SteamWorks.Update() in OnUpdate.
			SteamWorks.Stats.UserStatsStored += new CallbackEvent<UserStatsStored>(cbUserStatsStored);
			SteamWorks.Stats.UserStatsReceived += new CallbackEvent<UserStatsReceived>(cbUserStatsReceived);
			SteamWorks.Stats.UserAchievementStored += new CallbackEvent<UserAchievementStored>(cbAchievementStored);

			//******************************************
			// ACHIEVEMENT INIT
			// IDs must match values in Steamworks
			m_hAchievementDescArray = new SGAchievementDesc[ACHIEVEMENT_COUNT];
			// Do not define first achievement ( 1000 = sum of all achievements )
			m_hAchievementDescArray[ACHIEVEMENT_NEW_YEAR].nID = 1001; 	
			m_hAchievementDescArray[ACHIEVEMENT_NO_CLUES].nID = 1002;
			m_hAchievementDescArray[ACHIEVEMENT_NO_MAP].nID = 1003;
			m_hAchievementDescArray[ACHIEVEMENT_YEAR_RUN].nID = 1004;
			m_hAchievementDescArray[ACHIEVEMENT_CHEAT_WALK].nID = 1005;
			m_hAchievementDescArray[ACHIEVEMENT_OWL_6].nID = 1006;
			m_hAchievementDescArray[ACHIEVEMENT_CRYPTOGRAM].nID = 1007;
			m_hAchievementDescArray[ACHIEVEMENT_CLOCK_BOX].nID = 1008;
			m_hAchievementDescArray[ACHIEVEMENT_DIGITAL_RUNE].nID = 1009;
			m_hAchievementDescArray[ACHIEVEMENT_LOGOTYPE].nID = 1010;

			// Reset achievements queue
			ResetAchievementQueue();

			//******************************************
			// STEAM AUTHORIZATION STATUS
			m_bSteamAuthInProgress = true;

			//******************************************	
			// REQUEST CURRENT STATS
			// Stats and achievements
			SteamWorks.Stats.RequestCurrentStats();
		}
			
		//******************************************	
		// QUIT IF STEAM NOT AVAILABLE
		if ( !m_bSteamAvailable )
		{
			// Quit does not return from this method, so m_bScriptInitiated is still set and
			// OnUpdate returns early. In the editor Application.Quit is ignored.
			Application.Quit();
		}

        m_bScriptInitiated = true; 
	}

	//******************************************
	//******************************************
	// SCRIPT QUIT
	public void OnQuit()
	{
		//******************************************
		// STEAMWORKS SHUTDOWN
		if (SteamWorks != null)
		{
			//******************************************
			// RELEASE MANAGED RESOURCES WHEN RUNNING IN THE EDITOR
			// This is for development only and should not be done in your release build, it will cause an exception when calling the Steam.Shutdown()
			if (Application.isEditor)
			{
				// Releasing only the managed side lets the next play session in the same editor
				// process initialize again without AlreadyLoadedException.
				SteamWorks.ReleaseManagedResources();
			}
			
			//******************************************
			// SHUTDOWN (FINAL BUILD RELEASE BEHAVIOR)
			// Run final shutdown
			else 
			{
				// Not shutting down results in unclean/unsafe quit.
				SteamWorks.Shutdown();
			}
			
			// Component no longer needed
			SteamWorks = null;
		}
	}

	//******************************************
	//******************************************
	// RESET ACHIEVEMENTS QUEUE
	void ResetAchievementQueue()
	{
		for ( int cIndex=0; cIndex<ACHIEVEMENT_COUNT; ++cIndex )
		{
			m_hAchievementDescArray[cIndex].bEarned = false;
			m_hAchievementDescArray[cIndex].bPosted = false;	
			m_hAchievementDescArray[cIndex].bPostPending = false;
			m_hAchievementDescArray[cIndex].fPostPendingTimer = 0.0f;
		}		
	}

	//******************************************
	//******************************************
	// ON UPDATE
	public void OnUpdate( float fDeltaTime )
	{
		//******************************************
		// PROCESS STEAM CALLBACKS/EVENTS
		// This should be called frequently to let Steamworks process callbacks/events 
		if (SteamWorks != null)
		{
			// Callbacks fire inside this call, so flags they set are already visible to the checks
			// below in the same frame.
			SteamWorks.Update();
		}
		
		//******************************************
		// STEAM AVAILABLE ?
		if ( !m_bSteamAvailable )
		{
			return; 
		}

		//******************************************
		// STEAM STATS
		if (!m_bSteamStatsReceived)
		{
			//******************************************
			// REQUEST STATS
			m_fTimeSinceLastStatsRequest += fDeltaTime;
			// Retries the stats request every 10 s until a successful reply. The first request
			// comes from ScriptInit with the timer at 0, so the first retry happens a little over
			// 10 s later.
			if ( m_fTimeSinceLastStatsRequest>10 ) // 10 Seconds between requests (if required)
			{
				m_fTimeSinceLastStatsRequest = 0.0f;
				SteamWorks.Stats.RequestCurrentStats();
			}

			return; 
		}
		
		//******************************************
		// STEAM AUTHORIZATION
		if ( m_bSteamAuthInProgress || !m_bSteamUserAuthorized )
		{
			// Achievements stay queued here until cbUserStatsReceived reports success.
			return; 
		}
		
		//******************************************
		// POST ACHIEVEMENTS
		for (int cIndex=0; cIndex<ACHIEVEMENT_COUNT; ++cIndex)
		{
			//******************************************
			// SKIP IF POSTED
			if ( m_hAchievementDescArray[cIndex].bPosted )
			{
				continue;
			}
		
			//******************************************
			// SKIP IF NOT EARNED
			if ( !m_hAchievementDescArray[cIndex].bEarned )
			{
				continue;
			}

			//******************************************
			// POST IF FLAG PENDING
			if ( m_hAchievementDescArray[cIndex].bPostPending )
			{			
				//******************************************
				// POST ACHIEVEMENT	
				m_hAchievementDescArray[cIndex].fPostPendingTimer -= fDeltaTime;
				// The timer starts at 0, so the first frame sends at once. After that the same
				// achievement is re-sent every 10 s until cbAchievementStored marks it posted.
				if ( m_hAchievementDescArray[cIndex].fPostPendingTimer<0.0f )
				{
					m_hAchievementDescArray[cIndex].fPostPendingTimer = 10.0f; // 10 seconds
					SteamWorks.Stats.SetAchievement(m_hAchievementDescArray[cIndex].nID.ToString());
					// SetAchievement only changes the local state. StoreStats uploads it, and
					// Steam then raises UserAchievementStored.
					SteamWorks.Stats.StoreStats();
				}
			}
		}
		
	}

	//******************************************
	//******************************************
	// IS STEAM AVAILABLE
	public bool IsSteamAvailable()
	{
		return m_bSteamAvailable;
	}

	//******************************************
	//******************************************
	// IS STEAM AUTHENTICATION IN PROGRESS
	public bool IsSteamAuthInProgress()
	{
		return m_bSteamAuthInProgress;
	}

	//******************************************
	//******************************************
	// IS STEAM USER LOGGED IN AND AUTHENTICATED
	public bool IsSteamUserAuthorized()
	{
		return m_bSteamUserAuthorized;
	}

	//******************************************
	//******************************************
	// REQUEST POST ACHIEVEMENT	
	public bool RequestPostAchievement( int nID )
	{
		// nID is an ACHIEVEMENT_* index, not the 1001-based Steam ID.
		if ( nID<0 || nID>=ACHIEVEMENT_COUNT )
		{
			return false; 
		}

		// Steam logged?
		if ( IsSteamAvailable() )
		{
			// Post achievement and set pending flag if required
			m_hAchievementDescArray[nID].bEarned = true;

			// Set pending flag if required
			if ( !m_hAchievementDescArray[nID].bPosted && !m_hAchievementDescArray[nID].bPostPending )
			{
				// An entry that is already pending keeps its running timer, so repeated requests
				// neither restart nor speed up the retry. Returns true even before stats arrive;
				// the post then waits in the queue.
				m_hAchievementDescArray[nID].bPostPending = true;
				m_hAchievementDescArray[nID].fPostPendingTimer = 0.0f; // no delay
			}
			
			return true;
		} 

		// Unsuccessful
		return false;
	}

	//******************************************
	//******************************************
	// CALLBACK METHODS
	void cbExceptionThrown(System.Exception e)
	{
		Debug.LogError( e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
	}

	void cbUserStatsStored(UserStatsStored cbData)
	{
	}

	/// <summary>
	/// Replies for other app IDs are ignored. A non-OK result ends auth-in-progress but leaves
	/// stats unreceived, so OnUpdate keeps re-requesting every 10 s.
	/// </summary>
	void cbUserStatsReceived(UserStatsReceived cbData)
	{
		// Steam_.UserStatsReceived_t
		if ( cbData.GameID.AsUInt64==SteamWorks.AppID.AsUInt64 )
		{
			// Auth not pending any more
			m_bSteamAuthInProgress = false;

			// Avoid updates until authorization is completed
			if ( cbData.Result==Result.OK )
			{
				//******************************************
				// SET AUTH FLAGS 
				m_bSteamStatsReceived = true;
				m_bSteamUserAuthorized = true;

				//******************************************
				// MARK ACHIEVEMENTS ALREADY ACHIEVED
				for (int cIndex=0; cIndex<ACHIEVEMENT_COUNT; ++cIndex)
				{
					// Writes Steam's unlock state straight into bPosted, so achievements already
					// unlocked on Steam are never sent again.
					SteamWorks.Stats.GetUserAchievement(SteamWorks.User.GetSteamID(), m_hAchievementDescArray[cIndex].nID.ToString(), out m_hAchievementDescArray[cIndex].bPosted);
					
					// Already posted ?
					if ( m_hAchievementDescArray[cIndex].bPosted )
					{
						m_hAchievementDescArray[cIndex].bEarned = true;
						m_hAchievementDescArray[cIndex].bPostPending = false;	
						m_hAchievementDescArray[cIndex].fPostPendingTimer = 0.0f; // no delay
					}
				}
			}
		}
	}

	/// <summary>
	/// Matches the stored achievement by its name string against earned, unposted entries and stops
	/// at the first match.
	/// </summary>
	void cbAchievementStored(UserAchievementStored cbData)
	{
		//Steam_.UserAchievementStored_t:
		if ( cbData.GameID.AsUInt64==SteamWorks.AppID.AsUInt64 )
		{
			// Flag achievement as posted if required
			for (int cIndex=0; cIndex<ACHIEVEMENT_COUNT; ++cIndex)
			{
				//******************************************
				// SKIP IF POSTED
				if ( m_hAchievementDescArray[cIndex].bPosted )
				{
					continue;
				}
		
				//******************************************
				// SKIP IF NOT EARNED
				if ( !m_hAchievementDescArray[cIndex].bEarned )
				{
					continue;
				}
				
				// Name matched ?
				if ( m_hAchievementDescArray[cIndex].nID.ToString()==cbData.Name )
				{
					m_hAchievementDescArray[cIndex].bPosted = true;
					m_hAchievementDescArray[cIndex].bPostPending = false;	

					// Break out of loop on success
					break;
				}
			}
		}
	}
}
