/*
 * Enumerates two audio sequence modes, Single and Group, with values 0 and 1.
 */
using System;

public enum AudioSequenceMode
{
    Single,
    Group
}
