/// <summary>
/// Seven mission kinds; Any comes last, with value 6, after the six specific ones.
/// </summary>
public enum MissionType
{
    MiniGame,
    Coins,
    Distance,
    JumpOverObstacle,
    DuckUnderObstacle,
    Prop,
    Any
}
