/*---------------------------------------------------------------
GAMENAME: SGCOMPANION
FILENAME: SGGameLogic.cs
DESCRIPTION: This file contains the game logic of the game

LASTUPDATED: 02.06.2015
---------------------------------------------------------------*/

using UnityEngine;
using System;

/*---------------------------------------------------------------
CLASS: SGGameLogic
DESCRIPTION: This class handles all the game logic 
---------------------------------------------------------------*/
public partial class SGGameLogic : MonoBehaviour {

    /*---------------------------------------------------------------
	CLASS: SGMapMenu
	DESCRIPTION: This class implements the map menu.
	---------------------------------------------------------------*/
    public partial class SGMapMenu:SGCompanionMenu {

		/*---------------------------------------------------------------
		METHOD: Reset
		DESCRIPTION: Reset the menu
		---------------------------------------------------------------*/
        public override void Reset() {
            // Reset hides everything the map menu can show: tooltips, map, pin, pin circle, map
            // parts, room highlights and the secret code glyphs. The loop bounds 4, 20 and 13 are
            // fixed, so m_hPartArray, the two highlight arrays and m_hSecretLoginArray must each
            // hold at least that many entries.
            base.Reset();
            m_hHighlightTooltipDesc.Hide();
            m_hHighlightTooltipHeader.Hide();
			m_hMap.hRenderer.enabled = false;
			m_hPinPoint.hRenderer.enabled = false;
			m_hPinPointCircle.hRenderer.enabled = false;
			for (int i = 0; i < 4; i++) 
			{
				m_hPartArray[i].hRenderer.enabled = false;		
			}
			for (int i = 0; i < 20; i++) 
			{
				m_hHighlightArray[i].hRenderer.enabled = false;
				// Layer 2 is Unity's built-in Ignore Raycast layer, so the default Physics.Raycast
				// in OnMenuUpdate cannot hit hidden highlight colliders. OnMenuShow moves the ones
				// that should respond back to layer 0.
				m_hHighlightRayCastArray[i].hGameObject.layer = 2;
			}
			// Clears the flicker state so the next show starts the secret glyph flicker from
			// scratch.
			m_fSecretFlickerValue = 0.0f;
			m_fTimeSinceSecretFlicker = 0.0f;
			for (int i = 0; i < 13; i++) 
			{
				m_hSecretLoginArray[i].hRenderer.enabled = false;
			}
			// Stops the looping secret code sound that OnMenuShow may have started, so it does not
			// keep playing after the menu is gone.
			SGCompanionMenu.GameLogic.StopGameAudio(SFX_COMPANION_MOUSEOVER_MAP_SECRETCODE,true);
        }
		
		/*---------------------------------------------------------------
		METHOD: OnMenuShow
		DESCRIPTION: Called when the menu is shown.
		---------------------------------------------------------------*/
        public override void OnMenuShow() {
            base.OnMenuShow();
			// -1 means nothing is hovered. Setting it here makes the first real hover in
			// OnMenuUpdate count as a change, which sets the tooltip text and plays the hover
			// sound.
			m_nHighlightIndex = -1;
			m_fTimeSinceHighlightChange = 0.0f;
			m_fHighlightTooltipAlpha = 0.0f;
            m_hHighlightTooltipDesc.Show();
            m_hHighlightTooltipHeader.Show();
			// The tooltips are shown but fully transparent. Their alpha only rises once
			// OnMenuUpdate finds a hovered room.
			m_hHighlightTooltipDesc.SetTextAlphaColor(0.0f);
			m_hHighlightTooltipHeader.SetTextAlphaColor(0.0f);
			m_hMap.hRenderer.enabled = true;
			// The map and its parts start at alpha 0, and OnMenuTransitionUpdate then fades them
			// in with the transition interpolator.
			SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMap, 0.0f);		
			
