/*
 * Builds one fact page of the companion encyclopedia: a hidden header image whose texture region
 * is picked by nID, and three stacked text rects (name, short description, body) whose strings
 * come from localization entries offset by nID. The measured height of that stack sets the page's
 * scroll range through SetupPageScroll. Reset hides every element again.
 */
using UnityEngine;
using SGGameObject = SGGameUtils.SGGameObject;

public partial class SGGameLogic
{
public partial class SGEncyclopediaFactPage : SGCompanionContentPage
{
	const int FACTTEXT_COUNT = 3;

	SGGameUI.SGTextRect[] m_hFactTextArray;

	SGGameObject m_hHeaderImage;

	public SGEncyclopediaFactPage(int nID, SGGameObject hParent)
	{
		m_hParent = hParent;

		// The header is created hidden, 160 below the parent origin and 320 square, on layer 8
		// like the text rects below.
		m_hHeaderImage = GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_COMPANION);
		m_hHeaderImage.hGameObject.name = "content";
		m_hHeaderImage.hTransform.parent = m_hParent.hTransform;
		m_hHeaderImage.hGameObject.layer = 8;
		m_hHeaderImage.hTransform.localPosition = m_hHeaderImage.hTransitionData.vPosition = m_hHeaderImage.vTransitionInitialPos = new Vector3(0f, -160f, 0f);
		m_hHeaderImage.hTransform.localScale = m_hHeaderImage.hTransitionData.vScale = m_hHeaderImage.vTransitionInitialScale =  new Vector3(320f, 320f, 1f); 
		m_hHeaderImage.hRenderer.enabled = false;

		// Only IDs 1 to 6 choose a texture region; any other ID keeps the mesh's default UVs.
		switch (nID)
		{
			case 1: GameUtils.GameObjectHandler.SetPolygonUV(m_hHeaderImage.hMesh, 0.3125f, 0.3125f, 0.015625f, 0.671875f); break;
			case 2: GameUtils.GameObjectHandler.SetPolygonUV(m_hHeaderImage.hMesh, 0.3125f, 0.3125f, 0.34375f, 0.671875f); break;
			case 3: GameUtils.GameObjectHandler.SetPolygonUV(m_hHeaderImage.hMesh, 0.3125f, 0.3125f, 0.671875f, 0.671875f); break;
			case 4: GameUtils.GameObjectHandler.SetPolygonUV(m_hHeaderImage.hMesh, 0.3125f, 0.3125f, 0.015625f, 0.34375f); break;
			case 5: GameUtils.GameObjectHandler.SetPolygonUV(m_hHeaderImage.hMesh, 0.3125f, 0.3125f, 0.34375f, 0.34375f); break;
			case 6: GameUtils.GameObjectHandler.SetPolygonUV(m_hHeaderImage.hMesh, 0.3125f, 0.3125f, 0.671875f, 0.34375f); break;
		}

		m_hFactTextArray = new SGGameUI.SGTextRect[FACTTEXT_COUNT];

		float fTextWorldPosX = m_hParent.hTransitionData.vPosition.x;
		float fTextWorldPosY = m_hParent.hTransitionData.vPosition.y - 340f;
		// Relies on each fact kind's localization entries being consecutive: nID 3 gives offset 2,
		// so the name is the FACTNAME_01 entry plus 2.
		int stableIDOffset = nID - 1; // stableIDs start with 1, idxs witht 0

		m_hFactTextArray[0] = new SGGameUI.SGTextRect();
		m_hFactTextArray[0].Init(fTextWorldPosX, fTextWorldPosY, -1, 0, 16, TextAnchor.UpperCenter, TextAlignment.Center, Color.white);
		m_hFactTextArray[0].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTNAME_01) + stableIDOffset]);

		// Each line sits a fixed step below the previous one: the name at parent y − 340, the
		// description 24 lower, the body 40 lower still.
		fTextWorldPosY -= 24f;
		m_hFactTextArray[1] = new SGGameUI.SGTextRect();
		m_hFactTextArray[1].Init(fTextWorldPosX, fTextWorldPosY, -1, 0, 12, TextAnchor.UpperCenter, TextAlignment.Center, Color.white);
		m_hFactTextArray[1].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTDESC_01) + stableIDOffset]);

		fTextWorldPosY -= 40f;
		m_hFactTextArray[2] = new SGGameUI.SGTextRect();
		// The body is left-aligned, starting 200 left of the parent's x, with 400 passed where the
		// headings pass -1.
		m_hFactTextArray[2].Init(fTextWorldPosX - 200f, fTextWorldPosY, 400, 0, 12, TextAnchor.UpperLeft, TextAlignment.Left, Color.white);
		m_hFactTextArray[2].SetText(SGLocalization.TEXT[SGLocalization.GetUID(SGLocalization.SGT_ENCYCLOPEDIA_FACTTEXT_01) + stableIDOffset]);

		// Only the body's measured height is subtracted. For example, parent y 0 and a 200-high
		// body end at −404 − 200 − 16 = −620, giving a scroll length of 670.
		fTextWorldPosY -= m_hFactTextArray[2].GetTextWorldHeight();
		fTextWorldPosY -= 16f;

		for (int i = 0; i < FACTTEXT_COUNT; i++)
		{
			m_hFactTextArray[i].SetCustomRenderLayer(8);
			m_hFactTextArray[i].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
			m_hFactTextArray[i].SetCustomDepth(COMPANION_TEXT_DEFAULT_Z);
		}

		SetupPageScroll(Mathf.Abs(m_hParent.hTransitionData.vPosition.y - fTextWorldPosY) + 50f);
	}

	public override void Reset()
	{
		// After the base reset, hides all three text rects and the header; nothing is destroyed.
		base.Reset();

		for (int i = 0; i < FACTTEXT_COUNT; i++)
			m_hFactTextArray[i].Hide();

		m_hHeaderImage.hRenderer.enabled = false;
	}
}
}
