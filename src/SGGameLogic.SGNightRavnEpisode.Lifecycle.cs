/*
 * Builds, resets, saves and loads the night raven episode's story and puzzle state. It also routes
 * room changes to the episode's items and music. The constructor runs once and caches the shared
 * scene components. It finds the gate and cellar objects, records per-vertex morph data for the
 * two gate doors, creates the cellar light quads and animations, and registers trigger ranges on
 * those animations. Reset puts every one of these back to its starting values. LoadState runs
 * Reset, then restores m_nPuzzleFlags from profile parameter 9, which SaveState writes.
 * LoadContent and UnloadContent form a pair guarded by m_bContentInitiated. OnEpisodeBegin loads
 * content and picks the resume state from the flags.
 */
using UnityEngine;
using SGGameObject = SGGameUtils.SGGameObject;
using SGTransitionData = SGGameUtils.SGTransitionData;
using SGTransitionAnimation2D = SGGameUtils.SGTransitionAnimation2D;

public partial class SGGameLogic : MonoBehaviour
{
	// Represents the story content of Episode 5
	public partial class SGNightRavnEpisode : SGEpisode
	{
		// CONSTANTS
		private const float NIGHTRAVN_CUTSCENE_SCROLL_OFFSET_X = (-1140.0f);
		private const float KEYINGATE_CUTSCENE_SCROLL_OFFSET_X = 0.0f;
		private const float OPENGATE_DISTANCE_TO_GATE = 144.0f;
		/// <summary>
		/// Passed to SetLength of m_hOpenGateTriggerAnim in the constructor, before the gate
		/// trigger ranges are registered on that animation.
		/// </summary>
		private const float OPENGATE_TOTALTIME = 11.5f;
		private const float CELLARLIGHT_TRANSITION_OFFSET_Z = 50.0f;
		private const float CELLARHATCH_BLOCK_MIN_OFFSET_X = (-32.0f);
		private const float CELLARHATCH_BLOCK_MAX_OFFSET_X = 88.0f;
		private const float CELLARHATCH_CUTSCENE_TOTALTIME = 2.5f;
		private const float CELLAR_LADDER_MOVEMENT_THRESHOLD = 140.0f;
		// Story States
		private const int STATE_DeadBird = 0;
		private const int STATE_Awakening = 1;
		private const int STATE_TapToPuke = 2;
		private const int STATE_FlyAway = 3;
		private const int STATE_GateKey = 4;
		private const int STATE_KeyInGate = 5;
		private const int STATE_OpenGate = 6;
		/// <summary>
		/// IsEpisodeActive treats states below this one as active and -1 as not started. The hint
		/// and music code also compare states with &lt; and &lt;=, so the states must keep this
		/// numeric order.
		/// </summary>
		private const int STATE_Complete = 7;

		// Story Flags
		private const int FLAG_CELLARHATCH_OPENED = 0x01;
		/// <summary>
		/// Bits combined in m_nPuzzleFlags, which is stored as a single profile parameter.
		/// OnEpisodeBegin reads the awakened bit and the key bit to choose where the story resumes.
		/// </summary>
		private const int FLAG_BIRD_AWAKENED = 0x02;
		private const int FLAG_FOUND_RAVNKEY = 0x04;

		// Hint scenarios (this episode's three slots, after the river horse's 7..10)
		private static class SCENARIO_CHOICE
		{
			/// <summary>
			/// Returned by GetCurrentHintScenarioIndex. Before STATE_GateKey it gives description
			/// 01 while the hatch is closed and 02 once FLAG_CELLARHATCH_OPENED is set. From
			/// STATE_GateKey onward it always gives the gate room value.
			/// </summary>
			public const int CELLARROOM_DESCRIPTION_01 = 11;
			public const int CELLARROOM_DESCRIPTION_02 = 12;
			public const int GATEROOM_DESCRIPTION_02 = 13;
		}

		// Animation Triggers
		private const int ANIMTRIGGER_KEY_SPRITEANIM = 0;
		private const int ANIMTRIGGER_KEY_FADEOUT = 1;
		private const int ANIMTRIGGER_KEYHOLE_DISAPPEAR = 2;
		private const int ANIMTRIGGER_OPENGATE_01 = 3;
		private const int ANIMTRIGGER_OPENGATE_02 = 4;
		private const int ANIMTRIGGER_KEYHOLE_DISAPPEAR_AUDIO = 5;
		private const int ANIMTRIGGER_GATE_OPEN_AUDIO = 6;
		private const int ANIMTRIGGER_CELLAR_FADEOUT_01 = 7;
		private const int ANIMTRIGGER_CELLAR_FADEIN_01 = 8;
		private const int ANIMTRIGGER_CELLAR_FADEOUT_02 = 9;
		private const int ANIMTRIGGER_CELLAR_FADEIN_02 = 10;
		/// <summary>
		/// Sizes m_hAnimationTriggerIndexTable, which maps each trigger constant to the handle
		/// returned by RegisterAnimationTrigger. Entries 0 to 6 are registered on the gate
		/// animation and entries 7 to 10 on the hatch part's animation.
		/// </summary>
		private const int ANIMTRIGGER_COUNT = 11;

