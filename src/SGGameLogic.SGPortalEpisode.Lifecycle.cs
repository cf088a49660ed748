/*
 * Drives the setup and teardown of the portal episode and answers queries about its current state.
 * The constructor caches the shared core components in static fields and builds the grim finale,
 * five puzzle objects and the portal music. Reset clears runtime values and calls ResetContent
 * only once LoadContent has built the scene objects. OnEpisodeBegin shows the portal world, loads
 * content and enters state 0. LoadState and SaveState keep the puzzle flags in profile slot 11.
 * The trigger helpers at the end send IDs 0 and 1 to the warp animation and IDs 2 to 10 to the
 * outro animation.
 */
using UnityEngine;

#pragma warning disable 219


public partial class SGGameLogic : MonoBehaviour
{

public partial class SGPortalEpisode : SGEpisode 
  {
	/// <summary>
	/// Array sizes for the portal content; the loops below use the literal values 5, 3 and 2, which
	/// must match these counts.
	/// </summary>
	private const int PORTAL_PUZZLE_COUNT = 5;
	private const int PORTAL_PLANET_COUNT = 5;
	private const int PORTAL_PARTICLE_COUNT = 48;
	private const int PORTAL_SPACELINE_COUNT = 5;
	private const int PORTAL_PLANET_MAX_VISIBLE = 3;
	private const int PORTAL_WARPTEXT_COUNT = 3;
	private const int PORTAL_OUTROTEXT_COUNT = 2;
	/// <summary>
	/// Depths used for the background, space and symbol layers; LoadContent sets z to 450, 440 and
	/// 430 to match.
	/// </summary>
	private const float PORTAL_BG_DEFAULT_Z = 450f;
	private const float PORTAL_SPACE_DEFAULT_Z = 440f;
	private const float PORTAL_SYMBOL_DEFAULT_Z = 430f;
	private const float PORTAL_PLANET_MIN_SPAWN_DELAY = 4f;
	private const float PORTAL_PLANET_MAX_SPAWN_DELAY = 8f;
	private const float PORTAL_CONSTELLATION_ROTATION_SPEED = -1f;
	private const float PORTAL_OUTRO_TOTALTIME = 18.2f;
	private const float PORTAL_OUTROTEXT_BASEALPHA = 0.6f;
	/// <summary>
	/// State values stored in m_nState; -1 (set in Reset) means not started and 6 means finished.
	/// </summary>
	private const int STATE_OpenPortal = 0;
	private const int STATE_PortalIntro = 1;
	private const int STATE_PortalPuzzle = 2;
	private const int STATE_PortalWarp = 3;
	private const int STATE_PortalTunnel = 4;
	private const int STATE_PortalOutro = 5;
	private const int STATE_Complete = 6;
	/// <summary>
	/// These aliases reuse the values of the states above, so each name here equals a state of a
	/// different name, e.g. STATE_OUTRO is 1, the same value as STATE_PortalIntro.
	/// </summary>
	private const int STATE_ACTIVE = STATE_OpenPortal;
	private const int STATE_OUTRO = STATE_PortalIntro;
	private const int STATE_WARP = STATE_PortalPuzzle;
	private const int STATE_WARP_PREP = STATE_PortalWarp;
	private const int STATE_WARP_ANIM = STATE_PortalTunnel;
	private const int STATE_OUTRO_ANIM = STATE_PortalOutro;
	private const int STATE_COMPLETE = STATE_Complete;
	/// <summary>
	/// Slots in m_hPortalItemArray: 0 is the background quad and 1 is the constellation mesh.
	/// </summary>
	private const int PORTALITEM_BG = 0;
	private const int PORTALITEM_CONSTELLATION = 1;
	private const int PORTALITEM_COUNT = 2;
	/// <summary>
	/// SWEEPER shares value 1 with the constellation slot, and MAX equals the item count of 2.
	/// </summary>
	private enum MATERIAL_INDEX { SWEEPER = PORTALITEM_CONSTELLATION, MAX = PORTALITEM_COUNT }
	private enum MATERIAL_ID { PORTAL_CORRIDOR_SCREEN_ANIMATED = SCENEMATERIAL_PORTAL_01, PORTAL_SPACE = SCENEMATERIAL_PORTAL_06 }
	/// <summary>
	/// Each trigger ID indexes m_hAnimationTriggerIndexTable; IDs 0 and 1 belong to the warp
	/// animation and IDs 2 to 10 belong to the outro animation.
	/// </summary>
	private const int ANIMTRIGGER_PORTALWARP_MUSIC = 0;
	private const int ANIMTRIGGER_PORTALWARP_FADEOUT = 1;
	private const int ANIMTRIGGER_PORTALOUTRO_TEXT_01 = 2;
	private const int ANIMTRIGGER_PORTALOUTRO_TEXT_02 = 3;
	private const int ANIMTRIGGER_PORTALOUTRO_TEXT_03 = 4;
	private const int ANIMTRIGGER_PORTALOUTRO_TEXT_04 = 5;
	private const int ANIMTRIGGER_PORTALOUTRO_TEXT_05 = 6;
	private const int ANIMTRIGGER_PORTALOUTRO_SPACE_BG = 7;
	private const int ANIMTRIGGER_PORTALOUTRO_WHITE_BG_FADEIN = 8;
	private const int ANIMTRIGGER_PORTALOUTRO_WHITE_BG_UVZOOM = 9;
	private const int ANIMTRIGGER_PORTALOUTRO_LOOP_VOLUME = 10;
	private const int ANIMTRIGGER_COUNT = 11;
	/// <summary>
	/// Static, so all instances share them; the constructor looks each one up only while it is
	/// still null.
	/// </summary>
	private static SGCoreLogic CoreLogic;
	private static SGGameLogic GameLogic;
	private static SGGameUtils GameUtils;
	private static SGDeviceSpecific DeviceSpecific;
	
