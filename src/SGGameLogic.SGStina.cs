/*
 * Animates a character built from seven parts inside room 16, the windmill interior. LoadContent
 * builds the part objects and a 35-entry animation table, five entries per part; it must run
 * before GotoState, Update or OnChangeActiveRoom, which all use the part array. GotoState picks
 * one transition animation for every part, or hides the character. Update loops the chosen
 * animation every 4 seconds and keeps visibility and the ambience mask in step with the room 16
 * instance. It also plays random blinks by moving the head's texture window. Every part writes its
 * transform through the one scratch m_hCurrentTransitionData each frame.
 */
using UnityEngine;

/* ==================================================== */
/* SGStina class																		*/
/* ==================================================== */
public partial class SGGameLogic : MonoBehaviour
{
	public class SGStina
	{
		// Static reference
		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;

		// Constants
		private const int STINA_BLINK_FRAMECOUNT = 5;
		/// <summary>
		/// Root offset from the puzzle node. Ambience changes drop the root up to 4 units below
		/// this height.
		/// </summary>
		private const float STINA_BASE_OFFSET_Y = -85;
		private const float STINA_BASE_OFFSET_Z = -43;
		/// <summary>
		/// Every transition animation loops over this many seconds.
		/// </summary>
		private const float STINA_ANIMSTATE_TIME = 4.0f;
		/// <summary>
		/// A blink lasts 0.25 s over STINA_BLINK_FRAMECOUNT frames, so each frame shows for 0.05 s.
		/// </summary>
		private const float STINA_BLINK_TIME = 0.25f;

		// Part index
		private const int PART_BODY = 0;
		private const int PART_LEFTARM = 1;
		private const int PART_RIGHTARM = 2;
		private const int PART_HEAD = 3;
		private const int PART_HAIR = 4;
		private const int PART_LEFTEYE = 5;
		private const int PART_RIGHTEYE = 6;
		private const int PART_COUNT = 7;
		
		// Transition anim
		private const int TRANSANIM_NEUTRAL_01 = 0;
		private const int TRANSANIM_NEUTRAL_02 = 1;
		private const int TRANSANIM_SMILING = 2;
		private const int TRANSANIM_WORRIED = 3;
		private const int TRANSANIM_LOOKING_DOWN = 4;
		/// <summary>
		/// The animation index doubles as the column within each part's block (animation + part ×
		/// 5) and as the row of m_hBlinkAnimSequence (animation × 5).
		/// </summary>
		private const int TRANSANIM_COUNT = 5;
		
		// Available states
		public const int STINA_STATE_IDLE_01 = 0;
		public const int STINA_STATE_IDLE_02 = 1;
		public const int STINA_STATE_HAPPY = 2;
		public const int STINA_STATE_WORRIED = 3;
		public const int STINA_STATE_SHY = 4;
		/// <summary>
		/// Hidden is the state Reset enters and the only state Update skips.
		/// </summary>
		public const int STINA_STATE_HIDDEN = 5;

		// Content available
		private bool m_bContentInitiated = false;

		// Common variables
		private int m_nState = -1;
		private float m_fStateTime = 0.0f;
		/// <summary>
		/// Starting at the full blink time means no blink frame is drawn until a blink is
		/// requested.
		/// </summary>
		private float m_fTimeSinceBlinkRequest = STINA_BLINK_TIME;
		private bool m_bTransitionDirtyFlag = false;
		/// <summary>
		/// Counts down to the next blink. Starting at 0 means the first visible Update requests a
		/// blink at once.
		/// </summary>
		private float m_fHeadExpressionDelay = 0.0f;
		/// <summary>
		/// Five rows of five head frames, one row per transition animation, with rows 0 and 1
		/// identical. Each row begins and ends on the same frame, so a finished blink leaves the
		/// head on its resting frame.
		/// </summary>
		private readonly int[] m_hBlinkAnimSequence = new int[]
		{
			0, 1, 2, 1, 0,
			0, 1, 2, 1, 0,
			6, 7, 8, 7, 6,
			3, 4, 5, 4, 3,
			9, 10, 11, 10, 9
		};

