/// <summary>
/// What a locked skin asks of the player; each is checked against a SkinValues counter.
/// </summary>
public enum MissionTypes
{
    GamePlayed,
    PerfectInOneGame,
    PerfectInTotal,
    ScoreInOneGame,
    ScoreInTotal,
    ConsecutivePerfect,
    TotalBasket
}
