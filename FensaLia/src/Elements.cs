/// <summary>
/// Byte-backed element kinds; None is 0, so it is the default value.
/// </summary>
public enum Elements : byte
{
    None,
    Earth,
    Air,
    Water,
    Fire
}
