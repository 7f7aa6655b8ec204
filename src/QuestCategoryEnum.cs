/// <summary>
/// Seven quest categories; none is zero and so the default value.
/// </summary>
public enum QuestCategoryEnum
{
    none,
    multiquest,
    building,
    product,
    character,
    exploring,
    combat
}
