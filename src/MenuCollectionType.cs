/// <summary>
/// Two collection screen modes; MAIN_COLLECTION is zero and so the default.
/// </summary>
public enum MenuCollectionType
{
	MAIN_COLLECTION,
	DECK_EDIT
}