		// Cellar ligh indices
		private const int CELLARLIGHTPART_WALL = 0;
		private const int CELLARLIGHTPART_CORONA = 1;
		private const int CELLARLIGHTPART_BLIND_01 = 2;
		private const int CELLARLIGHTPART_BLIND_02 = 3;
		private const int CELLARLIGHTPART_BLIND_03 = 4;
		private const int CELLARLIGHTPART_BLIND_04 = 5;
		/// <summary>
		/// The constructor's loop fills the blinds as CELLARLIGHTPART_BLIND_01 + i for i from 0 to
		/// 3, giving indices 2 to 5, so the four blind indices must stay consecutive.
		/// </summary>
		private const int CELLARLIGHTPART_COUNT = 6;

		// Cellar puzzle indices
		private const int CELLARPUZZLEPART_HATCH = 0;
		private const int CELLARPUZZLEPART_HATCH_BLOCK = 1;
		private const int CELLARPUZZLEPART_LADDER_01 = 2;
		private const int CELLARPUZZLEPART_LADDER_02 = 3;
		/// <summary>
		/// Part order also selects animations: the constructor builds m_hCellarPuzzleAnimArray[i]
		/// from the game object name of part i, so each index pairs one layer item with its own
		/// animation.
		/// </summary>
		private const int CELLARPUZZLEPART_COUNT = 4;

		// Cellar cutscene indices
		private const int CELLARCUTSCENEPART_LEFTBLIND = 0;
		private const int CELLARCUTSCENEPART_RIGHTBLIND = 1;
		private const int CELLARCUTSCENEPART_LEFTVIGNETTE = 2;
		private const int CELLARCUTSCENEPART_RIGHTVIGNETTE = 3;
		/// <summary>
		/// Cutscene parts exist only while content is loaded. LoadContent creates them and
		/// UnloadContent releases them and nulls the array.
		/// </summary>
		private const int CELLARCUTSCENEPART_COUNT = 4;
		// CONSTANTS

		// Episode starts an music transition between states
		private bool m_bEpisodeMusicFadeInProgress = false;
		private float m_fEpisodeMusicFadeScaler = 0.0f;
		private float m_fEpisodeMusicTargetVolume = 0.0f;
		private float m_fEpisodeMusicCurrentVolume = 0.0f;
		private float m_fEpisodeMusicPreviousVolume = 0.0f;
		private float m_fEpisodeMusicFadeInterpolator = 0.0f;

		// Puzzle data
		private SGRavnKey m_hRavnKey;
		private SGNightRavn m_hNightRavn;
		private SGGameObject m_hGateKeyHole;
		/// <summary>
		/// Each door keeps a copy of its mesh vertices plus one MORPHVERTEX per vertex (initial
		/// position and ignore flag). Both arrays are sized to the mesh's vertexCount in the
		/// constructor.
		/// </summary>
		private int m_nGateDoorLeftVertexCount;
		private Vector3[] m_hGateDoorLeftVertexArray;
		private MORPHVERTEX[] m_hGateDoorLeftMorphData;
		private SGGameObject m_hGateDoorLeft;
		private int m_nGateDoorRightVertexCount;
		private Vector3[] m_hGateDoorRightVertexArray;
		private MORPHVERTEX[] m_hGateDoorRightMorphData;
		private SGGameObject m_hGateDoorRight;

		// Episode puzzle state
		private bool m_bTouchReleaseRequired;
		// Transitions
		private SGTransitionData m_hGateKeyTransitionData;
		// Animation
		private SGTransitionAnimation2D m_hOpenGateTriggerAnim;

		// Cellar puzzle data
		private SGCellarFire m_hCellarFire;
		private SGCellarInside m_hCellarInsideRoom;
		// Cellar hatch related puzzle data
		private int m_nCellarHatchBlockSpecialZoneIndex = -1;
		/// <summary>
		/// Ladder step sound counters and the last cellar room Y offset. Reset zeroes them together
		/// with the cellar room's own Y offset.
		/// </summary>
		private int m_nLadderStepSoundIndex = 0;
		private float m_fLastCellarRoomOffsetY = 0;
		private float m_fLadderStepSoundMovement = 0.0f;

		private float m_fCellarHatchBlockVolume;
		private float m_fCellarHatchBlockOffsetX;
		private float m_fCellarHatchCutsceneTimer;
		private float m_fCellarHatchShakeRotation;

		// Puzzle state
		private bool m_bHatchBlockSelected;
		/// <summary>
		/// Raised in Reset and whenever OnChangeActiveRoom switches to any room other than
		/// ROOM_CELLAR_01.
		/// </summary>
		private bool m_bCellarHatchTransformDirtyFlag;
		private bool m_bCellarHatchCutsceneInProgress;
		// Visual components
		private SGGameObject m_hCellarDoorLight;
		private SGGameObject[] m_hCellarLightPartArray;
		private SGGameObject[] m_hCellarPuzzlePartArray;
		private SGGameObject[] m_hCellarCutscenePartArray;
		// Transitions
		private SGTransitionData m_hCellarPuzzleTransitionData;
		// Animation
		private SGTransitionAnimation2D[] m_hCellarPuzzleAnimArray;

