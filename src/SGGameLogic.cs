/*
 * Holds the shared state and numeric tables of the SGGameLogic MonoBehaviour; only fields and
 * constants are declared here, and every partial part of the class reads and writes these same
 * members. The constants are lookup keys: audio IDs grouped under scope bases 100, 200 and 700,
 * game-state and load-state numbers, and zero-based indices for environments, backgrounds, layers,
 * rooms and scene materials. Each of those index families ends with a count constant one past its
 * last index. Private fields start at C#'s defaults (zero, false, null); only m_bScriptInitiated
 * has an initializer, and that value is also false.
 */
using UnityEngine;

// SGGameLogic - Component class
public partial class SGGameLogic : MonoBehaviour
{
	// Script variables
	private float m_fStateTime;
	private float m_fTotalGameTime;

	private float m_fResumeStateTime;

	/// <summary>
	/// Private, so other scripts can't reach it and Unity's serializer skips it; it holds null
	/// until a method of this class assigns it.
	/// </summary>
	private SGEnviroHandler EnviroHandler;

	/// <summary>
	/// Public, unlike EnviroHandler and the references further down. Other scripts can read and set
	/// these two fields directly. Because they are public fields of a MonoBehaviour, Unity
	/// serializes them whenever their types allow it, so they can also be filled from the
	/// Inspector.
	/// </summary>
	public SGEffectHandler EffectHandler;
	public SGEpisodeHandler EpisodeHandler;

	/// <summary>
	/// ROOM_ indices run from 0 to 27 and TOTAL_ROOM_COUNT is 28, so any ROOM_ constant is a valid
	/// index only into an array at least 28 long. TOTAL_PATH_COUNT is 72.
	/// </summary>
	private SGRoom[] m_hRoomArray;
	private SGPath[] m_hPathArray;

	/// <summary>
	/// Two int tables, one for each direction. PATH_LOOKUP_TABLE_SIZE, 8, is the constant whose
	/// name matches them.
	/// </summary>
	private int[] m_hForwardPathLookupTable;
	private int[] m_hReversePathLookupTable;

	private SGFutureBoxRoom m_hFutureBoxRoomInst;

	/// <summary>
	/// These three flags start false. Any code that tests them before setting them reads "no
	/// transition or adjustment".
	/// </summary>
	private bool m_bTransitionComplete;
	private bool m_bTransitionInProgress;
	private bool m_bAutoAdjustInProgress;

	private bool m_bCellarClimbAdjustScroll;

	private float m_fCurrentAdjustMinValue;

	private float m_fCurrentTransitionValue;
	private float m_fTimeSinceTransitionStart;
	private float m_fTransitionStartScrollOffset;
	private float m_fTransitionStartWalkingHeight;

	private float m_fCellarClimbVelocity;
	private float m_fCellarClimbAutoAdjustTimer;
	private float m_fCellarClimbAutoAdjustStartValue;
	private float m_fCellarClimbAutoAdjustTargetValue;

	private float m_fGlobalPathColorScaler;

	private float m_fVerticalScrollBlockTimer;
	
	// References
	private SGGameUI GameUI;
	/// <summary>
	/// Private references, like EnviroHandler: they aren't serialized and start null, unlike the
	/// two public handlers above.
	/// </summary>
	private SGGameUtils GameUtils;
	private SGCoreLogic CoreLogic;
	private SGDeviceSpecific DeviceSpecific;

	private SGGameUtils.SGGameObject m_hRiverPathDecalInst;

	// Constants

	// Audio category that has its own mute switch
	private const int AUDIOCATEGORY_MENU_SFX = 101;
	/// <summary>
	/// Category numbers 101 to 104 are the same integers as MUSIC_INTRO to MUSIC_STEALSCENE. A bare
	/// int therefore doesn't show whether it means a category or a track; only the place it is
	/// passed to does.
	/// </summary>
	private const int AUDIOCATEGORY_INGAME_MUSIC = 102;
	private const int AUDIOCATEGORY_INGAME_AMBIENCE = 103;
	private const int AUDIOCATEGORY_INGAME_SFX = 104;

	// SFX scope
	private const int GAMEMUSIC = 100;
	/// <summary>
	/// Each scope value is the base of its ID block. Music IDs 101 to 122 follow GAMEMUSIC 100,
	/// game SFX 201 to 522 follow GAMESFX 200, and menu SFX 701 to 718 follow MENUSFX 700.
	/// Subtracting the base gives a 1-based position in the block: SFX_WALK_03 = 203 gives 3, and
	/// MUSIC_AMBIENCE_INSIDEBOX = 122 gives 22.
	/// </summary>
	private const int GAMESFX = 200;
	/// <summary>
	/// The game SFX block ends at 522, so new game SFX IDs can grow up to 699 before they reach the
	/// menu block at 700.
	/// </summary>
	private const int MENUSFX = 700;

	// Music scope - ID's needs to match with the ID's in GameAssets_Audio.sea DB!
	private const int MUSIC_INTRO = 101;
	private const int MUSIC_STINA = 102;
	private const int MUSIC_STEALINTRO = 103;
	private const int MUSIC_STEALSCENE = 104;
	private const int MUSIC_RAA = 105;
	private const int MUSIC_SCARYDOLL = 106;
	private const int MUSIC_HUNT_OF_MYLINGS = 107;
	private const int MUSIC_NIGHTRAVN = 108;
	private const int MUSIC_OPENGATE = 109;
	private const int MUSIC_CHURCH = 110;
	private const int MUSIC_GRIM = 111;
	private const int MUSIC_PORTAL = 112;
	private const int MUSIC_CREDITS = 113;
	private const int MUSIC_FUTUREMESSAGE = 114;
	private const int MUSIC_SECOND_CREDITS = 115;
	/// <summary>
	/// The seven ambience IDs, 116 to 122, come after the fifteen story tracks. Six of them share a
	/// name with an ENVTYPE entry (woods, river, windmill, raatree, cellar, summer); the other five
	/// environments have no ambience ID of their own here.
	/// </summary>
	private const int MUSIC_AMBIENCE_WOODS = 116;
	private const int MUSIC_AMBIENCE_RIVER = 117;
	private const int MUSIC_AMBIENCE_WINDMILL = 118;
	private const int MUSIC_AMBIENCE_RAATREE = 119;
	private const int MUSIC_AMBIENCE_CELLAR = 120;
	private const int MUSIC_AMBIENCE_SUMMER = 121;
	private const int MUSIC_AMBIENCE_INSIDEBOX = 122;

