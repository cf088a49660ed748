/*
 * Builds the Grim character's scene objects, animation tables and coat-morph data, moves it
 * through four numbered states (intro, idle, heart-hit, outro), and tears it all down again.
 * LoadContent must run before anything else here, because every other method reads the arrays it
 * fills; UnloadContent releases those arrays and the objects. Parts are indexed 0 to 8 in
 * m_hPartArray, and that same index picks three transition-animation slots through
 * GetTransAnimIndex. GotoState switches animations through ChangeTransitionAnim, and on heart hits
 * it advances the special-heart sprite and scale and raises the coat-morph targets. ApplyCoatMorph
 * and GetHeartBeatVolume read the current morph interpolators.
 */
using UnityEngine;


public partial class SGGameLogic
{
	public partial class SGGrim
	{
		/// <summary>
		/// A method to initalize all Grim content for use.
		/// </summary>
		public void LoadContent()
		{
			// The flag makes repeated calls harmless, so objects are not created twice while
			// content is already loaded.
			if (m_bContentInitiated) return;
			m_bContentInitiated = true;

			// The puzzle node is looked up once and becomes the parent of the Grim root, the blob
			// and the gradient.
			GameObject	hPuzzleObject = GameObject.Find("gameworld/puzzle");

#region Object Initalization.
			// The hierarchy is built with scene material 14, and OnResolutionChange later copies
			// that material's texture onto the two coat materials.
			m_hParent = GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("churchgrim", GameLogic.GetSceneMaterial(14), 14);
			m_hParent.hTransform.parent = hPuzzleObject.transform;

			// There are nine slots: 0 root, 1 body, 2 heart, 3 head, 4 collar, 5 left coat, 6
			// right coat, 7 background, 8 special heart. The head and heart are assigned out of
			// order, but each path still lands in its slot.
			m_hPartArray = new SGGameUtils.SGGameObject[9];
			m_hPartArray[0] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/grim");
			m_hPartArray[1] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/grim/grim_body");
			m_hPartArray[3] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/grim/grim_head");
			m_hPartArray[2] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/grim/grim_heart");
			m_hPartArray[4] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/grim/grim_collar");
			m_hPartArray[5] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/grim/grim_coat01");
			m_hPartArray[6] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/grim/grim_coat02");
			m_hPartArray[7] = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/grimbg");

			// Both the parent and the grim root are pinned to the origin, in their stored
			// transition data and in their initial position alike.
			m_hParent.vTransitionInitialPos = m_hParent.hTransitionData.vPosition =
				m_hPartArray[0].vTransitionInitialPos = m_hPartArray[0].hTransitionData.vPosition =
				Vector3.zero;

			m_hParent.hTransform.localPosition = m_hParent.hTransitionData.vPosition;

			m_hPartArray[1].vTransitionInitialPos.z = m_hPartArray[1].hTransitionData.vPosition.z =			  0;
			// Each depth is stored both as the initial value and as the current transition value.
			// Written as -(200-n), the head gets -49, the heart -1, the collar -48, the coats -47
			// and -46, and the background gets +10.
			m_hPartArray[3].vTransitionInitialPos.z = m_hPartArray[3].hTransitionData.vPosition.z =	   -(200-151);
			// The special heart comes from a prefab rather than from the scene hierarchy, so it is
			// renamed and parented under the grim root by hand.
			m_hPartArray[8] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+14);
			m_hPartArray[8].hGameObject.name = "grim_specialheart";
			m_hPartArray[8].hTransform.parent = m_hPartArray[0].hTransform;
			m_hPartArray[2].vTransitionInitialPos.z = m_hPartArray[2].hTransitionData.vPosition.z =	   -(200-199);
			m_hPartArray[4].vTransitionInitialPos.z = m_hPartArray[4].hTransitionData.vPosition.z =	   -(200-152);
			m_hPartArray[5].vTransitionInitialPos.z = m_hPartArray[5].hTransitionData.vPosition.z =	   -(200-153);
			m_hPartArray[6].vTransitionInitialPos.z = m_hPartArray[6].hTransitionData.vPosition.z =	   -(200-154);
			m_hPartArray[7].vTransitionInitialPos.z = m_hPartArray[7].hTransitionData.vPosition.z =	   10;
			m_hPartArray[8].vTransitionInitialScale = m_hPartArray[8].hTransitionData.vScale = new Vector3(112,128f,1);
			// This must follow the heart's z assignment two lines up, so that the special heart
			// copies the finished heart position, z of -1 included, and sits exactly over it.
			m_hPartArray[8].vTransitionInitialPos = m_hPartArray[8].hTransitionData.vPosition = m_hPartArray[2].hTransitionData.vPosition;

