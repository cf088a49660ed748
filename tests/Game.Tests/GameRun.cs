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
