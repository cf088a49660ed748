/*
 * Builds the whole map menu in one constructor pass. It creates two tooltip text rects, four
 * background strips, the map quad, a pin and its base, twenty highlight quads, twenty mesh
 * colliders found in a "map_raycast" hierarchy, thirteen small "sl" quads, and a table of twenty
 * SGMapPinpointPath entries. Each quad is loaded from a scene material resource, parented under
 * m_hParent, put on layer 8 and hidden. Its position and scale are written at once to the
 * transform, the transition data and the transition initial values, so all three start equal. Path
 * entries read room boundary x values through GameLogic.GetRoomInstance, so those rooms must exist
 * before this menu is built.
 */
using UnityEngine;
using static SGGameUtils;
using static SGGameUI;

public partial class SGGameLogic : MonoBehaviour {
    public partial class SGMapMenu : SGCompanionMenu {
        /// <summary>
        /// Runs after the SGCompanionMenu(nID) base constructor. It reads m_hMenuTitle and
        /// m_hParent without assigning them, so both must already be set when the base call
        /// returns. The array sizes fixed here (4, 20, 20, 20, 20, 13, 13) are the bounds that the
        /// loops and switch statements below rely on.
        /// </summary>
        public SGMapMenu(int nID) : base(nID) {
            this.m_hMenuTitle.SetText(SGLocalization.TEXT[SGLocalization.SGT_MAINMENU_MAP]);

            // Both tooltip rects start at the same point, (0, 246). The header is anchored
            // LowerCenter and the description UpperCenter, so the header text sits above that
            // point and the description below it, meeting at y 246 without overlapping.
            float fX = 0.0f;
            float fY = 246.0f;

            this.m_hHighlightTooltipHeader = new SGTextRect();
            this.m_hHighlightTooltipHeader.Init(
                fX,
                fY,
                -1,
                0,
                16,
                TextAnchor.LowerCenter,
                TextAlignment.Center,
                Color.white);
            // Depth and render layer are set identically on both rects, so header and description
            // draw together. Layer 8 matches the layer given to every visible quad below.
            this.m_hHighlightTooltipHeader.SetCustomDepth(-319.5f);
            this.m_hHighlightTooltipHeader.SetCustomRenderLayer(8);
            this.m_hHighlightTooltipHeader.SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);

            this.m_hHighlightTooltipDesc = new SGTextRect();
            this.m_hHighlightTooltipDesc.Init(
                fX,
                fY,
                -1,
                0,
                12,
                TextAnchor.UpperCenter,
                TextAlignment.Center,
                Color.white);
            this.m_hHighlightTooltipDesc.SetCustomDepth(-319.5f);
            this.m_hHighlightTooltipDesc.SetCustomRenderLayer(8);
            this.m_hHighlightTooltipDesc.SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);

            // Four background strips, in the order their object names give: left, right, top,
            // bottom. The left and right strips sit at x -376 and 376, so they are mirrored about
            // x 0.
            this.m_hPartArray = new SGGameObject[4];

