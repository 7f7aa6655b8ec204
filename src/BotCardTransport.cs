/// <summary>
/// Base for a bot's scripted card move. The redirect state builds a subclass with the shared
/// context, bot logic, plan and step size. It calls Start once and Update each frame until the
/// subclass sets the context's done flag, then calls End. The base only logs the source card on
/// Start and End, and HasEnded always returns false.
/// </summary>
public class BotCardTransport
{
  protected StatePlayerPlayCardInput_RedirectInput_Context specificContext;
  protected BotVSBLogic botVSLogic;
  protected BotAttackPlan attackPlan;
  /// <summary>
  /// Distance the simulated pointer moves per Update call, and also the distance at which it counts
  /// as arrived.
  /// </summary>
  protected float botDragFrame;
  public UnityEngine.Vector2 target;
  public EntityListItem cardItemSource;
  protected CardAbility cardAbilitySource;

  public BotCardTransport(
    StatePlayerPlayCardInput_RedirectInput_Context specificContext_,
    BotVSBLogic botVSLogic_,
    BotAttackPlan attackPlan_,
    float botDragFrame_)
  {
    this.specificContext = specificContext_;
    this.botVSLogic = botVSLogic_;
    this.attackPlan = attackPlan_;
    this.botDragFrame = botDragFrame_;
    this.target = UnityEngine.Vector2.zero;
    this.cardItemSource = null;
    this.cardAbilitySource = null;
  }

  public virtual void Start()
  {
    UnityEngine.Debug.Log("EnterRedirect: itemSource=" + (this.cardItemSource == null ? "(none)" : (this.cardItemSource.data as EntityListItemData).entInst.GetDisplayName()));
  }

  public virtual void Update()
  {
  }

  public virtual void End()
  {
    UnityEngine.Debug.Log("ExitRedirect: cardSelected=" + (this.cardItemSource == null ? "(null)" : (this.cardItemSource.data as EntityListItemData).entInst.GetDisplayName()));
  }

  public bool HasEnded() => false;
}
