using UnityEngine;

namespace MelmeVio.UI
{
	/// <summary>
	/// A battle's energy cost, coloured by whether the player has that much energy.
	/// </summary>
	public class UserEnergyCost : MonoBehaviour
	{
		public Gfx2DMesh_Text costText;

		public Color enoughEnergyColor = Color.white;

		public Color notEnoughEnergyColor = Color.red;

		public void SetEnergyCost(int cost, int energy)
		{
			this.costText.SetText(cost.ToString());
			this.costText.SetColor((energy >= cost) ? this.enoughEnergyColor : this.notEnoughEnergyColor);
		}
	}
}
