/*
 * Fills the detail panel for one daily-login day: its title, reward name and reward visuals. Setup
 * can be called again for another day, so it first destroys the icon it instantiated last time and
 * clears the rarity list. It then sets the collect visuals and the "DAY n" title, and branches on
 * the type of the day's first reward only. A currency reward shows a big coin or diamond sprite
 * and passes the reward to the UICost widget. A gacha box shows the box icon prefab, the total
 * card count, the box's currency part through SetCurrencyReward, and one row for each rarity of
 * card the box holds.
 */
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Utils;
using MelmeVio.User;
using MelmeVio.Data;
using MelmeVio.UI;

public class DailyLoginDayDetailsWidget : MonoBehaviour
{
    [Header("Reward Description Area")]
    public GameObject rewardDetailsOrnament;
    public Gfx2DMesh_Sprite frameSprite;
    public Sprite collectSprite;
    public Sprite normalSprite;
    public Gfx2DMesh_Text collectText;

    [Header("Reward Details")]
    public Gfx2DMesh_Text dayNbText;
    public Gfx2DMesh_Text nameText;
    public Gfx2DMesh_Sprite iconSprite;

    // cards by rarity
    public Gfx2DListCtrlLite cardsPerRarityList;
    public GameObject bottomDetailsHolder;

    // currency
    public UICost currencyReward;

    // all cards
    public GameObject allCardsRewardObj;
    public Gfx2DMesh_Text allCardsRewardText;

    public GameObject detailsIconHolder;
    public Gfx2DMesh_Sprite currencyDetailsIcon;
    public Sprite currencyCoins_BigSprite;
    public Sprite currencyDiamonds_BigSprite;

    private GachaBoxElement gachaBox;
    private GameObject icon;
    /// <summary>
    /// Stays -1 until a gacha box reward is resolved. Setup does not reset it, so a later call with
    /// a currency reward leaves the last box id in place.
    /// </summary>
    private int gachaBoxId = -1;

