/*
 * A myling variant that starts out grabbing, has a silent voice and plays no dynamic sound.
 * Otherwise it relies on the SGMyling base. Each frame it runs the base update. Then it either
 * keeps its radial touch zone centred on its screen position or, after more than a second of
 * showing itself, returns to grabbing.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public class SGCompanionMyling: SGGameLogic.SGMyling
	{
		public SGCompanionMyling (): base ( 1 )
		{
			// The state is assigned directly, not through GotoState, and the two room indices are
			// set to different negative values.
			m_nState					= (int)SGMyling.STATE.STATE_GRABBING;
			m_nInitialRoomIndex			= -2;
			m_nCurrentRoomIndex			= -1;
			// The chained assignment copies m_vInitialPos into the transition data, the stored
			// transition start and the transform, so all three start at the same position.
			m_hInst.hTransform.localPosition = m_hInst.vTransitionInitialPos = m_hInst.hTransitionData.vPosition = m_vInitialPos;
		}
		
		public override void Reset()
		{
			base.Reset();
		}
		
		public override void OnChangeActiveRoom( int nRoomIndex )
		{
			base.OnChangeActiveRoom( nRoomIndex );
		}
		
		public override float GetVoiceVolume()
		{
			return( 0.0f );
		}

		/// <summary>
		/// The empty override replaces the base sound processing, so this myling drives no voice
		/// audio per frame.
		/// </summary>
		protected override void ProcessDynamicSounds( float fDeltaTime )
		{	
		}
		
		public override void Update( float fDeltaTime, float fScrollOffset, float fDeltaScrollOffset )
		{
			base.Update( fDeltaTime, fScrollOffset, fDeltaScrollOffset );
			
			// The second branch is tested only when this condition fails. So the zone update takes
			// priority whenever visibility state is 3 and the state is grabbing or later.
			if( m_nVisibilityState == 3 && m_nState >= (int)SGMyling.STATE.STATE_GRABBING )
				GameUtils.InputHandler.UpdateSpecialZoneRadial( m_nSpecialZoneIndex, GameLogic.ConvertWorldPosXToNormScreenPosX( m_hInst.hTransitionData.vPosition.x ), GameLogic.ConvertWorldPosYToNormScreenPosY( m_hInst.hTransitionData.vPosition.y ), 48.0f*DeviceSpecific.INPUTZONE_SCALER );
			else if( m_nState == (int)SGMyling.STATE.STATE_SHOWING_SELF && m_fStateTime > 1.0f )
				GotoState((int)STATE.STATE_GRABBING );
		}
	}
}
