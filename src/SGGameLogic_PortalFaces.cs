using UnityEngine;

public partial class SGGameLogic: MonoBehaviour
{
	public partial class SGPortalFaces: SGGameLogic.SGPortalPuzzle
	{
		private struct PARTICLEDATA
		{
			public Vector2 vVelocity2D;
			public float fTimeUntilRespawn;
		}
		
		
		// Called every game logic update if update mask is set to MASK_PUZZLE
		public override void Update(float fDeltaTime)
		{
			// Bail if not currently active
			if(m_nState == SG_STATE_RESETED ||
			   m_nState == (int)SGPortalFacesState.COMPLETE)
				return;

			// Update time of current puzzle state
			m_fStateTime += fDeltaTime;
			
			// Check if we have a p.transition animation going on
			if(m_nCurrentTransitionAnimState != TRANSANIM_NONE)
			{
				// Update current time
				m_fCurrentTransitionAnimTime += fDeltaTime;

				// Update only certain transition data specific to our animation
				if(m_nCurrentTransitionAnimState == TRANSANIM_IDLE)
				{
					// We're doing the looping idle animation, this only affects certain parts
					for(int i=PART_HIGHLIGHT01; i<=PART_HIGHLIGHT03; i++)
					{
						// Animations are stored flat, one row of TRANSANIM_COUNT slots per part,
						// so the slot is the animation state plus the part index times
						// TRANSANIM_COUNT.
						int nTransIndex = m_nCurrentTransitionAnimState+(i*TRANSANIM_COUNT);
						if(m_hTransitionAnimation2DArray[nTransIndex] != null)
						{
							// The extra true argument loops the idle animation; the shared
							// m_hCurrentTransitionData is overwritten here and then patched per
							// part below, so it must not be read between parts.
							m_hTransitionAnimation2DArray[nTransIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData, true);
				
							// Make sure we keep the original Z
							m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;	
							
							// Scale relative to what we have
							m_hCurrentTransitionData.vScale.x *= m_hPartArray[i].hTransitionData.vScale.x;	
							// The animated scale is treated as a multiplier on the part's own
							// scale; a value of 1.0 leaves the part at its stored size, 0.5 halves
							// it.
							m_hCurrentTransitionData.vScale.y *= m_hPartArray[i].hTransitionData.vScale.y;	

							// Apply transition data properties to objects transform
							m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
							// Position and rotation come straight from the animation, except that
							// z was restored above to keep draw order.
							m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
							m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
						}
					}
				}
				else
				{
					// We're doing a change value animation, certain parts will not have these animations
					for(int i=0; i<PART_COUNT; i++)
					{
						// Same flat layout as the outro branch; parts without this animation hold
						// null and are skipped.
						int nTransIndex = m_nCurrentTransitionAnimState+(i*TRANSANIM_COUNT);
						if(m_hTransitionAnimation2DArray[nTransIndex] != null)
						{
							m_hTransitionAnimation2DArray[nTransIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
							
							// Make sure we keep the original Z, faces and particles don't get the movement
							m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;

							// Only parts indexed below PART_FACE01 take the animated position;
							// faces and particles keep their own positions and take only the
							// scale.
							if(i < PART_FACE01)
								m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
							
							// When doing a scale animation we want to scale relative to what we have
							m_hCurrentTransitionData.vScale.x *= m_hPartArray[i].hTransitionData.vScale.x;	
							m_hCurrentTransitionData.vScale.y *= m_hPartArray[i].hTransitionData.vScale.y;	

							// Apply transition data properties to objects transform
							m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
						}
					}
				}
			}
			
			// Update logic for current state
			switch((SGPortalFacesState)m_nState)
			{
			case SGPortalFacesState.RUNNING:
				// Input is ignored for the first second of the state, so a touch still held from
				// before the stage starts does not spin the portal.
				if(m_fStateTime > 1.0f && SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.IsTouchInProgress())
				{
					// Calculate touch input stats
					Vector2 vTouchPositionDelta = Vector2.zero;
					vTouchPositionDelta.x = SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.GetNormalizedTouchPositionDeltaX();
					vTouchPositionDelta.y = SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.GetNormalizedTouchPositionDeltaY();
					
					// Touch input rotation logic
					float fTouchDeltaAngle = SGGameLogic.SGPortalPuzzle.GameLogic.GetAngleFromPoints(0.0f, 0.0f, vTouchPositionDelta.x, vTouchPositionDelta.y);
					// The normalized swipe length is turned into degrees per second; a delta of
					// 0.01 gives about 7.7.
					float fAngularVelocity = vTouchPositionDelta.magnitude*768.0f;
					
					// Flip rotation if on the other side.
					if(fTouchDeltaAngle > 90.0f && fTouchDeltaAngle < 270.0f)
						fAngularVelocity *= -1;

					// The velocity is subtracted, so swipes flipped above for angles between 90
					// and 270 degrees turn the portal the other way.
					m_vCurrentVelocity.x -= fAngularVelocity;

					// The clamp keeps the speed within plus or minus MAX_ROTATION_SPEED, which the
					// face speed multiplier below depends on staying within 0 to 1.
					m_vCurrentVelocity.x = Mathf.Clamp(m_vCurrentVelocity.x, -MAX_ROTATION_SPEED, MAX_ROTATION_SPEED);
					
					// Check if we actually made any legit movements
					if(Mathf.Abs(fAngularVelocity) > 4.0f)
					{
						// Only a swipe above 4 degrees per second counts as input and holds off
						// friction; small jitter does not.
						m_fTimeSinceInput = 0.0f;
					}
				}

				// We did not touch recently, apply friction here
				m_fTimeSinceInput += fDeltaTime;
				// Friction starts 0.2 seconds after the last real input and ramps up, its lerp
				// factor reaching the cap of 4 at 2.2 seconds.
				if(m_fTimeSinceInput > 0.2f)
				{
					// Generate decaying value
					float fFrictionLerpTime = Mathf.Clamp((m_fTimeSinceInput-0.2f)*2.0f, 0.0f, 4.0f);
					// Clamp01 stops the lerp from overshooting zero on a long frame.
					m_vCurrentVelocity.x = Mathf.Lerp(m_vCurrentVelocity.x, 0.0f, Mathf.Clamp01(fDeltaTime*fFrictionLerpTime));
				}
																
				// Update current rotation
				m_vCurrentRotation.x += m_vCurrentVelocity.x * fDeltaTime;
				// The y spin runs at a constant 16 degrees per second whatever the input.
				m_vCurrentRotation.y -= fDeltaTime*16.0f;
				
				// Apply rotations - OPTMIZATION: Only update parts when we have to, same rotation parts aren't touched
				m_hPartArray[PART_BACKGROUND_PARENT].hTransitionData.qRotation = Quaternion.Euler(0.0f, m_vCurrentRotation.y, 0.0f);
				m_hPartArray[PART_BACKGROUND_PARENT].hTransform.localRotation = m_hPartArray[PART_BACKGROUND_PARENT].hTransitionData.qRotation;
				
				// The borders copy the rotation of the part they follow instead of being parented
				// to it.
				m_hPartArray[PART_BORDER02].hTransform.localRotation = m_hPartArray[PART_BACKGROUND_PARENT].hTransitionData.qRotation;
				m_hPartArray[PART_BORDER04].hTransform.localRotation = m_hPartArray[PART_BACKGROUND_PARENT].hTransitionData.qRotation;
				
				m_hPartArray[PART_BACKGROUND].hTransitionData.qRotation = Quaternion.Euler(m_vCurrentRotation.x, 0.0f, 0.0f);
				m_hPartArray[PART_BACKGROUND].hTransform.localRotation = m_hPartArray[PART_BACKGROUND].hTransitionData.qRotation;
				
				m_hPartArray[PART_BORDER01].hTransform.localRotation = m_hPartArray[PART_BACKGROUND].hTransitionData.qRotation;
				m_hPartArray[PART_BORDER03].hTransform.localRotation = m_hPartArray[PART_BACKGROUND].hTransitionData.qRotation;

				// Apply color over time, increase peek over time to make it more fair for player
				if(Mathf.Abs(m_vCurrentVelocity.x) > VISIBLEFACE_MIN_ROTATION_SPEED)
				{
					// The multiplier goes from 0 at the minimum visible speed to 1 at full speed,
					// so fast spinning raises the interpolator up to four times as fast.
					float fSpeedMult = (Mathf.Abs(m_vCurrentVelocity.x)-VISIBLEFACE_MIN_ROTATION_SPEED)/(MAX_ROTATION_SPEED-VISIBLEFACE_MIN_ROTATION_SPEED);
					m_fVisibleFaceInterpolator += fDeltaTime*(1.0f+fSpeedMult*3.0f);
					// The cap of 21 bounds how many faces count as visible; the integer part is
					// the number of faces.
					m_fVisibleFaceInterpolator = Mathf.Min(m_fVisibleFaceInterpolator, 21.0f);					
				}
				else
				{
					// Slowing below the threshold drains the interpolator at 8 per second, faster
					// than any gain, so faces are lost quickly.
					m_fVisibleFaceInterpolator -= fDeltaTime*8.0f;
					m_fVisibleFaceInterpolator = Mathf.Max(m_fVisibleFaceInterpolator, 0.0f);
				}
				
				// Calculate current face visibility, based on last rotation (does not support increasing rotation speed)
				int nVisibleFaceCount = (int)m_fVisibleFaceInterpolator;
				// The fractional part is computed but not used in the loop below.
				float fFinalFaceInterpolator = m_fVisibleFaceInterpolator-nVisibleFaceCount;

				// Apply current alpha to all faces
				for(int i=PART_FACE01;i<PART_PARTICLE01;i++)
				{
					// Face k (counting from 0) becomes visible once the face count is above k+1,
					// so the first face needs an interpolator of at least 2.
					if((i-PART_FACE01)+1 < nVisibleFaceCount)
					{
						// Fade faces back in if needed
						if(m_hPartArray[i].hRenderer.enabled == false)
						{
							// Re-enabling marks the face dirty so it fades in from its current
							// alpha instead of popping in.
							m_hFaceAlphaDirtyFlagArray[i-PART_FACE01] = true;
							m_hPartArray[i].hRenderer.enabled = true;
						}
						
						if(m_hFaceAlphaDirtyFlagArray[i-PART_FACE01] == true)
						{
							// Faces fade in at 2 alpha per second, so a fade from 0 takes half a
							// second.
							m_hCurrentFaceAlphaArray[i-PART_FACE01] += fDeltaTime*2.0f;
							if(m_hCurrentFaceAlphaArray[i-PART_FACE01] > 1.0f)
							{
								m_hCurrentFaceAlphaArray[i-PART_FACE01] = 1.0f;
								m_hFaceAlphaDirtyFlagArray[i-PART_FACE01] = false;
							}
							
							// This runs only while the face is dirty, so fully faded faces are not
							// pushed to the mesh every frame.
							SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], m_hCurrentFaceAlphaArray[i-PART_FACE01]);
							
							// Check if every face has been fully faded in
							if(i == PART_PARTICLE01-1 && m_hFaceAlphaDirtyFlagArray[i-PART_FACE01] == false)
							{
								// Puzzle has completed its intro, PARTICLE PLZ!!!!!!
								GotoState((int)SGPortalFacesState.PARTICLE_OUT);
							}
						}
					}
					else if(m_hPartArray[i].hRenderer.enabled == true)
					{
						// Fade faces out
						m_hCurrentFaceAlphaArray[i-PART_FACE01] -= fDeltaTime*2.0f;
						if(m_hCurrentFaceAlphaArray[i-PART_FACE01] < 0.0f)
						{
							m_hCurrentFaceAlphaArray[i-PART_FACE01] = 0.0f;
							m_hFaceAlphaDirtyFlagArray[i-PART_FACE01] = false;
							// The renderer is switched off once alpha reaches zero; the enabled
							// flag is what the fade-in branch checks.
							m_hPartArray[i].hRenderer.enabled = false;
						}
					
						SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], m_hCurrentFaceAlphaArray[i-PART_FACE01]);
					}
				}
				
