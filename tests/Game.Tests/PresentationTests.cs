using System;
using System.Collections;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	/// <summary>What the game computes from its state for the engine to show and play, checked where
	/// it lands: the post effects' materials, the ambience sources, the audio categories and the
	/// noise speck in the user interface batch.</summary>
	public class PresentationTests
	{
		const string VIGNETTE = "SGPostVignette", COLOR_CORRECTION = "SGPostColorCorrection";

		/// <summary>In Stina's room the vignette renders at its default intensity (4.5) and the
		/// colour correction at full strength. Her conversation turns the vignette to 0 and the
		/// colour correction off; its first emotion overlay brings both back, the colour correction
		/// fading in from 0.</summary>
		[Fact]
		public void StinasConversationSetsTheVignetteAndColourCorrection()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				hRun.Walk(DaytimeEpisodeTests.TO_STINA);
				hRun.RunFrames(30);
				Assert.Equal((4.5, true, 1.0), PostEffects(hRun));
				hRun.Tap(0f, -20f);
				Assert.Equal((0.0, false, 1.0), PostEffects(hRun));
				hRun.RunFrames(62);
				hRun.Tap(0f, -20f);
				Assert.InRange(PostEffects(hRun).Item3, 0.0, 0.5);
				hRun.RunFrames(30);
				Assert.Equal((4.5, true, 1.0), PostEffects(hRun));
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>The cabin room (17) plays the woods ambience alone, at full volume. Room 8, in the
		/// woods by the windmill, mixes the two by the scroll: where the path from room 7 arrives
		/// (scroll -900), half the woods and half the windmill ambience.</summary>
		[Fact]
		public void TheAmbienceMixFollowsTheKindOfRoom()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				Assert.Equal((1f, -1f), (Volume(hRun, "ambience_woods"), Volume(hRun, "ambience_windmill")));
				hRun.Walk(DaytimeEpisodeTests.TO_STINA[..6]);
				Assert.Equal(8, (int)hRun.GameLogic.GetActiveRoomIndex());
				Assert.Equal((0.5f, 0.5f), (Volume(hRun, "ambience_woods"), Volume(hRun, "ambience_windmill")));
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>Esc opens the book: the game's audio categories (102 to 104) fade to silence and
		/// pause, the woods ambience source at volume 0. A second Esc closes it: they resume and
		/// the source is back at full volume.</summary>
		[Fact]
		public void EscPausesTheGameAudioAndASecondEscResumesIt()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				hRun.Press("Escape");
				hRun.RunFrames(40);
				Assert.Equal((true, true, true, 0f), (Paused(hRun, 102), Paused(hRun, 103), Paused(hRun, 104), Volume(hRun, "ambience_woods")));
				hRun.Press("Escape");
				hRun.RunFrames(40);
				Assert.Equal((false, false, false, 1f), (Paused(hRun, 102), Paused(hRun, 103), Paused(hRun, 104), Volume(hRun, "ambience_woods")));
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>The noise speck (a quad of the user interface batch) shows for a few frames at a
		/// random place, hides, and shows again elsewhere.</summary>
		[Fact]
		public void TheNoiseSpeckShowsAtNewPlacesOverTheFrames()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				int nQuad = (int)GameRun.Field(GameRun.Field(hRun.GameLogic, "m_hNoise"), "m_hInst").nBatchIndex;
				HashSet<(float, float)> hPlaces = new HashSet<(float, float)>();
				int nHidden = 0;
				for (int i = 0; i < 180; i++)
				{
					hRun.RunFrames(1);
					dynamic vCorner = hRun.Component("maincamera/ui", "MeshFilter").sharedMesh.vertices[nQuad * 4];
					if ((float)vCorner.x == 0f && (float)vCorner.y == 0f) nHidden++;
					else hPlaces.Add(((float)vCorner.x, (float)vCorner.y));
				}
				Assert.True(hPlaces.Count >= 2, "speck places: " + hPlaces.Count);
				Assert.InRange(nHidden, 120, 179);
				Assert.Empty(hRun.Errors);
			}
		}

		//------------------------------------------------------------------------------------------
		// Helpers

		/// <summary>The vignette material's intensity, whether the colour correction renders, and its
		/// material's strength (to three places).</summary>
		static (double, bool, double) PostEffects(GameRun hRun)
		{
			return (MaterialValue(hRun, VIGNETTE, "vignetteMaterial", "_Intensity"), (bool)hRun.Component("postfxcamera", COLOR_CORRECTION).enabled, MaterialValue(hRun, COLOR_CORRECTION, "colorCorrectionMaterial", "_PostFXScaler"));
		}

		static double MaterialValue(GameRun hRun, string sScript, string sMaterial, string sProperty)
		{
			return Math.Round((float)((IDictionary)GameRun.Field(GameRun.Field(hRun.Component("postfxcamera", sScript), sMaterial), "m_hProperties"))[sProperty], 3);
		}

		/// <summary>The volume of the managed audio source that holds the clip, -1 where none does.</summary>
		static float Volume(GameRun hRun, string sClip)
		{
			for (int i = 0; i < 64; i++)
			{
				dynamic hSource = hRun.Component("maincamera/audio/managed" + i, "AudioSource");
				if (hSource.clip != null && hSource.clip.name == sClip) return (float)Math.Round((float)hSource.volume, 3);
			}
			return -1f;
		}

		static bool Paused(GameRun hRun, int nCategory)
		{
			foreach (object hCategory in (Array)GameRun.Field(hRun.Component("core", "SGGameUtils").AudioHandler, "m_hAudioCategories"))
				if ((int)GameRun.Field(hCategory, "nID") == nCategory) return (bool)GameRun.Field(hCategory, "bPaused");
			throw new ArgumentException("no audio category " + nCategory);
		}
	}
}