	// SFX scope - ID's needs to match with the ID's in GameAssets_Audio.sea DB!
	private const int SFX_WALK_01 = 201;
	/// <summary>
	/// The numbered variants in each group are consecutive. Variant k (1-based) is the _01 ID plus
	/// k - 1, so SFX_WALK_01 + 5 = 206 is the sixth and last walk step. SFX_RUNNING_01 starts at
	/// 207, the very next number.
	/// </summary>
	private const int SFX_WALK_02 = 202;
	private const int SFX_WALK_03 = 203;
	private const int SFX_WALK_04 = 204;
	private const int SFX_WALK_05 = 205;
	private const int SFX_WALK_06 = 206;
	
	/// <summary>
	/// There are eight running variants, 207 to 214, two more than the six walk variants. A variant
	/// offset taken from one group doesn't carry over to the other.
	/// </summary>
	private const int SFX_RUNNING_01 = 207;
	private const int SFX_RUNNING_02 = 208;
	private const int SFX_RUNNING_03 = 209;
	private const int SFX_RUNNING_04 = 210;
	private const int SFX_RUNNING_05 = 211;
	private const int SFX_RUNNING_06 = 212;
	private const int SFX_RUNNING_07 = 213;
	private const int SFX_RUNNING_08 = 214;
	
	private const int SFX_CHARIOT_GHOST = 215;
	private const int SFX_WINDMILL_GHOST = 216;
	
	/// <summary>
	/// The river horse intro IDs (217 to 222) and outro IDs (223 to 228) sit next to each other.
	/// The four intro myling sounds and the four purple myling outro sounds are each consecutive
	/// runs.
	/// </summary>
	private const int SFX_RIVERHORSE_INTRO = 217;
	private const int SFX_RIVERHORSE_INTRO_KEY = 218;
	private const int SFX_RIVERHORSE_INTRO_MYLING_01 = 219;
	private const int SFX_RIVERHORSE_INTRO_MYLING_02 = 220;
	private const int SFX_RIVERHORSE_INTRO_MYLING_03 = 221;
	private const int SFX_RIVERHORSE_INTRO_MYLING_04 = 222;

	private const int SFX_RIVERHORSE_OUTRO_KEY = 223;
	private const int SFX_RIVERHORSE_OUTRO_MYLING = 224;
	private const int SFX_RIVERHORSE_OUTRO_PURPLEMYLING_01 = 225;
	private const int SFX_RIVERHORSE_OUTRO_PURPLEMYLING_02 = 226;
	private const int SFX_RIVERHORSE_OUTRO_PURPLEMYLING_03 = 227;
	private const int SFX_RIVERHORSE_OUTRO_PURPLEMYLING_04 = 228;
	
	private const int SFX_RIVERHORSE_BREATH = 229;
	private const int SFX_RIVERHORSE_FLY_BIRD_FLY = 230;

	/// <summary>
	/// There are four myling voices, 231 to 234. The catch, hold, escape and return sounds follow
	/// at 235 to 238.
	/// </summary>
	private const int SFX_MYLING_VOICE_01 = 231;
	private const int SFX_MYLING_VOICE_02 = 232;
	private const int SFX_MYLING_VOICE_03 = 233;
	private const int SFX_MYLING_VOICE_04 = 234;

	private const int SFX_MYLING_CATCH = 235;
	private const int SFX_MYLING_HOLD = 236;
	private const int SFX_MYLING_ESCAPE = 237;
	private const int SFX_MYLING_RETURN = 238;

	private const int SFX_GRAVEYARD_STONE_TOUCH = 239;
	private const int SFX_GRAVEYARD_STONE_MOVE = 240;
	
	private const int SFX_GRAVEYARD_STONEOUTRO_RAA = 241;
	private const int SFX_GRAVEYARD_STONEOUTRO_HORSE = 242;
	private const int SFX_GRAVEYARD_STONEOUTRO_MYLING = 243;
	private const int SFX_GRAVEYARD_STONEOUTRO_RAVN = 244;
	private const int SFX_GRAVEYARD_STONEOUTRO_ALLSTONES = 245;
	private const int SFX_GRAVEYARD_STONEOUTRO_EFFECT = 246;
	private const int SFX_GRAVEYARD_STONEOUTRO_SHAKE = 247;
	
	private const int SFX_GRAVEYARD_CHURCHDOORS_OPEN = 248;

	private const int SFX_KEY_TOUCH = 249;
	private const int SFX_KEY_HOLD = 250;
	private const int SFX_KEY_RELEASE = 251;

	private const int SFX_GATE_UNLOCK = 252;
	private const int SFX_GATE_LOCK_DISAPPEAR = 253;
	private const int SFX_GATE_OPEN = 254;

	private const int SFX_CHARIOT_TOUCH = 255;
	private const int SFX_CHARIOT_MOVE = 256;

	private const int SFX_WINDMILL_WINGS = 257;

	private const int SFX_WINDMILL_WHEEL_01 = 258;
	private const int SFX_WINDMILL_WHEEL_02 = 259;
	private const int SFX_WINDMILL_WHEEL_03 = 260;
	private const int SFX_WINDMILL_WHEEL_04 = 261;
	private const int SFX_WINDMILL_WHEEL_05 = 262;
	private const int SFX_WINDMILL_WHEEL_06 = 263;

	private const int SFX_GRIM_APPEAR = 264;
	private const int SFX_GRIM_DEFEATED = 265;
	private const int SFX_GRIM_HEARTBEAT = 266;
	/// <summary>
	/// Eight heart-hit variants run from 267 to 274. SFX_GRIM_HITHEART_01 + 7 is the last one
	/// before SFX_NIGHTRAVN_AWAKEN at 275.
	/// </summary>
	private const int SFX_GRIM_HITHEART_01 = 267;
	private const int SFX_GRIM_HITHEART_02 = 268;
	private const int SFX_GRIM_HITHEART_03 = 269;
	private const int SFX_GRIM_HITHEART_04 = 270;
	private const int SFX_GRIM_HITHEART_05 = 271;
	private const int SFX_GRIM_HITHEART_06 = 272;
	private const int SFX_GRIM_HITHEART_07 = 273;
	private const int SFX_GRIM_HITHEART_08 = 274;

	private const int SFX_NIGHTRAVN_AWAKEN = 275;
	private const int SFX_NIGHTRAVN_RISE = 276;
	private const int SFX_NIGHTRAVN_KEY_APPEAR = 277;
	
	/// <summary>
	/// There are three wing flaps, 278 to 280, and four interaction sounds, 281 to 284. The
	/// NIGHTRAVN loop variants sit far away at 399 to 401, so the raven IDs don't form one
	/// contiguous range.
	/// </summary>
	private const int SFX_NIGHTRAVN_WINGFLAP_01 = 278;
	private const int SFX_NIGHTRAVN_WINGFLAP_02 = 279;
	private const int SFX_NIGHTRAVN_WINGFLAP_03 = 280;
	
