/*
 * Holds the data for one day tile in the daily-login strip and the list item that draws it.
 * SetItem shows the day number and the state flags, and instantiates the reward's small icon
 * prefab from a resource path. In agenda mode, pressing a tile reports its day through
 * onItemPressed and highlights its frame.
 */
using UnityEngine;
using MelmeVio.Data;
using MelmeVio.Utils;
public class DailyLoginItemData : Gfx2DListItemData
{
    public int day;
    public int value;
    public string iconPrefabPath;
    public DailyLoginItemState state;
    public ServerReward reward;
    public bool hasAgenda;
    public DailyLoginItemData(int _day, int _value, string _iconPath, DailyLoginItemState _state, ServerReward _reward, bool _hasAgenda)
    {
        day = _day;
        value = _value;
        iconPrefabPath = _iconPath;
        state = _state;
        reward = _reward;
        hasAgenda = _hasAgenda;
    }
}
public class DailyLoginItem : Gfx2DListItem
{
    public Gfx2DMesh_Text dayNbText;
    public GameObject checkMarkObj;
    public GameObject grayedOutObj;
    public GameObject currentSelectedObj;
    public GameObject missedObj;
    public Gfx2DRect contentHolder;
    public GameObject selectDisplayFrame;

    public IntEvent onItemPressed;

    private DailyLoginSmallItemUI smallItemObj;
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        DailyLoginItemData s_data = (DailyLoginItemData)data;
        dayNbText.SetText(s_data.day.ToString());

        missedObj.SetActive(s_data.state == DailyLoginItemState.MISSED);
        checkMarkObj.SetActive(s_data.state == DailyLoginItemState.TAKEN);
        // Missed and taken days are both greyed out; only missed days also show missedObj, and
        // only taken days show the check mark.
        grayedOutObj.SetActive(s_data.state == DailyLoginItemState.MISSED || s_data.state == DailyLoginItemState.TAKEN);
        // Without an agenda the current day uses currentSelectedObj. With an agenda it uses
        // selectDisplayFrame, and currentSelectedObj is left as it was.
        if(!s_data.hasAgenda)
        { 
            currentSelectedObj.SetActive(s_data.state == DailyLoginItemState.CURRENT);
            selectDisplayFrame.SetActive(false);
        }
        else 
        {
            selectDisplayFrame.SetActive(s_data.state == DailyLoginItemState.CURRENT);
        }
        ResourceDailyLoginSmallItem res = new ResourceDailyLoginSmallItem();
        res.path = s_data.iconPrefabPath;
        GameObject smallItemObjRes = res.Acquire();
        // List items are reused for new data, so the icon from the previous SetItem is destroyed
        // before a new one is made.
        if (smallItemObj != null)
        {
            Destroy(smallItemObj.gameObject);
        }
        smallItemObj = Instantiate(smallItemObjRes).GetComponent<DailyLoginSmallItemUI>();
        smallItemObj.GetComponent<Gfx2DRect>().SetParent(contentHolder);

        // Gacha box rewards show no count text; every other type shows the reward count.
        if (s_data.reward.type != ServerRewardType.GachaBox)
        {
            smallItemObj.SetValueText(s_data.reward.count.ToString());
        }
    }

    public void OnItemPressed()
    {
        DailyLoginItemData s_data = (DailyLoginItemData)data;
        // Only agenda tiles respond. The event fires before the frame is shown, so a listener that
        // clears every frame, as OnDailyItemPressed does, still leaves this tile highlighted.
        if(s_data.hasAgenda)
        {
            onItemPressed.Invoke(s_data.day);
            selectDisplayFrame.SetActive(true);
        }
    }

    public void SetDisplayFrameDisabled()
    {
        selectDisplayFrame.SetActive(false);
    }
}
