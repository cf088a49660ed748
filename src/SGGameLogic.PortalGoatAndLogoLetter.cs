/*
 * Runs a rotate-to-unlock portal puzzle and sets up the parts of a logo letter, both nested in
 * SGGameLogic. The goat puzzle is loaded once by LoadContent, started by OnPuzzleStart, advanced
 * each frame by Update, and polled through IsOutroInProgress and IsCompleted. Horizontal drags
 * spin the goat and swap which numbered piece is visible; reaching the rotation limit plays a
 * morph back through the pieces and then an animation-driven destruction outro. GotoState and
 * Update share m_nState, m_fCurrentRotation and m_nCurrentGoatPieceIndex. SGLogoLetter finds a
 * letter's parts, blur copies and hidden colliders in the scene, and Release frees them.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGPortalGoat : SGGameLogic.SGPortalPuzzle
    {
        /// <summary>
        /// Builds every scene object and outro animation the puzzle uses, then hands off to
        /// ResetContent, so the puzzle's runtime fields are only meaningful after this has run.
        /// </summary>
        public override void LoadContent()
        {
            // Guarded by m_bContentInitiated so repeated calls do nothing until UnloadContent
            // clears the flag.
            if (m_bContentInitiated)
            {
                return;
            }
            
            m_bContentInitiated = true;

            // The goat root is attached under the shared portal world object so it moves with that
            // world.
            SGGameUtils.SGGameObject hSGGORef = SGGameLogic.SGPortalPuzzle.GameLogic.GetPortalWorldInstance();
            
            // Scene material slot 28 is used here and is also the slot whose colour scaler Update
            // pulses after each piece change.
            m_hParent = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("portal_goat", SGGameLogic.SGPortalPuzzle.GameLogic.GetSceneMaterial(28), 28, true);
            m_hParent.hTransform.parent = hSGGORef.hTransform;
            m_hParent.hTransform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            // The chained assignments keep the live transform, the transition data and the initial
            // value identical, so later code that restores from either copy gets the same 0.8
            // scale and (-8, 0, 0) position.
            m_hParent.hTransform.localScale = (m_hParent.hTransitionData.vScale = (m_hParent.vTransitionInitialScale = new Vector3(0.8f, 0.8f, 0.8f)));
            m_hParent.hTransform.localPosition = (m_hParent.hTransitionData.vPosition = (m_hParent.vTransitionInitialPos = new Vector3(-8f, 0f, 0f)));
            
            // Slot layout: 0 wireframe, 1 to 3 the three destruct bases, 4 the rotating goat
            // parent, 5 onward the goat pieces, then the three sets of eight destruct pieces at
            // the PART_OUTRO_DESTRUCT_* offsets.
            m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];
            m_hPartArray[0] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/wireframegoat");
            m_hPartArray[0].hRenderer.material = SGGameLogic.SGPortalPuzzle.GameLogic.GetSceneMaterial(23);
            m_hPartArray[1] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/goatdestruct_base");
            m_hPartArray[2] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/goatdestruct_base02");
            m_hPartArray[3] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/goatdestruct_base03");
            m_hPartArray[4] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/goatparent");
            
            for (int i = 0; i < TOTAL_GOAT_PIECECOUNT; i++)
            {
                // Pieces are loaded in reverse, so slot 5 holds the highest-numbered G node and
                // the last slot holds "G01"; the two-digit format gives names such as "G07".
                m_hPartArray[5 + i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/goatparent/G" + (TOTAL_GOAT_PIECECOUNT - i).ToString("d2"));
                // Only the goat pieces get their depth flattened to zero, in both the initial and
                // the working transition position.
                m_hPartArray[5 + i].vTransitionInitialPos.z = (m_hPartArray[5 + i].hTransitionData.vPosition.z = 0f);
            }
            // Each base gets eight children named with a 01 to 08 suffix; the three name patterns
            // differ, with the first base having no underscore before the number.
            for (int j = 0; j < 8; j++)
            {
                m_hPartArray[PART_OUTRO_DESTRUCT_01_PIECE_01  + j] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/goatdestruct_base/goatdestruct"   + (j + 1).ToString("d2"));
                m_hPartArray[PART_OUTRO_DESTRUCT_02_PIECE_01  + j] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/goatdestruct_base02/goatdestruct02_" + (j + 1).ToString("d2"));
                m_hPartArray[PART_OUTRO_DESTRUCT_03_PIECE_01  + j] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_goat/goatdestruct_base03/goatdestruct03_" + (j + 1).ToString("d2"));
            }
            // Hides everything and places each part at its transition position; the null check
            // lets parts without a renderer pass. This and the later loops assume the part array
            // holds at least 78 entries.
            for (int k = 0; k < 78; k++)
            {
                if (m_hPartArray[k].hRenderer != null)
                {
                    m_hPartArray[k].hRenderer.enabled = false;
                }
                m_hPartArray[k].hTransform.localPosition = m_hPartArray[k].hTransitionData.vPosition;
            }
            
            this.m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
            // One animation slot per part, since GetTransAnimIndex uses a stride of one; parts
            // with no outro animation stay null, and Update and ChangeTransitionAnim skip those
            // nulls.
            this.m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[78];
            for (int l = 0; l < 78; l++)
            {
                this.m_hTransitionAnimation2DArray[l] = null;
            }
            // Only the wireframe, the three destruct bases and the 24 destruct pieces get an
            // "outro" animation; the goat parent and goat pieces have none.
            this.m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_goat", m_hPartArray[0].hGameObject.name, "outro", true);
            this.m_hTransitionAnimation2DArray[GetTransAnimIndex(1, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_goat", m_hPartArray[1].hGameObject.name, "outro", true);
            this.m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_goat", m_hPartArray[2].hGameObject.name, "outro", true);
            this.m_hTransitionAnimation2DArray[GetTransAnimIndex(3, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_goat", m_hPartArray[3].hGameObject.name, "outro", true);
            for (int m = 0; m < 8; m++)
            {
                this.m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_01_PIECE_01 + m, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_goat", m_hPartArray[PART_OUTRO_DESTRUCT_01_PIECE_01 + m].hGameObject.name, "outro", true);
                this.m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_02_PIECE_01 + m, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_goat", m_hPartArray[PART_OUTRO_DESTRUCT_02_PIECE_01 + m].hGameObject.name, "outro", true);
                this.m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_03_PIECE_01 + m, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_goat", m_hPartArray[PART_OUTRO_DESTRUCT_03_PIECE_01 + m].hGameObject.name, "outro", true);
            }
            // All four outro triggers hang off the first destruct piece's animation, and their
            // indices are kept here so IsAnimationTriggerActive and its siblings can map ids 0 to
            // 3. Id 0 spans the widest range, ids 1 and 2 split its start into two back-to-back
            // windows, and id 3 covers only its final step.
            this.m_hAnimationTriggerIndexTable = new int[4];
            this.m_hAnimationTriggerIndexTable[0] = this.m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_01_PIECE_01, 0)].RegisterAnimationTrigger(0, 170);
            this.m_hAnimationTriggerIndexTable[1] = this.m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_01_PIECE_01, 0)].RegisterAnimationTrigger(0, 60);
            this.m_hAnimationTriggerIndexTable[2] = this.m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_01_PIECE_01, 0)].RegisterAnimationTrigger(60, 120);
            this.m_hAnimationTriggerIndexTable[3] = this.m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_01_PIECE_01, 0)].RegisterAnimationTrigger(169, 170);
            
            // ResetContent runs only on the first load, after all parts and animations exist.
            ResetContent();
        }

        /// <summary>
        /// Mirror of LoadContent: does nothing unless content is loaded, then releases the goat
        /// root and all 78 parts and drops every reference so a later LoadContent rebuilds from
        /// scratch.
        /// </summary>
        public override void UnloadContent()
        {
            if (!m_bContentInitiated)
            {
                return;
            }
            
            m_bContentInitiated = false;
            
            m_hParent.Release();

            for (int i = 0; i < 78; i++)
            {
                m_hPartArray[i].Release();
            }
            m_hParent = null;
            m_hPartArray = null;
            m_hCurrentTransitionData = null;
            m_hTransitionAnimation2DArray = null;
            m_hAnimationTriggerIndexTable = null;
        }
        /// <summary>
        /// With a stride of one, the index is just part index plus animation index; for example
        /// part 13 with animation 0 maps to slot 13.
        /// </summary>
        private int GetTransAnimIndex(int nPartIndex, int nTransAnim)
        {
            return nTransAnim + nPartIndex * 1;
        }
        /// <summary>
        /// Entering state 0 only sets up the first visible piece and the looping sound when the
        /// current piece index is -1.
        /// </summary>
        public override void OnPuzzleStart()
        {
            GotoState(0);
        }
        
        /// <summary>
        /// State 3 is the destruction outro, and state 4 means the outro has finished.
        /// </summary>
        public override bool IsOutroInProgress()
        {
            return m_nState == 3;
        }
        
        public override bool IsCompleted()
        {
            return m_nState == 4;
        }
        
        /// <summary>
        /// Restarts the whole-set animation clock at zero and clears trigger flags so the triggers
        /// can fire again.
        /// </summary>
        private void ChangeTransitionAnim(int nTransAnim)
        {
            // Only animation index 0 exists, so any other value is ignored and leaves the current
            // animation running.
            if (nTransAnim < 0 || nTransAnim >= 1)
            {
                return;
            }
            
            m_fCurrentTransitionAnimTime = 0f;
            m_nCurrentTransitionAnimState = nTransAnim;
            for (int i = 0; i < 78; i++)
            {
                int nCombinedIndex = i * 1;
                if (m_hTransitionAnimation2DArray[nTransAnim + nCombinedIndex] != null)
                {
                    m_hTransitionAnimation2DArray[nTransAnim + nCombinedIndex].ClearAnimationTriggerFlags();
                }
            }
        }
        
        /// <summary>
        /// Ids 0 to 3 query the matching trigger on the first destruct piece's animation; any other
        /// id returns false. The two helpers below follow the same mapping, with 0 returned for
        /// unknown ids.
        /// </summary>
        private bool IsAnimationTriggerActive(int nID)
        {
            bool bIsActive = false;
            switch (nID)
            {
            case 0:
            case 1:
            case 2:
            case 3:
                bIsActive = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_01_PIECE_01, 0)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
                break;
            }
            return bIsActive;
        }
        
        private bool IsAnimationTriggerFinished(int nID)
        {
            bool bIsFinished = false;
            switch (nID)
            {
            case 0:
            case 1:
            case 2:
            case 3:
                bIsFinished = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_01_PIECE_01, 0)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
                break;
            }
            return bIsFinished;
        }
        
        private float GetAnimationTriggerInterpolator(int nID)
        {
            float fInterpolator = 0f;
            switch (nID)
            {
            case 0:
            case 1:
            case 2:
            case 3:
                fInterpolator = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_OUTRO_DESTRUCT_01_PIECE_01, 0)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
                break;
            }
            return fInterpolator;
        }
        
        /// <summary>
        /// Performs the entry work for a state, then records it and restarts m_fStateTime; states 0
        /// to 4 are drag, snap, morph, outro and done.
        /// </summary>
        protected override void GotoState(int nState)
        {

            int i;
            switch (nState)
            {
            case 0:
                // A current piece index of -1 marks the first entry; later returns from the snap
                // state skip this setup so the loop sound and visible piece are left alone.
                if (m_nCurrentGoatPieceIndex == -1)
                {
                    m_nCurrentGoatPieceIndex = 0;
                    m_hPartArray[5 + m_nCurrentGoatPieceIndex].hRenderer.enabled = true;
                    SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALGOAT_LOOP, true);
                    SGGameLogic.SGPortalPuzzle.GameLogic.SetGameAudioVolume(SFX_PORTALGOAT_LOOP, m_fCurrentLoopVolume);
                }
                break;
            // Entering the snap state clears the pending flag, so releasing the touch after the
            // snap will not trigger another snap.
            case 1:
                m_bSnapRotationPending = false;
                // Dividing by half a piece step (14.693877) decides whether the rotation is in the
                // lower or upper half of the current step. Example: |rotation| 35 gives 2, even,
                // so it snaps back to index 1 times 29.387754 = 29.39; |rotation| 50 gives 3, odd,
                // so it snaps forward to (1 + 1) times 29.387754 = 58.78.
                i = (int)(Mathf.Abs(m_fCurrentRotation) / 14.693877f);
                if (i % 2 == 0)
                {
                    m_fSnapRotation = (float)m_nCurrentGoatPieceIndex * 29.387754f;
                }
                else
                {
                    m_fSnapRotation = (float)(m_nCurrentGoatPieceIndex + 1) * 29.387754f;
                }
                // The snap target is computed on the magnitude and then given the drag's sign, so
                // negative rotations snap the same way, then kept within the ±1440 range used in
                // state 0.
                m_fSnapRotation *= Mathf.Sign(m_fCurrentRotation);
                m_fSnapRotation = Mathf.Clamp(m_fSnapRotation, -1440f, 1440f);
                break;
            case 2:
                SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALGOAT_MORPH, false);
                break;
            // Swaps the single visible goat piece for the 24 destruct pieces and a fully
            // transparent wireframe, then starts the outro animation set from time zero, replacing
            // the loop sound with the outro sound.
            case 3:
                m_hPartArray[5 + m_nCurrentGoatPieceIndex].hRenderer.enabled = false;
                for (int j = 0; j < 8; j++)
                {
                    m_hPartArray[PART_OUTRO_DESTRUCT_01_PIECE_01 + j].hRenderer.enabled = true;
                    m_hPartArray[PART_OUTRO_DESTRUCT_02_PIECE_01 + j].hRenderer.enabled = true;
                    m_hPartArray[PART_OUTRO_DESTRUCT_03_PIECE_01 + j].hRenderer.enabled = true;
                }
                m_hPartArray[0].hRenderer.enabled = true;
                SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[0], 0f);
                ChangeTransitionAnim(0);
                SGGameLogic.SGPortalPuzzle.GameLogic.StopGameAudio(SFX_PORTALGOAT_LOOP, true);
                SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALGOAT_OUTRO, false);
                break;
            // The null check lets parts that have no renderer pass.
            case 4:
                for (int nPartIndex = 0; nPartIndex < 78; nPartIndex++)
                {
                    if (m_hPartArray[nPartIndex].hRenderer != null)
                    {
                        m_hPartArray[nPartIndex].hRenderer.enabled = false;
                    }
                }
                break;
            default:
                break;
            }
            m_nState = nState;
            m_fStateTime = 0f;
        }
        
        /// <summary>
        /// Each frame advances the current state; nothing runs while m_nState is -1.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            if (m_nState == -1)
            {
                return;
            }
            
            m_fStateTime += fDeltaTime;
            
            // While an animation set is running, every part that owns an animation gets its scale,
            // position and rotation from that animation at the shared clock.
            if (m_nCurrentTransitionAnimState != -1)
            {
                m_fCurrentTransitionAnimTime += fDeltaTime;
                for (int i = 0; i < 78; i++)
                {
                    int nPosY = m_nCurrentTransitionAnimState + i * 1;
                    if (m_hTransitionAnimation2DArray[nPosY] != null)
                    {
                        m_hTransitionAnimation2DArray[nPosY].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
                        // The part keeps its own depth rather than the animated one, so only x and
                        // y come from the animation.
                        this.m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;
                        m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
                        m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                        m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
                    }
                }
            }
            
            // For half a second after a piece change the goat material brightens and the vignette
            // fades. Example at 0.25 s: the colour scaler is 0.25 + 0.5 times 0.75 = 0.625 times
            // the flicker value, and the vignette gets 0, 0.4 and 1.0.
            m_fTimeSincePieceChange += fDeltaTime;
            if (m_fTimeSincePieceChange < 0.5f)
            {
                float fValue = 0.25f + m_fTimeSincePieceChange / 0.5f * 0.75f;
                SGGameLogic.SGPortalPuzzle.GameLogic.SetSceneMaterialColorScaler(28, fValue * SGGameLogic.SGPortalPuzzle.GameLogic.EpisodeHandler.GetPortalDisturbanceFlickerValue());
                float fTimeScale = 1f - m_fTimeSincePieceChange / 0.5f;
                SGGameLogic.SGPortalPuzzle.GameLogic.SetVignetteScriptParams(0f, fTimeScale * 0.8f, fTimeScale * 2f);
            }
            
            // In the drag and snap states the whole goat wobbles, up to ±3 degrees about x and ±6
            // degrees around its 180-degree facing, driven by total game time.
            if (m_nState < 2)
            {
                float fRotationX = Mathf.Sin(SGGameLogic.SGPortalPuzzle.GameLogic.GetTotalGameTime()) * 3f;
                float fRotationY = 180f + Mathf.Cos(SGGameLogic.SGPortalPuzzle.GameLogic.GetTotalGameTime() * 0.5f) * 6f;
                m_hParent.hTransform.localRotation = Quaternion.Euler(fRotationX, fRotationY, 0f);
            }

            int nGoatPieceIndex;
            float fOutroInterpolator;
            
            switch (m_nState)
            {
            case 0:
                float fPosDiff;
                int nPosY;
                if (SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.IsTouchInProgress())
                {
                    // A full-width drag turns the goat by 16 piece steps, about 470 degrees;
                    // moving right lowers the rotation.
                    fPosDiff = SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX() * 29.387754f * 16f;
                    m_fCurrentRotation -= fPosDiff;
                    // The loop sound eases toward full volume while the drag moves more than one
                    // degree this frame and toward silence otherwise, with a blend factor that
                    // saturates at 1 once a frame lasts 1/16 s.
                    if (Mathf.Abs(fPosDiff) > 1f)
                    {
                        m_fCurrentLoopVolume = Mathf.Lerp(m_fCurrentLoopVolume, 1f, Mathf.Clamp01(fDeltaTime * 16f));
                    }
                    else
                    {
                        m_fCurrentLoopVolume = Mathf.Lerp(m_fCurrentLoopVolume, 0f, Mathf.Clamp01(fDeltaTime * 16f));
                    }
                    
                    // The visible piece is the number of whole steps covered by the rotation
                    // magnitude; 49 steps of 29.387754 add up to the 1440 limit, so reaching it
                    // moves the puzzle into the morph state.
                    if (Mathf.Abs(m_fCurrentRotation) < 1440f)
                    {
                        nPosY = (int)(Mathf.Abs(m_fCurrentRotation) / 29.387754f);
                        if (nPosY != m_nCurrentGoatPieceIndex)
                        {
                            // Indices are capped at 48 before the new piece is shown and the old
                            // one hidden, so only one goat piece renders at a time.
                            nPosY = Mathf.Min(nPosY, 48);
                            m_hPartArray[5 + nPosY].hRenderer.enabled = true;
                            m_hPartArray[5 + m_nCurrentGoatPieceIndex].hRenderer.enabled = false;
                            m_fTimeSincePieceChange = 0f;
                            m_nCurrentGoatPieceIndex = nPosY;

                            // Piece-change sounds rotate through five consecutive ids starting at
                            // SFX_PORTALGOAT_CHANGE_01, wrapping back to the first after the
                            // fifth.
                            SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALGOAT_CHANGE_01 + m_nCurrentGoatSoundIndex, false);
                            m_nCurrentGoatSoundIndex = (m_nCurrentGoatSoundIndex = m_nCurrentGoatSoundIndex + 1) % 5;
                        }
                        // Marks that the rotation may sit between steps, so releasing the touch
                        // starts a snap.
                        m_bSnapRotationPending = true;
                    }
                    else
                    {
                        GotoState(2);
                    }
                    // Clamping happens after the state check, so a drag past the limit still
                    // leaves the goat parent at exactly ±1440.
                    m_fCurrentRotation = Mathf.Clamp(m_fCurrentRotation, -1440f, 1440f);
                    m_hPartArray[4].hTransform.localRotation = Quaternion.Euler(0f, m_fCurrentRotation, 0f);
                }
                else if (m_bSnapRotationPending)
                {
                    GotoState(1);
                }
                else
                {
                    m_fCurrentLoopVolume = Mathf.Lerp(m_fCurrentLoopVolume, 0f, Mathf.Clamp01(fDeltaTime * 16f));
                }
                break;
            case 1:
                // The snap lasts at most half a second, and a new touch cuts it short by returning
                // to state 0.
                if (m_fStateTime > 0.5f || SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.IsTouchInProgress())
                {
                    GotoState(0);
                }
                else
                {
                    m_fCurrentLoopVolume = Mathf.Lerp(m_fCurrentLoopVolume, 0f, Mathf.Clamp01(fDeltaTime * 16f));
                    // The rotation eases toward the snap target, covering about an eighth of the
                    // gap per sixtieth of a second, and is applied to the goat parent (slot 4).
                    m_fCurrentRotation = Mathf.Lerp(m_fCurrentRotation, m_fSnapRotation, Mathf.Clamp01(fDeltaTime * 8f));
                    m_hPartArray[4].hTransform.localRotation = Quaternion.Euler(0f, m_fCurrentRotation, 0f);
                }
                break;
            case 2:
                
                // The morph state lasts 1.5 s: the visible piece runs from index 48 down to 0 over
                // the first second and then holds at 0. Example at 0.25 s: (1 - 0.25) times 48 =
                // 36.
                if (m_fStateTime < 1.5f)
                {
                    fOutroInterpolator = Mathf.Clamp01(1f - m_fStateTime);
                    nGoatPieceIndex = (int)(fOutroInterpolator * 48f);
                    if (nGoatPieceIndex != m_nCurrentGoatPieceIndex)
                    {
                        m_hPartArray[5 + nGoatPieceIndex].hRenderer.enabled = true;
                        m_hPartArray[5 + m_nCurrentGoatPieceIndex].hRenderer.enabled = false;
                        m_nCurrentGoatPieceIndex = nGoatPieceIndex;
                    }
                    m_fCurrentLoopVolume = Mathf.Lerp(m_fCurrentLoopVolume, 0f, Mathf.Clamp01(fDeltaTime * 16f));
                    // Meanwhile the goat root eases back to its (0, 180, 0) facing while the loop
                    // sound fades out.
                    m_hParent.hTransform.localRotation = Quaternion.Lerp(m_hParent.hTransform.localRotation, Quaternion.Euler(0f, 180f, 0f), Mathf.Clamp01(fDeltaTime * 4f));
                }
                else
                {
                    GotoState(3);
                }
                break;
            case 3:
                float fInterpolator;
                // Trigger 0 lifts the goat root 32 units along a smoothed curve; once finished it
                // stays at the full lift, so the final height holds even if the trigger ends
                // between frames.
                if (IsAnimationTriggerActive(0))
                {
                    fInterpolator = SGGameLogic.SGPortalPuzzle.GameUtils.GetSmoothInterpolator(GetAnimationTriggerInterpolator(0));
                    m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y + fInterpolator * 32f;
                    m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
                }
                else if (IsAnimationTriggerFinished(0))
                {
                    m_hParent.hTransitionData.vPosition.y = m_hParent.vTransitionInitialPos.y + 32f;
                    m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
                }
                // Trigger 1 fades the wireframe in to full alpha, then trigger 2 fades it back out
                // and hides it.
                if (IsAnimationTriggerActive(1))
                {
                    SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[0], GetAnimationTriggerInterpolator(1));
                }
                else if (IsAnimationTriggerFinished(1))
                {
                    SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[0], 1f);
                }
                if (IsAnimationTriggerActive(2))
                {
                    SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[0], 1f - GetAnimationTriggerInterpolator(2));
                }
                else if (IsAnimationTriggerFinished(2))
                {
                    m_hPartArray[0].hRenderer.enabled = false;
                }
                // When trigger 3, the final step of the outro, has finished, all 24 destruct
                // pieces are hidden.
                if (IsAnimationTriggerFinished(3))
                {
                    for (int j = 0; j < 8; j++)
                    {
                        m_hPartArray[PART_OUTRO_DESTRUCT_01_PIECE_01 + j].hRenderer.enabled = false;
                        m_hPartArray[PART_OUTRO_DESTRUCT_02_PIECE_01 + j].hRenderer.enabled = false;
                        m_hPartArray[PART_OUTRO_DESTRUCT_03_PIECE_01 + j].hRenderer.enabled = false;
                    }
                }
                // Completion is timed by OUTRO_TOTALTIME on the state clock, separately from the
                // triggers.
                if (m_fStateTime > OUTRO_TOTALTIME)
                {
                    GotoState(4);
                }
                break;
            default:
                break;
            }
            // Volume is only pushed while the loop sound is playing; entering state 3 stops it.
            if (m_nState < 3)
            {
                SGGameLogic.SGPortalPuzzle.GameLogic.SetGameAudioVolume(SFX_PORTALGOAT_LOOP, m_fCurrentLoopVolume);
            }
        }
    }

    public partial class SGLogoLetter
    {
        /// <summary>
        /// Timing constants for the letter's intro, blur and outro phases.
        /// </summary>
        private const float PARTINTRO_ANIM_TOTALTIME = 2f;
        private const float BLUR_ANIM_TOTALTIME = 1.3333334f;
        private const float OUTRO_ANIM_TOTALTIME = 3.3333333f;
        public const int LOGOLETTER_STATE_PARTINTRO = 0;
        public const int LOGOLETTER_STATE_WAIT = 1;
        public const int LOGOLETTER_STATE_OUTRO = 2;
        public const int LOGOLETTER_STATE_HIDDEN = 3;
        
        /// <summary>
        /// A new letter starts in the hidden state.
        /// </summary>
        private int m_nState = 3;
        private float m_fStateTime;
        private readonly int m_nPartCount;
        
        private bool m_bTouchReleaseRequired;
        private bool m_bLastFrameHitDetected;
        
        private RaycastHit m_hLogoLetterHit = default(RaycastHit);
        /// <summary>
        /// The ray starts 100 units behind the origin and points along +z, toward the letter.
        /// </summary>
        private Ray m_hLogoLetterRay = new Ray(new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 1f));
        /// <summary>
        /// -1 is the initial value of the frame index.
        /// </summary>
        private int m_nNewLetterFoundFrameIndex = -1;
        private SGGameUtils.SGGameObject m_hParent;
        private SGGameUtils.SGGameObject m_hBlurNode;
        private SGGameUtils.SGGameObject[] m_hPartArray;
        private SGGameUtils.SGGameObject[] m_hBlurPartArray;
        private SGGameUtils.SGGameObject[] m_hColliderArray;
        private int m_nCurrentPartsInAnimation;
        private float[] m_hBlurPartAlphaArray;
        private float[] m_hPartTransitionAnimTimeArray;
        private SGGameUtils.SGTransitionAnimation2D m_hParentAnimation;
        private SGGameUtils.SGTransitionAnimation2D[] m_hPartAnimationArray;
        private SGGameUtils.SGTransitionData m_hCurrentTransitionData;

        /// <summary>
        /// Component lookups shared by all letters, filled by the first constructor call that finds
        /// them null.
        /// </summary>
        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;

        /// <summary>
        /// Leaves every field at its default, with no parts and no scene objects.
        /// </summary>
        public SGLogoLetter()
        {
            
        }
        
        /// <summary>
        /// Finds the letter's scene objects by name and prepares one intro animation per part plus
        /// one outro animation for the whole letter.
        /// </summary>
        public SGLogoLetter(string sHierarchyName, string sParentName, int nPartCount, string sPartPrefix, string sBlurNodeName)
        {
            // Each cached component is looked up only while its static field is null, so later
            // letters reuse the first result.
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

            m_nPartCount = nPartCount;
            // The parent lives under "gameworld/puzzle/" plus the hierarchy name, and the blur
            // node path is built from the found parent's name.
            m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/" + sHierarchyName + "/" + sParentName);
            m_hBlurNode = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(m_hParent.hGameObject.name + "/" + sBlurNodeName);

            m_hPartArray = new SGGameUtils.SGGameObject[m_nPartCount];
            m_hBlurPartArray = new SGGameUtils.SGGameObject[m_nPartCount];
            m_hColliderArray = new SGGameUtils.SGGameObject[m_nPartCount];

            // Part names use a 1-based suffix; with prefix "p", part index 1 finds "p2" and its
            // children "p2/p2_blur" and "p2/p2_collider".
            for (int i = 0; i < m_nPartCount; i++)
            {
                int nIndex = i + 1;
                m_hPartArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(m_hParent.hGameObject.name + "/" + sPartPrefix + nIndex);
                m_hBlurPartArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(m_hPartArray[i].hGameObject.name + "/" + sPartPrefix + nIndex + "_blur");
                m_hColliderArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(m_hPartArray[i].hGameObject.name + "/" + sPartPrefix + nIndex + "_collider");
            }
           
            // The parent's depth is zeroed, while the blur node, parts and blur parts have their
            // depth negated; the changed value is also stored as the initial position, so any
            // reset restores the flipped depth.
            m_hParent.vTransitionInitialPos.z = (m_hParent.hTransitionData.vPosition.z = 0f);
            m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
            m_hBlurNode.hTransitionData.vPosition.z *= -1f;
            m_hBlurNode.hTransform.localPosition = (m_hBlurNode.vTransitionInitialPos = m_hBlurNode.hTransitionData.vPosition);
            m_hBlurNode.hRenderer.enabled = false;

            for (int i = 0; i < m_nPartCount; i++)
            {
                m_hPartArray[i].hTransitionData.vPosition.z *= -1f;
                m_hPartArray[i].hTransform.localPosition = (m_hPartArray[i].vTransitionInitialPos = m_hPartArray[i].hTransitionData.vPosition);
                m_hPartArray[i].hRenderer.enabled = false;

                m_hBlurPartArray[i].hTransitionData.vPosition.z *= -1f;
                m_hBlurPartArray[i].hTransform.localPosition = (m_hBlurPartArray[i].vTransitionInitialPos = m_hBlurPartArray[i].hTransitionData.vPosition);
                m_hBlurPartArray[i].hRenderer.enabled = false;

                // Colliders are never drawn; each gets a MeshCollider added by type name and is
                // moved to layer 2, which Unity reserves as Ignore Raycast, so raycasts using the
                // default mask skip them.
                m_hColliderArray[i].hRenderer.enabled = false;
                m_hColliderArray[i].hGameObject.AddComponent("MeshCollider");
                m_hColliderArray[i].hGameObject.layer = 2;
            }
            m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
            // Animation resources are named after the hierarchy and object names: "outro" for the
            // parent and "intro" for each part.
            m_hParentAnimation = GameUtils.CreateSGTransitionAnimation2DViaResource(sHierarchyName, sParentName, "outro"); 
            
            m_hBlurPartAlphaArray = new float[m_nPartCount];
            m_hPartTransitionAnimTimeArray = new float[m_nPartCount];
            m_hPartAnimationArray = new SGGameUtils.SGTransitionAnimation2D[m_nPartCount];
            
            // Blur alphas and per-part animation clocks start at zero.
            for (int i = 0; i < m_nPartCount; i++)
            {
                int nIndex = i + 1;
                m_hBlurPartAlphaArray[i] = 0f;
                m_hPartTransitionAnimTimeArray[i] = 0f;
                m_hPartAnimationArray[i] = GameUtils.CreateSGTransitionAnimation2DViaResource(sHierarchyName, sPartPrefix + nIndex, "intro"); 
            }
        }
        
        /// <summary>
        /// Releases the parent, blur node and every part, blur part and collider, then drops the
        /// references, so the letter cannot be used or released again afterwards.
        /// </summary>
        public void Release()
        {
            m_hParent.Release();
            m_hParent = null;
            m_hBlurNode.Release();
            m_hBlurNode = null;
            
            for (int i = 0; i < m_nPartCount; i++)
            {
                m_hPartArray[i].Release();
                m_hBlurPartArray[i].Release();
                m_hColliderArray[i].Release();
            }
            
            m_hPartArray = null;
            m_hBlurPartArray = null;
            m_hColliderArray = null;
            m_hCurrentTransitionData = null;
            m_hParentAnimation = null;
            m_hPartAnimationArray = null;
            m_hPartTransitionAnimTimeArray = null;
        }
    }
}
