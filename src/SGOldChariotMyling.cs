/*
 * A myling in room 11 at x -2088, y 10, whose escaped position equals its start and which stays
 * hidden while not found. Its update adds one step to the base: while visibility state is 3 and
 * the state is grabbing or later, its radial touch zone follows its on-screen position.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public class SGOldChariotMyling: SGGameLogic.SGMyling
	{
		public SGOldChariotMyling (): base ( 3 )
		{
			m_bHiddenWhenNotFound		= true;
			m_nInitialRoomIndex			= m_nCurrentRoomIndex = 11;
			m_vInitialPos.x				= -2088.0f;
			m_vInitialPos.y				= 10.0f;
			m_vEscapedPos.x				= -2088.0f;
			m_vEscapedPos.y				= 10.0f;
			m_hInst.hTransform.localPosition = m_hInst.vTransitionInitialPos = m_hInst.hTransitionData.vPosition = m_vInitialPos;
		}
		
		public override void Update( float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset )
		{
			base.Update( fDeltaTime, fScrollOffset, fDeltaScrollOffset );
			
			if( m_nVisibilityState == 3 )
			{	
				// Before grabbing, no zone is updated, so the myling can't be touched.
				if( m_nState >= (int)SGMyling.STATE.STATE_GRABBING )
					GameUtils.InputHandler.UpdateSpecialZoneRadial( m_nSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX( m_hInst.hTransitionData.vPosition.x ), GameLogic.ConvertWorldPosYToNormScreenPosY( m_hInst.hTransitionData.vPosition.y ), 48.0f*DeviceSpecific.INPUTZONE_SCALER );
			}
		}
	}
}
