/////////////////////////////////////////////////////////////////////				
// SGGAMELOGIC_NIGHTRAVN
// Machine State Game Logic handler for the Game Scene: NightRavn.
/////////////////////////////////////////////////////////////////////
// specific dependencies
using UnityEngine;
/////////////////////////////////////////////////////////////////////

public partial class SGGameLogic : MonoBehaviour
{
	/////////////////////////////////////////////////////////////////////
	// CONSTANTS
	/////////////////////////////////////////////////////////////////////
	// inner-class constants
	public partial class SGNightRavn
	{
		/////////////////////////////////////////////////////////////////////
		// CONSTANTS
		/////////////////////////////////////////////////////////////////////
		// inner-logic constants
		private const float NIGHTRAVN_AWAKENING_TOTALTIME = 0.3125f;
		/// <summary>
		/// Durations and limits for the bird's states. IsCurrentStateComplete compares
		/// AWAKENING_TOTALTIME with m_fStateTime, PUKE_TOTALTIME with m_fPukeAnimTime and
		/// OUTRO_TOTALTIME with m_fCurrentTransitionAnimTime. They share whatever time unit those
		/// timers are advanced in, so changing one changes how long that state lasts before it
		/// reports complete.
		/// </summary>
		private const float NIGHTRAVN_PUKEINTRO_TOTALTIME = 0.5f;
		private const float NIGHTRAVN_PUKE_TOTALTIME = 3.5f;
		private const float NIGHTRAVN_OUTRO_TOTALTIME = 10.166667f;
		private const float NIGHTRAVN_PUKE_INCREMENT = 0.25f;
		private const float NIGHTRAVN_MAX_STORED_ANIMTIME = 1.0f;

		/// <summary>
		/// State IDs for m_nState. m_nState starts at -1, which matches none of them, until Reset
		/// sets HIDDEN. Only AWAKENING, PUKE and OUTRO can ever report complete in
		/// IsCurrentStateComplete; every other value, -1 included, always reports false.
		/// </summary>
		public const int NIGHTRAVN_STATE_DEAD = 0;
		public const int NIGHTRAVN_STATE_AWAKENING = 1;
		public const int NIGHTRAVN_STATE_IDLE = 2;
		public const int NIGHTRAVN_STATE_PUKE = 3;
		public const int NIGHTRAVN_STATE_OUTRO = 4;
		public const int NIGHTRAVN_STATE_HIDDEN = 5;
		/////////////////////////////////////////////////////////////////////
		
		/////////////////////////////////////////////////////////////////////
		// INDICES
		/////////////////////////////////////////////////////////////////////
		// inner-part indices
		private const int PART_ROOT = 0;
		/// <summary>
		/// Part indices into m_hPartArray. PART_ROOT must stay 0, because the "disable non-root
		/// parts" loops start at PART_BODY and so leave only the root's renderer on. PART_COUNT
		/// also sizes the flattened transition-animation array.
		/// </summary>
		private const int PART_BODY = 1;
		private const int PART_HEAD = 2;
		private const int PART_LEFTWING = 3;
		private const int PART_RIGHTWING = 4;
		private const int PART_BIRD = 5;
		private const int PART_KEY = 6;
		private const int PART_COUNT = 7;
		
		// inner-transition-animation indices
		private const int TRANSANIM_BIRTH = 0;
		/// <summary>
		/// Transition kinds. Each part owns one animation slot per kind, at index kind + part *
		/// TRANSANIM_COUNT (see GetTransAnimIndex), so adding a kind means raising TRANSANIM_COUNT
		/// and registering a slot for every part.
		/// </summary>
		private const int TRANSANIM_OUTRO = 1;
		private const int TRANSANIM_COUNT = 2;
		
		// inner-animation-trigger indices
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_01 = 0;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_02 = 1;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_03 = 2;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_04 = 3;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_05 = 4;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_06 = 5;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_07 = 6;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_08 = 7;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_09 = 8;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_10 = 9;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_11 = 10;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_12 = 11;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_13 = 12;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_14 = 13;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_15 = 14;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_16 = 15;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_17 = 16;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_18 = 17;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_19 = 18;
		private const int ANIMTRIGGER_OUTRO_BIRD_FOOTLOOSE = 19;
		private const int ANIMTRIGGER_OUTRO_KEY_AUDIO = 20;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_01 = 21;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_02 = 22;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_03 = 23;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_04 = 24;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_05 = 25;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_06 = 26;
		private const int ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_07 = 27;
		/// <summary>
		/// Trigger IDs are keys into m_hAnimationTriggerIndexTable, not the handles the animations
		/// return. IDs 0–18 belong to the left-wing outro, 19 to the bird outro, 20 to the key
		/// outro and 21–27 to the right-wing outro. Both trigger queries route by these same
		/// ranges, so a new ID needs a registration in LoadContent and a case in both switches.
		/// </summary>
		private const int ANIMTRIGGER_COUNT = 28;
		/////////////////////////////////////////////////////////////////////
		