		/// <summary>
		/// Holds the handles returned by RegisterAnimationTrigger, indexed by the ANIMTRIGGER
		/// constants.
		/// </summary>
		private int[] m_hAnimationTriggerIndexTable;
		/// <summary>
		/// Static fields are filled lazily by the first constructor call through GameObject.Find,
		/// so the "core" and "device" objects must exist before any episode instance is built.
		/// Later instances reuse the cached references.
		/// </summary>
		private static SGCoreLogic CoreLogic;
		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;
		// Constructor
		public SGNightRavnEpisode()
		{
			if (CoreLogic == null)
			{
				CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
			}
			if (GameLogic == null)
			{
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (GameUtils == null)
			{
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if (DeviceSpecific == null)
			{
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
			// Set transform parent for cellar light components
			GameObject oParentObj = GameObject.Find("gameworld/puzzle");

			// Instantiate puzzle data holders
			m_hRavnKey = new SGRavnKey();
			// The key, raven and cellar fire helpers are created here. Their content is loaded
			// separately by LoadContent, except for the cellar fire, which this file only resets
			// and forwards calls to.
			m_hNightRavn = new SGNightRavn();
			m_hCellarFire = new SGCellarFire();

			// Gate item references
			m_hGateKeyHole = ((SGGateRoom)(GameLogic.GetRoomInstance(18))).GetGateKeyHoleInstance();
			m_hGateDoorLeft = GameLogic.GetRoomInstance(18).GetLayerItem("layer31_doorL_decal");
			m_hGateDoorRight = GameLogic.GetRoomInstance(18).GetLayerItem("layer31_doorR_decal");
			// Setup morph related data to make the gate break down into pieces
			m_hGateDoorLeft.hTransitionData.vPosition.z += 1;
			// Both doors get the same +1 depth shift. The next statements apply the shifted
			// position to the transform and also store it as the door's initial transition
			// position.
			m_hGateDoorRight.hTransitionData.vPosition.z += 1;
			m_hGateDoorLeft.hTransform.localPosition =
				m_hGateDoorLeft.vTransitionInitialPos = m_hGateDoorLeft.hTransitionData.vPosition;
			m_hGateDoorRight.hTransform.localPosition =
				m_hGateDoorRight.vTransitionInitialPos = m_hGateDoorRight.hTransitionData.vPosition;
			// Ignore some vertices of the outer wall of the gate
			m_nGateDoorLeftVertexCount = m_hGateDoorLeft.hMesh.vertexCount;
			m_hGateDoorLeftVertexArray = new Vector3[m_nGateDoorLeftVertexCount];
			m_hGateDoorLeftMorphData = new MORPHVERTEX[m_nGateDoorLeftVertexCount];
			for (int i = 0; i < m_nGateDoorLeftVertexCount; ++i)
			{
				m_hGateDoorLeftVertexArray[i] = m_hGateDoorLeftMorphData[i].vInitialPos = m_hGateDoorLeft.hMesh.vertices[i];
				// Vertices left of x = 32 are flagged to be ignored by the gate morph; e.g. a
				// vertex at x = 20 is ignored, one at x = 40 is not.
				m_hGateDoorLeftMorphData[i].bIgnore = (m_hGateDoorLeftVertexArray[i].x < 32.0f);
			}
			m_nGateDoorRightVertexCount = m_hGateDoorRight.hMesh.vertexCount;
			m_hGateDoorRightVertexArray = new Vector3[m_nGateDoorRightVertexCount];
			m_hGateDoorRightMorphData = new MORPHVERTEX[m_nGateDoorRightVertexCount];
			for (int i = 0; i < m_nGateDoorRightVertexCount; ++i)
			{
				m_hGateDoorRightVertexArray[i] = m_hGateDoorRightMorphData[i].vInitialPos = m_hGateDoorRight.hMesh.vertices[i];
				// The right door uses the opposite test against -32, so any vertex with x
				// above -32 is ignored; the two door halves therefore use mirrored cut lines.
				m_hGateDoorRightMorphData[i].bIgnore = (m_hGateDoorRightVertexArray[i].x > -32.0f);
			}


			// References to cellar room items
			m_hCellarInsideRoom = (SGCellarInside)GameLogic.GetRoomInstance(24);
			// Room instance 24 must be an SGCellarInside for this cast to succeed. Its layer items
			// supply the door light and the hatch and ladder parts.
			m_hCellarDoorLight = m_hCellarInsideRoom.GetLayerItem("layer2_doorlight");
			// Depth is forced to -10 in both the initial and the current transition position, and
			// the transform is then synced from the current one.
			m_hCellarDoorLight.vTransitionInitialPos.z = m_hCellarDoorLight.hTransitionData.vPosition.z = -10.0f;
			m_hCellarDoorLight.hTransform.localPosition = m_hCellarDoorLight.hTransitionData.vPosition;
			// Cellar puzzle items
			m_hCellarPuzzlePartArray = new SGGameObject[CELLARPUZZLEPART_COUNT];
			m_hCellarPuzzlePartArray[CELLARPUZZLEPART_HATCH] = m_hCellarInsideRoom.GetLayerItem("layer2_hatch02");
			m_hCellarPuzzlePartArray[CELLARPUZZLEPART_HATCH_BLOCK] = m_hCellarInsideRoom.GetLayerItem("layer1_hatch01");
			m_hCellarPuzzlePartArray[CELLARPUZZLEPART_LADDER_01] = m_hCellarInsideRoom.GetLayerItem("layer1_ladder01");
			m_hCellarPuzzlePartArray[CELLARPUZZLEPART_LADDER_02] = m_hCellarInsideRoom.GetLayerItem("layer2_ladderstep01");
			// Create cellar light items
			m_hCellarLightPartArray = new SGGameObject[CELLARLIGHTPART_COUNT];
			// Each light quad is built from a material resource with a position, a size and a zero
			// third vector, then parented under gameworld/puzzle and renamed. The wall sits at z
			// 10 and is 384 by 464; the corona and blinds sit at z -20.
			m_hCellarLightPartArray[CELLARLIGHTPART_WALL] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				MATERIAL_RESOURCE_PREFIX + 19,
				new Vector3(0.0f, 0.0f, 10.0f), new Vector3(384.0f, 464.0f, 1.0f), Vector3.zero);
			m_hCellarLightPartArray[CELLARLIGHTPART_WALL].hTransform.parent = oParentObj.transform;
			m_hCellarLightPartArray[CELLARLIGHTPART_WALL].hGameObject.name = "cellarwall";
			// Switch to opaque material for this special case
			GameLogic.SwitchToOpaqueMaterial(m_hCellarLightPartArray[CELLARLIGHTPART_WALL]);

			m_hCellarLightPartArray[CELLARLIGHTPART_CORONA] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC,
				new Vector3(0.0f, 0.0f, -20.0f), new Vector3(320.0f, 432.0f, 1.0f), Vector3.zero);
			m_hCellarLightPartArray[CELLARLIGHTPART_CORONA].hTransform.parent = oParentObj.transform;
			m_hCellarLightPartArray[CELLARLIGHTPART_CORONA].hGameObject.name = "cellarlight";
			// UV arguments are pixel values divided by a 512 by 256 texture size. For example,
			// 64/512 = 0.125 and 120/256 ≈ 0.469.
			GameUtils.GameObjectHandler.SetPolygonUV(m_hCellarLightPartArray[CELLARLIGHTPART_CORONA].hMesh,
				64.0f / 512.0f, 32.0f / 256.0f, 448.0f / 512.0f, 120.0f / 256.0f);

			// Creates four blinds, matching BLIND_01 to BLIND_04, named "cellarblind0" to
			// "cellarblind3". Each one passes the same pixel pair (8, 4) for both UV corners.
			for (int i = 0; i < 4; ++i)
			{
				int nPart = CELLARLIGHTPART_BLIND_01 + i;
				m_hCellarLightPartArray[nPart] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
					MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC,
					new Vector3(0.0f, 0.0f, -20.0f), new Vector3(256.0f, 416.0f, 1.0f), Vector3.zero);
				m_hCellarLightPartArray[nPart].hTransform.parent = oParentObj.transform;
				m_hCellarLightPartArray[nPart].hGameObject.name = "cellarblind" + i;
				// Switch to opaque material for this special case
				GameLogic.SwitchToOpaqueMaterial(m_hCellarLightPartArray[nPart]);
				// All blinds are the same
				GameUtils.GameObjectHandler.SetPolygonUV(m_hCellarLightPartArray[nPart].hMesh,
					8.0f / 512.0f, 4.0f / 256.0f, 8.0f / 512.0f, 4.0f / 256.0f);
			}

			// Create animators
			m_hGateKeyTransitionData = new SGTransitionData();
			m_hCellarPuzzleTransitionData = new SGTransitionData();

			m_hOpenGateTriggerAnim = new SGTransitionAnimation2D();
			m_hOpenGateTriggerAnim.SetLength(OPENGATE_TOTALTIME);
			m_hCellarPuzzleAnimArray = new SGTransitionAnimation2D[CELLARPUZZLEPART_COUNT];
			// Each hatch part's animation is loaded from the "hatch" resource group by that part's
			// game object name and the clip name "open". Renaming a layer item therefore changes
			// which animation is requested.
			for (int i = 0; i < CELLARPUZZLEPART_COUNT; ++i)
			{
				m_hCellarPuzzleAnimArray[i] = GameUtils.CreateSGTransitionAnimation2DViaResource(
					"hatch", m_hCellarPuzzlePartArray[i].hGameObject.name, "open");
			}
			// Register animation trigger frames
			m_hAnimationTriggerIndexTable = new int[ANIMTRIGGER_COUNT];
			// Trigger ranges on the gate animation are start and end pairs. The key sprite range
			// 90-100 lies inside the key fade range 0-150. Keyhole disappearance runs 210-270, and
			// gate opening runs 270-500 then 500-550.
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_KEY_SPRITEANIM] =
				m_hOpenGateTriggerAnim.RegisterAnimationTrigger(90, 100);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_KEY_FADEOUT] =
				m_hOpenGateTriggerAnim.RegisterAnimationTrigger(0, 150);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_KEYHOLE_DISAPPEAR] =
				m_hOpenGateTriggerAnim.RegisterAnimationTrigger(210, 270);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OPENGATE_01] =
				m_hOpenGateTriggerAnim.RegisterAnimationTrigger(270, 500);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OPENGATE_02] =
				m_hOpenGateTriggerAnim.RegisterAnimationTrigger(500, 550);
			// Both audio triggers are one-unit windows that end exactly where a visual range
			// starts. 209-210 leads into keyhole disappearance at 210, and 269-270 leads into gate
			// opening at 270.
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_KEYHOLE_DISAPPEAR_AUDIO] =
				m_hOpenGateTriggerAnim.RegisterAnimationTrigger(209, 210);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_GATE_OPEN_AUDIO] =
				m_hOpenGateTriggerAnim.RegisterAnimationTrigger(269, 270);

			// All four cellar triggers are registered on the hatch part's animation. They form two
			// adjoining fade pairs: out 0-8 then in 8-16, and out 50-70 then in 70-149.
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_CELLAR_FADEOUT_01] =
				m_hCellarPuzzleAnimArray[CELLARPUZZLEPART_HATCH].RegisterAnimationTrigger(0, 8);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_CELLAR_FADEIN_01] =
				m_hCellarPuzzleAnimArray[CELLARPUZZLEPART_HATCH].RegisterAnimationTrigger(8, 16);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_CELLAR_FADEOUT_02] =
				m_hCellarPuzzleAnimArray[CELLARPUZZLEPART_HATCH].RegisterAnimationTrigger(50, 70);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_CELLAR_FADEIN_02] =
				m_hCellarPuzzleAnimArray[CELLARPUZZLEPART_HATCH].RegisterAnimationTrigger(70, 149);

			// Find a handle to a specific zone which is being touched in order to move the cellar hatch
			m_nCellarHatchBlockSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle(16);
		}

		// Implementation of SGEpisode
		public override void Reset()
		{
			// -1 is the not-started value that IsEpisodeActive rejects. The state only becomes
			// real through GotoState in LoadState or OnEpisodeBegin.
			this.m_nState = -1;
			this.m_nPuzzleFlags = 0;
			this.m_fStateTime = 0.0f;
			// Music
			this.m_bEpisodeMusicFadeInProgress = false;
			this.m_fEpisodeMusicFadeScaler = 0.0f;
			this.m_fEpisodeMusicTargetVolume = 0.0f;
			this.m_fEpisodeMusicCurrentVolume = 0.0f;
			this.m_fEpisodeMusicPreviousVolume = 0.0f;
			this.m_fEpisodeMusicFadeInterpolator = 0.0f;

			// Reset puzzle data
			m_hRavnKey.Reset();
			m_hNightRavn.Reset();
			m_hCellarFire.Reset();

			this.m_bTouchReleaseRequired = false;

			// Reset positions of the world items
			m_hGateDoorLeft.hTransitionData.vScale.x = m_hGateDoorRight.hTransitionData.vScale.x = 1.0f;
			// ProcessGateDoorMorphing runs after both doors' x scale is set back to 1, and only
			// afterwards are the scales copied to the transforms.
			ProcessGateDoorMorphing();
			m_hGateDoorLeft.hTransform.localScale = m_hGateDoorLeft.hTransitionData.vScale;
			m_hGateDoorRight.hTransform.localScale = m_hGateDoorRight.hTransitionData.vScale;

			// Reset UV mapping to lock state
			GameUtils.GameObjectHandler.SetPolygonUV(m_hGateKeyHole.hMesh,
				64.0f / 2048.0f, 32.0f / 512.0f,
				864.0f / 2048.0f, 96.0f / 512.0f);

			// The hatch block offset, volume, cutscene timer and shake rotation return to zero.
			// The dirty flag is raised so the hatch transform counts as changed.
			m_fCellarHatchBlockVolume = 0.0f;
			m_fCellarHatchBlockOffsetX = 0.0f;
			m_fCellarHatchCutsceneTimer = 0.0f;
			m_fCellarHatchShakeRotation = 0.0f;
			m_bHatchBlockSelected = false;
			m_bCellarHatchTransformDirtyFlag = true;
			m_bCellarHatchCutsceneInProgress = false;
			m_nLadderStepSoundIndex = 0;
			m_fLastCellarRoomOffsetY = 0.0f;
			m_fLadderStepSoundMovement = 0.0f;
			m_hCellarInsideRoom.SetRoomOffsetY(0.0f);
			// Every puzzle part is hidden and its transition data is set back to initial scale,
			// initial position and identity rotation. CopyToTransform then makes the visible
			// transform match.
			for (int i = 0; i < CELLARPUZZLEPART_COUNT; ++i)
			{
				m_hCellarPuzzlePartArray[i].hRenderer.enabled = false;
				m_hCellarPuzzlePartArray[i].hTransitionData.vScale = m_hCellarPuzzlePartArray[i].vTransitionInitialScale;
				m_hCellarPuzzlePartArray[i].hTransitionData.vPosition = m_hCellarPuzzlePartArray[i].vTransitionInitialPos;
				m_hCellarPuzzlePartArray[i].hTransitionData.qRotation = Quaternion.identity;
				m_hCellarPuzzlePartArray[i].hTransitionData.CopyToTransform(m_hCellarPuzzlePartArray[i].hTransform);
			}
			m_hGateKeyTransitionData.Reset();
			m_hCellarPuzzleTransitionData.Reset();

			m_hOpenGateTriggerAnim.ClearAnimationTriggerFlags();

			// Light parts are hidden and returned to their initial scale and position the same
			// way; their rotation is not touched.
			for (int i = 0; i < CELLARLIGHTPART_COUNT; ++i)
			{
				m_hCellarLightPartArray[i].hRenderer.enabled = false;
				m_hCellarLightPartArray[i].hTransitionData.vScale = m_hCellarLightPartArray[i].vTransitionInitialScale;
				m_hCellarLightPartArray[i].hTransitionData.vPosition = m_hCellarLightPartArray[i].vTransitionInitialPos;
				m_hCellarLightPartArray[i].hTransitionData.CopyToTransform(m_hCellarLightPartArray[i].hTransform);
			}

			// Reset content
			if (m_bContentInitiated)
			{
				ResetContent();
			}
		}

		/// <summary>
		/// Called from Reset when content is loaded, and at the end of LoadContent, so a freshly
		/// loaded episode also starts with the hatch-block sound stopped.
		/// </summary>
		private void ResetContent()
		{
			GameLogic.StopGameAudio(SFX_HATCHBLOCK_MOVE, true);
		}

		/// <summary>
		/// Reset runs first so no state from an earlier session survives. The flags are then read
		/// from profile parameter 9, the slot SaveState writes. If the episode counter is past 5,
		/// the story jumps to STATE_Complete; otherwise the state stays -1 until OnEpisodeBegin.
		/// </summary>
		public override void LoadState()
		{
			this.Reset();
			// Optional - bootload all episode content because of good quality setting
			if (DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
			{
				this.LoadContent();
			}

			m_nPuzzleFlags = CoreLogic.GameProfile.GetParam(9);
			// Episode already passed
			if (GameLogic.EpisodeHandler.GetCurrentEpisode() > 5)
			{
				GotoState(STATE_Complete);
			}
		}

		public override void SaveState()
		{
			CoreLogic.GameProfile.SetParam(9, m_nPuzzleFlags);
		}

		/// <summary>
		/// Repeated calls return early once m_bContentInitiated is set. The flag is set before any
		/// loading work, and only UnloadContent clears it.
		/// </summary>
		public override void LoadContent()
		{
			if (m_bContentInitiated)
			{
				return;
			}
			m_bContentInitiated = true;

			// Load episode items
			m_hRavnKey.LoadContent();
			m_hNightRavn.LoadContent();
			// Set transform parent for cellar light components
			GameObject oParentObj = GameObject.Find("gameworld/puzzle");

			// Create cutscene parts
			m_hCellarCutscenePartArray = new SGGameObject[CELLARCUTSCENEPART_COUNT];
			// The two blinds are created 0 wide and the two vignettes 64 wide, all 400 high at z
			// -60. Only the blinds are switched to opaque material and get the single-pixel UV (8,
			// 4).
			m_hCellarCutscenePartArray[CELLARCUTSCENEPART_LEFTBLIND] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC,
				new Vector3(0.0f, 0.0f, -60.0f), new Vector3(0.0f, 400.0f, 1.0f), Vector3.zero);
			m_hCellarCutscenePartArray[CELLARCUTSCENEPART_RIGHTBLIND] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC,
				new Vector3(0.0f, 0.0f, -60.0f), new Vector3(0.0f, 400.0f, 1.0f), Vector3.zero);
			m_hCellarCutscenePartArray[CELLARCUTSCENEPART_LEFTVIGNETTE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC,
				new Vector3(0.0f, 0.0f, -60.0f), new Vector3(64.0f, 400.0f, 1.0f), Vector3.zero);
			m_hCellarCutscenePartArray[CELLARCUTSCENEPART_RIGHTVIGNETTE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(
				MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC,
				new Vector3(0.0f, 0.0f, -60.0f), new Vector3(64.0f, 400.0f, 1.0f), Vector3.zero);
			// Switch to opaque material for this special case
			GameLogic.SwitchToOpaqueMaterial(m_hCellarCutscenePartArray[CELLARCUTSCENEPART_LEFTBLIND]);
			GameLogic.SwitchToOpaqueMaterial(m_hCellarCutscenePartArray[CELLARCUTSCENEPART_RIGHTBLIND]);
			for (int i = 0; i < CELLARCUTSCENEPART_COUNT; ++i)
			{
				m_hCellarCutscenePartArray[i].hTransform.parent = oParentObj.transform;
				m_hCellarCutscenePartArray[i].hGameObject.name = "cellarcutscene" + i;
			}
			GameUtils.GameObjectHandler.SetPolygonUV(m_hCellarCutscenePartArray[CELLARCUTSCENEPART_LEFTBLIND].hMesh,
				8.0f / 512.0f, 4.0f / 256.0f,
				8.0f / 512.0f, 4.0f / 256.0f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hCellarCutscenePartArray[CELLARCUTSCENEPART_RIGHTBLIND].hMesh,
				8.0f / 512.0f, 4.0f / 256.0f,
				8.0f / 512.0f, 4.0f / 256.0f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hCellarCutscenePartArray[CELLARCUTSCENEPART_LEFTVIGNETTE].hMesh,
				88.0f / 512.0f, 4.0f / 256.0f,
				368.0f / 512.0f, 232.0f / 256.0f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hCellarCutscenePartArray[CELLARCUTSCENEPART_RIGHTVIGNETTE].hMesh,
				-88.0f / 512.0f, 4.0f / 256.0f,
				456.0f / 512.0f, 232.0f / 256.0f);

			// Load audio
			GameUtils.AudioHandler.LoadAudio(MUSIC_OPENGATE);
			GameUtils.AudioHandler.LoadAudio(MUSIC_NIGHTRAVN);
			GameUtils.AudioHandler.LoadAudio(SFX_GATE_OPEN);
			GameUtils.AudioHandler.LoadAudio(SFX_HATCH_OPEN);
			GameUtils.AudioHandler.LoadAudio(SFX_GATE_UNLOCK);
			GameUtils.AudioHandler.LoadAudio(SFX_HATCHBLOCK_MOVE);
			GameUtils.AudioHandler.LoadAudio(SFX_GATE_LOCK_DISAPPEAR);
			// Both loops load every id in an inclusive range, which relies on the night raven
			// sound ids being consecutive between each pair of bounds. UnloadContent uses the same
			// ranges.
			for (int i = SFX_NIGHTRAVN_AWAKEN; i <= SFX_NIGHTRAVN_INTERACT_04; ++i)
			{
				GameUtils.AudioHandler.LoadAudio(i);
			}
			for (int i = SFX_NIGHTRAVN_FLYAWAY; i <= SFX_NIGHTRAVN_LOOP_03; ++i)
			{
				GameUtils.AudioHandler.LoadAudio(i);
			}
			// Reset content after load
			ResetContent();

		}

		/// <summary>
		/// Returns early when nothing is loaded, and also when the quality setting bootloads all
		/// episode content, so that content stays resident. Otherwise it undoes LoadContent, and
		/// nulling the cutscene array lets a later LoadContent recreate the parts.
		/// </summary>
		public override void UnloadContent()
		{
			if ((!m_bContentInitiated) || DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
			{
				return;
			}
			m_bContentInitiated = false;

			// Unload episode items
			m_hRavnKey.UnloadContent();
			m_hNightRavn.UnloadContent();
			for (int i = 0; i < CELLARCUTSCENEPART_COUNT; ++i)
			{
				m_hCellarCutscenePartArray[i].Release();
			}
			m_hCellarCutscenePartArray = null;

			// Unload audio
			GameUtils.AudioHandler.UnloadAudio(MUSIC_OPENGATE);
			GameUtils.AudioHandler.UnloadAudio(MUSIC_NIGHTRAVN);
			GameUtils.AudioHandler.UnloadAudio(SFX_GATE_OPEN);
			GameUtils.AudioHandler.UnloadAudio(SFX_HATCH_OPEN);
			GameUtils.AudioHandler.UnloadAudio(SFX_GATE_UNLOCK);
			GameUtils.AudioHandler.UnloadAudio(SFX_HATCHBLOCK_MOVE);
			GameUtils.AudioHandler.UnloadAudio(SFX_GATE_LOCK_DISAPPEAR);
			for (int i = SFX_NIGHTRAVN_AWAKEN; i <= SFX_NIGHTRAVN_INTERACT_04; ++i)
			{
				GameUtils.AudioHandler.UnloadAudio(i);
			}
			for (int i = SFX_NIGHTRAVN_FLYAWAY; i <= SFX_NIGHTRAVN_LOOP_03; ++i)
			{
				GameUtils.AudioHandler.UnloadAudio(i);
			}
		}

		/// <summary>
		/// Resume state comes from the flags. For example, flags 0x00 resume at STATE_DeadBird,
		/// 0x02 (awakened, no key) at STATE_TapToPuke, and 0x06 at STATE_GateKey. The cellar hatch
		/// bit does not affect the choice.
		/// </summary>
		public override void OnEpisodeBegin()
		{
			// Do not unload episode content between states
			this.LoadContent();
			if ((m_nPuzzleFlags & FLAG_BIRD_AWAKENED) == 0)
			{
				GotoState(STATE_DeadBird);
			}
			else if ((m_nPuzzleFlags & FLAG_FOUND_RAVNKEY) == 0)
			{
				GotoState(STATE_TapToPuke);
			}
			else
			{
				GotoState(STATE_GateKey);
			}
		}

		/// <summary>
		/// False both before the first GotoState, when the state is -1, and once STATE_Complete is
		/// reached.
		/// </summary>
		public override bool IsEpisodeActive()
		{
			return (m_nState != -1 && m_nState < STATE_Complete);
		}

		public override bool IsEpisodeFinished()
		{
			return (m_nState == STATE_Complete);
		}

		public override void OnResolutionChange()
		{
		}

		/// <summary>
		/// For example, in STATE_TapToPuke with flags 0x03 the hatch bit is set, so this returns
		/// 12. In STATE_OpenGate it returns 13 whatever the flags are.
		/// </summary>
		public override int GetCurrentHintScenarioIndex()
		{
			if (m_nState < STATE_GateKey)
			{
				return IsCellarHatchOpen() ? SCENARIO_CHOICE.CELLARROOM_DESCRIPTION_02 : SCENARIO_CHOICE.CELLARROOM_DESCRIPTION_01;
			}
			return SCENARIO_CHOICE.GATEROOM_DESCRIPTION_02;
		}

		// Implementation for non-interface method from SGEpisode
		public override void OnChangeActiveRoom(int nRoomIndex)
		{
			// The key and the raven are told about room changes only while the episode is active.
			// The cellar fire below is told in every case.
			if (IsEpisodeActive())
			{
				m_hRavnKey.OnChangeActiveRoom(nRoomIndex);
				m_hNightRavn.OnChangeActiveRoom(nRoomIndex);
			}

			// Some puzzle music handling
			if ((IsEpisodeActive() && m_nState <= STATE_FlyAway) || GameLogic.EpisodeHandler.IsMylingFiresVisible())
			{
				// Applies in states up to STATE_FlyAway, or whenever myling fires are visible.
				// Entering ROOM_WOODS_03 starts MUSIC_NIGHTRAVN at full volume unless it is
				// already playing. Any other room except the two cellar rooms asks for volume 1
				// with a 0.2 argument, and the cellar rooms leave the music untouched.
				if (nRoomIndex == ROOM_WOODS_03)
				{
					if (!GameLogic.IsGameAudioPlaying(MUSIC_NIGHTRAVN))
					{
						m_fEpisodeMusicTargetVolume = 1.0f;
						m_fEpisodeMusicCurrentVolume = 1.0f;
						m_fEpisodeMusicPreviousVolume = 1.0f;
						m_bEpisodeMusicFadeInProgress = false;
						GameLogic.PlayGameAudio(MUSIC_NIGHTRAVN, true);
					}
				}
				else if (nRoomIndex != ROOM_CELLAR_01 &&
					nRoomIndex != ROOM_CELLAR_02)
				{
					SetEpisodeMusicTargetVolume(1.0f, 0.2f);
				}
			}
			else if (IsEpisodeActive() && m_nState == STATE_GateKey)
			{
				// Mirrors the branch above for STATE_GateKey, but with MUSIC_OPENGATE and
				// ROOM_GATE_01. It is reached only when the first condition fails.
				if (nRoomIndex == ROOM_GATE_01)
				{
					if (!GameLogic.IsGameAudioPlaying(MUSIC_OPENGATE))
					{
						m_fEpisodeMusicTargetVolume = 1.0f;
						m_fEpisodeMusicCurrentVolume = 1.0f;
						m_fEpisodeMusicPreviousVolume = 1.0f;
						m_bEpisodeMusicFadeInProgress = false;
						GameLogic.PlayGameAudio(MUSIC_OPENGATE, true);
					}
				}
				else if (nRoomIndex != ROOM_CELLAR_01 &&
					nRoomIndex != ROOM_CELLAR_02)
				{
					SetEpisodeMusicTargetVolume(1.0f, 0.2f);
				}
			}

			// Pass into active room's cellar fire
			m_hCellarFire.OnChangeActiveRoom(nRoomIndex);

			// Leaving for, or staying in, any room other than ROOM_CELLAR_01 raises the hatch
			// dirty flag. Entering the cellar hides the fire when the episode counter is below 5
			// and no myling fire is held, then sets the door light's vertex colour to 1.
			if (nRoomIndex != ROOM_CELLAR_01)
			{
				m_bCellarHatchTransformDirtyFlag = true;
			}
			else
			{
				if ((GameLogic.EpisodeHandler.GetCurrentEpisode() < 5) && 
					(GameLogic.EpisodeHandler.IsMylingFireInPosession() == false))
				{
					m_hCellarFire.Hide();
				}
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hCellarDoorLight, 1.0f);
			}
		}

		// Implementation for non-interface method from SGEpisode
		public override void OnCompanionTransition(float fValue)
		{
			// Ignore
		}

		// Game logic for this episode
		public bool IsNightRavnRising()
		{
			// True only in STATE_TapToPuke.
			return (m_nState == STATE_TapToPuke);
		}

		public bool IsCellarHatchOpen()
		{
			return ((m_nPuzzleFlags & FLAG_CELLARHATCH_OPENED) != 0);
		}

		public bool IsCellarFireVisible()
		{
			// Inverts the cellar fire's hidden flag, so it reports visible until Hide has been
			// called on the fire.
			return !(m_hCellarFire.IsHidden());
		}

		public void SetCellarFireFade(float fValue)
		{
			m_hCellarFire.ApplyFade(fValue);
		}

		public void SetPositionOfCellarFire(float fX, float fY)
		{
			m_hCellarFire.SetCurrentPos(fX, fY);
		}

		public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
		{
			bool bRet = false;
			if (IsEpisodeActive())
			{
				switch (m_nState)
				{
					// Only STATE_DeadBird, STATE_TapToPuke and STATE_GateKey can report true.
					// Every other state, and an inactive episode, returns false.
					case STATE_DeadBird:
					case STATE_TapToPuke:
						if (GameLogic.GetActiveRoomIndex() == ROOM_CELLAR_01)
						{
							// Check if hatch is being touched
							bRet = GameUtils.InputHandler.IsMouseOverSpecialTouch(8);
							if (!bRet)
							{
								// Zone 16 is the same zone whose handle the constructor stores for
								// the hatch block. It is checked only when special touch 8 misses.
								bRet = GameUtils.InputHandler.IsMouseOverSpecialTouch(16);
							}
						}
						else if (GameLogic.GetActiveRoomIndex() == ROOM_CELLAR_02 &&
							Mathf.Abs(m_hNightRavn.GetRelativeWorldPosX()) < 400.0f)
						{
							// The hit box is 96 by 60, centred in x on the bird's position
							// relative to the room scroll. For example, a relative x of 100, a
							// scroll of 20 and a bird y of 50 give a rect at (32, 34) that covers
							// x 32 to 128 and y 34 to 94.
							Rect rIntroBirdRect = new Rect();
							rIntroBirdRect.x = -48.0f + m_hNightRavn.GetRelativeWorldPosX() - GameLogic.GetActiveRoomScrollOffsetX();
							rIntroBirdRect.y = m_hNightRavn.GetBirdPositionY() - 16.0f;
							rIntroBirdRect.width = 96.0f;
							rIntroBirdRect.height = 60.0f;
							bRet = rIntroBirdRect.Contains(vWorldPos);
						}
						break;

					// In the gate key state, only special touch 8 is tested, regardless of which
					// room is active.
					case STATE_GateKey:
						// Check if hatch is being touched
						bRet = GameUtils.InputHandler.IsMouseOverSpecialTouch(8);
						break;
				}
            }
			return bRet;
		}
	}
}
