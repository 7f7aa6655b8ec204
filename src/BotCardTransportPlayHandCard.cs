/// <summary>
/// Animates a bot playing a card from its hand as a phase machine. Start finds the card widget and
/// a free board spot, starts a fake hand drag and enters GOTO_PRESENT. Update moves the hand's drag
/// item by botDragFrame per call, first to a presentation point. It then shows an enlarged detail
/// view until a set duration passes, the view closes or the tutorial validates it. Finally it moves
/// the item to the board spot and drops the card, setting the shared done flag. End releases the
/// fake drag if a card is still held.
/// </summary>
public class BotCardTransportPlayHandCard : BotCardTransport
{
  private BotCardTransportPlayHandCard.Phase phase;
  /// <summary>
  /// Seconds spent in a detail phase; it is reset on entering one and advanced by deltaTime only in
  /// PRESENT_DETAIL.
  /// </summary>
  private float timeline;

  public BotCardTransportPlayHandCard(
    StatePlayerPlayCardInput_RedirectInput_Context specificContext_,
    BotVSBLogic botVSLogic_,
    BotAttackPlan attackPlan_,
    float botDragFrame_)
    : base(specificContext_, botVSLogic_, attackPlan_, botDragFrame_)
  {
    this.phase = BotCardTransportPlayHandCard.Phase.NONE;
    this.timeline = 0.0f;
  }

  public override void Start()
  {
    base.Start();
    this.cardItemSource = this.botVSLogic.FindCardWidget(this.attackPlan.source);
    Util.Assert(this.cardItemSource != null);
    // The spot is looked up for the source's side; ALLY cards ask for an ally spot and every other
    // card type asks for an enemy spot.
    this.target = CardGameLogic.Instance.widget.FindFreeSpotFor(this.attackPlan.source.SideType, this.attackPlan.source, this.attackPlan.source.asset.cardType == CardType.ALLY ? CardTarget.ALLY : CardTarget.ENEMY, this.cardItemSource.GetComponent<Gfx2DRect>());
    // For player 2's ability, ally or encounter cards the drag item starts at the board spot
    // itself, so its presentation point is only half a card height away.
    if (this.IsBotAllyActionOrSupportCard())
      this.botVSLogic.Widget.Hand.dragItem.Rect2D.position = this.target;
    this.EnterPhase(BotCardTransportPlayHandCard.Phase.GOTO_PRESENT);
    this.botVSLogic.Widget.Hand.FakeStartDragItem(this.cardItemSource);
  }

  /// <summary>
  /// Depends only on the UI root rect, not on the card: x is the root's x plus 20, and y is the
  /// root's y plus half its height.
  /// </summary>
  private UnityEngine.Vector2 GetCardDetailParkOffset(Gfx2DRect gfx2dRect)
  {
    return new UnityEngine.Vector2(){ x = (float) (UIManager.Instance.uiCamera.uiParent.position.x + 20.0), y = (float) (UIManager.Instance.uiCamera.uiParent.position.y + UIManager.Instance.uiCamera.uiParent.size.y / 2.0) };
  }

  private UnityEngine.Vector2 GetTarget(Gfx2DRect cardRect)
  {
    // Both detail phases share GOTO_PRESENT's point, so the detail view opens where the card
    // stopped; every other phase aims at the board spot.
    switch (this.phase)
    {
      case BotCardTransportPlayHandCard.Phase.GOTO_PRESENT:
      case BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL:
      case BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL_TUTORIAL:
        // Example: a card 120 high with target (300,400) that passes IsBotAllyActionOrSupportCard
        // is presented at (300,340).
        return this.IsBotAllyActionOrSupportCard() ? this.target - new UnityEngine.Vector2(0.0f, cardRect.size.y / 2f) : this.GetCardDetailParkOffset(cardRect) - new UnityEngine.Vector2(0.0f, cardRect.size.y / 2f);
      default:
        return this.target;
    }
  }

  public override void Update()
  {
    base.Update();
    Util.Assert(this.cardItemSource != null);
    // DONE and the tutorial detail phase do nothing here; the tutorial phase is left only through
    // OnTutorialStageValidated.
    if (this.phase == BotCardTransportPlayHandCard.Phase.DONE || this.phase == BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL_TUTORIAL)
      return;
    if (this.phase == BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL)
    {
      this.timeline += UnityEngine.Time.deltaTime;
      // The detail view is left after botPlayPresentCardDuration seconds, or as soon as the enemy
      // detail widget is no longer active.
      if (this.timeline >= (double) CardGameLogic.Instance.CardGameAsset.botPlayPresentCardDuration || !CardGameLogic.Instance.widget.cardDetailsEnemy.IsDetailWidgetActive())
        this.EnterPhase(BotCardTransportPlayHandCard.Phase.GOTO_TARGET);
    }
    else
    {
      Gfx2DRect rect2D = this.botVSLogic.Widget.Hand.dragItem.Rect2D;
      UnityEngine.Vector2 position = rect2D.position;
      UnityEngine.Vector2 target = this.GetTarget(rect2D);
      // Arrival uses one step as tolerance, so the item can stop up to botDragFrame short of the
      // point.
      if ((target - position).magnitude <= this.botDragFrame)
      {
        if (this.phase == BotCardTransportPlayHandCard.Phase.GOTO_PRESENT)
        {
          // In a tutorial, a matching stage event holds the bot until the tutorial calls back. The
          // phase is entered before OnStageEvent, so a callback raised during that call is already
          // accepted.
          if (CardGameLogic.Instance.GameType == CardGameType.TUTORIAL && TutorialManager.Instance.OnStageEventTest(TutorialBattle.Trigger.ON_BOT_PLAY_CARD_DETAIL, this.attackPlan.source.sideLogic, this.attackPlan.source))
          {
            this.EnterPhase(BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL_TUTORIAL);
            TutorialManager.Instance.OnStageEvent(TutorialBattle.Trigger.ON_BOT_PLAY_CARD_DETAIL, this.attackPlan.source.sideLogic, this.attackPlan.source, new TutorialManager.OnStageValidated(this.OnTutorialStageValidated));
          }
          else
            this.EnterPhase(BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL);
        }
        else if (this.phase == BotCardTransportPlayHandCard.Phase.GOTO_TARGET)
          this.EnterPhase(BotCardTransportPlayHandCard.Phase.DONE);
      }
      else
      {
        rect2D.position += (target - position).normalized * this.botDragFrame;
        rect2D.UpdateFromElement();
      }
    }
  }

