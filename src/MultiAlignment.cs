/// <summary>
/// Alignments valued 1 to 3 for left, center and right; no member is zero.
/// </summary>
public enum MultiAlignment : int
{
    Left = 0x1,
    center = 0x2,
    right = 0x3,
}
