/*
 * Runs a per-frame state machine that poses twelve sprite parts from staged transition animations
 * and drives their fades, sprites, sounds and input. Update exits early unless room 14 is active
 * and m_nState is not 7. Otherwise it advances the state and transition clocks, poses the parts,
 * eases the parent toward the scroll target, picks head expressions and runs the branch for the
 * current state. It then commits the parent position and sets the breath volume. The trigger
 * helpers turn one ID numbering into points inside particular transition animations.
 * IsCurrentStateComplete reads the same clocks and flags to report when a state's exit condition
 * holds.
 */
using UnityEngine;
using System;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGRiverHorse
	{
		/// <summary>
		/// State 0 completes once m_bPullComplete latches and state 1 after 2 seconds of state
		/// time. States 2, 5 and 6 complete once the transition clock passes that stage's total,
		/// and state 4 once its countdown drops below zero. State 3 and any other value never
		/// report complete here.
		/// </summary>
		public bool IsCurrentStateComplete()
		{
			bool bResult = false;
			switch(m_nState)
			{
				case 0: bResult = m_bPullComplete; break;
				case 1: bResult = (m_fStateTime > 2.0f); break;
				case 2: bResult = m_fCurrentTransitionAnimTime > RIVERHORSE_INTRO_TOTALTIME; break;
				case 3: bResult = false; break;
				case 4: bResult = m_fPrepareOutroRemainingTime < 0.0f; break;
				case 5: bResult = m_fCurrentTransitionAnimTime > RIVERHORSE_OUTRO_TOTALTIME; break;
				case 6: bResult = m_fCurrentTransitionAnimTime > RIVERHORSE_FLYBIRDFLY_TOTALTIME; break;
			}
			return bResult;
		}

		/// <summary>
		/// Maps a trigger ID to an animation slot chosen by a GetTransAnimIndex argument pair, and
		/// always reads the trigger slot from m_hAnimationTriggerIndexTable[nID]. IDs 0-2 use (6,
		/// 2), 3-6 and 7-10 use (7-10, 2), 11-14 use (7-10, 3), 15-16 use (1, 3), 17-21 use (6, 3)
		/// and 22 uses (11, 4). Any other ID returns false.
		/// </summary>
		bool IsAnimationTriggerActive(int nID)
		{
			bool bResult = false;
			switch(nID)
			{
				case 0: case 1: case 2: bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 2)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]); break;
				
				case 3: case 4: case 5: case 6:
				{
					// For example ID 5 gives nIndex 2, so the pair (9, 2).
					int nIndex = nID - 3;
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 2)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]); 

				} break;
				
				case 7: case 8: case 9: case 10: 
				{
					// IDs 7-10 land on the same four slots as 3-6 (ID 8 gives (8, 2)) but read a
					// different trigger through the table.
					int nIndex = nID - 7;
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 2)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]); 

				} break;

				case 11: case 12: case 13: case 14: 
				{
					int nIndex = nID - 11;
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 3)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]); 
					
				} break;

				case 15: case 16: bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 3)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]); break;

				case 17: case 18: case 19: case 20: case 21: bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 3)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]); break;

				case 22: bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(11, 4)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]); break;
			}
			return bResult;
		}

		/// <summary>
		/// Uses the same ID mapping as IsAnimationTriggerActive, so any change to one switch has to
		/// be mirrored here and in GetAnimationTriggerInterpolator. The extra true argument is
		/// passed for every ID, and unknown IDs return false.
		/// </summary>
		bool IsAnimationTriggerFinished(int nID)
		{
			bool bResult = false;
			switch(nID)
			{
				case 0: case 1: case 2: bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 2)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true); break;
				
				case 3: case 4: case 5: case 6:
				{
					int nIndex = nID - 3;
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 2)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true); 

				} break;
				
				case 7: case 8: case 9: case 10: 
				{
					int nIndex = nID - 7;
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 2)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true); 
					
				} break;

				case 11: case 12: case 13: case 14: 
				{
					int nIndex = nID - 11;
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 3)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true); 
					
				} break;

				case 15: case 16: bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 3)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true); break;
				
				case 17: case 18: case 19: case 20: case 21: bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 3)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true); break;

				case 22: bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(11, 4)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true); break;
			}
			return bResult;
		}

		/// <summary>
		/// Same mapping again, returning the trigger's progress value. Update uses it as an alpha,
		/// a colour blend weight and a frame selector, and unknown IDs give 0.
		/// </summary>
		float GetAnimationTriggerInterpolator(int nID)
		{
			float fResult = 0.0f;
			switch(nID)
			{
				case 0: case 1: case 2: fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 2)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]); break;
				
				case 3: case 4: case 5: case 6:
				{
					int nIndex = nID - 3;
					fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 2)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]); 

				} break;

				case 7: case 8: case 9: case 10: 
				{
					int nIndex = nID - 7;
					fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 2)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]); 
					
				} break;

				case 11: case 12: case 13: case 14:
				{
					int nIndex = nID - 11;
					fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(7 + nIndex, 3)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]); 
					
				} break;
				
				case 15: case 16: fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 3)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]); break;
				
				case 17: case 18: case 19: case 20: case 21: fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 3)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]); break;
				
				case 22: fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(11, 4)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]); break;
			}
			return fResult;
		}

		void ProcessDynamicSounds(float fDeltaTime)
		{			
			// The volume depends only on the parent's current x.
			float fVolume = GameLogic.GetDistanceBasedVolume(m_hParent.hTransitionData.vPosition.x, RIVERHORSE_BREATH_VOLUME_DISTANCE);			
			// States 0-4 keep the breath loop running, restarting it if it has stopped, and set
			// its volume every frame.
			if(m_nState < 5)
			{
				if(!GameLogic.IsGameAudioPlaying(SFX_RIVERHORSE_BREATH))
				{
					GameLogic.PlayGameAudio(SFX_RIVERHORSE_BREATH, true);				
				}

				GameLogic.SetGameAudioVolume(SFX_RIVERHORSE_BREATH, fVolume);
			}
			else if(m_nState == 5)
			{
				// State 5 fades the loop over its first second: at 0.25 s the factor is 0.75, and
				// from 1 s on the volume is 0. States 6 and above leave the volume as last set.
				fVolume *= Mathf.Clamp01(1.0f - m_fStateTime);
				GameLogic.SetGameAudioVolume(SFX_RIVERHORSE_BREATH, fVolume);
			}
		}

		/// <summary>
		/// Every RIVERHORSE_MYLINGSHAKE_TIME this draws a new target within ±4 units of each part
		/// 7-10's initial x and y and a new alpha. Every frame it eases the non-returned parts
		/// toward that target and pulses their scale.
		/// </summary>
		void ApplyMylingShake(float fDeltaTime)
		{
			m_fTimeSinceMylingShake += fDeltaTime;
			if(m_fTimeSinceMylingShake > RIVERHORSE_MYLINGSHAKE_TIME)
			{
				// Resetting to zero rather than subtracting the period drops any overshoot, so
				// intervals stretch slightly at low frame rates.
				m_fTimeSinceMylingShake = 0.0f;
				for(int i=0; i<4; i++)
				{
					m_hMylingShakeTargetPosArray[i].x = m_hPartArray[7+i].vTransitionInitialPos.x + UnityEngine.Random.Range(-4.0f, 4.0f);
					m_hMylingShakeTargetPosArray[i].y = m_hPartArray[7+i].vTransitionInitialPos.y + UnityEngine.Random.Range(-4.0f, 4.0f);
					// The stored alpha is 0.75 to 1 and is drawn at 75%, so 0.5625 to 0.75. This
					// also runs for returned parts.
					m_hMylingCurrentAlphaArray[i] = UnityEngine.Random.Range(0.75f, 1.0f);

					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[7+i], m_hMylingCurrentAlphaArray[i] * 0.75f);
				}
			}
			
			for(int i=0; i<4; i++)
			{
				// Returned parts are posed by the idle animation in Update instead.
				if(m_hMylingReturnArray[i]) continue;

				// Scale pulses ±2% at 6 rad/s, with each part a quarter cycle (π/2) behind the
				// previous one.
				float fScaleMultiplier = 1.0f + Mathf.Sin(GameLogic.GetTotalGameTime() * 6.0f + (float)Math.PI * 0.5f * i) * 0.02f;			
				m_hPartArray[7+i].hTransitionData.vScale.x = m_hPartArray[7+i].vTransitionInitialScale.x * fScaleMultiplier;
				m_hPartArray[7+i].hTransitionData.vScale.y = m_hPartArray[7+i].vTransitionInitialScale.y * fScaleMultiplier;
				m_hPartArray[7+i].hTransform.localScale = m_hPartArray[7+i].hTransitionData.vScale;

				// The ease factor dt*16 clamps at 1. At 60 fps it covers about 0.27 of the gap per
				// frame, and at 16 fps or slower it snaps.
				m_hPartArray[7+i].hTransitionData.vPosition.x = Mathf.Lerp(m_hPartArray[7+i].hTransitionData.vPosition.x, m_hMylingShakeTargetPosArray[i].x, Mathf.Clamp01(fDeltaTime*16.0f));
				m_hPartArray[7+i].hTransitionData.vPosition.y = Mathf.Lerp(m_hPartArray[7+i].hTransitionData.vPosition.y, m_hMylingShakeTargetPosArray[i].y, Mathf.Clamp01(fDeltaTime*16.0f));
				m_hPartArray[7+i].hTransform.localPosition = m_hPartArray[7+i].hTransitionData.vPosition;
			}
		}

		public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			if(GameLogic.GetActiveRoomIndex() != 14 || m_nState == 7)
			{
				return;
			}

			m_fStateTime += fDeltaTime;
			// -1 means no transition animation is running, so the parts keep their last pose.
			if(m_nCurrentTransitionAnimState != -1)
			{
				m_fCurrentTransitionAnimTime += fDeltaTime;
				for(int i=0; i<12; i++)
				{
					// Slots are stored five stages per part, so part i at stage s is slot s + i*5;
					// part 8 at stage 3 is slot 43. A null slot skips the part unless it is a
					// returned part 7-10.
					int nIndex = m_nCurrentTransitionAnimState + i * 5;
					bool bReturnedMyling = (i >= 7 && i <= 10 && m_hMylingReturnArray[i - 7]); 
					if(m_hTransitionAnimation2DArray[nIndex] != null || bReturnedMyling)
					{
						if(m_hTransitionAnimation2DArray[nIndex] != null)
						{
							if(m_nCurrentTransitionAnimState > 1)
							{
								// Stages 0 and 1 call the overload with true, and stage 2 and
								// above use the two-argument form.
								m_hTransitionAnimation2DArray[nIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
							}
							else
							{
								m_hTransitionAnimation2DArray[nIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData, true);
							}
						}

						if(bReturnedMyling)
						{
							// The idle animation runs on the part's own return clock and is
							// applied after the stage animation, writing into the same scratch
							// data.
							m_hMylingIdleTransitionAnim.ApplyValues(m_hTimeSinceMylingReturnArray[i - 7], m_hCurrentTransitionData, true);
						}

						if(i >= 7 && i <= 10)
						{
							// For parts 7-10 the animated position is an offset added to the
							// initial position; other parts use it as is.
							m_hCurrentTransitionData.vPosition.x += m_hPartArray[i].vTransitionInitialPos.x;
							m_hCurrentTransitionData.vPosition.y += m_hPartArray[i].vTransitionInitialPos.y;
						}
						// The z value is kept from the part's own data, so the animation never
						// moves a part in z.
						m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;

						// Scale is always snapped; only position and rotation are eased in the
						// branches below.
						m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
						// At stage 4, part 6 eases toward a wobbling target at dt*2 for the first
						// 0.45 s, then snaps to the animated position without the wobble.
						if(i == 6 && m_nCurrentTransitionAnimState == 4)
						{
							Vector3 vTarget = m_hCurrentTransitionData.vPosition;
							vTarget.x += Mathf.Sin(GameLogic.GetTotalGameTime()) * 4.0f;
							vTarget.y += Mathf.Sin(GameLogic.GetTotalGameTime()*3.0f) * 4.0f;

							if(m_fCurrentTransitionAnimTime < 0.45f)
							{
								m_hPartArray[6].hTransform.localPosition = Vector3.Lerp(m_hPartArray[6].hTransform.localPosition, vTarget, Mathf.Clamp01(fDeltaTime*2.0f));
							}
							else
							{
								m_hPartArray[6].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
							}
							m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
						}
						else if(m_nState == 1)
						{
							// In state 1, position and rotation ease at dt*4 instead of snapping.
							m_hPartArray[i].hTransform.localPosition = Vector3.Lerp(m_hPartArray[i].hTransform.localPosition, m_hCurrentTransitionData.vPosition, Mathf.Clamp01(fDeltaTime*4.0f));
							m_hPartArray[i].hTransform.localRotation = Quaternion.Lerp(m_hPartArray[i].hTransform.localRotation, m_hCurrentTransitionData.qRotation, Mathf.Clamp01(fDeltaTime*4.0f));
						}
						else
						{
							m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
							m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
						}
					}
				}
			}
			
			// Scroll deltas accumulate into a target that the parent chases at dt*32, about half
			// the gap per frame at 60 fps. The result reaches the transform only at the end of
			// Update.
			m_fTargetPositionX += fDeltaScrollOffset;
			m_hParent.hTransitionData.vPosition.x = Mathf.Lerp(m_hParent.hTransitionData.vPosition.x, m_fTargetPositionX, Mathf.Clamp01(fDeltaTime*32.0f));

			if(m_nState >= 1 && m_nState <= 5)
			{
				m_fHeadExpressionDelay -= fDeltaTime;
				m_fTimeSinceBlinkRequest += fDeltaTime;
				m_fTimeSinceEarWaveRequest += fDeltaTime;

				// New expressions are picked only in states 1-4, so in state 5 any blink or ear
				// wave already running still plays out.
				if(m_fHeadExpressionDelay < 0.0f && m_nState <= 4)
				{
					// A blink is forced after more than 5 s without one; otherwise it is chosen
					// when Random.value exceeds 0.3, roughly 70% of the time. Blinks wait 2-4 s
					// before the next pick and ear waves 3-5 s.
					if(m_fTimeSinceBlinkRequest > 5.0f || UnityEngine.Random.value > 0.3f)
					{
						m_fTimeSinceBlinkRequest = 0.0f;
						m_fHeadExpressionDelay = UnityEngine.Random.Range(2.0f, 4.0f);
					}
					else
					{
						m_fTimeSinceEarWaveRequest = 0.0f;
						m_fHeadExpressionDelay = UnityEngine.Random.Range(3.0f, 5.0f);
					}
				}

				if(m_fTimeSinceBlinkRequest < RIVERHORSE_BLINK_TIME)
				{
					// A blink shows sprite 4 for the first RIVERHORSE_MYLINGSHAKE_TIME, then
					// sprite 0 until RIVERHORSE_BLINK_TIME. If an ear wave is running too, its
					// sprite is set below and wins.
					int nSpriteID = m_fTimeSinceBlinkRequest < RIVERHORSE_MYLINGSHAKE_TIME ? 4 : 0;
					SetPartSprite(1, nSpriteID);
				}

				if(m_fTimeSinceEarWaveRequest < 0.5f)
				{
					// The ear wave steps through sprites 1, 2, 3 and 0 across its 0.5 seconds,
					// with each frame lasting 0.1 seconds.
					int nSpriteID = Mathf.Clamp((int)(m_fTimeSinceEarWaveRequest/0.1f), 0, 3);
					// At 0.15 s the index is 1, giving sprite 2. At 0.35 s and 0.45 s the index is
					// 3 and 4, both clamped to 3, giving sprite 0, so sprite 0 is held for the
					// last 0.2 s.
					SetPartSprite(1, (nSpriteID+1)%4);
				}
			}

			switch(m_nState)
			{
				case 0:
				{
					// Once the parent rises above its initial y this flag stays true.
					if(!m_bPullComplete)
					{
						m_bPullComplete = m_hParent.hTransitionData.vPosition.y > m_hParent.vTransitionInitialPos.y;
					}

					// Outside interactable mode, the parent eases toward initial y plus
					// RIVERHORSE_MAX_OFFSET_Y at dt*6.
					if(!m_bPullComplete && !GameLogic.IsInteractableMode())
					{
						m_hParent.hTransitionData.vPosition.y = Mathf.Lerp(m_hParent.hTransitionData.vPosition.y, m_hParent.vTransitionInitialPos.y + RIVERHORSE_MAX_OFFSET_Y, Mathf.Clamp01(fDeltaTime*6.0f));
					}

					// This ratio is the normalised drag depth, rebased by
					// 0.2 and scaled by 0.8, then
					// cut into 10 steps so the head tilt moves in visible increments.
					float fPromptRatio = Mathf.Abs((m_hParent.hTransitionData.vPosition.y - m_hParent.vTransitionInitialPos.y) / RIVERHORSE_MAX_OFFSET_Y);
					// Half the max offset gives 0.5, then (0.5-0.2)/0.8 = 0.375, then 3.75
					// truncates to 3, giving 0.3.
					fPromptRatio = Mathf.Clamp01((fPromptRatio - 0.2f) / 0.8f);
					fPromptRatio = (int)(fPromptRatio * 10.0f) * 0.1f;

					// eulerAngles.z comes in 0-360 and is wrapped to a signed angle, so a small
					// tilt either way scales toward zero rather than toward 360.
					float fCurrentAngle = m_hPartArray[1].hTransform.localRotation.eulerAngles.z;
					if(fCurrentAngle > 180.0f)
					{
						fCurrentAngle -= 360.0f;
					}
					else if(fCurrentAngle < -180.0f)
					{
						fCurrentAngle += 360.0f;
					}
					// This scales the angle part 1 already holds. Unless a fresh angle was written
					// earlier in the frame, a ratio below 1 shrinks it again every frame, and a
					// ratio of 0 sets it to zero.
					m_hPartArray[1].hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, fCurrentAngle * fPromptRatio);

					// The blob moves opposite to GetPositionOffsetY.
					m_hHorseSurfaceBlobInst.hTransitionData.vPosition.y = m_hHorseSurfaceBlobInst.vTransitionInitialPos.y - GetPositionOffsetY();
					m_hHorseSurfaceBlobInst.hTransform.localPosition = m_hHorseSurfaceBlobInst.hTransitionData.vPosition;

					// Alpha stays 1 while the blob is up to 32 units above its initial y, then
					// fades over the next 80; at 72 units above it is 1 - 40/80 = 0.5.
					float fSurfaceBlobAlpha = 1.0f - Mathf.Clamp01((m_hHorseSurfaceBlobInst.hTransitionData.vPosition.y - 32.0f - m_hHorseSurfaceBlobInst.vTransitionInitialPos.y) / 80.0f);
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHorseSurfaceBlobInst, fSurfaceBlobAlpha);
				} break;

				case 1:
				{			
					// State 1 eases the parent back to its initial y at dt*2.
					m_hParent.hTransitionData.vPosition.y = Mathf.Lerp(m_hParent.hTransitionData.vPosition.y, m_hParent.vTransitionInitialPos.y, Mathf.Clamp01(fDeltaTime*2.0f));					
				} break;

				case 2:
				{
					ApplyMylingShake(fDeltaTime);

					// Sounds fire on trigger 0 and on triggers 3-6, one for each of parts 7-10.
					if(IsAnimationTriggerFinished(0))
					{
						GameLogic.PlayGameAudio(SFX_RIVERHORSE_INTRO_KEY, false);
					}

					if(IsAnimationTriggerFinished(3))
					{
						GameLogic.PlayGameAudio(SFX_RIVERHORSE_INTRO_MYLING_01, false);
					}					
					
					if(IsAnimationTriggerFinished(4))
					{
						GameLogic.PlayGameAudio(SFX_RIVERHORSE_INTRO_MYLING_02, false);
					}

					if(IsAnimationTriggerFinished(5))
					{
						GameLogic.PlayGameAudio(SFX_RIVERHORSE_INTRO_MYLING_03, false);
					}

					if(IsAnimationTriggerFinished(6))
					{
						GameLogic.PlayGameAudio(SFX_RIVERHORSE_INTRO_MYLING_04, false);
					}

					// Trigger 1 fades part 6 in by its progress. Trigger 2 is checked after it,
					// fades part 6 out with 1 minus progress and hides it and its blob once
					// finished, so when both apply trigger 2 sets the final state.
					if(IsAnimationTriggerActive(1))
					{
						m_hHorseKeyBlobInst.hRenderer.enabled = true;
						m_hPartArray[6].hRenderer.enabled = true;
						m_fHorseKeyCurrentAlpha = GetAnimationTriggerInterpolator(1);

						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[6], m_fHorseKeyCurrentAlpha);
					}
					else if(IsAnimationTriggerFinished(1))
					{
						m_hHorseKeyBlobInst.hRenderer.enabled = true;
						m_hPartArray[6].hRenderer.enabled = true;
						m_fHorseKeyCurrentAlpha = 1.0f;

						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[6], m_fHorseKeyCurrentAlpha);
					}

					if(IsAnimationTriggerActive(2))
					{
						m_hHorseKeyBlobInst.hRenderer.enabled = true;
						m_hPartArray[6].hRenderer.enabled = true;
						m_fHorseKeyCurrentAlpha = 1.0f - GetAnimationTriggerInterpolator(2);

						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[6], m_fHorseKeyCurrentAlpha);
					}
					else if(IsAnimationTriggerFinished(2))
					{
						m_fHorseKeyCurrentAlpha = 0.0f;
						m_hHorseKeyBlobInst.hRenderer.enabled = false;
						m_hPartArray[6].hRenderer.enabled = false;
					}

					if(m_hPartArray[6].hRenderer.enabled)
					{
						// Translate adds up to ±4 units along the part's own axes to its current
						// local position. The wobble stays bounded only when that position is
						// rewritten earlier in the frame.
						float fOffsetX = Mathf.Sin(GameLogic.GetTotalGameTime()) * 4.0f;
						float fOffsetY = Mathf.Sin(GameLogic.GetTotalGameTime()*3.0f) * 4.0f;
						m_hPartArray[6].hTransform.Translate(fOffsetX, fOffsetY, 0.0f);
					}

					// Triggers 7-10 fade each part 7-10 in; the stored alpha rises to 1 and is
					// drawn at 75%.
					for(int i=0; i<4; i++)
					{					
						if(IsAnimationTriggerActive(7+i))
						{
							m_hPartArray[7+i].hRenderer.enabled = true;

							m_hMylingCurrentAlphaArray[i] = GetAnimationTriggerInterpolator(7+i);
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[7+i], m_hMylingCurrentAlphaArray[i] * 0.75f);
						}
						else if(IsAnimationTriggerFinished(7+i))
						{
							m_hPartArray[7+i].hRenderer.enabled = true;

							m_hMylingCurrentAlphaArray[i] = 1.0f;
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[7+i], m_hMylingCurrentAlphaArray[i] * 0.75f);
						}
					}
				} break;

				case 3:
				{
					ApplyMylingShake(fDeltaTime);

					if(GameLogic.GetCurrentState() < SGGameLogic.GAMESTATE_Play)
					{
						// Before the play state, the surface blob fades in between 1 s and 5 s of
						// state time; at 3 s its alpha is (3-1)*0.25 = 0.5.
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHorseSurfaceBlobInst, Mathf.Clamp01((m_fStateTime - 1.0f) * 0.25f));
					}

					if(GameLogic.IsRoomTransitionInProgress())
					{
						// During a room transition, only part 7's alpha is scaled by the early
						// fade value.
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[7], GameLogic.GetRoomTransitionEarlyFadeValue() * m_hMylingCurrentAlphaArray[0] * 0.75f);
					}

					for(int i=0; i<4; i++)
					{
						if(m_hMylingReturnArray[i])
						{
							m_hTimeSinceMylingReturnArray[i] += fDeltaTime;
							// Returned parts loop sprites 0-5, one frame per
							// RIVERHORSE_MYLINGSHAKE_TIME of their own return clock.
							int nIndex = (int)(m_hTimeSinceMylingReturnArray[i]/RIVERHORSE_MYLINGSHAKE_TIME)%6;
							SetPartSprite(7+i, nIndex);
						}
					}
				} break;

				case 4:
				{
					// IsCurrentStateComplete reports state 4 as done once this drops below zero.
					m_fPrepareOutroRemainingTime -= fDeltaTime;

					for(int i=0; i<4; i++)
					{
						if(m_hMylingReturnArray[i])
						{
							m_hTimeSinceMylingReturnArray[i] += fDeltaTime;
							int nIndex = (int)(m_hTimeSinceMylingReturnArray[i]/RIVERHORSE_MYLINGSHAKE_TIME)%6;
							SetPartSprite(7+i, nIndex);
						}
					}
				} break;

				case 5:
				{
					for(int i=0; i<4; i++)
					{
						// When trigger 11+i finishes, part 7+i loses its return flag and plays its
						// sound, using consecutive sound IDs. It is then drawn at full stored
						// alpha with sprite 6 and spawns effect 10+i at its world position.
						if(IsAnimationTriggerFinished(11+i))
						{
							m_hMylingReturnArray[i] = false;				

							GameLogic.PlayGameAudio(SFX_RIVERHORSE_OUTRO_PURPLEMYLING_01 + i, false);

							m_hMylingCurrentAlphaArray[i] = 1.0f;
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[7+i], m_hMylingCurrentAlphaArray[i] * 0.75f);
							SetPartSprite(7+i, 6);

							GameLogic.EffectHandler.SpawnEffect(10 + i, m_hPartArray[7+i].hTransform.position.x, m_hPartArray[7+i].hTransform.position.y);
						}
						else if(m_hMylingReturnArray[i])
						{
							m_hTimeSinceMylingReturnArray[i] += fDeltaTime;
							// The four companions speed up one after another, each starting 0.5
							// seconds after the previous one, and the speed-up is capped at 2
							// seconds times 0.4.
							float fMultiplier = 1.0f - Mathf.Clamp(m_fStateTime-i*0.5f, 0.0f, 2.0f) * 0.4f;
							// Part 1 at 1.5 s of state time gets 1 - 1.0*0.4 = 0.6, so each frame
							// lasts 0.6 of RIVERHORSE_MYLINGSHAKE_TIME. Part 0 reaches the 0.2
							// floor at 2 s.
							int nIndex = (int)(m_hTimeSinceMylingReturnArray[i]/(RIVERHORSE_MYLINGSHAKE_TIME*fMultiplier))%6;
							SetPartSprite(7+i, nIndex);
						}
					}

					if(IsAnimationTriggerFinished(15))
					{
						GameLogic.PlayGameAudio(SFX_JINGLE_RIVERHORSE_RETREAT, false);
					}

					if(IsAnimationTriggerActive(16))
					{
						// Progress 0.5 gives (int)1.5 = 1, so sprite 6; once the trigger finishes,
						// sprite 7 is held.
						int nIndex = 5 + Mathf.Clamp((int)(GetAnimationTriggerInterpolator(16) * 3.0f), 0, 2);
						SetPartSprite(1, nIndex);
					}
					else if(IsAnimationTriggerFinished(16))
					{
						SetPartSprite(1, 7);
					}
					
					// Trigger 18 fades part 6 in while the surface blob fades out by the same
					// amount. On finish the blob is fully transparent and part 6 is opaque.
					if(IsAnimationTriggerActive(18))
					{
						m_hHorseKeyBlobInst.hRenderer.enabled = true;
						m_hPartArray[6].hRenderer.enabled = true;
						m_fHorseKeyCurrentAlpha = GetAnimationTriggerInterpolator(18);

						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[6], m_fHorseKeyCurrentAlpha);
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHorseSurfaceBlobInst, 1.0f - m_fHorseKeyCurrentAlpha);
					}
					else if(IsAnimationTriggerFinished(18))
					{
						m_hHorseKeyBlobInst.hRenderer.enabled = true;
						m_hPartArray[6].hRenderer.enabled = true;
						m_fHorseKeyCurrentAlpha = 1.0f;

						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHorseSurfaceBlobInst, 0.0f);
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[6], m_fHorseKeyCurrentAlpha);
					}
					
					if(m_hPartArray[6].hRenderer.enabled)
					{
						float fOffsetX = Mathf.Sin(GameLogic.GetTotalGameTime()) * 4.0f;
						float fOffsetY = Mathf.Sin(GameLogic.GetTotalGameTime()*3.0f) * 4.0f;
						m_hPartArray[6].hTransform.Translate(fOffsetX, fOffsetY, 0.0f);
					}
					
					if(IsAnimationTriggerFinished(17))
					{
						GameLogic.PlayGameAudio(SFX_RIVERHORSE_OUTRO_KEY, false);
					}
					
					if(IsAnimationTriggerActive(19))
					{
						// The river colour blends from the default to the retreat colour by
						// progress, and ApplyRedRiver takes over once the trigger finishes.
						GameLogic.ApplyRiverColor(Color.Lerp(GameLogic.m_clrRiverDefaultColor, GameLogic.m_clrRiverRetreatColor, GetAnimationTriggerInterpolator(19)));
					}
					else if(IsAnimationTriggerFinished(19))
					{
						GameLogic.ApplyRedRiver();
					}
					
					if(IsAnimationTriggerFinished(20))
					{
						m_hMylingDescendArray[0] = true;
						m_hMylingDescendArray[3] = true;
					}
					
					if(IsAnimationTriggerFinished(21))
					{
						m_hMylingDescendArray[1] = true;
						m_hMylingDescendArray[2] = true;
					}
				} break;

				case 6:
				{
					// With no transition animation, part 6 drifts toward a wobbling point. The
					// ease rate ramps from 0 to dt*2 over the state's first second, so the part
					// doesn't jump when the state starts.
					if(m_nCurrentTransitionAnimState == -1)
					{
						Vector3 vTarget = m_hPartArray[6].hTransitionData.vPosition;
						vTarget.x += Mathf.Sin(GameLogic.GetTotalGameTime()) * 4.0f;
						vTarget.y += Mathf.Sin(GameLogic.GetTotalGameTime()*3.0f) * 4.0f;
						m_hPartArray[6].hTransform.localPosition = Vector3.Lerp(m_hPartArray[6].hTransform.localPosition, vTarget, Mathf.Clamp01(Mathf.Min(m_fStateTime, 1.0f) * fDeltaTime * 2.0f));
						
						if(GameLogic.GetCurrentState() >= SGGameLogic.GAMESTATE_Play && GameUtils.InputHandler.IsTouchInProgress())
						{
							// The touch area is 48 by 128 units, starting at x = -16 minus the
							// room scroll offset and y = -76.
							Rect rRect = default(Rect);
							rRect.x = -16.0f - GameLogic.GetActiveRoomScrollOffsetX();
							rRect.y = -48.0f - 28.0f;
							rRect.width = 48.0f;
							rRect.height = 128.0f;
							
							if(rRect.Contains(GameLogic.GetInputWorldPos()))
							{
								// A touch inside it starts stage 4, shows part 11 and plays its
								// sound; the stage-4 branch of the transition loop then positions
								// part 6.
								ChangeTransitionAnim(4);
								m_hPartArray[11].hRenderer.enabled = true;
								
								GameLogic.PlayGameAudio(SFX_RIVERHORSE_FLY_BIRD_FLY, false);
							}
						}
					}
					else if(IsAnimationTriggerActive(22))
					{
						// Progress times 72 wrapped at 18 gives frame indices 0-17 four times over
						// the trigger; progress 0.5 gives 36 % 18 = 0.
						int nFrame = (int)(GetAnimationTriggerInterpolator(22) * 72.0f) % 18;
						SetPartSprite(11, m_hBirdFlyAnimSequence[nFrame]);
					}
				} break;
			}

			if(m_hHorseSurfaceBlobInst.hRenderer.enabled)
			{
				// While visible, the surface blob's width pulses ±10% at 2 rad/s; its height is
				// unchanged.
				float fScaleMultiplier = 1.0f + Mathf.Sin(GameLogic.GetTotalGameTime()*2.0f) * 0.1f;			
				m_hHorseSurfaceBlobInst.hTransitionData.vScale.x = m_hHorseSurfaceBlobInst.vTransitionInitialScale.x * fScaleMultiplier;
				m_hHorseSurfaceBlobInst.hTransform.localScale = m_hHorseSurfaceBlobInst.hTransitionData.vScale;
			}
			
			if(m_hHorseKeyBlobInst.hRenderer.enabled)
			{
				// Blob alpha pulses between 0.1 and 0.5 and is scaled by part 6's alpha, so it
				// fades with that part.
				float fBlobAlpha = (0.3f) + Mathf.Sin(GameLogic.GetTotalGameTime()*6.0f) * 0.2f;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHorseKeyBlobInst, fBlobAlpha * m_fHorseKeyCurrentAlpha);
			}
			// Effects update only while part 6 is visible and more than a quarter opaque.
			if(m_hPartArray[6].hRenderer.enabled && m_fHorseKeyCurrentAlpha > 0.25f)
			{
				m_hHorseKeyEffects.Update(fDeltaTime, m_hPartArray[6]);
			}
			
			// All of this frame's parent position changes, from scrolling and from states 0 and 1,
			// reach the transform only here.
			m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;

			// Sound runs last, so it reads the parent x eased this frame.
			ProcessDynamicSounds(fDeltaTime);	
		}
	}
}