	private const int SFX_NIGHTRAVN_INTERACT_01 = 281;
	private const int SFX_NIGHTRAVN_INTERACT_02 = 282;
	private const int SFX_NIGHTRAVN_INTERACT_03 = 283;
	private const int SFX_NIGHTRAVN_INTERACT_04 = 284;

	private const int SFX_RAA_PATHWALK = 285;
	private const int SFX_RAA_PUZZLE_APPEAR = 286;
	private const int SFX_RAA_OPEN_EYES = 287;
	private const int SFX_RAA_SCARYFACE = 288;

	private const int SFX_OWL_SING_01 = 289;
	private const int SFX_OWL_SING_02 = 290;
	private const int SFX_OWL_SING_COMPLETE = 291;

	private const int SFX_RAATREE_PUZZLE_CORRECT = 292;
	private const int SFX_RAATREE_PUZZLE_WRONG = 293;
	
	/// <summary>
	/// Five loop variants, 294 to 298, come directly before the sing variants.
	/// </summary>
	private const int SFX_RAATREE_PUZZLE_LOOP_01 = 294;
	private const int SFX_RAATREE_PUZZLE_LOOP_02 = 295;
	private const int SFX_RAATREE_PUZZLE_LOOP_03 = 296;
	private const int SFX_RAATREE_PUZZLE_LOOP_04 = 297;
	private const int SFX_RAATREE_PUZZLE_LOOP_05 = 298;

	/// <summary>
	/// Twenty-one sing variants run from 299 to 319. SFX_RAATREE_PUZZLE_SING_01 + 20 = 319 is the
	/// last, and 320 already belongs to the scary-doll ticks.
	/// </summary>
	private const int SFX_RAATREE_PUZZLE_SING_01 = 299;
	private const int SFX_RAATREE_PUZZLE_SING_02 = 300;
	private const int SFX_RAATREE_PUZZLE_SING_03 = 301;
	private const int SFX_RAATREE_PUZZLE_SING_04 = 302;
	private const int SFX_RAATREE_PUZZLE_SING_05 = 303;
	private const int SFX_RAATREE_PUZZLE_SING_06 = 304;
	private const int SFX_RAATREE_PUZZLE_SING_07 = 305;
	private const int SFX_RAATREE_PUZZLE_SING_08 = 306;
	private const int SFX_RAATREE_PUZZLE_SING_09 = 307;
	private const int SFX_RAATREE_PUZZLE_SING_10 = 308;
	private const int SFX_RAATREE_PUZZLE_SING_11 = 309;
	private const int SFX_RAATREE_PUZZLE_SING_12 = 310;
	private const int SFX_RAATREE_PUZZLE_SING_13 = 311;
	private const int SFX_RAATREE_PUZZLE_SING_14 = 312;
	private const int SFX_RAATREE_PUZZLE_SING_15 = 313;
	private const int SFX_RAATREE_PUZZLE_SING_16 = 314;
	private const int SFX_RAATREE_PUZZLE_SING_17 = 315;
	private const int SFX_RAATREE_PUZZLE_SING_18 = 316;
	private const int SFX_RAATREE_PUZZLE_SING_19 = 317;
	private const int SFX_RAATREE_PUZZLE_SING_20 = 318;
	private const int SFX_RAATREE_PUZZLE_SING_21 = 319;

	private const int SFX_SCARYDOLL_TICK_01 = 320;
	private const int SFX_SCARYDOLL_TICK_02 = 321;
	private const int SFX_SCARYDOLL_TICK_03 = 322;
	private const int SFX_SCARYDOLL_TICK_04 = 323;

	/// <summary>
	/// There are four walking families of six IDs each: SFX_WALK (201 to 206), SFX_RAAWOODS_WALK
	/// (324 to 329), SFX_CELLAR_WALK (386 to 391) and SFX_GRASS_WALK (450 to 455). Because they
	/// share a length, the same 1-based offset picks the matching step in any of them.
	/// </summary>
	private const int SFX_RAAWOODS_WALK_01 = 324;
	private const int SFX_RAAWOODS_WALK_02 = 325;
	private const int SFX_RAAWOODS_WALK_03 = 326;
	private const int SFX_RAAWOODS_WALK_04 = 327;
	private const int SFX_RAAWOODS_WALK_05 = 328;
	private const int SFX_RAAWOODS_WALK_06 = 329;

	private const int SFX_WINDMILL_DOOR_OPEN = 330;
	private const int SFX_WINDMILL_DOORKNOCK_01 = 331;
	private const int SFX_WINDMILL_DOORKNOCK_02 = 332;
	private const int SFX_WINDMILL_DOORKNOCK_03 = 333;

	private const int SFX_RAAWOODS_INTRO = 334;
	private const int SFX_RAAWOODS_OUTRO_BLOOD = 335;
	private const int SFX_RAAWOODS_OUTRO_LEAVES = 336;
	private const int SFX_RAAWOODS_OUTRO_KEY = 337;
	private const int SFX_RAAWOODS_OUTRO_WATER = 338;

	private const int SFX_CHANGE_CONVERSATION_TEXT = 339;

	/// <summary>
	/// Twenty-five letter parts run from 340 to 364, and SFX_LOGOLETTER_LOOP follows at 365. A part
	/// offset of 25 or more from SFX_LOGOLETTER_PART_01 therefore lands on the loop ID or beyond
	/// it.
	/// </summary>
	private const int SFX_LOGOLETTER_PART_01 = 340;
	private const int SFX_LOGOLETTER_PART_02 = 341;
	private const int SFX_LOGOLETTER_PART_03 = 342;
	private const int SFX_LOGOLETTER_PART_04 = 343;
	private const int SFX_LOGOLETTER_PART_05 = 344;
	private const int SFX_LOGOLETTER_PART_06 = 345;
	private const int SFX_LOGOLETTER_PART_07 = 346;
	private const int SFX_LOGOLETTER_PART_08 = 347;
	private const int SFX_LOGOLETTER_PART_09 = 348;
	private const int SFX_LOGOLETTER_PART_10 = 349;
	private const int SFX_LOGOLETTER_PART_11 = 350;
	private const int SFX_LOGOLETTER_PART_12 = 351;
	private const int SFX_LOGOLETTER_PART_13 = 352;
	private const int SFX_LOGOLETTER_PART_14 = 353;
	private const int SFX_LOGOLETTER_PART_15 = 354;
	private const int SFX_LOGOLETTER_PART_16 = 355;
	private const int SFX_LOGOLETTER_PART_17 = 356;
	private const int SFX_LOGOLETTER_PART_18 = 357;
	private const int SFX_LOGOLETTER_PART_19 = 358;
	private const int SFX_LOGOLETTER_PART_20 = 359;
	private const int SFX_LOGOLETTER_PART_21 = 360;
	private const int SFX_LOGOLETTER_PART_22 = 361;
	private const int SFX_LOGOLETTER_PART_23 = 362;
	private const int SFX_LOGOLETTER_PART_24 = 363;
	private const int SFX_LOGOLETTER_PART_25 = 364;
	private const int SFX_LOGOLETTER_LOOP = 365;

