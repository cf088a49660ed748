/**
 * SGGameLogic.cs 
 * Class handling ALL GAMELOGIC inside gamescene
 *  
*/
using UnityEngine;

/** Stargazers game point of entry */
public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGPortalSpaceLine
	{
		/// <summary>
		/// Hides the line and zeroes its motion values; Respawn must be called before Update moves
		/// it again, because Update returns early while m_bActive is false.
		/// </summary>
		public void Reset()
		{
			m_bActive = false;
			m_fCurrentSpeed = 0.0f;
			m_fCurrentRadius = 0.0f;
			m_fCurrentRotation = 0.0f;
			
            GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
		}
		
		/// <summary>
		/// Per-index setup: speed is 2 + m_nIndex degrees per second of rotation, negated for even
		/// indices, so neighbouring lines turn in opposite directions. For example, index 0 gives
		/// -2 and index 1 gives 3.
		/// </summary>
		public void Respawn()
		{
            m_bActive = true;
			m_fCurrentSpeed = 2.0f + m_nIndex;
			
			if((m_nIndex % 2) == 0)
			{
				m_fCurrentSpeed *= -1.0f;
			}
			
			m_fCurrentRadius = UnityEngine.Random.Range(80.0f, 240.0f);
			// The starting angle falls in a 90-degree band chosen by the index: index 0 starts
			// between 0 and 90, and index 2 between 180 and 270.
			m_fCurrentRotation = UnityEngine.Random.Range(m_nIndex * 90.0f, (m_nIndex * 90.0f) + 90.0f);
            // Opacity rises with the index. Index 0 gets 0.4 and index 2 gets 0.4 + 0.3 = 0.7.
            GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, 0.4f + (m_nIndex * 0.15f));

        }
		
		public void Update(float fDeltaTime)
		{
			if(!m_bActive)
			{
				return;
			}
			
            // The angle is kept in degrees and grows without wrapping. Both the radian conversion
            // below and Quaternion.Euler accept any value.
            m_fCurrentRotation += fDeltaTime * m_fCurrentSpeed;

            float fSineValue = 1.0f;
            // Degrees to radians (pi / 180).
            float fCurrentRadians = m_fCurrentRotation * 0.01745329251f;

            // Even indices use sine and odd indices use cosine of the same game-time argument, so
            // their radius pulses are a quarter period out of step.
            if ((m_nIndex % 2) == 0)
			{
                fSineValue = Mathf.Sin(GameLogic.GetTotalGameTime() * m_fCurrentSpeed * 0.02f);
			}
			else
			{
                fSineValue = Mathf.Cos(GameLogic.GetTotalGameTime() * m_fCurrentSpeed * 0.02f);
			}

			// The orbit radius pulses by up to 256 in or out around
			// m_fCurrentRadius, driven by game time rather than the angle, so the wobble runs
			// independently of the rotation.
			m_vCurrentPivot.x = Mathf.Cos(fCurrentRadians) * (m_fCurrentRadius + (fSineValue * 256.0f));
			// When the pulse is below -m_fCurrentRadius / 256, the effective radius turns
			// negative. For example, 80 + (-1 * 256) = -176 places the pivot on the opposite side
			// of the origin from the angle.
			m_vCurrentPivot.y = Mathf.Sin(fCurrentRadians) * (m_fCurrentRadius + (fSineValue * 256.0f));
			
			m_hInst.hTransitionData.vPosition = m_vCurrentPivot;
			// The sprite's z rotation equals the orbit angle, so its orientation turns with its
			// position around the origin.
			m_hInst.hTransitionData.qRotation = Quaternion.Euler(0.0f, 0.0f, m_fCurrentRotation);
			
			GameUtils.BatchHandler.UpdateBatchTransitionData(m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);
		}
	}
	
	/// <summary>
	/// One drifting background sprite. It moves vertically at a random speed, wraps to a fresh
	/// random spot once it passes 32 units beyond the top or bottom of the scene, and can be faded
	/// or hidden from outside through ApplyFade.
	/// </summary>
	public class SGPortalParticle
	{
		/// <summary>
		/// Size of the three parallel lookup tables below. Spawn picks a single index into all
		/// three, so each index describes one sprite variant.
		/// </summary>
		private const int NUMBER_OF_UV_SETUPS = 19;
		
		private Vector3 m_vPos = Vector3.zero;
		private bool m_bHidden = false;
		/// <summary>
		/// Fade factor in 0..1 set by ApplyFade. The alpha sent to the batch is this times
		/// m_fBaseAlpha.
		/// </summary>
		private float m_fAlpha = 1.0f;
		/// <summary>
		/// Random per-spawn opacity in 0.4..1.0.
		/// </summary>
		private float m_fBaseAlpha = 1.0f;		
		private float m_fCurrentSpeed = 0.0f;
		private SGGameUtils.SGGameObject m_hInst;
		
        /// <summary>
        /// Static, so every particle shares one copy. The first constructed instance fills them,
        /// and later instances skip the setup because the null check fails.
        /// </summary>
        private static Vector2[] l_hScaleArray;
        private static Vector2[] l_hUVTilingArray;
        private static Vector2[] l_hUVOffsetArray;
		
        /// <summary>
        /// Also cached statically by the first instance. Construction therefore needs scene objects
        /// named "core" and "device" carrying these components.
        /// </summary>
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;
		
		public SGPortalParticle()
		{
			if(GameUtils == null)
			{
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			
			if(DeviceSpecific == null)
			{
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
			
			if(l_hScaleArray == null)
			{
                l_hScaleArray = new Vector2[NUMBER_OF_UV_SETUPS];
                l_hUVTilingArray = new Vector2[NUMBER_OF_UV_SETUPS];
                l_hUVOffsetArray = new Vector2[NUMBER_OF_UV_SETUPS];

                // Where a scale entry is 16 on an axis, the matching tiling entry below is
                // 0.015625 instead of 0.03125 on that axis. The two tables must stay in step when
                // entries change.
                l_hScaleArray[0] = new Vector2(32.0f, 32.0f); l_hScaleArray[1] = new Vector2(32.0f, 32.0f); l_hScaleArray[2] = new Vector2(32.0f, 32.0f); l_hScaleArray[3] = new Vector2(32.0f, 32.0f);
                l_hScaleArray[4] = new Vector2(32.0f, 32.0f); l_hScaleArray[5] = new Vector2(32.0f, 32.0f); l_hScaleArray[6] = new Vector2(32.0f, 32.0f); l_hScaleArray[7] = new Vector2(32.0f, 32.0f);
                l_hScaleArray[8] = new Vector2(16.0f, 16.0f); l_hScaleArray[9] = new Vector2(16.0f, 16.0f); l_hScaleArray[10] = new Vector2(16.0f, 16.0f); l_hScaleArray[11] = new Vector2(32.0f, 32.0f);
                l_hScaleArray[12] = new Vector2(32.0f, 32.0f); l_hScaleArray[13] = new Vector2(16.0f, 32.0f); l_hScaleArray[14] = new Vector2(32.0f, 32.0f); l_hScaleArray[15] = new Vector2(32.0f, 32.0f);
                l_hScaleArray[16] = new Vector2(32.0f, 32.0f); l_hScaleArray[17] = new Vector2(16.0f, 32.0f); l_hScaleArray[18] = new Vector2(32.0f, 32.0f);

                l_hUVTilingArray[0] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[1] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[2] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[3] = new Vector2(0.03125f, 0.03125f);
                l_hUVTilingArray[4] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[5] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[6] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[7] = new Vector2(0.03125f, 0.03125f);
                l_hUVTilingArray[8] = new Vector2(0.015625f, 0.015625f); l_hUVTilingArray[9] = new Vector2(0.015625f, 0.015625f); l_hUVTilingArray[10] = new Vector2(0.015625f, 0.015625f); l_hUVTilingArray[11] = new Vector2(0.03125f, 0.03125f);
                l_hUVTilingArray[12] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[13] = new Vector2(0.015625f, 0.03125f); l_hUVTilingArray[14] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[15] = new Vector2(0.03125f, 0.03125f);
                l_hUVTilingArray[16] = new Vector2(0.03125f, 0.03125f); l_hUVTilingArray[17] = new Vector2(0.015625f, 0.03125f); l_hUVTilingArray[18] = new Vector2(0.03125f, 0.03125f);

                l_hUVOffsetArray[0] = new Vector2(0.546875f, 0.953125f); l_hUVOffsetArray[1] = new Vector2(0.546875f, 0.921875f); l_hUVOffsetArray[2] = new Vector2(0.578125f, 0.953125f); l_hUVOffsetArray[3] = new Vector2(0.578125f, 0.921875f);
                l_hUVOffsetArray[4] = new Vector2(0.609375f, 0.953125f); l_hUVOffsetArray[5] = new Vector2(0.609375f, 0.921875f); l_hUVOffsetArray[6] = new Vector2(0.640625f, 0.953125f); l_hUVOffsetArray[7] = new Vector2(0.640625f, 0.921875f);
                l_hUVOffsetArray[8] = new Vector2(0.671875f, 0.96875f); l_hUVOffsetArray[9] = new Vector2(0.671875f, 0.953125f); l_hUVOffsetArray[10] = new Vector2(0.671875f, 0.9375f); l_hUVOffsetArray[11] = new Vector2(0.6875f, 0.953125f);
                l_hUVOffsetArray[12] = new Vector2(0.6875f, 0.921875f); l_hUVOffsetArray[13] = new Vector2(0.71875f, 0.953125f); l_hUVOffsetArray[14] = new Vector2(0.71875f, 0.921875f); l_hUVOffsetArray[15] = new Vector2(0.734375f, 0.953125f);
                l_hUVOffsetArray[16] = new Vector2(0.75f, 0.921875f); l_hUVOffsetArray[17] = new Vector2(0.765625f, 0.953125f); l_hUVOffsetArray[18] = new Vector2(0.78125f, 0.953125f);

            }
					
            // Each particle owns one batched object for its whole lifetime. Spawn and Update only
            // rewrite its data and never create another.
            m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(15, Vector3.zero, new Vector3(0.0f, 0.0f, 1.0f), Vector3.zero, true, true);
        }
		
		public void Spawn(float fX, float fY, bool bInitialSpawn)
		{
            // The integer overload of Random.Range excludes the upper bound, so nUVIndex is 0..18
            // and stays inside the tables.
            int nUVIndex = UnityEngine.Random.Range(0, NUMBER_OF_UV_SETUPS);

            m_fBaseAlpha = UnityEngine.Random.Range(0.4f, 1.0f);
			
			// The chained assignment keeps m_vPos and the batch transition position equal. Update
			// later advances m_vPos and copies only its y back.
			m_hInst.hTransitionData.vPosition.x = m_vPos.x = fX;
			m_hInst.hTransitionData.vPosition.y = m_vPos.y = fY;
			m_hInst.hTransitionData.vScale.x = l_hScaleArray[nUVIndex].x;
			m_hInst.hTransitionData.vScale.y = l_hScaleArray[nUVIndex].y;
			m_hInst.hTransitionData.qRotation = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(-180.0f, 180.0f));
			
			GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hInst.nBatchID, m_hInst.nBatchIndex, true, m_hInst.hTransitionData);		
			GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, l_hUVTilingArray[nUVIndex].x, l_hUVTilingArray[nUVIndex].y, l_hUVOffsetArray[nUVIndex].x, l_hUVOffsetArray[nUVIndex].y);
			
			// Resets the fade to full. It also clears m_bHidden, so a particle hidden by ApplyFade
			// becomes visible again on respawn. Alpha becomes (1 - 0.1) / 0.9 = 1, times the new
			// base alpha.
			ApplyFade(1.0f);
			
            m_fCurrentSpeed = UnityEngine.Random.Range(16.0f, 32.0f);
			
            // On the initial spawn the direction is a coin flip. On a wrap respawn, Sign(-fY)
            // points the particle toward the centre: one placed below (negative y) moves up, and
            // one placed above moves down.
            if(bInitialSpawn)
			{
                if (UnityEngine.Random.value > 0.5f)
				{
					m_fCurrentSpeed *= -1.0f;
				}
			}
			else
			{
                m_fCurrentSpeed *= Mathf.Sign(-fY);
			}
		}
		
		/// <summary>
		/// Values below 0.1 hide the particle and stop its updates;
		/// above it, alpha rises linearly over a 0.9 span, clamped to 0..1, then scaled by the
		/// per-spawn base alpha.
		/// </summary>
		public void ApplyFade(float fValue)
		{
            // Example: 0.55 gives (0.55 - 0.1) / 0.9 = 0.5, so the batch alpha is 0.5 *
            // m_fBaseAlpha. Exactly 0.1 gives 0, but the particle stays unhidden and keeps moving.
            if (fValue < 0.1f)
			{
				m_fAlpha = 0.0f;
				m_bHidden = true;
				
				// Invalidating the batch entry stops the sprite from drawing. Update skips hidden
				// particles, so the particle does not wrap or respawn until a value of at least
				// 0.1 is applied again.
				GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
			}
			else
			{
				m_bHidden = false;
                m_fAlpha = Mathf.Clamp01((fValue - 0.1f) / 0.9f);
				
				GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha * m_fBaseAlpha);
			}			
		}
		
		public void Update(float fDeltaTime)
		{
			if(m_bHidden)
			{
				return;
			}
			
            // Only y changes. x stays fixed from the last Spawn.
            m_vPos.y += m_fCurrentSpeed * fDeltaTime;
			
            // The bounds are exclusive. A particle respawned exactly at -GAMESCENE_HALFHEIGHT - 32
            // is not out of range, and its speed, signed by Spawn, carries it inward on the next
            // frames.
            if (m_vPos.y < -DeviceSpecific.GAMESCENE_HALFHEIGHT - 32.0f ||
                m_vPos.y > DeviceSpecific.GAMESCENE_HALFHEIGHT + 32.0f)
			{
                // The particle re-enters from a randomly chosen edge. The x position is random
                // across the full scene width.
                float fNewPosY = UnityEngine.Random.value > 0.5f ? -DeviceSpecific.GAMESCENE_HALFHEIGHT - 32.0f : DeviceSpecific.GAMESCENE_HALFHEIGHT + 32.0f;					

                Spawn(UnityEngine.Random.Range(-DeviceSpecific.GAMESCENE_HALFWIDTH, DeviceSpecific.GAMESCENE_HALFWIDTH), 
                    fNewPosY, false);
			}
			else
			{
				// Rotation and scale set by Spawn are left untouched. Only the new y is pushed to
				// the batch here.
				m_hInst.hTransitionData.vPosition.y = m_vPos.y;
				GameUtils.BatchHandler.UpdateBatchTransitionData(m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);						
			}
		}
	}
	
	/// <summary>
	/// One rocket slot made of three batched sprites: the rocket, a spawn flash and an explosion
	/// flash. It cycles from inactive (-1) to flying toward the origin, then either reaches the
	/// origin and resets, or explodes and resets after EXPLODE_TOTALTIME.
	/// </summary>
	public class SGPortalRocket
	{
		/// <summary>
		/// Travel speed in world units per second. It sets how long the flight to the origin lasts.
		/// </summary>
		private const float WORLDSPEED_PER_SECOND = 128.0f;
		private const float EXPLODE_TOTALTIME = 0.75f;

        private const int ROCKETSTATE_FLY = 0;
        private const int ROCKETSTATE_EXPLODE = 1;
        private const int ROCKETSTATE_EXPLODE_EFFECT_ONLY = 2;
        
		/// <summary>
		/// -1 means inactive; IsActive and Spawn depend on this value.
		/// </summary>
		private int m_nState = -1;
		/// <summary>
		/// Flight duration in seconds, fixed at spawn as distance / WORLDSPEED_PER_SECOND.
		/// </summary>
		private float m_fTimeUntilOrigo = 0.0f;
		private float m_fTimeSinceSpawn = 0.0f;
		private float m_fTimeSinceExplode = 0.0f;
		private SGGameUtils.SGGameObject m_hInst;
		private SGGameUtils.SGGameObject m_hSpawnEffect;
		private SGGameUtils.SGGameObject m_hExplodeEffect;
		
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
		
		public SGPortalRocket()
		{
			if(GameLogic == null)
			{
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			
			if(GameUtils == null)
			{
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			
            m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(16, Vector3.zero, new Vector3(48.0f, 48.0f, 1.0f), Vector3.zero, true, false);
            m_hSpawnEffect = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(16, Vector3.zero, new Vector3(64.0f, 64.0f, 1.0f), Vector3.zero, true, false);
            m_hExplodeEffect = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(16, Vector3.zero, new Vector3(96.0f, 96.0f, 1.0f), Vector3.zero, true, false);
		
			// The two effect sprites get their UV region once here. Only the rocket sprite's UVs
			// change per frame.
			GameUtils.BatchHandler.UpdateBatchUVData(m_hSpawnEffect.nBatchID, m_hSpawnEffect.nBatchIndex, 0.0625f, 0.0625f, 0.171875f, 0.734375f);
			GameUtils.BatchHandler.UpdateBatchUVData(m_hExplodeEffect.nBatchID, m_hExplodeEffect.nBatchIndex, 0.09375f, 0.09375f, 0.171875f, 0.609375f);
			
			// All three sprites start invalidated, so nothing draws until Spawn or
			// ExplodeWithNoRocket.
			GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
			GameUtils.BatchHandler.InvalidateBatchData(m_hSpawnEffect.nBatchID, m_hSpawnEffect.nBatchIndex);
			GameUtils.BatchHandler.InvalidateBatchData(m_hExplodeEffect.nBatchID, m_hExplodeEffect.nBatchIndex);
		}
		
		public void Reset()
		{
            // Returns the slot to inactive, so Spawn will accept it again.
            m_nState = -1;
			m_fTimeUntilOrigo = 0.0f;
			m_fTimeSinceSpawn = 0.0f;
			m_fTimeSinceExplode = 0.0f;
			
			GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
			GameUtils.BatchHandler.InvalidateBatchData(m_hSpawnEffect.nBatchID, m_hSpawnEffect.nBatchIndex);
			GameUtils.BatchHandler.InvalidateBatchData(m_hExplodeEffect.nBatchID, m_hExplodeEffect.nBatchIndex);
		}
		
		public bool IsActive()
		{
			return m_nState != -1;
		}
		
		public bool IsExploding()
		{
			return m_nState == ROCKETSTATE_EXPLODE || m_nState == ROCKETSTATE_EXPLODE_EFFECT_ONLY;
		}

		public float GetPositionX()
		{
			return m_hInst.hTransitionData.vPosition.x;
		}
		
		public float GetPositionY()
		{
			return m_hInst.hTransitionData.vPosition.y;
		}
		
		/// <summary>
		/// Spawn is ignored while the slot is active. Callers must check IsActive or pick another
		/// slot, and a rocket cannot be restarted mid-flight.
		/// </summary>
		public void Spawn(float fX, float fY)
		{
			if(IsActive() == true)
			{
				return;
			}
		
			m_nState = ROCKETSTATE_FLY;
			m_fTimeSinceSpawn = 0.0f;
			
			// The start point is saved in vTransitionInitialPos because the flight lerps from it
			// on every frame.
			m_hInst.hTransitionData.vPosition.x = m_hInst.vTransitionInitialPos.x = fX;
			m_hInst.hTransitionData.vPosition.y = m_hInst.vTransitionInitialPos.y = fY;
			
			m_hInst.hTransitionData.qRotation = Quaternion.Euler(0.0f, 0.0f, GameLogic.GetAngleFromPoints(0.0f, 0.0f, fX, fY));
			
			// Example: spawning at (384, 0) gives a distance of 384, so the flight takes 384 / 128
			// = 3 seconds.
			m_fTimeUntilOrigo = m_hInst.hTransitionData.vPosition.magnitude / WORLDSPEED_PER_SECOND;
			
			GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hInst.nBatchID, m_hInst.nBatchIndex, false, m_hInst.hTransitionData);
			
			// The spawn flash sits at the spawn point and is animated by Update during the first
			// second.
			m_hSpawnEffect.hTransitionData.vPosition.x = m_hSpawnEffect.vTransitionInitialPos.x = fX;
			m_hSpawnEffect.hTransitionData.vPosition.y = m_hSpawnEffect.vTransitionInitialPos.y = fY;
			
			GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hSpawnEffect.nBatchID, m_hSpawnEffect.nBatchIndex, false, m_hSpawnEffect.hTransitionData);
		}
		
		/// <summary>
		/// Freezes the rocket where it is and starts the explosion there. The check only blocks
		/// inactive slots, so calling it during an explosion restarts the explosion timer.
		/// </summary>
		public void Explode()
		{
			if(IsActive() == false)
			{
				return;
			}
		
			// m_fTimeSinceSpawn is not reset here. If the rocket explodes within its first second,
			// the spawn flash keeps fading alongside the explosion.
			m_nState = ROCKETSTATE_EXPLODE;
			m_fTimeSinceExplode = 0.0f;
			
			m_hExplodeEffect.hTransitionData.vPosition.x = m_hExplodeEffect.vTransitionInitialPos.x = m_hInst.hTransitionData.vPosition.x;
			m_hExplodeEffect.hTransitionData.vPosition.y = m_hExplodeEffect.vTransitionInitialPos.y = m_hInst.hTransitionData.vPosition.y;
			
			GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hExplodeEffect.nBatchID, m_hExplodeEffect.nBatchIndex, false, m_hExplodeEffect.hTransitionData);
		}
		
		/// <summary>
		/// Shows only the explosion flash at a given point. It sets the state without checking
		/// IsActive. Setting m_fTimeSinceSpawn to 1 makes Update invalidate the spawn flash at once
		/// instead of animating it.
		/// </summary>
		public void ExplodeWithNoRocket(float fX, float fY)
		{
			m_nState = ROCKETSTATE_EXPLODE_EFFECT_ONLY;
			m_fTimeSinceSpawn = 1.0f;
			m_fTimeSinceExplode = 0.0f;
			
			m_hExplodeEffect.hTransitionData.vPosition.x = m_hExplodeEffect.vTransitionInitialPos.x = fX;
			m_hExplodeEffect.hTransitionData.vPosition.y = m_hExplodeEffect.vTransitionInitialPos.y = fY;
			
			GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hExplodeEffect.nBatchID, m_hExplodeEffect.nBatchIndex, false, m_hExplodeEffect.hTransitionData);
		}
		
		public void Update(float fDeltaTime)
		{
			if(IsActive() == false)
			{
				return;
			}
			
			m_fTimeSinceSpawn += fDeltaTime;
			
			// During the first second, in every active state, the spawn flash grows from 1x to 2x
			// its initial scale while alpha falls from 1 to 0. Example: at 0.25 s it is 1.25x
			// scale at alpha 0.75.
			if(m_fTimeSinceSpawn < 1.0f)
			{
				float fAlpha = 1.0f - m_fTimeSinceSpawn;
				m_hSpawnEffect.hTransitionData.vScale.x = m_hSpawnEffect.vTransitionInitialScale.x * (1.0f + m_fTimeSinceSpawn);
				m_hSpawnEffect.hTransitionData.vScale.y = m_hSpawnEffect.vTransitionInitialScale.y * (1.0f + m_fTimeSinceSpawn);
				
				GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hSpawnEffect.nBatchID, m_hSpawnEffect.nBatchIndex, fAlpha);
				GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hSpawnEffect.nBatchID, m_hSpawnEffect.nBatchIndex, false, m_hSpawnEffect.hTransitionData);
			}
			else
			{
				GameUtils.BatchHandler.InvalidateBatchData(m_hSpawnEffect.nBatchID, m_hSpawnEffect.nBatchIndex);
			}
			
			switch(m_nState)
			{
            case ROCKETSTATE_FLY:

                    // The interpolator input is the elapsed fraction of the flight. It passes 1 on
                    // the final frame before Reset.
                    float fInterpolator = GameUtils.GetSmoothInterpolator(m_fTimeSinceSpawn / m_fTimeUntilOrigo);
					
                    m_hInst.hTransitionData.vPosition.x = Mathf.Lerp(m_hInst.vTransitionInitialPos.x, 0.0f, fInterpolator);
                    m_hInst.hTransitionData.vPosition.y = Mathf.Lerp(m_hInst.vTransitionInitialPos.y, 0.0f, fInterpolator);
                    // The rocket shrinks to half its initial scale as it reaches the origin.
                    m_hInst.hTransitionData.vScale.x = Mathf.Lerp(m_hInst.vTransitionInitialScale.x, m_hInst.vTransitionInitialScale.x * 0.5f, fInterpolator);
                    m_hInst.hTransitionData.vScale.y = Mathf.Lerp(m_hInst.vTransitionInitialScale.y, m_hInst.vTransitionInitialScale.y * 0.5f, fInterpolator);
					
					GameUtils.BatchHandler.UpdateBatchTransitionData(m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);
					
                    // Four-frame flip animation at 0.125 s per frame, repeating every 0.5 s.
                    // Example: at 0.3 s, (int)2.4 % 4 = 2, so the v offset is 0.75 - 2 * 0.046875
                    // = 0.65625.
                    int nElementY = (int)(m_fTimeSinceSpawn / 0.125f) % 4;
					
					GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, 0.046875f, 0.046875f, 0.0625f, 0.75f - (nElementY * 0.046875f));
					
                    // Fade-in over the first 0.2 s: alpha = time * 5, so 0.1 s gives 0.5.
                    if (m_fTimeSinceSpawn < 0.2f)
					{
                        GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fTimeSinceSpawn * 5.0f);
					}
					
					// Reaching the origin simply resets the slot. No explosion is shown on
					// arrival.
					if(m_fTimeSinceSpawn > m_fTimeUntilOrigo)
					{
						Reset();
					}
					break;
					
            case ROCKETSTATE_EXPLODE:
            case ROCKETSTATE_EXPLODE_EFFECT_ONLY:
					
					m_fTimeSinceExplode += fDeltaTime;
					
					if(m_fTimeSinceExplode < EXPLODE_TOTALTIME)
					{
                        // Only a real rocket has a sprite to animate. In the effect-only state the
                        // rocket sprite is left as it is.
                        if (m_nState != ROCKETSTATE_EXPLODE_EFFECT_ONLY)
						{
                            if (m_fTimeSinceExplode < 0.2f)
							{
                                // Four explosion frames of 0.05 s each. The clamp keeps the index
                                // at 3 until the sprite is hidden at 0.2 s.
                                int nExplodeElementY = Mathf.Clamp((int)(m_fTimeSinceExplode / 0.05f), 0, 3);
								
								GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, 0.046875f, 0.046875f, 0.109375f, 0.75f - (nExplodeElementY * 0.046875f));
							}
							else
							{
								GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
							}
						}
						
                        // Over EXPLODE_TOTALTIME (0.75 s) the flash fades linearly to 0 and grows
                        // to 1.75x. At 0.375 s it is at alpha 0.5 and 1.375x scale.
                        float fAlpha = 1.0f - Mathf.Clamp01(m_fTimeSinceExplode / EXPLODE_TOTALTIME);
						
						m_hExplodeEffect.hTransitionData.vScale.x = m_hExplodeEffect.vTransitionInitialScale.x * (1.0f + m_fTimeSinceExplode);
						m_hExplodeEffect.hTransitionData.vScale.y = m_hExplodeEffect.vTransitionInitialScale.y * (1.0f + m_fTimeSinceExplode);
						
						GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hExplodeEffect.nBatchID, m_hExplodeEffect.nBatchIndex, fAlpha);
						GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hExplodeEffect.nBatchID, m_hExplodeEffect.nBatchIndex, false, m_hExplodeEffect.hTransitionData);
					}
					else
					{
						// Reset hides all three sprites and frees the slot for the next Spawn.
						Reset();
					}
					break;
			}
		}
	}
		
	/// <summary>
	/// Common contract for the portal puzzles. Subclasses provide state handling and content
	/// loading, and they share the static references and transition-animation fields declared here.
	/// </summary>
	public abstract class SGPortalPuzzle
	{
		protected const int SG_STATE_RESETED = -1;
		/// <summary>
		/// Same value as SG_STATE_RESETED, so "no pending state" and "reset" cannot be told apart
		/// by value.
		/// </summary>
		protected const int GOTO_STATE_NONE = SG_STATE_RESETED;
		protected const int TRANSANIM_NONE = -1;

		/// <summary>
		/// -1 matches SG_STATE_RESETED.
		/// </summary>
		protected int m_nState = -1;		
		protected bool m_bContentInitiated = false;
		protected float m_fStateTime = 0.0f;		
		protected int m_nCurrentTransitionAnimState = -1;
		protected float m_fCurrentTransitionAnimTime = 0.0f;
		protected SGGameUtils.SGTransitionData m_hCurrentTransitionData;
        protected SGGameUtils.SGTransitionAnimation2D[] m_hTransitionAnimation2DArray;
		protected int[] m_hAnimationTriggerIndexTable;
		
        /// <summary>
        /// Static, so every puzzle subclass instance shares the same three references.
        /// </summary>
        protected static SGGameLogic GameLogic;
        protected static SGGameUtils GameUtils;
        protected static SGDeviceSpecific DeviceSpecific;
		
		public abstract void Reset();
		public abstract void LoadContent();
		public abstract void UnloadContent();
		public abstract void OnPuzzleStart();
		public abstract bool IsOutroInProgress();
		public abstract bool IsCompleted();
		
		protected abstract void GotoState(int nState);
		
		public abstract void Update(float fDeltaTime);
	}
	
	public partial class SGPortalShoot : SGPortalPuzzle
	{
		/// <summary>
		/// Upper bound for the rocket slots in m_hRocketArray.
		/// </summary>
		private const int MAX_ACTIVE_ROCKETS = 8;

		private const int TOTAL_HITZONE_COUNT = 11;
		private const int TOTAL_BASE_PIECECOUNT = 14;
		private const int TOTAL_PYRAMID_COUNT = 6;
		private const int TOTAL_PYRAMID_01_PIECECOUNT = 9;
		private const int TOTAL_PYRAMID_02_PIECECOUNT = 10;
		private const int TOTAL_PYRAMID_03_PIECECOUNT = 10;
		private const int TOTAL_PYRAMID_04_PIECECOUNT = 8;
		private const int TOTAL_PYRAMID_05_PIECECOUNT = 8;
		private const int TOTAL_PYRAMID_06_PIECECOUNT = 10;
		
		private const float ROCKET_RADIUS = 12.0f;
        private const float OUTRO_TOTALTIME = 2.0f;
        private const float PYRAMID_EXPLODE_TOTALTIME = 1.0f;
        private const float MIN_TIME_BETWEEN_ROCKETSPAWNS = 0.25f;
		
        public const int PORTALSHOOT_STATE_IDLE = 0;
        public const int PORTALSHOOT_STATE_PREPARE_OUTRO = 1;
        public const int PORTALSHOOT_STATE_OUTRO = 2;
        public const int PORTALSHOOT_STATE_COMPLETE = 3;
		
		private const int PART_ROOT = 0;
		private const int PART_BASE = 1;
		private const int PART_WING_01 = 2;
		private const int PART_WING_02 = 3;
		private const int PART_PYRAMID_01 = 4;
		private const int PART_PYRAMID_02 = 5;
		private const int PART_PYRAMID_03 = 6;
		private const int PART_PYRAMID_04 = 7;
		private const int PART_PYRAMID_05 = 8;
		private const int PART_PYRAMID_06 = 9;
		private const int PART_BASE_PIECE_01 = 10;
		/// <summary>
		/// The parts array is laid out as 10 named parts (0..9), then consecutive piece blocks.
		/// Base pieces start at 10, pyramid 01 pieces at 24, 02 at 33, 03 at 43, 04 at 53, 05 at 61
		/// and 06 at 69. Changing a piece count shifts every later block.
		/// </summary>
		private const int PART_PYRAMID_01_PIECE_01 = PART_BASE_PIECE_01 + TOTAL_BASE_PIECECOUNT;
		private const int PART_PYRAMID_02_PIECE_01 = PART_PYRAMID_01_PIECE_01 + TOTAL_PYRAMID_01_PIECECOUNT;
		private const int PART_PYRAMID_03_PIECE_01 = PART_PYRAMID_02_PIECE_01 + TOTAL_PYRAMID_02_PIECECOUNT;
		private const int PART_PYRAMID_04_PIECE_01 = PART_PYRAMID_03_PIECE_01 + TOTAL_PYRAMID_03_PIECECOUNT;
		private const int PART_PYRAMID_05_PIECE_01 = PART_PYRAMID_04_PIECE_01 + TOTAL_PYRAMID_04_PIECECOUNT;
		private const int PART_PYRAMID_06_PIECE_01 = PART_PYRAMID_05_PIECE_01 + TOTAL_PYRAMID_05_PIECECOUNT;
		
		/// <summary>
		/// 4 + 6 + 14 + 9 + 10 + 10 + 8 + 8 + 10 = 79. This equals the end of the last piece block
		/// (69 + 10), so it covers every index above.
		/// </summary>
		private const int PART_COUNT = 4 + TOTAL_PYRAMID_COUNT + TOTAL_BASE_PIECECOUNT + TOTAL_PYRAMID_01_PIECECOUNT + TOTAL_PYRAMID_02_PIECECOUNT + 
										 TOTAL_PYRAMID_03_PIECECOUNT + TOTAL_PYRAMID_04_PIECECOUNT + TOTAL_PYRAMID_05_PIECECOUNT + TOTAL_PYRAMID_06_PIECECOUNT;
		
		private const int TRANSANIM_IDLE = 0;
		private const int TRANSANIM_EXPLODE = 1;
		private const int TRANSANIM_OUTRO = 2;
		/// <summary>
		/// Number of transition animation slots indexed by the TRANSANIM_ values above.
		/// </summary>
		private const int TRANSANIM_COUNT = 3;
		
		private const int ANIMTRIGGER_ = 0;
		private const int ANIMTRIGGER_COUNT = 1;
		
		private bool m_bTouchReleaseRequired = false;

		private SGPortalRocket[] m_hRocketArray;
		
		/// <summary>
		/// Per-pyramid explode state: a flag and the elapsed time since the explosion started.
		/// PYRAMID_EXPLODE_TOTALTIME is the matching duration constant.
		/// </summary>
		private bool[] m_hPyramidExplodeInProgress;
		private float[] m_hPyramidTimeSinceExplode;
		
		private SGGameUtils.SGGameObject m_hParent;
		private SGGameUtils.SGGameObject[] m_hPartArray;
		private SGGameUtils.SGGameObject m_hBaseCollider;
		private SGGameUtils.SGGameObject[] m_hPyramidColliderArray;
	}
}
