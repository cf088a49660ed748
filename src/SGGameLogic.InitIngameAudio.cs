public partial class SGGameLogic : UnityEngine.MonoBehaviour {
/// <summary>
/// Registers four audio categories on the shared GameUtils.AudioHandler, then pairs each in-game
/// sound id with a clip name and a category. Every entry has the form AddAudio(id, category,
/// clipName), sometimes with a fourth bool argument. The method returns nothing and keeps no state
/// of its own. Everything it sets up is held by the handler, so the pairings made here are the only
/// link between an SGGameLogic id and its clip string.
/// </summary>
private void InitIngameAudio() {
// The numbers 101 to 104 are added as categories before any AddAudio call names one of them as its
// second argument. Each of these four numbers therefore already exists as a category when an entry
// refers to it. Changing or removing one of these four lines means revisiting every AddAudio call
// that passes that number. Category 101 is used further down only by the eighteen companion
// entries at the end.
GameUtils.AudioHandler.AddAudioCategory(101);
// Category 102 receives every entry whose clip name starts with "music_": the four literal-id
// entries just below and the eleven constant-id entries that follow.
GameUtils.AudioHandler.AddAudioCategory(102);
// Category 103 receives the seven entries whose clip names start with "ambience_", from SFX-free
// MUSIC_AMBIENCE_WOODS through MUSIC_AMBIENCE_INSIDEBOX.
GameUtils.AudioHandler.AddAudioCategory(103);
// Category 104 receives every sound-effect entry from SFX_WALK_01 through SFX_KILN_MOVE_LOWERLOCK,
// including the three loops, with one exception. SFX_CHANGE_CONVERSATION_TEXT passes -1 instead.
GameUtils.AudioHandler.AddAudioCategory(104);
// The first four music entries pass the literal numbers 101 to 104 in the id slot, where all later
// entries use SGGameLogic constants. All four go to category 102. The equal numbers in the id slot
// and the category slot are not tied to each other by this code, so editing the category lines
// above does not renumber these ids.
GameUtils.AudioHandler.AddAudio(101, 102, "music_intro", true);
GameUtils.AudioHandler.AddAudio(102, 102, "music_stina", true);
GameUtils.AudioHandler.AddAudio(103, 102, "music_steal_intro", true);
GameUtils.AudioHandler.AddAudio(104, 102, "music_steal", true);
// From here on, every id is an SGGameLogic constant whose numeric value is set where the constant
// is declared. This method only pairs each constant with a clip name and a category. Clip names
// here often differ from the constant name: MUSIC_RAA maps to "music_beforeraa" and MUSIC_OPENGATE
// to "music_aftercellar".
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_RAA, 102, "music_beforeraa", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_SCARYDOLL, 102, "music_doll", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_HUNT_OF_MYLINGS, 102, "music_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_NIGHTRAVN, 102, "music_beforeraven", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_OPENGATE, 102, "music_aftercellar", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_CHURCH, 102, "music_church", true);
// MUSIC_GRIM and MUSIC_PORTAL are the only two music entries called without the fourth argument,
// so they take whatever default AddAudio declares for it. Every other music entry, before and
// after these two, passes true explicitly.
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_GRIM, 102, "music_grim");
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_PORTAL, 102, "music_portal");
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_CREDITS, 102, "music_credits", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_FUTUREMESSAGE, 102, "music_almsten", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_SECOND_CREDITS, 102, "music_altcredits", true);
// Of the seven ambience entries, woods, river, windmill and cellar omit the fourth argument, while
// tree, summer and inside-box pass true. When adding another ambience, choose deliberately,
// because the value used when it is omitted is decided inside AddAudio, not here.
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_AMBIENCE_WOODS, 103, "ambience_woods");
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_AMBIENCE_RIVER, 103, "ambience_river");
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_AMBIENCE_WINDMILL, 103, "ambience_windmill");
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_AMBIENCE_RAATREE, 103, "ambience_tree", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_AMBIENCE_CELLAR, 103, "ambience_cellar");
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_AMBIENCE_SUMMER, 103, "ambience_summer", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.MUSIC_AMBIENCE_INSIDEBOX, 103, "ambience_box", true);
// The six walking ids and eight running ids are written out one call each with explicit constants
// rather than built in a loop. Nothing here therefore requires them to be consecutive numbers.
// Their clip names follow a two-digit "_NN" pattern, and none of these fourteen entries passes the
// fourth argument.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WALK_01, 104, "step_01");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WALK_02, 104, "step_02");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WALK_03, 104, "step_03");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WALK_04, 104, "step_04");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WALK_05, 104, "step_05");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WALK_06, 104, "step_06");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNNING_01, 104, "run_01");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNNING_02, 104, "run_02");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNNING_03, 104, "run_03");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNNING_04, 104, "run_04");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNNING_05, 104, "run_05");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNNING_06, 104, "run_06");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNNING_07, 104, "run_07");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNNING_08, 104, "run_08");
// Clip names do not have to match the id constant names. SFX_RIVERHORSE_OUTRO_MYLING maps to
// "myling_outro" and SFX_RIVERHORSE_FLY_BIRD_FLY maps to "bird_appear". To find the clip behind an
// id, read the string on its line instead of deriving it from the constant.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CHARIOT_GHOST, 104, "chariot_ghost", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WINDMILL_GHOST, 104, "windmill_ghost", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_INTRO_KEY, 104, "horse_key_intro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_INTRO_MYLING_01, 104, "horse_myling01_intro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_INTRO_MYLING_02, 104, "horse_myling02_intro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_INTRO_MYLING_03, 104, "horse_myling03_intro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_INTRO_MYLING_04, 104, "horse_myling04_intro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_OUTRO_KEY, 104, "horse_key_outro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_OUTRO_MYLING, 104, "myling_outro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_OUTRO_PURPLEMYLING_01, 104, "myling01_purple", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_OUTRO_PURPLEMYLING_02, 104, "myling02_purple", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_OUTRO_PURPLEMYLING_03, 104, "myling03_purple", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_OUTRO_PURPLEMYLING_04, 104, "myling04_purple", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_BREATH, 104, "horse_breath", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RIVERHORSE_FLY_BIRD_FLY, 104, "bird_appear", true);
// Four separate ids, SFX_MYLING_VOICE_01 to _04, are each bound to the same clip name
// "near_myling". Each id is still passed on its own line, so callers can refer to any of the four
// independently. The same clip name appears once more near the end with category 101.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_VOICE_01, 104, "near_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_VOICE_02, 104, "near_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_VOICE_03, 104, "near_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_VOICE_04, 104, "near_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_CATCH, 104, "tap_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_HOLD, 104, "hold_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_ESCAPE, 104, "release_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_RETURN, 104, "myling_return", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_STONE_MOVE, 104, "stone_raise", true);
// The four stone-outro ids get their own numbered clips in the listed order: RAA to stone01_black,
// HORSE to stone02_black, MYLING to stone03_black and RAVN to stone04_black. ALLSTONES gets
// "stoneall_black". Each call names both id and clip, so reordering these lines does not change
// any pairing.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_STONEOUTRO_RAA, 104, "stone01_black", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_STONEOUTRO_HORSE, 104, "stone02_black", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_STONEOUTRO_MYLING, 104, "stone03_black", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_STONEOUTRO_RAVN, 104, "stone04_black", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_STONEOUTRO_ALLSTONES, 104, "stoneall_black", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_STONEOUTRO_EFFECT, 104, "stone_done", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_STONEOUTRO_SHAKE, 104, "stone_sink", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRAVEYARD_CHURCHDOORS_OPEN, 104, "church_doors", true);
// The key, chariot and windmill entries through SFX_WINDMILL_WHEEL_06 call AddAudio without the
// fourth argument. The exception is the three gate entries in the middle, SFX_GATE_UNLOCK,
// SFX_GATE_LOCK_DISAPPEAR and SFX_GATE_OPEN, which pass true.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KEY_TOUCH, 104, "tap_key");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KEY_HOLD, 104, "hold_key");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KEY_RELEASE, 104, "release_key");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GATE_UNLOCK, 104, "key_unlock", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GATE_LOCK_DISAPPEAR, 104, "lock_crush", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GATE_OPEN, 104, "gate_open", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CHARIOT_TOUCH, 104, "tap_chariot");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CHARIOT_MOVE, 104, "chariot");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WINDMILL_WINGS, 104, "millwing");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WINDMILL_WHEEL_01, 104, "millwheel_01");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WINDMILL_WHEEL_02, 104, "millwheel_02");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WINDMILL_WHEEL_03, 104, "millwheel_03");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WINDMILL_WHEEL_04, 104, "millwheel_04");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WINDMILL_WHEEL_05, 104, "millwheel_05");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_WINDMILL_WHEEL_06, 104, "millwheel_06");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_APPEAR, 104, "grim_appear", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_DEFEATED, 104, "grim_defeat", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HEARTBEAT, 104, "heart_beat", true);
// The eight heart-hit ids map to tap_heart_01 through tap_heart_08 on separate lines. Unlike the
// logo-letter loop further down, adding a ninth needs both a new constant and a new call here.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HITHEART_01, 104, "tap_heart_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HITHEART_02, 104, "tap_heart_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HITHEART_03, 104, "tap_heart_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HITHEART_04, 104, "tap_heart_04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HITHEART_05, 104, "tap_heart_05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HITHEART_06, 104, "tap_heart_06", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HITHEART_07, 104, "tap_heart_07", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIM_HITHEART_08, 104, "tap_heart_08", true);
// The raven entries mix naming styles: SFX_NIGHTRAVN_RISE maps to "raven_pitch" and the interact
// ids map to "tap_raven_NN". All of them pass true.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_AWAKEN, 104, "awake_raven", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_RISE, 104, "raven_pitch", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_KEY_APPEAR, 104, "raven_key", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_WINGFLAP_01, 104, "raven_flap_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_WINGFLAP_02, 104, "raven_flap_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_WINGFLAP_03, 104, "raven_flap_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_INTERACT_01, 104, "tap_raven_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_INTERACT_02, 104, "tap_raven_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_INTERACT_03, 104, "tap_raven_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_INTERACT_04, 104, "tap_raven_04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAA_PATHWALK, 104, "raa_transition", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAA_PUZZLE_APPEAR, 104, "raa_appear", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAA_OPEN_EYES, 104, "raaeyes", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAA_SCARYFACE, 104, "raascare", true);
// Both owl song ids and the owl completion id pass true and go to category 104, like the
// tree-puzzle entries after them.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_OWL_SING_01, 104, "owl01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_OWL_SING_02, 104, "owl02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_OWL_SING_COMPLETE, 104, "owl_complete", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_CORRECT, 104, "tree_correct", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_WRONG, 104, "tree_wrong", true);
// The five loop ids map to "treepuzzleloopNN" with no underscore before the number, unlike most
// other numbered clips in this method.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_LOOP_01, 104, "treepuzzleloop01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_LOOP_02, 104, "treepuzzleloop02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_LOOP_03, 104, "treepuzzleloop03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_LOOP_04, 104, "treepuzzleloop04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_LOOP_05, 104, "treepuzzleloop05", true);
// The twenty-one SFX_RAATREE_PUZZLE_SING ids are written out one by one because their clip names
// follow no numeric pattern a loop could build. Several names join more than one tree and wrong
// label with underscores; SING_03, for example, uses a name listing three such labels. Each id
// still maps to exactly one clip name.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_01, 104, "tree01_correct", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_02, 104, "tree01_wrong01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_03, 104, "tree01_wrong02_tree03_wrong06_tree02_wrong05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_04, 104, "tree02_correct", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_05, 104, "tree02_wrong01_tree03_wrong05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_06, 104, "tree02_wrong02_tree05_wrong06", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_07, 104, "tree02_wrong03_tree05_wrong02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_08, 104, "tree03_correct_tree05_wrong03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_09, 104, "tree03_wrong01_tree05_wrong04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_10, 104, "tree03_wrong02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_11, 104, "tree03_wrong03_tree01_wrong03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_12, 104, "tree03_wrong04_tree02_wrong04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_13, 104, "tree04_correct_tree05_wrong01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_14, 104, "tree04_wrong01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_15, 104, "tree04_wrong02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_16, 104, "tree04_wrong03_tree05_wrong05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_17, 104, "tree04_wrong04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_18, 104, "tree04_wrong05_tree01_wrong04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_19, 104, "tree04_wrong06", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_20, 104, "tree05_correct", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAATREE_PUZZLE_SING_21, 104, "tree05_wrong07", true);
// The four doll tick ids map to dollspin_01 through dollspin_04 and all pass true.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_SCARYDOLL_TICK_01, 104, "dollspin_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_SCARYDOLL_TICK_02, 104, "dollspin_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_SCARYDOLL_TICK_03, 104, "dollspin_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_SCARYDOLL_TICK_04, 104, "dollspin_04", true);
// The six RAAWOODS walking steps pass true. The plain walking steps at the top and the cellar
// steps below omit the fourth argument, so footstep groups do not share one setting.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_WALK_01, 104, "treestep_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_WALK_02, 104, "treestep_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_WALK_03, 104, "treestep_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_WALK_04, 104, "treestep_04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_WALK_05, 104, "treestep_05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_WALK_06, 104, "treestep_06", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_INTRO, 104, "tree_door", true);
// The blood, leaves, key and water outro entries each use a short clip name unrelated to the
// RAAWOODS prefix, such as "blood" and "waterkey".
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_OUTRO_BLOOD, 104, "blood", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_OUTRO_LEAVES, 104, "leaves", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_OUTRO_KEY, 104, "key_tree_appear", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RAAWOODS_OUTRO_WATER, 104, "waterkey", true);
// SFX_CHANGE_CONVERSATION_TEXT is the only entry whose category argument is -1 rather than one of
// the four numbers added at the top. What AddAudio does with a category number that was never
// added is decided inside AddAudio. This entry also omits the fourth argument.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CHANGE_CONVERSATION_TEXT, -1, "tap_text");
// nPartIndex drives both the id offset and the clip number in the loop below. Starting at 0 makes
// the first registered id SFX_LOGOLETTER_PART_01 itself.
int nPartIndex = 0;
// The bound of 25 registers ids SFX_LOGOLETTER_PART_01 + 0 through SFX_LOGOLETTER_PART_01 + 24.
// Because those ids are computed by addition, this relies on the 25 logo-letter constants being
// consecutive integers that start at SFX_LOGOLETTER_PART_01.
while (nPartIndex < 25) {
// The clip number is nPartIndex + 1 formatted with "d2", which pads it to two digits. For example,
// nPartIndex = 0 gives "logo01", nPartIndex = 8 gives "logo09" and nPartIndex = 24 gives "logo25".
// The id offset and the clip number always differ by exactly one.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_LOGOLETTER_PART_01 + nPartIndex, 104, "logo" + (nPartIndex + 1).ToString("d2"), true);
// The increment follows the AddAudio call, so the last pass runs with nPartIndex = 24 and the loop
// ends when it reaches 25. The variable is not read again after the loop.
nPartIndex++;
}
// The logo loop clip is registered separately, after all 25 parts, under its own constant and not
// as offset 25 from SFX_LOGOLETTER_PART_01.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_LOGOLETTER_LOOP, 104, "logo_loop", true);
// The runestone entries and the fire touch, hold and release entries omit the fourth argument. The
// fire tease, hatch and hatch-block entries that follow pass true.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_TOUCH, 104, "runestone_touch");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_MAINTRACK, 104, "runestone");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_SYMBOL_01, 104, "runesymbol_01");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_SYMBOL_02, 104, "runesymbol_02");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_SYMBOL_03, 104, "runesymbol_03");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_SYMBOL_04, 104, "runesymbol_04");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_SYMBOL_05, 104, "runesymbol_05");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_SYMBOL_06, 104, "runesymbol_06");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNESTONE_SYMBOL_07, 104, "runesymbol_07");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_TOUCH, 104, "tap_fire");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_HOLD, 104, "hold_fire");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_RELEASE, 104, "release_fire");
// The four tease ids map to irrbloss01 through irrbloss04. The loop and done ids take the same
// stem with "loop" and "done" appended.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_TEASE_01, 104, "irrbloss01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_TEASE_02, 104, "irrbloss02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_TEASE_03, 104, "irrbloss03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_TEASE_04, 104, "irrbloss04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_TEASE_LOOP, 104, "irrblossloop", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FIRE_TEASE_DONE, 104, "irrblossdone", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_HATCH_OPEN, 104, "hatch_done", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_HATCHBLOCK_MOVE, 104, "hatch", true);
// The six cellar walking steps and six ladder steps omit the fourth argument, like the plain
// walking and running steps near the top.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_WALK_01, 104, "cellarstep_01");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_WALK_02, 104, "cellarstep_02");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_WALK_03, 104, "cellarstep_03");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_WALK_04, 104, "cellarstep_04");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_WALK_05, 104, "cellarstep_05");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_WALK_06, 104, "cellarstep_06");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_CLIMB_01, 104, "ladderstep_01");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_CLIMB_02, 104, "ladderstep_02");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_CLIMB_03, 104, "ladderstep_03");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_CLIMB_04, 104, "ladderstep_04");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_CLIMB_05, 104, "ladderstep_05");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CELLAR_CLIMB_06, 104, "ladderstep_06");
// The raven fly-away and three raven loop entries pass true, like the earlier raven entries, even
// though they are registered far from them.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_FLYAWAY, 104, "ravendone", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_01, 104, "ravenloop_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_02, 104, "ravenloop_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_03, 104, "ravenloop_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_CHURCH_ROTATE_360, 104, "pastgate", true);
// SFX_GRIMFINALE_SLIME omits the fourth argument, while its neighbours SFX_CHURCH_ROTATE_360 and
// SFX_PORTAL_WARP pass true.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIMFINALE_SLIME, 104, "blackslime");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_WARP, 104, "portaltransition", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_TUNNEL, 104, "portal_text", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_OUTRO, 104, "portal_outro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_OUTRO_LOOP, 104, "portal_outroloop", true);
// The five portal outro text ids map to portal_outroword_01 through _05 one by one, with no loop.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_OUTRO_TEXT_01, 104, "portal_outroword_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_OUTRO_TEXT_02, 104, "portal_outroword_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_OUTRO_TEXT_03, 104, "portal_outroword_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_OUTRO_TEXT_04, 104, "portal_outroword_04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTAL_OUTRO_TEXT_05, 104, "portal_outroword_05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALFACES_01, 104, "faces01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALFACES_02, 104, "faces02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALFACES_EXPLODE, 104, "faces_explode", true);
// The six IQ sequence ids map to iq_tapstar_01 through _06. The wrong, correct and outro ids use
// iq_wrong, iq_correct and iq_cubespin.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_SEQUENCE_01, 104, "iq_tapstar_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_SEQUENCE_02, 104, "iq_tapstar_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_SEQUENCE_03, 104, "iq_tapstar_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_SEQUENCE_04, 104, "iq_tapstar_04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_SEQUENCE_05, 104, "iq_tapstar_05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_SEQUENCE_06, 104, "iq_tapstar_06", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_WRONG_SEQUENCE, 104, "iq_wrong", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_CORRECT_SEQUENCE, 104, "iq_correct", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALIQ_OUTRO, 104, "iq_cubespin", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_SHOT_01, 104, "shoot_shot01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_SHOT_02, 104, "shoot_shot02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_SHOT_03, 104, "shoot_shot03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_SHOT_04, 104, "shoot_shot04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_NOSPAWN, 104, "shoot_nospawn", true);
// The word "hit" is in the id of SFX_PORTALSHOOT_HIT but in the clip of SFX_PORTALSHOOT_EXPLODE.
// HIT maps to "shoot_pyramid" and EXPLODE maps to "shoot_hit", and the pairing is exactly what
// these two lines state.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_HIT, 104, "shoot_pyramid", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_EXPLODE, 104, "shoot_hit", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_OUTRO, 104, "shoot_outro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALSHOOT_WINGS, 104, "shoot_wings", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALKOSMO_TICK_01, 104, "kosmo_rotate01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALKOSMO_TICK_02, 104, "kosmo_rotate02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALKOSMO_TICK_03, 104, "kosmo_rotate03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALKOSMO_TICK_04, 104, "kosmo_rotate04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALKOSMO_SYMBOL, 104, "kosmo_sprite", true);
// REPEL maps to "kosmo_wrong" and ATTRACT to "kosmo_right". Keep this pairing in mind when tracing
// which id plays which clip.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALKOSMO_REPEL, 104, "kosmo_wrong", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALKOSMO_ATTRACT, 104, "kosmo_right", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALKOSMO_OUTRO, 104, "kosmo_outro", true);
// The goat loop, morph, outro and five change ids all pass true and go to category 104.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALGOAT_LOOP, 104, "goat_loop", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALGOAT_MORPH, 104, "goat_morph", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALGOAT_OUTRO, 104, "goat_outro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALGOAT_CHANGE_01, 104, "goat_change01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALGOAT_CHANGE_02, 104, "goat_change02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALGOAT_CHANGE_03, 104, "goat_change03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALGOAT_CHANGE_04, 104, "goat_change04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PORTALGOAT_CHANGE_05, 104, "goat_change05", true);
// The six grass steps pass true, unlike the cellar and plain walking steps, which omit the fourth
// argument.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRASS_WALK_01, 104, "grass_step_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRASS_WALK_02, 104, "grass_step_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRASS_WALK_03, 104, "grass_step_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRASS_WALK_04, 104, "grass_step_04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRASS_WALK_05, 104, "grass_step_05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRASS_WALK_06, 104, "grass_step_06", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTURE_NEAR_STINA, 104, "stina_near", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTURE_FOUND_STINA, 104, "stina_blood", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_INTRO, 104, "almsten_intro", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_OUTRO, 104, "almsten_outro", true);
// The six talk ids map to almstentalk_01 through _06, and the three disturbance ids map to clip
// names starting with "credits_disturbance_".
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_TALK_01, 104, "almstentalk_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_TALK_02, 104, "almstentalk_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_TALK_03, 104, "almstentalk_03", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_TALK_04, 104, "almstentalk_04", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_TALK_05, 104, "almstentalk_05", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_TALK_06, 104, "almstentalk_06", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_DISTURBANCE_01, 104, "credits_disturbance_01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_DISTURBANCE_02, 104, "credits_disturbance_02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREMESSAGE_DISTURBANCE_03, 104, "credits_disturbance_03", true);
// Every box entry from SFX_FUTUREBOX_OPEN through SFX_FUTUREBOX_OUTRO omits the fourth argument.
// The outro id maps to the clip name "knife".
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_OPEN, 104, "box_open");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_CODE, 104, "box_shape");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SCROLL, 104, "box_paper");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SNAP_01, 104, "box_snap01");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SNAP_02, 104, "box_snap02");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SNAP_03, 104, "box_snap03");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SNAP_04, 104, "box_snap04");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SNAP_05, 104, "box_snap05");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SNAP_06, 104, "box_snap06");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SNAP_07, 104, "box_snap07");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_SNAP_08, 104, "box_snap08");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_ROTATE_01, 104, "box_rotate01");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_ROTATE_02, 104, "box_rotate02");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_ROTATE_03, 104, "box_rotate03");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_ROTATE_04, 104, "box_rotate04");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_FUTUREBOX_OUTRO, 104, "knife");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_TEASE_01, 104, "myling_tease01", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_TEASE_02, 104, "myling_tease02", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_MYLING_TEASE_03, 104, "myling_tease03", true);
// The six jingle ids pass true and go to category 104. "jingle_myling" is registered again near
// the end under a companion id.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_JINGLE_RAA_ENTERS_TREE, 104, "jingle_raatotree", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_JINGLE_OWLPUZZLE_COMPLETE, 104, "jingle_tree", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_JINGLE_RIVERHORSE_RETREAT, 104, "jingle_horsesink", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_JINGLE_FOUND_NEW_MYLING, 104, "jingle_myling", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_JINGLE_FLOWERPATH, 104, "jingle_flower", true);
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_JINGLE_CELLAR, 104, "jingle_cellar", true);
// From here, clip names carry an "added/" prefix, and the companion entries carry
// "added/companion/". The prefix is part of the clip name string passed to AddAudio, so it must be
// kept when an entry is copied or renamed. None of the calls from here through
// SFX_KILN_MOVE_LOWERLOCK passes the fourth argument.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_SCREENCURSOR_PRESS, 104, "added/cursor_press");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_SCREENCURSOR_RELEASE, 104, "added/cursor_release");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_PATH_TRANSITION, 104, "added/transition_swoosh");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNEPUZZLE_SELECT, 104, "added/runepuzzle_select");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNEPUZZLE_DESELECT, 104, "added/runepuzzle_deselect");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RUNEPUZZLE_CORRECT, 104, "added/runepuzzle_correct");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KILNKEY_PRESS, 104, "added/kilnkey_press");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KILNKEY_RELEASE, 104, "added/kilnkey_release");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KILNLOCK_HIT, 104, "added/kilnlock_hit");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KILNHATCH_MOVE, 104, "added/kilnhatch_loop");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KILNHATCH_HIT, 104, "added/kilnhatch_hit");
// The upper-lock and lower-lock ids share the clip name "added/kilnlock_loop", the same
// one-clip-many-ids pattern used for the myling voices.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KILN_MOVE_UPPERLOCK, 104, "added/kilnlock_loop");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_KILN_MOVE_LOWERLOCK, 104, "added/kilnlock_loop");
// The number is built as "added/crush0" + (i + 1), with a hard-coded zero: i = 0 gives
// "added/crush01" and i = 5 gives "added/crush06". This stays two digits only while i + 1 is below
// 10. The ids rely on SFX_GRIMFINALE_CLUSTERCRUSH_01 plus 0 to 5 being consecutive. This loop
// passes true.
for (int i=0; i<6; i++) GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_GRIMFINALE_CLUSTERCRUSH_01+i, 104, "added/crush0"+(i+1), true);
// Here ToString("d2") pads the number, so i = 0 gives "added/woodsound_01" and i = 9 gives
// "added/woodsound_10". Ten consecutive ids from SFX_RANDOM_WOODSOUND_01 are assumed. Unlike the
// crush loop, no fourth argument is passed.
for (int i=0; i<10; i++) GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_RANDOM_WOODSOUND_01+i, 104, "added/woodsound_"+(i+1).ToString("d2"));
// The eighteen companion entries are the only ones that use category 101, and none passes the
// fourth argument.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_MAINMENU, 101, "added/companion/hide_menu");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_SHOW, 101, "added/companion/pause");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_HIDE, 101, "added/companion/resume");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_PUSH_BUTTON, 101, "added/companion/button");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_SWITCHPAGE, 101, "added/companion/page_turn");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_LOGIN_DENIED, 101, "added/companion/loginfailed");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_LOGIN_SUCCESS, 101, "added/companion/loginsuccess");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_LOGIN_IN_PROGRESS, 101, "added/companion/loading");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_LOGIN_CHARBYCHAR, 101, "added/companion/charbychar");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_MOUSEOVER_DEFAULT, 101, "added/companion/mouseover");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_MOUSEOVER_ENCYCLOFACT, 101, "added/companion/mouseover_fact");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_MOUSEOVER_JOURNALENTRY, 101, "added/companion/mouseover_journalentry");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_MOUSEOVER_MAP_HIGHLIGHT, 101, "added/companion/mouseover_map");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_MOUSEOVER_MAP_SECRETCODE, 101, "added/companion/mouseover_secretcode");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_REVEAL_HINT, 101, "added/companion/hint_reveal");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_JOURNAL_FIRSTTIME, 101, "added/companion/list");
// These two companion ids reuse "near_myling" and "jingle_myling", which were registered earlier
// under category 104 with true. Here the same names are paired with category 101 and no fourth
// argument, and each pairing belongs to its own id.
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_MYLING_VOICE, 101, "near_myling");
GameUtils.AudioHandler.AddAudio(SGGameLogic.SFX_COMPANION_MYLING_FOUND, 101, "jingle_myling");
}
}
