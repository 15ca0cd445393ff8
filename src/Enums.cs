/// <summary>
/// Two parallel enums that both name the same two kinds, iron and uranium.
/// </summary>
public enum OreType
{
    Iron,
    Uranium
}

public enum ResType
{
    Iron,
    Uranium
}
