/// <summary>
/// Four help-screen playback states, numbered 0 to 3 from Ready to Complete.
/// </summary>
public enum HelpScreenPlaybackState
{
    Ready,
    Playing,
    Paused,
    Complete
}
