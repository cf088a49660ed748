/*
 * Runs the river horse episode's state machine. GotoState does the entry work for each new state,
 * and reads m_nState as the previous state before overwriting it, so that a normal step forward
 * (which saves progress) can be told apart from a skip or resume (which rebuilds the scene from
 * m_nPuzzleFlags). ProcessDynamicSounds runs with a frame delta while the state lies from PLAY up
 * to, but not including, RETREAT. It keeps the hunt music looping, fades it in using the flag and
 * base volume that GotoState resets, and eases its volume toward a target that depends on
 * cutscenes, myling voices and the room.
 */
using UnityEngine;


public partial class SGGameLogic : MonoBehaviour
{
	//-------------------------------------------------------------------------
	// SGRiverHorseEpisode
	public partial class SGRiverHorseEpisode : SGEpisode
	{
		protected override void GotoState(int nState)
		{
			switch (nState)
			{
				case EPISODE_STATE_RESET:
					{
						m_hRiverHorse.GotoState(SGRiverHorse.RIVERHORSE_STATE_PULL);
						break;
					}
				case EPISODE_STATE_SETUP:
					{
						GameLogic.RequestCutscene(RIVERHORSE_CUTSCENE_SCROLL_OFFSET_X, 2.0f);
						m_hRiverHorse.GotoState(SGRiverHorse.RIVERHORSE_STATE_PREPARE_INTRO);
						break;
					}
				case EPISODE_STATE_PLAY:
					{
						// Coming straight from SETUP means the first entry, so the music fade,
						// kiln puzzle, chariot and windmill start fresh and bit 0x01 is saved.
						if (m_nState == EPISODE_STATE_SETUP)
						{
							// first time running
							m_fHuntMusicBaseVolume = 0.0f;
							m_fHuntMusicVolumeScaler = 1.0f;
							m_bHuntMusicFadeInProgress = true;

							ResetKilnPuzzle();

							m_fChariotOffsetX = 0.0f;
							m_fChariotStateTime = 0.0f;
							m_fTargetChariotOffsetX = 0.0f;
							m_bResetWindmillGearAngle = true;
							GameLogic.EpisodeHandler.ResetWindmillRotation();

							m_hRiverHorse.GotoState(SGRiverHorse.RIVERHORSE_STATE_AWAIT_MYLINGS);
							GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);

							m_nPuzzleFlags |= 0x01;

							GameLogic.SaveProgress(true, true);
						}
						else if (m_nState > EPISODE_STATE_PLAY)
						{
							if (GameLogic.EpisodeHandler.IsRuneStoneTransitionInProgress() == false)
							{
								GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
							}
						}
						else
						{
							// Any other previous state means a resume, so each myling's state is
							// rebuilt from the saved flag bits.
							m_bHuntMusicFadeInProgress = true;

							m_hRiverHorse.GotoState(SGRiverHorse.RIVERHORSE_STATE_AWAIT_MYLINGS);
							for (int i = 0; i < MYLING_MAX; i++)
							{
								int nFlagA = -1;
								int nFlagB = -1;

								switch (i)
								{
									case 0:
										{
											nFlagA = 0x02;
											nFlagB = 0x20;
											break;
										}
									case 1:
										{
											nFlagA = 0x04;
											nFlagB = FLAG_RETURNED_COMPANION_MYLING;
											break;
										}
									case 2:
										{
											nFlagA = 0x08;
											nFlagB = FLAG_RETURNED_KILN_MYLING;
											break;
										}
									case 3:
										{
											nFlagA = 0x10;
											nFlagB = 0x100;
											break;
										}
								}

								// nFlagB is tested before nFlagA, so a completed return wins over
								// an escape when both bits are set; a myling with neither bit set
								// is left alone.
								if ((m_nPuzzleFlags & nFlagB) != 0)
								{
									m_hRiverHorse.OnMylingReturned(i);
									m_hMylingArray[i].GotoState(SGMyling.MS_ReturnCompleted);
								}
								else if ((m_nPuzzleFlags & nFlagA) != 0)
								{
									m_hMylingArray[i].GotoState(SGMyling.MS_Escape);
								}
							}

							if ((m_nPuzzleFlags & 0x200) != 0 && (m_nPuzzleFlags & 0x2) == 0)
							{
								// remove Myling tears
								m_nPuzzleFlags &= ~0x200;
							}

							// setup chariot
							bool bKilnUnlocked = ((m_nPuzzleFlags & 0x10) != 0 || (m_nPuzzleFlags & 0x100) != 0);
							if (bKilnUnlocked)
							{
								// return to Kiln state
								m_nChariotState = CHARIOTSTATE_MOVE_TO_FIND_MYLING;
							}
						}
						break;
					}
				case EPISODE_STATE_MYLING_NOM_START:
					{
						m_hMylingArray[m_nCaughtMylingIndex].GotoState(SGMyling.MS_Caught);
						break;
					}
				case EPISODE_STATE_MYLING_NOM_END:
					{
						m_hMylingArray[m_nCaughtMylingIndex].GotoState(SGMyling.MS_Escape);
						m_nCaughtMylingIndex = -1;
						break;
					}
				case EPISODE_STATE_MYLING_RETURN_CUTSCENE:
					{
						GameLogic.RequestCutscene(GameLogic.GetActiveRoomScrollOffsetX(), true);
						m_hMylingArray[m_nCaughtMylingIndex].GotoState(4);
						break;
					}
				case EPISODE_STATE_RETREAT:
					{
						// The cutscene is only requested when leaving PLAY; entry from any other
						// state still prepares the outro and stops the hunt music.
						if (m_nState == EPISODE_STATE_PLAY)
						{
							GameLogic.RequestCutscene(GameLogic.GetActiveRoomScrollOffsetX());
						}
						m_hRiverHorse.GotoState(SGRiverHorse.RIVERHORSE_STATE_PREPARE_OUTRO);
						GameLogic.StopGameAudio(MUSIC_HUNT_OF_MYLINGS, true);
						break;
					}
				case EPISODE_STATE_UNLEASH:
					{
						// Only a step forward from RETREAT sets the flag and saves; any other
						// entry just puts every myling into MS_ReturnCompleted.
						if (m_nState == EPISODE_STATE_RETREAT)
						{
							// first time running, cutscene played already
							m_nPuzzleFlags |= FLAG_HORSE_RETREATED;
							GameLogic.SaveProgress(true, true);
						}
						else
						{
							// skipped into episode, untangle all Myling
							for (int i = 0; i < MYLING_MAX; i++)
							{
								m_hMylingArray[i].GotoState(SGMyling.MS_ReturnCompleted);
							}
						}
						m_hRiverHorse.GotoState(SGRiverHorse.RIVERHORSE_STATE_KEY);
						break;
					}
				case EPISODE_STATE_TORCH:
					{
						if (m_nState == EPISODE_STATE_UNLEASH)
						{
							// first time running, cutscene played already
							for (int i = 0; i < MYLING_MAX; i++)
							{
								m_hMylingFireArray[i].GotoState(SGMylingFire.MFS_TeaseIdle);
							}
							// The fire array has one more element than there are mylings, and
							// index MYLING_MAX is handled apart from the per-myling fires.
							m_hMylingFireArray[MYLING_MAX].GotoState(SGMylingFire.MFS_Spawn);
							m_hRiverHorse.GotoState(SGRiverHorse.RIVERHORSE_STATE_HIDDEN);
							m_nPuzzleFlags |= FLAG_KEY_STOLEN;
							GameLogic.SaveProgress(true, true);
						}
						else
						{
							// skipped into episode, untangle all Myling
							GameLogic.ApplyRedRiver();
							for (int i = 0; i < MYLING_MAX; i++)
							{
								m_hMylingArray[i].GotoState(SGMyling.MS_ReturnCompleted);
							}
						}
						break;
					}
				case EPISODE_STATE_ENCASE_REQUEST:
					{
						if (m_nState == EPISODE_STATE_TORCH)
						{
							// first time running, cutscene played already
							GameLogic.StopGameAudio(SFX_FIRE_TEASE_LOOP, true);
							GameLogic.PlayGameAudio(SFX_FIRE_TEASE_DONE, false);

							GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);

							m_nPuzzleFlags |= FLAG_UNLEASHED_FIRE;
							GameLogic.SaveProgress(true, true);

							GameLogic.EffectHandler.SpawnEffect(SGEffectHandler.EFFECTID_MYLINGFIRE_SPAWN,
																0.0f, m_hMylingFireArray[MYLING_MAX].GetCurrentPosY());
						}
						else
						{
							// skipped into episode, untangle all Myling
							GameLogic.ApplyRedRiver();
							for (int i = 0; i < MYLING_MAX; i++)
							{
								m_hMylingArray[i].GotoState(SGMyling.MS_ReturnCompleted);
							}
						}

						// Both cellar colour scalers are set to zero on every path into this
						// state.
						GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_CELLAR_01, 0.0f);
						GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_CELLAR_02, 0.0f);

