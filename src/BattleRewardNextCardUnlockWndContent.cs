/*
 * Lists the cards the next level will unlock, filling the slots in order as the unlock window does
 * and hiding the rest. The window title comes from a localized format string.
 */
using UnityEngine;

public class BattleRewardNextCardUnlockWndContent : MenuWindowContent
{
	[Header("Next Card Unlocks Menu")]
	public Gfx2DMesh_Text title;
	public Gfx2DRect listHolder;
	public string localizedTitle;
	public GameObject[] elems;
	public CardFullWithUIDetailsItem cardPrefab;

	private CardFullWithUIDetailsItem[] createdElems;

	public override void OnOpen()
	{
		base.OnOpen();

		createdElems = new CardFullWithUIDetailsItem[elems.Length];
		var context = GetContext<BattleRewardNextCardUnlockWndContext>();
		int i = 0;
		foreach (var itemData in context.nextUnlock)
		{
			createdElems[i] = Instantiate<CardFullWithUIDetailsItem>(cardPrefab, elems[i].transform);
			createdElems[i].gameObject.SetActive(true);
			createdElems[i].SetItem(itemData);
			++i;
		}

		for (; i < elems.Length; ++i)
		{
			elems[i].SetActive(false);
		}

		listHolder.RefreshLayout();

		// localizedTitle is a text key whose localized form takes nextLevel as argument {0}; for
		// nextLevel 6, a {0} in it becomes 6.
		title.SetText(string.Format(LocalizedTextsManager.Instance.GetLocalizedText(localizedTitle), context.nextLevel));
	}

	public override void OnClose()
	{
		base.OnClose();
	}

	public void OnBtnClose()
	{
		WindowManager.Instance.CloseWindow(true);
	}


}