			m_hPartArray[8].hTransform.localScale = m_hPartArray[8].hTransitionData.vScale;

			// The loop starts at 1, so only the root keeps its renderer; GotoState(0) turns parts
			// 1 to 7 back on, and the special heart stays hidden until the first heart hit.
			for (int i = 1; i < 9; i++) m_hPartArray[i].hRenderer.enabled = false;							// Turn off body-parts.

			for (int i = 0; i < 9; i++) m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;

			// These three meshes are the ones whose UVs SetPartSprite rewrites, so their UVs must
			// be prepared before any sprite frame is set.
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[3].hMesh);
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[2].hMesh);
			GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[8].hMesh);

			// The background is enlarged by 12% on x and y, and its initial scale is overwritten
			// with the enlarged value so that later transitions start from it.
			float	fHorzBackgroundScroller = 1.12f;
			m_hPartArray[7].hTransitionData.vScale.x *= fHorzBackgroundScroller;
			m_hPartArray[7].hTransitionData.vScale.y *= fHorzBackgroundScroller;
			m_hPartArray[7].hTransform.localScale = m_hPartArray[7].vTransitionInitialScale = m_hPartArray[7].hTransitionData.vScale;

			m_hLeftCoatMaterial = GameUtils.GameObjectHandler.GetSharedMaterialViaResource("pfLeftCoat");

			// The dummy cape mesh supplies the morph target positions. Its vertex count is used to
			// index the real coat mesh too, so both meshes must have the same number of vertices,
			// in the same order.
			SGGameUtils.SGGameObject	hLeftCoatMorphTargetObject = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/dummycape_grim_coat01");
			m_nLeftCoatVertexCount = hLeftCoatMorphTargetObject.hMesh.vertexCount;
			m_hLeftCoatVertexArray = new Vector3[m_nLeftCoatVertexCount];
			m_hLeftCoatMorphData = new MORPHVERTEX[m_nLeftCoatVertexCount];

			float	fLeftCoatYMin = 99999,
					fLeftCoatYMax = -99999;

			// Each vertex keeps its rest position and target position for ApplyCoatMorph, and the
			// loop also tracks the lowest and highest rest y for the UV2 ramp below.
			for (int i = 0; i < m_nLeftCoatVertexCount; i++)
			{
				m_hLeftCoatMorphData[i].vTargetPos = hLeftCoatMorphTargetObject.hMesh.vertices[i];
				m_hLeftCoatVertexArray[i] = m_hLeftCoatMorphData[i].vInitialPos = m_hPartArray[5].hMesh.vertices[i];
				fLeftCoatYMin = Mathf.Min(fLeftCoatYMin, m_hLeftCoatVertexArray[i].y);
				fLeftCoatYMax = Mathf.Max(fLeftCoatYMax, m_hLeftCoatVertexArray[i].y);
			}
			// Once its vertices are copied into the morph data, the dummy object is no longer
			// needed.
			hLeftCoatMorphTargetObject.Release();

			Vector2[]	hLeftCoatUV2Data = new Vector2[m_nLeftCoatVertexCount];

			for (int i = 0; i < m_nLeftCoatVertexCount; i++)
			{
				hLeftCoatUV2Data[i] = Vector2.zero;
				// UV2.x is the vertex height normalised over the coat, 0 at the lowest vertex and
				// 1 at the highest. For a y range of 10 to 30, a vertex at y = 20 gets 0.5.
				hLeftCoatUV2Data[i].x = (m_hLeftCoatVertexArray[i].y - fLeftCoatYMin) / (fLeftCoatYMax - fLeftCoatYMin);
				// UV2.y runs the opposite way, scaled by 3: 3 at the bottom, 0 at the top, and 1.5
				// for the mid-height vertex above.
				hLeftCoatUV2Data[i].y = 3 - hLeftCoatUV2Data[i].x * 3;
			}

			m_hPartArray[5].hMesh.uv2 = hLeftCoatUV2Data;
			// The coat is switched to the shared material loaded from resources, which presumably
			// reads the UV2 ramp written just above.
			m_hPartArray[5].hRenderer.sharedMaterial = m_hLeftCoatMaterial;

			m_hRightCoatMaterial = GameUtils.GameObjectHandler.GetSharedMaterialViaResource("pfRightCoat");

			// The right coat gets the same morph and UV2 setup as the left, using its own dummy
			// mesh and slot 6.
			SGGameUtils.SGGameObject	hRightCoatMorphTargetObject = GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("gameworld/puzzle/churchgrim/dummycape_grim_coat02");
			m_nRightCoatVertexCount = hRightCoatMorphTargetObject.hMesh.vertexCount;
			m_hRightCoatVertexArray = new Vector3[m_nRightCoatVertexCount];
			m_hRightCoatMorphData = new MORPHVERTEX[m_nRightCoatVertexCount];

			float	fRightCoatYMin = 99999,
					fRightCoatYMax = -99999;

			for (int i = 0; i < m_nRightCoatVertexCount; i++)
			{
				m_hRightCoatMorphData[i].vTargetPos = hRightCoatMorphTargetObject.hMesh.vertices[i];
				m_hRightCoatVertexArray[i] = m_hRightCoatMorphData[i].vInitialPos = m_hPartArray[6].hMesh.vertices[i];
				fRightCoatYMin = Mathf.Min(fRightCoatYMin, m_hRightCoatVertexArray[i].y);
				fRightCoatYMax = Mathf.Max(fRightCoatYMax, m_hRightCoatVertexArray[i].y);
			}
			hRightCoatMorphTargetObject.Release();

			Vector2[]	hRightCoatUV2Data = new Vector2[m_nRightCoatVertexCount];

			for (int i = 0; i < m_nRightCoatVertexCount; i++)
			{
				hRightCoatUV2Data[i] = Vector2.zero;
				// This is the same normalised-height ramp as the left coat, 0 to 1 from bottom to
				// top, with y mapped to 3 down to 0.
				hRightCoatUV2Data[i].x = (m_hRightCoatVertexArray[i].y - fRightCoatYMin) / (fRightCoatYMax - fRightCoatYMin);
				hRightCoatUV2Data[i].y = 3 - hRightCoatUV2Data[i].x * 3;
			}

			m_hPartArray[6].hMesh.uv2 = hRightCoatUV2Data;
			m_hPartArray[6].hRenderer.sharedMaterial = m_hRightCoatMaterial;
