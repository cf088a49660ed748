using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	/// <summary>The companion book (SGCompanion) as the player opens it with the number keys and
	/// Esc: the map, the encyclopedia, the journal, the hints and the quit menu. Each menu's parent
	/// stands at (0, 208); the buttons below are placed from it. The cases that leave the game
	/// running share one signed-in game, each closing the book again.</summary>
	public class CompanionBookTests : IClassFixture<CompanionBookTests.SharedGame>
	{
		public sealed class SharedGame : IDisposable
		{
			public readonly GameRun Run = GameRun.BootToPlay();
			public void Dispose() { Run.Dispose(); }
		}

		const float MENU_Y = 208f;
		readonly GameRun m_hRun;

		public CompanionBookTests(SharedGame hGame) { m_hRun = hGame.Run; }

		/// <summary>Key 1 in room 5, just arrived from the woods path (X 660): the pin stands on
		/// the point that X has on room 5's pin path (pin path 2, woods06), above the map's centre
		/// (0, -210).</summary>
		[Fact]
		public void TheMapPinStandsWhereTheRoomAndScrollPlaceThePlayer()
		{
			m_hRun.Walk(DaytimeEpisodeTests.TO_STINA[..2]);
			Assert.Equal(5, (int)m_hRun.GameLogic.GetActiveRoomIndex());
			dynamic hMap = m_hRun.CompanionMenu(SGGameLogic.SGCompanion.MENUID_MAP);
			object hPath = ((Array)GameRun.Field(hMap, "m_hPinPointPathArray")).GetValue(2);
			int nPoint = Array.IndexOf((float[])GameRun.Field(hPath, "m_hWorldCoordDataArray"), -(float)m_hRun.GameLogic.GetActiveRoomScrollOffsetX());
			dynamic vPoint = ((Array)GameRun.Field(hPath, "m_hPinPointPositionArray")).GetValue(nPoint);
			m_hRun.OpenBook("Alpha1");
			dynamic hPin = GameRun.Field(hMap, "m_hPinPoint");
			Assert.True((bool)hPin.hRenderer.enabled);
			Assert.Equal(((float)vPoint.x, -210f + (float)vPoint.y), ((float)hPin.hTransitionData.vPosition.x, (float)hPin.hTransitionData.vPosition.y));
			Close(m_hRun);
		}

		/// <summary>Key 2 opens the overview; its first button (-140, -50) the first fact page. A and
		/// D page back and on, wrapping past the ends without the overview: back from the first
		/// fact page to the last (6), on from there to the first.</summary>
		[Fact]
		public void TheEncyclopediaPagesThroughItsFactsAndWraps()
		{
			dynamic hEncyclopedia = m_hRun.CompanionMenu(SGGameLogic.SGCompanion.MENUID_ENCYCLOPEDIA);
			m_hRun.OpenBook("Alpha2");
			Assert.Equal(0, (int)GameRun.Field(hEncyclopedia, "m_nActivePageID"));
			m_hRun.Tap(-140f, MENU_Y - 50f);
			m_hRun.RunFrames(30);
			Assert.Equal(1, (int)GameRun.Field(hEncyclopedia, "m_nActivePageID"));
			foreach (var (sKey, nPage) in new[] { ("A", 6), ("D", 1), ("D", 2) })
			{
				m_hRun.Press(sKey);
				m_hRun.RunFrames(30);
				Assert.Equal(nPage, (int)GameRun.Field(hEncyclopedia, "m_nActivePageID"));
			}
			Close(m_hRun);
		}

		/// <summary>A fact page's body text wraps word by word within its 400 units; a run of spaces
		/// parts two words as one space does.</summary>
		[Fact]
		public void AFactTextKeepsEveryWordPartedByARunOfSpaces()
		{
			object hPage = ((Array)GameRun.Field(m_hRun.CompanionMenu(SGGameLogic.SGCompanion.MENUID_ENCYCLOPEDIA), "m_hPageArray")).GetValue(1);
			dynamic hText = ((Array)GameRun.Field(hPage, "m_hFactTextArray")).GetValue(2);
			hText.SetText("one  two three");
			Assert.Equal("one two three", (string)GameRun.Field(hText, "m_hTextMesh").text);
		}

		/// <summary>Key 3 opens the login page: the sign-in button (0, -216) with empty fields is
		/// refused, so is the right user (field at (0, -80)) with a wrong password (field at
		/// (0, -160), Return); the right password opens the notes' index page.</summary>
		[Fact]
		public void TheJournalRefusesAWrongCodeAndOpensTheNotesForTheRightOne()
		{
			dynamic hJournal = m_hRun.CompanionMenu(SGGameLogic.SGCompanion.MENUID_JOURNAL);
			object hLogin = ((Array)GameRun.Field(hJournal, "m_hPageArray")).GetValue(0);
			m_hRun.OpenBook("Alpha3");
			m_hRun.Tap(0f, MENU_Y - 216f);
			Assert.True((bool)GameRun.Field(hLogin, "m_bAccessDenied"));
			m_hRun.RunFrames(40);
			Type(-80f, "theoalm68");
			Type(-160f, "1895");
			m_hRun.Press("Return");
			Assert.True((bool)GameRun.Field(hLogin, "m_bAccessDenied"));
			m_hRun.RunFrames(40);
			Type(-160f, "\b4");
			m_hRun.Press("Return");
			Assert.True((bool)GameRun.Field(hLogin, "m_bLoggedIn"));
			Assert.True(m_hRun.RunUntil(() => (int)GameRun.Field(hJournal, "m_nActivePageID") == 1, 600));
			Close(m_hRun);
		}

		/// <summary>Key 4 shows the daytime hints, a button each 100 apart from (0, -140). The second
		/// can't be revealed before the first; revealed in order, each counts once.</summary>
		[Fact]
		public void HintsAreRevealedOnlyInOrder()
		{
			bool[] hRevealed = (bool[])GameRun.Field(GameRun.Field(m_hRun.CompanionMenu(SGGameLogic.SGCompanion.MENUID_HINTS), "m_hHintPage"), "m_hHintRevealed");
			dynamic hSession = m_hRun.CoreLogic.GameSession;
			m_hRun.OpenBook("Alpha4");
			m_hRun.Tap(0f, MENU_Y - 240f);
			Assert.Equal((false, false, 0), (hRevealed[0], hRevealed[1], (int)hSession.GetHintUsedCount()));
			m_hRun.Tap(0f, MENU_Y - 140f);
			m_hRun.Tap(0f, MENU_Y - 240f);
			Assert.Equal((true, true, 2), (hRevealed[0], hRevealed[1], (int)hSession.GetHintUsedCount()));
			Close(m_hRun);
		}

		/// <summary>Esc opens the quit menu: Continue (0, -240) closes the book and play goes on.
		/// Key 6 opens it again: Quit (0, -140) saves (the profile file, removed before, is written
		/// again) and ends the game.</summary>
		[Fact]
		public void TheQuitMenuContinuesOrSavesAndQuits()
		{
			using (GameRun hRun = GameRun.BootToPlay())
			{
				hRun.OpenBook("Escape");
				hRun.Tap(0f, MENU_Y - 240f);
				AssertClosed(hRun);
				Assert.Equal(SGGameLogic.GAMESTATE_Play, (int)hRun.GameLogic.GetCurrentState());
				Assert.False(hRun.QuitRequested);

				hRun.OpenBook("Alpha6");
				string sSave = Path.Combine(hRun.SaveFolder, "gamedata.bin");
				File.Delete(sSave);
				hRun.Tap(0f, MENU_Y - 140f);
				Assert.True(hRun.QuitRequested);
				Assert.True(File.Exists(sSave));
				Assert.Empty(hRun.Errors);
			}
		}

		//------------------------------------------------------------------------------------------
		// Helpers

		/// <summary>Waits until the book has closed and the main menu takes keys again.</summary>
		static void AssertClosed(GameRun hRun)
		{
			Assert.True(hRun.RunUntil(() => (int)GameRun.Field(GameRun.Field(hRun.GameLogic, "m_hMainMenu"), "m_nState") == 3, 120));
			Assert.False((bool)GameRun.Field(hRun.GameLogic, "m_bCompanionActive"));
			Assert.Empty(hRun.Errors);
		}

		static void Close(GameRun hRun)
		{
			hRun.Press("Escape");
			AssertClosed(hRun);
		}

		/// <summary>Clicks the login field at the height and types the text ('\b' is Backspace).</summary>
		void Type(float fY, string sText)
		{
			m_hRun.Tap(0f, MENU_Y + fY);
			foreach (char c in sText)
				m_hRun.Press(c == '\b' ? "Backspace" : char.IsDigit(c) ? "Alpha" + c : char.ToUpperInvariant(c).ToString());
		}
	}
}