				// Update audio
				SGGameLogic.SGPortalPuzzle.GameLogic.SetGameAudioVolume(SFX_PORTALFACES_01, Mathf.Clamp01(m_fVisibleFaceInterpolator/4.0f));
				// The second loop fades in between 4 and 8 on the interpolator, after the first
				// has reached full volume.
				SGGameLogic.SGPortalPuzzle.GameLogic.SetGameAudioVolume(SFX_PORTALFACES_02, Mathf.Clamp01((m_fVisibleFaceInterpolator-4.0f)/4.0f));
				
				break;
				
			// The rotation below repeats the running state but with decaying speed and no input or
			// friction.
			case SGPortalFacesState.PARTICLE_OUT:
				
				// Update velocity decay constant
				float fVelocityDecay = Mathf.Max(1.0f-(m_fStateTime*0.25f), 0.25f);
				
				// Update current rotation
				m_vCurrentRotation.x += m_vCurrentVelocity.x*fVelocityDecay*fDeltaTime;
				m_vCurrentRotation.y -= fDeltaTime*16.0f;
				
				// Apply rotations - OPTMIZATION: Only update parts when we have to, same rotation parts aren't touched
				m_hPartArray[PART_BACKGROUND_PARENT].hTransitionData.qRotation = Quaternion.Euler(0.0f, m_vCurrentRotation.y, 0.0f);
				m_hPartArray[PART_BACKGROUND_PARENT].hTransform.localRotation = m_hPartArray[PART_BACKGROUND_PARENT].hTransitionData.qRotation;
				
