// Stand-in for the Steam wrapper (not the wrapper itself): the members SGSteamHelper calls. No Steam
// client is reached. By default no user is signed in, so a stats request is answered with a result
// other than OK and the game's sign-in check stops it; only a test's own call (SetSignedInUserForTest,
// visible to the test assembly alone) signs a user in.
using System;
using System.Collections.Generic;
using ManagedSteam.CallbackStructures;
using ManagedSteam.Exceptions;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public delegate void CallbackEvent<T>(T value);

	public class Steam
	{
		public delegate void ExceptionDelegate(Exception e);

		static Steam s_hInstance;
		static SteamID s_hSignedInUser;
		static readonly Dictionary<string, bool> s_hStoredAchievements = new Dictionary<string, bool>();

		public event ExceptionDelegate ExceptionThrown;
		public AppID AppID { get; } = new AppID(0);
		public Stats Stats { get; }
		public User User { get; }

		Steam() { Stats = new Stats(this); User = new User(); }

		/// <summary>One instance at a time, until Shutdown or ReleaseManagedResources.</summary>
		public static Steam Initialize()
		{
			if (s_hInstance != null) throw new AlreadyLoadedException("Steam is already initialized");
			return s_hInstance = new Steam();
		}
		/// <summary>Runs the callbacks that are due, as the client does inside this call.</summary>
		public void Update()
		{
			try
			{
				Stats.RunDueCallbacks();
			}
			catch (Exception e)
			{
				if (ExceptionThrown == null) throw;
				ExceptionThrown(e);
			}
		}
		public void Shutdown() { s_hInstance = null; }
		public void ReleaseManagedResources() { s_hInstance = null; }

		internal static SteamID SignedInUser { get { return s_hSignedInUser; } }
		internal static Dictionary<string, bool> StoredAchievements { get { return s_hStoredAchievements; } }

		/// <summary>For tests only: signs a user in (null signs out) and forgets stored achievements.</summary>
		internal static void SetSignedInUserForTest(SteamID hUser)
		{
			s_hSignedInUser = hUser;
			s_hStoredAchievements.Clear();
			s_hInstance = null;
		}
	}

	public class User
	{
		public SteamID GetSteamID() { return Steam.SignedInUser ?? new SteamID(0); }
	}

	public class Stats
	{
		readonly Steam m_hSteam;
		readonly List<Action> m_hDue = new List<Action>();
		readonly HashSet<string> m_hUnstored = new HashSet<string>();

		public event CallbackEvent<UserStatsStored> UserStatsStored;
		public event CallbackEvent<UserStatsReceived> UserStatsReceived;
		public event CallbackEvent<UserAchievementStored> UserAchievementStored;

		internal Stats(Steam hSteam) { m_hSteam = hSteam; }

		/// <summary>Answered on the next Update: OK for a signed-in user, NotLoggedOn otherwise.</summary>
		public bool RequestCurrentStats()
		{
			Result eResult = Steam.SignedInUser != null ? Result.OK : Result.NotLoggedOn;
			m_hDue.Add(() => UserStatsReceived?.Invoke(new UserStatsReceived(m_hSteam.AppID.AsUInt64, eResult)));
			return true;
		}
		/// <summary>Changes the local state only; StoreStats sends it.</summary>
		public bool SetAchievement(string sName)
		{
			if (Steam.SignedInUser == null) return false;
			m_hUnstored.Add(sName);
			return true;
		}
		/// <summary>Records the set achievements for the user; each is confirmed on the next Update.</summary>
		public bool StoreStats()
		{
			if (Steam.SignedInUser == null) return false;
			foreach (string sName in m_hUnstored)
			{
				Steam.StoredAchievements[sName] = true;
				string sStored = sName;
				m_hDue.Add(() => UserAchievementStored?.Invoke(new UserAchievementStored(m_hSteam.AppID.AsUInt64, sStored)));
			}
			m_hUnstored.Clear();
			m_hDue.Add(() => UserStatsStored?.Invoke(new UserStatsStored(m_hSteam.AppID.AsUInt64, Result.OK)));
			return true;
		}
		public bool GetUserAchievement(SteamID hUser, string sName, out bool bAchieved)
		{
			bAchieved = Steam.SignedInUser != null && hUser.AsUInt64 == Steam.SignedInUser.AsUInt64 && Steam.StoredAchievements.ContainsKey(sName);
			return Steam.SignedInUser != null;
		}
		internal void RunDueCallbacks()
		{
			Action[] hDue = m_hDue.ToArray();
			m_hDue.Clear();
			foreach (Action a in hDue) a();
		}
	}
}

namespace ManagedSteam.SteamTypes
{
	public enum Result { OK = 1, Fail = 2, NoConnection = 3, NotLoggedOn = 21 }

	public class GameID
	{
		public GameID(ulong nValue) { AsUInt64 = nValue; }
		public ulong AsUInt64 { get; }
	}

	public class AppID
	{
		public AppID(uint nValue) { AsUInt64 = nValue; }
		public ulong AsUInt64 { get; }
	}

	public class SteamID
	{
		public SteamID(ulong nValue) { AsUInt64 = nValue; }
		public ulong AsUInt64 { get; }
	}
}

namespace ManagedSteam.CallbackStructures
{
	using ManagedSteam.SteamTypes;

	public struct UserStatsReceived
	{
		public UserStatsReceived(ulong nGameID, Result eResult) { GameID = new GameID(nGameID); Result = eResult; }
		public GameID GameID { get; }
		public Result Result { get; }
	}

	public struct UserStatsStored
	{
		public UserStatsStored(ulong nGameID, Result eResult) { GameID = new GameID(nGameID); Result = eResult; }
		public GameID GameID { get; }
		public Result Result { get; }
	}

	public struct UserAchievementStored
	{
		public UserAchievementStored(ulong nGameID, string sName) { GameID = new GameID(nGameID); Name = sName; }
		public GameID GameID { get; }
		public string Name { get; }
	}
}

namespace ManagedSteam.Exceptions
{
	public class AlreadyLoadedException : Exception { public AlreadyLoadedException(string s) : base(s) { } }
	public class SteamInitializeFailedException : Exception { public SteamInitializeFailedException(string s) : base(s) { } }
	public class SteamInterfaceInitializeFailedException : Exception { public SteamInterfaceInitializeFailedException(string s) : base(s) { } }
}
