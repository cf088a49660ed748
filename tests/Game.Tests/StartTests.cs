using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void WithoutSteamUserTheGameQuitsAtItsSteamCheck()
		{
			using (GameRun hRun = new GameRun(false).Run(3000))
			{
				Assert.True(hRun.QuitRequested);
				Assert.True(hRun.Frames < 3000);
				Assert.Equal(1, (int)hRun.CoreLogic.GetCurrentCoreState());
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>A new game opens with the prologue text (the intro episode, 42 s, no play), then
		/// plays the first episode.</summary>
		[Fact]
		public void SignedInTheGameReachesPlayInTheFirstEpisode()
		{
			using (GameRun hRun = new GameRun(true).Run(3000))
			{
				Assert.False(hRun.QuitRequested);
				Assert.Empty(hRun.Errors);
				dynamic hGameLogic = hRun.GameLogic;
				Assert.Equal(SGGameLogic.GAMESTATE_Play, (int)hGameLogic.GetCurrentState());
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_02_DAYTIME, (int)hGameLogic.EpisodeHandler.GetCurrentEpisode());
				Assert.All((object[])GameRun.Field(hGameLogic, "m_hRoomArray"), Assert.NotNull);
				// The boot's first step sized the post-effects camera as the main camera.
				dynamic hPostFXCamera = hRun.Component("postfxcamera", "Camera");
				Assert.Equal((float)hRun.Component("device", "SGDeviceSpecific").ORTHOGRAPHICSIZE, (float)hPostFXCamera.orthographicSize);
			}
		}
	}
}