    public void Setup(DailyItem item, bool hasCollect)
    {
        // setup icon
        if(icon != null) 
        {
            // Removes the prefab instance from the previous Setup so repeated calls don't stack
            // icons under detailsIconHolder.
            Util.Destroy(icon);
            icon = null;
        }

        // clear list
        cardsPerRarityList.Clear();

        SetupCollectUI(hasCollect);

        UserDailyLoginSettings userDailyLoginSettings = User.Instance.GetUserDailyLoginSettings;
        SystemSettings systemSettings = SystemSettings.Instance;

        // set day title
        dayNbText.SetText("DAY " + item.day);

        // currency
        if(item.rewards[0].type == ServerRewardType.Currency)
        {
            currencyDetailsIcon.gameObject.SetActive(true);
            ProductAsset productReward = User.Instance.GetInventory.currency_inventory.GetProductForItemId(item.rewards[0].referenceId);
            // Only the gold server id gets the coin sprite; every other currency id, whatever it
            // is, gets the diamond sprite.
            if(item.rewards[0].referenceId == systemSettings.GetItemGoldServerId)
            {
                currencyDetailsIcon.SetSprite(currencyCoins_BigSprite);
            }
            else
            {
                currencyDetailsIcon.SetSprite(currencyDiamonds_BigSprite);
            }
            // When no product matches the id, the name text and the UICost widget keep whatever an
            // earlier call set.
            if (productReward != null)
            {
                // display
                nameText.SetText(productReward.displayName);
                bottomDetailsHolder.SetActive(false);
                allCardsRewardObj.SetActive(false);

                // setup reward widget
                Reward reward = (Reward) item.rewards[0];
                reward.obj = productReward;
                currencyReward.Init(reward);
            }
        }
        // gacha boxes
        else if(item.rewards[0].type == ServerRewardType.GachaBox)
        {
            currencyDetailsIcon.gameObject.SetActive(false);
            gachaBox = StaticDataManager.Instance.GetGachaBoxTableData.GetGachaDefinitionForId(item.rewards[0].referenceId);
            if(gachaBox != null)
            {
                gachaBoxId = gachaBox.id;
                // display
                nameText.SetText(gachaBox.name);

                ProductAsset productAsset = StaticDataManager.Instance.GetGachaBoxTableData.GetProductAssetForGacha(gachaBoxId);
                // The icon is created only when the asset has a small prefab; otherwise icon stays
                // null and the next Setup has nothing to destroy.
                if (productAsset != null && productAsset.uiPrefabSmall != null)
                {
                    // instanciate small ui item
                    icon = Instantiate(productAsset.uiPrefabSmall, detailsIconHolder.transform);
                    // Layout is refreshed after the child is added so the holder's rect takes the
                    // new icon into account.
                    detailsIconHolder.GetComponent<Gfx2DRect>().RefreshLayout();
                }

                // total count
                allCardsRewardObj.SetActive(true);

                // The localized text is used as a format string, with gachaBox.totalCards filling
                // {0}; for example a value of 5 fills {0} with 5.
                allCardsRewardText.SetText(string.Format(LocalizedTextsManager.Instance.GetLocalizedText("TXT_GACHA_CARDS"), gachaBox.totalCards));


                List<GachaBoxDefinition> gachaBoxDefinitions = StaticDataManager.Instance.GetGachaBoxDefinitionTableData.GetDefinitionsForGacha(gachaBoxId);

                // Get currency definition
                if (gachaBoxDefinitions != null)
                {
                    // Find returns the first currency definition of the box, or null; null makes
                    // SetCurrencyReward hide the currency widget.
                    SetCurrencyReward(
                        gachaBoxDefinitions.Find(x => x.refType == (int)ServerRewardType.Currency) 
                        ); 
                }

                // parse all rarities
                bool hasCards = false;
                if(gachaBoxDefinitions != null)
                { 
                    // Walks the enum from COMMON through LEGENDARY inclusive. Each rarity adds at
                    // most one row, the first card definition of that rarity, so rows appear in
                    // enum order.
                    for (Rarity rar = Rarity.COMMON; rar <= Rarity.LEGENDARY; rar ++)
                    { 
                        GachaBoxDefinition itemData = gachaBoxDefinitions.Find(x => x.refType == (int)ServerRewardType.Card && x.rarity == (int)rar);
                        if(itemData != null) 
                        {
                            hasCards = true;
                            cardsPerRarityList.AddItem(new GachaCardRarityListItemData(){def = (itemData)}, true);
                        }
                    }
                } 

                // The bottom area is shown only when at least one rarity row was added; a box with
                // no card definitions hides it.
                if(hasCards) 
                {
                    bottomDetailsHolder.SetActive(true);
                    bottomDetailsHolder.GetComponent<Gfx2DRect>().RefreshLayout();
                }
                else 
                {
                    bottomDetailsHolder.SetActive(false);
                }
            }
        }
    }
   
    /// <summary>
    /// A true hasCollect shows the ornament and the collect text and uses collectSprite for the
    /// frame; false hides both and uses normalSprite.
    /// </summary>
    private void SetupCollectUI(bool hasCollect)
    {
        rewardDetailsOrnament.SetActive(hasCollect);
        frameSprite.SetSprite(hasCollect ? collectSprite : normalSprite);
        collectText.gameObject.SetActive(hasCollect);
    }
    
    /// <summary>
    /// Builds a currency ServerReward from the definition's refId and refCount; for example a
    /// refCount of 50 gives a count of 50. A null definition hides the currency widget instead.
    /// </summary>
    private void SetCurrencyReward(GachaBoxDefinition def)
    {
        if (def != null)
        {
            ServerReward servRew = new ServerReward
            {
                type = ServerRewardType.Currency,
                referenceId = def.refId,
                count = def.refCount
            };
            currencyReward.Init((Reward) servRew);
        }
        else
        {
            currencyReward.gameObject.SetActive(false);
        }
    }
 }
