/*
 * Keeps every localized string in one flat static array and turns text tags into indexes into it.
 * Init reads a resource text file line by line into TEXT, which is laid out as one block of
 * TEXTTAG_COUNT entries per language. GetUID folds a tag into the range of one block. UID2ID
 * shifts that value into the block of the language held in l_nCurrentLanguage, which SetLanguage
 * writes. The SGT_ properties pass fixed tags through UID2ID, so each read gives the index for
 * whatever language is current at that moment.
 */
using UnityEngine; 

public partial class SGLocalization 
    : MonoBehaviour
{
	/// <summary>
	/// Fills TEXT from the text table localization/text in Resources: one entry a line, in tag
	/// order from 0, laid out in blocks of TEXTTAG_COUNT entries a language as UID2ID reads them.
	/// Called once at boot, before any text is read.
	/// </summary>
	public static void Init()
	{
		// Sized for every tag in every language; slots the file does not reach stay null. Calling
		// Init again drops the earlier array and builds a new one.
		TEXT = new string[TEXTTAG_COUNT * LANGUAGEID_COUNT];
		
		// Resources.Load returns null when no TextAsset is found at that path, and the cast passes
		// the null through.
		TextAsset hTextAsset = (TextAsset)Resources.Load("localization/text", typeof(TextAsset));
		// With no asset, TEXT stays allocated but every entry in it is null.
		if (hTextAsset != null)
		{
			// Splitting on '\n' alone leaves a trailing '\r' on each line of a file saved with
			// CRLF endings, which the loop strips. A final newline in the file yields an empty
			// last element.
			string[] hLineArray = hTextAsset.text.Split('\n');
			// Stops at the shorter of the file and the array: lines past TEXTTAG_COUNT *
			// LANGUAGEID_COUNT are ignored, and a short file leaves the tail null. For example,
			// with 2 languages of 100 tags, the file line at index 149 lands at tag 49 of the
			// second language.
			for (int i = 0; i < hLineArray.Length && i < TEXT.Length; i++)
			{
				// The two-character sequence backslash-n in the file becomes a real line break, so
				// one file line can hold multi-line text. Only a '\r' at the end of the line is
				// removed; one in the middle is kept.
				TEXT[i] = hLineArray[i].TrimEnd('\r').Replace("\\n", "\n");
			}
		}
		// Frees the loaded asset; TEXT holds the strings produced by Split rather than the asset,
		// so the entries stay readable afterwards.
		Resources.UnloadAsset(hTextAsset);
	}
	
	/// <summary>
	/// Changes which language block UID2ID offsets into. This affects every SGT_ property read
	/// afterwards, but not indexes that callers already stored.
	/// </summary>
	public static void SetLanguage( int nLanguageID )
	{
		// An ID that fails this range check is dropped without error, and the language set earlier
		// stays in effect.
		if ( ( nLanguageID < 0 ) || ( nLanguageID >= 1 ) )
			return;
		
		l_nCurrentLanguage = nLanguageID;
	}
	
	/// <summary>
	/// Creates a string Unique ID (int) from text in script 
	/// This UID is not directly linked to a string, but via the current language setting to one of the strings stored in arrays
	/// </summary>
	/// <param name='nTextTag'>
	/// Text tag.
	/// </param>
	public static int GetUID(int nTextTag)
	{
    // C# % keeps the sign of the left operand, so a negative tag gives a negative remainder that
    // the clamp raises to 0, while a large positive tag wraps into the block. With TEXTTAG_COUNT
    // of 100, tag 250 gives 50 and tag -7 gives 0.
    return Mathf.Clamp(nTextTag % TEXTTAG_COUNT, 0, TEXTTAG_COUNT-1);
	}
	
	/// <summary>
	/// Turns a block-relative UID into an index into TEXT by skipping one full block for each
	/// language before the current one. With TEXTTAG_COUNT of 100, UID 42 stays 42 in language 0
	/// and becomes 142 in language 1. No bounds check is made here.
	/// </summary>
	public static int UID2ID(int nUID)
	{
    return (nUID + l_nCurrentLanguage * TEXTTAG_COUNT);
	}

  /// <summary>
  /// Each property recomputes through UID2ID on every get, so a read after a language change yields
  /// the new language's index. An int cached by a caller keeps the old one.
  /// </summary>
  public static int SGT_HINTSCENARIO_06_HINT_03 { get { return UID2ID(_HINTSCENARIO_06_HINT_03); } }
  public static int SGT_HINTSCENARIO_07_HINT_01 { get { return UID2ID(_HINTSCENARIO_07_HINT_01); } }
  public static int SGT_HINTSCENARIO_07_HINT_02 { get { return UID2ID(_HINTSCENARIO_07_HINT_02); } }
  public static int SGT_HINTSCENARIO_07_HINT_03 { get { return UID2ID(_HINTSCENARIO_07_HINT_03); } }
  public static int SGT_HINTSCENARIO_07_HINT_04 { get { return UID2ID(_HINTSCENARIO_07_HINT_04); } }
  public static int SGT_HINTSCENARIO_07_HINT_05 { get { return UID2ID(_HINTSCENARIO_07_HINT_05); } }
  public static int SGT_HINTSCENARIO_07_HINT_06 { get { return UID2ID(_HINTSCENARIO_07_HINT_06); } }
  public static int SGT_HINTSCENARIO_07_HINT_07 { get { return UID2ID(_HINTSCENARIO_07_HINT_07); } }
  public static int SGT_HINTSCENARIO_08_HINT_01 { get { return UID2ID(_HINTSCENARIO_08_HINT_01); } }
  public static int SGT_HINTSCENARIO_08_HINT_02 { get { return UID2ID(_HINTSCENARIO_08_HINT_02); } }
  public static int SGT_HINTSCENARIO_08_HINT_03 { get { return UID2ID(_HINTSCENARIO_08_HINT_03); } }
  public static int SGT_HINTSCENARIO_08_HINT_04 { get { return UID2ID(_HINTSCENARIO_08_HINT_04); } }
  public static int SGT_HINTSCENARIO_09_HINT_01 { get { return UID2ID(_HINTSCENARIO_09_HINT_01); } }
  public static int SGT_HINTSCENARIO_09_HINT_02 { get { return UID2ID(_HINTSCENARIO_09_HINT_02); } }
  public static int SGT_HINTSCENARIO_09_HINT_03 { get { return UID2ID(_HINTSCENARIO_09_HINT_03); } }
  public static int SGT_HINTSCENARIO_09_HINT_04 { get { return UID2ID(_HINTSCENARIO_09_HINT_04); } }
  public static int SGT_HINTSCENARIO_09_HINT_05 { get { return UID2ID(_HINTSCENARIO_09_HINT_05); } }
  public static int SGT_HINTSCENARIO_09_HINT_06 { get { return UID2ID(_HINTSCENARIO_09_HINT_06); } }
  public static int SGT_HINTSCENARIO_09_HINT_07 { get { return UID2ID(_HINTSCENARIO_09_HINT_07); } }
  public static int SGT_HINTSCENARIO_09_HINT_08 { get { return UID2ID(_HINTSCENARIO_09_HINT_08); } }
  public static int SGT_HINTSCENARIO_09_HINT_09 { get { return UID2ID(_HINTSCENARIO_09_HINT_09); } }
  public static int SGT_HINTSCENARIO_10_HINT_01 { get { return UID2ID(_HINTSCENARIO_10_HINT_01); } }
  public static int SGT_HINTSCENARIO_11_HINT_01 { get { return UID2ID(_HINTSCENARIO_11_HINT_01); } }
  public static int SGT_HINTSCENARIO_11_HINT_02 { get { return UID2ID(_HINTSCENARIO_11_HINT_02); } }
  public static int SGT_HINTSCENARIO_12_HINT_01 { get { return UID2ID(_HINTSCENARIO_12_HINT_01); } }
  public static int SGT_HINTSCENARIO_12_HINT_02 { get { return UID2ID(_HINTSCENARIO_12_HINT_02); } }
  public static int SGT_HINTSCENARIO_13_HINT_01 { get { return UID2ID(_HINTSCENARIO_13_HINT_01); } }
  public static int SGT_HINTSCENARIO_14_HINT_01 { get { return UID2ID(_HINTSCENARIO_14_HINT_01); } }
  public static int SGT_HINTSCENARIO_15_HINT_01 { get { return UID2ID(_HINTSCENARIO_15_HINT_01); } }
  public static int SGT_HINTSCENARIO_15_HINT_02 { get { return UID2ID(_HINTSCENARIO_15_HINT_02); } }
  public static int SGT_HINTSCENARIO_15_HINT_03 { get { return UID2ID(_HINTSCENARIO_15_HINT_03); } }
  public static int SGT_HINTSCENARIO_16_HINT_01 { get { return UID2ID(_HINTSCENARIO_16_HINT_01); } }
  public static int SGT_HINTSCENARIO_16_HINT_02 { get { return UID2ID(_HINTSCENARIO_16_HINT_02); } }
  public static int SGT_HINTSCENARIO_16_HINT_03 { get { return UID2ID(_HINTSCENARIO_16_HINT_03); } }
  public static int SGT_HINTSCENARIO_17_HINT_01 { get { return UID2ID(_HINTSCENARIO_17_HINT_01); } }
  public static int SGT_HINTSCENARIO_17_HINT_02 { get { return UID2ID(_HINTSCENARIO_17_HINT_02); } }
  public static int SGT_HINTSCENARIO_17_HINT_03 { get { return UID2ID(_HINTSCENARIO_17_HINT_03); } }
  public static int SGT_HINTSCENARIO_18_HINT_01 { get { return UID2ID(_HINTSCENARIO_18_HINT_01); } }
  public static int SGT_HINTSCENARIO_18_HINT_02 { get { return UID2ID(_HINTSCENARIO_18_HINT_02); } }
  public static int SGT_HINTSCENARIO_19_HINT_01 { get { return UID2ID(_HINTSCENARIO_19_HINT_01); } }
  public static int SGT_HINTSCENARIO_19_HINT_02 { get { return UID2ID(_HINTSCENARIO_19_HINT_02); } }
  public static int SGT_HINTSCENARIO_20_HINT_01 { get { return UID2ID(_HINTSCENARIO_20_HINT_01); } }
  public static int SGT_HINTSCENARIO_20_HINT_02 { get { return UID2ID(_HINTSCENARIO_20_HINT_02); } }
  public static int SGT_HINTSCENARIO_21_HINT_01 { get { return UID2ID(_HINTSCENARIO_21_HINT_01); } }
  public static int SGT_HINTSCENARIO_21_HINT_02 { get { return UID2ID(_HINTSCENARIO_21_HINT_02); } }
  public static int SGT_HINTSCENARIO_22_HINT_01 { get { return UID2ID(_HINTSCENARIO_22_HINT_01); } }
  public static int SGT_HINTSCENARIO_22_HINT_02 { get { return UID2ID(_HINTSCENARIO_22_HINT_02); } }
  public static int SGT_HINTSCENARIO_23_HINT_01 { get { return UID2ID(_HINTSCENARIO_23_HINT_01); } }
  /// <summary>
  /// The value these return already includes the language offset, so it goes to TEXT directly.
  /// Passing it through UID2ID again would add the offset a second time.
  /// </summary>
  public static int SGT_HINT_REVEAL_01 { get { return UID2ID(_HINT_REVEAL_01); } }
  public static int SGT_HINT_REVEAL_02 { get { return UID2ID(_HINT_REVEAL_02); } }
  public static int SGT_HINT_REVEAL_03 { get { return UID2ID(_HINT_REVEAL_03); } }
  public static int SGT_HINT_REVEAL_04 { get { return UID2ID(_HINT_REVEAL_04); } }
  public static int SGT_HINT_REVEAL_05 { get { return UID2ID(_HINT_REVEAL_05); } }
  public static int SGT_HINT_REVEAL_06 { get { return UID2ID(_HINT_REVEAL_06); } }
  public static int SGT_HINT_REVEAL_07 { get { return UID2ID(_HINT_REVEAL_07); } }
  public static int SGT_HINT_REVEAL_08 { get { return UID2ID(_HINT_REVEAL_08); } }
  public static int SGT_HINT_REVEAL_09 { get { return UID2ID(_HINT_REVEAL_09); } }
  public static int SGT_HINT_REVEAL_10 { get { return UID2ID(_HINT_REVEAL_10); } }
  /// <summary>
  /// Like every getter here, these hold no state of their own; the result changes only with
  /// l_nCurrentLanguage.
  /// </summary>
  public static int SGT_MAINMENU_MAP { get { return UID2ID(_MAINMENU_MAP); } }
  public static int SGT_MAINMENU_ENCYCLOPEDIA { get { return UID2ID(_MAINMENU_ENCYCLOPEDIA); } }
  public static int SGT_MAINMENU_JOURNAL { get { return UID2ID(_MAINMENU_JOURNAL); } }
  public static int SGT_MAINMENU_HINTS { get { return UID2ID(_MAINMENU_HINTS); } }
  public static int SGT_MAINMENU_SETTINGS { get { return UID2ID(_MAINMENU_SETTINGS); } }
  public static int SGT_MAINMENU_QUITGAME { get { return UID2ID(_MAINMENU_QUITGAME); } }
  public static int SGT_MAINMENU_SHOW { get { return UID2ID(_MAINMENU_SHOW); } }
  public static int SGT_MAINMENU_HIDE { get { return UID2ID(_MAINMENU_HIDE); } }
  public static int SGT_JOURNAL_LOGINSTATUS_01 { get { return UID2ID(_JOURNAL_LOGINSTATUS_01); } }
  public static int SGT_JOURNAL_LOGINSTATUS_02 { get { return UID2ID(_JOURNAL_LOGINSTATUS_02); } }
  public static int SGT_JOURNAL_LOGINSTATUS_03 { get { return UID2ID(_JOURNAL_LOGINSTATUS_03); } }
  public static int SGT_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_01 { get { return UID2ID(_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_01); } }
  public static int SGT_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_02 { get { return UID2ID(_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_02); } }
  public static int SGT_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_03 { get { return UID2ID(_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_03); } }
  public static int SGT_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_04 { get { return UID2ID(_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_04); } }
  public static int SGT_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_05 { get { return UID2ID(_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_05); } }
  public static int SGT_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_06 { get { return UID2ID(_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_06); } }
  public static int SGT_INGAME_TUTORIAL_01 { get { return UID2ID(_INGAME_TUTORIAL_01); } }
  public static int SGT_INGAME_TUTORIAL_02 { get { return UID2ID(_INGAME_TUTORIAL_02); } }
  public static int SGT_INGAME_TUTORIAL_03 { get { return UID2ID(_INGAME_TUTORIAL_03); } }
  public static int SGT_INGAME_TUTORIAL_04 { get { return UID2ID(_INGAME_TUTORIAL_04); } }
  public static int SGT_INGAME_TUTORIAL_05 { get { return UID2ID(_INGAME_TUTORIAL_05); } }
  public static int SGT_INGAME_TUTORIAL_06 { get { return UID2ID(_INGAME_TUTORIAL_06); } }
  public static int SGT_SETTINGS_RESOLUTION { get { return UID2ID(_SETTINGS_RESOLUTION); } }
  public static int SGT_SETTINGS_DISPLAYMODE { get { return UID2ID(_SETTINGS_DISPLAYMODE); } }
  public static int SGT_SETTINGS_QUALITYSETTINGS { get { return UID2ID(_SETTINGS_QUALITYSETTINGS); } }
  public static int SGT_SETTINGS_WALKINGSPEED { get { return UID2ID(_SETTINGS_WALKINGSPEED); } }
  public static int SGT_SETTINGS_WINDOWED { get { return UID2ID(_SETTINGS_WINDOWED); } }
  public static int SGT_SETTINGS_FULLSCREEN { get { return UID2ID(_SETTINGS_FULLSCREEN); } }
  /// <summary>
  /// Because Init reads the table in tag order, each result points at the file line whose index is
  /// the tag plus the language times TEXTTAG_COUNT. If the file was shorter than that, the entry at
  /// that index is null.
  /// </summary>
  public static int SGT_SETTINGS_QUALITYSETTINGS_OPTION_01 { get { return UID2ID(_SETTINGS_QUALITYSETTINGS_OPTION_01); } }
  public static int SGT_SETTINGS_QUALITYSETTINGS_OPTION_02 { get { return UID2ID(_SETTINGS_QUALITYSETTINGS_OPTION_02); } }
  public static int SGT_SETTINGS_QUALITYSETTINGS_OPTION_03 { get { return UID2ID(_SETTINGS_QUALITYSETTINGS_OPTION_03); } }
  public static int SGT_SETTINGS_WALKINGSPEED_OPTION_01 { get { return UID2ID(_SETTINGS_WALKINGSPEED_OPTION_01); } }
  public static int SGT_SETTINGS_WALKINGSPEED_OPTION_02 { get { return UID2ID(_SETTINGS_WALKINGSPEED_OPTION_02); } }
  public static int SGT_SETTINGS_WALKINGSPEED_OPTION_03 { get { return UID2ID(_SETTINGS_WALKINGSPEED_OPTION_03); } }
  public static int SGT_SETTINGS_APPLY_CHANGES { get { return UID2ID(_SETTINGS_APPLY_CHANGES); } }
}
