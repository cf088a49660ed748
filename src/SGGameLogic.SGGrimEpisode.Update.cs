using UnityEngine;

public partial class SGGameLogic {
    #region Nested Classes

    public partial class SGGrimEpisode : SGEpisode {
    	/// <summary>
    	/// Runs every frame. The rune stone section always runs first, even while the episode is
    	/// inactive; the episode state machine further down only runs when the episode is active
    	/// and no rune stone cutscene is in progress.
    	/// </summary>
    	public override void Update(float fDeltaTime,float fScrollOffset,float fDeltaScrollOffset) {
    		
    		// Check for dirty flag
    		if( m_bRunePuzzleDirtyFlag ) {
    			
    			// Check for special case
    			if( GameLogic.GetActiveRoomIndex() == 10 || (GameLogic.IsRoomTransitionInProgress() && GameLogic.GetTransitionDestRoomIndex() == 10) ) {
		    		
					// Reset this puzzle's correct count
					m_nRunePuzzleCorrectCount = 0;
					
					// Reset flag
					m_bRunePuzzleDirtyFlag = false;
		    		
		    		// Initialize the rune slots
		    		for( int i = 0; i < 3; i++ ) {
		    			
		    			// Is this slot unlocked?
		    			if( m_hRunePuzzleSlotUnlocked[i] == false ) {
		    				// Locked slots are not counted and keep their current renderer state.
		    				continue;
		    			}
		    			
		    			// Increment our count
		    			m_nRunePuzzleCorrectCount++;
		    			
		    			// Check for uninitialized renderer
		    			if( m_hRunePuzzleSlotArray[i].hRenderer.enabled == false ) {
			    			
			    			// Fade in this slot
			    			m_hRunePuzzleSlotAlpha[i] = 1.0f;
			    			
			    			// Both renderers are enabled here, so the enabled check above does not
			    			// fire again for this slot until something disables the renderer.
			    			m_hRunePuzzleSlotArray[i].hRenderer.enabled = true;
			    			m_hRunePuzzleBlobArray[i].hRenderer.enabled = true;
			    			
			    			// Apply alpha values
			    			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hRunePuzzleSlotArray[i],m_hRunePuzzleSlotAlpha[i] );
			    			// The blob shares its slot's alpha value, so a slot and its blob
			    			// always fade together.
			    			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hRunePuzzleBlobArray[i],m_hRunePuzzleSlotAlpha[i] );
		    			}
		    		}
    			}
    		}
    		
    		// Check for rune stone cutscene
    		if( m_bRuneStoneCutsceneInProgress ) {
    			
    			// Process timer
    			m_fRuneStoneCutsceneTimer += fDeltaTime;
    			
    			// Process cute dust FX if no slow requested
    			if( m_fRuneStoneCutsceneTimer < 30.0f ) {
    				// Dust timing uses its own accumulator, so effect spawns are spaced by at
    				// least 0.4 seconds however long each frame lasts.
    				m_fTimeSinceRuneStoneDust += fDeltaTime;
    				if( m_fTimeSinceRuneStoneDust >  0.4f ) {
    					m_fTimeSinceRuneStoneDust = 0.0f;
    					// The dust spawn window is from -160 up to 160 on
    					// the first axis and from -112 to 64 on the second.
    					GameLogic.EffectHandler.SpawnEffect( 24,Random.Range(-160.0f,160.0f),Random.Range(-112.0f,64.0f) );
    				}
    			}
    			
    			// Check for initial shimmer
    			if( m_fRuneStoneCutsceneTimer < 4.0f ) {
    				
    				// Fade sound
    				GameLogic.SetGameAudioVolume( SFX_RUNESTONE_TOUCH,1.0f - m_fRuneStoneCutsceneTimer / 4.0f );
    				
    				// Apply UV parameters
    				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hRuneStoneCutscenePartArray[0],Mathf.Clamp01(m_fRuneStoneCutsceneTimer) );
    			} else if( GameLogic.IsGameAudioPlaying( SFX_RUNESTONE_TOUCH ) ) {
    				// Once past the four second shimmer the touch loop is stopped a single time;
    				// the IsGameAudioPlaying check keeps later frames from stopping it again.
    				GameLogic.StopGameAudio( SFX_RUNESTONE_TOUCH,true );
    			}
    			
