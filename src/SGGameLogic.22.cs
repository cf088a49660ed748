using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGGrimEpisode : SGEpisode
	{
		private static SGCoreLogic CoreLogic;
		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;

		const int RUNE_PUZZLE_SOLUTION_STEPS = 3;
		const int CHURCH_PUZZLE_SOLUTION_STEPS = 7;

		const int GRAVESTONE_OUTRO_EFFECTCOUNT = 5;
		const int GRAVESTONE_OUTRO_DUSTCOUNT = 3;

		const float RUNESTONE_TIME_BETWEEN_DUST = 0.4f;
		const float GRAVESTONE_HEIGHT = 384;
		const float GRAVESTONE_FIRST_CODE_HEIGHT = 160;
		/// <summary>
		/// Half of this, 28, is used as GRAVESTONE_SNAP_DELTA_THRESHOLD.
		/// </summary>
		const float GRAVESTONE_CODE_SNAP_DISTANCE = 56; // Distance in which the stone code will snap into place when scaled
		const float GRAVESTONE_SNAP_DELTA_THRESHOLD = 28;
		const float GRAVESTONE_SNAP_SPEED = 20;
		/// <summary>
		/// At minimum scale a stone is 384 * 5/12 = 160 high, which equals
		/// GRAVESTONE_FIRST_CODE_HEIGHT.
		/// </summary>
		const float GRAVESTONE_MIN_SCALE = 5.0f/12.0f;
		const float GRAVESTONE_MAX_SCALE = 1;
		/// <summary>
		/// Over the 16 second outro this sinks a stone 16/3, about 5.33 height units.
		/// </summary>
		const float GRAVESTONE_OUTRO_SINK_SPEED = 1.0f/3.0f; /// Height units per second
		const float GRAVESTONE_OUTRO_TIME_BETWEEN_DUST = 0.5f;
		const float GRAVESTONE_OUTRO_TOTALTIME = 16;

		const float CHURCH_OUTRO_FADETIME = 3.3f; // NB: Remember to change the fade time in the animation if this is to be changed
		const float CHURCH_OUTRO_DOORTIME = 3.3f;
		/// <summary>
		/// This is 2.0 seconds longer than the fade and door times of 3.3.
		/// </summary>
		const float CHURCH_OUTRO_TOTALTIME = 5.3f;

		/// <summary>
		/// States are consecutive values in the order the chapter plays, from the stone puzzle
		/// through to completion.
		/// </summary>
		const int STATE_StonePuzzle = 0x00;
		const int STATE_MoveStone = 0x01;
		const int STATE_SnapStone = 0x02;
		const int STATE_StoneOutro = 0x03;
		const int STATE_ChurchPuzzle = 0x04;
		const int STATE_ChurchOutro = 0x05;
		const int STATE_GrimIntro = 0x06;
		const int STATE_GrimFight = 0x07;
		const int STATE_GrimDefeated = 0x08;
		const int STATE_Complete = 0x09;

		/// <summary>
		/// Each flag is a separate bit, so several can be set together in one int.
		/// </summary>
		const int FLAG_STONE_PUZZLE_SOLVED = 0x01;
		const int FLAG_SEEN_STONE_OUTRO = 0x02;
		const int FLAG_CHURCH_PUZZLE_SOLVED =  0x04;
		/// <summary>
		/// The three slot flags are consecutive bits, one per RUNE_PUZZLE_SOLUTION_STEPS, and are
		/// kept distinct from the other flags so they can be combined in one mask.
		/// </summary>
		const int FLAG_RUNEPUZZLE_SLOT_0_UNLOCKED = 0x08;
		const int FLAG_RUNEPUZZLE_SLOT_1_UNLOCKED = 0x10;
		const int FLAG_RUNEPUZZLE_SLOT_2_UNLOCKED = 0x20;

		const int RUNESTONE_CUTSCENE_BG = 0x00;
		const int RUNESTONE_CUTSCENE_ARROW = 0x01;
		const int RUNESTONE_CUTSCENE_ARROWBLUR = 0x02;
		const int RUNESTONE_CUTSCENE_STONE = 0x03;
		/// <summary>
		/// One past the last cutscene part, so it can serve as the part count.
		/// </summary>
		const int RUNESTONE_CUTSCENE_COUNT = 0x04;

		const int RUNEPUZZLE_DOT_0 = 0x00;
		const int RUNEPUZZLE_DOT_1 = 0x01;
		const int RUNEPUZZLE_DOT_2 = 0x02;
		const int RUNEPUZZLE_DOT_3 = 0x03;
		const int RUNEPUZZLE_DOT_4 = 0x04;
		const int RUNEPUZZLE_DOT_5 = 0x05;
		const int RUNEPUZZLE_LINE_0_1 = 0x06;
		const int RUNEPUZZLE_LINE_0_2 = 0x07;
		const int RUNEPUZZLE_LINE_0_3 = 0x08;
		const int RUNEPUZZLE_LINE_0_5 = 0x09;
		const int RUNEPUZZLE_LINE_1_2 = 0x0a;
		const int RUNEPUZZLE_LINE_1_3 = 0x0b;
		const int RUNEPUZZLE_LINE_1_4 = 0x0c;
		const int RUNEPUZZLE_LINE_2_3 = 0x0d;
		const int RUNEPUZZLE_LINE_2_4 = 0x0e;
		const int RUNEPUZZLE_LINE_2_5 = 0x0f;
		const int RUNEPUZZLE_LINE_3_4 = 0x10;
		const int RUNEPUZZLE_LINE_3_5 = 0x11;
		const int RUNEPUZZLE_LINE_4_5 = 0x12;
		/// <summary>
		/// Six dots (0x00–0x05) and thirteen lines (0x06–0x12) give 19 parts, so this count must
		/// stay one past the last line index when lines are added or removed.
		/// </summary>
		const int RUNEPUZZLE_PARTCOUNT = 0x13;

		const int GRAVESTONE_RAA = 0x00;
		const int GRAVESTONE_HORSE = 0x01; // Svartalf horse
		const int GRAVESTONE_MYLING = 0x02;
		const int GRAVESTONE_RAVN = 0x03;
		/// <summary>
		/// One past the last gravestone, so it can serve as the stone count.
		/// </summary>
		const int GRAVESTONE_COUNT = 0x04;

		/// <summary>
		/// Darken and restore triggers alternate per gravestone, in the same order as the
		/// GRAVESTONE_ indices.
		/// </summary>
		const int ANIMTRIGGER_STONEOUTRO_RAA_DARKEN = 0x00;
		const int ANIMTRIGGER_STONEOUTRO_RAA_RESTORE = 0x01;
		const int ANIMTRIGGER_STONEOUTRO_HORSE_DARKEN = 0x02;
		const int ANIMTRIGGER_STONEOUTRO_HORSE_RESTORE = 0x03;
		const int ANIMTRIGGER_STONEOUTRO_MYLING_DARKEN = 0x04;
		const int ANIMTRIGGER_STONEOUTRO_MYLING_RESTORE = 0x05;
		const int ANIMTRIGGER_STONEOUTRO_RAVN_DARKEN = 0x06;
		const int ANIMTRIGGER_STONEOUTRO_RAVN_RESTORE = 0x07;
		const int ANIMTRIGGER_STONEOUTRO_SCENE_01 = 0x08;
		const int ANIMTRIGGER_STONEOUTRO_SCENE_02 = 0x09;
		const int ANIMTRIGGER_STONEOUTRO_SCENE_03 = 0x0A;
		const int ANIMTRIGGER_STONEOUTRO_SCENE_04 = 0x0B;
		const int ANIMTRIGGER_STONEOUTRO_SCENE_05 = 0x0C;
		const int ANIMTRIGGER_STONEOUTRO_SCENE_06 = 0x0D;
		const int ANIMTRIGGER_STONEOUTRO_SHAKE_INCREASE = 0x0E;
		const int ANIMTRIGGER_STONEOUTRO_SHAKE_DECREASE = 0x0F;
		const int ANIMTRIGGER_STONEOUTRO_EFFECT = 0x10;
		const int ANIMTRIGGER_STONEOUTRO_RAA_AUDIO = 0x11;
		const int ANIMTRIGGER_STONEOUTRO_HORSE_AUDIO = 0x12;
		const int ANIMTRIGGER_STONEOUTRO_MYLING_AUDIO = 0x13;
		const int ANIMTRIGGER_STONEOUTRO_RAVN_AUDIO = 0x14;
		const int ANIMTRIGGER_STONEOUTRO_ALLSTONES_AUDIO = 0x15;
		const int ANIMTRIGGER_STONEOUTRO_EFFECT_AUDIO = 0x16;
		const int ANIMTRIGGER_STONEOUTRO_SHAKE_AUDIO = 0x17;
		const int ANIMTRIGGER_STONEOUTRO_DUST_01 = 0x18;
		const int ANIMTRIGGER_STONEOUTRO_DUST_02 = 0x19;
		const int ANIMTRIGGER_STONEOUTRO_DUST_03 = 0x1A;
		/// <summary>
		/// Must remain one past the last trigger (0x1A), so new triggers go before it and it is
		/// raised to match.
		/// </summary>
		const int ANIMTRIGGER_COUNT = 0x1B;


		float m_fSnapTotalTime;
		float m_fSnapTargetScaleY;
		float m_fSnapInitialScaleY;
		float m_fGameWorldShakeTimer;
		float m_fMoveStoneCurrentVolume;
		float m_fGrimMusicVolume;
		bool m_bGrimMusicFadeInProgress;
		SGSeamlessAudio m_hSeamlessGrimMusic;
		/// <summary>
		/// One timer per dust trigger.
		/// </summary>
		float[] m_hTimeSinceStoneOutroDust;

		// Game objects
		SGGrim m_hGrim;
		SGGameUtils.SGGameObject m_hGrimStone;
		SGGameUtils.SGGameObject[] m_hGraveStoneArray;
		SGGameUtils.SGGameObject m_hGraveyardLeftWall;
		SGGameUtils.SGGameObject m_hGraveyardRightWall;
		SGGameUtils.SGGameObject[] m_hStoneOutroEffectArray;
		SGGameUtils.SGTransitionAnimation2D m_hStoneOutroTriggerAnim;

		// Runestone Cutscene
		float m_fTimeSinceRuneStoneDust;
		float m_fRuneStoneCutsceneTimer;
		float m_fRuneStoneTransitionValue;
		bool m_bRuneStoneCutsceneInProgress;
		bool m_bRuneStoneTransitionInProgress;


		SGGameUtils.SGGameObject m_hRuneStone;
		SGGameUtils.SGGameObject[] m_hRuneStoneCutscenePartArray;

		/// RunePuzzle
		int m_nRunePuzzleCorrectCount;
		/// <summary>
		/// One alpha per rune puzzle part, indexed by the RUNEPUZZLE_ values.
		/// </summary>
		float[] m_hRunePuzzlePartAlpha;
		float[] m_hRunePuzzleSlotAlpha;
		float m_fRunePuzzleFlickerValue;
		float m_fRunePuzzleFlickerTimer;
		float m_fTimeSinceRunePuzzleReset;
		bool m_bRunePuzzleDirtyFlag;
		bool[] m_hRunePuzzleSlotUnlocked;
		bool m_bRunePuzzleResetRequested;
		bool m_bRunePuzzleTouchReleaseRequired;


		SGGameUtils.SGGameObject[] m_hRunePuzzlePartArray;
		SGGameUtils.SGGameObject[] m_hRunePuzzleSlotArray;
		SGGameUtils.SGGameObject[] m_hRunePuzzleBlobArray;

		/// ChurchPuzzle
		float m_fChurchPuzzleTotalRotation;


		SGGameUtils.SGGameObject m_hChurch;
		SGGameUtils.SGGameObject m_hChurchLeftDoor;
		SGGameUtils.SGGameObject m_hChurchRightDoor;

		/// <summary>
		/// Indexed by the ANIMTRIGGER_ values, up to ANIMTRIGGER_COUNT.
		/// </summary>
		int[] m_hAnimationTriggerIndexTable;

	}

}
