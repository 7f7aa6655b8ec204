/// <summary>
/// One move the bot intends: play a hand card, use the hero ability, attack with an ally, or nothing.
/// </summary>
public class BotAttackPlan
{
    public enum AttackType
    {
        NONE = -1,
        DO_NOTHING = 0,
        CARD_PLAY = 1,
        HERO_ABILITY = 2,
        ALLY_ATTACK = 3,
    }

    private AttackType attack;
    public CardInstance source;
    public CardInstance target;

    public BotAttackPlan(AttackType attack_, CardInstance source_, CardInstance target_)
    {
        attack = attack_;
        source = source_;
        target = target_;
    }

    public AttackType Attack
    {
        get { return attack; }
    }
}
