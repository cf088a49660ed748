using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>One start of the game as the program does it (the host's own code), in a fresh save
	/// folder, with or without a signed-in Steam user. The game keeps state in statics, as a program
	/// started once does, so each run loads the game, the engine stand-in and the host anew, in a
	/// context of its own; its objects are reached through dynamic.</summary>
	public sealed class GameRun : IDisposable
	{
		sealed class RunContext : AssemblyLoadContext
		{
			static readonly HashSet<string> OWN = new HashSet<string> { "Game", "Host", "UnityEngine", "ManagedSteam" };
			public RunContext() : base(true) { }
			protected override Assembly Load(AssemblyName hName)
			{
				return OWN.Contains(hName.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, hName.Name + ".dll")) : null;
			}
		}

		readonly RunContext m_hContext = new RunContext();
		public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "sggame-tests-" + Guid.NewGuid().ToString("N"));
		public readonly List<string> Errors = new List<string>();
		public readonly List<string> Log = new List<string>();
		public int Frames;

		public GameRun(bool bSignedIn)
		{
			Directory.CreateDirectory(SaveFolder);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
			Type(("UnityEngine", "UnityEngine.StandIn")).GetField("LogWriter").SetValue(null, (Action<string, string>)((sType, sText) =>
			{
				Log.Add(sText);
				if (sType == "Error" || sType == "Exception") Errors.Add(sText);
			}));
			if (bSignedIn)
			{
				object hUser = Activator.CreateInstance(Type(("ManagedSteam", "ManagedSteam.SteamTypes.SteamID")), 76561190000000001UL);
				Type(("ManagedSteam", "ManagedSteam.Steam")).GetMethod("SetSignedInUserForTest", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { hUser });
			}
		}

		public Type Type((string Assembly, string Name) hType)
		{
			return m_hContext.LoadFromAssemblyName(new AssemblyName(hType.Assembly)).GetType(hType.Name, true);
		}

		/// <summary>Boots, plays the script's events in step with the frames, and runs on to nMaxFrames in all.</summary>
		public GameRun Run(int nMaxFrames, string sScript = "")
		{
			Frames = (int)Type(("Host", "Host.Program")).GetMethod("Run").Invoke(null, new object[] { new StringReader(sScript), true, nMaxFrames });
			return this;
		}

		/// <summary>Runs more frames of the same game.</summary>
		public void RunFrames(int nFrames)
		{
			MethodInfo hRunFrame = Type(("UnityEngine", "UnityEngine.StandIn")).GetMethod("RunFrame");
			for (int i = 0; i < nFrames; i++) hRunFrame.Invoke(null, new object[] { 1.0f / 60.0f });
		}

		public bool QuitRequested { get { return (bool)Type(("UnityEngine", "UnityEngine.StandIn")).GetProperty("QuitRequested").GetValue(null); } }

		/// <summary>The named component of the named scene object.</summary>
		public dynamic Component(string sObject, string sComponent)
		{
			object hObject = Type(("UnityEngine", "UnityEngine.GameObject")).GetMethod("Find").Invoke(null, new object[] { sObject });
			return hObject.GetType().GetMethod("GetComponent", new[] { typeof(string) }).Invoke(hObject, new object[] { sComponent });
		}

		/// <summary>A signed-in start, run through the prologue into play in the first episode.</summary>
		public static GameRun BootToPlay()
		{
			GameRun hRun = new GameRun(true).Run(3000);
			Assert.Equal(SGGameLogic.GAMESTATE_Play, (int)hRun.GameLogic.GetCurrentState());
			return hRun;
		}

		/// <summary>Moves on to episode nEpisode as the episode handler does when the one before it
		/// finishes, and runs nFrames frames.</summary>
		public void BeginEpisode(int nEpisode, int nFrames = 600)
		{
			object hHandler = GameLogic.EpisodeHandler;
			hHandler.GetType().GetField("m_nCurrentEpisode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hHandler, nEpisode);
			Call(hHandler, "OnEpisodeChange", false);
			RunFrames(nFrames);
		}

		public dynamic Episode(int nEpisode) { return GameLogic.EpisodeHandler.GetEpisodeInstance(nEpisode); }

		/// <summary>Calls a method of any visibility by name.</summary>
		public static object Call(object hObject, string sMethod, params object[] args)
		{
			for (Type t = hObject.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(sMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Array.ConvertAll(args, a => a.GetType()), null);
				if (m != null) return m.Invoke(hObject, args);
			}
			throw new MissingMethodException(hObject.GetType().Name, sMethod);
		}

		/// <summary>Runs frames until the condition holds, at most nMaxFrames; the condition is checked
		/// once before each frame and once after the last.</summary>
		public bool RunUntil(Func<bool> hCondition, int nMaxFrames)
		{
			for (int i = 0; !hCondition(); i++)
			{
				if (i == nMaxFrames) return false;
				RunFrames(1);
			}
			return true;
		}

		/// <summary>Player input as the host takes it (Host.Program.ApplyEvent), running the frames each
		/// "wait" asks for.</summary>
		public void Input(params string[] asEvent)
		{
			MethodInfo hApply = Type(("Host", "Host.Program")).GetMethod("ApplyEvent");
			foreach (string sEvent in asEvent)
			{
				int nWait = (int)hApply.Invoke(null, new object[] { sEvent });
				if (nWait > 0) RunFrames(nWait);
			}
		}

		/// <summary>Moves the mouse onto a point of the game scene (its units, 0 at the centre), as pixels
		/// of the screen the game runs on.</summary>
		public void Mouse(float fX, float fY)
		{
			Type hScreen = Type(("UnityEngine", "UnityEngine.Screen"));
			float x = (float)GameLogic.ConvertWorldPosXToNormScreenPosX(fX) * (int)hScreen.GetProperty("width").GetValue(null);
			float y = (float)GameLogic.ConvertWorldPosYToNormScreenPosY(fY) * (int)hScreen.GetProperty("height").GetValue(null);
			Input(FormattableString.Invariant($"mouse {x} {y}"));
		}

		public void Button(bool bDown) { Input(bDown ? "button down 0" : "button up 0"); }

		public void Key(string sKey, bool bDown) { Input((bDown ? "key down " : "key up ") + sKey); }

		/// <summary>A key pressed for a frame and let go.</summary>
		public void Press(string sKey) { Input("key down " + sKey, "wait 1", "key up " + sKey, "wait 1"); }

		/// <summary>Opens the companion book with the key and waits out its half second guard against closing.</summary>
		public void OpenBook(string sKey)
		{
			Input("key down " + sKey, "wait 1", "key up " + sKey, "wait 40");
			Assert.True((bool)Field(GameLogic, "m_bCompanionActive"));
		}

		/// <summary>A menu of the companion book (SGGameLogic.SGCompanion.MENUID_*).</summary>
		public dynamic CompanionMenu(int nID) { return ((Array)Field(Field(GameLogic, "m_hCompanion"), "m_hMenuArray")).GetValue(nID); }

		/// <summary>A left click at a point of the game scene.</summary>
		public void Tap(float fX, float fY)
		{
			Mouse(fX, fY);
			Button(true);
			RunFrames(2);
			Button(false);
			RunFrames(2);
		}

		/// <summary>A press at one point of the game scene moved evenly to another over nFrames frames.</summary>
		public void Drag(float fFromX, float fFromY, float fToX, float fToY, int nFrames)
		{
			Mouse(fFromX, fFromY);
			Button(true);
			RunFrames(2);
			for (int i = 1; i <= nFrames; i++)
			{
				Mouse(fFromX + (fToX - fFromX) * i / nFrames, fFromY + (fToY - fFromY) * i / nFrames);
				RunFrames(1);
			}
			Button(false);
			RunFrames(2);
		}

		/// <summary>Holds the key (W into the scene, S out of it) until the room changes, then lets go
		/// and runs on until play resumes.</summary>
		public void TakePath(string sKey)
		{
			int nRoom = (int)GameLogic.GetActiveRoomIndex();
			Key(sKey, true);
			bool bMoved = RunUntil(() => (int)GameLogic.GetActiveRoomIndex() != nRoom, 600);
			Key(sKey, false);
			Assert.True(bMoved, "no path taken from room " + nRoom);
			Assert.True(RunUntil(() => (int)GameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play && !(bool)GameLogic.IsRoomTransitionInProgress(), 600));
		}

		/// <summary>Walks (A left, D right) in the active room towards the scroll offset fScrollOffsetX and
		/// lets go where the walk's momentum carries on to it, then runs on until the walk has stopped.</summary>
		public void WalkTo(float fScrollOffsetX)
		{
			Func<float> Remaining = () => fScrollOffsetX - (float)GameLogic.GetActiveRoomScrollOffsetX();
			string sKey = Remaining() > 0f ? "A" : "D";
			Key(sKey, true);
			bool bReached = RunUntil(() => Math.Abs(Remaining()) <= Math.Abs((float)Field(GameLogic, "m_fScrollVelocityX")) / 3f, 3000);
			Key(sKey, false);
			Assert.True(bReached, "no walk to " + fScrollOffsetX + " in room " + GameLogic.GetActiveRoomIndex() + ", stopped at " + GameLogic.GetActiveRoomScrollOffsetX());
			RunFrames(90);
		}

		/// <summary>Walks a route of paths: in each room walks to the path's X (the scroll offset is minus
		/// that X), then takes the path with its key.</summary>
		public void Walk(params (string Key, float X)[] hRoute)
		{
			foreach (var (sKey, fX) in hRoute)
			{
				WalkTo(-fX);
				TakePath(sKey);
			}
		}

		/// <summary>Walks into a room as the game's room change does.</summary>
		public void EnterRoom(int nRoom, float fScrollOffsetX = 0f)
		{
			Call((object)GameLogic, "SetActiveRoom", nRoom, true, fScrollOffsetX);
		}

		public static int State(object hEpisode) { return (int)Field(hEpisode, "m_nState"); }

		/// <summary>The flags are held by the episode and saved to its profile slot.</summary>
		public void AssertSaved(object hEpisode, int nSlot, int nFlags)
		{
			Assert.Equal(nFlags, (int)Field(hEpisode, "m_nPuzzleFlags") & nFlags);
			Assert.Equal(nFlags, ProfileParam(nSlot) & nFlags);
		}

		/// <summary>A slot of the saved profile (SGGameProfile.PARAM_*).</summary>
		public int ProfileParam(int nSlot) { return (int)CoreLogic.GameProfile.GetParam(nSlot); }

		public dynamic GameLogic { get { return Component("core", "SGGameLogic"); } }
		public dynamic CoreLogic { get { return Component("core", "SGCoreLogic"); } }

		/// <summary>A field of any visibility, read by name.</summary>
		public static dynamic Field(object hObject, string sField)
		{
			for (Type t = hObject.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(sField, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(hObject);
			}
			throw new MissingFieldException(hObject.GetType().Name, sField);
		}

		public void Dispose()
		{
			m_hContext.Unload();
			try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
		}
	}
}
