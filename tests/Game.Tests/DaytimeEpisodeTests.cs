using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>The daytime episode (SGDaytimeEpisode, episode index 1): Stina found in the windmill
	/// room and talked to, its flag saved to profile slot PARAM_EPISODEFLAGS_02, the walk back into
	/// the cabin; then the logo letters (SGYearWalkEpisode, 2) and the move on to the Raa episode.</summary>
	public class DaytimeEpisodeTests
	{
		const int DAYTIME = SGGameLogic.SGEpisodeHandler.EPISODE_02_DAYTIME, YEARWALK = SGGameLogic.SGEpisodeHandler.EPISODE_03_YEARWALK;
		const int STATE_FindStina = 0, STATE_Conversation = 1, STATE_Cabin = 3, FLAG_TALKED_TO_STINA = 1;
		const int STATE_TapToLogo = 0, STATE_LogoOutro = 1;

		/// <summary>From the cabin (room 17) through rooms 0, 5, 4, 6, 7, 8 and 15 to Stina's room
		/// (16): the key and the X of each path taken.</summary>
		internal static readonly (string, float)[] TO_STINA = { ("W", -296f), ("W", -2834f), ("S", -564f), ("W", -1070f), ("W", -20f), ("W", -570f), ("W", -550f), ("W", -300f) };

		/// <summary>The same way back, out of room 16 to the cabin room.</summary>
		static readonly (string, float)[] TO_CABIN = { ("S", 0f), ("S", 668f), ("S", 900f), ("S", 106f), ("S", -20f), ("W", 775f), ("S", 660f), ("S", -28f) };

		/// <summary>Stina stands at the centre of her room, her zone 60 by 170 around (0, -20). A
		/// click beside her does nothing; clicks on her open the conversation and move it on, a line
		/// (after a second) or an emotion overlay at a time, 17 lines and 8 overlays, until it ends
		/// in the cabin state with its flag saved. Walking back into the cabin (room 17, right of
		/// its path) enters it and starts the logo letters. Their 24 parts are blank quads stacked
		/// at the logo's centre, each a collider: a click there lights the nearest part not yet
		/// found, one a click, a letter at a time, and the outro follows the last. The episode
		/// handler then begins the Raa episode and saves its index.</summary>
		[Fact]
		public void StinaTalkedToTheCabinEnteredAndTheLogoLitLeadIntoTheRaaEpisode()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				dynamic hDaytime = hRun.Episode(DAYTIME), hYearWalk = hRun.Episode(YEARWALK);
				hRun.Walk(TO_STINA);
				hRun.RunFrames(30);
				hRun.Tap(200f, -20f);
				Assert.Equal(STATE_FindStina, GameRun.State(hDaytime));
				hRun.Tap(0f, -20f);
				Assert.Equal(STATE_Conversation, GameRun.State(hDaytime));
				int nClicks = 0;
				for (; nClicks < 40 && GameRun.State(hDaytime) != STATE_Cabin; nClicks++)
				{
					hRun.RunFrames(62);
					hRun.Tap(0f, -20f);
				}
				Assert.Equal(17 + 8, nClicks);
				hRun.AssertSaved(hDaytime, SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_02, FLAG_TALKED_TO_STINA);

				hRun.Walk(TO_CABIN);
				Assert.Equal(STATE_Cabin, GameRun.State(hDaytime));
				hRun.Key("D", true);
				Assert.True(hRun.RunUntil(() => GameRun.State(hDaytime) != STATE_Cabin, 300));
				hRun.Key("D", false);
				Assert.True(hRun.RunUntil(() => (bool)hDaytime.IsEpisodeFinished() && GameRun.State(hYearWalk) == STATE_TapToLogo, 1200));
				Assert.Equal(YEARWALK, (int)hRun.GameLogic.EpisodeHandler.GetCurrentEpisode());

				object[] hLetters = (object[])GameRun.Field(hYearWalk, "m_hLogoLetterArray");
				for (int nFound = 1; nFound <= 24; nFound++)
				{
					int nLetters = (int)GameRun.Field(hYearWalk, "m_nCurrentLetterIndex");
					hRun.Tap(0f, 0f);
					Assert.Equal(nFound, hLetters.Sum(l => (int)GameRun.Field(l, "m_nCurrentPartsInAnimation")));
					Assert.InRange((int)GameRun.Field(hYearWalk, "m_nCurrentLetterIndex") - nLetters, 0, 1);
				}
				Assert.Equal(8, (int)GameRun.Field(hYearWalk, "m_nCurrentLetterIndex"));
				Assert.True(hRun.RunUntil(() => GameRun.State(hYearWalk) == STATE_LogoOutro, 300));

				Assert.True(hRun.RunUntil(() => (int)hRun.GameLogic.EpisodeHandler.GetCurrentEpisode() == SGGameLogic.SGEpisodeHandler.EPISODE_04_RAA, 900));
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_04_RAA, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODE));
				Assert.True(hRun.RunUntil(() => (bool)hRun.Episode(SGGameLogic.SGEpisodeHandler.EPISODE_04_RAA).IsEpisodeActive(), 600));
				Assert.Empty(hRun.Errors);
			}
		}
	}
}