	private const int SFX_RUNESTONE_TOUCH = 366;
	private const int SFX_RUNESTONE_MAINTRACK = 367;
	/// <summary>
	/// Seven rune-stone symbols run from 368 to 374. The touch sound and main track come just
	/// before them, at 366 and 367.
	/// </summary>
	private const int SFX_RUNESTONE_SYMBOL_01 = 368;
	private const int SFX_RUNESTONE_SYMBOL_02 = 369;
	private const int SFX_RUNESTONE_SYMBOL_03 = 370;
	private const int SFX_RUNESTONE_SYMBOL_04 = 371;
	private const int SFX_RUNESTONE_SYMBOL_05 = 372;
	private const int SFX_RUNESTONE_SYMBOL_06 = 373;
	private const int SFX_RUNESTONE_SYMBOL_07 = 374;
	
	private const int SFX_FIRE_TOUCH = 375;
	private const int SFX_FIRE_HOLD = 376;
	private const int SFX_FIRE_RELEASE = 377;
	private const int SFX_FIRE_TEASE_01 = 378;
	private const int SFX_FIRE_TEASE_02 = 379;
	private const int SFX_FIRE_TEASE_03 = 380;
	private const int SFX_FIRE_TEASE_04 = 381;
	private const int SFX_FIRE_TEASE_LOOP = 382;
	private const int SFX_FIRE_TEASE_DONE = 383;
	
	private const int SFX_HATCH_OPEN = 384;
	private const int SFX_HATCHBLOCK_MOVE = 385;
	
	private const int SFX_CELLAR_WALK_01 = 386;
	private const int SFX_CELLAR_WALK_02 = 387;
	private const int SFX_CELLAR_WALK_03 = 388;
	private const int SFX_CELLAR_WALK_04 = 389;
	private const int SFX_CELLAR_WALK_05 = 390;
	private const int SFX_CELLAR_WALK_06 = 391;

	/// <summary>
	/// There are six climb variants, 392 to 397, the same length as the cellar walk group right
	/// before them.
	/// </summary>
	private const int SFX_CELLAR_CLIMB_01 = 392;
	private const int SFX_CELLAR_CLIMB_02 = 393;
	private const int SFX_CELLAR_CLIMB_03 = 394;
	private const int SFX_CELLAR_CLIMB_04 = 395;
	private const int SFX_CELLAR_CLIMB_05 = 396;
	private const int SFX_CELLAR_CLIMB_06 = 397;

	private const int SFX_NIGHTRAVN_FLYAWAY = 398;
	private const int SFX_NIGHTRAVN_LOOP_01 = 399;
	private const int SFX_NIGHTRAVN_LOOP_02 = 400;
	private const int SFX_NIGHTRAVN_LOOP_03 = 401;

	private const int SFX_CHURCH_ROTATE_360 = 402;
	
	private const int SFX_GRIMFINALE_SLIME = 403;

	private const int SFX_PORTAL_WARP = 404;
	private const int SFX_PORTAL_TUNNEL = 405;
	private const int SFX_PORTAL_OUTRO = 406;
	private const int SFX_PORTAL_OUTRO_LOOP = 407;
	private const int SFX_PORTAL_OUTRO_TEXT_01 = 408;
	private const int SFX_PORTAL_OUTRO_TEXT_02 = 409;
	private const int SFX_PORTAL_OUTRO_TEXT_03 = 410;
	private const int SFX_PORTAL_OUTRO_TEXT_04 = 411;
	private const int SFX_PORTAL_OUTRO_TEXT_05 = 412;
	
	private const int SFX_PORTALFACES_01 = 413;
	private const int SFX_PORTALFACES_02 = 414;
	private const int SFX_PORTALFACES_EXPLODE = 415;

	/// <summary>
	/// Six sequence IDs run from 416 to 421, followed by the wrong, correct and outro sounds at 422
	/// to 424.
	/// </summary>
	private const int SFX_PORTALIQ_SEQUENCE_01 = 416;
	private const int SFX_PORTALIQ_SEQUENCE_02 = 417;
	private const int SFX_PORTALIQ_SEQUENCE_03 = 418;
	private const int SFX_PORTALIQ_SEQUENCE_04 = 419;
	private const int SFX_PORTALIQ_SEQUENCE_05 = 420;
	private const int SFX_PORTALIQ_SEQUENCE_06 = 421;
	private const int SFX_PORTALIQ_WRONG_SEQUENCE = 422;
	private const int SFX_PORTALIQ_CORRECT_SEQUENCE = 423;
	private const int SFX_PORTALIQ_OUTRO = 424;
	
	private const int SFX_PORTALSHOOT_SHOT_01 = 425;
	private const int SFX_PORTALSHOOT_SHOT_02 = 426;
	private const int SFX_PORTALSHOOT_SHOT_03 = 427;
	private const int SFX_PORTALSHOOT_SHOT_04 = 428;
	private const int SFX_PORTALSHOOT_NOSPAWN = 429;
	private const int SFX_PORTALSHOOT_HIT = 430;
	private const int SFX_PORTALSHOOT_EXPLODE = 431;
	private const int SFX_PORTALSHOOT_OUTRO = 432;
	
	private const int SFX_PORTALSHOOT_WINGS = 433;

	/// <summary>
	/// Four tick variants run from 434 to 437.
	/// </summary>
	private const int SFX_PORTALKOSMO_TICK_01 = 434;
	private const int SFX_PORTALKOSMO_TICK_02 = 435;
	private const int SFX_PORTALKOSMO_TICK_03 = 436;
	private const int SFX_PORTALKOSMO_TICK_04 = 437;
	private const int SFX_PORTALKOSMO_SYMBOL = 438;
	private const int SFX_PORTALKOSMO_REPEL = 439;
	private const int SFX_PORTALKOSMO_ATTRACT = 440;
	private const int SFX_PORTALKOSMO_OUTRO = 441;

	private const int SFX_PORTALGOAT_LOOP = 442;
	private const int SFX_PORTALGOAT_MORPH = 443;
	private const int SFX_PORTALGOAT_OUTRO = 444;
	