            // All four strips load the UI scene material, while the map, pin, highlight and "sl"
            // pieces load the map material.
            this.m_hPartArray[0] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
            this.m_hPartArray[0].hGameObject.name = "bgleft";
            this.m_hPartArray[0].hTransform.parent = this.m_hParent.hTransform;
            this.m_hPartArray[0].hGameObject.layer = 8;
            // The chained assignment runs right to left. The new Vector3 goes to
            // vTransitionInitialScale, then hTransitionData.vScale, then localScale. Vector3 is a
            // struct, so each field holds its own copy and changing one later does not move the
            // others.
            this.m_hPartArray[0].hTransform.localScale = this.m_hPartArray[0].hTransitionData.vScale = this.m_hPartArray[0].vTransitionInitialScale = new Vector3(48.0f, 384.0f, 1.0f);
            this.m_hPartArray[0].hTransform.localPosition = this.m_hPartArray[0].hTransitionData.vPosition = this.m_hPartArray[0].vTransitionInitialPos = new Vector3(-376.0f, -208.0f, 0.0f);
            // Every quad is hidden when created, and nothing in this constructor enables any of
            // them.
            this.m_hPartArray[0].hRenderer.enabled = false;
            // Read the UV arguments as the highlight loop passes them: width, height, x origin, y
            // origin, each over 1024. Here the width is -0.046875 from an x origin of 0.09375. The
            // right strip uses +0.046875 from 0.046875, so both cover the x span 0.046875 to
            // 0.09375, in opposite directions.
            SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hPartArray[0].hMesh, -0.046875f, 0.015625f, 0.09375f, 0.828125f);

            // Identical to strip 0 except for its x position and the sign of the first UV
            // argument.
            this.m_hPartArray[1] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
            this.m_hPartArray[1].hGameObject.name = "bgright";
            this.m_hPartArray[1].hTransform.parent = this.m_hParent.hTransform;
            this.m_hPartArray[1].hGameObject.layer = 8;
            this.m_hPartArray[1].hTransform.localScale = this.m_hPartArray[1].hTransitionData.vScale = this.m_hPartArray[1].vTransitionInitialScale = new Vector3(48.0f, 384.0f, 1.0f);
            this.m_hPartArray[1].hTransform.localPosition = this.m_hPartArray[1].hTransitionData.vPosition = this.m_hPartArray[1].vTransitionInitialPos = new Vector3(376.0f, -208.0f, 0.0f);
            this.m_hPartArray[1].hRenderer.enabled = false;
            SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hPartArray[1].hMesh, 0.046875f, 0.015625f, 0.046875f, 0.828125f);

            this.m_hPartArray[2] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
            this.m_hPartArray[2].hGameObject.name = "bg_gv_top";
            this.m_hPartArray[2].hTransform.parent = this.m_hParent.hTransform;
            this.m_hPartArray[2].hGameObject.layer = 8;
            // The bar is 1026 wide and centred at x 0, so it spans -513 to 513. That is past the
            // outer edges of the side strips, which reach 352 to 400 on either side (376 ± 24).
            this.m_hPartArray[2].hTransform.localScale = this.m_hPartArray[2].hTransitionData.vScale = this.m_hPartArray[2].vTransitionInitialScale = new Vector3(1026.0f, 80.0f, 1.0f);
            // The top and bottom bars are both drawn at a depth of 0.1 on
            // z.
            this.m_hPartArray[2].hTransform.localPosition = this.m_hPartArray[2].hTransitionData.vPosition = this.m_hPartArray[2].vTransitionInitialPos = new Vector3(0.0f, -64.0f, 0.1f);
            this.m_hPartArray[2].hRenderer.enabled = false;
            // The top bar runs -0.078125 in y from 0.9375, and the bottom bar runs +0.078125 from
            // 0.859375. Since 0.9375 - 0.078125 = 0.859375, both bars take the same band in
            // opposite directions. The band height, 0.078125, is 80/1024, which matches their quad
            // height of 80.
            SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hPartArray[2].hMesh, 0.015625f, -0.078125f, 0.046875f, 0.9375f);

            this.m_hPartArray[3] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_UI);
            this.m_hPartArray[3].hGameObject.name = "bg_gv_bottom";
            this.m_hPartArray[3].hTransform.parent = this.m_hParent.hTransform;
            this.m_hPartArray[3].hGameObject.layer = 8;
            this.m_hPartArray[3].hTransform.localScale = this.m_hPartArray[3].hTransitionData.vScale = this.m_hPartArray[3].vTransitionInitialScale = new Vector3(1026.0f, 80.0f, 1.0f);
            // The bottom bar sits 288 units below the top bar (y -64 to -352), and both are 80
            // tall.
            this.m_hPartArray[3].hTransform.localPosition = this.m_hPartArray[3].hTransitionData.vPosition = this.m_hPartArray[3].vTransitionInitialPos = new Vector3(0.0f, -352.0f, 0.1f);
            this.m_hPartArray[3].hRenderer.enabled = false;
            SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hPartArray[3].hMesh, 0.015625f, 0.078125f, 0.046875f, 0.859375f);

            this.m_hMap = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MAP);
            this.m_hMap.hGameObject.name = "map";
            this.m_hMap.hTransform.parent = this.m_hParent.hTransform;
            this.m_hMap.hGameObject.layer = 8;
            // Centred at y -210, two units below the -208 used by the side strips and the raycast
            // parent. It sits at z 0, between the bars at 0.1 and the highlights at -0.1.
            this.m_hMap.hTransform.localPosition = this.m_hMap.hTransitionData.vPosition = this.m_hMap.vTransitionInitialPos = new Vector3(0.0f, -210.0f, 0.0f);
            this.m_hMap.hTransform.localScale = this.m_hMap.hTransitionData.vScale = this.m_hMap.vTransitionInitialScale = new Vector3(704.0f, 544.0f, 1.0f);
            this.m_hMap.hRenderer.enabled = false;
            // The map quad follows the same scale-over-1024 rule as the highlight loop: 704/1024 =
            // 0.6875 and 544/1024 = 0.53125. Its y origin, 0.46875, is 480/1024.
            SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hMap.hMesh, 0.6875f, 0.53125f, 0.0f, 0.46875f);

            this.m_hPinPoint = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MAP);
            this.m_hPinPoint.hGameObject.name = "pinpoint";
            this.m_hPinPoint.hTransform.parent = this.m_hParent.hTransform;
            this.m_hPinPoint.hGameObject.layer = 8;
            // Starts at the map centre (0, -210) with z -0.2, the smallest z among the map pieces;
            // highlights and "sl" quads use -0.1.
            this.m_hPinPoint.hTransform.localPosition = this.m_hPinPoint.hTransitionData.vPosition = this.m_hPinPoint.vTransitionInitialPos = new Vector3(0.0f, -210.0f, -0.2f);
            this.m_hPinPoint.hTransform.localScale = this.m_hPinPoint.hTransitionData.vScale = this.m_hPinPoint.vTransitionInitialScale = new Vector3(32.0f, 32.0f, 1.0f);
            this.m_hPinPoint.hRenderer.enabled = false;
            // Only the pin mesh gets this pivot shift, and it is applied before the UVs are set.
            // The base circle shares the same start position but receives no shift.
            SGCompanionMenu.GameUtils.GameObjectHandler.MoveMeshPivotY(this.m_hPinPoint.hMesh, 0.25f);
            // UV size is 32/1024 = 0.03125 on both axes of the 32x32 quad. The origin values
            // 0.703125 and 0.96875 are 720/1024 and 992/1024.
            SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hPinPoint.hMesh, 0.03125f, 0.03125f, 0.703125f, 0.96875f);

            this.m_hPinPointCircle = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MAP);
            this.m_hPinPointCircle.hGameObject.name = "pinpointbase";
            this.m_hPinPointCircle.hTransform.parent = this.m_hParent.hTransform;
            this.m_hPinPointCircle.hGameObject.layer = 8;
            this.m_hPinPointCircle.hTransform.localPosition = this.m_hPinPointCircle.hTransitionData.vPosition = this.m_hPinPointCircle.vTransitionInitialPos = new Vector3(0.0f, -210.0f, -0.2f);
            // The base is 32 by 16, half the pin's height. Its UV height, 0.015625, is 16/1024, so
            // texels map one to one as they do on the pin.
            this.m_hPinPointCircle.hTransform.localScale = this.m_hPinPointCircle.hTransitionData.vScale = this.m_hPinPointCircle.vTransitionInitialScale = new Vector3(32.0f, 16.0f, 1.0f);
            this.m_hPinPointCircle.hRenderer.enabled = false;
            SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hPinPointCircle.hMesh, 0.03125f, 0.015625f, 0.734375f, 0.984375f);

            // y is the next free path slot. It is incremented after each entry, and two bare
            // increments below leave slots 4 and 16 empty during this run.
            int y = 0;

            // Twenty slots, the same count as the highlight and raycast arrays. By the end of the
            // constructor all twenty are assigned: sixteen in sequence and four (4, 16, 18, 19) by
            // fixed index.
            this.m_hPinPointPathArray = new SGMapPinpointPath[20];

            // In each multi-point path, the count passed to the constructor equals the number of
            // AddWorldCoordData calls that follow, using indices 0 to count-1. Entry 0 is a room's
            // left boundary and the last entry its right boundary. The values between are fixed
            // numbers that increase within each path.
            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(4, "cabin01");
                // Each path reads both boundaries of a single room instance. The room index has no
                // shown link to the slot index: cabin01 sits in slot 0 but reads room 17.
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(17).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -296);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, 154);
                // The trailing y++ shares a line with the last coordinate. Removing or reordering
                // an entry therefore shifts every slot after it, and with it the pairing with the
                // highlight and raycast arrays of the same size.
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, SGCompanionMenu.GameLogic.GetRoomInstance(17).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(7, "woods01");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(0).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -2834);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, -1420);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, -28);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, 1322);
                this.m_hPinPointPathArray[y].AddWorldCoordData(5, 2119);
                this.m_hPinPointPathArray[y].AddWorldCoordData(6, SGCompanionMenu.GameLogic.GetRoomInstance(0).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(6, "woods06");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(5).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -564);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, 50);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, 287);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, 660);
                this.m_hPinPointPathArray[y].AddWorldCoordData(5, SGCompanionMenu.GameLogic.GetRoomInstance(5).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(5, "woods05");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(4).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -1070);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, -48);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, 775);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, SGCompanionMenu.GameLogic.GetRoomInstance(4).GetRoomRightBoundaryX()); y++;

            // Skips slot 4 (y goes from 4 to 5). Slot 4 is filled after the run with the
            // single-point woods07 path.
            y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(5, "woods08");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(7).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -570);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, 106);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, 778);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, SGCompanionMenu.GameLogic.GetRoomInstance(7).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(4, "woods09");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(8).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -550);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, 900);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, SGCompanionMenu.GameLogic.GetRoomInstance(8).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(4, "windmill01");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(15).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -300);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, 668);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, SGCompanionMenu.GameLogic.GetRoomInstance(15).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(5, "gate01");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(18).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -732);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, 0);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, 624);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, SGCompanionMenu.GameLogic.GetRoomInstance(18).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(3, "river01");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(14).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -550);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, SGCompanionMenu.GameLogic.GetRoomInstance(14).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(4, "woods02");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(1).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -950);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, 880);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, SGCompanionMenu.GameLogic.GetRoomInstance(1).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(8, "woods03");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(2).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -2240);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, -1336);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, -1000);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, -322);
                this.m_hPinPointPathArray[y].AddWorldCoordData(5, 600);
                this.m_hPinPointPathArray[y].AddWorldCoordData(6, 1670);
                this.m_hPinPointPathArray[y].AddWorldCoordData(7, SGCompanionMenu.GameLogic.GetRoomInstance(2).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(6, "woods04");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(3).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -1812);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, -320);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, 140);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, 760);
                this.m_hPinPointPathArray[y].AddWorldCoordData(5, SGCompanionMenu.GameLogic.GetRoomInstance(3).GetRoomRightBoundaryX()); y++;

            // woods10 is the longest path, with ten points: two room boundaries and eight fixed
            // values from -4210 to 2540.
            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(10, "woods10");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(9).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -4210);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, -3316);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, -2400);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, 48);
                this.m_hPinPointPathArray[y].AddWorldCoordData(5, 1140);
                this.m_hPinPointPathArray[y].AddWorldCoordData(6, 1480);
                this.m_hPinPointPathArray[y].AddWorldCoordData(7, 2110);
                this.m_hPinPointPathArray[y].AddWorldCoordData(8, 2540);
                this.m_hPinPointPathArray[y].AddWorldCoordData(9, SGCompanionMenu.GameLogic.GetRoomInstance(9).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(5, "woods11");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(10).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -377);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, 0);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, 391);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, SGCompanionMenu.GameLogic.GetRoomInstance(10).GetRoomRightBoundaryX()); y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(5, "woods12");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(11).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, -650);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, -225);
                this.m_hPinPointPathArray[y].AddWorldCoordData(3, 600);
                this.m_hPinPointPathArray[y].AddWorldCoordData(4, SGCompanionMenu.GameLogic.GetRoomInstance(11).GetRoomRightBoundaryX()); y++;

            // Skips slot 16 (y goes from 16 to 17), which is later filled with woods13. cellar02
            // then lands in slot 17, and y ends at 18.
            y++;

            this.m_hPinPointPathArray[y] = new SGMapPinpointPath(3, "cellar02");
                this.m_hPinPointPathArray[y].AddWorldCoordData(0, SGCompanionMenu.GameLogic.GetRoomInstance(25).GetRoomLeftBoundaryX());
                this.m_hPinPointPathArray[y].AddWorldCoordData(1, 260);
                this.m_hPinPointPathArray[y].AddWorldCoordData(2, SGCompanionMenu.GameLogic.GetRoomInstance(25).GetRoomRightBoundaryX()); y++;

            // The four single-point paths are built with a count of 1 and receive no
            // AddWorldCoordData call. Slots 18 and 19 lie past the end of the sequential run, so
            // they need no skip.
            this.m_hPinPointPathArray[4] = new SGMapPinpointPath(1, "woods07");

            this.m_hPinPointPathArray[16] = new SGMapPinpointPath(1, "woods13");

            this.m_hPinPointPathArray[19] = new SGMapPinpointPath(1, "church01");

            this.m_hPinPointPathArray[18] = new SGMapPinpointPath(1, "graveyard01");

            // new float[20] zero-fills, so every highlight alpha starts at 0.
            this.m_hHighlightAlpha = new float[20];
            this.m_hHighlightArray = new SGGameObject[20];

            // Each pass picks a placement and atlas origin by index, then builds one quad. The
            // switch has a case for every index from 0 to 19 and no default. Raising the bound
            // would need larger arrays and a new case; without a case, the locals stay 0 and the
            // quad gets zero scale and a zero UV.
            for(int y_ = 0; y_ < 20; y_++) {
                float localPosX = 0.0f;
                float localPosY = 0.0f;
                float localScaleX = 0.0f;
                float localScaleY = 0.0f;
                float textureTopLeftX = 0.0f;
                float textureTopLeftY = 0.0f;

                switch(y_) {
                    case 0:
                        localPosX = 48.5f;
                        localPosY = -331.5f;
                        localScaleX = 96.0f;
                        localScaleY = 48.0f;
                        // This texture x is 256; case 11 uses the
                        // same value for its texture y. The texture origin picks the
                        // atlas region these highlights show.
                        textureTopLeftX = 256.0f;
                        textureTopLeftY = 352.0f;
                        break;

                    case 1:
                        localPosX = 48.5f;
                        localPosY = -301.0f;
                        localScaleX = 208.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 224.0f;
                        textureTopLeftY = 416.0f;
                        break;

                    case 2:
                        localPosX = -52.0f;
                        localPosY = -266.5f;
                        localScaleX = 112.0f;
                        localScaleY = 64.0f;
                        textureTopLeftX = 416.0f;
                        textureTopLeftY = 272.0f;
                        break;

                    case 3:
                        localPosX = -111.0f;
                        localPosY = -305.0f;
                        // This width is 128, as in case 9, and the
                        // same value sets both the quad width and the UV width of these
                        // two highlights.
                        localScaleX = 128.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 480.0f;
                        textureTopLeftY = 80.0f;
                        break;

                    case 4:
                        localPosX = -150.0f;
                        localPosY = -270.5f;
                        localScaleX = 80.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 368.0f;
                        textureTopLeftY = 352.0f;
                        break;

                    case 5:
                        localPosX = -150.5f;
                        localPosY = -230.5f;
                        localScaleX = 160.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 0.0f;
                        textureTopLeftY = 288.0f;
                        break;

                    case 6:
                        localPosX = -189.0f;
                        localPosY = -198.0f;
                        localScaleX = 96.0f;
                        localScaleY = 32.0f;
                        textureTopLeftX = 464.0f;
                        textureTopLeftY = 368.0f;
                        break;

                    case 7:
                        localPosX = -210.0f;
                        localPosY = -144.5f;
                        localScaleX = 160.0f;
                        localScaleY = 96.0f;
                        textureTopLeftX = 480.0f;
                        textureTopLeftY = 144.0f;
                        break;

                    case 8:
                        localPosX = -23.5f;
                        localPosY = -166.5f;
                        localScaleX = 160.0f;
                        localScaleY = 64.0f;
                        textureTopLeftX = 304.0f;
                        textureTopLeftY = 96.0f;
                        break;

                    case 9:
                        localPosX = 65.0f;
                        localPosY = -397.0f;
                        localScaleX = 128.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 112.0f;
                        textureTopLeftY = 352.0f;
                        break;

                    case 10:
                        localPosX = 129.5f;
                        localPosY = -272.5f;
                        localScaleX = 112.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 576.0f;
                        textureTopLeftY = 336.0f;
                        break;

                    case 11:
                        localPosX = 67.5f;
                        localPosY = -229.5f;
                        localScaleX = 176.0f;
                        localScaleY = 64.0f;
                        textureTopLeftX = 544.0f;
                        textureTopLeftY = 256.0f;
                        break;
                    
                    case 12:
                        localPosX = 133.5f;
                        localPosY = -192.0f;
                        localScaleX = 192.0f;
                        localScaleY = 64.0f;
                        textureTopLeftX = 0.0f;
                        textureTopLeftY = 96.0f;
                        break;

                    case 13:
                        localPosX = 57.5f;
                        localPosY = -347.0f;
                        // The widest highlight, 464 by 80. Its UV width is 464/1024 = 0.453125,
                        // starting from x origin 0.
                        localScaleX = 464.0f;
                        localScaleY = 80.0f;
                        textureTopLeftX = 0.0f;
                        textureTopLeftY = 176.0f;
                        break;

                    case 14:
                        localPosX = 225.0f;
                        localPosY = -288.0f;
                        localScaleX = 96.0f;
                        localScaleY = 64.0f;
                        textureTopLeftX = 304.0f;
                        textureTopLeftY = 272.0f;
                        break;

                    case 15:
                        localPosX = 237.5f;
                        localPosY = -226.5f;
                        localScaleX = 144.0f;
                        localScaleY = 64.0f;
                        textureTopLeftX = 560.0f;
                        textureTopLeftY = 400.0f;
                        break;

                    case 16:
                        localPosX = 250.5f;
                        localPosY = -138.0f;
                        localScaleX = 80.0f;
                        localScaleY = 64.0f;
                        textureTopLeftX = 208.0f;
                        textureTopLeftY = 96.0f;
                        break;
                    
                    case 17:
                        localPosX = 121.5f;
                        localPosY = -78.0f;
                        localScaleX = 112.0f;
                        localScaleY = 64.0f;
                        textureTopLeftX = 176.0f;
                        textureTopLeftY = 272.0f;
                        break;

                    case 18:
                        localPosX = -12.5f;
                        localPosY = -120.5f;
                        localScaleX = 96.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 112.0f;
                        textureTopLeftY = 416.0f;
                        break;

                    case 19:
                        localPosX = -10.5f;
                        localPosY = -56.5f;
                        localScaleX = 96.0f;
                        localScaleY = 96.0f;
                        textureTopLeftX = 0.0f;
                        textureTopLeftY = 368.0f;
                        break;
                }

                this.m_hHighlightArray[y_] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MAP);
                // All twenty highlights share the name "hl", so the array index is the only way to
                // tell them apart.
                this.m_hHighlightArray[y_].hGameObject.name = "hl";
                this.m_hHighlightArray[y_].hTransform.parent = this.m_hParent.hTransform;
                this.m_hHighlightArray[y_].hGameObject.layer = 8;
                // Every highlight sits at z -0.1, between the map at 0 and the pin at -0.2. Its x
                // and y come from the switch, in the parent's local space.
                this.m_hHighlightArray[y_].hTransform.localPosition = this.m_hHighlightArray[y_].hTransitionData.vPosition = this.m_hHighlightArray[y_].vTransitionInitialPos = new Vector3(localPosX, localPosY, -0.1f);
                this.m_hHighlightArray[y_].hTransform.localScale = this.m_hHighlightArray[y_].hTransitionData.vScale = this.m_hHighlightArray[y_].vTransitionInitialScale = new Vector3(localScaleX, localScaleY, 1.0f);
                this.m_hHighlightArray[y_].hRenderer.enabled = false;
                // UV size and origin are the switch values divided by 1024, so quad units and
                // texels map one to one. For case 0: 96/1024 = 0.09375, 48/1024 = 0.046875, and
                // the origin is 256/1024 = 0.25 and 352/1024 = 0.34375.
                SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hHighlightArray[y_].hMesh, (localScaleX/1024.0f), (localScaleY/1024.0f), (textureTopLeftX/1024.0f), (textureTopLeftY/1024.0f));
            }

            this.m_hHighlightRayCastArray = new SGGameObject[20];
            
            // Builds the collider hierarchy from a mesh hierarchy named "map_raycast" using the
            // map material. The loop below finds its children by a path that starts with that same
            // name, so the two strings must match.
            this.m_hHighlightRayCastParent = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("map_raycast", SGCompanionMenu.GameLogic.GetSceneMaterial(SCENEMATERIAL_MAP), SCENEMATERIAL_MAP);
            this.m_hHighlightRayCastParent.hTransform.parent = this.m_hParent.hTransform;
            // The parent is offset to y -208, two units above the map's -210. Its children are not
            // repositioned here, so each one's placement is this offset plus its own local
            // transform.
            this.m_hHighlightRayCastParent.vTransitionInitialPos = this.m_hHighlightRayCastParent.hTransitionData.vPosition = new Vector3(0.0f, -208.0f, 0.0f);
            // The position is stored in the transition data first and then copied to the
            // transform; all three hold the same vector. Scale is left as the hierarchy gives it,
            // unlike every other piece here.
            this.m_hHighlightRayCastParent.hTransform.localPosition = this.m_hHighlightRayCastParent.hTransitionData.vPosition;
            
            for(int y_ = 0; y_ < 20; y_++) {
                // Expects children named YW0 to YW19 under map_raycast, with the path built by
                // appending the loop index. Each found object is then renamed to the bare index,
                // "0" to "19", so its name equals its slot number in this array.
                this.m_hHighlightRayCastArray[y_] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("map_raycast/YW" + y_);
                this.m_hHighlightRayCastArray[y_].hGameObject.name = y_.ToString();
                // The MeshRenderer is fetched and destroyed so the piece draws nothing and serves
                // only as a collider. UnityEngine.Object.Destroy is deferred to the end of the
                // current frame, so the renderer still exists for the rest of this constructor.
                MeshRenderer tmpRenderer = (MeshRenderer)this.m_hHighlightRayCastArray[y_].hGameObject.GetComponent(typeof(MeshRenderer));
                Destroy(tmpRenderer);
                this.m_hHighlightRayCastArray[y_].hGameObject.AddComponent("MeshCollider");
                // Layer 2 is Unity's built-in Ignore Raycast layer. Raycasts that use the default
                // layer mask skip these colliders, so only queries whose mask includes layer 2
                // explicitly can hit them.
                this.m_hHighlightRayCastArray[y_].hGameObject.layer = 2;

            }

            // Thirteen alpha slots, zero-filled like the highlight alphas.
            this.m_hSecretLoginAlpha = new float[13];
            this.m_hSecretLoginArray = new SGGameObject[13];
            // Two groups. Indices 0 to 5 are 32 by 48 and take atlas x 800 + i*32 on row y 976.
            // Indices 6 to 12 are 32 by 32 and take x 768 + (i-6)*32 on row y 944. Case 5 gives
            // 960 and case 12 gives 768 + 192 = 960, so both rows end at 992. As in the highlight
            // loop, every index has a case and there is no default.
            for(int y_ = 0; y_ < 13; y_++) {
                float localPosX = 0.0f;
                float localPosY = 0.0f;
                float localScaleX = 0.0f;
                float localScaleY = 0.0f;
                float textureTopLeftX = 0.0f;
                float textureTopLeftY = 0.0f;

                switch(y_) {
                    case 0:
                        // Indices 0 to 3 form a row near y -436, from x 6 to 117. Indices 4 and 5
                        // sit at y -80. Indices 6 to 12 form a row near y -84, from x -323 to
                        // -199. The gaps are uneven (38, 35, 38 across the first row), so each
                        // position is set per case rather than computed.
                        localPosX = 6.0f;
                        localPosY = -437.0f;
                        localScaleX = 32.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 800.0f + y_*32;
                        textureTopLeftY = 976.0f;
                        break;

                    case 1:
                        localPosX = 44.0f;
                        localPosY = -436.0f;
                        localScaleX = 32.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 800.0f + y_*32;
                        textureTopLeftY = 976.0f;
                        break;

                    case 2:
                        localPosX = 79.0f;
                        localPosY = -435.0f;
                        localScaleX = 32.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 800.0f + y_*32;
                        textureTopLeftY = 976.0f;
                        break;

                    case 3:
                        localPosX = 117.0f;
                        localPosY = -436.0f;
                        localScaleX = 32.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 800.0f + y_*32;
                        textureTopLeftY = 976.0f;
                        break;

                    case 4:
                        localPosX = -172.0f;
                        localPosY = -80.0f;
                        localScaleX = 32.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 800.0f + y_*32;
                        textureTopLeftY = 976.0f;
                        break;

                    case 5:
                        localPosX = -151.0f;
                        localPosY = -80.0f;
                        localScaleX = 32.0f;
                        localScaleY = 48.0f;
                        textureTopLeftX = 800.0f + y_*32;
                        textureTopLeftY = 976.0f;
                        break;

                    case 6:
                        localPosX = -323.0f;
                        localPosY = -84.0f;
                        localScaleX = 32.0f;
                        localScaleY = 32.0f;
                        // (y_-6) restarts the column count at 0 for this group, so case 6 takes x
                        // 768 and case 9 takes 768 + 96 = 864.
                        textureTopLeftX = 768.0f + ((y_-6) * 32);
                        textureTopLeftY = 944.0f;
                        break;

                    case 7:
                        localPosX = -303.0f;
                        localPosY = -84.0f;
                        localScaleX = 32.0f;
                        localScaleY = 32.0f;
                        textureTopLeftX = 768.0f + ((y_-6) * 32);
                        textureTopLeftY = 944.0f;
                        break;

                    case 8:
                        localPosX = -280.0f;
                        localPosY = -85.0f;
                        localScaleX = 32.0f;
                        localScaleY = 32.0f;
                        textureTopLeftX = 768.0f + ((y_-6) * 32);
                        textureTopLeftY = 944.0f;
                        break;

                    case 9:
                        localPosX = -258.0f;
                        localPosY = -84.0f;
                        localScaleX = 32.0f;
                        localScaleY = 32.0f;
                        textureTopLeftX = 768.0f + ((y_-6) * 32);
                        textureTopLeftY = 944.0f;
                        break;

                    case 10:
                        localPosX = -236.0f;
                        localPosY = -83.0f;
                        localScaleX = 32.0f;
                        localScaleY = 32.0f;
                        textureTopLeftX = 768.0f + ((y_-6) * 32);
                        textureTopLeftY = 944.0f;
                        break;

                    case 11:
                        localPosX = -221.0f;
                        localPosY = -81.0f;
                        localScaleX = 32.0f;
                        localScaleY = 32.0f;
                        textureTopLeftX = 768.0f + ((y_-6) * 32);
                        textureTopLeftY = 944.0f;
                        break;

                    case 12:
                        localPosX = -199.0f;
                        localPosY = -84.0f;
                        localScaleX = 32.0f;
                        localScaleY = 32.0f;
                        textureTopLeftX = 768.0f + ((y_-6) * 32);
                        textureTopLeftY = 944.0f;
                        break;
                }

                this.m_hSecretLoginArray[y_] = SGCompanionMenu.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource(MATERIAL_RESOURCE_PREFIX + SCENEMATERIAL_MAP);
                // All thirteen share the name "sl", so the array index is the only way to tell
                // them apart.
                this.m_hSecretLoginArray[y_].hGameObject.name = "sl";
                this.m_hSecretLoginArray[y_].hTransform.parent = this.m_hParent.hTransform;
                this.m_hSecretLoginArray[y_].hGameObject.layer = 8;
                // Same z as the highlights, -0.1, which places them among the map pieces between
                // the map quad and the pin.
                this.m_hSecretLoginArray[y_].hTransform.localPosition = this.m_hSecretLoginArray[y_].hTransitionData.vPosition = this.m_hSecretLoginArray[y_].vTransitionInitialPos = new Vector3(localPosX, localPosY, -0.1f);
                this.m_hSecretLoginArray[y_].hTransform.localScale = this.m_hSecretLoginArray[y_].hTransitionData.vScale = this.m_hSecretLoginArray[y_].vTransitionInitialScale = new Vector3(localScaleX, localScaleY, 1.0f);
                this.m_hSecretLoginArray[y_].hRenderer.enabled = false;
                // Uses the same 1024 divisor as the highlights. Case 3 gives a UV size of 0.03125
                // and 0.046875, with origin 896/1024 = 0.875 and 976/1024 = 0.953125.
                SGCompanionMenu.GameUtils.GameObjectHandler.SetPolygonUV(this.m_hSecretLoginArray[y_].hMesh, (localScaleX/1024.0f), (localScaleY/1024.0f), (textureTopLeftX/1024.0f), (textureTopLeftY/1024.0f));
            }
        }
    }
}
