using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An ordered format of audio clips to play
/// </summary>
public class AudioQueue : Queue<string>
{
    public List<TimedAction> callbacks = new List<TimedAction>();

    public int priority;
    private float duration;
    /// <summary>
    /// Once set by Finalise, any further Enqueue is dropped and Duration stays fixed.
    /// </summary>
    private bool final; // whether this queue has been finalised by the constructor

    public AudioQueue(int priority = 0, TimedAction[] callbacks = null) : base()
    {
        this.priority = priority;
        if (callbacks != null) {
            this.callbacks.AddRange(callbacks);
        }
    }

    public float Duration
    {
        get
        {
            return duration;
        }
    }

    private float volume;
    public float Volume
    {
        get {
            return volume;
        }
    }

    /// <summary>
    /// This hides Queue&lt;string&gt;.Enqueue, so a call made through a Queue&lt;string&gt;
    /// reference skips the duration and callback bookkeeping.
    /// </summary>
    public new void Enqueue(string item)
    {
        // ignore any adding once the constructor has finalised this queue
        if (final) {
            return;
        }

        // add up the clip durations for the queue
        AudioClipDef clip = AudioManager.GetClip(item);
        float clipDuration = clip.Duration;
        duration += clipDuration;

        // update any callbacks for this clip in the queue
        var clipCallbacks = from t in callbacks where t.Key == item select t;
        foreach (var cc in clipCallbacks) {
            cc.Time = clipDuration;
        }

        // enqueue as usual
        base.Enqueue(item);
    }

    /// <summary>
    /// Like Queue.Dequeue, this throws on an empty queue. Volume then holds the volume of the clip
    /// just removed.
    /// </summary>
    public new string Dequeue()
    {
        string key = base.Dequeue();
        
        AudioClipDef clip = AudioManager.GetClip(key);
        volume = clip.volume;

        return key;
    }

    public string NextChannel {
        get {
            // Peek throws when the queue is empty.
            string clipName = this.Peek();
            AudioClipDef clip = AudioManager.GetClip(clipName);
            return clip.channel;
        }
    }

    public void Finalise()
    {
        // update any callbacks that have no clip key, ie. applying to the whole queue
        var generalCallbacks = from t in callbacks where string.IsNullOrEmpty(t.Key) select t;
        // This uses the summed length. For clips of 2s and 3s, a callback with normalizedTime 0.5
        // gets 5 * 0.5 = 2.5s.
        foreach (var cc in generalCallbacks) {
            // set the time on the callback to the full duration of the queue
            cc.Time = duration;
        }

        final = true;
    }
}

/// <summary>
/// Constructs AudioQueues out of AudioClipDefs and Channels
/// </summary>
public class AudioQueueConstructor : Stack<KeyValuePair<string, int>>
{
    private Hashtable filters;

    public AudioQueueConstructor() : base()
    { }

    /// <summary>
    /// Drills down through the AudioClips in order, creating and returning a queue of clips
    /// that should be played.
    /// </summary>
    /// <returns>The queue.</returns>
    /// <param name="firstClip">The title of the first AudioClip to play.</param>
    /// <param name="filters">Any filters from the play command.</param>
    public AudioQueue CreateQueue(string firstClip, int priority, TimedAction[] callbacks, Hashtable filters)
    {
        // MoveDown reads the filters from this field, so they are set before the walk starts.
        this.filters = filters;
        AudioQueue queue = new AudioQueue(priority, callbacks);
        
        MoveDown(queue, new KeyValuePair<string, int>(firstClip, 0));

        return queue;
    }
    
    /// <summary>
    /// As you move down the clip tree it will travel more deeply into any sends associated with that clip,
    /// adding the relevant clips to the queue as it goes.
    /// </summary>
    /// <param name="queue">Queue.</param>
    /// <param name="call">The clip title and its index.</param>
    protected AudioQueue MoveDown(AudioQueue queue, KeyValuePair<string, int> call)
    {
        // Each visited clip is pushed so that MoveUp can revisit it and step group sequences
        // forward.
        this.Push(call);

        // find the relevant clip
        AudioClipDef clip = AudioManager.GetClip(call.Key);

        // find any relevant sends from this clip
        AudioClipDef sendClip = clip.GetDestinationClip(filters);

        // With no destination, nothing is enqueued for this clip.
        if (sendClip == null) {
            return MoveUp(queue);
        }
        // if the destination clip is this clip itself, enqueue it and move back up
        else if (sendClip.name == call.Key) {
            queue.Enqueue(call.Key);

            return MoveUp(queue);
        }

        // move down to the clip we just found and continue enqueing
        return MoveDown(queue, new KeyValuePair<string, int>(sendClip.name, sendClip.children.IndexOf(sendClip.name)));
    }

    /// <summary>
    /// We have reached the end of the returns, or just ended up back at the original clip,
    /// so we move up the tree, pushing other clips onto the queue as we go.
    /// </summary>
    /// <returns>The up.</returns>
    /// <param name="queue">Queue.</param>
    protected AudioQueue MoveUp(AudioQueue queue)
    {
        // if there are no more items in the stack just return the queue
        if (this.Count() == 0) {
            // An empty stack means the walk is done. Finalising here gives whole-queue callbacks
            // the total duration.
            queue.Finalise();
            return queue;
        }

        // remove whatever's on the top of the stack and work out what we need to do about it
        KeyValuePair<string, int> call = this.Pop();
        AudioClipDef clip = AudioManager.GetClip(call.Key);

        // if the clip we're dealing with is the parent of a sequence
        // we want to enqueue the next one
        if (clip.IsContainer && clip.sequenceMode == AudioSequenceMode.Group && !clip.SequenceComplete) {
            KeyValuePair<string, int> newCall =
                new KeyValuePair<string, int>(call.Key, call.Value + 1);
            // The same container is visited again with the next index until SequenceComplete is
            // true.
            return MoveDown(queue, newCall);
        }

        // try moving up again
        return MoveUp(queue);
    }
}
