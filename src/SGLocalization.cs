/*
 * Holds the table of keys for the game's localized strings, inside a Unity MonoBehaviour declared
 * partial. Each private constant is a fixed key from 0 to 355, and each public static SGT_
 * property passes its matching key through UID2ID and returns that result, so callers use the
 * properties instead of the raw keys. The string array TEXT and the current language index are
 * static, so every instance and every caller shares them. TEXT starts null and holds nothing until
 * some code assigns it. One language is defined, English at index 0.
 */
using UnityEngine;

public partial class SGLocalization : MonoBehaviour {
	
	/// <summary>
	/// Language index for English. It equals the starting value of l_nCurrentLanguage, so English
	/// is the language in effect before anything changes that field.
	/// </summary>
	public const int LANGUAGEID_ENG = 0;
	/// <summary>
	/// Number of defined languages. With a count of 1 the only valid language index is 0, so any
	/// loop or range check bounded by this constant covers English alone.
	/// </summary>
	public const int LANGUAGEID_COUNT = 1;
	
	/// <summary>
	/// The private keys start here. Their values run from 0 to 355 with no gaps and no repeats, and
	/// each value is one more than the one before. A new key therefore has to take 356 or above, or
	/// it will collide with an existing entry. Renumbering a key changes what its SGT_ property
	/// passes to UID2ID.
	/// </summary>
	private const int _LANGUAGE_SETTING = 0;
	/// <summary>
	/// Twenty conversation keys take 1 to 20 in order, so conversation n has key n. For example,
	/// _STINA_CONVERSATION_07 is 7.
	/// </summary>
	private const int _STINA_CONVERSATION_01 = 1;
	private const int _STINA_CONVERSATION_02 = 2;
	private const int _STINA_CONVERSATION_03 = 3;
	private const int _STINA_CONVERSATION_04 = 4;
	private const int _STINA_CONVERSATION_05 = 5;
	private const int _STINA_CONVERSATION_06 = 6;
	private const int _STINA_CONVERSATION_07 = 7;
	private const int _STINA_CONVERSATION_08 = 8;
	private const int _STINA_CONVERSATION_09 = 9;
	private const int _STINA_CONVERSATION_10 = 10;
	private const int _STINA_CONVERSATION_11 = 11;
	private const int _STINA_CONVERSATION_12 = 12;
	private const int _STINA_CONVERSATION_13 = 13;
	private const int _STINA_CONVERSATION_14 = 14;
	private const int _STINA_CONVERSATION_15 = 15;
	private const int _STINA_CONVERSATION_16 = 16;
	private const int _STINA_CONVERSATION_17 = 17;
	private const int _STINA_CONVERSATION_18 = 18;
	private const int _STINA_CONVERSATION_19 = 19;
	private const int _STINA_CONVERSATION_20 = 20;
	/// <summary>
	/// A single prologue key sits between the conversation block and the portal warp block, so
	/// neither block can grow without shifting this value.
	/// </summary>
	private const int _PROLOGUE = 21;
	/// <summary>
	/// Nine portal warp keys take 22 to 30. Warp n has key 21 + n, so _PORTALWARP_09 is 30.
	/// </summary>
	private const int _PORTALWARP_01 = 22;
	private const int _PORTALWARP_02 = 23;
	private const int _PORTALWARP_03 = 24;
	private const int _PORTALWARP_04 = 25;
	private const int _PORTALWARP_05 = 26;
	private const int _PORTALWARP_06 = 27;
	private const int _PORTALWARP_07 = 28;
	private const int _PORTALWARP_08 = 29;
	private const int _PORTALWARP_09 = 30;
	/// <summary>
	/// Seventeen credits keys take 31 to 47. Credits entry n has key 30 + n, so _CREDITS_17 is 47.
	/// </summary>
	private const int _CREDITS_01 = 31;
	private const int _CREDITS_02 = 32;
	private const int _CREDITS_03 = 33;
	private const int _CREDITS_04 = 34;
	private const int _CREDITS_05 = 35;
	private const int _CREDITS_06 = 36;
	private const int _CREDITS_07 = 37;
	private const int _CREDITS_08 = 38;
	private const int _CREDITS_09 = 39;
	private const int _CREDITS_10 = 40;
	private const int _CREDITS_11 = 41;
	private const int _CREDITS_12 = 42;
	private const int _CREDITS_13 = 43;
	private const int _CREDITS_14 = 44;
	private const int _CREDITS_15 = 45;
	private const int _CREDITS_16 = 46;
	private const int _CREDITS_17 = 47;
	/// <summary>
	/// A single restart key at 48 separates the credits block from the future message block.
	/// </summary>
	private const int _RESTART = 48;
	/// <summary>
	/// Eleven future message keys take 49 to 59. Message n has key 48 + n, so _FUTUREMESSAGE_11 is
	/// 59.
	/// </summary>
	private const int _FUTUREMESSAGE_01 = 49;
	private const int _FUTUREMESSAGE_02 = 50;
	private const int _FUTUREMESSAGE_03 = 51;
	private const int _FUTUREMESSAGE_04 = 52;
	private const int _FUTUREMESSAGE_05 = 53;
	private const int _FUTUREMESSAGE_06 = 54;
	private const int _FUTUREMESSAGE_07 = 55;
	private const int _FUTUREMESSAGE_08 = 56;
	private const int _FUTUREMESSAGE_09 = 57;
	private const int _FUTUREMESSAGE_10 = 58;
	private const int _FUTUREMESSAGE_11 = 59;
	/// <summary>
	/// The encyclopedia name, description and text blocks each hold six keys, laid end to end with
	/// a stride of 6. Fact 3 therefore has name 62, description 68 and text 74, so the description
	/// is the name plus 6 and the text is the name plus 12.
	/// </summary>
	private const int _ENCYCLOPEDIA_FACTNAME_01 = 60;
	private const int _ENCYCLOPEDIA_FACTNAME_02 = 61;
	private const int _ENCYCLOPEDIA_FACTNAME_03 = 62;
	private const int _ENCYCLOPEDIA_FACTNAME_04 = 63;
	private const int _ENCYCLOPEDIA_FACTNAME_05 = 64;
	private const int _ENCYCLOPEDIA_FACTNAME_06 = 65;
	private const int _ENCYCLOPEDIA_FACTDESC_01 = 66;
	private const int _ENCYCLOPEDIA_FACTDESC_02 = 67;
	private const int _ENCYCLOPEDIA_FACTDESC_03 = 68;
	private const int _ENCYCLOPEDIA_FACTDESC_04 = 69;
	private const int _ENCYCLOPEDIA_FACTDESC_05 = 70;
	private const int _ENCYCLOPEDIA_FACTDESC_06 = 71;
	private const int _ENCYCLOPEDIA_FACTTEXT_01 = 72;
	private const int _ENCYCLOPEDIA_FACTTEXT_02 = 73;
	private const int _ENCYCLOPEDIA_FACTTEXT_03 = 74;
	private const int _ENCYCLOPEDIA_FACTTEXT_04 = 75;
	private const int _ENCYCLOPEDIA_FACTTEXT_05 = 76;
	private const int _ENCYCLOPEDIA_FACTTEXT_06 = 77;
	/// <summary>
	/// Four encyclopedia "about" keys take 78 to 81, directly after the last fact text key at 77.
	/// </summary>
	private const int _ENCYCLOPEDIA_ABOUT_01 = 78;
	private const int _ENCYCLOPEDIA_ABOUT_02 = 79;
	private const int _ENCYCLOPEDIA_ABOUT_03 = 80;
	private const int _ENCYCLOPEDIA_ABOUT_04 = 81;
	/// <summary>
	/// Three quit-game keys take 82 to 84.
	/// </summary>
	private const int _QUITGAME_01 = 82;
	private const int _QUITGAME_02 = 83;
	private const int _QUITGAME_03 = 84;
	/// <summary>
	/// The journal login keys take 85 to 87: user, then password, then sign-in.
	/// </summary>
	private const int _JOURNAL_LOGIN_USER = 85;
	private const int _JOURNAL_LOGIN_PSWD = 86;
	private const int _JOURNAL_LOGIN_SIGNIN = 87;
	/// <summary>
	/// Five journal selection keys take 88 to 92.
	/// </summary>
	private const int _JOURNAL_SELECT_TEXT_01 = 88;
	private const int _JOURNAL_SELECT_TEXT_02 = 89;
	private const int _JOURNAL_SELECT_TEXT_03 = 90;
	private const int _JOURNAL_SELECT_TEXT_04 = 91;
	private const int _JOURNAL_SELECT_TEXT_05 = 92;
	/// <summary>
	/// Ninety-five journal note keys take 93 to 187. Entry n has key 92 + n, so
	/// _JOURNAL_NOTES_ENTRY_50 is 142 and _JOURNAL_NOTES_ENTRY_95 is 187.
	/// </summary>
	private const int _JOURNAL_NOTES_ENTRY_01 = 93;
	private const int _JOURNAL_NOTES_ENTRY_02 = 94;
	private const int _JOURNAL_NOTES_ENTRY_03 = 95;
	private const int _JOURNAL_NOTES_ENTRY_04 = 96;
	private const int _JOURNAL_NOTES_ENTRY_05 = 97;
	private const int _JOURNAL_NOTES_ENTRY_06 = 98;
	private const int _JOURNAL_NOTES_ENTRY_07 = 99;
	private const int _JOURNAL_NOTES_ENTRY_08 = 100;
	private const int _JOURNAL_NOTES_ENTRY_09 = 101;
	private const int _JOURNAL_NOTES_ENTRY_10 = 102;
	private const int _JOURNAL_NOTES_ENTRY_11 = 103;
	private const int _JOURNAL_NOTES_ENTRY_12 = 104;
	private const int _JOURNAL_NOTES_ENTRY_13 = 105;
	private const int _JOURNAL_NOTES_ENTRY_14 = 106;
	private const int _JOURNAL_NOTES_ENTRY_15 = 107;
	private const int _JOURNAL_NOTES_ENTRY_16 = 108;
	private const int _JOURNAL_NOTES_ENTRY_17 = 109;
	private const int _JOURNAL_NOTES_ENTRY_18 = 110;
	private const int _JOURNAL_NOTES_ENTRY_19 = 111;
	private const int _JOURNAL_NOTES_ENTRY_20 = 112;
	private const int _JOURNAL_NOTES_ENTRY_21 = 113;
	private const int _JOURNAL_NOTES_ENTRY_22 = 114;
	private const int _JOURNAL_NOTES_ENTRY_23 = 115;
	private const int _JOURNAL_NOTES_ENTRY_24 = 116;
	private const int _JOURNAL_NOTES_ENTRY_25 = 117;
	private const int _JOURNAL_NOTES_ENTRY_26 = 118;
	private const int _JOURNAL_NOTES_ENTRY_27 = 119;
	private const int _JOURNAL_NOTES_ENTRY_28 = 120;
	private const int _JOURNAL_NOTES_ENTRY_29 = 121;
	private const int _JOURNAL_NOTES_ENTRY_30 = 122;
	private const int _JOURNAL_NOTES_ENTRY_31 = 123;
	private const int _JOURNAL_NOTES_ENTRY_32 = 124;
	private const int _JOURNAL_NOTES_ENTRY_33 = 125;
	private const int _JOURNAL_NOTES_ENTRY_34 = 126;
	private const int _JOURNAL_NOTES_ENTRY_35 = 127;
	private const int _JOURNAL_NOTES_ENTRY_36 = 128;
	private const int _JOURNAL_NOTES_ENTRY_37 = 129;
	private const int _JOURNAL_NOTES_ENTRY_38 = 130;
	private const int _JOURNAL_NOTES_ENTRY_39 = 131;
	private const int _JOURNAL_NOTES_ENTRY_40 = 132;
	private const int _JOURNAL_NOTES_ENTRY_41 = 133;
	private const int _JOURNAL_NOTES_ENTRY_42 = 134;
	private const int _JOURNAL_NOTES_ENTRY_43 = 135;
	private const int _JOURNAL_NOTES_ENTRY_44 = 136;
	private const int _JOURNAL_NOTES_ENTRY_45 = 137;
	private const int _JOURNAL_NOTES_ENTRY_46 = 138;
	private const int _JOURNAL_NOTES_ENTRY_47 = 139;
	private const int _JOURNAL_NOTES_ENTRY_48 = 140;
	private const int _JOURNAL_NOTES_ENTRY_49 = 141;
	private const int _JOURNAL_NOTES_ENTRY_50 = 142;
	private const int _JOURNAL_NOTES_ENTRY_51 = 143;
	private const int _JOURNAL_NOTES_ENTRY_52 = 144;
	private const int _JOURNAL_NOTES_ENTRY_53 = 145;
	private const int _JOURNAL_NOTES_ENTRY_54 = 146;
	private const int _JOURNAL_NOTES_ENTRY_55 = 147;
	private const int _JOURNAL_NOTES_ENTRY_56 = 148;
	private const int _JOURNAL_NOTES_ENTRY_57 = 149;
	private const int _JOURNAL_NOTES_ENTRY_58 = 150;
	private const int _JOURNAL_NOTES_ENTRY_59 = 151;
	private const int _JOURNAL_NOTES_ENTRY_60 = 152;
	private const int _JOURNAL_NOTES_ENTRY_61 = 153;
	private const int _JOURNAL_NOTES_ENTRY_62 = 154;
	private const int _JOURNAL_NOTES_ENTRY_63 = 155;
	private const int _JOURNAL_NOTES_ENTRY_64 = 156;
	private const int _JOURNAL_NOTES_ENTRY_65 = 157;
	private const int _JOURNAL_NOTES_ENTRY_66 = 158;
	private const int _JOURNAL_NOTES_ENTRY_67 = 159;
	private const int _JOURNAL_NOTES_ENTRY_68 = 160;
	private const int _JOURNAL_NOTES_ENTRY_69 = 161;
	private const int _JOURNAL_NOTES_ENTRY_70 = 162;
	private const int _JOURNAL_NOTES_ENTRY_71 = 163;
	private const int _JOURNAL_NOTES_ENTRY_72 = 164;
	private const int _JOURNAL_NOTES_ENTRY_73 = 165;
	private const int _JOURNAL_NOTES_ENTRY_74 = 166;
	private const int _JOURNAL_NOTES_ENTRY_75 = 167;
	private const int _JOURNAL_NOTES_ENTRY_76 = 168;
	private const int _JOURNAL_NOTES_ENTRY_77 = 169;
	private const int _JOURNAL_NOTES_ENTRY_78 = 170;
	private const int _JOURNAL_NOTES_ENTRY_79 = 171;
	private const int _JOURNAL_NOTES_ENTRY_80 = 172;
	private const int _JOURNAL_NOTES_ENTRY_81 = 173;
	private const int _JOURNAL_NOTES_ENTRY_82 = 174;
	private const int _JOURNAL_NOTES_ENTRY_83 = 175;
	private const int _JOURNAL_NOTES_ENTRY_84 = 176;
	private const int _JOURNAL_NOTES_ENTRY_85 = 177;
	private const int _JOURNAL_NOTES_ENTRY_86 = 178;
	private const int _JOURNAL_NOTES_ENTRY_87 = 179;
	private const int _JOURNAL_NOTES_ENTRY_88 = 180;
	private const int _JOURNAL_NOTES_ENTRY_89 = 181;
	private const int _JOURNAL_NOTES_ENTRY_90 = 182;
	private const int _JOURNAL_NOTES_ENTRY_91 = 183;
	private const int _JOURNAL_NOTES_ENTRY_92 = 184;
	private const int _JOURNAL_NOTES_ENTRY_93 = 185;
	private const int _JOURNAL_NOTES_ENTRY_94 = 186;
	private const int _JOURNAL_NOTES_ENTRY_95 = 187;
	/// <summary>
	/// Twenty map tooltip header keys take 188 to 207. The twenty matching description keys follow
	/// at 208 to 227, so the description for a header is always the header plus 20. For example,
	/// header 05 is 192 and description 05 is 212.
	/// </summary>
	private const int _MAP_TOOLTIP_HEADER_01 = 188;
	private const int _MAP_TOOLTIP_HEADER_02 = 189;
	private const int _MAP_TOOLTIP_HEADER_03 = 190;
	private const int _MAP_TOOLTIP_HEADER_04 = 191;
	private const int _MAP_TOOLTIP_HEADER_05 = 192;
	private const int _MAP_TOOLTIP_HEADER_06 = 193;
	private const int _MAP_TOOLTIP_HEADER_07 = 194;
	private const int _MAP_TOOLTIP_HEADER_08 = 195;
	private const int _MAP_TOOLTIP_HEADER_09 = 196;
	private const int _MAP_TOOLTIP_HEADER_10 = 197;
	private const int _MAP_TOOLTIP_HEADER_11 = 198;
	private const int _MAP_TOOLTIP_HEADER_12 = 199;
	private const int _MAP_TOOLTIP_HEADER_13 = 200;
	private const int _MAP_TOOLTIP_HEADER_14 = 201;
	private const int _MAP_TOOLTIP_HEADER_15 = 202;
	private const int _MAP_TOOLTIP_HEADER_16 = 203;
	private const int _MAP_TOOLTIP_HEADER_17 = 204;
	private const int _MAP_TOOLTIP_HEADER_18 = 205;
	private const int _MAP_TOOLTIP_HEADER_19 = 206;
	private const int _MAP_TOOLTIP_HEADER_20 = 207;
	/// <summary>
	/// Description n has key 207 + n, so _MAP_TOOLTIP_DESC_20 is 227, the last key of the map
	/// block.
	/// </summary>
	private const int _MAP_TOOLTIP_DESC_01 = 208;
	private const int _MAP_TOOLTIP_DESC_02 = 209;
	private const int _MAP_TOOLTIP_DESC_03 = 210;
	private const int _MAP_TOOLTIP_DESC_04 = 211;
	private const int _MAP_TOOLTIP_DESC_05 = 212;
	private const int _MAP_TOOLTIP_DESC_06 = 213;
	private const int _MAP_TOOLTIP_DESC_07 = 214;
	private const int _MAP_TOOLTIP_DESC_08 = 215;
	private const int _MAP_TOOLTIP_DESC_09 = 216;
	private const int _MAP_TOOLTIP_DESC_10 = 217;
	private const int _MAP_TOOLTIP_DESC_11 = 218;
	private const int _MAP_TOOLTIP_DESC_12 = 219;
	private const int _MAP_TOOLTIP_DESC_13 = 220;
	private const int _MAP_TOOLTIP_DESC_14 = 221;
	private const int _MAP_TOOLTIP_DESC_15 = 222;
	private const int _MAP_TOOLTIP_DESC_16 = 223;
	private const int _MAP_TOOLTIP_DESC_17 = 224;
	private const int _MAP_TOOLTIP_DESC_18 = 225;
	private const int _MAP_TOOLTIP_DESC_19 = 226;
	private const int _MAP_TOOLTIP_DESC_20 = 227;
	/// <summary>
	/// Twenty-three hint scenario keys take 228 to 250. Scenario n has key 227 + n, so
	/// _HINTSCENARIO_23 is 250.
	/// </summary>
	private const int _HINTSCENARIO_01 = 228;
	private const int _HINTSCENARIO_02 = 229;
	private const int _HINTSCENARIO_03 = 230;
	private const int _HINTSCENARIO_04 = 231;
	private const int _HINTSCENARIO_05 = 232;
	private const int _HINTSCENARIO_06 = 233;
	private const int _HINTSCENARIO_07 = 234;
	private const int _HINTSCENARIO_08 = 235;
	private const int _HINTSCENARIO_09 = 236;
	private const int _HINTSCENARIO_10 = 237;
	private const int _HINTSCENARIO_11 = 238;
	private const int _HINTSCENARIO_12 = 239;
	private const int _HINTSCENARIO_13 = 240;
	private const int _HINTSCENARIO_14 = 241;
	private const int _HINTSCENARIO_15 = 242;
	private const int _HINTSCENARIO_16 = 243;
	private const int _HINTSCENARIO_17 = 244;
	private const int _HINTSCENARIO_18 = 245;
	private const int _HINTSCENARIO_19 = 246;
	private const int _HINTSCENARIO_20 = 247;
	private const int _HINTSCENARIO_21 = 248;
	private const int _HINTSCENARIO_22 = 249;
	private const int _HINTSCENARIO_23 = 250;
	/// <summary>
	/// The per-scenario hints start at 251 and run through 309, 59 keys in all. Every scenario from
	/// 01 to 23 has at least one hint, but the counts differ: scenario 07 has seven and scenario 09
	/// has nine. Because of this, a hint key cannot be computed from its scenario number with a
	/// fixed stride. For example, scenario 07 hint 03 is 265, not a multiple of any common step.
	/// Adding a hint to an earlier scenario would shift every later hint key.
	/// </summary>
	private const int _HINTSCENARIO_01_HINT_01 = 251;
	private const int _HINTSCENARIO_01_HINT_02 = 252;
	private const int _HINTSCENARIO_02_HINT_01 = 253;
	private const int _HINTSCENARIO_03_HINT_01 = 254;
	private const int _HINTSCENARIO_04_HINT_01 = 255;
	private const int _HINTSCENARIO_04_HINT_02 = 256;
	private const int _HINTSCENARIO_05_HINT_01 = 257;
	private const int _HINTSCENARIO_05_HINT_02 = 258;
	private const int _HINTSCENARIO_05_HINT_03 = 259;
	private const int _HINTSCENARIO_06_HINT_01 = 260;
	private const int _HINTSCENARIO_06_HINT_02 = 261;
	private const int _HINTSCENARIO_06_HINT_03 = 262;
	private const int _HINTSCENARIO_07_HINT_01 = 263;
	private const int _HINTSCENARIO_07_HINT_02 = 264;
	private const int _HINTSCENARIO_07_HINT_03 = 265;
	private const int _HINTSCENARIO_07_HINT_04 = 266;
	private const int _HINTSCENARIO_07_HINT_05 = 267;
	private const int _HINTSCENARIO_07_HINT_06 = 268;
	private const int _HINTSCENARIO_07_HINT_07 = 269;
	private const int _HINTSCENARIO_08_HINT_01 = 270;
	private const int _HINTSCENARIO_08_HINT_02 = 271;
	private const int _HINTSCENARIO_08_HINT_03 = 272;
	private const int _HINTSCENARIO_08_HINT_04 = 273;
	private const int _HINTSCENARIO_09_HINT_01 = 274;
	private const int _HINTSCENARIO_09_HINT_02 = 275;
	private const int _HINTSCENARIO_09_HINT_03 = 276;
	private const int _HINTSCENARIO_09_HINT_04 = 277;
	private const int _HINTSCENARIO_09_HINT_05 = 278;
	private const int _HINTSCENARIO_09_HINT_06 = 279;
	private const int _HINTSCENARIO_09_HINT_07 = 280;
	private const int _HINTSCENARIO_09_HINT_08 = 281;
	private const int _HINTSCENARIO_09_HINT_09 = 282;
	private const int _HINTSCENARIO_10_HINT_01 = 283;
	private const int _HINTSCENARIO_11_HINT_01 = 284;
	private const int _HINTSCENARIO_11_HINT_02 = 285;
	private const int _HINTSCENARIO_12_HINT_01 = 286;
	private const int _HINTSCENARIO_12_HINT_02 = 287;
	private const int _HINTSCENARIO_13_HINT_01 = 288;
	private const int _HINTSCENARIO_14_HINT_01 = 289;
	private const int _HINTSCENARIO_15_HINT_01 = 290;
	private const int _HINTSCENARIO_15_HINT_02 = 291;
	private const int _HINTSCENARIO_15_HINT_03 = 292;
	private const int _HINTSCENARIO_16_HINT_01 = 293;
	private const int _HINTSCENARIO_16_HINT_02 = 294;
	private const int _HINTSCENARIO_16_HINT_03 = 295;
	private const int _HINTSCENARIO_17_HINT_01 = 296;
	private const int _HINTSCENARIO_17_HINT_02 = 297;
	private const int _HINTSCENARIO_17_HINT_03 = 298;
	private const int _HINTSCENARIO_18_HINT_01 = 299;
	private const int _HINTSCENARIO_18_HINT_02 = 300;
	private const int _HINTSCENARIO_19_HINT_01 = 301;
	private const int _HINTSCENARIO_19_HINT_02 = 302;
	private const int _HINTSCENARIO_20_HINT_01 = 303;
	private const int _HINTSCENARIO_20_HINT_02 = 304;
	private const int _HINTSCENARIO_21_HINT_01 = 305;
	private const int _HINTSCENARIO_21_HINT_02 = 306;
	private const int _HINTSCENARIO_22_HINT_01 = 307;
	private const int _HINTSCENARIO_22_HINT_02 = 308;
	private const int _HINTSCENARIO_23_HINT_01 = 309;
	/// <summary>
	/// Ten hint reveal keys take 310 to 319. Reveal n has key 309 + n.
	/// </summary>
	private const int _HINT_REVEAL_01 = 310;
	private const int _HINT_REVEAL_02 = 311;
	private const int _HINT_REVEAL_03 = 312;
	private const int _HINT_REVEAL_04 = 313;
	private const int _HINT_REVEAL_05 = 314;
	private const int _HINT_REVEAL_06 = 315;
	private const int _HINT_REVEAL_07 = 316;
	private const int _HINT_REVEAL_08 = 317;
	private const int _HINT_REVEAL_09 = 318;
	private const int _HINT_REVEAL_10 = 319;
	/// <summary>
	/// Eight main menu keys take 320 to 327, in the order map, encyclopedia, journal, hints,
	/// settings, quit, show and hide.
	/// </summary>
	private const int _MAINMENU_MAP = 320;
	private const int _MAINMENU_ENCYCLOPEDIA = 321;
	private const int _MAINMENU_JOURNAL = 322;
	private const int _MAINMENU_HINTS = 323;
	private const int _MAINMENU_SETTINGS = 324;
	private const int _MAINMENU_QUITGAME = 325;
	private const int _MAINMENU_SHOW = 326;
	private const int _MAINMENU_HIDE = 327;
	/// <summary>
	/// Three journal login status keys take 328 to 330. They are kept apart from the login field
	/// keys at 85 to 87.
	/// </summary>
	private const int _JOURNAL_LOGINSTATUS_01 = 328;
	private const int _JOURNAL_LOGINSTATUS_02 = 329;
	private const int _JOURNAL_LOGINSTATUS_03 = 330;
	/// <summary>
	/// Six additional keys for encyclopedia fact text 04 take 331 to 336. They are not next to
	/// _ENCYCLOPEDIA_FACTTEXT_04 at 75, so code that wants both must name them separately and
	/// cannot reach them by offset from 75.
	/// </summary>
	private const int _ENCYCLOPEDIA_FACTTEXT_04_BLOOD_01 = 331;
	private const int _ENCYCLOPEDIA_FACTTEXT_04_BLOOD_02 = 332;
	private const int _ENCYCLOPEDIA_FACTTEXT_04_BLOOD_03 = 333;
	private const int _ENCYCLOPEDIA_FACTTEXT_04_BLOOD_04 = 334;
	private const int _ENCYCLOPEDIA_FACTTEXT_04_BLOOD_05 = 335;
	private const int _ENCYCLOPEDIA_FACTTEXT_04_BLOOD_06 = 336;
	/// <summary>
	/// Six in-game tutorial keys take 337 to 342. Tutorial n has key 336 + n.
	/// </summary>
	private const int _INGAME_TUTORIAL_01 = 337;
	private const int _INGAME_TUTORIAL_02 = 338;
	private const int _INGAME_TUTORIAL_03 = 339;
	private const int _INGAME_TUTORIAL_04 = 340;
	private const int _INGAME_TUTORIAL_05 = 341;
	private const int _INGAME_TUTORIAL_06 = 342;
	/// <summary>
	/// The settings labels take 343 to 348: resolution, display mode, quality, walking speed, then
	/// the windowed and fullscreen choices for display mode.
	/// </summary>
	private const int _SETTINGS_RESOLUTION = 343;
	private const int _SETTINGS_DISPLAYMODE = 344;
	private const int _SETTINGS_QUALITYSETTINGS = 345;
	private const int _SETTINGS_WALKINGSPEED = 346;
	private const int _SETTINGS_WINDOWED = 347;
	private const int _SETTINGS_FULLSCREEN = 348;
	/// <summary>
	/// Three quality option keys at 349 to 351 are followed by three walking speed option keys at
	/// 352 to 354. Option n of either setting is its first key plus n minus 1.
	/// </summary>
	private const int _SETTINGS_QUALITYSETTINGS_OPTION_01 = 349;
	private const int _SETTINGS_QUALITYSETTINGS_OPTION_02 = 350;
	private const int _SETTINGS_QUALITYSETTINGS_OPTION_03 = 351;
	private const int _SETTINGS_WALKINGSPEED_OPTION_01 = 352;
	private const int _SETTINGS_WALKINGSPEED_OPTION_02 = 353;
	private const int _SETTINGS_WALKINGSPEED_OPTION_03 = 354;
	/// <summary>
	/// The apply-changes key is 355, the highest key defined. This leaves 356 keys, indices 0 to
	/// 355, below the TEXTTAG_COUNT of 512.
	/// </summary>
	private const int _SETTINGS_APPLY_CHANGES = 355;
	
