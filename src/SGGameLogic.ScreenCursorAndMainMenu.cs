/*
 * Animates the on-screen cursor every frame and builds and manages the main-menu button strip
 * attached to the main camera. SGScreenCursor.Update reads the game state, the touch count and the
 * mouse position, and advances several alpha, scale and timer fields. It then writes those values
 * to mesh vertex colours, the trail materials' _AlphaScaler and the transforms. RequestHideAndFade
 * and RequestInteractiveCursor only set fields that the next Update consumes. SGMainMenu's
 * constructor creates the parent, seven button and highlight pairs, a tooltip and an overlay, all
 * with renderers off. GotoState and Reset then switch those renderers and positions as the menu
 * moves between its four states.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour {
    public partial class SGScreenCursor {

        /// <summary>
        /// Zeroes every cursor part at once and restarts the fade-in timer at -2. Update multiplies
        /// alpha by Clamp01(timer / 4), so the cursor stays invisible for 2 seconds while the timer
        /// runs from -2 to 0. It then ramps linearly for 4 seconds, and the fade ends once the
        /// timer passes 4, about 6 seconds after the call.
        /// </summary>
        public void RequestHideAndFade() {
            this.m_fCursorFadeInTimer = -2.0f;
            this.m_bCursorFadeInProgress = true;
            this.m_fCurrentAlpha = 0.0f;
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hDot, 0.0f);
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hCircle, 0.0f);
            this.m_hTrail[0].hRenderer.sharedMaterial.SetFloat("_AlphaScaler", 0.0f);
            this.m_hTrail[1].hRenderer.sharedMaterial.SetFloat("_AlphaScaler", 0.0f);
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hInteract[0], 0.0f);
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hInteract[1], 0.0f);
        }

        /// <summary>
        /// Update treats the cursor as interactive while frameCount minus this value is below 2,
        /// which covers the request frame and the frame after it. A request on frame 100 holds
        /// through frame 101 and lapses on 102, so callers must repeat the request each frame to
        /// keep the effect.
        /// </summary>
        public void RequestInteractiveCursor() {	
		    this.m_nInteractiveCursorRequestOnFrame = Time.frameCount;
        }

        /// <summary>
        /// Per-frame driver. It first derives visibility flags, then smooths cursor speed and
        /// advances the alpha accumulators, then writes alpha, scale and position to the meshes.
        /// After that it steps or starts the dark-mode colour transition and finally plays press
        /// and release sounds on input edges. fDeltaTime scales every rate below, so each "per
        /// second" figure assumes real frame time.
        /// </summary>
        public void Update(float fDeltaTime, bool bCompanionActive, bool bUseSoftCursor) {
		    // Runs at most once, because the flag is cleared here. It only fires when the intro
		    // episode is current on the first Update.
		    if(this.m_bFirstTime && GameLogic.EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_01_INTRO) {
			    this.m_bFirstTime = false;
                this.RequestHideAndFade();
            }

            // && binds tighter than ||, so there are two cases. The first is any state past Intro
            // that is not a cutscene or prologue and has no credits rolling. The second is a
            // cutscene that allows the cursor.
            bool bCursorFlip = GameLogic.GetCurrentState() > SGGameLogic.GAMESTATE_Intro && GameLogic.GetCurrentState() != SGGameLogic.GAMESTATE_Cutscene && GameLogic.GetCurrentState() != SGGameLogic.GAMESTATE_Prologue && !GameLogic.EpisodeHandler.IsCreditsRolling() 
                        || GameLogic.GetCurrentState() == SGGameLogic.GAMESTATE_Cutscene && GameLogic.IsCursorVisibleDuringCutscene();
            
            bool bCursorPressed = GameUtils.InputHandler.GetTouchCount() > 0;
            bool bCursorInteractive = GameLogic.GetCurrentState() > SGGameLogic.GAMESTATE_Intro && GameLogic.IsCurrentCursorPosInteractable();
		    // Computed before the companion and request overrides below, so it uses the raw flags.
		    // When it is true, the press and release sounds at the end are skipped.
		    bool bAlertCursorFlip = !bCompanionActive && !bCursorFlip && !bCursorInteractive;

            // With the companion active, the cursor is forced visible but never interactive,
            // unless a RequestInteractiveCursor from the last two frames sets it again just below.
            if(bCompanionActive) {
                bCursorFlip = true;
                bCursorInteractive = false;
            }

            if((Time.frameCount - this.m_nInteractiveCursorRequestOnFrame) < 2) {
                bCursorInteractive = true;
            }            

            // The mouse position is normalised by screen size and then mapped to world units, the
            // same space as the parent's position.
            float fPositionX = GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x / DeviceSpecific.SCREENWIDTH);
            float fPositionY = GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y / DeviceSpecific.SCREENHEIGHT);
		    
            // The parent still holds last frame's position here, because it is only moved further
            // down. So the sum is the Manhattan distance moved this frame, which then decays by
            // Clamp01(dt * 16). At 60 fps that keeps about 73%: a 40-unit jump from rest gives
            // about 29.3, which puts the trail scaler at roughly 0.11.
            if(!this.m_bLostFocusHide && this.m_fLostFocusResumeDelay < 0) {
                this.m_fCursorVelocity += Mathf.Abs(this.m_hParent.hTransitionData.vPosition.x - fPositionX);
                this.m_fCursorVelocity += Mathf.Abs(this.m_hParent.hTransitionData.vPosition.y - fPositionY);
                this.m_fCursorVelocity = Mathf.Lerp(this.m_fCursorVelocity, 0f, Mathf.Clamp01(fDeltaTime * 16f));
            }
            else {
                this.m_fCursorVelocity = 0.0f;
            }
			
            // The accumulators only change once loading has completed. The dot fades in at 1 per
            // second and out at twice that rate.
            if(GameLogic.GetCurrentState() > SGGameLogic.GAMESTATE_LoadComplete) {
                if(bCursorFlip || bCursorInteractive) {
                    this.m_fCurrentAlpha += fDeltaTime;
                }
                else {
                    this.m_fCurrentAlpha -= fDeltaTime * 2f;
                }

                // The resume delay counts down only while the lost-focus hide is off. The trail
                // alpha moves only after the delay goes negative, fading out at 8 per second when
                // pressed or with the companion active, and in at 4 per second otherwise.
                if(!this.m_bLostFocusHide) {
                    this.m_fLostFocusResumeDelay -= fDeltaTime;
                    if(this.m_fLostFocusResumeDelay < 0f) {
                        if(bCursorPressed || bCompanionActive) {
                            this.m_fTrailAlpha -= fDeltaTime * 8f;
                        }
                        else {
                            this.m_fTrailAlpha += fDeltaTime * 4f;
                        }
                    }
                }
            }

            this.m_fTrailAlpha = Mathf.Clamp01(this.m_fTrailAlpha);
            // The lower bound is 0.2 rather than zero. So outside a fade the
            // dot never drops below that base, and only the fade-in multiply below can take it
            // fully to zero.
            this.m_fCurrentAlpha = Mathf.Clamp(this.m_fCurrentAlpha, 0.2f, 1.0f);

            // This is applied after the 0.2 clamp, so during a fade the multiply can pull the dot
            // below that floor to zero.
            if(this.m_bCursorFadeInProgress) {
                this.m_fCursorFadeInTimer += fDeltaTime;
                this.m_fCurrentAlpha *= Mathf.Clamp01(this.m_fCursorFadeInTimer / 4.0f);
                if(this.m_fCursorFadeInTimer > 4.0f) {
                    this.m_bCursorFadeInProgress = false;
                }
            }

            // While the cursor is interactive and unpressed, the timer keeps only its fractional
            // part, so it cycles from 0 to 1 once per second (1.3 becomes 0.3). Otherwise it is
            // clamped and settles at 1. The timer drives the ring scale and the ring crossfade
            // below.
            this.m_fCursorInteractTimer += fDeltaTime;
            if(bCursorInteractive && !bCursorPressed) {
                this.m_fInteractAlpha += fDeltaTime * 2f;
                this.m_fCursorInteractTimer -= (int)this.m_fCursorInteractTimer;
            }
            else {
                this.m_fInteractAlpha -= fDeltaTime;
                this.m_fCursorInteractTimer = Mathf.Clamp01(this.m_fCursorInteractTimer);
            }
            this.m_fInteractAlpha = Mathf.Clamp01(this.m_fInteractAlpha);
            // With the soft cursor or the companion, the highlight drops at 4 per second to a
            // floor of 0.25. Otherwise it rises at 2 per second back to 1.
            if(bUseSoftCursor || bCompanionActive) {
                this.m_fHighlightAlpha -= fDeltaTime * 4f;
            }
            else {
                this.m_fHighlightAlpha += fDeltaTime * 2f;
            }
            this.m_fHighlightAlpha = Mathf.Clamp(this.m_fHighlightAlpha, 0.25f, 1.0f);
            
            // The trail shows only once the smoothed velocity exceeds 24, and it
            // reaches full strength 48 units above that.
            float fTrailScaler = Mathf.Clamp01((this.m_fCursorVelocity - 24f) / 48f);
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hDot, this.m_fCurrentAlpha);
            // The circle gives way as the interact rings appear. For example, alpha 1, interact
            // 0.6 and highlight 0.25 give 0.4 × 0.25 = 0.1.
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hCircle, Mathf.Clamp01(this.m_fCurrentAlpha - this.m_fInteractAlpha) * this.m_fHighlightAlpha);

            // The trail fades out as the camera zooms in. At a uniform scale of 1 it is
            // unaffected, and at 1 + 0.1 it is fully hidden.
            float fTrailAlpha = this.m_fTrailAlpha * this.m_fCurrentAlpha * fTrailScaler * (1.0f - Mathf.Clamp01((GameLogic.GetGameCameraCustomTransformUniformScale() - 1.0f) / 0.1f));
            // The dark-mode value splits the trail between the two trail materials. Their two
            // factors sum to 1, so the total trail strength is the same at any point of the
            // transition.
            this.m_hTrail[0].hRenderer.sharedMaterial.SetFloat("_AlphaScaler", fTrailAlpha * (1.0f - Mathf.Clamp01(this.m_fDarkModeTransitionValue)));
            this.m_hTrail[1].hRenderer.sharedMaterial.SetFloat("_AlphaScaler", fTrailAlpha * Mathf.Clamp01(this.m_fDarkModeTransitionValue));

            // Ring 1 grows from its initial scale to twice that as the timer goes from 0 to 1
            // while fading out, and ring 0 fades in. Together they form a repeating pulse while
            // the cursor is interactive.
            float fCursorInteractScale = 1.0f + this.m_fCursorInteractTimer;
            this.m_hInteract[1].hTransitionData.vScale.x = this.m_hInteract[1].vTransitionInitialScale.x * fCursorInteractScale;
            this.m_hInteract[1].hTransitionData.vScale.y = this.m_hInteract[1].vTransitionInitialScale.y * fCursorInteractScale;
            this.m_hInteract[1].hTransform.localScale = this.m_hInteract[1].hTransitionData.vScale;
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hInteract[0], this.m_fCursorInteractTimer * this.m_fInteractAlpha);
            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hInteract[1], (1.0f - this.m_fCursorInteractTimer) * this.m_fInteractAlpha);
            
            if(bCursorPressed) {
                // A press snaps the circle to the 0.7 scale. After release it grows
                // back to full size at 2 per second.
                this.m_fCurrentScaleFactor = 0.7f;
            }
            else {
                this.m_fCurrentScaleFactor += fDeltaTime * 2f;
            }
            // The clamp caps the factor at 1. After a release, going from 0.7 back to full size
            // takes 0.3 / 2 = 0.15 seconds.
            this.m_fCurrentScaleFactor = Mathf.Clamp01(this.m_fCurrentScaleFactor);
            this.m_hCircle.hTransitionData.vScale.x = this.m_hCircle.vTransitionInitialScale.x * this.m_fCurrentScaleFactor;
            this.m_hCircle.hTransitionData.vScale.y = this.m_hCircle.vTransitionInitialScale.y * this.m_fCurrentScaleFactor;
            // Interact ring 0 shares the circle's scale, so it shrinks on a press too. Ring 1
            // keeps its own scale, set above.
            this.m_hInteract[0].hTransform.localScale = this.m_hCircle.hTransform.localScale = this.m_hCircle.hTransitionData.vScale;

            // The parent is moved only after the velocity step, which is what lets the next Update
            // measure the distance moved.
            this.m_hParent.hTransitionData.vPosition.x = fPositionX;
            this.m_hParent.hTransitionData.vPosition.y = fPositionY;
            this.m_hParent.hTransform.localPosition = this.m_hParent.hTransitionData.vPosition;
            
            // Both trails share one position, which cancels the game view offset and follows the
            // camera's custom transform offset.
            this.m_hTrail[0].hTransitionData.vPosition.x = -GameLogic.GetGameViewOffsetX() + GameLogic.GetGameCameraCustomTransformOffsetX();
            this.m_hTrail[0].hTransitionData.vPosition.y = -GameLogic.GetGameViewOffsetY() + GameLogic.GetGameCameraCustomTransformOffsetY();
            this.m_hTrail[0].hTransform.localPosition = this.m_hTrail[1].hTransform.localPosition = this.m_hTrail[1].hTransitionData.vPosition = this.m_hTrail[0].hTransitionData.vPosition;
            
            // m_bDarkMode still holds the old mode during the transition. The value moves toward 0
            // when leaving dark and toward 1 when entering, at 4 per second, so each transition
            // takes about 0.25 seconds. The vertex colour runs from 1 at 0 down to 0.15 at 1.
            if(this.m_bDarkModeTransitionInProgress) {
                if(this.m_bDarkMode) {
                    this.m_fDarkModeTransitionValue -= fDeltaTime * 4.0f;
                }
                else {
                    this.m_fDarkModeTransitionValue += fDeltaTime * 4.0f;
                }

                float fAdjustedColor = 1.0f - Mathf.Clamp01(this.m_fDarkModeTransitionValue) * 0.85f;
                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hDot, fAdjustedColor);
                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hCircle, fAdjustedColor);
                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hInteract[0], fAdjustedColor);
                GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(this.m_hInteract[1], fAdjustedColor);

                // The mode flips only once the value leaves 0..1, and the clamp then leaves it
                // exactly at 0 or 1, ready for the opposite transition.
                if(this.m_fDarkModeTransitionValue < 0.0f || this.m_fDarkModeTransitionValue > 1.0f) {
                    this.m_bDarkMode = !this.m_bDarkMode;
                    this.m_bDarkModeTransitionInProgress = false;
                    this.m_fDarkModeTransitionValue = Mathf.Clamp01(this.m_fDarkModeTransitionValue);
                }
            }
            else {
                // A new target is only evaluated when no transition is running, so a change
                // mid-transition is picked up after it ends. Only the portal and future episodes
                // can ask for the dark cursor. Any other episode yields false, which brings a dark
                // cursor back to light.
                bool bDarkModeCursor = false;
                // While the companion is active, the dark cursor is only considered when the
                // cursor's X lies beyond 256 from centre.
                if(!bCompanionActive || Mathf.Abs(fPositionX) > 256f) {
                    switch(GameLogic.EpisodeHandler.GetCurrentEpisode()) {
                        case SGEpisodeHandler.EPISODE_08_PORTAL:
                            bDarkModeCursor = !GameLogic.EpisodeHandler.IsPortalTunnelVisible() &&
                                                     GameLogic.EpisodeHandler.IsAnyClusterDestroyed() &&
                                                     !GameLogic.IsCurrentCursorPosInteractable();

                            // When the portal is open, the episode handler decides the final
                            // answer, but only if the conditions above already held.
                            if(bDarkModeCursor && GameLogic.EpisodeHandler.IsPortalOpen()) {
                                bDarkModeCursor = GameLogic.EpisodeHandler.IsPortalDarkModeCursor();
                            }
                            break;
                        case SGEpisodeHandler.EPISODE_09_FUTURE:
                            bDarkModeCursor = (!GameLogic.EpisodeHandler.IsCreditsRolling() && !GameLogic.EpisodeHandler.IsWalkAgain()) || GameLogic.EpisodeHandler.IsFutureMessage();
                            break;
                    }
                }

                if(bDarkModeCursor) {
                    if(!this.m_bDarkMode) {				
                        this.m_bDarkModeTransitionInProgress = true;
                    }
                }
                else {
                    if(this.m_bDarkMode) {
                        this.m_bDarkModeTransitionInProgress = true;
                    }
                }
            }

            // Sounds fire only on the frame the press state changes. The last-frame flag is
            // updated even when sounds are skipped, so a suppressed edge is not played later.
            if(!bAlertCursorFlip) {
                if(bCursorPressed && !this.m_bLastFrameCursorPressed) {
                    GameLogic.PlayGameAudio(SFX_SCREENCURSOR_PRESS, false);
                }
                else if(!bCursorPressed && this.m_bLastFrameCursorPressed) {
                    GameLogic.PlayGameAudio(SFX_SCREENCURSOR_RELEASE, false);
                }
            }
            this.m_bLastFrameCursorPressed = bCursorPressed;
            this.m_bLastFrameCursorInteractive = bCursorInteractive && !bCursorPressed;
        }
    }

    public partial class SGMainMenu {

        /// <summary>
        /// Slot i sits at i × -30 from the parent, so the seven slots span from 0 to -180.
        /// </summary>
        private const float BUTTON_SPACING = 30f;
        private const float MAINMENU_BASE_ALPHA = 0.22f;
        private const float MAINMENU_HIGHLIGHT_ALPHA = 0.18f;
        private const float MAINMENU_INTROFADE_TOTALTIME = 4f;

        /// <summary>
        /// These are button ids, not array indices. The per-button arrays are indexed by slot, and
        /// MENU_BUTTON_ORDER maps each slot to its id.
        /// </summary>
        private const int BTN_SHOWHIDE = 0;
        private const int BTN_MAP = 1;
        private const int BTN_ENCYCLOPEDIA = 2;
        private const int BTN_JOURNAL = 3;
        private const int BTN_HINTS = 4;
        private const int BTN_SETTINGS = 5;
        private const int BTN_QUIT = 6;
        private const int BTN_COUNT = 7;

        private const int STATE_Hidden = 0;
        private const int STATE_Hide = 1;
        private const int STATE_Show = 2;
        private const int STATE_Visible = 3;

        private bool m_bFirstTime = true;
        private int m_nState = STATE_Hidden;
        private float m_fStateTime = 0f;
        /// <summary>
        /// -2 is half of MAINMENU_INTROFADE_TOTALTIME. GotoState sets the same value again when the
        /// first show starts the intro fade.
        /// </summary>
        private float m_fIntroFadeInTimer = -2.0f;
        private bool m_bIntroFadeInProgress = false;
        private bool m_bTouchReleaseRequired = false;
        private bool m_bMinimized = false;
        private bool m_bMinimizeInProgress = false;
        private bool m_bMinimizeUVDirtyFlag = false;
        private float m_fMinimizeInterpolator = 0.0f;
        
        private int m_nHighlightIndex = -1;
        /// <summary>
        /// Slot 0, the rightmost at x 0, is QUIT, and slot 6, the leftmost, is SHOWHIDE.
        /// IsButtonEnabled and the arrays go through this table.
        /// </summary>
        private readonly int[] MENU_BUTTON_ORDER = new int[] { BTN_QUIT, BTN_SETTINGS, BTN_HINTS, BTN_JOURNAL, BTN_ENCYCLOPEDIA, BTN_MAP, BTN_SHOWHIDE };
        private bool m_bDarkMode = false;
        private float m_fDarkModeTransitionValue = 0f;
        private bool m_bDarkModeTransitionInProgress = false;
        private float m_fButtonTooltipAlpha = 0f;
        private float m_fMylingBloodAlpha = 0.0f;
        private float m_fTimeSinceHighlightChange = 0f;
        private SGGameUI.SGTextRect m_hButtonTooltip;
        private SGGameUtils.SGGameObject m_hParent;
        private float[] m_hButtonAlpha;
        private SGGameUtils.SGGameObject m_hMylingBlood;
        private SGGameUtils.SGGameObject[] m_hButtonArray;
        private SGGameUtils.SGGameObject[] m_hHighlightArray;

        private static SGGameLogic GameLogic;
        private static SGGameUtils GameUtils;
        private static SGDeviceSpecific DeviceSpecific;

        /// <summary>
        /// The static references are looked up by scene object name only while they are null. The
        /// "core", "device" and "maincamera" objects must therefore exist when the first menu is
        /// built.
        /// </summary>
        public SGMainMenu() {
            if(GameLogic == null) {
                GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
            }
            if(GameUtils == null) {
                GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
            }
            if(DeviceSpecific == null) {
                DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
            }

            GameObject hMainCamera = GameObject.Find("maincamera");
            this.m_hParent = GameUtils.GameObjectHandler.CreateSGGameObject("mainmenu");
            this.m_hParent.hTransform.parent = hMainCamera.transform;
            this.m_hParent.hGameObject.layer = 8;

            // The menu is anchored 28 units in from the top-right corner of the game scene. The
            // same position is also kept as the initial position that Reset returns to.
            this.m_hParent.hTransitionData.vPosition.x = DeviceSpecific.GAMESCENE_HALFWIDTH - 28f;
            this.m_hParent.hTransitionData.vPosition.y = DeviceSpecific.GAMESCENE_HALFHEIGHT - 28f;
            this.m_hParent.hTransitionData.vPosition.z = 0.9f;
            this.m_hParent.hTransform.localPosition = this.m_hParent.vTransitionInitialPos = this.m_hParent.hTransitionData.vPosition;
            this.m_hButtonAlpha = new float[7];

            this.m_hButtonArray = new SGGameUtils.SGGameObject[7];
            this.m_hHighlightArray = new SGGameUtils.SGGameObject[7];

            // In slot 6, SHOWHIDE is nudged right by 4 to x = -176 and is half as wide (16 instead
            // of 32). Every other slot uses a 32 × 32 quad.
            for(int i = 0; i < 7; i++) {
                int nIndex = MENU_BUTTON_ORDER[i];
                float fPositionX = i * -BUTTON_SPACING;
                float fScaleX = 32f;
                float fScaleY = 32f;

                if(nIndex == BTN_SHOWHIDE) {
                    fPositionX += 4.0f;
                    fScaleX = 16.0f;
                }

                this.m_hButtonArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
                this.m_hButtonArray[i].hGameObject.name = "btn" + nIndex;
                this.m_hButtonArray[i].hTransform.parent = this.m_hParent.hTransform;
                this.m_hButtonArray[i].hGameObject.layer = 8;
                this.m_hButtonArray[i].hTransform.localPosition = this.m_hButtonArray[i].hTransitionData.vPosition = this.m_hButtonArray[i].vTransitionInitialPos = new Vector3(fPositionX, 0f, 0f);
                this.m_hButtonArray[i].hTransform.localScale = this.m_hButtonArray[i].hTransitionData.vScale = this.m_hButtonArray[i].vTransitionInitialScale = new Vector3(fScaleX, fScaleY, 1.0f);
                // The renderers stay off until GotoState(STATE_Show) enables them.
                this.m_hButtonArray[i].hRenderer.enabled = false;
                this.m_hHighlightArray[i] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
                this.m_hHighlightArray[i].hGameObject.name = "highlight" + nIndex;
                this.m_hHighlightArray[i].hTransform.parent = this.m_hButtonArray[i].hTransform;
                this.m_hHighlightArray[i].hGameObject.layer = 8;
                this.m_hHighlightArray[i].hRenderer.enabled = false;

                if(nIndex == BTN_SHOWHIDE) {
                    // The SHOWHIDE highlight gets a zero-size UV rectangle, so it has no visible
                    // area of its own.
                    GameUtils.GameObjectHandler.SetPolygonUV(this.m_hHighlightArray[i].hMesh, 0f, 0f, 0f, 0f);
                    GameUtils.GameObjectHandler.SetPolygonUV(this.m_hButtonArray[i].hMesh, 0.015625f, 0.03125f, 0.125f, 0.9375f);
                }
                else {
                    GameUtils.GameObjectHandler.SetPolygonUV(this.m_hHighlightArray[i].hMesh, 0.03125f, 0.03125f, 0.4375f, 0.96875f);
                    // The third UV argument steps by 0.03125 per button id. MAP (id 1) uses 0.0625
                    // and QUIT (id 6) uses 0.21875, while every highlight uses one shared region.
                    GameUtils.GameObjectHandler.SetPolygonUV(this.m_hButtonArray[i].hMesh, 0.03125f, 0.03125f, 0.0625f + (nIndex - 1) * 0.03125f, 0.96875f);
                }
            }

            this.m_hButtonTooltip = new SGGameUI.SGTextRect();
            // The tooltip sits 8 right of and 28 below the parent and is right-aligned.
            // OnResolutionChange repeats these offsets, so the two places must stay in step.
            this.m_hButtonTooltip.Init(this.m_hParent.hTransitionData.vPosition.x + 8f, this.m_hParent.hTransitionData.vPosition.y - 28f, -1, 0, 12, TextAnchor.MiddleRight, TextAlignment.Right, Color.white);
            this.m_hButtonTooltip.SetCustomDepth(-319.5f);
            this.m_hButtonTooltip.SetCustomRenderLayer(8);
            this.m_hButtonTooltip.SetTextColorSingleValue(0.5f);

            this.m_hMylingBlood = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MAP);
            this.m_hMylingBlood.hGameObject.name = "mylingblood";
            this.m_hMylingBlood.hTransform.parent = this.m_hButtonArray[BTN_HINTS].hTransform;
            this.m_hMylingBlood.hGameObject.layer = 8;
            this.m_hMylingBlood.hTransform.localScale = this.m_hMylingBlood.hTransitionData.vScale = this.m_hMylingBlood.vTransitionInitialScale = new Vector3(1f, 1.5f, 1f);
            this.m_hMylingBlood.hTransform.localPosition = this.m_hMylingBlood.vTransitionInitialPos = this.m_hMylingBlood.hTransitionData.vPosition = new Vector3(0f, -0.1f, -0.1f);
            this.m_hMylingBlood.hRenderer.enabled = false;
            GameUtils.GameObjectHandler.SetPolygonUV(this.m_hMylingBlood.hMesh, 0.03125f, 0.046875f, 0.96875f, 0.484375f);
        }

        /// <summary>
        /// Returns the menu to Hidden: renderers off, highlight cleared, button positions restored
        /// and minimise state cleared. The overlay is kept when the tears are visible. Only the
        /// parent's X is restored, and its Y is left as it is.
        /// </summary>
        private void Reset() {
            this.m_nState = STATE_Hidden;
            this.m_fStateTime = 0f;
            this.m_nHighlightIndex = -1;
            this.m_fButtonTooltipAlpha = 0f;
            this.m_fTimeSinceHighlightChange = 0f;
            this.m_hButtonTooltip.Hide();

            for(int i = 0; i < 7; i++) {
                this.m_hButtonArray[i].hRenderer.enabled = false;
                this.m_hHighlightArray[i].hRenderer.enabled = false;
                this.m_hButtonArray[i].hTransitionData.vPosition = this.m_hButtonArray[i].vTransitionInitialPos;
                this.m_hButtonArray[i].hTransform.localPosition = this.m_hButtonArray[i].hTransitionData.vPosition;
            }

            this.m_bMinimized = false;
            this.m_bMinimizeInProgress = false;
            this.m_bMinimizeUVDirtyFlag = false;
            this.m_fMinimizeInterpolator = 0f;

            if(!GameLogic.EpisodeHandler.IsMylingTearsVisible()) {
                this.m_fMylingBloodAlpha = 0f;
                this.m_hMylingBlood.hRenderer.enabled = false;
            }
            
            this.m_hParent.hTransitionData.vPosition.x = this.m_hParent.vTransitionInitialPos.x;
            this.m_hParent.hTransform.localPosition = this.m_hParent.hTransitionData.vPosition;
        }

        public bool IsHidden() {
            return this.m_nState == STATE_Hidden;
        }

        public bool IsButtonHighlighted() {
            return (this.m_nHighlightIndex != -1);
        }

        /// <summary>
        /// nIndex is a slot, not a button id; the switch maps it through MENU_BUTTON_ORDER. Any
        /// button other than MAP, ENCYCLOPEDIA and HINTS returns true.
        /// </summary>
        bool IsButtonEnabled(int nIndex) {
            bool bButtonEnabled = true;

			switch(this.MENU_BUTTON_ORDER[nIndex])	{
                case BTN_MAP:
				    if((GameLogic.EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_01_INTRO && !GameLogic.EpisodeHandler.IsFutureBoxCodeVisible()) 
                        || GameLogic.EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_08_PORTAL
                        || GameLogic.EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_09_FUTURE
                        || GameLogic.EpisodeHandler.IsGrimVisible()) {
						
                        bButtonEnabled = false;
				    }
                break;
                case BTN_ENCYCLOPEDIA:
					if(GameLogic.EpisodeHandler.IsMylingTearsVisible() && GameLogic.GetCurrentState() != SGGameLogic.GAMESTATE_Play) {
						bButtonEnabled = false;
					}
                break;
                case BTN_HINTS:
					if(GameLogic.EpisodeHandler.GetCurrentEpisode() ==  SGEpisodeHandler.EPISODE_01_INTRO 
                        || GameLogic.EpisodeHandler.GetCurrentEpisode() ==  SGEpisodeHandler.EPISODE_10_BOX 
                        || GameLogic.EpisodeHandler.IsCreditsRolling() || GameLogic.EpisodeHandler.IsWalkAgain()) {
						
                        bButtonEnabled = false;
				    }
                break;
			}
            
            return bButtonEnabled;
        }

        /// <summary>
        /// Answers only in the Visible state. The hit box is 40 units tall around the parent's Y
        /// and runs from parent X - 200 to parent X + 20, which is the 180-unit slot span plus a
        /// 20-unit margin on each side.
        /// </summary>
        public bool IsCurrentCursorWithin() {
            bool bCursorWithin = false;

            if(this.m_nState == STATE_Visible) {
                float fPositionX = GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x / DeviceSpecific.SCREENWIDTH);
                float fPositionY = GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y / DeviceSpecific.SCREENHEIGHT);
                if(Mathf.Abs(fPositionY - this.m_hParent.hTransitionData.vPosition.y) < 20f && fPositionX < this.m_hParent.hTransitionData.vPosition.x + 20f && fPositionX > this.m_hParent.hTransitionData.vPosition.x - 180 - 20f) {
                    bCursorWithin = true;
                }
            }

            return bCursorWithin;
        }

        /// <summary>
        /// Every call resets the state time. Show staggers the start alphas by slot, from 0 for
        /// slot 0 down to -0.06 for slot 6, so the leftmost buttons appear last. It also turns
        /// every renderer on at alpha 0. Visible clears the first-time flag and requires a touch
        /// release first.
        /// </summary>
        private void GotoState(int nState) {
            switch(nState) {
                case STATE_Hide:
                    this.m_nHighlightIndex = -1;
                break;
                case STATE_Show:
                    // The intro fade only starts on the first show while the episode value is 0.
                    if(this.m_bFirstTime && GameLogic.EpisodeHandler.GetCurrentEpisode() == 0) {
                        this.m_fIntroFadeInTimer = -MAINMENU_INTROFADE_TOTALTIME / 2f;
                        this.m_bIntroFadeInProgress = true;
                    }

                    this.m_hButtonTooltip.Show();
                    this.m_hButtonTooltip.SetTextAlphaColor(0f);
                    for(int i = 0; i < 7; i++) {
                        this.m_hButtonAlpha[i] = i * -0.01f;
                        this.m_hButtonArray[i].hRenderer.enabled = true;
                        this.m_hHighlightArray[i].hRenderer.enabled = true;
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hButtonArray[i], 0f);
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(this.m_hHighlightArray[i], 0f);
                    }
                break;
                case STATE_Visible:
                    this.m_bFirstTime = false;
                    this.m_bTouchReleaseRequired = true;
                break;
            }

            this.m_nState = nState;
            this.m_fStateTime = 0f;
        }

        /// <summary>
        /// It also overwrites the initial position, so a later Reset restores the new anchor rather
        /// than the old one.
        /// </summary>
        public void OnResolutionChange() {
            this.m_hParent.hTransitionData.vPosition.x = DeviceSpecific.GAMESCENE_HALFWIDTH - 28f;
            this.m_hParent.hTransitionData.vPosition.y = DeviceSpecific.GAMESCENE_HALFHEIGHT - 28f;
            this.m_hParent.hTransform.localPosition = this.m_hParent.vTransitionInitialPos = this.m_hParent.hTransitionData.vPosition;
            this.m_hButtonTooltip.SetPosition(this.m_hParent.hTransitionData.vPosition.x + 8f, this.m_hParent.hTransitionData.vPosition.y - 28f);
        }
    }
}
