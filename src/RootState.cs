/// <summary>
/// A root grows while ACTIVE, rests once split (DORMANT) and is dead once cut or crashed (DED).
/// </summary>
public enum RootState
{
    ACTIVE,
    DORMANT,
    DED
}