	//globals
	private const int TEXTTAG_COUNT = 512;
	/// <summary>
	/// Shared string table for all callers. It is null until assigned, so indexing it before then
	/// throws a NullReferenceException, and a key past its length throws an
	/// IndexOutOfRangeException.
	/// </summary>
	public static string[] TEXT = null;
	/// <summary>
	/// Index of the active language, shared across every instance. It starts at 0, the value of
	/// LANGUAGEID_ENG, and stays within 0 to LANGUAGEID_COUNT - 1 only if whatever sets it keeps to
	/// that range.
	/// </summary>
	private static int l_nCurrentLanguage = 0;
	
	
	#region Interface Text Tags
	// STATIC INTERFACE TEXTS
	public static int SGT_LANGUAGE_SETTING { get { return UID2ID(_LANGUAGE_SETTING); } }
	
	// STINA CONVERSATION TEXTS
	public static int SGT_STINA_CONVERSATION_01 { get { return UID2ID(_STINA_CONVERSATION_01); } }
	/// <summary>
	/// Each property below is a read-only getter that calls UID2ID with the key of the same name
	/// and returns the result. No value is stored, so UID2ID runs again on every read and any
	/// change in its mapping is seen at once.
	/// </summary>
	public static int SGT_STINA_CONVERSATION_02 { get { return UID2ID(_STINA_CONVERSATION_02); } }
	public static int SGT_STINA_CONVERSATION_03 { get { return UID2ID(_STINA_CONVERSATION_03); } }
	public static int SGT_STINA_CONVERSATION_04 { get { return UID2ID(_STINA_CONVERSATION_04); } }
	public static int SGT_STINA_CONVERSATION_05 { get { return UID2ID(_STINA_CONVERSATION_05); } }
	public static int SGT_STINA_CONVERSATION_06 { get { return UID2ID(_STINA_CONVERSATION_06); } }
	public static int SGT_STINA_CONVERSATION_07 { get { return UID2ID(_STINA_CONVERSATION_07); } }
	public static int SGT_STINA_CONVERSATION_08 { get { return UID2ID(_STINA_CONVERSATION_08); } }
	public static int SGT_STINA_CONVERSATION_09 { get { return UID2ID(_STINA_CONVERSATION_09); } }
	public static int SGT_STINA_CONVERSATION_10 { get { return UID2ID(_STINA_CONVERSATION_10); } }
	public static int SGT_STINA_CONVERSATION_11 { get { return UID2ID(_STINA_CONVERSATION_11); } }
	public static int SGT_STINA_CONVERSATION_12 { get { return UID2ID(_STINA_CONVERSATION_12); } }
	public static int SGT_STINA_CONVERSATION_13 { get { return UID2ID(_STINA_CONVERSATION_13); } }
	public static int SGT_STINA_CONVERSATION_14 { get { return UID2ID(_STINA_CONVERSATION_14); } }
	public static int SGT_STINA_CONVERSATION_15 { get { return UID2ID(_STINA_CONVERSATION_15); } }
	public static int SGT_STINA_CONVERSATION_16 { get { return UID2ID(_STINA_CONVERSATION_16); } }
	public static int SGT_STINA_CONVERSATION_17 { get { return UID2ID(_STINA_CONVERSATION_17); } }
	public static int SGT_STINA_CONVERSATION_18 { get { return UID2ID(_STINA_CONVERSATION_18); } }
	public static int SGT_STINA_CONVERSATION_19 { get { return UID2ID(_STINA_CONVERSATION_19); } }
	public static int SGT_STINA_CONVERSATION_20 { get { return UID2ID(_STINA_CONVERSATION_20); } }
	
