/*
 * Prop kinds, each with a Description name; None has value 5 and no description.
 */
using System.ComponentModel;

public enum PropType
{
    [Description("Cowboy Hat")]
    CowboyHat,
    [Description("Ray Gun")]
    RayGun,
    [Description("Chainsaw")]
    Chainsaw,
    [Description("Camera")]
    Camera,
    [Description("Film Reel")]
    FilmReel,
    None
}