    			// Check for symbol cycler
    			if( m_fRuneStoneCutsceneTimer > 3.0f && m_fRuneStoneCutsceneTimer < 31.0f ) {
    				
    				// Precalculate vars
    				float fRuneCutsceneTimer = m_fRuneStoneCutsceneTimer - 3.0f;
    				// Each symbol gets a four second window starting at 3 seconds. For example, a
    				// timer of 12.0 gives 9.0 into the cycler, so nSymbolIndex is 2 and
    				// fSymbolTimer is 0.25. The window closes at 31 seconds, so the index never
    				// goes past 6.
    				int nSymbolIndex =  (int)( fRuneCutsceneTimer / 4.0f );
    				// fSymbolTimer is the fraction of the current symbol window that has passed,
    				// from 0 to just under 1.
    				float fSymbolTimer = (fRuneCutsceneTimer - (float)nSymbolIndex*4.0f) / 4.0f;
    				
    				// Check for state change
    				if( m_nRuneStoneCutsceneSymbolIndex != nSymbolIndex ) {
    					
    					// Update cutscene position
    					float fBlobFlipDir = m_hChurchPuzzleSolution[nSymbolIndex] != 1 ? 1.0f : -1.0f;
    					
    					// The index reaches 6 near the end of the cycler, so
    					// m_hChurchPuzzleSolution must hold at least 7 entries. The mirror
    					// direction comes from the same solution array the church puzzle checks;
    					// an entry equal to 1 mirrors both blob parts.
    					m_hRuneStoneCutscenePartArray[1].hTransitionData.vScale.x = m_hRuneStoneCutscenePartArray[1].vTransitionInitialScale.x * fBlobFlipDir;
    					m_hRuneStoneCutscenePartArray[2].hTransitionData.vScale.x = m_hRuneStoneCutscenePartArray[2].vTransitionInitialScale.x * fBlobFlipDir;
    					
    					// Setting hTransitionData alone changes nothing on screen; it has to be
    					// copied into the transform.
    					m_hRuneStoneCutscenePartArray[1].hTransform.localScale = m_hRuneStoneCutscenePartArray[1].hTransitionData.vScale;
    					m_hRuneStoneCutscenePartArray[2].hTransform.localScale = m_hRuneStoneCutscenePartArray[2].hTransitionData.vScale;
    					
    					// Update state
    					m_nRuneStoneCutsceneSymbolIndex = nSymbolIndex;
    					
    					// Play sound FX
    					GameLogic.PlayGameAudio( SFX_RUNESTONE_SYMBOL_01 + nSymbolIndex,false );
    				}
    				
    				// Check for about timer
    				if( fSymbolTimer < 0.40f ) {
    					
    					// Cycle in alpha
    					float fCycleInAlpha = Mathf.Clamp01(fSymbolTimer/0.25f);
    					
    					// Cycle out alpha
    					float fCycleOutAlpha = Mathf.Clamp01((fSymbolTimer-0.15f)/0.25f);
    					
    					// Apply vert alpha
    					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hRuneStoneCutscenePartArray[1],fCycleOutAlpha );
    					// Part 2 fades in over 0 to 0.25 of the window, while part 1 ramps over
    					// 0.15 to 0.40, so the two overlap as a crossfade.
    					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hRuneStoneCutscenePartArray[2],fCycleInAlpha );
    					
    				} else if( fSymbolTimer > 0.55f ) {
    					
    					// Cycle in alpha
    					float fCycleInAlpha = 1.0f - Mathf.Clamp01((fSymbolTimer-0.7f)/0.25f);
    					
    					// Cycle out alpha
    					float fCycleOutAlpha = 1.0f - Mathf.Clamp01((fSymbolTimer-0.55f)/0.25f);
    					
    					// Apply vert alpha
    					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hRuneStoneCutscenePartArray[1],fCycleOutAlpha );
    					// Part 1 fades out from 0.55 to 0.80 of the window, and part 2 starts
    					// fading out at 0.70. Between 0.40 and 0.55 neither branch
    					// runs, so the alpha values from the last frame stay in place.
    					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hRuneStoneCutscenePartArray[2],fCycleInAlpha );
    					
    				}
    				
    			} else if( m_fRuneStoneCutsceneTimer > 31.0f) {
    				
    				// Disable modders
    				m_hRuneStoneCutscenePartArray[1].hRenderer.enabled = false;
    				// From 31 seconds onward the symbol parts stay hidden. At exactly 31.0 neither
    				// this branch nor the cycler runs.
    				m_hRuneStoneCutscenePartArray[2].hRenderer.enabled = false;
    				
    				// Check for remaining fade transition
    				if( m_fRuneStoneCutsceneTimer < 32.0f ) {
    					
    					// Apply cutscene transition parameter
    					float fTransitionProgression = m_fRuneStoneCutsceneTimer - 31.0f;
    					// Over 31 to 32 seconds the background stone fades from 1 down to 0.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hRuneStoneCutscenePartArray[0],1.0f-fTransitionProgression );
    					
    				} else {
    					
    					// Disable background rune stone
    					m_hRuneStoneCutscenePartArray[0].hRenderer.enabled = false;
	    				
	    				// Check for start time to change room behind latch
	    				if( m_fRuneStoneCutsceneTimer > 33.0f ) {
	    					
	    					// Check for uninitialized room
	    					if( GameLogic.GetActiveRoomIndex() != 10 ) {
	    						// The room switch happens after 33 seconds, once the stone is
	    						// fully hidden, so the change cannot be seen.
	    						GameLogic.SetActiveRoom(10,true,0.0f);
	    					}
	    					
	    					// Update time of day parameters
	    					float fInterp = GameUtils.GetSmoothInterpolator( (m_fRuneStoneCutsceneTimer-33.5f)/3.0f );
	    					// The interpolator is clamped by the helper here; before 33.5 the
	    					// input is negative. Every environment and audio channel fades back in
	    					// over 3 seconds, ending at 36.5.
	    					GameLogic.ApplyVignetteFade( fInterp );
	    					GameLogic.ApplyColorCorrectionFade( fInterp );
	    					GameLogic.EnviroHandler.ApplySnowFade( fInterp );
	    					GameLogic.SetSceneMaterialColorScaler( SCENEMATERIAL_WOODS_01,fInterp );
	    					GameLogic.SetSceneMaterialColorScaler( SCENEMATERIAL_WOODS_02,fInterp );
	    					GameLogic.SetSceneMaterialColorScaler( SCENEMATERIAL_WOODS_05,fInterp );
	    					GameUtils.AudioHandler.SetAudioCategoryVolume( AUDIO_CATEGORY_MUSIC,fInterp );
	    					GameUtils.AudioHandler.SetAudioCategoryVolume( AUDIO_CATEGORY_AMBIENCE,fInterp );
	    					float fBlurBlend = 1.0f-Mathf.Clamp01((m_fRuneStoneCutsceneTimer-33.5f)/3.0f);
	    					// Blur starts at 4 and eases to 0 over the same 3 second window.
	    					GameLogic.ApplyGameViewBlur( fBlurBlend*4.0f );
	    				}
	    				
	    				// Check for cutscene timeout
	    				if( m_fRuneStoneCutsceneTimer > 36.5f ) {
	    					// The cutscene ends only after 36.5 seconds, when the fade-in above
	    					// has finished. These fields are cleared before the state request so
	    					// that the next frame takes the normal puzzle path.
	    					m_fRuneStoneCutsceneTimer = 0.0f;
	    					m_fRuneStoneTransitionValue = 0.0f;
	    					m_bRuneStoneCutsceneInProgress = false;
	    					m_bRuneStoneTransitionInProgress = false;
	    					
	    					// Hand off to Play state
	    					GameLogic.RequestState( GAMESTATE_Play,false );
	    				}
    				}
    			}
			} else if( GameLogic.GetActiveRoomIndex() == 10 && !GameLogic.IsRoomTransitionInProgress() && GameLogic.EpisodeHandler.GetCurrentEpisode() > 2 && !GameUtils.InputHandler.IsSpecialTouchInProgress(ST_RUNE_RESET)) {
				
				// Process puzzle touch state
				if( !m_bRunePuzzleResetRequested && !m_bRunePuzzleTouchReleaseRequired && GameUtils.InputHandler.IsTouchInProgress() && m_nRunePuzzleCorrectCount < 3 ) {
					
	   				// Check for proper position
    				if( Mathf.Abs(m_hRuneStone.hTransform.position.x ) < 400.0f ) {		
    					
    					// Release touch requirement
    					m_bRunePuzzleTouchReleaseRequired = true;
    					
    					// Construct bounding box
    					Rect kPuzzleBounds = new Rect();
    					// The touch box is centred horizontally on the stone, though the width is
    					// 176 while the offset is only 80. Vertically the 288 height is centred
    					// using the 144 offset.
    					kPuzzleBounds.x = m_hRuneStone.hTransitionData.vPosition.x - 80.0f;
    					kPuzzleBounds.y = m_hRuneStone.hTransitionData.vPosition.y - 144.0f;
    					kPuzzleBounds.width = 176.0f;
    					kPuzzleBounds.height = 288.0f;
    					
    					// Check for no valid touch in bounds
    					if( kPuzzleBounds.Contains( GameLogic.GetInputWorldPos() ) == false ) {
    						// A touch inside the proper area but outside the stone is passed on as
    						// index -1.
    						OnRunePuzzleSelect(-1);
    					} else {
    						
    						// Iterate through puzzle parts
    						for( int i = 0; i <= 5; i++) {
    							
    							// Check for valid hit
    							if( GameLogic.IsPointsWithinRadius(m_hRunePuzzlePartArray[i].hTransform.position.x,m_hRunePuzzlePartArray[i].hTransform.position.y,GameLogic.GetInputWorldPosX()+GameLogic.GetActiveRoomScrollOffsetX(),GameLogic.GetInputWorldPosY(),20.0f) ) {
    								
    								// Select this rune
    								OnRunePuzzleSelect(i);
    								// Only parts 0 to 5 can be picked, and the first one hit wins,
    								// so parts that overlap resolve by lowest index.
    								break;
    							}
    						}
    					}
    				}
				}
				
				// Cancel release requirement
				if( !GameUtils.InputHandler.IsTouchInProgress() ) {
					// A new selection needs the touch to be released first, so holding one touch
					// selects only once.
					m_bRunePuzzleTouchReleaseRequired = false;
				}
				
				// Are we transitioning to cutscene?
				if( m_bRuneStoneTransitionInProgress ) {
					
					// Lerp transition value
					m_fRuneStoneTransitionValue = Mathf.Lerp( m_fRuneStoneTransitionValue,1.1f,Mathf.Clamp01(fDeltaTime) );
					
					// Check for completion
					if( m_fRuneStoneTransitionValue > 1.0f ) {
						
						// Notify game session of game event
						CoreLogic.GameSession.ReportGameEvent( SGCoreLogic.SGGameSession.GAME_EVENT_SEEN_RUNESTONE );
	    			
						// Autoscroll to Raa
						GameLogic.ResetActiveRoom();
						
						// Update transition state
						m_fRuneStoneTransitionValue = 1.0f;
						// From the next frame on, the cutscene branch at the top takes over this
						// whole section.
						m_bRuneStoneCutsceneInProgress = true;
						
						// Cancel color correction
						GameLogic.ApplyColorCorrectionFade( 0.0f );
						
						// Start initial sound burst
						GameLogic.PlayGameAudio( SFX_RUNESTONE_MAINTRACK,false );
						
						// Start initial room material states
						m_hRuneStoneCutscenePartArray[0].hRenderer.enabled = true;
						// The symbol parts are shown while part 3, the transition stone, is
						// hidden.
						m_hRuneStoneCutscenePartArray[1].hRenderer.enabled = true;
						m_hRuneStoneCutscenePartArray[3].hRenderer.enabled = false;
						m_hRuneStoneCutscenePartArray[2].hRenderer.enabled = true;
						
						// Set initial cutscene parts
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hRuneStoneCutscenePartArray[0],0.0f);
						// The symbol parts start invisible; the cycler fades them in once the
						// timer passes 3 seconds.
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRuneStoneCutscenePartArray[1],0.0f);
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRuneStoneCutscenePartArray[2],0.0f);
						
						// Reset puzzle
						m_nRunePuzzleCorrectCount = 0;
						// Resetting here keeps the same puzzle from firing again once the cutscene
						// ends.
						m_nRunePuzzleSelectedIndex = -1;
						m_fTimeSinceRunePuzzleReset = 0.0f;
						m_bRunePuzzleResetRequested = false;
						m_bRunePuzzleTouchReleaseRequired = false;
						// This assumes the part arrays hold at least 19 entries; every loop over
						// parts uses this count.
						for( int i = 0; i < 19; i++ ) {
							m_hRunePuzzlePartAlpha[i] = 0.0f;
							m_hRunePuzzlePartArray[i].hRenderer.enabled = false;
							
							// Clear alpha data
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzlePartArray[i],0.0f);
    					}
    					
    					// Reset slots
    					for( int i = 0; i < 3; i++ ) {
							// Locked slots make the dirty-flag pass above skip every slot until
							// new unlocks are made.
							m_hRunePuzzleSlotAlpha[i] = 0.0f;
							m_hRunePuzzleSlotUnlocked[i] = false;
							
							// Disable renderer
							m_hRunePuzzleSlotArray[i].hRenderer.enabled = false;
							// With renderers disabled, the dirty-flag pass sees these slots as
							// uninitialized and fades them in again later.
							m_hRunePuzzleBlobArray[i].hRenderer.enabled = false;
		    				
		    				// Clear alpha data
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleSlotArray[i],0.0f);
							// Alpha is cleared here as well, so the meshes do not reappear at
							// their old alpha when enabled again.
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleBlobArray[i],0.0f);
    					}
    					
					} else {
					
						// Create logistic stuff
						float fTransitionInterpolator = 1.0f - Mathf.Clamp01(m_fRuneStoneTransitionValue/0.9f);
						
						// Lerp time of day/ambience
						GameLogic.ApplyVignetteFade( fTransitionInterpolator );
						// The value reaches zero once the transition value reaches 0.9, before the
						// completion check at 1.0.
						GameLogic.ApplyColorCorrectionFade( fTransitionInterpolator );
						GameLogic.EnviroHandler.ApplySnowFade( fTransitionInterpolator );
						GameLogic.SetSceneMaterialColorScaler( SCENEMATERIAL_WOODS_01,fTransitionInterpolator );
						GameLogic.SetSceneMaterialColorScaler( SCENEMATERIAL_WOODS_02,fTransitionInterpolator );
						// The touch sound fades in as the environment fades out.
						GameLogic.SetGameAudioVolume( SFX_RUNESTONE_TOUCH,1.0f-fTransitionInterpolator );
						GameUtils.AudioHandler.SetAudioCategoryVolume( AUDIO_CATEGORY_MUSIC,fTransitionInterpolator );
						GameUtils.AudioHandler.SetAudioCategoryVolume( AUDIO_CATEGORY_AMBIENCE,fTransitionInterpolator );
						
						// Create initial puzzle fadeout logistics
						float fPuzzleAlpha = 0.0f;
						// The transition value approaches 1.1 by lerp, so it passes 1.0 in finite
						// time. For example, at a delta of 0.016 the remaining gap shrinks by 1.6
						// percent each frame.
						float fTransitionFadeValue = 1.0f - Mathf.Clamp01(m_fRuneStoneTransitionValue);
						float fBlobScale = 96.0f + Mathf.Sin( GameLogic.GetTotalGameTime()*4.0f ) * 16.0f;
						
						// Check for type of fade out
						if( fTransitionFadeValue < 0.2f ) {
							
							// Below the threshold, the puzzle alpha falls linearly to 0 as the
							// fade value falls to 0.
							fPuzzleAlpha = fTransitionFadeValue / 0.2f;
							
							// Apply universal transition fadeout (last)
							GameLogic.SetSceneMaterialColorScaler( SCENEMATERIAL_WOODS_05,fPuzzleAlpha );
							
							// Apply puzzle object(s) fadeout
	    					for( int i = 0; i < 19; i++ ) {
	    						// Parts with disabled renderers are left untouched, so hidden
	    						// parts never show up during the fade.
	    						if( m_hRunePuzzlePartArray[i].hRenderer.enabled == true ) {
									GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzlePartArray[i],fPuzzleAlpha);
								}
	    					}
	    					
	    					// Apply puzzle slot fade
	    					for( int i = 0; i < 3; i++ ) {
	    						
	    						// Modify slot alpha
	    						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleSlotArray[i],m_hRunePuzzleSlotAlpha[i]*fPuzzleAlpha);
	    						
	    						// Modify blob alpha
	    						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleBlobArray[i],m_hRunePuzzleSlotAlpha[i]*fPuzzleAlpha);
	    						
	    						// Modify blob scale
								m_hRunePuzzleBlobArray[i].hTransitionData.vScale.x = m_hRunePuzzleBlobArray[i].hTransitionData.vScale.y = fBlobScale;
								// The blob pulses in scale around 96 with an amplitude of
								// 16.
								m_hRunePuzzleBlobArray[i].hTransform.localScale = m_hRunePuzzleBlobArray[i].hTransitionData.vScale;
								
							}
							
	    				} else {
	    					
	    					// Set initial puzzle alpha
	    					fPuzzleAlpha = 1.0f - (fTransitionFadeValue - 0.2f) / 0.8f;
	    					
	    					// Apply universal transition fadeout (first)
							GameLogic.SetSceneMaterialColorScaler( SCENEMATERIAL_WOODS_05,1.0f );
							
							// Apply puzzle object(s) fadeout
	    					for( int i = 0; i < 19; i++ ) {
	    						
	    						// Above the threshold, the visible parts keep fading in, and the
	    						// foreground stays at full scale.
	    						if( m_hRunePuzzlePartArray[i].hRenderer.enabled == false ) {
		    						continue;
		    					}
								
								// Update alpha
								m_hRunePuzzlePartAlpha[i] += fDeltaTime * 4.0f;
								// Clamping keeps the alpha between 0 and 1 while the fade in
								// continues.
								m_hRunePuzzlePartAlpha[i] = Mathf.Clamp01(m_hRunePuzzlePartAlpha[i]);
								
								// Apply mesh UV color
								GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzlePartArray[i],m_hRunePuzzlePartAlpha[i]*m_fRunePuzzleFlickerValue);
							}
							
							// Apply puzzle slot fadeout
							for( int i = 0; i < 3; i++ ) {
								
								// Update alpha
								m_hRunePuzzleSlotAlpha[i] += fDeltaTime * 4.0f;
								// Slot alpha is clamped at 1, so it settles at full alpha.
								m_hRunePuzzleSlotAlpha[i] = Mathf.Clamp01(m_hRunePuzzleSlotAlpha[i]);
								
								// Modify slot alpha
	    						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleSlotArray[i],m_hRunePuzzleSlotAlpha[i]);
	    						
	    						// Modify blob alpha
	    						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleBlobArray[i],m_hRunePuzzleSlotAlpha[i]);
	    						
	    						// Modify blob scale
								m_hRunePuzzleBlobArray[i].hTransitionData.vScale.x = m_hRunePuzzleBlobArray[i].hTransitionData.vScale.y = fBlobScale;
								// Blob scale is kept in sync through both fade phases, so the
								// pulse does not freeze.
								m_hRunePuzzleBlobArray[i].hTransform.localScale = m_hRunePuzzleBlobArray[i].hTransitionData.vScale;
	    					}
	    				}
	    				
	    				// Apply rune stone large fade alpha
	    				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRuneStoneCutscenePartArray[3],fPuzzleAlpha);
					}
					
				} else if ( m_nRunePuzzleCorrectCount == 3 && !GameLogic.IsRoomTransitionInProgress() && GameLogic.GetCurrentState() > GAMESTATE_Intro && GameLogic.GetCurrentState() != GAMESTATE_Cutscene && GameLogic.EpisodeHandler.GetCurrentRoomIndexOfRaa() != 10 ) {
						
					// Initialize transition variables
					m_fRuneStoneCutsceneTimer = 0.0f;
					// The symbol index starts at -1, so the first symbol at index 0 counts as a
					// change and plays its sound.
					m_fRuneStoneTransitionValue = 0.0f;
					// The previous line leaves the cutscene flag off; the transition phase runs
					// first and only sets the flag when it finishes.
					m_nRuneStoneCutsceneSymbolIndex = -1;
					m_bRuneStoneCutsceneInProgress = false;
					m_bRuneStoneTransitionInProgress = true;
					
					// Request cutscene
					GameLogic.RequestCutscene( 0.0f,3.0f );
					
					// Initial touch audio
					if( !GameLogic.IsGameAudioPlaying( SFX_RUNESTONE_TOUCH ) ) {
						// Started only if not already playing, so an earlier loop is not
						// restarted.
						GameLogic.PlayGameAudio( SFX_RUNESTONE_TOUCH,true );
					}
					// The volume starts at zero and rises through the transition interpolation.
					GameLogic.SetGameAudioVolume( SFX_RUNESTONE_TOUCH,0.0f );
					
					// Show transition rune
					m_hRuneStoneCutscenePartArray[3].hRenderer.enabled = true;
					
					// The transition stone is enabled at alpha 0 and fades in through the fade
					// branches above.
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hRuneStoneCutscenePartArray[3],0.0f );
				}
			
			// Process puzzle reset request
			} else if( !m_bRunePuzzleResetRequested && m_nRunePuzzleSelectedIndex != -1 && GameUtils.InputHandler.IsSpecialTouchInProgress(ST_RUNE_RESET)) {
				// Only a puzzle with an active selection can be reset; a second request is ignored
				// until the current one finishes.
				m_bRunePuzzleResetRequested = true;
				// The reset timer restarts for each accepted reset.
				m_fTimeSinceRunePuzzleReset = 0.0f;
			}
			
			// Update rune stone puzzle flicker
			if( GameLogic.GetActiveRoomIndex() == 10 ) {
				// Flicker updates only in room 10. The flicker value is a random brightness from
				// 0.8 up to 1, refreshed every
				// 0.1 seconds.
				m_fRunePuzzleFlickerTimer += fDeltaTime;
				if( m_fRunePuzzleFlickerTimer > 0.1f ) {
					m_fRunePuzzleFlickerTimer = 0.0f;
					m_fRunePuzzleFlickerValue = Random.Range( 0.8f,1.0f );
				}
				
				// Update placeholder indicators
				if( !m_bRuneStoneTransitionInProgress ) {
					// This is the same pulse formula as the transition fade, so the blob scale
					// stays continuous when the transition starts.
					float fBlobScale = 96.0f + Mathf.Sin( GameLogic.GetTotalGameTime()*4.0f ) * 16.0f;
					for( int i = 0; i < 3; i++ ) {
						// Only slots whose renderers were enabled by the dirty-flag pass are
						// animated.
						if( m_hRunePuzzleSlotArray[i].hRenderer.enabled ) {
							
							// Update slot
			    			m_hRunePuzzleSlotAlpha[i] += fDeltaTime * 4.0f;
			    			// The slot alpha rises at 4 per second and clamps at 1.
			    			m_hRunePuzzleSlotAlpha[i] = Mathf.Clamp01(m_hRunePuzzleSlotAlpha[i]);
			    			
			    			// Modify slot alpha
    						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleSlotArray[i],m_hRunePuzzleSlotAlpha[i]);
    						// The blob shares its slot's alpha.
    						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzleBlobArray[i],m_hRunePuzzleSlotAlpha[i]);
    						
    						// Modify blob scale
							m_hRunePuzzleBlobArray[i].hTransitionData.vScale.x = m_hRunePuzzleBlobArray[i].hTransitionData.vScale.y = fBlobScale;
							// The transform copy is what makes the scale visible.
							m_hRunePuzzleBlobArray[i].hTransform.localScale = m_hRunePuzzleBlobArray[i].hTransitionData.vScale;
						}
					}
					
					// Update reset touch cursor indicator
	    			if( !m_bRunePuzzleResetRequested ) {
	    				// This uses the raw mouse position rather than the touch world position,
	    				// so the cursor reacts on hover. Unlike the hit test above, no room scroll
	    				// offset is added.
	    				float fInputWorldPosX = GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x/DeviceSpecific.SCREENWIDTH);
						float fInputWorldPosY = GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y/DeviceSpecific.SCREENHEIGHT);
							
						// The hover check uses the same parts 0 to 5 and the same radius as the
						// selection.
						for( int i = 0; i <= 5; i++) {
							if( GameLogic.IsPointsWithinRadius(m_hRunePuzzlePartArray[i].hTransform.position.x,m_hRunePuzzlePartArray[i].hTransform.position.y,fInputWorldPosX,fInputWorldPosY,20.0f) ) {
								// One hit is enough; the loop stops after the cursor request.
								GameLogic.RequestInteractiveCursor();
								break;
							}
						}
	    			}
				}
			}
			
			// Update position of transition stone effect if its active
			if( m_hRuneStoneCutscenePartArray[3].hRenderer.enabled ) {
				// The transition stone follows the rune stone's world position with a 4 unit
				// offset on x, written as a local position.
				m_hRuneStoneCutscenePartArray[3].hTransitionData.vPosition.x = m_hRuneStone.hTransform.position.x + 4.0f;
				m_hRuneStoneCutscenePartArray[3].hTransitionData.vPosition.y = m_hRuneStone.hTransform.position.y;
				// Setting hTransitionData alone does not move the object; it has to be copied into
				// the transform.
				m_hRuneStoneCutscenePartArray[3].hTransform.localPosition = m_hRuneStoneCutscenePartArray[3].hTransitionData.vPosition;
			}
    		
    		// Process reset
    		if( m_bRunePuzzleResetRequested ) {
    			
    			// Process reset timer
    			m_fTimeSinceRunePuzzleReset += fDeltaTime;
    			
	    		// The transition stone alpha follows a sine arch. For example, at a reset time of
	    		// 0 the alpha is sin(0.5π) = 1, and at 0.5 it is sin(π) = 0.
	    		if( m_hRuneStoneCutscenePartArray[3].hRenderer.enabled) {
	    			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hRuneStoneCutscenePartArray[3],Mathf.Sin( Mathf.Clamp01( m_fTimeSinceRunePuzzleReset+0.5f )*Mathf.PI ) );
	    		}
    			
    			// Process bad puzzle slot fade to red
				for( int i = 0; i < 19; i++ ) {
					
					// Check for invalid check
					if( !m_hRunePuzzlePartArray[i].hRenderer.enabled ) {
						// Hidden parts are skipped, so their alpha stays as it was until they are
						// enabled.
						continue;
					}
					
					// Check for color or fade state
					if( m_fTimeSinceRunePuzzleReset >= 0.0f ) {
						
						// Update alpha
						m_hRunePuzzlePartAlpha[i] -= fDeltaTime * 2.0f;
						
					} else {
						
						// Update alpha
						m_hRunePuzzlePartAlpha[i] += fDeltaTime * 4.0f;
					}
					
					// Validate alpha
					m_hRunePuzzlePartAlpha[i] = Mathf.Clamp01(m_hRunePuzzlePartAlpha[i]);
					
					// Apply mesh UV color
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzlePartArray[i],m_hRunePuzzlePartAlpha[i]*m_fRunePuzzleFlickerValue);
				}
				
				// Reset puzzle on timeout
				if( m_fTimeSinceRunePuzzleReset > 0.5f ) {
    			
	    			// Reset puzzle
					m_nRunePuzzleSelectedIndex = -1;
					// After half a second the selection and all part states are cleared.
					m_fTimeSinceRunePuzzleReset = 0.0f;
					// Clearing the request lets a new reset be accepted.
					m_bRunePuzzleResetRequested = false;
					// Clearing this flag means the next touch does not have to be released first.
					m_bRunePuzzleTouchReleaseRequired = false;
					for( int i = 0; i < 19; i++ ) {
						// Parts are hidden after the reset with alpha 0, so the next selection
						// fades them in from nothing.
						m_hRunePuzzlePartAlpha[i] = 0.0f;
						// Disabling the renderers is also what the fade and hover code check
						// before touching a part.
						m_hRunePuzzlePartArray[i].hRenderer.enabled = false;
    				}
    				
    				// Stop rune cutscene outro
    				m_hRuneStoneCutscenePartArray[3].hRenderer.enabled = false;
    			}
    		
    		} else if( !m_bRuneStoneTransitionInProgress && m_nRunePuzzleSelectedIndex != -1 ) {
    			
    			// Update post-transition puzzle
				for( int i = 0; i < 19; i++ ) {
					// Enabled parts fade in toward full alpha, scaled by the flicker.
					if( m_hRunePuzzlePartArray[i].hRenderer.enabled == true ) {
						// Alpha rises at 4 per second, so a part goes from 0 to full in about 0.25
						// seconds.
						m_hRunePuzzlePartAlpha[i] += fDeltaTime * 4.0f;
						// Clamping keeps the alpha between 0 and 1.
						m_hRunePuzzlePartAlpha[i] = Mathf.Clamp01(m_hRunePuzzlePartAlpha[i]);
						// The flicker value multiplies the alpha, so full alpha still flickers.
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hRunePuzzlePartArray[i],m_hRunePuzzlePartAlpha[i]*m_fRunePuzzleFlickerValue);
					}
    			}
    		}
    		
	    	// Ignore episode if inactive
	    	if( !IsEpisodeActive() || m_bRuneStoneCutsceneInProgress ) {
				// This return also skips ProcessDynamicSounds at the end.
				return;
			}
			
	    	// State time is reset by GotoState; each state reads its own elapsed time from it.
	    	m_fStateTime += fDeltaTime;
	    	
			switch( m_nState ) {
	    		
	    		// StonePuzzle fades out any leftover drag sound and waits for a gravestone to be grabbed
	    		// in room 19.
	    		case STATE_StonePuzzle : {
	    			
	    			// Process sound interpolation
	    			if( m_fMoveStoneCurrentVolume > 0.0f && GameLogic.IsGameAudioPlaying( SFX_GRAVEYARD_STONE_MOVE ) ) {
	    				// The volume drops at 6 per second, so from full it reaches zero in about
	    				// 0.17 seconds.
	    				m_fMoveStoneCurrentVolume -= fDeltaTime * 6.0f;
	    				// The volume is clamped before it is applied, because the value can go
	    				// negative on the last step.
	    				GameLogic.SetGameAudioVolume( SFX_GRAVEYARD_STONE_MOVE ,Mathf.Clamp01(m_fMoveStoneCurrentVolume) );
	    				
	    				// Kill sound on fade to zero
	    				if( m_fMoveStoneCurrentVolume < 0.0f ) {
	    					// The sound is only stopped after the volume has gone below zero.
	    					GameLogic.StopGameAudio(SFX_GRAVEYARD_STONE_MOVE,true);
	    				}
	    			}
	    			
	    			// Check for input on valid area
	    			if( GameLogic.GetActiveRoomIndex() == 19 && GameLogic.IsInteractableMode() ) {
	    				
	    				// Find if any gravestones are touched
	    				for( int i = 0; i <= 3; i++ ) {
	    					
	    					// A stone is hit when the input is within the snap distance on x and
	    					// between the stone's base and its current scaled height on y.
	    					if( Mathf.Abs(m_hGraveStoneArray[i].hTransitionData.vPosition.x-GameLogic.GetInputWorldPosX()) < GRAVESTONE_CODE_SNAP_DISTANCE && GameLogic.GetInputWorldPosY() > m_hGraveStoneArray[i].hTransitionData.vPosition.y && GameLogic.GetInputWorldPosY() < m_hGraveStoneArray[i].hTransitionData.vPosition.y+m_hGraveStoneArray[i].hTransitionData.vScale.y*GRAVESTONE_HEIGHT ) {
	    						
	    						// Only the first matching stone, by lowest index, is selected.
	    						m_nSelectedStone = i;
	    						// The state change takes effect next frame; this frame leaves the
	    						// switch right after the break.
	    						GotoState(STATE_MoveStone);
	    						// Stop at the first hit so only one stone is selected.
	    						break;
	    					}
	    				}
	    			}
	    			
	    			// StonePuzzle waits in place until a stone is grabbed.
	    			break;
	    		}
	    		
	    		// MoveStone applies vertical drag to the selected stone until the touch is
	    		// released.
	    		case STATE_MoveStone : {
	    			
	    			// Check for input
	    			if( GameUtils.InputHandler.IsTouchInProgress() ) {
	    				
	    				// Calculate drag displacement in world units
						float fDisplacement = GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY()*DeviceSpecific.GAMESCENE_HEIGHT;
	    				
						// Check for "snap" conditions
	    				if( m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y + fDisplacement/GRAVESTONE_HEIGHT < GRAVESTONE_MIN_SCALE) {
	    					// The drag is clamped so the scale ends exactly at
	    					// GRAVESTONE_MIN_SCALE.
	    					fDisplacement = -( m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y - GRAVESTONE_MIN_SCALE ) * GRAVESTONE_HEIGHT;
	    				} else if(  m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y + fDisplacement/GRAVESTONE_HEIGHT > 1.0f ) {
	    					// The drag is clamped so the scale ends exactly at full height 1.
	    					fDisplacement = ( 1.0f - m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y ) * GRAVESTONE_HEIGHT;
	    				}
	    				
	    				// Check for magnitude
						if( Mathf.Abs(fDisplacement) >= 1.0f ) {
							// The drag sound fades toward full only while the stone moves at least
							// one world unit per frame.
							m_fMoveStoneCurrentVolume = Mathf.Lerp( m_fMoveStoneCurrentVolume,1.0f,Mathf.Clamp01(fDeltaTime*16.0f) );
						} else {
							// Otherwise the drag sound fades toward silence.
							m_fMoveStoneCurrentVolume = Mathf.Lerp( m_fMoveStoneCurrentVolume,0.0f,Mathf.Clamp01(fDeltaTime*16.0f) );
						}
	    				// The computed volume is applied every frame while dragging.
	    				GameLogic.SetGameAudioVolume( SFX_GRAVEYARD_STONE_MOVE ,m_fMoveStoneCurrentVolume );
	    				
	    				// Divide by grave stone height to get new scale
	    				m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y += fDisplacement/GRAVESTONE_HEIGHT;
	    				// This second clamp guards against float drift after the snap adjustment.
	    				m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y = Mathf.Clamp(m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y,GRAVESTONE_MIN_SCALE,1.0f);
	    				// Setting hTransitionData alone does not resize the stone; it has to be
	    				// copied into the transform.
	    				m_hGraveStoneArray[m_nSelectedStone].hTransform.localScale = m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale;
	    				
	    				// Sync UV
	    				UpdateGraveStoneUV( m_nSelectedStone );
	    				
	    			} else {
	    				// The snap values m_fSnapInitialScaleY, m_fSnapTargetScaleY and
	    				// m_fSnapTotalTime must already be set when SnapStone starts; this state
	    				// only reads them.
	    				GotoState(STATE_SnapStone);
	    			}
	    			// MoveStone keeps running until the touch is released.
	    			break;
	    		}
	    		
	    		// SnapStone eases the stone toward its target scale and then checks the code.
	    		case STATE_SnapStone : {
    				
    				// Manually lerp the new scale for simplicity
    				float fInterpolator = GameUtils.GetSmoothInterpolator( m_fStateTime/m_fSnapTotalTime );
    				// The smooth interpolator eases the stone from its initial scale to its target
    				// scale over the snap time.
    				m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale.y = Mathf.Lerp( m_fSnapInitialScaleY,m_fSnapTargetScaleY,fInterpolator );
    				// The transform copy is what makes the new scale visible.
    				m_hGraveStoneArray[m_nSelectedStone].hTransform.localScale = m_hGraveStoneArray[m_nSelectedStone].hTransitionData.vScale;
    				
    				// Sync UV
    				UpdateGraveStoneUV( m_nSelectedStone );
    				
    				// Check for completion
    				if( m_fStateTime > m_fSnapTotalTime ) {
    					
    					// Match code
    					bool bIsMatch = true;
						
						// The code check starts only after the snap has finished.
						for( int i = 0; i <= 3; i++ ) {
							// All four stones must match their correct code index.
							if( m_hGraveStoneCodeIndex[i] != m_hGraveStoneCorrectCodeIndex[i] ) {
								// Any single mismatch fails the code.
								bIsMatch = false;
								// The check stops at the first mismatch.
								break;
							}
						}
						
						// Check for a match
						if( bIsMatch ) {
							// A match plays the outro and is not reversed.
							GotoState(STATE_StoneOutro);
							
						} else {
							
							// Look for secret grave stone code
							if( CoreLogic.GameProfile.IsAchievementCompleted( SGSteamHelper.ACHIEVEMENT_CRYPTOGRAM ) == false && m_hGraveStoneCodeIndex[0] == CODE_STONE_MYLING && m_hGraveStoneCodeIndex[1] == CODE_STONE_HORSE && m_hGraveStoneCodeIndex[2] == CODE_STONE_RAVEN && m_hGraveStoneCodeIndex[3] == CODE_STONE_RAVEN ) {
								
								// Unlock
								GameLogic.SaveAndPostAchievement( SGSteamHelper.ACHIEVEMENT_CRYPTOGRAM );
							}
							
							// A wrong code returns to StonePuzzle so the player can keep adjusting.
							GotoState(STATE_StonePuzzle);
						}
    				}
    				
    				// SnapStone ends after the code check.
    				break;
    			}
    			
    			// StoneOutro plays the scripted outro, driven by animation triggers.
    			case STATE_StoneOutro : {
    				
    				// Implement time delay until cutscene supercedes normal game progression
    				if( GameLogic.GetCurrentState() < GAMESTATE_Play ) {
    					// The state time is held at zero while the game is still before Play, so
    					// the outro timeline does not start early.
    					m_fStateTime = 0.0f;
    				} else if( GameLogic.GetCurrentState() == GAMESTATE_Play ) {
    					// A cutscene is requested each frame while the game is in Play; once the
    					// cutscene state is active, the request is not made again.
    					GameLogic.RequestCutscene( 0.0f );
    				}
    				
    				// Raw apply trigger values for events
    				m_hStoneOutroTriggerAnim.ApplyValues( m_fStateTime,null );
    				
    				// Update/process separately due to inactive and nonsequential states
    				
    				// Check for stone 0 vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_RAA_DARKEN ) ) {
    					// The fade-out and fade-in for each stone are checked one after the other,
    					// so when both are active the fade-in wins.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[0],1.0f-GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_RAA_DARKEN));
    				}
    				
    				// Check for stone 0 vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_RAA_RESTORE ) ) {
    					// The stone fades in as its trigger advances.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[0],GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_RAA_RESTORE));
    				}
    				
    				// Check for stone 1 vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_HORSE_DARKEN ) ) {
    					// Stone 1 fades out as its trigger advances.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[1],1.0f-GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_HORSE_DARKEN));
    				}
    				
    				// Check for stone 1 vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_HORSE_RESTORE ) ) {
    					// Stone 1 fades in as its trigger advances.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[1],GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_HORSE_RESTORE));
    				}
    				
    				// Check for stone 2 vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_MYLING_DARKEN ) ) {
    					// Stone 2 fades out as its trigger advances.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[2],1.0f-GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_MYLING_DARKEN));
    				}
    				
    				// Check for stone 2 vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_MYLING_RESTORE ) ) {
    					// Stone 2 fades in as its trigger advances.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[2],GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_MYLING_RESTORE));
    				}
    				
    				// Check for stone 3 vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_RAVN_DARKEN ) ) {
    					// Stone 3 fades out as its trigger advances.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[3],1.0f-GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_RAVN_DARKEN));
    				}
    				
    				// Check for stone 3 vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_RAVN_RESTORE ) ) {
    					// Stone 3 fades in as its trigger advances.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[3],GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_RAVN_RESTORE));
    				}
    				
    				// Process heart vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_SCENE_01 ) ) {
    					// The fades are staggered over the heart trigger.
    					float fInterpolator = GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_SCENE_01);
    					// The heart fades over the second half of the trigger.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGrimStone,1.0f-Mathf.Clamp01((fInterpolator-0.5f)/0.5f));
    					// Stones 0 and 3 fade over the first half.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[0],1.0f-Mathf.Clamp01((fInterpolator)/0.5f));
    					// Stone 3 fades together with stone 0.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[3],1.0f-Mathf.Clamp01((fInterpolator)/0.5f));
    					// Stones 1 and 2 fade over the middle half, from 0.25 to 0.75.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[1],1.0f-Mathf.Clamp01((fInterpolator-0.25f)/0.5f));
    					// Stone 2 fades together with stone 1.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[2],1.0f-Mathf.Clamp01((fInterpolator-0.25f)/0.5f));
    				}
    				
    				// Check for heart vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_SCENE_02 ) ) {
    					
    					// The heart fade-in brings every part back at the same rate.
    					float fInterpolator = GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_SCENE_02);
    					// The heart follows the trigger directly.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGrimStone,fInterpolator);
    					// Stone 0 follows the trigger directly.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[0],fInterpolator);
    					// Stone 3 follows the trigger directly.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[3],fInterpolator);
    					// Stone 1 follows the trigger directly.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[1],fInterpolator);
    					// Stone 2 follows the trigger directly.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveStoneArray[2],fInterpolator);
    				}
    				
    				// Check for desaturation vis
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_SCENE_03 ) ) {
    					
    					// The desaturation trigger drives the background and both walls together.
    					float fInterpolator = GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_SCENE_03);
    					// The background colour follows the desaturation trigger.
    					GameLogic.EnviroHandler.ApplyBgndColor(fInterpolator,false);
    					// The left wall follows the same value.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveyardLeftWall,fInterpolator);
    					// The right wall follows the same value.
    					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hGraveyardRightWall,fInterpolator);
    				}
    				
    				// Check for sink down
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_SCENE_04 ) ) {
    					
    					// Precalc
    					float fDisp = fDeltaTime*GRAVESTONE_OUTRO_SINK_SPEED*GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_SCENE_04);
    					
    					// Apply to stones 0 and 3
						m_hGraveStoneArray[0].hTransitionData.vScale.y -= fDisp;
						// Stones 0 and 3 sink faster as the trigger advances, and scale is floored
						// at 0 in the loop below.
						m_hGraveStoneArray[3].hTransitionData.vScale.y -= fDisp;
	    				
	    				// Sync transforms
						for( int i = 0; i <= 3; i++ ) {
		    				// The scale is floored at 0 so a stone never flips upside down.
		    				m_hGraveStoneArray[i].hTransitionData.vScale.y = Mathf.Max(m_hGraveStoneArray[i].hTransitionData.vScale.y,0.0f);
		    				// The transform copy is what makes the sinking visible.
		    				m_hGraveStoneArray[i].hTransform.localScale = m_hGraveStoneArray[i].hTransitionData.vScale;
		    				
		    				// Sync UV
		    				UpdateGraveStoneUV( i );
		    			}
    				}
    				
    				// Check for sink down
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_SCENE_05 ) ) {
    					
    					// Precalc
    					float fDisp = fDeltaTime*GRAVESTONE_OUTRO_SINK_SPEED*GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_SCENE_05);
    					
    					// Apply to stones 1 and 2
						m_hGraveStoneArray[1].hTransitionData.vScale.y -= fDisp;
						// Stones 1 and 2 sink the same way, driven by their own trigger.
						m_hGraveStoneArray[2].hTransitionData.vScale.y -= fDisp;
	    				
	    				// Sync transforms
						for( int i = 0; i <= 3; i++ ) {
		    				// The scale is floored at 0 here as well.
		    				m_hGraveStoneArray[i].hTransitionData.vScale.y = Mathf.Max(m_hGraveStoneArray[i].hTransitionData.vScale.y,0.0f);
		    				// The transform copy is what makes the sinking visible.
		    				m_hGraveStoneArray[i].hTransform.localScale = m_hGraveStoneArray[i].hTransitionData.vScale;
		    				
		    				// Sync UV
		    				UpdateGraveStoneUV( i );
		    			}
    				}
    				
    				// Check for heart sink
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_SCENE_06 ) ) {
    					
    					// Precalc
    					float fDisp = fDeltaTime*GRAVESTONE_OUTRO_SINK_SPEED*GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_SCENE_06);
    					
    					// Apply to heart
						m_hGrimStone.hTransitionData.vScale.y -= fDisp;
						// The heart's scale is floored at 0.
						m_hGrimStone.hTransitionData.vScale.y = Mathf.Max(m_hGrimStone.hTransitionData.vScale.y,0.0f);
						// The transform copy is what makes the heart sink on screen.
						m_hGrimStone.hTransform.localScale = m_hGrimStone.hTransitionData.vScale;
	    				
	    				// Sync UV
						float fYPos = 45.0f/64.0f + (1.0f-m_hGrimStone.hTransitionData.vScale.y)*19.0f/64.0f;
						// The UV height shrinks with the scale and its origin moves down, so the
						// texture is cropped instead of squashed. At scale 0.5 the UV y is 45/64 +
						// 9.5/64.
						GameUtils.GameObjectHandler.SetPolygonUV( m_hGrimStone.hMesh,13.0f/64.0f, 19.0f/64.0f*m_hGrimStone.hTransitionData.vScale.y,0.0f,fYPos ); 
    				}
    				
    				// Check for stone shake
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_SHAKE_INCREASE ) ) {
						// The shake grows from 1 to 2 as the trigger advances.
						ProcessGameWorldShake( fDeltaTime,1.0f+GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_SHAKE_INCREASE) );
    				}
    				
    				// Check for early shake
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_SHAKE_DECREASE ) ) {
						// The early shake fades from 2 down to 1.
						ProcessGameWorldShake( fDeltaTime,2.0f-GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_SHAKE_DECREASE));
    				}
    				
    				// Process dust overlay values
    				if( IsAnimationTriggerActive( ANIMTRIGGER_STONEOUTRO_EFFECT ) ) {
    					
    					// Precalc
    					float fMagnitude = GetAnimationTriggerInterpolator(ANIMTRIGGER_STONEOUTRO_EFFECT);
    					// The effect scale grows from 0.8 with the fog
    					// magnitude.
    					float fScale = 0.8f + fMagnitude*0.7f;
    					// Alpha starts at 1 and is set by the magnitude check below.
    					float fAlpha = 1.0f;
    					
    					// The alpha rises up to the threshold and then falls.
    					if( fMagnitude < 0.2f ) {
   							// Below the threshold, alpha rises linearly to 1.
   							fAlpha = Mathf.Clamp01(fMagnitude/0.2f);
   						} else {
   							// Above the threshold, alpha falls back toward 0.
   							fAlpha = 1.0f-Mathf.Clamp01((fMagnitude-0.2f)/0.8f);
   						}
   						
    					// This assumes the effect array holds at least five entries.
    					for( int i = 0; i <= 4; i++ ) {
    						// The effect scale is taken from its initial scale each frame, so it
    						// does not compound.
    						m_hStoneOutroEffectArray[i].hTransitionData.vScale.x	= m_hStoneOutroEffectArray[i].vTransitionInitialScale.x*fScale;
    						// The y scale follows the same rule.
    						m_hStoneOutroEffectArray[i].hTransitionData.vScale.y	= m_hStoneOutroEffectArray[i].vTransitionInitialScale.y*fScale;
    					
    						// Batched objects are updated through the batch handler rather than
    						// their transforms.
    						GameUtils.BatchHandler.UpdateBatchAlphaColor( m_hStoneOutroEffectArray[i].nBatchID,m_hStoneOutroEffectArray[i].nBatchIndex,fAlpha );
    						// The new scale is pushed to the batch along with the alpha.
    						GameUtils.BatchHandler.UpdateBatchTransitionData( m_hStoneOutroEffectArray[i].nBatchID,m_hStoneOutroEffectArray[i].nBatchIndex,m_hStoneOutroEffectArray[i].hTransitionData );
    					}
    					
    				} else if( IsAnimationTriggerFinished( ANIMTRIGGER_STONEOUTRO_EFFECT ) ) {
						
    					// Once the fog trigger has finished, the batch entries are invalidated.
    					for( int i = 0; i <= 4; i++ ) {
    						// Each of the five entries is invalidated on its own.
    						GameUtils.BatchHandler.InvalidateBatchData( m_hStoneOutroEffectArray[i].nBatchID,m_hStoneOutroEffectArray[i].nBatchIndex );
    					}
    				}
    				
    				// Process sound FX
    				if( IsAnimationTriggerFinished( ANIMTRIGGER_STONEOUTRO_RAA_AUDIO ) ) {
    					// Each sound is played when its trigger reports finished.
    					GameLogic.PlayGameAudio( SFX_GRAVEYARD_STONEOUTRO_RAA,false );
    				}
    				
    				// Process sound FX
    				if( IsAnimationTriggerFinished( ANIMTRIGGER_STONEOUTRO_HORSE_AUDIO ) ) {
    					// The horse sound is played when its trigger reports finished.
    					GameLogic.PlayGameAudio( SFX_GRAVEYARD_STONEOUTRO_HORSE,false );
    				}
    				
    				// Process sound FX
    				if( IsAnimationTriggerFinished( ANIMTRIGGER_STONEOUTRO_MYLING_AUDIO ) ) {
    					// The myling sound is played when its trigger reports finished.
    					GameLogic.PlayGameAudio( SFX_GRAVEYARD_STONEOUTRO_MYLING,false );
    				}
    				
    				// Process sound FX
    				if( IsAnimationTriggerFinished( ANIMTRIGGER_STONEOUTRO_RAVN_AUDIO ) ) {
    					// The raven sound is played when its trigger reports finished.
    					GameLogic.PlayGameAudio( SFX_GRAVEYARD_STONEOUTRO_RAVN,false );
    				}
    				
    				// Process sound FX
    				if( IsAnimationTriggerFinished( ANIMTRIGGER_STONEOUTRO_ALLSTONES_AUDIO ) ) {
    					// The all-stones sound is played when its trigger reports finished.
    					GameLogic.PlayGameAudio( SFX_GRAVEYARD_STONEOUTRO_ALLSTONES,false );
    				}
    				
    				// Process sound FX
    				if( IsAnimationTriggerFinished( ANIMTRIGGER_STONEOUTRO_EFFECT_AUDIO ) ) {
    					// The effect sound is played when its trigger reports finished.
    					GameLogic.PlayGameAudio( SFX_GRAVEYARD_STONEOUTRO_EFFECT,false );
    				}
    				
    				// Process sound FX
    				if( IsAnimationTriggerFinished( ANIMTRIGGER_STONEOUTRO_SHAKE_AUDIO ) ) {
    					// The shake sound is played when its trigger reports finished.
    					GameLogic.PlayGameAudio( SFX_GRAVEYARD_STONEOUTRO_SHAKE,false );
    				}
    				
    				// Stone 0-3 smoke effect
    				if( IsAnimationTriggerActive(ANIMTRIGGER_STONEOUTRO_DUST_01) ) {
    					
    					// Update timer
    					m_hTimeSinceStoneOutroDust[0] += fDeltaTime;
    					
    					// Each dust pair has its own timer, so its spawns are spaced by at least
    					// 0.5 seconds.
    					if( m_hTimeSinceStoneOutroDust[0] > 0.5f ) {
    						// The timer restarts after each spawn.
    						m_hTimeSinceStoneOutroDust[0] = 0.0f;
    						// Stones 0 and 3 spawn dust together.
    						SpawnGraveStoneDust( m_hGraveStoneArray[0] );
    						// Stone 3 spawns alongside stone 0.
    						SpawnGraveStoneDust( m_hGraveStoneArray[3] );
    					}
    				}
    				
    				// Stone 1,2 smoke effect
    				if( IsAnimationTriggerActive(ANIMTRIGGER_STONEOUTRO_DUST_02) ) {
    					
    					// Update timer
    					m_hTimeSinceStoneOutroDust[1] += fDeltaTime;
    					
    					// Stones 1 and 2 use their own timer, also spaced by 0.5 seconds.
    					if( m_hTimeSinceStoneOutroDust[1] > 0.5f ) {
    						// The timer restarts after each spawn.
    						m_hTimeSinceStoneOutroDust[1] = 0.0f;
    						// Stones 1 and 2 spawn dust together.
    						SpawnGraveStoneDust( m_hGraveStoneArray[1] );
    						// Stone 2 spawns alongside stone 1.
    						SpawnGraveStoneDust( m_hGraveStoneArray[2] );
    					}
    				}
    				
    				// Heart smoke effect
    				if( IsAnimationTriggerActive(ANIMTRIGGER_STONEOUTRO_DUST_03) ) {
    					
    					// Update timer
    					m_hTimeSinceStoneOutroDust[2] += fDeltaTime;
    					
    					// The heart uses its own timer, also spaced by 0.5 seconds.
    					if( m_hTimeSinceStoneOutroDust[2] > 0.5f ) {
    						// The timer restarts after each spawn.
    						m_hTimeSinceStoneOutroDust[2] = 0.0f;
    						// Heart dust spawns at offsets of -48 and 48.
    						SpawnGraveStoneDust( m_hGrimStone, -48.0f );
    						// The second spawn mirrors the first.
    						SpawnGraveStoneDust( m_hGrimStone, 48.0f );
    					}
    				}
    				
    				// The outro ends after GRAVESTONE_OUTRO_TOTALTIME.
    				if( m_fStateTime > GRAVESTONE_OUTRO_TOTALTIME ) {
						// The next state waits for the church puzzle.
						GotoState(STATE_ChurchPuzzle);
    				}
    				
    				// StoneOutro runs until the outro time has passed.
    				break;
    			}
	    		
    			// ChurchPuzzle runs the church puzzle, driven by scroll in room 20.
    			case STATE_ChurchPuzzle : {
    				
    				// Check for room grabber
    				if( GameLogic.GetActiveRoomIndex() == 20) {
    					
    					// Autoscroll towards block
						if( Mathf.Abs( fDeltaScrollOffset ) > 1.0f ) {
     						// Fast scrolling asks for a block of vertical scroll.
     						GameLogic.RequestBlockOfVerticalScroll( 0.1f );
     					}
    					
    					// Process rotation
						m_fChurchPuzzleTotalRotation += ( fDeltaScrollOffset / GRAVEYARD_CHURCH_WRAP_OFFSET ) * 180.0f;
						
						// Process rotation
						bool bIsMatch = true;
						
						// Check for input match
						for( int i = 0; i < 6; i++ ) {
							// The solution must match all six inputs.
							if( m_hChurchPuzzleCurrentInput[i] != m_hChurchPuzzleSolution[i] ) {
								// The loop does not stop early, so every entry is compared.
								bIsMatch = false;
							}
						}
						
						// Scroll numbers if no match yet
						if( !bIsMatch ) {
							// Each full turn past 360 degrees pushes a new input onto the end,
							// shifting out the oldest.
							if( m_fChurchPuzzleTotalRotation < -360.0f ) {
								// The five older inputs move down one place.
								for( int i = 0; i < 5; i++ ) {
									// Each input takes the value of the one after it.
									m_hChurchPuzzleCurrentInput[i] = m_hChurchPuzzleCurrentInput[i+1];
								}
								// -1 records a turn in the negative direction.
								m_hChurchPuzzleCurrentInput[5] = -1;
								// The rotation is wrapped back into range.
								m_fChurchPuzzleTotalRotation += 360.0f;
								
								// Play FX
								GameLogic.PlayGameAudio( SFX_CHURCH_ROTATE_360,false );
								// Each full turn plays a sound and an effect.
								GameLogic.EffectHandler.SpawnEffect( 28, 2.0f, -2.0f );
								
							} else if( m_fChurchPuzzleTotalRotation > 360.0f ) {
								// The five older inputs move down one place.
								for( int i = 0; i < 5; i++ ) {
									// Each input takes the value of the one after it.
									m_hChurchPuzzleCurrentInput[i] = m_hChurchPuzzleCurrentInput[i+1];
								}
								// 1 records a turn in the positive direction.
								m_hChurchPuzzleCurrentInput[5] = 1;
								// The rotation is wrapped back into range.
								m_fChurchPuzzleTotalRotation -= 360.0f;
								
								// Play FX
								GameLogic.PlayGameAudio( SFX_CHURCH_ROTATE_360,false );
								// Each full turn plays a sound and an effect.
								GameLogic.EffectHandler.SpawnEffect( 28, 2.0f, -2.0f );
							}
							
						} else {
							
							// Check for total
							if( m_fChurchPuzzleTotalRotation  > (360.0f-15.0f) ) {
    							// Once the inputs match, turning 345 degrees or more in the
    							// positive direction completes the puzzle.
    							GotoState( STATE_ChurchOutro );
							} else if( m_fChurchPuzzleTotalRotation < -360.0f ) {
								// Turning the other way still shifts the inputs, which can break
								// the match.
								for( int i = 0; i < 5; i++ ) {
									// Each input takes the value of the one after it.
									m_hChurchPuzzleCurrentInput[i] = m_hChurchPuzzleCurrentInput[i+1];
								}
								// -1 records a turn in the negative direction.
								m_hChurchPuzzleCurrentInput[5] = -1;
								// The rotation is wrapped back into range.
								m_fChurchPuzzleTotalRotation += 360.0f;
									
								// Play FX
								GameLogic.PlayGameAudio( SFX_CHURCH_ROTATE_360,false );
								// Each full turn plays a sound and an effect.
								GameLogic.EffectHandler.SpawnEffect( 28, 2.0f, -2.0f );
							}
						}
    				}
    				
    				// ChurchPuzzle runs until the church puzzle completes.
    				break;
    			}
    			
    			// ChurchOutro fades the scene and opens the church doors over 3.3 seconds.
    			case STATE_ChurchOutro : {
    				
    				// Fade color
    				float fInterpolator = 1.0f - GameUtils.GetSmoothInterpolator( m_fStateTime/3.3f );
    				// The environment fades out over 3.3 seconds.
    				GameLogic.ApplyVignetteFade( fInterpolator );
					// Colour correction fades with it.
					GameLogic.ApplyColorCorrectionFade( fInterpolator );
					// Snow fades with it.
					GameLogic.EnviroHandler.ApplySnowFade( fInterpolator );
					// The scene material colour fades with it.
					GameLogic.SetSceneMaterialColorScaler( 10,fInterpolator );
    				
    				// Apply door rotations
    				float fDoorScaler = GameUtils.GetSmoothInterpolator( m_fStateTime/3.3f );
    				
    				// Over 3.3 seconds the doors swing to 80 degrees in opposite directions.
    				m_hChurchLeftDoor.hTransitionData.qRotation = Quaternion.Euler(0.0f,fDoorScaler*80.0f,0.0f);
    				// The right door mirrors the left.
    				m_hChurchRightDoor.hTransitionData.qRotation = Quaternion.Euler(0.0f,fDoorScaler*-80.0f,0.0f);
    				
    				// The transform copy is what makes the left door turn.
    				m_hChurchLeftDoor.hTransform.localRotation = m_hChurchLeftDoor.hTransitionData.qRotation;
    				// The transform copy is what makes the right door turn.
    				m_hChurchRightDoor.hTransform.localRotation = m_hChurchRightDoor.hTransitionData.qRotation;
    				
    				// Apply church scale
    				float fChurchScaler = GameUtils.GetSmoothInterpolator( m_fStateTime/CHURCH_OUTRO_TOTALTIME );
    				// The church grows to 1.1 times its size over CHURCH_OUTRO_TOTALTIME.
    				m_hChurch.hTransitionData.vScale.x = m_hChurch.hTransitionData.vScale.y = m_hChurch.hTransitionData.vScale.z = Mathf.Lerp(1.0f,1.1f,fChurchScaler);
    				// The transform copy is what makes the church grow.
    				m_hChurch.hTransform.localScale = m_hChurch.hTransitionData.vScale;
    				
    				// Fade sound
    				float fMusicFadePercent = 1.0f - Mathf.Clamp01( m_fStateTime/2.0f );
    				// The church music fades out over 2 seconds.
    				GameLogic.SetGameAudioVolume( MUSIC_CHURCH,fMusicFadePercent );
    				
    				// Check for key press after outro
    				if( m_fStateTime > CHURCH_OUTRO_TOTALTIME) {
    					
    					// Check for input
    					if( Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) ) {
    						// This state only ends after the outro time and a key press.
    						GotoState(STATE_GrimIntro);
    					}
    				}
    				// ChurchOutro waits for that key press.
    				break;
    			}
    			
    			// GrimIntro starts the finale and runs the Grim creature until its intro
    			// completes.
    			case STATE_GrimIntro : {
    				
    				// Hand off state to Grim
    				if( GameLogic.GetCurrentState() != GAMESTATE_Finale ) {
    				
    					// Start the Grim's intro (again, when resumed here)
    					m_hGrim.GotoState( SGGrim.GRIM_STATE_INTRO );
    					
    					// Trigger Finale state
    					GameLogic.RequestState( GAMESTATE_Finale );
    					
    				} else {
    					
    					// Once in the finale, the Grim creature is updated from here.
    					m_hGrim.Update(fDeltaTime);
    					
    					// Check for end
    					if( m_hGrim.IsCurrentStateComplete() ) {
    						// The fight follows when the Grim's intro completes.
    						GotoState(STATE_GrimFight);
    					}
    				}
    				// GrimIntro runs until the Grim's intro completes.
    				break;
    			}
    			
    			// GrimFight keeps updating the Grim until it is beaten and hidden.
    			case STATE_GrimFight : {
    				
    				// Pass update to episode handler
    				m_hGrim.Update(fDeltaTime);
    				
    				// Check for end
    				if( m_hGrim.GetCurrentState() == SGGrim.GRIM_STATE_HIDDEN ) {
    					// GrimDefeated follows once the Grim is beaten.
    					GotoState(STATE_GrimDefeated);
    				}
    				// GrimFight runs until the Grim is beaten.
    				break;
    			}
    			
    			// GrimDefeated holds for half a second.
    			case STATE_GrimDefeated : {
    				
    				// Return to music after intro button press
    				if( m_fStateTime > 0.5f) {
    					// Complete follows after half a second.
    					GotoState(STATE_Complete);
    				}
    				// GrimDefeated runs until that time has passed.
    				break;
    			}
    			
    			// Complete does nothing.
    			case STATE_Complete : {
    				// Complete is the last state.
    				break;
    			}
    			
    		}
			
			// This runs only when the episode is active and no rune stone cutscene is running.
			ProcessDynamicSounds(fDeltaTime);
	    }
    }
    #endregion
}