#endregion Object Initalization.

#region Blob initalization.
			// The blob and gradient use the same prefab and differ only in size, position and UV
			// window. Both start at alpha 0 so they stay invisible until something fades them in.
			m_hGrimBlob = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource("pfGrimFX", new Vector3(0,-40,-100), new Vector3(256f,256f,1), Vector3.zero);
			m_hGrimBlob.hGameObject.name = "grimblob";
			m_hGrimBlob.hTransform.parent = hPuzzleObject.transform;
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimBlob, 0);
			// The blob shows a 0.25-wide, 0.5-tall window of the texture, starting at (0, 0.5).
			GameUtils.GameObjectHandler.SetPolygonUV(m_hGrimBlob.hMesh, 0.25f, 0.5f, 0, 0.5f);

			m_hGrimGradient = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource("pfGrimFX", new Vector3(0,-60,-100), new Vector3(1024,256f,1), Vector3.zero);
			m_hGrimGradient.hGameObject.name = "grimgradient";
			m_hGrimGradient.hTransform.parent = hPuzzleObject.transform;
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimGradient, 0);
			// The gradient shows the full width and the lower half of the same texture, at the
			// origin.
			GameUtils.GameObjectHandler.SetPolygonUV(m_hGrimGradient.hMesh, 1, 0.5f, 0, 0);