	/// <summary>
	/// Index into m_hPortalPuzzleArray (0 to 4); it also sets the hint index and the cursor radius.
	/// </summary>
	private int m_nCurrentPuzzleIndex;
	private float m_fPortalTimeScaler;
	/// <summary>
	/// Reset restores these to their starting values; a flicker value of 1 is what
	/// GetPortalDisturbanceFlickerValue returns after a reset.
	/// </summary>
	private float m_fPortalColorScaler = 1f;
	private float m_fPortalFlickerTimer;
	private float m_fPortalFlickerValue = 1f;
	private float m_fPortalFlickerScaler = 1f;
	private float m_fPortalWorldShakeXTimer;
	private float m_fPortalWorldShakeYTimer;
	private float m_fPortalWorldShakeRotateTimer;
	private float m_fPortalWorldTargetRotation;
	private float m_fPortalWorldCurrentRotation;
	/// <summary>
	/// Per-planet working copies, indexed like m_hPortalPlanetArray; LoadContent creates them,
	/// seeds them from the readonly tables below, and UnloadContent sets them to null.
	/// </summary>
	private float[] m_hCurrentPlanetSpeedArray;
	private float[] m_hCurrentPlanetRotationArray;
	private float[] m_hCurrentPlanetSpawnDelayArray;
	private SGGrimFinale m_hGrimFinale;
	private SGSeamlessAudio m_hSeamlessPortalMusic;
	private SGPortalPuzzle[] m_hPortalPuzzleArray;
	private SGPortalParticle[] m_hPortalParticleArray;
	private SGPortalSpaceLine[] m_hPortalSpaceLineArray;
	private SGGameUI.SGTextRect[] m_hPortalWarpTextArray;
	private SGGameUI.SGTextRect[] m_hPortalOutroTextArray;
	private SGGameUtils.SGGameObject m_hPortalWarpBG;
	private SGGameUtils.SGGameObject m_hPortalOutroBG;
	private SGGameUtils.SGGameObject m_hPortalWarpSpace;
	private SGGameUtils.SGGameObject m_hPortalWorldInst;
	private SGGameUtils.SGGameObject[] m_hPortalItemArray;
	private SGGameUtils.SGGameObject[] m_hPortalPlanetArray;
	private SGGameUtils.SGGameObject[] m_hPortalSymbolArray;
	private SGGameUtils.SGTransitionData m_hCurrentTransitionData;
	private SGGameUtils.SGTransitionAnimation2D m_hPortalWarpTransitionAnim;
	private SGGameUtils.SGTransitionAnimation2D m_hPortalOutroTransitionAnim;
	private SGGameUtils.SGTransitionAnimation2D[] m_hPortalOutroTextTransitionAnimArray;
	/// <summary>
	/// Starting speed, rotation in degrees and spawn delay for each of the five planets, copied
	/// into the current arrays in LoadContent.
	/// </summary>
	private readonly float[] m_hInitialPlanetSpeedArray = new float[5] { 0f, 1.5f, 0f, 2f, -1f };
	private readonly float[] m_hInitialPlanetRotationArray = new float[5] { 32f, 0f, 33f, 0f, 18f };
	private readonly float[] m_hInitialPlanetSpawnDelayArray = new float[5] { 8f, 0f, 8f, 0f, 0f };
	/// <summary>
	/// -1 means no outro text has been chosen yet; Reset puts it back to -1.
	/// </summary>
	private int m_nCurrentOutroTextIndex = -1;
	/// <summary>
	/// Maps a trigger ID to the handle that RegisterAnimationTrigger returned; it exists only
	/// between LoadContent and UnloadContent.
	/// </summary>
	protected int[] m_hAnimationTriggerIndexTable;
    public SGPortalEpisode()
		{
            // The objects are found by name, so the "core" and "device" objects must exist when
            // the first episode instance is built.
            if (CoreLogic == null)
			{
                CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
			}
            if (GameLogic == null)
			{
                GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
            if (GameUtils == null)
			{
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
            if (DeviceSpecific == null)
			{
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}
            // Places the space batch at z 440, the same as PORTAL_SPACE_DEFAULT_Z.
            GameObject hPortalSpaceBatch = GameObject.Find("portalworld/spacebatch");
            hPortalSpaceBatch.transform.localPosition = new Vector3(0f, 0f, 440f);
            m_hPortalWorldInst = GameLogic.GetPortalWorldInstance();
            m_hGrimFinale = new SGGrimFinale();
            // The order of this array sets the meaning of m_nCurrentPuzzleIndex, so it also sets
            // the hint index 17+index and the cursor radius chosen by index.
            m_hPortalPuzzleArray = new SGPortalPuzzle[5];
            m_hPortalPuzzleArray[0] = new SGPortalShoot();
            m_hPortalPuzzleArray[1] = new SGPortalFaces();
            m_hPortalPuzzleArray[2] = new SGPortalIQ();
            m_hPortalPuzzleArray[3] = new SGPortalKosmo();
            m_hPortalPuzzleArray[4] = new SGPortalGoat();
            m_hSeamlessPortalMusic = new SGSeamlessAudio(MUSIC_PORTAL, 96f);
		}

    /// <summary>
    /// Clears runtime state only; scene objects stay loaded, and ResetContent runs only if they
    /// exist.
    /// </summary>
    public override void Reset()
		{
            // -1 makes IsEpisodeActive and IsEpisodeFinished both return false until GotoState
            // runs.
            m_nState = -1;
            m_nPuzzleFlags = 0;
            m_fStateTime = 0f;
            m_nCurrentPuzzleIndex = 0;
            m_fPortalTimeScaler = 0f;
            m_fPortalColorScaler = 1f;
            m_fPortalFlickerTimer = 0f;
            m_fPortalFlickerValue = 1f;
            m_fPortalFlickerScaler = 1f;
            m_fPortalWorldShakeXTimer = 0f;
            m_fPortalWorldShakeYTimer = 0f;
            m_fPortalWorldShakeRotateTimer = 0f;
            m_fPortalWorldTargetRotation = 0f;
            m_fPortalWorldCurrentRotation = 0f;
            m_nCurrentOutroTextIndex = -1;
            GameLogic.SetPortalWorldVisible(false);
            m_hGrimFinale.Reset();
            int i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalPuzzleArray[i].Reset();
			}
            m_hSeamlessPortalMusic.Stop();
            // Before LoadContent runs, or after UnloadContent, the content arrays are null, so
            // ResetContent must be skipped.
            if (m_bContentInitiated)
			{
                ResetContent();
			}
		}
        /// <summary>
        /// Hides every text, quad, item, planet and symbol, fades all particles to 0 and resets the
        /// space lines; it needs LoadContent to have filled all of these arrays.
        /// </summary>
        private void ResetContent()
		{
            m_hCurrentTransitionData.Reset();
            int i = 0;
            for ( ;i < 2; i++)
			{
                m_hPortalOutroTextArray[i].Hide();
			}
            i = 0;
            for ( ;i < 3; i++)
			{
                m_hPortalWarpTextArray[i].Hide();
			}
            m_hPortalWarpBG.hRenderer.enabled = false;
            m_hPortalOutroBG.hRenderer.enabled = false;
            m_hPortalWarpSpace.hRenderer.enabled = false;
            i = 0;
            for ( ;i < 2; i++)
			{
                m_hPortalItemArray[i].hRenderer.enabled = false;
			}
            i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalPlanetArray[i].hRenderer.enabled = false;
			}
            i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalSymbolArray[i].hRenderer.enabled = false;
			}
            i = 0;
            for ( ;i < PORTAL_PARTICLE_COUNT; i++)
			{
                m_hPortalParticleArray[i].ApplyFade(0f);
			}
            i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalSpaceLineArray[i].Reset();
			}
		}
    /// <summary>
    /// Reset runs first so that restored flags and any jump to the Complete state are applied to a
    /// clean state.
    /// </summary>
    public override void LoadState()
		{
            Reset();
            // With boot-loading on, content is built here; otherwise it waits for OnEpisodeBegin.
            if (DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
			{
                LoadContent();
			}
            // Reads the same profile slot (11) that SaveState writes.
            m_nPuzzleFlags = 
              CoreLogic.GameProfile.GetParam(11);
            // If the episode handler is past episode 7, the portal goes straight to state 6, so
            // IsEpisodeFinished returns true and IsPortalOpen stays true.
            if (GameLogic.EpisodeHandler.GetCurrentEpisode() > 7)
			{
                GotoState(6);
			}
		}
    public override void SaveState()
		{
            CoreLogic.GameProfile.SetParam(11, m_nPuzzleFlags);
		}
    public override void LoadContent()
		{
            // The guard lets OnEpisodeBegin call this on every start without building a second set
            // of objects.
            if (m_bContentInitiated)
			{
				return;
			}
            m_bContentInitiated = true;
            // The portal world's z is set to 0 while its children are created and parented, and
            // the cached depth is put back at the end of this method.
            GameObject portalWorldInst = GameObject.Find("portalworld");
            Vector3 vPosition = portalWorldInst.transform.localPosition;
            float fCachedDepth = vPosition.z;
            vPosition.z = 0f;
            portalWorldInst.transform.localPosition = vPosition;
            m_hGrimFinale.LoadContent();
            int i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalPuzzleArray[i].LoadContent();
			}
            m_hPortalParticleArray = new SGPortalParticle[PORTAL_PARTICLE_COUNT];
            i = 0;
            for ( ;i < PORTAL_PARTICLE_COUNT; i++)
			{
                m_hPortalParticleArray[i] = new SGPortalParticle();
			}
            m_hPortalSpaceLineArray = new SGPortalSpaceLine[5];
            i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalSpaceLineArray[i] = new SGPortalSpaceLine(i);
			}
            m_hPortalOutroTextArray = new SGGameUI.SGTextRect[2];
            i = 0;
            for ( ;i < 2; i++)
			{
                m_hPortalOutroTextArray[i] = new SGGameUI.SGTextRect();
                m_hPortalOutroTextArray[i].Init(0, 0, -1, 0, 42, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
			}
            m_hPortalWarpTextArray = new SGGameUI.SGTextRect[3];
            i = 0;
            for ( ;i < 3; i++)
			{
                m_hPortalWarpTextArray[i] = new SGGameUI.SGTextRect();
                m_hPortalWarpTextArray[i].Init(0, 0, -1, 0, 32, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
			}
            // Three quads from the same material resource; the outro background is taller and
            // turned 90 degrees about z, and the warp space sits one layer nearer at 440.
            m_hPortalWarpBG = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+25, new Vector3(0f, 0f, 450f), new Vector3(816f, 288f, 1f), Vector3.zero);
            m_hPortalOutroBG = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+25, new Vector3(0f, 0f, 450f), new Vector3(800f, 1168f, 1f), new Vector3(0f, 0f, 90f));
            m_hPortalWarpSpace = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+25, new Vector3(0f, 0f, 440f), new Vector3(336f, 264f, 1f), Vector3.zero);
            (m_hPortalWarpBG.hGameObject).name = "portalwarpbg";
            (m_hPortalOutroBG.hGameObject).name = "portaloutrobg";
            (m_hPortalWarpSpace.hGameObject).name = "portalwarpspace";
            // Only the two backgrounds, and the portal background item below, are switched to the
            // opaque material; the warp space keeps its own.
            GameLogic.SwitchToOpaqueMaterial(m_hPortalWarpBG);
            GameLogic.SwitchToOpaqueMaterial(m_hPortalOutroBG);
            m_hPortalWarpBG.hTransform.parent = m_hPortalWorldInst.hTransform;
            m_hPortalOutroBG.hTransform.parent = m_hPortalWorldInst.hTransform;
            m_hPortalWarpSpace.hTransform.parent = m_hPortalWorldInst.hTransform;
            // Maps each quad to a sub-rectangle of its texture through the four UV values.
            GameUtils.GameObjectHandler.SetPolygonUV(m_hPortalWarpBG.hMesh, 0.53125f, 0.1875f, 0.46875f, 0.5625f);
            GameUtils.GameObjectHandler.SetPolygonUV(m_hPortalWarpSpace.hMesh, 0.21875f, 0.171875f, 0.765625f, 0.8125f);
            m_hPortalItemArray = new SGGameUtils.SGGameObject[2];
            m_hPortalItemArray[0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+23, new Vector3(0f, 0f, 450f), new Vector3(1144f, 776f, 1f), Vector3.zero);
            (m_hPortalItemArray[0].hGameObject).name = "portalbg";
            m_hPortalItemArray[0].hTransform.parent = m_hPortalWorldInst.hTransform;
            // The chained assignment gives the local position and the transition start position
            // the same vector, so later transitions begin where the object was placed.
            m_hPortalItemArray[0].hTransitionData.vPosition.z = 450f;
            m_hPortalItemArray[0].hTransform.localPosition = m_hPortalItemArray[0].vTransitionInitialPos = m_hPortalItemArray[0].hTransitionData.vPosition;
            GameUtils.GameObjectHandler.SetPolygonUV(m_hPortalItemArray[0].hMesh, 1f, 0.4375f, 0f, 0f);
            GameLogic.SwitchToOpaqueMaterial(m_hPortalItemArray[0]);
            m_hPortalItemArray[1] = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("portal_base", "constellation", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hPortalItemArray[1].hTransform.parent = m_hPortalWorldInst.hTransform;
            m_hPortalItemArray[1].hTransitionData.vPosition.z = 440f;
            m_hPortalItemArray[1].hTransform.localPosition = m_hPortalItemArray[1].vTransitionInitialPos = m_hPortalItemArray[1].hTransitionData.vPosition;
            m_hCurrentPlanetSpeedArray = new float[5];
            m_hCurrentPlanetRotationArray = new float[5];
            m_hCurrentPlanetSpawnDelayArray = new float[5];
            // The loop below reads five entries, so this collection must return at least five
            // planets.
            m_hPortalPlanetArray = GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("portal_base", "planet", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            i = 0;
            for ( ;i < 5; i++)
			{
                m_hCurrentPlanetSpeedArray[i] = m_hInitialPlanetSpeedArray[i];
                m_hCurrentPlanetRotationArray[i] = m_hInitialPlanetRotationArray[i];
                m_hCurrentPlanetSpawnDelayArray[i] = m_hInitialPlanetSpawnDelayArray[i];
                m_hPortalPlanetArray[i].hTransform.parent = m_hPortalWorldInst.hTransform;
                m_hPortalPlanetArray[i].hTransitionData.vPosition.z = 440f;
                // Each planet starts at its table rotation, e.g. planet 0 at 32 degrees and planet
                // 4 at 18.
                m_hPortalPlanetArray[i].hTransform.localRotation = Quaternion.Euler(0f, 0f, m_hCurrentPlanetRotationArray[i]);
                m_hPortalPlanetArray[i].hTransform.localPosition = m_hPortalPlanetArray[i].vTransitionInitialPos = m_hPortalPlanetArray[i].hTransitionData.vPosition;
			}
            m_hPortalSymbolArray = new SGGameUtils.SGGameObject[5];
            m_hPortalSymbolArray[0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("portal_base", "symbol_raa", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hPortalSymbolArray[1] = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("portal_base", "symbol_horse", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hPortalSymbolArray[2] = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("portal_base", "symbol_myling", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hPortalSymbolArray[3] = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("portal_base", "symbol_raven", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            m_hPortalSymbolArray[4] = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("portal_base", "symbol_goat", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
            i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalSymbolArray[i].hTransform.parent = m_hPortalWorldInst.hTransform;
                m_hPortalSymbolArray[i].hTransitionData.vPosition.z = 430f;
                m_hPortalSymbolArray[i].hTransform.localPosition = m_hPortalSymbolArray[i].vTransitionInitialPos = m_hPortalSymbolArray[i].hTransitionData.vPosition;
			}
            // Shared transition data, cleared on each ResetContent call.
            m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
            m_hPortalWarpTransitionAnim = GameUtils.CreateSGTransitionAnimation2DViaResource("portal_transition", "warp");
            m_hPortalOutroTransitionAnim = new SGGameUtils.SGTransitionAnimation2D();
            // The outro animation is built in code, not from a resource, and its length of 18.2
            // equals PORTAL_OUTRO_TOTALTIME.
            m_hPortalOutroTransitionAnim.SetLength(18.2f);
            m_hPortalOutroTextTransitionAnimArray = new SGGameUtils.SGTransitionAnimation2D[2];
            m_hPortalOutroTextTransitionAnimArray[0] = GameUtils.CreateSGTransitionAnimation2DViaResource("message", "text01", "idle");
            m_hPortalOutroTextTransitionAnimArray[1] = GameUtils.CreateSGTransitionAnimation2DViaResource("message", "text02", "idle");
            // Eleven slots, one per ANIMTRIGGER ID; slot i stores the handle for the ID whose
            // value is i.
            m_hAnimationTriggerIndexTable = new int[11];
            // The two warp triggers cover 0 to 219 for the music and 209 to 219 for the fade-out,
            // so the fade-out overlaps the music trigger's end.
            m_hAnimationTriggerIndexTable[0] = m_hPortalWarpTransitionAnim.RegisterAnimationTrigger(0, 219);
            m_hAnimationTriggerIndexTable[1] = m_hPortalWarpTransitionAnim.RegisterAnimationTrigger(209, 219);
            // The four text triggers run back to back, each 122 long (52 to 174, 174 to 296, 296
            // to 418, 418 to 540); the fifth text covers 570 to 936.
            m_hAnimationTriggerIndexTable[2] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(52, 174);
            m_hAnimationTriggerIndexTable[3] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(174, 296);
            m_hAnimationTriggerIndexTable[4] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(296, 418);
            m_hAnimationTriggerIndexTable[5] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(418, 540);
            m_hAnimationTriggerIndexTable[6] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(570, 936);
            // The space background covers 0 to 540, the white fade-in follows from 540 to 708 and
            // the UV zoom from 708 to 936, so the three cover 0 to 936 without a gap.
            m_hAnimationTriggerIndexTable[7] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(0, 540);
            m_hAnimationTriggerIndexTable[8] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(540, 708);
            m_hAnimationTriggerIndexTable[9] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(708, 936);
            m_hAnimationTriggerIndexTable[10] = m_hPortalOutroTransitionAnim.RegisterAnimationTrigger(564, 912);
            // Both ranges are inclusive; UnloadContent unloads exactly the same two ranges.
            i = SFX_PORTAL_WARP;
            for ( ;i <= SFX_PORTALGOAT_CHANGE_05; i++)
			{
                GameUtils.AudioHandler.LoadAudio(i);
			}
            i = SFX_GRIMFINALE_CLUSTERCRUSH_01;
            for ( ;i <= SFX_GRIMFINALE_CLUSTERCRUSH_06; i++)
			{
                GameUtils.AudioHandler.LoadAudio(i);
			}
            vPosition.z = fCachedDepth;
            portalWorldInst.transform.localPosition = vPosition;
            // Leaves every newly created object hidden until the states show it.
            ResetContent();
		}
    public override void UnloadContent()
		{
            // Returns early if nothing is loaded or if boot-loading is on, so boot-loaded content
            // stays in memory for the whole session.
            if (!m_bContentInitiated || DeviceSpecific.QUALITYSETTINGS.BOOTLOAD_ALL_EPISODE_CONTENT())
			{
				return;
			}
            // Clearing the flag first makes Reset skip ResetContent, whose arrays are set to null
            // below.
            m_bContentInitiated = false;
            GameUtils.BatchHandler.ClearBatch(15);
            GameUtils.BatchHandler.ClearBatch(16);
            m_hGrimFinale.UnloadContent();
            int i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalPuzzleArray[i].UnloadContent();
			}
            // Particles and space lines are dropped without a Release call, while texts and scene
            // objects are released before their references are cleared.
            m_hPortalParticleArray = null;
            m_hPortalSpaceLineArray = null;
            i = 0;
            for ( ;i < 2; i++)
			{
                m_hPortalOutroTextArray[i].Release();
			}
            m_hPortalOutroTextArray = null;
            i = 0;
            for ( ;i < 3; i++)
			{
                m_hPortalWarpTextArray[i].Release();
			}
            m_hPortalWarpTextArray = null;
            m_hPortalWarpBG.Release();
            m_hPortalWarpBG = null;
            m_hPortalOutroBG.Release();
            m_hPortalOutroBG = null;
            m_hPortalWarpSpace.Release();
            m_hPortalWarpSpace = null;
            i = 0;
            for ( ;i < 2; i++)
			{
                m_hPortalItemArray[i].Release();
			}
            m_hPortalItemArray = null;
            m_hCurrentPlanetSpeedArray = null;
            m_hCurrentPlanetRotationArray = null;
            m_hCurrentPlanetSpawnDelayArray = null;
            i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalPlanetArray[i].Release();
			}
            m_hPortalPlanetArray = null;
            i = 0;
            for ( ;i < 5; i++)
			{
                m_hPortalSymbolArray[i].Release();
			}
            m_hPortalSymbolArray = null;
            m_hCurrentTransitionData = null;
            m_hPortalWarpTransitionAnim = null;
            m_hPortalOutroTransitionAnim = null;
            m_hAnimationTriggerIndexTable = null;
            m_hPortalOutroTextTransitionAnimArray = null;
            i = SFX_PORTAL_WARP;
            for ( ;i <= SFX_PORTALGOAT_CHANGE_05; i++)
			{
                GameUtils.AudioHandler.UnloadAudio(i);
			}
            i = SFX_GRIMFINALE_CLUSTERCRUSH_01;
            for ( ;i <= SFX_GRIMFINALE_CLUSTERCRUSH_06; i++)
			{
                GameUtils.AudioHandler.UnloadAudio(i);
			}
		}
    /// <summary>
    /// Order matters: the world must be visible and the content built before state 0 starts.
    /// </summary>
    public override void OnEpisodeBegin()
		{
            GameLogic.SetPortalWorldVisible(true);
            LoadContent();
            GotoState(0);
		}
    /// <summary>
    /// True for states 0 to 5; false before the first GotoState (-1) and once Complete (6).
    /// </summary>
    public override bool IsEpisodeActive()
		{
            return m_nState != -1 && m_nState < 6;
		}
    public override bool IsEpisodeFinished()
		{
            return m_nState == 6;
		}
    public override void OnResolutionChange()
		{
		}
    /// <summary>
    /// State 0 uses hint 16; every other state uses 17 plus the puzzle index, e.g. puzzle 2 gives
    /// 19.
    /// </summary>
    public override int GetCurrentHintScenarioIndex()
		{
            if (m_nState == 0)
			{
                return 16;
			}
            return 17+m_nCurrentPuzzleIndex;
		}
    public override void OnChangeActiveRoom(int nRoomIndex)
		{
		}
    public override void OnCompanionTransition(float fValue)
		{
		}
    /// <summary>
    /// True from state 1 onward, including Complete, so a finished episode counts as open.
    /// </summary>
    public bool IsPortalOpen()
		{
            return m_nState >= 1;
		}
    public bool IsPortalTunnelVisible()
		{
            // Shown through the whole tunnel state and for the outro while m_fStateTime is below
            // 9.
            return m_nState == 4 || (m_nState == 5 && m_fStateTime < 9f);
		}
    /// <summary>
    /// Returns false only for puzzles 0 to 2 in states 1 or 2 while the cursor is near the world
    /// origin; every other case returns true.
    /// </summary>
    public bool IsPortalDarkModeCursor()
		{
            bool bRetVal = true;
            if (m_nCurrentPuzzleIndex < 3 && (m_nState >= 1 && m_nState < 3))
			{
                // The mouse position is divided by the screen size and then mapped to world space.
                // The radius is 140 for puzzle 2 and 120 for puzzles 0 and 1, e.g. in puzzle 1,
                // state 2, a cursor at world (100, 0) is within 120, so the result is false.
                bRetVal = 
                  !GameLogic.IsPointsWithinRadius(0f, 0f, 
                  GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x / DeviceSpecific.SCREENWIDTH), 
                  GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y / DeviceSpecific.SCREENHEIGHT), 
                  (m_nCurrentPuzzleIndex >= 2) ? 140f : 120f);
			}
            return bRetVal;
		}
    /// <summary>
    /// Once the portal is open this is always false, whatever the grim finale reports.
    /// </summary>
    public bool IsClusterBehindMenu()
		{
            return !IsPortalOpen() && m_hGrimFinale.IsClusterBehindMenu();
		}
    /// <summary>
    /// Once the portal is open every cluster counts as destroyed, without asking the grim finale.
    /// </summary>
    public bool IsAnyClusterDestroyed()
		{
            return IsPortalOpen() || m_hGrimFinale.IsAnyClusterDestroyed();
		}
    public float GetPortalDisturbanceFlickerValue()
		{
            return m_fPortalFlickerValue;
		}
    /// <summary>
    /// Only state 0 (the grim finale phase) can be interacted with; every other state returns
    /// false.
    /// </summary>
    public override bool IsWorldPosInteractable(ref Vector3 vWorldPos)
		{
            switch (m_nState)
			{
            case 0:
                return m_hGrimFinale.IsWorldPosInteractable(vWorldPos.x, vWorldPos.y);
            default:
                break;
            }
            return false;
		}
    /// <summary>
    /// Each planet has its own open rotation window, and both bounds are exclusive, e.g. planet 0
    /// at 31 returns true but at 32 returns false, and any index outside 0 to 4 returns false.
    /// </summary>
    private bool CheckPlanetVisibility(int nIndex, float fRotation)
		{
            bool bRetVal = false;
            switch (nIndex)
			{
            case 0:
                bRetVal = fRotation > -15f && fRotation < 32f;
                break;
            case 1:
                bRetVal = fRotation > -41f && fRotation < 42f;
                break;
            case 2:
                bRetVal = fRotation > -9f && fRotation < 33f;
                break;
            case 3:
                bRetVal = fRotation > -54f && fRotation < 48f;
                break;
            case 4:
                bRetVal = fRotation > -25f && fRotation < 30f;
                break;
            default:
                break;
            }
            return bRetVal;
		}
    /// <summary>
    /// IDs 0 and 1 query the warp animation and IDs 2 to 10 query the outro animation; any other ID
    /// returns false. The handle table must exist, so this works only while content is loaded.
    /// </summary>
    private bool IsAnimationTriggerActive(int nID)
		{
            bool bRetVal = false;
            switch (nID)
			{
            case 0:
            case 1:
                bRetVal = 
                  m_hPortalWarpTransitionAnim.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
                break;
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
                bRetVal = 
                  m_hPortalOutroTransitionAnim.IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
                break;
            default:
                break;
            }
            return bRetVal;
		}
    /// <summary>
    /// Routed like IsAnimationTriggerActive and passes true as the second argument for both
    /// animations; an unknown ID returns false.
    /// </summary>
    private bool IsAnimationTriggerFinished(int nID)
		{
            bool bRetVal = false;
            switch (nID)
			{
            case 0:
            case 1:
                bRetVal = 
                  m_hPortalWarpTransitionAnim.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
                break;
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
                bRetVal = 
                  m_hPortalOutroTransitionAnim.IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
                break;
            default:
                break;
            }
            return bRetVal;
		}
    /// <summary>
    /// Routed the same way; an unknown ID returns 0 rather than throwing.
    /// </summary>
    private float GetAnimationTriggerInterpolator(int nID)
		{
            float fRetVal = 0f;
            switch (nID)
			{
            case 0:
            case 1:
                fRetVal = 
                  m_hPortalWarpTransitionAnim.GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
                break;
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
                fRetVal = 
                  m_hPortalOutroTransitionAnim.GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
                break;
            default:
                break;
            }
            return fRetVal;
		}
  }




}