		/////////////////////////////////////////////////////////////////////
		// MEMBERS
		/////////////////////////////////////////////////////////////////////	
		// state & content members
		private bool m_bContentInitiated = false;
		/// <summary>
		/// -1 until Reset is called; GotoState overwrites it only after its state-entry code has
		/// run, so that code can still read the previous state.
		/// </summary>
		private int m_nState = -1;
		/// <summary>
		/// Zeroed on every GotoState. GotoState(PUKE) reads it before the reset, so there it holds
		/// the time spent in the state being left.
		/// </summary>
		private float m_fStateTime = 0.0f;
		
		// animation members
		private float m_fPukeAnimTime = 0.0f;
		
		// puke-speed-up members
		private float m_fTimeSinceLastPuke = 0.0f;
		/// <summary>
		/// Cleared together with m_fTimeSinceLastPuke, both in Reset and on entering PUKE.
		/// </summary>
		private float m_fStoredPukeAnimTime = 0.0f;
		
		// MACHINE STATE: PUKE (and intro to it) members
		private int m_nCurrentRavnAnimFrame = -1;
		/// <summary>
		/// -1 marks that no bird frame has been applied yet; set on Reset and on entering PUKE.
		/// </summary>
		private int m_nCurrentPukeSoundIndex = 0;
		/// <summary>
		/// Raised on entering PUKE and cleared by Reset.
		/// </summary>
		private bool m_bPukeIntroInProgress = false;
		
		// - audio members
		private float m_fPukeUserAudioCurrentPitch = 0.0f;
		
		// positioning members
		private float m_fTargetPositionX = 0.0f;
		
		// puke animation sequence members
		private readonly int[] m_hBirdIdleAnimSequence		= new int[] {  6, 14,  6, 15 };
		/// <summary>
		/// Bird sprite frame numbers, four per sequence, for SetPartSprite(PART_BIRD, …).
		/// GotoState(PUKE) steps the idle sequence at 0.125 per entry. Both 0 and 2 in the idle
		/// sequence hold frame 6, which is the case GotoState(PUKE) tests for.
		/// </summary>
		private readonly int[] m_hBirdPukeAnimSequence		= new int[] {  9, 10,  9, 11 };
		private readonly int[] m_hBirdInitialPukeAnimSequence	= new int[] {  6,  7,  5,  8 };
		/// <summary>
		/// Nineteen entries, the same count as the WINGFLAP_01..19 triggers, cycling through the
		/// values 4, 3, 2, 3.
		/// </summary>
		private readonly int[] m_hOutroWingFlapAnimSequence = new int[] {  4,  3,  2,  3,  4,  3,  2,  3,  4,  3,  2,  3,
											 4,  3,  2,  3,  4,  3,  2 };
		
		// part members
		private SGGameUtils.SGGameObject	m_hParent = null;
		/// <summary>
		/// Both stay null until LoadContent and are nulled again by UnloadContent, so any code that
		/// touches them must run only while m_bContentInitiated is true.
		/// </summary>
		private SGGameUtils.SGGameObject[]	m_hPartArray = null;
		
		// transition-related members
		private int					m_nCurrentTransitionAnimState = -1;
		/// <summary>
		/// -1 until ChangeTransitionAnim picks a kind; ChangeTransitionAnim also zeroes
		/// m_fCurrentTransitionAnimTime, which the OUTRO completion test reads.
		/// </summary>
		private float				m_fCurrentTransitionAnimTime = 0.0f;
		/// <summary>
		/// Created in LoadContent and hard-reset by ResetContent.
		/// </summary>
		private SGGameUtils.SGTransitionData		m_hCurrentTransitionData = null;
		private SGGameUtils.SGTransitionAnimation2D[]	m_hTransitionAnimation2DArray = null;
		/// <summary>
		/// Holds the handle that RegisterAnimationTrigger returned for each trigger ID. A handle is
		/// only meaningful to the animation it was registered on, so lookups must use that same
		/// part's outro slot.
		/// </summary>
		private int[]					m_hAnimationTriggerIndexTable = null;
		
		// - audio members
		private int m_nPukeUserAudioIndex = -1;
		
		// Localized Game Logic
		private static SGGameLogic GameLogic = null;
		/// <summary>
		/// Static, so every SGNightRavn shares one reference to each component, looked up by the
		/// first constructor that finds them null.
		/// </summary>
		private static SGGameUtils GameUtils = null;
		private static SGDeviceSpecific DeviceSpecific = null;
		/////////////////////////////////////////////////////////////////////
		
