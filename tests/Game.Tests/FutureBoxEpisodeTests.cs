using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	public class FutureBoxEpisodeTests
	{
		// The future episode's states (private in SGFutureEpisode).
		const int FUTURE_SUMMER = 0, FUTURE_PREPARE_OUTRO = 1, FUTURE_PREPARE_CREDITS = 3, FUTURE_CREDITS = 4, FUTURE_MESSAGE = 5, FUTURE_WALK_AGAIN = 8;
		// The box episode's states (private in SGBoxEpisode).
		const int BOX_ARTICLE = 0, BOX_KNIFE = 1, BOX_CREDITS = 2, BOX_WALK_AGAIN = 3;

		/// <summary>The future chain and then the box chain, in the order the program plays them: the walk
		/// ends at Stina, the outro hands over to the credits with the end-of-game achievement checks
		/// (earned and posted to Steam), then the future message, after which the box code is shown and a
		/// click restarts the game; the next game keeps the box code, the opened box's article is dragged
		/// down to the knife outro, its credits roll, and a click restarts again.</summary>
		[Fact]
		public void FutureEndsInTheBoxCodeAndARestartAndTheBoxThenEndsInItsCreditsAndARestart()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				dynamic hGameLogic = hRun.GameLogic;
				hRun.BeginEpisode(SGGameLogic.SGEpisodeHandler.EPISODE_09_FUTURE, 60);
				dynamic hFuture = hRun.Episode(SGGameLogic.SGEpisodeHandler.EPISODE_09_FUTURE);
				Func<int> FutureState = () => (int)GameRun.Field(hFuture, "m_nState");
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play, 900));
				Assert.Equal(26, (int)hGameLogic.GetActiveRoomIndex());
				Assert.Equal(FUTURE_SUMMER, FutureState());

				// Stina lies near scroll -4940 in the summer field: walked to, the episode turns to its outro.
				hRun.WalkTo(-4940f);
				Assert.Equal(FUTURE_PREPARE_OUTRO, FutureState());
				Assert.True(hRun.RunUntil(() => FutureState() == FUTURE_PREPARE_CREDITS, 1800));
				hRun.RunFrames(2);
				Assert.Equal(SGGameLogic.GAMESTATE_Credits, (int)hGameLogic.GetCurrentState());
				Assert.Equal(1, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_09));
				// A short session with no map, hint, doll or runestone earns those four achievements.
				int nEarned = 1 << SGSteamHelper.ACHIEVEMENT_NO_CLUES | 1 << SGSteamHelper.ACHIEVEMENT_NO_MAP | 1 << SGSteamHelper.ACHIEVEMENT_YEAR_RUN | 1 << SGSteamHelper.ACHIEVEMENT_CHEAT_WALK;
				Assert.Equal(nEarned, Achievements(hRun));
				Assert.Equal(new[] { "1002", "1003", "1004", "1005" }, StoredAchievements(hRun));

				Assert.True(hRun.RunUntil(() => FutureState() == FUTURE_CREDITS, 300));
				Assert.True(hGameLogic.EpisodeHandler.IsCreditsRolling());
				Assert.True(hRun.RunUntil(() => FutureState() == FUTURE_MESSAGE, 81 * 60 + 60));
				Assert.Equal(3, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_09));
				Assert.True(hGameLogic.EpisodeHandler.IsFutureMessage());
				Assert.False(hGameLogic.EpisodeHandler.IsFutureBoxCodeVisible());
				// Eleven messages are delivered; 3 s after the last a click ends the message.
				Assert.True(hRun.RunUntil(() => (int)GameRun.Field(hFuture, "m_nActiveMessageIndex") == 10, 80 * 60));
				hRun.RunFrames(200);
				Assert.True(hGameLogic.EpisodeHandler.IsFutureMessage());
				hRun.Tap(0f, 0f);
				Assert.True(hRun.RunUntil(() => FutureState() == FUTURE_WALK_AGAIN, 60));
				Assert.True(hGameLogic.EpisodeHandler.IsFutureBoxCodeVisible());
				Assert.Equal(1, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_10));
				Assert.False(((dynamic)GameRun.Field(hFuture, "m_hRestartText")).IsHidden());

				// A click in the prompt's first 2 s is not taken; one after it restarts the game 4 s later.
				hRun.RunFrames(60);
				hRun.Tap(0f, 0f);
				Assert.False((bool)GameRun.Field(hFuture, "m_bRestartRequested"));
				hRun.RunFrames(90);
				hRun.Tap(0f, 0f);
				Assert.True((bool)GameRun.Field(hFuture, "m_bRestartRequested"));
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.EpisodeHandler.GetCurrentEpisode() == SGGameLogic.SGEpisodeHandler.EPISODE_01_INTRO, 300));
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_01_INTRO, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODE));
				Assert.Equal(0, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_09));

				// The next game keeps the box code, which lets the box be opened in the daytime woods;
				// the opened box's outro asks for the box episode.
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play, 4000));
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_02_DAYTIME, (int)hGameLogic.EpisodeHandler.GetCurrentEpisode());
				Assert.True(hGameLogic.EpisodeHandler.IsFutureBoxCodeVisible());
				hGameLogic.EpisodeHandler.RequestBoxEpisode();
				dynamic hBox = hRun.Episode(SGGameLogic.SGEpisodeHandler.EPISODE_10_BOX);
				Func<int> BoxState = () => (int)GameRun.Field(hBox, "m_nState");
				hRun.RunFrames(2);
				Assert.Equal(SGGameLogic.GAMESTATE_Box, (int)hGameLogic.GetCurrentState());
				Assert.Equal(BOX_ARTICLE, BoxState());
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_10_BOX, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODE));
				Assert.Equal(1, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_10));

				// The article, once zoomed in (5 s), stretches past its top when dragged down and springs
				// back when let go; a steady drag up builds speed far past one frame's move (10 a frame,
				// times 20); then it is dragged up until the knife shows.
				hRun.RunFrames(5 * 60 + 10);
				Func<string, float> Scroll = sField => (float)GameRun.Field(hBox, sField);
				hRun.Drag(0f, 0f, 0f, -60f, 10);
				Assert.True(Scroll("m_fCurrentScrollOffsetY") < 28f);
				hRun.RunFrames(120);
				Assert.Equal(32f, Scroll("m_fCurrentScrollOffsetY"), 0);
				hRun.Mouse(0f, -200f);
				hRun.Button(true);
				for (int i = 1; i <= 10; i++)
				{
					hRun.RunFrames(1);
					hRun.Mouse(0f, -200f + 10f * i);
				}
				hRun.RunFrames(1);
				Assert.True(Scroll("m_fScrollVelocityY") > 400f);
				hRun.Button(false);
				for (int i = 0; i < 8 && BoxState() == BOX_ARTICLE; i++)
					hRun.Drag(0f, -234.7f, 0f, 245.3f, 45);
				Assert.Equal(BOX_KNIFE, BoxState());
				Assert.True(hGameLogic.EpisodeHandler.IsCreditsRolling());
				Assert.True(hRun.RunUntil(() => BoxState() == BOX_CREDITS, 10 * 60));
				Assert.True(hRun.RunUntil(() => BoxState() == BOX_WALK_AGAIN, 92 * 60));
				Assert.True(hGameLogic.EpisodeHandler.IsWalkAgain());

				// Here a click is taken only after 3 s.
				hRun.RunFrames(150);
				hRun.Tap(0f, 0f);
				Assert.False((bool)GameRun.Field(hBox, "m_bRestartRequested"));
				hRun.RunFrames(60);
				hRun.Tap(0f, 0f);
				Assert.True((bool)GameRun.Field(hBox, "m_bRestartRequested"));
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.EpisodeHandler.GetCurrentEpisode() == SGGameLogic.SGEpisodeHandler.EPISODE_01_INTRO, 300));
				hRun.RunFrames(60);
				Assert.Equal(SGGameLogic.GAMESTATE_Prologue, (int)hGameLogic.GetCurrentState());
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_01_INTRO, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODE));
				Assert.True(hGameLogic.EpisodeHandler.IsFutureBoxCodeVisible());
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>The end-of-game checks read the session, here one saved 21 minutes in with the map
		/// used once: only the hint and doll/runestone achievements are earned.</summary>
		[Fact]
		public void AFutureResumedFromALongSessionWithTheMapUsedEarnsOnlyTheOtherTwoAchievements()
		{
			using (GameRun hRun = new GameRun(true))
			{
				WriteProfile(hRun, (SGCoreLogic.SGGameProfile.PARAM_EPISODE, SGGameLogic.SGEpisodeHandler.EPISODE_09_FUTURE),
					(SGCoreLogic.SGGameProfile.PARAM_ROOM, 26), (SGCoreLogic.SGGameProfile.PARAM_SCROLLOFFSET, 6940),
					(SGCoreLogic.SGGameProfile.PARAM_GAMESESSION_TIME, 21 * 60), (SGCoreLogic.SGGameProfile.PARAM_GAMESESSION_MAP, 1));
				hRun.Run(3000);
				dynamic hFuture = hRun.Episode(SGGameLogic.SGEpisodeHandler.EPISODE_09_FUTURE);
				Assert.Equal(SGGameLogic.GAMESTATE_Play, (int)hRun.GameLogic.GetCurrentState());
				Assert.Equal(FUTURE_SUMMER, (int)GameRun.Field(hFuture, "m_nState"));

				hRun.WalkTo(-4940f);
				Assert.True(hRun.RunUntil(() => (int)GameRun.Field(hFuture, "m_nState") == FUTURE_PREPARE_CREDITS, 1800));
				hRun.RunFrames(2);
				Assert.Equal(1 << SGSteamHelper.ACHIEVEMENT_NO_CLUES | 1 << SGSteamHelper.ACHIEVEMENT_CHEAT_WALK, Achievements(hRun));
				Assert.Equal(new[] { "1002", "1005" }, StoredAchievements(hRun));
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>The achievements saved to the profile, leaving out the one any state change grants on
		/// 25 December.</summary>
		static int Achievements(GameRun hRun)
		{
			return hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_ACHIEVEMENTS) & ~(1 << SGSteamHelper.ACHIEVEMENT_NEW_YEAR);
		}

		/// <summary>The achievements the Steam stand-in has stored for the signed-in user (leaving out the
		/// 25 December one, "1001").</summary>
		static string[] StoredAchievements(GameRun hRun)
		{
			hRun.RunFrames(3);
			PropertyInfo hStored = hRun.Type(("ManagedSteam", "ManagedSteam.Steam")).GetProperty("StoredAchievements", BindingFlags.Static | BindingFlags.NonPublic);
			return ((Dictionary<string, bool>)hStored.GetValue(null)).Keys.Where(s => s != "1001").OrderBy(s => s).ToArray();
		}

		/// <summary>A saved profile as SGGameProfile.Save writes it: the version (12), then every slot's
		/// id (1000 + slot) and value.</summary>
		static void WriteProfile(GameRun hRun, params (int Slot, int Value)[] ahSlot)
		{
			using (BinaryWriter hWriter = new BinaryWriter(File.Create(Path.Combine(hRun.SaveFolder, "gamedata.bin"))))
			{
				hWriter.Write(12);
				for (int i = 0; i < 22; i++)
				{
					hWriter.Write(1000 + i);
					hWriter.Write(ahSlot.Where(h => h.Slot == i).Select(h => h.Value).FirstOrDefault());
				}
			}
		}
	}
}