		// Current active transition variables
		private int m_nCurrentTransitionAnimState = -1;
		/// <summary>
		/// Shared by all parts and wrapped back by 4 s once it passes STINA_ANIMSTATE_TIME.
		/// </summary>
		private float m_fCurrentTransitionAnimTime = 0.0f;

		// General transition variables
		SGGameUtils.SGGameObject m_hParent;
		SGGameUtils.SGGameObject[] m_hPartArray;
		SGGameUtils.SGTransitionData m_hCurrentTransitionData;
		SGGameUtils.SGTransitionAnimation2D[] m_hTransitionAnimation2DArray;

		// Inter class reference
		SGGameLogic.SGWindmillInside m_hWindmillInsideInstance;

		// Constructor
		public SGStina()
		{
			if(GameLogic == null){
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if(GameUtils == null){
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if(DeviceSpecific == null){
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}

			// Update reads visibility and ambience from this room 16 instance; `as` yields null if
			// that room is another type.
			m_hWindmillInsideInstance = GameLogic.GetRoomInstance(16) as SGGameLogic.SGWindmillInside;
		}

		public void Reset()
		{
			// Enters hidden rather than -1, so Update does nothing until GotoState picks a visible
			// state.
			m_nState = STINA_STATE_HIDDEN;
			m_fStateTime = 0.0f;
			m_bTransitionDirtyFlag = false;
			m_fHeadExpressionDelay = 0.0f;
			m_fTimeSinceBlinkRequest = STINA_BLINK_TIME;
			m_nCurrentTransitionAnimState = -1;
			m_fCurrentTransitionAnimTime = 0.0f;

			// Objects are touched only after LoadContent has made them; UnloadContent relies on
			// this so its final Reset skips them.
			if(m_bContentInitiated){
				ResetContent();
			}
		}

		/// <summary>
		/// Clears the scratch transform and hides every part with vertex alpha and colour at 1. It
		/// also sets the head to frame 0, giving x offset 0 and y offset 0.140625.
		/// </summary>
		private void ResetContent()
		{
			m_hCurrentTransitionData.Reset();

			for(int i = 0; i < PART_COUNT ; i ++){
				m_hPartArray[i].hRenderer.enabled = false;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], 1.0f);
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1.0f); // Masked with ambience color.
			}

			SetPartSprite(PART_HEAD, 0);
		}

