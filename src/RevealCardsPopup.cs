/*
 * Popup of face-down card slots that the player reveals one by one. SetCardsAssets gives each slot
 * its reward asset. OpenCard reveals a slot, zooms it in and the others out, and spawns an effect
 * chosen by rarity at the revealed card. At most one effect object is kept; it is destroyed on the
 * next OpenCard or when the popup is disabled. While the zoom runs, Update refreshes the list
 * layout each frame until OnZoomAnimFinished clears the flag. RefreshPopup shows OK once no card
 * is face down, and OK resets the slots and hides the popup.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using MelmeVio.User;
using System;

public class RevealCardsPopup : MonoBehaviour
{

  public List<CardAsset> cards;

  public Gfx2DRect listRect;

  public List<Gfx2DRect> cardsList;

  public List<Reward> cardView;

  public Gfx2DRect okButton;

  public GameObject commonCardRevealEffectPrefab;
  public GameObject epicCardRevealEffectPrefab;
  public GameObject rareCardRevealEffectPrefab;
  public GameObject legendaryCardRevealEffectPrefab;

  private GameObject cardRevealEffectObj;
  private bool bIsInAnim = false;

  public void SetCardsAssets(List<Reward> _list)
  {
    cards.Clear();
    // Only the shorter count is used. With 5 rewards and 3 slots, the first 3 rewards are assigned
    // and the rest are ignored.
    int cardsCount = Mathf.Min(_list.Count, cardsList.Count);

    for (int i = 0; i < cardsCount; ++i)
    {
      OpenPacksCardItem item = cardsList[i].GetComponent<OpenPacksCardItem>();
      // The as cast leaves the asset null when the reward object is not a CardAsset.
      item.cardFullAsset = _list[i].obj as CardAsset;
    }
  }

  private void OnEnable()
  {
    // Re-enabling the popup clears the animation flag and hides OK until every card is revealed.
    bIsInAnim = false;
    okButton.gameObject.SetActive(false);
  }

  private void OnDisable()
  {
    if (cardRevealEffectObj != null)
    {
      cardRevealEffectObj.gameObject.transform.SetParent(null);
      Util.Destroy(cardRevealEffectObj);
    }
  }

  public void RefreshPopup()
  {
    int cardsCount = 0;
    // Counts the slots that are still face down. When none are left, OK appears.
    foreach (Gfx2DRect item in cardsList)
    {
      if (item.GetComponent<OpenPacksCardItem>().cardBack.gameObject.activeInHierarchy)
      {
        cardsCount++;
      }
    }

    if (cardsCount == 0)
    {
      okButton.gameObject.SetActive(true);
      okButton.RefreshLayout();
    }
  }


  private void Update()
  {
    if (bIsInAnim)
    {
      listRect.RefreshLayout(false);
    }
  }

  public void ResetCards()
  {
    foreach (Gfx2DRect item in cardsList)
    {
      // Every slot's width factor is set back to 0.2 before a forced relayout.
      item.flexFactor.x = 0.2f;
    }
    listRect.RefreshLayout(true);
  }

  public void OnOkBtnPressed()
  {

    foreach (Gfx2DRect item in cardsList)
    {
      item.GetComponent<OpenPacksCardItem>().ClearFullCard();
    }

    ResetCards();
    this.gameObject.SetActive(false);
  }

  public void CardZoom(Gfx2DRect _card, bool zoomIn)
  {
    Animator zoomAnim;
    zoomAnim = _card.GetComponent<Animator>();
    // Plays the ZoomIN or ZoomOUT state on the slot's Animator.
    zoomAnim.Play(zoomIn ? "ZoomIN" : "ZoomOUT");
    _card.RefreshLayout();
  }

  public void OpenCard(OpenPacksCardItem item)
  {
    // RevealCard returns false for an already revealed card. The card still zooms, but no new
    // effect is created.
    bool hasRevealed = item.RevealCard();

    CardZoom(item.GetComponent<Gfx2DRect>(), true);

    // Any earlier effect is removed even when this reveal returns false.
    if (cardRevealEffectObj != null)
    {
      cardRevealEffectObj.gameObject.transform.SetParent(null);
      Util.Destroy(cardRevealEffectObj);
    }

    if (hasRevealed)
    {
      switch (item.cardFullAsset.rarity)
      {
        case Rarity.COMMON:
          cardRevealEffectObj = GameObject.Instantiate(commonCardRevealEffectPrefab);
          break;
        case Rarity.EPIC:
          cardRevealEffectObj = GameObject.Instantiate(epicCardRevealEffectPrefab);
          break;
        case Rarity.RARE:
          cardRevealEffectObj = GameObject.Instantiate(rareCardRevealEffectPrefab);
          break;
        case Rarity.LEGENDARY:
          cardRevealEffectObj = GameObject.Instantiate(legendaryCardRevealEffectPrefab);
          break;
        // Any other rarity uses the common effect.
        default:
          cardRevealEffectObj = GameObject.Instantiate(commonCardRevealEffectPrefab);
          break;
      }

      cardRevealEffectObj.transform.SetParent(item.transform);
      Gfx2DRect itemRect = item.cardFullItem.GetComponent<Gfx2DRect>();

      Gfx2DRect effectRect = cardRevealEffectObj.GetComponent<Gfx2DRect>();
      // The effect rectangle takes the full card's layout, then moves to the world-space centre of
      // the card image renderer's bounds.
      effectRect.position = itemRect.position;
      effectRect.size = itemRect.size;
      effectRect.RefreshLayout();

      cardRevealEffectObj.transform.position = item.cardFullItem.cardViewSelector.currentView.cardImage.GetComponent<Renderer>().bounds.center;
    }

    foreach (Gfx2DRect item2 in cardsList)
    {
      if (item2.gameObject != item.gameObject)
      {
        CardZoom(item2.GetComponent<Gfx2DRect>(), false);
      }
    }

    // This flag keeps Update refreshing the layout until OnZoomAnimFinished is called.
    bIsInAnim = true;
  }

  public void OnZoomAnimFinished()
  {
    bIsInAnim = false;
  }
}