				m_hPartArray[PART_BORDER02].hTransform.localRotation = m_hPartArray[PART_BACKGROUND_PARENT].hTransitionData.qRotation;
				m_hPartArray[PART_BORDER04].hTransform.localRotation = m_hPartArray[PART_BACKGROUND_PARENT].hTransitionData.qRotation;
				
				m_hPartArray[PART_BACKGROUND].hTransitionData.qRotation = Quaternion.Euler(m_vCurrentRotation.x, 0.0f, 0.0f);
				m_hPartArray[PART_BACKGROUND].hTransform.localRotation = m_hPartArray[PART_BACKGROUND].hTransitionData.qRotation;
				
				m_hPartArray[PART_BORDER01].hTransform.localRotation = m_hPartArray[PART_BACKGROUND].hTransitionData.qRotation;
				m_hPartArray[PART_BORDER03].hTransform.localRotation = m_hPartArray[PART_BACKGROUND].hTransitionData.qRotation;
				
				// Update audio
				float fPortalFacesParticleAudioMult = 1.0f-Mathf.Clamp01((m_fStateTime-2.0f)/3.0f);
				SGGameLogic.SGPortalPuzzle.GameLogic.SetGameAudioVolume(SFX_PORTALFACES_01, fPortalFacesParticleAudioMult);
				SGGameLogic.SGPortalPuzzle.GameLogic.SetGameAudioVolume(SFX_PORTALFACES_02, fPortalFacesParticleAudioMult);
				
