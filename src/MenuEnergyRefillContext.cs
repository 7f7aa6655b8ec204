using UnityEngine.Events;

/// <summary>
/// Opens the energy refill popup; onEnergyRefillComplete runs once the energy is refilled.
/// </summary>
public class MenuEnergyRefillContext : Gfx2DWindowContext
{
	public UnityEvent onEnergyRefillComplete = new UnityEvent();
}
