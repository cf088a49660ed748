/*
 * A myling bound to room 27, whose look and visibility follow the SGKilnInside instance fetched
 * for that room. While it is not past grabbing, it is tinted between a shadow colour and white. It
 * is scaled down and darkened during room transitions, and it counts as inside the active room
 * only while the kiln inside is not hidden. ProcessDynamicSounds plays its voice at full volume in
 * its own room and at distance-scaled half volume with limited panning in room 9, and fades it out
 * elsewhere. Update also plays a one-time jingle and switches to grabbing when touched while
 * hidden.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public class SGKilnMyling: SGGameLogic.SGMyling
	{
		/// <summary>
		/// Z forced onto the position every frame while hidden; a touch moves it to -44 before
		/// grabbing.
		/// </summary>
		const float KILNMYLING_PUZZLE_DEFAULT_Z		= 240.0f;
		
		private SGGameLogic.SGKilnInside	m_hKilnInsideInst;
		/// <summary>
		/// Blend factor between m_clrShadowColor (0) and white (1), used for the mesh vertex
		/// colour; eased toward a target in Update.
		/// </summary>
		private float					m_fCurrentColorScaler 		= 1.0f;
		private Color					m_clrShadowColor			= new Color( 0.14117648f, 0.101960786f, 0.14509805f );
		/// <summary>
		/// One-shot flag: cleared when the found jingle plays and set again only by Reset.
		/// </summary>
		private bool					m_bPlayJingleWhenVisible	= true;
		
		public SGKilnMyling (): base ( 2 )
		{
			// Both room indices match the room whose instance is fetched below.
			m_nInitialRoomIndex		= m_nCurrentRoomIndex = 27;
			m_vInitialPos.x			= 0.0f;
			m_vInitialPos.y			= 0.0f;
			m_vEscapedPos.x			= 0.0f;
			m_vEscapedPos.y			= 0.0f;
			m_hInst.hTransform.localPosition = m_hInst.vTransitionInitialPos = m_hInst.hTransitionData.vPosition = m_vInitialPos;
			m_nCurrentSpriteAnimState = 1;
			
			// The explicit cast throws InvalidCastException unless room 27's instance is an
			// SGKilnInside.
			m_hKilnInsideInst = (SGKilnInside)GameLogic.GetRoomInstance( 27 );
		}
		
		public override void Reset()
		{
			base.Reset();
			m_fCurrentColorScaler		= 1.0f;
			m_bPlayJingleWhenVisible	= true;
			m_nCurrentSpriteAnimState		= 1;
			
			// Alpha is always 0.75 times the clamped current alpha; for example, an alpha of 1.2
			// gives 0.75.
			GameUtils.GameObjectHandler.SetMeshVertexColor( m_hInst, 1.0f, 1.0f, 1.0f, Mathf.Clamp01( m_fCurrentAlpha )*0.75f );
		}
		
		public override void OnChangeActiveRoom( int nRoomIndex )
		{
			base.OnChangeActiveRoom( nRoomIndex );
			
			// When the active room changes away from room 27 while the state is not past grabbing,
			// the 0.85–1.0 transition scale set in Update is undone. The position is reset from
			// the current transition data.
			if( m_nState <= (int)SGMyling.STATE.STATE_GRABBING && nRoomIndex != m_nInitialRoomIndex )
			{
				m_hCurrentTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x;
				m_hCurrentTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y;
				m_hInst.hTransform.localScale		= m_hInst.hTransitionData.vScale	= m_hCurrentTransitionData.vScale;
				m_hInst.hTransform.localPosition	= m_hInst.hTransitionData.vPosition = m_hCurrentTransitionData.vPosition;
			}
		}

		protected override bool IsInsideActiveRoom()
		{
			bool bInside = ( m_nCurrentRoomIndex == GameLogic.GetActiveRoomIndex());
			
			// In room 27 before grabbing ends, the kiln inside's hidden flag overrides the plain
			// room-index match.
			if( GameLogic.GetActiveRoomIndex() == 27 && m_nState <= (int)SGMyling.STATE.STATE_GRABBING )
				bInside = !m_hKilnInsideInst.IsKilnInsideHidden();
			
			return( bInside );
		}

		protected override void ProcessDynamicSounds( float fDeltaTime )
		{
			// Outside these states, and while the tears aren't visible, the voice is left exactly
			// as it is.
			if( m_nState <= (int)SGMyling.STATE.STATE_GRABBING || m_nState == (int)SGMyling.STATE.STATE_SHOWING_SELF )
			{
				if( GameLogic.EpisodeHandler.IsMylingTearsVisible())
				{
					bool bThisOrKilnlogic = ( GameLogic.GetActiveRoomIndex() == m_nInitialRoomIndex || GameLogic.GetActiveRoomIndex() == 9 );

					if( bThisOrKilnlogic )
					{
						// Playback is started only when not already playing, so it isn't restarted
						// every frame.
						if( !GameLogic.IsGameAudioPlaying( SFX_MYLING_VOICE_01 + m_nIndex ))
							GameLogic.PlayGameAudio( SFX_MYLING_VOICE_01 + m_nIndex, true );
				
						if( GameLogic.GetActiveRoomIndex() == m_nInitialRoomIndex )
						{
							// Each frame closes a fraction clamp(dt*8) of the gap. At dt 0.0167
							// that is about 13%; at dt 0.125 or more it jumps straight to 1.
							m_fCurrentVoiceVolume = Mathf.Lerp( m_fCurrentVoiceVolume, 1.0f, Mathf.Clamp01( fDeltaTime*8.0f ));
							GameLogic.SetGameAudioVolume( SFX_MYLING_VOICE_01 + m_nIndex, m_fCurrentVoiceVolume );
						}
						else
						{
							// The distance is taken from scroll offset 4210. Panning uses a 1024
							// range and is clamped to ±0.6, and the volume is halved.
							float fDistX	= GameLogic.GetActiveRoomScrollOffsetX() - 4210.0f;
							float fPanx		= GameLogic.GetDistanceBasedPanning( fDistX, 1024.0f );
							float fVolume	= GameLogic.GetDistanceBasedVolume( fDistX, MYLING_VOICE_VOLUME_DISTANCE )*0.5f;
							m_fCurrentVoiceVolume = Mathf.Lerp( m_fCurrentVoiceVolume, fVolume, Mathf.Clamp01( fDeltaTime*8.0f ));
							GameLogic.SetGameAudioVolume( SFX_MYLING_VOICE_01 + m_nIndex, m_fCurrentVoiceVolume );
							GameLogic.SetGameAudioPanning( SFX_MYLING_VOICE_01 + m_nIndex, Mathf.Clamp( fPanx, -0.6f, 0.6f ));
						}
					}
					else
					{
						if( GameLogic.IsGameAudioPlaying( SFX_MYLING_VOICE_01 + m_nIndex ))
						{
							// Targeting -0.1 lets the eased value actually cross below zero, which
							// triggers the stop. The volume sent to audio is clamped to 0–1.
							m_fCurrentVoiceVolume = Mathf.Lerp( m_fCurrentVoiceVolume, -0.1f, Mathf.Clamp01( fDeltaTime*8.0f ));
							GameLogic.SetGameAudioVolume( SFX_MYLING_VOICE_01 + m_nIndex, Mathf.Clamp01( m_fCurrentVoiceVolume ));
							
							if( m_fCurrentVoiceVolume < 0.0f )
							{
								// Zeroed so the next fade-in starts from silence.
								m_fCurrentVoiceVolume = 0.0f;
								GameLogic.StopGameAudio( SFX_MYLING_VOICE_01 + m_nIndex, true );
							}
						}
					}
				}
			}
		}
		
		public override void Update( float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset )
		{
			base.Update( fDeltaTime, fScrollOffset, fDeltaScrollOffset );
			
			if( m_nState <= (int)SGMyling.STATE.STATE_GRABBING )
			{
				float fColorScaler = 1.0f;
				
				// When hidden, the stored scaler is set straight to the target, so the ease below
				// does not change it: the tint follows the hatch shadow immediately. For example,
				// a factor of 0.4 gives 0.5 - 0.2 = 0.3. Other states up to grabbing ease toward
				// 1.
				if( m_nState == (int)SGMyling.STATE.STATE_HIDDEN )
				{
					fColorScaler				= 0.5f;
					m_hInst.hTransitionData.vPosition.z	= KILNMYLING_PUZZLE_DEFAULT_Z;
					m_hInst.hTransform.localPosition	= m_hInst.hTransitionData.vPosition;
					
					fColorScaler -= GameLogic.EpisodeHandler.GetKilnMylingHatchShadowFactor()*0.5f;
					m_fCurrentColorScaler = fColorScaler;
				}
				
				if( m_nInitialRoomIndex == GameLogic.GetActiveRoomIndex())
				{
					if( GameLogic.IsRoomTransitionInProgress())
					{
						// During a transition only a local tint is applied, and the stored scaler
						// is left alone. For example, a fade of 0.5 gives scale 0.925 and
						// multiplies the tint by 0.7.
						float fScale 	= 0.85f + GameLogic.GetRoomTransitionEarlyFadeValue()*0.15f;
						
						m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x*fScale;
						m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y*fScale;
						fColorScaler 						*= ( 0.4f + GameLogic.GetRoomTransitionEarlyFadeValue()*0.6f );
						m_hInst.hTransform.localScale		= m_hInst.hTransitionData.vScale;
						
						Color clrColor 	= Color.Lerp( m_clrShadowColor, Color.white, fColorScaler );
						clrColor.a 		= Mathf.Clamp01( m_fCurrentAlpha )*0.75f;
						GameUtils.GameObjectHandler.SetMeshVertexColor( m_hInst, clrColor );						
					}
					else
					{
						m_fCurrentColorScaler = Mathf.Lerp( m_fCurrentColorScaler, fColorScaler, Mathf.Clamp01( fDeltaTime*4.0f ));
						
						Color clrColor 	= Color.Lerp( m_clrShadowColor, Color.white, m_fCurrentColorScaler );
						clrColor.a 		= Mathf.Clamp01( m_fCurrentAlpha )*0.75f;
						GameUtils.GameObjectHandler.SetMeshVertexColor( m_hInst, clrColor );
					}
				}
			}
			else if( m_fCurrentColorScaler < 1.0f )
			{
				// Once past grabbing, the tint eases back toward white and runs only while the
				// scaler stays below 1.
				m_fCurrentColorScaler = Mathf.Lerp( m_fCurrentColorScaler, 1.0f, Mathf.Clamp01( fDeltaTime*4.0f ));
				
				Color clrColor 	= Color.Lerp( m_clrShadowColor, Color.white, m_fCurrentColorScaler );
				clrColor.a		= Mathf.Clamp01( m_fCurrentAlpha )*0.75f;
				GameUtils.GameObjectHandler.SetMeshVertexColor( m_hInst, clrColor );
			}
			
			if( m_nInitialRoomIndex == GameLogic.GetActiveRoomIndex() && m_nState == (int)SGMyling.STATE.STATE_HIDDEN )
			{
				// The found jingle plays once, the first frame the episode reports this myling
				// visible while it is hidden in its own room.
				if( GameLogic.EpisodeHandler.IsKilnMylingVisible() && m_bPlayJingleWhenVisible )
				{
					m_bPlayJingleWhenVisible = false;
					GameLogic.PlayGameAudio( SFX_JINGLE_FOUND_NEW_MYLING, false );
				}
				
				// The transition animation is held at idle every frame while hidden in its own
				// room.
				m_nCurrentTransitionAnimState = TRANSANIM_IDLE;
			}
			
			if( m_nVisibilityState == 3 )
			{
				// The touch zone is placed only once the myling is past hidden or is reported
				// visible, so it can't be grabbed before it appears.
				if( m_nState > (int)SGMyling.STATE.STATE_HIDDEN || GameLogic.EpisodeHandler.IsKilnMylingVisible())
				{
					GameUtils.InputHandler.UpdateSpecialZoneRadial( m_nSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX( m_hInst.hTransitionData.vPosition.x ), GameLogic.ConvertWorldPosYToNormScreenPosY( m_hInst.hTransitionData.vPosition.y ), 48.0f*DeviceSpecific.INPUTZONE_SCALER );

					// Special touch 8 inside the zone while hidden pulls the myling to z -44 and
					// starts grabbing.
					if( m_nState == (int)STATE.STATE_HIDDEN && GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone( 8, m_nSpecialZoneIndex ))
 					{
						m_hInst.hTransitionData.vPosition.z	= -44.0f;
						m_hInst.hTransform.localPosition	= m_hInst.hTransitionData.vPosition;
						GotoState( (int)SGMyling.STATE.STATE_GRABBING );
					}
				}
			}		
		}
	}	
}
