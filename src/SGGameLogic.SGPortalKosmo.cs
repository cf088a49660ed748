/*
 * Runs the kosmo portal puzzle, a dial the player turns by dragging around the centre to lock
 * eight symbols one after another. In every active state, Update animates the background mesh and
 * the transition animations. In state 0 it turns touch input into a target rotation, eases the
 * dial toward it and maps the rotation onto 45-degree code lock cells. The direction from the last
 * locked cell to the next stored cell decides which step runs: ProcessSymbolAttract pulls in and
 * locks the next symbol, and ProcessSymbolRepel pushes the last locked one back out. Both change
 * m_nCodeLockCorrectCount; reaching 8 moves to state 1, and timed states 1 and 2 lead on to state
 * 3.
 */
using UnityEngine;

public partial class SGGameLogic
{
	public partial class SGPortalKosmo : SGGameLogic.SGPortalPuzzle
	{
		/// <summary>
		/// Turns touch drags into changes of m_fTargetRotation and m_fCurrentRotationSpeed, and
		/// adds a fling impulse on release. Angles are measured around world point (0,0).
		/// </summary>
		private void CalculateRotationBasedOnInput(float fDeltaTime)
		{
			// On release, a touch shorter than 0.25 s whose start and last points lie more than
			// 100 units apart counts as a fling. For example, a 150-unit flick adds 150 in the
			// last drag direction; the impulse is capped at 360 and the total speed is clamped to
			// ±360.
			if (this.m_bTouchActive && !SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.IsTouchInProgress())
			{
				this.m_bTouchActive = false;
				float fDragDistance = Vector2.Distance(this.m_vInitialTouchWorldPos, this.m_vCurrentTouchWorldPos);
				if (this.m_fTimeSinceTouchActivate < 0.25f && fDragDistance > 100f)
				{
					float fFlingSpeed = Mathf.Min(fDragDistance, 360f);
					this.m_fCurrentRotationSpeed += fFlingSpeed * this.m_fLastRotationDirection;
					this.m_fCurrentRotationSpeed = Mathf.Clamp(this.m_fCurrentRotationSpeed, -360f, 360f);
				}
			}
			else if (!this.m_bTouchActive && SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.IsTouchInProgress())
			{
				// At touch start, the last-frame and current positions are set to the start point
				// so the first frame's step is zero. The start angle seeds the per-frame angle
				// comparison.
				this.m_bTouchActive = true;
				this.m_fLastRotationDirection = 0f;
				this.m_fTimeSinceTouchActivate = 0f;
				this.m_vInitialTouchWorldPos.x = SGGameLogic.SGPortalPuzzle.GameLogic.GetInputWorldPosX();
				this.m_vInitialTouchWorldPos.y = SGGameLogic.SGPortalPuzzle.GameLogic.GetInputWorldPosY();
				this.m_vLastFrameTouchWorldPos = (this.m_vCurrentTouchWorldPos = this.m_vInitialTouchWorldPos);
				this.m_fRotateStartOffset = SGGameLogic.SGPortalPuzzle.GameLogic.GetAngleFromPoints(0f, 0f, this.m_vInitialTouchWorldPos.x, this.m_vInitialTouchWorldPos.y);
			}
			if (this.m_bTouchActive)
			{
				this.m_fTimeSinceTouchActivate += fDeltaTime;
				this.m_vCurrentTouchWorldPos.x = SGGameLogic.SGPortalPuzzle.GameLogic.GetInputWorldPosX();
				this.m_vCurrentTouchWorldPos.y = SGGameLogic.SGPortalPuzzle.GameLogic.GetInputWorldPosY();
				float fTouchAngle = SGGameLogic.SGPortalPuzzle.GameLogic.GetAngleFromPoints(0f, 0f, this.m_vCurrentTouchWorldPos.x, this.m_vCurrentTouchWorldPos.y);
				// The delta is wrapped into -180..180, so crossing the ±180 seam does not read as
				// almost a full turn. Only its sign is used.
				float fDeltaAngle = fTouchAngle - this.m_fRotateStartOffset;
				if (fDeltaAngle > 180f)
				{
					fDeltaAngle -= 360f;
				}
				if (fDeltaAngle < -180f)
				{
					fDeltaAngle += 360f;
				}
				// Mathf.Sign returns 1 for zero, so a touch that has not moved counts as positive
				// direction.
				this.m_fLastRotationDirection = Mathf.Sign(fDeltaAngle);
				// Touches within 60 units of the centre add no rotation. The offset and last
				// position still update below, so leaving that zone causes no jump.
				if (!SGGameLogic.SGPortalPuzzle.GameLogic.IsPointsWithinRadius(0f, 0f, this.m_vCurrentTouchWorldPos.x, this.m_vCurrentTouchWorldPos.y, 60f))
				{
					// The step comes from the linear distance moved this frame, not from the
					// angle. For example, 50 units gives 50 * 0.24 = 12 degrees, clamped to ±32.
					// The step is subtracted from the target, and four times it is added to the
					// speed used for coasting after release.
					float fRotationStep = Vector2.Distance(this.m_vCurrentTouchWorldPos, this.m_vLastFrameTouchWorldPos);
					fRotationStep = Mathf.Clamp(fRotationStep * 0.24f * this.m_fLastRotationDirection, -32f, 32f);
					this.m_fTargetRotation -= fRotationStep;
					this.m_fCurrentRotationSpeed += fRotationStep * 4f;
					this.m_fCurrentRotationSpeed = Mathf.Clamp(this.m_fCurrentRotationSpeed, -360f, 360f);
				}
				this.m_fRotateStartOffset = fTouchAngle;
				this.m_vLastFrameTouchWorldPos = this.m_vCurrentTouchWorldPos;
			}
		}

