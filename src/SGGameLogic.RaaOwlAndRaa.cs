/*
 * Holds two nested parts of the game logic: a singing owl whose indexed constructor binds it to
 * one of two special touch zones and whose Reset returns it to hidden, and Raa, a multi-part
 * character run by a state machine. For Raa, GotoState runs a state's entry actions, such as
 * choosing a transition animation, setting alpha, colour and transforms, or requesting cutscenes
 * and game states, and then zeroes the state timer. Update advances the shared animation clock,
 * applies each part's keyframes, follows scrolling, culls or fades the parts during room
 * transitions and decides when to change state. Animation triggers, looked up by a small ID
 * through three helper queries, time the fades, face swaps, flicker and sounds. The owl caches the
 * core logic, utils and device components in static fields, so its indexed constructor must run
 * before any Reset.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGRaaOwl
	{
		const int RAAOWL_SING_ANIMFRAME_COUNT = 4;
		const float RAAOWL_RADIUS = 48.0f;

		const float RAAOWL_DEFAULT_Z = -24.0f;
		const float RAAOWL_IDLE_ANIM_TIME = 1.9833333f;
		/// <summary>
		/// Sing and blink lengths are counted in keyframe samples: 20 samples for singing and 15
		/// for a blink.
		/// </summary>
		const float RAAOWL_SING_ANIM_TIME = SGGameUtils.SGTransitionAnimation2D.KEYFRAME_SAMPLE_TIME * 20.0f;
		const float RAAOWL_BLINK_TIME = SGGameUtils.SGTransitionAnimation2D.KEYFRAME_SAMPLE_TIME * 15.0f;

		public const int RAAOWL_STATE_IDLE   = 0;
		public const int RAAOWL_STATE_SING   = 1;
		public const int RAAOWL_STATE_HIDDEN = 2;

		/// <summary>
		/// Part slots index m_hPartArray; PART_COUNT is the number of parts.
		/// </summary>
		const int PART_BODY     = 0;
		const int PART_HEAD     = 1;
		const int PART_FOOT_01  = 2;
		const int PART_FOOT_02  = 3;
		const int PART_WING_01  = 4;
		const int PART_WING_02  = 5;
		const int PART_COUNT    = 6;

		const int TRANSANIM_IDLE    = 0;
		const int TRANSANIM_SING_01 = 1;
		const int TRANSANIM_SING_02 = 2;
		const int TRANSANIM_COUNT   = 3;

		/// <summary>
		/// Only the indexed constructor assigns this, so an owl built with the parameterless
		/// constructor keeps -1.
		/// </summary>
		readonly int m_nIndex = -1;

		int m_nState = -1;
		float m_fStateTime = 0.0f;

		/// <summary>
		/// Both stay -1 unless the owl index is 0 or 1, the only indices the constructor maps to a
		/// special input.
		/// </summary>
		int m_nSpecialZoneIndex = -1;
		int m_nSpecialTouchFlag = -1;

		bool m_bContentInitiated = false;
		bool m_bTouchReleaseRequired = false;
		bool m_bTransitionDirtyFlag = false;
		float m_fHeadExpressionDelay = 0.0f;

		/// <summary>
		/// Starts at the full blink time, the same value Reset restores.
		/// </summary>
		float m_fTimeSinceBlinkRequest = RAAOWL_BLINK_TIME;

		/// <summary>
		/// Four entries, matching RAAOWL_SING_ANIMFRAME_COUNT, stepping 1, 2, 3 and back to 2.
		/// </summary>
		readonly int[] m_hOwlSingAnimSequence = { 1, 2, 3, 2 };
		/// <summary>
		/// Readonly, so the indexed constructor is the only place it can be set; its z is always
		/// RAAOWL_DEFAULT_Z.
		/// </summary>
		readonly Vector3 m_vInitialPos = Vector3.zero;

		SGGameUtils.SGGameObject m_hParent    = null;
		SGGameUtils.SGGameObject[] m_hPartArray = null;

		/// <summary>
		/// Static, so every owl shares one episode and one entrance room reference, filled lazily
		/// by the first Reset.
		/// </summary>
		static SGGameLogic.SGRaaEpisode l_hRaaEpisodeInstance = null;
		static SGGameLogic.SGRaaEntranceRoom l_hRaaEntranceRoomInstance = null;

		int m_nCurrentTransitionAnimState = -1;
		float m_fCurrentTransitionAnimTime = 0.0f;
		SGGameUtils.SGTransitionData m_hCurrentTransitionData = null;
		static SGGameUtils.SGTransitionAnimation2D[] l_hTransitionAnimation2DArray = null;

		/// <summary>
		/// Static caches shared by all owls; they are filled once by the first indexed constructor
		/// and reused afterwards.
		/// </summary>
		static SGGameLogic GameLogic = null;
		static SGGameUtils GameUtils = null;

		static SGDeviceSpecific DeviceSpecific = null;

		/// <summary>
		/// Leaves the index at -1 and fills none of the static caches, so a later Reset on such an
		/// owl depends on another owl having run the indexed constructor.
		/// </summary>
		public SGRaaOwl() : base()
		{
		}

		public SGRaaOwl(int nIndex, float fX, float fY) : base()
		{
			// GameObject.Find returns null when no object carries that name, and GetComponent on
			// null would throw, so the "core" and "device" objects must exist before the first owl
			// is built.
			if(GameLogic == null) {
				GameLogic = (SGGameLogic)(GameObject.Find("core").GetComponent("SGGameLogic"));
			}
			if(GameUtils == null) {
				GameUtils = (SGGameUtils)(GameObject.Find("core").GetComponent("SGGameUtils"));
			}
			if(DeviceSpecific == null) {
				DeviceSpecific = (SGDeviceSpecific)(GameObject.Find("device").GetComponent("SGDeviceSpecific"));
			}

			m_nIndex = nIndex;

			m_vInitialPos = new Vector3(fX, fY, RAAOWL_DEFAULT_Z);

			// Indices other than 0 and 1 fall through with no touch flag and no zone handle.
			switch(m_nIndex) {
				case 0: {
					m_nSpecialTouchFlag = SGGameUtils.SGInputHandler.SPECIAL_INPUT_0;
					m_nSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle(m_nSpecialTouchFlag);
					break;
				}
				case 1: {
					m_nSpecialTouchFlag = SGGameUtils.SGInputHandler.SPECIAL_INPUT_1;
					m_nSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle(m_nSpecialTouchFlag);
					break;
				}
			}
		}

		/// <summary>
		/// Puts the owl back to hidden with cleared timers and flags; the transition animation
		/// state returns to -1, the same marker the field starts with.
		/// </summary>
		public void Reset()
		{
			m_nState                   = RAAOWL_STATE_HIDDEN;
			m_fStateTime               = 0.0f;
			m_fHeadExpressionDelay     = 0.0f;
			m_fTimeSinceBlinkRequest   = RAAOWL_BLINK_TIME;
			m_bTransitionDirtyFlag     = false;
			m_bTouchReleaseRequired    = false;

			m_nCurrentTransitionAnimState = -1;
			m_fCurrentTransitionAnimTime = 0.0f;

			// Lazy lookups that need GameLogic, so Reset relies on the indexed constructor having
			// already filled the static cache.
			if(l_hRaaEpisodeInstance == null) {
				l_hRaaEpisodeInstance = (SGGameLogic.SGRaaEpisode)(GameLogic.EpisodeHandler.GetEpisodeInstance(SGEpisodeHandler.EPISODE_04_RAA));
			}
			if(l_hRaaEntranceRoomInstance == null) {
				l_hRaaEntranceRoomInstance = (SGGameLogic.SGRaaEntranceRoom)(GameLogic.GetRoomInstance(ROOM_WOODS_13));
			}

			// Content is reset only once it has been initiated; before that only the plain fields
			// above are restored.
			if(m_bContentInitiated) {
				ResetContent();
			}
		}
	}

	public partial class SGRaa
	{
		/// <summary>
		/// Runs the entry actions for nState and only then stores it, so every check of m_nState
		/// inside the switch sees the previous state, for example IDLE arriving from PATHWALK or
		/// HIDDEN arriving from FADEOUT.
		/// </summary>
		public void GotoState(int nState)
		{
			switch(nState) {
				case RAAROOM_STATE_IDLE: {
					// Finishing a path walk moves Raa on to the next room: the room index
					// advances, the parts are hidden at full alpha, and the body is put back at
					// its initial position.
					if(m_nState == RAAROOM_STATE_PATHWALK) {
						m_nCurrentRoomIndex++;
						m_bAwaitingPathWalk = false;
						m_fCurrentAlpha = 1.0f;
						for(int i = 1; i < PART_COUNT; i++) {
							m_hPartArray[i].hRenderer.enabled = false;
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], 1.0f);
						}
						// Play is requested only while rooms remain; when the index reaches
						// ROOM_COUNT, Raa stays in the tree case instead.
						if(m_nCurrentRoomIndex < Rooms.ROOM_COUNT) {
							GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
						}
						{
							Transform tTransformRef = m_hPartArray[PART_BODY].hTransform;
							tTransformRef.localPosition = m_hPartArray[PART_BODY].hTransitionData.vPosition = m_hPartArray[PART_BODY].vTransitionInitialPos;
						}
					}

					// Every entry to idle resets rotation and scale on both the transform and the
					// stored transition data, so the two agree.
					m_hPartArray[PART_BODY].hTransform.localRotation = m_hPartArray[PART_BODY].hTransitionData.qRotation = Quaternion.identity;
					{
						Transform tTransformRef = m_hPartArray[PART_BODY].hTransform;
						tTransformRef.localScale = m_hPartArray[PART_BODY].hTransitionData.vScale = m_hPartArray[PART_BODY].vTransitionInitialScale;
					}

					// In the tree case the base height changes and the body shrinks to 70 percent,
					// for example an initial scale of (1, 1, 1) becomes (0.7, 0.7, 1); Update
					// applies the same factor every frame.
					if(m_nCurrentRoomIndex == Rooms.ROOM_COUNT) {
						m_vBasePos.y = RAA_TREEWALK_BASE_OFFSET_Y;
						m_hPartArray[PART_BODY].hTransitionData.vScale.x *= 0.7f;
						m_hPartArray[PART_BODY].hTransitionData.vScale.y *= 0.7f;
						m_hPartArray[PART_BODY].hTransform.localScale = m_hPartArray[PART_BODY].hTransitionData.vScale;
					}

					ChangeTransitionAnim(TRANSITIONANIM_IDLE);

					break;
				}
				case RAAROOM_STATE_PREPAREMOVE: {
					// fPrimer is the position inside the current idle cycle, and the wait is the
					// rest of that cycle plus one full cycle. With a cycle of 2.0 and an animation
					// time of 5.0, fPrimer is 1.0 and the wait is 2.0 - 1.0 + 2.0 = 3.0, so the
					// wait ends on a cycle boundary.
					float fPrimer = m_fCurrentTransitionAnimTime - ((int)(m_fCurrentTransitionAnimTime / RAA_IDLE_ANIM_TIME) * RAA_IDLE_ANIM_TIME);
					m_fPrepareMoveRemainingTime = RAA_IDLE_ANIM_TIME - fPrimer + RAA_IDLE_ANIM_TIME;
					// In rooms 09 to 11 a cutscene is requested only on the second pass, after
					// FINDPATH has set m_bAwaitingPathWalk; room indices outside these cases
					// request nothing.
					switch(m_nCurrentRoomIndex) {
						case Rooms.ROOM_INDEX_RAAROOM09: {
							if(m_bAwaitingPathWalk) {
								GameLogic.RequestCutscene(-2110.0f, 2.0f);
							}
							break;
						}
						case Rooms.ROOM_INDEX_RAAROOM10: {
							if(m_bAwaitingPathWalk) {
								GameLogic.RequestCutscene(-391.0f, 2.0f);
							}
							break;
						}
						case Rooms.ROOM_INDEX_RAAROOM11: {
							if(m_bAwaitingPathWalk) {
								GameLogic.RequestCutscene(-592.0f, 2.0f);
							}
							break;
						}
						// At ROOM_COUNT the flag is set here, so FINDPATH is skipped and the
						// countdown in Update leads straight to FADEOUT.
						case Rooms.ROOM_COUNT: {
							m_bAwaitingPathWalk = true;
							GameLogic.RequestCutscene(0.0f, true);
							GameLogic.PlayGameAudio(SFX_JINGLE_RAA_ENTERS_TREE, false);
							break;
						}
					}
					break;
				}
				case RAAROOM_STATE_FINDPATH: {
					// Setting the flag makes the next PREPAREMOVE expiry lead to PATHWALK instead
					// of searching again.
					m_bAwaitingPathWalk = true;

					switch(m_nCurrentRoomIndex) {
						case Rooms.ROOM_INDEX_RAAROOM09: {
							ChangeTransitionAnim(TRANSITIONANIM_FINDPATH_01);
							break;
						}
						case Rooms.ROOM_INDEX_RAAROOM10: {
							ChangeTransitionAnim(TRANSITIONANIM_FINDPATH_02);
							break;
						}
						case Rooms.ROOM_INDEX_RAAROOM11: {
							ChangeTransitionAnim(TRANSITIONANIM_FINDPATH_03);
							break;
						}
						// No new animation is chosen in the tree case, so the total time below is
						// read from whichever animation is already playing.
						case Rooms.ROOM_COUNT: {
							break;
						}
					}
					// FINDPATH ends in Update once the animation clock passes this length.
					m_fFindPathTotalTime = m_hTransitionAnimation2DArray[GetTransAnimIndex(1, m_nCurrentTransitionAnimState)].GetLengthInSeconds();
					break;
				}
				case RAAROOM_STATE_PATHWALK: {
					ChangeTransitionAnim(TRANSITIONANIM_PATHWALK);
					// Base x is set to where the body currently stands, since the body's local
					// position is its animated offset plus m_vBasePos.
					m_vBasePos.x = m_hPartArray[PART_BODY].hTransform.localPosition.x;
					GameLogic.PlayGameAudio(SFX_RAA_PATHWALK, false);
					break;
				}
				case RAAROOM_STATE_FADEOUT: {
					ChangeTransitionAnim(TRANSITIONANIM_DANCE_IN);
					m_vBasePos.x = m_hPartArray[PART_BODY].hTransform.localPosition.x;
					break;
				}
				case RAAROOM_STATE_DANCEIN: {
					// A room index of -1 fails both visibility branches in Update and no longer
					// matches the active room for scrolling; all parts start visible but black and
					// fully transparent so DANCEIN can fade them in.
					m_nCurrentRoomIndex = -1;
					ChangeTransitionAnim(TRANSITIONANIM_DANCE);
					m_fCurrentAlpha = 0.0f;
					for(int i = 1; i < PART_COUNT; i++) {
						m_hPartArray[i].hRenderer.enabled = true;
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], 0.0f);
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 0.0f);
					}
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRaaShineEffectInst, 0.0f);
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRaaShineEffectInst, 0.0f);

					// Part 12 stays hidden until trigger 5 in INTENSEFACE swaps it in for part 5.
					m_hPartArray[12].hRenderer.enabled = false;

					break;
				}
				case RAAROOM_STATE_INTENSEFACE: {
					ChangeTransitionAnim(TRANSITIONANIM_INTENSEFACE);
					m_hRaaShineEffectInst.hRenderer.enabled = false;
					break;
				}
				case RAAROOM_STATE_HIDDEN: {
					// Only the exit from FADEOUT restores alpha, colour, base height and body
					// transforms and requests Play; a path into HIDDEN from any other state just
					// hides the parts below.
					if(m_nState == RAAROOM_STATE_FADEOUT) {
						m_nCurrentRoomIndex = -1;
						m_bAwaitingPathWalk = false;
						m_fCurrentAlpha = 1.0f;
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], 1.0f);
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1.0f);
						}
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRaaShineEffectInst, 1.0f);
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRaaShineEffectInst, 1.0f);
						GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
						m_vBasePos.y = RAA_BASE_OFFSET_Y;
						m_hPartArray[PART_BODY].hTransform.localPosition   = m_hPartArray[PART_BODY].hTransitionData.vPosition   = m_hPartArray[PART_BODY].vTransitionInitialPos;
						m_hPartArray[PART_BODY].hTransform.localRotation   = m_hPartArray[PART_BODY].hTransitionData.qRotation   = Quaternion.identity;
						m_hPartArray[PART_BODY].hTransform.localScale      = m_hPartArray[PART_BODY].hTransitionData.vScale      = m_hPartArray[PART_BODY].vTransitionInitialScale;
					}
					for(int i = 1; i < PART_COUNT; i++) {
						m_hPartArray[i].hRenderer.enabled = false;
					}
					break;
				}
			}

			m_nState = nState;
			m_fStateTime = 0.0f;
		}

		public int GetCurrentState()
		{
			return(m_nState);
		}

		public bool IsCurrentStateComplete()
		{
			bool bComplete = false;

			return(bComplete);
		}

		/// <summary>
		/// Maps a trigger ID to the animation that owns it on the TRANSANIM_PART_01 track: 0 to
		/// PATHWALK, 1 and 2 to DANCE_IN, 3 to 16 to INTENSEFACE; the ID also indexes
		/// m_hAnimationTriggerIndexTable, and any other ID yields false.
		/// </summary>
		bool IsAnimationTriggerActive(int nID)
		{
			bool bIsAnimationTriggerActive = false;
			switch(nID) {
				case 0: {
					bIsAnimationTriggerActive = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_PATHWALK)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
				}
				case 1:
				case 2: {
					bIsAnimationTriggerActive = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_DANCE_IN)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
				}
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16: {
					bIsAnimationTriggerActive = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_INTENSEFACE)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
				}
			}
			return(bIsAnimationTriggerActive);
		}

		/// <summary>
		/// Uses the same ID mapping as IsAnimationTriggerActive; IDs outside 0 to 16 return false.
		/// </summary>
		bool IsAnimationTriggerFinished(int nID)
		{
			bool bIsAnimationTriggerFinished = false;
			switch(nID) {
				case 0: {
					bIsAnimationTriggerFinished = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_PATHWALK)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
				}
				case 1:
				case 2: {
					bIsAnimationTriggerFinished = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_DANCE_IN)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
				}
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16: {
					bIsAnimationTriggerFinished = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_INTENSEFACE)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
				}
			}
			return(bIsAnimationTriggerFinished);
		}

		/// <summary>
		/// Uses the same ID mapping; IDs outside 0 to 16 return 0.
		/// </summary>
		float GetAnimationTriggerInterpolator(int nID)
		{
			float fAnimationTriggerInterpolator = 0.0f;
			switch(nID) {
				case 0: {
					fAnimationTriggerInterpolator = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_PATHWALK)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
				}
				case 1:
				case 2: {
					fAnimationTriggerInterpolator = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_DANCE_IN)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
				}
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16: {
					fAnimationTriggerInterpolator = m_hTransitionAnimation2DArray[GetTransAnimIndex(TRANSANIM_PART_01, TRANSITIONANIM_INTENSEFACE)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
				}
			}
			return(fAnimationTriggerInterpolator);
		}

		void ProcessDynamicSounds(float fDeltaTime)
		{
		}

		/// <summary>
		/// A hidden Raa returns at once, so neither the state timer nor the animation clock advance
		/// while hidden.
		/// </summary>
		public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			if(m_nState == RAAROOM_STATE_HIDDEN) {
				return;
			}
			m_fStateTime += fDeltaTime;

			// Tracks are laid out by part, then by animation, so part i of animation s sits at s +
			// i * TRANSANIM_COUNT; a null entry means that part has no track for the animation and
			// keeps its last transform.
			if(m_nCurrentTransitionAnimState != -1) {
				m_fCurrentTransitionAnimTime += fDeltaTime;
				for(int i = 0; i < PART_COUNT; i++) {
					int nAnimIndex = m_nCurrentTransitionAnimState + (i * TRANSANIM_COUNT);
					if(m_hTransitionAnimation2DArray[nAnimIndex] != null) {
						// Idle and dance loop by subtracting one cycle once the clock passes
						// RAA_IDLE_ANIM_TIME; other animations keep counting up, which FINDPATH
						// relies on to detect its end.
						if((m_nCurrentTransitionAnimState == TRANSITIONANIM_IDLE) || (m_nCurrentTransitionAnimState == TRANSITIONANIM_DANCE)) {
							if(m_fCurrentTransitionAnimTime > RAA_IDLE_ANIM_TIME) {
								m_fCurrentTransitionAnimTime = m_fCurrentTransitionAnimTime - RAA_IDLE_ANIM_TIME;
							}
						}
						m_hTransitionAnimation2DArray[nAnimIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
						// The scratch data's z is replaced by the part's stored z, so keyframes
						// never change a part's depth.
						m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;
						m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
						// Other parts take position and scale straight from the keyframes, while
						// the body's position goes into its transition data only, because the
						// body's transform is set later as that position plus m_vBasePos.
						if(i != PART_BODY) {
							m_hPartArray[i].hTransform.localScale    = m_hCurrentTransitionData.vScale;
							m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
						}
						else {
							// Applies the same 70 percent tree scale as GotoState each frame,
							// since ApplyValues has just overwritten it.
							if(m_nCurrentRoomIndex == Rooms.ROOM_COUNT) {
								m_hCurrentTransitionData.vScale.x *= 0.7f;
								m_hCurrentTransitionData.vScale.y *= 0.7f;
							}
							m_hPartArray[i].hTransform.localScale      = m_hCurrentTransitionData.vScale;
							m_hPartArray[i].hTransitionData.vPosition  = m_hCurrentTransitionData.vPosition;
						}
					}
				}
			}

			// Base x follows scrolling only while Raa's own room is active, keeping it fixed to
			// that room's scenery.
			if(GameLogic.GetActiveRoomIndex() == m_nCurrentRoomIndex) {
				m_vBasePos.x += fDeltaScrollOffset;
			}

			m_hPartArray[PART_BODY].hTransform.localPosition = m_hPartArray[PART_BODY].hTransitionData.vPosition + m_vBasePos;

			// For rooms before the tree, parts show only when Raa's room is active or is the
			// transition destination and the body lies within half the scene width plus the
			// culling margin; part 1's renderer stands for the whole group, so renderers are
			// toggled only on a change.
			if((m_nCurrentRoomIndex != -1) && (m_nCurrentRoomIndex < Rooms.ROOM_COUNT)) {
				if(((GameLogic.GetActiveRoomIndex() == m_nCurrentRoomIndex) || (GameLogic.GetTransitionDestRoomIndex() == m_nCurrentRoomIndex)) && !(Mathf.Abs(m_hPartArray[PART_BODY].hTransform.localPosition.x) > ((DeviceSpecific.GAMESCENE_HALFWIDTH) + RAA_CULLING_THRESHOLD))) {
					if(!m_hPartArray[1].hRenderer.enabled) {
						for(int i = 1; i < PART_COUNT; i++) {
							m_hPartArray[i].hRenderer.enabled = true;
						}
					}
				}
				else {
					if(m_hPartArray[1].hRenderer.enabled) {
						for(int i = 1; i < PART_COUNT; i++) {
							m_hPartArray[i].hRenderer.enabled = false;
						}
					}
				}

				// During a room transition, Raa fades out with the early fade when its room is
				// being left, or fades in with the late fade when it is the destination; the dirty
				// flag lets base x be reset only once per transition, to the room's base plus the
				// destination scroll offset.
				if(GameLogic.IsRoomTransitionInProgress() && m_hPartArray[1].hRenderer.enabled) {
					if(GameLogic.GetTransitionDestRoomIndex() != m_nCurrentRoomIndex) {
						m_fCurrentAlpha = GameLogic.GetRoomTransitionEarlyFadeValue();
					}
					else {
						m_fCurrentAlpha = 1.0f - GameLogic.GetRoomTransitionLateFadeValue();
						if(!m_bTransitionDirtyFlag) {
							m_vBasePos.x    = GetBasePosX(m_nCurrentRoomIndex);
							m_vBasePos.x   += GameLogic.GetTransitionDestRoomScrollOffsetX();
						}
					}

					m_bTransitionDirtyFlag = true;
					for(int i = 1; i < 12; i++) {
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], m_fCurrentAlpha);
					}
				}
				else {
					// Once the transition ends, alpha is settled a single time to 1 or 0 depending
					// on whether Raa's room is now active.
					if(m_bTransitionDirtyFlag == true) {
						m_bTransitionDirtyFlag = false;
						m_fCurrentAlpha = (GameLogic.GetActiveRoomIndex() == m_nCurrentRoomIndex) ? 1.0f : 0.0f;
						for(int i = 1; i < 12; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], m_fCurrentAlpha);
						}
					}
				}
			}
			else {
				// In the tree case, visibility follows the entrance room's hidden flag, and during
				// the entrance transition the base x and z are reset once while all parts and the
				// shine take the entrance ambient colour.
				if(m_nCurrentRoomIndex == Rooms.ROOM_COUNT) {
					if(m_hRaaEntranceRoomInstance.IsRaaEntranceRoomHidden()) {
						if(m_hPartArray[1].hRenderer.enabled) {
							for(int i = 1; i < PART_COUNT; i++) {
								m_hPartArray[i].hRenderer.enabled = false;
							}
						}
					}
					else {
						if(!m_hPartArray[1].hRenderer.enabled) {
							for(int i = 1; i < PART_COUNT; i++) {
								m_hPartArray[i].hRenderer.enabled = true;
							}
						}
					}

					if(m_hRaaEntranceRoomInstance.IsRaaEntranceTransitionInProgress()) {
						if(!m_bTransitionDirtyFlag) {
							m_vBasePos.x    = GetBasePosX(m_nCurrentRoomIndex);
							m_vBasePos.x   += GameLogic.GetTransitionDestRoomScrollOffsetX();
							m_vBasePos.z    = RAA_BASE_ENTRANCE_TRANSITION_Z;
						}

						m_bTransitionDirtyFlag = true;
						float fAmbientColor = m_hRaaEntranceRoomInstance.GetRaaEntranceTransitionAmbientColor();
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], fAmbientColor);
						}
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRaaShineEffectInst, fAmbientColor);
					}
					else {
						// After the entrance transition, colour snaps to 1 or 0 once, and the base
						// z returns to its normal value only if the tree room is active.
						if(m_bTransitionDirtyFlag == true) {
							m_bTransitionDirtyFlag = false;
							float fAmbientColor = (GameLogic.GetActiveRoomIndex() == Rooms.ROOM_COUNT) ? 1.0f : 0.0f;
							for(int i = 1; i < PART_COUNT; i++) {
								GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], fAmbientColor);
							}
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRaaShineEffectInst, fAmbientColor);
							if(GameLogic.GetActiveRoomIndex() == Rooms.ROOM_COUNT) {
								m_vBasePos.z = RAA_BASE_OFFSET_Z;
							}
						}
					}
				}
			}

			switch(m_nState) {
				case RAAROOM_STATE_IDLE: {
					// Raa starts moving only when its body is on screen in its own active room and
					// neither a room nor a rune stone transition is running.
					bool bWithinBoundsSymmetrical = (Mathf.Abs(m_hPartArray[PART_BODY].hTransform.localPosition.x) < (DeviceSpecific.GAMESCENE_HALFWIDTH));
					if(bWithinBoundsSymmetrical && ((GameLogic.GetActiveRoomIndex() == m_nCurrentRoomIndex) && (GameLogic.IsRoomTransitionInProgress() == false) && (GameLogic.EpisodeHandler.IsRuneStoneTransitionInProgress() == false))) {
						GotoState(RAAROOM_STATE_PREPAREMOVE);
					}
					break;
				}
				case RAAROOM_STATE_PREPAREMOVE: {
					// When the countdown expires the next state depends on m_bAwaitingPathWalk and
					// the room: FINDPATH on the first pass, PATHWALK on the second, or FADEOUT in
					// the tree case.
					m_fPrepareMoveRemainingTime -= fDeltaTime;
					if(m_fPrepareMoveRemainingTime < 0.0f) {
						if(!m_bAwaitingPathWalk) {
							GotoState(RAAROOM_STATE_FINDPATH);
						}
						else {
							if(m_nCurrentRoomIndex == Rooms.ROOM_COUNT) {
								GotoState(RAAROOM_STATE_FADEOUT);
							}
							else {
								GotoState(RAAROOM_STATE_PATHWALK);
							}
						}
					}
					break;
				}
				case RAAROOM_STATE_FINDPATH: {
					if(m_fCurrentTransitionAnimTime > m_fFindPathTotalTime) {
						GotoState(RAAROOM_STATE_IDLE);
					}
					break;
				}
				case RAAROOM_STATE_PATHWALK: {
					// Camera factor rises from 0 to 1 over 1.5 s, holds at 1 until 2.0 s, then
					// falls to 0 by 3.0 s; at 2.5 s it is 0.5 before smoothing, and it drives a
					// camera offset of up to 16, a zoom of up to 1.1 and the vignette.
					float fScalingFactor = 0.0f;
					if(m_fStateTime < 1.5f) {
						fScalingFactor = m_fStateTime / 1.5f;
					}
					else {
						fScalingFactor = 1.0f - Mathf.Clamp01(m_fStateTime - 2.0f);
					}

					fScalingFactor = GameUtils.GetSmoothInterpolator(fScalingFactor);
					GameLogic.SetGameCameraCustomTransform(0.0f, fScalingFactor * 16.0f, 1.0f + (fScalingFactor * 0.1f));
					GameLogic.SetVignetteScriptParams(fScalingFactor * 2.0f, fScalingFactor * 0.5f, fScalingFactor * 1.2f);

					// While trigger 0 runs, the parts fade out by its interpolator; once it has
					// finished, the return to IDLE moves Raa on to the next room.
					if(IsAnimationTriggerActive(0)) {
						float fInterpolator = GetAnimationTriggerInterpolator(0);
						m_fCurrentAlpha = 1.0f - fInterpolator;
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], m_fCurrentAlpha);
						}
					}
					else {
						if(IsAnimationTriggerFinished(0)) {
							GotoState(RAAROOM_STATE_IDLE);
						}
					}
					break;
				}
				case RAAROOM_STATE_FADEOUT: {
					// Factor stays 0 until 0.5 s, rises to 1 at 3.5 s, holds until 4.0 s, then
					// falls to 0 by 5.0 s; at 2.0 s it is (2.0 - 0.5) / 3 = 0.5 before smoothing.
					float fScalingFactor = 0.0f;
					if(m_fStateTime < 4.0f) {
						fScalingFactor = Mathf.Clamp01((m_fStateTime - 0.5f) / 3.0f);
					}
					else {
						fScalingFactor = 1.0f - Mathf.Clamp01(m_fStateTime - 4.0f);
					}

					fScalingFactor = GameUtils.GetSmoothInterpolator(fScalingFactor);
					GameLogic.SetGameCameraCustomTransform(0.0f, fScalingFactor * 16.0f, 1.0f + (fScalingFactor * 0.1f));
					GameLogic.SetVignetteScriptParams(fScalingFactor * 2.0f, fScalingFactor * 0.5f, fScalingFactor * 1.2f);

					if(IsAnimationTriggerFinished(2)) {
						// Two effects spawn around part 1, one 16 units below it and one 44 units
						// above it.
						GameLogic.EffectHandler.SpawnEffect(18, m_hPartArray[1].hTransform.position.x, m_hPartArray[1].hTransform.position.y - 16.0f);
						GameLogic.EffectHandler.SpawnEffect(19, m_hPartArray[1].hTransform.position.x, m_hPartArray[1].hTransform.position.y + 44.0f);
					}

					if(IsAnimationTriggerActive(1)) {
						float fInterpolator = GetAnimationTriggerInterpolator(1);
						// Colour falls from 1 to 0 over the first 90 percent of the trigger, while
						// alpha holds at 1 and then drops to 0 over the last 10 percent; at an
						// interpolator of 0.95, colour is 0 and alpha is 1 - 0.05 / 0.1 = 0.5.
						float fColorInterpolator = 1.0f - Mathf.Clamp01(fInterpolator / 0.9f);
						m_fCurrentAlpha = 1.0f - (Mathf.Clamp01(fInterpolator - 0.9f) / 0.1f);
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], m_fCurrentAlpha);
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], fColorInterpolator);
						}
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRaaShineEffectInst, m_fCurrentAlpha);
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRaaShineEffectInst, fColorInterpolator);
					}
					else {
						if(IsAnimationTriggerFinished(1)) {
							// Moving to HIDDEN from FADEOUT takes the restoring branch in
							// GotoState.
							GotoState(RAAROOM_STATE_HIDDEN);
						}
					}
					break;
				}
				case RAAROOM_STATE_DANCEIN: {
					// During the first 2 s, alpha reaches 1 within 0.25 s and colour rises from 0
					// at 0.25 s to 1 at 1.75 s; at 1.0 s alpha is 1 and colour is 0.5.
					if(m_fStateTime < 2.0f) {
						m_fCurrentAlpha = Mathf.Clamp01(m_fStateTime / 0.25f);
						float fColorInterpolator = Mathf.Clamp01(Mathf.Max(m_fStateTime - 0.25f, 0.0f) / 1.5f);
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], m_fCurrentAlpha);
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], fColorInterpolator);
						}
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRaaShineEffectInst, m_fCurrentAlpha);
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRaaShineEffectInst, fColorInterpolator);
					}
					// After two idle cycles the dance gives way to the intense face.
					if(m_fStateTime > (RAA_IDLE_ANIM_TIME * 2.0f)) {
						GotoState(RAAROOM_STATE_INTENSEFACE);
					}
					break;
				}
				case RAAROOM_STATE_INTENSEFACE: {
					if(IsAnimationTriggerActive(3)) {
						// Part 5 shows sprite 4 in the first half of trigger 3 and sprite 5 in the
						// second half; later triggers set sprite 8 and then hide part 5 in favour
						// of part 12.
						int nNewFace = (GetAnimationTriggerInterpolator(3) < 0.5f) ? 4 : 5;
						SetPartSprite(5, nNewFace);
					}
					else {
						if(IsAnimationTriggerFinished(3)) {
							SetPartSprite(5, 5);
						}
					}
					if(!IsAnimationTriggerActive(4)) {
						if(IsAnimationTriggerFinished(4)) {
							SetPartSprite(5, 8);
						}
					}

					if(IsAnimationTriggerFinished(5)) {
						m_hPartArray[5].hRenderer.enabled = false;
						m_hPartArray[12].hRenderer.enabled = true;
					}

					if(IsAnimationTriggerFinished(15)) {
						GameLogic.PlayGameAudio(SFX_RAA_OPEN_EYES, false);
					}
					if(IsAnimationTriggerFinished(16)) {
						GameLogic.PlayGameAudio(SFX_RAA_SCARYFACE, false);
					}

					// Triggers 6 to 13 alternate blackout and restore as flicker. Each relies on
					// the trigger-finished check firing in one frame only. The loops include part
					// 12, the alternate face.
					if(IsAnimationTriggerFinished(6)) {
						// The first blackout also resets the active background and hides the
						// current room.
						GameLogic.EnviroHandler.ResetActiveBngd();
						GameLogic.GetRoomInstance(GameLogic.GetActiveRoomIndex()).Hide();
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 0.0f);
						}
					}
					if(IsAnimationTriggerFinished(7)) {
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1.0f);
						}
					}

					if(IsAnimationTriggerFinished(8)) {
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 0.0f);
						}
					}
					if(IsAnimationTriggerFinished(9)) {
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1.0f);
						}
					}

					if(IsAnimationTriggerFinished(10)) {
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 0.0f);
						}
					}
					if(IsAnimationTriggerFinished(11)) {
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1.0f);
						}
					}

					if(IsAnimationTriggerFinished(12)) {
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 0.0f);
						}
					}
					if(IsAnimationTriggerFinished(13)) {
						for(int i = 1; i < PART_COUNT; i++) {
							GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1.0f);
						}
					}

					// Trigger 14 hides every part; the timeout below then sends Raa to HIDDEN, and
					// since that does not come from FADEOUT, only the renderers are switched off.
					if(IsAnimationTriggerFinished(14)) {
						for(int i = 1; i < PART_COUNT; i++) {
							m_hPartArray[i].hRenderer.enabled = false;
						}
					}
					if(m_fStateTime > RAA_SCARYFACE_TOTALTIME) {
						GotoState(RAAROOM_STATE_HIDDEN);
					}
					break;
				}
			}

			// Trail and shine run only while part 1, which stands for the visible group, is
			// rendered.
			if(m_hPartArray[1].hRenderer.enabled) {
				if((m_nState == RAAROOM_STATE_FINDPATH) || (m_nState == RAAROOM_STATE_PATHWALK)) {
					m_fTimeSinceTrailSpawn += fDeltaTime;
					// A trail effect spawns every 0.4 s during FINDPATH and PATHWALK; when alpha
					// is 0.25 or less the spawn is skipped but the timer still resets.
					if(m_fTimeSinceTrailSpawn > 0.4f) {
						m_fTimeSinceTrailSpawn = 0.0f;
						if(m_fCurrentAlpha > 0.25f) {
							GameLogic.EffectHandler.SpawnEffect(17, m_hPartArray[PART_BODY].hTransform.position.x, m_hPartArray[PART_BODY].hTransform.position.y + 90.0f, 1.0f, m_fCurrentAlpha);
						}
					}
				}
				m_hRaaShineEffectInst.hRenderer.enabled = true;
				m_fShineEffectTimer += fDeltaTime;
				// The shine timer wraps at 3 s only in states numbered below DANCEIN; in later
				// states it keeps growing, and past 3 s the interpolator below clamps to 0, so the
				// shine alpha is 0.
				if((m_fShineEffectTimer > 3.0f) && (m_nState < RAAROOM_STATE_DANCEIN)) {
					m_fShineEffectTimer = 0.0f;
				}

				float fInterpolator = 0.0f;
				// Shine brightness rises from 0 to 1 and back over 3 s, scaled by 0.7 and the
				// current alpha, while the shine moves up to 224 units above its start; at 0.75 s
				// the interpolator is 0.5, giving an alpha of 0.35 times the current alpha.
				if(m_fShineEffectTimer < 1.5f) {
					fInterpolator = Mathf.Clamp01(m_fShineEffectTimer / 1.5f);
				}
				else {
					fInterpolator = 1.0f - Mathf.Clamp01((m_fShineEffectTimer - 1.5f) / 1.5f);
				}
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRaaShineEffectInst, 0.7f * fInterpolator * m_fCurrentAlpha);
				float fOriginOffsetY = GameUtils.GetSmoothInterpolator(m_fShineEffectTimer / 3.0f) * 224.0f;
				m_hRaaShineEffectInst.hTransitionData.vPosition.y = m_hRaaShineEffectInst.vTransitionInitialPos.y + fOriginOffsetY;
				m_hRaaShineEffectInst.hTransform.localPosition = m_hRaaShineEffectInst.hTransitionData.vPosition;
			}
			else {
				m_hRaaShineEffectInst.hRenderer.enabled = false;
			}

			ProcessDynamicSounds(fDeltaTime);
		}
	}
}
