/// <summary>
/// Drives a bot's attack from one board card to another as a simulated touch. Start finds both card
/// widgets, presses on the source's centre and drags once to the target's centre. Update then steps
/// the pointer toward the target and releases it through the selection helper once it is within one
/// step. Completion is reported by setting the shared context's done flag.
/// </summary>
public class BotCardTransportAllyAttack : BotCardTransport
{
  private UnityEngine.Vector2 touchCurrent;
  private EntityListItem cardItemTarget;

  public BotCardTransportAllyAttack(
    StatePlayerPlayCardInput_RedirectInput_Context specificContext_,
    BotVSBLogic botVSLogic_,
    BotAttackPlan attackPlan_,
    float botDragFrame_)
    : base(specificContext_, botVSLogic_, attackPlan_, botDragFrame_)
  {
  }

  public override void Start()
  {
    base.Start();
    // Cards of type ABILITY are found as a CharacterInstance in the side's characters list; any
    // other type is found through the side's own widget lookup. The target below is resolved the
    // same way.
    if (this.attackPlan.source.asset.cardType == CardType.ABILITY)
    {
      this.cardItemSource = this.attackPlan.source.sideLogic.characters.FindCardWidget(this.attackPlan.source as CharacterInstance);
      Util.Assert(this.cardItemSource != null);
      this.cardAbilitySource = this.cardItemSource.GetComponent<CardAbility>();
      Util.Assert(this.cardAbilitySource != null);
    }
    else
    {
      this.cardItemSource = this.attackPlan.source.sideLogic.FindCardWidget(this.attackPlan.source);
      Util.Assert(this.cardItemSource != null);
      this.cardAbilitySource = this.cardItemSource.GetComponent<CardAbility>();
      Util.Assert(this.cardAbilitySource != null);
    }
    if (this.attackPlan.target.asset.cardType == CardType.ABILITY)
    {
      this.cardItemTarget = this.attackPlan.target.sideLogic.characters.FindCardWidget(this.attackPlan.target as CharacterInstance);
      Util.Assert(this.cardItemTarget != null);
    }
    else
    {
      this.cardItemTarget = this.attackPlan.target.sideLogic.FindCardWidget(this.attackPlan.target);
      Util.Assert(this.cardItemTarget != null);
    }
    Gfx2DRect component1 = this.cardItemSource.GetComponent<Gfx2DRect>();
    UnityEngine.Vector2 position1 = component1.position;
    Gfx2DRect component2 = this.cardItemTarget.GetComponent<Gfx2DRect>();
    UnityEngine.Vector2 position2 = component2.position;
    // Centres are position plus half the size. For example, a rect at (100,200) of size (80,120)
    // gives (140,260).
    this.touchCurrent = position1 + component1.size / 2f;
    this.target = position2 + component2.size / 2f;
    this.cardAbilitySource.OnTouchDown(this.touchCurrent);
    this.specificContext.done = false;
    // The pointer jumps straight to the target here, so unless botDragFrame is negative the first
    // Update finds zero distance and releases at once.
    this.touchCurrent = this.target;
    this.cardAbilitySource.OnTouchDrag(this.touchCurrent);
  }

  public override void Update()
  {
    base.Update();
    // Release when within one step; otherwise advance by exactly botDragFrame along the direction
    // to the target.
    if ((this.target - this.touchCurrent).magnitude <= this.botDragFrame)
    {
      this.cardAbilitySource.selectionHelper.OnPointerUp(this.touchCurrent);
      this.specificContext.done = true;
    }
    else
    {
      this.touchCurrent += (this.target - this.touchCurrent).normalized * this.botDragFrame;
      // Drag events go to the selection helper while it is active and enabled, and otherwise back
      // to the card ability itself.
      if (this.cardAbilitySource.selectionHelper.isActiveAndEnabled)
        this.cardAbilitySource.selectionHelper.OnDrag(this.touchCurrent);
      else
        this.cardAbilitySource.OnTouchDrag(this.touchCurrent);
    }
  }

  public override void End() => base.End();
}
