/*
 * Runs a rocket-shooting puzzle and declares a second puzzle class, both nested in SGGameLogic;
 * the second class shows only constants and fields for its parts, states and animations. In the
 * shooting puzzle, LoadContent finds the scene parts and colliders and loads each part's
 * transition animations. Reset and ResetContent put them back to their starting values,
 * OnPuzzleStart enters state 0, and Update moves an integer state from 0 up to 3. In state 0 a
 * touch fires one of eight pooled rockets, or, if the touch ray hits a collider, shows an
 * explosion with no rocket. A rocket that sphere-casts into one of six pyramid colliders breaks
 * that pyramid into pieces. Once all six pyramids have finished exploding, the wings fade, the
 * base plays its outro, and IsCompleted turns true.
 */
using UnityEngine;

public partial class SGGameLogic
{
  public partial class SGPortalShoot : SGGameLogic.SGPortalPuzzle
  {
    /// <summary>
    /// Shared ray for all touch and rocket casts: its origin is overwritten before each use at z
    /// -100, while its +z direction stays fixed, so every cast looks straight into the scene from
    /// in front.
    /// </summary>
    private Ray m_hPortalShootRay = new Ray(new Vector3(0.0f, 0.0f, -100.0f), new Vector3(0.0f, 0.0f, 1.0f));
    /// <summary>
    /// Reused as the out target of both Physics.Raycast and Physics.SphereCast, so its contents are
    /// only meaningful right after a successful cast.
    /// </summary>
    private RaycastHit m_hPortalShootHit = new RaycastHit();

    public SGPortalShoot()
    {
      //HACK to have access to GameLogic, GameUtils and DeviceSpecific before LoadContent (at AssetsLoaded, for example)
      if(SGGameLogic.SGPortalPuzzle.GameLogic == null)
        SGGameLogic.SGPortalPuzzle.GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");

      if(SGGameLogic.SGPortalPuzzle.GameUtils == null)
        SGGameLogic.SGPortalPuzzle.GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");

      if(SGGameLogic.SGPortalPuzzle.DeviceSpecific == null)
        SGGameLogic.SGPortalPuzzle.DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
    }

    /// <summary>
    /// Returns the puzzle to state -1, which makes Update a no-op until OnPuzzleStart calls
    /// GotoState(0); scene content is only touched if LoadContent has already run, so Reset is safe
    /// to call before loading or after unloading.
    /// </summary>
    public override void Reset()
    {
      m_nState = -1;
      m_fStateTime = 0.0f;
      m_bTouchReleaseRequired = false;

      m_nCurrentTransitionAnimState = -1;
      m_fCurrentTransitionAnimTime = 0.0f;

      if(m_bContentInitiated)
        ResetContent();
    }

    /// <summary>
    /// Restores every loaded object to its pre-puzzle look: parts hidden at their initial scale and
    /// position, rockets reset, pyramid explosion timers cleared, colliders moved out of raycast
    /// reach, and wing colours restored; LoadContent calls it last, so the first session starts
    /// from the same state as later ones.
    /// </summary>
    private void ResetContent()
    {
      // The shared transition buffer is reset too, because Update and the pyramid loop write
      // animation samples into it and copy them straight onto transforms.
      m_hCurrentTransitionData.Reset();
      for(int i = 0; i < SGPortalShoot.PART_COUNT; i++)
      {
        if(m_hPartArray[i].hRenderer != null)
          m_hPartArray[i].hRenderer.enabled = false;
        m_hPartArray[i].hTransitionData.vScale = m_hPartArray[i].vTransitionInitialScale;
        m_hPartArray[i].hTransitionData.vPosition = m_hPartArray[i].vTransitionInitialPos;
        m_hPartArray[i].hTransform.localScale = m_hPartArray[i].hTransitionData.vScale;
        m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
        m_hPartArray[i].hTransform.localRotation = Quaternion.identity;
      }

      // The eight rockets match the pool built in LoadContent; a rocket left active from the last
      // session would otherwise keep flying and colliding.
      for(int i = 0; i < 8; i++)
        m_hRocketArray[i].Reset();

      for(int i = 0; i < 6; i++)
      {
        m_hPyramidTimeSinceExplode[i] = 0.0f;
        m_hPyramidExplodeInProgress[i] = false;
      }

      // Layer 2 is Unity's built-in Ignore Raycast layer, so the base and pyramid colliders are
      // invisible to the touch and rocket casts until state 0 sees the portal open and moves them
      // to layer 0.
      m_hBaseCollider.hGameObject.layer = 2;
      for(int i = 0; i < 6; i++)
        m_hPyramidColliderArray[i].hGameObject.layer = 2;

      SetPartSprite(1, 0); //needs to set the frame to 0, otherwise for the next session it will appear in the last frame

      // State 1 fades the wings (parts 2 and 3) by lowering vertex colour and then vertex alpha,
      // so both are put back to 1 here or the wings would start the next session already faded.
      SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[2], 1.0f);
      SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[3], 1.0f);

      SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[2], 1.0f);
      SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[3], 1.0f);
    }

    /// <summary>
    /// Builds the puzzle once; the m_bContentInitiated guard makes repeat calls no-ops until
    /// UnloadContent clears the flag.
    /// </summary>
    public override void LoadContent()
    {
      if(m_bContentInitiated)
        return;
      m_bContentInitiated = true;

      SGGameUtils.SGGameObject hWorld = SGGameLogic.SGPortalPuzzle.GameLogic.GetPortalWorldInstance();
      // The part lookups below use paths beneath portal_shoot, so this object is created and
      // parented under the portal world before any of them run.
      m_hParent = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaMeshHierarchy("portal_shoot", SGGameLogic.SGPortalPuzzle.GameLogic.GetSceneMaterial(27), 27);
      m_hParent.hTransform.parent = hWorld.hTransform;

      // Part index layout, as filled below: 0 is the shootbase root, 1 the animated base sprite, 2
      // and 3 the wings, 4 to 9 the six whole pyramids, 10 to 23 the fourteen base pieces, and
      // from 24 on the triangle pieces of each pyramid in order.
      m_hPartArray = new SGGameUtils.SGGameObject[SGPortalShoot.PART_COUNT];

      m_hPartArray[0] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase");
      m_hPartArray[1] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_base");
      m_hPartArray[2] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/wing01");
      m_hPartArray[3] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/wing02");
      m_hPartArray[4] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid01");
      m_hPartArray[5] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid02");
      m_hPartArray[6] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid03");
      m_hPartArray[7] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid04");
      m_hPartArray[8] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid05");
      m_hPartArray[9] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid06");
      // Names are numbered from 01 with two digits, so i = 0 finds shoot_basepiece01 and fills
      // slot 10, and i = 13 finds shoot_basepiece14 and fills slot 23.
      for(int i = 0; i < 14; i++)
        m_hPartArray[10+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_basepiece" + (i+1).ToString("d2"));
      // Pyramid 1 has 9 triangles in slots 24 to 32, pyramid 2 has 10 in slots 33 to 42 and
      // pyramid 3 has 10 in slots 43 to 52; GetPyramidFirstPiecePartIndex and
      // GetPyramidTotalPieceCount must stay in step with these loops.
      for(int i = 0; i < 9; i++)
        m_hPartArray[24+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid01/pyramid01_triangle" + (i+1).ToString("d2"));
      for(int i = 0; i < 10; i++)
        m_hPartArray[33+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid02/pyramid02_triangle" + (i+1).ToString("d2"));
      for(int i = 0; i < 10; i++)
        m_hPartArray[43+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid03/pyramid03_triangle" + (i+1).ToString("d2"));
      for(int i = 0; i < 8; i++)
        m_hPartArray[SGPortalShoot.PART_PYRAMID_04_PIECE_01+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid04/pyramid04_triangle" + (i+1).ToString("d2"));
      for(int i = 0; i < 8; i++)
        m_hPartArray[SGPortalShoot.PART_PYRAMID_05_PIECE_01+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid05/pyramid05_triangle" + (i+1).ToString("d2"));
      for(int i = 0; i < 10; i++)
        m_hPartArray[SGPortalShoot.PART_PYRAMID_06_PIECE_01+i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shootbase/shoot_pyramid06/pyramid06_triangle" + (i+1).ToString("d2"));

      // Each part gets a fixed depth, kept both as its reset value and in its transition data;
      // Update copies this z back over every animated position, so the animations never change the
      // depth order of base, wings, pyramids and pieces.
      m_hPartArray[0].vTransitionInitialPos.z = m_hPartArray[0].hTransitionData.vPosition.z = 0.0f;
      m_hPartArray[1].vTransitionInitialPos.z = m_hPartArray[1].hTransitionData.vPosition.z = 0.0f;
      m_hPartArray[2].vTransitionInitialPos.z = m_hPartArray[2].hTransitionData.vPosition.z = 1.0f;
      m_hPartArray[3].vTransitionInitialPos.z = m_hPartArray[3].hTransitionData.vPosition.z = 1.0f;
      m_hPartArray[4].vTransitionInitialPos.z = m_hPartArray[4].hTransitionData.vPosition.z = -1.0f;
      m_hPartArray[5].vTransitionInitialPos.z = m_hPartArray[5].hTransitionData.vPosition.z = -1.0f;
      m_hPartArray[6].vTransitionInitialPos.z = m_hPartArray[6].hTransitionData.vPosition.z = -1.0f;
      m_hPartArray[7].vTransitionInitialPos.z = m_hPartArray[7].hTransitionData.vPosition.z = -1.0f;
      m_hPartArray[8].vTransitionInitialPos.z = m_hPartArray[8].hTransitionData.vPosition.z = -1.0f;
      m_hPartArray[9].vTransitionInitialPos.z = m_hPartArray[9].hTransitionData.vPosition.z = -1.0f;
      //shootbase pieces and triangles
      for(int i = 10; i < SGPortalShoot.PART_COUNT; i++)
        m_hPartArray[i].vTransitionInitialPos.z = m_hPartArray[i].hTransitionData.vPosition.z = -2.0f;

      // Everything starts hidden; GotoState and the pyramid hit handling switch renderers on as
      // each group of parts is needed.
      for(int i = 0; i < SGPortalShoot.PART_COUNT; i++)
      {
        if(m_hPartArray[i].hRenderer != null)
          m_hPartArray[i].hRenderer.enabled = false;
        m_hPartArray[i].hTransform.localPosition = m_hPartArray[i].hTransitionData.vPosition;
      }

      // Collision uses separate hidden rock and pyramid meshes with a MeshCollider added at load,
      // not the visible parts, so GetCollisionPart can tell which object a cast hit by comparing
      // GameObjects.
      m_hBaseCollider = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/rock_collider");
      m_hBaseCollider.hRenderer.enabled = false;
      m_hBaseCollider.hGameObject.AddComponent("MeshCollider");
      m_hBaseCollider.hGameObject.layer = 2;

      m_hPyramidColliderArray = new SGGameUtils.SGGameObject[6];
      for(int i = 0; i < 6; i++)
      {
        m_hPyramidColliderArray[i] = SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.CreateSGGameObjectViaFind("portalworld/portal_shoot/shoot_pyramid" + (i+1).ToString("d2") + "_collider");
        m_hPyramidColliderArray[i].hRenderer.enabled = false;
        m_hPyramidColliderArray[i].hGameObject.AddComponent("MeshCollider");
        m_hPyramidColliderArray[i].hGameObject.layer = 2;
      }

      // Part 1 is drawn as a sprite sheet through SetPolygonUV in SetPartSprite, which needs its
      // mesh prepared here before ResetContent first sets frame 0.
      SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hPartArray[1].hMesh);

      m_hCurrentTransitionData = new SGGameUtils.SGTransitionData();
      // Three animation slots per part, read through GetTransAnimIndex: slot 0 idle (parts 0 and 2
      // to 9), slot 1 explode (pyramid triangles from 24 on), slot 2 outro (base pieces 10 to 23);
      // any other slot stays null and Update skips it.
      m_hTransitionAnimation2DArray = new SGGameUtils.SGTransitionAnimation2D[SGPortalShoot.PART_COUNT*3];
      for(int i = 0; i < SGPortalShoot.PART_COUNT*3; i++)
        m_hTransitionAnimation2DArray[i] = null;
      m_hTransitionAnimation2DArray[GetTransAnimIndex(0, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_shoot", m_hPartArray[0].hGameObject.name, "idle");
      for(int i = 2; i <= 9; i++)
        m_hTransitionAnimation2DArray[GetTransAnimIndex(i, 0)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_shoot", m_hPartArray[i].hGameObject.name, "idle");
      for(int i = 24; i < SGPortalShoot.PART_COUNT; i++)
        m_hTransitionAnimation2DArray[GetTransAnimIndex(i, 1)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_shoot", m_hPartArray[i].hGameObject.name, "explode");
      for(int i = 10; i < 24; i++)
        m_hTransitionAnimation2DArray[GetTransAnimIndex(i, 2)] = SGGameLogic.SGPortalPuzzle.GameUtils.CreateSGTransitionAnimation2DViaResource("portal_shoot", m_hPartArray[i].hGameObject.name, "outro");

      // One explosion flag and timer per pyramid, indexed 0 to 5 in the same order as the pyramid
      // colliders.
      m_hPyramidExplodeInProgress = new bool[6];
      m_hPyramidTimeSinceExplode = new float[6];

      // Fixed pool of eight rockets; state 0 reuses the first inactive one, so no more than eight
      // can be in flight at once.
      m_hRocketArray = new SGPortalRocket[8];
      for(int i = 0; i < 8; i++)
        m_hRocketArray[i] = new SGPortalRocket();

      ResetContent();
    }

    /// <summary>
    /// Releases everything LoadContent created and clears the flag, so a later LoadContent rebuilds
    /// from scratch and Reset no longer touches the dropped arrays.
    /// </summary>
    public override void UnloadContent()
    {
      if(!m_bContentInitiated)
        return;
      m_bContentInitiated = false;

      m_hParent.Release();
      m_hBaseCollider.Release();
      for(int i = 0; i < SGPortalShoot.PART_COUNT; i++)
        m_hPartArray[i].Release();
      for(int i = 0; i < 6; i++)
        m_hPyramidColliderArray[i].Release();

      m_hParent = null;
      m_hPartArray = null;
      m_hBaseCollider = null;
      m_hPyramidColliderArray = null;

      m_hCurrentTransitionData = null;
      m_hTransitionAnimation2DArray = null;

      m_hRocketArray = null;
      m_hPyramidTimeSinceExplode = null;
      m_hPyramidExplodeInProgress = null;
    }

    /// <summary>
    /// Slot layout is three consecutive entries per part, e.g. part 24 with slot 1 (explode) gives
    /// 1 + 24*3 = 73.
    /// </summary>
    private int GetTransAnimIndex(int nPartIndex, int nTransAnim)
    {
      return nTransAnim+nPartIndex*3;
    }

    /// <summary>
    /// Indexes 0 to 5 match the triangle counts loaded in LoadContent; any other index returns -1,
    /// which makes the piece loops in Update run zero times.
    /// </summary>
    private int GetPyramidTotalPieceCount(int nPyramidIndex)
    {
      int nPiecesCount = -1;
      switch(nPyramidIndex)
      {
        case 0:
          nPiecesCount = 9; //09 pieces (PART_PYRAMID_01_PIECE_01 -> PART_PYRAMID_02_PIECE_01-1)
        break;
        case 1:
          nPiecesCount = 10; //10 pieces (PART_PYRAMID_02_PIECE_01 -> PART_PYRAMID_03_PIECE_01-1)
        break;
        case 2:
          nPiecesCount = 10; //10 pieces (PART_PYRAMID_03_PIECE_01 -> PART_PYRAMID_04_PIECE_01-1)
        break;
        case 3:
          nPiecesCount = 8; //08 pieces (PART_PYRAMID_04_PIECE_01 -> PART_PYRAMID_05_PIECE_01-1)
        break;
        case 4:
          nPiecesCount = 8; //08 pieces (PART_PYRAMID_05_PIECE_01 -> PART_PYRAMID_06_PIECE_01-1)
        break;
        case 5:
          nPiecesCount = 10; //10 pieces (PART_PYRAMID_06_PIECE_01 -> PART_COUNT-1)
        break;
      }
      return nPiecesCount;
    }

    /// <summary>
    /// First triangle slot of each pyramid's pieces, e.g. pyramid 1 (index 1) starts at 33 because
    /// pyramid 0's nine pieces fill 24 to 32; out-of-range indexes return -1.
    /// </summary>
    private int GetPyramidFirstPiecePartIndex(int nPyramidIndex)
    {
      int nFirstPiecePart = -1;
      switch(nPyramidIndex)
      {
        case 0:
          nFirstPiecePart = 24;
        break;
        case 1:
          nFirstPiecePart = 33;
        break;
        case 2:
          nFirstPiecePart = 43;
        break;
        case 3:
          nFirstPiecePart = SGPortalShoot.PART_PYRAMID_04_PIECE_01;
        break;
        case 4:
          nFirstPiecePart = SGPortalShoot.PART_PYRAMID_05_PIECE_01;
        break;
        case 5:
          nFirstPiecePart = SGPortalShoot.PART_PYRAMID_06_PIECE_01;
        break;
      }
      return nFirstPiecePart;
    }

    /// <summary>
    /// Only part 1 has a sprite sheet; other indexes do nothing. Frames 0 to 5 sit in a grid of
    /// three columns and two rows, each cell 0.296875 UV units square.
    /// </summary>
    private void SetPartSprite(int nPartIndex, int nAnimFrame)
    {
      float fUVOffsetX = 0.0f;
      float fUVOffsetY = 0.0f;
      switch(nPartIndex)
      {
        case 1:
          // Column comes from frame mod 3 and row from whether the frame is 3 or more, e.g. frame
          // 4 gives an x offset of 0.296875 and a y offset of 0.40625.
          fUVOffsetX = (float)(nAnimFrame%3)*0.296875f;
          fUVOffsetY = nAnimFrame>=3?0.40625f:0.703125f;
          SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetPolygonUV(m_hPartArray[nPartIndex].hMesh, 0.296875f, 0.296875f, fUVOffsetX, fUVOffsetY);
        break;
      }
    }

    /// <summary>
    /// Starting the puzzle only sets state 0; content must already be loaded, because GotoState(0)
    /// touches the part renderers.
    /// </summary>
    public override void OnPuzzleStart()
    {
      GotoState(0);
    }

    public override bool IsOutroInProgress()
    {
      return m_nState == 2;
    }

    public override bool IsCompleted()
    {
      return m_nState == 3;
    }

    /// <summary>
    /// Restarts the chosen animation slot for every part from time zero and clears its trigger
    /// flags; indexes outside 0 to 2 are ignored and the current animation keeps running.
    /// </summary>
    private void ChangeTransitionAnim(int nTransAnim)
    {
      if(nTransAnim < 0 || nTransAnim >= 3)
        return;

      m_fCurrentTransitionAnimTime = 0.0f;
      m_nCurrentTransitionAnimState = nTransAnim;

      for(int i = 0; i < SGPortalShoot.PART_COUNT; i++)
      {
        int nIndex = i*3;
        if(m_hTransitionAnimation2DArray[nTransAnim+nIndex] != null)
          m_hTransitionAnimation2DArray[nTransAnim+nIndex].ClearAnimationTriggerFlags();
      }
    }

    private bool IsAnimationTriggerActive(int nID)
    {
      bool bResult = false;
      return bResult;
    }

    private bool IsAnimationTriggerFinished(int nID)
    {
      bool bResult = false;
      return bResult;
    }

    private float GetAnimationTriggerInterpolator(int nID)
    {
      float fResult = 0.0f;
      return fResult;
    }

    /// <summary>
    /// States run in order: 0 idle and shooting, 1 wing fade, 2 base outro, 3 done; the state clock
    /// is zeroed on every change, and Update uses it to time states 1 and 2.
    /// </summary>
    protected override void GotoState(int nState)
    {
      switch(nState)
      {
        case 0:
          ChangeTransitionAnim(0);
          // Part 0 is not switched on here, while parts 1 to 9 are, so each of these must have a
          // renderer.
          for(int i = 1; i <= 9; i++)
            m_hPartArray[i].hRenderer.enabled = true;
        break;

        case 1:
          SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SGGameLogic.SFX_PORTALSHOOT_WINGS, false);
        break;

        case 2:
          ChangeTransitionAnim(2);
          // The whole base sprite is swapped for its fourteen pieces, which the outro slot then
          // animates, and the base collider goes back to the Ignore Raycast layer so remaining
          // rockets fly through it.
          m_hPartArray[1].hRenderer.enabled = false;
          m_hBaseCollider.hGameObject.layer = 2;
          for(int i = 10; i < 24; i++)
            m_hPartArray[i].hRenderer.enabled = true;
          SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SGGameLogic.SFX_PORTALSHOOT_OUTRO, false);
        break;

        case 3:
				  // Completion hides every part that has a renderer, leaving nothing of the puzzle
				  // on screen.
				  for(int i = 0; i < SGPortalShoot.PART_COUNT; i++)
				  {
            if(m_hPartArray[i].hRenderer != null)
              m_hPartArray[i].hRenderer.enabled = false;
				  }
        break;
      }

      m_nState = nState;
      m_fStateTime = 0.0f;
    }

    /// <summary>
    /// Sphere-casts along +z from (fX, fY) with the rocket's radius and maps the first collider hit
    /// to a part index: 1 for the base, 4 to 9 for pyramids 0 to 5, so the result can index
    /// m_hPartArray directly; it returns -1 when nothing is hit or the hit object is neither.
    /// </summary>
    private int GetCollisionPart(float fX, float fY)
    {
      int nCollisionItem = -1;
      m_hPortalShootRay.origin = new Vector3(fX, fY, -100.0f);
      if(Physics.SphereCast(m_hPortalShootRay.origin, SGPortalShoot.ROCKET_RADIUS, m_hPortalShootRay.direction, out m_hPortalShootHit))
      {
        if(m_hPortalShootHit.collider.gameObject == m_hBaseCollider.hGameObject)
        {
          nCollisionItem = 1;
        }
        else
        {
          for(int i = 0; i < 6; i++)
          {
            if(m_hPortalShootHit.collider.gameObject == m_hPyramidColliderArray[i].hGameObject)
            {
              nCollisionItem = 4+i;
              break;
            }
          }
        }
      }

      return nCollisionItem;
    }

    /// <summary>
    /// Each frame: advance the clocks, apply the current transition animation to all parts that
    /// have one, run the state logic, then move the rockets and resolve their hits.
    /// </summary>
    public override void Update(float fDeltaTime)
    {
      if(m_nState == -1)
        return;
      m_fStateTime += fDeltaTime;

      if(m_nCurrentTransitionAnimState != -1)
      {
        m_fCurrentTransitionAnimTime += fDeltaTime;
        for(int i = 0; i < SGPortalShoot.PART_COUNT; i++)
        {
          int nTransAnimIndex = m_nCurrentTransitionAnimState+i*3;
          if(m_hTransitionAnimation2DArray[nTransAnimIndex] != null)
          {
            // The idle slot is sampled with an extra true argument while the other slots are not;
            // the results go into the shared buffer, which is copied onto the part straight away.
            if(m_nCurrentTransitionAnimState != 0)
              m_hTransitionAnimation2DArray[nTransAnimIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData);
            else
              m_hTransitionAnimation2DArray[nTransAnimIndex].ApplyValues(m_fCurrentTransitionAnimTime, m_hCurrentTransitionData, true);
            m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z;
            m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
            m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
            m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
          }
        }
      }

      switch(m_nState)
      {
				//shine animating, rocket spawning and collision handling
        case 0:
          // Game time divided by 0.125 gives eight sprite frames per second, cycling through six
          // frames, so at 0.9 s the frame is 7 mod 6 = 1.
          SetPartSprite(1, (int)(SGGameLogic.SGPortalPuzzle.GameLogic.GetTotalGameTime()/0.125f)%6);

          int nRocketIndex = -1;
          //nRocketIndex is set to the first unactive rocket (not the next)
          for(int i = 0; i < 8; i++)
          {
            if(!m_hRocketArray[i].IsActive())
            {
              nRocketIndex = i;
              break;
            }
          }

          // Touch handling and collider activation wait until the episode reports the portal open;
          // before that, colliders stay on layer 2 and touches are ignored.
          if(SGGameLogic.SGPortalPuzzle.GameLogic.EpisodeHandler.IsPortalOpen())
          {
            //for the portal-open animation, collision events must be ignored until the animation have finished
            if(m_hBaseCollider.hGameObject.layer != 0)
            {
              m_hBaseCollider.hGameObject.layer = 0;
              for(int i = 0; i < 6; i++)
                m_hPyramidColliderArray[i].hGameObject.layer = 0;
            }

            if(SGGameLogic.SGPortalPuzzle.GameUtils.InputHandler.IsTouchInProgress())
            {
              // Fires only on the first frame of a touch; the flag is set afterwards even if no
              // rocket was free or the cursor was over the main menu, so holding the finger never
              // fires again until release.
              if(!m_bTouchReleaseRequired)
              {
                // Mouse position is normalised by screen size before conversion, so touch
                // coordinates end up in the same world units the rockets and colliders use.
                float fX = SGGameLogic.SGPortalPuzzle.GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x/SGGameLogic.SGPortalPuzzle.DeviceSpecific.SCREENWIDTH);
                float fY = SGGameLogic.SGPortalPuzzle.GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y/SGGameLogic.SGPortalPuzzle.DeviceSpecific.SCREENHEIGHT);
                m_hPortalShootRay.origin = new Vector3(fX, fY, -100.0f);
                if(nRocketIndex != -1 && !SGGameLogic.SGPortalPuzzle.GameLogic.IsCurrentCursorPosWithinMainMenu())
                {
                  Vector3 vDirection = new Vector3(fX, fY, 0.0f);
                  // The ray from the touch point is tested first: if it hits no collider the touch
                  // is on empty space and a rocket is launched; if it hits the base or a pyramid,
                  // an explosion is shown with no rocket.
                  if(!Physics.Raycast(m_hPortalShootRay, out m_hPortalShootHit))
                  {
                    // The target is pushed out to at least 192 units from the centre, e.g. a touch
                    // at (30, 40) has squared length 2500, below 36864, and becomes (115.2,
                    // 153.6); farther targets are kept as they are.
                    if(vDirection.sqrMagnitude < 36864.0f) //NORMALIZE_MULTIPLIER^2 = 192^2 = 36864
                    {
                      vDirection.Normalize();
                      vDirection *= 192.0f;
                    }
                    m_hRocketArray[nRocketIndex].Spawn(vDirection.x, vDirection.y);
                    // Shot sounds cycle through four variants by rocket slot, e.g. rocket 5 plays
                    // SFX_PORTALSHOOT_SHOT_01 + 1.
                    SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SGGameLogic.SFX_PORTALSHOOT_SHOT_01+nRocketIndex%4, false);
                  }
                  else
                  {
                    // The direction to the touched point is scaled out to half the scene height,
                    // so the rocket-less explosion shows at that distance from the centre on the
                    // line to the touch.
                    vDirection.Normalize();
                    vDirection *= SGGameLogic.SGPortalPuzzle.DeviceSpecific.GAMESCENE_HALFHEIGHT;
                    m_hRocketArray[nRocketIndex].ExplodeWithNoRocket(vDirection.x, vDirection.y);
                    SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SGGameLogic.SFX_PORTALSHOOT_NOSPAWN, false);
                  }
                }
              }
              m_bTouchReleaseRequired = true;
            }
            else
            {
              m_bTouchReleaseRequired = false;
            }
          }

          // A pyramid counts as finished once its explosion timer has passed one second; until
          // then the timer grows and all its triangle pieces are posed from their explode
          // animation at that time.
          int nPetrifiedCount = 0;
          for(int i = 0; i < 6; i++)
          {
            if(!m_hPyramidExplodeInProgress[i])
              continue;

            // The timer is tested before it is increased, so the last pose applied is at a time
            // just over one second, and after that the pieces are no longer touched.
            if(m_hPyramidTimeSinceExplode[i] > 1.0f)
            {
              nPetrifiedCount++;
            }
            else
            {
              m_hPyramidTimeSinceExplode[i] += fDeltaTime;
              int nPiecesCount = GetPyramidTotalPieceCount(i);
              int nFirstPiecePart = GetPyramidFirstPiecePartIndex(i);
              for(int j = 0; j < nPiecesCount; j++)
              {
                m_hTransitionAnimation2DArray[GetTransAnimIndex(nFirstPiecePart+j, 1)].ApplyValues(m_hPyramidTimeSinceExplode[i], m_hCurrentTransitionData);
                m_hCurrentTransitionData.vPosition.z = m_hPartArray[nFirstPiecePart+j].hTransitionData.vPosition.z;
                m_hPartArray[nFirstPiecePart+j].hTransform.localScale = m_hCurrentTransitionData.vScale;
                m_hPartArray[nFirstPiecePart+j].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
                m_hPartArray[nFirstPiecePart+j].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
              }
            }
          }

          // Only when all six pyramids have finished does the puzzle move on to the wing fade.
          if(nPetrifiedCount == 6)
            GotoState(1);
        break;

        case 1:
          // Wing fade timeline: during the first second vertex colour falls from 1 to 0, during
          // the second vertex alpha falls from 1 to 0, nothing changes from 2 to 4 seconds, and
          // after 4 seconds the outro starts.
          if(m_fStateTime < 1.0f)
          {
            float fAlphaColor = 1.0f-m_fStateTime;
            SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[2], fAlphaColor);
            SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue(m_hPartArray[3], fAlphaColor);
          }
          else if(m_fStateTime < 2.0f)
          {
            float fAlphaVertex = 1.0f-Mathf.Clamp01(m_fStateTime-1.0f);
            SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[2], fAlphaVertex);
            SGGameLogic.SGPortalPuzzle.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[3], fAlphaVertex);
          }
          else if(m_fStateTime > 4.0f)
          {
            GotoState(2);
          }
        break;

        case 2:
          // The base outro gets two seconds before the puzzle reports completion.
          if(m_fStateTime > 2.0f)
          {
            GotoState(3);
          }
        break;
      }

      // Rockets update in every state except -1, so shots fired in state 0 keep flying and can
      // still hit after the state changes.
      for(int i = 0; i < 8; i++)
      {
        m_hRocketArray[i].Update(fDeltaTime);
        // Exploding rockets are skipped so that one rocket can only hit once.
        if(m_hRocketArray[i].IsActive() && !m_hRocketArray[i].IsExploding())
        {
          // Collision is sampled at the rocket's current x, y only; the cast itself runs along z,
          // into the scene.
          int nCollisionPart = GetCollisionPart(m_hRocketArray[i].GetPositionX(), m_hRocketArray[i].GetPositionY());
          switch(nCollisionPart)
          {
            case 1:
              m_hRocketArray[i].Explode();
              SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SGGameLogic.SFX_PORTALSHOOT_EXPLODE, false);
            break;

            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
              m_hRocketArray[i].Explode();
              SGGameLogic.SGPortalPuzzle.GameLogic.PlayGameAudio(SGGameLogic.SFX_PORTALSHOOT_HIT, false);
							int nPyramidIndex = nCollisionPart-4;

              // The first hit on a pyramid starts its explosion; the timer and flag are set only
              // then, so a later hit cannot restart it.
              if(!m_hPyramidExplodeInProgress[nPyramidIndex])
              {
                m_hPyramidTimeSinceExplode[nPyramidIndex] = 0.0f;
                m_hPyramidExplodeInProgress[nPyramidIndex] = true;

                //hiding original pyramid
                m_hPartArray[nCollisionPart].hRenderer.enabled = false;
								
								//showing pyramid pieces
                int nPiecesCount = GetPyramidTotalPieceCount(nPyramidIndex);
                int nFirstPiecePart = GetPyramidFirstPiecePartIndex(nPyramidIndex);
                for(int j = 0; j < nPiecesCount; j++)
                  m_hPartArray[nFirstPiecePart+j].hRenderer.enabled = true;

                // Moving the hit pyramid's collider to Ignore Raycast lets later rockets and
                // touches pass through the space where it stood.
                m_hPyramidColliderArray[nPyramidIndex].hGameObject.layer = 2;
              }
            break;
          }
        }
      }
    }
  }

  public partial class SGPortalFaces : SGGameLogic.SGPortalPuzzle
  {
    /// <summary>
    /// Twenty faces and eleven particles fix the sizes of the face and particle blocks in the part
    /// index layout below.
    /// </summary>
    private const int TOTAL_FACE_COUNT = 20;
    private const int TOTAL_PARTICLE_COUNT = 11;
    private const float EXPLODE_OUTRO_TOTALTIME = 5.0f;

    private const float TIME_BEFORE_DECREASE = 0.2f;
    private const float MAX_ROTATION_SPEED = 720.0f;
    private const float VISIBLEFACE_MIN_ROTATION_SPEED = 240.0f;

    private const float PARTICLE_LIFETIME = 0.3f;
    private const float PARTICLE_SPAWN_RADIUS = 80.0f;

    /// <summary>
    /// Public state values, so other code can compare against them; the private enum below takes
    /// its values from these, which keeps the two in step.
    /// </summary>
    public const int PORTALFACES_STATE_SPIN = 0;
    public const int PORTALFACES_STATE_EXPLODE = 1;
    public const int PORTALFACES_STATE_COMPLETE = 2;
    private enum SGPortalFacesState { RUNNING = PORTALFACES_STATE_SPIN, PARTICLE_OUT = PORTALFACES_STATE_EXPLODE, COMPLETE = PORTALFACES_STATE_COMPLETE }

    /// <summary>
    /// Part index layout: nine single parts at 0 to 8, twenty faces from 9 to 28, and eleven
    /// particles from 29 to 39, giving the total of 40.
    /// </summary>
    private const int PART_CUBE = 0;
    private const int PART_CUBE_PARENT = 1;
    private const int PART_INVSPACE = 2;
    private const int PART_INVSPACE_PARENT = 3;
    private const int PART_WIREFRAME = 4;
    private const int PART_WIREFRAME_PARENT = 5;
    private const int PART_BG_01 = 6;
    private const int PART_BG_02 = 7;
    private const int PART_BG_03 = 8;
    private const int PART_FACE_01 = 9;
    private const int PART_PARTICLE_01 = 29;
    private const int PART_COUNT = 40; //9 + 20 +  11 particles
    /// <summary>
    /// A second set of names for the same slots, e.g. PART_BACKGROUND and PART_CUBE both mean index
    /// 0, so either set reads and writes the same parts.
    /// </summary>
    private const int PART_BACKGROUND = PART_CUBE;
    private const int PART_BACKGROUND_PARENT = PART_CUBE_PARENT;
    private const int PART_BORDER01 = PART_INVSPACE;
    private const int PART_BORDER02 = PART_INVSPACE_PARENT;
    private const int PART_BORDER03 = PART_WIREFRAME;
    private const int PART_BORDER04 = PART_WIREFRAME_PARENT;
    private const int PART_HIGHLIGHT01 = PART_BG_01;
    private const int PART_HIGHLIGHT02 = PART_BG_02;
    private const int PART_HIGHLIGHT03 = PART_BG_03;
    private const int PART_FACE01 = PART_FACE_01;
    private const int PART_PARTICLE01 = PART_PARTICLE_01;

    /// <summary>
    /// Two animation slots per part, idle and outro.
    /// </summary>
    private const int TRANSANIM_IDLE = 0;
    private const int TRANSANIM_OUTRO = 1;
    private const int TRANSANIM_COUNT = 2;

    /// <summary>
    /// Trigger ids for the outro; ANIMTRIGGER_FADEOUT_PARTICLE reuses id 3, the same as
    /// ANIMTRIGGER_OUTRO_FACES.
    /// </summary>
    private const int ANIMTRIGGER_OUTRO_WIREFRAME = 0;
    private const int ANIMTRIGGER_OUTRO_INVSPACE = 1;
    private const int ANIMTRIGGER_OUTRO_BG_PARTS = 2;
    private const int ANIMTRIGGER_OUTRO_FACES = 3;
    private const int ANIMTRIGGER_COUNT = 4;
    private const int ANIMTRIGGER_FADEOUT_PARTICLE = ANIMTRIGGER_OUTRO_FACES;

    private float m_fTimeSinceInput;
    private float m_fVisibleFaceInterpolator;
    /// <summary>
    /// Per-face alpha values, with a matching array of flags marking which faces have a changed
    /// alpha.
    /// </summary>
    private float[] m_hCurrentFaceAlphaArray;
    private bool[] m_hFaceAlphaDirtyFlagArray;
    private PARTICLEDATA[] m_hParticleDataArray;

    private SGGameUtils.SGGameObject m_hParent;
    private SGGameUtils.SGGameObject[] m_hPartArray;
  }
}
