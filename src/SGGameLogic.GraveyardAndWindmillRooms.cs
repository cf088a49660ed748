/*
 * Builds and animates the graveyard and windmill rooms. The graveyard layer loads a three-part
 * church and three holders of scenery meshes, sorts each holder by X, stacks the holders at fixed
 * depths and flattens them into the base layer's item arrays. It then spins the church with the
 * scroll offset and slides or scales it during transitions tied to room indexes 18 to 20. The tree
 * layer loops its items horizontally as the view scrolls and culls them by screen width. The
 * windmill room creates four windmill layers and drives a door sprite, an ambient value and
 * background 1 during a front transition, then restores them when the transition completes.
 */
using UnityEngine;

// <summary>
// The main logic class.
// </summary>
public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGGraveyardLayer : SGLayer
    {
        /// <summary>
        /// Builds everything itself instead of passing its arguments to a base constructor. So it
        /// first fills the shared statics GameUtils, GameLogic and DeviceSpecific, each only while
        /// still null, by looking up components on the core and device objects.
        /// </summary>
        public SGGraveyardLayer( int nEnvType , int nRoomIndex , int nLayerIndex , SGGameUtils.SGGameObject hParent )
        {
            if ( SGGameLogic.SGLayer.GameUtils == null )
            {
                SGGameLogic.SGLayer.GameUtils = ( SGGameUtils ) GameObject.Find( "core" ).GetComponent( "SGGameUtils" );
            }

            if ( SGGameLogic.SGLayer.GameLogic == null )
            {
                SGGameLogic.SGLayer.GameLogic = ( SGGameLogic ) GameObject.Find( "core" ).GetComponent( "SGGameLogic" );
            }

            if ( SGGameLogic.SGLayer.DeviceSpecific == null )
            {
                SGGameLogic.SGLayer.DeviceSpecific = ( SGDeviceSpecific ) GameObject.Find( "device" ).GetComponent( "SGDeviceSpecific" );
            }

            // The church hangs under gameworld/puzzle rather than under this layer. Moving or
            // scaling the layer parent in transitions therefore does not carry the church along,
            // which is why the transition methods move it separately.
            GameObject hGameWorldPuzzle = GameObject.Find("gameworld/puzzle");

            //Initialize church game object.
            SGGameUtils.SGGameObject[] hChurchArray = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_graveyard_01" , "church" , ref SGGameLogic.MATERIAL_INDEX_TABLE , SGGameLogic.MATERIAL_RESOURCE_PREFIX , true );

            // Fixed slots: 0 is the church body, and 1 and 2 are the doors. The getters and every
            // loop over the church rely on this order. Meshes whose names match none of the three
            // are ignored.
            m_hChurchPartArray = new SGGameUtils.SGGameObject[3];

            for ( int i = 0 ; i < hChurchArray.Length ; i++ )
            {
                if ( hChurchArray[i].hGameObject.name == "church" )
                {
                    m_hChurchPartArray[0] = hChurchArray[i];
                }
                else if ( hChurchArray[i].hGameObject.name == "church_door01" )
                {
                    m_hChurchPartArray[1] = hChurchArray[i];
                }
                else if ( hChurchArray[i].hGameObject.name == "church_door02" )
                {
                    m_hChurchPartArray[2] = hChurchArray[i];
                }
            }

            //Parent both door parts to the basic church part to make it easier to position.
            m_hChurchPartArray[1].hTransform.parent = m_hChurchPartArray[0].hTransform;
            // The doors become children of the body, so the rotation set on the body in Update and
            // the position and scale set during transitions move the doors with it.
            m_hChurchPartArray[2].hTransform.parent = m_hChurchPartArray[0].hTransform;
            m_hChurchPartArray[0].hTransform.parent = hGameWorldPuzzle.transform;
            // The chained assignment stores the same position as both the initial value and the
            // current transition value. The body sits at (0, -110, 360) under the puzzle node, and
            // the transitions offset Y from the stored -110.
            m_hChurchPartArray[0].vTransitionInitialPos = m_hChurchPartArray[0].hTransitionData.vPosition = new Vector3( 0.0f , -110.0f , 360.0f );
            // The body starts at 0.4 scale; the front transition lerps from this stored initial
            // scale up to 1.
            m_hChurchPartArray[0].vTransitionInitialScale = m_hChurchPartArray[0].hTransitionData.vScale = new Vector3( 0.4f , 0.4f , 0.4f );
            m_hChurchPartArray[0].hTransform.localScale = m_hChurchPartArray[0].hTransitionData.vScale;

            //We remove sign on X coordinates of the doors in order be able to rotate it properly.
            m_hChurchPartArray[1].hTransitionData.vPosition = m_hChurchPartArray[1].hTransform.localPosition;
            m_hChurchPartArray[1].hTransitionData.vPosition.x *= -1; 
            // The mirrored position is also kept as the initial position, so both stored copies of
            // each door agree before the loop below writes them to the transform.
            m_hChurchPartArray[1].vTransitionInitialPos = m_hChurchPartArray[1].hTransitionData.vPosition;

            m_hChurchPartArray[2].hTransitionData.vPosition = m_hChurchPartArray[2].hTransform.localPosition;
            m_hChurchPartArray[2].hTransitionData.vPosition.x *= -1; 
            m_hChurchPartArray[2].vTransitionInitialPos = m_hChurchPartArray[2].hTransitionData.vPosition;

            //Church parts are enabled by default.  We disable them for now; they will be enabled
            //later when spin transition is initiated.
            for ( int i = 0 ; i < 3 ; i++ )
            {
                // The parts stay hidden until Show enables all three renderers; Update checks the
                // body renderer and does nothing while it is off.
                m_hChurchPartArray[i].hRenderer.enabled = false;
                // Writes the stored positions: (0, -110, 360) for the body and the mirrored local
                // positions for the doors.
                m_hChurchPartArray[i].hTransform.localPosition = m_hChurchPartArray[i].hTransitionData.vPosition;
            }

            //Church needs to face backwards.
            m_hChurchPartArray[0].hTransitionData.qRotation = Quaternion.Euler( 0.0f , 180.0f , 0.0f );
            // 180 degrees is what Update computes for a scroll offset of 0, so there is no jump on
            // the first visible frame.
            m_hChurchPartArray[0].hTransform.localRotation = m_hChurchPartArray[0].hTransitionData.qRotation;

            //Initialize core object.
            m_nLayerIndex = nLayerIndex;

            // The layer parent is named from the layer index, so index 3 gives layer3, and it sits
            // under hParent. The holder beneath it receives every item, so transitions move the
            // whole layer by changing only the parent.
            m_hLayerParent = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject( "layer" + m_nLayerIndex.ToString() );
            m_hLayerParent.hTransform.parent = hParent.hTransform;

            m_hLayerHolder = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObject( "holder" );
            m_hLayerHolder.hTransform.parent = m_hLayerParent.hTransform;

            bool bHasDecals = false;
            bool bHasSeams = false;

            // The parent is pushed to Z -20, and the same value is stored as the initial Z.
            m_hLayerParent.vTransitionInitialPos.z = m_hLayerParent.hTransitionData.vPosition.z = -20.0f;
            m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

            // The room index is made relative to the environment's first room. Plus one and
            // formatted with d2, it names the mesh collection, so a relative index of 0 selects
            // the collection ending in 01.
            int nRoomPieceIndex = nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[nEnvType];

            //Initialize item holders.
            m_hItemHolderArray = new ITEMHOLDER[3];

            for ( int i = 0 ; i < 3 ; i++ )
            {
                // Only holder 0 checks items for decals; items in holders 1 and 2 are never
                // flagged. The holder depths work out to 0, -2 and -4.
                bHasDecals = ( i == 0 );
                float fDepth = i * -2.0f;

                m_hItemHolderArray[i] = new ITEMHOLDER();
                // Loads the meshes named layer30, layer31 and layer32 for i = 0, 1 and 2. A null
                // result leaves that holder empty: no flags array is made, and the transfer loop
                // below counts it as zero items.
                m_hItemHolderArray[i].m_hItemArray = SGGameLogic.SGLayer.GameUtils.GameObjectHandler.CreateSGGameObjectsViaMeshCollection("room_" + SGGameLogic.ENV_PREFIX_TABLE[nEnvType] + ( nRoomPieceIndex + 1 ).ToString( "d2" ) , "layer3" + i , ref SGGameLogic.MATERIAL_INDEX_TABLE , SGGameLogic.MATERIAL_RESOURCE_PREFIX );
                if ( m_hItemHolderArray[i].m_hItemArray != null )
                {
                    int nItemCount = m_hItemHolderArray[i].m_hItemArray.Length;
                    // Running total over all holders; it sizes the flat item and flag arrays after
                    // the loop.
                    m_nLayerItemCount += nItemCount;

                    //Sort parts by increasing X positions.
                    for ( int j = 0 ; j < ( nItemCount - 1 ) ; j++ )
                    {
                        for ( int k = j + 1 ; k < nItemCount ; k++ )
                        {
                            // Exchange sort, ascending by initial X, swapping only on strictly
                            // greater. For items at X 50, 10 and 30, the pass for the first slot
                            // gives 10, 50, 30 and the next gives 10, 30, 50.
                            if ( m_hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.x > m_hItemHolderArray[i].m_hItemArray[k].vTransitionInitialPos.x )
                            {
                                SGGameUtils.SGGameObject hTempObject = m_hItemHolderArray[i].m_hItemArray[j];
                                m_hItemHolderArray[i].m_hItemArray[j] = m_hItemHolderArray[i].m_hItemArray[k];
                                m_hItemHolderArray[i].m_hItemArray[k] = hTempObject;
                            }
                        }
                    }

                    // The flags run parallel to the item array, and bit 1 marks a decal.
                    m_hItemHolderArray[i].m_hItemFlags = new int[nItemCount];

                    //Move item holder children to layer's holder.
                    for ( int j = 0 ; j < nItemCount ; j++ )
                    {
                        float fInitialDepth = fDepth;
                        m_hItemHolderArray[i].m_hItemFlags[j] = 0;
                        // A decal in holder 0 goes to Z -1, between plain holder 0 items at 0 and
                        // holder 1 items at -2.
                        if ( bHasDecals && m_hItemHolderArray[i].m_hItemArray[j].hGameObject.name.Contains( "decal" ) )
                        {
                            fInitialDepth -= 1.0f;
                            m_hItemHolderArray[i].m_hItemFlags[j] |= 1;
                        }

                        // Items leave their loaded parent for the layer holder. Only Z is
                        // overwritten; X and Y keep their stored values when written to the
                        // transform.
                        m_hItemHolderArray[i].m_hItemArray[j].hTransform.parent = m_hLayerHolder.hTransform;
                        m_hItemHolderArray[i].m_hItemArray[j].vTransitionInitialPos.z = m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition.z = fInitialDepth;
                        m_hItemHolderArray[i].m_hItemArray[j].hTransform.localPosition = m_hItemHolderArray[i].m_hItemArray[j].hTransitionData.vPosition;
                    }

                    //Seaming.
                    if ( bHasSeams )
                    {
                        int nSeamed = 0;

                        for ( int s = 0 ; s < nItemCount ; s++ )
                        {
                            //Tile with decals must not be seamed.
                            if ( ( m_hItemHolderArray[i].m_hItemFlags[s] & 1 ) != 0 )
                            {
                                continue;
                            }

                            //Only meshes can be seamed.
                            if ( ( m_hItemHolderArray[i].m_hItemFlags[s] & 512 ) != 0 )
                            {
                                continue;
                            }

                            //Object that have been seamed must not be seamed.
                            if ( ( m_hItemHolderArray[i].m_hItemFlags[s] & 32 ) != 0 )
                            {
                                continue;
                            }

                            float fLeftBoundary = m_hItemHolderArray[i].m_hItemArray[s].hTransitionData.vPosition.x + m_hItemHolderArray[i].m_hItemArray[s].vMinBounds.x;
                            float fRightBoundary = m_hItemHolderArray[i].m_hItemArray[s].hTransitionData.vPosition.x + m_hItemHolderArray[i].m_hItemArray[s].vMaxBounds.x;

                            for ( int t = 0 ; t < nItemCount ; t++ )
                            {
                                if ( ( m_hItemHolderArray[i].m_hItemFlags[t] & 1 ) == 0 && ( m_hItemHolderArray[i].m_hItemFlags[t] & 512 ) == 0 )
                                {
                                    continue;
                                }

                                if ( ( m_hItemHolderArray[i].m_hItemFlags[t] & 32 ) != 0 )
                                {
                                    continue;
                                }

                                //We check if it lies within the horizontal bounds of a mesh.
                                if ( m_hItemHolderArray[i].m_hItemArray[t].hTransitionData.vPosition.x > ( fLeftBoundary - 1.0f ) && m_hItemHolderArray[i].m_hItemArray[t].hTransitionData.vPosition.x < ( fRightBoundary + 1.0f ) )
                                {
                                    m_hItemHolderArray[i].m_hItemArray[t].vTransitionInitialPos.x = m_hItemHolderArray[i].m_hItemArray[t].vTransitionInitialPos.x - ( nSeamed * SGGameLogic.SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE );
                                    m_hItemHolderArray[i].m_hItemArray[t].hTransitionData.vPosition.x = m_hItemHolderArray[i].m_hItemArray[t].vTransitionInitialPos.x;
                                    m_hItemHolderArray[i].m_hItemArray[t].hTransform.localPosition = m_hItemHolderArray[i].m_hItemArray[t].hTransitionData.vPosition;

                                    m_hItemHolderArray[i].m_hItemFlags[t] |= 32;
                                }
                            }

                            m_hItemHolderArray[i].m_hItemArray[s].vTransitionInitialPos.x = m_hItemHolderArray[i].m_hItemArray[s].vTransitionInitialPos.x - ( nSeamed * SGGameLogic.SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE );
                            m_hItemHolderArray[i].m_hItemArray[s].hTransitionData.vPosition.x = m_hItemHolderArray[i].m_hItemArray[s].vTransitionInitialPos.x;
                            m_hItemHolderArray[i].m_hItemArray[s].hTransform.localPosition = m_hItemHolderArray[i].m_hItemArray[s].hTransitionData.vPosition;

                            m_hItemHolderArray[i].m_hItemFlags[s] |= 32;
                            nSeamed++;
                        }
                    }

                    //Calculate layer's left and right boundaries.
                    if ( i == 0 )
                    {
                        // Sentinels let the first item's edges replace them, and the bounds come
                        // from holder 0 only. If holder 0 loaded an empty array, these sentinel
                        // values remain.
                        m_fLayerLeftBoundaryX = 999999.0f;
                        m_fLayerRightBoundaryX = -999999.0f;
        
                        for ( int s = 0 ; s < nItemCount ; s++ )
                        {
                            if ( bHasSeams && ( m_hItemHolderArray[i].m_hItemFlags[s] & 1 ) != 0 )
                            {
                                continue;
                            }

                            // Edges are the item's X plus its local min and max bounds. For an
                            // item at X 100 with bounds -20 to 30, the span is 80 to 130, and the
                            // layer bounds grow to cover it.
                            m_fLayerLeftBoundaryX = Mathf.Min( m_fLayerLeftBoundaryX, m_hItemHolderArray[i].m_hItemArray[s].hTransitionData.vPosition.x + m_hItemHolderArray[i].m_hItemArray[s].vMinBounds.x );
                            m_fLayerRightBoundaryX = Mathf.Max( m_fLayerRightBoundaryX, m_hItemHolderArray[i].m_hItemArray[s].hTransitionData.vPosition.x + m_hItemHolderArray[i].m_hItemArray[s].vMaxBounds.x );
                        }

                        //Center the meshes to assure correct mesh seaming later.
                        if ( bHasSeams )
                        {
                            m_fLayerRightBoundaryX -= SGGameLogic.SGLayer.DeviceSpecific.MANUAL_SEAMING_SIZE;
                        }
                    }
                }
            }

            //Transfer layer items to internal array.
            m_hLayerItemFlags = new int[m_nLayerItemCount];
            m_hLayerItemArray = new SGGameUtils.SGGameObject[m_nLayerItemCount];

            int nIndex = 0;
            for ( int i = 0 ; i < 3 ; i++ )
            {
                // m_hItemArray can be null when a mesh collection returned nothing (see the check
                // above); such a holder contributes no items.
                int nItemCount = ( m_hItemHolderArray[i].m_hItemArray != null ) ? m_hItemHolderArray[i].m_hItemArray.Length : 0;
                for ( int j = 0 ; j < nItemCount ; j++ )
                {
                    m_hLayerItemFlags[nIndex] = m_hItemHolderArray[i].m_hItemFlags[j];
                    m_hLayerItemArray[nIndex] = m_hItemHolderArray[i].m_hItemArray[j];
                    nIndex++;
                }
            }
        }

        /// <summary>
        /// Returns the body, which is the parent of both doors, so moving it moves the whole
        /// church.
        /// </summary>
        public SGGameUtils.SGGameObject GetChurchInstance()
        {
            return m_hChurchPartArray[0];
        }

        public SGGameUtils.SGGameObject GetChurchLeftDoorInstance()
        {
            return m_hChurchPartArray[1];
        }

        public SGGameUtils.SGGameObject GetChurchRightDoorInstance()
        {
            return m_hChurchPartArray[2];
        }

        /// <summary>
        /// Besides showing the base layer, enables all three church renderers, which is what lets
        /// Update rotate the church again.
        /// </summary>
        public override void Show()
        {
            base.Show();

            //If we are in normal state, make sure that church is also visible.
            for ( int i = 0 ; i < 3 ; i++ )
            {
                m_hChurchPartArray[i].hRenderer.enabled = true;
            }
        }

        /// <summary>
        /// Plain Hide also hides the church.
        /// </summary>
        public override void Hide()
        {
            Hide( true );
        }

        /// <summary>
        /// Passing false hides the layer through the base but keeps the church drawn. Update keeps
        /// rotating it then, since it checks only the church body renderer.
        /// </summary>
        public void Hide( bool bHideChurch )
        {
            base.Hide();

            //If we are in normal state, make sure that church is also hidden.
            if ( bHideChurch == true )
            {
                for ( int i = 0 ; i < 3 ; i++ )
                {
                    m_hChurchPartArray[i].hRenderer.enabled = false;
                }
            }
        }

        public override void Update( float fDeltaTime , float fScrollOffset , float fDeltaScrollOffset )
        {
            //Make sure that church is visible. If not, return.
            if ( m_hChurchPartArray[0].hRenderer.enabled == false )
            {
                return;
            }

            // The scroll offset divided by GRAVEYARD_CHURCH_WRAP_OFFSET, clamped to -1..1, maps to
            // 0..360 degrees. 0 gives 180, half the offset gives 270, and any offset at or past
            // either end gives 0 or 360, the same facing.
            float fChurchRotation = 180.0f + ( Mathf.Clamp( ( fScrollOffset / GRAVEYARD_CHURCH_WRAP_OFFSET ) , -1.0f , 1.0f ) * 180.0f );
            m_hChurchPartArray[0].hTransitionData.qRotation = Quaternion.Euler( 0.0f , fChurchRotation , 0.0f );
            m_hChurchPartArray[0].hTransform.localRotation = m_hChurchPartArray[0].hTransitionData.qRotation;

            // Culling runs only on frames when the church is visible, since the early return skips
            // it.
            ApplyCulling();
        }

        public override void UpdateDuringBackTransition( float fTransitionValue , SGPath hPath )
        {
            if ( m_bHidden == true )
            {
                return;
            }

            // The easing is applied before every use below, so the -320 and -600 offsets follow
            // the eased value, not the raw one.
            fTransitionValue = SGLayer.GameUtils.GetSmoothInterpolator( fTransitionValue );

            //We move forest, tombstone and crow only if these rooms are directly involved in the transition.
            if ( ( SGLayer.GameLogic.GetActiveRoomIndex() == 18 ) || ( hPath.GetDestPath().GetRoomIndex() == 18 ) )
            {
                // At eased value 1 the layer parent sits at Y -320.
                m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * -320.0f;
                m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

                // Layer scale starts at 0.8 + 0.2
                // and shrinks to 0.8 as the transition completes.
                m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 0.8f + ( ( 1.0f - fTransitionValue ) * 0.2f );
                m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

                // The church's Y is offset from its stored initial Y, so repeated calls do not
                // accumulate: eased 0.5 gives -110 - 300 = -410, and eased 1 gives -710.
                m_hChurchPartArray[0].hTransitionData.vPosition.y = m_hChurchPartArray[0].vTransitionInitialPos.y + ( fTransitionValue * -600.0f );
                m_hChurchPartArray[0].hTransform.localPosition = m_hChurchPartArray[0].hTransitionData.vPosition;
            
                // Transition culling runs only inside the room check; outside it, the layer keeps
                // its last positions and visibility.
                ApplyTransitionCulling( hPath );
            }
        }

        public override void UpdateDuringFrontTransition( float fTransitionValue , SGPath hPath )
        {
            if ( m_bHidden == true )
            {
                return;
            }

            // Eased before use, so the 0.2 threshold below tests the eased value.
            fTransitionValue = SGLayer.GameUtils.GetSmoothInterpolator( fTransitionValue );

            //We move forest, tombstone and crow only if these rooms are directly involved in the transition.
            if ( ( SGLayer.GameLogic.GetActiveRoomIndex() == 19 ) || ( SGLayer.GameLogic.GetActiveRoomIndex() == 20 ) )
            {
                // At eased value 1 the layer parent falls to Y -300 and doubles its X and Y scale.
                float fForestDelta = fTransitionValue * -300.0f;
                m_hLayerParent.hTransitionData.vPosition.y = fForestDelta;
                m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

                m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1.0f + fTransitionValue;
                m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

                //We delay the appearance of the church.
                float fChurchDelta;
                // Once past 0.2, the church offset snaps to a fixed -64
                // instead of continuing the linear -320 slope.
                if ( fTransitionValue > 0.2f )
                {
                    // At exactly 0.2 the linear branch gives 0.2 * -320 = -64, so both branches
                    // meet, and from then on the church holds at -110 - 64 = -174.
                    fChurchDelta = -64.0f;
                }
                else
                {
                    fChurchDelta = fTransitionValue * -320.0f;
                }
                
                m_hChurchPartArray[0].hTransitionData.vPosition.y = m_hChurchPartArray[0].vTransitionInitialPos.y + fChurchDelta;
                m_hChurchPartArray[0].hTransform.localPosition = m_hChurchPartArray[0].hTransitionData.vPosition;

                // Vector3.Lerp clamps its factor to 0..1, so the church scale goes from the stored
                // 0.4 to 1; eased 0.5 gives 0.7.
                m_hChurchPartArray[0].hTransitionData.vScale = Vector3.Lerp( m_hChurchPartArray[0].vTransitionInitialScale , Vector3.one , fTransitionValue );
                m_hChurchPartArray[0].hTransform.localScale = m_hChurchPartArray[0].hTransitionData.vScale;
            
                ApplyTransitionCulling( hPath );
            }
        }

        //Item holder structure.
        private struct ITEMHOLDER
        {
            /// <summary>
            /// Parallel arrays for one holder: items and flags share indexes, and the flags array
            /// is created only when items were loaded.
            /// </summary>
            public SGGameUtils.SGGameObject[] m_hItemArray;
            public int[] m_hItemFlags;
        };
    }

    /// <summary>
    /// A layer whose items come from the base constructor and scroll in a horizontal loop at the
    /// parallax rate LAYER_PARALLAX_SCALER[5].
    /// </summary>
    public class SGGraveyardTreeLayer : SGLayer
    {
        /// <summary>
        /// Does no setup of its own.
        /// </summary>
        public SGGraveyardTreeLayer()
        {
        }

        public SGGraveyardTreeLayer( int nEnvType , int nRoomIndex , int nLayerIndex , SGGameUtils.SGGameObject hParent ) : base( nEnvType , nRoomIndex , nLayerIndex , hParent )
        {
            // The loop span is 4096 times the scaler, centered on 0. With a scaler of 0.5 it runs
            // from -1024 to 1024, and wrapping moves an item by 2048.
            m_fLayerLeftBoundaryX = -2048.0f * LAYER_PARALLAX_SCALER[5];
            m_fLayerRightBoundaryX = 2048.0f * LAYER_PARALLAX_SCALER[5];
        }

        public override void Update( float fDeltaTime , float fScrollOffset , float fDeltaScrollOffset )
        {
            if ( m_bHidden == true )
            {
                return;
            }

            // Items move opposite to the scroll delta, scaled by the parallax factor: a delta of
            // 10 with a scaler of 0.5 moves every item by -5.
            float fGyhScrollValue = -fDeltaScrollOffset * LAYER_PARALLAX_SCALER[5];

            for ( int i = 0 ; i < m_nLayerItemCount ; i++ )
            {
                m_hLayerItemArray[i].hTransitionData.vPosition.x += fGyhScrollValue;

                //If trees go off-bounds on the leftside of screen,
                //move them to the right of screen.
                if ( ( m_hLayerItemArray[i].hTransitionData.vPosition.x + m_hLayerItemArray[i].vMinBounds.x ) > m_fLayerRightBoundaryX )
                {
                    // An item whose left edge has passed the right boundary shifts left by the
                    // full span. Only one shift happens per frame, so a delta larger than the span
                    // leaves the item outside until later frames.
                    m_hLayerItemArray[i].hTransitionData.vPosition.x -= ( m_fLayerRightBoundaryX - m_fLayerLeftBoundaryX );

                    continue;
                }

                //If trees go off-bounds on the rightside of screen,
                //move them to the left of screen.
                if ( ( m_hLayerItemArray[i].hTransitionData.vPosition.x + m_hLayerItemArray[i].vMaxBounds.x ) < m_fLayerLeftBoundaryX )
                {
                    // The mirror case: an item whose right edge is left of the left boundary moves
                    // right by the same span.
                    m_hLayerItemArray[i].hTransitionData.vPosition.x += ( m_fLayerRightBoundaryX - m_fLayerLeftBoundaryX );

                    continue;
                }
            }

            // Culling runs after the moves, so visibility uses the new X values. The loop below
            // writes positions only for visible items, while hidden ones keep their updated data
            // until a frame in which they turn visible.
            ApplyCulling();

            //Apply new positions only to objects that were not culled away.
            for ( int i = 0 ; i < m_nLayerItemCount ; i++ )
            {
                if ( m_hLayerItemArray[i].hRenderer.enabled == true )
                {
                    m_hLayerItemArray[i].hTransform.localPosition = m_hLayerItemArray[i].hTransitionData.vPosition;
                }
            }
        }

        /// <summary>
        /// An item is visible when any part of it lies within the scene half width plus a margin of
        /// 8 on each side, using the holder's stored X plus the item's. With a half width of 512,
        /// an item at world X 600 with min bound -100 has its left edge at 500, under 520, so it
        /// stays enabled.
        /// </summary>
        protected override void ApplyCulling()
        {
            //Don't apply culling if culling was already applied this frame.
            if ( ( m_bHidden == true ) || ( m_nAppliedCullingFrameIndex == Time.frameCount ) )
            {
                return;
            }
            for ( int i = 0 ; i < m_nLayerItemCount ; i++ )
            {
                float fWorldPositionX = m_hLayerHolder.hTransitionData.vPosition.x + m_hLayerItemArray[i].hTransitionData.vPosition.x;

                if ( ( ( fWorldPositionX + m_hLayerItemArray[i].vMinBounds.x ) > ( 8.0f + SGGameLogic.SGLayer.DeviceSpecific.GAMESCENE_HALFWIDTH ) ) || ( ( fWorldPositionX + m_hLayerItemArray[i].vMaxBounds.x ) < ( -8.0f - SGGameLogic.SGLayer.DeviceSpecific.GAMESCENE_HALFWIDTH ) ) )
                {
                    m_hLayerItemArray[i].hRenderer.enabled = false;
                }
                else
                {
                    m_hLayerItemArray[i].hRenderer.enabled = true;
                }
            }

            // The stamp is set only after a full pass. A hidden layer leaves it untouched, so
            // culling runs again on the first frame the layer is shown.
            m_nAppliedCullingFrameIndex = Time.frameCount;
        }

        public override void UpdateDuringBackTransition( float fTransitionValue , SGPath hPath )
        {
            if ( m_bHidden == true )
            {
                return;
            }

            //We move forest, tombstone and crow only if these rooms are directly involved in the transition.
            if ( ( SGLayer.GameLogic.GetActiveRoomIndex() == 18 ) || ( hPath.GetDestPath().GetRoomIndex() == 18 ) )
            {
                // Uses the raw value, not the eased one: alpha is 1 at 0, 0.5 at 0.25, and 0 from
                // 0.5 on, so items fade out over the first half.
                float fAlphaValue = Mathf.Clamp01( 1.0f - fTransitionValue - ( 0.5f ) ) * 2.0f;
                for ( int i = 0 ; i < m_nLayerItemCount ; i++ )
                {
                    // Alpha is written only to items already enabled; a culled item keeps the
                    // alpha it last had.
                    if ( m_hLayerItemArray[i].hRenderer.enabled == true )
                    {
                        SGLayer.GameUtils.GameObjectHandler.SetMeshVertexAlphaColor( m_hLayerItemArray[i] , fAlphaValue );
                    }
                }
            }

            // Unlike the room-gated fade above, transition culling runs for every path while the
            // layer is shown.
            ApplyTransitionCulling( hPath );
        }

        public override void UpdateDuringFrontTransition( float fTransitionValue , SGPath hPath )
        {
            if ( m_bHidden == true )
            {
                return;
            }

            //We move forest, tombstone and crow only if these rooms are directly involved in the transition.
            if ( ( SGLayer.GameLogic.GetActiveRoomIndex() == 20 ) || ( hPath.GetDestPath().GetRoomIndex() == 20 ) )
            {
                //We must move away the forest only if we are in first half of the
                //transition. Second part of transition is backtransition, so we will only
                //show the forest as a part of new room ambience.
                if ( fTransitionValue < 0.5f )
                {
                    // Runs only below raw 0.5; later calls move nothing, so items keep the last
                    // offset written. The first half is stretched to 0..1 before easing, so raw
                    // 0.25 becomes 0.5.
                    fTransitionValue *= 2.0f;
                    float fTransitionValueSine = SGLayer.GameUtils.GetSmoothInterpolator( fTransitionValue );
                    // Each item is pushed outward by up to 64 by the sign of its initial X.
                    // Mathf.Sign returns 1 for 0, so an item at 0 moves right. Starting from the
                    // initial X on each call keeps the offset from piling up.
                    float fOffset = fTransitionValueSine * 64.0f;
                    for ( int i = 0 ; i < m_nLayerItemCount ; i++ )
                    {
                        m_hLayerItemArray[i].hTransitionData.vPosition.x = m_hLayerItemArray[i].vTransitionInitialPos.x;
                        m_hLayerItemArray[i].hTransitionData.vPosition.x += ( Mathf.Sign( m_hLayerItemArray[i].vTransitionInitialPos.x ) * fOffset );
                        m_hLayerItemArray[i].hTransform.localPosition = m_hLayerItemArray[i].hTransitionData.vPosition;
                    }
                }
            }

            ApplyTransitionCulling( hPath );
        }
    }

    /// <summary>
    /// A room made of four windmill layers. It exposes a door sprite, a pin object on the wing
    /// decal, a hidden flag and an ambient value, and during a front transition it also pushes
    /// background 1 down and scales it up.
    /// </summary>
    public class SGWindmillRoom : SGRoom
    {
        public SGWindmillRoom()
        {
        }

        /// <summary>
        /// Like the graveyard layer, fills the shared GameLogic and GameUtils statics on first use,
        /// then sets the room's counts and indexes before building the layers.
        /// </summary>
        public SGWindmillRoom( int nEnvType , int nBgndType , int nRoomIndex )
        {
            if ( SGGameLogic.SGRoom.GameLogic == null )
            {
                SGGameLogic.SGRoom.GameLogic = ( SGGameLogic ) GameObject.Find( "core" ).GetComponent( "SGGameLogic" );
            }

            if ( SGGameLogic.SGRoom.GameUtils == null )
            {
                SGGameLogic.SGRoom.GameUtils = ( SGGameUtils ) GameObject.Find( "core" ).GetComponent( "SGGameUtils" );
            }

            GameObject hGameWorld = GameObject.Find("gameworld");

            m_nEnvType = nEnvType;
            m_nBgndType = nBgndType;
            m_nRoomIndex = nRoomIndex;

            // Four layers, matching the array filled below; layer 1 is the boundary layer and
            // layer 3 the foreground layer.
            m_nLayerCount = 4;
            m_nBoundaryLayerIndex = 1;
            m_nForegroundLayerIndex = 3;

            int nRoomPieceIndex = m_nRoomIndex - SGGameLogic.ENV_ROOMINDEX_OFFSET_TABLE[m_nEnvType];

            // The room parent is named from the environment prefix and the relative index plus one
            // as two digits, and placed under gameworld.
            m_hRoomParent = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject( SGGameLogic.ENV_PREFIX_TABLE[m_nEnvType] + ( nRoomPieceIndex + 1 ).ToString( "d2" ) );
            m_hRoomParent.hTransform.parent = hGameWorld.transform;

            //Create layer arrays.
            m_hLayerArray = new SGGameLogic.SGLayer[m_nLayerCount];
            // Array slots 0 to 3 load windmill layers 2 to 5 of this room; slot 1 holds the door
            // and wing decals looked up next.
            m_hLayerArray[0] = new SGGameLogic.SGWindmillLayer( m_nEnvType , m_nRoomIndex , 2 , m_hRoomParent ); //Hills.
            m_hLayerArray[1] = new SGGameLogic.SGWindmillLayer( m_nEnvType , m_nRoomIndex , 3 , m_hRoomParent ); //House.
            m_hLayerArray[2] = new SGGameLogic.SGWindmillLayer( m_nEnvType , m_nRoomIndex , 4 , m_hRoomParent ); //Crows.
            m_hLayerArray[3] = new SGGameLogic.SGWindmillLayer( m_nEnvType , m_nRoomIndex , 5 , m_hRoomParent ); //Peg.

            // The lookup may return null, and every later door access in this class checks for it.
            m_hDoor = m_hLayerArray[1].GetLayerItem("layer3_door_decal");
            if ( m_hDoor != null )
            {
                // The door is placed at Z -2 in its layer, and its mesh is readied for polygon UVs
                // before frame 0 is set.
                m_hDoor.vTransitionInitialPos.z = m_hDoor.hTransitionData.vPosition.z = -2.0f;
                m_hDoor.hTransform.localPosition = m_hDoor.hTransitionData.vPosition;

                SGGameLogic.SGRoom.GameUtils.GameObjectHandler.PrepareMeshToUsePolygonUV(m_hDoor.hMesh);
                SetWindmillDoorSprite(0);
            }

            SGGameUtils.SGGameObject hWingDecal = m_hLayerArray[1].GetLayerItem("layer3_wing01_decal");
            if ( hWingDecal != null )
            {
                // The pin is a child of the wing decal at local (266, 40, -1), so it follows that
                // decal's motion. It stays null when the decal is missing.
                m_hWingPin = SGGameLogic.SGRoom.GameUtils.GameObjectHandler.CreateSGGameObject( "pin" );
                m_hWingPin.hTransform.parent = hWingDecal.hTransform;
                m_hWingPin.hTransitionData.vPosition = new Vector3( 266.0f , 40.0f , -1.0f );
                m_hWingPin.hTransform.localPosition = m_hWingPin.hTransitionData.vPosition;
            }

            // The room starts hidden, which agrees with the flag's default of true.
            Hide();
        }

        /// <summary>
        /// Hidden sets the ambient value to 0 and visible sets it to 1, and any transition is
        /// marked over.
        /// </summary>
        public override void Reset(bool bHidden)
        {
            m_bWindmillRoomHidden = bHidden;

            m_bWindmillTransitionInProgress = false;
            m_fWindmillTransitionAmbientColor = ( bHidden == false ) ? 1.0f : 0.0f;
        }
        
        public override void Show()
        {
            base.Show();

            // After the base shows the room, the flag is cleared only when room 15 is active;
            // showing the room while another room is active still reports it hidden.
            m_bWindmillRoomHidden = ( SGGameLogic.SGRoom.GameLogic.GetActiveRoomIndex() != 15 );
        }

        public SGGameUtils.SGGameObject GetDoorInstance()
        {
            return m_hDoor;
        }

        public SGGameUtils.SGGameObject GetWingPinInstance()
        {
            return m_hWingPin;
        }

        /// <summary>
        /// Each frame steps 0.0625 in U from 0 while V stays at 0.90625, so frame 3 gives U 0.1875.
        /// The null check follows the arithmetic, which touches no door data.
        /// </summary>
        private void SetWindmillDoorSprite( int nAnimFrame )
        {
            float fDoorU = nAnimFrame * 0.0625f;
            float fDoorV = 0.90625f;
            if ( m_hDoor == null )
            {
                return;
            }
            SGGameLogic.SGRoom.GameUtils.GameObjectHandler.SetPolygonUV( m_hDoor.hMesh , 0.0625f , 0.09375f , fDoorU , fDoorV );
        }

        public bool IsWindmillRoomHidden()
        {
            return m_bWindmillRoomHidden;
        }

        public bool IsWindmillTransitionInProgress()
        {
            return m_bWindmillTransitionInProgress;
        }

        public float GetWindmillTransitionAmbientColor()
        {
            return m_fWindmillTransitionAmbientColor;
        }

        /// <summary>
        /// Sets the final state from bHide: hidden gives ambient 0, shown gives 1, and the
        /// transition flag clears.
        /// </summary>
        public override void OnTransitionComplete( bool bHide , int nPendingActiveRoomIndex )
        {
            base.OnTransitionComplete( bHide , nPendingActiveRoomIndex );

            m_bWindmillRoomHidden = bHide;

            m_bWindmillTransitionInProgress = false;
            m_fWindmillTransitionAmbientColor = ( bHide == false ) ? 1.0f : 0.0f;

            //We have to manually reset the background offset since
            //during transition it won't be properly backtransitioned
            //for the Exit room which is the source room of the transition.
            if ( nPendingActiveRoomIndex == 15 )
            {
                // When room 15 becomes active, the door goes back to frame 0 and background 1 back
                // to offset 0 and scale 1, undoing what the front transition applied.
                SetWindmillDoorSprite(0);
                SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndOffsetY(1, 0.0f);
                SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndScaleFactor(1, 1.0f);
            }
        }

        public override void UpdateDuringFrontTransition( float fTransitionValue , SGPath hPath )
        {
            // The base runs first and the flags are set afterwards, so callers reading them see
            // this call's state.
            base.UpdateDuringFrontTransition( fTransitionValue , hPath );

            m_bWindmillTransitionInProgress = true;

            // The room counts as hidden from raw progress 0.5 on, which also stops the background
            // changes below.
            m_bWindmillRoomHidden = ( fTransitionValue >= 0.5f );

            // The ambient value fades over the first 0.3: 0.15 gives 0.5, and 0.3 and beyond give
            // 0.
            m_fWindmillTransitionAmbientColor = 1.0f - Mathf.Clamp01( fTransitionValue / 0.3f );

            // Frame index scales transition progress so the door steps through frames 0..4 over
            // the first 0.2 of the transition; the clamp holds it at frame 4
            // for the rest. With a value of 0.5, progress 0.25 gives (int)(0.25 / 0.5 * 5) = 2.
            int fAnimFrame = Mathf.Clamp( ( int ) ( fTransitionValue / 0.2f * 5 ) , 0 , 4 );
            // For example, progress 0.1 gives (int)(0.1 / 0.2 * 5) = 2, so U is 0.125. From about
            // 0.16 on, the product reaches 4 or more and is held at 4.
            SetWindmillDoorSprite( fAnimFrame );

            if ( m_bWindmillRoomHidden == false )
            {
                //When transition to/from his room is in progress,
                //move background down and scale it up.
                SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndOffsetY(1, fTransitionValue * -128.0f);
                // Applied only while progress is under 0.5, so background 1 reaches at most about
                // Y -64 and scale 1.25. OnTransitionComplete restores 0 and 1 when room 15 becomes
                // active.
                SGGameLogic.SGRoom.GameLogic.EnviroHandler.ApplyBgndScaleFactor(1, 1.0f + ( fTransitionValue * 0.5f ) );
            }
        }

        /// <summary>
        /// The defaults match Reset(true): hidden, no transition, ambient 0. The door and pin stay
        /// null unless their decals are found.
        /// </summary>
        private bool m_bWindmillRoomHidden = true;
        private bool m_bWindmillTransitionInProgress = false;
        private float m_fWindmillTransitionAmbientColor = 0.0f;
        private SGGameUtils.SGGameObject m_hDoor = null;
        private SGGameUtils.SGGameObject m_hWingPin = null;
    }

    /// <summary>
    /// The layer type used for all four windmill room layers; only the front transition is
    /// customized.
    /// </summary>
    public class SGWindmillLayer : SGLayer
    {
        public SGWindmillLayer()
        {
        }

        public SGWindmillLayer( int nEnvType , int nRoomIndex , int nLayerIndex , SGGameUtils.SGGameObject hParent ) : base( nEnvType , nRoomIndex , nLayerIndex , hParent )
        {
        }

        /// <summary>
        /// In the first half the layer falls, grows, is culled and fades. In the second half every
        /// item is disabled. Item rotation continues in both halves.
        /// </summary>
        public override void UpdateDuringFrontTransition( float fTransitionValue , SGPath hPath )
        {
            if ( m_bHidden == true )
            {
                return;
            }

            if ( fTransitionValue < 0.5f )
            {
                // At 0.25 the parent is at Y -64 with scale 1.5; just under 0.5 it nears -128 and
                // 2.
                m_hLayerParent.hTransitionData.vPosition.y = fTransitionValue * ( -256.0f );
                m_hLayerParent.hTransform.localPosition = m_hLayerParent.hTransitionData.vPosition;

                m_hLayerParent.hTransitionData.vScale.x = m_hLayerParent.hTransitionData.vScale.y = 1.0f + ( fTransitionValue * 2.0f );
                m_hLayerParent.hTransform.localScale = m_hLayerParent.hTransitionData.vScale;

                // Culling precedes the fade, so the fade can pick out the items that are enabled
                // now.
                ApplyTransitionCulling( hPath );

                float fValue = 1.0f - Mathf.Clamp01( fTransitionValue / 0.3f );
                for ( int i = 0 ; i < m_nLayerItemCount ; i++ )
                {
                    // Flag 8 records that an item has been faded once, so it keeps getting the
                    // current value even after culling disables it. The value uses the same 0.3
                    // ramp as the room's ambient value.
                    if ( ( m_hLayerItemArray[i].hRenderer.enabled == true ) || ( ( m_hLayerItemFlags[i] & 8 ) != 0 ) )
                    {
                        SGLayer.GameUtils.GameObjectHandler.SetMeshVertexColorSingleValue( m_hLayerItemArray[i] , fValue );
                        m_hLayerItemFlags[i] |= 8;
                    }
                }
            }
            else
            {
                for ( int i = 0 ; i < m_nLayerItemCount ; i++ )
                {
                    m_hLayerItemArray[i].hRenderer.enabled = false;
                }

                // Stamping the frame marks culling as done, so a culling method that checks the
                // stamp does not re-enable the items this frame.
                m_nAppliedCullingFrameIndex = Time.frameCount;
            }

            // Continuous item rotation runs in both halves, including after every item has been
            // disabled.
            ApplyItemContinuousRotation();
        }
    }

    public partial class SGWindmillInside : SGRoom
    {
        /// <summary>
        /// The fields keep their declared defaults: hidden, no transition in progress, transition
        /// value and ambient color at 0, and no fog array.
        /// </summary>
        public SGWindmillInside()
        {
        }
        
        private const int WINDMILLINSIDE_FOG_TOTALCOUNT = 2;
        
        private bool m_bWindmillInsideHidden = true;
        private bool m_bWindmillInsideTransitionInProgress = false;
        private float m_fWindmillInsideTransitionValue = 0.0f;
        private float m_fWindmillInsideTransitionAmbientColor = 0.0f;
        private SGCustomFogLayer[] m_hWindmillInsideFogArray;
    }
}
