/*
 * Runs one episode as a numbered state machine from -1 (not started) through 9 (finished),
 * together with the audio and sub-objects it needs. OnEpisodeBegin loads content, then reads the
 * saved bits in m_nPuzzleFlags to pick the resume state. GotoState performs the entry side effects
 * for each state, and the query methods and the per-frame sound code read m_nState and
 * m_fStateTime. Input for the rune-link puzzle arrives through OnRunePuzzleSelect, which lights
 * link parts and unlocks up to three slots. LoadContent must run before any state is entered, and
 * UnloadContent reverses it unless the quality settings keep every episode's content loaded.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGGrimEpisode : SGEpisode
	{
		public override void LoadContent()
		{
			// The m_bContentInitiated guard makes repeated calls cheap, since OnEpisodeBegin calls
			// LoadContent every time the episode starts.
			if (m_bContentInitiated)
			{
				return;
			}
			m_bContentInitiated = true;
			m_hGrim.LoadContent();
			GameUtils.AudioHandler.LoadAudio(MUSIC_CHURCH);
			GameUtils.AudioHandler.LoadAudio(SFX_CHURCH_ROTATE_360);
			// Both loops treat the sound IDs between the two constants, bounds included, as one
			// contiguous block. Any ID added between them is loaded here and unloaded below.
			for (int i = SFX_GRAVEYARD_STONE_MOVE; i <= SFX_GRAVEYARD_CHURCHDOORS_OPEN; i++)
			{
				GameUtils.AudioHandler.LoadAudio(i);
			}
			for (int j = SFX_GRIM_APPEAR; j <= SFX_GRIM_HITHEART_08; j++)
			{
				GameUtils.AudioHandler.LoadAudio(j);
			}
			// ResetContent runs only on the first real load, never on the early-return path.
			ResetContent();
		}

		public override void UnloadContent()
		{
			// Content stays resident when it was never loaded, or when the device settings require
			// all episode content to be loaded at boot.
			if (!m_bContentInitiated || DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
			{
				return;
			}
			m_bContentInitiated = false;
			m_hGrim.UnloadContent();
			GameUtils.AudioHandler.UnloadAudio(MUSIC_CHURCH);
			GameUtils.AudioHandler.UnloadAudio(SFX_CHURCH_ROTATE_360);
			for (int i = SFX_GRAVEYARD_STONE_MOVE; i <= SFX_GRAVEYARD_CHURCHDOORS_OPEN; i++)
			{
				GameUtils.AudioHandler.UnloadAudio(i);
			}
			for (int j = SFX_GRIM_APPEAR; j <= SFX_GRIM_HITHEART_08; j++)
			{
				GameUtils.AudioHandler.UnloadAudio(j);
			}
		}

		public override void OnEpisodeBegin()
		{
			LoadContent();
			// The flags record completed stages as bits 1, 2 and 4, and the first clear bit picks
			// the start state. For example, flags = 3 gives state 4. Entering states 3, 4 or 6
			// this way does not follow the normal previous state, so GotoState takes its restore
			// branch instead of saving again.
			if ((m_nPuzzleFlags & 1) == 0)
			{
				GotoState(0);
			}
			else if ((m_nPuzzleFlags & 2) == 0)
			{
				GotoState(3);
			}
			else if ((m_nPuzzleFlags & 4) == 0)
			{
				GotoState(4);
			}
			else
			{
				GotoState(6);
			}
		}

		public override bool IsEpisodeActive()
		{
			// -1 means not started and 9 means finished, so only states 0 to 8 count as active.
			return m_nState != -1 && m_nState < 9;
		}

		public override bool IsEpisodeFinished()
		{
			return m_nState == 9;
		}

		public override void OnResolutionChange()
		{
			m_hGrim.OnResolutionChange();
		}

		public override int GetCurrentHintScenarioIndex()
		{
			// States 0-3 (and -1) give hint 14, states 4-5 give 15, and states 6 and above give
			// 16.
			if (m_nState < 4)
			{
				return 14;
			}
			if (m_nState < 6)
			{
				return 15;
			}
			return 16;
		}

		public override void OnChangeActiveRoom(int nRoomIndex)
		{
			// In state 4, any room change except to room 20 discards the accumulated rotation.
			// Music stops only when the new room is neither 19 nor 20, because
			// ProcessDynamicSounds cross-fades it between those two rooms.
			if (IsEpisodeActive() && m_nState == 4)
			{
				if (nRoomIndex != 20)
				{
					m_fChurchPuzzleTotalRotation = 0.0f;
				}
				if (nRoomIndex != 19 && nRoomIndex != 20)
				{
					GameLogic.StopGameAudio(MUSIC_CHURCH, true);
				}
			}
			// Leaving for any room other than 10 hides the 19 puzzle parts, the 3 slots and the 3
			// blobs, and clears the selection. m_nRunePuzzleCorrectCount and
			// m_hRunePuzzleSlotUnlocked are not touched here.
			if (nRoomIndex != 10)
			{
				m_bRunePuzzleDirtyFlag = true;
				m_nRunePuzzleSelectedIndex = -1;
				m_fTimeSinceRunePuzzleReset = 0.0f;
				m_bRunePuzzleResetRequested = false;
				m_bRunePuzzleTouchReleaseRequired = false;
				for (int i = 0; i < 19; i++)
				{
					m_hRunePuzzlePartAlpha[i] = 0.0f;
					m_hRunePuzzlePartArray[i].hRenderer.enabled = false;
				}
				for (int j = 0; j < 3; j++)
				{
					m_hRunePuzzleSlotAlpha[j] = 0.0f;
					m_hRunePuzzleSlotArray[j].hRenderer.enabled = false;
					m_hRunePuzzleBlobArray[j].hRenderer.enabled = false;
				}
			}
		}

		public override void OnCompanionTransition(float fValue)
		{
		}

		public bool IsGraveyardStoneOutro()
		{
			return m_nState == 3;
		}

		public bool IsInnerGraveyardOpen()
		{
			return m_nState >= 4;
		}

		public bool IsChurchOutro()
		{
			return m_nState == 5;
		}

		public bool IsChurchDoorsOpen()
		{
			return m_nState == 5 && m_fStateTime > CHURCH_OUTRO_TOTALTIME;
		}

		public bool IsGrimVisible()
		{
			return m_nState > 5;
		}

		public bool IsRuneStoneTransitionInProgress()
		{
			return m_bRuneStoneTransitionInProgress;
		}

		public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
		{
			bool result = false;
			if (IsEpisodeActive())
			{
				switch (m_nState)
				{
				// In state 0 a point counts only in room 19 when it lies over a stone: within
				// GRAVESTONE_CODE_SNAP_DISTANCE of the stone's x, and between its base y and base
				// + scaleY * GRAVESTONE_HEIGHT.
				case 0:
					if (GameLogic.GetActiveRoomIndex() == 19)
					{
						for (int i = 0; i < 4; i++)
						{
							if (Mathf.Abs(m_hGraveStoneArray[i].hTransitionData.vPosition.x - vWorldPos.x) < GRAVESTONE_CODE_SNAP_DISTANCE && vWorldPos.y > m_hGraveStoneArray[i].hTransitionData.vPosition.y && vWorldPos.y < m_hGraveStoneArray[i].hTransitionData.vPosition.y + m_hGraveStoneArray[i].hTransitionData.vScale.y * GRAVESTONE_HEIGHT)
							{
								result = true;
								break;
							}
						}
					}
					break;
				// States 1 and 2 accept every position, so input keeps reaching the episode while
				// a stone is being dragged or snapped.
				case 1:
				case 2:
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// IDs 0 to 26 are mapped through m_hAnimationTriggerIndexTable to triggers in
		/// m_hStoneOutroTriggerAnim. Any other ID returns false without indexing the table. The two
		/// helpers below follow the same mapping and return false or 0.
		/// </summary>
		private bool IsAnimationTriggerActive(int nID)
		{
			bool result = false;
			switch (nID)
			{
			case 0:
			case 1:
			case 2:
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
			case 16:
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
			case 25:
			case 26:
				result = m_hStoneOutroTriggerAnim.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
				break;
			}
			return result;
		}

		private bool IsAnimationTriggerFinished(int nID)
		{
			bool result = false;
			switch (nID)
			{
			case 0:
			case 1:
			case 2:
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
			case 16:
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
			case 25:
			case 26:
				result = m_hStoneOutroTriggerAnim.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
			}
			return result;
		}

		private float GetAnimationTriggerInterpolator(int nID)
		{
			float result = 0.0f;
			switch (nID)
			{
			case 0:
			case 1:
			case 2:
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
			case 16:
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
			case 25:
			case 26:
				result = m_hStoneOutroTriggerAnim.GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
				break;
			}
			return result;
		}

		/// <summary>
		/// The switch runs before m_nState is assigned, so checks of m_nState inside it see the
		/// previous state. This is how each case tells a live transition apart from a resume out of
		/// OnEpisodeBegin.
		/// </summary>
		protected override void GotoState(int nState)
		{
			switch (nState)
			{
			case 0:
				m_nSelectedStone = -1;
				break;
			case 1:
				// The looping move sound starts only if it is not already playing. It starts at
				// volume 0 and m_fMoveStoneCurrentVolume is reset to match.
				if (!GameLogic.IsGameAudioPlaying(SFX_GRAVEYARD_STONE_MOVE))
				{
					m_fMoveStoneCurrentVolume = 0.0f;
					GameLogic.PlayGameAudio(SFX_GRAVEYARD_STONE_MOVE, true);
					GameLogic.SetGameAudioVolume(SFX_GRAVEYARD_STONE_MOVE, 0.0f);
				}
				break;
			case 2:
			{
				// m_nSelectedStone must already hold 0-3 here. Adding 0.072916664, which is half
				// of the 0.14583333 step, makes the integer cast round to the nearest step. For
				// example, a scale 0.2 above GRAVESTONE_MIN_SCALE gives (0.2 + 0.0729) / 0.1458 ≈
				// 1.87, which becomes index 1.
				float fRoundedScaleY = m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y + 0.072916664f;
				m_hGraveStoneCodeIndex[m_nSelectedStone] = (int)((fRoundedScaleY - GRAVESTONE_MIN_SCALE) / 0.14583333f);
				m_fSnapInitialScaleY = m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y;
				m_fSnapTargetScaleY = GetTargetScaleBasedOnCodeIndex(m_hGraveStoneCodeIndex[m_nSelectedStone]);
				// The snap time grows with the scale difference. The difference is converted to
				// distance with GRAVESTONE_CODE_SNAP_DISTANCE and then divided by the speed.
				m_fSnapTotalTime = Mathf.Abs(m_fSnapTargetScaleY - m_fSnapInitialScaleY) * GRAVESTONE_CODE_SNAP_DISTANCE / GRAVESTONE_SNAP_SPEED;
				break;
			}
			case 3:
				// Arriving from state 2 means the code was just solved, so bit 1 is recorded and
				// progress is saved. On a resume, the four stones are instead set straight to the
				// correct code and their UVs are refreshed.
				if (m_nState == 2)
				{
					m_nSelectedStone = -1;
					m_nPuzzleFlags |= 1;
					GameLogic.SaveProgress(true);
				}
				else
				{
					for (int i = 0; i < 4; i++)
					{
						m_hGraveStoneArray[i].hTransitionData.vScale.y = GetTargetScaleBasedOnCodeIndex(m_hGraveStoneCorrectCodeIndex[i]);
						m_hGraveStoneArray[i].hTransform.localScale = m_hGraveStoneArray[i].hTransitionData.vScale;
						UpdateGraveStoneUV(i);
					}
				}
				// Both paths clear the outro trigger flags so the stone animation replays from the
				// start, and both stop the looping move sound.
				m_hStoneOutroTriggerAnim.ClearAnimationTriggerFlags();
				GameLogic.StopGameAudio(SFX_GRAVEYARD_STONE_MOVE, true);
				break;
			case 4:
				// Coming from state 3 records bit 2, undoes any camera offset left by
				// ProcessGameWorldShake, saves and returns to play. On a resume, the grim stone
				// and the four stones are collapsed to zero height instead.
				if (m_nState == 3)
				{
					m_nPuzzleFlags |= 2;
					GameLogic.ResetGameCameraCustomTransform();
					GameLogic.SaveProgress(true, true);
					GameLogic.RequestState(GAMESTATE_Play);
				}
				else
				{
					m_hGrimStone.hTransitionData.vScale.y = 0.0f;
					m_hGrimStone.hTransform.localScale = m_hGrimStone.hTransitionData.vScale;
					for (int j = 0; j < 4; j++)
					{
						m_hGraveStoneArray[j].hTransitionData.vScale.y = 0.0f;
						m_hGraveStoneArray[j].hTransform.localScale = m_hGraveStoneArray[j].hTransitionData.vScale;
					}
				}
				// The church rotation and the six inputs are cleared on every entry to state 4.
				m_fChurchPuzzleTotalRotation = 0.0f;
				for (int k = 0; k < 6; k++)
				{
					m_hChurchPuzzleCurrentInput[k] = 0;
				}
				break;
			case 5:
				GameLogic.RequestCutscene(0.0f, 2f);
				GameLogic.PlayGameAudio(SFX_GRAVEYARD_CHURCHDOORS_OPEN, false);
				break;
			case 6:
				// All audio stops on every entry. Only a live transition from state 5 records bit
				// 4, saves, sets m_hGrim to state 0 and requests the finale. The grim music fade
				// then starts from 0 in ProcessDynamicSounds.
				GameLogic.StopAllGameAudio(true);
				if (m_nState == 5)
				{
					m_nPuzzleFlags |= 4;
					GameLogic.SaveProgress(true);
					m_hGrim.GotoState(0);
					GameLogic.RequestState(GAMESTATE_Finale);
				}
				m_fGrimMusicVolume = 0f;
				m_bGrimMusicFadeInProgress = true;
				break;
			case 7:
				m_hGrim.GotoState(1);
				break;
			case 8:
				GameLogic.EffectHandler.Reset();
				GameLogic.RequestCursorHideAndFade();
				m_hSeamlessGrimMusic.Stop();
				GameLogic.PlayGameAudio(SFX_GRIM_DEFEATED, false);
				break;
			case 9:
				// m_hGrim is reset here only when state 9 is reached some other way than through
				// state 8.
				if (m_nState != 8)
				{
					m_hGrim.Reset();
				}
				break;
			}
			m_nState = nState;
			// Every transition restarts the state timer, which IsChurchDoorsOpen compares against
			// CHURCH_OUTRO_TOTALTIME.
			m_fStateTime = 0f;
		}

		private float GetTargetScaleBasedOnCodeIndex(int nCodeIndex)
		{
			// This converts a code index into a height and then into a scale relative to
			// GRAVESTONE_HEIGHT. Index 0 gives GRAVESTONE_FIRST_CODE_HEIGHT / GRAVESTONE_HEIGHT,
			// and each further index adds GRAVESTONE_CODE_SNAP_DISTANCE / GRAVESTONE_HEIGHT.
			return (GRAVESTONE_FIRST_CODE_HEIGHT + nCodeIndex * GRAVESTONE_CODE_SNAP_DISTANCE) / GRAVESTONE_HEIGHT;
		}

		private void UpdateGraveStoneUV(int nIndex)
		{
			if (nIndex < 0 || nIndex >= 4)
			{
				return;
			}
			float fUVOffsetX = 0.5f;
			// The vertical offset plus the extent passed below (scaleY * 0.375) always sums to
			// 1.0, so the top edge of the texture window stays fixed. Scale 1 gives offset 0.625
			// and extent 0.375. Scale 0.5 gives 0.8125 and 0.1875.
			float fUVOffsetY = 0.625f + (1f - m_hGraveStoneArray[nIndex].hTransitionData.vScale.y) * 0.375f;
			// Each stone reads its own 0.125-wide column. Stone 1 uses the default 0.5, and stones
			// 0, 2 and 3 use 0.625, 0.75 and 0.875.
			switch (nIndex)
			{
			case 0:
				fUVOffsetX = 0.625f;
				break;
			case 1:
				fUVOffsetX = 0.5f;
				break;
			case 2:
				fUVOffsetX = 0.75f;
				break;
			case 3:
				fUVOffsetX = 0.875f;
				break;
			}
			GameUtils.GameObjectHandler.SetPolygonUV(m_hGraveStoneArray[nIndex].hMesh, 0.125f, m_hGraveStoneArray[nIndex].hTransitionData.vScale.y * 0.375f, fUVOffsetX, fUVOffsetY);
		}

		private void SpawnGraveStoneDust(SGGameUtils.SGGameObject hInst)
		{
			this.SpawnGraveStoneDust(hInst, 0f);
		}

		private void SpawnGraveStoneDust(SGGameUtils.SGGameObject hInst, float fOffsetX)
		{
			// Random.Range with int bounds excludes the upper one, so nLayout is 0-5. Each value
			// is one of the six orderings of effects 20, 21 and 22 over x - 28, x and x + 28.
			// Every effect also gets its own y jitter in [-16, 16].
			int nLayout = UnityEngine.Random.Range(0, 6);
			Vector3 vPosition;
			vPosition.x = hInst.hTransform.position.x + fOffsetX;
			vPosition.y = hInst.hTransform.position.y;
			switch (nLayout)
			{
			case 0:
				GameLogic.EffectHandler.SpawnEffect(20, vPosition.x, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(21, vPosition.x - 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(22, vPosition.x + 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				break;
			case 1:
				GameLogic.EffectHandler.SpawnEffect(20, vPosition.x, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(21, vPosition.x + 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(22, vPosition.x - 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				break;
			case 2:
				GameLogic.EffectHandler.SpawnEffect(20, vPosition.x + 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(21, vPosition.x, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(22, vPosition.x - 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				break;
			case 3:
				GameLogic.EffectHandler.SpawnEffect(20, vPosition.x - 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(21, vPosition.x, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(22, vPosition.x + 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				break;
			case 4:
				GameLogic.EffectHandler.SpawnEffect(20, vPosition.x - 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(21, vPosition.x + 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(22, vPosition.x, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				break;
			case 5:
				GameLogic.EffectHandler.SpawnEffect(20, vPosition.x + 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(21, vPosition.x - 28f, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				GameLogic.EffectHandler.SpawnEffect(22, vPosition.x, vPosition.y + UnityEngine.Random.Range(-16f, 16f));
				break;
			}
		}

		private void OnRunePuzzleSelect(int nIndex)
		{
			// -1 is a deselect. It asks for a reset and plays a sound only when something is
			// selected, so deselecting with nothing selected is ignored.
			if (nIndex == -1)
			{
				if (m_nRunePuzzleSelectedIndex != -1)
				{
					m_bRunePuzzleResetRequested = true;
					m_fTimeSinceRunePuzzleReset = 0f;
					GameLogic.PlayGameAudio(SFX_RUNEPUZZLE_DESELECT, false);
				}
			}
			else if (m_nRunePuzzleSelectedIndex == -1)
			{
				m_nRunePuzzleSelectedIndex = nIndex;
				m_hRunePuzzlePartArray[nIndex].hRenderer.enabled = true;
				GameLogic.PlayGameAudio(SFX_RUNEPUZZLE_SELECT, false);
			}
			else if (m_nRunePuzzleSelectedIndex != nIndex)
			{
				bool bLinkAllowed = true;
				switch (m_nRunePuzzleSelectedIndex)
				{
				case 0:
					switch (nIndex)
					{
					case 1:
						bLinkAllowed = !m_hRunePuzzlePartArray[6].hRenderer.enabled;
						m_hRunePuzzlePartArray[6].hRenderer.enabled = true;
						break;
					case 2:
						bLinkAllowed = !m_hRunePuzzlePartArray[7].hRenderer.enabled;
						m_hRunePuzzlePartArray[7].hRenderer.enabled = true;
						break;
					case 3:
						bLinkAllowed = !m_hRunePuzzlePartArray[8].hRenderer.enabled;
						m_hRunePuzzlePartArray[8].hRenderer.enabled = true;
						break;
					case 4:
						// The 0-4 and 1-5 links cover two parts each. They are allowed only when
						// both parts are unlit, and nothing is lit on refusal.
						bLinkAllowed = (!m_hRunePuzzlePartArray[7].hRenderer.enabled && !m_hRunePuzzlePartArray[14].hRenderer.enabled);
						if (bLinkAllowed)
						{
							m_hRunePuzzlePartArray[7].hRenderer.enabled = true;
							m_hRunePuzzlePartArray[14].hRenderer.enabled = true;
						}
						break;
					case 5:
						bLinkAllowed = !m_hRunePuzzlePartArray[9].hRenderer.enabled;
						m_hRunePuzzlePartArray[9].hRenderer.enabled = true;
						break;
					}
					break;
				case 1:
					switch (nIndex)
					{
					case 0:
						bLinkAllowed = !m_hRunePuzzlePartArray[6].hRenderer.enabled;
						m_hRunePuzzlePartArray[6].hRenderer.enabled = true;
						break;
					case 2:
						bLinkAllowed = !m_hRunePuzzlePartArray[10].hRenderer.enabled;
						m_hRunePuzzlePartArray[10].hRenderer.enabled = true;
						break;
					case 3:
						bLinkAllowed = !m_hRunePuzzlePartArray[11].hRenderer.enabled;
						m_hRunePuzzlePartArray[11].hRenderer.enabled = true;
						break;
					case 4:
						bLinkAllowed = !m_hRunePuzzlePartArray[12].hRenderer.enabled;
						m_hRunePuzzlePartArray[12].hRenderer.enabled = true;
						break;
					case 5:
						bLinkAllowed = (!m_hRunePuzzlePartArray[11].hRenderer.enabled && !m_hRunePuzzlePartArray[17].hRenderer.enabled);
						if (bLinkAllowed)
						{
							m_hRunePuzzlePartArray[11].hRenderer.enabled = true;
							m_hRunePuzzlePartArray[17].hRenderer.enabled = true;
						}
						break;
					}
					break;
				case 2:
					switch (nIndex)
					{
					case 0:
						bLinkAllowed = !m_hRunePuzzlePartArray[7].hRenderer.enabled;
						m_hRunePuzzlePartArray[7].hRenderer.enabled = true;
						break;
					case 1:
						bLinkAllowed = !m_hRunePuzzlePartArray[10].hRenderer.enabled;
						m_hRunePuzzlePartArray[10].hRenderer.enabled = true;
						break;
					case 3:
						bLinkAllowed = !m_hRunePuzzlePartArray[13].hRenderer.enabled;
						m_hRunePuzzlePartArray[13].hRenderer.enabled = true;
						break;
					case 4:
						bLinkAllowed = !m_hRunePuzzlePartArray[14].hRenderer.enabled;
						m_hRunePuzzlePartArray[14].hRenderer.enabled = true;
						break;
					case 5:
						bLinkAllowed = !m_hRunePuzzlePartArray[15].hRenderer.enabled;
						m_hRunePuzzlePartArray[15].hRenderer.enabled = true;
						break;
					}
					break;
				case 3:
					switch (nIndex)
					{
					case 0:
						bLinkAllowed = !m_hRunePuzzlePartArray[8].hRenderer.enabled;
						m_hRunePuzzlePartArray[8].hRenderer.enabled = true;
						break;
					case 1:
						bLinkAllowed = !m_hRunePuzzlePartArray[11].hRenderer.enabled;
						m_hRunePuzzlePartArray[11].hRenderer.enabled = true;
						break;
					case 2:
						bLinkAllowed = !m_hRunePuzzlePartArray[13].hRenderer.enabled;
						m_hRunePuzzlePartArray[13].hRenderer.enabled = true;
						break;
					case 4:
						bLinkAllowed = !m_hRunePuzzlePartArray[16].hRenderer.enabled;
						m_hRunePuzzlePartArray[16].hRenderer.enabled = true;
						break;
					case 5:
						bLinkAllowed = !m_hRunePuzzlePartArray[17].hRenderer.enabled;
						m_hRunePuzzlePartArray[17].hRenderer.enabled = true;
						break;
					}
					break;
				case 4:
					switch (nIndex)
					{
					case 0:
						bLinkAllowed = (!m_hRunePuzzlePartArray[7].hRenderer.enabled && !m_hRunePuzzlePartArray[14].hRenderer.enabled);
						if (bLinkAllowed)
						{
							m_hRunePuzzlePartArray[7].hRenderer.enabled = true;
							m_hRunePuzzlePartArray[14].hRenderer.enabled = true;
						}
						break;
					case 1:
						bLinkAllowed = !m_hRunePuzzlePartArray[12].hRenderer.enabled;
						m_hRunePuzzlePartArray[12].hRenderer.enabled = true;
						break;
					case 2:
						bLinkAllowed = !m_hRunePuzzlePartArray[14].hRenderer.enabled;
						m_hRunePuzzlePartArray[14].hRenderer.enabled = true;
						break;
					case 3:
						bLinkAllowed = !m_hRunePuzzlePartArray[16].hRenderer.enabled;
						m_hRunePuzzlePartArray[16].hRenderer.enabled = true;
						break;
					case 5:
						bLinkAllowed = !m_hRunePuzzlePartArray[18].hRenderer.enabled;
						m_hRunePuzzlePartArray[18].hRenderer.enabled = true;
						break;
					}
					break;
				case 5:
					switch (nIndex)
					{
					case 0:
						bLinkAllowed = !m_hRunePuzzlePartArray[9].hRenderer.enabled;
						m_hRunePuzzlePartArray[9].hRenderer.enabled = true;
						break;
					case 1:
						bLinkAllowed = (!m_hRunePuzzlePartArray[11].hRenderer.enabled && !m_hRunePuzzlePartArray[17].hRenderer.enabled);
						if (bLinkAllowed)
						{
							m_hRunePuzzlePartArray[11].hRenderer.enabled = true;
							m_hRunePuzzlePartArray[17].hRenderer.enabled = true;
						}
						break;
					case 2:
						bLinkAllowed = !m_hRunePuzzlePartArray[15].hRenderer.enabled;
						m_hRunePuzzlePartArray[15].hRenderer.enabled = true;
						break;
					case 3:
						bLinkAllowed = !m_hRunePuzzlePartArray[17].hRenderer.enabled;
						m_hRunePuzzlePartArray[17].hRenderer.enabled = true;
						break;
					case 4:
						bLinkAllowed = !m_hRunePuzzlePartArray[18].hRenderer.enabled;
						m_hRunePuzzlePartArray[18].hRenderer.enabled = true;
						break;
					}
					break;
				}
				// On a refused link the selection stays where it was and no sound plays.
				if (bLinkAllowed)
				{
					m_nRunePuzzleSelectedIndex = nIndex;
					m_hRunePuzzlePartArray[m_nRunePuzzleSelectedIndex].hRenderer.enabled = true;
					GameLogic.PlayGameAudio(SFX_RUNEPUZZLE_SELECT, false);
					int nLitLinkCount = 0;
					// This counts the lit links among parts 6-18, which are 13 parts.
					for (int i = 0; i < 13; i++)
					{
						if (m_hRunePuzzlePartArray[6 + i].hRenderer.enabled)
						{
							nLitLinkCount++;
						}
					}
					int nUnlockedSlot = -1;
					for (int j = 0; j < 3; j++)
					{
						switch (j)
						{
						case 0:
							// A slot matches only an exact link set. Slot 0 needs exactly parts 8,
							// 10, 14 and 16. Slot 1 needs 8, 14, 15 and 16. Slot 2 needs exactly
							// the five parts 6, 8, 10, 14 and 17. A match requests a reset of the
							// drawing.
							if (nLitLinkCount == 4 && m_hRunePuzzlePartArray[8].hRenderer.enabled && m_hRunePuzzlePartArray[10].hRenderer.enabled && m_hRunePuzzlePartArray[14].hRenderer.enabled && m_hRunePuzzlePartArray[16].hRenderer.enabled)
							{
								nUnlockedSlot = 0;
								m_bRunePuzzleResetRequested = true;
							}
							break;
						case 1:
							if (nLitLinkCount == 4 && m_hRunePuzzlePartArray[8].hRenderer.enabled && m_hRunePuzzlePartArray[15].hRenderer.enabled && m_hRunePuzzlePartArray[14].hRenderer.enabled && m_hRunePuzzlePartArray[16].hRenderer.enabled)
							{
								nUnlockedSlot = 1;
								m_bRunePuzzleResetRequested = true;
							}
							break;
						case 2:
							if (nLitLinkCount == 5 && m_hRunePuzzlePartArray[6].hRenderer.enabled && m_hRunePuzzlePartArray[8].hRenderer.enabled && m_hRunePuzzlePartArray[10].hRenderer.enabled && m_hRunePuzzlePartArray[14].hRenderer.enabled && m_hRunePuzzlePartArray[17].hRenderer.enabled)
							{
								nUnlockedSlot = 2;
								m_bRunePuzzleResetRequested = true;
							}
							break;
						}
						if (nUnlockedSlot != -1)
						{
							break;
						}
					}
					if (m_bRunePuzzleResetRequested)
					{
						// Redrawing a slot that is already shown does not raise the count again. A
						// new slot starts fully transparent, presumably to be faded in elsewhere
						// from m_hRunePuzzleSlotAlpha.
						if (!m_hRunePuzzleSlotArray[nUnlockedSlot].hRenderer.enabled)
						{
							m_nRunePuzzleCorrectCount++;
							m_hRunePuzzleSlotAlpha[nUnlockedSlot] = 0f;
							m_hRunePuzzleSlotUnlocked[nUnlockedSlot] = true;
							m_hRunePuzzleSlotArray[nUnlockedSlot].hRenderer.enabled = true;
							m_hRunePuzzleBlobArray[nUnlockedSlot].hRenderer.enabled = true;
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleSlotArray[nUnlockedSlot], m_hRunePuzzleSlotAlpha[nUnlockedSlot]);
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleBlobArray[nUnlockedSlot], m_hRunePuzzleSlotAlpha[nUnlockedSlot]);
						}
						if (m_nRunePuzzleCorrectCount < 3)
						{
							// The negative timer adds half a second before the requested reset.
							// Cutscene part 3 is enabled at zero alpha.
							m_fTimeSinceRunePuzzleReset = -0.5f;
							m_hRuneStoneCutscenePartArray[3].hRenderer.enabled = true;
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRuneStoneCutscenePartArray[3], 0f);
							GameLogic.PlayGameAudio(SFX_RUNEPUZZLE_CORRECT, false);
						}
						else
						{
							// After the third correct slot the reset request is withdrawn, so the
							// final drawing stays on screen.
							m_bRunePuzzleResetRequested = false;
							GameLogic.PlayGameAudio(SFX_RUNEPUZZLE_CORRECT, false);
						}
					}
					else if (!CoreLogic.GameProfile.IsAchievementCompleted(8))
					{
						// With no slot matched, achievement 8 is posted once for one exact 7-link
						// set: parts 6, 7, 11, 13, 14, 17 and 18.
						if (nLitLinkCount == 7 && m_hRunePuzzlePartArray[6].hRenderer.enabled && m_hRunePuzzlePartArray[13].hRenderer.enabled && m_hRunePuzzlePartArray[18].hRenderer.enabled && m_hRunePuzzlePartArray[7].hRenderer.enabled && m_hRunePuzzlePartArray[14].hRenderer.enabled && m_hRunePuzzlePartArray[11].hRenderer.enabled && m_hRunePuzzlePartArray[17].hRenderer.enabled)
						{
							GameLogic.PlayGameAudio(SFX_RUNEPUZZLE_CORRECT, false);
							GameLogic.SaveAndPostAchievement(8);
						}
					}
				}
			}
		}

		private void ProcessGameWorldShake(float fDeltaTime, float fMultiplier)
		{
			m_fGameWorldShakeTimer -= fDeltaTime;
			if (m_fGameWorldShakeTimer < 0f)
			{
				// The camera jumps to a random diagonal corner at ±0.8 * fMultiplier, and a larger
				// multiplier also shortens the interval. Multiplier 1 moves ±0.8 every 0.1 s.
				// Multiplier 0.5 moves ±0.4 every 0.15 s. GotoState(4) clears the offset through
				// ResetGameCameraCustomTransform.
				m_fGameWorldShakeTimer = 0.2f - 0.1f * fMultiplier;
				float fShakeAmplitude = fMultiplier * 0.8f;
				float fOffsetX = (UnityEngine.Random.value > 0.5f) ? (-fShakeAmplitude) : fShakeAmplitude;
				float fOffsetY = (UnityEngine.Random.value > 0.5f) ? (-fShakeAmplitude) : fShakeAmplitude;
				GameLogic.SetGameCameraCustomTransform(fOffsetX, fOffsetY, 0.0f);
			}
		}

		protected override void ProcessDynamicSounds(float fDeltaTime)
		{
			if (m_nState == 4)
			{
				switch (GameLogic.GetActiveRoomIndex())
				{
				// In room 19 the church music loops silently and fades in only during a transition
				// toward room 20, following 1 minus the late fade value.
				case 19:
					if (!GameLogic.IsGameAudioPlaying(MUSIC_CHURCH))
					{
						GameLogic.PlayGameAudio(MUSIC_CHURCH, true);
						GameLogic.SetGameAudioVolume(MUSIC_CHURCH, 0.0f);
					}
					if (GameLogic.IsRoomTransitionInProgress() && GameLogic.GetTransitionDestRoomIndex() == 20)
					{
						GameLogic.SetGameAudioVolume(MUSIC_CHURCH, 1f - GameLogic.GetRoomTransitionLateFadeValue());
					}
					break;
				case 20:
					// In room 20 the music is at full volume. During any transition out, it
					// follows the early fade value, which pairs with the room 19 fade-in.
					if (!GameLogic.IsGameAudioPlaying(MUSIC_CHURCH))
					{
						GameLogic.PlayGameAudio(MUSIC_CHURCH, true);
						GameLogic.SetGameAudioVolume(MUSIC_CHURCH, 1f);
					}
					if (GameLogic.IsRoomTransitionInProgress())
					{
						GameLogic.SetGameAudioVolume(MUSIC_CHURCH, GameLogic.GetRoomTransitionEarlyFadeValue());
					}
					break;
				}
			}
			if (m_bGrimMusicFadeInProgress)
			{
				// The first call starts the track. Later calls raise the volume by 0.2 per second,
				// so it reaches full volume in about five seconds, after which the fade flag
				// clears.
				if (!m_hSeamlessGrimMusic.IsPlaying())
				{
					m_hSeamlessGrimMusic.Play();
				}
				else
				{
					m_fGrimMusicVolume += fDeltaTime * 0.2f;
					m_hSeamlessGrimMusic.SetVolume(Mathf.Clamp01(m_fGrimMusicVolume));
					if (m_fGrimMusicVolume > 1f)
					{
						m_fGrimMusicVolume = 1.0f;
						m_bGrimMusicFadeInProgress = false;
					}
				}
			}
			if (m_nState == 7)
			{
				// In state 7 the heartbeat ducks the music, clamped to [0.1, 1]. At volume 1, a
				// heartbeat of 0.5 gives 0.55 and a heartbeat of 1 gives the floor of 0.1.
				float nVolume = Mathf.Clamp(m_fGrimMusicVolume - m_hGrim.GetHeartBeatVolume() * 0.9f, 0.1f, 1f);
				m_hSeamlessGrimMusic.SetVolume(nVolume);
			}
			// The music object is updated every frame, whatever the state.
			m_hSeamlessGrimMusic.Update(fDeltaTime);
		}
	}
}
