using MelmeVio.DataRepresentation;

/// <summary>
/// A quest row's data: the quest and the view it is shown in.
/// </summary>
public class MenuQuestsItemItemData : Gfx2DListItemData
{
	public ActiveQuest quest;

	public MenuQuestsItem.QuestItemView qView;

	public MenuQuestsItemItemData(ActiveQuest quest_, MenuQuestsItem.QuestItemView qView_)
	{
		this.quest = quest_;
		this.qView = qView_;
	}
}
