/*
 * Runs per-frame and transition behaviour for a future-box room layer and two kiln rooms with
 * their layers. The future-box layer eases a wheel rotation toward a target, plays tick and snap
 * sounds as the rotation crosses fixed bands, and, once any wheel reset has finished, plays an
 * outro animation that fades ambience and post-processing before requesting the box episode.
 * SGKilnInWoodsRoom and SGKilnInWoodsLayer zoom, black out and hide their content on front
 * transitions whose path starts or ends at room 27, and the room emits red smoke while its spawn
 * conditions hold. SGKilnInside fades four fog layers and forwards back transitions to eight
 * SGKilnInsideLayer instances, each placed at a fixed depth with its own shrink factor. Hidden
 * flags, transition flags and ambient values are held in fields and exposed through getters.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    //All other rooms
    public partial class SGFutureBoxRoomLayer : SGLayer
    {
        /// <summary>
        /// Order per frame: base update, hide parts 3 and 8, advance the outro if it may run, ease
        /// the wheel and play its sounds, then write the wheel rotation to parts 4 and 9 unless the
        /// outro animation owns their transforms.
        /// </summary>
        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            base.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);

            // Set after the base update, so these two renderers end every frame disabled whatever
            // the base update did to them.
            m_hPartArray[3].hRenderer.enabled = false;
            m_hPartArray[8].hRenderer.enabled = false;

            // The outro only advances once wheel reset mode has ended, so a wheel still turning
            // back to zero delays the animation clock.
            if (m_bBoxOutroInProgress && !m_bWheelResetMode)
            {              
                m_fBoxOutroAnimTime += fDeltaTime;

                // Walks the first 11 parts and skips those with no outro animation, so
                // m_hPartArray needs at least 11 entries.
                for (int i = 0; i < 11; i++)
                {
                    if (m_hBoxOutroTransitionAnimArray[i] != null)
                    {
                        m_hBoxOutroTransitionAnimArray[i].ApplyValues(m_fBoxOutroAnimTime, m_hCurrentTransitionData);

                        //for some objects, scale will set as x3 of its own scale (e.g. switch bottom, light magnet LB), hence a scale fix is needed.
                        m_hCurrentTransitionData.vScale.x = m_hCurrentTransitionData.vScale.x * m_hPartArray[i].hTransitionData.vScale.x;
                        // Z is copied from the part's own transition data, so the animation never
                        // changes a part's depth.
                        m_hCurrentTransitionData.vScale.y = m_hCurrentTransitionData.vScale.y * m_hPartArray[i].hTransitionData.vScale.y;
                        m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;
                        
                        m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
                        m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;                        
                        m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                    }
                }
                
                // Falls linearly from 1 to 0 over BOX_OUTRO_TOTALTIME; at half the total time the
                // woods ambience volume is 0.5, and it stays 0 once the time is past the total.
                float fBgndFadeValue = 1.0f - Mathf.Clamp01(m_fBoxOutroAnimTime / BOX_OUTRO_TOTALTIME);
                
                GameLogic.SetGameAudioVolume(MUSIC_AMBIENCE_WOODS, fBgndFadeValue);

                // One value drives the vignette, the colour correction and scene material colour
                // scaler 4, so all three fade together.
                float fPostProcessFadeValue = GetFutureBoxOutroFadeValue(); //fade with the animation
                GameLogic.ApplyVignetteFade(fPostProcessFadeValue);
                GameLogic.ApplyColorCorrectionFade(fPostProcessFadeValue);
                GameLogic.SetSceneMaterialColorScaler(4, fPostProcessFadeValue);

                // The request is made on every frame in which this branch runs with the elapsed
                // time past the total.
                if (m_fBoxOutroAnimTime > BOX_OUTRO_TOTALTIME)
                {
                    GameLogic.EpisodeHandler.RequestBoxEpisode();
                }
            }

            // Input is handled before the easing below, so whatever it sets is used in this
            // frame's rotation update.
            CalculateRotationBasedOnInput(fDeltaTime);

            //audio and wheel controlling
            if (!m_bTouchActive)
            {
                //wheel self rotates
                m_fTargetRotation -= fDeltaTime * m_fCurrentRotationSpeed;                                
                // Without touch the target drifts by the current speed and is then pulled toward
                // zero; at 60 fps the factor is about 0.13, so each frame closes roughly 13% of
                // the gap.
                m_fTargetRotation = Mathf.Lerp(m_fTargetRotation, 0.0f, Mathf.Clamp01(fDeltaTime * 8.0f));

                //wheel reset done
                if (m_bWheelResetMode && Mathf.Abs(m_fCurrentRotation) < 2.0f)                                     
                {                    
                    // Reset ends once the visible rotation is within 2 degrees of zero; if an
                    // outro is waiting, the open sound plays at that moment and the outro branch
                    // above starts on the next frame.
                    m_bWheelResetMode = false;
                    if (m_bBoxOutroInProgress)
                    {
                        GameLogic.PlayGameAudio(SFX_FUTUREBOX_OPEN);
                    }
                }                

                if (m_bWheelResetMode)
                {
                    // The 0.1 block is requested again on every frame of the reset, so vertical
                    // scrolling stays blocked until the wheel has returned.
                    GameLogic.RequestBlockOfVerticalScroll(0.1f);
                }
            }
            else
            {
                // Vertical scrolling is also blocked for as long as the wheel is being touched.
                GameLogic.RequestBlockOfVerticalScroll(0.1f);
            }

            // Speed decays at rate 4 while the visible rotation follows the target at rate 24, so
            // the wheel lags only slightly behind the target.
            m_fCurrentRotationSpeed = Mathf.Lerp(m_fCurrentRotationSpeed, 0.0f, Mathf.Clamp01(fDeltaTime * 4f));
            m_fCurrentRotation = Mathf.Lerp(m_fCurrentRotation, m_fTargetRotation, Mathf.Clamp01(fDeltaTime * 24.0f));

            //tick audio
            int nCurrentTickIndex = (int)(Mathf.Abs(m_fCurrentRotation) / 8.0f);
            // The tick band is the absolute rotation divided by 8, truncated: -20 gives band 2. A
            // tick plays each time the band changes, cycling through four sound IDs from
            // SFX_FUTUREBOX_ROTATE_01; moving from -5 to 5 stays in band 0 and plays nothing.
            if (m_nCurrentTickIndex != nCurrentTickIndex)
            {
                GameLogic.PlayGameAudio(SFX_FUTUREBOX_ROTATE_01 + m_nCurrentTickSoundIndex);
                m_nCurrentTickIndex = nCurrentTickIndex;
                m_nCurrentTickSoundIndex = (m_nCurrentTickSoundIndex + 1) % 4;
            }

            //snap audio
            int nCurrentSnapIndex = (int)(Mathf.Abs(m_fCurrentRotation) / WHEEL_CODE_SNAP_THRESHOLD);

            // Same band logic with WHEEL_CODE_SNAP_THRESHOLD as the band width, cycling through
            // eight snap sound IDs.
            if (m_nCurrentSnapIndex != nCurrentSnapIndex)
            {
                GameLogic.PlayGameAudio(SFX_FUTUREBOX_SNAP_01 + m_nCurrentSnapSoundIndex);
                m_nCurrentSnapIndex = nCurrentSnapIndex;
                m_nCurrentSnapSoundIndex = (m_nCurrentSnapSoundIndex + 1) % 8;
            }

            // Parts 4 and 9 get only a z rotation, and only while no outro runs or while the wheel
            // is resetting; during the outro animation the loop above sets their transforms.
            if (!m_bBoxOutroInProgress || m_bWheelResetMode)
            {
                Quaternion qNewRotation = Quaternion.Euler(0, 0, m_fCurrentRotation);
                m_hPartArray[4].hTransform.localRotation = qNewRotation;
                m_hPartArray[9].hTransform.localRotation = qNewRotation;
            }
        }
       
        /// <summary>
        /// In the first half of a back transition the layer shrinks and drops; past the half every
        /// item is hidden. Hidden layers are left untouched.
        /// </summary>
        public override void UpdateDuringBackTransition(float fTransitionValue, SGPath hPath)
        {
            if (m_bHidden) return;
            
            if (fTransitionValue <= 0.5f)
            {
                //fade
                m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1 - fTransitionValue * 0.2f;
                // Scale is 1 - t*0.2, so at t = 0.5 it is 0.9; y goes to the initial y minus t*32,
                // ending 16 below it at t = 0.5.
                m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

                //descend
                m_hLayerParent.hTransitionData.vPosition.y = m_hLayerParent.vTransitionInitialPos.y - fTransitionValue * 2.0f * 16.0f;
                m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

                ApplyTransitionCulling(hPath);

                // Set after the culling call, so parts 3 and 8 stay hidden whatever culling chose
                // for them.
                m_hPartArray[3].hRenderer.enabled = false;
                m_hPartArray[8].hRenderer.enabled = false;
            }
            else
            {
                for (int j = 0; j < m_nLayerItemCount; j++)
                {
                    m_hLayerItemArray[j].hRenderer.enabled = false;
                }

                // Records this frame as culled, since this branch disables every item itself
                // rather than calling ApplyTransitionCulling.
                m_nAppliedCullingFrameIndex = Time.frameCount;
            }
        }

        /// <summary>
        /// Empty override: front transitions leave this layer as it is and skip the base behaviour.
        /// </summary>
        public override void UpdateDuringFrontTransition(float fTransitionValue, SGPath hPath)
        {

        }
    }
    //In Woods rooms

    public class SGKilnInWoodsRoom : SGRoom
    {
        //private constants
        private const float KILN_REDSMOKE_TIME_BETWEEN_SPAWN = 0.4f;
       
        //private variables
        private bool m_bKilnInWoodsRoomHidden = true;
        /// <summary>
        /// True while a front transition touching room 27 is updating this room; cleared on
        /// completion, on reset and on unrelated transitions.
        /// </summary>
        private bool m_bKilnInWoodsTransitionInProgress = false;
        /// <summary>
        /// Written as the red smoke effect alpha: 1 when the room is shown, 0 when hidden, and in
        /// between during a fade.
        /// </summary>
        private float m_fKilnInWoodsTransitionAmbientColor = 0;
        /// <summary>
        /// Starts at the full interval, so the first frame that meets the spawn conditions with a
        /// positive delta spawns smoke at once.
        /// </summary>
        private float m_fTimeSinceKilnRedSmokeSpawn = KILN_REDSMOKE_TIME_BETWEEN_SPAWN;
        /// <summary>
        /// Kiln item whose world position anchors the smoke spawns.
        /// </summary>
        private SGGameUtils.SGGameObject m_hKilnInst;

        //public methods
        public SGKilnInWoodsRoom() {}

        /// <summary>
        /// Builds a four-layer room under "gameworld" from layer indices 2 to 5, with array slot 1
        /// as the boundary layer and slot 3 as the foreground, then starts hidden.
        /// </summary>
        public SGKilnInWoodsRoom(int nEnvType, int nBgndType, int nRoomIndex) 
        {
            if (GameLogic == null) GameLogic = GameObject.Find("core").GetComponent("SGGameLogic") as SGGameLogic;
            if (GameUtils == null) GameUtils = GameObject.Find("core").GetComponent("SGGameUtils") as SGGameUtils;

            GameObject hGameObjectWorld = GameObject.Find("gameworld");

            m_nEnvType = nEnvType;
            m_nBgndType = nBgndType;
            m_nRoomIndex = nRoomIndex;
            m_nLayerCount = 4;
            m_nBoundaryLayerIndex = 1;
            m_nForegroundLayerIndex = 3;
            // Converts the global room index to a 1-based number within its environment; an index
            // two above the environment's offset gives "02" in the object name.
            int nRoomIndex0Based = m_nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[m_nEnvType];
            m_hRoomParent = GameUtils.GameObjectHandler.CreateSGGameObject(ENV_PREFIX_TABLE[m_nEnvType] + ((nRoomIndex0Based + 1).ToString("d2")));
            m_hRoomParent.hTransform.parent = hGameObjectWorld.transform;

            m_hLayerArray = new SGLayer[m_nLayerCount];
            m_hLayerArray[0] = new SGKilnInWoodsLayer(nEnvType, nRoomIndex, 2, m_hRoomParent);
            m_hLayerArray[1] = new SGKilnInWoodsLayer(nEnvType, nRoomIndex, 3, m_hRoomParent);
            m_hLayerArray[2] = new SGKilnInWoodsLayer(nEnvType, nRoomIndex, 4, m_hRoomParent);
            m_hLayerArray[3] = new SGKilnInWoodsLayer(nEnvType, nRoomIndex, 5, m_hRoomParent);

            // Looked up after all four layers exist, so the search can reach the layer that holds
            // the kiln.
            m_hKilnInst = GetLayerItem("layer4_kiln");
           
            Hide();
        }

        /// <summary>
        /// Puts the room straight into its end state without animation and writes the matching
        /// smoke alpha.
        /// </summary>
        public override void Reset(bool bHidden)
        {
            m_bKilnInWoodsRoomHidden = bHidden;
            m_bKilnInWoodsTransitionInProgress = false;
            m_fKilnInWoodsTransitionAmbientColor = !bHidden ? 1 : 0;

            GameLogic.EffectHandler.ApplyEffectTypeAlpha(SGEffectHandler.EFFECTID_KILN_REDSMOKE, m_fKilnInWoodsTransitionAmbientColor);
        }

        public override void Show()
        {
            base.Show();
            // Counts as hidden unless the active room index is 9.
            m_bKilnInWoodsRoomHidden = !(GameLogic.GetActiveRoomIndex() == 9);
        }

        public bool IsKilnInWoodsRoomHidden()
        {
            return m_bKilnInWoodsRoomHidden;
        }

        public bool IsKilnInWoodsTransitionInProgress()
        {
            return m_bKilnInWoodsTransitionInProgress;
        }

        public float GetKilnInWoodsTransitionAmbientColor()
        {
            return m_fKilnInWoodsTransitionAmbientColor;
        }

        public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
        {
            base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);

            m_bKilnInWoodsRoomHidden = bHide;
            m_bKilnInWoodsTransitionInProgress = false;

            // Ambient value and smoke alpha are only reset when room 27 becomes active; other
            // completions keep the last values.
            if (nPendingActiveRoomIndex == 27)
            {
                m_fKilnInWoodsTransitionAmbientColor = !bHide ? 1 : 0;

                GameLogic.EffectHandler.ApplyEffectTypeAlpha(SGEffectHandler.EFFECTID_KILN_REDSMOKE, m_fKilnInWoodsTransitionAmbientColor);
            }
        }

        public override void UpdateDuringFrontTransition(float fTransitionValue, SGPath hPath)
        {
            // The transition counts as related when the current path or its destination path is in
            // room 27; GetDestPath must return a path.
            bool bRelatedToKilnInWoodsRoom = (hPath.GetRoomIndex() == 27) || (hPath.GetDestPath().GetRoomIndex() == 27);

            base.UpdateDuringFrontTransition(fTransitionValue, hPath);

            if (bRelatedToKilnInWoodsRoom)
            {
                m_bKilnInWoodsTransitionInProgress = true;
                m_bKilnInWoodsRoomHidden = fTransitionValue >= 0.5f;
                // Hidden switches at t = 0.5, while the ambient value falls from 1 to 0 over the
                // first 0.3: at t = 0.15 it is 0.5, and from t = 0.3 it is 0.
                m_fKilnInWoodsTransitionAmbientColor = 1.0f - Mathf.Clamp01(fTransitionValue / 0.3f);
            }
            else
            {
                // Unrelated transitions leave the room visible at full ambient.
                m_bKilnInWoodsRoomHidden = false;
                m_bKilnInWoodsTransitionInProgress = false;
                m_fKilnInWoodsTransitionAmbientColor = 1;
            }

            // Smoke alpha is written on every call, in both branches.
            GameLogic.EffectHandler.ApplyEffectTypeAlpha(SGEffectHandler.EFFECTID_KILN_REDSMOKE, m_fKilnInWoodsTransitionAmbientColor);
        }

        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            base.Update(fDeltaTime, fScrollOffset, fDeltaScrollOffset);


            //spawn smoke
            if (!m_bKilnInWoodsTransitionInProgress && fScrollOffset > 3600.0f && GameLogic.EpisodeHandler.IsMylingTearsVisible() && !GameLogic.EpisodeHandler.IsKilnMylingFound())
            {
                // Time only builds up while every condition holds: no kiln transition, scroll
                // offset past 3600, myling tears visible and the kiln myling not yet found.
                m_fTimeSinceKilnRedSmokeSpawn += fDeltaTime;

                if (m_fTimeSinceKilnRedSmokeSpawn > KILN_REDSMOKE_TIME_BETWEEN_SPAWN)
                {
                    m_fTimeSinceKilnRedSmokeSpawn = 0;
                    // Spawns at the kiln's world position shifted 64 right, with up to 12 units of
                    // random horizontal spread, and 146 up.
                    GameLogic.EffectHandler.SpawnEffect(SGEffectHandler.EFFECTID_KILN_REDSMOKE, m_hKilnInst.hTransform.position.x + 64 + UnityEngine.Random.Range(-12.0f, 12.0f), m_hKilnInst.hTransform.position.y + 146, 0.6f);
                }
            }
        }
    }    
    
    /// <summary>
    /// Layer that replaces the base front-transition animation with a zoom and blackout when the
    /// transition involves room 27.
    /// </summary>
    public class SGKilnInWoodsLayer : SGLayer
    {
        //public methods
        public SGKilnInWoodsLayer() {}

        public SGKilnInWoodsLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent) : base(nEnvType, nRoomIndex, nLayerIndex, hParent) {}

        /// <summary>
        /// Related transitions: for t below 0.5 the layer moves down and grows while item colours
        /// fade to black; from 0.5 every item is hidden.
        /// </summary>
        public override void UpdateDuringFrontTransition(float fTransitionValue, SGPath hPath)
        {
            //only relevant to room kiln, current room and the path to it
            bool bRelatedToKilnInWoodsRoom = (hPath.GetRoomIndex() == 27) || (hPath.GetDestPath().GetRoomIndex() == 27);

            // Unrelated paths use the base animation, which runs before the hidden check below.
            if (!bRelatedToKilnInWoodsRoom)
            {
                base.UpdateDuringFrontTransition(fTransitionValue, hPath);
                return;
            }

            if (m_bHidden) return;
            
            if (fTransitionValue < 0.5f)
            {
                // Y goes to -256*t and scale to 1 + 2t, so at t = 0.5 the layer sits 128 down at
                // double size.
                m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * -256.0f;
                m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;
                
                m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1 + fTransitionValue * 2.0f;
                m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

                ApplyTransitionCulling(hPath);

                // Colour is 1 at t = 0, 0.5 at t = 0.15 and black from t = 0.3.
                float fBlackOutValue = 1.0f - Mathf.Clamp01(fTransitionValue / 0.3f);

                for (int i = 0; i < m_nLayerItemCount; i++)
                {
                    // Bit 8 marks items that have been given a fade colour; they keep being
                    // updated after culling turns them off, so their colour tracks the fade
                    // instead of keeping the last value written while visible.
                    if (m_hLayerItemArray[i].hRenderer.enabled || (m_hLayerItemFlags[i] & 8) != 0)
                    {
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLayerItemArray[i], fBlackOutValue);
                        m_hLayerItemFlags[i] |= 8;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_nLayerItemCount; i++)
                {
                    m_hLayerItemArray[i].hRenderer.enabled = false;
                }

                m_nAppliedCullingFrameIndex = Time.frameCount;
            }

            // Continuous item rotation runs in both halves of a related transition, but not for
            // hidden layers.
            ApplyItemContinuousRotation();
        }
    }
   
    //Kiln insides

    public class SGKilnInside : SGRoom
    {
        //private constants
        private const int KILNINSIDE_FOG_TOTALCOUNT = 4;

        //private variables
        private bool m_bKilnInsideTransitionInProgress;
        /// <summary>
        /// Runs from 1 at the start of a back transition to 0 at its half; 1 or 0 outside
        /// transitions.
        /// </summary>
        private float m_fKilnInsideTransitionValue;
        /// <summary>
        /// Fog fade level, also exposed through the getter.
        /// </summary>
        private float m_fKilnInsideTransitionAmbientColor;
        private bool m_bKilnInsideHidden = true;
        /// <summary>
        /// Four fog layers, all faded by the same value.
        /// </summary>
        private SGCustomFogLayer[] m_hKilnInsideFogArray;

        //public methods
        public SGKilnInside() {}

        /// <summary>
        /// Builds an eight-layer room with layer 0 as the boundary, swaps the kiln hatch for an
        /// opaque mirrored duplicate, adds four fog layers and starts hidden.
        /// </summary>
        public SGKilnInside(int nEnvType, int nBgndType, int nRoomIndex) 
        {
            if (GameLogic == null) GameLogic = GameObject.Find("core").GetComponent("SGGameLogic") as SGGameLogic;
            if (GameUtils == null) GameUtils = GameObject.Find("core").GetComponent("SGGameUtils") as SGGameUtils;

            GameObject hGameObjectWorld = GameObject.Find("gameworld");

            m_nEnvType = nEnvType;
            m_nBgndType = nBgndType;
            m_nRoomIndex = nRoomIndex;
            m_nLayerCount = 8;
            m_nBoundaryLayerIndex = 0;
            int nRoomIndex0Based = nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];
            m_hRoomParent = GameUtils.GameObjectHandler.CreateSGGameObject(ENV_PREFIX_TABLE[m_nEnvType] + ((nRoomIndex0Based + 1).ToString("d2")));
            m_hRoomParent.hTransform.parent = hGameObjectWorld.transform;

            m_hLayerArray = new SGLayer[m_nLayerCount];
            for (int i = 0; i < m_nLayerCount; i++)
            {
                m_hLayerArray[i] = new SGKilnInsideLayer(nEnvType, nRoomIndex, i, m_hRoomParent);
            }
           
            //make the bg opaque (all the insets in kiln hatch will be alpha)
            SGGameUtils.SGGameObject hLayerItemAsBg = m_hLayerArray[0].GetLayerItem("layer0_bg");
            GameLogic.SwitchToOpaqueMaterial(hLayerItemAsBg);

            SGGameUtils.SGGameObject hLayerItemOriginalHatch = m_hLayerArray[1].GetLayerItem("layer1_kilnhatch");
            // A second copy of the hatch mesh from the "room_kiln_01" collection, made opaque like
            // the background.
            SGGameUtils.SGGameObject hLayerItemDup = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshCollection("room_kiln_01", "layer1_kilnhatch", ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX, true);
            GameLogic.SwitchToOpaqueMaterial(hLayerItemDup);
            hLayerItemDup.hTransform.parent = hLayerItemOriginalHatch.hTransform.parent;
            // Only z is taken from the original hatch, so the duplicate shares its depth; its x
            // and y come from its own mesh data.
            hLayerItemDup.vTransitionInitialPos.z = hLayerItemDup.hTransitionData.vPosition.z = hLayerItemOriginalHatch.vTransitionInitialPos.z;
            hLayerItemDup.hTransform.localPosition = hLayerItemDup.hTransitionData.vPosition;
            // Turned 180 degrees about y, facing the opposite way to the original hatch.
            hLayerItemDup.hTransform.localRotation = Quaternion.Euler(0, 180, 0);

            // After the swap, layer 1 works on the duplicate under the original's name.
            m_hLayerArray[1].ReplaceLayerItem("layer1_kilnhatch", hLayerItemDup);

            m_hKilnInsideFogArray = new SGCustomFogLayer[KILNINSIDE_FOG_TOTALCOUNT];
            m_hKilnInsideFogArray[0] = new SGCustomFogLayer(m_hRoomParent.hGameObject, "kilninsidefog", 0.5f, 0.5f, 120.0f, -100.0f, 1.0f, 0.4f, Color.white, true);
            m_hKilnInsideFogArray[1] = new SGCustomFogLayer(m_hRoomParent.hGameObject, "kilninsidefog", -0.5f, -0.5f, 100.0f, -100.0f, 1.0f, 0.4f, Color.white, true);
            m_hKilnInsideFogArray[2] = new SGCustomFogLayer(m_hRoomParent.hGameObject, "kilninsidefog", 0.25f, 0.5f, -70.0f, -100.0f, 1.0f, 0.4f, Color.white, false);
            m_hKilnInsideFogArray[3] = new SGCustomFogLayer(m_hRoomParent.hGameObject, "kilninsidefog", -0.25f, -0.5f, -90.0f, -100.0f, 1.0f, 0.4f, Color.white, false);

            Hide();
        }

        /// <summary>
        /// Sets both transition values to their end state; unlike Show and OnTransitionComplete, it
        /// leaves the fog fades untouched.
        /// </summary>
        public override void Reset(bool bHidden)
        {
            m_bKilnInsideHidden = bHidden;
            m_bKilnInsideTransitionInProgress = false;
            m_fKilnInsideTransitionValue = !bHidden ? 1 : 0;
            m_fKilnInsideTransitionAmbientColor = !bHidden ? 1 : 0;
        }

        public override void Show()
        {
            base.Show();
            // Counts as hidden unless the active room index is 27, and the fogs are set fully on
            // or fully off to match.
            m_bKilnInsideHidden = !(GameLogic.GetActiveRoomIndex() == 27);

            for (int i = 0; i < KILNINSIDE_FOG_TOTALCOUNT; i++)
            {
                m_hKilnInsideFogArray[i].ApplyFade(!m_bKilnInsideHidden ? 1.0f : 0.0f);
            }
        }

        public bool IsKilnInsideHidden()
        {
            return m_bKilnInsideHidden;
        }

        public bool IsKilnInsideTransitionInProgress()
        {
            return m_bKilnInsideTransitionInProgress;
        }

        public float GetKilnInsideTransitionValue()
        {
            return m_fKilnInsideTransitionValue;
        }

        public float GetKilnInsideTransitionAmbientColor()
        {
            return m_fKilnInsideTransitionAmbientColor;
        }

        /// <summary>
        /// Puts flags, values and fog fades into the end state for bHide.
        /// </summary>
        public override void OnTransitionComplete(bool bHide, int nPendingActiveRoomIndex)
        {
            base.OnTransitionComplete(bHide, nPendingActiveRoomIndex);

            m_bKilnInsideHidden = bHide;
            m_bKilnInsideTransitionInProgress = false;
            m_fKilnInsideTransitionValue = !bHide ? 1.0f : 0.0f;
            m_fKilnInsideTransitionAmbientColor = !bHide ? 1 : 0;

            for (int i = 0; i < KILNINSIDE_FOG_TOTALCOUNT; i++)
            {
                m_hKilnInsideFogArray[i].ApplyFade(!bHide ? 1.0f : 0.0f);
            }
        }

        //override the internal animation manager, because this is the outtro for other rooms
        public override void UpdateDuringBackTransition(float fTransitionValue, SGPath hPath)
        {
            // The base room back transition is not called; each layer is forwarded the call
            // directly.
            m_bKilnInsideTransitionInProgress = true;
            m_bKilnInsideHidden = fTransitionValue > 0.5f;
            // Value is (0.5 - t)*2, clamped: 1 at t = 0, 0.5 at t = 0.25, and 0 from t = 0.5.
            m_fKilnInsideTransitionValue = Mathf.Clamp01(0.5f - fTransitionValue) * 2.0f;

            if (m_bKilnInsideHidden)
            {
                m_fKilnInsideTransitionAmbientColor = 0;
            }
            else
            {
                // Fog stays at 1 up to t = 0.3, then falls to 0.5 at t = 0.4 and 0 at t = 0.5;
                // above 0.5 the branch above forces 0.
                m_fKilnInsideTransitionAmbientColor = Mathf.Clamp01((0.5f - fTransitionValue) / 0.2f);
            }

            for (int i = 0; i < KILNINSIDE_FOG_TOTALCOUNT; i++)
            {
                m_hKilnInsideFogArray[i].ApplyFade(m_fKilnInsideTransitionAmbientColor);
            }

            for (int i = 0; i < m_nLayerCount; i++)
            {
                // Layers get the raw transition value, so each layer's own half-way cut-off lines
                // up with the room's hidden flag.
                m_hLayerArray[i].UpdateDuringBackTransition(fTransitionValue, hPath);
            }
        }
    }

    public class SGKilnInsideLayer : SGLayer
    {
        /// <summary>
        /// How much the layer shrinks over a back transition as scale 1 - t*factor: layers 0 to 4
        /// reach 0.9 at t = 0.5, layer 7 reaches 0.8.
        /// </summary>
        private float m_fTransitionScaleFactor;

        //public methods
        public SGKilnInsideLayer() {}

        /// <summary>
        /// Builds "layerN" under the room parent with a "holder" child that carries the items and
        /// the scroll offset; the parent sits at a fixed depth by index.
        /// </summary>
        public SGKilnInsideLayer(int nEnvType, int nRoomIndex, int nLayerIndex, SGGameUtils.SGGameObject hParent)
        {
            if (GameUtils == null) GameUtils = GameObject.Find("core").GetComponent("SGGameUtils") as SGGameUtils;
            if (GameLogic == null) GameLogic = GameObject.Find("core").GetComponent("SGGameLogic") as SGGameLogic;
            if (DeviceSpecific == null) DeviceSpecific = GameObject.Find("device").GetComponent("SGDeviceSpecific") as SGDeviceSpecific;

            m_nLayerIndex = nLayerIndex;
            m_hLayerParent = GameUtils.GameObjectHandler.CreateSGGameObject("layer" + m_nLayerIndex);
            m_hLayerParent.hTransform.parent = hParent.hTransform;
            m_hLayerHolder = GameUtils.GameObjectHandler.CreateSGGameObject("holder");
            m_hLayerHolder.hTransform.parent = m_hLayerParent.hTransform;

            float fInitialPositionZ = 0.0f;
            // Depth falls from 250 for layer 0 to 134 for layer 7; any other index keeps z 0 and a
            // shrink factor of 0.
            switch (nLayerIndex)
            {
                case 0:
                    fInitialPositionZ = 250.0f;
                    m_fTransitionScaleFactor = 0.2f;
                    break;
                case 1:
                    fInitialPositionZ = 180.0f;
                    m_fTransitionScaleFactor = 0.2f;
                    break;
                case 2:
                    fInitialPositionZ = 170.0f;
                    m_fTransitionScaleFactor = 0.2f;
                    break;
                case 3:
                    fInitialPositionZ = 150.0f;
                    m_fTransitionScaleFactor = 0.2f;
                    break;
                case 4:
                    fInitialPositionZ = 140.0f;
                    m_fTransitionScaleFactor = 0.2f;
                    break;
                case 5:
                    fInitialPositionZ = 138.0f;
                    m_fTransitionScaleFactor = 0.3f;
                    break;
                case 6:
                    fInitialPositionZ = 136.0f;
                    m_fTransitionScaleFactor = 0.35f;
                    break;
                case 7:
                    fInitialPositionZ = 134.0f;
                    m_fTransitionScaleFactor = 0.4f;
                    break;
            }

            m_hLayerParent.vTransitionInitialPos.z = m_hLayerParent.hTransitionData.vPosition.z = fInitialPositionZ;
            m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

            int nRoomIndex0Based = nRoomIndex - ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];

            // Items are loaded from the room's mesh collection by this layer's object name, such
            // as "layer3".
            m_hLayerItemArray = GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_" + ENV_PREFIX_TABLE[nEnvType] + ((nRoomIndex0Based + 1).ToString("d2")), (m_hLayerParent.hGameObject).name, ref SGGameLogic.MATERIAL_INDEX_TABLE, SGGameLogic.MATERIAL_RESOURCE_PREFIX);

            // With no items the layer is empty, with both boundaries at 0.
            if (m_hLayerItemArray == null)
            {
                m_nLayerItemCount = 0;
                m_fLayerLeftBoundaryX = 0;
                m_fLayerRightBoundaryX = 0;
            }
            else
            {
                // Opposite extremes, so the first item sets both boundaries.
                m_fLayerLeftBoundaryX = 999999.0f;
                m_fLayerRightBoundaryX = -999999.0f;

                m_nLayerItemCount = m_hLayerItemArray.Length;
                m_hLayerItemFlags = new int[m_nLayerItemCount];
                for (int nItemIndex = 0; nItemIndex < m_nLayerItemCount; nItemIndex++)
                {
                    float fItemPositionOffsetZ = 0;

                    m_hLayerItemFlags[nItemIndex] = 0;
                    // Decal items sit 1 unit from other items along z and get flag bit 1; decals
                    // whose name also contains "tear" get bit 128 as well.
                    if ((m_hLayerItemArray[nItemIndex].hGameObject).name.Contains("decal"))
                    {
                        fItemPositionOffsetZ = -1;
                        m_hLayerItemFlags[nItemIndex] |= 1;

                        if ((m_hLayerItemArray[nItemIndex].hGameObject).name.Contains("tear"))
                        {
                            m_hLayerItemFlags[nItemIndex] |= 128;
                        }
                    }

                    m_hLayerItemArray[nItemIndex].hTransform.parent = m_hLayerHolder.hTransform;
                    m_hLayerItemArray[nItemIndex].vTransitionInitialPos.z = m_hLayerItemArray[nItemIndex].hTransitionData.vPosition.z = fItemPositionOffsetZ;
                    m_hLayerItemArray[nItemIndex].hTransform.localPosition = m_hLayerItemArray[nItemIndex].hTransitionData.vPosition;
                }
            }

            for (int i = 0; i < m_nLayerItemCount; i++)
            {
                // Boundaries span item position plus mesh bounds: an item at x 100 with min bound
                // -50 pushes the left boundary to 50 or lower.
                m_fLayerLeftBoundaryX = Mathf.Min(m_fLayerLeftBoundaryX, m_hLayerItemArray[i].hTransitionData.vPosition.x + m_hLayerItemArray[i].vMinBounds.x);
                m_fLayerRightBoundaryX = Mathf.Max(m_fLayerRightBoundaryX, m_hLayerItemArray[i].hTransitionData.vPosition.x + m_hLayerItemArray[i].vMaxBounds.x);
            }
        }

        /// <summary>
        /// Undoes transition offsets by restoring parent y to 0 and scale to 1, then disables every
        /// item; a layer already hidden returns at once.
        /// </summary>
        public override void Hide()
        {
            if (m_bHidden) return;

            m_bHidden = true;
            m_hLayerParent.hTransitionData.vPosition.y = 0;
            m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

            m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1;
            m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

            for (int i = 0; i < m_nLayerItemCount; i++)
            {
                m_hLayerItemArray[i].hRenderer.enabled = false;
            }
        }

        /// <summary>
        /// Sets the holder x directly, without the easing Update uses.
        /// </summary>
        public override void SetScrollOffsetX(float fScrollOffset)
        {
            m_hLayerHolder.hTransitionData.vPosition.x = fScrollOffset;
            m_hLayerHolder.hTransform.localPosition = m_hLayerHolder.hTransitionData.vPosition;
        }

        public override void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
        {
            if (m_bHidden) return;

            // Holder x eases to the scroll offset at rate 32, about 53% of the gap per frame at 60
            // fps, while y follows this layer's walking height.
            m_hLayerHolder.hTransitionData.vPosition.x = Mathf.Lerp(m_hLayerHolder.hTransitionData.vPosition.x, fScrollOffset, Mathf.Clamp01(fDeltaTime * 32.0f));

            m_hLayerHolder.hTransitionData.vPosition.y = GameLogic.GetCurrentWalkingHeight(m_nLayerIndex);
            m_hLayerHolder.hTransform.localPosition = m_hLayerHolder.hTransitionData.vPosition;

            // Culling runs after the holder moves, so it sees this frame's position.
            ApplyCulling();
            ApplyItemContinuousRotation();
        }

        /// <summary>
        /// Only shrinks and darkens the layer, without moving it; items are hidden from t = 0.5 on.
        /// </summary>
        public override void UpdateDuringBackTransition(float fTransitionValue, SGPath hPath)
        {
            if (m_bHidden) return;

            if (fTransitionValue <= 0.5f)
            {
                //fade
                m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1 - fTransitionValue * m_fTransitionScaleFactor;
                m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

                ApplyTransitionCulling(hPath);

                // Items keep full colour until t = 0.3, are half dark at t = 0.4 and black at t =
                // 0.5.
                float fBlackOutValue = Mathf.Clamp01((0.5f - fTransitionValue) / 0.2f);

                for (int j = 0; j < m_nLayerItemCount; j++)
                {
                    if (m_hLayerItemArray[j].hRenderer.enabled || (m_hLayerItemFlags[j] & 8) != 0)
                    {
                        // Bit 8 keeps items coloured once faded even after culling disables them,
                        // so their colour keeps following the fade.
                        GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hLayerItemArray[j], fBlackOutValue);
                        m_hLayerItemFlags[j] |= 8;
                    }
                }
            }
            else
            {
                for (int j = 0; j < m_nLayerItemCount; j++)
                {
                    m_hLayerItemArray[j].hRenderer.enabled = false;
                }

                m_nAppliedCullingFrameIndex = Time.frameCount;
            }

            ApplyItemContinuousRotation();
        }

        /// <summary>
        /// Empty override: front transitions leave kiln inside layers untouched.
        /// </summary>
        public override void UpdateDuringFrontTransition(float fTransitionValue, SGPath hPath)
        {

        }
    }
}
