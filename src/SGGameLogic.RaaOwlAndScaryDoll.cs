/*
 * Builds two puzzle props, an owl and a hanging doll, as nested parts of SGGameLogic, each
 * assembled from a mesh hierarchy placed under "gameworld/puzzle". Each class keeps a flat table
 * of keyframed per-part transition animations, indexed by part and animation. LoadContent creates
 * the objects and tables, then ResetContent hides and poses the parts, while UnloadContent
 * releases everything before calling Reset. The owl's Update advances its animation, follows the
 * entrance room's visibility and lighting transition, and turns a touch on its radial zone into a
 * sing state. The doll runs an idle, prepare, riddle and hidden state machine through GotoState,
 * and its head rectangles let the doll test taps and detect a swipe across the head.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	#region Raa Owl
		public partial class SGRaaOwl
		{
			/// <summary>
			/// Clears the shared transition data and hides all six parts, so it needs m_hPartArray
			/// and m_hCurrentTransitionData to exist already; LoadContent calls it last for that
			/// reason.
			/// </summary>
			void ResetContent()
			{
				m_hCurrentTransitionData.Reset();
				for (int nPartIndex = 0; nPartIndex < 6; ++nPartIndex)
				{
					m_hPartArray[nPartIndex].hRenderer.enabled = false;
				}
			}
		
			public void LoadContent()
			{
				// Repeated LoadContent calls do nothing until UnloadContent clears the flag again.
				if (m_bContentInitiated) return;
				m_bContentInitiated = true;
				
				GameObject ObjectPuzzle = GameObject.Find("gameworld/puzzle");
				m_hPartArray = new SGGameUtils.SGGameObject[6];
				
				// The parent's name gets m_nIndex appended, so several owls can share the "owl"
				// mesh and each still be found by its own path.
				m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("owl", GameLogic.GetSceneMaterial(15), 15);
				m_hParent.hGameObject.name = "raaowl" + m_nIndex;
				m_hParent.hTransform.parent = ObjectPuzzle.transform;
				m_hParent.hTransform.localPosition = m_hParent.vTransitionInitialPos = m_hParent.hTransitionData.vPosition = m_vInitialPos;
				
				// The child lookups build on the renamed parent's path, so they must come after
				// the rename and the reparenting above; otherwise Find would search under the
				// wrong name.
				string sFullPath = "gameworld/puzzle/" + m_hParent.hGameObject.name;
                m_hPartArray[0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(sFullPath + "/body");
                m_hPartArray[1] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(sFullPath + "/head");
                m_hPartArray[2] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(sFullPath + "/foot01");
                m_hPartArray[3] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(sFullPath + "/foot02");
                m_hPartArray[4] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(sFullPath + "/wing01");
                m_hPartArray[5] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind(sFullPath + "/wing02");
                
                // These z values are fixed per part: body 0, head and both feet -2, wings 2.
                // Update copies them back after each animation step, so animations never change a
                // part's depth.
                m_hPartArray[0].vTransitionInitialPos.z = m_hPartArray[0].hTransitionData.vPosition.z = 0.0f;
                m_hPartArray[1].vTransitionInitialPos.z = m_hPartArray[1].hTransitionData.vPosition.z = -2.0f;
                m_hPartArray[2].vTransitionInitialPos.z = m_hPartArray[2].hTransitionData.vPosition.z = -2.0f;
                m_hPartArray[3].vTransitionInitialPos.z = m_hPartArray[3].hTransitionData.vPosition.z = -2.0f;
                m_hPartArray[4].vTransitionInitialPos.z = m_hPartArray[4].hTransitionData.vPosition.z = 2.0f;
                m_hPartArray[5].vTransitionInitialPos.z = m_hPartArray[5].hTransitionData.vPosition.z = 2.0f;
				
				// Parts start hidden at their initial local positions; Update turns them on once
				// the entrance room is not hidden.
				for(int i = 0; i < 6; ++i)
				{
					m_hPartArray[i].hRenderer.enabled = false;
					m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
				}
				
				// The head mesh is prepared for polygon UVs so SetPartSprite can switch head
				// frames by moving its UV rectangle.
				GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[1].hMesh);
				
				m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
				
				// The table is built only while it is null, and UnloadContent nulls it again. It
				// holds 6 parts × 3 animations (0 idle, 1 sing01, 2 sing02) at index anim +
				// part*3, so wing01 sing02 sits at 2 + 4*3 = 14.
				if (l_hTransitionAnimation2DArray == null)
				{
					l_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[18];
					
					l_hTransitionAnimation2DArray[0] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "body", "idle");
					l_hTransitionAnimation2DArray[1] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "body", "sing01");
					l_hTransitionAnimation2DArray[2] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "body", "sing02");

					int nPartIndex = 3;
					l_hTransitionAnimation2DArray[0 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "head", "idle");
					l_hTransitionAnimation2DArray[1 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "head", "sing01");
					l_hTransitionAnimation2DArray[2 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "head", "sing02");

					nPartIndex = 6;
					// The feet have no idle animation. Update and ChangeTransitionAnim skip null
					// entries, so the feet keep their last transform while idle.
					l_hTransitionAnimation2DArray[0 + nPartIndex] = null;
					l_hTransitionAnimation2DArray[1 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "foot01", "sing01");
					l_hTransitionAnimation2DArray[2 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "foot01", "sing02");

					nPartIndex = 9;
					l_hTransitionAnimation2DArray[0 + nPartIndex] = null;
					l_hTransitionAnimation2DArray[1 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "foot02", "sing01");
					l_hTransitionAnimation2DArray[2 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "foot02", "sing02");

					nPartIndex = 12;
					l_hTransitionAnimation2DArray[0 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "wing01", "idle");
					l_hTransitionAnimation2DArray[1 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "wing01", "sing01");
					l_hTransitionAnimation2DArray[2 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "wing01", "sing02");

					nPartIndex = 15;
					l_hTransitionAnimation2DArray[0 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "wing02", "idle");
					l_hTransitionAnimation2DArray[1 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "wing02", "sing01");
					l_hTransitionAnimation2DArray[2 + nPartIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("owl", "wing02", "sing02");
				}
				
				ResetContent();
			}
			
			public void UnloadContent()
			{
				if (!m_bContentInitiated) return;
				m_bContentInitiated = false;
				
				// Releases the parent and each part, drops all references including the animation
				// table, and then returns to defaults through Reset.
				m_hParent.Release();
				for(int i = 0; i < 6; ++i)
				{
					m_hPartArray[i].Release();
				}
				
				m_hParent = null;
				m_hPartArray = null;
				m_hCurrentTransitionData = null;
				l_hTransitionAnimation2DArray = null;
				
				Reset();
			}

			/// <summary>
			/// Same layout as the table built in LoadContent: part 4 with animation 1 gives 1 + 4*3
			/// = 13.
			/// </summary>
			int GetTransAnimIndex(int nPartIndex, int nTransAnim)
			{
				return nTransAnim + (nPartIndex * 3);
			}
			
			/// <summary>
			/// Only the head (part 1) has sprite frames; any other part index changes nothing.
			/// </summary>
			void SetPartSprite(int nPartIndex, int nAnimFrame)
			{
				float fU = 0.0f;
				float fV = 0.0f;
				
				switch(nPartIndex)
				{
					case 1:
						// The frame picks a 0.0625 × 0.046875 UV cell along one row: frame 0 gives
						// U 0.75, and frame 2 gives U 0.875.
						fU = 0.75f + (nAnimFrame * 0.0625f);
						fV = 0.953125f;
						GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 0.0625f, 0.046875f, fU, fV);
						break;
				}
			}
			
			public void OnChangeActiveRoom(int nRoomIndex)
			{
				// In state 2 a room change hides every part. In other states visibility is left to
				// Update.
				if (m_nState == 2)
				{
					for (int nPartIndex = 0; nPartIndex < 6; ++nPartIndex)
					{
						m_hPartArray[nPartIndex].hRenderer.enabled = false;
					}
				}
			}
			
			void ChangeTransitionAnim(int nTransAnim)
			{
				// Only animations 0 to 2 exist, and anything else is ignored. A valid change
				// restarts the animation time and clears the trigger flags of every part's
				// animation for it, so its triggers can fire again.
				if(nTransAnim < 0 || nTransAnim >= 3) return;
				
				m_fCurrentTransitionAnimTime = 0.0f;
				m_nCurrentTransitionAnimState = nTransAnim;
				
				for (int nPartIndex = 0; nPartIndex < 6; ++nPartIndex)
				{
					int n3Index = nPartIndex * 3;
					
					if (l_hTransitionAnimation2DArray[nTransAnim + n3Index] != null)
					{
						l_hTransitionAnimation2DArray[nTransAnim + n3Index].ClearAnimationTriggerFlags();
					}
				}
			}
			
			public void GotoState(int nState)
			{
				// State 0 goes idle with head frame 0. State 1 sings: owl 0 uses sing01 and owl 1
				// uses sing02, and any other index only changes the state. State 2 hides the
				// parts.
				switch(nState)
				{
					case 0:
						SetPartSprite(1, 0);
						ChangeTransitionAnim(0);
						break;
						
					case 1: // transform in to sing
						switch (m_nIndex)
						{
							case 0:
								ChangeTransitionAnim(1);
								GameLogic.PlayGameAudio(SFX_OWL_SING_01, false);
								l_hRaaEpisodeInstance.OnOwlSingCallback(m_nIndex);
								// The effect spawns 32 units above the parent's world position.
								GameLogic.EffectHandler.SpawnEffect(4, m_hParent.hTransform.position.x, m_hParent.hTransform.position.y + 32.0f);
								break;
								
							case 1:
								ChangeTransitionAnim(2);
								GameLogic.PlayGameAudio(SFX_OWL_SING_02, false);
								l_hRaaEpisodeInstance.OnOwlSingCallback(m_nIndex);
								GameLogic.EffectHandler.SpawnEffect(4, m_hParent.hTransform.position.x, m_hParent.hTransform.position.y + 32.0f);
								break;
						}
						
						break;
					
					case 2:
						for (int nPartIndex = 0; nPartIndex < 6; ++nPartIndex)
						{
							m_hPartArray[nPartIndex].hRenderer.enabled = false;
						}
						break;
				}
				
				// The state and its timer are written after the switch, so every case still sees
				// the previous m_nState.
				m_nState = nState;
				m_fStateTime = 0.0f;
			}
			
			public int GetCurrentState() { return m_nState; }
			
			public bool IsOwlInteractable(float fInputWorldX, float fInputWorldY)
			{
				Vector2 vWorldPos = new Vector2(fInputWorldX, fInputWorldY);
				// Requires the body renderer to be on (it stands for all six parts), the game to
				// be in play, no room transition, and the pointer over this owl's special touch
				// flag.
				return (m_hPartArray[0].hRenderer.enabled && GameLogic.GetCurrentState() == GAMESTATE_Play && !GameLogic.IsRoomTransitionInProgress() && GameUtils.InputHandler.IsMouseOverSpecialTouch(m_nSpecialTouchFlag));
			}
			
			public void Update(float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset)
			{
				// State 2 freezes the owl: no animation, visibility, lighting, touch or blink
				// updates run.
				if (m_nState == 2) return;
				m_fStateTime += fDeltaTime;
				
				if (m_nCurrentTransitionAnimState != -1)
				{
					m_fCurrentTransitionAnimTime += fDeltaTime;

					for (int nPartIndex = 0; nPartIndex < 6; ++nPartIndex)
					{
						int index = m_nCurrentTransitionAnimState + (nPartIndex * 3);
						
						if (l_hTransitionAnimation2DArray[index] != null)
						{
							// Only idle loops. Its time wraps by subtracting
							// RAAOWL_IDLE_ANIM_TIME, which keeps the remainder. The sing
							// animations run on, and state 1 ends them.
							if (m_nCurrentTransitionAnimState == 0
								 && m_fCurrentTransitionAnimTime > RAAOWL_IDLE_ANIM_TIME)
							{
								m_fCurrentTransitionAnimTime -= RAAOWL_IDLE_ANIM_TIME;
							}
							
							// One shared transition data object is filled for each part in turn.
							// Its z is replaced with the part's fixed depth before the transform
							// is written.
							l_hTransitionAnimation2DArray[index].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
							m_hCurrentTransitionData.vPosition.z = m_hPartArray[nPartIndex].hTransitionData.vPosition.z;
							
							m_hPartArray[nPartIndex].hTransform.localScale = m_hCurrentTransitionData.vScale;
							m_hPartArray[nPartIndex].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
							m_hPartArray[nPartIndex].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
						}
					}
				}
				
				// Visibility follows the entrance room. Testing part 0's renderer means the six
				// renderers are toggled only when the state actually changes.
				if (l_hRaaEntranceRoomInstance.IsRaaEntranceRoomHidden())
				{
					if (m_hPartArray[0].hRenderer.enabled)
					{
						for(int i = 0; i < 6; ++i)
						{
							m_hPartArray[i].hRenderer.enabled = false;
						}
					}
				}
				else if (!m_hPartArray[0].hRenderer.enabled)
				{
					for(int i = 0; i < 6; ++i)
					{
						m_hPartArray[i].hRenderer.enabled = true;
					}
				}
				
				// special transition code for raa entrance room
				if (l_hRaaEntranceRoomInstance.IsRaaEntranceTransitionInProgress())
				{
					// The dirty flag marks that the transition changed colour and scale, so that
					// once it ends the final values are applied a single time.
					m_bTransitionDirtyFlag = true;
					
					float fAmbientValue = l_hRaaEntranceRoomInstance.GetRaaEntranceTransitionAmbientColor();
					for(int i = 0; i < 6; ++i)
					{
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], fAmbientValue);
					}
					
					float t = l_hRaaEntranceRoomInstance.GetRaaEntranceTransitionValue();
					// With t from 0 to 1, scale is 0.96 + 0.04t and x moves (1 - t)*10 units
					// against the sign of the initial x. For example, an initial x of 50 with t =
					// 0.5 gives scale 0.98 and x = 45.
					m_hParent.hTransitionData.vScale.x = m_hParent.hTransitionData.vScale.y = 0.96f + (t * 0.04f);
                    m_hParent.hTransitionData.vPosition.x = m_hParent.vTransitionInitialPos.x - ((1.0f - t) * 10.0f * Mathf.Sign(m_hParent.vTransitionInitialPos.x));
                    m_hParent.hTransform.localScale = m_hParent.hTransitionData.vScale;
                    m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
				}
				else if (m_bTransitionDirtyFlag)
				{
					m_bTransitionDirtyFlag = false;
					
					// After the transition, room 12 snaps to ambient 1, scale 1 and the initial x.
					// Any other room gets ambient 0, scale 0.96 and x shifted by 10 units.
					float fAmbientValue = GameLogic.GetActiveRoomIndex() == 12 ? 1.0f : 0.0f;
					for(int i = 0; i < 6; ++i)
					{
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], fAmbientValue);
					}
					
					m_hParent.hTransitionData.vScale.x = m_hParent.hTransitionData.vScale.y = 0.96f + (fAmbientValue * 0.04f);
                    m_hParent.hTransitionData.vPosition.x = m_hParent.vTransitionInitialPos.x - ((1.0f - fAmbientValue) * 10.0f * Mathf.Sign(m_hParent.vTransitionInitialPos.x));
                    m_hParent.hTransform.localScale = m_hParent.hTransitionData.vScale;
                    m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;
				}
				
				if (m_hPartArray[0].hRenderer.enabled
					&& GameLogic.GetCurrentState() == GAMESTATE_Play
					&& !GameLogic.IsRoomTransitionInProgress())
				{
					// The radial touch zone follows the parent, centred 8 units above it in
					// normalized screen space, with a radius scaled for the device. It is updated
					// only while the owl is visible and the game is in play.
					GameUtils.InputHandler.UpdateSpecialZoneRadial(m_nSpecialZoneIndex,
                                                                   GameLogic.ConvertWorldPosXToNormScreenPosX(m_hParent.hTransitionData.vPosition.x),
                                                                   GameLogic.ConvertWorldPosYToNormScreenPosY(m_hParent.hTransitionData.vPosition.y + 8.0f),
                                                                   RAAOWL_RADIUS * DeviceSpecific.INPUTZONE_SCALER);

					if (GameUtils.InputHandler.IsSpecialTouchInProgress(m_nSpecialTouchFlag))
					{
						// A held touch starts singing only once. The touch must be released, which
						// clears the flag, before it can trigger again.
						if (!m_bTouchReleaseRequired)
						{
							m_bTouchReleaseRequired = true;
							GotoState(1);
						}
					}
					else
					{
						m_bTouchReleaseRequired = false;
					}
				}
				
				switch (m_nState)
				{
					case 0:
						// The blink countdown restarts at a random 2 to 4 s each time it expires
						// while the head is visible. The head then shows frame 1 for the first
						// 0.125 s and frame 0 until RAAOWL_BLINK_TIME.
						m_fHeadExpressionDelay -= fDeltaTime;
						m_fTimeSinceBlinkRequest += fDeltaTime;

						if (m_fHeadExpressionDelay < 0.0f && m_hPartArray[1].hRenderer.enabled)
						{
							m_fTimeSinceBlinkRequest = 0.0f;
							m_fHeadExpressionDelay = UnityEngine.Random.Range(2.0f, 4.0f);
						}
						
						if (m_fTimeSinceBlinkRequest < RAAOWL_BLINK_TIME)
						{
							int nFrame = (m_fTimeSinceBlinkRequest < 0.125f) ? 1 : 0;
							SetPartSprite(1, nFrame);
						}
						break;
						
					case 1:
						// The frame is the animation time over 0.08, clamped to 0..3 and mapped
						// through m_hOwlSingAnimSequence; 0.17 s gives step 2. Once
						// RAAOWL_SING_ANIM_TIME passes, the owl returns to idle.
						int nSingFrame = Mathf.Clamp((int)(m_fCurrentTransitionAnimTime / 0.08f), 0, 3);
						SetPartSprite(1, m_hOwlSingAnimSequence[nSingFrame]);
						
						if (m_fCurrentTransitionAnimTime > RAAOWL_SING_ANIM_TIME)
						{
							GotoState(0);
						}
						break;
				}
			}
		}
	#endregion
	
	#region ScaryDoll
		public partial class SGScaryDoll
		{
			const float MAX_ANGULAR_VELOCITY = 960f;
			const float DELAY_BEFORE_PLAY_RIDDLE = 2.0f;
			const float RIDDLE_ANIM_TOTALTIME = 31.833334f;
			const float RIDDLE_ANIM_ANGULAR_VELOCITY = -90.4712f;
			const float SCARYDOLL_HEADTICK_THRESHOLD = 20.0f;

			/// <summary>
			/// GotoState handles idle, prepare and play-riddle. The hidden state is set by Reset.
			/// </summary>
			public const int SCARYDOLL_STATE_IDLE = 0;
			public const int SCARYDOLL_STATE_PREPARE = 1;
			public const int SCARYDOLL_STATE_PLAY_RIDDLE = 2;
			public const int SCARYDOLL_STATE_HIDDEN = 3;
		
			/// <summary>
			/// Part indices are array slots. With TRANSANIM_COUNT at 1 they are also the animation
			/// slots.
			/// </summary>
			const int PART_ROPE = 0;
			const int PART_BODY = 1;
			const int PART_LEFTARM = 2;
			const int PART_LEFTHAND = 3;
			const int PART_RIGHTARM = 4;
			const int PART_RIGHTHAND = 5;
			const int PART_HEAD = 6;
			const int PART_SCARYHEAD = 7;
			const int PART_COUNT = 8;
			
			const int TRANSANIM_PLAY_RIDDLE = 0;
			const int TRANSANIM_COUNT = 1;
			
			bool m_bContentInitiated = false;
			int m_nState = -1;
			float m_fStateTime;
			int m_nCurrentHeadTickIndex;
			float m_fHeadTickRotation;
			
			float m_fAngularVelocity;
			float m_fTargetRopeRotation;
			float m_fCurrentRopeRotation;
			float m_fCurrentBodyRotation;
			float m_fCurrentHeadRotation;
			float m_fLastFrameHeadRotation;
			bool m_bScaryHeadVisible;
			
			float m_fInputVelocityX;
			Vector2 m_vLastFrameTouchWorldPos = Vector2.zero;
			Vector2 m_vCurrentFrameTouchWorldPos = Vector2.zero;
			bool m_bForceNoReverseRotation;
 			bool m_bLastFrameTouchInProgress;
			
			/// <summary>
			/// The head rectangle is a 144-unit square centred here, spanning x from -72 to 72 and
			/// y from -4 to 140.
			/// </summary>
			readonly Vector2 m_vValidInteractionCenterPos = new Vector2(0.0f, 68.0f);
			Rect m_rectDollHead = new Rect();
			Rect m_rectLeftOfDollHead = new Rect();
			Rect m_rectRightOfDollHead = new Rect();
			
			SGGameUtils.SGGameObject m_hParent;
			SGGameUtils.SGGameObject[] m_hPartArray;
			
			int m_nCurrentTransitionAnimState = -1;
			float m_fCurrentTransitionAnimTime;
			SGGameUtils.SGTransitionData m_hCurrentTransitionData;
			SGGameUtils.SGTransitionAnimation2D[] m_hTransitionAnimation2DArray;
			
			SGShedInside m_hShedInsideRoomInst;
			
			static SGCoreLogic CoreLogic;
			static SGGameLogic GameLogic;
			static SGGameUtils GameUtils;
			static SGDeviceSpecific DeviceSpecific;
			
			public SGScaryDoll()
			{
				// The component references are static, so the first instance looks them up and
				// later instances reuse them.
				if (CoreLogic == null) CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent("SGCoreLogic");
				if (GameLogic == null) GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
				if (GameUtils == null) GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
				if (DeviceSpecific == null) DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
				
				m_hShedInsideRoomInst = (SGShedInside)GameLogic.GetRoomInstance(23);
				
				m_rectDollHead.x = m_vValidInteractionCenterPos.x - 72.0f;
				m_rectDollHead.y = m_vValidInteractionCenterPos.y - 72.0f;
				m_rectDollHead.width = m_rectDollHead.height = 144.0f;

				// Each side strip runs from the head's edge out to max(GAMESCENE_HALFWIDTH, 512).
				// With a half width of 400, the left strip starts at -512 and is 440 wide, and the
				// right strip starts at 72 and is 440 wide. Both share the head's y band.
				m_rectLeftOfDollHead.x = -Mathf.Max(DeviceSpecific.GAMESCENE_HALFWIDTH, 512.0f);
				m_rectLeftOfDollHead.y = m_rectDollHead.y;
				m_rectLeftOfDollHead.width = Mathf.Abs(m_rectDollHead.x - m_rectLeftOfDollHead.x);
				m_rectLeftOfDollHead.height = m_rectDollHead.height;
				
				m_rectRightOfDollHead.x = m_rectDollHead.x + m_rectDollHead.width;
				m_rectRightOfDollHead.y = m_rectDollHead.y;
				m_rectRightOfDollHead.width = Mathf.Abs(Mathf.Max(DeviceSpecific.GAMESCENE_HALFWIDTH, 512.0f) - m_rectRightOfDollHead.x);
				m_rectRightOfDollHead.height = m_rectDollHead.height;
			}
			
			/// <summary>
			/// Returns to the hidden state with all motion and input cleared and stops the doll
			/// music. Parts are re-posed only while content is loaded.
			/// </summary>
			public void Reset()
			{
				m_nState = SCARYDOLL_STATE_HIDDEN;
				m_fStateTime = 0.0f;
				
				m_fHeadTickRotation = 0.0f;
				m_nCurrentHeadTickIndex = 0;
				
				m_fAngularVelocity = 0.0f;
				m_fTargetRopeRotation = 0.0f;
				m_fCurrentRopeRotation = 0.0f;
				m_fCurrentBodyRotation = 0.0f;
				m_fCurrentHeadRotation = 0.0f;
				m_fLastFrameHeadRotation = 0.0f;
				m_bScaryHeadVisible = false;
				
				m_fInputVelocityX = 0.0f;
				m_vLastFrameTouchWorldPos.x = m_vLastFrameTouchWorldPos.y = 0.0f;
				m_vCurrentFrameTouchWorldPos.x = m_vCurrentFrameTouchWorldPos.y = 0.0f;
				m_bForceNoReverseRotation = false;
				m_bLastFrameTouchInProgress = false;
				
				m_nCurrentTransitionAnimState = -1;
				m_fCurrentTransitionAnimTime = 0.0f;
				
				if (m_bContentInitiated)
				{
					ResetContent();
				}
				
				GameLogic.StopGameAudio(MUSIC_SCARYDOLL, true);
			}
			
			/// <summary>
			/// Hides each part and poses it at key 0 of the riddle animation. The scary head has no
			/// entry, so its transform stays as it is.
			/// </summary>
			void ResetContent()
			{
				m_hCurrentTransitionData.Reset();
				
				for (int nPartIndex = 0; nPartIndex < PART_COUNT; ++nPartIndex)
				{
					m_hPartArray[nPartIndex].hRenderer.enabled = false;
					
					int index = GetTransAnimIndex(nPartIndex, TRANSANIM_PLAY_RIDDLE);
					
					if (m_hTransitionAnimation2DArray[index] != null)
					{
						m_hTransitionAnimation2DArray[index].ApplyValuesBasedOnKey(0, m_hCurrentTransitionData);
						m_hCurrentTransitionData.vPosition.z = m_hPartArray[nPartIndex].hTransitionData.vPosition.z;
						
						m_hPartArray[nPartIndex].hTransform.localScale = m_hCurrentTransitionData.vScale;
						m_hPartArray[nPartIndex].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
						m_hPartArray[nPartIndex].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
					}
				}
			}
			
			/// <summary>
			/// Clears motion and input like Reset does, but keeps the state, the state time,
			/// scary-head visibility, the reverse-rotation flag, the touch-in-progress flag and the
			/// animation state, and leaves the music playing.
			/// </summary>
			void ResetDollOnExit()
			{
				m_fHeadTickRotation = 0.0f;
				m_nCurrentHeadTickIndex = 0;
				
				m_fAngularVelocity = 0.0f;
				m_fTargetRopeRotation = 0.0f;
				m_fCurrentRopeRotation = 0.0f;
				m_fCurrentBodyRotation = 0.0f;
				m_fCurrentHeadRotation = 0.0f;
				m_fLastFrameHeadRotation = 0.0f;
				
				m_fInputVelocityX = 0.0f;
				m_vLastFrameTouchWorldPos.x = m_vLastFrameTouchWorldPos.y = 0.0f;
				m_vCurrentFrameTouchWorldPos.x = m_vCurrentFrameTouchWorldPos.y = 0.0f;
				
				if (m_bContentInitiated)
				{
					ResetContent();
				}
			}
			
			public void LoadContent()
			{
				if (m_bContentInitiated) return;
				m_bContentInitiated = true;
				
				// create object
				GameObject ObjectPuzzle = GameObject.Find("gameworld/puzzle");
				m_hPartArray = new SGGameUtils.SGGameObject[PART_COUNT];
				
				m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("doll", GameLogic.GetSceneMaterial(17), 17, true);
				m_hParent.hTransform.parent = ObjectPuzzle.transform;
				// The parent is turned 180° about Y and placed at the puzzle origin.
				m_hParent.hTransform.localRotation = m_hParent.hTransitionData.qRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				m_hParent.hTransform.localPosition = m_hParent.vTransitionInitialPos = m_hParent.hTransitionData.vPosition = Vector3.zero;
				
				// The paths nest rope, body, arms, hands and heads, so each part's local position
				// and its z below are relative to its parent part.
				m_hPartArray[PART_ROPE] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/doll/doll_rope");

				m_hPartArray[PART_BODY] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/doll/doll_rope/doll_body");
				m_hPartArray[PART_LEFTARM] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/doll/doll_rope/doll_body/doll_arm_l");
				m_hPartArray[PART_LEFTHAND] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/doll/doll_rope/doll_body/doll_arm_l/doll_hand_l");
				m_hPartArray[PART_RIGHTARM] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/doll/doll_rope/doll_body/doll_arm_r");
				m_hPartArray[PART_RIGHTHAND] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/doll/doll_rope/doll_body/doll_arm_r/doll_hand_r");
				m_hPartArray[PART_HEAD] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/doll/doll_rope/doll_body/doll_head");
				m_hPartArray[PART_SCARYHEAD] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/doll/doll_rope/doll_body/doll_head/doll_scary_head");
                
				m_hPartArray[PART_ROPE].vTransitionInitialPos.z = m_hPartArray[PART_ROPE].hTransitionData.vPosition.z = 0.0f;
				m_hPartArray[PART_BODY].vTransitionInitialPos.z = m_hPartArray[PART_BODY].hTransitionData.vPosition.z = 40.0f;
				m_hPartArray[PART_LEFTARM].vTransitionInitialPos.z = m_hPartArray[PART_LEFTARM].hTransitionData.vPosition.z = 10.0f;
				m_hPartArray[PART_LEFTHAND].vTransitionInitialPos.z = m_hPartArray[PART_LEFTHAND].hTransitionData.vPosition.z = -6.0f;
				m_hPartArray[PART_RIGHTARM].vTransitionInitialPos.z = m_hPartArray[PART_RIGHTARM].hTransitionData.vPosition.z = 10.0f;
				m_hPartArray[PART_RIGHTHAND].vTransitionInitialPos.z = m_hPartArray[PART_RIGHTHAND].hTransitionData.vPosition.z = -6.0f;
				m_hPartArray[PART_HEAD].vTransitionInitialPos.z = m_hPartArray[PART_HEAD].hTransitionData.vPosition.z = 0.0f;
				m_hPartArray[PART_SCARYHEAD].vTransitionInitialPos.z = m_hPartArray[PART_SCARYHEAD].hTransitionData.vPosition.z = 0.0f;
				
				for(int i = 0; i < PART_COUNT; ++i)
				{
					m_hPartArray[i].hRenderer.enabled = false;
					m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
				}
				
				// The rope renders with scene material 6 instead of 17. OnChangeActiveRoom
				// therefore sets the rope's vertex colour separately from the material-17 scaler.
				m_hPartArray[PART_ROPE].hRenderer.material = GameLogic.GetSceneMaterial(6);
                
				m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
				// There are 8 slots, one per part. The scary head's slot stays null, so the riddle
				// animation never moves it.
				m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[PART_COUNT * TRANSANIM_COUNT];

				m_hTransitionAnimation2DArray[0] = GameUtils.CreateSGTransitionAnimation2DViaResource("doll", "doll_rope", "riddle", true);
				
				int nIndex = 1;
				m_hTransitionAnimation2DArray[0 + nIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("doll", "doll_body", "riddle", true);
				
				nIndex = 2;
				m_hTransitionAnimation2DArray[0 + nIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("doll", "doll_arm_l", "riddle", true);
				
				nIndex = 3;
				m_hTransitionAnimation2DArray[0 + nIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("doll", "doll_hand_l", "riddle", true);
				
				nIndex = 4;
				m_hTransitionAnimation2DArray[0 + nIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("doll", "doll_arm_r", "riddle", true);
				
				nIndex = 5;
				m_hTransitionAnimation2DArray[0 + nIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("doll", "doll_hand_r", "riddle", true);
				
				nIndex = 6;
				m_hTransitionAnimation2DArray[0 + nIndex] = GameUtils.CreateSGTransitionAnimation2DViaResource("doll", "doll_head", "riddle", true);
				
				nIndex = 7;
				m_hTransitionAnimation2DArray[0 + nIndex] = null;
				
				ResetContent();
			}
			
			public void UnloadContent()
			{
				if (!m_bContentInitiated) return;
				m_bContentInitiated = false;
				
				m_hParent.Release();
				for(int i = 0; i < PART_COUNT; ++i)
				{
					m_hPartArray[i].Release();
				}
				
				m_hParent = null;
				m_hPartArray = null;
				m_hCurrentTransitionData = null;
				m_hTransitionAnimation2DArray = null;
				
				Reset();
			}
			
			int GetTransAnimIndex(int nPartIndex, int nTransAnim)
			{
				return nTransAnim + (nPartIndex * TRANSANIM_COUNT);
			}
			
			public void OnChangeActiveRoom(int nRoomIndex)
			{
				// Entering room 23 while the doll is not hidden restores full brightness. Any
				// other room, or the hidden state, hides every part. This method never turns
				// renderers back on.
				if (nRoomIndex == 23 && m_nState != SCARYDOLL_STATE_HIDDEN)
				{
					GameLogic.SetSceneMaterialColorScaler(17, 1.0f);
					
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[PART_ROPE], 1.0f);
				}
				else
				{
					for(int i = 0; i < PART_COUNT; ++i)
					{
						m_hPartArray[i].hRenderer.enabled = false;
					}
				}
			}
			
			void ChangeTransitionAnim(int nTransAnim)
			{
				if(nTransAnim < 0 || nTransAnim >= TRANSANIM_COUNT) return;
				
				m_fCurrentTransitionAnimTime = 0.0f;
				m_nCurrentTransitionAnimState = nTransAnim;
				
				for (int i = 0; i < PART_COUNT; ++i)
				{
					int index = i * TRANSANIM_COUNT;
					
					if (m_hTransitionAnimation2DArray[nTransAnim + index] != null)
					{
						m_hTransitionAnimation2DArray[nTransAnim + index].ClearAnimationTriggerFlags();
					}
				}
			}
			
			public void GotoState(int nState)
			{
				switch (nState)
				{
					case SCARYDOLL_STATE_IDLE:
						m_fAngularVelocity = 0.0f;
						
						// Leaving the riddle for idle hands the game back to the play state.
						if (m_nState == SCARYDOLL_STATE_PLAY_RIDDLE)
                        {
							GameLogic.RequestState(GAMESTATE_Play);
						}
						
						break;
					
                    case SCARYDOLL_STATE_PREPARE:
                        m_fInputVelocityX = 0.0f;
                        m_fAngularVelocity = 0.0f;
						// Entering prepare clears input and spin, requests a cutscene with 0.0 and
						// stops the doll music.
						GameLogic.RequestCutscene(0.0f);
						GameLogic.StopGameAudio(MUSIC_SCARYDOLL, true);
                        break;
					
					case SCARYDOLL_STATE_PLAY_RIDDLE:
						// The head starts the riddle at 2880°, which is eight full turns. The
						// riddle also reports game event 2, starts the riddle animation and plays
						// the music.
						m_fCurrentHeadRotation = 360.0f * 8.0f;
						CoreLogic.GameSession.ReportGameEvent(2);
						ChangeTransitionAnim(TRANSANIM_PLAY_RIDDLE);
						GameLogic.PlayGameAudio(MUSIC_SCARYDOLL, false);
						break;
				}
				
				m_nState = nState;
				m_fStateTime = 0.0f;
			}
			
			public int GetCurrentState() { return m_nState; }
			
			public bool IsDollInteractable(float fInputWorldX, float fInputWorldY)
			{
				Vector2 vWorldPos = new Vector2(fInputWorldX, fInputWorldY);
				// A tap counts only while the doll is idle, no room transition runs, the shed room
				// is visible and the point is inside the head rectangle. For example, (0, 100)
				// qualifies and (100, 100) does not.
				return
				(
					m_nState == SCARYDOLL_STATE_IDLE
					&& !GameLogic.IsRoomTransitionInProgress()
					&& !m_hShedInsideRoomInst.IsShedInsideRoomHidden()
					&& m_rectDollHead.Contains(vWorldPos)
				);
			}
			
			bool IsCurrentInputIntersectingHead()
			{
				bool bResult = false;
				
				// True only when the touch crossed from one side strip to the other between
				// frames, for example from (-200, 60) to (200, 60). Points inside the head square
				// or outside the y band from -4 to 140 never count.
				if
				(
					(m_rectLeftOfDollHead.Contains(m_vCurrentFrameTouchWorldPos) && m_rectRightOfDollHead.Contains(m_vLastFrameTouchWorldPos))
					|| (m_rectRightOfDollHead.Contains(m_vCurrentFrameTouchWorldPos) && m_rectLeftOfDollHead.Contains(m_vLastFrameTouchWorldPos))
				)
				{
					bResult = true;
				}
				
				return bResult;
			}
		}
	#endregion
}
