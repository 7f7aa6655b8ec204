using UnityEngine;

/// <summary>
/// A part of a selectable item that shows its state: of stateObjects, one per
/// ComponentSelectionType in the enum's order, only the current state's is active.
/// </summary>
public class SelectableComponentBase : MonoBehaviour
{
	public ComponentSelectionType selection = ComponentSelectionType.IDLE;

	public GameObject[] stateObjects = new GameObject[0];

	public virtual void SetSelection(ComponentSelectionType selectionType)
	{
		this.selection = selectionType;
		for (int i = 0; i < this.stateObjects.Length; i++)
		{
			if (this.stateObjects[i] != null)
			{
				this.stateObjects[i].SetActive(i == (int)selectionType - (int)ComponentSelectionType.IDLE);
			}
		}
	}
}
