/// <summary>
/// Three screen size classes, Small, Medium and Large, numbered 0 to 2.
/// </summary>
public enum ScreenSize
{
    Small,
    Medium,
    Large
}
