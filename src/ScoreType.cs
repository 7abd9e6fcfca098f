/// <summary>
/// How ScoreManager sorted a basket: a regular shot scores 1, clean shots in a row score more.
/// </summary>
public enum ScoreType
{
    REGULAR,
    CLEAN_SHOT
}