	private const int SFX_PORTALGOAT_CHANGE_01 = 445;
	private const int SFX_PORTALGOAT_CHANGE_02 = 446;
	private const int SFX_PORTALGOAT_CHANGE_03 = 447;
	private const int SFX_PORTALGOAT_CHANGE_04 = 448;
	private const int SFX_PORTALGOAT_CHANGE_05 = 449;

	private const int SFX_GRASS_WALK_01 = 450;
	private const int SFX_GRASS_WALK_02 = 451;
	private const int SFX_GRASS_WALK_03 = 452;
	private const int SFX_GRASS_WALK_04 = 453;
	private const int SFX_GRASS_WALK_05 = 454;
	private const int SFX_GRASS_WALK_06 = 455;

	private const int SFX_FUTURE_NEAR_STINA = 456;
	private const int SFX_FUTURE_FOUND_STINA = 457;

	private const int SFX_FUTUREMESSAGE_INTRO = 458;
	private const int SFX_FUTUREMESSAGE_OUTRO = 459;
	
	private const int SFX_FUTUREMESSAGE_TALK_01 = 460;
	private const int SFX_FUTUREMESSAGE_TALK_02 = 461;
	private const int SFX_FUTUREMESSAGE_TALK_03 = 462;
	private const int SFX_FUTUREMESSAGE_TALK_04 = 463;
	private const int SFX_FUTUREMESSAGE_TALK_05 = 464;
	private const int SFX_FUTUREMESSAGE_TALK_06 = 465;

	private const int SFX_FUTUREMESSAGE_DISTURBANCE_01 = 466;
	private const int SFX_FUTUREMESSAGE_DISTURBANCE_02 = 467;
	private const int SFX_FUTUREMESSAGE_DISTURBANCE_03 = 468;

	private const int SFX_FUTUREBOX_OPEN = 469;
	private const int SFX_FUTUREBOX_CODE = 470;
	private const int SFX_FUTUREBOX_SCROLL = 471;
	
	/// <summary>
	/// Eight snap variants run from 472 to 479, followed by four rotate variants at 480 to 483.
	/// </summary>
	private const int SFX_FUTUREBOX_SNAP_01 = 472;
	private const int SFX_FUTUREBOX_SNAP_02 = 473;
	private const int SFX_FUTUREBOX_SNAP_03 = 474;
	private const int SFX_FUTUREBOX_SNAP_04 = 475;
	private const int SFX_FUTUREBOX_SNAP_05 = 476;
	private const int SFX_FUTUREBOX_SNAP_06 = 477;
	private const int SFX_FUTUREBOX_SNAP_07 = 478;
	private const int SFX_FUTUREBOX_SNAP_08 = 479;

	private const int SFX_FUTUREBOX_ROTATE_01 = 480;
	private const int SFX_FUTUREBOX_ROTATE_02 = 481;
	private const int SFX_FUTUREBOX_ROTATE_03 = 482;
	private const int SFX_FUTUREBOX_ROTATE_04 = 483;

	private const int SFX_FUTUREBOX_OUTRO = 484;

	private const int SFX_MYLING_TEASE_01 = 485;
	private const int SFX_MYLING_TEASE_02 = 486;
	private const int SFX_MYLING_TEASE_03 = 487;

	private const int SFX_JINGLE_RAA_ENTERS_TREE = 488;
	private const int SFX_JINGLE_OWLPUZZLE_COMPLETE = 489;
	private const int SFX_JINGLE_RIVERHORSE_RETREAT = 490;
	private const int SFX_JINGLE_FOUND_NEW_MYLING = 491;
	private const int SFX_JINGLE_FLOWERPATH = 492;
	private const int SFX_JINGLE_CELLAR = 493;

	private const int SFX_SCREENCURSOR_PRESS = 494;
	private const int SFX_SCREENCURSOR_RELEASE= 495;

	private const int SFX_PATH_TRANSITION = 496;

	private const int SFX_RUNEPUZZLE_SELECT = 497;
	private const int SFX_RUNEPUZZLE_DESELECT = 498;
	private const int SFX_RUNEPUZZLE_CORRECT = 499;

	private const int SFX_KILNKEY_PRESS = 500;
	private const int SFX_KILNKEY_RELEASE = 501;
	private const int SFX_KILNLOCK_HIT = 502;
	private const int SFX_KILNHATCH_MOVE = 503;
	private const int SFX_KILNHATCH_HIT = 504;

	private const int SFX_KILN_MOVE_UPPERLOCK = 505;
	private const int SFX_KILN_MOVE_LOWERLOCK = 506;

	/// <summary>
	/// Six crush variants run from 507 to 512. SFX_GRIMFINALE_SLIME, from the same finale, sits
	/// apart at 403.
	/// </summary>
	private const int SFX_GRIMFINALE_CLUSTERCRUSH_01 = 507;
	private const int SFX_GRIMFINALE_CLUSTERCRUSH_02 = 508;
	private const int SFX_GRIMFINALE_CLUSTERCRUSH_03 = 509;
	private const int SFX_GRIMFINALE_CLUSTERCRUSH_04 = 510;
	private const int SFX_GRIMFINALE_CLUSTERCRUSH_05 = 511;
	private const int SFX_GRIMFINALE_CLUSTERCRUSH_06 = 512;
	
	/// <summary>
	/// Ten wood-sound variants run from 513 to 522. SFX_RANDOM_WOODSOUND_10 is the highest game SFX
	/// ID declared.
	/// </summary>
	private const int SFX_RANDOM_WOODSOUND_01 = 513;
	private const int SFX_RANDOM_WOODSOUND_02 = 514;
	private const int SFX_RANDOM_WOODSOUND_03 = 515;
	private const int SFX_RANDOM_WOODSOUND_04 = 516;
	private const int SFX_RANDOM_WOODSOUND_05 = 517;
	private const int SFX_RANDOM_WOODSOUND_06 = 518;
	private const int SFX_RANDOM_WOODSOUND_07 = 519;
	private const int SFX_RANDOM_WOODSOUND_08 = 520;
	private const int SFX_RANDOM_WOODSOUND_09 = 521;
	private const int SFX_RANDOM_WOODSOUND_10 = 522;

	// Menu SFX's in separate category
	private const int SFX_COMPANION_MAINMENU = 701;

