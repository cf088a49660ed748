/*
 * Runs the per-frame behaviour of a catchable fire in room 24. While the play state is active and
 * no room transition runs, a touch inside its radial zone selects it and a finished touch releases
 * it, with touch, hold and release sounds. An unheld fire drifts with the scroll and creeps back
 * on screen, and a held one eases toward the finger. Its motion feeds a decaying displacement that
 * bends the mesh vertices, squashes the scale and tilts it. While rendered, it flickers, jitters,
 * loops a 16-frame UV animation, updates its catch zone and spawns sparks and smoke.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGCellarFire
	{
		/// <summary>
		/// One animation frame's UV array; m_hSpriteAnimUVData is indexed by frame number.
		/// </summary>
		private struct UVDATA
		{
			public Vector2[] hUVData;
		}

		public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			// Catching is allowed only in room 24, in the play state and outside room transitions.
			bool bCatchConditionsOK = (GameLogic.GetActiveRoomIndex() == 24) &&
				(GameLogic.GetCurrentState() == GAMESTATE_Play) && !GameLogic.IsRoomTransitionInProgress();

			// A touch entering the zone selects the fire; the touch sound is skipped for the first
			// selection while visible.
			if (bCatchConditionsOK && !m_bSelected &&
				GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone(8, m_nSpecialZoneIndex))
			{
				m_bSelected = true;

				if (m_hInst.hRenderer.enabled)
				{
					if (!m_bFirstTimeSelected)
					{
						GameLogic.PlayGameAudio(SFX_FIRE_TOUCH);
					}

					m_bFirstTimeSelected = false;
				}
			}
			else if ((m_bSelected && (!bCatchConditionsOK || !GameUtils.InputHandler.IsSpecialTouchInProgress(8))))
			{
				m_bSelected = false;

				if (m_hInst.hRenderer.enabled)
				{
					GameLogic.StopGameAudio(SFX_FIRE_HOLD);
					GameLogic.PlayGameAudio(SFX_FIRE_RELEASE);
				}
			}
			else if (m_bSelected && m_hInst.hRenderer.enabled)
			{
				if (!GameLogic.IsGameAudioPlaying(SFX_FIRE_HOLD))
				{ // Stupid but handles the case when player is nudged from within the triggerzone to outside the user blocking area and back
					GameLogic.PlayGameAudio(SFX_FIRE_HOLD, true);
				}
			}

			if (GameLogic.GetActiveRoomIndex() == 24)
			{
				if (!m_bSelected)
				{
					// A free fire beyond the screen half-width creeps back toward the centre at 32
					// units per second once scrolling has nearly stopped.
					if ((Mathf.Abs(fDeltaScrollOffset) < 1f) && !GameLogic.IsRoomTransitionInProgress() &&
						(Mathf.Abs(m_hInst.hTransitionData.vPosition.x) > DeviceSpecific.GAMESCENE_HALFWIDTH))
					{
						m_fTargetPositionX += (fDeltaTime * 32f) * Mathf.Sign(m_hInst.hTransitionData.vPosition.x) * -1;
					}

					m_fTargetPositionX += fDeltaScrollOffset;

					// Same scroll-following lerp as the key: factor dt*32 snaps to the target on
					// slow frames.
					m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hInst.hTransitionData.vPosition.x, m_fTargetPositionX, Mathf.Clamp01(fDeltaTime * 32f));
				}
				else
				{
					// The held fire eases toward the touch point (plus a device-specific Y offset)
					// at dt*4 and also adds the raw touch delta, so it both trails the finger and
					// moves with it.
					float fNewX = GameLogic.ConvertNormScreenPosXToWorldPosX(GameUtils.InputHandler.GetNormalizedSpecialTouchPositionX(8));
					float fNewY = GameLogic.ConvertNormScreenPosYToWorldPosY(GameUtils.InputHandler.GetNormalizedSpecialTouchPositionY(8));
					float fOldX = m_hInst.hTransitionData.vPosition.x;
					float fOldY = m_hInst.hTransitionData.vPosition.y;

					m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hInst.hTransitionData.vPosition.x, fNewX, Mathf.Clamp01(fDeltaTime * 4f));
					m_hInst.hTransitionData.vPosition.y = Mathf.Lerp(m_hInst.hTransitionData.vPosition.y, fNewY + DeviceSpecific.MYLINGFIRE_CAUGHT_OFFSET_Y, Mathf.Clamp01(fDeltaTime * 4f));
					m_hInst.hTransitionData.vPosition.x += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaX(8) * DeviceSpecific.GAMESCENE_WIDTH;
					m_hInst.hTransitionData.vPosition.y += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaY(8) * DeviceSpecific.GAMESCENE_HEIGHT;

					// Target is taken before clamping, so after release the free lerp starts from
					// the unclamped position.
					m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;

					m_hInst.hTransitionData.vPosition.x = Mathf.Clamp(m_hInst.hTransitionData.vPosition.x, (-DeviceSpecific.GAMESCENE_HALFWIDTH + 20f), (DeviceSpecific.GAMESCENE_HALFWIDTH - 20f));
					m_hInst.hTransitionData.vPosition.y = Mathf.Clamp(m_hInst.hTransitionData.vPosition.y, -192f, 160f);

					// Fire and head scaling and orientation
					m_vFireTargetDisplacement.x += fDeltaScrollOffset / 128f;
					// Horizontal motion drives sway and vertical motion drives squash, each 96
					// units of movement adding 1 before the clamps.
					m_vFireTargetDisplacement.x += (fOldX - m_hInst.hTransitionData.vPosition.x) / 96f;
					m_vFireTargetDisplacement.y += ((m_hInst.hTransitionData.vPosition.y - fOldY) / 96f);
				}

				m_vFireTargetDisplacement.x = Mathf.Clamp(m_vFireTargetDisplacement.x, -0.7f, 0.7f);
				m_vFireTargetDisplacement.y = Mathf.Clamp(m_vFireTargetDisplacement.y, -0.4f, 0.4f);

				m_vFireCurrentDisplacement.x = Mathf.Lerp(m_vFireCurrentDisplacement.x, m_vFireTargetDisplacement.x, Mathf.Clamp01(fDeltaTime * 24f));
				m_vFireTargetDisplacement.x = Mathf.Lerp(m_vFireTargetDisplacement.x, 0f, Mathf.Clamp01(fDeltaTime * 24f));

				m_vFireCurrentDisplacement.y = Mathf.Lerp(m_vFireCurrentDisplacement.y, m_vFireTargetDisplacement.y, Mathf.Clamp01(fDeltaTime * 24f));
				m_vFireTargetDisplacement.y = Mathf.Lerp(m_vFireTargetDisplacement.y, 0f, Mathf.Clamp01(fDeltaTime * 24f));

				// Each vertex shifts horizontally by its own scaler times the sway, so vertices
				// with larger scalers bend further.
				for (int iIdx = 0; iIdx < m_nFireVertexCount; iIdx++)
				{
					m_hFireCurrentVertexData[iIdx].x = m_hFireInitialVertexData[iIdx].x + (m_hFireVertexDisplacementScaler[iIdx] * m_vFireCurrentDisplacement.x);
				}

				m_hFireBaseMeshInst.vertices = m_hFireCurrentVertexData;
				// Uses the decaying target, not the current value: a Y displacement of 0.4 widens
				// by 57.6 and shortens by 57.6 units, with a ±3% random jitter each frame.
				m_hInst.hTransitionData.vScale.x = (m_hInst.vTransitionInitialScale.x + (m_vFireTargetDisplacement.y * 144f)) * UnityEngine.Random.Range(0.97f, 1.03f);
				m_hInst.hTransitionData.vScale.y = (m_hInst.vTransitionInitialScale.y - (m_vFireTargetDisplacement.y * 144f)) * UnityEngine.Random.Range(0.97f, 1.03f);
				m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
				// Sway of ±0.7 gives up to 21 degrees of tilt.
				m_hInst.hTransform.localRotation = Quaternion.Euler(0f, 0f, (m_vFireCurrentDisplacement.x * -30f));
			}

			if (m_hInst.hRenderer.enabled)
			{
				// Flicker  value
				m_fFlickerTimer -= fDeltaTime;

				// Flicker value is rerolled every 0.1 s in 0.7..1.0, and alpha is only written on
				// those ticks.
				if (m_fFlickerTimer < 0f)
				{
					m_fFlickerTimer = 0.1f;
					m_fFlickerValue = 0.7f + (UnityEngine.Random.value * 0.3f);

					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, (m_fCurrentAlpha * m_fFlickerValue));
				}

				m_fRandomPosOffsetTimer -= fDeltaTime;

				// A new random offset target of ±8 units every 0.25 s, eased toward at dt*2.
				if (m_fRandomPosOffsetTimer < 0f)
				{
					m_fRandomPosOffsetTimer = 0.25f;
					m_vTargetPosOffset.x = UnityEngine.Random.Range(-8f, 8f);
					m_vTargetPosOffset.y = UnityEngine.Random.Range(-8f, 8f);
				}

				m_vCurrentPosOffset = Vector2.Lerp(m_vCurrentPosOffset, m_vTargetPosOffset, Mathf.Clamp01(fDeltaTime * 2f));
				// Resetting to the base position before Translate stops the jitter from
				// accumulating.
				m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
				m_hInst.hTransform.Translate(m_vCurrentPosOffset.x, m_vCurrentPosOffset.y, 0f);

				GameUtils.InputHandler.UpdateSpecialZoneRadial(m_nSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX(m_hInst.hTransitionData.vPosition.x), GameLogic.ConvertWorldPosYToNormScreenPosY(m_hInst.hTransitionData.vPosition.y), CELLARFIRE_CATCH_RADIUS * DeviceSpecific.INPUTZONE_SCALER);

				// 16 frames at 0.05 s each loop every 0.8 s; UVs are swapped only when the frame
				// index changes.
				int nAnimFrame = (int)(GameLogic.GetTotalGameTime() / 0.05f) % 16;

				if (m_nCurrentAnimFrame != nAnimFrame)
				{
					m_nCurrentAnimFrame = nAnimFrame;
					m_hInst.hMesh.uv = m_hSpriteAnimUVData[m_nCurrentAnimFrame].hUVData;
				}

				// Spawn sparks and smoke
				if (m_fCurrentAlpha > 0.25f)
				{
					m_fTimeSinceSparkSpawn += fDeltaTime;

					if (m_fTimeSinceSparkSpawn > CELLARFIRE_TIME_BETWEEN_SPARKSPAWN)
					{
						m_fTimeSinceSparkSpawn = 0f;

						GameLogic.EffectHandler.SpawnEffect(25,
							m_hInst.hTransform.position.x + UnityEngine.Random.Range(-10f, 10f),
							m_hInst.hTransform.position.y + UnityEngine.Random.Range(0f, 16f),
							1f, m_fCurrentAlpha);
					}

					m_fTimeSinceSmokeSpawn += fDeltaTime;

					if (m_fTimeSinceSmokeSpawn > 1.0f)
					{
						// Restarting the timer between -0.25 and 0.25 makes the smoke interval
						// vary between 0.75 and 1.25 s.
						m_fTimeSinceSmokeSpawn = UnityEngine.Random.Range(-0.25f, 0.25f);

						GameLogic.EffectHandler.SpawnEffect(26,
							m_hInst.hTransform.position.x,
							m_hInst.hTransform.position.y,
							1f, m_fCurrentAlpha);
					}
				}
			}
		}
	}
}
