/// <summary>
/// Weapon kinds stored as a byte; numbering starts at 1, so shotgun is 2 and rocketlauncher 3.
/// </summary>
public enum weaponT : byte
{
    rifle = 0x1, shotgun, rocketlauncher
}
