/*
 * Movement bit flags: Idle is zero, and states combine, so Moving|Jumping equals 3.
 */
using System;

[Flags]
public enum CharacterMovementState
{
    Idle = 0x0,
    Moving = 0x1,
    Jumping = 0x2,
    Ducking = 0x4
}
