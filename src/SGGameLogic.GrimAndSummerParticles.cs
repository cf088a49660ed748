/*
 * Drives ambient sprite particles that each own one slot in a batch renderer reached through the
 * scene's "core" utilities component. Grim particles rise and sway sideways, then respawn in a
 * band at the bottom. Summer particles drift left and mostly downward with a scroll-driven
 * parallax offset, wrapping across the horizontal bounds. Each particle must be built with the
 * full constructor, then spawned, then updated once per frame, while ApplyFade on a layer shows or
 * hides every particle it owns. Static UV and scale tables are built by the first constructed
 * particle of each kind and shared by all later ones.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    //start generic small game particle class
    public class SGGrimParticle
    {
        /// <summary>
        /// Picks a random sprite from this type's slice of the shared tables, along with a base
        /// alpha of 0.1 to 0.4, a sway rate and a sway phase. It then writes position, a random Z
        /// rotation, scale and UV rect into the batch slot.
        /// </summary>
        public void Spawn(float fX, float fY, bool bInitialSpawn)
        {
            // The int overload of Random.Range excludes its maximum, so small particles draw
            // indices 0 to 11 and large ones draw 12 to 39 (12 + 28 - 1).
            m_nUVIndex = UnityEngine.Random.Range(m_nFirstUVSetup, m_nFirstUVSetup + TYPE_UV_SETUP_COUNT[m_nType]);
            // Update decrements this before testing it, so with a positive frame time a particle
            // respawns on the first frame it is above the top bound.
            m_fSpawnDelay = 0.0f;
            m_fBaseAlpha = UnityEngine.Random.Range(0.1f, 0.4f);

            m_fPingPongScaler = UnityEngine.Random.Range(0.2f, 0.8f);
            // A random starting phase keeps particles spawned together from swaying in step.
            m_fPendulumTimer = UnityEngine.Random.Range(0.0f, Mathf.PI);

            m_vPos.x = fX;
            m_vPos.y = fY;
            m_hInst.hTransitionData.vPosition = m_vPos;

            m_hInst.hTransitionData.qRotation = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(-180.0f, 180.0f));

            // Scale comes from the same index as the UV rect, so each sprite keeps its own size:
            // 16 for small, and 32, 48 or 64 for large.
            m_hInst.hTransitionData.vScale.x = l_hScaleArray[m_nUVIndex].x;
            m_hInst.hTransitionData.vScale.y = l_hScaleArray[m_nUVIndex].y;

            // Both the transform and the UV rect are pushed here because Update only pushes the
            // transform, and only while the particle is inside its bounds.
            GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hInst.nBatchID, m_hInst.nBatchIndex, true, m_hInst.hTransitionData);
            GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, l_hUVTilingArray[m_nUVIndex].x, l_hUVTilingArray[m_nUVIndex].y, l_hUVOffsetArray[m_nUVIndex].x, l_hUVOffsetArray[m_nUVIndex].y);

            // A first spawn starts hidden, so nothing shows until the layer's ApplyFade lifts it.
            // A respawn sets the fade level to full and starts a one-second fade-in that Update
            // counts down.
            if (bInitialSpawn)
            {
                ApplyFade(0.0f);
                m_fFadeInTimer = 0.0f;
            }
            else
            {
                ApplyFade(1.0f);
                m_fFadeInTimer = 1.0f;
            }
        }
        
        /// <summary>
        /// Values below 0.1 hide the particle and drop it from the
        /// batch; Update then skips it entirely, including respawn, until a later ApplyFade reaches
        /// the threshold.
        /// </summary>
        public void ApplyFade(float fValue)
        {
            // The fade value is remapped so that the 0.1 threshold maps to 0. For example, 0.55
            // becomes 0.5, and with a base alpha of 0.3 the batch alpha is 0.15.
            if(fValue < 0.1f)
            {
                m_fAlpha = 0.0f;
                m_bHidden = true;
                GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
            }
            else
            {
                m_bHidden = false;
                m_fAlpha = Mathf.Clamp01((fValue - 0.1f) / 0.90f);
                GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha * m_fBaseAlpha);
            }
        }

        /// <summary>
        /// Moves the logical position upward and draws it with a sine sway added on X. It respawns
        /// once the particle passes the top bound. Hidden particles are left untouched.
        /// </summary>
        public void Update(float fDeltaTime)
        {
            if(m_bHidden)
            {
                return;
            }

            // Small particles rise at 7.5 units per second of delta and large ones at 10, because
            // the speed of 10 is scaled by 0.75 or 1.0.
            m_vPos.y += GRIMPARTICLE_SPEED * TYPE_MOVEMENT_SCALER[m_nType] * fDeltaTime;

            // While above the top bound, the transform is not pushed, so the sprite stays at its
            // last drawn position until the respawn happens.
            if(m_vPos.y > m_fMaxY)
            {
                m_fSpawnDelay -= fDeltaTime;
                if(m_fSpawnDelay < 0.0f)
                {
                    // Respawns in the bottom band from the lower bound up to the lower bound plus
                    // the spawn height, at a random X across the full width.
                    Spawn(UnityEngine.Random.Range(m_fMinX, m_fMaxX), UnityEngine.Random.Range(m_fMinY, m_fMinY + m_fSpawnHeight), false);
                }
            }
            else
            {
                m_fPendulumTimer += fDeltaTime;
                // The sway period is 2π divided by the rate. A rate of 0.2 to 0.8 gives about 31
                // to 8 seconds.
                float fPendulumValue = Mathf.Sin(m_fPendulumTimer * m_fPingPongScaler);

                // The sway is applied only to the drawn position, and m_vPos.x never changes. The
                // amplitude is ±12 for small particles and ±16 for large ones.
                m_hInst.hTransitionData.vPosition.x = m_vPos.x + fPendulumValue * GRIMPARTICLE_HORIZONTAL_MOVEMENT * TYPE_MOVEMENT_SCALER[m_nType];
                m_hInst.hTransitionData.vPosition.y = m_vPos.y;

                GameUtils.BatchHandler.UpdateBatchTransitionData(m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);
            }

            // The fade-in multiplier is 1 minus the timer, clamped. The timer starts at 1, so
            // alpha ramps from near 0 to the full faded alpha over one second of delta.
            if(m_fFadeInTimer > 0.0f)
            {
                m_fFadeInTimer -= fDeltaTime;
                GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha * m_fBaseAlpha * Mathf.Clamp01(1.0f - m_fFadeInTimer));
            }
        }

        //private members
        private const int NUMBER_OF_UV_SETUPS = 40;
        /// <summary>
        /// Rise speed per unit of delta time, and the sway amplitude before the per-type scaler is
        /// applied.
        /// </summary>
        private const float GRIMPARTICLE_SPEED = 10.0f;
        private const float GRIMPARTICLE_HORIZONTAL_MOVEMENT = 16.0f;

        /// <summary>
        /// Type values index the two-entry per-type arrays, so only 0 and 1 are valid. Any other
        /// value indexes past them in Spawn and Update.
        /// </summary>
        public const int GRIMPARTICLE_TYPE_SMALL = 0;
        public const int GRIMPARTICLE_TYPE_LARGE = 1;
        public const int GRIMPARTICLE_TYPE_COUNT = 2;

        /// <summary>
        /// Set and cleared only by ApplyFade. While it is set, Update returns at once.
        /// </summary>
        private bool m_bHidden = false;
        private int m_nType;
        private int m_nUVIndex;
        /// <summary>
        /// The first index of this type's slice in the shared tables. It is set by the
        /// constructor's switch.
        /// </summary>
        private int m_nFirstUVSetup;
        private float m_fMinX;
        private float m_fMaxX;
        private float m_fMinY;
        private float m_fMaxY;
        private float m_fSpawnHeight = 0.0f;
        /// <summary>
        /// Always reset to 0 by Spawn. Update decrements it only while the particle is above the
        /// top bound.
        /// </summary>
        private float m_fSpawnDelay = 0.0f;
        /// <summary>
        /// Holds the remapped fade level from 0 to 1, and Spawn rerolls the base alpha. The batch
        /// receives their product, times the fade-in factor while that is running.
        /// </summary>
        private float m_fAlpha = 1.0f;
        private float m_fBaseAlpha = 1.0f;
        private float m_fFadeInTimer = 0.0f;
        private float m_fPendulumTimer = 0.0f;
        private float m_fPingPongScaler;

        /// <summary>
        /// The unswayed logical position. Its Z is never written, so it keeps the zero it starts
        /// with.
        /// </summary>
        private Vector3 m_vPos = Vector3.zero;

        /// <summary>
        /// The batch slot handle whose batch ID and index are passed to every BatchHandler call.
        /// </summary>
        private SGGameUtils.SGGameObject m_hInst;

        //static variables
        private static readonly int[] TYPE_UV_SETUP_COUNT = new int[2] { 12, 28 };
        /// <summary>
        /// Indexed by type. The counts 12 and 28 split the 40 table entries into 0 to 11 for small
        /// and 12 to 39 for large.
        /// </summary>
        private static readonly float[] TYPE_MOVEMENT_SCALER = new float[2] { 0.75f, 1.0f };

        /// <summary>
        /// Shared by all grim particles and filled once by the first full constructor. Each array
        /// has 40 entries indexed by m_nUVIndex.
        /// </summary>
        private static Vector2[] l_hScaleArray = null;
        private static Vector2[] l_hUVTilingArray = null;
        private static Vector2[] l_hUVOffsetArray = null;

        /// <summary>
        /// Cached on first construction by finding the "core" GameObject, so that object must exist
        /// before any particle is built.
        /// </summary>
        private static SGGameUtils GameUtils = null;
        
        //public methods
        public SGGrimParticle()
        {
        }

        /// <summary>
        /// Caches the utilities, builds the shared tables on first use, stores bounds and type, and
        /// creates this particle's batch object. Spawn must follow before the particle is visible.
        /// The parameterless constructor sets none of this.
        /// </summary>
        public SGGrimParticle(int nBatchID, int nType, float fMinX, float fMaxX, float fMinY, float fMaxY, float fSpawnHeight)
        {
            if (GameUtils == null)
            {
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }

            // Only the tiling array is checked, which works because all three tables are created
            // together in this block.
            if (SGGameLogic.SGGrimParticle.l_hUVTilingArray == null)
            {
                l_hScaleArray = new Vector2[NUMBER_OF_UV_SETUPS];
                l_hUVTilingArray = new Vector2[NUMBER_OF_UV_SETUPS];
                l_hUVOffsetArray = new Vector2[NUMBER_OF_UV_SETUPS];

                for(int i = 0; i < 12; i++)
                {
                    l_hScaleArray[i] = new Vector2(16.0f, 16.0f);
                }

                for (int i = 0; i < 12; i++)
                {
                    l_hUVTilingArray[i] = new Vector2(0.0325f, 0.0625f);
                }

                // Entries 0 to 3 form a row at V 0.5 stepping 0.0325 in U. For example, entry 2
                // has a U of 0.90875.
                for (int i = 0; i < 4; i++)
                {
                    l_hUVOffsetArray[i] = new Vector2(0.84375f + i * 0.0325f, 0.5f);
                }

                // Entries 4 to 11 form a column at U 0.96875 stepping 0.0625 in V. For example,
                // entry 11 has a V of 0.9375.
                for (int i = 4; i < 12; i++)
                {
                    l_hUVOffsetArray[i] = new Vector2(0.96875f, 0.5f + (i - 4) * 0.0625f);
                }

                // Entries 12 to 30 share a scale of 32 and the same tile size. Their offsets are
                // set by the grid below and by entries 28 to 30.
                for (int i = 12; i < 31; i++)
                {
                    l_hScaleArray[i] = new Vector2(32.0f, 32.0f);
                }

                for (int i = 12; i < 31; i++)
                {
                    l_hUVTilingArray[i] = new Vector2(0.0625f, 0.125f);
                }

                for (int i = 12; i < 28; i++)
                {
                    // Entries 12 to 27 form a 4-by-4 grid. For example, entry 17 is row 1, column
                    // 1, with an offset of 0.40625 and 0.625.
                    int iRowIndex = (i - 12) / 4;
                    int iColumnIndex = (i - 12) % 4;
                    l_hUVOffsetArray[i] = new Vector2(0.34375f + iColumnIndex * 0.0625f, 0.5f + iRowIndex * 0.125f);
                }

                l_hUVOffsetArray[28] = new Vector2(0.59375f, 0.5f);
                l_hUVOffsetArray[29] = new Vector2(0.59375f, 0.625f);
                l_hUVOffsetArray[30] = new Vector2(0.75f, 0.5f);

                // Entries 31 to 39 each get their own scale, tile size and offset, and some of
                // them are not square.
                l_hScaleArray[31] = new Vector2(48.0f, 48.0f);
                l_hScaleArray[32] = new Vector2(48.0f, 32.0f);
                l_hScaleArray[33] = new Vector2(48.0f, 48.0f);
                l_hScaleArray[34] = new Vector2(64.0f, 64.0f);
                l_hScaleArray[35] = new Vector2(48.0f, 48.0f);
                l_hScaleArray[36] = new Vector2(64.0f, 48.0f);
                l_hScaleArray[37] = new Vector2(48.0f, 48.0f);
                l_hScaleArray[38] = new Vector2(64.0f, 64.0f);
                l_hScaleArray[39] = new Vector2(64.0f, 48.0f);

                l_hUVTilingArray[31] = new Vector2(0.09375f, 0.1875f);
                l_hUVTilingArray[32] = new Vector2(0.09375f, 0.125f);
                l_hUVTilingArray[33] = new Vector2(0.09375f, 0.1875f);
                l_hUVTilingArray[34] = new Vector2(0.125f, 0.25f);
                l_hUVTilingArray[35] = new Vector2(0.09375f, 0.1875f);
                l_hUVTilingArray[36] = new Vector2(0.125f, 0.1875f);
                l_hUVTilingArray[37] = new Vector2(0.09375f, 0.1875f);
                l_hUVTilingArray[38] = new Vector2(0.125f, 0.25f);
                l_hUVTilingArray[39] = new Vector2(0.125f, 0.1875f);

                l_hUVOffsetArray[31] = new Vector2(0.25f, 0.8125f);
                l_hUVOffsetArray[32] = new Vector2(0.25f, 0.6875f);
                l_hUVOffsetArray[33] = new Vector2(0.25f, 0.5f);
                l_hUVOffsetArray[34] = new Vector2(0.59375f, 0.75f);
                l_hUVOffsetArray[35] = new Vector2(0.65625f, 0.5625f);
                l_hUVOffsetArray[36] = new Vector2(0.71875f, 0.8125f);
                l_hUVOffsetArray[37] = new Vector2(0.75f, 0.625f);
                l_hUVOffsetArray[38] = new Vector2(0.84375f, 0.75f);
                l_hUVOffsetArray[39] = new Vector2(0.84375f, 0.5625f);
                
            }

            m_nType = nType;

            m_fMinX = fMinX;
            m_fMaxX = fMaxX;
            m_fMinY = fMinY;
            m_fMaxY = fMaxY;

            m_fSpawnHeight = fSpawnHeight;

            // Only types 0 and 1 are handled. Any other type leaves the first index at its default
            // of 0.
            switch (m_nType)
            {
                case 0:
                    {
                        m_nFirstUVSetup = 0;
                        break;
                    }
                case 1:
                    {
                        m_nFirstUVSetup = 12;
                        break;
                    }
            }

            // The returned handle fixes this particle's batch and index for its whole lifetime.
            m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(nBatchID, Vector3.zero, new Vector3(0.0f, 0.0f, 1.0f), Vector3.zero, true, true);
        }
    };

    /// <summary>
    /// Owns a fixed array of grim particles, small ones first and large ones after, all sharing one
    /// batch and one set of bounds. Its methods forward to every particle in order.
    /// </summary>
    public class SGGrimParticleLayer
    {
        //private members
        const float BOUNDARY_PADDING_X = 32.0f;
        /// <summary>
        /// Passed as the spawn height, so grim respawns land in a band 64 units tall above the
        /// lower bound.
        /// </summary>
        const float RANDOM_SPAWN_HEIGHT = 64.0f;

        private int m_nParticleCount;

        private SGGrimParticle[] m_hParticleArray;

        private static SGDeviceSpecific DeviceSpecific;

        //public methods
        public SGGrimParticleLayer()
        {
        }

        /// <summary>
        /// The X bounds are the device half-width padded by 32 on each side. For example, a
        /// half-width of 480 gives -512 to 512. Particles first spawn anywhere inside the bounds,
        /// hidden until ApplyFade is called.
        /// </summary>
        public SGGrimParticleLayer(int nBatchID, float fMinY, float fMaxY, int nSmallCount, int nLargeCount)
        {
            if(DeviceSpecific == null)
            {
                // Cached once for all layers, so the "device" GameObject must exist before the
                // first layer is built.
                DeviceSpecific = (SGDeviceSpecific)(GameObject.Find("device").GetComponent("SGDeviceSpecific"));
            }

            float fMinX = -BOUNDARY_PADDING_X - DeviceSpecific.GAMESCENE_HALFWIDTH;
            float fMaxX = BOUNDARY_PADDING_X + DeviceSpecific.GAMESCENE_HALFWIDTH;

            m_nParticleCount = nSmallCount + nLargeCount;

            m_hParticleArray = new SGGrimParticle[m_nParticleCount];

            for (int i = 0; i < nSmallCount; i++)
            {
                m_hParticleArray[i] = new SGGrimParticle(nBatchID, SGGameLogic.SGGrimParticle.GRIMPARTICLE_TYPE_SMALL, fMinX, fMaxX, fMinY, fMaxY, RANDOM_SPAWN_HEIGHT);
            }

            int iOffset = nSmallCount;

            for (int i = 0; i < nLargeCount; i++)
            {
                m_hParticleArray[iOffset + i] = new SGGrimParticle(nBatchID, SGGameLogic.SGGrimParticle.GRIMPARTICLE_TYPE_LARGE, fMinX, fMaxX, fMinY, fMaxY, RANDOM_SPAWN_HEIGHT);
            }

            // Spawning happens after every particle is built, so the shared tables are guaranteed
            // to be ready.
            for (int i = 0; i < m_nParticleCount; i++)
            {
                m_hParticleArray[i].Spawn(UnityEngine.Random.Range(fMinX, fMaxX), UnityEngine.Random.Range(fMinY, fMaxY), true);
            }
        }

        /// <summary>
        /// Applies the same fade value to every particle. This is the only way the hidden state
        /// from the initial spawn is cleared.
        /// </summary>
        public void ApplyFade(float fValue)
        {
            for(int i = 0; i < m_nParticleCount; i++)
            {
                m_hParticleArray[i].ApplyFade(fValue);
            }
        }

        public void Update(float fDeltaTime)
        {
            for(int i = 0; i < m_nParticleCount; i++)
            {
                m_hParticleArray[i].Update(fDeltaTime);
            }
        }

    };
    //end generic, small game particle

    //start summer game particle
    public class SGSummerParticle
    {
        /// <summary>
        /// Rerolls the sprite, base alpha (0.4 to 1), sway rate (0.5 to 1.5), phase and rotation.
        /// It also sets a size and speed factor that depends on type.
        /// </summary>
        public void Spawn(float fX, float fY, bool bInitialSpawn)
        {
            // Small particles pick indices 0 to 4 and large ones pick 5 to 14, because the max of
            // the int Range is exclusive.
            m_nUVIndex = UnityEngine.Random.Range(m_nFirstUVSetup, m_nFirstUVSetup + TYPE_UV_SETUP_COUNT[m_nType]);
            m_fSpawnDelay = 0.0f;
            m_fBaseAlpha = UnityEngine.Random.Range(0.4f, 1.0f);

            m_fPingPongScaler = UnityEngine.Random.Range(0.5f, 1.5f);
            m_fPendulumTimer = UnityEngine.Random.Range(0.0f, Mathf.PI);

            m_vPos.x = fX;
            m_vPos.y = fY;
            m_hInst.hTransitionData.vPosition = m_vPos;

            // Small particles always use 0.5, while large ones get a random value from 0.75 to 1.
            switch(m_nType)
            {
                case 0:
                    m_fTypeScaleFactor = 0.5f;
                    break;
                case 1:
                    m_fTypeScaleFactor = UnityEngine.Random.Range(0.75f, 1.0f);
                    break;
            }

            m_hInst.hTransitionData.qRotation = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(-180.0f, 180.0f));

            // The drawn size is 32 times the factor, which gives 16 for small particles and 24 to
            // 32 for large ones.
            m_hInst.hTransitionData.vScale.x = m_hInst.hTransitionData.vScale.y = SUMMERPARTICLE_VISUAL_SIZE * m_fTypeScaleFactor;

            // This must come after the scale is set, because from here on the factor is a movement
            // factor. Small particles get 0.5 × 0.75 = 0.375, and large ones keep 0.75 to 1.
            m_fTypeScaleFactor *= TYPE_MOVEMENT_SCALER[m_nType];

            GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hInst.nBatchID, m_hInst.nBatchIndex, true, m_hInst.hTransitionData);
            GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, l_hUVTilingArray[m_nUVIndex].x, l_hUVTilingArray[m_nUVIndex].y, l_hUVOffsetArray[m_nUVIndex].x, l_hUVOffsetArray[m_nUVIndex].y);

            if (bInitialSpawn)
            {
                ApplyFade(0.0f);
                m_fFadeInTimer = 0.0f;
            }
            else
            {
                ApplyFade(1.0f);
                m_fFadeInTimer = 1.0f;
            }
        }

        /// <summary>
        /// Uses the same 0.1 threshold and remap as the grim particle's ApplyFade.
        /// </summary>
        public void ApplyFade(float fValue)
        {
            if(fValue < 0.1f)
            {
                m_fAlpha = 0.0f;
                m_bHidden = true;
                GameUtils.BatchHandler.InvalidateBatchData(m_hInst.nBatchID, m_hInst.nBatchIndex);
            }
            else
            {
                m_bHidden = false;
                m_fAlpha = Mathf.Clamp01((fValue - 0.1f) / 0.9f);
                GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha * m_fBaseAlpha);
            }
        }


        /// <summary>
        /// Adds the layer's parallax offset, then drifts the particle by two out-of-phase waves. It
        /// respawns the particle when it falls below the bounds and wraps it when it leaves either
        /// side.
        /// </summary>
        public void Update(float fDeltaTime, float fDeltaOffset)
        {
            if(m_bHidden)
            {
                return;
            }

            m_fPendulumTimer += fDeltaTime;
            float fPendulumValue = Mathf.Sin(m_fPendulumTimer * m_fPingPongScaler);
            float fPingPongValue = Mathf.Cos(m_fPendulumTimer * m_fPingPongScaler * 0.8f);

            m_vPos.x += fDeltaOffset;

            // With a negative speed, the X velocity ranges from 0.2 to 3.8 times -24 times the
            // factor. The particle therefore always moves left under its own drift, and only a
            // scroll offset can carry it right.
            m_vPos.x += SUMMERPARTICLE_SPEED * (2.0f + fPendulumValue * 1.8f) * m_fTypeScaleFactor * fDeltaTime;

            // The multiplier 0.5 + cos ranges from -0.5 to 1.5. With a factor of 1, Y velocity
            // runs from +12 to -36, so particles mostly sink and briefly lift.
            m_vPos.y += SUMMERPARTICLE_SPEED * (0.5f + fPingPongValue) * m_fTypeScaleFactor * fDeltaTime;

            // Falling below the bottom bound is checked before the side wraps. Respawns land in
            // the band from the top bound up to the top bound plus 64.
            if(m_vPos.y < m_fMinY)
            {
                m_fSpawnDelay -= fDeltaTime;
                if (m_fSpawnDelay < 0.0f)
                {
                    Spawn(UnityEngine.Random.Range(m_fMinX, m_fMaxX), UnityEngine.Random.Range(m_fMaxY, m_fMaxY+m_fSpawnHeight), false);
                }
            }
            else if(m_vPos.x < m_fMinX)
            {
                // Shifting by the full width keeps the horizontal overshoot while moving the
                // particle to the other side. Y, sprite and alpha are rerolled.
                Spawn(m_vPos.x + (m_fMaxX - m_fMinX), UnityEngine.Random.Range(m_fMinY, m_fMaxY), false);
                // Clearing the timer that Spawn set skips the fade-in, so a wrapped particle
                // appears at once at the full fade level.
                m_fFadeInTimer = 0.0f;
            }
            else if (m_vPos.x > m_fMaxX)
            {
                Spawn(m_vPos.x - (m_fMaxX - m_fMinX), UnityEngine.Random.Range(m_fMinY, m_fMaxY), false);
                m_fFadeInTimer = 0.0f;
            }
            else
            {
                m_hInst.hTransitionData.vPosition.x = m_vPos.x;                          
                m_hInst.hTransitionData.vPosition.y = m_vPos.y;

                GameUtils.BatchHandler.UpdateBatchTransitionData(m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);
            }

            if(m_fFadeInTimer > 0.0f)
            {
                m_fFadeInTimer -= fDeltaTime;
                GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha * m_fBaseAlpha * Mathf.Clamp01(1.0f - m_fFadeInTimer));
            }
        }

        //private members
        private const int NUMBER_OF_UV_SETUPS = 15;
        private const float SUMMERPARTICLE_VISUAL_SIZE = 32.0f;
        /// <summary>
        /// A negative speed makes the base drift leftward and downward.
        /// </summary>
        private const float SUMMERPARTICLE_SPEED = -24.0f;

        public const int SUMMERPARTICLE_TYPE_SMALL = 0;
        public const int SUMMERPARTICLE_TYPE_LARGE = 1;
        public const int SUMMERPARTICLE_TYPE_COUNT = 2;

        private bool m_bHidden = false;
        private int m_nType;
        private int m_nUVIndex;
        private int m_nFirstUVSetup;
        private float m_fMinX;
        private float m_fMaxX;
        private float m_fMinY;
        private float m_fMaxY;
        private float m_fSpawnHeight = 0.0f;
        private float m_fSpawnDelay = 0.0f;
        private float m_fAlpha = 1.0f;
        private float m_fBaseAlpha = 1.0f;
        private float m_fFadeInTimer = 0.0f;
        private float m_fPendulumTimer = 0.0f;
        private float m_fPingPongScaler;
        /// <summary>
        /// After Spawn this holds the movement factor, not the visual size factor.
        /// </summary>
        private float m_fTypeScaleFactor;

        private Vector3 m_vPos = Vector3.zero;

        private SGGameUtils.SGGameObject m_hInst;

        //static variables
        private static readonly int[] TYPE_UV_SETUP_COUNT = new int[2] { 5, 10 };
        /// <summary>
        /// Indexed by type, splitting the 15 table entries into 0 to 4 for small and 5 to 14 for
        /// large.
        /// </summary>
        private static readonly float[] TYPE_MOVEMENT_SCALER = new float[2] { 0.75f, 1.0f };

        /// <summary>
        /// There is no scale table here, because Spawn computes the size from the visual size and
        /// the type factor.
        /// </summary>
        private static Vector2[] l_hUVTilingArray = null;
        private static Vector2[] l_hUVOffsetArray = null;

        private static SGGameUtils GameUtils = null;

        public SGSummerParticle()
        {
        }

        /// <summary>
        /// Follows the same construction order as the grim particle. The shared tables are built on
        /// first use, and Spawn must be called before the particle is visible.
        /// </summary>
        public SGSummerParticle(int nBatchID, int nType, float fMinX, float fMaxX, float fMinY, float fMaxY, float fSpawnHeight)
        {
            if (GameUtils == null)
            {
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }

            if (SGGameLogic.SGSummerParticle.l_hUVTilingArray == null)
            {
                l_hUVTilingArray = new Vector2[NUMBER_OF_UV_SETUPS];
                l_hUVOffsetArray = new Vector2[NUMBER_OF_UV_SETUPS];

                for (int i = 0; i < 5; i++)
                {
                    l_hUVTilingArray[i] = new Vector2(0.015625f, 0.015625f);
                    // Small sprites form a row at V 0.046875 stepping 0.015625 in U. For example,
                    // entry 4 has a U of 0.078125.
                    l_hUVOffsetArray[i] = new Vector2(0.015625f + i * 0.015625f, 0.046875f);
                }

                for (int i = 0; i < 10; i++)
                {
                    l_hUVTilingArray[5 + i] = new Vector2(0.03125f, 0.03125f);
                    // Large sprites form a row at V 0.0625 stepping 0.03125 in U. For example,
                    // entry 14 (i = 9) has a U of 0.296875.
                    l_hUVOffsetArray[5 + i] = new Vector2(0.015625f + i * 0.03125f, 0.0625f);
                }
            }
        
            m_nType = nType;

            m_fMinX = fMinX;
            m_fMaxX = fMaxX;
            m_fMinY = fMinY;
            m_fMaxY = fMaxY;

            m_fSpawnHeight = fSpawnHeight;

            switch (m_nType)
            {
                case 0:
                    {
                        m_nFirstUVSetup = 0;
                        break;
                    }
                case 1:
                    {
                        m_nFirstUVSetup = 5;
                        break;
                    }
            }

            m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler(nBatchID, Vector3.zero, new Vector3(0.0f, 0.0f, 1.0f), Vector3.zero, true, true);
        }
    };

    /// <summary>
    /// Like the grim layer, but with wider padding of 64, and it scales the scroll delta by a
    /// parallax factor before passing it to each particle.
    /// </summary>
    public class SGSummerParticleLayer
    {
        //private members
        const float BOUNDARY_PADDING_X = 64.0f;
        const float RANDOM_SPAWN_HEIGHT = 64.0f;
        private float m_fParallaxScaler;

        private int m_nParticleCount;

        private SGSummerParticle[] m_hParticleArray;

        private static SGDeviceSpecific DeviceSpecific;
        //public methods
        public SGSummerParticleLayer()
        {
        }

        /// <summary>
        /// Small particles are built with type 0 and large ones with type 1. Every particle first
        /// spawns hidden somewhere inside the bounds.
        /// </summary>
        public SGSummerParticleLayer(int nBatchID, float fMinY, float fMaxY, float fParallaxScaler, int nSmallCount, int nLargeCount)
        {
            if(DeviceSpecific == null)
            {
                DeviceSpecific = (SGDeviceSpecific)(GameObject.Find("device").GetComponent("SGDeviceSpecific"));
            }

            float fMinX = -BOUNDARY_PADDING_X - DeviceSpecific.GAMESCENE_HALFWIDTH;
            float fMaxX = BOUNDARY_PADDING_X + DeviceSpecific.GAMESCENE_HALFWIDTH;

            m_fParallaxScaler = fParallaxScaler;

            m_nParticleCount = nSmallCount + nLargeCount;

            m_hParticleArray = new SGSummerParticle[m_nParticleCount];

            for (int i = 0; i < nSmallCount; i++)
            {
                m_hParticleArray[i] = new SGSummerParticle(nBatchID, 0, fMinX, fMaxX, fMinY, fMaxY, RANDOM_SPAWN_HEIGHT);
            }

            int iOffset = nSmallCount;

            for (int i = 0; i < nLargeCount; i++)
            {
                m_hParticleArray[iOffset + i] = new SGSummerParticle(nBatchID, 1, fMinX, fMaxX, fMinY, fMaxY, RANDOM_SPAWN_HEIGHT);
            }

            for (int i = 0; i < m_nParticleCount; i++)
            {
                m_hParticleArray[i].Spawn(UnityEngine.Random.Range(fMinX, fMaxX), UnityEngine.Random.Range(fMinY, fMaxY), true);
            }
        }

        public void ApplyFade(float fValue)
        {
            for(int i = 0; i < m_nParticleCount; i++)
            {
                m_hParticleArray[i].ApplyFade(fValue);
            }
        }

        public void Update(float fDeltaTime, float fDeltaScrollOffset)
        {
            // For example, a scroll delta of 10 with a scaler of 0.5 moves every particle 5 units
            // on X this frame, on top of its own drift.
            float fSummerParticleOffset = fDeltaScrollOffset * m_fParallaxScaler;

            for(int i = 0; i < m_nParticleCount; i++)
            {
                m_hParticleArray[i].Update(fDeltaTime, fSummerParticleOffset);
            }
        }

    };
    //end summer game particle

    //start summer fly class
    public partial class SGSummerFly
    {
        //private members
        const int NUMBER_OF_UV_SETUPS = 7;

        const float SUMMERFLY_VISUAL_SIZE = 16.0f;
        const float RANDOM_TARGET_TIME_THRESHOLD = 1.5f;

        private bool m_bHidden = false;
        private int m_nType;
        private int m_nUVIndex;
       
        private float m_fMinX;
        private float m_fMaxX;
  
        private float m_fSpawnHeight = 0.0f;
       
        private float m_fTargetLength;
        private float m_fCurrentLength;

        private float m_fCurrentRotation;
        private float m_fTargetRotationSpeed;
        private float m_fCurrentRotationSpeed;

        private SGGameUtils.SGGameObject m_hInst;
                      
        private static Vector2[] l_hUVTilingArray;
        private static Vector2[] l_hUVOffsetArray;

        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
    };

    public partial class SGRaaFireFly
    {
        /// <summary>
        /// Shifts the position and target with the scroll offset, wraps them across the width, and
        /// occasionally picks a new orbit radius and spin. It then eases the position toward a
        /// point circling the target.
        /// </summary>
        public void Update(float fDeltaTime, float fDeltaOffset)
        {
            if (m_bHidden)
            {
                return;
            }

            m_vPos.x += fDeltaOffset;
            // The target moves with the position, so scrolling does not pull the fly back toward
            // its old anchor.
            m_vTargetPos.x += fDeltaOffset;

            if (m_vPos.x < m_fMinX)
            {
                // Both points shift by the full width, which keeps their relative offset across
                // the wrap.
                m_vPos.x += (m_fMaxX - m_fMinX);
                m_vTargetPos.x += (m_fMaxX - m_fMinX);
            }
            else if (m_vPos.x > m_fMaxX)
            {
                m_vPos.x -= (m_fMaxX - m_fMinX);
                m_vTargetPos.x -= (m_fMaxX - m_fMinX);
            }         

            float fScalar = (Mathf.Sin(GameLogic.GetTotalGameTime()) + 1.0f) * 0.5f;

            m_fTimeSinceRandom += fDeltaTime;

            // Retargets after 2 seconds. Resetting the timer to -0.5 to 0 makes the next retarget
            // come 2 to 2.5 seconds later.
            if(m_fTimeSinceRandom > 2.0f)
            {
                m_fTimeSinceRandom = UnityEngine.Random.Range(-0.5f, 0.0f);
                m_fTargetLength = UnityEngine.Random.Range(96.0f, 256.0f);
                // The rotation speed is in degrees per unit of delta, because it feeds the Euler
                // angle below. Random.value lies in [0, 1], so the sign flips about half the time.
                m_fTargetRotationSpeed = UnityEngine.Random.Range(5.0f, 15.0f);

                if(UnityEngine.Random.value > 0.5f)
                {
                    m_fTargetRotationSpeed *= -1.0f;
                }
            }

            // A factor of delta × 0.5 eases slowly, about 0.8% per frame at 60 frames per second.
            // The clamp snaps straight to the target if delta is 2 or more.
            m_fCurrentLength = Mathf.Lerp(m_fCurrentLength, m_fTargetLength, Mathf.Clamp01(fDeltaTime * 0.5f));

            m_fCurrentRotationSpeed = Mathf.Lerp(m_fCurrentRotationSpeed, m_fTargetRotationSpeed, Mathf.Clamp01(fDeltaTime * 0.5f)); 
            m_fCurrentRotation += m_fCurrentRotationSpeed * fDeltaTime;
            
            // Rotating m_vDir about Z and scaling it by the current length gives a point on a
            // circle of that radius around the target.
            Vector3 vPath = Quaternion.Euler(0.0f, 0.0f, m_fCurrentRotation) * m_vDir * m_fCurrentLength;
            // The particle closes about 6.7% of the gap per frame at 60 frames per second. The
            // clamp stops a long frame from overshooting, and any delta of 0.25 or more snaps
            // straight to the point.
            m_vPos =  Vector3.Lerp(m_vPos, m_vTargetPos + vPath, Mathf.Clamp01(fDeltaTime * 4.0f));

            
            m_hInst.hTransitionData.vPosition.x = m_vPos.x;
            m_hInst.hTransitionData.vPosition.y = m_vPos.y;

            GameUtils.BatchHandler.UpdateBatchTransitionData(m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);

            
        }

    };

    //end summer fly class

}