#endregion Blob initalization.

#region Transition animation initalization.
			m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
			// There are 27 slots, 9 parts times 3 animations (0 intro, 1 idle, 2 hitheart), at
			// index anim + part*3, so the order of the blocks below must follow the part order of
			// m_hPartArray. A null slot marks a part that has no animation of that kind.
			m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[27];

			// Grim
			m_hTransitionAnimation2DArray[0] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim", "intro");
			m_hTransitionAnimation2DArray[1] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim", "idle");
			m_hTransitionAnimation2DArray[2] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim", "hitheart");
			// grim_body
			m_hTransitionAnimation2DArray[0+3] = null;
			m_hTransitionAnimation2DArray[1+3] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_body", "idle");
			m_hTransitionAnimation2DArray[2+3] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_body", "hitheart");
			// grim_heart
			m_hTransitionAnimation2DArray[0+6] = null;
			m_hTransitionAnimation2DArray[1+6] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_heart", "idle");
			m_hTransitionAnimation2DArray[2+6] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_heart", "hitheart");
			// grim_head
			m_hTransitionAnimation2DArray[0+9] = null;
			m_hTransitionAnimation2DArray[1+9] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_head", "idle");
			m_hTransitionAnimation2DArray[2+9] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_head", "hitheart");
			// grim_collar
			m_hTransitionAnimation2DArray[0+12] = null;
			m_hTransitionAnimation2DArray[1+12] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_collar", "idle");
			m_hTransitionAnimation2DArray[2+12] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_collar", "hitheart");
			// grim_coat01
			m_hTransitionAnimation2DArray[0+15] = null;
			m_hTransitionAnimation2DArray[1+15] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_coat01", "idle");
			m_hTransitionAnimation2DArray[2+15] = null;
			// grim_coat02
			m_hTransitionAnimation2DArray[0+18] = null;
			m_hTransitionAnimation2DArray[1+18] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grim_coat02", "idle");
			m_hTransitionAnimation2DArray[2+18] = null;
			// grimbg
			m_hTransitionAnimation2DArray[0+21] = GameUtils.CreateSGTransitionAnimation2DViaResource("churchgrim", "grimbg", "intro");
			m_hTransitionAnimation2DArray[1+21] = null;
			m_hTransitionAnimation2DArray[2+21] = null;
			// grim_specialheart
			m_hTransitionAnimation2DArray[0+24] = null;
			m_hTransitionAnimation2DArray[1+24] = null;
			m_hTransitionAnimation2DArray[2+24] = null;

			// The explode animation is not part of the table. UpdateSpecialHeartTransitionData
			// samples it by frame key to scale the special heart.
			m_hSpecialHeartExplodeTransAnim = GameUtils.CreateSGTransitionAnimation2DViaResource("specialheart", "explode");

			// Trigger indicies.
			m_hAnimationTriggerIndexTable = new int[20];
			// Each registration returns a handle that is stored under a fixed ID. IDs 0 to 11
			// belong to the grim intro animation, slot 0, and the trigger query methods below look
			// up these handles by ID.
			m_hAnimationTriggerIndexTable[ 0] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  78, 199);
			m_hAnimationTriggerIndexTable[ 1] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  78, 169);
			m_hAnimationTriggerIndexTable[ 2] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(   8,   9);
			m_hAnimationTriggerIndexTable[ 3] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  12,  13);
			m_hAnimationTriggerIndexTable[ 4] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  16,  17);
			m_hAnimationTriggerIndexTable[ 5] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  20,  21);
			m_hAnimationTriggerIndexTable[ 6] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  24,  25);
			m_hAnimationTriggerIndexTable[ 7] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  28,  29);
			m_hAnimationTriggerIndexTable[ 8] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  74,  75);
			m_hAnimationTriggerIndexTable[ 9] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  76,  77);
			m_hAnimationTriggerIndexTable[10] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  49,  50);
			m_hAnimationTriggerIndexTable[11] = m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)].RegisterAnimationTrigger(  47,  48);
			// GetTransAnimIndex(2, 1) is 1 + 2*3 = 7, the grim_heart idle animation, which is
			// where IDs 12 to 19 register.
			m_hAnimationTriggerIndexTable[12] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger(   0,  28);
			m_hAnimationTriggerIndexTable[13] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger(  50,  78);
			m_hAnimationTriggerIndexTable[14] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger(  98, 128);
			m_hAnimationTriggerIndexTable[15] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger( 150, 178);
			m_hAnimationTriggerIndexTable[16] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger(   0,   1);
			m_hAnimationTriggerIndexTable[17] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger(  50,  51);
			m_hAnimationTriggerIndexTable[18] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger(  98, 101);
			m_hAnimationTriggerIndexTable[19] = m_hTransitionAnimation2DArray[GetTransAnimIndex(2, 1)].RegisterAnimationTrigger( 150, 151);