				// Wait a few bits before starting this animation, gives the player a bit of time to prepare :)
				if(m_fStateTime > 3.0f && m_nCurrentTransitionAnimState != TRANSANIM_OUTRO)
				{
					// Start the exit animation
					ChangeTransitionAnim(TRANSANIM_OUTRO);
					
					// Play audio sample
					SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SFX_PORTALFACES_EXPLODE, false);
				}
				
				// Update active animation triggers
				if(IsAnimationTriggerFinished(ANIMTRIGGER_OUTRO_WIREFRAME))
				{
					// Despawn the part
					m_hPartArray[PART_BORDER04].hRenderer.enabled = false;
				}
				
				// Each trigger only hides a part; nothing re-enables it here, so it stays hidden
				// until reset.
				if(IsAnimationTriggerFinished(ANIMTRIGGER_OUTRO_INVSPACE))
				{
					// Despawn the part
					m_hPartArray[PART_BORDER02].hRenderer.enabled = false;
				}
				if(IsAnimationTriggerFinished(ANIMTRIGGER_OUTRO_BG_PARTS))
				{
					// Despawn the highlights
					m_hPartArray[PART_HIGHLIGHT01].hRenderer.enabled = false;
					m_hPartArray[PART_HIGHLIGHT02].hRenderer.enabled = false;
					m_hPartArray[PART_HIGHLIGHT03].hRenderer.enabled = false;
				}
				
				if(IsAnimationTriggerActive(ANIMTRIGGER_FADEOUT_PARTICLE))
				{
					// Particle fade out for faces
					float fFaceBlackAlpha = GetAnimationTriggerInterpolator(ANIMTRIGGER_FADEOUT_PARTICLE);
					// The spin grows with the trigger interpolator, so debris turns faster as it
					// fades.
					float fParticleEffectRotation = fFaceBlackAlpha*MAX_ROTATION_SPEED;
					
					for(int i=PART_FACE01;i<PART_PARTICLE01;i++)
					{
						// The sign flips on every even index and carries over, so neighbouring
						// faces spin in opposite directions.
						if(i%2 == 0)
							fParticleEffectRotation *= -1;

						m_hPartArray[i].hTransform.Rotate(fParticleEffectRotation, fParticleEffectRotation, fParticleEffectRotation);
						
						// Lerp out screen - can't destroy because of reset mechanic
						m_hPartArray[i].hTransitionData.vScale.x = 
						m_hPartArray[i].hTransitionData.vScale.y = 
						m_hPartArray[i].hTransitionData.vScale.z = (1.0f-fFaceBlackAlpha);
						
						// Scale shrinks to zero instead of destroying the object, so reset can
						// restore it.
						m_hPartArray[i].hTransform.localScale = m_hPartArray[i].hTransitionData.vScale;

						// Apply velocity	
						Vector3 v3ParticleVelocity = m_hPartArray[i].hTransform.position*2.0f;
						// Debris moves outward from the world origin at twice its distance per
						// second, kept in the screen plane.
						v3ParticleVelocity.z = 0.0f;
						
						m_hPartArray[i].hTransform.position += v3ParticleVelocity*fDeltaTime;
					}
				}
				else if(IsAnimationTriggerFinished(ANIMTRIGGER_FADEOUT_PARTICLE))
				{
					// Despawn face debris
					for(int i=PART_FACE01; i<PART_PARTICLE01; i++)
					{
						// Once the trigger finishes, the shrunk faces are hidden for good until
						// reset.
						m_hPartArray[i].hRenderer.enabled = false;
					}
				}
								
				// Complete the state after a few bits
				if(m_fStateTime > 5.0f)
				{
					// COMPLETE makes Update return at the top, so this is the last frame that
					// updates anything.
					GotoState((int)SGPortalFacesState.COMPLETE);
				}
				
				break;
			}
			
			// Update highlight factor
			float fHighlightScaleFactor = 0.5f + Mathf.Clamp01(m_fVisibleFaceInterpolator/2.0f)*0.2f + Mathf.Clamp01((m_fVisibleFaceInterpolator-2.0f)/14.0f)*0.3f;
			// Highlight scale starts at 0.5, gains up to 0.2 from the first two faces and up to
			// 0.3 more over the next 14 points of the interpolator.
			for(int i=PART_HIGHLIGHT01; i<=PART_HIGHLIGHT03; i++)
			{
				m_hPartArray[i].hTransitionData.vScale.x = 
				m_hPartArray[i].hTransitionData.vScale.y = fHighlightScaleFactor;
			}
			
			// Update particle data always in update since I can't predict when the particles will stop or not
			for(int i=0; i<TOTAL_PARTICLE_COUNT; i++)
			{
				// Particles keep counting down in every active state; they respawn only while
				// running, otherwise they are hidden when their time runs out.
				m_hParticleDataArray[i].fTimeUntilRespawn -= fDeltaTime;
				if(m_hParticleDataArray[i].fTimeUntilRespawn < 0.0f)
				{
					if(m_nState == (int)SGPortalFacesState.RUNNING)
					{											
						RespawnParticle(i);
					}
					else
					{
						// Despawn particle
						m_hPartArray[PART_PARTICLE01+i].hRenderer.enabled = false;
					}
				}
				
				if(m_hPartArray[PART_PARTICLE01+i].hRenderer.enabled == true)
				{
					// The speed scales with the time left and with how far the highlights have
					// grown above 0.5, so particles stay still until faces appear and slow as they
					// age.
					float fCurrentVelocity = (m_hParticleDataArray[i].fTimeUntilRespawn/0.015f)*(fHighlightScaleFactor-0.5f)*2.0f;
					
					// Adjust particle velocity/position
					m_hPartArray[PART_PARTICLE01+i].hTransitionData.vPosition.x += m_hParticleDataArray[i].vVelocity2D.x*fCurrentVelocity*fDeltaTime;
					m_hPartArray[PART_PARTICLE01+i].hTransitionData.vPosition.y += m_hParticleDataArray[i].vVelocity2D.y*fCurrentVelocity*fDeltaTime;
					m_hPartArray[PART_PARTICLE01+i].hTransform.localPosition = m_hPartArray[PART_PARTICLE01+i].hTransitionData.vPosition;
									
					// Adjust particle alpha - OPTIMIZATION: Should probably use a batch using multiple UV sets
					if(m_hParticleDataArray[i].fTimeUntilRespawn < 0.1f)
					{
						// Alpha falls linearly to zero over the last
						// 0.1 seconds of a particle's life.
						float fAlpha = (m_hParticleDataArray[i].fTimeUntilRespawn/0.1f);
						SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[PART_PARTICLE01+i], fAlpha);
					}
				}
			}
		}
	}
}
