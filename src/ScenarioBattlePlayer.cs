/// <summary>
/// Players coded 1 and 2; None is -1, so zero names no member.
/// </summary>
public enum ScenarioBattlePlayer
{
    None = -1,
    Player_1 = 1,
    Player_2 = 2
}