	/// <summary>
	/// The companion IDs continue the menu block from 702. SFX_COMPANION_MYLING_FOUND, at 718, is
	/// its last entry.
	/// </summary>
	private const int SFX_COMPANION_SHOW = 702;
	private const int SFX_COMPANION_HIDE = 703;
	private const int SFX_COMPANION_PUSH_BUTTON = 704;
	private const int SFX_COMPANION_SWITCHPAGE = 705;
	private const int SFX_COMPANION_LOGIN_DENIED = 706;
	private const int SFX_COMPANION_LOGIN_SUCCESS = 707;
	private const int SFX_COMPANION_LOGIN_IN_PROGRESS = 708;
	private const int SFX_COMPANION_LOGIN_CHARBYCHAR = 709;
	private const int SFX_COMPANION_MOUSEOVER_DEFAULT = 710;
	private const int SFX_COMPANION_MOUSEOVER_ENCYCLOFACT = 711;
	private const int SFX_COMPANION_MOUSEOVER_JOURNALENTRY = 712;
	private const int SFX_COMPANION_MOUSEOVER_MAP_HIGHLIGHT = 713;
	private const int SFX_COMPANION_MOUSEOVER_MAP_SECRETCODE = 714;
	private const int SFX_COMPANION_REVEAL_HINT = 715;
	private const int SFX_COMPANION_JOURNAL_FIRSTTIME = 716;

	private const int SFX_COMPANION_MYLING_VOICE = 717;
	private const int SFX_COMPANION_MYLING_FOUND = 718;
	


	// Reference indexes

	// Game states
	private const int LOAD = 0;
	/// <summary>
	/// Game states are the plain numbers 0 to 10, eleven values. Unlike the index families below,
	/// they have no count constant.
	/// </summary>
	private const int LOADCOMPLETE = 1;
	
	private const int INTRO = 2;
	private const int PLAY = 3;
	
	private const int CUTSCENE = 4;
	private const int CELLARCLIMB = 5;
	
	private const int PROLOGUE = 6;
	private const int YEARWALK = 7;
	private const int FINALE = 8;
	private const int CREDITS = 9;
	
	private const int BOX = 10;
	
	// LOAD STATE indexes
	private const int LOADSTATE_INTRO = 0;
	/// <summary>
	/// LOADSTATE_COUNT, 7, is one past LOADSTATE_BOX, 6. A new load state placed before it means
	/// raising the count to keep that rule.
	/// </summary>
	private const int LOADSTATE_DAYTIME = 1;
	private const int LOADSTATE_YEARWALK = 2;
	private const int LOADSTATE_RAA = 3;
	private const int LOADSTATE_HORSE_RAVN_GRIM = 4;
	private const int LOADSTATE_PORTAL_FUTURE = 5;
	private const int LOADSTATE_BOX = 6;
	private const int LOADSTATE_COUNT = 7;
	
	// Enviro indexes
	private const int ENVTYPE_WOODS = 0;
	/// <summary>
	/// The eleven environment indices run from 0 to 10, and ENVTYPE_COUNT is 11. The ROOM_ groups
	/// below follow this same order, from woods through kiln.
	/// </summary>
	private const int ENVTYPE_RIVER = 1;
	private const int ENVTYPE_WINDMILL = 2;
	private const int ENVTYPE_CABIN = 3;
	private const int ENVTYPE_GATE = 4;
	private const int ENVTYPE_GRAVEYARD = 5;
	private const int ENVTYPE_RAATREE = 6;
	private const int ENVTYPE_SHED = 7;
	private const int ENVTYPE_CELLAR = 8;
	private const int ENVTYPE_SUMMER = 9;
	private const int ENVTYPE_KILN = 10;
	private const int ENVTYPE_COUNT = 11;
	
	// Background indexes
	private const int BGTYPE_WOODS = 0;
	/// <summary>
	/// The six background indices run from 0 to 5, and BGTYPE_COUNT is 6. Several environments,
	/// such as river, cabin and cellar, have no background index of their own.
	/// </summary>
	private const int BGTYPE_WINDMILL = 1;
	private const int BGTYPE_GRAVEYARD = 2;
	private const int BGTYPE_RAAENTRANCE = 3;
	private const int BGTYPE_RAATREE = 4;
	private const int BGTYPE_SUMMER = 5;
	private const int BGTYPE_COUNT = 6;

	// Layer indexes
	private const int LAYER_BG_0 = 0;
	/// <summary>
	/// Six layer indices, 0 to 5, with NUMBER_OF_LAYERS one past LAYER_FG.
	/// </summary>
	private const int LAYER_BG_1 = 1;
	private const int LAYER_BG_ITEMS = 2;
	private const int LAYER_GROUND = 3;
	private const int LAYER_GROUND_ITEMS = 4;
	private const int LAYER_FG = 5;
	private const int NUMBER_OF_LAYERS = 6;
	
	// Room indexes
	private const int ROOM_WOODS_01 = 0;
	/// <summary>
	/// The woods take fourteen rooms, indices 0 to 13. Each later environment takes one or two
	/// consecutive indices, ending with ROOM_KILN_01 at 27.
	/// </summary>
	private const int ROOM_WOODS_02 = 1;
	private const int ROOM_WOODS_03 = 2;
	private const int ROOM_WOODS_04 = 3;
	private const int ROOM_WOODS_05 = 4;
	private const int ROOM_WOODS_06 = 5;
	private const int ROOM_WOODS_07 = 6;
	private const int ROOM_WOODS_08 = 7;
	private const int ROOM_WOODS_09 = 8;
	private const int ROOM_WOODS_10 = 9;
	private const int ROOM_WOODS_11 = 10;
	private const int ROOM_WOODS_12 = 11;
	private const int ROOM_WOODS_13 = 12;
	private const int ROOM_WOODS_14 = 13;

	/// <summary>
	/// There is a single river room, so the river has no _02 index; ROOM_WINDMILL_01 follows at 15.
	/// </summary>
	private const int ROOM_RIVER_01 = 14;
	
	private const int ROOM_WINDMILL_01 = 15;
	private const int ROOM_WINDMILL_02 = 16;

	private const int ROOM_CABIN_01 = 17;

	private const int ROOM_GATE_01 = 18;
	
	private const int ROOM_GRAVEYARD_01 = 19;
	private const int ROOM_GRAVEYARD_02 = 20;

	private const int ROOM_RAATREE_01 = 21;
	private const int ROOM_RAATREE_02 = 22;

	private const int ROOM_SHED_01 = 23;

	private const int ROOM_CELLAR_01 = 24;
	private const int ROOM_CELLAR_02 = 25;

	private const int ROOM_SUMMER_01 = 26;

	private const int ROOM_KILN_01 = 27;
	
	/// <summary>
	/// TOTAL_ROOM_COUNT, 28, is one past ROOM_KILN_01. Adding a room means appending an index and
	/// raising this count together.
	/// </summary>
	private const int TOTAL_ROOM_COUNT = 28;
	private const int TOTAL_PATH_COUNT = 72;
	private const int PATH_LOOKUP_TABLE_SIZE = 8;
	