  private void OnTutorialStageValidated()
  {
    // Callbacks that arrive after the bot has left the tutorial detail phase are ignored, so a
    // late or repeated validation cannot re-enter GOTO_TARGET.
    if (this.phase != BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL_TUTORIAL)
      return;
    this.EnterPhase(BotCardTransportPlayHandCard.Phase.GOTO_TARGET);
  }

  public override void End()
  {
    base.End();
    // End clears cardItemSource, so calling End again skips FakeEndDragItem. base.End runs first
    // and still logs the card's name.
    if (!(this.cardItemSource != null))
      return;
    this.botVSLogic.Widget.Hand.FakeEndDragItem();
    this.cardItemSource = null;
  }

  private bool IsBotAllyActionOrSupportCard()
  {
    CardType cardType = this.attackPlan.source.asset.cardType;
    // True only for player 2's ability, ally or encounter cards. These present at their board spot
    // instead of the park point near the UI root.
    return CardGameLogic.Instance.GetSideLogic(this.attackPlan.source.SideType) == CardGameLogic.Instance.Player2 && (cardType == CardType.ABILITY || cardType == CardType.ALLY || cardType == CardType.ENCOUNTER);
  }

  private void EnterPhase(BotCardTransportPlayHandCard.Phase newPhase)
  {
    this.phase = newPhase;
    // GOTO_PRESENT needs no setup, because the movement happens in Update.
    if (newPhase == BotCardTransportPlayHandCard.Phase.GOTO_PRESENT)
      return;
    // Detail phases reset the timer and open the enemy detail view at twice the card's size,
    // placed at the presentation point. The current view's sound is then played if the card has a
    // view selector.
    if (newPhase == BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL || newPhase == BotCardTransportPlayHandCard.Phase.PRESENT_DETAIL_TUTORIAL)
    {
      this.timeline = 0.0f;
      Gfx2DRect component = this.botVSLogic.Widget.Hand.dragItem.GetComponent<Gfx2DRect>();
      UnityEngine.Rect gfx2dRect = new UnityEngine.Rect();
      gfx2dRect.size = component.size * 2f;
      gfx2dRect.position = this.GetTarget(component);
      CardGameLogic.Instance.widget.cardDetailsEnemy.ShowCardDetails(component, gfx2dRect, null);
      CardViewSelector cardViewSelector = CardGameLogic.Instance.widget.cardDetailsEnemy.GetCard.cardViewSelector;
      if (cardViewSelector != null)
        cardViewSelector.currentView.PlaySfx();
    }
    else if (newPhase == BotCardTransportPlayHandCard.Phase.GOTO_TARGET)
    {
      // Closes the detail view and rebinds the drag item to new card data for the source before it
      // travels to the board spot.
      CardGameLogic.Instance.widget.cardDetailsEnemy.OnCardDetailsOK();
      this.botVSLogic.Widget.Hand.dragItem.SetItem(new CardListItemData(this.attackPlan.source, EntityListItemData.OwnerType.DETAILS));
      this.botVSLogic.Widget.Hand.dragItem.Rect2D.RefreshLayout();
    }
    else if (newPhase == BotCardTransportPlayHandCard.Phase.DONE)
    {
      // The drag item's zOffset is set to -1 and its content refreshed before ManualDrop plays the
      // card and done is flagged.
      this.botVSLogic.Widget.Hand.dragItem.GetComponent<Gfx2DRect>().zOffset = -1f;
      this.botVSLogic.Widget.Hand.dragItem.RefreshContent();
      this.botVSLogic.Widget.Hand.ManualDrop(true);
      this.specificContext.done = true;
    }
    else
      Util.Assert(false);
  }

  /// <summary>
  /// NONE only holds before Start. PRESENT_DETAIL_TUTORIAL is numbered after DONE, but in the flow
  /// it sits between GOTO_PRESENT and GOTO_TARGET.
  /// </summary>
  public enum Phase
  {
    NONE = -1,
    GOTO_PRESENT = 0,
    PRESENT_DETAIL = 1,
    GOTO_TARGET = 2,
    DONE = 3,
    PRESENT_DETAIL_TUTORIAL = 4,
  }
}
