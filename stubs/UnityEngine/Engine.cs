// Stand-in for the Unity engine (not the engine itself): time, input, screen, application, resources,
// player prefs, the log and audio, fed and driven by the host through StandIn. No sound device is
// rebuilt: audio sources keep their clip, volume and play position, and nothing is heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_hHeld = new HashSet<KeyCode>(), s_hDown = new HashSet<KeyCode>(), s_hUp = new HashSet<KeyCode>();
		internal static readonly bool[] s_bButton = new bool[3], s_bButtonDown = new bool[3], s_bButtonUp = new bool[3];
		public static Vector3 mousePosition { get; internal set; }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static bool anyKey { get { return s_hHeld.Count > 0 || s_bButton.Any(b => b); } }
		public static bool GetKey(KeyCode k) { return s_hHeld.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return s_hDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return s_hUp.Contains(k); }
		public static bool GetMouseButton(int n) { return n >= 0 && n < 3 && s_bButton[n]; }
		public static bool GetMouseButtonDown(int n) { return n >= 0 && n < 3 && s_bButtonDown[n]; }
		public static bool GetMouseButtonUp(int n) { return n >= 0 && n < 3 && s_bButtonUp[n]; }
		/// <summary>No axis is fed by the host (no wheel, no joystick): every axis rests at 0.</summary>
		public static float GetAxis(string sAxis) { return 0f; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;
		/// <summary>The desktop's mode, as the host reports it.</summary>
		public static Resolution currentResolution { get; internal set; } = new Resolution { width = 1280, height = 720, refreshRate = 60 };
		/// <summary>The display modes, as the host reports them.</summary>
		public static Resolution[] resolutions { get; internal set; } = new Resolution[0];
		public static void SetResolution(int nWidth, int nHeight, bool bFullScreen) { width = nWidth; height = nHeight; fullScreen = bFullScreen; }
		public static void SetResolution(int nWidth, int nHeight, bool bFullScreen, int nRefreshRate) { SetResolution(nWidth, nHeight, bFullScreen); }
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	public static class Application
	{
		internal static readonly Dictionary<string, Action> s_hSceneBuilders = new Dictionary<string, Action>();
		internal static bool s_bQuitRequested;
		public static bool isEditor { get { return false; } }
		/// <summary>UNITY_PERSISTENT_DATA_PATH when set, else a folder under the user's home.</summary>
		public static string persistentDataPath
		{
			get
			{
				string sPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(sPath)) sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "sggame");
				Directory.CreateDirectory(sPath);
				return sPath;
			}
		}
		/// <summary>The request is recorded; the host stops after this frame.</summary>
		public static void Quit() { s_bQuitRequested = true; }
		/// <summary>Runs the builder the host registered for the scene; the operation is done when it returns.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string sScene)
		{
			AsyncOperation hOperation = new AsyncOperation();
			if (s_hSceneBuilders.TryGetValue(sScene, out Action hBuilder)) hBuilder();
			else Debug.LogError("Level '" + sScene + "' could not be loaded: no builder is registered for it");
			hOperation.isDone = true;
			return hOperation;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; } = new byte[0];
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	/// <summary>Loads from the game's resources folder (Resources beside the build output, or
	/// StandIn.ResourcesPath). Data files are read for real; art the project doesn't ship comes back as a
	/// blank placeholder of the asked type.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> s_hPrefabs = new Dictionary<string, GameObject>();

		static string FindFile(string sPath)
		{
			string sFull = Path.Combine(StandIn.ResourcesPath, sPath.Replace('\\', '/'));
			string sDirectory = Path.GetDirectoryName(sFull), sName = Path.GetFileName(sFull);
			if (!Directory.Exists(sDirectory)) return null;
			return Directory.EnumerateFiles(sDirectory, sName + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == sName);
		}

		public static Object Load(string sPath) { return Load(sPath, typeof(Object)); }
		public static T Load<T>(string sPath) where T : Object { return (T)Load(sPath, typeof(T)); }
		public static Object Load(string sPath, Type hType)
		{
			string sFile = FindFile(sPath);
			string sName = Path.GetFileName(sPath);
			if (hType == typeof(TextAsset))
				return sFile != null ? new TextAsset { name = sName, bytes = File.ReadAllBytes(sFile) } : null;
			if (hType == typeof(GameObject)) return LoadPrefab(sPath, sFile);
			if (hType == typeof(Material)) return new Material(Shader.Find("Custom/SGDefault")) { name = sName };
			if (hType == typeof(Texture) || hType == typeof(Texture2D)) return new Texture2D(4, 4) { name = sName };
			if (hType == typeof(AudioClip)) return new AudioClip { name = sName };
			if (hType == typeof(Object)) return sFile != null ? new TextAsset { name = sName, bytes = File.ReadAllBytes(sFile) } : null;
			return null;
		}

		/// <summary>Blank art for a prefab the project doesn't ship: its root carries the component classes
		/// its prefab file lists, one a line, or, without a file, a mesh filter and a renderer, as a sprite
		/// has; a mesh filter holds a blank quad, a renderer a blank material.
		/// The prefab itself stays out of the scene, as an asset does.</summary>
		static GameObject LoadPrefab(string sPath, string sFile)
		{
			if (s_hPrefabs.TryGetValue(sPath, out GameObject hPrefab) && hPrefab) return hPrefab;
			hPrefab = new GameObject(Path.GetFileName(sPath));
			Scene.s_hObjects.Remove(hPrefab);
			string[] sComponents = sFile != null ? File.ReadAllLines(sFile) : new[] { "MeshFilter", "MeshRenderer" };
			foreach (string sLine in sComponents)
				if (sLine.Trim().Length > 0 && !sLine.TrimStart().StartsWith("#")) hPrefab.AddComponent(sLine.Trim());
			MeshFilter hFilter = hPrefab.GetComponent<MeshFilter>();
			if (hFilter != null) hFilter.sharedMesh = StandIn.BlankQuad(hPrefab.name);
			Renderer hRenderer = hPrefab.GetComponent<Renderer>();
			if (hRenderer != null) hRenderer.sharedMaterial = new Material(Shader.Find("Custom/SGDefault")) { name = hPrefab.name };
			return s_hPrefabs[sPath] = hPrefab;
		}
		public static void UnloadAsset(Object o) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	/// <summary>Kept in the file playerprefs.txt in the persistent data folder, a key and value a line.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_hValues;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_hValues != null) return s_hValues;
				s_hValues = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string sLine in File.ReadAllLines(FilePath))
					{
						int n = sLine.IndexOf('=');
						if (n > 0) s_hValues[sLine.Substring(0, n)] = sLine.Substring(n + 1);
					}
				return s_hValues;
			}
		}
		public static bool HasKey(string sKey) { return Values.ContainsKey(sKey); }
		public static int GetInt(string sKey) { return GetInt(sKey, 0); }
		public static int GetInt(string sKey, int nDefault) { return Values.TryGetValue(sKey, out string s) && int.TryParse(s, out int n) ? n : nDefault; }
		public static float GetFloat(string sKey) { return Values.TryGetValue(sKey, out string s) && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : 0f; }
		public static void SetInt(string sKey, int nValue) { Values[sKey] = nValue.ToString(); Save(); }
		public static void SetFloat(string sKey, float fValue) { Values[sKey] = fValue.ToString("R", System.Globalization.CultureInfo.InvariantCulture); Save(); }
		public static void Save() { File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value)); }
		internal static void Forget() { s_hValues = null; }
	}

	public static class Debug
	{
		public static void Log(object o) { StandIn.WriteLog("Log", o); }
		public static void LogWarning(object o) { StandIn.WriteLog("Warning", o); }
		public static void LogError(object o) { StandIn.WriteLog("Error", o); }
		public static void LogException(Exception e) { StandIn.WriteLog("Exception", e); }
		public static void Break() { StandIn.WriteLog("Break", "Debug.Break"); }
	}

	public class AudioClip : Object
	{
		public int frequency = 44100;
		public int samples;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
	}

	/// <summary>Keeps its clip and settings; while playing, its position runs on with the frames and a
	/// clip that is not looped stops at its end.</summary>
	public class AudioSource : Behaviour
	{
		static readonly List<AudioSource> s_hPlaying = new List<AudioSource>();
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, pan;
		public bool loop;
		public float time;
		public bool isPlaying { get; private set; }
		public int timeSamples
		{
			get { return clip != null ? (int)(time * clip.frequency) : 0; }
			set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
		}
		public void Play() { if (clip == null) return; if (!isPlaying) s_hPlaying.Add(this); isPlaying = true; }
		public void Pause() { isPlaying = false; s_hPlaying.Remove(this); }
		public void Stop() { Pause(); time = 0f; }
		internal static void AdvanceAll(float fDeltaTime)
		{
			foreach (AudioSource s in s_hPlaying.ToArray())
			{
				if (s.m_bDestroyed || s.clip == null) { s_hPlaying.Remove(s); s.isPlaying = false; continue; }
				if (!s.enabled || !s.gameObject.activeInHierarchy) continue;
				s.time += fDeltaTime * Math.Abs(s.pitch);
				if (s.time < s.clip.length) continue;
				if (s.loop && s.clip.length > 0f) s.time %= s.clip.length;
				else s.Stop();
			}
		}
		internal static void Clear() { s_hPlaying.Clear(); }
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}

	/// <summary>Not part of the engine's API: what the host (the program playing the engine's part) uses
	/// to feed the stand-in and drive its frames.</summary>
	public static class StandIn
	{
		static float s_fSmooth = -1f;
		static readonly List<(string, string)> s_hLog = new List<(string, string)>();

		/// <summary>The folder Resources.Load reads.</summary>
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Where the engine's log goes; by default, standard output.</summary>
		public static Action<string, string> LogWriter = (sType, sText) => Console.WriteLine(sType == "Log" ? sText : sType + ": " + sText);
		public static bool QuitRequested { get { return Application.s_bQuitRequested; } }
		public static IReadOnlyList<(string Type, string Text)> Log { get { return s_hLog; } }

		internal static void WriteLog(string sType, object o)
		{
			string sText = o == null ? "Null" : o.ToString();
			lock (s_hLog) s_hLog.Add((sType, sText));
			LogWriter?.Invoke(sType, sText);
		}

		/// <summary>Blank art: a unit quad of four white vertices, two triangles facing the camera.</summary>
		public static Mesh BlankQuad(string sName)
		{
			Mesh hMesh = new Mesh { name = sName };
			hMesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
			hMesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
			hMesh.colors = new[] { Color.white, Color.white, Color.white, Color.white };
			hMesh.triangles = new[] { 0, 2, 1, 1, 2, 3 };
			return hMesh;
		}
		public static void RegisterScene(string sScene, Action hBuilder) { Application.s_hSceneBuilders[sScene] = hBuilder; }
		public static void SetDisplay(Resolution hDesktop, Resolution[] hModes)
		{
			Screen.currentResolution = hDesktop;
			Screen.resolutions = hModes;
			Screen.SetResolution(hDesktop.width, hDesktop.height, true);
		}
		public static void SetKey(KeyCode k, bool bDown)
		{
			if (bDown && Input.s_hHeld.Add(k)) Input.s_hDown.Add(k);
			if (!bDown && Input.s_hHeld.Remove(k)) Input.s_hUp.Add(k);
		}
		public static void SetMousePosition(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }
		public static void SetMouseButton(int n, bool bDown)
		{
			if (n < 0 || n > 2 || Input.s_bButton[n] == bDown) return;
			Input.s_bButton[n] = bDown;
			(bDown ? Input.s_bButtonDown : Input.s_bButtonUp)[n] = true;
		}

		/// <summary>Runs one frame of fDeltaTime seconds: the behaviours' messages, then the end of the
		/// frame (destroyed objects go, this frame's key and button edges are cleared).</summary>
		public static void RunFrame(float fDeltaTime)
		{
			Time.deltaTime = fDeltaTime;
			s_fSmooth = s_fSmooth < 0f ? fDeltaTime : s_fSmooth + (fDeltaTime - s_fSmooth) * 0.2f;
			Time.smoothDeltaTime = s_fSmooth;
			Time.time += fDeltaTime;
			Time.realtimeSinceStartup += fDeltaTime;
			Scene.RunFrame();
			Time.frameCount++;
			Input.s_hDown.Clear();
			Input.s_hUp.Clear();
			Array.Clear(Input.s_bButtonDown, 0, 3);
			Array.Clear(Input.s_bButtonUp, 0, 3);
		}
		public static void SendFocus(bool bFocus) { Scene.SendToAll("OnApplicationFocus", bFocus); }
		public static void SendQuit() { Scene.SendToAll("OnApplicationQuit"); }

		/// <summary>Forgets every object, input, time and request, so that a new run starts as the program would.</summary>
		public static void Reset()
		{
			Scene.Clear();
			AudioSource.Clear();
			PlayerPrefs.Forget();
			Application.s_hSceneBuilders.Clear();
			Application.s_bQuitRequested = false;
			Input.s_hHeld.Clear(); Input.s_hDown.Clear(); Input.s_hUp.Clear();
			Array.Clear(Input.s_bButton, 0, 3); Array.Clear(Input.s_bButtonDown, 0, 3); Array.Clear(Input.s_bButtonUp, 0, 3);
			Time.time = Time.deltaTime = Time.smoothDeltaTime = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			s_fSmooth = -1f;
			lock (s_hLog) s_hLog.Clear();
		}
	}
}
