/// <summary>
/// Bit flags in the top byte for flips and a 90-degree turn; they combine, so FlipX|Rot90 gives
/// 0x05000000.
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
	None = 0x00000000,
	FlipX = 0x01000000,
	FlipY = 0x02000000,
	Rot90 = 0x04000000,
}
