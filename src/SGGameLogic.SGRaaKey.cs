/*
 * Holds one RaaKey's state number, timer, alpha, two game objects and a key-effects helper, plus
 * static handles to the scene's core and device components that every instance shares.
 */
using UnityEngine;

/* ==================================================== */
/* SGRaaKey class																		*/
/* ==================================================== */
public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGRaaKey
	{
		// Constants
		private const float RAAKEY_SCALE_X = 64.0f;
		private const float RAAKEY_SCALE_Y = 128.0f;
		private const float RAAKEY_STEALINTRO_Z = -35.0f;
		private const float RAAKEY_STEALSCENE_Z = 35.0f;

		// Available states
		public const int RAAKEY_STATE_STEALINTRO = 0;
		public const int RAAKEY_STATE_STEALSCENE = 1;

		// Static reference
		private static SGGameLogic GameLogic;
		private static SGGameUtils GameUtils;
		private static SGDeviceSpecific DeviceSpecific;
		
		// Content available
		private bool m_bContentInitiated = false;

		// Common variables
		private int m_nState = -1;
		private float m_fStateTime = 0.0f;
		private float m_fCurrentAlpha = 0.0f;

		SGGameUtils.SGGameObject m_hInst;
		SGGameUtils.SGGameObject m_hBlobInst;
		SGGameLogic.SGKeyEffects m_hKeyEffects;

		// Constructor
		public SGRaaKey()
		{
			// The first instance looks these up on the objects named core and device, and later
			// ones reuse the static handles, so both objects must exist by then.
			if(GameLogic == null){
				GameLogic = (SGGameLogic)GameObject.Find("core").GetComponent("SGGameLogic");
			}
			if(GameUtils == null){
				GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent("SGGameUtils");
			}
			if(DeviceSpecific == null){
				DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent("SGDeviceSpecific");
			}

			m_hKeyEffects = new SGGameLogic.SGKeyEffects();
		}

		/// <summary>
		/// Returns to state -1, which neither named state uses, and resets the key effects. Content
		/// objects are reset only after m_bContentInitiated marks them as loaded.
		/// </summary>
		public void Reset()
		{
			m_nState = -1;
			m_fStateTime = 0.0f;
			m_fCurrentAlpha = 0.0f;
			m_hKeyEffects.Reset();

			if(m_bContentInitiated){
				ResetContent();
			}
		}
	}
}
