/*
 * Shows one battle reward as a tappable list item that starts either face-down or as a box, and
 * reveals its content when pressed. BattleCardRewardItemData wraps a Reward and splits its object
 * into a card or a product. BattleCardRewardItem.SetItem picks the starting face from that data.
 * OnItemPressed reveals cards and products in place, or passes unopened boxes to the "openBoxMenu"
 * window. Update fades in the type and count labels after a reveal. The data object's isRevealed
 * flag is shared state, set by SetItem for deck rewards and by SetItemRevealed when the fade ends
 * or the open-box window calls back.
 */
using MelmeVio.Data;
using MelmeVio.User;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BattleCardRewardItemData : Gfx2DListItemData
{    
    public Reward reward;
    public CardAsset cardAsset;
    public int count;
    public ProductAsset product;
    public bool isRevealed;
    public bool hasActiveTutorialComponentEnabled;

    /// <summary>
    /// When the reward object is not a CardAsset, the as-cast stores it in product, so product is
    /// null if the object is neither type; count is copied unchanged from the reward.
    /// </summary>
    public BattleCardRewardItemData(Reward _reward, bool isActiveTutorialComponentEnabled = false)
    {
        this.reward = _reward;
        if(_reward.obj is CardAsset)
        {
            this.cardAsset = _reward.obj as CardAsset;
        }
        else
        {
            this.product = _reward.obj as ProductAsset;
        }
        
        this.count = _reward.count;
        this.hasActiveTutorialComponentEnabled = isActiveTutorialComponentEnabled;
    }
}

public class BattleCardRewardItem : Gfx2DListItem
{
    public UnityEvent onBoxOpened;
    public UnityEvent onBoxClosed;
    public Gfx2DMesh_Text typeText;
    public Gfx2DMesh_Text countText;
    CardFullItem cardFullItem;
    public GameObject cardFullItemPrefab;
    public Gfx2DRect cardFullItemHolder;
    public Gfx2DRect cardBack;
    public Gfx2DMesh_Sprite holderSprite;
    /// <summary>
    /// Products found in this list start face-down behind the card back, the same as cards.
    /// </summary>
    public List<ProductAsset> resourcesCards;

    /// <summary>
    /// Deck prefab instance created by SetItem for deck rewards and parented under
    /// cardFullItemHolder; OnDestroy destroys it.
    /// </summary>
    GameObject deckImage;
    public ResourceDecks defaultDeckImageResource;
    public ResourceDecks timeAgencyDeckImageResource;
    public ResourceDecks theCultDeckImageResource;
    public ResourceDecks churchDeckImageResource;
    public ResourceDecks unitDeckImageResource;

	/// <summary>
	/// Length in seconds of the label fade that Update plays after a reveal.
	/// </summary>
	private float cardTypeFadeInAnimTime = 1f;
	private float cardTypeFadeInTimeline;
	private bool isTypeFadeInAnimPlaying;

    GachaBoxElement gachaBox;
    int gacha_box_id;

    /// <summary>
    /// Returns a new instance of the deck image that matches the class of the deck's first
    /// character, falling back to the default image for any other class. It returns null for
    /// rewards that are not of type DECK; SetItem only calls it for DECK rewards.
    /// </summary>
    GameObject GetDeckVisual(Reward rw){
        GameObject deckVisual = null;
		if(rw.type == RewardType.DECK)
		{
			var selectedDeck = CardMetaManager.Instance.cardMetaAsset.PlayerDecks.Find(x => x.server_id == rw.referenceId);
			// The player deck whose server_id equals the reward's referenceId must exist and have
			// at least one character, because both are read without checks.
			var deckCardClass = selectedDeck.characters[0].cardClass;
            if(deckCardClass == CardClass.GUARDIANS)
            {
                deckVisual = Instantiate(timeAgencyDeckImageResource.Acquire());
            }
            else if(deckCardClass == CardClass.CYBORGS)
            {
                
                deckVisual = Instantiate(theCultDeckImageResource.Acquire());
            } 
            else if(deckCardClass == CardClass.ALIEN_ALLIANCE) 
            {
                
                deckVisual = Instantiate(churchDeckImageResource.Acquire());
            } 
            else if(deckCardClass == CardClass.UNIT) 
            {
                
                deckVisual = Instantiate(unitDeckImageResource.Acquire());
            } else
			{
                deckVisual = Instantiate(defaultDeckImageResource.Acquire());
            }
		}
		return deckVisual;
	}

