/// <summary>
/// How a basket went in: a regular shot, or a clean shot that touched neither board nor rim.
/// </summary>
public enum ScoreType
{
    REGULAR,
    CLEAN_SHOT
}
