/// <summary>
/// Simulates a bot using its hero ability card by touch. Start finds the character's widget and its
/// CardAbility and presses at the ability's centre. When the ability needs a manual selection, it
/// also aims at the centre of the target card's widget. Update releases the touch at once when
/// there is no manual selection or no target. Otherwise it steps toward the target and releases
/// through the selection helper.
/// </summary>
public class BotCardTransportUseAbility : BotCardTransport
{
  private UnityEngine.Vector2 touchCurrent;

  public BotCardTransportUseAbility(
    StatePlayerPlayCardInput_RedirectInput_Context specificContext_,
    BotVSBLogic botVSLogic_,
    BotAttackPlan attackPlan_,
    float botDragFrame_)
    : base(specificContext_, botVSLogic_, attackPlan_, botDragFrame_)
  {
    Util.Assert(this.attackPlan.source.asset.cardType == CardType.ABILITY);
  }

  public override void Start()
  {
    // The widget is looked up before base.Start so that the start log can name the card.
    this.cardItemSource = this.attackPlan.source.sideLogic.characters.FindCardWidget(this.attackPlan.source as CharacterInstance);
    Util.Assert(this.cardItemSource != null);
    base.Start();
    // The CardAbility comes from the CharacterListItem's field rather than from a component lookup
    // on the widget.
    this.cardAbilitySource = (this.cardItemSource as CharacterListItem).cardAbility;
    Util.Assert(this.cardAbilitySource != null);
    Gfx2DRect component = this.cardAbilitySource.GetComponent<Gfx2DRect>();
    this.touchCurrent = component.position + component.size / 2f;
    // Stays zero when no manual selection is needed; in that case Update ends the touch without
    // dragging.
    this.target = UnityEngine.Vector2.zero;
    if (this.attackPlan.source.HasAnyManualSelection())
    {
      Util.Assert(this.attackPlan.target != null);
      if (this.attackPlan.target != null)
      {
        // The target widget is searched first on the bot's own side, then on the opposing side.
        EntityListItem entityListItem = null;
        if (entityListItem == null)
          entityListItem = this.botVSLogic.FindCardWidget(this.attackPlan.target);
        if (entityListItem == null)
          entityListItem = CardGameLogic.Instance.GetSideLogicOther(this.botVSLogic.SideType).FindCardWidget(this.attackPlan.target);
        Util.Assert(entityListItem != null);
        Gfx2DRect component1 = entityListItem.GetComponent<Gfx2DRect>();
        this.target = component1.position + component1.size / 2f;
      }
    }
    this.cardAbilitySource.OnTouchDown(this.touchCurrent);
    this.specificContext.done = false;
    // The pointer jumps straight to the target, so with a manual selection the first Update
    // normally releases on the spot.
    this.touchCurrent = this.target;
    this.cardAbilitySource.OnTouchDrag(this.touchCurrent);
  }

  public override void Update()
  {
    base.Update();
    Util.Assert(this.attackPlan.source != null);
    // Without a selection to make, the touch is ended through OnTouchUp and the move is flagged
    // done.
    if (!this.attackPlan.source.HasAnyManualSelection() || this.attackPlan.target == null)
    {
      this.cardAbilitySource.OnTouchUp(this.touchCurrent, true);
      this.specificContext.done = true;
    }
    else if ((this.target - this.touchCurrent).magnitude <= this.botDragFrame)
    {
      this.cardAbilitySource.selectionHelper.OnPointerUp(this.touchCurrent);
      this.specificContext.done = true;
    }
    else
    {
      this.touchCurrent += (this.target - this.touchCurrent).normalized * this.botDragFrame;
      if (this.cardAbilitySource.selectionHelper.isActiveAndEnabled)
        this.cardAbilitySource.selectionHelper.OnDrag(this.touchCurrent);
      else
        this.cardAbilitySource.OnTouchDrag(this.touchCurrent);
    }
  }

  public override void End() => base.End();
}