		public void LoadContent()
		{
			// Repeat calls do nothing until UnloadContent clears the flag.
			if(m_bContentInitiated){
				return;
			}

			m_bContentInitiated = true;

			// Main rootnode
			GameObject hRootParentGO = GameObject.Find("gameworld/puzzle");

			// Root node
			m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("stina", GameLogic.GetSceneMaterial(13), 13);
			m_hParent.hTransform.parent = hRootParentGO.transform;
			// The start position kept in vTransitionInitialPos is the height that Update lowers
			// the root from.
			m_hParent.vTransitionInitialPos = m_hParent.hTransitionData.vPosition = new Vector3(0.0f, STINA_BASE_OFFSET_Y, STINA_BASE_OFFSET_Z);
			m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;

			// VisualObjects
			m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];
			m_hPartArray[PART_BODY] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/stina/stina_body");
			m_hPartArray[PART_LEFTARM] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/stina/stina_body/stina_arm_l");
			m_hPartArray[PART_RIGHTARM] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/stina/stina_body/stina_arm_r");
			m_hPartArray[PART_HEAD] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/stina/stina_body/stina_head");
			m_hPartArray[PART_HAIR] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/stina/stina_body/stina_head/stina_hair");
			m_hPartArray[PART_LEFTEYE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/stina/stina_body/stina_head/stina_l_eye");
			m_hPartArray[PART_RIGHTEYE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/stina/stina_body/stina_head/stina_r_eye");
            
			// Transform setup
			m_hPartArray[PART_BODY].vTransitionInitialPos.z = m_hPartArray[PART_BODY].hTransitionData.vPosition.z = 0.0f;
			m_hPartArray[PART_LEFTARM].vTransitionInitialPos.z = m_hPartArray[PART_LEFTARM].hTransitionData.vPosition.z = 1.0f;
			m_hPartArray[PART_RIGHTARM].vTransitionInitialPos.z = m_hPartArray[PART_RIGHTARM].hTransitionData.vPosition.z = 1.0f;
			m_hPartArray[PART_HEAD].vTransitionInitialPos.z = m_hPartArray[PART_HEAD].hTransitionData.vPosition.z = -1.0f;
			m_hPartArray[PART_HAIR].vTransitionInitialPos.z = m_hPartArray[PART_HAIR].hTransitionData.vPosition.z = 2.0f;
			m_hPartArray[PART_LEFTEYE].vTransitionInitialPos.z = m_hPartArray[PART_LEFTEYE].hTransitionData.vPosition.z = 1.0f;
			m_hPartArray[PART_RIGHTEYE].vTransitionInitialPos.z = m_hPartArray[PART_RIGHTEYE].hTransitionData.vPosition.z = 1.0f;

			for(int i = 0; i < PART_COUNT ; i ++){
				m_hPartArray[i].hRenderer.enabled = false;
				m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
			}

			// The head mesh must be prepared for polygon UVs before ResetContent, below, calls
			// SetPartSprite on it.
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[PART_HEAD].hMesh);

			// Transitions
			m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
			// PART_COUNT × 5 slots in part-major order; for example, head (3) worried (3) sits at
			// 3 + 3 × 5 = 18.
			m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[PART_COUNT * 5];
			int nOffset;

			// Base
			m_hTransitionAnimation2DArray[0] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_body", "neutral01");
			m_hTransitionAnimation2DArray[1] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_body", "neutral02");
			m_hTransitionAnimation2DArray[2] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_body", "smile");
			m_hTransitionAnimation2DArray[3] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_body", "worried");
			m_hTransitionAnimation2DArray[4] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_body", "lookdown");

			// Arm left
			nOffset = TRANSANIM_COUNT * 1;
			m_hTransitionAnimation2DArray[0 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_l", "neutral01");
			m_hTransitionAnimation2DArray[1 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_l", "neutral02");
			m_hTransitionAnimation2DArray[2 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_l", "smile");
			m_hTransitionAnimation2DArray[3 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_l", "worried");
			m_hTransitionAnimation2DArray[4 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_l", "lookdown");

			// Arm right
			nOffset = TRANSANIM_COUNT * 2;
			m_hTransitionAnimation2DArray[0 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_r", "neutral01");
			m_hTransitionAnimation2DArray[1 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_r", "neutral02");
			m_hTransitionAnimation2DArray[2 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_r", "smile");
			m_hTransitionAnimation2DArray[3 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_r", "worried");
			m_hTransitionAnimation2DArray[4 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_arm_r", "lookdown");

			// Head
			nOffset = TRANSANIM_COUNT * 3;
			m_hTransitionAnimation2DArray[0 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_head", "neutral01");
			m_hTransitionAnimation2DArray[1 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_head", "neutral02");
			m_hTransitionAnimation2DArray[2 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_head", "smile");
			m_hTransitionAnimation2DArray[3 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_head", "worried");
			m_hTransitionAnimation2DArray[4 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_head", "lookdown");
			
			// Hair
			nOffset = TRANSANIM_COUNT * 4;
			m_hTransitionAnimation2DArray[0 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_hair", "neutral01");
			m_hTransitionAnimation2DArray[1 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_hair", "neutral02");
			m_hTransitionAnimation2DArray[2 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_hair", "smile");
			m_hTransitionAnimation2DArray[3 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_hair", "worried");
			m_hTransitionAnimation2DArray[4 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_hair", "lookdown");

			// Left eye
			nOffset = TRANSANIM_COUNT * 5;
			m_hTransitionAnimation2DArray[0 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_l_eye", "neutral01");
			m_hTransitionAnimation2DArray[1 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_l_eye", "neutral02");
			m_hTransitionAnimation2DArray[2 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_l_eye", "smile");
			m_hTransitionAnimation2DArray[3 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_l_eye", "worried");
			m_hTransitionAnimation2DArray[4 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_l_eye", "lookdown");

			// Right eye
			nOffset = TRANSANIM_COUNT * 6;
			m_hTransitionAnimation2DArray[0 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_r_eye", "neutral01");
			m_hTransitionAnimation2DArray[1 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_r_eye", "neutral02");
			m_hTransitionAnimation2DArray[2 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_r_eye", "smile");
			m_hTransitionAnimation2DArray[3 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_r_eye", "worried");
			m_hTransitionAnimation2DArray[4 + nOffset] = GameUtils.CreateSGTransitionAnimation2DViaResource("stina", "stina_r_eye", "lookdown");

			// Setup body resources
			ResetContent();
		}

		public void UnloadContent()
		{
			if(!m_bContentInitiated){
				return;
			}

			// The flag is cleared before the final Reset, so Reset skips ResetContent, whose
			// objects are nulled here.
			m_bContentInitiated = false;

			// Free root node
			m_hParent.Release();
			m_hParent = null;

			// Free visual representation
			for(int i = 0; i < PART_COUNT ; i ++){
				m_hPartArray[i].Release();
			}
			m_hPartArray = null;

			// Disable transitions
			m_hCurrentTransitionData = null;
			m_hTransitionAnimation2DArray = null;

			// Disable state
			Reset();
		}

		/// <summary>
		/// Maps a part and animation to a slot in m_hTransitionAnimation2DArray as animation + part
		/// × 5.
		/// </summary>
		private int GetTransAnimIndex(int nPartIndex, int nTransAnim){
			return nTransAnim + (nPartIndex * TRANSANIM_COUNT);
		}

		/// <summary>
		/// Only the head has sprite frames. Its column offset is (frame % 8) × 0.125, and its y
		/// offset is 0.140625 below frame 8 and 0 from frame 8 on. For example, frame 9 gives x
		/// 0.125 and y 0. Other parts are left as they are.
		/// </summary>
		private void SetPartSprite(int nPartIndex, int nAnimFrame){
			float fMultX = 0.0f, fMultY = 0.0f;

			switch(nPartIndex){
			case PART_HEAD:
				fMultX = (nAnimFrame % (STINA_BLINK_FRAMECOUNT + 3)) * 0.125f;
				fMultY = (nAnimFrame < (STINA_BLINK_FRAMECOUNT + 3)) ? 0.140625f : 0.0f;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 0.125f, 0.140625f, fMultX, fMultY);
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// In room 16, with the character not hidden, the mask goes back to 1 and renderers are
		/// left for Update to enable. Anywhere else, every part is hidden.
		/// </summary>
		public void OnChangeActiveRoom(int nRoomIndex)
		{
			if(nRoomIndex == 16 && m_nState != STINA_STATE_HIDDEN){
				for(int i = 0; i < PART_COUNT ; i ++){
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1.0f); // Masked with ambience color.
				}
			}else{
				// Stina doesn't exist in this context, so her visual reference isn't enabled either
				for(int i = 0; i < PART_COUNT ; i ++){
					m_hPartArray[i].hRenderer.enabled = false;
				}
			}
		}

		/// <summary>
		/// Out-of-range values are ignored. Otherwise it restarts the shared clock, clears each
		/// part's trigger flags and cancels any running blink by setting its timer to
		/// STINA_BLINK_TIME. It then shows the first head frame of the new row and sets the arm
		/// depth, which Update applies on the next frame.
		/// </summary>
		private void ChangeTransitionAnim(int nTransAnim)
		{
			if(nTransAnim < 0 || nTransAnim >= TRANSANIM_COUNT){
				return;
			}

			// Setup new animation state
			m_fCurrentTransitionAnimTime = 0.0f;
			m_nCurrentTransitionAnimState = nTransAnim;

			// Setup animations from necessary key
			int i, nOffset;
			for(i = 0; i < PART_COUNT ; i ++){
				nOffset = i * TRANSANIM_COUNT;

				if(m_hTransitionAnimation2DArray[nTransAnim + nOffset] == null){
					continue;
				}
	
				// Clear previous trigger flags like: test if animation has finished 
				m_hTransitionAnimation2DArray[nTransAnim + nOffset].ClearAnimationTriggerFlags();
			}

			// Handle non standard animation rules
			int nBlinkOffset = m_nCurrentTransitionAnimState * STINA_BLINK_FRAMECOUNT;
			m_fTimeSinceBlinkRequest = STINA_BLINK_TIME;
			SetPartSprite(PART_HEAD, m_hBlinkAnimSequence[nBlinkOffset]);

			// Only the worried animation moves both arms to z -1, the head's depth; every other
			// animation puts them back at 1.
			if(m_nCurrentTransitionAnimState == TRANSANIM_WORRIED){
				m_hPartArray[PART_LEFTARM].hTransitionData.vPosition.z = -1;
				m_hPartArray[PART_RIGHTARM].hTransitionData.vPosition.z = -1;
			}else{				
				m_hPartArray[PART_LEFTARM].hTransitionData.vPosition.z = 1;
				m_hPartArray[PART_RIGHTARM].hTransitionData.vPosition.z = 1;
			}
		}

		/// <summary>
		/// Animated states swap the animation but leave renderers to Update's visibility sync.
		/// Hidden only disables renderers and keeps the old animation index. The state is stored
		/// and its timer zeroed even for unlisted values.
		/// </summary>
		public void GotoState(int nState)
		{
			int i;

			switch(nState){
			case STINA_STATE_IDLE_01:
				ChangeTransitionAnim(TRANSANIM_NEUTRAL_01);
				break;
			case STINA_STATE_IDLE_02:
				ChangeTransitionAnim(TRANSANIM_NEUTRAL_02);
				break;
			case STINA_STATE_HAPPY:
				ChangeTransitionAnim(TRANSANIM_SMILING);
				break;
			case STINA_STATE_WORRIED:
				ChangeTransitionAnim(TRANSANIM_WORRIED);
				break;
			case STINA_STATE_SHY:
				ChangeTransitionAnim(TRANSANIM_LOOKING_DOWN);
				break;

			case STINA_STATE_HIDDEN:
				for(i = 0; i < PART_COUNT ; i ++){
					m_hPartArray[i].hRenderer.enabled = false;
				}
				break;
			}

			m_nState = nState;
			m_fStateTime = 0.0f;
		}

		public int GetCurrentState(){
			return m_nState;
		}

		public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			if(m_nState == STINA_STATE_HIDDEN){
				return;
			}
			
			m_fStateTime += fDeltaTime;

			int i, nOffset;

			// Handle transition anim
			if(m_nCurrentTransitionAnimState != -1)
			{
				m_fCurrentTransitionAnimTime += fDeltaTime;

				for(i = 0; i < PART_COUNT ; i ++){
					nOffset = m_nCurrentTransitionAnimState + (i * TRANSANIM_COUNT);

					if(m_hTransitionAnimation2DArray[nOffset] == null){
						continue;
					}

					// Reset to beginning, if we reached the ending.
					if(m_fCurrentTransitionAnimTime > STINA_ANIMSTATE_TIME){
						m_fCurrentTransitionAnimTime -= STINA_ANIMSTATE_TIME;
					}

					m_hTransitionAnimation2DArray[nOffset].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
					m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z; // Persist depth layer
					m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
					m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
					m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
				}
			}

			// Sync visibility with global inside windmill visibility
			int p;
			// Part 0's renderer stands for the whole set, so all seven are toggled together only
			// when it disagrees with the room's hidden state.
			if(m_hWindmillInsideInstance.IsWindmillInsideHidden()){
				if(m_hPartArray[0].hRenderer.enabled){
					for(p = 0; p < PART_COUNT; p ++){
						m_hPartArray[p].hRenderer.enabled = false;
					}
				}
			}else{
				if(!m_hPartArray[0].hRenderer.enabled){
					for(p = 0; p < PART_COUNT; p ++){
						m_hPartArray[p].hRenderer.enabled = true;
					}
				}
			}

			// Handle ambient 'fading'.
			float fMaskValue;
			// While the room 16 transition runs, the mask, root height and root scale follow it
			// every frame. The dirty flag then lets the branch below snap them once to final
			// values when it ends.
			if(m_hWindmillInsideInstance.IsWindmillInsideTransitionInProgress())
			{
				m_bTransitionDirtyFlag = true;

				fMaskValue = m_hWindmillInsideInstance.GetWindmillInsideTransitionAmbientColor();

				// Update ambience color
				for(i = 0; i < PART_COUNT ; i ++){
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], fMaskValue); // Masked with ambience color.
				}

				// Update body transition
				float fTransitionValue = m_hWindmillInsideInstance.GetWindmillInsideTransitionValue();
				// At transition value 0 she sits 4 units lower at scale 0.9; at 1 she is at her
				// base height with 0.9 + 0.1 scale.
				m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y - ((1.0f - fTransitionValue) * 4.0f);
				m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
				m_hParent.hTransitionData.vScale.x = m_hParent.hTransitionData.vScale.y = 0.9f + (fTransitionValue * 0.1f);
				m_hParent.hTransform.localScale = m_hParent.hTransitionData.vScale;
			}
			else if(m_bTransitionDirtyFlag)
			{
				m_bTransitionDirtyFlag = false;
				// Final mask is 1 if room 16 is active and 0 otherwise. At 0 the root sits 4 units
				// lower at scale 0.9; at 1 it is at base height and scale 1.0.
				fMaskValue = GameLogic.GetActiveRoomIndex() == 16 ? 1.0f : 0.0f;	// Masked with ambience color.

				for(i = 0; i < PART_COUNT ; i ++){
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], fMaskValue); // Masked with ambience color.
				}

				// Update body transition
				m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y - ((1.0f - fMaskValue) * 4.0f);
				m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
				m_hParent.hTransitionData.vScale.x = m_hParent.hTransitionData.vScale.y = 0.9f + (fMaskValue * 0.1f);
				m_hParent.hTransform.localScale = m_hParent.hTransitionData.vScale;
			}

			if(m_hPartArray[0].hRenderer.enabled && m_nCurrentTransitionAnimState != -1)
			{
				// Handle head expression.
				m_fHeadExpressionDelay -= fDeltaTime;
				m_fTimeSinceBlinkRequest += fDeltaTime;
				// A blink is requested only while the head renders; the blink clock restarts and
				// the next gap is a random 3 to 5 seconds.
				if(m_fHeadExpressionDelay < 0.0f && m_hPartArray[3].hRenderer.enabled){
					m_fTimeSinceBlinkRequest = 0.0f;
					m_fHeadExpressionDelay = Random.Range(3.0f, 5.0f);
				}

				if(m_fTimeSinceBlinkRequest < STINA_BLINK_TIME){
					// The frame is elapsed time / 0.05 s, clamped to 0 to 4, then looked up in the
					// animation's row. For example, 0.12 s while smiling gives frame 2, entry 12,
					// sprite 8. After 0.25 s nothing more is written.
					int nHeadBlinkFrame = Mathf.Clamp((int)(m_fTimeSinceBlinkRequest / (STINA_BLINK_TIME / STINA_BLINK_FRAMECOUNT)), 0, STINA_BLINK_FRAMECOUNT - 1);
					int nBlinkOffset = m_nCurrentTransitionAnimState * STINA_BLINK_FRAMECOUNT;
					SetPartSprite(PART_HEAD, m_hBlinkAnimSequence[nHeadBlinkFrame + nBlinkOffset]);
				}
			}
		}
	}
}
