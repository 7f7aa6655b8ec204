/// <summary>
/// Entity for a whole side that owns the side's mana attribute. Mana is built from the game asset's
/// startMana and reported to the side's hand whenever it changes.
/// </summary>
public class SideInstance : EntityInstance
{
  private AttributeInstance m_mana;

  public SideInstance(SideLogic sideLogic_)
    : base(sideLogic_, PlayableType.SIDE)
  {
    CardGameAsset cardGameAsset = CardGameLogic.Instance.CardGameAsset;
    // Mana starts at startMana, full; each turn raises its max up to the asset's maxMana.
    this.m_mana = new AttributeInstance(AttType.MANA, cardGameAsset.startMana, cardGameAsset.startMana, -1, this);
    // Simulation clones pass a null side, so they get mana without the hand listener.
    if (this.sideLogic != null)
      this.m_mana.AddOnChangeDelegate(new OnAttributeChangedDelegate(this.sideLogic.hand.OnAttributeChanged));
    this.attributes.Add(this.m_mana);
  }

  public override string GetID()
  {
    Util.Assert(false);
    return "[Side:" + this.sideLogic.SideType + "]";
  }

  public override EntityInstance CloneSim()
  {
    SideInstance sideInstance = new SideInstance(null);
    this.CopySimTo(sideInstance);
    return sideInstance;
  }
}
