/*
 * Runs a finale scene where the player breaks twelve clusters of parts by touching them.
 * GotoState(0) fades the scene in, shows all 113 parts and arms a touch-release gate. Update then
 * fades in over about 2.9 seconds, raycasts each new touch to find an untouched cluster, starts
 * its break animation, and plays a crush sound with blur and screen shake. Each cluster's state
 * goes from 0 (untouched) to 1 (animating) to 2 (finished). Portal music volume rises as clusters
 * leave state 0, and once all twelve reach state 2 the scene enters state 1, which hides the parts
 * and makes Update return at once.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGGrimFinale
	{
		public void GotoState(int nState)
		{
			switch (nState)
			{
			case 0:
			{
				ApplyFade(0f);
				GameLogic.HideBlinds();
				// The finger must lift before a touch can crush, so a touch already held when this
				// state starts does nothing.
				m_bTouchReleaseRequired = true;
				for (int j = 0; j < 113; j++)
				{
					m_hPartArray[j].hRenderer.enabled = true;
					// Layer 0 is Unity's Default layer, so the cluster raycasts can hit the parts
					// again.
					m_hPartArray[j].hGameObject.layer = 0;
				}
				GameLogic.ApplyGameViewBlur(0f);
				break;
			}
			case 1:
			{
				for (int i = 0; i < 113; i++)
				{
					m_hPartArray[i].hRenderer.enabled = false;
					// Layer 2 is Unity's built-in Ignore Raycast layer, so the hidden parts can no
					// longer be hit by the cluster raycasts.
					m_hPartArray[i].hGameObject.layer = 2;
				}
				break;
			}
			}
			// Resetting the timer restarts the fade and the three-second input lockout that Update
			// applies in state 0.
			m_nState = nState;
			m_fStateTime = 0f;
		}

		public int GetCurrentState()
		{
			return m_nState;
		}

		private void ApplyFade(float fValue)
		{
			GameLogic.SetSceneMaterialColorScaler(SCENEMATERIAL_FINALE, fValue);
			GameLogic.SetSceneMaterialColorScaler(27, fValue);
		}

		public bool IsClusterBehindMenu()
		{
			// Only cluster index 1 is checked; this is true while that cluster is still in state
			// 0.
			return m_hClusterAnimStateArray[1] == 0;
		}

		public bool IsAnyClusterDestroyed()
		{
			for (int i = 0; i < 12; i++)
			{
				if (m_hClusterAnimStateArray[i] != 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsWorldPosInteractable(float fX, float fY)
		{
			// A new raycast runs only when the timer that Update advances is above 0.5 s;
			// otherwise the last stored answer is returned.
			if (m_fTimeSinceWorldPosInteractableRequest > 0.5f)
			{
				m_bWorldPosInteractable = false;
				// Only the origin is set here; the ray's direction is whatever m_hClusterRay
				// already holds.
				m_hClusterRay.origin = new Vector3(fX, fY, -100f);
				if (Physics.Raycast(m_hClusterRay, out m_hClusterHit))
				{
					int nClusterIndex = IdentifyClusterIndex(m_hClusterHit.collider.gameObject);
					m_bWorldPosInteractable = nClusterIndex != -1 && m_hClusterAnimStateArray[nClusterIndex] == 0;
				}
			}
			return m_bWorldPosInteractable;
		}

		private int IdentifyClusterIndex(GameObject hInst)
		{
			// Each cluster owns the contiguous range [first, first + count) of m_hPartArray. The
			// break leaves only the inner loop, so the scan goes on and the last matching cluster
			// wins; -1 means no cluster owns the object.
			int result = -1;
			for (int i = 0; i < 12; i++)
			{
				for (int j = m_hClusterFirstIndexArray[i]; j < m_hClusterFirstIndexArray[i] + m_hClusterPartCountArray[i]; j++)
				{
					if (m_hPartArray[j].hGameObject == hInst)
					{
						result = i;
						break;
					}
				}
			}
			return result;
		}

		private bool TriggerClusterAnim(int nIndex, Vector3 vImpactWorldPos)
		{
			// Out-of-range indices and clusters not in state 0 are refused, so a cluster starts
			// its animation at most once while its state stays nonzero.
			if (nIndex < 0 || nIndex >= 12)
			{
				return false;
			}
			if (m_hClusterAnimStateArray[nIndex] != 0)
			{
				return false;
			}
			m_hClusterAnimStateArray[nIndex] = 1;
			for (int i = m_hClusterFirstIndexArray[nIndex]; i < m_hClusterFirstIndexArray[nIndex] + m_hClusterPartCountArray[nIndex]; i++)
			{
				Vector2 vPartPos = new Vector2(m_hPartArray[i].hTransitionData.vPosition.x, m_hPartArray[i].hTransitionData.vPosition.y);
				Vector2 vImpactPos = new Vector2(vImpactWorldPos.x, vImpactWorldPos.y);
				// The start time is a negative delay that grows with distance from the impact. For
				// example, a part 256 units away gets 256/512 × -0.2 = -0.1, which Update's
				// 0.8-per-second rate turns into a 0.125 s wait. Parts 512 or more units away wait
				// the full 0.25 s.
				m_hClusterAnimTimeArray[i] = Mathf.Clamp01((vPartPos - vImpactPos).magnitude / 512f) * -0.2f;
				// Update copies this z into every animated pose, so the part stays at z = -1 for
				// the whole break.
				m_hPartArray[i].hTransitionData.vPosition.z = -1f;
				m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
			}
			return true;
		}

		public void Update(float fDeltaTime)
		{
			// State 1 freezes everything, including both timers.
			if (m_nState == 1)
			{
				return;
			}
			m_fStateTime += fDeltaTime;
			m_fTimeSinceWorldPosInteractableRequest += fDeltaTime;
			switch (m_nState)
			{
			case 0:
			{
				float fCrushIntensity;
				int nCluster;
				int nPart;
				m_fTimeSinceClusterCrush += fDeltaTime;
				if (m_fStateTime < 3f)
				{
					// The fade reaches 1 at 2.9 s, and touches are ignored until 3 s.
					float fFade = Mathf.Clamp01(m_fStateTime / 2.9f);
					ApplyFade(fFade);
				}
				else if (GameUtils.InputHandler.IsTouchInProgress())
				{
					if (!m_bTouchReleaseRequired)
					{
						float x = GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x / DeviceSpecific.SCREENWIDTH);
						float y = GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y / DeviceSpecific.SCREENHEIGHT);
						m_hClusterRay.origin = new Vector3(x, y, -100f);
						// Touches over the main menu never crush a cluster.
						if (!GameLogic.IsCurrentCursorPosWithinMainMenu() && Physics.Raycast(m_hClusterRay, out m_hClusterHit))
						{
							int nTouchedCluster = IdentifyClusterIndex(m_hClusterHit.collider.gameObject);
							// The impact point is the centre of the collider's bounds, not the
							// exact hit point.
							if (nTouchedCluster != -1 && m_hClusterAnimStateArray[nTouchedCluster] == 0 && TriggerClusterAnim(nTouchedCluster, m_hClusterHit.collider.bounds.center))
							{
								GameLogic.PlayGameAudio(SFX_GRIMFINALE_CLUSTERCRUSH_01 + m_nClusterCrushSoundIndex, false);
								m_fTimeSinceClusterCrush = 0f;
								// The crush sound cycles through six consecutive sound ids
								// starting at SFX_GRIMFINALE_CLUSTERCRUSH_01.
								m_nClusterCrushSoundIndex = (m_nClusterCrushSoundIndex + 1) % 6;
							}
						}
					}
					// Any ongoing touch sets the gate, so only the first frame of a touch can
					// crush.
					m_bTouchReleaseRequired = true;
				}
				else
				{
					m_bTouchReleaseRequired = false;
				}
				// The intensity falls from 1 at the crush to 0 at 0.7 s (0.5 at 0.35 s). Between
				// 0.7 s and 0.8 s the blur and offset are driven to zero before updates stop.
				if (m_fTimeSinceClusterCrush < 0.8f)
				{
					fCrushIntensity = 1f - Mathf.Clamp01(m_fTimeSinceClusterCrush / 0.7f);
					GameLogic.ApplyGameViewBlur(fCrushIntensity);
					m_fTimeSinceShakeUpdate += fDeltaTime;
					// A new random target in ±4 is picked once the accumulator passes 0.1 s.
					if (m_fTimeSinceShakeUpdate > 0.1f)
					{
						m_vClusterImpactTargetShake.x = UnityEngine.Random.Range(-4f, 4f);
						m_vClusterImpactTargetShake.y = UnityEngine.Random.Range(-4f, 4f);
					}
					// The smoothing factor is 16 × dt, about 0.27 per frame at 60 fps.
					m_vClusterImpactCurrentShake = Vector2.Lerp(m_vClusterImpactCurrentShake, m_vClusterImpactTargetShake, Mathf.Clamp01(fDeltaTime * 16f));
					GameLogic.SetGameViewOffset(m_vClusterImpactCurrentShake.x * fCrushIntensity, m_vClusterImpactCurrentShake.y * fCrushIntensity);
				}
				for (nCluster = 0; nCluster < 12; nCluster++)
				{
					if (m_hClusterAnimStateArray[nCluster] != 1)
					{
						continue;
					}
					bool bAllPartsDone = true;
					for (nPart = m_hClusterFirstIndexArray[nCluster]; nPart < m_hClusterFirstIndexArray[nCluster] + m_hClusterPartCountArray[nCluster]; nPart++)
					{
						// At 0.8 per second an animation runs 1.25 s from time 0, so with the
						// largest delay a cluster takes up to 1.5 s.
						m_hClusterAnimTimeArray[nPart] += fDeltaTime * 0.8f;
						if (m_hClusterAnimTimeArray[nPart] < 1f)
						{
							bAllPartsDone = false;
						}
						// Parts still in their delay keep their pose. Parts without an animation
						// are never posed but still count toward completion.
						if (!(m_hClusterAnimTimeArray[nPart] < 0f) && m_hTransitionAnimation2DArray[nPart] != null)
						{
							m_hTransitionAnimation2DArray[nPart].ApplyValues(m_hClusterAnimTimeArray[nPart], m_hCurrentTransitionData);
							m_hCurrentTransitionData.vPosition.z = m_hPartArray[nPart].hTransitionData.vPosition.z;
							m_hPartArray[nPart].hTransform.localScale = m_hCurrentTransitionData.vScale;
							m_hPartArray[nPart].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
							m_hPartArray[nPart].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
						}
					}
					if (bAllPartsDone)
					{
						m_hClusterAnimStateArray[nCluster] = 2;
					}
				}
				int nIntactCount = 0;
				int nDestroyedCount = 0;
				for (int j = 0; j < 12; j++)
				{
					switch (m_hClusterAnimStateArray[j])
					{
					case 0:
						nIntactCount++;
						break;
					case 2:
						nDestroyedCount++;
						break;
					}
				}
				// The target volume is 1 - intact/12 (0.0833… ≈ 1/12). With 6 untouched clusters
				// it is 0.5, approached at a rate of 8 × dt.
				m_fCurrentPortalMusicVolume = Mathf.Lerp(m_fCurrentPortalMusicVolume, 1f - (float)nIntactCount * 0.0833333358f, Mathf.Clamp01(fDeltaTime * 8f));
				GameLogic.EpisodeHandler.SetPortalMusicVolume(m_fCurrentPortalMusicVolume);
				// Clusters still animating count as neither untouched nor destroyed, so the switch
				// waits until every cluster reaches state 2.
				if (nDestroyedCount == 12)
				{
					GotoState(1);
				}
				break;
			}
			}
		}
	}
}