		/////////////////////////////////////////////////////////////////////
		// CONSTRUCTOR
		/////////////////////////////////////////////////////////////////////
		// - CTor
		public SGNightRavn()
		{
			// GameObject.Find returns null when no object named "core" or "device" exists, and the
			// following GetComponent call would then throw. These objects must therefore exist
			// before any SGNightRavn is constructed.
			if(GameLogic == null)
				GameLogic = (SGGameLogic)(GameObject.Find("core").GetComponent("SGGameLogic"));
			
			if(GameUtils == null)
				GameUtils = (SGGameUtils)(GameObject.Find("core").GetComponent("SGGameUtils"));
			
			if(DeviceSpecific == null)
				DeviceSpecific = (SGDeviceSpecific)(GameObject.Find("device").GetComponent("SGDeviceSpecific"));
			
			////////////////
			// audio object
			m_nPukeUserAudioIndex	= GameUtils.AudioHandler.CreateEmptyUserAudioInstance();
			// Each instance owns one user audio instance, created here so its index is valid even
			// before LoadContent. It relies on GameUtils having been resolved just above.
			GameUtils.AudioHandler.SetUserAudioInstanceResource(m_nPukeUserAudioIndex, SFX_NIGHTRAVN_RISE);
		}
		/////////////////////////////////////////////////////////////////////
		