	// PROLOGUE TEXT
	public static int SGT_PROLOGUE { get { return UID2ID(_PROLOGUE); } }
	
	// PORTAL WARP TEXTS
	public static int SGT_PORTALWARP_01 { get { return UID2ID(_PORTALWARP_01); } }
	/// <summary>
	/// The portal warp getters follow the same pattern, one per key from _PORTALWARP_02 to
	/// _PORTALWARP_09. Each passes a value from 23 to 30 to UID2ID.
	/// </summary>
	public static int SGT_PORTALWARP_02 { get { return UID2ID(_PORTALWARP_02); } }
	public static int SGT_PORTALWARP_03 { get { return UID2ID(_PORTALWARP_03); } }
	public static int SGT_PORTALWARP_04 { get { return UID2ID(_PORTALWARP_04); } }
	public static int SGT_PORTALWARP_05 { get { return UID2ID(_PORTALWARP_05); } }
	public static int SGT_PORTALWARP_06 { get { return UID2ID(_PORTALWARP_06); } }
	public static int SGT_PORTALWARP_07 { get { return UID2ID(_PORTALWARP_07); } }
	public static int SGT_PORTALWARP_08 { get { return UID2ID(_PORTALWARP_08); } }
	public static int SGT_PORTALWARP_09 { get { return UID2ID(_PORTALWARP_09); } }
	
