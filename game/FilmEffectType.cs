/*
 * Film effect kinds, each tagged with a Description string for its readable name; WorldBend has
 * value 4.
 */
using System.ComponentModel;

public enum FilmEffectType
{
    [Description("Western")]
    Western,
    [Description("B-Movie")]
    BMovie,
    [Description("Alient Invasion")]
    AlienInvasion,
    [Description("Film Noir")]
    FilmNoir,
    [Description("World Bend")]
    WorldBend
}