		/////////////////////////////////////////////////////////////////////
		// INIT & OUTRO
		/////////////////////////////////////////////////////////////////////
		// - Reset
		public void Reset()
		{
			// state & animation
			m_nState		= NIGHTRAVN_STATE_HIDDEN;
			// Sets HIDDEN directly instead of calling GotoState, so GotoState's HIDDEN entry code
			// does not run here; parts are hidden through ResetContent instead, and only when
			// content is loaded.
			m_fStateTime		= 0.0f;
			m_fPukeAnimTime		= 0.0f;
			
			// puke-speed-up members
			m_fTimeSinceLastPuke = 0.0f;
			m_fStoredPukeAnimTime = 0.0f;
			
			// MACHINE STATE: PUKE (and intro to it) members
			m_fPukeUserAudioCurrentPitch = 0.0f;
			m_nCurrentRavnAnimFrame	= -1;
			m_nCurrentPukeSoundIndex	= 0;
			m_bPukeIntroInProgress		= false;
						
			// transition-related members
			m_nCurrentTransitionAnimState = -1;
			m_fCurrentTransitionAnimTime = 0.0f;
			
			// ResetContent dereferences the parent, the parts and the transition data, which are
			// all null before LoadContent and after UnloadContent.
			if(m_bContentInitiated)
				ResetContent();
			
			// kill audio
			GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_01, true);
			// The loops and the user audio are stopped whether or not content is loaded, so Reset
			// is always enough to silence the bird.
			GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_02, true);
			GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_03, true);
			GameUtils.AudioHandler.StopUserAudioInstance(m_nPukeUserAudioIndex, true);
		}
		
		// - ResetContent
		private void ResetContent()
		{
			// hard reset transition data
			m_hCurrentTransitionData.Reset();
			
			// initial position
			m_hParent.hTransform.localPosition	=
			m_hParent.hTransitionData.vPosition	= m_hParent.vTransitionInitialPos;
			// The target X starts equal to the current X, so nothing is left pending as a
			// horizontal move after a reset.
			m_fTargetPositionX			= m_hParent.hTransitionData.vPosition.x;
			
			// disable non-root parts
			for(int i = PART_BODY; i < PART_COUNT; i++)
				m_hPartArray[i].hRenderer.enabled = false;
			
			// transition init
			for(int i = 0; i < PART_COUNT; i++)
			{
				// Restores every part, the root included, to the scale and position captured as
				// transition-initial values.
				m_hPartArray[i].hTransform.localScale	= m_hPartArray[i].vTransitionInitialScale;
				m_hPartArray[i].hTransform.localPosition= m_hPartArray[i].vTransitionInitialPos;
			}

			// head init
			m_hPartArray[PART_HEAD].hTransitionData.vScale.x
			= m_hPartArray[PART_HEAD].hTransitionData.vScale.y	= 0.0f;
			// Only x and y of the head's scale are zeroed; z keeps its value. The head therefore
			// starts collapsed, and its transform and transition data agree on that.
			m_hPartArray[PART_HEAD].hTransform.localScale
			= m_hPartArray[PART_HEAD].hTransitionData.vScale;
		}
		
		public void LoadContent()
		{
			// Loading is idempotent: a second call returns without rebuilding objects or
			// registering triggers twice.
			if(m_bContentInitiated)
				return;
			
			// initiate members
			m_bContentInitiated		= true;
		
			//////////////////////
			// create game objects
			
			// find parent object as needed for initial transforms
			GameObject PuzzleNode = GameObject.Find("gameworld/puzzle");
			
			// create hierarchy of inner objects
			m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy(
				"nightravn", GameLogic.GetSceneMaterial(SGGameLogic.SCENEMATERIAL_WOODS_04)
				, SGGameLogic.SCENEMATERIAL_WOODS_04);
			// Parented under the puzzle node, so all positions set below are local to that node.
			// The call throws if "gameworld/puzzle" is missing.
			m_hParent.hTransform.parent = PuzzleNode.transform;
			m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];
			// Parts are found by path inside the hierarchy just created. The key sits directly
			// under "nightravn" rather than under "nr_root", so it does not inherit the root's
			// transform.
			m_hPartArray[PART_ROOT]	= GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/nightravn/nr_root");
			m_hPartArray[PART_BODY]	= GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/nightravn/nr_root/nr_body");
			m_hPartArray[PART_HEAD]	= GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/nightravn/nr_root/nr_head");
			m_hPartArray[PART_LEFTWING] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/nightravn/nr_root/nr_wing01");
			m_hPartArray[PART_RIGHTWING]	= GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/nightravn/nr_root/nr_wing02");
			m_hPartArray[PART_BIRD]	= GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/nightravn/nr_root/nr_bird");
			m_hPartArray[PART_KEY]	= GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/nightravn/key");
			
			/////////////////
			// initial values
			
			// parent
			m_hParent.vTransitionInitialPos.x	= m_hParent.hTransitionData.vPosition.x	= 1140.0f;
			// Start position in the puzzle node's local space: (1140, 20, -35). OnChangeActiveRoom
			// later adds the room scroll offset to this x.
			m_hParent.vTransitionInitialPos.y	= m_hParent.hTransitionData.vPosition.y	= 20.0f;
			m_hParent.vTransitionInitialPos.z	= m_hParent.hTransitionData.vPosition.z	= -35.0f;
			m_hParent.hTransform.localPosition	= m_hParent.hTransitionData.vPosition;
			
			// children
			m_hPartArray[PART_ROOT].vTransitionInitialPos	=
			m_hPartArray[PART_ROOT].hTransitionData.vPosition	= Vector3.zero;
			
			// For the parts below the root, only z is set, giving head -1, bird -2, wings +1, body
			// and key 0. Their x and y keep whatever the found objects supplied.
			m_hPartArray[PART_BODY].vTransitionInitialPos.z	=
			m_hPartArray[PART_BODY].hTransitionData.vPosition.z	= 0.0f;
			
			m_hPartArray[PART_HEAD].vTransitionInitialPos.z	=
			m_hPartArray[PART_HEAD].hTransitionData.vPosition.z	= -1.0f;
			
			m_hPartArray[PART_LEFTWING].vTransitionInitialPos.z	=
			m_hPartArray[PART_LEFTWING].hTransitionData.vPosition.z	= 1.0f;
			m_hPartArray[PART_RIGHTWING].vTransitionInitialPos.z=
			m_hPartArray[PART_RIGHTWING].hTransitionData.vPosition.z= 1.0f;
			
			m_hPartArray[PART_BIRD].vTransitionInitialPos.z	=
			m_hPartArray[PART_BIRD].hTransitionData.vPosition.z	= -2.0f;
			
			m_hPartArray[PART_KEY].vTransitionInitialPos.z	=
			m_hPartArray[PART_KEY].hTransitionData.vPosition.z	= 0.0f;
			
			// disable non-root parts
			for(int i = PART_BODY; i < PART_COUNT; i++)
				m_hPartArray[i].hRenderer.enabled = false;
			// Pushes the transition-data positions onto the transforms, so both agree before
			// ResetContent runs.
			for(int i = 0; i < PART_COUNT; i++)
				m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
			
			// make appropriate meshes compatible with polygon-uv (to give finer control over uv's)
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[PART_BODY].hMesh);
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[PART_HEAD].hMesh);
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[PART_BIRD].hMesh);
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[PART_LEFTWING].hMesh);
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[PART_RIGHTWING].hMesh);
			
			// prepare transition data
			m_hCurrentTransitionData	= new SGGameUtils.SGTransitionData();
			
			// prepare individual transition animations
			m_hTransitionAnimation2DArray	= new SGGameUtils.SGTransitionAnimation2D[PART_COUNT * TRANSANIM_COUNT];
			
			// root transitions
			m_hTransitionAnimation2DArray[TRANSANIM_BIRTH +	(PART_ROOT * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_root", "birth");
			m_hTransitionAnimation2DArray[TRANSANIM_OUTRO + (PART_ROOT * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_root", "outro");
			
			// body transitions
			m_hTransitionAnimation2DArray[TRANSANIM_BIRTH +	(PART_BODY * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_body", "birth");
			m_hTransitionAnimation2DArray[TRANSANIM_OUTRO + (PART_BODY * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_body", "outro");
			
			// head transitions
			m_hTransitionAnimation2DArray[TRANSANIM_BIRTH +	(PART_HEAD * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_head", "birth");
			m_hTransitionAnimation2DArray[TRANSANIM_OUTRO + (PART_HEAD * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_head", "outro");
			
			// left wing transitions
			m_hTransitionAnimation2DArray[TRANSANIM_BIRTH +	(PART_LEFTWING * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_wing01", "birth");
			m_hTransitionAnimation2DArray[TRANSANIM_OUTRO + (PART_LEFTWING * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_wing01", "outro");
			
			// right wing transitions
			m_hTransitionAnimation2DArray[TRANSANIM_BIRTH +	(PART_RIGHTWING * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_wing02", "birth");
			m_hTransitionAnimation2DArray[TRANSANIM_OUTRO + (PART_RIGHTWING * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_wing02", "outro");
			
			// bird transitions (no birth)
			m_hTransitionAnimation2DArray[TRANSANIM_BIRTH +	(PART_BIRD * TRANSANIM_COUNT)] = null;
			m_hTransitionAnimation2DArray[TRANSANIM_OUTRO + (PART_BIRD * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "nr_bird", "outro");
			
			// key transitions (no birth)
			m_hTransitionAnimation2DArray[TRANSANIM_BIRTH +	(PART_KEY * TRANSANIM_COUNT)] = null;
			m_hTransitionAnimation2DArray[TRANSANIM_OUTRO + (PART_KEY * TRANSANIM_COUNT)]
			= GameUtils.CreateSGTransitionAnimation2DViaResource(
				"nightravn", "key", "outro");
			
			// prepare animation triggers
			m_hAnimationTriggerIndexTable = new int [ANIMTRIGGER_COUNT];
			
			// outro-specific wing flap triggers (19)
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_01]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(64, 65);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_02]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(86, 87);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_03]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(94, 95);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_04]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(117
				, 118);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_05]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(127, 128);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_06]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(148, 149);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_07]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(156, 157);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_08]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(179, 180);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_09]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(192, 193);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_10]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(206, 207);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_11]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(214, 215);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_12]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(245
				, 246);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_13]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(252
				, 253);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_14]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(269
				, 270);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_15]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(277
				, 278);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_16]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(304
				, 305);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_17]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(311
				, 312);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_18]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(336
				, 337);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_19]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(344
				, 345);
			// The bird's trigger spans 86 to 92, a wider pair than the one-apart pairs used for
			// the wing triggers.
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_BIRD_FOOTLOOSE]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BIRD, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(86, 92);
			
			// post-puke animation triggers
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_KEY_AUDIO]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_KEY, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(379
				, 380);
			// Right-wing triggers 21–27 live on a different animation from the left-wing ones, so
			// their pairs may coincide with left-wing pairs (179/180 appears in both) without
			// clashing.
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_01]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(54, 55);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_02]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(119
				, 120);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_03]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(179, 180);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_04]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(239
				, 240);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_05]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(309
				, 310);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_06]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(359
				, 360);
			m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_07]
			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
				.RegisterAnimationTrigger(419
				, 420);
			
			////////////
			// finalize
			ResetContent();
		}
		
		// - UnloadContent
		public void UnloadContent()
		{
			// Unloading without loaded content does nothing, which keeps Release from being called
			// on null parts.
			if(!m_bContentInitiated)
				return;
			
			m_bContentInitiated = false;
			
			// release objects
			m_hParent.Release();
			// Releases the parent and then each part individually.
			for(int i = 0; i < PART_COUNT; i++)
				m_hPartArray[i].Release();
			
			// release other objects individually
			m_hParent = null;
			m_hPartArray = null;
			m_hCurrentTransitionData = null;
			m_hTransitionAnimation2DArray = null;
			// Fields are nulled first, so the Reset that follows sees m_bContentInitiated false
			// and skips ResetContent. It only restores the fields and stops the audio.
			m_hAnimationTriggerIndexTable = null;
			
			// reset from here because our inits are lost after release
			Reset();
		}
		
		// - GetTransAnimIndex
		private int GetTransAnimIndex(int nPartIndex, int nTransAnim)
		{
			// Flattened index into m_hTransitionAnimation2DArray. Example: left-wing outro is 1 +
			// 3 × 2 = 7, and bird birth is 0 + 5 × 2 = 10.
			return (nTransAnim + nPartIndex * TRANSANIM_COUNT);
		}
		/////////////////////////////////////////////////////////////////////
		
		/////////////////////////////////////////////////////////////////////
		// LOGIC
		/////////////////////////////////////////////////////////////////////
		// - SetPartSprite
		private void SetPartSprite(int nPartIndex, int nAnimFrame)
		{
			// Picks one sheet cell for a part by setting a polygon UV of a given width and height
			// from a start point. Cells are 0.09375 wide. Parts without a case (root, head, key)
			// are left unchanged.
			float Polygon_StartX = 0.0f, Polygon_StartY = 0.0f;
			
			switch(nPartIndex)
			{
				case PART_BODY:
					
					// Body frame n starts at x = n × 0.09375. For example, frame 2 gives x =
					// 0.1875 with y fixed at 0.703125, spanning 0.09375 × 0.296875.
					Polygon_StartX = nAnimFrame * 0.0937500f;
					Polygon_StartY = 0.703125f;
					GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh,
						0.09375f, 0.296875f, Polygon_StartX, Polygon_StartY);
					
				break;
				case PART_LEFTWING:
					
					Polygon_StartX = nAnimFrame * 0.0937500f;
					Polygon_StartY = 0.500000f;
					GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh,
						0.09375f, 0.203125f, Polygon_StartX, Polygon_StartY);
					
				break;
				case PART_RIGHTWING:
					
					// The right wing starts one cell further right and uses a negative width.
					// Frame n therefore spans the same cell as left-wing frame n, but with x
					// running from its right edge back to its left. For example, frame 1 runs from
					// 0.1875 to 0.09375.
					Polygon_StartX = 0.0937500f + nAnimFrame * 0.0937500f;
					Polygon_StartY = 0.500000f;
					GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh,
						-0.09375f, 0.203125f, Polygon_StartX, Polygon_StartY);
					
				break;
				case PART_BIRD:
					
					// Bird frames lie in rows of 10. The column is n % 10, and each row is
					// 0.109375 lower than the previous, starting at 0.390625. For example, frame
					// 14 gives x = 4 × 0.09375 = 0.375 and y = 0.390625 − 0.109375 = 0.28125.
					Polygon_StartX = (nAnimFrame % 10) * 0.0937500f;
					Polygon_StartY = 0.3906250f - (nAnimFrame / 10) * 0.1093750f;
					GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh,
						0.09375f, 0.109375f, Polygon_StartX, Polygon_StartY);
					
				break;
			}
		}
		
		// - OnChangeActiveRoom
		public void OnChangeActiveRoom(int nRoomIndex)
		{
			// Only room 25 shows the bird, and only when it is not HIDDEN. Only the bird and head
			// renderers are switched on here; the other parts are left as they were.
			if( nRoomIndex == 25
			&& m_nState != NIGHTRAVN_STATE_HIDDEN )
			{
				m_hPartArray[PART_BIRD].hRenderer.enabled	= true;
				m_hPartArray[PART_HEAD].hRenderer.enabled	= true;
				// Re-anchors x to the initial position plus the room's scroll offset. The
				// transform and target are set to the same value, so no leftover move toward an
				// old target remains.
				m_hParent.hTransitionData.vPosition.x
				= m_hParent.vTransitionInitialPos.x + GameLogic.GetActiveRoomScrollOffsetX();
				m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
				m_fTargetPositionX = m_hParent.hTransitionData.vPosition.x;
			}
			else
			{
				// disable all parts except root so it's alpha will still pass-through to children
				for(int i = PART_BODY; i < PART_COUNT; i++)
					m_hPartArray[i].hRenderer.enabled = false;
			}
		}
		
		// - GetRelativeWorldPosX
		public float GetRelativeWorldPosX()
		{
			// Reads the transition data, not the transform, so these getters report the logical
			// position even while a transform is being changed elsewhere.
			return m_hParent.hTransitionData.vPosition.x;
		}
		
		// - GetRelativeWorldPosY
		public float GetRelativeWorldPosY()
		{
			return m_hParent.hTransitionData.vPosition.y;
		}
		
		// - GetBirdPositionY (bird is a common script-position since scripts often relate to the bird)
		public float GetBirdPositionY()
		{
			// Returns the bird part's transition-data y.
			return( m_hPartArray[PART_BIRD].hTransitionData.vPosition.y );
		}
		
		// - GetCurrentKeyTransform
		public void GetCurrentKeyTransform(SGGameUtils.SGTransitionData td)
		{
			// Fills the caller's object with the key's current local scale, position and rotation,
			// read from the transform itself. td must not be null.
			td.vScale	= m_hPartArray[PART_KEY].hTransform.localScale;
			td.vPosition	= m_hPartArray[PART_KEY].hTransform.localPosition;
			td.qRotation	= m_hPartArray[PART_KEY].hTransform.localRotation;
		}
		
		// - ChangeTransitionAnim
		private void ChangeTransitionAnim(int nTransAnim)
		{
			// constrain values
			if(nTransAnim < TRANSANIM_BIRTH || nTransAnim >= TRANSANIM_COUNT)
				return;
			
			// init params
			m_fCurrentTransitionAnimTime	= 0.0f;
			// Kinds outside 0..TRANSANIM_COUNT−1 are ignored with no state change. Otherwise the
			// timer restarts and the chosen kind becomes current.
			m_nCurrentTransitionAnimState	= nTransAnim;
			
			// transition prep
			for(int ii = 0; ii < PART_COUNT; ii++)
			{
				// Clears the trigger flags on this kind's slot for every part, skipping null slots
				// such as bird and key birth, so triggers can fire again on replay.
				int AnimIndex = ii * TRANSANIM_COUNT;
				if(m_hTransitionAnimation2DArray[nTransAnim + AnimIndex] != null)
					m_hTransitionAnimation2DArray[nTransAnim + AnimIndex].ClearAnimationTriggerFlags();
			}
		}
		
		// - GotoState
		public void GotoState(int nState)
		{
			// state out
			switch(nState)
			{
				// The switch runs on the incoming state before m_nState changes, so each case can
				// still test the previous state. Calling GotoState with the current state runs its
				// entry code again.
				case NIGHTRAVN_STATE_DEAD:
					// death is intentional by someone asking Game Logic to change stages
					
					// set sprite to invisible
					SetPartSprite(PART_BIRD, 0);
					break;
				
				case NIGHTRAVN_STATE_AWAKENING:
					
					// play the birth sound
					GameLogic.PlayGameAudio(SGGameLogic.SFX_NIGHTRAVN_AWAKEN, false);
					break;
				
				// Entering IDLE from PUKE hands play back to the game and silences all puke audio.
				// Entering IDLE from any other state does nothing beyond the state change.
				case NIGHTRAVN_STATE_IDLE:
					
					// if idle happens, we are expecting to exit vomit state, which is a one-time only thing -- so get out, complete.
					if(m_nState == NIGHTRAVN_STATE_PUKE)
					{
						// request to put player back in play state
						GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
						
						// kill audio
						GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_01, true);
						GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_02, true);
						GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_03, true);
						GameUtils.AudioHandler.StopUserAudioInstance(m_nPukeUserAudioIndex, true);
					}
					break;
					
				case NIGHTRAVN_STATE_PUKE:
					
					// m_fStateTime still holds the time spent in the previous state. At 0.125 per
					// entry, it picks the idle frame currently showing. For example, t = 0.3 gives
					// 2.4, truncated to 2; sequence entry 2 is frame 6, so the puke timer starts
					// at 0.125 instead of 0.
					float AnimFrameTime = m_fStateTime / 0.125f;
					int AnimFrame = (int)AnimFrameTime;
					AnimFrame %= m_hBirdIdleAnimSequence.Length;

					if(m_hBirdIdleAnimSequence[AnimFrame] == 6)
						m_fPukeAnimTime = 0.125f;
					else
						m_fPukeAnimTime = 0.0f;
					
					// puke-speed-up members
					m_fTimeSinceLastPuke = 0.0f;
					m_fStoredPukeAnimTime = 0.0f;
					
					m_nCurrentRavnAnimFrame	= -1;
					m_bPukeIntroInProgress = true;
					
					// prepare audio segues
					m_fPukeUserAudioCurrentPitch = 0.0f;
					// The user audio starts looping at pitch 0 and the three loops start at volume
					// 0. None of them becomes audible from this method alone.
					GameUtils.AudioHandler.PlayUserAudioInstance(m_nPukeUserAudioIndex, true);
					GameUtils.AudioHandler.SetUserAudioInstancePitch(
						m_nPukeUserAudioIndex, m_fPukeUserAudioCurrentPitch);
					GameLogic.PlayGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_01, true);
					GameLogic.PlayGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_02, true);
					GameLogic.PlayGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_03, true);
					GameLogic.SetGameAudioVolume(SGGameLogic.SFX_NIGHTRAVN_LOOP_01, 0.0f);
					GameLogic.SetGameAudioVolume(SGGameLogic.SFX_NIGHTRAVN_LOOP_02, 0.0f);
					GameLogic.SetGameAudioVolume(SGGameLogic.SFX_NIGHTRAVN_LOOP_03, 0.0f);
					
					break;
				
				case NIGHTRAVN_STATE_OUTRO:
					
					// Restarts the outro timer that IsCurrentStateComplete compares with
					// NIGHTRAVN_OUTRO_TOTALTIME, and stops the puke user audio.
					ChangeTransitionAnim(TRANSANIM_OUTRO);
					GameLogic.PlayGameAudio(SGGameLogic.SFX_NIGHTRAVN_FLYAWAY, false);
					GameUtils.AudioHandler.StopUserAudioInstance(m_nPukeUserAudioIndex, true);
					break;
					
				// Hides every part but the root and stops the three loops; the user audio instance
				// is not stopped here.
				case NIGHTRAVN_STATE_HIDDEN:
					
					// if state is hidden, turn off the rest of the parts
					// disable all parts except root so it's alpha will still pass-through to children
					for(int i = PART_BODY; i < PART_COUNT; i++)
						m_hPartArray[i].hRenderer.enabled = false;
					
					GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_01, true);
					GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_02, true);
					GameLogic.StopGameAudio(SGGameLogic.SFX_NIGHTRAVN_LOOP_03, true);
					break;
			}
			
			// state in
			m_nState = nState;
			// Every state starts its own timer at zero.
			m_fStateTime = 0.0f;
		}
		
		// - GetCurrentState
		public int GetCurrentState()
		{
			return m_nState;
		}
		
		// - IsCurrentStateComplete
		public bool IsCurrentStateComplete()
		{
			// Unlisted states fall through with false, so IDLE, DEAD, HIDDEN and -1 never report
			// complete.
			bool Ret = false;
			
			// query and notify "is-complete"
			switch(m_nState)
			{
				case NIGHTRAVN_STATE_AWAKENING:
					Ret = (m_fStateTime > NIGHTRAVN_AWAKENING_TOTALTIME);
					break;
					
				case NIGHTRAVN_STATE_PUKE:
					// PUKE is timed by m_fPukeAnimTime, not m_fStateTime. Because GotoState may
					// seed it at 0.125, its time to completion can be shorter than PUKE_TOTALTIME
					// by that amount.
					Ret = (m_fPukeAnimTime > NIGHTRAVN_PUKE_TOTALTIME);
					break;
					
				case NIGHTRAVN_STATE_OUTRO:	
					// All comparisons are strict, so a timer exactly equal to its limit is not yet
					// complete.
					Ret = (m_fCurrentTransitionAnimTime > NIGHTRAVN_OUTRO_TOTALTIME);
					break;
			}
			
			return Ret;
		}
		
		// - IsAnimationTriggerActive
		private bool IsAnimationTriggerActive(int nID)
		{
			// query and notify "is-animation-triggered"
			bool Ret = false;
			
			// Maps a trigger ID to the part animation it was registered on and passes along the
			// handle stored for it. IDs outside 0–27 return false.
			switch(nID)
			{
				case ANIMTRIGGER_OUTRO_WINGFLAP_01:
				case ANIMTRIGGER_OUTRO_WINGFLAP_02:
				case ANIMTRIGGER_OUTRO_WINGFLAP_03:
				case ANIMTRIGGER_OUTRO_WINGFLAP_04:
				case ANIMTRIGGER_OUTRO_WINGFLAP_05:
				case ANIMTRIGGER_OUTRO_WINGFLAP_06:
				case ANIMTRIGGER_OUTRO_WINGFLAP_07:
				case ANIMTRIGGER_OUTRO_WINGFLAP_08:
				case ANIMTRIGGER_OUTRO_WINGFLAP_09:
				case ANIMTRIGGER_OUTRO_WINGFLAP_10:
				case ANIMTRIGGER_OUTRO_WINGFLAP_11:
				case ANIMTRIGGER_OUTRO_WINGFLAP_12:
				case ANIMTRIGGER_OUTRO_WINGFLAP_13:
				case ANIMTRIGGER_OUTRO_WINGFLAP_14:
				case ANIMTRIGGER_OUTRO_WINGFLAP_15:
				case ANIMTRIGGER_OUTRO_WINGFLAP_16:
				case ANIMTRIGGER_OUTRO_WINGFLAP_17:
				case ANIMTRIGGER_OUTRO_WINGFLAP_18:
				case ANIMTRIGGER_OUTRO_WINGFLAP_19:
					
					// All nineteen left-wing IDs query the same left-wing outro animation, each
					// with its own handle.
					Ret = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
						.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);	
				break;
				case ANIMTRIGGER_OUTRO_BIRD_FOOTLOOSE:
					
					Ret = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BIRD, TRANSANIM_OUTRO)]
						.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
				break;
				case ANIMTRIGGER_OUTRO_KEY_AUDIO:
					
					Ret = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_KEY, TRANSANIM_OUTRO)]
						.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
				break;
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_01:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_02:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_03:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_04:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_05:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_06:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_07:
					
					Ret = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
						.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
				break;
			}
			
			return Ret;
		}
		
		// - IsAnimationTriggerFinished
		private bool IsAnimationTriggerFinished(int nID)
		{
			// query and notify "is-animation-triggered"
			bool Ret = false;
			
			// Same routing as IsAnimationTriggerActive, but asks whether the trigger has finished.
			// The same true argument is passed for every ID.
			switch(nID)
			{
				case ANIMTRIGGER_OUTRO_WINGFLAP_01:
				case ANIMTRIGGER_OUTRO_WINGFLAP_02:
				case ANIMTRIGGER_OUTRO_WINGFLAP_03:
				case ANIMTRIGGER_OUTRO_WINGFLAP_04:
				case ANIMTRIGGER_OUTRO_WINGFLAP_05:
				case ANIMTRIGGER_OUTRO_WINGFLAP_06:
				case ANIMTRIGGER_OUTRO_WINGFLAP_07:
				case ANIMTRIGGER_OUTRO_WINGFLAP_08:
				case ANIMTRIGGER_OUTRO_WINGFLAP_09:
				case ANIMTRIGGER_OUTRO_WINGFLAP_10:
				case ANIMTRIGGER_OUTRO_WINGFLAP_11:
				case ANIMTRIGGER_OUTRO_WINGFLAP_12:
				case ANIMTRIGGER_OUTRO_WINGFLAP_13:
				case ANIMTRIGGER_OUTRO_WINGFLAP_14:
				case ANIMTRIGGER_OUTRO_WINGFLAP_15:
				case ANIMTRIGGER_OUTRO_WINGFLAP_16:
				case ANIMTRIGGER_OUTRO_WINGFLAP_17:
				case ANIMTRIGGER_OUTRO_WINGFLAP_18:
				case ANIMTRIGGER_OUTRO_WINGFLAP_19:
					
					// The left-wing IDs again go to the left-wing outro slot, and the handle comes
					// from m_hAnimationTriggerIndexTable, so LoadContent must have run first.
					Ret = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_LEFTWING, TRANSANIM_OUTRO)]
						.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
				case ANIMTRIGGER_OUTRO_BIRD_FOOTLOOSE:
					
					Ret = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BIRD, TRANSANIM_OUTRO)]
						.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
				case ANIMTRIGGER_OUTRO_KEY_AUDIO:
					
					Ret = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_KEY, TRANSANIM_OUTRO)]
						.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_01:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_02:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_03:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_04:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_05:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_06:
				case ANIMTRIGGER_OUTRO_WINGFLAP_AUDIO_07:
					
					Ret = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_RIGHTWING, TRANSANIM_OUTRO)]
						.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
			}
			
			return Ret;
		}
		/////////////////////////////////////////////////////////////////////
	} // end class
} // end hierarchy