	// CREDITS TEXT
	public static int SGT_CREDITS_01 { get { return UID2ID(_CREDITS_01); } }
	/// <summary>
	/// The credits getters pass keys 32 to 47 to UID2ID, one getter per credits key, in numeric
	/// order.
	/// </summary>
	public static int SGT_CREDITS_02 { get { return UID2ID(_CREDITS_02); } }
	public static int SGT_CREDITS_03 { get { return UID2ID(_CREDITS_03); } }
	public static int SGT_CREDITS_04 { get { return UID2ID(_CREDITS_04); } }
	public static int SGT_CREDITS_05 { get { return UID2ID(_CREDITS_05); } }
	public static int SGT_CREDITS_06 { get { return UID2ID(_CREDITS_06); } }
	public static int SGT_CREDITS_07 { get { return UID2ID(_CREDITS_07); } }
	public static int SGT_CREDITS_08 { get { return UID2ID(_CREDITS_08); } }
	public static int SGT_CREDITS_09 { get { return UID2ID(_CREDITS_09); } }
	public static int SGT_CREDITS_10 { get { return UID2ID(_CREDITS_10); } }
	public static int SGT_CREDITS_11 { get { return UID2ID(_CREDITS_11); } }
	public static int SGT_CREDITS_12 { get { return UID2ID(_CREDITS_12); } }
	public static int SGT_CREDITS_13 { get { return UID2ID(_CREDITS_13); } }
	public static int SGT_CREDITS_14 { get { return UID2ID(_CREDITS_14); } }
	public static int SGT_CREDITS_15 { get { return UID2ID(_CREDITS_15); } }
	public static int SGT_CREDITS_16 { get { return UID2ID(_CREDITS_16); } }
	public static int SGT_CREDITS_17 { get { return UID2ID(_CREDITS_17); } }
	
