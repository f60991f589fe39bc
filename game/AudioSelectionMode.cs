/*
 * Enumerates two audio selection modes, Linear and Random, with values 0 and 1.
 */
using System;

public enum AudioSelectionMode
{
    Linear,
    Random
}
