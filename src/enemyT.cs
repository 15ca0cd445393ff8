/// <summary>
/// енум для врагов
/// </summary>
public enum enemyT : byte
{
    /// <summary>
    /// boss is 0, the default value of this type.
    /// </summary>
    boss, simple, heavy, fast, jumper
}