						m_hMylingFireArray[MYLING_MAX].GotoState(SGMylingFire.MFS_Idle);

						break;
					}
				case EPISODE_STATE_ENCASE_END:
					{
						m_hCellarInsideInst.ShowCellarItemLayers();
						GameLogic.EpisodeHandler.SetCellarFireFade(1.0f);
						GameLogic.RequestCutscene(GameLogic.GetActiveRoomScrollOffsetX(), true);
						m_hMylingFireArray[MYLING_MAX].Reset();

						GameLogic.PlayGameAudio(SFX_JINGLE_CELLAR, false);

						break;
					}
				case EPISODE_STATE_ENCASE_CUTSCENE_END:
					{
						if (m_nState == EPISODE_STATE_ENCASE_END)
						{
							GameLogic.RequestState(SGGameLogic.GAMESTATE_Play);
						}
						else
						{
							// skipped into episode, untangle all Myling
							GameLogic.ApplyRedRiver();
							for (int i = 0; i < MYLING_MAX; i++)
							{
								m_hMylingArray[i].GotoState(SGMyling.MS_ReturnCompleted);
							}
						}
						break;
					}
			}
			// m_nState is written only after the switch, so every case above compares against the
			// previous state.
			m_nState = nState;
			m_fStateTime = 0.0f;
		}

		// Continuous sound effect played based on episode state
		protected override void ProcessDynamicSounds(float fDeltaTime)
		{
			if (m_nState >= EPISODE_STATE_PLAY && m_nState < EPISODE_STATE_RETREAT)
			{
				if (GameLogic.IsGameAudioPlaying(MUSIC_HUNT_OF_MYLINGS) == false)
				{
					GameLogic.PlayGameAudio(MUSIC_HUNT_OF_MYLINGS, true);
				}

				if (m_bHuntMusicFadeInProgress == true)
				{
					// At 0.2 per second, a fade from 0 takes about five seconds; at a delta of
					// 0.02 it adds 0.004 each frame.
					m_fHuntMusicBaseVolume += fDeltaTime * 0.2f;
					if (m_fHuntMusicBaseVolume > 1.0f)
					{
						// back to full volume
						m_fHuntMusicBaseVolume = 1.0f;
						m_bHuntMusicFadeInProgress = false;
					}
				}

				float fTargetVolumeScaler = 1.0f;
				float fMylingVoiceDistance = 0.0f;
				// The voice volumes of all mylings are added together, so several quiet voices can
				// add up to the cap.
				for (int i = 0; i < MYLING_MAX; i++)
				{
					fMylingVoiceDistance += m_hMylingArray[i].GetVoiceVolume();
				}

				if (GameLogic.GetCurrentState() == GAMESTATE_Cutscene)
				{
					fTargetVolumeScaler = 0.0f;
				}
				else if (m_nState == EPISODE_STATE_MYLING_NOM_START || m_nState == EPISODE_STATE_MYLING_NOM_END)
				{
					fTargetVolumeScaler = 0.5f;
				}

				// The voice sum is capped at 0.5, so voices at most halve the target. In a NOM
				// state with a sum of 0.3 the target is 0.5 × 0.7 = 0.35; a sum of 0.8 gives 0.5 ×
				// 0.5 = 0.25.
				fTargetVolumeScaler *= (1.0f - Mathf.Clamp(fMylingVoiceDistance, 0.0f, 0.5f));

				// Volume falls four times as fast as it rises. Falling with a delta of 0.1 gives t
				// = 0.2, rising gives t = 0.05.
				float fLerpScaler = (fTargetVolumeScaler < m_fHuntMusicVolumeScaler)
										? 2.0f
										: 0.5f;

				// Clamp01 stops a long frame from overshooting: a delta of 1.0 while falling gives
				// 2.0, clamped to 1, which lands exactly on the target.
				m_fHuntMusicVolumeScaler = Mathf.Lerp(m_fHuntMusicVolumeScaler, fTargetVolumeScaler, Mathf.Clamp01(fDeltaTime * fLerpScaler));

				// The room checks are applied after the lerp, so in the room ROOM_RIVER_01 the
				// music is silenced at once instead of fading out.
				if (GameLogic.GetActiveRoomIndex() == ROOM_RIVER_01)
				{
					m_fHuntMusicVolumeScaler = 0.0f;
				}
				else if (GameLogic.IsRoomTransitionInProgress() == true && GameLogic.GetTransitionDestRoomIndex() == ROOM_RIVER_01)
				{
					// While a transition heads into ROOM_RIVER_01, the eased scaler is scaled down
					// further by the transition's early fade value.
					m_fHuntMusicVolumeScaler *= GameLogic.GetRoomTransitionEarlyFadeValue();
				}
				// The final volume is the fade-in base times the scaler, so either one at zero
				// silences the music.
				GameLogic.SetGameAudioVolume(MUSIC_HUNT_OF_MYLINGS, m_fHuntMusicBaseVolume * m_fHuntMusicVolumeScaler);
			}
		}
	};
}
