/*
 * Drives the scrolling fog and the drifting particles of the game scene. SGFogLayer and
 * SGCustomFogLayer each clone their mesh's material and load a fog texture picked by
 * DeviceSpecific.RETINATEXTUREMODE. Each frame they push scroll, time and flicker values into that
 * material. SGCustomFogLayer also keeps a static registry, so its static methods reach every
 * registered instance at once. SGRaaParticleLayer owns a fixed array of SGRaaParticle objects and
 * forwards fade and parallax-scaled scroll deltas to them, and each particle writes its transform,
 * UV frame and alpha straight into a batch slot. All fade handlers share one mapping: below 0.1
 * hides, otherwise alpha is (v - 0.1) / 0.9.
 */
using System;
using UnityEngine;
public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGFogLayer
	{
		/// <summary>
		/// Builds a fog layer from the scene object named env_fog_ plus the index, so index 1 binds
		/// env_fog_1. The scene lookup must resolve before the material is cloned and recolored,
		/// and the layer ends invisible through ApplyFade(0).
		/// </summary>
		public SGFogLayer (int nLayerIndex)
		{
			// Each reference is looked up only while still null, so later layers skip
			// GameObject.Find, but the core and device objects must exist on the first
			// construction.
			if (GameLogic == null) {
				GameLogic = (SGGameLogic)GameObject.Find ("core").GetComponent ("SGGameLogic");
			}
			if (GameUtils == null) {
				GameUtils = (SGGameUtils)GameObject.Find ("core").GetComponent ("SGGameUtils");
			}
			if (DeviceSpecific == null) {
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find ("device").GetComponent ("SGDeviceSpecific");
			}
			m_nLayerIndex = nLayerIndex;
			// Indexes 0 to 2 pick the parallax scaler. Layer 1's is negated, so its time-driven
			// drift runs the other way, while Update uses the absolute value for the scroll term.
			// Any other index leaves m_fParallaxScaler as it was.
			switch (m_nLayerIndex) {
			case 0:
				m_fParallaxScaler = LAYER_PARALLAX_SCALER [0] + 0.1f;
				break;
			
			case 1:
				m_fParallaxScaler = -LAYER_PARALLAX_SCALER [1] - 0.1f;
				break;

			case 2:
				m_fParallaxScaler = LAYER_PARALLAX_SCALER [5] + 0.4f;
				break;

			}
			m_hFogInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind ("env_fog_" + m_nLayerIndex);
			// Cloning the shared material gives this layer its own copy, so the per-layer SetFloat
			// calls in Update don't change every renderer using the original.
			m_hFogInst.hRenderer.sharedMaterial = m_hFogMaterial = (Material)GameObject.Instantiate (m_hFogInst.hRenderer.sharedMaterial);
			m_hFogMaterial.SetFloat ("_OffsetX", 0.0f);
			m_hFogMaterial.SetColor ("_BaseColor", Color.white);
			Texture hTexture = null;
			// OnResolutionChange repeats this same texture choice, so a later mode change can swap
			// the texture on the existing material.
			if (!DeviceSpecific.RETINATEXTUREMODE) {
				hTexture = (Texture)Resources.Load ("textures/fog", typeof(Texture));
			} else {
				hTexture = (Texture)Resources.Load ("textures/fog_retina", typeof(Texture));
			}
			m_hFogMaterial.mainTexture = hTexture;
			int nVertexCount = m_hFogInst.hMesh.vertexCount;
			Color[] clrColors = new Color[nVertexCount];
			// Red gets the index times 0.25, and green gets 0.25 for odd indexes and 0.75 for even
			// ones; this is written to every vertex, so layer 2 gets r 0.5, g 0.75. Blue and alpha
			// keep white's 1 here.
			float fRand = m_nLayerIndex * 0.25f;
			float fStatic = (m_nLayerIndex % 2 != 0) ? 0.25f : 0.75f;
			for (int i = 0; i < nVertexCount; i++) {
				clrColors [i] = Color.white;
				clrColors [i].r = fRand;
				clrColors [i].g = fStatic;
			}
			m_hFogInst.hMesh.colors = clrColors;
			// Starting at zero alpha disables the renderer until a fade of at least 0.1 arrives.
			ApplyFade (0.0f);
		}
		/// <summary>
		/// Clears the hidden flag and reapplies the stored alpha; if that is below 0.1 the renderer
		/// stays off.
		/// </summary>
		public void Show ()
		{
			m_bHidden = false;
			ApplyFade (m_fCurrentAlpha);
		}
		/// <summary>
		/// Only turns the renderer off and keeps m_fCurrentAlpha; while hidden, ApplyFade still
		/// records alpha but won't re-enable the renderer.
		/// </summary>
		public void Hide ()
		{
			m_bHidden = true;
			m_hFogInst.hRenderer.enabled = false;
		}
		/// <summary>
		/// Maps 0.1 to 1 onto 0 to 1, so a fade of 0.55 gives (0.55 - 0.1) / 0.9 = 0.5. Below 0.1
		/// the renderer is disabled even when not hidden, which also makes Update skip the layer.
		/// </summary>
		public void ApplyFade (float fValue)
		{
			if (fValue < 0.1f) {
				m_fCurrentAlpha = 0.0f;
				m_hFogInst.hRenderer.enabled = false;
				return;
			}
			m_fCurrentAlpha = Mathf.Clamp01 ((fValue - 0.1f) / 0.9f);
			if (!m_bHidden) {
				m_hFogInst.hRenderer.enabled = true;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor (m_hFogInst, m_fCurrentAlpha);
			}
		}
		public void OnResolutionChange ()
		{
			Texture hTexture = null;
			if (!DeviceSpecific.RETINATEXTUREMODE) {
				hTexture = (Texture)Resources.Load ("textures/fog", typeof(Texture));
			} else {
				hTexture = (Texture)Resources.Load ("textures/fog_retina", typeof(Texture));
			}
			m_hFogMaterial.mainTexture = hTexture;
		}
		public void Update (float fDeltaTime, float fDeltaOffset)
		{
			// The check runs before fDeltaOffset is added, so scroll distance that arrives while
			// the layer is hidden or disabled is not accumulated.
			if ((m_bHidden) || (!m_hFogInst.hRenderer.enabled)) {
				return;
			}
			m_fCurrentScrollOffsetX += fDeltaOffset;
			// The absolute scaler moves every layer's scroll term the same way, scaled by its
			// depth, while the signed scaler in the time term sets the drift direction.
			float fOffsetX = m_fCurrentScrollOffsetX * Mathf.Abs (m_fParallaxScaler);
			float fTextureOffset = GameLogic.GetTotalGameTime () * 0.02f * m_fParallaxScaler - fOffsetX / 1136.0f;
			// Dropping the integer part keeps only the fraction with its sign: 2.3 becomes 0.3 and
			// -1.25 becomes -0.25, so the offset stays within -1 to 1 however long the game runs.
			fTextureOffset -= (int)fTextureOffset;
			m_hFogMaterial.SetFloat ("_OffsetX", -fOffsetX);
			m_hFogMaterial.SetFloat ("_TotalTime", GameLogic.GetTotalGameTime () * m_fParallaxScaler);
			m_hFogMaterial.SetFloat ("_TextureOffset", fTextureOffset);
			// The flicker value is passed on unchanged; SGCustomFogLayer multiplies it by its own
			// color scaler instead.
			m_hFogMaterial.SetFloat ("_ColorScaler", GameLogic.GetGameDisturbanceFlickerValue ());
		}
	}
	/// <summary>
	/// Fog strip built from the pfFog resource under a given parent; unlike SGFogLayer it has no
	/// hidden flag and can be driven through the static registry below.
	/// </summary>
	public class SGCustomFogLayer
	{
		public SGCustomFogLayer ()
		{
			// Do not use!
		}
		/// <summary>
		/// Only Y, Z and Y scale are set on the transition data before it is copied into the
		/// transform and the initial transition values, so X comes from the prefab. bFlip rolls the
		/// strip 180 degrees about Z on top of the fixed 180 degree turn about Y.
		/// </summary>
		public SGCustomFogLayer (GameObject hParent, String sName, float fInitialTextureOffset, float fTimeScaler, float fY, float fZ, float fScaleY, float fBaseAlpha, Color clrBase, bool bFlip)
		{
			if (GameLogic == null) {
				GameLogic = (SGGameLogic)GameObject.Find ("core").GetComponent ("SGGameLogic");
			}
			if (GameUtils == null) {
				GameUtils = (SGGameUtils)GameObject.Find ("core").GetComponent ("SGGameUtils");
			}
			if (DeviceSpecific == null) {
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find ("device").GetComponent ("SGDeviceSpecific");
			}
			m_fBaseAlpha = fBaseAlpha;
			m_fTimeScaler = fTimeScaler;
			m_fInitialTextureOffset = fInitialTextureOffset;
			m_hFogInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource ("pfFog");
			m_hFogInst.hGameObject.name = sName;
			m_hFogInst.hTransform.parent = hParent.transform;
			m_hFogInst.hTransitionData.vPosition.y = fY;
			m_hFogInst.hTransitionData.vPosition.z = fZ;
			m_hFogInst.hTransitionData.vScale.y = fScaleY;
			m_hFogInst.hTransform.localScale = m_hFogInst.vTransitionInitialScale = m_hFogInst.hTransitionData.vScale;
			m_hFogInst.hTransform.localPosition = (m_hFogInst.vTransitionInitialPos = m_hFogInst.hTransitionData.vPosition);
			m_hFogInst.hTransform.localRotation = Quaternion.Euler (0.0f, 180.0f, (!bFlip) ? 0.0f : 180.0f);
			// Per-instance material copy, as in SGFogLayer, so each strip's base color and offsets
			// stay its own.
			m_hFogInst.hRenderer.sharedMaterial = m_hFogMaterial = (Material)GameObject.Instantiate (m_hFogInst.hRenderer.sharedMaterial);
			m_hFogMaterial.SetFloat ("_OffsetX", 0.0f);
			m_hFogMaterial.SetColor ("_BaseColor", clrBase);
			Texture hTexture = null;
			if (!DeviceSpecific.RETINATEXTUREMODE) {
				hTexture = (Texture)Resources.Load ("textures/fog", typeof(Texture));
			} else {
				hTexture = (Texture)Resources.Load ("textures/fog_retina", typeof(Texture));
			}
			m_hFogMaterial.mainTexture = hTexture;
			int nVertexCount = m_hFogInst.hMesh.vertexCount;
			Color[] clrColors = new Color[nVertexCount];
			// Unlike SGFogLayer, red and green are fixed here rather than derived from an index.
			float fRand = 0.25f;
			float fStatic = 0.75f;
			for (int i = 0; i < nVertexCount; i++) {
				clrColors [i] = Color.white;
				clrColors [i].r = fRand;
				clrColors [i].g = fStatic;
			}
			m_hFogInst.hMesh.colors = clrColors;
			// SET INITIAL PROPERTIES WITH ZERO ALPHA.
			ApplyFade (0.0f);
			// Only the first 16 instances join the registry. A later one logs an error and still
			// works when driven directly, but the static update, color and texture calls never
			// reach it.
			if (l_nInstanceCount < MAX_CUSTOMFOG_INSTANCES) {
				l_hInstanceArray [l_nInstanceCount++] = this;
			} else {
				Debug.LogError ("SGCustomFogLayer - Max instances reached.");
			}
		}
		private const int MAX_CUSTOMFOG_INSTANCES = 16;
		/// <summary>
		/// These references are shared by all instances and set by the first constructor; the
		/// static OnResolutionChange depends on DeviceSpecific having been set this way.
		/// </summary>
		private static SGGameLogic GameLogic = null;
		private static SGGameUtils GameUtils = null;
		private static SGDeviceSpecific DeviceSpecific = null;
		private float m_fTimeScaler = 1.0f;
		private float m_fColorScaler = 1.0f;
		private float m_fCurrentAlpha = 0.0f;
		/// <summary>
		/// Multiplies the mapped fade in ApplyFade, capping this strip's opacity.
		/// </summary>
		private float m_fBaseAlpha = 1.0f;
		/// <summary>
		/// Added after the offset is wrapped in Update, so the sum can fall outside -1 to 1.
		/// </summary>
		private float m_fInitialTextureOffset = 0.0f;
		/// <summary>
		/// ApplyDeltaOffset adds to this whether or not the renderer is enabled, unlike SGFogLayer.
		/// </summary>
		private float m_fCurrentScrollOffsetX = 0.0f;
		private Material m_hFogMaterial = null;
		private SGGameUtils.SGGameObject m_hFogInst = null;
		/// <summary>
		/// Count of registered instances; the loops stop here, so slots at and above it in
		/// l_hInstanceArray are never touched.
		/// </summary>
		private static int l_nInstanceCount = 0;
		private static SGGameLogic.SGCustomFogLayer[] l_hInstanceArray = new SGGameLogic.SGCustomFogLayer[MAX_CUSTOMFOG_INSTANCES];
		/// <summary>
		/// Same mapping as SGFogLayer, then scaled by base alpha, so fade 1.0 with base 0.5 gives
		/// vertex alpha 0.5. With no hidden flag, any fade of 0.1 or more enables the renderer.
		/// </summary>
		public void ApplyFade (float fValue)
		{
			if (fValue < 0.1f) {
				m_fCurrentAlpha = 0.0f;
				m_hFogInst.hRenderer.enabled = false;
				return;
			}
			m_hFogInst.hRenderer.enabled = true;
			m_fCurrentAlpha = Mathf.Clamp01 ((fValue - 0.1f) / 0.9f);
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor (m_hFogInst, m_fCurrentAlpha * m_fBaseAlpha);
		}
		public void ApplyDeltaOffset (float fDeltaOffset)
		{
			m_fCurrentScrollOffsetX += fDeltaOffset;
		}
		public void SetColorScaler (float fValue)
		{
			m_fColorScaler = fValue;
		}
		/// <summary>
		/// Same offset math as SGFogLayer, with m_fTimeScaler in place of the parallax scaler.
		/// Disabled instances skip the material writes but keep their accumulated offset.
		/// </summary>
		public void Update (float fDeltaTime)
		{
			if (!m_hFogInst.hRenderer.enabled) {
				return;
			}
			float fOffsetX = m_fCurrentScrollOffsetX * Mathf.Abs (m_fTimeScaler);
			float fTextureOffset = GameLogic.GetTotalGameTime () * 0.02f * m_fTimeScaler - fOffsetX / 1136.0f;
			fTextureOffset -= (int)fTextureOffset;
			m_hFogMaterial.SetFloat ("_OffsetX", -fOffsetX);
			m_hFogMaterial.SetFloat ("_TotalTime", GameLogic.GetTotalGameTime () * m_fTimeScaler);
			m_hFogMaterial.SetFloat ("_TextureOffset", m_fInitialTextureOffset + fTextureOffset);
			m_hFogMaterial.SetFloat ("_ColorScaler", m_fColorScaler * GameLogic.GetGameDisturbanceFlickerValue ());
		}
		/// <summary>
		/// Loads the texture once and assigns it to each registered instance's material.
		/// </summary>
		public static void OnResolutionChange ()
		{
			Texture hTexture = null;
			if (!DeviceSpecific.RETINATEXTUREMODE) {
				hTexture = (Texture)Resources.Load ("textures/fog", typeof(Texture));
			} else {
				hTexture = (Texture)Resources.Load ("textures/fog_retina", typeof(Texture));
			}
			for (int i = 0; i < l_nInstanceCount; i++) {
				l_hInstanceArray [i].m_hFogMaterial.mainTexture = hTexture;
			}
		}
		public static void SetAllInstanceColorScaler (float fValue)
		{
			for (int i = 0; i < l_nInstanceCount; i++) {
				l_hInstanceArray [i].SetColorScaler (fValue);
			}
		}
		/// <summary>
		/// Registered instances get their per-frame material update from here; an unregistered one
		/// needs its own Update call.
		/// </summary>
		public static void AllInstanceUpdate (float fDeltaTime)
		{
			for (int i = 0; i < l_nInstanceCount; i++) {
				l_hInstanceArray [i].Update (fDeltaTime);
			}
		}
	}
	/// <summary>
	/// Spreads a fixed set of particles across the scene width, padded by 64 on each side, and
	/// moves all of them by the same parallax-scaled scroll delta.
	/// </summary>
	public class SGRaaParticleLayer
	{
		public SGRaaParticleLayer ()
		{
			// Do not use!
		}
		public SGRaaParticleLayer (int nBatchID, float fMinY, float fMaxY, float fParallaxScaler, int nSmallCount, int nLargeCount)
		{
			if (DeviceSpecific == null) {
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find ("device").GetComponent ("SGDeviceSpecific");
			}
			// With a half width of 500 the X range is -564 to 564; particles leaving it wrap to
			// the other side in SGRaaParticle.Update.
			float fMinX = -SGRaaParticleLayer.BOUNDARY_PADDING_X - DeviceSpecific.GAMESCENE_HALFWIDTH;
			float fMaxX = SGRaaParticleLayer.BOUNDARY_PADDING_X + DeviceSpecific.GAMESCENE_HALFWIDTH;
			m_fParallaxScaler = fParallaxScaler;
			// Small particles fill the first nSmallCount slots and large ones the rest; type 0 or
			// 1 selects the UV group and size.
			m_nParticleCount = nSmallCount + nLargeCount;
			m_hParticleArray = new SGGameLogic.SGRaaParticle[m_nParticleCount];
			for (int i = 0; i < nSmallCount; i++) {
				m_hParticleArray [i] = new SGRaaParticle (nBatchID, 0, fMinX, fMaxX, fMinY, fMaxY, SGRaaParticleLayer.RANDOM_SPAWN_HEIGHT);
			}
			for (int i = 0; i < nLargeCount; i++) {
				m_hParticleArray [nSmallCount + i] = new SGRaaParticle (nBatchID, 1, fMinX, fMaxX, fMinY, fMaxY, SGRaaParticleLayer.RANDOM_SPAWN_HEIGHT);
			}
			// Initial spawns scatter over the whole band and stay hidden until the layer's first
			// ApplyFade of 0.1 or more.
			for (int i = 0; i < m_nParticleCount; i++) {
				m_hParticleArray [i].Spawn (UnityEngine.Random.Range (fMinX, fMaxX), UnityEngine.Random.Range (fMinY, fMaxY), true);
			}
		}
		public void ApplyFade (float fValue)
		{
			for (int i = 0; i < m_nParticleCount; i++) {
				m_hParticleArray [i].ApplyFade (fValue);
			}
		}
		public void Update (float fDeltaTime, float fDeltaScrollOffset)
		{
			// Scaling once here moves every particle in the layer by the same parallax amount; a
			// scaler of 0.5 turns a 10 unit scroll into 5.
			float fTypeOffset = fDeltaScrollOffset * m_fParallaxScaler;
			for (int i = 0; i < m_nParticleCount; i++) {
				m_hParticleArray [i].Update (fDeltaTime, fTypeOffset);
			}
		}
		private const float BOUNDARY_PADDING_X = 64.0f;
		private const float RANDOM_SPAWN_HEIGHT = 64.0f;
		private float m_fParallaxScaler = 1.0f;
		private int m_nParticleCount = 0;
		private SGGameLogic.SGRaaParticle[] m_hParticleArray = null;
		private static SGDeviceSpecific DeviceSpecific = null;
	}
	/// <summary>
	/// One batched quad that rises, sways sideways and respawns, writing its state straight into
	/// its batch slot.
	/// </summary>
	public class SGRaaParticle
	{
		public SGRaaParticle ()
		{
			// DO NOT USE!
		}
		public SGRaaParticle (int nBatchID, int nType, float fMinX, float fMaxX, float fMinY, float fMaxY, float fSpawnHeight)
		{
			if (GameUtils == null) {
				GameUtils = (SGGameUtils)GameObject.Find ("core").GetComponent ("SGGameUtils");
			}
			// The UV tables are static and built by the first constructor; slots 0 to 5 hold the
			// small frames and 6 to 11 the large ones.
			if (l_hUVTilingArray == null) {
				l_hUVTilingArray = new Vector2[SGRaaParticle.NUMBER_OF_UV_SETUPS];
				l_hUVOffsetArray = new Vector2[SGRaaParticle.NUMBER_OF_UV_SETUPS];
				// SMALL 6
				l_hUVTilingArray [0] = new Vector2 (0.015625f, 0.015625f); // 512 * 0.015625f = 8px size.
				l_hUVTilingArray [1] = new Vector2 (0.015625f, 0.015625f);
				l_hUVTilingArray [2] = new Vector2 (0.015625f, 0.015625f);
				l_hUVTilingArray [3] = new Vector2 (0.015625f, 0.015625f);
				l_hUVTilingArray [4] = new Vector2 (0.015625f, 0.015625f);
				l_hUVTilingArray [5] = new Vector2 (0.015625f, 0.015625f);
				// LARGE 6
				l_hUVTilingArray [6] = new Vector2 (0.03125f, 0.03125f); // 1024 * 0.03125f = 32px size.
				l_hUVTilingArray [7] = new Vector2 (0.03125f, 0.03125f);
				l_hUVTilingArray [8] = new Vector2 (0.03125f, 0.03125f);
				l_hUVTilingArray [9] = new Vector2 (0.03125f, 0.03125f);
				l_hUVTilingArray [10] = new Vector2 (0.03125f, 0.03125f);
				l_hUVTilingArray [11] = new Vector2 (0.03125f, 0.03125f);
				// SMALL 6
				l_hUVOffsetArray [0] = new Vector2 (0.109375f, 0.875f);
				l_hUVOffsetArray [1] = new Vector2 (0.140625f, 0.875f);
				l_hUVOffsetArray [2] = new Vector2 (0.171875f, 0.875f);
				l_hUVOffsetArray [3] = new Vector2 (0.203125f, 0.875f);
				l_hUVOffsetArray [4] = new Vector2 (0.390625f, 0.921875f);
				l_hUVOffsetArray [5] = new Vector2 (0.390625f, 0.890625f);
				// LARGE 6
				l_hUVOffsetArray [6] = new Vector2 (0.109375f, 0.90625f);
				l_hUVOffsetArray [7] = new Vector2 (0.15625f, 0.90625f);
				l_hUVOffsetArray [8] = new Vector2 (0.203125f, 0.90625f);
				l_hUVOffsetArray [9] = new Vector2 (0.25f, 0.90625f);
				l_hUVOffsetArray [10] = new Vector2 (0.296875f, 0.90625f);
				l_hUVOffsetArray [11] = new Vector2 (0.34375f, 0.90625f);
			}
			m_nType = nType;
			m_fMinX = fMinX;
			m_fMaxX = fMaxX;
			m_fMinY = fMinY;
			m_fMaxY = fMaxY;
			m_fSpawnHeight = fSpawnHeight;
			// Type 0 starts at UV slot 0 and type 1 at slot 6; any other type leaves
			// m_nFirstUVSetup at 0.
			switch (m_nType) {
			case 0:
				m_nFirstUVSetup = 0;
				break;

			case 1:
				m_nFirstUVSetup = 6;
				break;
			}
			// The returned nBatchIndex addresses this particle's slot in every later BatchHandler
			// call.
			m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler (nBatchID, Vector3.zero, new Vector3 (0.0f, 0.0f, 1.0f), Vector3.zero, true, true);
		}
		// PUBLIC
		public void Spawn (float fX, float fY, bool bInitialSpawn)
		{
			// The integer Random.Range excludes its upper bound, so small particles pick from 0 to
			// 5 and large ones from 6 to 11.
			m_nUVIndex = UnityEngine.Random.Range (m_nFirstUVSetup, m_nFirstUVSetup + SGRaaParticle.TYPE_UV_SETUP_COUNT [m_nType]);
			// With the delay at zero, a particle found above m_fMaxY respawns in that same Update
			// call, as long as fDeltaTime is positive.
			m_fSpawnDelay = 0.0f;
			m_fBaseAlpha = UnityEngine.Random.Range (0.3F, 1.0F);
			m_fPingPongScaler = UnityEngine.Random.Range (0.4f, 2.5F);
			// A random phase keeps particles spawned together from swaying in step.
			m_fPendulumTimer = UnityEngine.Random.Range (0.0F, Mathf.PI);
			m_vPos.x = fX;
			m_vPos.y = fY;
			m_hInst.hTransitionData.vPosition = m_vPos;
			switch (m_nType) {
			case 0:
				m_fTypeScaleFactor = 0.5f;
				break;

			case 1:
				m_fTypeScaleFactor = UnityEngine.Random.Range (0.75f, 1.0f);
				break;

			}
			m_hInst.hTransitionData.qRotation = Quaternion.Euler (0.0f, 0.0f, UnityEngine.Random.Range (-180.0f, 180.0f));
			// Visual size is 32 times the factor: 16 for small particles, 24 to 32 for large ones.
			m_hInst.hTransitionData.vScale.x = m_hInst.hTransitionData.vScale.y = SGRaaParticle.RAAPARTICLE_VISUAL_SIZE * m_fTypeScaleFactor;
			// TWEAK THE SPEED.
			m_fTypeScaleFactor *= SGRaaParticle.TYPE_MOVEMENT_SCALER [m_nType];
			// The factor was scaled for speed just above, so small particles now hold 0.375 and
			// large ones 0.75 to 1.0 for Update's speed and sway.
			GameUtils.BatchHandler.UpdateBatchPrecalcData (m_hInst.nBatchID, m_hInst.nBatchIndex, true, m_hInst.hTransitionData);
			GameUtils.BatchHandler.UpdateBatchUVData (m_hInst.nBatchID, m_hInst.nBatchIndex, l_hUVTilingArray [m_nUVIndex].x, l_hUVTilingArray [m_nUVIndex].y, SGRaaParticle.l_hUVOffsetArray [m_nUVIndex].x, l_hUVOffsetArray [m_nUVIndex].y);
			if (bInitialSpawn) {
				// First call to Spawn() happens before we upaded and applied fade to layers, ensure no initial fade in flickering is seen.
				ApplyFade (0.0f);
				m_fFadeInTimer = 0.0f;
			} else {
				// Later respawns get alpha 1 and a one second fade-in timer; the wrap paths in
				// Update reset that timer to 0 right after.
				ApplyFade (1.0f);
				m_fFadeInTimer = 1.0f;
			}
		}
		/// <summary>
		/// Below 0.1 the batch slot is invalidated and Update stops moving the particle. Otherwise
		/// alpha is remapped as in the fog layers and multiplied by the random base alpha, so fade
		/// 1.0 with base 0.4 gives 0.4.
		/// </summary>
		public void ApplyFade (float fValue)
		{
			if (fValue < 0.1f) {
				m_fAlpha = 0.0f;
				m_bHidden = true;
				GameUtils.BatchHandler.InvalidateBatchData (m_hInst.nBatchID, m_hInst.nBatchIndex);
				return;
			}
			m_bHidden = false;
			m_fAlpha = Mathf.Clamp01 ((fValue - 0.1f) / 0.9f);
			GameUtils.BatchHandler.UpdateBatchAlphaColor (m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha * m_fBaseAlpha);
		}
		public void Update (float fDeltaTime, float fDeltaOffset)
		{
			// Hidden particles neither move nor respawn until a fade of 0.1 or more arrives.
			if (m_bHidden) {
				return;
			}
			m_vPos.x += fDeltaOffset;
			// Rises RAAPARTICLE_SPEED times the factor per second, so a small particle at 0.375
			// climbs 3.75 units each second.
			m_vPos.y += SGRaaParticle.RAAPARTICLE_SPEED * m_fTypeScaleFactor * fDeltaTime;
			// Only one branch runs per frame, so a particle off the top is not wrapped sideways
			// that frame, and no batch transform is written on a respawn frame.
			if (m_vPos.y > m_fMaxY) {
				// SPAWN FROM BOTTOM
				m_fSpawnDelay -= fDeltaTime;
				if (m_fSpawnDelay < 0) {
					Spawn (UnityEngine.Random.Range (m_fMinX, m_fMaxX), UnityEngine.Random.Range (m_fMinY, m_fMinY + m_fSpawnHeight), false);
				}
			} else if (m_vPos.x < m_fMinX) {
				// WRAP RIGHT - ALWAYS
				Spawn (m_vPos.x + m_fMaxX - m_fMinX, UnityEngine.Random.Range (m_fMinY, m_fMaxY), false);
				// Wrapping keeps the overshoot: with bounds -100 and 100, x = -105 reappears at
				// -105 + 200 = 95. Zeroing the timer skips the fade-in block, so the wrapped
				// particle shows at full alpha at once.
				m_fFadeInTimer = 0.0f;
			} else if (m_vPos.x > m_fMaxX) {
				// WRAP LEFT - ALWAYS
				Spawn (m_vPos.x - m_fMaxX + m_fMinX, UnityEngine.Random.Range (m_fMinY, m_fMaxY), false);
				m_fFadeInTimer = 0.0f;
			} else {
				// The sway goes only into the batch position, while m_vPos keeps the unswayed
				// path. Its amplitude is 32 times the clamped factor, which is 12 units for a
				// small particle.
				m_fPendulumTimer += fDeltaTime;
				float fSinValue = Mathf.Sin (m_fPendulumTimer * m_fPingPongScaler);
				m_hInst.hTransitionData.vPosition.x = m_vPos.x + fSinValue * SGRaaParticle.RAAPARTICLE_HORIZONTAL_MOVEMENT * Mathf.Clamp01 (m_fTypeScaleFactor); //PINGPONG
				m_hInst.hTransitionData.vPosition.y = m_vPos.y;
				GameUtils.BatchHandler.UpdateBatchTransitionData (m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);
			}
			// Fades in over one second; with the timer at 0.75 the written alpha is a quarter of
			// m_fAlpha times the base alpha.
			if (m_fFadeInTimer > 0.0f) {
				// FLICKERING WORKAROUND
				m_fFadeInTimer -= fDeltaTime;
				GameUtils.BatchHandler.UpdateBatchAlphaColor (m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha * m_fBaseAlpha * Mathf.Clamp01 (1.0f - m_fFadeInTimer));
			}
		}
		// PRIVATE
		private const int NUMBER_OF_UV_SETUPS = 12;
		private const float RAAPARTICLE_VISUAL_SIZE = 32.0f;
		private const float RAAPARTICLE_SPEED = 10.0f;
		private const float RAAPARTICLE_HORIZONTAL_MOVEMENT = 32.0f;
		public const int RAAPARTICLE_TYPE_SMALL = 0;
		public const int RAAPARTICLE_TYPE_LARGE = 1;
		public const int RAAPARTICLE_TYPE_COUNT = 2;

		/// <summary>
		/// Both types get 12 / 2 = 6 UV frames.
		/// </summary>
		private static readonly int[] TYPE_UV_SETUP_COUNT = new int[] {
			SGRaaParticle.NUMBER_OF_UV_SETUPS / SGRaaParticle.RAAPARTICLE_TYPE_COUNT,
			SGRaaParticle.NUMBER_OF_UV_SETUPS / SGRaaParticle.RAAPARTICLE_TYPE_COUNT
		};
		/// <summary>
		/// Index 0 slows small particles, while index 1 leaves large ones at full speed.
		/// </summary>
		private static readonly float[] TYPE_MOVEMENT_SCALER = new float[] { 0.75f, 1.0f };
		private static Vector2[] l_hUVTilingArray = null;
		private static Vector2[] l_hUVOffsetArray = null;
		private static SGGameUtils GameUtils = null;
		private bool m_bHidden = false;
		private int m_nType = SGRaaParticle.RAAPARTICLE_TYPE_SMALL;
		private int m_nUVIndex = 0;
		private int m_nFirstUVSetup = 0;
		private float m_fMinX = 0.0f;
		private float m_fMaxX = 0.0f;
		private float m_fMinY = 0.0f;
		private float m_fMaxY = 0.0f;
		private float m_fAlpha = 1.0f;
		private float m_fSpawnHeight = 0.0f;
		private float m_fSpawnDelay = 0.0f;
		private float m_fFadeInTimer = 0.0f;
		private float m_fPendulumTimer = 0.0f;
		private float m_fPingPongScaler = 0.0f;
		private float m_fBaseAlpha = 1.0f;
		private float m_fTypeScaleFactor = 1.0f;
		private Vector3 m_vPos = Vector3.zero;
		private SGGameUtils.SGGameObject m_hInst = null; // WE NEED A SINGLE GAMEOBJECT INSTANCE PER PARTICLE.
	}
	public partial class SGRaaFireFly
	{
		public SGRaaFireFly ()
		{
			// DO NOT USE!
		}
		/// <summary>
		/// Creates one 16 by 16 batched quad per firefly and a one-entry UV table shared by all of
		/// them; fSpawnHeight becomes the target Y in Spawn.
		/// </summary>
		public SGRaaFireFly (int nBatchID, float fMinX, float fMaxX, float fSpawnHeight)
		{
			if (GameLogic == null) {
				GameLogic = (SGGameLogic)GameObject.Find ("core").GetComponent ("SGGameLogic");
			}
			if (GameUtils == null) {
				GameUtils = (SGGameUtils)GameObject.Find ("core").GetComponent ("SGGameUtils");
			}
			if (l_hUVTilingArray == null) {
				l_hUVTilingArray = new Vector2[SGRaaFireFly.NUMBER_OF_UV_SETUPS];
				l_hUVOffsetArray = new Vector2[SGRaaFireFly.NUMBER_OF_UV_SETUPS];
				l_hUVTilingArray [0] = new Vector2 (0.015625f, 0.015625f); // 512 * 0.015625f = 8px size.
				l_hUVOffsetArray [0] = new Vector2 (0.109375f, 0.875f);
			}
			m_fMinX = fMinX;
			m_fMaxX = fMaxX;
			m_fSpawnHeight = fSpawnHeight;
			m_hInst = GameUtils.GameObjectHandler.CreateSGGameObjectViaBatchHandler (nBatchID, Vector3.zero, new Vector3 (SGRaaFireFly.RAAFIREFLY_VISUAL_SIZE, SGRaaFireFly.RAAFIREFLY_VISUAL_SIZE, 1.0f), Vector3.zero, true, true);
		}
		// PUBLIC
		public void Spawn (float fX)
		{
			// Places the target at (fX, spawn height), shows the firefly at full alpha, and draws
			// fresh random length, rotation and rotation-speed values, each speed with a random
			// sign.
			m_nUVIndex = 0;
			m_vTargetPos.x = fX;
			m_vTargetPos.y = m_fSpawnHeight;
			ApplyFade (1.0f);
			GameUtils.BatchHandler.UpdateBatchUVData (m_hInst.nBatchID, m_hInst.nBatchIndex, l_hUVTilingArray [m_nUVIndex].x, l_hUVTilingArray [m_nUVIndex].y, SGRaaFireFly.l_hUVOffsetArray [m_nUVIndex].x, l_hUVOffsetArray [m_nUVIndex].y);
			m_fTimeSinceRandom = UnityEngine.Random.Range (-0.5f, 0.0f);
			m_fCurrentLength = UnityEngine.Random.Range (96.0f, 160.0f);
			m_fCurrentRotation = UnityEngine.Random.Range (-170.0f, 180.0f);
			m_fCurrentRotationSpeed = UnityEngine.Random.Range (5.0f, 15.0f);
			if (UnityEngine.Random.value > 0.5f) {
				m_fCurrentRotationSpeed *= -1.0f;
			}
			m_fTargetLength = UnityEngine.Random.Range (96.0f, 160.0f);
			m_fTargetRotationSpeed = UnityEngine.Random.Range (5.0f, 15.0f);
			if (UnityEngine.Random.value > 0.5f) {
				m_fTargetRotationSpeed *= -1.0f;
			}
			// The position is the target plus m_vDir, rotated by the current angle and scaled by
			// the current length.
			m_vPos = m_vTargetPos + Quaternion.Euler (0.0f, m_fCurrentRotation, 0.0f) * m_vDir * m_fCurrentLength;
		}
		/// <summary>
		/// Same threshold and mapping as SGRaaParticle but without a base alpha, so fade 1.0 writes
		/// alpha 1.
		/// </summary>
		public void ApplyFade (float fValue)
		{
			if (fValue < 0.1f) {
				m_fAlpha = 0.0f;
				m_bHidden = true;
				GameUtils.BatchHandler.InvalidateBatchData (m_hInst.nBatchID, m_hInst.nBatchIndex);
				return;
			}
			m_bHidden = false;
			m_fAlpha = Mathf.Clamp01 ((fValue - 0.1f) / 0.9f);
			GameUtils.BatchHandler.UpdateBatchAlphaColor (m_hInst.nBatchID, m_hInst.nBatchIndex, m_fAlpha);
		}
		// PRIVATE
		private const int NUMBER_OF_UV_SETUPS = 1;
		private const float RAAFIREFLY_VISUAL_SIZE = 16.0f;
		private const float RANDOM_TARGET_TIME_THRESHOLD = 2.0f;
		private static Vector2[] l_hUVTilingArray;
		private static Vector2[] l_hUVOffsetArray;
		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private bool m_bHidden = false;
		private int m_nType = SGRaaParticle.RAAPARTICLE_TYPE_SMALL;
		private int m_nUVIndex = 0;
		private float m_fMinX = 0.0f;
		private float m_fMaxX = 0.0f;
		private float m_fAlpha = 1.0f;
		private float m_fSpawnHeight = 0.0f;
		private float m_fTargetLength = 0.0f;
		private float m_fCurrentLength = 0.0f;
		private float m_fTimeSinceRandom = RANDOM_TARGET_TIME_THRESHOLD;
		private float m_fCurrentRotation = 0.0f;
		private float m_fTargetRotationSpeed = 0.0f;
		private float m_fCurrentRotationSpeed = 0.0f;
		private Vector3 m_vPos = Vector3.zero;
		private Vector3 m_vTargetPos = Vector3.zero;
		private Vector3 m_vDir = new Vector3 (0.0f, 1.0F, 0.0f);
		private SGGameUtils.SGGameObject m_hInst = null; // WE NEED A SINGLE GAMEOBJECT INSTANCE PER FIREFLY.
	}
}