			/*Map part */
			for (int i = 0; i < 4; i++) 
			{
				m_hPartArray[i].hRenderer.enabled = true;
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], 0.0f);
			}
			
			/*Map external room highlight*/
			bool bExternal = !(SGCompanionMenu.GameLogic.GetSceneMaterialMode(SCENEMATERIAL_MAP) == 0);
			// When the map scene material mode is not 0, only highlight colliders 0 to 7 are put
			// back on layer 0, so rooms 8 to 19 cannot be hovered. This depends on Reset having
			// already set every collider to layer 2, because colliders are never moved back to
			// layer 2 here.
			for (int i = 0; i < 20; i++) 
			{
				m_hHighlightAlpha[i] = 0.0f;
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHighlightArray[i], 0.0f);
				if (!bExternal || i < 8)
				{
					m_hHighlightRayCastArray[i].hGameObject.layer = 0;
				}
			}
			
			/*Pin point */
			bool bPinPointPathOk = false;
			// The offset starts at zero. The fixed-offset cases below set only x and y, so z stays
			// 0 and the pin keeps its initial depth.
			Vector3 vPinPiontPos = Vector3.zero;
			// The active room's scroll offset is negated before it is passed to
			// GetPinPointPosition, so the pin moves along its path in the opposite direction to
			// the room's scroll value.
			float fScrollOffsetX = -SGCompanionMenu.GameLogic.GetActiveRoomScrollOffsetX();
			
			// Maps the active room to one of the pin point paths, or to a fixed offset. Path
			// indices do not follow room order: for example, ROOM_WOODS_05 uses path 3 and
			// ROOM_WOODS_06 uses path 2.
			switch (SGCompanionMenu.GameLogic.GetActiveRoomIndex())
			{ 		
			case ROOM_WOODS_01:
			    bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[1].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_02:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[10].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_03:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[11].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_04:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[12].GetPinPointPosition(fScrollOffsetX);
				break;
            /* Episode 1 */
			case ROOM_WOODS_05:
			    bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[3].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_06:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[2].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_07:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[4].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_08:
    			bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[5].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_09:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[6].GetPinPointPosition(fScrollOffsetX);
				break;
            case ROOM_WOODS_10:
			    bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[13].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_11:
			    bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[14].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_WOODS_12:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[15].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_RAATREE_01:
			case ROOM_RAATREE_02:
			    bPinPointPathOk = true;
				// These two rooms place the pin at the start of the path, ignoring scroll, while
				// room 12 shares the same path but does follow scroll.
				vPinPiontPos = m_hPinPointPathArray[16].GetPinPointPosition(0);
				break;
			case ROOM_WOODS_13:
			    bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[16].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_GATE_01:
			    bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[8].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_RIVER_01:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[9].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_CABIN_01:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[0].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_CELLAR_02:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[17].GetPinPointPosition(fScrollOffsetX);
				break;
	        case ROOM_WINDMILL_01:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[7].GetPinPointPosition(fScrollOffsetX);
				break;				
			case ROOM_GRAVEYARD_01:
				bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[18].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_GRAVEYARD_02:
			    bPinPointPathOk = true;
				vPinPiontPos = m_hPinPointPathArray[19].GetPinPointPosition(fScrollOffsetX);
				break;
			case ROOM_SHED_01:
				bPinPointPathOk = true;
				// Rooms from here on use a hand-placed x/y offset instead of a path. The offset is
				// added to the pin's initial position below.
				vPinPiontPos.x = 131.0f;
				vPinPiontPos.y = 17.0f; 
				break;
			/* Episode 3 */   
			case ROOM_KILN_01:
				bPinPointPathOk = true;
				vPinPiontPos.x = -129.0f;
				vPinPiontPos.y = -145.0f; 
				break;
            /* Episode 4 */   
			case ROOM_WOODS_14:
				bPinPointPathOk = true;
				vPinPiontPos.x = 12.5f;
				vPinPiontPos.y = -89.5f; 
				break;
			/* Episode 5 */   
			case ROOM_CELLAR_01:
			    bPinPointPathOk = true;
				vPinPiontPos.x = 63.0f;
				vPinPiontPos.y = 46.0f; 
				break;
			case ROOM_WINDMILL_02:
			    bPinPointPathOk = true;
				vPinPiontPos.x = -240.5f;
				vPinPiontPos.y = 43.0f; 
				break;
			default:
                // Fallback for rooms not listed above, chosen by episode. The intro and yearwalk
                // episodes put the pin on path 0 at a fixed scroll of 216. The box episode reuses
                // the ROOM_WOODS_14 offset. Otherwise, the pin depends on a rune stone transition
                // or the Raa steal scene, and if neither applies the pin stays hidden.
                if ((SGCompanionMenu.GameLogic.EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_01_INTRO) ||
				    (SGCompanionMenu.GameLogic.EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_03_YEARWALK))
				{
			        bPinPointPathOk = true;
				    vPinPiontPos = m_hPinPointPathArray[0].GetPinPointPosition(216.0f);
				}
				else if (SGCompanionMenu.GameLogic.EpisodeHandler.GetCurrentEpisode() == SGEpisodeHandler.EPISODE_10_BOX)
				{
					bPinPointPathOk = true;
					vPinPiontPos.x = 12.5f;
					vPinPiontPos.y = -89.5f; 
				}
				else
				{
					if (SGCompanionMenu.GameLogic.EpisodeHandler.IsRuneStoneTransitionInProgress())
					{
						bPinPointPathOk = true;
						vPinPiontPos = m_hPinPointPathArray[14].GetPinPointPosition(0);
						// This break leaves the switch at once, so a rune stone transition takes
						// precedence and the Raa steal check is skipped.
						break;
					}
					if (SGCompanionMenu.GameLogic.EpisodeHandler.IsRaaStealScene())
					{
						bPinPointPathOk = true;
						vPinPiontPos = m_hPinPointPathArray[8].GetPinPointPosition(0);
					}
				}
				break;
            }
			
			/*Pin Point */
			m_fPinPointCircleAlpha = 0.0f;
			// When no position was found, the pin and circle renderers stay disabled as Reset left
			// them. The transition update still writes alpha to them, but nothing is drawn.
			if (bPinPointPathOk)
			{
				m_fPinPointTimer=0.0f;
				m_hPinPoint.hRenderer.enabled=true;
				m_hPinPointCircle.hRenderer.enabled = true;
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPinPoint, 0.0f);
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPinPointCircle, 0.0f);
				// The stored transition position is the pin's resting point. OnMenuUpdate bobs the
				// pin upward from it every frame, so it must be set before the first update.
				m_hPinPoint.hTransitionData.vPosition = m_hPinPoint.vTransitionInitialPos + vPinPiontPos;
				m_hPinPoint.hTransform.localPosition = m_hPinPoint.hTransitionData.vPosition;
				m_hPinPointCircle.hTransitionData.vPosition = m_hPinPointCircle.vTransitionInitialPos + vPinPiontPos;
				m_hPinPointCircle.hTransform.localPosition = m_hPinPointCircle.hTransitionData.vPosition;
			}
			
			/* Secret login */
			if (SGCompanionMenu.GameLogic.EpisodeHandler.IsFutureBoxCodeVisible())
			{
				for (int i = 0; i < 13; i++) 
				{
					m_hSecretLoginAlpha[i] = 0.0f;
					m_hSecretLoginArray[i].hRenderer.enabled=true;
					SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hSecretLoginArray[i], 0.0f);
				}
				
			}
			if (SGCompanionMenu.GameLogic.EpisodeHandler.IsFutureBoxCodeVisible())
			{
				m_fSecretLoginVolume = 0.0f;							
				// The loop is started only if it is not already playing, so reopening the menu
				// does not restart it. It begins at volume 0, and OnMenuUpdate raises the volume
				// as the pointer nears a glyph.
				if (!SGCompanionMenu.GameLogic.IsGameAudioPlaying(SFX_COMPANION_MOUSEOVER_MAP_SECRETCODE))
				{
					SGCompanionMenu.GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_MAP_SECRETCODE,true);
				}					
				SGCompanionMenu.GameLogic.SetGameAudioVolume(SFX_COMPANION_MOUSEOVER_MAP_SECRETCODE,m_fSecretLoginVolume);
			}				
			/* Report back if this menu is shown */
			SGCompanionMenu.CoreLogic.GameSession.ReportGameEvent(SGCoreLogic.SGGameSession.GAME_EVENT_MAP_USED);
        }			
		
		/*---------------------------------------------------------------
		METHOD: OnMenuTransitionUpdate
		DESCRIPTION: Update the menu transition
		---------------------------------------------------------------*/
        public override void OnMenuTransitionUpdate(bool bShow, float fInterpolator) {
            base.OnMenuTransitionUpdate(bShow, fInterpolator);
			// The tooltip alpha is 0 right after OnMenuShow, so tooltips stay invisible during
			// fade-in unless a hover has already raised m_fHighlightTooltipAlpha.
			m_hHighlightTooltipDesc.SetTextAlphaColor(fInterpolator * m_fHighlightTooltipAlpha);
			m_hHighlightTooltipHeader.SetTextAlphaColor(fInterpolator * m_fHighlightTooltipAlpha);
			/* Map part */
			for (int i = 0; i < 4; i++) 
			{
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], fInterpolator);
			}
			
			// The map is capped at MAP_BASE_ALPHA, while the parts above fade to full opacity.
			SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMap, fInterpolator * MAP_BASE_ALPHA);
			
            /* Fade in/out pin point */
            float fInterpolator2 = !bShow ? Mathf.Clamp01((fInterpolator - 0.75f) / 0.25f) : fInterpolator;
			SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPinPoint, fInterpolator2 * PINPOINT_BASE_ALPHA);
			// The circle uses the alpha that OnMenuUpdate last computed, which is 0 right after
			// OnMenuShow.
			SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPinPointCircle, fInterpolator2 * m_fPinPointCircleAlpha);
			
            /* Fade in/off highlighting */
			for (int i = 0; i < 20; i++) 
			{
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHighlightArray[i], fInterpolator2 * m_hHighlightAlpha[i]);
			}
			
			if (SGCompanionMenu.GameLogic.EpisodeHandler.IsFutureBoxCodeVisible())
			{
				for (int i = 0; i < 13; i++) 
				{
				    SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hSecretLoginArray[i], fInterpolator2 * m_hSecretLoginAlpha[i]);
				}
			}
        }
		
		/*---------------------------------------------------------------
		METHOD: OnMenuUpdate
		DESCRIPTION: Update the map
		---------------------------------------------------------------*/
        public override void OnMenuUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY) {
            base.OnMenuUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY);
            // Animation, hover and secret glyph updates all stop once a close has been requested.
            if (IsMenuCloseRequested() == false) {
				m_fPinPointTimer += fDeltaTime;
				/* Update pin point position*/
				float fPinPointMoveInterpolator = (Mathf.Sin(m_fPinPointTimer * Mathf.PI * 2.0f) + 1.0f) * 0.5f;
				Vector3 vPinPointPos = m_hPinPoint.hTransitionData.vPosition;
				vPinPointPos.y+=fPinPointMoveInterpolator*5.0f;
				m_hPinPoint.hTransform.localPosition = vPinPointPos;	
				/* Update pin point circle position*/
				float fPinPointScaleInterpolator = Mathf.Clamp01(m_fPinPointTimer + 0.4f - (int)(m_fPinPointTimer + 0.4f));
				m_hPinPointCircle.hTransitionData.vScale.x = m_hPinPointCircle.vTransitionInitialScale.x * (1.0f + fPinPointScaleInterpolator);
				m_hPinPointCircle.hTransitionData.vScale.y = m_hPinPointCircle.vTransitionInitialScale.y * (1.0f + fPinPointScaleInterpolator);
				m_hPinPointCircle.hTransform.localScale = m_hPinPointCircle.hTransitionData.vScale;
				m_fPinPointCircleAlpha = (1.0f - fPinPointScaleInterpolator) *PINPOINT_BASE_ALPHA;
				// The alpha is also stored in m_fPinPointCircleAlpha so that a later transition
				// fades out from the current value.
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPinPointCircle,m_fPinPointCircleAlpha);
				/* Ray cast for highlight*/
				Rect hRect = new Rect();
				hRect.x = m_hMap.hRenderer.bounds.min.x;
				hRect.y = m_hMap.hRenderer.bounds.min.y;
				hRect.width = m_hMap.hRenderer.bounds.max.x - m_hMap.hRenderer.bounds.min.x;
				hRect.height = m_hMap.hRenderer.bounds.max.y - m_hMap.hRenderer.bounds.min.y;	
				int nHighlightIndex = -1;
				if (hRect.Contains(new Vector2(fInputWorldPosX,fInputWorldPosY))) 
				{
					// Only the ray origin is set here, 320 units back on z at the pointer's x/y.
					// The direction is whatever m_hHighlightRay already holds.
					m_hHighlightRay.origin = new Vector3(fInputWorldPosX,fInputWorldPosY,-320.0f);
				    if (Physics.Raycast(m_hHighlightRay, out m_hHighlightHit)) 
					{
						try 
						{
							// The hit collider's GameObject name is parsed as the room index, so a
							// collider named "7" selects highlight 7. A non-numeric name throws,
							// the exception is swallowed, and the index stays -1.
							nHighlightIndex = Convert.ToInt32(m_hHighlightHit.collider.gameObject.name);
						}
						catch(Exception){}
		            }
				}
				// Counts time since the hover sound last played. It is used to throttle that
				// sound.
				m_fTimeSinceHighlightChange += fDeltaTime;
				
				/* Update tooltip and play highlight noise */
				if (m_nHighlightIndex != nHighlightIndex) 
				{
					m_fHighlightTooltipAlpha = 0.0f;
					m_nHighlightIndex = nHighlightIndex;
					if (nHighlightIndex != -1) 
					{
						// The hover sound plays only if more than 0.08 s have passed since it last
						// played, so quick sweeps across rooms do not stack sounds. The tooltip
						// text updates regardless.
						if (m_fTimeSinceHighlightChange>0.08f)
						{
							m_fTimeSinceHighlightChange = 0;
						    SGCompanionMenu.GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_MAP_HIGHLIGHT,false);
						}
						// Text UIDs are the first entry's UID plus the room index, which assumes
						// the description and header entries for rooms are consecutive. For
						// example, index 3 selects the fourth entry of each.
						m_hHighlightTooltipDesc.SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_MAP_TOOLTIP_DESC_01) + m_nHighlightIndex]);
						m_hHighlightTooltipHeader.SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_MAP_TOOLTIP_HEADER_01) + m_nHighlightIndex]);
					}
				}
				
				/* Update highlights */
				for (int i = 0; i < 20; i++) 
				{
					if (m_nHighlightIndex == i)
					{
						// Fades at 8 per second, so a highlight goes from 0 to 1 in 0.125 s.
						m_hHighlightAlpha[i] += fDeltaTime * 8;
					}
					else
					{
					    m_hHighlightAlpha[i] -= fDeltaTime * 8;
					}
					// Visibility is decided on the unclamped value, before clamping. A highlight
					// whose alpha reaches 0 or below is disabled and then clamped to 0.
					m_hHighlightArray[i].hRenderer.enabled = m_hHighlightAlpha[i]>0.0f;
				    m_hHighlightAlpha[i] = Mathf.Clamp01(m_hHighlightAlpha[i]);
					if (m_hHighlightArray[i].hRenderer.enabled)
					{
				        SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHighlightArray[i], m_hHighlightAlpha[i]);
					}
				}
				
				/* Update tooltip */
				if (m_nHighlightIndex != -1)
				{
				    // The tooltip fades at the same rate of 8 per second as the highlights.
				    m_fHighlightTooltipAlpha += fDeltaTime * 8;
				}
				else 
				{
				    m_fHighlightTooltipAlpha -= fDeltaTime * 8;
				}
				m_fHighlightTooltipAlpha = Mathf.Clamp01(m_fHighlightTooltipAlpha);
				m_hHighlightTooltipDesc.SetTextAlphaColor(m_fHighlightTooltipAlpha);
				m_hHighlightTooltipHeader.SetTextAlphaColor(m_fHighlightTooltipAlpha);
				
				/* Update secret login highlights */
				if (SGCompanionMenu.GameLogic.EpisodeHandler.IsFutureBoxCodeVisible())
				{
					/* Random flicker */
					m_fTimeSinceSecretFlicker += fDeltaTime;
					// Every 0.04 s a new random brightness between 0.7 and 1.0 is picked. The same
					// value scales all glyphs, so they flicker together.
					if (m_fTimeSinceSecretFlicker > 0.04f)
					{
						m_fTimeSinceSecretFlicker = 0;
						m_fSecretFlickerValue = UnityEngine.Random.Range(0.7f,1.0f); 
					}
					float fLoudestColorInterpolator=0;
					// Slot 0 holds the pointer position. Slot 1 below holds each glyph's position,
					// computed as its transition position plus the parent's.
					m_hSecretLoginTempDist[0].x = fInputWorldPosX;
					m_hSecretLoginTempDist[0].y = fInputWorldPosY;
					for (int i = 0; i < 13; i++) 
					{
						m_hSecretLoginTempDist[1].x = m_hSecretLoginArray[i].hTransitionData.vPosition.x+ m_hParent.hTransitionData.vPosition.x;
						m_hSecretLoginTempDist[1].y = m_hSecretLoginArray[i].hTransitionData.vPosition.y+ m_hParent.hTransitionData.vPosition.y;
						// Each code glyph's target brightness falls with squared distance from the
						// pointer: full 0.8 at the glyph and zero at 40
						// units or more; e.g. 20 units away gives 400/1600 = 0.25, so the target
						// is 0.75 of the maximum.
						float fSecretColorTargetInterpolator = 0.8f - Mathf.Clamp01((m_hSecretLoginTempDist[0] - m_hSecretLoginTempDist[1]).sqrMagnitude / (40*40)) * 0.8f;
						// Eases the glyph alpha toward its target by a fraction of 8 × frame time,
						// clamped to 1. At 60 fps that is about 0.133 of the remaining gap per
						// frame.
						m_hSecretLoginAlpha[i] = Mathf.Lerp(m_hSecretLoginAlpha[i],fSecretColorTargetInterpolator,Mathf.Clamp01(fDeltaTime*8.0f));
						// Tracks the brightest glyph alpha before flicker, which is at most 0.8.
						// This value drives the sound volume.
						fLoudestColorInterpolator = Mathf.Max(fLoudestColorInterpolator,m_hSecretLoginAlpha[i]);
					    SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hSecretLoginArray[i], m_hSecretLoginAlpha[i] * m_fSecretFlickerValue);
					}
					/* Secret audio volume */
					m_fSecretLoginVolume = Mathf.Lerp(m_fSecretLoginVolume,fLoudestColorInterpolator,Mathf.Clamp01(fDeltaTime*8.0f));
					SGCompanionMenu.GameLogic.SetGameAudioVolume(SFX_COMPANION_MOUSEOVER_MAP_SECRETCODE,m_fSecretLoginVolume);
				}				
            }
        }
    }
	
	/*---------------------------------------------------------------
	CLASS: SGEncyclopediaMenu
	DESCRIPTION: This class implements the encylopedia menu.
	---------------------------------------------------------------*/
    public partial class SGEncyclopediaMenu:SGCompanionMenu {
        /* Config */
		private const float PAGE_SWITCH_TOTALTIME = 0.400f;
		/* Menu control */
        public const int ID_REQUEST_CLOSE_MENU = 999;
		/// <summary>
		/// Page ids double as indices into m_hPageArray, and PAGEID_COUNT sets its size.
		/// </summary>
		private const int PAGEID_SELECT=0;	
		private const int PAGEID_YEARWALK=1;
		private const int PAGEID_RAA=2;	
		private const int PAGEID_BROOKHORSE=3;
		private const int PAGEID_MYLING=4;
		private const int PAGEID_NIGHTRAVN=5;
		private const int PAGEID_CHURCHGRIM=6;
		private const int PAGEID_COUNT=7;
		/// <summary>
		/// Button indices also set their x positions in the constructor: previous at -30, select at
		/// 0 and next at 30.
		/// </summary>
		private const int BTN_PREV=0;
		private const int BTN_SELECT=1;
		private const int BTN_NEXT=2;
		private const int BTN_COUNT=3;	
		/* Page Switch */
		private float m_fSwitchPageTimer;
		private bool m_bSwitchPageInProgress;
		/// <summary>
		/// -1 means no page is active. OnMenuTransitionUpdate indexes m_hPageArray with this value,
		/// so OnMenuShow must set a valid id before any transition runs.
		/// </summary>
		private int m_nActivePageID = -1;
		private int m_nRequestedPageID = -1;
	    /* Highlight */
		private float m_fTimeSinceHighlightChange;
		private int m_nHighlightIndex = -1;
		/* Audio */
		private float m_fMylingVoiceVolume;
		/* Pages */
		private SGCompanionContentPage[] m_hPageArray;
		/* Page switch buttons */
		private float[] m_hButtonAlpha;
		private SGGameUtils.SGGameObject[] m_hButtonArray;
		
		/*---------------------------------------------------------------
		METHOD: SGEncyclopediaMenu
		DESCRIPTION: Construct the Menu
		---------------------------------------------------------------*/
		public SGEncyclopediaMenu():base() {}
		
		/*---------------------------------------------------------------
		METHOD: SGEncyclopediaMenu
		DESCRIPTION: Construct the Menu
		---------------------------------------------------------------*/
        public SGEncyclopediaMenu(int nID):base(nID) {
			// Builds one page per id, all parented to m_hParent. Id 0 is the selection page, the
			// Myling id has its own page class, and the other ids share the fact page class.
			m_hMenuTitle.SetText(SGLocalization.TEXT[ SGLocalization.SGT_MAINMENU_ENCYCLOPEDIA ]);
            m_hPageArray = new SGCompanionContentPage[PAGEID_COUNT];
			m_hPageArray[PAGEID_SELECT] = new SGEncyclopediaSelect(PAGEID_SELECT,m_hParent);
			m_hPageArray[PAGEID_YEARWALK] = new SGEncyclopediaFactPage(PAGEID_YEARWALK,m_hParent);
			m_hPageArray[PAGEID_RAA] = new SGEncyclopediaFactPage(PAGEID_RAA,m_hParent);
			m_hPageArray[PAGEID_BROOKHORSE] = new SGEncyclopediaFactPage(PAGEID_BROOKHORSE,m_hParent);
			m_hPageArray[PAGEID_MYLING] = new SGEncyclopediaMylingPage(PAGEID_MYLING,m_hParent);
			m_hPageArray[PAGEID_NIGHTRAVN] = new SGEncyclopediaFactPage(PAGEID_NIGHTRAVN,m_hParent);
			m_hPageArray[PAGEID_CHURCHGRIM] = new SGEncyclopediaFactPage(PAGEID_CHURCHGRIM,m_hParent);
			
			/* Buttons*/
			m_hButtonAlpha = new float[BTN_COUNT];
			m_hButtonArray = new SGGameUtils.SGGameObject[BTN_COUNT];
			for (int i = 0; i < BTN_COUNT; i++)
			{
				// i % BTN_COUNT equals i here because i is always below BTN_COUNT, so x is -30, 0
				// and 30 for the three buttons.
				float fPosX =  -30.0f + (i%BTN_COUNT)*30.0f;
				float fPosY = 52.0f;
				// Each button is a UI-material object named "btn0" to "btn2" and placed on layer
				// 8. Its position and scale are written to the transform, the transition data and
				// the initial values together, so transitions start from the same place.
				m_hButtonArray[i] =SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
				m_hButtonArray[i].hGameObject.name = "btn" + i;
		        m_hButtonArray[i].hTransform.parent = m_hParent.hTransform;
				m_hButtonArray[i].hGameObject.layer = 8;
				m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition = m_hButtonArray[i].vTransitionInitialPos = new Vector3(fPosX,fPosY,-0.2f);
				m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale  = m_hButtonArray[i].vTransitionInitialScale = new Vector3(32.0f,32.0f,1.0f);
				// Buttons stay hidden until OnMenuShow enables them.
				m_hButtonArray[i].hRenderer.enabled = false;
			}
			// Each button is assigned its own region of the UI material's texture through its mesh
			// UVs.
			SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[BTN_PREV].hMesh, 0.03125f,0.03125f,0.03125f,1.0f-0.0625f);
			SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[BTN_NEXT].hMesh, -0.03125f,0.03125f,0.125f/2.0f,1.0f-0.0625f);
			SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[BTN_SELECT].hMesh,0.03125f,0.03125f,0.125f/2.0f,1.0f-0.0625f);
        }
		
		/*---------------------------------------------------------------
		METHOD: Reset
		DESCRIPTION: Reset the menu
		---------------------------------------------------------------*/
        public override void Reset() {
            // Resets every page, hides the buttons and stops the Myling voice loop that OnMenuShow
            // may have started.
            base.Reset();
			m_nActivePageID = -1;
			for (int i = 0; i < PAGEID_COUNT; i++) 
			{
		        m_hPageArray[i].Reset();
			}
			for (int i = 0; i < BTN_COUNT; i++) 
			{
				m_hButtonArray[i].hRenderer.enabled = false;	
			}
			SGCompanionMenu.GameLogic.StopGameAudio(SFX_COMPANION_MYLING_VOICE,true);
        }

		/*---------------------------------------------------------------
		METHOD: OnMenuShow
		DESCRIPTION: Called when the menu is shown.
		---------------------------------------------------------------*/
        public override void OnMenuShow() {
            base.OnMenuShow();
			// The menu always opens on the selection page, regardless of which page was open
			// before.
			m_nActivePageID = PAGEID_SELECT;
			m_nHighlightIndex=-1;
			m_fTimeSinceHighlightChange = 0.0f;
			m_hPageArray[m_nActivePageID].OnPageShow();
			for (int i = 0; i < BTN_COUNT; i++) 
			{
				m_hButtonAlpha[i] = 0.0f;
				m_hButtonArray[i].hRenderer.enabled = true;
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i],0.0f);
				// The button scale is restored to its initial value in case something changed it
				// while the menu was open.
				m_hButtonArray[i].hTransitionData.vScale = m_hButtonArray[i].vTransitionInitialScale;
				m_hButtonArray[i].hTransform.localScale = m_hButtonArray[i].hTransitionData.vScale;
			}
			// The Myling voice loop runs only while the Myling tears are visible and the companion
			// Myling has not returned. It starts at volume 0, and the transition update raises it.
			if (SGCompanionMenu.GameLogic.EpisodeHandler.IsMylingTearsVisible() && (SGCompanionMenu.GameLogic.EpisodeHandler.IsCompanionMylingReturned() == false) )
			{
				m_fMylingVoiceVolume = 0.0f;			
				if (!SGCompanionMenu.GameLogic.IsGameAudioPlaying(SFX_COMPANION_MYLING_VOICE))
				{
					SGCompanionMenu.GameLogic.PlayGameAudio(SFX_COMPANION_MYLING_VOICE,true);
				}					
				SGCompanionMenu.GameLogic.SetGameAudioVolume(SFX_COMPANION_MYLING_VOICE,m_fMylingVoiceVolume);
			}
		}
		
		public override void OnMenuTransitionUpdate(bool bShow, float fInterpolator) {
			base.OnMenuTransitionUpdate(bShow, fInterpolator);
		    /* Fade in/off text */
            float fInterpolator2 = !bShow ? Mathf.Clamp01((fInterpolator - 0.75f) / 0.25f) : fInterpolator;
            // The active page fades with the same late-fade curve as the map's pin: while hiding,
            // it reaches 0 once fInterpolator drops to 0.75.
            m_hPageArray[m_nActivePageID].OnPageTransitionUpdate(fInterpolator2);
			
			/* Fade in/off buttons */
			for (int i = 0; i < BTN_COUNT; i++) 
			{
				// Buttons fade with the raw interpolator times their stored alpha, which
				// OnMenuShow sets to 0.
				SGCompanionMenu.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i],fInterpolator*m_hButtonAlpha[i]);
			}	
			if (SGCompanionMenu.GameLogic.EpisodeHandler.IsMylingTearsVisible() && (SGCompanionMenu.GameLogic.EpisodeHandler.IsCompanionMylingReturned() == false) )
			{
				if (bShow == true) 
				{
					// While showing, the volume follows the fade-in, scaled by
					// 0.1. The final value is kept so hiding can fade
					// down from it.
					m_fMylingVoiceVolume = fInterpolator * 0.1f ;
					SGCompanionMenu.GameLogic.SetGameAudioVolume(SFX_COMPANION_MYLING_VOICE,m_fMylingVoiceVolume);
				}
				else
				{
					// While hiding, the volume scales down from the stored value. For example, a
					// stored 0.1 at an interpolator of 0.5 gives 0.05.
					SGCompanionMenu.GameLogic.SetGameAudioVolume(SFX_COMPANION_MYLING_VOICE,fInterpolator*m_fMylingVoiceVolume);
				}
			}
        }
    
	}
	
}
