/*
 * Drives two portal puzzles inside the SGGameLogic partial class, each a per-frame state machine
 * built on a common SGPortalPuzzle base. The IQ puzzle fades in six stars, records the order in
 * which the player touches them and, once the last touch effect has faded, either replays its
 * outro or restarts the round. The Kosmo puzzle loads a "portal_kosmo" mesh hierarchy into one
 * flat part array, sets depths, sprite frames, per-part transition animations and outro triggers,
 * and can release all of it again. Both pick transition animations from an array laid out
 * part-major, with TRANSANIM_COUNT slots per part, and apply them from a shared scratch
 * SGTransitionData. GotoState runs the entry actions for a state and then stores the state and
 * zeroes the state timer, so the timer always counts from the last switch.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour {

#region IQ
public partial class SGPortalIQ : SGGameLogic.SGPortalPuzzle {

	/// <summary>
	/// Picks one cell of a sprite sheet for a part's mesh by setting its polygon UV cell size and
	/// offset; only parts 0 and 2 have a layout here, and any other index is ignored.
	/// </summary>
	void SetPartSprite(int nPartIndex, int nAnimFrame) {
		float fUV_X = 0;
		float fUV_Y = 0;
		
		switch(nPartIndex) {
			case 0:
				// Part 0 uses an 8-frame sheet of 4 columns by 2 rows; for example frame 5 gives x
				// = 1*7/32 and, being at least 4, y = 0, while frames 0 to 3 sit in the row at
				// 5/32.
				fUV_X = ((float)(nAnimFrame%4))*(7/32f);
				fUV_Y = nAnimFrame>=4?0:(5/32f);
				SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 7/32f, 5/32f, fUV_X, fUV_Y);
				break;
			case 2:
				// Part 2 uses 2 columns by 2 rows; frames 0 and 1 sit at y = 3/8 + 1/3.2 = 0.6875,
				// frames 2 and 3 at y = 3/8, so frame 3 gives x = 23/64, y = 3/8.
				fUV_X = ((float)(nAnimFrame%2))*(23/64f);
				fUV_Y = nAnimFrame>=2?(3/8f):(3/8f+1/3.2f);
				SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 23/64f, 1/3.2f, fUV_X, fUV_Y);
				break;
		}
	}
	
	public override void OnPuzzleStart(){
		GotoState(STATE_IDLE);
	}
	public override bool IsOutroInProgress() {
		return (m_nState==STATE_OUTRO);	
	}
	
	public override bool IsCompleted() {
		return (m_nState==STATE_FINISHED);	
	}
	
	/// <summary>
	/// Switches every part to the given transition animation slot and restarts its clock; an
	/// out-of-range slot is ignored, and parts with no animation in that slot are skipped.
	/// </summary>
	void ChangeTransitionAnim(int nTransAnim) {
		if(nTransAnim<0||nTransAnim>=TRANSANIM_COUNT)return;
		
		m_fCurrentTransitionAnimTime = 0;
		m_nCurrentTransitionAnimState = nTransAnim;
		
		for(int i=0; i<PART_COUNT; ++i) {
			int Index = i*TRANSANIM_COUNT;
			// prevents null reference exception on disabled game object
			if(m_hTransitionAnimation2DArray[nTransAnim+Index]!=null)
				m_hTransitionAnimation2DArray[nTransAnim+Index].ClearAnimationTriggerFlags();
		}
	}
	
	bool IsAnimationTriggerActive(int nID) {
		bool bData = false;
		return bData;
	}
	
	bool IsAnimationTriggerFinished(int nID) {
		bool bData = false;
		return bData;
	}
	
	float GetAnimationTriggerInterpolator(int nID) {
		float fData = 0;
		return fData;
	}
	
	/// <summary>
	/// Runs the entry actions for the new state; IDLE only shows the helix and background at full
	/// alpha, and the actual round setup happens in INIT on the following Update.
	/// </summary>
	protected override void GotoState(int nState){
		switch(nState) {
			case STATE_IDLE:
				m_hPartArray[PART_HELIX].hRenderer.enabled = true;
				m_hPartArray[PART_BG].hRenderer.enabled = true;
				SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[PART_BG], 1f);
				break;
			// Starts a round: the expected next star returns to 0, the sequence counts as correct
			// until a wrong touch, and all six stars are shown but fully transparent so Update can
			// fade them in.
			case STATE_INIT:
				m_nNextStarIndex = 0;
				m_bCorrectSequence = true;
				for(int i=0; i<6; ++i) {
					m_hStarFadeInProgress[i] = false;
					m_hTimeSinceStarSelect[i] = 0;
					m_hPartArray[PART_STAR01+i].hRenderer.enabled = true;
					SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[PART_STAR01+i], 0);	
				}
				break;
			// Hides the helix, shows parts 3 to 9, and starts the outro transition animation and
			// its sound together.
			case STATE_OUTRO:
				m_hPartArray[PART_HELIX].hRenderer.enabled = false;
				m_hPartArray[3].hRenderer.enabled = true;
				m_hPartArray[4].hRenderer.enabled = true;
				m_hPartArray[5].hRenderer.enabled = true;
				m_hPartArray[6].hRenderer.enabled = true;
				m_hPartArray[7].hRenderer.enabled = true;
				m_hPartArray[8].hRenderer.enabled = true;
				m_hPartArray[9].hRenderer.enabled = true;
				ChangeTransitionAnim(TRANSANIM_OUTRO);
				SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio( SFX_PORTALIQ_OUTRO, false);
				break;
			case STATE_FINISHED:
				for(int i=0;i<PART_COUNT;++i) {
					if(m_hPartArray[i].hRenderer!=null)m_hPartArray[i].hRenderer.enabled = false;
				}
				break;
		};
		// Storing the state after the switch, with the timer zeroed, means re-entering INIT from
		// INIT restarts the star fade-in from time 0.
		m_nState = nState;
		m_fStateTime = 0;
	}

	public override void Update(float fDeltaTime){
		
		// Does nothing until a state has been set, which happens in OnPuzzleStart.
		if(m_nState==GOTO_STATE_NONE)return;
		
		m_fStateTime+=fDeltaTime;
		
		if(m_nState<STATE_OUTRO){
			// Both sprites advance one frame every 0.125 s of total game time; for example at 1.3
			// s the frame counter is 10, so the helix shows frame 10 % 4 = 2 and the background
			// frame 10 % 8 = 2.
			SetPartSprite(PART_HELIX, (int)(SGGameLogic.SGPortalPuzzle.GameLogic.GetTotalGameTime()/0.125f)%4);
			SetPartSprite(PART_BG, (int)(SGGameLogic.SGPortalPuzzle.GameLogic.GetTotalGameTime()/0.125f)%8);
			
			// The background and star parents turn at 4 degrees per second while each star turns
			// back at -4, and every overlay copies its star's local rotation so the two stay
			// aligned.
			m_hPartArray[PART_BG_PARENT].hTransform.Rotate(0,0,fDeltaTime*4);
			m_hPartArray[PART_STAR_PARENT].hTransform.Rotate(0,0,fDeltaTime*4);			
			
			for(int i=0; i<6; ++i) {
				m_hPartArray[PART_STAR01 + i].hTransform.Rotate(0, 0, fDeltaTime * -4);			
				m_hPartArray[PART_STAR01OVERLAY + i].hTransform.localRotation = m_hPartArray[PART_STAR01 + i].hTransform.localRotation;
			}
		}
		
		// A state of -1 means no transition animation is running.
		if(m_nCurrentTransitionAnimState!=-1) {
			m_fCurrentTransitionAnimTime+=fDeltaTime;

			for(int i=0;i<PART_COUNT;++i) {
				// Slots are part-major, so part i's entry for the running animation is at state +
				// i*TRANSANIM_COUNT.
				int Index = m_nCurrentTransitionAnimState + i*TRANSANIM_COUNT;
				
				if(m_hTransitionAnimation2DArray[Index]!=null) {
					m_hTransitionAnimation2DArray[Index].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
					// The animation drives scale, position and rotation, but depth is taken from
					// the part's own transition data so layering is kept.
					m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;
					// Part 3 gets a uniform z scale equal to its x scale.
					if(i==3) {
						m_hCurrentTransitionData.vScale.z = m_hCurrentTransitionData.vScale.x;
					}
					m_hPartArray[i].hTransform.localScale 		= m_hCurrentTransitionData.vScale;
					m_hPartArray[i].hTransform.localPosition 	= m_hCurrentTransitionData.vPosition;
					m_hPartArray[i].hTransform.localRotation 	= m_hCurrentTransitionData.qRotation;		
				}
			}
		}		
	
		switch(m_nState) {
			// IDLE lasts one frame and then moves straight into INIT.
			case STATE_IDLE:
				GotoState(STATE_INIT);
				break;				
			case STATE_INIT:
				// For the first 2.5 s of INIT stars only fade in; touches are not read until after
				// that.
				if(m_fStateTime < 2.5f) {					
					for(int i=0; i<6; ++i) {
						// Each star starts 0.25 s after the previous one and fades over one
						// second; for example star 2 starts at 0.5 + 0.5 = 1.0 s and is fully
						// opaque at 2.0 s.
						float alpha = Mathf.Clamp01(m_fStateTime - 0.5f - (i*0.25f));
						SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[PART_STAR01+i], alpha);						
					}
				}
				else {
					// check for touch inputs after initial delay				
					if(m_nNextStarIndex < 6 && SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.IsTouchInProgress()) {						
						// Runs only while fewer than six stars are selected and a touch is held; a
						// star already selected is skipped, so holding a finger on it does not
						// count it twice.
						for(int i=0; i<6; ++i) {
							if(m_hStarFadeInProgress[i])continue;
					
							// A star counts as touched when the input's world position is within
							// radius 64 of the star's world x and y.
							if(SGGameLogic.SGPortalPuzzle.GameLogic.IsPointsWithinRadius(m_hPartArray[PART_STAR01 + i].hTransform.position.x, m_hPartArray[PART_STAR01 + i].hTransform.position.y, SGGameLogic.SGPortalPuzzle.GameLogic.GetInputWorldPosX(), SGGameLogic.SGPortalPuzzle.GameLogic.GetInputWorldPosY(), 64)) {
								m_hStarFadeInProgress[i] = true;
								m_hPartArray[PART_STAR01 + i].hRenderer.enabled = false;
								m_hPartArray[PART_STAR01OVERLAY + i].hRenderer.enabled = true;
					
								SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[PART_STAR01OVERLAY + i], 1);
					
								// The correct order is star 0 through star 5 by part index; a
								// touch on any other star marks the whole round as wrong, but the
								// round still continues to six touches.
								if(i != m_nNextStarIndex) {
									m_bCorrectSequence = false;					
								}
					
								// The sound is chosen by how many stars were already picked, not
								// by which star was hit, so the sounds always play in sequence
								// order.
								SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio( SFX_PORTALIQ_SEQUENCE_01 + m_nNextStarIndex, false);
					
								// Moves this star's select effect to the star and makes it fully
								// visible in its batch.
								m_hStarSelectEffectArray[i].hTransitionData.vPosition.x = m_hPartArray[PART_STAR01 + i].hTransform.position.x;
								m_hStarSelectEffectArray[i].hTransitionData.vPosition.y = m_hPartArray[PART_STAR01 + i].hTransform.position.y;					
								SGGameLogic.SGPortalPuzzle.GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hStarSelectEffectArray[i].nBatchID, m_hStarSelectEffectArray[i].nBatchIndex, 1);
					
								++m_nNextStarIndex;
							}
						}
					}
					
					// For each selected star, over one second the overlay fades from 1 to 0 and
					// the effect grows from 2.5 to 3 times its initial scale; for example at 0.4 s
					// alpha is 0.6 and scale 2.7.
					for(int i=0; i<6; ++i) {
						if(!m_hStarFadeInProgress[i])continue;
						
						m_hTimeSinceStarSelect[i] += fDeltaTime;
						
						if(m_hTimeSinceStarSelect[i] < 1) {						
							float fInterpolator = (1-m_hTimeSinceStarSelect[i]);
							SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[PART_STAR01OVERLAY + i], fInterpolator);
							float fScaleInterpolator = 2.5f+m_hTimeSinceStarSelect[i]*0.5f;
							m_hStarSelectEffectArray[i].hTransitionData.vScale.x = m_hStarSelectEffectArray[i].vTransitionInitialScale.x*fScaleInterpolator;
							m_hStarSelectEffectArray[i].hTransitionData.vScale.y = m_hStarSelectEffectArray[i].vTransitionInitialScale.y*fScaleInterpolator;							
							SGGameLogic.SGPortalPuzzle.GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hStarSelectEffectArray[i].nBatchID, m_hStarSelectEffectArray[i].nBatchIndex, fInterpolator);
							SGGameLogic.SGPortalPuzzle.GameUtils.BatchHandler.UpdateBatchTransitionData(m_hStarSelectEffectArray[i].nBatchID, m_hStarSelectEffectArray[i].nBatchIndex, m_hStarSelectEffectArray[i].hTransitionData);						
						}
						else {
							// After one second the overlay is hidden and the effect's batch entry
							// invalidated; this repeats on every later frame because the star
							// stays flagged.
							m_hPartArray[PART_STAR01OVERLAY + i].hRenderer.enabled = false;
							SGGameLogic.SGPortalPuzzle.GameUtils.BatchHandler.InvalidateBatchData(m_hStarSelectEffectArray[i].nBatchID, m_hStarSelectEffectArray[i].nBatchIndex);
						}
					}
					
					// The round ends only when all six stars are flagged and every overlay is
					// hidden, meaning the last touch effect has finished fading.
					if(m_nNextStarIndex == 6) {
						bool bComplete = true;
						for(int i=0; i<6; ++i) {						
							if(!m_hStarFadeInProgress[i] ||  m_hPartArray[PART_STAR01OVERLAY + i].hRenderer.enabled) {
								bComplete = false;	
								break;
							}
						}
						
						if(bComplete) {
							if(m_bCorrectSequence) {
								SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio( SFX_PORTALIQ_CORRECT_SEQUENCE, false);
								GotoState(STATE_OUTRO);
							}
							else {
								SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio( SFX_PORTALIQ_WRONG_SEQUENCE, false);
								// A wrong order returns to INIT, which clears the selections and
								// fades the stars in again.
								GotoState(STATE_INIT);
							}
						}							
					}
				}
				break;			
			case STATE_OUTRO:
				// The background fades out over the first 0.5 s of the outro (alpha 1 - 2t, so 0.5
				// at 0.25 s), and after 3 s the puzzle switches to FINISHED, which hides every
				// part.
				if(m_fStateTime<0.5f)SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[PART_BG], 1-m_fStateTime*2);
				else if(m_fStateTime>3)GotoState(STATE_FINISHED);
				break;
		};
	}
}
#endregion

#region Kosmo
public partial class SGPortalKosmo : SGGameLogic.SGPortalPuzzle {

#region properties

	const int TOTAL_TREE_COUNT = 10;
	const int TOTAL_SYMBOL_COUNT = 8;
	const int TOTAL_OUTRO_PIECECOUNT = 16;

	const float OUTRO_TOTALTIME = 2.8f;
	const float MAX_ROTATION_SPEED = 360.0f;
	const float CODELOCK_TICK_THRESHOLD = 45.0f;
	const float CODELOCK_MAX_RELATIVE_ROTATION = 720.0f;
	const float PLANET_BLINK_TIME = 0.5f;
	
	#region enums

	public const int	PORTALKOSMO_STATE_IDLE			= 0;
	public const int	PORTALKOSMO_STATE_PREPARE_OUTRO	= 1;
	public const int	PORTALKOSMO_STATE_OUTRO			= 2;
	public const int	PORTALKOSMO_STATE_COMPLETE		= 3;

	const int PART_BG						= 0;	
	const int PART_PLANET					= 1;
	const int PART_SYMBOL_01				= 2;
	const int PART_SYMBOL_02				= 3;
	const int PART_SYMBOL_03				= 4;
	const int PART_SYMBOL_04				= 5;
	const int PART_SYMBOL_05				= 6;
	const int PART_SYMBOL_06				= 7;
	const int PART_SYMBOL_07				= 8;
	const int PART_SYMBOL_08				= 9;
	const int PART_SYMBOL_01_PARENT			= 10;
	const int PART_TREE_01					= 18;
	const int PART_OUTRO_PIECE_01			= 28;
	/// <summary>
	/// Parts sit in one flat array: 0 background, 1 planet, 2 to 9 symbols, 10 to 17 symbol
	/// parents, 18 to 27 trees and 28 to 43 outro pieces, giving 44.
	/// </summary>
	const int PART_COUNT					= PART_OUTRO_PIECE_01 + TOTAL_OUTRO_PIECECOUNT;
	
	const int TRANSANIM_IDLE		= 0;
	const int TRANSANIM_OUTRO		= 1;
	const int TRANSANIM_COUNT		= 2;

	const int ANIMTRIGGER_OUTRO_HIDE_BG			= 0;
	const int ANIMTRIGGER_OUTRO_HIDE_ITEMS		= 1;
	const int ANIMTRIGGER_OUTRO_BLACK_PLANET	= 2;
	const int ANIMTRIGGER_OUTRO_PIECES			= 3;	
	const int ANIMTRIGGER_COUNT					= 4;
	
	#endregion
	
	readonly int[] m_hSymbolAttractCodeLockIndex = {	3, -1,
														3, -2,
														2, -3,
														1, -3	};
														
	// local vars
	bool					m_bTouchActive;
	int						m_nCurrentTickSoundIndex;
	int						m_nCurrentSymbolAnimFrameOffset;
	float 					m_fTargetRotation;
	float 					m_fCurrentRotation;
	float 					m_fRotateStartOffset;
	float					m_fCurrentRotationSpeed;
	float					m_fLastRotationDirection;
	float					m_fTimeSinceTouchActivate;
	float					m_fTimeSinceSymbolAttract;
	int						m_nCodeLockCorrectCount;
	float					m_fCodeLockTickRotation;
	float					m_fCodeLockRelativeRotation;
	bool[]					m_hSymbolCodeLockDirtyFlag;
	Vector2					m_vInitialTouchWorldPos = Vector2.zero;
	Vector2					m_vCurrentTouchWorldPos = Vector2.zero;
	Vector2					m_vLastFrameTouchWorldPos = Vector2.zero;
	SGGameUtils.SGGameObject	m_hParent;
	SGGameUtils.SGGameObject[]	m_hPartArray;
	
	// data for additional bg effect type 01
	int						m_nBGMorphVertexCount;
	/// <summary>
	/// One entry per background mesh vertex, filled in LoadContent.
	/// </summary>
	MORPHVERTEX[]			m_hBGMorphData;
	Vector3[]				m_hBGMorphVertexData;
	
	// data for extended intro animation
	Vector3[]				m_hSymbolTargetPositionArray;
	
	// symbol locked rotations
	readonly float[]		m_hSymbolParentLockedRotation = {	-135,
																	45,
																	225,
																	90,
																	-90,
																	135,
																	-45,
																	135	};

#endregion
	
#region methods	

	/// <summary>
	/// Fills the shared static GameLogic, GameUtils and DeviceSpecific handles from the "core" and
	/// "device" scene objects, but only where they are still null.
	/// </summary>
	public SGPortalKosmo() {
		if(SGGameLogic.SGPortalPuzzle.GameLogic == null)		SGGameLogic.SGPortalPuzzle.GameLogic		= (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
		if(SGGameLogic.SGPortalPuzzle.GameUtils == null)		SGGameLogic.SGPortalPuzzle.GameUtils		= (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");			
		if(SGGameLogic.SGPortalPuzzle.DeviceSpecific == null)	SGGameLogic.SGPortalPuzzle.DeviceSpecific	= (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
	}

	/// <summary>
	/// Returns the puzzle to its not-started state; with no state set and no transition animation
	/// (-1) it waits for OnPuzzleStart.
	/// </summary>
	public override void Reset() {

		m_nState 								= GOTO_STATE_NONE;
		m_fStateTime 							= 0;
		
		m_nCurrentTransitionAnimState 			= -1;
		m_fCurrentTransitionAnimTime 			= 0;	
		
		m_bTouchActive							= false;
		m_nCurrentTickSoundIndex				= 0;
		m_nCurrentSymbolAnimFrameOffset			= 0;
		
		m_fTargetRotation 						= 0;
		m_fCurrentRotation 						= 0;	
		m_fRotateStartOffset					= 0;
		m_fCurrentRotationSpeed					= 0;
		m_fLastRotationDirection				= 0;
		m_fTimeSinceTouchActivate				= 0;
		m_fTimeSinceSymbolAttract				= 0.5f;
		m_nCodeLockCorrectCount					= 0;
		m_fCodeLockTickRotation					= 0;
		m_fCodeLockRelativeRotation				= 0;
		m_vInitialTouchWorldPos.x = m_vInitialTouchWorldPos.y = 0;
		m_vCurrentTouchWorldPos.x = m_vCurrentTouchWorldPos.y = 0;
		m_vLastFrameTouchWorldPos.x = m_vLastFrameTouchWorldPos.y = 0;
	
		// Part data exists only after LoadContent, so the visual reset is skipped before then.
		if(m_bContentInitiated) {
			ResetContent();
		}
	}
	
	/// <summary>
	/// Hides every part, restores each part's initial scale and position, clears the symbol flags
	/// and symbol parent rotations, and sets the planet's vertex color to 1.
	/// </summary>
	private void ResetContent() {
		m_hCurrentTransitionData.Reset();
		
		for(int i=0;i<PART_COUNT;++i) {
			if(m_hPartArray[i].hRenderer!=null)m_hPartArray[i].hRenderer.enabled = false;
			m_hPartArray[i].hTransitionData.vScale 				= m_hPartArray[i].vTransitionInitialScale;
			m_hPartArray[i].hTransitionData.vPosition 			= m_hPartArray[i].vTransitionInitialPos;
			m_hPartArray[i].hTransform.localScale 				= m_hPartArray[i].hTransitionData.vScale;
			m_hPartArray[i].hTransform.localPosition 			= m_hPartArray[i].hTransitionData.vPosition;
		}

		for(int i=0;i<TOTAL_SYMBOL_COUNT;++i) {
			m_hSymbolCodeLockDirtyFlag[i] = false;
			// The chained assignment sets both the transform and the stored transition rotation to
			// identity.
			m_hPartArray[PART_SYMBOL_01_PARENT + i].hTransform.localRotation = m_hPartArray[PART_SYMBOL_01_PARENT + i].hTransitionData.qRotation = Quaternion.identity;
		}
		
		SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[PART_PLANET], 1);
	}
	
	/// <summary>
	/// Builds every part once; the flag is set first, so a second call before UnloadContent returns
	/// at once.
	/// </summary>
	public override void LoadContent() {
	
		if(m_bContentInitiated)return;
		m_bContentInitiated = true;
		
		// create parent object
		SGGameUtils.SGGameObject hPortalWorld 	= SGGameLogic.SGPortalPuzzle.GameLogic.GetPortalWorldInstance();
		// Creates the puzzle's mesh hierarchy with scene material 25 and attaches it under the
		// shared portal world.
		m_hParent 	= SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("portal_kosmo", SGGameLogic.SGPortalPuzzle.GameLogic.GetSceneMaterial(25), 25);
		m_hParent.hTransform.parent             = hPortalWorld.hTransform;        
		
		// grab parent object for each part
		m_hPartArray							= new SGGameUtils.SGGameObject[PART_COUNT];
	
		m_hPartArray[PART_BG] 					= SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_kosmo/kosmobg");
		m_hPartArray[PART_PLANET] 				= SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_kosmo/kosmobaseplanet");
		
		for(int i=0;i<TOTAL_SYMBOL_COUNT;++i) {
			m_hPartArray[PART_SYMBOL_01_PARENT + i] 			= SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_kosmo/kosmosymbol" + (i+1).ToString("d2") + "_parent");
			// Each symbol is found through a path relative to its parent's name; "d2" pads the
			// number, so index 0 gives "kosmosymbol01_parent/kosmosymbol01".
			m_hPartArray[PART_SYMBOL_01 + i] 					= SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(m_hPartArray[PART_SYMBOL_01_PARENT + i].hGameObject.name + "/kosmosymbol" + (i+1).ToString("d2"));
		}
		
		for(int i=0;i<TOTAL_TREE_COUNT;++i) {
			m_hPartArray[PART_TREE_01 + i] 						= SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_kosmo/kosmotree" + (i+1).ToString("d2"));
		}

		for(int i=0;i<TOTAL_OUTRO_PIECECOUNT;++i) {
			m_hPartArray[PART_OUTRO_PIECE_01 + i] 						= SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_kosmo/outroplanet" + (i+1).ToString("d2"));
		}
		
		// setup z-depth
		m_hPartArray[PART_BG].vTransitionInitialPos.z 					= m_hPartArray[PART_BG].hTransitionData.vPosition.z					= 0.0f;
		// Depth is written to both the initial and the current position: background and symbols
		// (under their parents) at 0, symbol parents and trees at -1, planet and outro pieces at
		// -2.
		m_hPartArray[PART_PLANET].vTransitionInitialPos.z 				= m_hPartArray[PART_PLANET].hTransitionData.vPosition.z				= -2.0f;
		
		for(int i=PART_SYMBOL_01;i<=PART_SYMBOL_08;++i) {
			m_hPartArray[i].vTransitionInitialPos.z 					= m_hPartArray[i].hTransitionData.vPosition.z						= 0.0f;
		}
		
		for(int i=PART_SYMBOL_01_PARENT;i<PART_TREE_01;++i) {
			m_hPartArray[i].vTransitionInitialPos.z 					= m_hPartArray[i].hTransitionData.vPosition.z						= -1.0f;
		}
		
		for(int i=PART_TREE_01;i<PART_OUTRO_PIECE_01;++i) {
			m_hPartArray[i].vTransitionInitialPos.z 					= m_hPartArray[i].hTransitionData.vPosition.z						= -1.0f;
		}
		
		for(int i=PART_OUTRO_PIECE_01;i<PART_COUNT;++i) {
			m_hPartArray[i].vTransitionInitialPos.z 					= m_hPartArray[i].hTransitionData.vPosition.z						= -2.0f;
		}
		
		// revert all parts to initial state
		for(int i=0;i<PART_COUNT;++i) {
			// All parts start hidden at their depth-adjusted positions.
			if(m_hPartArray[i].hRenderer!=null)m_hPartArray[i].hRenderer.enabled = false;
			m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
		}
		
		// prepare animation sprite sheets
		SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[PART_PLANET].hMesh);
		// Each mesh is prepared for polygon UVs before its first SetPartSprite, and symbol i gets
		// sheet frame i.
		for(int i=0;i<TOTAL_SYMBOL_COUNT;++i) {
			SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[PART_SYMBOL_01 + i].hMesh);
			SetPartSprite(PART_SYMBOL_01 + i, i);
		}
		
		m_hCurrentTransitionData					= new SGGameUtils.SGTransitionData();

		// prepare transition animations
		m_hTransitionAnimation2DArray				= new SGGameUtils.SGTransitionAnimation2D[PART_COUNT*TRANSANIM_COUNT];
		// Slots stay null where a part has no animation; the symbol parents 10 to 17 get none,
		// which is why the loops that use this array check for null.
		for(int i=0;i<PART_COUNT*TRANSANIM_COUNT;++i)m_hTransitionAnimation2DArray[i] = null;
				
		// Only trees get an idle animation, while every part except the symbol parents gets an
		// outro animation.
		for(int i=PART_TREE_01;i<PART_OUTRO_PIECE_01;++i) {
			int Index						= i*TRANSANIM_COUNT + TRANSANIM_IDLE;
			m_hTransitionAnimation2DArray[Index]	= SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_kosmo", m_hPartArray[i].hGameObject.name, "idle");
		}
		
		for(int i=PART_BG;i<=PART_SYMBOL_08;++i) {
			int Index						= i*TRANSANIM_COUNT + TRANSANIM_OUTRO;
			m_hTransitionAnimation2DArray[Index]	= SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_kosmo", m_hPartArray[i].hGameObject.name, "outro");
		}
		
		for(int i=PART_TREE_01;i<PART_COUNT;++i) {
			int Index						= i*TRANSANIM_COUNT + TRANSANIM_OUTRO;
			m_hTransitionAnimation2DArray[Index]	= SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_kosmo", m_hPartArray[i].hGameObject.name, "outro");
		}
		
		// prepare symbol target positions
		m_hSymbolCodeLockDirtyFlag					= new bool[TOTAL_SYMBOL_COUNT];
		m_hSymbolTargetPositionArray				= new Vector3[TOTAL_SYMBOL_COUNT];
		for(int i=0;i<TOTAL_SYMBOL_COUNT;++i) {		
			// Reads key 0 of each symbol's outro animation into the scratch data and stores it,
			// with depth 0, as that symbol's target position; this must follow the outro animation
			// loops.
			int Index								= (PART_SYMBOL_01 + i)*TRANSANIM_COUNT + TRANSANIM_OUTRO;
			m_hTransitionAnimation2DArray[Index].ApplyValuesBasedOnKey(0, m_hCurrentTransitionData);
			m_hSymbolTargetPositionArray[i]			= m_hCurrentTransitionData.vPosition;
			m_hSymbolTargetPositionArray[i].z		= 0.0f;
		}
		
		// prepare bg morph		
		m_nBGMorphVertexCount						= m_hPartArray[PART_BG].hMesh.vertexCount;
		m_hBGMorphData								= new MORPHVERTEX[m_nBGMorphVertexCount];
		m_hBGMorphVertexData						= new Vector3[m_nBGMorphVertexCount];
		for(int i=0; i<m_nBGMorphVertexCount; ++i) {
			m_hBGMorphData[i].fMorphTimer 			= Random.Range(-1.0f, 0.0f);
			m_hBGMorphData[i].vInitialPos			= m_hPartArray[PART_BG].hMesh.vertices[i];
			m_hBGMorphData[i].vInitialPos.z			= 0;
			m_hBGMorphVertexData[i]					= m_hBGMorphData[i].vInitialPos;			
		}
		
	
		// prepare animation triggers
		m_hAnimationTriggerIndexTable				= new int[ANIMTRIGGER_COUNT];
		// All four outro triggers live on the background's outro animation, and each stored value
		// is the handle its registration returned.
		m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_HIDE_BG]		= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BG, TRANSANIM_OUTRO)].RegisterAnimationTrigger(39, 40);
		m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_HIDE_ITEMS]		= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BG, TRANSANIM_OUTRO)].RegisterAnimationTrigger(49, 50);
		m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_BLACK_PLANET]	= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BG, TRANSANIM_OUTRO)].RegisterAnimationTrigger(40, 80);
		m_hAnimationTriggerIndexTable[ANIMTRIGGER_OUTRO_PIECES]			= m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BG, TRANSANIM_OUTRO)].RegisterAnimationTrigger(89, 90);
		
		// Runs last because it needs the symbol flag array allocated above.
		ResetContent();
	}
	
	/// <summary>
	/// Releases the parent and every part and drops all references; clearing the flag lets
	/// LoadContent build again.
	/// </summary>
	public override void UnloadContent() {
	
		if(!m_bContentInitiated)return;
		m_bContentInitiated = false;
		
		m_hParent.Release();
	
		for(int i=0; i<PART_COUNT; ++i){
			m_hPartArray[i].Release();
		}
		
		m_hParent 						= null;		
		m_hPartArray 					= null;
		m_hBGMorphData					= null;
		m_hBGMorphVertexData			= null;
		m_hSymbolCodeLockDirtyFlag		= null;
		m_hSymbolTargetPositionArray	= null;
		
		m_hCurrentTransitionData 		= null;

		m_hTransitionAnimation2DArray	= null;

		m_hAnimationTriggerIndexTable	= null;
	}
	
	/// <summary>
	/// Slot index in the part-major animation array; for example part 5 with the outro slot gives 1
	/// + 5*2 = 11.
	/// </summary>
	int GetTransAnimIndex(int nPartIndex, int nTransAnim) {
		return nTransAnim + (nPartIndex*TRANSANIM_COUNT);
	}
	
	void SetPartSprite(int nPartIndex, int nAnimFrame) {
		float fUV_X = 0;
		float fUV_Y = 0;
		
		switch(nPartIndex) {
			case PART_PLANET:
				// The planet sheet has 3 columns by 2 rows of 17/64 cells; frames 0 to 2 sit at y
				// = 17/64 and frames 3 to 5 at y = 0, so frame 4 gives x = 17/64, y = 0.
				fUV_X = ((float)(nAnimFrame%3))*(17/64f);
				fUV_Y = nAnimFrame>=3?0:(17/64f);
				SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 17/64f, 17/64f, fUV_X, fUV_Y);
				break;
			case PART_SYMBOL_01:
			case PART_SYMBOL_02:
			case PART_SYMBOL_03:
			case PART_SYMBOL_04:
			case PART_SYMBOL_05:
			case PART_SYMBOL_06:
			case PART_SYMBOL_07:
			case PART_SYMBOL_08:
				// Symbols share one row at y = 29/32, each frame 1/16 wide; for example frame 2
				// starts at x = 0.125.
				fUV_X = ((float)(nAnimFrame))*(1/16f);
				fUV_Y = 29/32f;
				SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 1/16f, 3/32f, fUV_X, fUV_Y);
				break;
		}
	}
	
	public override void OnPuzzleStart(){
		GotoState(PORTALKOSMO_STATE_IDLE);
	}
	
	public override bool IsOutroInProgress() {
		return (m_nState==PORTALKOSMO_STATE_OUTRO);	
	}
	
	public override bool IsCompleted() {
		return (m_nState==PORTALKOSMO_STATE_COMPLETE);	
	}
	
	/// <summary>
	/// Same part-major slot walk as IQ: restarts the shared animation clock and clears trigger
	/// flags on every part that has an animation in the chosen slot.
	/// </summary>
	void ChangeTransitionAnim(int nTransAnim) {
		if(nTransAnim<0||nTransAnim>=TRANSANIM_COUNT)return;
		
		m_fCurrentTransitionAnimTime = 0;
		m_nCurrentTransitionAnimState = nTransAnim;
		
		for(int i=0; i<PART_COUNT; ++i) {
			int Index = i*TRANSANIM_COUNT;
			// prevents null reference exception on disabled game object
			if(m_hTransitionAnimation2DArray[nTransAnim+Index]!=null)
				m_hTransitionAnimation2DArray[nTransAnim+Index].ClearAnimationTriggerFlags();
		}
	}
	
	/// <summary>
	/// The four known trigger IDs all query the background's outro animation through their stored
	/// handle; any other ID gives false.
	/// </summary>
	bool IsAnimationTriggerActive(int nID) {
		bool bData = false;
		switch(nID) {
		case ANIMTRIGGER_OUTRO_HIDE_BG:
		case ANIMTRIGGER_OUTRO_HIDE_ITEMS:
		case ANIMTRIGGER_OUTRO_BLACK_PLANET:
		case ANIMTRIGGER_OUTRO_PIECES:
			bData = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BG, TRANSANIM_OUTRO)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
			break;
		};
		return bData;
	}
	
	bool IsAnimationTriggerFinished(int nID) {
		bool bData = false;
		switch(nID) {
		case ANIMTRIGGER_OUTRO_HIDE_BG:
		case ANIMTRIGGER_OUTRO_HIDE_ITEMS:
		case ANIMTRIGGER_OUTRO_BLACK_PLANET:
		case ANIMTRIGGER_OUTRO_PIECES:
			bData = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BG, TRANSANIM_OUTRO)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
			break;
		};
		return bData;
	}
	
	float GetAnimationTriggerInterpolator(int nID) {
		float fData = 0;
		switch(nID) {
		case ANIMTRIGGER_OUTRO_HIDE_BG:
		case ANIMTRIGGER_OUTRO_HIDE_ITEMS:
		case ANIMTRIGGER_OUTRO_BLACK_PLANET:
		case ANIMTRIGGER_OUTRO_PIECES:
			fData = m_hTransitionAnimation2DArray[GetTransAnimIndex(PART_BG, TRANSANIM_OUTRO)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
			break;
		};
		return fData;
	}
	
	/// <summary>
	/// Entry actions: IDLE starts the idle animation and shows parts 0 to 27, leaving the outro
	/// pieces hidden; PREPARE_OUTRO only records the state; OUTRO starts the outro animation and
	/// sound; COMPLETE hides all 44 parts.
	/// </summary>
	protected override void GotoState(int nState){
		switch(nState) {
			case PORTALKOSMO_STATE_IDLE:
				ChangeTransitionAnim(TRANSANIM_IDLE);
				for(int i=0;i<PART_OUTRO_PIECE_01;++i) {
					if(m_hPartArray[i].hRenderer!=null)m_hPartArray[i].hRenderer.enabled = true;
				}
				break;
			case PORTALKOSMO_STATE_PREPARE_OUTRO:
				break;
			case PORTALKOSMO_STATE_OUTRO:
				ChangeTransitionAnim(TRANSANIM_OUTRO);
				SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio( SFX_PORTALKOSMO_OUTRO, false);
				break;
			case PORTALKOSMO_STATE_COMPLETE:
				for(int i=0;i<PART_COUNT;++i) {
					if(m_hPartArray[i].hRenderer!=null)m_hPartArray[i].hRenderer.enabled = false;
				}
				break;
		};
		// As in IQ, the state and a zeroed timer are stored after the entry actions.
		m_nState = nState;
		m_fStateTime = 0;
	}
#endregion
}
#endregion

}
