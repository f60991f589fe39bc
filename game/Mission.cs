using System;

/// <summary>
/// One goal of a mission level. IsComplete raises MissionCompleteEvent once, when it turns true.
/// </summary>
[Serializable]
public class Mission
{
    public MissionType type;
    public int value;
    public MiniGameType miniGameType = MiniGameType.None;
    public PropType propType = PropType.None;
    public bool isComplete;

    [field: NonSerialized]
    public event Action<Mission> MissionCompleteEvent = delegate { };

    public bool IsComplete
    {
        get { return isComplete; }
        set
        {
            bool wasComplete = isComplete;
            isComplete = value;
            if (!wasComplete && isComplete && MissionCompleteEvent != null)
            {
                MissionCompleteEvent(this);
            }
        }
    }
}