	public void Update()
	{
		// Once OnItemPressed sets isTypeFadeInAnimPlaying, the timeline advances by the frame time
		// and drives both labels' alpha.
		if(isTypeFadeInAnimPlaying)
		{
			cardTypeFadeInTimeline += Time.deltaTime;
			if(cardTypeFadeInTimeline < cardTypeFadeInAnimTime)
			{
				// The alpha is the fraction of the duration that has passed, e.g. 0.25 s into the
				// 1 s fade gives an alpha of 0.25.
				typeText.SetAlpha(cardTypeFadeInTimeline / cardTypeFadeInAnimTime);
                countText.SetAlpha(cardTypeFadeInTimeline / cardTypeFadeInAnimTime);
            }
			else 
			{
                  // When the fade ends, card and product rewards are marked revealed here. For box
                  // rewards the flag stays set until the open-box window's callback calls
                  // SetItemRevealed, which clears it.
                  if (!((BattleCardRewardItemData)data).reward.isBox)
                      SetItemRevealed();
            }
        }

        
	}

    /// <summary>
    /// Fires onBoxClosed, marks the data as revealed, and stops and rewinds the fade so a later
    /// reveal starts again from zero.
    /// </summary>
    void SetItemRevealed()
	{
        if (onBoxClosed != null)
		{
			onBoxClosed.Invoke();
		}

		BattleCardRewardItemData itemData = (BattleCardRewardItemData)data;
		itemData.isRevealed = true;
		isTypeFadeInAnimPlaying = false;
		cardTypeFadeInTimeline = 0;
	}

