/*
 * Holds the per-frame logic for three scene objects that share static `GameLogic`, `GameUtils` and
 * `DeviceSpecific` references. The scary doll runs a drag-driven head spin through states 0, 1 and
 * 2, then back to 0. The tree puzzle path fades a sung clue in and out by scroll distance and
 * spawns dust near it. The river horse part declares its state, part and trigger indices and its
 * construction and reset. `SGTreePuzzlePath` and `SGRiverHorse` resolve the static references in
 * their constructors, so an instance must be built before `Reset`, `Setup` or `Update` touch
 * `GameUtils` or `GameLogic`.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGScaryDoll
	{
		/// <summary>
		/// Plays the part transition animation, keeps the doll's visibility in step with the shed
		/// room and runs the state machine. It then drives the rope, body and head transforms from
		/// `m_fCurrentHeadRotation` and plays a tick sound for every 20 degrees turned. State 3
		/// freezes everything, including the state timer.
		/// </summary>
		public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			if (m_nState == 3)
			{
				return;
			}
			m_fStateTime += fDeltaTime;
			// The animation clock advances only while a transition animation state is set; state 2
			// below relies on this time to return to state 0.
			if (m_nCurrentTransitionAnimState != -1)
			{
				m_fCurrentTransitionAnimTime += fDeltaTime;
				for (int i = 0; i < 8; i++)
				{
					// Part i reads the slot offset by i from the current state, so each state owns
					// eight consecutive slots, one per part.
					int nAnimIndex = m_nCurrentTransitionAnimState + i * 1;
					if (m_hTransitionAnimation2DArray[nAnimIndex] != null)
					{
						m_hTransitionAnimation2DArray[nAnimIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
						// The animated position keeps the part's stored z and takes only x and y
						// from the animation.
						m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;
						m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
						// Part 6 takes only the animated scale, because its position and rotation
						// are rewritten from the head rotation at the end of `Update` every frame.
						if (i != 6)
						{
							m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
							m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
						}
					}
				}
			}
			if (!m_hShedInsideRoomInst.IsShedInsideRoomHidden())
			{
				// Part 1's renderer doubles as the "doll shown" flag, so the enable pass runs once
				// per entry into the room. Parts 6 and 7 are the two exclusive head variants
				// chosen by `m_bScaryHeadVisible`.
				if (!m_hPartArray[1].hRenderer.enabled)
				{
					for (int j = 0; j < 6; j++)
					{
						m_hPartArray[j].hRenderer.enabled = true;
					}
					m_hPartArray[6].hRenderer.enabled = !m_bScaryHeadVisible;
					m_hPartArray[7].hRenderer.enabled = m_bScaryHeadVisible;
				}
				if (m_hShedInsideRoomInst.IsShedInsideTransitionInProgress())
				{
					float fAmbientColor = m_hShedInsideRoomInst.GetShedInsideTransitionAmbientColor();
					GameLogic.SetSceneMaterialColorScaler(17, fAmbientColor);
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[0], fAmbientColor);
					float fTransitionValue = m_hShedInsideRoomInst.GetShedInsideTransitionValue();
					// The parent's x and y scale grow linearly with the transition value: 0 gives
					// 0.9, 0.5 gives 0.95 and 1 gives 1.0.
					m_hParent.hTransitionData.vScale.x = (m_hParent.hTransitionData.vScale.y = 0.9f + fTransitionValue * 0.1f);
					m_hParent.hTransform.localScale = m_hParent.hTransitionData.vScale;
				}
			}
			else if (m_hPartArray[1].hRenderer.enabled)
			{
				// The room is hidden while the doll still renders, so the doll is reset once;
				// after that, part 1's flag is off and this branch is skipped.
				ResetDollOnExit();
			}
			switch (m_nState)
			{
			// Interactive state: the head is spun by dragging and springs back when released.
			case 0:
				if (!m_hShedInsideRoomInst.IsShedInsideRoomHidden())
				{
					if (GameUtils.InputHandler.IsTouchInProgress())
					{
						float fTouchDeltaX = GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * DeviceSpecific.GAMESCENE_WIDTH;
						// Velocity restarts at zero on the first touch frame, while the head is
						// not grabbed, or when the drag reverses against the current velocity by
						// more than one unit. Otherwise it decays, fast for small drags under 8
						// units and slowly for larger ones.
						if (!m_bLastFrameTouchInProgress || !m_bForceNoReverseRotation || (fTouchDeltaX > 1f && m_fInputVelocityX < -1f) || (fTouchDeltaX < -1f && m_fInputVelocityX > 1f))
						{
							m_fInputVelocityX = 0f;
						}
						else if (Mathf.Abs(fTouchDeltaX) < 8f)
						{
							m_fInputVelocityX = Mathf.Lerp(m_fInputVelocityX, 0f, Mathf.Clamp01(fDeltaTime * 16f));
						}
						else
						{
							m_fInputVelocityX = Mathf.Lerp(m_fInputVelocityX, 0f, Mathf.Clamp01(fDeltaTime * 4f));
						}
						// Drag movement is discarded until the finger has grabbed the head, so
						// only a grab adds spin.
						if (!m_bForceNoReverseRotation)
						{
							fTouchDeltaX = 0f;
						}
						m_fInputVelocityX += fTouchDeltaX * 36f * 4f;
						// Each scene unit of drag adds 144: a drag of 10 adds 1440. The clamp is
						// asymmetric, allowing far more negative than positive input velocity.
						m_fInputVelocityX = Mathf.Clamp(m_fInputVelocityX, -30000f, 5000f);
						m_vCurrentFrameTouchWorldPos.x = GameLogic.GetInputWorldPosX();
						m_vCurrentFrameTouchWorldPos.y = GameLogic.GetInputWorldPosY();
						// A grab requires the previous frame to be touched too, so the first
						// contact frame never grabs. The rope tilt target is the drag clamped to
						// ±64 and mapped to ∓16 degrees: a drag of 32 gives -8.
						if (m_bLastFrameTouchInProgress && (m_rectDollHead.Contains(m_vCurrentFrameTouchWorldPos) || IsCurrentInputIntersectingHead()))
						{
							m_bForceNoReverseRotation = true;
							fTouchDeltaX = Mathf.Clamp(fTouchDeltaX, -64f, 64f);
							float fRopeFactor = -fTouchDeltaX / 64f;
							m_fTargetRopeRotation = fRopeFactor * 16f;
						}
						m_bLastFrameTouchInProgress = true;
						m_vLastFrameTouchWorldPos.x = m_vCurrentFrameTouchWorldPos.x;
						m_vLastFrameTouchWorldPos.y = m_vCurrentFrameTouchWorldPos.y;
					}
					else
					{
						// Releasing drops the grab and lets the input velocity decay smoothly
						// instead of cutting it.
						m_bForceNoReverseRotation = false;
						m_bLastFrameTouchInProgress = false;
						m_fInputVelocityX = Mathf.Lerp(m_fInputVelocityX, 0f, Mathf.Clamp01(fDeltaTime * 4f));
					}
					if (m_fCurrentHeadRotation < 0f)
					{
						// Below zero, input is weakened linearly until it has no effect at -180:
						// at -90, half of it applies.
						m_fAngularVelocity -= m_fInputVelocityX * (1f - Mathf.Clamp01(m_fCurrentHeadRotation / -180f)) * fDeltaTime;
					}
					else
					{
						m_fAngularVelocity -= m_fInputVelocityX * fDeltaTime;
					}
					m_fCurrentHeadRotation += m_fAngularVelocity * fDeltaTime;
					if (m_fCurrentHeadRotation < 0f)
					{
						// A negative rotation is pulled back toward 0 with a target speed 16 times
						// its size, capped at 960: -30 gives 480. While grabbed, the spin is only
						// damped.
						float fTargetVelocity = Mathf.Clamp(0f - m_fCurrentHeadRotation * 16f, -960f, 960f);
						if (m_bForceNoReverseRotation)
						{
							m_fAngularVelocity = Mathf.Lerp(m_fAngularVelocity, 0f, Mathf.Clamp01(fDeltaTime * 16f));
						}
						else
						{
							m_fAngularVelocity = Mathf.Lerp(m_fAngularVelocity, fTargetVelocity, Mathf.Clamp01(fDeltaTime * 16f));
						}
					}
					else if (m_bForceNoReverseRotation)
					{
						m_fAngularVelocity = Mathf.Lerp(m_fAngularVelocity, 0f, Mathf.Clamp01(fDeltaTime * 8f));
					}
					else
					{
						float fReturnVelocity = 0f;
						// Above 20 degrees the release target is -360 minus the rotation, so the
						// head is driven hard downward (100 gives -3680, capped to -960). Between
						// 0 and 20 it eases to 0: 10 gives -80.
						if (m_fCurrentHeadRotation > 20f)
						{
							fReturnVelocity = Mathf.Clamp((-360f - m_fCurrentHeadRotation) * 8f, -960f, 960f);
						}
						else
						{
							fReturnVelocity = Mathf.Clamp(0f - m_fCurrentHeadRotation * 8f, -960f, 960f);
						}
						m_fAngularVelocity = Mathf.Lerp(m_fAngularVelocity, fReturnVelocity, Mathf.Clamp01(fDeltaTime * 4f));
					}
					// Swapping to the plain head happens only while the rotation passes 180; state
					// 0 never swaps back.
					if (m_fCurrentHeadRotation > 180f && m_bScaryHeadVisible)
					{
						m_bScaryHeadVisible = false;
						m_hPartArray[6].hRenderer.enabled = true;
						m_hPartArray[7].hRenderer.enabled = false;
					}
					// About four full turns advance the state, but not during a room change.
					if (m_fCurrentHeadRotation > 1460f && !GameLogic.IsRoomTransitionInProgress())
					{
						GotoState(1);
					}
				}
				break;
			case 1:
				// Eases the head to exactly 1440 and waits two seconds before the spin-down state.
				m_fCurrentHeadRotation = Mathf.Lerp(m_fCurrentHeadRotation, 1440f, Mathf.Clamp01(fDeltaTime * 2f));
				if (m_fStateTime > 2f)
				{
					GotoState(2);
				}
				break;
			case 2:
				// The head unwinds at a constant rate until the animation clock passes its limit.
				// Below 180 the scary head returns and the rate scales with rotation/45, clamped
				// to 0.05..1: 45 or more gives full speed, 9 gives 0.2 and 0 or less gives 0.05.
				if (m_fCurrentTransitionAnimTime > 33.333336f)
				{
					GotoState(0);
				}
				else if (m_fCurrentHeadRotation < 180f)
				{
					if (!m_bScaryHeadVisible)
					{
						m_bScaryHeadVisible = true;
						m_hPartArray[6].hRenderer.enabled = false;
						m_hPartArray[7].hRenderer.enabled = true;
					}
					float fSlowdownFactor = Mathf.Clamp(m_fCurrentHeadRotation / 45f, 0.05f, 1f);
					m_fCurrentHeadRotation += -90.4712f * fDeltaTime * fSlowdownFactor;
				}
				else
				{
					m_fCurrentHeadRotation += -90.4712f * fDeltaTime;
				}
				break;
			}
			// Only states 0 and 1 reach here with rope motion; the state 2 pose is left as it was.
			// The rope target decays toward 0, the rope follows it and the body swings opposite,
			// with a y twist four times its z tilt.
			if (m_nState <= 1)
			{
				m_fTargetRopeRotation = Mathf.Lerp(m_fTargetRopeRotation, 0f, Mathf.Clamp01(fDeltaTime * 8f));
				m_fCurrentRopeRotation = Mathf.Lerp(m_fCurrentRopeRotation, m_fTargetRopeRotation, Mathf.Clamp01(fDeltaTime * 4f));
				m_fCurrentBodyRotation = Mathf.Lerp(m_fCurrentBodyRotation, 0f - m_fTargetRopeRotation, Mathf.Clamp01(fDeltaTime * 8f));
				m_hPartArray[0].hTransform.localRotation = Quaternion.Euler(0f, 0f, m_fCurrentRopeRotation);
				m_hPartArray[1].hTransform.localRotation = Quaternion.Euler(0f, (0f - m_fCurrentBodyRotation) * 4f, m_fCurrentBodyRotation);
			}
			// The head sinks up to 15 units over 0..1440 degrees: 720 gives 7.5. State 2 uses a
			// 2880 scale, so 1440 there gives 7.5.
			float fHeadOffsetY = Mathf.Clamp(m_fCurrentHeadRotation, 0f, 1440f) / 1440f * 15f;
			if (m_nState == 2)
			{
				fHeadOffsetY = Mathf.Clamp(m_fCurrentHeadRotation, 0f, 2880f) / 2880f * 15f;
			}
			m_hPartArray[6].hTransitionData.vPosition.y = m_hPartArray[6].vTransitionInitialPos.y - fHeadOffsetY;
			m_hPartArray[6].hTransform.localPosition = m_hPartArray[6].hTransitionData.vPosition;
			// Yaw is clamped to -960..2900 before being applied.
			m_hPartArray[6].hTransitionData.qRotation = Quaternion.Euler(0f, Mathf.Clamp(m_fCurrentHeadRotation, -960f, 2900f), 0f);
			m_hPartArray[6].hTransform.localRotation = m_hPartArray[6].hTransitionData.qRotation;
			// Accumulates turn in either direction. Past 20 degrees the remainder is discarded and
			// the tick index cycles 1, 2, 3, 0 over four consecutive tick sounds, which are
			// audible only while the doll is shown.
			m_fHeadTickRotation += m_fCurrentHeadRotation - m_fLastFrameHeadRotation;
			if (Mathf.Abs(m_fHeadTickRotation) > 20f)
			{
				m_fHeadTickRotation = 0f;
				m_nCurrentHeadTickIndex = ++m_nCurrentHeadTickIndex % 4;
				if (m_hPartArray[1].hRenderer.enabled)
				{
					GameLogic.PlayGameAudio(SFX_SCARYDOLL_TICK_01 + m_nCurrentHeadTickIndex, false);
				}
			}
			m_fLastFrameHeadRotation = m_fCurrentHeadRotation;
		}
	}

	/// <summary>
	/// One sung clue placed at a fixed scroll x. It loops its clip by restarting two alternating
	/// audio instances, with pan and volume set by the distance from the scroll position and dust
	/// spawned while the path is on screen.
	/// </summary>
	public class SGTreePuzzlePath
	{
		private const int USERAUDIO_INSTANCE_COUNT = 2;

		private const float TREEPUZZLEPATH_HALFWIDTH = 384f;

		private const float TREEPUZZLEPATH_TIME_BETWEEN_DUST = 0.075f;

		/// <summary>
		/// Shared by every path; resolved by the first positioned constructor and reused
		/// afterwards.
		/// </summary>
		private static SGGameLogic GameLogic;

		private static SGGameUtils GameUtils;

		private static SGDeviceSpecific DeviceSpecific;

		private bool m_bActive;

		private bool m_bCorrect;

		/// <summary>
		/// -1 means no clue is assigned, and `Update` then does nothing.
		/// </summary>
		private int m_nActiveAudioID = -1;

		/// <summary>
		/// Index (0 or 1) of the instance started most recently.
		/// </summary>
		private int m_nMasterIndex;

		private float m_fPositionX;

		private bool m_bKeepAlive;

		private float m_fKeepAliveTimer;

		private float m_fKeepAliveDelay;

		private float m_fTimeSinceDustSpawn;

		private int[] m_nUserAudioIndexArray;

		public SGTreePuzzlePath()
		{
		}

		/// <summary>
		/// Takes ownership of two empty user audio instances that `Reset` and `Setup` reuse rather
		/// than recreate.
		/// </summary>
		public SGTreePuzzlePath(float fPositionX)
		{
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
			m_fPositionX = fPositionX;
			m_nUserAudioIndexArray = new int[2];
			m_nUserAudioIndexArray[0] = GameUtils.AudioHandler.CreateEmptyUserAudioInstance();
			m_nUserAudioIndexArray[1] = GameUtils.AudioHandler.CreateEmptyUserAudioInstance();
		}

		/// <summary>
		/// Clears all state and empties both audio instances; with the audio id at -1, `Update`
		/// becomes a no-op.
		/// </summary>
		public void Reset()
		{
			m_bActive = false;
			m_bCorrect = false;
			m_nMasterIndex = 0;
			m_nActiveAudioID = -1;
			m_bKeepAlive = false;
			m_fKeepAliveTimer = 0f;
			m_fKeepAliveDelay = 0f;
			m_fTimeSinceDustSpawn = 0f;
			GameUtils.AudioHandler.ResetUserAudioInstance(m_nUserAudioIndexArray[0]);
			GameUtils.AudioHandler.ResetUserAudioInstance(m_nUserAudioIndexArray[1]);
		}

		/// <summary>
		/// An id of -1 clears the path. Otherwise `m_bCorrect` is true only when the id is the
		/// expected sound for correct counts 0 to 4; any other count leaves it false.
		/// </summary>
		public void Setup(int nTreePuzzleCorrectCount, int nTreePuzzleAudioID)
		{
			if (nTreePuzzleAudioID == -1)
			{
				Reset();
				return;
			}
			m_nActiveAudioID = nTreePuzzleAudioID;
			m_bCorrect = false;
			switch (nTreePuzzleCorrectCount)
			{
			case 0:
				m_bCorrect = nTreePuzzleAudioID == SFX_RAATREE_PUZZLE_SING_01;
				break;
			case 1:
				m_bCorrect = nTreePuzzleAudioID == SFX_RAATREE_PUZZLE_SING_04;
				break;
			case 2:
				m_bCorrect = nTreePuzzleAudioID == SFX_RAATREE_PUZZLE_SING_08;
				break;
			case 3:
				m_bCorrect = nTreePuzzleAudioID == SFX_RAATREE_PUZZLE_SING_13;
				break;
			case 4:
				m_bCorrect = nTreePuzzleAudioID == SFX_RAATREE_PUZZLE_SING_20;
				break;
			}
			GameUtils.AudioHandler.SetUserAudioInstanceResource(m_nUserAudioIndexArray[0], m_nActiveAudioID);
			GameUtils.AudioHandler.SetUserAudioInstanceResource(m_nUserAudioIndexArray[1], m_nActiveAudioID);
			m_nMasterIndex = 0;
			m_bKeepAlive = true;
			m_fKeepAliveTimer = 0f;
			// Restarts come every half clip, so the two instances overlap: a 4 s clip starts a new
			// instance every 2 s, alternating 0, 1, 0, and so on.
			m_fKeepAliveDelay = GameUtils.AudioHandler.GetUserAudioInstanceLength(m_nUserAudioIndexArray[0]) * 0.5f;
			GameUtils.AudioHandler.PlayUserAudioInstance(m_nUserAudioIndexArray[0], false);
			// The first instance starts silent; `Update` sets the audible volume from distance on
			// the next frame.
			GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nUserAudioIndexArray[0], 0f);
		}

		public bool IsActiveAndCorrect()
		{
			return m_bActive && m_bCorrect;
		}

		public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			if (m_nActiveAudioID == -1)
			{
				return;
			}
			if (m_bKeepAlive)
			{
				m_fKeepAliveTimer += fDeltaTime;
				if (m_fKeepAliveTimer > m_fKeepAliveDelay)
				{
					m_fKeepAliveTimer = 0f;
					m_nMasterIndex = (m_nMasterIndex + 1) % 2;
					GameUtils.AudioHandler.PlayUserAudioInstance(m_nUserAudioIndexArray[m_nMasterIndex], false);
					GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nUserAudioIndexArray[m_nMasterIndex], 0f);
				}
			}
			// The distance is normalized by the half width of 384: an offset of 192 gives 0.5, so
			// the pan is 0.3 and the volume is 0.5.
			float fPathOffset = (fScrollOffset - m_fPositionX) / 384f;
			if (fPathOffset < -1f || fPathOffset > 1f)
			{
				// Both instances are silenced only on the frame the path leaves range; playback
				// continues at zero volume.
				if (m_bActive)
				{
					m_bActive = false;
					GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nUserAudioIndexArray[0], 0f);
					GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nUserAudioIndexArray[1], 0f);
				}
			}
			else
			{
				m_bActive = true;
				fPathOffset = Mathf.Clamp(fPathOffset, -1f, 1f);
				GameUtils.AudioHandler.SetUserAudioInstancePanning(m_nUserAudioIndexArray[0], fPathOffset * 0.6f);
				GameUtils.AudioHandler.SetUserAudioInstancePanning(m_nUserAudioIndexArray[1], fPathOffset * 0.6f);
				float fVolume = 1f - Mathf.Abs(fPathOffset);
				if (GameLogic.IsRoomTransitionInProgress())
				{
					// During a room change, the volume is further scaled by the transition's early
					// fade value.
					fVolume *= GameLogic.GetRoomTransitionEarlyFadeValue();
				}
				GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nUserAudioIndexArray[0], fVolume);
				GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nUserAudioIndexArray[1], fVolume);
			}
			// Dust spawns every 0.075 s while within half a scene width, skipped during room
			// changes.
			if (Mathf.Abs(fScrollOffset - m_fPositionX) < DeviceSpecific.GAMESCENE_HALFWIDTH)
			{
				m_fTimeSinceDustSpawn += fDeltaTime;
				if (m_fTimeSinceDustSpawn > 0.075f)
				{
					m_fTimeSinceDustSpawn = 0f;
					if (!GameLogic.IsRoomTransitionInProgress())
					{
						float fDustPosY = UnityEngine.Random.Range(-128f, 16f);
						// The horizontal spread is widest low down: y = -128 gives 1.2, y = -56
						// gives 0.7 and y = 16 gives 0.2, times a random ±32.
						float fSpreadScale = 1.2f - Mathf.Clamp01((fDustPosY + 128f) / 144f);
						GameLogic.EffectHandler.SpawnEffect(3, fScrollOffset - m_fPositionX + UnityEngine.Random.Range(-32f, 32f) * fSpreadScale, fDustPosY);
					}
				}
			}
		}
	}

	public partial class SGRiverHorse
	{
		/// <summary>
		/// Equals the length of `m_hBirdFlyAnimSequence`.
		/// </summary>
		private const int RIVERHORSE_BIRD_FLY_ANIMFRAME_COUNT = 18;

		/// <summary>
		/// Vertical offset below the parent's initial position where `ResetContent` parks the
		/// horse.
		/// </summary>
		private const float RIVERHORSE_MAX_OFFSET_Y = -200f;

		private const float RIVERHORSE_BREATH_VOLUME_DISTANCE = 1000f;

		private const float RIVERHORSE_IDLE_ANIM_TIME = 2f;

		private const float RIVERHORSE_INTRO_TOTALTIME = 9.5f;

		private const float RIVERHORSE_OUTRO_TOTALTIME = 14.66667f;

		private const float RIVERHORSE_BLINK_TIME = 0.25f;

		private const float RIVERHORSE_EARWAVE_TIME = 0.5f;

		private const float RIVERHORSE_MYLINGSHAKE_TIME = 0.125f;

		private const float RIVERHORSE_FLYBIRDFLY_TOTALTIME = 1.1f;

		/// <summary>
		/// Public state ids 0 to 6; `RIVERHORSE_STATE_HIDDEN` (7), set by `Reset`, is declared
		/// further down.
		/// </summary>
		public const int RIVERHORSE_STATE_PULL = 0;

		public const int RIVERHORSE_STATE_PREPARE_INTRO = 1;

		public const int RIVERHORSE_STATE_INTRO = 2;

		public const int RIVERHORSE_STATE_AWAIT_MYLINGS = 3;

		public const int RIVERHORSE_STATE_PREPARE_OUTRO = 4;

		public const int RIVERHORSE_STATE_OUTRO = 5;

		public const int RIVERHORSE_STATE_KEY = 6;

		private const int PART_BODY = 0;

		private const int PART_HEAD = 1;

		private const int PART_LEFTARM = 2;

		private const int PART_LEFTHAND = 3;

		private const int PART_RIGHTARM = 4;

		private const int PART_RIGHTHAND = 5;

		private const int PART_KEY = 6;

		/// <summary>
		/// Parts 7 to 10 are the four mylings that the four-element myling arrays index by `part -
		/// 7`.
		/// </summary>
		private const int PART_MYLING_0 = 7;

		private const int PART_MYLING_1 = 8;

		private const int PART_MYLING_2 = 9;

		private const int PART_MYLING_3 = 10;

		private const int PART_BIRD = 11;

		private const int PART_COUNT = 12;

		private const int TRANSANIM_IDLE_IN_WATER = 0;

		private const int TRANSANIM_IDLE = 1;

		private const int TRANSANIM_INTRO = 2;

		private const int TRANSANIM_OUTRO = 3;

		private const int TRANSANIM_BIRD = 4;

		private const int TRANSANIM_COUNT = 5;

		private const int ANIMTRIGGER_INTRO_KEY_AUDIO = 0;

		private const int ANIMTRIGGER_INTRO_KEY_FADEIN = 1;

		private const int ANIMTRIGGER_INTRO_KEY_FADEOUT = 2;

		private const int ANIMTRIGGER_INTRO_MYLING_0_AUDIO = 3;

		private const int ANIMTRIGGER_INTRO_MYLING_1_AUDIO = 4;

		private const int ANIMTRIGGER_INTRO_MYLING_2_AUDIO = 5;

		private const int ANIMTRIGGER_INTRO_MYLING_3_AUDIO = 6;

		private const int ANIMTRIGGER_INTRO_MYLING_0_FADEIN = 7;

		private const int ANIMTRIGGER_INTRO_MYLING_1_FADEIN = 8;

		private const int ANIMTRIGGER_INTRO_MYLING_2_FADEIN = 9;

		private const int ANIMTRIGGER_INTRO_MYLING_3_FADEIN = 10;

		private const int ANIMTRIGGER_OUTRO_MYLING_0 = 11;

		private const int ANIMTRIGGER_OUTRO_MYLING_1 = 12;

		private const int ANIMTRIGGER_OUTRO_MYLING_2 = 13;

		private const int ANIMTRIGGER_OUTRO_MYLING_3 = 14;

		private const int ANIMTRIGGER_OUTRO_JINGLE = 15;

		private const int ANIMTRIGGER_OUTRO_MOUTH = 16;

		private const int ANIMTRIGGER_OUTRO_KEY_AUDIO = 17;

		private const int ANIMTRIGGER_OUTRO_KEY_FADEIN = 18;

		private const int ANIMTRIGGER_OUTRO_REDRIVER = 19;

		private const int ANIMTRIGGER_OUTRO_MYLINGDESCEND_01 = 20;

		private const int ANIMTRIGGER_OUTRO_MYLINGDESCEND_02 = 21;

		private const int ANIMTRIGGER_FLY_BIRD_FLY = 22;

		private const int ANIMTRIGGER_COUNT = 23;

		public const int RIVERHORSE_STATE_HIDDEN = 7;

		public const float RIVERHORSE_ROOM_POS_X = 278f;

		private static SGGameLogic GameLogic;

		private static SGGameUtils GameUtils;

		private static SGDeviceSpecific DeviceSpecific;

		/// <summary>
		/// Stays -1 until the first `Reset` sets the hidden state.
		/// </summary>
		private int m_nState = -1;

		private bool m_bContentInitiated;

		private float m_fStateTime;

		private bool m_bPullComplete;

		private float m_fTargetPositionX;

		private float m_fPrepareOutroRemainingTime;

		private float m_fHeadExpressionDelay;

		/// <summary>
		/// These three timers start at their duration constants, the same values `Reset` restores.
		/// </summary>
		private float m_fTimeSinceBlinkRequest = 0.25f;

		private float m_fTimeSinceEarWaveRequest = 0.5f;

		private float m_fTimeSinceMylingShake = 0.125f;

		private bool[] m_hMylingReturnArray;

		private bool[] m_hMylingDescendArray;

		private float[] m_hMylingCurrentAlphaArray;

		private float[] m_hTimeSinceMylingReturnArray;

		private Vector3[] m_hMylingShakeTargetPosArray;

		private SGGameUtils.SGGameObject m_hParent;

		private SGGameUtils.SGGameObject[] m_hPartArray;

		private float m_fHorseKeyCurrentAlpha;

		private SGGameLogic.SGKeyEffects m_hHorseKeyEffects;

		private SGGameUtils.SGGameObject m_hHorseKeyBlobInst;

		private SGGameUtils.SGGameObject m_hHorseSurfaceBlobInst;

		private int m_nCurrentTransitionAnimState = -1;

		private float m_fCurrentTransitionAnimTime;

		private SGGameUtils.SGTransitionData m_hCurrentTransitionData;

		private SGGameUtils.SGTransitionAnimation2D m_hMylingIdleTransitionAnim;

		private SGGameUtils.SGTransitionAnimation2D[] m_hTransitionAnimation2DArray;

		/// <summary>
		/// Frame indices (0 to 6) played in order for the bird's flight.
		/// </summary>
		private readonly int[] m_hBirdFlyAnimSequence = new int[18]
		{
			0,
			1,
			2,
			3,
			4,
			3,
			5,
			3,
			4,
			3,
			5,
			6,
			0,
			1,
			2,
			3,
			4,
			3
		};

		private int[] m_hAnimationTriggerIndexTable;

		/// <summary>
		/// Allocates only the four-element myling arrays and the key effects. Part objects are not
		/// created here, so `Reset` touches them only once `m_bContentInitiated` is set.
		/// </summary>
		public SGRiverHorse()
		{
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
			m_hMylingReturnArray = new bool[4];
			m_hMylingDescendArray = new bool[4];
			m_hMylingCurrentAlphaArray = new float[4];
			m_hTimeSinceMylingReturnArray = new float[4];
			m_hMylingShakeTargetPosArray = new Vector3[4];
			for (int i = 0; i < 4; i++)
			{
				m_hMylingReturnArray[i] = false;
				m_hMylingDescendArray[i] = false;
				m_hMylingCurrentAlphaArray[i] = 0f;
				m_hTimeSinceMylingReturnArray[i] = 0f;
				m_hMylingShakeTargetPosArray[i] = Vector3.zero;
			}
			m_hHorseKeyEffects = new SGGameLogic.SGKeyEffects();
		}

		/// <summary>
		/// Returns the horse to the hidden state with cleared timers and mylings, resets the key
		/// effects, and stops the breath loop. Part content is reset only if it exists.
		/// </summary>
		public void Reset()
		{
			m_nState = 7;
			m_fStateTime = 0f;
			m_bPullComplete = false;
			m_fPrepareOutroRemainingTime = 0f;
			m_fHeadExpressionDelay = 0f;
			m_fTimeSinceBlinkRequest = 0.25f;
			m_fTimeSinceEarWaveRequest = 0.5f;
			m_fTimeSinceMylingShake = 0.125f;
			for (int i = 0; i < 4; i++)
			{
				m_hMylingReturnArray[i] = false;
				m_hMylingDescendArray[i] = false;
				m_hMylingCurrentAlphaArray[i] = 0f;
				m_hTimeSinceMylingReturnArray[i] = 0f;
				m_hMylingShakeTargetPosArray[i].x = (m_hMylingShakeTargetPosArray[i].y = 0f);
			}
			m_nCurrentTransitionAnimState = -1;
			m_fCurrentTransitionAnimTime = 0f;
			m_hHorseKeyEffects.Reset();
			m_fHorseKeyCurrentAlpha = 0f;
			if (m_bContentInitiated)
			{
				ResetContent();
			}
			GameLogic.StopGameAudio(SFX_RIVERHORSE_BREATH, true);
		}

		private void ResetContent()
		{
			m_hCurrentTransitionData.Reset();
			m_hParent.hTransitionData.vPosition.x = m_hParent.vTransitionInitialPos.x;
			// Parks the parent 200 units below its initial y and sets the x target to its current
			// x, so no horizontal move is pending.
			m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y + -200f;
			m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
			m_fTargetPositionX = m_hParent.hTransitionData.vPosition.x;
			m_hHorseKeyBlobInst.hRenderer.enabled = false;
			m_hHorseSurfaceBlobInst.hRenderer.enabled = false;
			for (int i = 0; i < 12; i++)
			{
				m_hPartArray[i].hRenderer.enabled = false;
			}
			// Each myling is set to sprite 7, with vertex alpha taken from its alpha entry, which
			// is 0 after `Reset`.
			for (int j = 0; j < 4; j++)
			{
				SetPartSprite(7 + j, 7);
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[7 + j], m_hMylingCurrentAlphaArray[j]);
			}
		}
	}
}