	// Material indexes
	private const int SCENEMATERIAL_WOODS_01 = 0;
	/// <summary>
	/// The forty-three material indices run from 0 to 42, and SCENEMATERIAL_COUNT is 43. They are
	/// grouped as six woods, five characters, six portal and five journal entries, plus single
	/// ones.
	/// </summary>
	private const int SCENEMATERIAL_WOODS_02 = 1;
	private const int SCENEMATERIAL_WOODS_03 = 2;
	private const int SCENEMATERIAL_WOODS_04 = 3;
	private const int SCENEMATERIAL_WOODS_05 = 4;
	private const int SCENEMATERIAL_WOODS_06 = 5;
	private const int SCENEMATERIAL_SHED_01 = 6;
	private const int SCENEMATERIAL_RAATREE_01 = 7;
	private const int SCENEMATERIAL_WINDMILL_01 = 8;
	private const int SCENEMATERIAL_WINDMILL_02 = 9;
	private const int SCENEMATERIAL_GRAVEYARD_01 = 10;
	private const int SCENEMATERIAL_GRAVEYARD_02 = 11;
	private const int SCENEMATERIAL_CHARACTERS_01 = 12;
	private const int SCENEMATERIAL_CHARACTERS_02 = 13;
	private const int SCENEMATERIAL_CHARACTERS_03 = 14;
	private const int SCENEMATERIAL_CHARACTERS_04 = 15;
	private const int SCENEMATERIAL_CHARACTERS_05 = 16;
	private const int SCENEMATERIAL_SCARYDOLL = 17;
	private const int SCENEMATERIAL_LOGO_01 = 18;
	private const int SCENEMATERIAL_CELLAR_01 = 19;
	private const int SCENEMATERIAL_CELLAR_02 = 20;
	private const int SCENEMATERIAL_SUMMER_01 = 21;
	private const int SCENEMATERIAL_SUMMER_02 = 22;
	private const int SCENEMATERIAL_PORTAL_01 = 23;
	private const int SCENEMATERIAL_PORTAL_02 = 24;
	private const int SCENEMATERIAL_PORTAL_03 = 25;
	private const int SCENEMATERIAL_PORTAL_04 = 26;
	private const int SCENEMATERIAL_PORTAL_05 = 27;
	private const int SCENEMATERIAL_PORTAL_06 = 28;
	private const int SCENEMATERIAL_CREDITS = 29;
	private const int SCENEMATERIAL_ARTICLE = 30;
	private const int SCENEMATERIAL_NOTE = 31;
	private const int SCENEMATERIAL_KNIFE = 32;
	private const int SCENEMATERIAL_FINALE = 33;
	private const int SCENEMATERIAL_MISC = 34;
	private const int SCENEMATERIAL_UI = 35;
	private const int SCENEMATERIAL_COMPANION = 36;
	private const int SCENEMATERIAL_JOURNAL_01 = 37;
	private const int SCENEMATERIAL_JOURNAL_02 = 38;
	private const int SCENEMATERIAL_JOURNAL_03 = 39;
	private const int SCENEMATERIAL_JOURNAL_04 = 40;
	private const int SCENEMATERIAL_JOURNAL_05 = 41;
	private const int SCENEMATERIAL_MAP = 42;
	/// <summary>
	/// One past SCENEMATERIAL_MAP, 42. A new material index added before this count means raising
	/// it.
	/// </summary>
	private const int SCENEMATERIAL_COUNT = 43;

	// Constants used in scripting
	private const float TRANSITION_AMBIENT_COLOR = 0.5f;
	
	private const float INGAME_TEXT_BASE_COLORVALUE = 0.7647059f;

	private const float SCROLL_EDGE_PADDING = 24f;

	private const float SCROLL_RUBBERBAND_LENGTH = 136f;
	
	/// <summary>
	/// CUTSCENE_SCROLL_VELOCITY, 256, is half of this cap, 512.
	/// </summary>
	private const float MAX_SCROLL_VELOCITY = 512f;

	private const float RAATREE_WRAP_OFFSET = 4590f;
	private const float GRAVEYARD_CHURCH_WRAP_OFFSET = 2048f;
	
	/// <summary>
	/// Each flag is a separate bit (1, 2, 4, 8), so flags combine with OR and are tested with AND.
	/// For example, UP | RIGHT = 9, and 9 &amp; KEYINPUTFLAG_DOWN = 0. All four together make 15.
	/// </summary>
	private const int KEYINPUTFLAG_UP = 1;
	private const int KEYINPUTFLAG_DOWN = 2;
	private const int KEYINPUTFLAG_LEFT = 4;
	private const int KEYINPUTFLAG_RIGHT = 8;
	
	private const float MAX_WALKINGSPEED = 8192f;
	/// <summary>
	/// These are factors relative to NORMAL at 1: SLOW is 70% of it and FAST is 140%.
	/// </summary>
	private const float WALKINGSPEED_SLOW = 0.7f;
	private const float WALKINGSPEED_NORMAL = 1f;
	private const float WALKINGSPEED_FAST = 1.4f;
	
	/// <summary>
	/// One constant is in seconds by name (0.8), the other in scroll units (128).
	/// </summary>
	private const float BASE_TIME_BETWEEN_STEPSOUNDS = 0.8f;
	private const float BASE_SCROLL_BETWEEN_STEPSOUNDS = 128f;

	private const float CUTSCENE_SCROLL_VELOCITY = 256f;

	private const float GAMECAMERA_DISABLE_OFFSET_Z = -1024f;

	/// <summary>
	/// Public, so other classes can read them as SGGameLogic.COMPANION_BASE_ALPHA and so on; the
	/// other constants here are visible only inside SGGameLogic. By value, the menu alpha (0.2) is
	/// below the highlight alpha (0.4), which is below the base alpha (0.5).
	/// </summary>
	public const float COMPANION_BASE_ALPHA = 0.5f;
	public const float COMPANION_MENU_BASE_ALPHA = 0.2f;
	public const float COMPANION_HIGHLIGHT_ALPHA = 0.4f;
	public const float COMPANION_HIGHLIGHT_SCALEFACTOR = 0.1f;
	public const float COMPANION_TEXT_BASE_COLORVALUE = 0.75f;
	public const float COMPANION_TEXT_DEFAULT_Z = -319.2f;

	/// <summary>
	/// These two are also public.
	/// </summary>
	public const float COMPANION_BUTTON_THRESHOLD_Y = 220f;
	public const float COMPANION_UPDATE_GAMEVIEW_TOTALTIME = 0.5f;
	
