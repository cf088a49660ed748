// The start: a console program that plays the engine's part for the game's scripts. It builds the
// scene objects the scripts find (the engine's scenes are not part of the project), tells the Unity
// stand-in the display, feeds it the player's input from standard input and runs its frames at a
// fixed step until the game quits.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public const float FRAME_TIME = 1.0f / 60.0f;

		/// <summary>The desktop and its display modes, as a common monitor reports them.</summary>
		static readonly Resolution DESKTOP = Mode(1920, 1080);
		static readonly Resolution[] DISPLAY_MODES = { Mode(1024, 768), Mode(1280, 720), Mode(1280, 800), Mode(1600, 900), Mode(1920, 1080) };

		static Resolution Mode(int nWidth, int nHeight) { return new Resolution { width = nWidth, height = nHeight, refreshRate = 60 }; }

		/// <summary>Options: --frames N stops after N frames (by default the game runs until it quits).</summary>
		public static int Main(string[] args)
		{
			int nMaxFrames = -1;
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--frames") nMaxFrames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
			Run(Console.In, Console.IsInputRedirected, nMaxFrames);
			// Stopping at the frame limit ends the program too.
			if (!StandIn.QuitRequested) StandIn.SendQuit();
			return 0;
		}

		/// <summary>Boots the game and runs its frames until it quits or nMaxFrames have run (a negative
		/// number: no limit). With bScript the input is a script, read in step with the frames: the events
		/// up to each "wait" apply before the frames it asks for, and after its end the game runs on. Else
		/// the input is a person's, read as it comes, and the frames keep real time. The scripts get
		/// OnApplicationQuit here only when the game quit. Returns the frames run.</summary>
		public static int Run(TextReader hInput, bool bScript, int nMaxFrames)
		{
			StandIn.SetDisplay(DESKTOP, DISPLAY_MODES);
			StandIn.RegisterScene("game", BuildGameScene);
			BuildBootScene();

			BlockingCollection<string> hLines = new BlockingCollection<string>();
			if (!bScript)
				new Thread(() => { for (string s; (s = hInput.ReadLine()) != null;) hLines.Add(s); hLines.CompleteAdding(); }) { IsBackground = true }.Start();

			Stopwatch hClock = Stopwatch.StartNew();
			int nFrames = 0, nWait = 0;
			bool bInputEnded = false;
			while (!StandIn.QuitRequested && (nMaxFrames < 0 || nFrames < nMaxFrames))
			{
				while (nWait == 0 && !bInputEnded)
				{
					string sLine;
					if (bScript) sLine = hInput.ReadLine();
					else if (!hLines.TryTake(out sLine)) { bInputEnded = hLines.IsCompleted; break; }
					if (sLine == null) bInputEnded = true;
					else nWait = ApplyEvent(sLine);
				}
				StandIn.RunFrame(FRAME_TIME);
				nFrames++;
				if (nWait > 0) nWait--;
				if (!bScript)
				{
					int nAhead = (int)(nFrames * FRAME_TIME * 1000.0f - hClock.ElapsedMilliseconds);
					if (nAhead > 0) Thread.Sleep(nAhead);
				}
			}
			// The quit message goes out when the game asked to quit; a run stopped at the frame limit
			// stays a live game (a caller may run on), and Main ends it.
			if (StandIn.QuitRequested) StandIn.SendQuit();
			return nFrames;
		}

		/// <summary>One event a line: "key down|up KEYCODE", "mouse X Y" (pixels from the bottom left),
		/// "button down|up N" (0 left, 1 right, 2 middle), "focus lost|back" (the window's focus) or
		/// "wait FRAMES". Returns the frames to wait.</summary>
		public static int ApplyEvent(string sLine)
		{
			string[] s = sLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				if (s.Length == 0 || s[0].StartsWith("#")) return 0;
				if (s[0] == "wait" && s.Length == 2) return int.Parse(s[1], CultureInfo.InvariantCulture);
				if (s[0] == "mouse" && s.Length == 3)
				{
					StandIn.SetMousePosition(float.Parse(s[1], CultureInfo.InvariantCulture), float.Parse(s[2], CultureInfo.InvariantCulture));
					return 0;
				}
				if (s[0] == "focus" && s.Length == 2 && (s[1] == "lost" || s[1] == "back"))
				{
					StandIn.SendFocus(s[1] == "back");
					return 0;
				}
				if ((s[0] == "key" || s[0] == "button") && s.Length == 3 && (s[1] == "down" || s[1] == "up"))
				{
					if (s[0] == "key") StandIn.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), s[2], true), s[1] == "down");
					else StandIn.SetMouseButton(int.Parse(s[2], CultureInfo.InvariantCulture), s[1] == "down");
					return 0;
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
			{
			}
			Console.Error.WriteLine("host: not an event: " + sLine);
			return 0;
		}

		/// <summary>The boot scene: the boot and device scripts, the main camera and the post-effects
		/// camera with its post effects.</summary>
		public static void BuildBootScene()
		{
			new GameObject("boot").AddComponent(typeof(SGBoot));
			new GameObject("maincamera", typeof(Camera)).tag = "MainCamera";
			// The boot's first step sizes the cameras tagged PostFXCamera, so this one stands here; the
			// game initialises its post effects once the game scene is loaded.
			GameObject hPostFX = new GameObject("postfxcamera", typeof(Camera));
			hPostFX.tag = "PostFXCamera";
			((SGPostFastBloom)hPostFX.AddComponent(typeof(SGPostFastBloom))).bloomShader = Shader.Find("Hidden/SGPostFastBloom");
			((SGPostFastBlur)hPostFX.AddComponent(typeof(SGPostFastBlur))).blurShader = Shader.Find("Hidden/SGPostFastBlur");
			((SGPostFisheye)hPostFX.AddComponent(typeof(SGPostFisheye))).fishEyeShader = Shader.Find("Hidden/SGPostFisheye");
			((SGPostVignette)hPostFX.AddComponent(typeof(SGPostVignette))).vignetteShader = Shader.Find("Hidden/SGPostVignette");
			SGPostColorCorrection hColorCorrection = (SGPostColorCorrection)hPostFX.AddComponent(typeof(SGPostColorCorrection));
			hColorCorrection.colorCorrectionShader = Shader.Find("Hidden/SGPostColorCorrection");
			// Straight curves: each channel passes through unchanged.
			hColorCorrection.redChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			hColorCorrection.greenChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			hColorCorrection.blueChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			Quad("rt_gameview", hPostFX);
			// Created last: its Awake finds "boot", which the engine loads with it.
			new GameObject("device").AddComponent(typeof(SGDeviceSpecific));
		}

		/// <summary>The scene "game" that SGBoot loads: the core scripts, the UI and loading quads, the
		/// game and portal worlds with their batch layers, and the game camera.</summary>
		public static void BuildGameScene()
		{
			GameObject hCore = new GameObject("core", typeof(SGGameUI), typeof(SGGameUtils), typeof(SGCoreLogic), typeof(SGGameLogic), typeof(SGSteamHelper));
			// The boot enables it once the other systems are initialised.
			hCore.GetComponent<SGCoreLogic>().enabled = false;

			Quad("ui", null);
			Quad("loading", null);
			Quad("loading_retina", null);

			GameObject hGameWorld = new GameObject("gameworld");
			foreach (string sLayer in new[] { "fx_layer", "fx_snowlayer_0", "fx_snowlayer_1", "fx_snowlayer_2", "fx_snowlayer_3", "fx_snowlayer_4", "fx_snowlayer_5",
				"fx_snowlayer_box", "fx_raa_0", "fx_raa_1", "fx_raa_2", "fx_grim", "fx_summer_0", "fx_summer_1" })
				Quad(sLayer, hGameWorld);
			new GameObject("puzzle").transform.parent = hGameWorld.transform;
			for (int i = 0; i < 3; i++)
				Quad("env_fog_" + i, hGameWorld);

			GameObject hPortalWorld = new GameObject("portalworld");
			Quad("spacebatch", hPortalWorld);
			Quad("effectbatch", hPortalWorld);

			new GameObject("gamecamera", typeof(Camera)).tag = "GameCamera";
		}

		/// <summary>An object with a blank unit quad (four white vertices) and a renderer.</summary>
		static GameObject Quad(string sName, GameObject hParent)
		{
			GameObject hObject = new GameObject(sName, typeof(MeshFilter), typeof(MeshRenderer));
			if (hParent != null) hObject.transform.parent = hParent.transform;
			hObject.GetComponent<MeshFilter>().sharedMesh = StandIn.BlankQuad(sName);
			hObject.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Custom/SGDefault"));
			return hObject;
		}
	}
}
