using System;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Grim episode (SGGrimEpisode): the rune stone puzzle, the gravestone code and its
	/// outro, the church doors, and the Grim fought in the finale.</summary>
	public class GrimEpisodeTests
	{
		const int EPISODE = SGGameLogic.SGEpisodeHandler.EPISODE_07_GRIM;
		// The profile slot the episode saves its flag word to (its SaveState).
		const int SLOT = SGCoreLogic.SGGameProfile.PARAM_EPISODEFLAGS_07;

		// The episode's states and flags (private in SGGrimEpisode).
		const int STATE_StonePuzzle = 0, STATE_StoneOutro = 3, STATE_ChurchPuzzle = 4, STATE_ChurchOutro = 5,
			STATE_GrimIntro = 6, STATE_GrimFight = 7, STATE_Complete = 9;
		const int FLAG_STONE_PUZZLE_SOLVED = 0x01, FLAG_SEEN_STONE_OUTRO = 0x02, FLAG_CHURCH_PUZZLE_SOLVED = 0x04;

		const int ROOM_RUNESTONE = 10, ROOM_GRAVEYARD_01 = 19, ROOM_GRAVEYARD_02 = 20;
		// A gravestone is 384 high at scale 1; code n stands 160 + 56 n high, from the lowest (0) to
		// full height (4), where every stone starts.
		const float GRAVESTONE_HEIGHT = 384f, CODE_HEIGHT_0 = 160f, CODE_STEP = 56f;

		/// <summary>The whole chain as the player goes through it: three rune shapes drawn on the rune
		/// stone play its cutscene and hand back to play; the gravestones, released between code
		/// heights, snap to the nearest code, and only the full code (Raa, horse, horse, judge) plays
		/// the outro, then saves it seen; six church turns and the forward one open the doors, which
		/// lead into the finale; with both coats opened the Grim's heart is struck until he falls, the
		/// episode finishes and the handler moves on to the next one.</summary>
		[Fact]
		public void RunesGravestoneCodeChurchAndGrimFinishTheEpisodeSavingEachStep()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				hRun.BeginEpisode(EPISODE, 60);
				dynamic hEpisode = hRun.Episode(EPISODE);
				dynamic hGameLogic = hRun.GameLogic;
				dynamic hHandler = hGameLogic.EpisodeHandler;
				Assert.Equal(STATE_StonePuzzle, GameRun.State(hEpisode));

				// Rune stones: three shapes drawn dot to dot, each stroke a tap.
				hRun.EnterRoom(ROOM_RUNESTONE);
				object[] hRunePartArray = (object[])GameRun.Field(hEpisode, "m_hRunePuzzlePartArray");
				foreach (int[] hShape in new[] { new[] { 0, 3, 4, 2, 1 }, new[] { 0, 3, 4, 2, 5 }, new[] { 5, 3, 0, 1, 2, 4 } })
				{
					foreach (int nDot in hShape)
					{
						dynamic hDot = hRunePartArray[nDot];
						hRun.Tap((float)hDot.hTransform.position.x, (float)hDot.hTransform.position.y);
					}
					hRun.RunFrames(70);
				}
				Assert.All((bool[])GameRun.Field(hEpisode, "m_hRunePuzzleSlotUnlocked"), Assert.True);
				Assert.True((bool)hHandler.IsRuneStoneTransitionInProgress());
				Assert.True(hRun.RunUntil(() => (bool)GameRun.Field(hEpisode, "m_bRuneStoneCutsceneInProgress"), 600), "the rune stone cutscene starts");
				Assert.True(hRun.RunUntil(() => !(bool)hHandler.IsRuneStoneTransitionInProgress(), 2400), "the rune stone cutscene ends");
				hRun.RunFrames(2);
				Assert.Equal(SGGameLogic.GAMESTATE_Play, (int)hGameLogic.GetCurrentState());
				Assert.Equal(ROOM_RUNESTONE, (int)hGameLogic.GetActiveRoomIndex());

				// Gravestones: dragged down from full height and released between codes. A wrong code
				// goes back to the puzzle unsaved.
				hRun.EnterRoom(ROOM_GRAVEYARD_01);
				object[] hStoneArray = (object[])GameRun.Field(hEpisode, "m_hGraveStoneArray");
				int[] hCodeIndexArray = (int[])GameRun.Field(hEpisode, "m_hGraveStoneCodeIndex");
				float[] hReleaseCodeArray = { -1f, 1.4f, 0.6f };    // below the lowest code; 0.4 above code 1; 0.4 below it
				int[] hSnapCodeArray = { 0, 1, 1 };
				for (int i = 0; i < hReleaseCodeArray.Length; i++)
				{
					dynamic hStone = hStoneArray[i];
					hRun.Drag((float)hStone.hTransitionData.vPosition.x, -100f, (float)hStone.hTransitionData.vPosition.x + 0f, -100f + -(4f - hReleaseCodeArray[i]) * CODE_STEP, 10);
					Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == STATE_StonePuzzle || GameRun.State(hEpisode) == STATE_StoneOutro, 120), "stone " + i + " snaps");
					Assert.Equal(hSnapCodeArray[i], hCodeIndexArray[i]);
					Assert.Equal((CODE_HEIGHT_0 + hSnapCodeArray[i] * CODE_STEP) / GRAVESTONE_HEIGHT, (float)hStone.hTransitionData.vScale.y, 4);
					if (i < hReleaseCodeArray.Length - 1)
					{
						Assert.Equal(STATE_StonePuzzle, GameRun.State(hEpisode));
						Assert.Equal(0, hRun.ProfileParam(SLOT) & FLAG_STONE_PUZZLE_SOLVED);
					}
				}
				Assert.Equal(STATE_StoneOutro, GameRun.State(hEpisode));
				hRun.AssertSaved(hEpisode, SLOT, FLAG_STONE_PUZZLE_SOLVED);
				Assert.Equal(0, hRun.ProfileParam(SLOT) & FLAG_SEEN_STONE_OUTRO);
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == STATE_ChurchPuzzle, 1200), "the stone outro ends");
				hRun.AssertSaved(hEpisode, SLOT, FLAG_SEEN_STONE_OUTRO);
				Assert.True((bool)hHandler.IsInnerGraveyardOpen());

				// Church doors: the church turned by walking round it (A back, D forward), a full turn
				// at a time, in the rune stone's order; the last forward turn opens the doors, and
				// walking in (W) leads into the finale.
				hRun.EnterRoom(ROOM_GRAVEYARD_02);
				foreach (int nTurn in new[] { -1, 1, -1, 1, 1, -1 })
				{
					hRun.Key(nTurn < 0 ? "A" : "D", true);
					float fLastRotation = (float)GameRun.Field(hEpisode, "m_fChurchPuzzleTotalRotation");
					Assert.True(hRun.RunUntil(() =>
					{
						float fRotation = (float)GameRun.Field(hEpisode, "m_fChurchPuzzleTotalRotation");
						bool bTurned = Math.Abs(fRotation - fLastRotation) > 180f;    // wrapped by a full turn
						fLastRotation = fRotation;
						return bTurned;
					}, 600), "a full church turn");
					hRun.Key(nTurn < 0 ? "A" : "D", false);
					Assert.Equal(STATE_ChurchPuzzle, GameRun.State(hEpisode));
				}
				hRun.Key("D", true);
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == STATE_ChurchOutro, 600), "the forward turn opens the doors");
				hRun.Key("D", false);
				Assert.True(hRun.RunUntil(() => (bool)hHandler.IsChurchDoorsOpen(), 600), "the doors swing open");
				hRun.Key("W", true);
				hRun.RunFrames(2);
				hRun.Key("W", false);
				Assert.Equal(STATE_GrimIntro, GameRun.State(hEpisode));
				hRun.AssertSaved(hEpisode, SLOT, FLAG_CHURCH_PUZZLE_SOLVED);
				Assert.True(hRun.RunUntil(() => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Finale, 60), "the finale starts");
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == STATE_GrimFight, 600), "the Grim's intro ends in the fight");

				// The Grim: both coats pulled open, then the heart struck until he falls.
				dynamic hGrim = GameRun.Field(hEpisode, "m_hGrim");
				Assert.Equal(SGGameLogic.SGGrim.GRIM_STATE_FIGHT, (int)hGrim.GetCurrentState());
				hRun.RunFrames(5);
				hRun.Drag(-80f, -60f, -80f + -110f, -60f + 0f, 10);
				hRun.Drag(80f, -60f, 80f + 110f, -60f + 0f, 10);
				Assert.True((float)GameRun.Field(hGrim, "m_fCurrentLeftCoatMorphInterpolator") > 0.7f, "the left coat is open");
				Assert.True((float)GameRun.Field(hGrim, "m_fCurrentRightCoatMorphInterpolator") > 0.7f, "the right coat is open");
				dynamic hHeart = ((object[])GameRun.Field(hGrim, "m_hPartArray"))[2];
				for (int i = 0; i < 12 && (int)hGrim.GetCurrentState() != SGGameLogic.SGGrim.GRIM_STATE_HIDDEN; i++)
				{
					hRun.Tap((float)hHeart.hTransform.position.x, (float)hHeart.hTransform.position.y);
				}
				Assert.Equal(SGGameLogic.SGGrim.GRIM_STATE_HIDDEN, (int)hGrim.GetCurrentState());
				Assert.True(hRun.RunUntil(() => GameRun.State(hEpisode) == STATE_Complete, 120), "the Grim is defeated");
				Assert.True((bool)hEpisode.IsEpisodeFinished());
				Assert.True(hRun.RunUntil(() => (int)hHandler.GetCurrentEpisode() == EPISODE + 1, 120), "the handler moves on");
				Assert.Empty(hRun.Errors);
			}
		}
	}
}
