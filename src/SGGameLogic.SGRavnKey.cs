/*
 * Runs one draggable key sprite in the puzzle scene, with a pulsing child effect quad behind it.
 * The constructor caches shared scene components and an input zone handle, and LoadContent then
 * builds the two game objects; Hide, Activate, Animate and Update all dereference them, so
 * LoadContent must run first. Activate places the key in a room. Each frame, Update makes it
 * either drift with the scenery or follow the held touch, tilts it by its motion, and fades it
 * through a small visibility state machine. In the fully visible state it also handles grab and
 * release, and the hold sound fades out over one second after a release.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public class SGRavnKey
	{
		/// <summary>
		/// Base world size of the key quad; Animate multiplies incoming scale by these and
		/// ApplyScaleFactor scales from the initial scale built from them.
		/// </summary>
		private const float RAVNKEY_SCALE_X = 64f;
		private const float RAVNKEY_SCALE_Y = 128f;
		private const float RAVNKEY_DEFAULT_Y = -100;
		private const float RAVNKEY_DEFAULT_Z = -45;
		/// <summary>
		/// Seconds over which the looping hold sound fades from full volume to silence after the
		/// key is released.
		/// </summary>
		private const float RAVNKEY_DESELECT_FADE_TIME = 1f;

		/// <summary>
		/// Visibility states are compared with &lt; and &gt;, so their numeric order (hidden,
		/// fading out, fading in, visible) must be kept.
		/// </summary>
		private const int VS_Hidden = 0;
		private const int VS_Hide = 1;
		private const int VS_Show = 2;
		private const int VS_Visible = 3;

		/// <summary>
		/// True between LoadContent and UnloadContent; Reset checks it so ResetContent never
		/// touches null handles.
		/// </summary>
		private bool m_bContentInitiated;
		private bool m_bActive;
		private bool m_bSelected;
		/// <summary>
		/// Set only while selected and consumed only in the visible state, so a deselect waits
		/// until the key is fully shown.
		/// </summary>
		private bool m_bDeselectRequested;
		private float m_fCurrentScaleFactor = 1f;
		private int m_nVisibilityState;
		/// <summary>
		/// Scroll offset of the key's room when last seen; OnChangeActiveRoom shifts the key by the
		/// difference to a new offset.
		/// </summary>
		private float m_fScrollOffset;
		private float m_fCurrentAlpha;
		/// <summary>
		/// X the free-floating key eases toward; scroll deltas and foreground nudges are added here
		/// rather than to the position.
		/// </summary>
		private float m_fTargetPositionX;
		/// <summary>
		/// Tilt is driven by a target that decays to zero and a current value that chases it;
		/// rotation is current * -20 degrees, so the ±0.7 clamp caps the tilt at 14 degrees.
		/// </summary>
		private float m_fKeyTargetDisplacementX;
		private float m_fKeyCurrentDisplacementX;
		private bool m_bHiddenByForeground;
		/// <summary>
		/// Direction (+1 or -1) chosen once when the key first becomes covered by the foreground,
		/// so the nudge keeps one direction until it is uncovered.
		/// </summary>
		private float m_fHiddenByForegroundLastSign;
		private float m_fDeselectFadeTimer;
		private bool m_bDeselectFadeInProgress;

		// Unity
		private SGGameUtils.SGGameObject m_hInst;
		/// <summary>
		/// Child of the key transform, so it follows the key's position, scale and tilt.
		/// </summary>
		private SGGameUtils.SGGameObject m_hBlobInst;

		// SGGameLogic
		private SGKeyEffects m_hKeyEffects;
		/// <summary>
		/// -1 means the key belongs to no room.
		/// </summary>
		private int m_nCurrentRoomIndex = -1;

		/// <summary>
		/// Static caches shared by every instance and filled on the first construction.
		/// </summary>
		private static SGGameLogic GameLogic = null;
		private static SGGameUtils GameUtils = null;
		private static SGDeviceSpecific DeviceSpecific = null;
		private int m_nSpecialZoneIndex = -1;

		/// <summary>
		/// Looks up components on the "core" and "device" scene objects, so both must exist before
		/// the first key is created.
		/// </summary>
		public SGRavnKey()
		{
			if (GameLogic == null)
			{
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent(typeof(SGGameLogic));
			}

			if (GameUtils == null)
			{
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent(typeof(SGGameUtils));
			}

			if (DeviceSpecific == null)
			{
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent(typeof(SGDeviceSpecific));
			}

			m_hKeyEffects = new SGKeyEffects();
			// Handle of the input zone that the visible state resizes each frame and that grab
			// tests use.
			m_nSpecialZoneIndex = GameUtils.InputHandler.GetSpecialZoneHandle(8);
		}

		/// <summary>
		/// Returns all runtime state to its defaults and stops the hold sound; the visuals are
		/// reset only when content is loaded.
		/// </summary>
		public void Reset()
		{
			m_bActive = false;
			m_bSelected = false;
			m_bDeselectRequested = false;
			m_fScrollOffset = 0f;
			m_fCurrentAlpha = 0f;
			m_fCurrentScaleFactor = 1f;
			m_fTargetPositionX = 0f;
			m_fKeyTargetDisplacementX = 0f;
			m_fKeyCurrentDisplacementX = 0f;
			m_bHiddenByForeground = false;
			m_fHiddenByForegroundLastSign = 0f;
			m_fDeselectFadeTimer = 0f;
			m_bDeselectFadeInProgress = false;

			m_hKeyEffects.Reset();

			m_nCurrentRoomIndex = -1;

			m_nVisibilityState = VS_Hidden;

			if (m_bContentInitiated)
			{
				ResetContent();
			}

			GameLogic.StopGameAudio(SFX_KEY_HOLD);
		}

		/// <summary>
		/// Hides both renderers, zeroes their vertex alpha and restores the key's initial rotation,
		/// scale and first sprite frame.
		/// </summary>
		private void ResetContent()
		{
			m_hInst.hRenderer.enabled = false;
			m_hBlobInst.hRenderer.enabled = false;

			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, 0f);
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlobInst, 0f);

			m_hInst.hTransform.localRotation = Quaternion.identity;
			// Chained assignment keeps the stored transition scale and the actual transform scale
			// in sync.
			m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale = m_hInst.vTransitionInitialScale;

			SetSprite(0);
		}

		/// <summary>
		/// Does nothing on repeat calls; builds the key quad and its effect child, then leaves both
		/// hidden through ResetContent.
		/// </summary>
		public void LoadContent()
		{
			if (m_bContentInitiated) { return; }

			m_bContentInitiated = true;

			GameObject hParent = GameObject.Find("gameworld/puzzle");

			// Setup game object
			m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource("pfPlane");
			m_hInst.hTransform.parent = hParent.transform;
			m_hInst.hGameObject.name = "ravnkey";
			m_hInst.hRenderer.material = GameLogic.GetSceneMaterial(3);
			// Z is written to both the initial and current transition data so later Activate and
			// Animate calls keep the same depth.
			m_hInst.vTransitionInitialPos.z = m_hInst.hTransitionData.vPosition.z = RAVNKEY_DEFAULT_Z;
			m_hInst.vTransitionInitialScale = m_hInst.hTransitionData.vScale = new Vector3(RAVNKEY_SCALE_X, RAVNKEY_SCALE_Y, 1f);
			m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
			m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

			m_hBlobInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MISC);
			m_hBlobInst.hTransform.parent = m_hInst.hTransform;
			m_hBlobInst.hGameObject.name = "effect";
			m_hBlobInst.vTransitionInitialPos.z = m_hBlobInst.hTransitionData.vPosition.z = -1f;
			// Scale is local to the key, so the effect is 1.5 by 1.25 times the key's size.
			m_hBlobInst.vTransitionInitialScale = m_hBlobInst.hTransitionData.vScale = new Vector3(1.5f, 1.25f, 1f);
			m_hBlobInst.hTransform.localScale = m_hBlobInst.hTransitionData.vScale;
			m_hBlobInst.hTransform.localPosition = m_hBlobInst.hTransitionData.vPosition;
			GameUtils.GameObjectHandler.SetPolygonUV(m_hBlobInst.hMesh, 0.09375f, 0.15625f, 0.609375f, 0.609375f);
			
			ResetContent();
		}

		/// <summary>
		/// The flag is cleared before Reset, so Reset skips ResetContent and does not touch the
		/// released, now null, objects.
		/// </summary>
		public void UnloadContent()
		{
			if (!m_bContentInitiated) { return; }

			m_bContentInitiated = false;
			m_hInst.Release();
			m_hInst = null;
			m_hBlobInst.Release();
			m_hBlobInst = null;
			
			Reset();
		}

		/// <summary>
		/// Immediate hide with no fade; also the end point of the fade-out state.
		/// </summary>
		public void Hide()
		{
			m_nVisibilityState = VS_Hidden;
			m_fCurrentAlpha = 0f;
			m_hInst.hRenderer.enabled = false;
			m_hBlobInst.hRenderer.enabled = false;
		}

		/// <summary>
		/// Inactive keys ignore room changes.
		/// </summary>
		public void OnChangeActiveRoom(int nRoomIndex)
		{
			if (!m_bActive) { return; }
			
			float fScrollOffset = GameLogic.GetRoomScrollOffsetX(nRoomIndex);

			// Same room with a new scroll offset: shift the key by the offset change, e.g. old 100
			// and new 160 move it 60 units right, and retarget to the new position.
			if (m_nCurrentRoomIndex == nRoomIndex)
			{
				m_hInst.hTransitionData.vPosition.x += (fScrollOffset - m_fScrollOffset);
				m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

				m_fScrollOffset = fScrollOffset;
				m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
			}
			else 
			{
				// A held key moves with the player into the new room; an unheld key is hidden at
				// once.
				if (m_bSelected)
				{
					m_nCurrentRoomIndex = nRoomIndex;
					m_fScrollOffset = fScrollOffset;
				}
				else
				{
					Hide();
				}
			}
		}

		public bool IsActive()
		{
			return m_bActive;
		}

		public bool IsSelected()
		{
			return m_bSelected;
		}

		public int GetCurrentRoomIndex()
		{
			return m_nCurrentRoomIndex;
		}

		/// <summary>
		/// Reads the transition data, which excludes the sine wobble applied through Translate in
		/// Update.
		/// </summary>
		public float GetRelativeWorldPosX()
		{
			return m_hInst.hTransitionData.vPosition.x;
		}

		public float GetRelativeWorldPosY()
		{
			return m_hInst.hTransitionData.vPosition.y;
		}

		public void SetSprite(int nAnimFrame)
		{
			// Clamp just for safety
			nAnimFrame = Mathf.Clamp(nAnimFrame, 0, 2);
			// Each frame steps the U origin back by 0.0625; frame 2 gives 0.9375 - 0.125 = 0.8125.
			GameUtils.GameObjectHandler.SetPolygonUV(m_hInst.hMesh, 0.0625f, 0.125f, 0.9375f - (nAnimFrame * 0.0625f), 0.21875f);
		}

		/// <summary>
		/// Only sets position and ownership; Update then raises the visibility state to fade-in
		/// because the state starts hidden.
		/// </summary>
		public void Activate(int nRoomIndex, float fScrollOffset, float fX, float fY)
		{
			m_bActive = true;
			m_fTargetPositionX = fX;
			m_fScrollOffset = fScrollOffset;
			m_nCurrentRoomIndex = nRoomIndex;

			m_hInst.vTransitionInitialPos.x = m_hInst.hTransitionData.vPosition.x = fX;
			m_hInst.vTransitionInitialPos.y = m_hInst.hTransitionData.vPosition.y = fY;

			m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
		}

		public void RequestDeselect()
		{
			if(m_bSelected)
			{
				m_bDeselectRequested = true;
			}
		}

		/// <summary>
		/// Incoming Y is treated as relative to the activation Y, Z is forced to the default, and
		/// scale is given in key-size units.
		/// </summary>
		public void Animate(SGGameUtils.SGTransitionData td)
		{
			td.vPosition.y += m_hInst.vTransitionInitialPos.y;
			td.vPosition.z = RAVNKEY_DEFAULT_Z;
			td.vScale.x *= RAVNKEY_SCALE_X;
			td.vScale.y *= RAVNKEY_SCALE_Y;

			m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale = td.vScale;
			m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition = td.vPosition;

			// Retargets so the free-floating lerp in Update does not pull the key back from the
			// animated position.
			m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;
		}

		public void ApplyFade(float fValue)
		{
			// The raw value is stored so fades can continue past 0..1; only the mesh receives the
			// clamped alpha.
			m_fCurrentAlpha = fValue;

			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, Mathf.Clamp01(m_fCurrentAlpha));
		}

		/// <summary>
		/// Scales relative to the initial scale rather than the current one, so repeated calls do
		/// not compound.
		/// </summary>
		public void ApplyScaleFactor(float fScaleFactor)
		{
			m_hInst.hTransitionData.vScale.x = m_hInst.vTransitionInitialScale.x * fScaleFactor;
			m_hInst.hTransitionData.vScale.y = m_hInst.vTransitionInitialScale.y * fScaleFactor;
			m_hInst.hTransform.localScale = m_hInst.hTransitionData.vScale;
		}

		public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
		{
			if (!m_bActive) { return; }

			// Only the key in the player's current room is driven; keys elsewhere, or any key
			// during the future box outro, fade out.
			if ((m_nCurrentRoomIndex == GameLogic.GetActiveRoomIndex()) &&
				!GameLogic.EpisodeHandler.IsFutureBoxOutro())
			{ // Key shown in the same room as the player
				// Room 18 in a cutscene: glide toward 2 units left of the scroll offset and Y -47,
				// level off the tilt, then fade at 0.4 per second once the cutscene scroll ends.
				if ((m_nCurrentRoomIndex == 18) &&
					(GameLogic.GetCurrentState() == GAMESTATE_Cutscene))
				{
					m_hInst.hTransitionData.vPosition.x += fDeltaScrollOffset;
					m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hInst.hTransitionData.vPosition.x, fScrollOffset - 2f, Mathf.Clamp01(fDeltaTime * 2f));
					m_hInst.hTransitionData.vPosition.y = Mathf.Lerp(m_hInst.hTransitionData.vPosition.y, -47f, Mathf.Clamp01(fDeltaTime * 2f));

					m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;

					m_fKeyCurrentDisplacementX = Mathf.Lerp(m_fKeyCurrentDisplacementX, 0f, Mathf.Clamp01(fDeltaTime * 2f));

					if (GameLogic.IsCutsceneScrollComplete())
					{
						m_fCurrentAlpha -= fDeltaTime * 0.4f;
						
						if (m_fCurrentAlpha < 0f)
						{
							// Clearing m_bActive makes later Updates return immediately, leaving
							// the key where it stopped.
							m_bActive = false;
							m_fCurrentAlpha = 1f;
						}
					}

					m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
					m_hInst.hTransform.localRotation = Quaternion.Euler(0f, 0f, (m_fKeyCurrentDisplacementX * -20f));
				}
				else
				{
					m_fScrollOffset = fScrollOffset;

					if (!m_bSelected)
					{
						// Nudge only when scrolling has nearly stopped (under 1 unit this frame),
						// no room transition runs, and the foreground layer covers the key.
						if (Mathf.Abs(fDeltaScrollOffset) < 1f
							&& !GameLogic.IsRoomTransitionInProgress()
							&& GameLogic.IsHiddenByActiveRoomForegroundLayer
							(
								m_hInst.hTransitionData.vPosition.x,
								m_hInst.hTransitionData.vPosition.y,
								32f,
								RAVNKEY_SCALE_X
							))
						{
							if (!m_bHiddenByForeground)
							{
								m_bHiddenByForeground = true;
								// Positive target X moves left and otherwise right, at 32 units
								// per second toward the centre.
								m_fHiddenByForegroundLastSign = (m_fTargetPositionX > 0f) ? -1f : 1f;
							}

							m_fTargetPositionX += (fDeltaTime * 32f) * m_fHiddenByForegroundLastSign;
						}
						else
						{
							m_bHiddenByForeground = false;
						}

						// Adding the scroll delta keeps a free key fixed relative to the scenery.
						m_fTargetPositionX += fDeltaScrollOffset;
						// Factor dt*32 reaches 1 at dt of 1/32 s or more, so slow frames snap
						// straight to the target.
						m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hInst.hTransitionData.vPosition.x, m_fTargetPositionX, Mathf.Clamp01(fDeltaTime * 32f));
						m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;
					}
					else
					{
						m_bHiddenByForeground = false;
						float fOldX = m_hInst.hTransitionData.vPosition.x;
						// Normalised touch deltas times scene size give world units, so the key
						// moves by exactly the finger's motion.
						m_hInst.hTransitionData.vPosition.x += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaX(8) * DeviceSpecific.GAMESCENE_WIDTH;
						m_hInst.hTransitionData.vPosition.y += GameUtils.InputHandler.GetNormalizedSpecialTouchPositionDeltaY(8) * DeviceSpecific.GAMESCENE_HEIGHT;

						// Target is captured before clamping, so on release the lerp starts from
						// the unclamped drag position.
						m_fTargetPositionX = m_hInst.hTransitionData.vPosition.x;

						// Keeps the held key 20 units inside the screen edges and within ±176
						// vertically.
						m_hInst.hTransitionData.vPosition.x = Mathf.Clamp(m_hInst.hTransitionData.vPosition.x, (-DeviceSpecific.GAMESCENE_HALFWIDTH + 20f), (DeviceSpecific.GAMESCENE_HALFWIDTH - 20f));
						m_hInst.hTransitionData.vPosition.y = Mathf.Clamp(m_hInst.hTransitionData.vPosition.y, -176f, 176f);

						m_hInst.hTransform.localPosition = m_hInst.hTransitionData.vPosition;

						// Rotation
						m_fKeyTargetDisplacementX += fDeltaScrollOffset / 128f;
						// Moving right by 96 units adds -1 to the tilt target, which the clamp
						// below limits to -0.7.
						m_fKeyTargetDisplacementX += (fOldX - m_hInst.hTransitionData.vPosition.x) / 96f;
					}

					m_fKeyTargetDisplacementX = Mathf.Clamp(m_fKeyTargetDisplacementX, -0.7f, 0.7f);

					m_fKeyCurrentDisplacementX = Mathf.Lerp(m_fKeyCurrentDisplacementX, m_fKeyTargetDisplacementX, Mathf.Clamp01(fDeltaTime * 24f));
					// Target decays toward zero after current has chased it, so the key swings
					// back upright once motion stops.
					m_fKeyTargetDisplacementX = Mathf.Lerp(m_fKeyTargetDisplacementX, 0f, Mathf.Clamp01(fDeltaTime * 24f));

					m_hInst.hTransform.localRotation = Quaternion.Euler(0f, 0f, (m_fKeyCurrentDisplacementX * -20f));

					// A free key fades out during room transitions; a held key, or any key outside
					// a transition, fades in.
					if (!m_bSelected && GameLogic.IsRoomTransitionInProgress())
					{
						if (m_nVisibilityState > VS_Hide)
						{
							m_nVisibilityState = VS_Hide;
						}
					}
					else if (m_nVisibilityState < VS_Show)
					{
						m_nVisibilityState = VS_Show;
					}

					// Wobble of up to ±10 units is applied by Translate after localPosition is
					// set, so it never accumulates in the transition data.
					float fPosOffsetX = Mathf.Sin(GameLogic.GetTotalGameTime()) * 10f;
					float fPosOffsetY = Mathf.Sin(GameLogic.GetTotalGameTime() * 3f) * 10f;

					m_hInst.hTransform.Translate(fPosOffsetX, fPosOffsetY, 0f);
				}
			}
			else if (m_nVisibilityState > VS_Hide)
			{
				m_nVisibilityState = VS_Hide;
			}

			// Animate visibility state
			switch (m_nVisibilityState)
			{
				case VS_Hide:
				{
					// Fade at 4 per second, so full to zero takes 0.25 s before Hide disables the
					// renderers.
					m_fCurrentAlpha -= fDeltaTime * 4f;
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, Mathf.Clamp01(m_fCurrentAlpha));

					if(m_fCurrentAlpha < 0f)
					{
						Hide();
					}
					break;
				}
				
				case VS_Show:
				{
					m_hInst.hRenderer.enabled = true;
					m_hBlobInst.hRenderer.enabled = true;
					m_fCurrentAlpha += fDeltaTime * 4f;
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hInst, Mathf.Clamp01(m_fCurrentAlpha));

					if (m_fCurrentAlpha > 1f)
					{
						m_fCurrentAlpha = 1f;
						m_nVisibilityState = VS_Visible;
					}
					break;
				}
				
				// The touch zone follows the key only while fully visible, so the key cannot be
				// grabbed while fading.
				case VS_Visible:
				{
					if (!GameLogic.EpisodeHandler.IsRuneStoneTransitionInProgress())
					{
						GameUtils.InputHandler.UpdateSpecialZoneRect(m_nSpecialZoneIndex,
							GameLogic.ConvertWorldPosXToNormScreenPosX(m_hInst.hTransitionData.vPosition.x),
							GameLogic.ConvertWorldPosYToNormScreenPosY(m_hInst.hTransitionData.vPosition.y),
							24f * DeviceSpecific.INPUTZONE_SCALER,
							RAVNKEY_SCALE_X * DeviceSpecific.INPUTZONE_SCALER);
					}

					// A requested deselect releases the key even if the finger is still down.
					if(m_bDeselectRequested)
					{
						m_bSelected = false;
						m_bDeselectRequested = false;
						m_fDeselectFadeTimer = 0f;
						m_bDeselectFadeInProgress = true;
						GameLogic.PlayGameAudio(SFX_KEY_RELEASE);
					}
					else
					{
						if(!m_bSelected)
						{
							// Grabbing needs the play state and the special touch inside the key's
							// zone; a running release fade is cancelled and the hold sound
							// restarted at full volume.
							if(GameLogic.GetCurrentState() == GAMESTATE_Play &&
								GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone(8, m_nSpecialZoneIndex))
							{
								m_bSelected = true;

								if (m_bDeselectFadeInProgress)
								{
									m_fDeselectFadeTimer = 0f;
									m_bDeselectFadeInProgress = false;
									GameLogic.StopGameAudio(SFX_KEY_HOLD);
								}

								if (!GameLogic.IsGameAudioPlaying(SFX_KEY_HOLD))
								{
									GameLogic.PlayGameAudio(SFX_KEY_HOLD, true);
								}

								GameLogic.PlayGameAudio(SFX_KEY_TOUCH);
								GameLogic.EffectHandler.SpawnEffect(0, m_hInst.hTransform.position.x, m_hInst.hTransform.position.y);
							}
						}
						else if(!GameUtils.InputHandler.IsSpecialTouchInProgress(8) && !GameLogic.IsRoomTransitionInProgress())
						{
							m_bSelected = false;
							m_fDeselectFadeTimer = 0f;
							m_bDeselectFadeInProgress = true;
							GameLogic.PlayGameAudio(SFX_KEY_RELEASE);
						}
					}

					m_hKeyEffects.Update(fDeltaTime, m_hInst);
					break;
				}
			}

			// Hold volume falls linearly, e.g. 0.5 s after release it is 0.5; after one second the
			// sound stops.
			if (m_bDeselectFadeInProgress)
			{
				m_fDeselectFadeTimer += fDeltaTime;
				GameLogic.SetGameAudioVolume(SFX_KEY_HOLD, 1f - Mathf.Clamp01(m_fDeselectFadeTimer / RAVNKEY_DESELECT_FADE_TIME));

				if(m_fDeselectFadeTimer > RAVNKEY_DESELECT_FADE_TIME)
				{
					m_fDeselectFadeTimer = 0f;
					m_bDeselectFadeInProgress = false;
					GameLogic.StopGameAudio(SFX_KEY_HOLD);
				}
			}

			// The effect pulses between alpha 0.1 and 0.5, scaled by the key's own fade.
			if (m_hBlobInst.hRenderer.enabled)
			{
				float fAlpha = 0.3f + UnityEngine.Mathf.Sin(GameLogic.GetTotalGameTime() * 6f) * 0.2f;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlobInst, fAlpha * m_fCurrentAlpha);
			}
		}
	}
}
