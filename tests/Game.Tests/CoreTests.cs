using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	/// <summary>The core systems under the episodes: the saved profile and its resume, the settings
	/// menu, the companion's counted events and the achievements on them, the text table, the Steam
	/// achievement queue and the start resolution.</summary>
	public class CoreTests
	{
		const int CORESTATE_Splash = 2;
		const int CORESTATE_Ingame = 4;

		/// <summary>Progress saved by one run (the episode handler's save on an episode change, then
		/// the save on focus loss) is what a new run in the same save folder resumes: the saved
		/// episode with its load set, room and scroll, and the session time so far.</summary>
		[Fact]
		public void ProgressSavedInOneRunIsResumedByTheNext()
		{
			int nSessionTime;
			GameRun hResumed;
			using (GameRun hRun = GameRun.BootToPlay())
			{
				hRun.BeginEpisode(SGGameLogic.SGEpisodeHandler.EPISODE_04_RAA);
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_04_RAA, SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_EPISODE));
				Assert.Equal(17, SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_ROOM));

				// Losing focus in play saves progress to disk (SGCoreLogic.OnApplicationFocus).
				hRun.Input("focus lost");
				nSessionTime = SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_GAMESESSION_TIME);
				Assert.True(nSessionTime > 0);
				Assert.Empty(hRun.Errors);

				hResumed = RunInSaveFolderOf(hRun, 600);
			}
			using (hResumed)
			{
				Assert.Empty(hResumed.Errors);
				dynamic hGameLogic = hResumed.GameLogic;
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_04_RAA, (int)hGameLogic.EpisodeHandler.GetCurrentEpisode());
				Assert.Equal(3, (int)GameRun.Field(hGameLogic, "m_nCurrentLoadState")); // LOADSTATE_RAA
				Assert.Equal(SGGameLogic.GAMESTATE_Play, (int)hGameLogic.GetCurrentState());
				Assert.Equal(17, (int)hGameLogic.GetActiveRoomIndex());
				Assert.Equal(-216f, (float)hGameLogic.GetActiveRoomScrollOffsetX(), 1);
				Assert.True((float)hResumed.CoreLogic.GameSession.GetSessionTimeInSeconds() >= nSessionTime);
			}
		}

		/// <summary>Walking speed and quality picked in the settings menu and applied are saved to
		/// profile slots 20 and 21 and take effect at once; a new run reads them from there at its
		/// start.</summary>
		[Fact]
		public void SettingsAppliedInTheMenuAreSavedAndTakenByTheGame()
		{
			GameRun hNext;
			using (GameRun hRun = GameRun.BootToPlay())
			{
				// Settings is the fifth entry of the companion's main menu. Its buttons, below the
				// menu's parent at (0, 208): rows of a previous (x -96) and a next (x 96) button from
				// y -32, 80 apart (resolution, display mode, quality, walking speed), then apply at
				// (0, -340). Walking speed goes back from normal to slow (2), quality on from high to
				// low (1).
				hRun.Input("key down Alpha5", "wait 1", "key up Alpha5", "wait 30");
				hRun.Tap(-96f, 208f - 32f - 240f);
				hRun.Tap(96f, 208f - 32f - 160f);
				hRun.Tap(0f, 208f - 340f);

				Assert.Equal(2, SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_SETTINGS_WALK));
				Assert.Equal(1, SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_SETTINGS_QUALITY));
				AssertSettingsTaken(hRun);
				Assert.Empty(hRun.Errors);

				hNext = RunInSaveFolderOf(hRun, 80);
			}
			using (hNext)
			{
				Assert.Empty(hNext.Errors);
				AssertSettingsTaken(hNext);
			}
		}

		/// <summary>Walking speed 2 is slow (x0.7), quality 1 low (no bloom).</summary>
		static void AssertSettingsTaken(GameRun hRun)
		{
			Assert.Equal(0.7f, (float)GameRun.Field(hRun.GameLogic, "m_fWalkingSpeedScaler"), 3);
			dynamic hQuality = hRun.Component("device", "SGDeviceSpecific").QUALITYSETTINGS;
			Assert.Equal(1, (int)GameRun.Field(hQuality, "m_nCurrentSetupIndex"));
			Assert.False((bool)hQuality.USE_POSTFX_BLOOM());
		}

		/// <summary>Revealing a hint and opening the map are counted by the session and saved with
		/// the progress; at the end of the walk (the future episode's credits) the no-clues and
		/// no-map achievements are given only while their count is zero.</summary>
		[Fact]
		public void HintAndMapUseAreCountedSavedAndDecideTheirAchievements()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				dynamic hSession = hRun.CoreLogic.GameSession;
				dynamic hProfile = hRun.CoreLogic.GameProfile;

				// Hints are the fourth entry of the main menu; the first hint's button is 140 below
				// the menu's parent at (0, 208).
				hRun.Input("key down Alpha4", "wait 1", "key up Alpha4", "wait 30");
				hRun.Tap(0f, 208f - 140f);
				hRun.Input("wait 40", "key down Escape", "wait 1", "key up Escape", "wait 30");
				Assert.Equal(1, (int)hSession.GetHintUsedCount());
				Assert.Equal(0, (int)hSession.GetMapUsedCount());
				hRun.Input("focus lost");
				Assert.Equal(1, SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_GAMESESSION_HINT));

				// The future episode's outro runs on into its credits, where the achievements are
				// decided.
				hRun.BeginEpisode(SGGameLogic.SGEpisodeHandler.EPISODE_09_FUTURE);
				GameRun.Call(hRun.Episode(SGGameLogic.SGEpisodeHandler.EPISODE_09_FUTURE), "GotoState", 2); // STATE_Outro
				hRun.RunFrames(60);
				Assert.Equal(SGGameLogic.GAMESTATE_Credits, (int)hRun.GameLogic.GetCurrentState());
				Assert.False((bool)hProfile.IsAchievementCompleted(SGSteamHelper.ACHIEVEMENT_NO_CLUES));
				Assert.True((bool)hProfile.IsAchievementCompleted(SGSteamHelper.ACHIEVEMENT_NO_MAP));
				int nSaved = SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_ACHIEVEMENTS);
				Assert.Equal((0, 1), ((nSaved >> SGSteamHelper.ACHIEVEMENT_NO_CLUES) & 1, (nSaved >> SGSteamHelper.ACHIEVEMENT_NO_MAP) & 1));

				// The map is the first entry of the main menu; showing it counts.
				hRun.BeginEpisode(SGGameLogic.SGEpisodeHandler.EPISODE_04_RAA);
				hRun.Input("key down Alpha1", "wait 1", "key up Alpha1", "wait 30");
				hRun.Input("wait 40", "key down Escape", "wait 1", "key up Escape", "wait 30");
				Assert.Equal(1, (int)hSession.GetMapUsedCount());
				hRun.Input("focus lost");
				Assert.Equal(1, SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_GAMESESSION_MAP));
				Assert.Equal(1, SavedParam(hRun, SGCoreLogic.SGGameProfile.PARAM_GAMESESSION_HINT));
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>SGLocalization.Init fills the text table so that each tag's text is its name (the
		/// table's placeholder text), and the journal parses its note entries from it: the header is
		/// the text before the first " | ".</summary>
		[Fact]
		public void TheTextTableGivesEachTagItsTextAndTheJournalItsNotes()
		{
			using (GameRun hRun = new GameRun(true).Run(80))
			{
				Assert.Equal(CORESTATE_Splash, (int)hRun.CoreLogic.GetCurrentCoreState());
				Type hLocalization = hRun.Type(("Game", "SGLocalization"));
				string[] sText = (string[])hLocalization.GetField("TEXT").GetValue(null);
				MethodInfo hUID2ID = hLocalization.GetMethod("UID2ID");
				// The tags are the private constants _NAME (their UIDs).
				List<string> hWrong = new List<string>();
				int nTags = 0;
				foreach (FieldInfo f in hLocalization.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				{
					if (!f.IsLiteral || !f.Name.StartsWith("_")) continue;
					nTags++;
					string sTag = f.Name.Substring(1);
					string s = sText[(int)hUID2ID.Invoke(null, new[] { f.GetValue(null) })];
					if (s == null || s.Split(" | ")[0].TrimEnd('\n') != sTag) hWrong.Add(sTag + " -> " + s);
				}
				Assert.True(nTags > 300);
				Assert.Empty(hWrong);

				object hJournal = hRun.CompanionMenu(SGGameLogic.SGCompanion.MENUID_JOURNAL);
				Array hNotes = (Array)GameRun.Field(hJournal, "m_hNoteEntryDataArray");
				Assert.Equal(SGGameLogic.SGJournalMenu.NOTE_ENTRY_COUNT, hNotes.Length);
				for (int i = 0; i < hNotes.Length; i++)
					Assert.Equal("JOURNAL_NOTES_ENTRY_" + (i + 1).ToString("00"), ((dynamic)hNotes.GetValue(i)).GetHeaderText());
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>With the signed-in stand-in user, an achievement the game gives (saved, then
		/// requested from the Steam helper) is set and stored on Steam and marked posted once Steam
		/// confirms it; the request the game makes again on entering play (every completed
		/// achievement) sends nothing more.</summary>
		[Fact]
		public void AnAchievementIsPostedToSteamOnceAndNotSentAgain()
		{
			using (GameRun hRun = new GameRun(true).Run(80))
			{
				Assert.Equal(CORESTATE_Splash, (int)hRun.CoreLogic.GetCurrentCoreState());
				IDictionary<string, bool> hStored = (IDictionary<string, bool>)hRun.Type(("ManagedSteam", "ManagedSteam.Steam"))
					.GetProperty("StoredAchievements", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				object hSteamHelper = hRun.Component("core", "SGSteamHelper");
				Array hDescs = (Array)GameRun.Field(hSteamHelper, "m_hAchievementDescArray");

				hRun.GameLogic.SaveAndPostAchievement(SGSteamHelper.ACHIEVEMENT_OWL_6);
				hRun.RunFrames(3);
				Assert.Equal(new[] { "1006" }, hStored.Keys);
				object hOwl = hDescs.GetValue(SGSteamHelper.ACHIEVEMENT_OWL_6);
				Assert.True((bool)GameRun.Field(hOwl, "bPosted"));
				Assert.False((bool)GameRun.Field(hOwl, "bPostPending"));
				Assert.True((bool)hRun.CoreLogic.GameProfile.IsAchievementCompleted(SGSteamHelper.ACHIEVEMENT_OWL_6));

				// Forget it on the Steam side: anything sent again would show up there.
				hStored.Clear();
				hRun.RunFrames(120);
				Assert.Equal(CORESTATE_Ingame, (int)hRun.CoreLogic.GetCurrentCoreState());
				Assert.Empty(hStored);
				Assert.False((bool)GameRun.Field(hDescs.GetValue(SGSteamHelper.ACHIEVEMENT_OWL_6), "bPostPending"));
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>At its start the device script keeps the resolution stored in the player prefs
		/// while the stored index still names the same display mode; otherwise it goes back to the
		/// desktop's mode, full screen, and stores that.</summary>
		[Theory]
		[InlineData(1280, 720, 1, 1280, 720, false)]
		[InlineData(1366, 768, 4, 1920, 1080, true)]
		public void TheStoredResolutionIsKeptOnlyWhileItStillFitsTheDisplayModes(int nStoredWidth, int nStoredHeight, int nIndex, int nWidth, int nHeight, bool bFullScreen)
		{
			// The host's display modes: 1024x768, 1280x720, 1280x800, 1600x900, 1920x1080 (the
			// desktop), all of a known aspect, so index 1 is 1280x720.
			using (GameRun hRun = new GameRun(true))
			{
				File.WriteAllLines(Path.Combine(hRun.SaveFolder, "playerprefs.txt"), new[]
				{
					"SGFULLSCREEN=0", "SGRESOLUTION=1", "SGRESOLUTION_W=" + nStoredWidth, "SGRESOLUTION_H=" + nStoredHeight,
				});
				// Past the boot's first step (0.2 s), which applies the stored full screen flag.
				hRun.Run(20);

				Assert.Equal(nIndex, (int)hRun.Component("device", "SGDeviceSpecific").CURRENTRESOLUTIONINDEX);
				Type hScreen = hRun.Type(("UnityEngine", "UnityEngine.Screen"));
				Assert.Equal((nWidth, nHeight, bFullScreen), ((int)hScreen.GetProperty("width").GetValue(null), (int)hScreen.GetProperty("height").GetValue(null), (bool)hScreen.GetProperty("fullScreen").GetValue(null)));
				Assert.Equal(new[] { "SGFULLSCREEN=" + (bFullScreen ? 1 : 0), "SGRESOLUTION=" + nIndex, "SGRESOLUTION_W=" + nWidth, "SGRESOLUTION_H=" + nHeight },
					File.ReadAllLines(Path.Combine(hRun.SaveFolder, "playerprefs.txt")));
				Assert.Empty(hRun.Errors);
			}
		}

		//------------------------------------------------------------------------------------------
		// Helpers

		/// <summary>A slot of the profile file on disk (gamedata.bin: a version, then (1000 + slot,
		/// value) pairs).</summary>
		static int SavedParam(GameRun hRun, int nSlot)
		{
			using (BinaryReader hReader = new BinaryReader(File.OpenRead(Path.Combine(hRun.SaveFolder, "gamedata.bin"))))
			{
				hReader.ReadInt32();
				while (hReader.BaseStream.Position < hReader.BaseStream.Length)
				{
					int nID = hReader.ReadInt32(), nValue = hReader.ReadInt32();
					if (nID == 1000 + nSlot) return nValue;
				}
			}
			throw new InvalidDataException("slot " + nSlot + " not saved");
		}

		/// <summary>A new run of the game started on the save files of hRun (copied into its own
		/// save folder), run for nFrames frames.</summary>
		static GameRun RunInSaveFolderOf(GameRun hRun, int nFrames)
		{
			GameRun hNext = new GameRun(true);
			foreach (string sFile in Directory.GetFiles(hRun.SaveFolder))
				File.Copy(sFile, Path.Combine(hNext.SaveFolder, Path.GetFileName(sFile)));
			return hNext.Run(nFrames);
		}
	}
}
