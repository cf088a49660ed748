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
				Assert.Equal(STATE_StonePuzzle, State(hEpisode));

				// Rune stones: three shapes drawn dot to dot, each stroke a tap.
				EnterRoom(hRun, ROOM_RUNESTONE);
				object[] hRunePartArray = (object[])GameRun.Field(hEpisode, "m_hRunePuzzlePartArray");
				foreach (int[] hShape in new[] { new[] { 0, 3, 4, 2, 1 }, new[] { 0, 3, 4, 2, 5 }, new[] { 5, 3, 0, 1, 2, 4 } })
				{
					foreach (int nDot in hShape)
					{
						dynamic hDot = hRunePartArray[nDot];
						Tap(hRun, (float)hDot.hTransform.position.x, (float)hDot.hTransform.position.y);
					}
					hRun.RunFrames(70);
				}
				Assert.All((bool[])GameRun.Field(hEpisode, "m_hRunePuzzleSlotUnlocked"), Assert.True);
				Assert.True((bool)hHandler.IsRuneStoneTransitionInProgress());
				RunUntil(hRun, () => (bool)GameRun.Field(hEpisode, "m_bRuneStoneCutsceneInProgress"), 600, "the rune stone cutscene starts");
				RunUntil(hRun, () => !(bool)hHandler.IsRuneStoneTransitionInProgress(), 2400, "the rune stone cutscene ends");
				hRun.RunFrames(2);
				Assert.Equal(SGGameLogic.GAMESTATE_Play, (int)hGameLogic.GetCurrentState());
				Assert.Equal(ROOM_RUNESTONE, (int)hGameLogic.GetActiveRoomIndex());

				// Gravestones: dragged down from full height and released between codes. A wrong code
				// goes back to the puzzle unsaved.
				EnterRoom(hRun, ROOM_GRAVEYARD_01);
				object[] hStoneArray = (object[])GameRun.Field(hEpisode, "m_hGraveStoneArray");
				int[] hCodeIndexArray = (int[])GameRun.Field(hEpisode, "m_hGraveStoneCodeIndex");
				float[] hReleaseCodeArray = { -1f, 1.4f, 0.6f };    // below the lowest code; 0.4 above code 1; 0.4 below it
				int[] hSnapCodeArray = { 0, 1, 1 };
				for (int i = 0; i < hReleaseCodeArray.Length; i++)
				{
					dynamic hStone = hStoneArray[i];
					Drag(hRun, (float)hStone.hTransitionData.vPosition.x, -100f, 0f, -(4f - hReleaseCodeArray[i]) * CODE_STEP);
					RunUntil(hRun, () => State(hEpisode) == STATE_StonePuzzle || State(hEpisode) == STATE_StoneOutro, 120, "stone " + i + " snaps");
					Assert.Equal(hSnapCodeArray[i], hCodeIndexArray[i]);
					Assert.Equal((CODE_HEIGHT_0 + hSnapCodeArray[i] * CODE_STEP) / GRAVESTONE_HEIGHT, (float)hStone.hTransitionData.vScale.y, 4);
					if (i < hReleaseCodeArray.Length - 1)
					{
						Assert.Equal(STATE_StonePuzzle, State(hEpisode));
						Assert.Equal(0, hRun.ProfileParam(SLOT) & FLAG_STONE_PUZZLE_SOLVED);
					}
				}
				Assert.Equal(STATE_StoneOutro, State(hEpisode));
				AssertSaved(hRun, hEpisode, FLAG_STONE_PUZZLE_SOLVED);
				Assert.Equal(0, hRun.ProfileParam(SLOT) & FLAG_SEEN_STONE_OUTRO);
				RunUntil(hRun, () => State(hEpisode) == STATE_ChurchPuzzle, 1200, "the stone outro ends");
				AssertSaved(hRun, hEpisode, FLAG_SEEN_STONE_OUTRO);
				Assert.True((bool)hHandler.IsInnerGraveyardOpen());

				// Church doors: the church turned by walking round it (A back, D forward), a full turn
				// at a time, in the rune stone's order; the last forward turn opens the doors, and
				// walking in (W) leads into the finale.
				EnterRoom(hRun, ROOM_GRAVEYARD_02);
				foreach (int nTurn in new[] { -1, 1, -1, 1, 1, -1 })
				{
					Key(hRun, nTurn < 0 ? "A" : "D", true);
					float fLastRotation = (float)GameRun.Field(hEpisode, "m_fChurchPuzzleTotalRotation");
					RunUntil(hRun, () =>
					{
						float fRotation = (float)GameRun.Field(hEpisode, "m_fChurchPuzzleTotalRotation");
						bool bTurned = Math.Abs(fRotation - fLastRotation) > 180f;    // wrapped by a full turn
						fLastRotation = fRotation;
						return bTurned;
					}, 600, "a full church turn");
					Key(hRun, nTurn < 0 ? "A" : "D", false);
					Assert.Equal(STATE_ChurchPuzzle, State(hEpisode));
				}
				Key(hRun, "D", true);
				RunUntil(hRun, () => State(hEpisode) == STATE_ChurchOutro, 600, "the forward turn opens the doors");
				Key(hRun, "D", false);
				RunUntil(hRun, () => (bool)hHandler.IsChurchDoorsOpen(), 600, "the doors swing open");
				Key(hRun, "W", true);
				hRun.RunFrames(2);
				Key(hRun, "W", false);
				Assert.Equal(STATE_GrimIntro, State(hEpisode));
				AssertSaved(hRun, hEpisode, FLAG_CHURCH_PUZZLE_SOLVED);
				RunUntil(hRun, () => (int)hGameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Finale, 60, "the finale starts");
				RunUntil(hRun, () => State(hEpisode) == STATE_GrimFight, 600, "the Grim's intro ends in the fight");

				// The Grim: both coats pulled open, then the heart struck until he falls.
				dynamic hGrim = GameRun.Field(hEpisode, "m_hGrim");
				Assert.Equal(SGGameLogic.SGGrim.GRIM_STATE_FIGHT, (int)hGrim.GetCurrentState());
				hRun.RunFrames(5);
				Drag(hRun, -80f, -60f, -110f, 0f);
				Drag(hRun, 80f, -60f, 110f, 0f);
				Assert.True((float)GameRun.Field(hGrim, "m_fCurrentLeftCoatMorphInterpolator") > 0.7f, "the left coat is open");
				Assert.True((float)GameRun.Field(hGrim, "m_fCurrentRightCoatMorphInterpolator") > 0.7f, "the right coat is open");
				dynamic hHeart = ((object[])GameRun.Field(hGrim, "m_hPartArray"))[2];
				for (int i = 0; i < 12 && (int)hGrim.GetCurrentState() != SGGameLogic.SGGrim.GRIM_STATE_HIDDEN; i++)
				{
					Tap(hRun, (float)hHeart.hTransform.position.x, (float)hHeart.hTransform.position.y);
				}
				Assert.Equal(SGGameLogic.SGGrim.GRIM_STATE_HIDDEN, (int)hGrim.GetCurrentState());
				RunUntil(hRun, () => State(hEpisode) == STATE_Complete, 120, "the Grim is defeated");
				Assert.True((bool)hEpisode.IsEpisodeFinished());
				RunUntil(hRun, () => (int)hHandler.GetCurrentEpisode() == EPISODE + 1, 120, "the handler moves on");
				Assert.Empty(hRun.Errors);
			}
		}

		static int State(object hEpisode) { return (int)GameRun.Field(hEpisode, "m_nState"); }

		/// <summary>The flags are set in the episode and saved to its profile slot.</summary>
		static void AssertSaved(GameRun hRun, object hEpisode, int nFlags)
		{
			Assert.Equal(nFlags, (int)GameRun.Field(hEpisode, "m_nPuzzleFlags") & nFlags);
			Assert.Equal(nFlags, hRun.ProfileParam(SLOT) & nFlags);
		}

		static void RunUntil(GameRun hRun, Func<bool> hCondition, int nMaxFrames, string sWhat)
		{
			bool bReached = hCondition();
			for (int i = 0; i < nMaxFrames && !bReached; i++)
			{
				hRun.RunFrames(1);
				bReached = hCondition();
			}
			Assert.True(bReached, sWhat);
		}

		/// <summary>Walks into a room as the game's room change does.</summary>
		static void EnterRoom(GameRun hRun, int nRoom)
		{
			GameRun.Call((object)hRun.GameLogic, "SetActiveRoom", nRoom, true, 0f);
		}

		static void Key(GameRun hRun, string sKey, bool bDown)
		{
			Type hKeyCode = hRun.Type(("UnityEngine", "UnityEngine.KeyCode"));
			hRun.Type(("UnityEngine", "UnityEngine.StandIn")).GetMethod("SetKey").Invoke(null, new object[] { Enum.Parse(hKeyCode, sKey), bDown });
		}

		/// <summary>Puts the mouse over a point of the view (scene units, centred, before the room's
		/// scroll).</summary>
		static void SetMouse(GameRun hRun, float fX, float fY)
		{
			dynamic hDevice = hRun.Component("device", "SGDeviceSpecific");
			float fWidth = (float)hDevice.GAMESCENE_WIDTH, fHeight = (float)hDevice.GAMESCENE_HEIGHT;
			Type hScreen = hRun.Type(("UnityEngine", "UnityEngine.Screen"));
			float fPixelX = (fX / fWidth + 0.5f) * (int)hScreen.GetProperty("width").GetValue(null);
			float fPixelY = (fY / fHeight + 0.5f) * (int)hScreen.GetProperty("height").GetValue(null);
			hRun.Type(("UnityEngine", "UnityEngine.StandIn")).GetMethod("SetMousePosition").Invoke(null, new object[] { fPixelX, fPixelY });
		}

		static void Button(GameRun hRun, bool bDown)
		{
			hRun.Type(("UnityEngine", "UnityEngine.StandIn")).GetMethod("SetMouseButton").Invoke(null, new object[] { 0, bDown });
		}

		static void Tap(GameRun hRun, float fX, float fY)
		{
			SetMouse(hRun, fX, fY);
			Button(hRun, true);
			hRun.RunFrames(2);
			Button(hRun, false);
			hRun.RunFrames(2);
		}

		static void Drag(GameRun hRun, float fX, float fY, float fDeltaX, float fDeltaY)
		{
			SetMouse(hRun, fX, fY);
			Button(hRun, true);
			hRun.RunFrames(2);
			for (int i = 1; i <= 10; i++)
			{
				SetMouse(hRun, fX + fDeltaX * i / 10f, fY + fDeltaY * i / 10f);
				hRun.RunFrames(1);
			}
			Button(hRun, false);
			hRun.RunFrames(2);
		}
	}
}
