using System;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Raa episode (SGRaaEpisode, episode index 3): the key stolen at the gate, Raa found
	/// and followed to its tree, the owl song, the tree path puzzle and the water key. Its progress
	/// flags are saved to profile slot PARAM_EPISODEFLAGS_04.</summary>
	public class RaaEpisodeTests
	{
		const int RAA = SGGameLogic.SGEpisodeHandler.EPISODE_04_RAA;
		const int FLAGS_SLOT = SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_04;
		const int FLAG_CABIN_EXIT_DONE = 1, FLAG_STOLEN_KEY = 2, FLAG_RAA_ENTERED_TREE = 4, FLAG_SOLVED_OWL_PUZZLE = 8,
			FLAG_SEEN_RAA_WOODS = 16, FLAG_SOLVED_RAA_PUZZLE = 32, FLAG_SEEN_RAA_OUTRO = 64, FLAG_FOUND_RAA = 128;

		/// <summary>The chain in order, each step through the condition its Update waits for where
		/// that is player input or Raa's own moves (the player at the gate, in Raa's room, taking the
		/// paths Raa shows, singing the owls, walking the tree paths, touching the water key) and
		/// through GotoState where the state only waits out its own timer. After each step: the state
		/// reached and its flag kept and saved. The owl song is begun with a wrong song (only the last
		/// eight count) and the tree path with a wrong turn after a right one (progress starts over).</summary>
		[Fact]
		public void TheEpisodeRunsFromTheKeyTheftToTheWaterKeySavingEachStep()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				hRun.BeginEpisode(RAA);
				dynamic hEpisode = hRun.Episode(RAA);
				dynamic hRaa = GameRun.Field(hEpisode, "m_hRaa");
				dynamic hGameLogic = hRun.GameLogic;

				// Waking in the cabin: the intro runs out on its own.
				AssertStep(hRun, hEpisode, SGGameLogic.SGRaaEpisode.STATE_FindKey, FLAG_CABIN_EXIT_DONE);

				// At the gate the key is stolen.
				GameRun.Call(hGameLogic, "SetActiveRoom", 18, true, 0f);
				hRun.RunFrames(1);
				Assert.Equal(SGGameLogic.SGRaaEpisode.STATE_StealIntro, GameRun.State(hEpisode));
				Assert.True((bool)hGameLogic.EpisodeHandler.IsRaaStealScene());
				GameRun.Call(hEpisode, "GotoState", SGGameLogic.SGRaaEpisode.STATE_StealScene);
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == SGGameLogic.SGRaaEpisode.STATE_StealOutro, 60));
				AssertStep(hRun, hEpisode, SGGameLogic.SGRaaEpisode.STATE_StealOutro, FLAG_STOLEN_KEY);

				// Listening for Raa, the scary doll back in the shed; Raa found in its first room (the
				// ShowDollToRaa step): it starts to move and the player follows.
				GameRun.Call(hEpisode, "GotoState", SGGameLogic.SGRaaEpisode.STATE_Listen);
				Assert.Equal(SGGameLogic.SGRaa.RAA_STATE_IDLE, (int)hRaa.GetCurrentState());
				Assert.Equal(SGGameLogic.SGScaryDoll.SCARYDOLL_STATE_IDLE, (int)GameRun.Field(hEpisode, "m_hScaryDoll").GetCurrentState());
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play, 60));
				GameRun.Call(hGameLogic, "SetActiveRoom", 9, true, -4578f);
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == SGGameLogic.SGRaaEpisode.STATE_Follow, 600));
				AssertStep(hRun, hEpisode, SGGameLogic.SGRaaEpisode.STATE_Follow, FLAG_FOUND_RAA);
				Assert.True((bool)hGameLogic.EpisodeHandler.IsFollowingRaa());

				// Raa walks on a room at a time and the player takes the path after it: 9 to 10, 10
				// to 11, and once the flower path has opened the woods, 11 to the entrance of its
				// tree (12), where Raa goes in. Raa's walk moves the camera to the path it takes
				// (its cutscene targets below); with the stand-in's zero-length walk animation the
				// walk ends before the camera gets there, so the player is put at that spot.
				float[] hPathScroll = { -2110f, -391f, -592f };
				for (int nRoom = 9; nRoom <= 11; nRoom++)
				{
					int nNext = nRoom + 1;
					Assert.True(hRun.RunUntil(() => (int)hRaa.GetCurrentRoomIndex() == nNext && (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play, 1200), "Raa did not leave room " + nRoom);
					GameRun.Call(hGameLogic, "SetActiveRoomScrollOffsetX", hPathScroll[nRoom - 9]);
					hRun.TakePath("W");
					Assert.Equal(nNext, (int)hGameLogic.GetActiveRoomIndex());
				}
				Assert.True((bool)hGameLogic.EpisodeHandler.IsRaaWoodsOpen());
				// The entrance room's edges are those of its ground holder (layer30): they hold its ground.
				dynamic hEntrance = hGameLogic.GetRoomInstance(12), hGround = hEntrance.GetLayerItem("layer30_ground");
				Assert.True((float)hEntrance.GetRoomLeftBoundaryX() <= (float)(hGround.hTransitionData.vPosition.x + hGround.vMinBounds.x));
				Assert.True((float)hEntrance.GetRoomRightBoundaryX() >= (float)(hGround.hTransitionData.vPosition.x + hGround.vMaxBounds.x));
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == SGGameLogic.SGRaaEpisode.STATE_OwlPuzzle, 900));
				AssertStep(hRun, hEpisode, SGGameLogic.SGRaaEpisode.STATE_OwlPuzzle, FLAG_RAA_ENTERED_TREE);

				// The owls: a song too many first, then the eight of the solution; only the last
				// eight songs count, so the puzzle is solved on the eighth and not before.
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play, 300));
				dynamic hLeftOwl = GameRun.Field(hEpisode, "m_hLeftOwl"), hRightOwl = GameRun.Field(hEpisode, "m_hRightOwl");
				dynamic[] hSongs = { hRightOwl, hLeftOwl, hRightOwl, hLeftOwl, hRightOwl, hRightOwl, hRightOwl, hLeftOwl, hLeftOwl };
				for (int i = 0; i < hSongs.Length; i++)
				{
					Assert.Equal(SGGameLogic.SGRaaEpisode.STATE_OwlPuzzle, GameRun.State(hEpisode));
					dynamic hOwlPos = GameRun.Field(hSongs[i], "m_hParent").hTransitionData.vPosition;
					hRun.Tap((float)hOwlPos.x, (float)hOwlPos.y + 8f);
					hRun.RunFrames(30);
				}
				AssertStep(hRun, hEpisode, SGGameLogic.SGRaaEpisode.STATE_OpenEntrance, FLAG_SOLVED_OWL_PUZZLE);

				// Into Raa's woods: the tree opening and the intro only wait out their time.
				GameRun.Call(hEpisode, "GotoState", SGGameLogic.SGRaaEpisode.STATE_TreeIntro);
				AssertStep(hRun, hEpisode, SGGameLogic.SGRaaEpisode.STATE_TreeIntro, FLAG_SEEN_RAA_WOODS);
				Assert.Equal(21, (int)hGameLogic.GetActiveRoomIndex());
				GameRun.Call(hEpisode, "GotoState", SGGameLogic.SGRaaEpisode.STATE_TreePuzzle);
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Play, 60));

				// The tree paths: a right one, a wrong one (back to the start), then the five right
				// ones in a row.
				WalkTreePath(hRun, hEpisode, true);
				Assert.Equal(1, (int)GameRun.Field(hEpisode, "m_nTreePuzzleCorrectCount"));
				WalkTreePath(hRun, hEpisode, false);
				Assert.Equal(0, (int)GameRun.Field(hEpisode, "m_nTreePuzzleCorrectCount"));
				for (int i = 0; i < 5; i++)
				{
					Assert.Equal(SGGameLogic.SGRaaEpisode.STATE_TreePuzzle, GameRun.State(hEpisode));
					WalkTreePath(hRun, hEpisode, true);
				}
				AssertStep(hRun, hEpisode, SGGameLogic.SGRaaEpisode.STATE_RaaOutro, FLAG_SOLVED_RAA_PUZZLE);

				// Raa's outro plays out, then the tree outro, which only waits out its time.
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == SGGameLogic.SGRaaEpisode.STATE_TreeOutro, 900));
				AssertStep(hRun, hEpisode, SGGameLogic.SGRaaEpisode.STATE_TreeOutro, FLAG_SEEN_RAA_OUTRO);
				GameRun.Call(hEpisode, "GotoState", SGGameLogic.SGRaaEpisode.STATE_KeyIdle);
				Assert.True((bool)hGameLogic.EpisodeHandler.IsKeyOutsideTree());

				// The water key is touched; the episode finishes and the next one begins.
				dynamic hKeyPos = GameRun.Field(hEpisode, "m_hWaterKeyParent").hTransitionData.vPosition;
				hRun.RunFrames(2);
				hRun.Tap((float)hKeyPos.x, (float)hKeyPos.y);
				Assert.Equal(SGGameLogic.SGRaaEpisode.STATE_WaterKey, GameRun.State(hEpisode));
				Assert.True(hRun.RunUntil(() => (bool)hEpisode.IsEpisodeFinished(), 300));
				Assert.Equal(SGGameLogic.SGRaaEpisode.STATE_Complete, GameRun.State(hEpisode));
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.EpisodeHandler.GetCurrentEpisode() == SGGameLogic.SGEpisodeHandler.EPISODE_05_RIVERHORSE, 120));
				Assert.Equal(SGGameLogic.SGEpisodeHandler.EPISODE_05_RIVERHORSE, hRun.ProfileParam(SGCoreLogic.SGGameProfile.PARAM_EPISODE));
				Assert.Equal(255, hRun.ProfileParam(FLAGS_SLOT));
				Assert.Empty(hRun.Errors);
			}
		}

		/// <summary>The state reached, and its flag both held by the episode and saved to its profile slot.</summary>
		static void AssertStep(GameRun hRun, dynamic hEpisode, int nState, int nFlag)
		{
			Assert.Equal(nState, GameRun.State(hEpisode));
			hRun.AssertSaved(hEpisode, FLAGS_SLOT, nFlag);
		}

		/// <summary>Stands at one of the tree paths of the current stage, right or wrong as asked,
		/// and takes it into the other tree room.</summary>
		static void WalkTreePath(GameRun hRun, dynamic hEpisode, bool bCorrect)
		{
			int nStage = (int)GameRun.Field(hEpisode, "m_nTreePuzzleCorrectCount");
			int[] hSolution = (int[])GameRun.Field(hEpisode, "m_hTreePuzzleSolution");
			float[] hPosition = (float[])GameRun.Field(hEpisode, "m_hTreePuzzlePathPosition");
			object[] hPaths = (object[])GameRun.Field(hEpisode, "m_hTreePuzzlePathArray");
			for (int i = 0; i < hPaths.Length; i++)
			{
				if ((bool)GameRun.Field(hPaths[i], "m_bCorrect") != bCorrect) continue;
				Assert.Equal(hSolution[nStage * hPaths.Length + i], (int)GameRun.Field(hPaths[i], "m_nActiveAudioID"));
				int nRoom = (int)hRun.GameLogic.GetActiveRoomIndex();
				GameRun.Call(hRun.GameLogic, "SetActiveRoomScrollOffsetX", hPosition[i]);
				hRun.RunFrames(2);
				hRun.TakePath("W");
				Assert.NotEqual(nRoom, (int)hRun.GameLogic.GetActiveRoomIndex());
				return;
			}
			throw new InvalidOperationException("no " + (bCorrect ? "right" : "wrong") + " tree path at stage " + nStage);
		}
	}
}
