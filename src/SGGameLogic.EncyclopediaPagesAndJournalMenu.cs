/*
 * Builds and drives two companion-menu screens: an encyclopedia fact page whose myling entry can
 * turn into a small catching game, and a journal menu that switches between login, selection and
 * note pages. Each page object creates its scene objects hidden in its constructor. Reset hides
 * them, and OnPageShow places them and enables them at alpha 0. OnPageTransitionUpdate then fades
 * them in with an interpolator, and OnPageScroll moves them by the content offset. For the myling
 * page, OnPageUpdate animates the creature, keeps its touch zone on it and reports a catch through
 * nUserData. The journal menu owns four pages, 95 note entries and three buttons, and passes its
 * show and transition calls to the active page.
 */
using System;
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGEncyclopediaFactPage : SGCompanionContentPage
    {
		//---------------------------------
		// public function(s)
		public override void OnPageShow()
		{
			// The three fact texts and the header are enabled at alpha 0, so nothing shows before
			// OnPageTransitionUpdate raises the alpha; base.OnPageShow runs only after they are in
			// place.
			for(int i = 0; i < 3; ++i)
			{
				m_hFactTextArray[i].Show();
				m_hFactTextArray[i].SetTextAlphaColor(0.0f);
			}
			m_hHeaderImage.hRenderer.enabled = true;
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHeaderImage, 0.0f);

			base.OnPageShow();
		}

		public override void OnPageTransitionUpdate(float fInterpolator)
		{
			// Alpha follows the interpolator directly, so 0.5 leaves the texts and the header half
			// transparent.
			base.OnPageTransitionUpdate(fInterpolator);

			for(int i = 0; i < 3; ++i)
			{
				m_hFactTextArray[i].SetTextAlphaColor(fInterpolator);
			}
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHeaderImage, fInterpolator);
		}

		//---------------------------------
		// private function(s)
		protected override void OnPageScroll(float fContentOffset, float fContentDeltaOffset, bool bOnPageShow)
		{
			base.OnPageScroll(fContentOffset, fContentDeltaOffset, bOnPageShow);

			for(int i = 0; i < 3; ++i)
			{
				// Texts take the offset as a swipe offset, while the header is moved by hand: its
				// y is rebuilt from vTransitionInitialPos plus the offset each call, so offsets
				// never accumulate.
				m_hFactTextArray[i].SetSwipeOffsetY(fContentOffset);
			}

			m_hHeaderImage.hTransitionData.vPosition.y = m_hHeaderImage.vTransitionInitialPos.y + fContentOffset;
			m_hHeaderImage.hTransform.localPosition = m_hHeaderImage.hTransitionData.vPosition;
		}
    }

    /// <summary>
    /// Encyclopedia page whose layout depends on episode state: normally three fact texts, and when
    /// IsMylingTearsVisible is true, eight tilted texts, scattered letters, blood, a hole and an
    /// animated myling that can be caught.
    /// </summary>
    public class SGEncyclopediaMylingPage : SGCompanionContentPage
    {
		//---------------------------------
		// constant(s)
		const int FACTTEXT_COUNT = 8;
		/// <summary>
		/// Fourteen single-letter texts, each placed by a fixed SetPosition call in the
		/// constructor, so changing this count means changing that list too.
		/// </summary>
		const int RANDOMLETTER_COUNT = 14;

		//---------------------------------
		// private attribute(s)
		int m_nFactTextCount;
		/// <summary>
		/// -1 means no special touch zone index has been fetched yet; OnPageShow fetches it once
		/// and keeps it for the life of the page.
		/// </summary>
		int m_nMylingSpecialZoneIndex = -1;
		/// <summary>
		/// Starts true and is only ever set to false, so the found sound plays once per page
		/// object; Reset does not restore it.
		/// </summary>
		bool m_bPlayMylingFound = true;
		/// <summary>
		/// Set in OnPageUpdate when the myling is touched and cleared by OnPageShow; while it is
		/// true, OnPageTransitionUpdate keeps the touch zone following the myling.
		/// </summary>
		bool m_bCaughtMyling;
		SGGameUtils.SGGameObject m_hHeaderImage;
		SGGameUtils.SGGameObject m_hMyling;
		SGGameUtils.SGGameObject m_hMylingHole;
		/// <summary>
		/// Scratch data that the idle animation overwrites each update before the myling's base
		/// position and scale are combined into it.
		/// </summary>
		SGGameUtils.SGTransitionData m_hMylingTransitionData;
		SGGameUtils.SGTransitionAnimation2D m_hMylingTransitionAnimation2D;
		/// <summary>
		/// Set once from the length of the blood mesh collection, so every blood loop depends on
		/// what that collection holds.
		/// </summary>
		readonly int m_nBloodCount;
		SGGameUtils.SGGameObject[] m_hBloodArray;
		SGGameUI.SGTextRect[] m_hFactTextArray;
		SGGameUI.SGTextRect[] m_hRandomLetterArray;

		//---------------------------------
		// public function(s)
		public SGEncyclopediaMylingPage(
			int nID,
			SGGameUtils.SGGameObject hParent
			)
		{
			m_hParent = hParent;

			// The header is created disabled and only becomes visible in OnPageShow.
			m_hHeaderImage = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_COMPANION);
			m_hHeaderImage.hGameObject.name = "content";
			m_hHeaderImage.hTransform.parent = m_hParent.hTransform;
			m_hHeaderImage.hGameObject.layer = 8;
			// The chained assignment keeps the transform, transition data and initial position in
			// step; scrolling and OnPageShow rebuild positions from vTransitionInitialPos.
			m_hHeaderImage.hTransform.localPosition 
				= m_hHeaderImage.hTransitionData.vPosition
				= m_hHeaderImage.vTransitionInitialPos
				= new Vector3(0.0f, -160.0f, 0.0f);
			m_hHeaderImage.hTransform.localScale 
				= m_hHeaderImage.hTransitionData.vScale
				= m_hHeaderImage.vTransitionInitialScale
				= new Vector3(320.0f, 320.0f, 1.0f);
			m_hHeaderImage.hRenderer.enabled = false;
			GameUtils.GameObjectHandler.SetPolygonUV(m_hHeaderImage.hMesh, 0.3125f, 0.3125f, 0.015625f, 0.34375f);

			m_hFactTextArray = new SGGameUI.SGTextRect[FACTTEXT_COUNT];
			float fOrigTextRectOffsetX = m_hParent.hTransitionData.vPosition.x;
			float fOrigTextRectOffsetY = m_hParent.hTransitionData.vPosition.y-340.0f;
			// Name and description strings are read as consecutive localization IDs, so nID 1
			// gives the first FACTNAME and FACTDESC entries and nID 3 the third.
			int nNameIndex = nID-1;
			// factname
			m_hFactTextArray[0] = new SGGameUI.SGTextRect();
			m_hFactTextArray[0].Init(fOrigTextRectOffsetX, fOrigTextRectOffsetY, -1, 0, 16, TextAnchor.UpperCenter, TextAlignment.Center, Color.white);
			m_hFactTextArray[0].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTNAME_01)+nNameIndex]);
			// Layout runs downward from parent y - 340: the name sits there, the description 24
			// lower, and the list 40 lower again, at parent y - 404.
			fOrigTextRectOffsetY -= 24.0f;
			// factdescription
			m_hFactTextArray[1] = new SGGameUI.SGTextRect();
			m_hFactTextArray[1].Init(fOrigTextRectOffsetX, fOrigTextRectOffsetY, -1, 0, 12, TextAnchor.UpperCenter, TextAlignment.Center, Color.white);
			m_hFactTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTDESC_01)+nNameIndex]);
			fOrigTextRectOffsetY -= 40.0f;
			// factlist
			for(int nFactTextIndex = 2; nFactTextIndex < FACTTEXT_COUNT; ++nFactTextIndex)
			{
				m_hFactTextArray[nFactTextIndex] = new SGGameUI.SGTextRect();
				// List texts are 400 wide and left-aligned, starting 200 left of the parent's x,
				// so they are centered on it.
				m_hFactTextArray[nFactTextIndex].Init(fOrigTextRectOffsetX-200.0f, fOrigTextRectOffsetY, 400, 0, 12, TextAnchor.UpperLeft, TextAlignment.Left, Color.white);
				// Indexes 2 to 7 take the six consecutive IDs from FACTTEXT_04_BLOOD_01 onward;
				// OnPageShow later replaces the text of index 2 in both branches.
				m_hFactTextArray[nFactTextIndex].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_01)+(nFactTextIndex-2)]);
			}

			// setup shared properties
			for(int nFactTextIndex = 0; nFactTextIndex < FACTTEXT_COUNT; ++nFactTextIndex)
			{
				// All eight texts share the render layer, color value and depth, so they draw
				// together with the page's other layer-8 objects.
				m_hFactTextArray[nFactTextIndex].SetCustomRenderLayer(8);
				m_hFactTextArray[nFactTextIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
				m_hFactTextArray[nFactTextIndex].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			}

			m_hRandomLetterArray = new SGGameUI.SGTextRect[RANDOMLETTER_COUNT];
			for(int nRandomLetterIndex = 0; nRandomLetterIndex < RANDOMLETTER_COUNT; ++nRandomLetterIndex)
			{
				m_hRandomLetterArray[nRandomLetterIndex] = new SGGameUI.SGTextRect();
				// Each letter gets a random integer from -180 to 179 as its fourth Init argument,
				// drawn once at construction.
				m_hRandomLetterArray[nRandomLetterIndex].Init(0.0f, 0.0f, -1, UnityEngine.Random.Range(-180, 180), 12, TextAnchor.MiddleCenter, TextAlignment.Center, Color.white);
				// Random.Range with int bounds excludes the maximum, so 97 + 0..25 gives a
				// lowercase letter from a to z.
				m_hRandomLetterArray[nRandomLetterIndex].SetText(Convert.ToChar(97+UnityEngine.Random.Range(0, 26)).ToString());
				m_hRandomLetterArray[nRandomLetterIndex].SetCustomRenderLayer(8);
				m_hRandomLetterArray[nRandomLetterIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
				m_hRandomLetterArray[nRandomLetterIndex].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
			}
			m_hRandomLetterArray[0].SetPosition(-190.0f, -755.0f);
			m_hRandomLetterArray[1].SetPosition(70.0f, -590.0f);
			m_hRandomLetterArray[2].SetPosition(-150.0f, -355.0f);
			m_hRandomLetterArray[3].SetPosition(-80.0f, -775.0f);
			m_hRandomLetterArray[4].SetPosition(-160.0f, -795.0f);
			m_hRandomLetterArray[5].SetPosition(-160.0f, -895.0f);
			m_hRandomLetterArray[6].SetPosition(130.0f, -450.0f);
			m_hRandomLetterArray[7].SetPosition(140.0f, -865.0f);
			m_hRandomLetterArray[8].SetPosition(60.0f, -900.0f);
			m_hRandomLetterArray[9].SetPosition(20.0f, -860.0f);
			m_hRandomLetterArray[10].SetPosition(-70.0f, -915.0f);
			m_hRandomLetterArray[11].SetPosition(-100.0f, -945.0f);
			m_hRandomLetterArray[12].SetPosition(-170.0f, -980.0f);
			m_hRandomLetterArray[13].SetPosition(-140.0f, -1020.0f);

			m_hMylingTransitionData = new SGGameUtils.SGTransitionData();
			// The idle animation feeds OnPageUpdate with offsets and scale factors rather than
			// absolute values.
			m_hMylingTransitionAnimation2D = GameUtils.CreateSGTransitionAnimation2DViaResource("myling", "idle");
			m_hMyling = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+12);
			m_hMyling.hGameObject.name = "myling";
			m_hMyling.hTransform.parent = m_hParent.hTransform;
			m_hMyling.hGameObject.layer = 8;
			m_hMyling.hTransform.localPosition 
				= m_hMyling.hTransitionData.vPosition
				= m_hMyling.vTransitionInitialPos
				= new Vector3(0.0f, -1184.0f, -0.1f);
			m_hMyling.hTransform.localScale 
				= m_hMyling.hTransitionData.vScale
				= m_hMyling.vTransitionInitialScale
				= new Vector3(96.0f, 128.0f, 1.0f);
			m_hMyling.hRenderer.enabled = false;
			// The U offset here matches frame 0 of the six-frame strip that OnPageUpdate steps
			// through.
			GameUtils.GameObjectHandler.SetPolygonUV(m_hMyling.hMesh, 0.09375f, 0.125f, 0.0f, 9*0.03125f);

			m_hMylingHole = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_MAP);
			m_hMylingHole.hGameObject.name = "hole";
			m_hMylingHole.hTransform.parent = m_hParent.hTransform;
			m_hMylingHole.hGameObject.layer = 8;
			m_hMylingHole.hTransform.localPosition 
				= m_hMylingHole.hTransitionData.vPosition
				= m_hMylingHole.vTransitionInitialPos
				= new Vector3(0.0f, -1136.0f, 0.0f);
			m_hMylingHole.hTransform.localScale 
				= m_hMylingHole.hTransitionData.vScale
				= m_hMylingHole.vTransitionInitialScale
				= new Vector3(288.0f, 352.0f, 1.0f);
			m_hMylingHole.hRenderer.enabled = false;
			GameUtils.GameObjectHandler.SetPolygonUV(m_hMylingHole.hMesh, 0.28125f, 0.34375f, 23*0.03125f, 0.0f);

			// Blood objects come from a mesh collection, so their count is not fixed in this code;
			// all of them start hidden.
			m_hBloodArray = GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("companion_blood", "blood", ref MATERIAL_INDEX_TABLE, MATERIAL_RESOURCE_PREFIX);
			m_nBloodCount = m_hBloodArray.Length;
			for(int nBloodIndex = 0; nBloodIndex < m_nBloodCount; ++nBloodIndex)
			{
				m_hBloodArray[nBloodIndex].hGameObject.name = "blood";
				m_hBloodArray[nBloodIndex].hTransform.parent = m_hParent.hTransform;
				m_hBloodArray[nBloodIndex].hGameObject.layer = 8;
				m_hBloodArray[nBloodIndex].hRenderer.enabled = false;
			}
		}

		public override void Reset()
		{
			// Every text of all eight is hidden, whatever m_nFactTextCount was, so nothing from
			// the tears layout is left visible.
			base.Reset();

			m_hHeaderImage.hRenderer.enabled = false;
			for(int nFactTextIndex = 0; nFactTextIndex < FACTTEXT_COUNT; ++nFactTextIndex)
			{
				m_hFactTextArray[nFactTextIndex].Hide();
			}
			for(int nRandomLetterIndex = 0; nRandomLetterIndex < RANDOMLETTER_COUNT; ++nRandomLetterIndex)
			{
				m_hRandomLetterArray[nRandomLetterIndex].Hide();
			}

			m_hMyling.hRenderer.enabled = false;
			m_hMylingHole.hRenderer.enabled = false;
			for(int nBloodIndex = 0; nBloodIndex < m_nBloodCount; ++nBloodIndex)
			{
				m_hBloodArray[nBloodIndex].hRenderer.enabled = false;
			}
		}

		public override void OnPageShow()
		{
			m_hHeaderImage.hRenderer.enabled = true;
			// Position and rotation are restored first, which removes the 2 degree tilt and any
			// scroll offset left over from a previous showing.
			m_hHeaderImage.hTransitionData.vPosition = m_hHeaderImage.vTransitionInitialPos;
			m_hHeaderImage.hTransform.localPosition = m_hHeaderImage.hTransitionData.vPosition;
 			m_hHeaderImage.hTransform.localRotation = Quaternion.identity;
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHeaderImage, 0.0f);

			float fOrigTextRectOffsetX = m_hParent.hTransitionData.vPosition.x;
			float fOrigTextRectOffsetY = m_hParent.hTransitionData.vPosition.y-340.0f;

			// init texts
			for(int nFactTextIndex = 0; nFactTextIndex < FACTTEXT_COUNT; ++nFactTextIndex)
			{
				// Swipe offset and rotation are cleared on all eight texts, because the tears
				// branch tilts them and the plain branch does not.
				m_hFactTextArray[nFactTextIndex].SetSwipeOffsetY(0.0f);
				m_hFactTextArray[nFactTextIndex].SetTextRotation(0.0f);
			}
			// Only the name, description and detail are shown unless the tears branch raises this
			// to 8; the show, fade and scroll loops all stop at this count.
			m_nFactTextCount = 3;

			// factname
			m_hFactTextArray[0].SetPositionY(fOrigTextRectOffsetY);
			// factdescription
			m_hFactTextArray[1].SetPosition(0.0f, fOrigTextRectOffsetY-=24.0f);
			// factdetail
			m_hFactTextArray[2].SetPositionY(fOrigTextRectOffsetY-=40.0f);

			// The myling itself appears only while it has not been returned, but the hole, letters
			// and blood appear whenever the tears are visible.
			if(GameLogic.EpisodeHandler.IsMylingTearsVisible())
			{
				if(!GameLogic.EpisodeHandler.IsCompanionMylingReturned())
				{
					m_bCaughtMyling = false;
					// The zone index is fetched only on the first showing and reused afterwards.
					if(m_nMylingSpecialZoneIndex == -1)
					{
						m_nMylingSpecialZoneIndex = GameLogic.EpisodeHandler.GetCompanionMylingSpecialZoneIndex();
					}
					m_hMyling.hRenderer.enabled = true;
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMyling, 0.0f);
				}

				m_hMylingHole.hRenderer.enabled = true;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMylingHole, 0.0f);

				for(int nRandomLetterIndex = 0; nRandomLetterIndex < RANDOMLETTER_COUNT; ++nRandomLetterIndex)
				{
					m_hRandomLetterArray[nRandomLetterIndex].Show();
					m_hRandomLetterArray[nRandomLetterIndex].SetTextAlphaColor(0.0f);
				}

				for(int nBloodIndex = 0; nBloodIndex < m_nBloodCount; ++nBloodIndex)
				{
					m_hBloodArray[nBloodIndex].hRenderer.enabled = true;
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBloodArray[nBloodIndex], 0.0f);
				}

				m_hHeaderImage.hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 2.0f);

				// All eight texts are used here: index 2 switches to the first blood text, and
				// indexes 2 to 7 become a stacked list.
				m_nFactTextCount = 8;
				m_hFactTextArray[0].SetTextRotation(2.0f);
				m_hFactTextArray[1].SetTextRotation(-4.0f);
				m_hFactTextArray[1].SetPosition(8.0f, m_hFactTextArray[1].GetPositionY()-10.0f);
				m_hFactTextArray[2].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTTEXT_04_BLOOD_01)]);
				// Each entry is placed at the running y, which then drops by that entry's height
				// plus 16, e.g. heights 30 and 20 put entries at -404, -450 and -486.
				for(int nFactTextIndex = 2; nFactTextIndex < FACTTEXT_COUNT; ++nFactTextIndex)
				{
					m_hFactTextArray[nFactTextIndex].SetPositionY(fOrigTextRectOffsetY);
					fOrigTextRectOffsetY -= m_hFactTextArray[nFactTextIndex].GetTextWorldHeight();
					fOrigTextRectOffsetY -= 16.0f;
				}
				m_hFactTextArray[2].SetTextRotation(-1.0f);
				m_hFactTextArray[3].SetTextRotation(-2.0f);
				m_hFactTextArray[4].SetTextRotation(3.0f);
				m_hFactTextArray[5].SetTextRotation(-3.0f);
				m_hFactTextArray[6].SetTextRotation(-4.0f);
				m_hFactTextArray[7].SetTextRotation(3.0f);
				// These extra drops apply only to each text's own position and do not move the
				// texts below it.
				m_hFactTextArray[4].SetPositionY(m_hFactTextArray[4].GetPositionY() - 30.0f);
				m_hFactTextArray[5].SetPositionY(m_hFactTextArray[5].GetPositionY() - 40.0f);
				m_hFactTextArray[6].SetPositionY(m_hFactTextArray[6].GetPositionY() - 50.0f);
				m_hFactTextArray[7].SetPositionY(m_hFactTextArray[7].GetPositionY() - 100.0f);
				// 320 more units are added to the scroll length so the page can scroll down to the
				// myling and hole area.
				fOrigTextRectOffsetY -= 320.0f;
			}
			else
			{
				m_hFactTextArray[2].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTTEXT_04)]);
				// In the plain layout the running y ends one detail-text height plus 16 below
				// -404.
				fOrigTextRectOffsetY -= m_hFactTextArray[2].GetTextWorldHeight();
				fOrigTextRectOffsetY -= 16.0f;
			}

			// show texts
			for(int nFactTextIndex = 0; nFactTextIndex < m_nFactTextCount; ++nFactTextIndex)
			{
				m_hFactTextArray[nFactTextIndex].Show();
				m_hFactTextArray[nFactTextIndex].SetTextAlphaColor(0.0f);
			}

			// Scroll length is the distance from the parent to the last y plus 50: with the parent
			// at y 0 and a detail 60 high, |0 - (-480)| + 50 = 530.
			float fTotalScrollDuration = Mathf.Abs((m_hParent.hTransitionData.vPosition.y-fOrigTextRectOffsetY))+50.0f;
			SetupPageScroll(fTotalScrollDuration);

			base.OnPageShow();
		}

		public override void OnPageTransitionUpdate(float fInterpolator)
		{
			base.OnPageTransitionUpdate(fInterpolator);

			// Only the m_nFactTextCount texts that are shown get faded; hidden ones keep alpha 0.
			for(int nFactTextIndex = 0; nFactTextIndex < m_nFactTextCount; ++nFactTextIndex)
			{
				m_hFactTextArray[nFactTextIndex].SetTextAlphaColor(fInterpolator);
			}
			GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hHeaderImage, fInterpolator);

			if(GameLogic.EpisodeHandler.IsMylingTearsVisible())
			{
				for(int nRandomLetterIndex = 0; nRandomLetterIndex < RANDOMLETTER_COUNT; ++nRandomLetterIndex)
				{
					m_hRandomLetterArray[nRandomLetterIndex].SetTextAlphaColor(fInterpolator);
				}
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMylingHole, fInterpolator);
				for(int nBloodIndex = 0; nBloodIndex < m_nBloodCount; ++nBloodIndex)
				{
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBloodArray[nBloodIndex], fInterpolator);
				}
				if(!GameLogic.EpisodeHandler.IsCompanionMylingReturned())
				{
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hMyling, fInterpolator);
					if(m_bCaughtMyling)
					{
						// After a catch this keeps the touch zone on the myling's current screen
						// position during transitions, with a radius of 48 scaled by
						// INPUTZONE_SCALER.
						GameUtils.InputHandler.UpdateSpecialZoneRadial(m_nMylingSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX(m_hMyling.hTransform.position.x), GameLogic.ConvertWorldPosYToNormScreenPosY(m_hMyling.hTransform.position.y), 48.0f * DeviceSpecific.INPUTZONE_SCALER);
					}
				}
			}
		}

		//---------------------------------
		// private function(s)
		protected override void OnPageScroll(float fContentOffset, float fContentDeltaOffset, bool bOnPageShow)
		{
			base.OnPageScroll(fContentOffset, fContentDeltaOffset, bOnPageShow);
			
			// Each object is rebuilt from its stored initial y plus the offset, so repeated calls
			// never accumulate.
			m_hHeaderImage.hTransitionData.vPosition.y = m_hHeaderImage.vTransitionInitialPos.y + fContentOffset;
			m_hHeaderImage.hTransform.localPosition = m_hHeaderImage.hTransitionData.vPosition;

			for(int nFactTextIndex = 0; nFactTextIndex < m_nFactTextCount; ++nFactTextIndex)
			{
				m_hFactTextArray[nFactTextIndex].SetSwipeOffsetY(fContentOffset);
			}
			for(int nRandomLetterIndex = 0; nRandomLetterIndex < RANDOMLETTER_COUNT; ++nRandomLetterIndex)
			{
				m_hRandomLetterArray[nRandomLetterIndex].SetSwipeOffsetY(fContentOffset);
			}

			// This sets the base position that OnPageUpdate adds the idle animation to, so the
			// animated myling follows the scroll.
			m_hMyling.hTransitionData.vPosition.y = m_hMyling.vTransitionInitialPos.y + fContentOffset;
			m_hMyling.hTransform.localPosition = m_hMyling.hTransitionData.vPosition;

			m_hMylingHole.hTransitionData.vPosition.y = m_hMylingHole.vTransitionInitialPos.y + fContentOffset;
			m_hMylingHole.hTransform.localPosition = m_hMylingHole.hTransitionData.vPosition;

			for(int nBloodIndex = 0; nBloodIndex < m_nBloodCount; ++nBloodIndex)
			{
				m_hBloodArray[nBloodIndex].hTransitionData.vPosition.y = m_hBloodArray[nBloodIndex].vTransitionInitialPos.y + fContentOffset;
				m_hBloodArray[nBloodIndex].hTransform.localPosition = m_hBloodArray[nBloodIndex].hTransitionData.vPosition;
			}
		}

		public override void OnPageUpdate(
			float fDeltaTime,
			bool bTouchInProgress,
			float fInputWorldPosX,
			float fInputWorldPosY,
			out int nUserData
			)
		{
			base.OnPageUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY, out nUserData);

			if(GameLogic.EpisodeHandler.IsMylingTearsVisible() && !GameLogic.EpisodeHandler.IsCompanionMylingReturned())
			{
				// The frame advances every 0.125 seconds and cycles through 6 frames: at Time.time
				// 1.0, 8 % 6 gives frame 2 and a U offset of 0.1875.
				int nMylingFrame = (int)(Time.time/0.125f)%6;
				GameUtils.GameObjectHandler.SetPolygonUV(m_hMyling.hMesh, 0.09375f, 0.125f, nMylingFrame*(0.09375f), 9*(0.03125f));

				// The animation's position is taken as an offset from the myling's base position,
				// its z is replaced by the base z, and its scale multiplies the base scale.
				m_hMylingTransitionAnimation2D.ApplyValues(Time.time, m_hMylingTransitionData, true);
 				m_hMylingTransitionData.vPosition.x += m_hMyling.hTransitionData.vPosition.x;
 				m_hMylingTransitionData.vPosition.y += m_hMyling.hTransitionData.vPosition.y;
   				m_hMylingTransitionData.vPosition.z  = m_hMyling.hTransitionData.vPosition.z;
				m_hMylingTransitionData.vScale.x *= m_hMyling.hTransitionData.vScale.x;
				m_hMylingTransitionData.vScale.y *= m_hMyling.hTransitionData.vScale.y;
				m_hMyling.hTransform.localScale = m_hMylingTransitionData.vScale;
				m_hMyling.hTransform.localPosition = m_hMylingTransitionData.vPosition;
				m_hMyling.hTransform.localRotation = m_hMylingTransitionData.qRotation;

				float fColorRoundDelta;
				Vector3 vMyWorldPosition = m_hMyling.hTransform.position;

				// Brightness ramps over the 96 units below y = -GAMEVIEW_HEIGHT/2: 96 units below
				// that line the factor is 0 and the vertex color is 0.2; at the line it is 1 and
				// the color is 1.0.
				fColorRoundDelta = Mathf.Clamp01((vMyWorldPosition.y+DeviceSpecific.GAMEVIEW_HEIGHT*0.5f+96.0f)/96.0f);
				GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hMyling, 0.2f+fColorRoundDelta*0.8f);

				// The zone is moved every update, before the touch test below, so the test uses
				// the myling's current position.
				GameUtils.InputHandler.UpdateSpecialZoneRadial(m_nMylingSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX(m_hMyling.hTransform.position.x), GameLogic.ConvertWorldPosYToNormScreenPosY(m_hMyling.hTransform.position.y), 48.0f * DeviceSpecific.INPUTZONE_SCALER);
				// Found-sound, catch and cursor handling run only once the myling's world y is
				// above -GAMEVIEW_HEIGHT/2.
				if(vMyWorldPosition.y > -DeviceSpecific.GAMEVIEW_HEIGHT*0.5f)
				{
					if(m_bPlayMylingFound)
					{
						m_bPlayMylingFound = false;
						GameLogic.PlayGameAudio(SFX_COMPANION_MYLING_FOUND, false);
					}
					// A touch in the zone reports the catch with the myling's world position;
					// otherwise a hover over the zone only asks for the interactive cursor.
					if(GameUtils.InputHandler.IsSpecialTouchWithinSpecialZone(8, m_nMylingSpecialZoneIndex))
					{
						m_bCaughtMyling = true;
						GameLogic.EpisodeHandler.CatchMylingInCompanion(m_hMyling.hTransform.position.x, m_hMyling.hTransform.position.y);
						// nUserData is set to 999 only on a catch; in every other case it keeps
						// the value that base.OnPageUpdate wrote.
						nUserData = 999;
					}
					else if(GameUtils.InputHandler.IsMouseOverSpecialTouch(8))
					{
						GameLogic.RequestInteractiveCursor();
					}
				}
			}
		}
	}

    public partial class SGJournalMenu : SGCompanionMenu
    {
		//---------------------------------
		// constant(s)
		const float PAGE_SWITCH_TOTALTIME = 0.4f;
		/// <summary>
		/// Number of note entries; it is also the exclusive upper bound that IsButtonEnabled uses
		/// to disable the next button.
		/// </summary>
		public const int NOTE_ENTRY_COUNT = 95;
		/// <summary>
		/// Page IDs are also indexes into m_hPageArray, so they must stay 0 to PAGEID_COUNT-1.
		/// </summary>
		const int PAGEID_LOGIN = 0;
		const int PAGEID_SELECT = 1;
		const int PAGEID_NOTES_01 = 2;
		const int PAGEID_NOTES_02 = 3;
		const int PAGEID_COUNT = 4;
		/// <summary>
		/// Button IDs are indexes into m_hButtonArray and m_hButtonAlpha.
		/// </summary>
		const int BTN_PREV = 0;
		const int BTN_SELECT = 1;
		const int BTN_NEXT = 2;
		const int BTN_COUNT = 3;

		//---------------------------------
		// private attribute(s)
		int m_nActivePageID = -1;
		int m_nRequestedPageID = -1;
		/// <summary>
		/// -1 means no note entry is selected; IsButtonEnabled then allows both prev and next.
		/// </summary>
		int m_nCurrentNoteEntryIndex = -1;
		int m_nHighlightIndex = -1;
		float m_fSwitchPageTimer;
		float m_fTimeSinceHighlightChange;
		bool m_bSwitchPageInProgress;
		SGCompanionContentPage[] m_hPageArray;
		float[] m_hButtonAlpha;
		SGGameUtils.SGGameObject[] m_hButtonArray;
		SGJournalNoteEntry[] m_hNoteEntryDataArray;

        //---------------------------------
        // public function(s)
		public SGJournalMenu()
		{
		}

        public SGJournalMenu(int nID) : base(nID)
		{
			m_hMenuTitle.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_JOURNAL]);

			// pages
			m_hPageArray = new SGCompanionContentPage[PAGEID_COUNT];
			// All four pages share the menu's parent transform, so their objects move with the
			// menu.
			m_hPageArray[PAGEID_LOGIN] = new SGJournalLogin(PAGEID_LOGIN, m_hParent);
			m_hPageArray[PAGEID_SELECT] = new SGJournalSelect(PAGEID_SELECT, m_hParent);
			m_hPageArray[PAGEID_NOTES_01] = new SGJournalNotePage(PAGEID_NOTES_01, m_hParent);
			m_hPageArray[PAGEID_NOTES_02] = new SGJournalNotePage(PAGEID_NOTES_02, m_hParent);

			// note item data
			m_hNoteEntryDataArray = new SGJournalNoteEntry[NOTE_ENTRY_COUNT];
			for(int nNoteEntryIndex = 0; nNoteEntryIndex < NOTE_ENTRY_COUNT; ++nNoteEntryIndex)
			{
				// Entry i reads localization ID NOTES_ENTRY_01 + i, which assumes the 95 IDs are
				// consecutive; each header text is passed to the select page at the same index.
				m_hNoteEntryDataArray[nNoteEntryIndex] = new SGJournalNoteEntry(SGLocalization.GetUID(SGLocalization.SGT_JOURNAL_NOTES_ENTRY_01)+nNoteEntryIndex);
				((SGJournalSelect)m_hPageArray[PAGEID_SELECT]).SetNoteEntryHeaderText(nNoteEntryIndex, m_hNoteEntryDataArray[nNoteEntryIndex].GetHeaderText());
			}

			// buttons
			m_hButtonAlpha = new float[BTN_COUNT];
			m_hButtonArray = new SGGameUtils.SGGameObject[BTN_COUNT];
			for(int nButtonIndex = 0; nButtonIndex < BTN_COUNT; ++nButtonIndex)
			{
				// With BTN_COUNT 3, i % 3 equals i, so the buttons sit at x -30, 0 and 30 in order
				// prev, select, next, all at y 52.
				float fButtonWorldPosX = -30.0f + (nButtonIndex%BTN_COUNT) * 30.0f;
				float fButtonWorldPosY = 52.0f;

				m_hButtonArray[nButtonIndex] = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX+SCENEMATERIAL_UI);
				m_hButtonArray[nButtonIndex].hGameObject.name = "btn"+nButtonIndex;
				m_hButtonArray[nButtonIndex].hTransform.parent = m_hParent.hTransform;
				m_hButtonArray[nButtonIndex].hGameObject.layer = 8;
				m_hButtonArray[nButtonIndex].hTransform.localPosition 
					= m_hButtonArray[nButtonIndex].hTransitionData.vPosition 
					= m_hButtonArray[nButtonIndex].vTransitionInitialPos 
					= new Vector3(fButtonWorldPosX, fButtonWorldPosY, -0.2f);
				m_hButtonArray[nButtonIndex].hTransform.localScale 
					= m_hButtonArray[nButtonIndex].hTransitionData.vScale
					= m_hButtonArray[nButtonIndex].vTransitionInitialScale
					= new Vector3(32.0f, 32.0f, 1.0f);
				m_hButtonArray[nButtonIndex].hRenderer.enabled = false;
			}
			GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[BTN_PREV].hMesh, 2*0.015625f, 2*0.015625f, 2*0.015625f, 60*0.015625f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[BTN_NEXT].hMesh, -2*0.015625f, 2*0.015625f, 4*0.015625f, 60*0.015625f);
			GameUtils.GameObjectHandler.SetPolygonUV(m_hButtonArray[BTN_SELECT].hMesh, 2*0.015625f, 2*0.015625f, 4*0.015625f, 60*0.015625f);
		}

		public override void Reset()
		{
			base.Reset();

			m_nActivePageID = -1;
			m_nCurrentNoteEntryIndex = -1;
			// Every page is reset, not only the active one, so no page keeps leftover visible
			// objects.
			for(int nPageIndex = 0; nPageIndex < PAGEID_COUNT; ++nPageIndex)
			{
				m_hPageArray[nPageIndex].Reset();
			}

			for(int nButtonIndex = 0; nButtonIndex < BTN_COUNT; ++nButtonIndex)
			{
				m_hButtonArray[nButtonIndex].hRenderer.enabled = false;
			}
		}

		public override void OnMenuShow()
		{
			base.OnMenuShow();

			m_nHighlightIndex = -1;
			m_fTimeSinceHighlightChange = 0.0f;

			// load login page
			if(((SGJournalLogin)m_hPageArray[PAGEID_LOGIN]).IsLoggedIn())
			{
				m_nActivePageID = PAGEID_SELECT;
			}
			else
			{
				m_nActivePageID = PAGEID_LOGIN;
			}
			// Logged-in players skip the login page and start on the selection page; the chosen
			// page is shown at alpha 0, ready for the transition to fade it in.
			m_hPageArray[m_nActivePageID].OnPageShow();

			for(int nButtonIndex = 0; nButtonIndex < BTN_COUNT; ++nButtonIndex)
			{
				// Each button's alpha factor starts at 0, and its scale is reset to the initial 32
				// by 32.
				m_hButtonAlpha[nButtonIndex] = 0.0f;
				m_hButtonArray[nButtonIndex].hRenderer.enabled = true;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[nButtonIndex], 0.0f);
				m_hButtonArray[nButtonIndex].hTransitionData.vScale = m_hButtonArray[nButtonIndex].vTransitionInitialScale;
				m_hButtonArray[nButtonIndex].hTransform.localScale = m_hButtonArray[nButtonIndex].hTransitionData.vScale;
			}
		}

		/// <summary>
		/// Returns false for an index outside 0 to 2, for prev on entry 0 and for next on entry 94;
		/// select is always enabled.
		/// </summary>
		private bool IsButtonEnabled(int nIndex)
		{
			if(nIndex < 0 || nIndex >= BTN_COUNT)
			{
				return false;
			}

			if((nIndex == BTN_PREV && m_nCurrentNoteEntryIndex == 0)
				|| (nIndex == BTN_NEXT && m_nCurrentNoteEntryIndex == (NOTE_ENTRY_COUNT-1)))
			{
				return false;
			}

			return true;
		}

		public override void OnMenuTransitionUpdate(bool bShow, float fInterpolator)
		{
			base.OnMenuTransitionUpdate(bShow, fInterpolator);

			// Showing passes the interpolator through unchanged; hiding remaps it so 1 gives 1,
			// 0.875 gives 0.5 and anything at or below 0.75 gives 0.
			float fPageTransitionInterpolator = bShow ? fInterpolator : Mathf.Clamp01((fInterpolator-0.75f)/0.25f) ;
			m_hPageArray[m_nActivePageID].OnPageTransitionUpdate(fPageTransitionInterpolator);

			for(int nButtonIndex = 0; nButtonIndex < BTN_COUNT; ++nButtonIndex)
			{
				// Each button's stored alpha factor scales the fade, so a button whose factor is 0
				// stays transparent whatever the interpolator is.
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[nButtonIndex], (fInterpolator)*m_hButtonAlpha[nButtonIndex]);
			}
		}
    }
}