		/// <summary>
		/// Handles turning toward the next unlocked symbol's cell. While the dial is in the second
		/// half of the approach cell, symbol part 2 + count slides toward its target position; when
		/// the dial crosses into the target cell, the symbol locks. Locking needs the dirty flag,
		/// so the symbol must have been pulled on an earlier frame; jumping over the approach cell
		/// in one frame does not lock.
		/// </summary>
		private void ProcessSymbolAttract(float fDeltaTime, int nCodeLockIndex, float fCodeLockTickInterpolator, bool bClockwise)
		{
			int nSymbolPartIndex = 2 + this.m_nCodeLockCorrectCount;
			int nTargetCodeLockIndex = this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount];
			// With clockwise turning the dial approaches from below, so the approach cell is the target
			// index - 1; with counter-clockwise turning it is the target index itself.
			bool bMovedBack = (!bClockwise) ? (nCodeLockIndex > nTargetCodeLockIndex) : (nCodeLockIndex < nTargetCodeLockIndex - 1);
			bool bTargetCrossed = (!bClockwise) ? (nCodeLockIndex < nTargetCodeLockIndex) : (nCodeLockIndex >= nTargetCodeLockIndex);
			bool bApproachingTarget = (!bClockwise) ? (nCodeLockIndex == nTargetCodeLockIndex) : (nCodeLockIndex == nTargetCodeLockIndex - 1);
			if (bApproachingTarget)
			{
				// The pull starts halfway through the cell: t is 0 at an interpolator of 0.5 and 1
				// at 1.0, so 0.75 gives t = 0.5.
				if ((bClockwise && fCodeLockTickInterpolator > 0.5f) || (!bClockwise && fCodeLockTickInterpolator < -0.5f))
				{
					float t = Mathf.Clamp01((Mathf.Abs(fCodeLockTickInterpolator) - 0.5f) / 0.5f);
					this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition = Vector3.Lerp(this.m_hPartArray[nSymbolPartIndex].vTransitionInitialPos, this.m_hSymbolTargetPositionArray[this.m_nCodeLockCorrectCount], t);
					this.m_hPartArray[nSymbolPartIndex].hTransform.localPosition = this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition;
					this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount] = true;
				}
				else if (this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount])
				{
					this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition = this.m_hPartArray[nSymbolPartIndex].vTransitionInitialPos;
					this.m_hPartArray[nSymbolPartIndex].hTransform.localPosition = this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition;
					this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount] = false;
				}
			}
			else if (this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount] && bMovedBack != false)
			{
				this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition = this.m_hPartArray[nSymbolPartIndex].vTransitionInitialPos;
				this.m_hPartArray[nSymbolPartIndex].hTransform.localPosition = this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition;
				this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount] = false;
			}
			else if (this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount])
			{
				// On lock, the symbol takes its final sprite and position, and its holder part 10
				// + count is fixed at the stored locked rotation. Raising the count removes this
				// symbol and holder from Update's follow loops. Resetting
				// m_fTimeSinceSymbolAttract restarts the 0.5 s colour ramp on part 1.
				if (bTargetCrossed)
				{
					this.SetPartSprite(nSymbolPartIndex, this.m_nCodeLockCorrectCount);
					this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition = this.m_hSymbolTargetPositionArray[this.m_nCodeLockCorrectCount];
					this.m_hPartArray[nSymbolPartIndex].hTransform.localPosition = this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition;
					this.m_hPartArray[10 + this.m_nCodeLockCorrectCount].hTransform.localRotation = Quaternion.Euler(0f, 0f, this.m_hSymbolParentLockedRotation[this.m_nCodeLockCorrectCount]);
					this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount] = false;
					this.m_nCodeLockCorrectCount++;
					this.m_fTimeSinceSymbolAttract = 0f;
					SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALKOSMO_ATTRACT, false);
					// Locking all eight symbols ends the interaction.
					if (this.m_nCodeLockCorrectCount == 8)
					{
						this.GotoState(1);
					}
				}
			}
		}

		/// <summary>
		/// Undoes the most recent lock, mirroring ProcessSymbolAttract. The target is eight cells,
		/// one full turn at 45 degrees per cell, past the locked cell in the turning direction. The
		/// symbol slides from its locked position back toward rest, and crossing that cell unlocks
		/// it. Needs a count of at least 1, which Update's branching ensures.
		/// </summary>
		private void ProcessSymbolRepel(float fDeltaTime, int nCodeLockIndex, float fCodeLockTickInterpolator, bool bClockwise)
		{
			int nSymbolPartIndex = 2 + this.m_nCodeLockCorrectCount - 1;
			int nTargetCodeLockIndex = (!bClockwise) ? (this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount - 1] - 8) : (this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount - 1] + 8);
			bool bMovedBack = (!bClockwise) ? (nCodeLockIndex > nTargetCodeLockIndex) : (nCodeLockIndex < nTargetCodeLockIndex - 1);
			bool bTargetCrossed = (!bClockwise) ? (nCodeLockIndex < nTargetCodeLockIndex) : (nCodeLockIndex >= nTargetCodeLockIndex);
			bool bApproachingTarget = (!bClockwise) ? (nCodeLockIndex == nTargetCodeLockIndex) : (nCodeLockIndex == nTargetCodeLockIndex - 1);
			if (bApproachingTarget)
			{
				if ((bClockwise && fCodeLockTickInterpolator > 0.5f) || (!bClockwise && fCodeLockTickInterpolator < -0.5f))
				{
					float t = Mathf.Clamp01((Mathf.Abs(fCodeLockTickInterpolator) - 0.5f) / 0.5f);
					// The lerp runs from the locked position back to rest, the reverse of the
					// attract pull.
					this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition = Vector3.Lerp(this.m_hSymbolTargetPositionArray[this.m_nCodeLockCorrectCount - 1], this.m_hPartArray[nSymbolPartIndex].vTransitionInitialPos, t);
					this.m_hPartArray[nSymbolPartIndex].hTransform.localPosition = this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition;
					this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount - 1] = true;
				}
				else if (this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount - 1])
				{
					this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition = this.m_hSymbolTargetPositionArray[this.m_nCodeLockCorrectCount - 1];
					this.m_hPartArray[nSymbolPartIndex].hTransform.localPosition = this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition;
					this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount - 1] = false;
				}
			}
			else if (this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount - 1] && bMovedBack != false)
			{
				this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition = this.m_hSymbolTargetPositionArray[this.m_nCodeLockCorrectCount - 1];
				this.m_hPartArray[nSymbolPartIndex].hTransform.localPosition = this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition;
				this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount - 1] = false;
			}
			else if (this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount - 1])
			{
				// On unlock, the symbol returns to rest and the count drops. Its sprite and holder
				// rotation are not reset here; Update's follow loops drive them again now that the
				// index is at or above the count.
				if (bTargetCrossed)
				{
					this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition = this.m_hPartArray[nSymbolPartIndex].vTransitionInitialPos;
					this.m_hPartArray[nSymbolPartIndex].hTransform.localPosition = this.m_hPartArray[nSymbolPartIndex].hTransitionData.vPosition;
					this.m_hSymbolCodeLockDirtyFlag[this.m_nCodeLockCorrectCount - 1] = false;
					this.m_nCodeLockCorrectCount--;
					SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALKOSMO_REPEL, false);
				}
			}
		}

		/// <summary>
		/// Drives the puzzle each frame and does nothing while m_nState is -1. The shared animation
		/// runs in every active state, before the state switch.
		/// </summary>
		public override void Update(float fDeltaTime)
		{
			if (this.m_nState == -1)
			{
				return;
			}
			this.m_fStateTime += fDeltaTime;
			// Part 1 cycles six sprite frames, one every 0.125 s of total game time; for example,
			// 1.0 s gives 8 % 6 = frame 2.
			this.SetPartSprite(1, (int)(SGGameLogic.SGPortalPuzzle.GameLogic.GetTotalGameTime() / 0.125f) % 6);
			this.m_fTimeSinceSymbolAttract += fDeltaTime;
			// For 0.5 s after a lock, part 1's vertex colour ramps from 0 to 1.
			if (this.m_fTimeSinceSymbolAttract < 0.5f)
			{
				SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hPartArray[1], this.m_fTimeSinceSymbolAttract / 0.5f);
			}
			// Each background vertex runs its own timer. Past 0.6 s the timer wraps to 0 and the
			// vertex returns to its rest position. While the timer is above 0, the vertex is
			// scaled about the mesh origin by 0.95 plus 0.1 times a smoothed value. A negative
			// timer leaves the vertex unchanged until it climbs past 0.
			for (int i = 0; i < this.m_nBGMorphVertexCount; i++)
			{
				this.m_hBGMorphData[i].fMorphTimer += fDeltaTime;
				if (this.m_hBGMorphData[i].fMorphTimer > 0.6f)
				{
					this.m_hBGMorphData[i].fMorphTimer = 0f;
					this.m_hBGMorphVertexData[i] = this.m_hBGMorphData[i].vInitialPos;
				}
				else if (this.m_hBGMorphData[i].fMorphTimer > 0f)
				{
					float fPulseScale = 0.95f + SGGameLogic.SGPortalPuzzle.GameUtils.GetSmoothInterpolator(this.m_hBGMorphData[i].fMorphTimer + 0.5f) * 0.1f;
					this.m_hBGMorphVertexData[i] = this.m_hBGMorphData[i].vInitialPos * fPulseScale;
				}
			}
			// Assigning the array each frame pushes the morphed positions into part 0's mesh.
			this.m_hPartArray[0].hMesh.vertices = this.m_hBGMorphVertexData;
			if (this.m_nCurrentTransitionAnimState != -1)
			{
				this.m_fCurrentTransitionAnimTime += fDeltaTime;
				// The transition table holds two entries per part, indexed state + part * 2, for
				// parts 0 to 43; null entries leave the part alone. Each part keeps its own z, so
				// the animation does not change depth.
				for (int j = 0; j < 44; j++)
				{
					int nTransAnimIndex = this.m_nCurrentTransitionAnimState + j * 2;
					if (this.m_hTransitionAnimation2DArray[nTransAnimIndex] != null)
					{
						if (this.m_nCurrentTransitionAnimState != 0)
						{
							this.m_hTransitionAnimation2DArray[nTransAnimIndex].ApplyValues(this.m_fCurrentTransitionAnimTime, this.m_hCurrentTransitionData);
						}
						else
						{
							this.m_hTransitionAnimation2DArray[nTransAnimIndex].ApplyValues(this.m_fCurrentTransitionAnimTime, this.m_hCurrentTransitionData, true);
						}
						this.m_hCurrentTransitionData.vPosition.z = this.m_hPartArray[j].hTransitionData.vPosition.z;
						this.m_hPartArray[j].hTransform.localScale = this.m_hCurrentTransitionData.vScale;
						this.m_hPartArray[j].hTransform.localPosition = this.m_hCurrentTransitionData.vPosition;
						this.m_hPartArray[j].hTransform.localRotation = this.m_hCurrentTransitionData.qRotation;
					}
				}
			}
			switch (this.m_nState)
			{
			case 0:
			{
				this.CalculateRotationBasedOnInput(fDeltaTime);
				if (!this.m_bTouchActive)
				{
					// Without a touch, the target coasts at the current speed, which decays toward
					// zero each frame at a lerp factor of 4 * deltaTime.
					this.m_fTargetRotation -= fDeltaTime * this.m_fCurrentRotationSpeed;
				}
				this.m_fCurrentRotationSpeed = Mathf.Lerp(this.m_fCurrentRotationSpeed, 0f, Mathf.Clamp01(fDeltaTime * 4f));
				// The shown rotation eases toward the target at 24 * deltaTime. fRotationDelta is
				// the old value minus the new one, so it is positive when the rotation decreases.
				float fNewRotation = Mathf.Lerp(this.m_fCurrentRotation, this.m_fTargetRotation, Mathf.Clamp01(fDeltaTime * 24f));
				float fRotationDelta = this.m_fCurrentRotation - fNewRotation;
				// A tick sound plays for each 45 degrees of turn, cycling through four sounds. At
				// most one tick plays per frame, and the remainder is kept.
				this.m_fCodeLockTickRotation += fRotationDelta;
				if (this.m_fCodeLockTickRotation < -45f)
				{
					this.m_fCodeLockTickRotation += 45f;
					SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALKOSMO_TICK_01 + this.m_nCurrentTickSoundIndex, false);
					this.m_nCurrentTickSoundIndex = (this.m_nCurrentTickSoundIndex = this.m_nCurrentTickSoundIndex + 1) % 4;
				}
				else if (this.m_fCodeLockTickRotation > 45f)
				{
					this.m_fCodeLockTickRotation -= 45f;
					SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALKOSMO_TICK_01 + this.m_nCurrentTickSoundIndex, false);
					this.m_nCurrentTickSoundIndex = (this.m_nCurrentTickSoundIndex = this.m_nCurrentTickSoundIndex + 1) % 4;
				}
				// The relative rotation wraps into -720..720 (two turns), so code lock cells run
				// from -16 to 15.
				this.m_fCodeLockRelativeRotation += fRotationDelta;
				if (this.m_fCodeLockRelativeRotation < -720f)
				{
					this.m_fCodeLockRelativeRotation += 720f;
				}
				else if (this.m_fCodeLockRelativeRotation > 720f)
				{
					this.m_fCodeLockRelativeRotation -= 720f;
				}
				// Rounds down to a 45-degree cell. The cast truncates toward zero, so negative
				// values are lowered by one; for example, -10 gives 0, then -1.
				int nCodeLockIndex = (int)(this.m_fCodeLockRelativeRotation / 45f);
				if (this.m_fCodeLockRelativeRotation < 0f)
				{
					nCodeLockIndex--;
				}
				// Fraction of the current tick, roughly -1 to 1, whose sign shows the turning
				// direction. The attract and repel steps act on its second half.
				float fCodeLockTickInterpolator = this.m_fCodeLockTickRotation / 45f;
				// The first symbol is always approached clockwise. After that, the order of the
				// last locked cell and the next target cell sets the direction: turning toward the
				// target attracts the next symbol, and turning the other way repels the last
				// locked one. Sitting on the last locked cell, or equal target cells, does
				// neither.
				if (this.m_nCodeLockCorrectCount == 0)
				{
					this.ProcessSymbolAttract(fDeltaTime, nCodeLockIndex, fCodeLockTickInterpolator, true);
				}
				else if (this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount] > this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount - 1])
				{
					if (nCodeLockIndex > this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount - 1])
					{
						this.ProcessSymbolAttract(fDeltaTime, nCodeLockIndex, fCodeLockTickInterpolator, true);
					}
					else if (nCodeLockIndex < this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount - 1])
					{
						this.ProcessSymbolRepel(fDeltaTime, nCodeLockIndex, fCodeLockTickInterpolator, false);
					}
				}
				else if (this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount] < this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount - 1])
				{
					if (nCodeLockIndex < this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount - 1])
					{
						this.ProcessSymbolAttract(fDeltaTime, nCodeLockIndex, fCodeLockTickInterpolator, false);
					}
					else if (nCodeLockIndex > this.m_hSymbolAttractCodeLockIndex[this.m_nCodeLockCorrectCount - 1])
					{
						this.ProcessSymbolRepel(fDeltaTime, nCodeLockIndex, fCodeLockTickInterpolator, true);
					}
				}
				this.m_fCurrentRotation = fNewRotation;
				Quaternion qDialRotation = Quaternion.Euler(0f, 0f, this.m_fCurrentRotation);
				// Only holders not yet locked (10 + k for k from the count up to 7) follow the
				// dial; locked holders keep their fixed rotation.
				for (int k = 7; k >= this.m_nCodeLockCorrectCount; k--)
				{
					this.m_hPartArray[10 + k].hTransform.localRotation = Quaternion.Slerp(this.m_hPartArray[10 + k].hTransform.localRotation, qDialRotation, Mathf.Clamp01(fDeltaTime * 24f));
				}
				// Negative rotations are shifted up by whole turns to become non-negative; for
				// example, -400 becomes -400 + 360 + 360 = 320. Positive values are not wrapped,
				// and the % 8 below keeps the frame in range.
				float fWrappedRotation = this.m_fCurrentRotation;
				if (fWrappedRotation < 0f)
				{
					fWrappedRotation += 360f + (float)((int)(fWrappedRotation / -360f)) * 360f;
				}
				// 5.625 degrees is 360 / 64. Each time the dial passes a 5.625-degree step, the
				// unlocked symbols change sprite and a sound plays, with each symbol offset by its
				// own index.
				int nSymbolAnimFrameOffset = (int)(fWrappedRotation / 5.625f);
				if (this.m_nCurrentSymbolAnimFrameOffset != nSymbolAnimFrameOffset)
				{
					for (int l = 7; l >= this.m_nCodeLockCorrectCount; l--)
					{
						this.SetPartSprite(2 + l, (l + nSymbolAnimFrameOffset) % 8);
					}
					this.m_nCurrentSymbolAnimFrameOffset = nSymbolAnimFrameOffset;
					SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALKOSMO_SYMBOL, false);
				}
				break;
			}
			case 1:
				// State 1 holds for 2 s after the last lock.
				if (this.m_fStateTime > 2f)
				{
					this.GotoState(2);
				}
				break;
			// State 2 reacts to animation triggers by number. Trigger 0 hides part 0. Trigger 1
			// hides parts 18 to 27 and symbols 2 to 9. Trigger 2 fades part 1's vertex colour from
			// 1 to 0 and holds it at 0 when done. Trigger 3 hides part 1 and shows parts 28 to 43.
			// The state moves to 3 after 2.8 s, whatever the triggers report.
			case 2:
				if (this.IsAnimationTriggerFinished(0))
				{
					this.m_hPartArray[0].hRenderer.enabled = false;
				}
				if (this.IsAnimationTriggerFinished(1))
				{
					for (int m = 18; m < 28; m++)
					{
						this.m_hPartArray[m].hRenderer.enabled = false;
					}
					for (int n = 2; n < 10; n++)
					{
						this.m_hPartArray[n].hRenderer.enabled = false;
					}
				}
				if (this.IsAnimationTriggerActive(2))
				{
					float fMaterialOpacity = 1f - this.GetAnimationTriggerInterpolator(2);
					SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hPartArray[1], fMaterialOpacity);
				}
				else if (this.IsAnimationTriggerFinished(2))
				{
					SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hPartArray[1], 0f);
				}
				if (this.IsAnimationTriggerFinished(3))
				{
					this.m_hPartArray[1].hRenderer.enabled = false;
					for (int nPartIndex = 28; nPartIndex < 44; nPartIndex++)
					{
						this.m_hPartArray[nPartIndex].hRenderer.enabled = true;
					}
				}
				if (this.m_fStateTime > 2.8f)
				{
					this.GotoState(3);
				}
				break;
			}
		}

		/// <summary>
		/// Per-vertex state for the background pulse: the timer Update advances and wraps after 0.6
		/// s, and the rest position the vertex is scaled from.
		/// </summary>
		private struct MORPHVERTEX
		{
			public float fMorphTimer;

			public Vector3 vInitialPos;
		}
	}
}
