using System;
using Xunit;

namespace Game.Tests
{
	/// <summary>The night ravn episode (SGNightRavnEpisode, episode index 5): the cellar hatch opened
	/// with the fire, the bird woken and tapped until it drops the key, the key carried to the gate's
	/// keyhole, the gate opened. Its flags are saved to profile slot PARAM_EPISODEFLAGS_06.</summary>
	public class NightRavnEpisodeTests
	{
		const int NIGHTRAVN = SGGameLogic.SGEpisodeHandler.EPISODE_06_NIGHTRAVN;
		const int FLAGS_SLOT = SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_06;
		const int FLAG_CELLARHATCH_OPENED = 1, FLAG_BIRD_AWAKENED = 2, FLAG_FOUND_RAVNKEY = 4;
		const int STATE_DeadBird = 0, STATE_TapToPuke = 2, STATE_FlyAway = 3, STATE_GateKey = 4, STATE_KeyInGate = 5, STATE_OpenGate = 6, STATE_Complete = 7;

		/// <summary>The chain in order, through the player's input as the episode's Update reads it:
		/// into the cellar, the fire carried to the hatch and the hatch block dragged open (not while
		/// the fire is away from it), down the ladder, the bird touched awake and tapped until it drops
		/// the key, the key held and carried along the paths up to the gate and into its keyhole, the
		/// gate opening. After each step: the state reached and its flag kept and saved; at the end the
		/// episode is finished and the next one begins.</summary>
		[Fact]
		public void TheEpisodeRunsFromTheCellarHatchToTheOpenGateSavingEachStep()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				hRun.BeginEpisode(NIGHTRAVN, 60);
				dynamic hEpisode = hRun.Episode(NIGHTRAVN);
				dynamic hGameLogic = hRun.GameLogic;
				dynamic hFire = GameRun.Field(hEpisode, "m_hCellarFire");
				dynamic hBird = GameRun.Field(hEpisode, "m_hNightRavn");
				dynamic hKey = GameRun.Field(hEpisode, "m_hRavnKey");
				dynamic hBlock = ((object[])GameRun.Field(hEpisode, "m_hCellarPuzzlePartArray"))[1];
				Assert.Equal(STATE_DeadBird, GameRun.State(hEpisode));

				// Into the cellar from where the episode puts the player (room 2 at 2240).
				GameRun.Call(hGameLogic, "SetActiveRoom", 2, true, 2240f);
				hRun.TakePath("W");
				Assert.Equal(24, (int)hGameLogic.GetActiveRoomIndex());

