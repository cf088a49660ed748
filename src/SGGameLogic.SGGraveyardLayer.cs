/*
 * Declares index constants for three graveyard sub-layers and three church parts, each group
 * closed by a count, plus fields for an item-holder array and the church part objects.
 */
using UnityEngine;



public partial class SGGameLogic : MonoBehaviour
{
	#region SGGraveyardLayer class definition
	public partial class SGGraveyardLayer : SGGameLogic.SGLayer
	{
		private const int GRAVEYARD_LAYER_GROUND = 0;
		private const int GRAVEYARD_LAYER_STONE_0 = 1;
		private const int GRAVEYARD_LAYER_STONE_1 = 2;
		private const int GRAVEYARD_LAYER_COUNT = 3;


		private const int PART_CHURCH = 0;
		private const int PART_CHURCH_LEFTDOOR = 1;
		private const int PART_CHURCH_RIGHTDOOR = 2;
		private const int PART_COUNT = 3;




		#region SGGraveyardLayer variable members
		private SGGraveyardLayer.ITEMHOLDER[] m_hItemHolderArray;
		private SGGameUtils.SGGameObject[] m_hChurchPartArray;
		#endregion


		/// <summary>
		/// Leaves both array fields null.
		/// </summary>
		public SGGraveyardLayer()
		{
		}
	}
	#endregion
}
