/*
 * List row for one tutorial battle. It shows the battle's name and, when picked, stores that
 * battle on ScenarioManager. It then redraws every row of the parent list, so only the selected,
 * playable battle shows the selected sprite.
 */
using UnityEngine;
using MelmeVio.Data;

public class TutorialBattleItem : Gfx2DListItem
{
	public Gfx2DMesh_Text profileName;
    public Gfx2DMesh_Sprite itemBackground;
    public Gfx2DWindowButton button;
    public Gfx2DListCtrl parentListCtrl;
    public Sprite spriteSelected;
    public Sprite spriteUnselected;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        // Items must carry TutorialBattleItemData; the same assertion guards each override.
        var tutorialItemData = data as TutorialBattleItemData;
        Util.Assert(tutorialItemData != null);
        
        profileName.SetText(tutorialItemData.battle.name);
        itemBackground.SetSprite(spriteUnselected);
    }

    public override void Select(bool bSelect)
    {
        base.Select(bSelect);

        var tutorialItemData = data as TutorialBattleItemData;
        Util.Assert(tutorialItemData != null);
        if (bSelect)
        {
            ScenarioManager.Instance.SelectedBattle = tutorialItemData.battle;
            // All rows are refreshed, not just this one, so the previously selected row goes back
            // to the unselected sprite.
            RefreshChildren();
        }
    }

    void RefreshChildren()
    {
        parentListCtrl.itemList.ForEach(child => child.RefreshContent());
    }

    public override void RefreshContent()
    {
        base.RefreshContent();

        var tutorialItemData = data as TutorialBattleItemData;
        Util.Assert(tutorialItemData != null);
        // Only unlocked or won battles are drawn white and can show the selected sprite. Any other
        // state is grey and never highlighted, even when it is the selected battle.
        if (tutorialItemData.battle.state == ScenarioState.UNLOCKED || tutorialItemData.battle.state == ScenarioState.WON)
        {
			itemBackground.SetColor(Color.white);
			itemBackground.SetSprite(ReferenceEquals(ScenarioManager.Instance.SelectedBattle, tutorialItemData.battle) ? spriteSelected : spriteUnselected);
        }
        else
        {			
			itemBackground.SetColor(Color.gray);
			itemBackground.SetSprite(spriteUnselected);
        }
    }
}
