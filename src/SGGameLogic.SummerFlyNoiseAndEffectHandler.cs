/*
 * Runs three kinds of batched visuals: SGSummerFly sprites that circle a point that scrolls with
 * the scene, SGNoise flashes that appear briefly at random spots, and a fixed pool of SGEffect
 * instances handed out by SGEffectHandler. Each object owns one batch slot, created through
 * GameUtils.GameObjectHandler when it is constructed. Every later visual change goes through
 * GameUtils.BatchHandler: UV, alpha or transform updates, or invalidation to hide the slot. Helper
 * components are found with GameObject.Find on "core" or "device" and cached in static fields by
 * the first constructor, so those objects must exist before any of these classes is built. Callers
 * drive everything by calling Update once per frame.
 */
#region Namespaces

using UnityEngine;


#endregion


public partial class SGGameLogic:MonoBehaviour {
	#region Summerfly class

	public partial class SGSummerFly {
		public SGSummerFly()
		{
		}


		/// <summary>
		/// Builds the sprite once per fly, so nBatchID must name an existing batch. fMinX and fMaxX
		/// define the horizontal wrap band used by Update, and fSpawnHeight is the y the fly
		/// circles at.
		/// </summary>
		public SGSummerFly(int nBatchID, float fMinX, float fMaxX, float fSpawnHeight)
		{
			if(GameLogic == null) GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			if(GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");

			// The seven UV rects are static and filled only by the first fly constructed. They are
			// one tile wide and sit side by side in a row; for example, index 3 gets offset x
			// 0.09375 + 3 × 0.015625 = 0.140625.
			if(l_hUVTilingArray == null) {
				l_hUVTilingArray = new Vector2[7];
				l_hUVOffsetArray = new Vector2[7];

				for(int i = 0; i < 7; ++i)
				{
					l_hUVTilingArray[i] = new Vector2(0.015625f, 0.015625f);
					l_hUVOffsetArray[i] = new Vector2(0.09375f + ((float)i*0.015625f), 0.046875f);
				}
			}

			m_fMinX = fMinX;
			m_fMaxX = fMaxX;
			m_fSpawnHeight = fSpawnHeight;

			m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(nBatchID, Vector3.zero, new Vector3(SUMMERFLY_VISUAL_SIZE, SUMMERFLY_VISUAL_SIZE, 1.0f), Vector3.zero);
		}


		/// <summary>
		/// Places the fly's circle centre at (fX, spawn height) and picks one of the seven sprites.
		/// Int Random.Range excludes the upper bound, so the index is 0 to 6. It then randomizes
		/// the orbit radius, angle and spin, and puts the fly straight onto its orbit point.
		/// </summary>
		public void Spawn(float fX)
		{
			m_nUVIndex = UnityEngine.Random.Range(0, 7);
			m_vTargetPos.x = fX;
			m_vTargetPos.y = m_fSpawnHeight;

			// Passing 1.0 clears the hidden flag and restores full alpha, so a respawned fly is
			// visible again even if an earlier fade hid it.
			ApplyFade(1.0f);
			GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, l_hUVTilingArray[m_nUVIndex].x, l_hUVTilingArray[m_nUVIndex].y, l_hUVOffsetArray[m_nUVIndex].x, l_hUVOffsetArray[m_nUVIndex].y);
			
			m_fTimeSinceRandom = 0.0f;
			// The current and target radius and spin are drawn separately, so the fly starts
			// easing toward a different orbit straight away. The radius is 6 to 10 sprite sizes,
			// and the spin is 10 to 30 degrees per second in a random direction.
			m_fCurrentLength = UnityEngine.Random.Range(SUMMERFLY_VISUAL_SIZE*6.0f, SUMMERFLY_VISUAL_SIZE*10.0f);
			m_fCurrentRotation = UnityEngine.Random.Range(-170.0f, 180.0f);
			m_fCurrentRotationSpeed = UnityEngine.Random.Range(10.0f, 30.0f);

			if(UnityEngine.Random.value > 0.5f) {
				m_fCurrentRotationSpeed *= -1.0f;
			}

			m_fTargetLength = UnityEngine.Random.Range(SUMMERFLY_VISUAL_SIZE*6.0f, SUMMERFLY_VISUAL_SIZE*10.0f);
			m_fTargetRotationSpeed = UnityEngine.Random.Range(10.0f, 30.0f);

			if(UnityEngine.Random.value > 0.5f) {
				m_fTargetRotationSpeed *= -1.0f;
			}

			// m_vDir (0,1,0) is rotated about z by the current angle and scaled by the radius. At
			// angle 90 and radius 60 the fly starts 60 units to the left of the centre.
			m_vPos = m_vTargetPos + (Quaternion.Euler(0.0f, 0.0f, m_fCurrentRotation)*m_vDir)*m_fCurrentLength;
		}


