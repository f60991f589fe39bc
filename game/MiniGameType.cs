/*
 * Mini-game kinds, each tagged with a Description name that can differ from its identifier, such
 * as StuntWoman shown as "Stunt Double"; None is last, with value 6.
 */
using System;
using System.ComponentModel;

public enum MiniGameType
{
    [Description("Key Grip")]
    KeyGrip,
    [Description("Make Up Artist")]
    MakeUpArtist,
    [Description("Stunt Double")]
    StuntWoman,
    [Description("Special Effects Expert")]
    ExplosivesExpert,
    [Description("Props Designer")]
    PropsDesigner,
    [Description("Accountant")]
    Accountant,
    None
}