	/// <summary>
	/// VIGNETTETYPE_NONE and COLORCORRECTTYPE_NONE are both 0, the default value of an int. A type
	/// field that is never assigned therefore reads as "none".
	/// </summary>
	private const int VIGNETTETYPE_NONE = 0;
	private const int VIGNETTETYPE_DEFAULT = 1;
	private const int VIGNETTETYPE_PROLOGUE = 2;
	private const int VIGNETTETYPE_RAAWOODS = 3;
	private const int VIGNETTETYPE_SUMMER = 4;

	private const float VIGNETTE_DEFAULT_INTENSITY = 4.5f;
	
	private const int COLORCORRECTTYPE_NONE = 0;
	private const int COLORCORRECTTYPE_DEFAULT = 1;

	private const float PATHUI_ANIM_TOTALTIME = 3.6666667f;
	
	// GameObjects
	private bool m_bForceNoScroll;
	/// <summary>
	/// Like every bool field here, these start false.
	/// </summary>
	private bool m_bInteractableMode;
	private bool m_bFirstFrameOfInteractableMode;

	private float m_fTimeSinceTouchRelease;
	private bool m_bLastFrameTouchInProgress;

	/// <summary>
	/// The offset is kept for the current frame and for the last frame, so the change between two
	/// frames can be computed from the pair.
	/// </summary>
	private float m_fScrollVelocityX;
	private float m_fCurrentScrollOffsetX;
	private float m_fLastFrameScrollOffsetX;

	/// <summary>
	/// There is a begin and an end value for each side, four floats in all.
	/// SCROLL_RUBBERBAND_LENGTH, 136, is the constant whose name matches them.
	/// </summary>
	private float m_fCurrentLeftRubberBandEnd;
	private float m_fCurrentRightRubberBandEnd;
	private float m_fCurrentLeftRubberBandBegin;
	private float m_fCurrentRightRubberBandBegin;

	/// <summary>
	/// Ints for the current frame and the last frame, able to hold any OR of the KEYINPUTFLAG bits
	/// from 0 to 15.
	/// </summary>
	private int m_nCurrentKeyInput;
	private int m_nLastFrameKeyInput;

	private float m_fWalkingCycleValue;
	private float m_fWalkingSpeedScaler;
	private float m_fCurrentWalkingSpeed;
	private float m_fCurrentWalkingHeight;
	private float m_fWalkingRotationValue;
	private float m_fWalkingRotateDuration;
	private float m_fHorizontalKeyInputDuration;
	private float m_fTimeSinceHorizontalKeyInput;

	private int m_nCurrentWalkIndex;
	private int m_nCurrentRunningIndex;
	private float m_fTimeSinceLastStepSound;
	private float m_fScrollSinceLastStepSound;

	private float m_fCutsceneScrollMinTime;
	private float m_fCutsceneScrollTotalTime;
	private float m_fCutsceneScrollCurrentTime;
	private float m_fCutsceneStartScrollOffsetX;
	private float m_fCutsceneTargetScrollOffsetX;

	private float m_fSceneFlickerTimer;

	/// <summary>
	/// X, Y and rotation each have their own timer, target value and current value. The target and
	/// current values start at 0.
	/// </summary>
	private float m_fGameWorldShakeXTimer;
	private float m_fGameWorldShakeYTimer;
	private float m_fGameWorldShakeRotateTimer;
	private float m_fGameWorldTargetShakeX;
	private float m_fGameWorldTargetShakeY;
	private float m_fGameWorldCurrentShakeX;
	private float m_fGameWorldCurrentShakeY;
	private float m_fGameWorldTargetRotation;
	private float m_fGameWorldCurrentRotation;

	/// <summary>
	/// The camera reference and the orthographic size beside it are separate fields.
	/// </summary>
	private Camera m_hGameCamera;
	private float m_fGameCameraOrthoSize;

	private SGMainMenu m_hMainMenu;
	private SGCompanion m_hCompanion;
	
	private bool m_bCompanionShow;
	private bool m_bCompanionActive;
	
	private float m_fCompanionFlickerTimer;
	
	private float m_fCompanionTransitionValue;
	private bool m_bCompanionTransitionInProgress;

	private float m_fCurrentGameViewBlurSize;
	private float m_fCurrentGameViewFadeValue;
	
	private SGNoise m_hNoise;
	private SGScreenCursor m_hScreenCursor;

	/// <summary>
	/// SGGameUtils.SGGameObject is the type used for these and the other object handles.
	/// </summary>
	private SGGameUtils.SGGameObject m_hLoading;
	private SGGameUtils.SGGameObject m_hGameWorld;
	private SGGameUtils.SGGameObject m_hPortalWorld;

	private bool m_bWhiteBlindMode;
	private bool m_bWhiteBlindFadeDuringIntro;
	private SGGameUtils.SGGameObject m_hUpperBlind;
	private SGGameUtils.SGGameObject m_hLowerBlind;

	private float m_fGameViewRotation;
	private float m_fGameViewLookAroundScaler;

	private SGGameUtils.SGGameObject m_hGameViewInst;

	private float m_fVignetteBaseIntensity;
	private float m_fVignetteCurrentIntensity;
	private float m_fVignetteInitialBlur;
	private float m_fVignetteInitialBlurSpread;
	
	/// <summary>
	/// There are five post-effect script instances, one per effect type. Like the other private
	/// references, they start null.
	/// </summary>
	private SGPostVignette VignettingScriptInst;
	private SGPostFastBlur BlurScriptInst;
	private SGPostFastBloom BloomScriptInst;
	private SGPostFisheye FisheyeScriptInst;
	private SGPostColorCorrection ColorCorrectionScriptInst;
	
	private float m_fPathForwardUIAnimTime;

	private SGGameUtils.SGGameObject m_hPathForwardUI;
	private SGGameUtils.SGGameObject m_hPathReverseUI;
	
	/// <summary>
	/// A transition-data field and a 2D transition animation, both nested types from SGGameUtils.
	/// </summary>
	private SGGameUtils.SGTransitionData m_hPathUIStateTransition;
	private SGGameUtils.SGTransitionAnimation2D m_hPathUITransitionAnimation2D;

	/// <summary>
	/// SCENEMATERIAL_COUNT, 43, is the constant whose name matches this array. SCENEMATERIAL_
	/// indices 0 to 42 stay in range only if the array is at least that long.
	/// </summary>
	private SGSceneMaterial[] m_hSceneMaterialArray;

	/// <summary>
	/// This is the only field with an explicit initializer, and false is also its default. Being
	/// public, other scripts can read it.
	/// </summary>
	public bool m_bScriptInitiated = false;
}