	/// <summary>
	/// Decides the starting face, in this order. Any reward with a card asset shows the card back,
	/// even a box. A box without a card asset shows its box prefab instead. A product in
	/// resourcesCards, or one with a UI prefab, shows the card back. Everything else is shown
	/// face-up with no back.
	/// </summary>
	private bool CheckShouldShowCardBack(BattleCardRewardItemData cardData)
	{
        if (cardData.cardAsset != null)
        {
            return true;
        }

        if (cardData.reward != null && cardData.reward.isBox)
        {
            return false;
        }

        if (cardData.product != null && resourcesCards.Find(a => a == cardData.product) != null)
        {
            return true;
        }

        if (cardData.product != null && cardData.product.uiPrefabRes != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Resets the item for new data: it hides the holder sprite and the count label first, then
    /// either shows the card back or lays out the face-up content directly. It then activates the
    /// item and copies the tutorial flag onto the card back.
    /// </summary>
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        BattleCardRewardItemData cardData = (BattleCardRewardItemData)data;

        Gfx2DRect holder = this.cardFullItemHolder;
        this.holderSprite.GetComponent<MeshRenderer>().enabled = false;
        // The count is formatted as, for example, "X3" for three copies, but the label stays
        // hidden unless a face-up branch enables it.
        this.countText.SetText("X" + cardData.count.ToString());
        this.countText.GetComponent<MeshRenderer>().enabled = false;

        if (this.CheckShouldShowCardBack(cardData))
        {
            this.cardBack.gameObject.SetActive(true);
            this.typeText.GetComponent<MeshRenderer>().enabled = false;
        }
        else
        {
            this.cardBack.gameObject.SetActive(false);
            // Face-up items show the count only for more than one copy, so a single reward shows
            // no "X1".
            this.countText.GetComponent<MeshRenderer>().enabled = cardData.count > 1;

            if (cardData.reward.type == RewardType.DECK)
            {
                this.typeText.SetText("DECK");
                this.deckImage = GetDeckVisual(cardData.reward);
                this.deckImage.SetActive(true);
                this.deckImage.transform.SetParent(this.cardFullItemHolder.transform);
                // A deck needs no press to reveal, so it is marked revealed right away.
                cardData.isRevealed = true;                
            } 
            else if (cardData.reward.isBox && cardData.product != null && cardData.product.uiPrefabRes != null)
            {
                GameObject go = cardData.product.uiPrefabRes.Acquire();
                if (go != null)
                {
                    this.cardBack.gameObject.SetActive(false);
                    this.countText.GetComponent<MeshRenderer>().enabled = cardData.count > 1;
                    this.typeText.GetComponent<MeshRenderer>().enabled = true;
                    this.typeText.SetText(cardData.product.displayName);
                    this.typeText.SetAlpha(0f);
                    // A box stays unrevealed and its name starts fully transparent. OnItemPressed
                    // later routes it to the open-box window because the card back is inactive.
                    cardData.isRevealed = false;

                    GameObject boxUi = GameObject.Instantiate(go);
                    boxUi.SetActive(true);
                    boxUi.transform.SetParent(this.cardFullItemHolder.transform);
                }
            }
        }

        base.gameObject.SetActive(true);

        // The card back must carry an ActiveTutorialComponent; its enabled state follows the
        // data's flag whether or not the back is visible.
        this.cardBack.GetComponent<ActiveTutorialComponent>().enabled = cardData.hasActiveTutorialComponentEnabled;
    }

    /// <summary>
    /// While the card back is visible, a press turns it over. Cards go into a reusable
    /// CardFullItem, and products get an instance of their UI prefab; both start the label fade.
    /// Without the card back, a press only acts on unopened boxes.
    /// </summary>
    public void OnItemPressed()
    {
        BattleCardRewardItemData itemData = (BattleCardRewardItemData)data;
        
        if (this.cardBack.gameObject.activeInHierarchy)
        {
            if (itemData.cardAsset != null)
            {
                this.countText.GetComponent<MeshRenderer>().enabled = itemData.count > 1;
                this.cardBack.gameObject.SetActive(false);
                this.typeText.GetComponent<MeshRenderer>().enabled = true;
                this.typeText.SetText(CardAsset.GetCardTypeName(itemData.cardAsset.cardType, itemData.cardAsset.rarity));
                this.typeText.SetAlpha(0f);

                // The CardFullItem is created on the first reveal only and reused by later presses
                // on this item.
                if (this.cardFullItem == null)
                {
                    this.cardFullItem = Instantiate(cardFullItemPrefab).GetComponent<CardFullItem>();
                }

                cardFullItem.gameObject.SetActive(true);
                cardFullItem.transform.SetParent(this.cardFullItemHolder.transform);
                this.cardFullItemHolder.RefreshLayout();
                // The layout is refreshed after re-parenting and before SetItem, so the card is
                // set up inside the holder's updated rect.
                cardFullItem.SetItem(new CardFullItemData(itemData.cardAsset, EntityListItemData.OwnerType.REWARDS_TUTORIAL));
                
                // Update uses this flag to fade both labels in and then calls SetItemRevealed.
                isTypeFadeInAnimPlaying = true;
            }
            else if (itemData.product != null && itemData.product.uiPrefabRes != null)
            {
                GameObject go = itemData.product.uiPrefabRes.Acquire();
                if (go != null)
                {
                    this.cardBack.gameObject.SetActive(false);
                    this.countText.GetComponent<MeshRenderer>().enabled = itemData.count > 1;
                    this.typeText.GetComponent<MeshRenderer>().enabled = true;
                    this.typeText.SetText(itemData.product.displayName);
                    this.typeText.SetAlpha(0f);

                    GameObject boxUi = GameObject.Instantiate(go);
                    boxUi.SetActive(true);
                    boxUi.transform.SetParent(this.cardFullItemHolder.transform);
                    isTypeFadeInAnimPlaying = true;
                }
            }
        }
        else
        {
            // Revealed boxes and non-box face-up items ignore the press.
            if (itemData.reward.isBox && !itemData.isRevealed)
            {
                // The holder with the box prefab is hidden while the open-box window plays. The
                // window only opens if a gacha definition exists for the reward's referenceId.
                this.cardFullItemHolder.gameObject.SetActive(false);
                gachaBox = StaticDataManager.Instance.GetGachaBoxTableData.GetGachaDefinitionForId(itemData.reward.referenceId);
                if (gachaBox != null)
                {
                    // Tutorials are blocked before the window opens; the callback passed to the
                    // window marks this item revealed when it closes.
                    TutorialManager.canActivateTutorial = false;
                    WindowManager.Instance.OpenWindow("openBoxMenu", false, new OpenBoxWndContext(((BattleCardRewardItemData)data).reward.referenceId, OpenBoxWndContext.Origin.REWARDS, delegate ()
                    {
                        SetItemRevealed();
                    }));
                }
            }
        }

        Rect2D.RefreshLayout();

    }

    /// <summary>
    /// Destroys the deck image this item created, then releases the default deck resource.
    /// </summary>
    private void OnDestroy()
    {
        if (deckImage != null)
        {
            Util.Destroy(deckImage);
            defaultDeckImageResource.Release(false);
        }
    }

}

/// <summary>
/// List item data that wraps a single ScenarioBattle.
/// </summary>
public class TutorialBattleItemData : Gfx2DListItemData
{
    public ScenarioBattle battle;

    public TutorialBattleItemData(ScenarioBattle battle_)
    {
        this.battle = battle_;
    }
}