#endregion Transition animation initalization.

			// Runtime state is reset only after every object and table exists.
			ResetContent();
		}

		/// <summary>
		/// A method to destroy all Grim content for unuse.
		/// </summary>
		public void UnloadContent()
		{
			// Unloading when nothing is loaded does nothing, which mirrors the guard in
			// LoadContent.
			if (!m_bContentInitiated) return;
			m_bContentInitiated = false;

#region Object unload.
			m_hParent.Release();
			m_hGrimBlob.Release();
			m_hGrimGradient.Release();
			// The loop covers slot 8 too, so the special heart made from a prefab is released
			// along with the found parts.
			for (int i = 0; i < 9; i++) m_hPartArray[i].Release();
			m_hParent = null;
			m_hPartArray = null;
			m_hGrimBlob = null;
			m_hGrimGradient = null;

			m_hLeftCoatMaterial = null;
			m_hLeftCoatMorphData = null;
			m_hLeftCoatVertexArray = null;

			m_hRightCoatMaterial = null;
			m_hRightCoatMorphData = null;
			m_hRightCoatVertexArray = null;

			m_hCurrentTransitionData = null;
			m_hAnimationTriggerIndexTable = null;
			m_hTransitionAnimation2DArray = null;
			m_hSpecialHeartExplodeTransAnim = null;
#endregion Object unload.

			// The state fields are reset after the references are dropped, so a later LoadContent
			// starts clean.
			Reset();
		}

		/// <summary>
		/// For example, part 2 with animation 1 gives 1 + 6 = 7, and part 8 with animation 2 gives
		/// 26.
		/// </summary>
		private int GetTransAnimIndex(int nPartIndex, int nTransAnim)
		{
			return nTransAnim + (nPartIndex * 3);
		}

		/// <summary>
		/// Only the head, heart and special heart change sprites; any other part index leaves the
		/// UVs untouched.
		/// </summary>
		private void SetPartSprite(int nPartIndex, int nAnimFrame)
		{
			float	fUVX = 0;
			float	fUVY = 0;

			switch (nPartIndex)
			{
				case 3:		// HEAD.
					// The head sheet has three columns and rows stacked downward. Frame 4 is
					// column 1, row 1, giving x = 0.6875 and y = 0.5.
					fUVX = 0.53125f + nAnimFrame % 3 * 0.15625f;
					fUVY = 0.625f - nAnimFrame / 3 * 0.125f;
					GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 0.15625f, 0.125f, fUVX, fUVY);
					break;

				case 2:		// HEART.
					// The heart frames are clamped to 0 to 3 in a single row, so frame 2 gives x =
					// 0.84375 and any frame above 3 shows frame 3.
					fUVX = 0.6875f + Mathf.Clamp(nAnimFrame, 0, 3) * 0.078125f;
					fUVY = 0.890625f;
					GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 0.078125f, 0.109375f, fUVX, fUVY);
					break;

				case 8:		// SPECIALHEART.
					// The special heart is also clamped to 4 frames, so frame 3 gives x =
					// 0.890625.
					fUVX = 0.5625f + Mathf.Clamp(nAnimFrame, 0, 3) * 0.109375f;
					fUVY = 0.765625f; 
					GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 0.109375f, 0.125f, fUVX, fUVY);
					break;
			}
		}

		private void ChangeTransitionAnim(int nTransAnim)
		{
			// Only animations 0 to 2 exist, and any other value leaves the current animation and
			// its time unchanged.
			if ((nTransAnim < 0) || (nTransAnim >= 3))		// We can't go to non-existant transition animes.
			{
				return;
			}

			// Restarting the time makes every part play the new animation from its start.
			m_fCurrentTransitionAnimTime = 0;
			m_nCurrentTransitionAnimState = nTransAnim;

			// Trigger flags are cleared only when entering intro or hitheart, for each part's slot
			// of that animation. Idle slots, including slot 7 that holds triggers 12 to 19, keep
			// their flags across re-entry.
			if (nTransAnim != 1)															// Reset the triggers.
			{
				for (int i = 0; i < 9; i++)
				{
					int		nIndex = i * 3;
					// Parts with no animation of this kind have null slots and are skipped.
					if (m_hTransitionAnimation2DArray[nTransAnim + nIndex] != null)
					{
						m_hTransitionAnimation2DArray[nTransAnim + nIndex].ClearAnimationTriggerFlags();
					}
				}
			}
		}

		/// <summary>
		/// Whatever nState is, the state number is stored and the state time is restarted at the
		/// end; values without a case change nothing else.
		/// </summary>
		public void GotoState(int nState)
		{
			switch (nState)
			{
				case 0:		// INTRO.
					m_fIdleTransitionAnimTime = 0;
					m_bIdleTransitionAnimActive = false;
					ChangeTransitionAnim(0);
					// Parts 1 to 7 are shown and set to colour 1, and the special heart in slot 8
					// stays hidden.
					for (int i = 1; i <= 7; i++)
					{
						m_hPartArray[i].hRenderer.enabled = true;
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 1);
					}
					// The head, collar and coats start the intro at colour 0 while the body, heart
					// and background start at 1.
					for (int i = 3; i <= 6; i++)
					{
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 0);
					}
					m_hGrimBlob.hRenderer.enabled = true;
					m_hGrimGradient.hRenderer.enabled = true;
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimBlob, 0);
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hGrimGradient, 0);
					// The blob, gradient and particle layer all start fully faded, so the intro
					// begins with these effects invisible.
					m_hGrimParticleLayer.ApplyFade(0);
					GameUtils.BatchHandler.SetVisible(12, true);
					GameLogic.PlayGameAudio(SFX_GRIM_APPEAR, false);
					break;

				case 1:		// IDLE.
					ChangeTransitionAnim(1);
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[7], 1);
					break;

				case 2:		// HITHEART.
					// The special heart's visibility is what tells a repeat hit from the first
					// one.
					if (m_hPartArray[8].hRenderer.enabled)
					{
						// Each hit adds 5 frames, and the sprite advances only every 20, so hits 1
						// to 4 show sprite 0 and hit 5 (frame 20) shows sprite 1.
						m_nCurrentSpecialHeartAnimFrame += 5;
						SetPartSprite(8, m_nCurrentSpecialHeartAnimFrame/20);
						// The animation time is hits times the per-hit time: frame 20 gives (4 +
						// 1) * GRIM_HITHEART_ANIMTIME_PER_HIT. The first-hit branch sets 1 *
						// per-hit time, which matches frame 0.
						m_fCurrentSpecialHeartAnimTime = ((float)(m_nCurrentSpecialHeartAnimFrame/5+1) * GRIM_HITHEART_ANIMTIME_PER_HIT);
					}
					else																// First time here?
					{
						SetPartSprite(8, 0);
						m_nCurrentSpecialHeartAnimFrame = 0;
						// The regular heart is swapped for the special one at the same position.
						m_hPartArray[2].hRenderer.enabled = false;						// Turn off regular heart.
						m_hPartArray[8].hRenderer.enabled = true;						// Turn on special heart.
						m_fCurrentSpecialHeartAnimTime = GRIM_HITHEART_ANIMTIME_PER_HIT;
					}

					m_fCoatClothTimeScaler = 4;
					// Each hit raises both coat targets by a third, clamped at 1, so three hits
					// reach the full morph.
					m_fTargetLeftCoatMorphInterpolator   += (1f/3f);
					m_fTargetRightCoatMorphInterpolator  += (1f/3f);
					m_fTargetLeftCoatMorphInterpolator = Mathf.Clamp01( m_fTargetLeftCoatMorphInterpolator);
					m_fTargetRightCoatMorphInterpolator= Mathf.Clamp01( m_fTargetRightCoatMorphInterpolator);
					m_bTouchReleaseRequired = true;
					// The animation is switched before the explode scale is applied, and the
					// hitheart trigger flags are cleared.
					ChangeTransitionAnim(2);
					UpdateSpecialHeartTransitionData(m_nCurrentSpecialHeartAnimFrame);
					GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[7], 0);
					for (int i = 1; i <= 6; i++)
					{
						GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[i], 0.25f);
					}
					GameUtils.GameObjectHandler.SetMeshVertexColor(m_hPartArray[8], m_clrHeartHitColor);

					// The hit sound index cycles through 0 to 7, so after 7 comes 0.
					m_nCurrentHitHeartSoundIndex = (m_nCurrentHitHeartSoundIndex+1) % 8;

					GameLogic.PlayGameAudio(SFX_GRIM_HITHEART_01+m_nCurrentHitHeartSoundIndex, false);
					break;

				case 3:		// OUTRO.
					// Both fog layers are forced to fully faded.
					for (int i = 0; i < 2; i++) m_hGrimFogArray[i].ApplyFade(0);								// Make sur at 0.
					m_hGrimBlob.hRenderer.enabled = false;
					m_hGrimGradient.hRenderer.enabled = false;
					// Parts 1 to 8 are hidden, special heart included, while the root's renderer
					// is left as it is.
					for (int i = 1; i < 9; i++) m_hPartArray[i].hRenderer.enabled = false;
					GameUtils.BatchHandler.SetVisible(12, false);
					break;
			}
			m_nState = nState;
			m_fStateTime = 0;
		}

		public int GetCurrentState()
		{
			return m_nState;
		}

		/// <summary>
		/// Only the intro can complete, once its state time passes GRIM_INTRO_TOTALTIME; every
		/// other state reports false.
		/// </summary>
		public bool IsCurrentStateComplete()
		{
			bool	bResult = false;

			switch (m_nState)
			{
				case 0:		// INTRO.
					if (m_fStateTime > GRIM_INTRO_TOTALTIME)
					{
						bResult = true;
					}
					break;
			}
			return bResult;
		}
		
		/// <summary>
		/// Trigger IDs map to the animation they were registered on: 0 to 11 to the grim intro, 12
		/// to 19 to the heart idle. Any other ID yields false.
		/// </summary>
		private bool IsAnimationTriggerActive(int nID)
		{
			bool	bResult = false;
			switch (nID)
			{
				case  0:
				case  1:
				case  2:
				case  3:
				case  4:
				case  5:
				case  6:
				case  7:
				case  8:
				case  9:
				case 10:
				case 11:
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(0,0)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;

				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(2,1)].IsAnimationTriggerActive(m_hAnimationTriggerIndexTable[nID]);
					break;
			}
			return bResult;
		}
		
		/// <summary>
		/// This uses the same ID-to-animation mapping as IsAnimationTriggerActive, with true passed
		/// through to the animation's check; unknown IDs yield false.
		/// </summary>
		private bool IsAnimationTriggerFinished(int nID)
		{
			bool	bResult = false;
			switch (nID)
			{
				case  0:
				case  1:
				case  2:
				case  3:
				case  4:
				case  5:
				case  6:
				case  7:
				case  8:
				case  9:
				case 10:
				case 11:
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(0,0)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;

				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
					bResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(2,1)].IsAnimationTriggerFinished(m_hAnimationTriggerIndexTable[nID], true);
					break;
			}
			return bResult;
		}
		
		/// <summary>
		/// This uses the same ID mapping again, and unknown IDs yield 0.
		/// </summary>
		private float GetAnimationTriggerInterpolator(int nID)
		{
			float	fResult = 0;
			switch (nID)
			{
				case  0:
				case  1:
				case  2:
				case  3:
				case  4:
				case  5:
				case  6:
				case  7:
				case  8:
				case  9:
				case 10:
				case 11:
					fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(0,0)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;

				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
					fResult = m_hTransitionAnimation2DArray[GetTransAnimIndex(2,1)].GetAnimationTriggerInterpolator(m_hAnimationTriggerIndexTable[nID]);
					break;
			}
			return fResult;
		}
		
		public float GetHeartBeatVolume()
		{
			// The volume follows the sum of both coat morphs divided by 1.4, clamped to 0.1 to 1.
			// Both at 0 gives 0.1, both at 1/3 gives about 0.48, and both at 0.7 or more gives 1.
			return	Mathf.Clamp( (m_fCurrentLeftCoatMorphInterpolator+m_fCurrentRightCoatMorphInterpolator)	/1.4f,// Should pulse louder based on heart status overall.
							0.1f, 1 );//sfx
		}

		public void UpdateSpecialHeartTransitionData(int nFrameIndex)
		{
			// The explode animation is sampled at the given frame key into the shared
			// m_hCurrentTransitionData.
			m_hSpecialHeartExplodeTransAnim.ApplyValuesBasedOnKey(nFrameIndex, m_hCurrentTransitionData);
			// The sampled scale multiplies the initial 112 by 128 size; a sampled 1.5 gives 168 by
			// 192. Z is not changed.
			m_hPartArray[8].hTransitionData.vScale.x = m_hPartArray[8].vTransitionInitialScale.x * m_hCurrentTransitionData.vScale.x;
			m_hPartArray[8].hTransitionData.vScale.y = m_hPartArray[8].vTransitionInitialScale.y * m_hCurrentTransitionData.vScale.y;
			m_hPartArray[8].hTransform.localScale = m_hPartArray[8].hTransitionData.vScale;
		}

		public void ApplyCoatMorph()
		{
			// Each vertex is blended from its rest position toward its target by the current
			// interpolator: 0 gives the rest shape, 1 gives the dummy cape shape.
			for (int i = 0; i < m_nLeftCoatVertexCount; i++)
			{
				m_hLeftCoatVertexArray[i] = Vector3.Lerp(m_hLeftCoatMorphData[i].vInitialPos, m_hLeftCoatMorphData[i].vTargetPos, m_fCurrentLeftCoatMorphInterpolator);
			}
			m_hPartArray[5].hMesh.vertices = m_hLeftCoatVertexArray;
			// Transform.Rotate adds to the current rotation, so each call turns the left coat a
			// further interpolator × -20 degrees about z, for example -10 degrees at 0.5.
			m_hPartArray[5].hTransform.Rotate(0, 0, m_fCurrentLeftCoatMorphInterpolator * -20);

			for (int i = 0; i < m_nRightCoatVertexCount; i++)
			{
				m_hRightCoatVertexArray[i] = Vector3.Lerp(m_hRightCoatMorphData[i].vInitialPos, m_hRightCoatMorphData[i].vTargetPos, m_fCurrentRightCoatMorphInterpolator);
			}
			m_hPartArray[6].hMesh.vertices = m_hRightCoatVertexArray;
			// The right coat turns the other way, by interpolator × 17 degrees per call.
			m_hPartArray[6].hTransform.Rotate(0, 0, m_fCurrentRightCoatMorphInterpolator * 17);
		}

		public void OnResolutionChange()
		{
			// The coat materials come from resources, so they are pointed again at the current
			// main texture of scene material 14, the one the rest of the Grim was built with.
			m_hLeftCoatMaterial.SetTexture("_MainTex",GameLogic.GetSceneMaterial(14).mainTexture);
			m_hRightCoatMaterial.SetTexture("_MainTex",GameLogic.GetSceneMaterial(14).mainTexture);
		}
	}
}