	// RESTART QUESTION
	public static int SGT_RESTART { get { return UID2ID(_RESTART); } }
	
	// FUTURE MESSAGE TEXT
	public static int SGT_FUTUREMESSAGE_01 { get { return UID2ID(_FUTUREMESSAGE_01); } }
	/// <summary>
	/// The future message getters pass keys 50 to 59 to UID2ID, in the same order as the constants.
	/// </summary>
	public static int SGT_FUTUREMESSAGE_02 { get { return UID2ID(_FUTUREMESSAGE_02); } }
	public static int SGT_FUTUREMESSAGE_03 { get { return UID2ID(_FUTUREMESSAGE_03); } }
	public static int SGT_FUTUREMESSAGE_04 { get { return UID2ID(_FUTUREMESSAGE_04); } }
	public static int SGT_FUTUREMESSAGE_05 { get { return UID2ID(_FUTUREMESSAGE_05); } }
	public static int SGT_FUTUREMESSAGE_06 { get { return UID2ID(_FUTUREMESSAGE_06); } }
	public static int SGT_FUTUREMESSAGE_07 { get { return UID2ID(_FUTUREMESSAGE_07); } }
	public static int SGT_FUTUREMESSAGE_08 { get { return UID2ID(_FUTUREMESSAGE_08); } }
	public static int SGT_FUTUREMESSAGE_09 { get { return UID2ID(_FUTUREMESSAGE_09); } }
	public static int SGT_FUTUREMESSAGE_10 { get { return UID2ID(_FUTUREMESSAGE_10); } }
	public static int SGT_FUTUREMESSAGE_11 { get { return UID2ID(_FUTUREMESSAGE_11); } }
	
	// ENCYCLOPEDIA FACTS
	public static int SGT_ENCYCLOPEDIA_FACTNAME_01 { get { return UID2ID(_ENCYCLOPEDIA_FACTNAME_01); } }
	/// <summary>
	/// Encyclopedia fact name getters, each forwarding its key (61 to 64 here) to UID2ID. Only name
	/// keys are given getters in this group, so the description, text and remaining keys are
	/// reachable only from inside the class.
	/// </summary>
	public static int SGT_ENCYCLOPEDIA_FACTNAME_02 { get { return UID2ID(_ENCYCLOPEDIA_FACTNAME_02); } }
	public static int SGT_ENCYCLOPEDIA_FACTNAME_03 { get { return UID2ID(_ENCYCLOPEDIA_FACTNAME_03); } }
	public static int SGT_ENCYCLOPEDIA_FACTNAME_04 { get { return UID2ID(_ENCYCLOPEDIA_FACTNAME_04); } }
	public static int SGT_ENCYCLOPEDIA_FACTNAME_05 { get { return UID2ID(_ENCYCLOPEDIA_FACTNAME_05); } }
	#endregion
	
}
