/*
 * Shows the cards from an opened pack. OpenPacksCardItem swaps a card back for a full-card view
 * that it instantiates, and OpenPacksWndContent passes the rewarded cards to a RevealCardsPopup.
 * OnPackOpen removes any leftover opening effect, activates the popup and assigns the reward
 * assets to its card slots. Each slot later shows its card through RevealCard, and ClearFullCard
 * turns it face down again. While an animation flag is set, Update runs a two-second timer that
 * then calls OpenRevealCardsPopup.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using MelmeVio.User;

public class OpenPacksCardItem : MonoBehaviour
{

  public Gfx2DRect cardBack;

  public Gfx2DRect cardFullHolder;

  public GameObject cardFullPrefab;

  [HideInInspector]
  public CardFullItem cardFullItem;

  [HideInInspector]
  public CardAsset cardFullAsset;

  public UnityEvent onAnimationFinished = new UnityEvent();


  public bool RevealCard()
  {

    // The card back being active marks a face-down card. A second call finds the back hidden and
    // returns false, which tells RevealCardsPopup.OpenCard not to spawn another effect.
    if (cardBack.gameObject.activeInHierarchy)
    {
      cardBack.gameObject.SetActive(false);
      cardFullHolder.gameObject.SetActive(true);
      // A new full-card view is created on every reveal. ClearFullCard destroys the holder's
      // children, so reveal and clear must alternate or views pile up in the holder.
      cardFullItem = GameObject.Instantiate(cardFullPrefab).GetComponent<CardFullItem>();
      cardFullItem.gameObject.SetActive(true);
      cardFullItem.transform.SetParent(cardFullHolder.transform);
      cardFullHolder.GetComponent<Gfx2DRect>().RefreshLayout();
      // cardFullAsset must already have been set, normally by RevealCardsPopup.SetCardsAssets.
      cardFullItem.SetItem(new CardFullItemData(cardFullAsset, EntityListItemData.OwnerType.REWARDS_TUTORIAL));

      return true;
    }

    return false;
  }

  public void OnAnimationFinished()
  {

    onAnimationFinished.Invoke();
  }

  public void ClearFullCard()
  {
    // Destroys the full-card view and restores the face-down state, so RevealCard will accept this
    // slot again.
    Util.DestroyAllChildren(cardFullHolder.gameObject);
    cardBack.gameObject.SetActive(true);
    cardFullHolder.gameObject.SetActive(false);
  }
}

public class OpenPacksWndContent : Gfx2DWindowContent
{

  public Gfx2DMesh_Text countPacksNb;

  public Gfx2DRect packIconSmall;

  public Gfx2DRect packIconBig;

  public Gfx2DMesh_Text tapToOpen;

  public RevealCardsPopup revealCardsPopupRect;

  public Gfx2DRect openPackEffectParent;

  public GameObject openPackEffectPrefab;

  private bool isAnimPlaying = false;
  private Gfx2DRect openPackEffect = null;

  public List<ProductAsset> productsPacks;

  private string currentPack = string.Empty;

  public override void OnOpen()
  {

    base.OnOpen();
  }

  public void RefreshInterface()
  {
    Util.Assert(false, "Packs removed from game.");
  }

  public override void OnOpenComplete()
  {

    base.OnOpenComplete();

    RefreshInterface();
  }

  public override void OnClose()
  {

    base.OnClose();
  }

  public void OnGetMoreBtnPressed()
  {

    WindowManager.Instance.OpenShopMenuAsync();
  }

  public void OnBackBtnPressed()
  {

    WindowManager.Instance.CloseWindow(true);
    // Backing out always returns to the menuCards window.
    WindowManager.Instance.OpenWindow("menuCards", true, null);
  }

  public void OnPackOpen(List<Reward> pack_content)
  {
    // The old effect is detached from its parent before it is destroyed, so it no longer sits
    // under the effect parent.
    if (openPackEffect != null)
    {
      openPackEffect.gameObject.transform.SetParent(null);
      Util.Destroy(openPackEffect.gameObject);
    }
    // Activating the popup first lets its OnEnable clear the animation flag and hide the OK button
    // before the cards are assigned.
    revealCardsPopupRect.gameObject.SetActive(true);
    revealCardsPopupRect.SetCardsAssets(pack_content);
  }

  public void OpenRevealCardsPopup()
  {
    Util.Assert(false, "ServerRewardType.Pack no longer used.");
  }

  public void OnOpenPackTapped()
  {

    packIconBig.gameObject.SetActive(false);
    Util.Assert(false, "Packs removed from game.");
  }

  public void OnDisable()
  {
    if (openPackEffect != null)
    {
      Util.Destroy(openPackEffect.gameObject);
      openPackEffect = null;
    }
  }

  float timeline = 0;

  public void Update()
  {

    if (isAnimPlaying)
    {
      // timeline counts seconds of play since the animation started.
      timeline += Time.deltaTime;

      // At 60 frames per second this fires after about 120 frames. The timer then resets to zero.
      if (timeline >= 2)
      {
        isAnimPlaying = false;
        timeline = 0;

        OpenRevealCardsPopup();
      }
    }
  }
}
