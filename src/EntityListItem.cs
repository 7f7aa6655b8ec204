/// <summary>
/// List item showing an entity; its id is the entity's id.
/// </summary>
public class EntityListItem : Gfx2DListItem, UIIdentifiable
{
	public string GetID()
	{
		return (data as EntityListItemData).entInst.GetID();
	}
}
