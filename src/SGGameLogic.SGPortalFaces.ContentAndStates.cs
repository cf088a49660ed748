/*
 * Builds, resets and steps a puzzle made of scene objects found under portal_faces, driven by a
 * small state machine. LoadContent runs once, guarded by m_bContentInitiated: it fills a 40-slot
 * part array and an 80-slot animation table with two slots per part, then registers four animation
 * triggers. UnloadContent releases all of it so LoadContent can rebuild it. Reset zeroes timers
 * and motion and, if content is loaded, puts every part back at its initial transform and hides
 * it. OnPuzzleStart enters state 0; state 1 counts as the outro and state 2 as completed, which
 * hides everything and stops both looping sounds.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGPortalFaces : SGPortalPuzzle
	{
		/// <summary>
		/// Reset clears only the x and y of this vector and of m_vCurrentRotation; z is never
		/// touched here.
		/// </summary>
		private Vector3 m_vCurrentVelocity = Vector3.zero;

		private Vector3 m_vCurrentRotation = Vector3.zero;

		/// <summary>
		/// Fills the shared static references from the "core" and "device" objects only when they
		/// are null, so later instances reuse the first lookup.
		/// </summary>
		public SGPortalFaces()
		{
			if (SGPortalPuzzle.GameLogic == null)
			{
				SGPortalPuzzle.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if (SGPortalPuzzle.GameUtils == null)
			{
				SGPortalPuzzle.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if (SGPortalPuzzle.DeviceSpecific == null)
			{
				SGPortalPuzzle.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
		}

		/// <summary>
		/// State -1 means not started, so IsOutroInProgress and IsCompleted both return false until
		/// OnPuzzleStart calls GotoState(0).
		/// </summary>
		public override void Reset()
		{
			m_nState = -1;
			m_fStateTime = 0f;
			m_nCurrentTransitionAnimState = -1;
			m_fCurrentTransitionAnimTime = 0f;
			m_fTimeSinceInput = 0f;
			m_fVisibleFaceInterpolator = 0f;
			m_vCurrentVelocity.x = (m_vCurrentVelocity.y = 0f);
			m_vCurrentRotation.x = (m_vCurrentRotation.y = 0f);
			// ResetContent uses arrays that only LoadContent creates, so it is skipped until
			// content exists.
			if (m_bContentInitiated)
			{
				ResetContent();
			}
			// Both sounds are stopped even if state 0 never started them.
			SGGameLogic.SGPortalPuzzle.GameLogic.StopGameAudio(SFX_PORTALFACES_01, true);
			SGGameLogic.SGPortalPuzzle.GameLogic.StopGameAudio(SFX_PORTALFACES_02, true);
		}

		private void ResetContent()
		{
			m_hCurrentTransitionData.Reset();
			for (int i = 0; i < 20; i++)
			{
				m_hCurrentFaceAlphaArray[i] = 0f;
				m_hFaceAlphaDirtyFlagArray[i] = false;
			}
			for (int j = 0; j < 40; j++)
			{
				// Some parts have no renderer, so only those that do are hidden.
				if (m_hPartArray[j].hRenderer != null)
				{
					m_hPartArray[j].hRenderer.enabled = false;
				}
				// Copying back the stored initial scale and position undoes any transition
				// movement; rotation is reset to identity as well.
				m_hPartArray[j].hTransitionData.vScale = m_hPartArray[j].vTransitionInitialScale;
				m_hPartArray[j].hTransitionData.vPosition = m_hPartArray[j].vTransitionInitialPos;
				m_hPartArray[j].hTransform.localScale = m_hPartArray[j].hTransitionData.vScale;
				m_hPartArray[j].hTransform.localPosition = m_hPartArray[j].hTransitionData.vPosition;
				m_hPartArray[j].hTransform.localRotation = Quaternion.identity;
			}
		}

		public override void LoadContent()
		{
			if (!m_bContentInitiated)
			{
				// Setting the flag first makes repeat calls do nothing until UnloadContent clears
				// it.
				m_bContentInitiated = true;
				m_hCurrentFaceAlphaArray = new float[20];
				m_hFaceAlphaDirtyFlagArray = new bool[20];
				SGGameUtils.SGGameObject hPortalWorld = SGPortalPuzzle.GameLogic.GetPortalWorldInstance();
				m_hParent = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("portal_faces", SGPortalPuzzle.GameLogic.GetSceneMaterial(24), 24, true);
				m_hParent.hTransform.parent = hPortalWorld.hTransform;
				// Turns the whole group 180 degrees about Y under the portal world.
				m_hParent.hTransform.localRotation = Quaternion.Euler(0f, 180f, 0f);
				// Slot layout: 0 to 8 are named parts, 9 to 28 are the twenty faces, 29 to 39 are
				// the eleven particles.
				m_hPartArray = new SGGameUtils.SGGameObject[40];
				m_hPartArray[0] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/cube_parent/cube");
				m_hPartArray[1] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/cube_parent");
				m_hPartArray[2] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/invertedspace_parent/invertedspace");
				m_hPartArray[3] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/invertedspace_parent");
				m_hPartArray[4] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/wireframe_parent/wireframe");
				m_hPartArray[5] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/wireframe_parent");
				m_hPartArray[6] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/blackgeometry01");
				m_hPartArray[7] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/blackgeometry02");
				m_hPartArray[8] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/blackgeometry03");
				// Each depth is written to both the initial and the current transition position,
				// so ResetContent later restores the same z, for example -128 for part 3 and -256
				// for parts 6 to 8.
				m_hPartArray[0].vTransitionInitialPos.z = (m_hPartArray[0].hTransitionData.vPosition.z = 0f);
				m_hPartArray[1].vTransitionInitialPos.z = (m_hPartArray[1].hTransitionData.vPosition.z = 0f);
				m_hPartArray[2].vTransitionInitialPos.z = (m_hPartArray[2].hTransitionData.vPosition.z = 0f);
				m_hPartArray[3].vTransitionInitialPos.z = (m_hPartArray[3].hTransitionData.vPosition.z = -128f);
				m_hPartArray[4].vTransitionInitialPos.z = (m_hPartArray[4].hTransitionData.vPosition.z = 0f);
				m_hPartArray[5].vTransitionInitialPos.z = (m_hPartArray[5].hTransitionData.vPosition.z = -64f);
				m_hPartArray[6].vTransitionInitialPos.z = (m_hPartArray[6].hTransitionData.vPosition.z = -256f);
				m_hPartArray[7].vTransitionInitialPos.z = (m_hPartArray[7].hTransitionData.vPosition.z = -256f);
				m_hPartArray[8].vTransitionInitialPos.z = (m_hPartArray[8].hTransitionData.vPosition.z = -256f);
				for (int i = 0; i < 20; i++)
				{
					// Formatting with "d2" gives two-digit names, so i = 0 finds face01 and i = 19
					// finds face20.
					m_hPartArray[9 + i] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/cube_parent/cube/face" + (i + 1).ToString("d2"));
				}
				// Particle data j belongs to part 29 + j, the same pairing RespawnParticle uses.
				m_hParticleDataArray = new PARTICLEDATA[11];
				for (int j = 0; j < 11; j++)
				{
					m_hPartArray[29 + j] = SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_faces/spaceparticle" + (j + 1).ToString("d2"));
					m_hPartArray[29 + j].vTransitionInitialPos.z = (m_hPartArray[29 + j].hTransitionData.vPosition.z = -256f);
					m_hParticleDataArray[j].fTimeUntilRespawn = 0f;
					m_hParticleDataArray[j].vVelocity2D = Vector2.zero;
				}
				// Applies the transition positions, including the z depths set above, and hides
				// every part that has a renderer.
				for (int k = 0; k < 40; k++)
				{
					if (m_hPartArray[k].hRenderer != null)
					{
						m_hPartArray[k].hRenderer.enabled = false;
					}
					m_hPartArray[k].hTransform.localPosition = m_hPartArray[k].hTransitionData.vPosition;
				}
				m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
				// 80 slots are 40 parts times two animations; slot 0 of a part holds its idle
				// animation and slot 1 its explode animation, and parts without one stay null.
				m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[80];
				for (int l = 0; l < 80; l++)
				{
					m_hTransitionAnimation2DArray[l] = null;
				}
				// Part 6 idle lands at 0 + 6 * 2 = 12 and its explode animation below at 13.
				m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 0)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[6].hGameObject.name, "idle");
				m_hTransitionAnimation2DArray[GetTransAnimIndex(7, 0)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[7].hGameObject.name, "idle");
				m_hTransitionAnimation2DArray[GetTransAnimIndex(8, 0)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[8].hGameObject.name, "idle");
				m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 1)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[6].hGameObject.name, "explode");
				m_hTransitionAnimation2DArray[GetTransAnimIndex(7, 1)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[7].hGameObject.name, "explode");
				m_hTransitionAnimation2DArray[GetTransAnimIndex(8, 1)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[8].hGameObject.name, "explode");
				m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[2].hGameObject.name, "explode");
				m_hTransitionAnimation2DArray[GetTransAnimIndex(4, 1)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[4].hGameObject.name, "explode");
				// The twenty faces get explode animations only, at slots 19, 21 and on up to 57.
				for (int m = 9; m < 29; m++)
				{
					m_hTransitionAnimation2DArray[GetTransAnimIndex(m, 1)] = SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_faces", m_hPartArray[m].hGameObject.name, "explode");
				}
				// Trigger IDs 0 to 3 belong to the explode animations of parts 4, 2, 6 and 9; the
				// three query methods repeat this mapping, so all four places must change
				// together.
				m_hAnimationTriggerIndexTable = new int[4];
				m_hAnimationTriggerIndexTable[0] = m_hTransitionAnimation2DArray[GetTransAnimIndex(4, 1)].RegisterAnimationTrigger(29, 39);
				m_hAnimationTriggerIndexTable[1] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger(41, 40);
				m_hAnimationTriggerIndexTable[2] = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 1)].RegisterAnimationTrigger(49, 50);
				m_hAnimationTriggerIndexTable[3] = m_hTransitionAnimation2DArray[GetTransAnimIndex(9, 1)].RegisterAnimationTrigger(39, 60);
				// Leaves freshly loaded parts hidden at their initial transforms.
				ResetContent();
			}
		}

		public override void UnloadContent()
		{
			if (m_bContentInitiated)
			{
				// Clearing the flag first makes a second call do nothing.
				m_bContentInitiated = false;
				m_hCurrentFaceAlphaArray = null;
				m_hFaceAlphaDirtyFlagArray = null;
				m_hParent.Release();
				// The parent and every one of the 40 parts are released before the references are
				// dropped.
				for (int i = 0; i < 40; i++)
				{
					m_hPartArray[i].Release();
				}
				m_hParent = null;
				m_hPartArray = null;
				m_hParticleDataArray = null;
				m_hCurrentTransitionData = null;
				m_hTransitionAnimation2DArray = null;
				m_hAnimationTriggerIndexTable = null;
			}
		}

		/// <summary>
		/// Two animation slots per part: part 9 with animation 1 gives 1 + 9 * 2 = 19.
		/// </summary>
		private int GetTransAnimIndex(int nPartIndex, int nTransAnim)
		{
			return nTransAnim + nPartIndex * 2;
		}

		public override void OnPuzzleStart()
		{
			GotoState(0);
		}

		public override bool IsOutroInProgress()
		{
			return m_nState == 1;
		}

		public override bool IsCompleted()
		{
			return m_nState == 2;
		}

		/// <summary>
		/// Values other than 0 or 1 are ignored. It restarts the animation clock and clears trigger
		/// flags on every loaded animation of that kind, so the triggers can fire again; the i * 2
		/// offset is the same layout GetTransAnimIndex uses.
		/// </summary>
		private void ChangeTransitionAnim(int nTransAnim)
		{
			if (nTransAnim >= 0 && nTransAnim < 2)
			{
				m_fCurrentTransitionAnimTime = 0f;
				m_nCurrentTransitionAnimState = nTransAnim;
				for (int i = 0; i < 40; i++)
				{
					int nTransAnimOffset = i * 2;
					if (m_hTransitionAnimation2DArray[nTransAnim + nTransAnimOffset] != null)
					{
						m_hTransitionAnimation2DArray[nTransAnim + nTransAnimOffset].ClearAnimationTriggerFlags();
					}
				}
			}
		}

		/// <summary>
		/// Any ID outside 0 to 3 returns false.
		/// </summary>
		private bool IsAnimationTriggerActive(int nID)
		{
			bool result = false;
			switch (nID)
			{
			case 0:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(4, 1)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
				break;
			case 1:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
				break;
			case 2:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 1)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
				break;
			case 3:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(9, 1)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
				break;
			}
			return result;
		}

		/// <summary>
		/// Same ID-to-animation mapping as IsAnimationTriggerActive; unknown IDs return false.
		/// </summary>
		private bool IsAnimationTriggerFinished(int nID)
		{
			bool result = false;
			switch (nID)
			{
			case 0:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(4, 1)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
			case 1:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
			case 2:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 1)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
			case 3:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(9, 1)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
				break;
			}
			return result;
		}

		/// <summary>
		/// Unknown IDs return 0.
		/// </summary>
		private float GetAnimationTriggerInterpolator(int nID)
		{
			float result = 0f;
			switch (nID)
			{
			case 0:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(4, 1)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
				break;
			case 1:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
				break;
			case 2:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(6, 1)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
				break;
			case 3:
				result = m_hTransitionAnimation2DArray[GetTransAnimIndex(9, 1)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
				break;
			}
			return result;
		}

		/// <summary>
		/// Runs the side effects for the new state, then records it and restarts the state clock;
		/// any other value is recorded with no side effects.
		/// </summary>
		protected override void GotoState(int nState)
		{
			switch (nState)
			{
			case 0:
				// Shows parts 2, 4, 6, 7 and 8, the ones with animations loaded, and starts their
				// idle animations.
				m_hPartArray[6].hRenderer.enabled = true;
				m_hPartArray[7].hRenderer.enabled = true;
				m_hPartArray[8].hRenderer.enabled = true;
				m_hPartArray[2].hRenderer.enabled = true;
				m_hPartArray[4].hRenderer.enabled = true;
				ChangeTransitionAnim(0);
				// Both loops start and are then set to zero volume, so they stay silent until
				// their volume is changed.
				SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALFACES_01, true);
				SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALFACES_02, true);
				SGGameLogic.SGPortalPuzzle.GameLogic.SetGameAudioVolume(SFX_PORTALFACES_01, 0f);
				SGGameLogic.SGPortalPuzzle.GameLogic.SetGameAudioVolume(SFX_PORTALFACES_02, 0f);
				break;
			case 1:
				// Sets all twenty faces to full vertex alpha as the outro begins.
				for (int j = 0; j < 20; j++)
				{
					SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[9 + j], 1f);
				}
				break;
			case 2:
				// Completion hides every part that has a renderer and stops both loops.
				for (int k = 0; k < 40; k++)
				{
					if (m_hPartArray[k].hRenderer != null)
					{
						m_hPartArray[k].hRenderer.enabled = false;
					}
				}
				SGGameLogic.SGPortalPuzzle.GameLogic.StopGameAudio(SFX_PORTALFACES_01, true);
				SGGameLogic.SGPortalPuzzle.GameLogic.StopGameAudio(SFX_PORTALFACES_02, true);
				break;
			}
			m_nState = nState;
			m_fStateTime = 0f;
		}

		/// <summary>
		/// Indexes outside 0 to 10 are ignored. A new wait of 0.1 to 0.25 seconds is drawn, and a
		/// random point within radius 80 serves as both the velocity and the start offset: a
		/// unit-circle sample of (0.5, -0.25) becomes (40, -20), placing the particle at x 40, y
		/// -20 while its z stays at the depth set during loading.
		/// </summary>
		private void RespawnParticle(int nIndex)
		{
			if (nIndex >= 0 && nIndex < 11)
			{
				m_hParticleDataArray[nIndex].fTimeUntilRespawn = UnityEngine.Random.Range(0.1f, 0.25f);
				m_hParticleDataArray[nIndex].vVelocity2D = UnityEngine.Random.insideUnitCircle * 80f;
				m_hPartArray[29 + nIndex].hTransitionData.vPosition.x = m_hParticleDataArray[nIndex].vVelocity2D.x;
				m_hPartArray[29 + nIndex].hTransitionData.vPosition.y = m_hParticleDataArray[nIndex].vVelocity2D.y;
				m_hPartArray[29 + nIndex].hTransform.localPosition = m_hPartArray[29 + nIndex].hTransitionData.vPosition;
				m_hPartArray[29 + nIndex].hRenderer.enabled = true;
				// The respawned particle is shown at full vertex alpha.
				SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[29 + nIndex], 1f);
			}
		}
	}
}
