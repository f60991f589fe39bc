/*
 * Tile flag bits 24 to 26 mark X flip, Y flip and a 90-degree rotation; None is zero, and flags
 * combine by OR.
 */
using System;

[Flags]
public enum tk2dTileFlags
{
    None = 0x0,
    FlipX = 0x1000000,
    FlipY = 0x2000000,
    Rot90 = 0x4000000
}
