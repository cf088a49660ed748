/*
 * Supplies a block of static int properties, each of which passes one underscore-prefixed field to
 * UID2ID and returns the int it gets back, so calling code can use an SGT_ name instead of reading
 * the fields directly. The properties come in runs by prefix: encyclopedia facts and about pages,
 * quit-game lines, journal login, selection and note entries, map tooltip headers and
 * descriptions, and hint scenarios with their hints. No getter keeps state or caches a result, so
 * every read makes the UID2ID call again, and the getters put no order on their callers. Adding a
 * key means adding a field and a getter whose names differ only by the SGT prefix.
 */
using UnityEngine;

public partial class SGLocalization : MonoBehaviour {

    /// <summary>
    /// Every getter below follows one pattern: SGT_X returns UID2ID(_X), with X spelled the same on
    /// both sides. The pairing is written out by hand. A copied line that still points at a
    /// different field that exists will compile and quietly return that other field's result. When
    /// adding a key by copying a line, change the suffix in both places. This getter carries the
    /// number 06 in the FACTNAME run.
    /// </summary>
    public static int SGT_ENCYCLOPEDIA_FACTNAME_06{get{return UID2ID(_ENCYCLOPEDIA_FACTNAME_06);}}
    /// <summary>
    /// FACTDESC and FACTTEXT each run from 01 to 06, the same numbers as FACTNAME_06 above. These
    /// getters do nothing to tie a name, a description and a text of one number together, so any
    /// such grouping is done by the code that reads them.
    /// </summary>
    public static int SGT_ENCYCLOPEDIA_FACTDESC_01{get{return UID2ID(_ENCYCLOPEDIA_FACTDESC_01);}}
    public static int SGT_ENCYCLOPEDIA_FACTDESC_02{get{return UID2ID(_ENCYCLOPEDIA_FACTDESC_02);}}
    public static int SGT_ENCYCLOPEDIA_FACTDESC_03{get{return UID2ID(_ENCYCLOPEDIA_FACTDESC_03);}}
    public static int SGT_ENCYCLOPEDIA_FACTDESC_04{get{return UID2ID(_ENCYCLOPEDIA_FACTDESC_04);}}
    public static int SGT_ENCYCLOPEDIA_FACTDESC_05{get{return UID2ID(_ENCYCLOPEDIA_FACTDESC_05);}}
    public static int SGT_ENCYCLOPEDIA_FACTDESC_06{get{return UID2ID(_ENCYCLOPEDIA_FACTDESC_06);}}
    public static int SGT_ENCYCLOPEDIA_FACTTEXT_01{get{return UID2ID(_ENCYCLOPEDIA_FACTTEXT_01);}}
    public static int SGT_ENCYCLOPEDIA_FACTTEXT_02{get{return UID2ID(_ENCYCLOPEDIA_FACTTEXT_02);}}
    public static int SGT_ENCYCLOPEDIA_FACTTEXT_03{get{return UID2ID(_ENCYCLOPEDIA_FACTTEXT_03);}}
    public static int SGT_ENCYCLOPEDIA_FACTTEXT_04{get{return UID2ID(_ENCYCLOPEDIA_FACTTEXT_04);}}
    public static int SGT_ENCYCLOPEDIA_FACTTEXT_05{get{return UID2ID(_ENCYCLOPEDIA_FACTTEXT_05);}}
    public static int SGT_ENCYCLOPEDIA_FACTTEXT_06{get{return UID2ID(_ENCYCLOPEDIA_FACTTEXT_06);}}
    /// <summary>
    /// ABOUT runs from 01 to 04. As with every getter here, each read calls UID2ID again rather
    /// than returning a stored int. A caller that saves the returned value keeps the result from
    /// the moment it read it and will not see any later change in what UID2ID returns.
    /// </summary>
    public static int SGT_ENCYCLOPEDIA_ABOUT_01{get{return UID2ID(_ENCYCLOPEDIA_ABOUT_01);}}
    public static int SGT_ENCYCLOPEDIA_ABOUT_02{get{return UID2ID(_ENCYCLOPEDIA_ABOUT_02);}}
    public static int SGT_ENCYCLOPEDIA_ABOUT_03{get{return UID2ID(_ENCYCLOPEDIA_ABOUT_03);}}
    public static int SGT_ENCYCLOPEDIA_ABOUT_04{get{return UID2ID(_ENCYCLOPEDIA_ABOUT_04);}}
    /// <summary>
    /// QUITGAME runs from 01 to 03. Because these getters, like all the others, are static, they
    /// are read through the class name, for example SGLocalization.SGT_QUITGAME_01. No
    /// SGLocalization reference has to be held to write such a call.
    /// </summary>
    public static int SGT_QUITGAME_01{get{return UID2ID(_QUITGAME_01);}}
    public static int SGT_QUITGAME_02{get{return UID2ID(_QUITGAME_02);}}
    public static int SGT_QUITGAME_03{get{return UID2ID(_QUITGAME_03);}}
    /// <summary>
    /// The three JOURNAL_LOGIN getters return only the int that UID2ID gives for each key. No text
    /// entered by a player passes through them, and they hold nothing between calls.
    /// </summary>
    public static int SGT_JOURNAL_LOGIN_USER{get{return UID2ID(_JOURNAL_LOGIN_USER);}}
    public static int SGT_JOURNAL_LOGIN_PSWD{get{return UID2ID(_JOURNAL_LOGIN_PSWD);}}
    public static int SGT_JOURNAL_LOGIN_SIGNIN{get{return UID2ID(_JOURNAL_LOGIN_SIGNIN);}}
    /// <summary>
    /// JOURNAL_SELECT_TEXT runs from 01 to 05 with no gaps.
    /// </summary>
    public static int SGT_JOURNAL_SELECT_TEXT_01{get{return UID2ID(_JOURNAL_SELECT_TEXT_01);}}
    public static int SGT_JOURNAL_SELECT_TEXT_02{get{return UID2ID(_JOURNAL_SELECT_TEXT_02);}}
    public static int SGT_JOURNAL_SELECT_TEXT_03{get{return UID2ID(_JOURNAL_SELECT_TEXT_03);}}
    public static int SGT_JOURNAL_SELECT_TEXT_04{get{return UID2ID(_JOURNAL_SELECT_TEXT_04);}}
    public static int SGT_JOURNAL_SELECT_TEXT_05{get{return UID2ID(_JOURNAL_SELECT_TEXT_05);}}
    /// <summary>
    /// JOURNAL_NOTES_ENTRY runs from 01 to 95 with no gaps, 95 getters in all, and the suffixes are
    /// zero-padded to two digits below 10. Each one is a separate named property. Code that needs
    /// the entry for a computed number cannot index into this run and must map the number to a
    /// property itself. For example, a note number of 7 has to be turned into
    /// SGT_JOURNAL_NOTES_ENTRY_07 by a switch or a similar table kept by the caller.
    /// </summary>
    public static int SGT_JOURNAL_NOTES_ENTRY_01{get{return UID2ID(_JOURNAL_NOTES_ENTRY_01);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_02{get{return UID2ID(_JOURNAL_NOTES_ENTRY_02);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_03{get{return UID2ID(_JOURNAL_NOTES_ENTRY_03);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_04{get{return UID2ID(_JOURNAL_NOTES_ENTRY_04);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_05{get{return UID2ID(_JOURNAL_NOTES_ENTRY_05);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_06{get{return UID2ID(_JOURNAL_NOTES_ENTRY_06);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_07{get{return UID2ID(_JOURNAL_NOTES_ENTRY_07);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_08{get{return UID2ID(_JOURNAL_NOTES_ENTRY_08);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_09{get{return UID2ID(_JOURNAL_NOTES_ENTRY_09);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_10{get{return UID2ID(_JOURNAL_NOTES_ENTRY_10);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_11{get{return UID2ID(_JOURNAL_NOTES_ENTRY_11);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_12{get{return UID2ID(_JOURNAL_NOTES_ENTRY_12);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_13{get{return UID2ID(_JOURNAL_NOTES_ENTRY_13);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_14{get{return UID2ID(_JOURNAL_NOTES_ENTRY_14);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_15{get{return UID2ID(_JOURNAL_NOTES_ENTRY_15);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_16{get{return UID2ID(_JOURNAL_NOTES_ENTRY_16);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_17{get{return UID2ID(_JOURNAL_NOTES_ENTRY_17);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_18{get{return UID2ID(_JOURNAL_NOTES_ENTRY_18);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_19{get{return UID2ID(_JOURNAL_NOTES_ENTRY_19);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_20{get{return UID2ID(_JOURNAL_NOTES_ENTRY_20);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_21{get{return UID2ID(_JOURNAL_NOTES_ENTRY_21);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_22{get{return UID2ID(_JOURNAL_NOTES_ENTRY_22);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_23{get{return UID2ID(_JOURNAL_NOTES_ENTRY_23);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_24{get{return UID2ID(_JOURNAL_NOTES_ENTRY_24);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_25{get{return UID2ID(_JOURNAL_NOTES_ENTRY_25);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_26{get{return UID2ID(_JOURNAL_NOTES_ENTRY_26);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_27{get{return UID2ID(_JOURNAL_NOTES_ENTRY_27);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_28{get{return UID2ID(_JOURNAL_NOTES_ENTRY_28);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_29{get{return UID2ID(_JOURNAL_NOTES_ENTRY_29);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_30{get{return UID2ID(_JOURNAL_NOTES_ENTRY_30);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_31{get{return UID2ID(_JOURNAL_NOTES_ENTRY_31);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_32{get{return UID2ID(_JOURNAL_NOTES_ENTRY_32);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_33{get{return UID2ID(_JOURNAL_NOTES_ENTRY_33);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_34{get{return UID2ID(_JOURNAL_NOTES_ENTRY_34);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_35{get{return UID2ID(_JOURNAL_NOTES_ENTRY_35);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_36{get{return UID2ID(_JOURNAL_NOTES_ENTRY_36);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_37{get{return UID2ID(_JOURNAL_NOTES_ENTRY_37);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_38{get{return UID2ID(_JOURNAL_NOTES_ENTRY_38);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_39{get{return UID2ID(_JOURNAL_NOTES_ENTRY_39);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_40{get{return UID2ID(_JOURNAL_NOTES_ENTRY_40);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_41{get{return UID2ID(_JOURNAL_NOTES_ENTRY_41);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_42{get{return UID2ID(_JOURNAL_NOTES_ENTRY_42);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_43{get{return UID2ID(_JOURNAL_NOTES_ENTRY_43);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_44{get{return UID2ID(_JOURNAL_NOTES_ENTRY_44);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_45{get{return UID2ID(_JOURNAL_NOTES_ENTRY_45);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_46{get{return UID2ID(_JOURNAL_NOTES_ENTRY_46);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_47{get{return UID2ID(_JOURNAL_NOTES_ENTRY_47);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_48{get{return UID2ID(_JOURNAL_NOTES_ENTRY_48);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_49{get{return UID2ID(_JOURNAL_NOTES_ENTRY_49);}}
    /// <summary>
    /// The run continues in the same form up to 95. A new entry would go after
    /// SGT_JOURNAL_NOTES_ENTRY_95 as SGT_JOURNAL_NOTES_ENTRY_96 reading _JOURNAL_NOTES_ENTRY_96.
    /// That field must exist for the class to compile, because each getter names its field
    /// directly.
    /// </summary>
    public static int SGT_JOURNAL_NOTES_ENTRY_50{get{return UID2ID(_JOURNAL_NOTES_ENTRY_50);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_51{get{return UID2ID(_JOURNAL_NOTES_ENTRY_51);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_52{get{return UID2ID(_JOURNAL_NOTES_ENTRY_52);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_53{get{return UID2ID(_JOURNAL_NOTES_ENTRY_53);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_54{get{return UID2ID(_JOURNAL_NOTES_ENTRY_54);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_55{get{return UID2ID(_JOURNAL_NOTES_ENTRY_55);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_56{get{return UID2ID(_JOURNAL_NOTES_ENTRY_56);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_57{get{return UID2ID(_JOURNAL_NOTES_ENTRY_57);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_58{get{return UID2ID(_JOURNAL_NOTES_ENTRY_58);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_59{get{return UID2ID(_JOURNAL_NOTES_ENTRY_59);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_60{get{return UID2ID(_JOURNAL_NOTES_ENTRY_60);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_61{get{return UID2ID(_JOURNAL_NOTES_ENTRY_61);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_62{get{return UID2ID(_JOURNAL_NOTES_ENTRY_62);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_63{get{return UID2ID(_JOURNAL_NOTES_ENTRY_63);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_64{get{return UID2ID(_JOURNAL_NOTES_ENTRY_64);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_65{get{return UID2ID(_JOURNAL_NOTES_ENTRY_65);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_66{get{return UID2ID(_JOURNAL_NOTES_ENTRY_66);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_67{get{return UID2ID(_JOURNAL_NOTES_ENTRY_67);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_68{get{return UID2ID(_JOURNAL_NOTES_ENTRY_68);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_69{get{return UID2ID(_JOURNAL_NOTES_ENTRY_69);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_70{get{return UID2ID(_JOURNAL_NOTES_ENTRY_70);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_71{get{return UID2ID(_JOURNAL_NOTES_ENTRY_71);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_72{get{return UID2ID(_JOURNAL_NOTES_ENTRY_72);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_73{get{return UID2ID(_JOURNAL_NOTES_ENTRY_73);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_74{get{return UID2ID(_JOURNAL_NOTES_ENTRY_74);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_75{get{return UID2ID(_JOURNAL_NOTES_ENTRY_75);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_76{get{return UID2ID(_JOURNAL_NOTES_ENTRY_76);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_77{get{return UID2ID(_JOURNAL_NOTES_ENTRY_77);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_78{get{return UID2ID(_JOURNAL_NOTES_ENTRY_78);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_79{get{return UID2ID(_JOURNAL_NOTES_ENTRY_79);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_80{get{return UID2ID(_JOURNAL_NOTES_ENTRY_80);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_81{get{return UID2ID(_JOURNAL_NOTES_ENTRY_81);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_82{get{return UID2ID(_JOURNAL_NOTES_ENTRY_82);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_83{get{return UID2ID(_JOURNAL_NOTES_ENTRY_83);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_84{get{return UID2ID(_JOURNAL_NOTES_ENTRY_84);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_85{get{return UID2ID(_JOURNAL_NOTES_ENTRY_85);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_86{get{return UID2ID(_JOURNAL_NOTES_ENTRY_86);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_87{get{return UID2ID(_JOURNAL_NOTES_ENTRY_87);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_88{get{return UID2ID(_JOURNAL_NOTES_ENTRY_88);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_89{get{return UID2ID(_JOURNAL_NOTES_ENTRY_89);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_90{get{return UID2ID(_JOURNAL_NOTES_ENTRY_90);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_91{get{return UID2ID(_JOURNAL_NOTES_ENTRY_91);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_92{get{return UID2ID(_JOURNAL_NOTES_ENTRY_92);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_93{get{return UID2ID(_JOURNAL_NOTES_ENTRY_93);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_94{get{return UID2ID(_JOURNAL_NOTES_ENTRY_94);}}
    public static int SGT_JOURNAL_NOTES_ENTRY_95{get{return UID2ID(_JOURNAL_NOTES_ENTRY_95);}}
    /// <summary>
    /// MAP_TOOLTIP_HEADER runs from 01 to 20. It is followed by MAP_TOOLTIP_DESC over the same 01
    /// to 20 range. The shared number is the only link between a header and a description here, and
    /// the two runs are separate lists. Adding a header therefore needs its own description getter
    /// if callers expect one for every header.
    /// </summary>
    public static int SGT_MAP_TOOLTIP_HEADER_01{get{return UID2ID(_MAP_TOOLTIP_HEADER_01);}}
    public static int SGT_MAP_TOOLTIP_HEADER_02{get{return UID2ID(_MAP_TOOLTIP_HEADER_02);}}
    public static int SGT_MAP_TOOLTIP_HEADER_03{get{return UID2ID(_MAP_TOOLTIP_HEADER_03);}}
    public static int SGT_MAP_TOOLTIP_HEADER_04{get{return UID2ID(_MAP_TOOLTIP_HEADER_04);}}
    public static int SGT_MAP_TOOLTIP_HEADER_05{get{return UID2ID(_MAP_TOOLTIP_HEADER_05);}}
    public static int SGT_MAP_TOOLTIP_HEADER_06{get{return UID2ID(_MAP_TOOLTIP_HEADER_06);}}
    public static int SGT_MAP_TOOLTIP_HEADER_07{get{return UID2ID(_MAP_TOOLTIP_HEADER_07);}}
    public static int SGT_MAP_TOOLTIP_HEADER_08{get{return UID2ID(_MAP_TOOLTIP_HEADER_08);}}
    public static int SGT_MAP_TOOLTIP_HEADER_09{get{return UID2ID(_MAP_TOOLTIP_HEADER_09);}}
    public static int SGT_MAP_TOOLTIP_HEADER_10{get{return UID2ID(_MAP_TOOLTIP_HEADER_10);}}
    public static int SGT_MAP_TOOLTIP_HEADER_11{get{return UID2ID(_MAP_TOOLTIP_HEADER_11);}}
    public static int SGT_MAP_TOOLTIP_HEADER_12{get{return UID2ID(_MAP_TOOLTIP_HEADER_12);}}
    public static int SGT_MAP_TOOLTIP_HEADER_13{get{return UID2ID(_MAP_TOOLTIP_HEADER_13);}}
    public static int SGT_MAP_TOOLTIP_HEADER_14{get{return UID2ID(_MAP_TOOLTIP_HEADER_14);}}
    public static int SGT_MAP_TOOLTIP_HEADER_15{get{return UID2ID(_MAP_TOOLTIP_HEADER_15);}}
    public static int SGT_MAP_TOOLTIP_HEADER_16{get{return UID2ID(_MAP_TOOLTIP_HEADER_16);}}
    public static int SGT_MAP_TOOLTIP_HEADER_17{get{return UID2ID(_MAP_TOOLTIP_HEADER_17);}}
    public static int SGT_MAP_TOOLTIP_HEADER_18{get{return UID2ID(_MAP_TOOLTIP_HEADER_18);}}
    public static int SGT_MAP_TOOLTIP_HEADER_19{get{return UID2ID(_MAP_TOOLTIP_HEADER_19);}}
    public static int SGT_MAP_TOOLTIP_HEADER_20{get{return UID2ID(_MAP_TOOLTIP_HEADER_20);}}
    /// <summary>
    /// MAP_TOOLTIP_DESC has twenty getters, 01 to 20, matching the header count above. Like the
    /// headers, each one reads only its own field through UID2ID.
    /// </summary>
    public static int SGT_MAP_TOOLTIP_DESC_01{get{return UID2ID(_MAP_TOOLTIP_DESC_01);}}
    public static int SGT_MAP_TOOLTIP_DESC_02{get{return UID2ID(_MAP_TOOLTIP_DESC_02);}}
    public static int SGT_MAP_TOOLTIP_DESC_03{get{return UID2ID(_MAP_TOOLTIP_DESC_03);}}
    public static int SGT_MAP_TOOLTIP_DESC_04{get{return UID2ID(_MAP_TOOLTIP_DESC_04);}}
    public static int SGT_MAP_TOOLTIP_DESC_05{get{return UID2ID(_MAP_TOOLTIP_DESC_05);}}
    public static int SGT_MAP_TOOLTIP_DESC_06{get{return UID2ID(_MAP_TOOLTIP_DESC_06);}}
    public static int SGT_MAP_TOOLTIP_DESC_07{get{return UID2ID(_MAP_TOOLTIP_DESC_07);}}
    public static int SGT_MAP_TOOLTIP_DESC_08{get{return UID2ID(_MAP_TOOLTIP_DESC_08);}}
    public static int SGT_MAP_TOOLTIP_DESC_09{get{return UID2ID(_MAP_TOOLTIP_DESC_09);}}
    public static int SGT_MAP_TOOLTIP_DESC_10{get{return UID2ID(_MAP_TOOLTIP_DESC_10);}}
    public static int SGT_MAP_TOOLTIP_DESC_11{get{return UID2ID(_MAP_TOOLTIP_DESC_11);}}
    public static int SGT_MAP_TOOLTIP_DESC_12{get{return UID2ID(_MAP_TOOLTIP_DESC_12);}}
    public static int SGT_MAP_TOOLTIP_DESC_13{get{return UID2ID(_MAP_TOOLTIP_DESC_13);}}
    public static int SGT_MAP_TOOLTIP_DESC_14{get{return UID2ID(_MAP_TOOLTIP_DESC_14);}}
    public static int SGT_MAP_TOOLTIP_DESC_15{get{return UID2ID(_MAP_TOOLTIP_DESC_15);}}
    public static int SGT_MAP_TOOLTIP_DESC_16{get{return UID2ID(_MAP_TOOLTIP_DESC_16);}}
    public static int SGT_MAP_TOOLTIP_DESC_17{get{return UID2ID(_MAP_TOOLTIP_DESC_17);}}
    public static int SGT_MAP_TOOLTIP_DESC_18{get{return UID2ID(_MAP_TOOLTIP_DESC_18);}}
    public static int SGT_MAP_TOOLTIP_DESC_19{get{return UID2ID(_MAP_TOOLTIP_DESC_19);}}
    public static int SGT_MAP_TOOLTIP_DESC_20{get{return UID2ID(_MAP_TOOLTIP_DESC_20);}}
    /// <summary>
    /// HINTSCENARIO runs from 01 to 23, one getter per scenario number. All of them are listed
    /// before any of the per-scenario hint getters that follow.
    /// </summary>
    public static int SGT_HINTSCENARIO_01{get{return UID2ID(_HINTSCENARIO_01);}}
    public static int SGT_HINTSCENARIO_02{get{return UID2ID(_HINTSCENARIO_02);}}
    public static int SGT_HINTSCENARIO_03{get{return UID2ID(_HINTSCENARIO_03);}}
    public static int SGT_HINTSCENARIO_04{get{return UID2ID(_HINTSCENARIO_04);}}
    public static int SGT_HINTSCENARIO_05{get{return UID2ID(_HINTSCENARIO_05);}}
    public static int SGT_HINTSCENARIO_06{get{return UID2ID(_HINTSCENARIO_06);}}
    public static int SGT_HINTSCENARIO_07{get{return UID2ID(_HINTSCENARIO_07);}}
    public static int SGT_HINTSCENARIO_08{get{return UID2ID(_HINTSCENARIO_08);}}
    public static int SGT_HINTSCENARIO_09{get{return UID2ID(_HINTSCENARIO_09);}}
    public static int SGT_HINTSCENARIO_10{get{return UID2ID(_HINTSCENARIO_10);}}
    public static int SGT_HINTSCENARIO_11{get{return UID2ID(_HINTSCENARIO_11);}}
    public static int SGT_HINTSCENARIO_12{get{return UID2ID(_HINTSCENARIO_12);}}
    public static int SGT_HINTSCENARIO_13{get{return UID2ID(_HINTSCENARIO_13);}}
    public static int SGT_HINTSCENARIO_14{get{return UID2ID(_HINTSCENARIO_14);}}
    public static int SGT_HINTSCENARIO_15{get{return UID2ID(_HINTSCENARIO_15);}}
    public static int SGT_HINTSCENARIO_16{get{return UID2ID(_HINTSCENARIO_16);}}
    public static int SGT_HINTSCENARIO_17{get{return UID2ID(_HINTSCENARIO_17);}}
    public static int SGT_HINTSCENARIO_18{get{return UID2ID(_HINTSCENARIO_18);}}
    public static int SGT_HINTSCENARIO_19{get{return UID2ID(_HINTSCENARIO_19);}}
    public static int SGT_HINTSCENARIO_20{get{return UID2ID(_HINTSCENARIO_20);}}
    public static int SGT_HINTSCENARIO_21{get{return UID2ID(_HINTSCENARIO_21);}}
    public static int SGT_HINTSCENARIO_22{get{return UID2ID(_HINTSCENARIO_22);}}
    public static int SGT_HINTSCENARIO_23{get{return UID2ID(_HINTSCENARIO_23);}}
    /// <summary>
    /// Per-scenario hints are named HINTSCENARIO_nn_HINT_mm, with the scenario number first and the
    /// hint number second. The counts differ from one scenario to the next: scenario 01 has two
    /// hints, 02 and 03 have one each, 04 has two, 05 has three and 06 has two. A caller therefore
    /// cannot assume a fixed number of hints per scenario. For instance, there is no getter for
    /// hint 03 of scenario 04, so stepping through hints by number has to stop at whatever exists
    /// for that scenario.
    /// </summary>
    public static int SGT_HINTSCENARIO_01_HINT_01{get{return UID2ID(_HINTSCENARIO_01_HINT_01);}}
    public static int SGT_HINTSCENARIO_01_HINT_02{get{return UID2ID(_HINTSCENARIO_01_HINT_02);}}
    public static int SGT_HINTSCENARIO_02_HINT_01{get{return UID2ID(_HINTSCENARIO_02_HINT_01);}}
    public static int SGT_HINTSCENARIO_03_HINT_01{get{return UID2ID(_HINTSCENARIO_03_HINT_01);}}
    public static int SGT_HINTSCENARIO_04_HINT_01{get{return UID2ID(_HINTSCENARIO_04_HINT_01);}}
    public static int SGT_HINTSCENARIO_04_HINT_02{get{return UID2ID(_HINTSCENARIO_04_HINT_02);}}
    public static int SGT_HINTSCENARIO_05_HINT_01{get{return UID2ID(_HINTSCENARIO_05_HINT_01);}}
    public static int SGT_HINTSCENARIO_05_HINT_02{get{return UID2ID(_HINTSCENARIO_05_HINT_02);}}
    public static int SGT_HINTSCENARIO_05_HINT_03{get{return UID2ID(_HINTSCENARIO_05_HINT_03);}}
    public static int SGT_HINTSCENARIO_06_HINT_01{get{return UID2ID(_HINTSCENARIO_06_HINT_01);}}
    /// <summary>
    /// This is the last getter. Scenario 06 ends with hint 02, so its hints, like those of the
    /// other scenarios, stop at whatever count is written here.
    /// </summary>
    public static int SGT_HINTSCENARIO_06_HINT_02{get{return UID2ID(_HINTSCENARIO_06_HINT_02);}}
}