		/// <summary>
		/// Values below 0.1 hide the fly and invalidate its batch slot, which also makes Update
		/// skip it. Above that, the remaining range is stretched to 0..1; for example, 0.55 gives
		/// (0.55 − 0.1) / 0.9 = 0.5.
		/// </summary>
		public void ApplyFade(float fValue)
		{
			if(fValue < 0.1f) {
				m_fAlpha = 0.0f;
				m_bHidden = true;

				GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
			}
			else {
				m_bHidden = false;
				m_fAlpha = Mathf.Clamp01((fValue - 0.1f)/0.9f);
				GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha);
			}
		}


		/// <summary>
		/// Hidden flies are frozen: they neither scroll nor wrap until ApplyFade or Spawn shows
		/// them again.
		/// </summary>
		public void Update(float fDeltaTime, float fDeltaOffset)
		{
			if(m_bHidden) {
				return;
			}

			// The fly and its circle centre move together by the scroll offset, so the orbit keeps
			// its shape while the scene scrolls.
			m_vPos.x += fDeltaOffset;
			m_vTargetPos.x += fDeltaOffset;

			// Wraps by one band width. With min −500 and max 500, a fly at x 510 moves to −490,
			// and its centre moves by the same 1000 so the orbit is not stretched.
			if(m_vPos.x < m_fMinX) {
				m_vPos.x += (m_fMaxX - m_fMinX);
				m_vTargetPos.x += (m_fMaxX - m_fMinX);
			}
			else if(m_vPos.x > m_fMaxX) {
				m_vPos.x -= (m_fMaxX - m_fMinX);
				m_vTargetPos.x -= (m_fMaxX - m_fMinX);
			}

			float fValue = (Mathf.Sin(GameLogic.GetTotalGameTime()*3.0f) + 1.0f)*0.5f;
			m_fTimeSinceRandom += fDeltaTime;

			// Every RANDOM_TARGET_TIME_THRESHOLD seconds a new target radius and spin are drawn.
			// Spawn resets the timer to zero, so the first change comes one full interval after
			// spawning.
			if(m_fTimeSinceRandom > RANDOM_TARGET_TIME_THRESHOLD) {
				m_fTimeSinceRandom = 0.0f;
				m_fTargetLength = UnityEngine.Random.Range(SUMMERFLY_VISUAL_SIZE*6.0f, SUMMERFLY_VISUAL_SIZE*10.0f);
				m_fTargetRotationSpeed = UnityEngine.Random.Range(10.0f, 30.0f);

				if(UnityEngine.Random.value > 0.5f) {
					m_fTargetRotationSpeed *= -1.0f;
				}
			}

			// Radius and spin ease toward their targets by about dt/2 of the gap per frame,
			// roughly 0.8% at 60 fps, so orbit changes are gradual.
			m_fCurrentLength = Mathf.Lerp(m_fCurrentLength, m_fTargetLength, Mathf.Clamp01(fDeltaTime*0.5f));
			m_fCurrentRotationSpeed = Mathf.Lerp(m_fCurrentRotationSpeed, m_fTargetRotationSpeed, Mathf.Clamp01(fDeltaTime*0.5f));
			m_fCurrentRotation += m_fCurrentRotationSpeed*fDeltaTime;
			// The angle advances by the eased spin. The position then chases the new orbit point
			// by dt × 16 per frame, about 27% at 60 fps and a full snap once dt reaches 0.0625.
			m_vPos = Vector3.Lerp(m_vPos, m_vTargetPos + (Quaternion.Euler(0.0f, 0.0f, m_fCurrentRotation))*m_vDir*m_fCurrentLength, Mathf.Clamp01(fDeltaTime*16.0f));

			// Only x and y are copied into the transform; z stays at whatever the batch object
			// holds.
			m_hInst.hTransitionData.vPosition.x = m_vPos.x;
			m_hInst.hTransitionData.vPosition.y = m_vPos.y;

			GameUtils.BatchHandler.UpdateBatchTransitionData(m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);
		}