				// The hatch block does not move while the fire is away from it; with the fire carried
				// next to it, it is dragged across and the hatch opens.
				hRun.Drag((float)hFire.GetCurrentPosX(), (float)hFire.GetCurrentPosY(), 300f, 100f, 30);
				DragBlock(hRun, hBlock);
				Assert.Equal(0f, (float)GameRun.Field(hEpisode, "m_fCellarHatchBlockOffsetX"));
				Assert.False((bool)hEpisode.IsCellarHatchOpen());
				hRun.Drag((float)hFire.GetCurrentPosX(), (float)hFire.GetCurrentPosY(), 120f, 100f, 30);
				DragBlock(hRun, hBlock);
				Assert.True(hRun.RunUntil(() => (bool)hEpisode.IsCellarHatchOpen(), 300));
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play, 60));
				AssertStep(hRun, hEpisode, STATE_DeadBird, FLAG_CELLARHATCH_OPENED);

				// Down the ladder at the hatch (the path at 2048; the stand-in's blank art has the
				// hatch itself at 0).
				hRun.WalkTo(-2048f);
				hRun.TakePath("W");
				Assert.Equal(25, (int)hGameLogic.GetActiveRoomIndex());

				// The bird, at 1140 in the room, is walked to, touched awake and, still touched,
				// starts to rise.
				hRun.WalkTo(-1140f);
				hRun.Mouse((float)hBird.GetRelativeWorldPosX(), (float)hBird.GetBirdPositionY() + 14f);
				hRun.Button(true);
				Assert.True(hRun.RunUntil(() => (int)hBird.GetCurrentState() == SGGameLogic.SGNightRavn.NIGHTRAVN_STATE_PUKE, 120));
				hRun.Button(false);
				AssertStep(hRun, hEpisode, STATE_TapToPuke, FLAG_BIRD_AWAKENED);
				Assert.True((bool)hGameLogic.EpisodeHandler.IsNightRavnRising());

				// Tapped until it drops the key; then it flies away.
				for (int i = 0; i < 120 && GameRun.State(hEpisode) == STATE_TapToPuke; i++)
				{
					hRun.Mouse((float)hBird.GetRelativeWorldPosX(), (float)hBird.GetBirdPositionY() + 14f);
					hRun.Button(true);
					hRun.RunFrames(2);
					hRun.Button(false);
					hRun.RunFrames(4);
				}
				Assert.Equal(STATE_FlyAway, GameRun.State(hEpisode));
				Assert.True((bool)hKey.IsActive());
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == STATE_GateKey, 900));
				AssertStep(hRun, hEpisode, STATE_GateKey, FLAG_FOUND_RAVNKEY);

				// The key is picked up where it lies and held along the paths: up the ladder, out of
				// the cellar, into room 3 and on to the gate.
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play, 60));
				hRun.RunFrames(60);
				hRun.Mouse((float)hKey.GetRelativeWorldPosX(), (float)hKey.GetRelativeWorldPosY());
				hRun.Button(true);
				hRun.RunFrames(2);
				Assert.True((bool)hKey.IsSelected());
				(float Scroll, string Key)[] hPaths = { (-260f, "S"), (0f, "S"), (-1670f, "W"), (1812f, "W") };
				foreach ((float fScroll, string sKey) in hPaths)
				{
					hRun.WalkTo(fScroll);
					hRun.TakePath(sKey);
					Assert.True((bool)hKey.IsSelected());
					Assert.Equal((int)hGameLogic.GetActiveRoomIndex(), (int)hKey.GetCurrentRoomIndex());
				}
				Assert.Equal(18, (int)hGameLogic.GetActiveRoomIndex());

				// At the gate the key is drawn to the keyhole; the gate opens and the episode ends.
				hRun.WalkTo(0f);
				dynamic hHole = GameRun.Field(hEpisode, "m_hGateKeyHole").hTransform.position;
				MoveHeld(hRun, (float)hKey.GetRelativeWorldPosX(), (float)hKey.GetRelativeWorldPosY(), (float)hHole.x, (float)hHole.y);
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == STATE_KeyInGate, 30));
				hRun.Button(false);
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == STATE_OpenGate, 300));
				Assert.True(hRun.RunUntil(() => (bool)hEpisode.IsEpisodeFinished(), 900));
				Assert.Equal(STATE_Complete, GameRun.State(hEpisode));
				Assert.True((bool)hGameLogic.EpisodeHandler.IsGateOpen());
				Assert.Equal(FLAG_CELLARHATCH_OPENED | FLAG_BIRD_AWAKENED | FLAG_FOUND_RAVNKEY, hRun.ProfileParam(FLAGS_SLOT));
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.EpisodeHandler.GetCurrentEpisode() == SGGameLogic.SGEpisodeHandler.EPISODE_07_GRIM, 120));
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_07_GRIM, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODE));
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>The state reached, and its flag both held by the episode and saved to its profile slot.</summary>
		static void AssertStep(GameRun hRun, dynamic hEpisode, int nState, int nFlag)
		{
			Assert.Equal(nState, GameRun.State(hEpisode));
			hRun.AssertSaved(hEpisode, FLAGS_SLOT, nFlag);
		}

		/// <summary>Drags the hatch block (its touch zone lies 8 below it) 240 to the right.</summary>
		static void DragBlock(GameRun hRun, dynamic hBlock)
		{
			float fX = (float)hBlock.hTransform.position.x, fY = (float)hBlock.hTransform.position.y - 8f;
			hRun.Drag(fX, fY, fX + 240f, fY, 30);
		}

		/// <summary>Moves the held button from one point to another over 30 frames.</summary>
		static void MoveHeld(GameRun hRun, float fFromX, float fFromY, float fToX, float fToY)
		{
			for (int i = 1; i <= 30; i++)
			{
				hRun.Mouse(fFromX + (fToX - fFromX) * i / 30f, fFromY + (fToY - fFromY) * i / 30f);
				hRun.RunFrames(1);
			}
		}
	}
}
