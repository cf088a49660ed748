/*
 * Builds and restores the scene objects and saved progress for the Grim episode's graveyard
 * stones, rune stone puzzle and church. The constructor runs once per episode object: it caches
 * shared component references, looks up existing room items, creates the rune stone cutscene and
 * puzzle quads under fixed parents, adds the outro effect quads to the visual batch, and sets up a
 * trigger animation for the outro. Reset puts that state back to its starting values and allocates
 * nothing, so it can run any number of times on the same objects. LoadState calls Reset and then
 * applies saved puzzle bit flags from the game profile. SaveState writes the three rune slot bits
 * back into the same profile entry.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGGrimEpisode : SGEpisode
	{
		/// <summary>
		/// Index of the selected grave stone. Both this initializer and Reset set it to -1, which
		/// is outside the stone indices that start at 0.
		/// </summary>
		private int m_nSelectedStone = -1;
		/// <summary>
		/// Current code index of each grave stone, one entry per stone slot. It is all zeros when
		/// the constructor loop passes it to GetTargetScaleBasedOnCodeIndex, and Reset later sets
		/// every entry to SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_CODE_LEFT.
		/// </summary>
		private int[] m_hGraveStoneCodeIndex = new int[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_AMOUNT];
		/// <summary>
		/// Expected codes in stone index order. The literal has four entries and lists the horse
		/// code twice, so a code may repeat across stones.
		/// </summary>
		private readonly int[] m_hGraveStoneCorrectCodeIndex = {SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_CODE_RAAT, SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_CODE_HORSE, SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_CODE_HORSE, SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_CODE_JUDGE};
		
		/// <summary>
		/// Starts at -1, and Reset restores that value.
		/// </summary>
		private int m_nRuneStoneCutsceneSymbolIndex = -1;
		/// <summary>
		/// Selected rune puzzle entry. It is -1 both here and after Reset.
		/// </summary>
		private int m_nRunePuzzleSelectedIndex = -1;
		/// <summary>
		/// One entry per church key, holding the current key states. Reset writes 0 into every
		/// entry.
		/// </summary>
		private int[] m_hChurchPuzzleCurrentInput = new int[SG_MISC_GRIM_CHURCH_KEY_AMOUNT];
		
		/// <summary>
		/// Fixed sequence of seven key states in key order. Each entry is either the RIGHT or the
		/// LEFT key state constant.
		/// </summary>
		private readonly int[] m_hChurchPuzzleSolution = {SG_MISC_GRIM_CHURCH_KEYSTATE_RIGHT, SG_MISC_GRIM_CHURCH_KEYSTATE_LEFT, SG_MISC_GRIM_CHURCH_KEYSTATE_RIGHT, SG_MISC_GRIM_CHURCH_KEYSTATE_LEFT, SG_MISC_GRIM_CHURCH_KEYSTATE_LEFT, SG_MISC_GRIM_CHURCH_KEYSTATE_RIGHT, SG_MISC_GRIM_CHURCH_KEYSTATE_LEFT};
			
		/// <summary>
		/// Creates or looks up every object the episode uses. Reset later changes values on these
		/// same objects and never recreates them.
		/// </summary>
		public SGGrimEpisode()
		{
			// These four references are static, so only the first episode constructed does the
			// scene lookups and later instances reuse them. GameObject.Find returns null when the
			// named object is absent, and the GetComponent call on that null would then throw.
			if(SGGrimEpisode.CoreLogic == null)
				SGGrimEpisode.CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
			if(SGGrimEpisode.GameLogic == null)
				SGGrimEpisode.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			if(SGGrimEpisode.GameUtils == null)
				SGGrimEpisode.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			if(SGGrimEpisode.DeviceSpecific == null)
				SGGrimEpisode.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			
			// Music player for the Grim track. Reset stops it.
			m_hSeamlessGrimMusic = new SGSeamlessAudio(MUSIC_GRIM, SG_MUSICTIME_GRIM);

			// Parent for the cutscene quads created below, so they sit under gameworld/puzzle and
			// not under a room layer.
			GameObject oPuzzleRoot = GameObject.Find("gameworld/puzzle");
			
			// The grave stones and the grim stone already exist in the graveyard room and are
			// looked up by layer item name, not created. Each array slot is filled through its own
			// index constant, so those constants decide which decal sits at which index.
			m_hGrimStone = GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD).GetLayerItem("layer31_grimstone_decal");
			m_hGraveStoneArray = new SGGameUtils.SGGameObject[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_AMOUNT];
			m_hGraveStoneArray[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_INDEX_RAAT] = GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD).GetLayerItem("layer31_raastone_decal");
			m_hGraveStoneArray[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_INDEX_HORSE] = GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD).GetLayerItem("layer31_horsestone_decal");
			m_hGraveStoneArray[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_INDEX_MYLING] = GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD).GetLayerItem("layer31_mylingstone_decal");
			m_hGraveStoneArray[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_INDEX_RAVN] = GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD).GetLayerItem("layer31_ravnstone_decal");
			
			// Gives each stone its starting look. The y scale comes from the stone's code index,
			// which is still 0 here. The transition scale is then copied to the transform, so the
			// visible scale matches the stored transition state.
			for(int i = 0; i < SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_AMOUNT; ++i)
			{
				// Set the scale related to the code for each stone.
				m_hGraveStoneArray[i].hTransitionData.vScale.y = GetTargetScaleBasedOnCodeIndex(m_hGraveStoneCodeIndex[i]);
				m_hGraveStoneArray[i].hTransform.localScale = m_hGraveStoneArray[i].hTransitionData.vScale;
				
				// Refreshes the UV of stone i. Reset repeats this call after the same scale
				// update.
				UpdateGraveStoneUV(i);
			}
			
			// The fence decals are kept so Reset can set their vertex color back to 1. The rune
			// stone from the RAAT room becomes the parent of every rune puzzle quad created below,
			// so this lookup must come before those loops.
			m_hGraveyardLeftWall = GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD).GetLayerItem("layer30_fence01_decal");
			m_hGraveyardRightWall = GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD).GetLayerItem("layer30_fence02_decal");
			m_hRuneStone = GameLogic.GetRoomInstance(SG_ROOMS_RAAT).GetLayerItem("layer4_runes01");
			
			// Background, stone, arrow and arrow blur quads are each made from the misc scene
			// material at their own z: 0, -45, -2 and -1. This keeps the four parts at distinct
			// depths under the puzzle root.
			m_hRuneStoneCutscenePartArray = new SGGameUtils.SGGameObject[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_AMOUNT];
			
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_BACKGROUND] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MISC, Vector3.zero, new Vector3(SG_MISC_GRIM_RUNESTONE_CUTSCENE_BACKGROUND_SCALEX, SG_MISC_GRIM_RUNESTONE_CUTSCENE_BACKGROUND_SCALEY, 1.0f), Vector3.zero);
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_BACKGROUND].hTransform.parent = oPuzzleRoot.transform;
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_BACKGROUND].hGameObject.name = "runestone_cs_bg";
			// Only the background is switched to the opaque material. The other parts keep the
			// material they were created with.
			GameLogic.SwitchToOpaqueMaterial(m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_BACKGROUND]);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_BACKGROUND].hMesh, SG_MISC_GRIM_RUNESTONE_CUTSCENE_BACKGROUND_TXMIN, SG_MISC_GRIM_RUNESTONE_CUTSCENE_BACKGROUND_TYMIN, SG_MISC_GRIM_RUNESTONE_CUTSCENE_BACKGROUND_TXMAX, SG_MISC_GRIM_RUNESTONE_CUTSCENE_BACKGROUND_TYMAX);
			
			// Same steps as the background: create, parent to the puzzle root, name, then set the
			// texture rectangle, but without the opaque material switch.
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_STONE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MISC, new Vector3(0.0f, 0.0f, -45.0f), new Vector3(SG_MISC_GRIM_RUNESTONE_CUTSCENE_STONE_SCALEX, SG_MISC_GRIM_RUNESTONE_CUTSCENE_STONE_SCALEY, 1.0f), Vector3.zero);
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_STONE].hTransform.parent = oPuzzleRoot.transform;
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_STONE].hGameObject.name = "runestone_cs_stone";
			GameUtils.GameObjectHandler.SetPolygonUV(m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_STONE].hMesh, SG_MISC_GRIM_RUNESTONE_CUTSCENE_STONE_TXMIN, SG_MISC_GRIM_RUNESTONE_CUTSCENE_STONE_TYMIN, SG_MISC_GRIM_RUNESTONE_CUTSCENE_STONE_TXMAX, SG_MISC_GRIM_RUNESTONE_CUTSCENE_STONE_TYMAX);
			
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_ARROW] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MISC, new Vector3(0.0f, 0.0f, -2.0f), new Vector3(SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_SCALEX, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_SCALEY, 1.0f), Vector3.zero);
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_ARROW].hTransform.parent = oPuzzleRoot.transform;
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_ARROW].hGameObject.name = "runestone_cs_arrow";
			GameUtils.GameObjectHandler.SetPolygonUV(m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_ARROW].hMesh, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_TXMIN, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_TYMIN, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_TXMAX, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_TYMAX);
			
			// The arrow blur reuses the arrow's scale and three of its four UV bounds. Only the
			// right texture bound differs (ARROWBLUR_TXMAX).
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_ARROWBLUR] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MISC, new Vector3(0.0f, 0.0f, -1.0f), new Vector3(SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_SCALEX, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_SCALEY, 1.0f), Vector3.zero);
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_ARROWBLUR].hTransform.parent = oPuzzleRoot.transform;
			m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_ARROWBLUR].hGameObject.name = "runestone_cs_arrowblur";
			GameUtils.GameObjectHandler.SetPolygonUV(m_hRuneStoneCutscenePartArray[SG_MISC_GRIM_RUNESTONE_CUTSCENE_PART_INDEX_ARROWBLUR].hMesh, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_TXMIN, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_TYMIN, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROWBLUR_TXMAX, SG_MISC_GRIM_RUNESTONE_CUTSCENE_ARROW_TYMAX);
			
			// One array holds both the alignment dots and the net lines. Dots are stored from
			// NETALIGN_PART_INDEX_START and lines from NETLINE_PART_INDEX_START. The alpha loop
			// further down walks indices 0 up to the summed amount, so the two start offsets must
			// tile the array with no gap or overlap.
			m_hRunePuzzlePartArray = new SGGameUtils.SGGameObject[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_AMOUNT + SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_AMOUNT];
			for(int i = 0; i < SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_AMOUNT; ++i)
			{
				// Dots are children of the rune stone, so the positions chosen below are local to
				// that stone.
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_START + i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MISC, Vector3.zero, new Vector3(SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_SCALE, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_SCALE, 1.0f), Vector3.zero);
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_START + i].hTransform.parent = m_hRuneStone.hTransform;
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_START + i].hGameObject.name = "runepuzzle_dot" + i;
				
				float fX = 0.0f;
				float fY = 0.0f;
				
				// The loop counter itself is matched against the corner index constants, so those
				// constants must cover 0 up to the dot amount minus one. A counter value with no
				// matching case leaves the dot at local (0, 0).
				switch(i)
				{
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_TOPLEFT:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSX_TOPLEFT;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSY_TOPLEFT;
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_TOPRIGHT:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSX_TOPRIGHT;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSY_TOPRIGHT;
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_MIDDLELEFT:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSX_MIDDLELEFT;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSY_MIDDLELEFT;
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_MIDDLERIGHT:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSX_MIDDLERIGHT;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSY_MIDDLERIGHT;
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_BOTTOMLEFT:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSX_BOTTOMLEFT;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSY_BOTTOMLEFT;
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_BOTTOMRIGHT:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSX_BOTTOMRIGHT;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSY_BOTTOMRIGHT;
					break;
				}
				
				// The chained assignment stores the same vector as both the current transition
				// position and vTransitionInitialPos, so the transition data starts out equal to
				// its recorded initial value.
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_START + i].hTransitionData.vPosition = m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_START + i].vTransitionInitialPos = new Vector3(fX, fY, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_POSZ);
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_START + i].hTransform.localPosition = m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_START + i].hTransitionData.vPosition;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_INDEX_START + i].hMesh, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_TXMIN, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_TYMIN, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_TXMAX, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_TYMAX);
			}
			
			// Net lines are built like the dots, but each also gets a y scale and a z rotation.
			// The name is set inside each case, so a counter with no matching case keeps the
			// default name, position (0, 0), no rotation and a y scale of 0.
			for(int i = 0; i < SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_AMOUNT; ++i)
			{
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MISC, Vector3.zero, new Vector3(SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_SCALEX, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_SCALEY, 1.0f), Vector3.zero);
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hTransform.parent = m_hRuneStone.hTransform;
				
				float fX = 0.0f;
				float fY = 0.0f;
				float fRotZ = 0.0f;
				float fVScaleY = 0.0f;
				
				switch(i)
				{
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_00:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_00;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_00;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_00;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_00;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_0_1";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_01:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_01;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_01;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_01;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_01;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_0_2";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_02:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_02;
						fY = 28.0f;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_02;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_02;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_0_3";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_03:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_03;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_03;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_03;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_03;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_0_5";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_04:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_04;
						fY = 24.0f;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_04;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_04;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_1_2";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_05:
						fX = 28.0f;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_05;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_05;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_05;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_1_3";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_06:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_06;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_06;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_06;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_06;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_1_4";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_07:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_07;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_07;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_07;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_07;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_2_3";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_08:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_08;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_08;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_08;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_08;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_2_4";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_09:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_09;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_09;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_09;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_09;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_2_5";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_10:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_10;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_10;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_10;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_10;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_3_4";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_11:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_11;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_11;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_11;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_11;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_3_5";
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_12:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSX_12;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSY_12;
						fRotZ = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_ANGLEZ_12;
						fVScaleY = SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_VSCALEY_12;
						m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hGameObject.name = "runepuzzle_line_4_5";
					break;
				}
				
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hTransitionData.vPosition = m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].vTransitionInitialPos = new Vector3(fX, fY, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_POSZ);
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hTransform.localPosition = m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hTransitionData.vPosition;
				// The y scale is written into both the transition scale and
				// vTransitionInitialScale. The transition scale vector is then copied to the
				// transform, so its other components come from whatever the transition data
				// already held.
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hTransitionData.vScale.y = m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].vTransitionInitialScale.y = fVScaleY;
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hTransform.localScale = m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hTransitionData.vScale;
				// The rotation goes only to the transform, not the transition data.
				// Quaternion.Euler takes fRotZ in degrees.
				m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, fRotZ);
				GameUtils.GameObjectHandler.SetPolygonUV(m_hRunePuzzlePartArray[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_INDEX_START + i].hMesh, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_TXMIN, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_TYMIN, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_TXMAX, SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_TYMAX);
			}
			
			// Every dot and line starts fully transparent. The tracked alpha is 0, and the mesh
			// vertex alpha is set to match, so the two stay in step.
			m_hRunePuzzlePartAlpha = new float[SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_AMOUNT + SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_AMOUNT];
			for(int i = 0; i < SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_AMOUNT + SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_AMOUNT; ++i)
			{
				m_hRunePuzzlePartAlpha[i] = 0.0f;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzlePartArray[i], 0.0f);
			}
			
			// Slot alpha, unlocked state, slot quad and blob quad are parallel arrays indexed by
			// slot. LoadState fills m_hRunePuzzleSlotUnlocked from the saved bits.
			m_hRunePuzzleSlotAlpha = new float[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_AMOUNT];
			m_hRunePuzzleSlotUnlocked = new bool[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_AMOUNT];
			m_hRunePuzzleSlotArray = new SGGameUtils.SGGameObject[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_AMOUNT];
			m_hRunePuzzleBlobArray = new SGGameUtils.SGGameObject[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_AMOUNT];
			for(int i = 0; i < SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_AMOUNT; ++i)
			{
				m_hRunePuzzleSlotArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MISC, Vector3.zero, new Vector3(SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_SCALE, SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_SCALE, 1.0f), Vector3.zero);
				m_hRunePuzzleSlotArray[i].hTransform.parent = m_hRuneStone.hTransform;
				m_hRunePuzzleSlotArray[i].hGameObject.name = "runepuzzle_slot" + i;
				
				float fX = 0.0f;
				float fY = 0.0f;
				float fMinTX = 0.0f;
				float fMinTY = 0.0f;
				
				// Each slot gets its own position and texture corner. A slot index with no
				// matching case gets position (0, 0) and texture values of 0.
				switch(i)
				{
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_00:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_POSX_00;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_POSY_00;
						fMinTX = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_TXMIN_00;
						fMinTY = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_TYMIN_00;
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_01:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_POSX_01;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_POSY_01;
						fMinTX = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_TXMIN_01;
						fMinTY = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_TYMIN_01;
					break;
					case SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_02:
						fX = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_POSX_02;
						fY = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_POSY_02;
						fMinTX = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_TXMIN_02;
						fMinTY = SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_TYMIN_02;
					break;
				}
				
				m_hRunePuzzleSlotArray[i].hTransitionData.vPosition = m_hRunePuzzleSlotArray[i].vTransitionInitialPos = new Vector3(fX, fY, SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_POSZ);
				m_hRunePuzzleSlotArray[i].hTransform.localPosition = m_hRunePuzzleSlotArray[i].hTransitionData.vPosition;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hRunePuzzleSlotArray[i].hMesh, SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_PADDING, SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_PADDING, fMinTX, fMinTY);
			
				// Each blob gets exactly the same local position and z as its slot, but every blob
				// uses one shared texture rectangle.
				m_hRunePuzzleBlobArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MISC, Vector3.zero, new Vector3(SG_MISC_GRIM_RUNESTONE_PUZZLE_BLOB_SCALE, SG_MISC_GRIM_RUNESTONE_PUZZLE_BLOB_SCALE, 1.0f), Vector3.zero);
				m_hRunePuzzleBlobArray[i].hTransform.parent = m_hRuneStone.hTransform;
				m_hRunePuzzleBlobArray[i].hGameObject.name = "runepuzzle_blob" + i;	
				m_hRunePuzzleBlobArray[i].hTransitionData.vPosition = m_hRunePuzzleBlobArray[i].vTransitionInitialPos = new Vector3(fX, fY, SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_POSZ);
				m_hRunePuzzleBlobArray[i].hTransform.localPosition = m_hRunePuzzleBlobArray[i].hTransitionData.vPosition;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hRunePuzzleBlobArray[i].hMesh, SG_MISC_GRIM_RUNESTONE_PUZZLE_BLOB_TXMIN, SG_MISC_GRIM_RUNESTONE_PUZZLE_BLOB_TYMIN, SG_MISC_GRIM_RUNESTONE_PUZZLE_BLOB_TXMAX, SG_MISC_GRIM_RUNESTONE_PUZZLE_BLOB_TYMAX);
			}
			
			// A new grim object is created per episode object and is reset from Reset.
			m_hGrim = new SGGrim();
			// The church and door items come from the graveyard room, which is cast to
			// SGGraveyardRoom. The explicit cast throws InvalidCastException if that room instance
			// is of another type.
			m_hChurch = ((SGGraveyardRoom)GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD)).GetChurchInstance();
			m_hChurchLeftDoor = ((SGGraveyardRoom)GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD)).GetChurchLeftDoorInstance();
			m_hChurchRightDoor = ((SGGraveyardRoom)GameLogic.GetRoomInstance(SG_ROOMS_GRAVEYARD)).GetChurchRightDoorInstance();
			
			// The outro effect quads come from the shared visual batch and are sized 96 by 96.
			// Each is placed horizontally from a stone's stored transition x plus or minus an
			// offset constant (none for the RAVN stone), with its own y constant. This reads the
			// stones looked up earlier, so it must stay after those lookups.
			m_hStoneOutroEffectArray = new SGGameUtils.SGGameObject[SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_AMOUNT];
			m_hStoneOutroEffectArray[SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_INDEX_BACK] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(SG_VISUAL_BATCHID, new Vector3(m_hGraveStoneArray[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_INDEX_RAAT].hTransitionData.vPosition.x+SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_OFFSET, SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_Y_BACK, 0.0f), new Vector3(96.0f, 96.0f, 1.0f), Vector3.zero, true, false);
			m_hStoneOutroEffectArray[SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_INDEX_CENTER] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(SG_VISUAL_BATCHID, new Vector3(m_hGraveStoneArray[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_INDEX_HORSE].hTransitionData.vPosition.x+SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_OFFSET, SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_Y_CENTER, 0.0f), new Vector3(96.0f, 96.0f, 1.0f), Vector3.zero, true, false);
			m_hStoneOutroEffectArray[SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_INDEX_FRONT] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(SG_VISUAL_BATCHID, new Vector3(m_hGrimStone.hTransitionData.vPosition.x+SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_OFFSET_FRONT, SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_Y_FRONT, 0.0f), new Vector3(96.0f, 96.0f, 1.0f), Vector3.zero, true, false);
			m_hStoneOutroEffectArray[SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_INDEX_STONE1] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(SG_VISUAL_BATCHID, new Vector3(m_hGraveStoneArray[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_INDEX_MYLING].hTransitionData.vPosition.x-SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_OFFSET, SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_Y_STONE1, 0.0f), new Vector3(96.0f, 96.0f, 1.0f), Vector3.zero, true, false);
			m_hStoneOutroEffectArray[SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_INDEX_STONE2] = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(SG_VISUAL_BATCHID, new Vector3(m_hGraveStoneArray[SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_INDEX_RAVN].hTransitionData.vPosition.x, SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_POSITION_Y_STONE2, 0.0f), new Vector3(96.0f, 96.0f, 1.0f), Vector3.zero, true, false);
			// Each batch entry is invalidated as soon as it is made, then given a UV rectangle
			// built from TIMAGE_SIZE, 0 and TIMAGE_Y1_MIN. Reset invalidates these entries again
			// but does not set the UV again.
			for(int i = 0; i < SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_AMOUNT; ++i)
			{
				GameUtils.BatchHandler.InvalidateBatchData(m_hStoneOutroEffectArray[i].nBatchID, m_hStoneOutroEffectArray[i].nBatchIndex);
				GameUtils.BatchHandler.UpdateBatchUVData(m_hStoneOutroEffectArray[i].nBatchID, m_hStoneOutroEffectArray[i].nBatchIndex, SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_TIMAGE_SIZE, SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_TIMAGE_SIZE, 0.0f, SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_TIMAGE_Y1_MIN);
			}
			
			// Three dust timers, one for each value of i. They start at 0 here, but Reset sets
			// them to 0.5, so after any Reset the 0.5 value is in effect.
			m_hTimeSinceStoneOutroDust = new float[3];
			for(int i = 0; i < 3; ++i)
				m_hTimeSinceStoneOutroDust[i] = 0.0f;
				
			// Trigger animation spanning GRAVESTONE_OUTRO_TOTALTIME. Each RegisterAnimationTrigger
			// call returns an index, which is stored under a named slot of
			// m_hAnimationTriggerIndexTable, so later code finds a trigger by name and not by
			// registration order.
			m_hStoneOutroTriggerAnim = new SGGameUtils.SGTransitionAnimation2D();
			m_hStoneOutroTriggerAnim.SetLength(GRAVESTONE_OUTRO_TOTALTIME);
			
			m_hAnimationTriggerIndexTable = new int[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_AMOUNT];
			// Each trigger is registered with two bounds on the animation's timeline, and the
			// windows overlap. For example, CELLAR_DOORUNLOCK spans 380 to 520 while
			// CELLAR_DOOROPEN begins at 500. Registration order does not follow the first bound:
			// ARTICLE_END at 390 is registered after CREDITS at 670.
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_ARTICLE] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(30, 60);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_AMBIENT_EARLY] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(60, 100);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_AMBIENT_END] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(90, 120);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_STONE_SOUND1] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(120, 160);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_STONE_SOUND2] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(150, 180);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_TRESPASS1A] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(180, 220);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_TRESPASS1B] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(210, 240);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_RUNESTONE1] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(240, 280);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_RUNESTONE_PORTAL] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(300, 370);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_TRESPASS2] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(380, 410);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_DOORUNLOCK] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(380, 520);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_DOOROPEN] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(500, 860);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CHURCH_SPLIT] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(520, 880);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CHURCH_CLOSE] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(540, 900);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_LAND] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(510, 670);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CREDITS] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(670, 860);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_ARTICLE_END] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(390, 450);
			// Most of these later registrations use one-unit windows, and several end where
			// another trigger begins. For example, 29 to 30 ends at ARTICLE's 30, and 499 to 500
			// ends at CELLAR_DOOROPEN's 500. The last three registrations use wide windows
			// instead.
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_AMBIENT_OFFSET_START] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(29, 30);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_AMBIENT_OFFSET_END] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(89, 90);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_STONE_SOUND1_END] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(149, 150);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_STONE_SOUND2_END] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(209, 210);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_TRESPASS2_START] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(289, 290);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_RUNESTONE_PORTAL_START] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(379, 380);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_DOORUNLOCK_END] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(499, 500);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CELLAR_DOOROPEN_END] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(520, 820);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CHURCH_SPLIT_START] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(540, 840);
			m_hAnimationTriggerIndexTable[SG_MISC_GRIM_GRAVESTONE_OUTRO_ANIMATION_TRIGGER_INDEX_CHURCH_CLOSE_END] = m_hStoneOutroTriggerAnim.RegisterAnimationTrigger(560, 860);
			
			// The grim stone mesh and every grave stone mesh are prepared for polygon UV use.
			// Reset then writes the grim stone's texture rectangle with SetPolygonUV.
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hGrimStone.hMesh);
			for(int i = 0; i < SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_AMOUNT; ++i)
				GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hGraveStoneArray[i].hMesh);
		}
	
		/// <summary>
		/// Returns the episode to its starting state without allocating anything. Timers, flags and
		/// selections go to 0, false or -1. Puzzle quads are hidden. Stones, walls, church and
		/// doors get their default scale, color, UV and rotation, and audio is stopped.
		/// m_nPuzzleFlags is cleared too, so saved progress returns only through LoadState.
		/// </summary>
		public override void Reset()
		{
			m_nState = -1;
			m_nPuzzleFlags = 0;
			m_fStateTime = 0.0f;
			m_nSelectedStone = -1;
			
			m_fSnapTotalTime = 0.0f;
			m_fSnapTargetScaleY = 0.0f;
			m_fSnapInitialScaleY = 0.0f;
			m_fGameWorldShakeTimer = 0.0f;
			m_fMoveStoneCurrentVolume = 0.0f;
			
			m_fGrimMusicVolume = 0.0f;
			m_bGrimMusicFadeInProgress = false;
			
			m_fChurchPuzzleTotalRotation = 0.0f;
			for(int i = 0; i < SG_MISC_GRIM_CHURCH_KEY_AMOUNT; ++i)
				m_hChurchPuzzleCurrentInput[i] = 0;
				
			m_fTimeSinceRuneStoneDust = 0.0f;
			m_fRuneStoneCutsceneTimer = 0.0f;
			m_fRuneStoneTransitionValue = 0.0f;
			m_nRuneStoneCutsceneSymbolIndex = -1;
			m_bRuneStoneCutsceneInProgress = false;
			m_bRuneStoneTransitionInProgress = false;
			
			m_nRunePuzzleCorrectCount = 0;
			m_nRunePuzzleSelectedIndex = -1;
			m_fRunePuzzleFlickerValue = 0.0f;
			m_fRunePuzzleFlickerTimer = 0.0f;
			m_fTimeSinceRunePuzzleReset = 0.0f;
			m_bRunePuzzleDirtyFlag = false;
			m_bRunePuzzleResetRequested = false;
			m_bRunePuzzleTouchReleaseRequired = false;
			// Unlike the constructor, Reset also disables the renderers of every dot, line, slot
			// and blob, and sets their tracked alpha back to 0.
			for(int i = 0; i < SG_MISC_GRIM_RUNESTONE_PUZZLE_NETALIGN_PART_AMOUNT + SG_MISC_GRIM_RUNESTONE_PUZZLE_NETLINE_PART_AMOUNT; ++i)
			{
				m_hRunePuzzlePartAlpha[i] = 0.0f;
				m_hRunePuzzlePartArray[i].hRenderer.enabled = false;
			}
			for(int i = 0; i < SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_AMOUNT; ++i)
			{
				m_hRunePuzzleSlotAlpha[i] = 0.0f;
				m_hRunePuzzleSlotUnlocked[i] = false;
				m_hRunePuzzleSlotArray[i].hRenderer.enabled = false;
				m_hRunePuzzleBlobArray[i].hRenderer.enabled = false;
			}
			
			// Resets the grim object and clears the outro animation's trigger flags, so the
			// sequence starts again with no flags set.
			m_hGrim.Reset();
			m_hStoneOutroTriggerAnim.ClearAnimationTriggerFlags();
			
			// Dust timers restart at 0.5, not the 0 used by the constructor.
			for(int i = 0; i < 3; ++i)
				m_hTimeSinceStoneOutroDust[i] = 0.5f;
			
			// Every stone goes back to the CODE_LEFT code. Its scale and UV are then derived from
			// that code as in the constructor, and its vertex color is set to 1.
			for(int i = 0; i < SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_AMOUNT; ++i)
			{
				// Set the scale related to the code for each stone.
				m_hGraveStoneCodeIndex[i] = SG_GAMEPLACE_GRAVEYARD_GRAVESTONE_CODE_LEFT;
				m_hGraveStoneArray[i].hTransitionData.vScale.y = GetTargetScaleBasedOnCodeIndex(m_hGraveStoneCodeIndex[i]);
				m_hGraveStoneArray[i].hTransform.localScale = m_hGraveStoneArray[i].hTransitionData.vScale;
				
				UpdateGraveStoneUV(i);
				
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[i], 1.0f);
			}
			
			// The outro effects are invalidated again, and the UV set in the constructor is left
			// unchanged.
			for(int i = 0; i < SG_MISC_GRIM_GRAVESTONE_OUTRO_EFFECT_AMOUNT; ++i)
			{
				GameUtils.BatchHandler.InvalidateBatchData(m_hStoneOutroEffectArray[i].nBatchID, m_hStoneOutroEffectArray[i].nBatchIndex);
			}

			// The grim stone gets a y scale of 1, full vertex color and its fixed texture
			// rectangle, independent of any stone code.
			m_hGrimStone.hTransitionData.vScale.y = 1.0f;
			m_hGrimStone.hTransform.localScale = m_hGrimStone.hTransitionData.vScale;
			GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGrimStone, 1.0f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hGrimStone.hMesh, SG_MISC_GRIM_GRIMSTONE_TXMIN, SG_MISC_GRIM_GRIMSTONE_TYMIN, SG_MISC_GRIM_GRIMSTONE_TXMAX, SG_MISC_GRIM_GRIMSTONE_TYMAX);
		
			GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveyardLeftWall, 1.0f);
			GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveyardRightWall, 1.0f);
			
			// The doors return to the identity rotation in both the transition data and the
			// transform. The church scale is restored from vTransitionInitialScale through a
			// chained assignment that also updates the transition scale.
			m_hChurchLeftDoor.hTransitionData.qRotation = Quaternion.identity;
			m_hChurchRightDoor.hTransitionData.qRotation = Quaternion.identity;
			m_hChurchLeftDoor.hTransform.localRotation = m_hChurchLeftDoor.hTransitionData.qRotation;
			m_hChurchRightDoor.hTransform.localRotation = m_hChurchRightDoor.hTransitionData.qRotation;
			m_hChurch.hTransform.localScale = m_hChurch.hTransitionData.vScale = m_hChurch.vTransitionInitialScale;
		
			// ResetContent runs only once m_bContentInitiated is set, since it stops the stone
			// move sound.
			if(m_bContentInitiated)
				ResetContent();
				
			m_hSeamlessGrimMusic.Stop();
			
			// Both StopGameAudio calls in this class pass true as the second argument.
			GameLogic.StopGameAudio(SFX_RUNESTONE_TOUCH, true);			
		}
		
		/// <summary>
		/// Stops the grave stone move sound. Reset calls it only when m_bContentInitiated is set.
		/// </summary>
		private void ResetContent()
		{
			GameLogic.StopGameAudio(SFX_GRAVEYARD_STONE_MOVE, true);
		}
		
		/// <summary>
		/// Order matters here. Reset first clears m_nPuzzleFlags and the slot flags, content may
		/// then be loaded, and finally the saved flags overwrite both. For example, saved flags
		/// with FREE and BIND set and IGNITE clear unlock slots 00 and 02 and leave slot 01 locked.
		/// </summary>
		public override void LoadState()
		{
			Reset();
			
			// Content is loaded here only when the quality settings ask to boot all episode
			// content.
			if(DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
				LoadContent();
			
			// The whole saved flag word is kept, so bits other than the three slot bits reach
			// SaveState unchanged.
			m_nPuzzleFlags = CoreLogic.GameProfile.GetParam(SG_MISC_PROFILEARRAY_PUZZLECOMPLETEINDEX);
			
			m_hRunePuzzleSlotUnlocked[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_00] = (m_nPuzzleFlags&SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_FREE) != 0;
			m_hRunePuzzleSlotUnlocked[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_01] = (m_nPuzzleFlags&SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_IGNITE) != 0;
			m_hRunePuzzleSlotUnlocked[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_02] = (m_nPuzzleFlags&SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_BIND) != 0;
			
			// Set after the slot states are filled in from the saved bits.
			m_bRunePuzzleDirtyFlag = true;
			
			// If the current episode is past this one, the episode goes straight to its finished
			// state instead of the puzzles.
			if(GameLogic.EpisodeHandler.GetCurrentEpisode() > SGEpisodeHandler.EPISODE_07_GRIM)
				GotoState(STATE_Complete);
		}
		
		/// <summary>
		/// Folds the three slot states back into m_nPuzzleFlags one bit at a time. An unlocked slot
		/// sets its bit, a locked slot clears it, and every other bit keeps its current value. For
		/// example, with only slot 01 unlocked, IGNITE is set while FREE and BIND are cleared.
		/// </summary>
		public override void SaveState()
		{
			if(m_hRunePuzzleSlotUnlocked[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_00])
				m_nPuzzleFlags |= SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_FREE;
			else
				m_nPuzzleFlags &= ~SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_FREE;
			
			if(m_hRunePuzzleSlotUnlocked[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_01])
				m_nPuzzleFlags |= SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_IGNITE;
			else
				m_nPuzzleFlags &= ~SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_IGNITE;
			
			if(m_hRunePuzzleSlotUnlocked[SG_MISC_GRIM_RUNESTONE_PUZZLE_SLOT_INDEX_02])
				m_nPuzzleFlags |= SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_BIND;
			else
				m_nPuzzleFlags &= ~SG_MISC_GRIM_RUNESTONE_PUZZLE_STATIC_BIND;
			
			// Writes the full flag word to the same profile entry that LoadState reads, not just
			// the three slot bits.
			CoreLogic.GameProfile.SetParam(SG_MISC_PROFILEARRAY_PUZZLECOMPLETEINDEX, m_nPuzzleFlags);
		}
	}
}