		private float m_fAlpha = 1.0f;

		private float m_fTimeSinceRandom = RANDOM_TARGET_TIME_THRESHOLD;

		private Vector3 m_vPos = Vector3.zero;
		private Vector3 m_vTargetPos = Vector3.zero;
		private Vector3 m_vDir = new Vector3(0.0f, 1.0f, 0.0f);
	}

	#endregion

	#region Noise class

	/// <summary>
	/// One flash sprite on batch 0 that shows for NOISE_LIFETIME seconds, stays hidden for 0.75 to
	/// 1 second, then reappears with a random shape at a random spot.
	/// </summary>
	public class SGNoise {
		private const int NOISE_COUNT = 11;
		private const float NOISE_LIFETIME = 0.05f;


		public SGNoise()
		{
			if(GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			if(DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");

			// The scale and UV tables are static and filled only by the first instance. Entry i of
			// each table describes the same sprite; for example, entry 0 is 32 × 160 units, drawn
			// from a tile 0.03125 × 0.15625 of the texture.
			if(l_hScaleArray == null) {
				l_hScaleArray = new Vector2[NOISE_COUNT];
				l_hUVTilingArray = new Vector2[NOISE_COUNT];
				l_hUVOffsetArray = new Vector2[NOISE_COUNT];

				l_hScaleArray[0] = new Vector2(32.0f, 160.0f);
				l_hScaleArray[1] = new Vector2(16.0f, 32.0f);
				l_hScaleArray[2] = new Vector2(48.0f, 32.0f);
				l_hScaleArray[3] = new Vector2(64.0f, 80.0f);
				l_hScaleArray[4] = new Vector2(32.0f, 32.0f);
				l_hScaleArray[5] = new Vector2(32.0f, 32.0f);
				l_hScaleArray[6] = new Vector2(32.0f, 32.0f);
				l_hScaleArray[7] = new Vector2(32.0f, 32.0f);
				l_hScaleArray[8] = new Vector2(32.0f, 32.0f);
				l_hScaleArray[9] = new Vector2(32.0f, 32.0f);
				l_hScaleArray[10] = new Vector2(32.0f, 32.0f);

				l_hUVTilingArray[0] = new Vector2(0.03125f, 0.15625f);
				l_hUVTilingArray[1] = new Vector2(0.015625f, 0.03125f);
				l_hUVTilingArray[2] = new Vector2(0.046875f, 0.03125f);
				l_hUVTilingArray[3] = new Vector2(0.0625f, 0.078125f);
				l_hUVTilingArray[4] = new Vector2(0.03125f, 0.03125f);
				l_hUVTilingArray[5] = new Vector2(0.03125f, 0.03125f);
				l_hUVTilingArray[6] = new Vector2(0.03125f, 0.03125f);
				l_hUVTilingArray[7] = new Vector2(0.03125f, 0.03125f);
				l_hUVTilingArray[8] = new Vector2(0.03125f, 0.03125f);
				l_hUVTilingArray[9] = new Vector2(0.03125f, 0.03125f);
				l_hUVTilingArray[10] = new Vector2(0.03125f, 0.03125f);

				l_hUVOffsetArray[0] = new Vector2(0.421875f, 0.84375f);
				l_hUVOffsetArray[1] = new Vector2(0.46875f, 0.96875f);
				l_hUVOffsetArray[2] = new Vector2(0.5f, 0.96875f);
				l_hUVOffsetArray[3] = new Vector2(0.5625f, 0.921875f);
				l_hUVOffsetArray[4] = new Vector2(0.640625f, 0.96875f);
				l_hUVOffsetArray[5] = new Vector2(0.671875f, 0.96875f);
				l_hUVOffsetArray[6] = new Vector2(0.703125f, 0.96875f);
				l_hUVOffsetArray[7] = new Vector2(0.734375f, 0.96875f);
				l_hUVOffsetArray[8] = new Vector2(0.765625f, 0.96875f);
				l_hUVOffsetArray[9] = new Vector2(0.796875f, 0.96875f);
				l_hUVOffsetArray[10] = new Vector2(0.828125f, 0.96875f);
			}

			// The slot is created with zero scale and invalidated at once, so nothing is drawn
			// until the first Respawn.
			m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(0, Vector3.zero, new Vector3(0.0f, 0.0f, 1.0f), new Vector3(0.0f, 0.0f, 0.0f));

			GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
		}


		/// <summary>
		/// The spawn timer is set to the lifetime and the delay to zero. As a result, the first
		/// Update with a positive dt hides the slot, drives the delay below zero and respawns
		/// immediately.
		/// </summary>
		public void Reset()
		{
			m_nNoiseIndex = 0;
			m_fRespawnDelay = 0.0f;
			m_fTimeSinceSpawn = NOISE_LIFETIME;

			GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
		}

		public void Respawn()
		{
			m_fTimeSinceSpawn = 0.0f;
			// Picks which of the 11 entries to use; the int Random.Range upper bound is exclusive,
			// so the index is 0 to 10. The position is random within ±464 on x and ±160 on y.
			m_fRespawnDelay = UnityEngine.Random.Range(0.75f, 1.0f);
			m_nNoiseIndex = UnityEngine.Random.Range(0, NOISE_COUNT);
			m_hInst.hTransitionData.vScale.x = l_hScaleArray[m_nNoiseIndex].x;
			m_hInst.hTransitionData.vScale.y = l_hScaleArray[m_nNoiseIndex].y;
			m_hInst.hTransitionData.vPosition.x = UnityEngine.Random.Range(-464.0f, 464.0f);
			m_hInst.hTransitionData.vPosition.y = UnityEngine.Random.Range(-160.0f, 160.0f);

			// The transform must be pushed together with the UV rect so the new shape, position
			// and texture region all match.
			GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hInst.nBatchID, m_hInst.nBatchIndex, true, m_hInst.hTransitionData);
			GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, l_hUVTilingArray[m_nNoiseIndex].x, l_hUVTilingArray[m_nNoiseIndex].y, l_hUVOffsetArray[m_nNoiseIndex].x, l_hUVOffsetArray[m_nNoiseIndex].y);
		}

		public void Update(float fDeltaTime)
		{
			m_fTimeSinceSpawn += fDeltaTime;

			// Once the lifetime has passed, the slot is invalidated again on every frame of the
			// wait. The delay counts down only during that wait, and Respawn runs when it drops
			// below zero.
			if(m_fTimeSinceSpawn > NOISE_LIFETIME) {
				GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);

				m_fRespawnDelay -= fDeltaTime;

				if(m_fRespawnDelay < 0.0f) {
					Respawn();
				}
			}
		}

		private int m_nNoiseIndex;
		private float m_fRespawnDelay;
		private float m_fTimeSinceSpawn = NOISE_LIFETIME;

		private static Vector2[] l_hScaleArray;
		private static Vector2[] l_hUVTilingArray;
		private static Vector2[] l_hUVOffsetArray;

		private SGGameUtils.SGGameObject m_hInst;

		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;
	}

	#endregion

	#region Effect handling functions

	/// <summary>
	/// Owns a fixed pool of 128 effects, all on batch 1, and routes spawn, fade and update calls to
	/// them.
	/// </summary>
	public class SGEffectHandler {
		private const int EFFECT_INSTANCE_COUNT = 128;
		public const int EFFECTID_KEY_TOUCH = 0;
		public const int EFFECTID_KEY_DUST = 1;
		public const int EFFECTID_KEY_HEAD = 2;
		public const int EFFECTID_RAAWOODS_DUST = 3;
		public const int EFFECTID_OWLSONG = 4;
		public const int EFFECTID_FLOWERPATH = 5;
		public const int EFFECTID_MYLING_TRAIL_01 = 6;
		public const int EFFECTID_MYLING_TRAIL_02 = 7;
		public const int EFFECTID_MYLING_TRAIL_03 = 8;
		public const int EFFECTID_MYLING_TRAIL_04 = 9;
		public const int EFFECTID_MYLING_SILOUETTE_01 = 10;
		public const int EFFECTID_MYLING_SILOUETTE_02 = 11;
		public const int EFFECTID_MYLING_SILOUETTE_03 = 12;
		public const int EFFECTID_MYLING_SILOUETTE_04 = 13;
		public const int EFFECTID_MYLING_ESCAPE = 14;
		public const int EFFECTID_MYLING_RESPAWN = 15;
		public const int EFFECTID_MYLING_RETURN = 16;
		public const int EFFECTID_RAA_TRAIL = 17;
		public const int EFFECTID_RAA_TREEWALK_BLOB = 18;
		public const int EFFECTID_RAA_TREEWALK_SHADOW = 19;
		public const int EFFECTID_GRAVESTONE_DUST_01 = 20;
		public const int EFFECTID_GRAVESTONE_DUST_02 = 21;
		public const int EFFECTID_GRAVESTONE_DUST_03 = 22;
		public const int EFFECTID_GRIM_INSIDE_COAT = 23;
		public const int EFFECTID_RUNESTONE_DUST = 24;
		public const int EFFECTID_MYLINGFIRE_DUST = 25;
		public const int EFFECTID_MYLINGFIRE_SMOKE = 26;
		public const int EFFECTID_MYLINGFIRE_SPAWN = 27;
		public const int EFFECTID_CHURCH_INDICATION = 28;
		public const int EFFECTID_BOXCODE_01 = 29;
		public const int EFFECTID_BOXCODE_02 = 30;
		public const int EFFECTID_BOXCODE_03 = 31;
		public const int EFFECTID_BOXCODE_04 = 32;
		public const int EFFECTID_BOXCODE_05 = 33;
		public const int EFFECTID_BOXCODE_06 = 34;
		public const int EFFECTID_BOXCODE_07 = 35;
		public const int EFFECTID_BOXCODE_08 = 36;
		public const int EFFECTID_BOXCODE_09 = 37;
		public const int EFFECTID_NIGHTRAVN_FLY = 38;
		public const int EFFECTID_KEYHOLE_DISAPPEAR = 39;
		public const int EFFECTID_KILN_REDSMOKE = 40;
		/// <summary>
		/// Valid IDs run from 0 to EFFECTID_COUNT − 1, that is 0 to 40; ApplyEffectTypeAlpha uses
		/// this bound to reject other values.
		/// </summary>
		private const int EFFECTID_COUNT = 41;


		public SGEffectHandler()
		{
			m_hEffectInstArray = new SGEffect[EFFECT_INSTANCE_COUNT];

			for(int i = 0; i < EFFECT_INSTANCE_COUNT; ++i) {
				m_hEffectInstArray[i] = new SGEffect(1);
			}
		}


		public void Reset()
		{
			for(int i = 0; i < EFFECT_INSTANCE_COUNT; ++i) {
				m_hEffectInstArray[i].Reset();
			}
		}


		/// <summary>
		/// Returns the lowest index whose effect is inactive, or −1 when all 128 are in use.
		/// </summary>
		private int GetNextAvailableEffect()
		{
			for(int i = 0; i < EFFECT_INSTANCE_COUNT; ++i) {
				if(!m_hEffectInstArray[i].IsActive()) {
					return i;
				}
			}

			return -1;
		}


		/// <summary>
		/// Uses scale 1 and alpha 1.
		/// </summary>
		public void SpawnEffect(int nID, float fX, float fY)
		{
			SpawnEffect(nID, fX, fY, 1.0f, 1.0f);
		}


		public void SpawnEffect(int nID, float fX, float fY, float fScaleFactor)
		{
			SpawnEffect(nID, fX, fY, fScaleFactor, 1.0f);
		}


		/// <summary>
		/// Only the 41 listed IDs reach the pool; any other value does nothing. If the pool is
		/// full, the request is dropped silently.
		/// </summary>
		public void SpawnEffect(int nID, float fX, float fY, float fScaleFactor, float fAlpha)
		{
			int nSpawnIndex;

			switch(nID) {
				case EFFECTID_KEY_TOUCH:
				case EFFECTID_KEY_DUST:
				case EFFECTID_KEY_HEAD:
				case EFFECTID_RAAWOODS_DUST:
				case EFFECTID_OWLSONG:
				case EFFECTID_FLOWERPATH:
				case EFFECTID_MYLING_TRAIL_01:
				case EFFECTID_MYLING_TRAIL_02:
				case EFFECTID_MYLING_TRAIL_03:
				case EFFECTID_MYLING_TRAIL_04:
				case EFFECTID_MYLING_SILOUETTE_01:
				case EFFECTID_MYLING_SILOUETTE_02:
				case EFFECTID_MYLING_SILOUETTE_03:
				case EFFECTID_MYLING_SILOUETTE_04:
				case EFFECTID_MYLING_ESCAPE:
				case EFFECTID_MYLING_RESPAWN:
				case EFFECTID_MYLING_RETURN:
				case EFFECTID_RAA_TRAIL:
				case EFFECTID_RAA_TREEWALK_BLOB:
				case EFFECTID_RAA_TREEWALK_SHADOW:
				case EFFECTID_GRAVESTONE_DUST_01:
				case EFFECTID_GRAVESTONE_DUST_02:
				case EFFECTID_GRAVESTONE_DUST_03:
				case EFFECTID_GRIM_INSIDE_COAT:
				case EFFECTID_RUNESTONE_DUST:
				case EFFECTID_MYLINGFIRE_DUST:
				case EFFECTID_MYLINGFIRE_SMOKE:
				case EFFECTID_MYLINGFIRE_SPAWN:
				case EFFECTID_CHURCH_INDICATION:
				case EFFECTID_BOXCODE_01:
				case EFFECTID_BOXCODE_02:
				case EFFECTID_BOXCODE_03:
				case EFFECTID_BOXCODE_04:
				case EFFECTID_BOXCODE_05:
				case EFFECTID_BOXCODE_06:
				case EFFECTID_BOXCODE_07:
				case EFFECTID_BOXCODE_08:
				case EFFECTID_BOXCODE_09:
				case EFFECTID_NIGHTRAVN_FLY:
				case EFFECTID_KEYHOLE_DISAPPEAR:
				case EFFECTID_KILN_REDSMOKE:
					nSpawnIndex = GetNextAvailableEffect();

					if(nSpawnIndex != -1) {
						m_hEffectInstArray[nSpawnIndex].Spawn(nID, fX, fY, fScaleFactor, fAlpha);
					}

					break;
			}
		}


		/// <summary>
		/// Out-of-range IDs return early. Valid ones are passed to every pooled effect, active or
		/// not.
		/// </summary>
		public void ApplyEffectTypeAlpha(int nID, float fValue)
		{
			if(nID < 0 || nID > EFFECTID_COUNT - 1) {
				return;
			}

			for(int i = 0; i < EFFECT_INSTANCE_COUNT; ++i) {
				m_hEffectInstArray[i].ApplyEffectTypeAlpha(nID, fValue);
			}
		}


		/// <summary>
		/// Each pooled effect is updated every frame, including inactive ones, along with the
		/// scroll offset since the last frame.
		/// </summary>
		public void Update(float fDeltaTime, float fDeltaScrollOffset)
		{
			for(int i = 0; i < EFFECT_INSTANCE_COUNT; ++i) {
				m_hEffectInstArray[i].Update(fDeltaTime, fDeltaScrollOffset);
			}
		}


		private SGEffect[] m_hEffectInstArray;
	}

	#endregion

	#region Effect class

	public partial class SGEffect {
		public SGEffect()
		{
		}


		/// <summary>
		/// Creates a batch slot with zero scale, so nothing shows until the effect is spawned.
		/// </summary>
		public SGEffect(int nBatchID)
		{
			if(GameLogic == null) GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			if(GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");

			m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(nBatchID, Vector3.zero, Vector3.zero, Vector3.zero);
		}


		/// <summary>
		/// Invalidates the batch slot only while the effect is active. It then marks the effect
		/// free (ID −1) and restores scale and type alpha to 1, with times and alpha at 0.
		/// </summary>
		public void Reset()
		{
			if(m_nEffectID != -1) {
				GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
			}

			m_nEffectID = -1;

			m_fFadeInTime = 0.0f;
			m_fFadeOutTime = 0.0f;
			m_fBaseAlpha = 0.0f;
			m_fCurrentAlpha = 0.0f;
			m_fEffectTypeAlpha = 1.0f;
			m_fCurrentTime = 0.0f;
			m_fTotalLifeTime = 0.0f;
			m_fCurrentScaleFactor = 1.0f;
		}


		public bool IsActive()
		{
			return m_nEffectID != -1;
		}


		/// <summary>
		/// −1 means the effect is free. Because this is the starting value, a newly built effect
		/// counts as available to GetNextAvailableEffect.
		/// </summary>
		private int m_nEffectID = -1;

		private float m_fFadeInTime;
		private float m_fFadeOutTime;
		private float m_fBaseAlpha;
		private float m_fCurrentAlpha;
		private float m_fCurrentTime;
		private float m_fTotalLifeTime;
		private float m_fEffectTypeAlpha = 1.0f;

		private float m_fCurrentScaleFactor = 1.0f;

		private SGGameUtils.SGGameObject m_hInst;

		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
	}

	#endregion
}
