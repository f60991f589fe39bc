/*
 * Keeps one master AudioManager for the whole game: the first instance to initialise becomes the
 * static instance and activates, and any later instance merges its scene clips, channels and
 * categories into the master and then disables itself. Activation finds or adds an AudioListener,
 * fills in the default vox, music and sfx categories and channels, links channels to categories
 * and picks up a timeout trigger. Most static methods forward to the master and do nothing when
 * none exists. Play builds an AudioQueue from a clip name through AudioQueueConstructor and routes
 * it to the channel of the queue's first clip. Effective loudness is the category volume times the
 * channel volume times the clip volume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class AudioManager : MonoBehaviour
{
    public string fileNamePrefix;

    /// <summary>
    /// Clip definitions are looked up by name and duplicates are allowed; lookups take the last
    /// match, so a later registration shadows an earlier one with the same name.
    /// </summary>
    public List<AudioClipDef> sceneAudio = new List<AudioClipDef>();

    public List<AudioChannelDef> channels = new List<AudioChannelDef>();
    public List<AudioChannelCategoryDef> categories = new List<AudioChannelCategoryDef>();
    /// <summary>
    /// Copied onto the sfx channel's maxInstances during activation, so changing it afterwards has
    /// no effect until the manager is activated again.
    /// </summary>
    public int maxSFXInstances = 25;

    /// <summary>
    /// Returns whichever trigger is current, which is the temporary one while a temporary trigger
    /// is in use.
    /// </summary>
    public AudioTimeoutTrigger TimeoutTrigger { get { return timeoutTrigger; } }
    private AudioTimeoutTrigger timeoutTrigger;

    /// <summary>
    /// The order matters: ActivateInternal and SetVoxVolume, SetMusicVolume and SetSfxVolume use
    /// indexes 0, 1 and 2, so reordering these arrays changes which channel loops, ignores pause or
    /// gets the SFX instance cap.
    /// </summary>
    public readonly string[] defaultChannels = { "vox", "music", "sfx" };
    public readonly string[] defaultCategories = { "vox", "music", "sfx" };

    private GameObject decayAudioSourcePrefab;
    private HashSet<DecayAudioSource> decayAudioSources = new HashSet<DecayAudioSource>();
    /// <summary>
    /// Reuses a source that is not playing; otherwise it makes a new one. The first new one is
    /// built from an empty GameObject and then serves as the template that later ones are cloned
    /// from. Example: with an empty set the first call creates the template, giving a set of one; a
    /// second call while it plays clones it, giving two.
    /// </summary>
    public DecayAudioSource NextAvailableDecaySource {
        get {
            // Which idle source is chosen is unspecified, because HashSet enumeration order is not
            // guaranteed.
            DecayAudioSource d = decayAudioSources.Where(source => !source.GetComponent<AudioSource>().isPlaying).LastOrDefault();

            if (d == null) {
                if (decayAudioSourcePrefab == null) {
                    decayAudioSourcePrefab = new GameObject();
                    decayAudioSourcePrefab.name = "Decay Audio";
                    d = decayAudioSourcePrefab.AddComponent<DecayAudioSource>();
                } else {
                    GameObject g = GameObject.Instantiate(decayAudioSourcePrefab);
                    d = g.GetComponent<DecayAudioSource>();
                }

                if (d != null) {
                    // New sources are parented to the manager, so they share its lifetime in the
                    // hierarchy.
                    d.transform.parent = this.transform;
                    decayAudioSources.Add(d);
                }
            }

            return d;
        }
    }

    public bool debugOutput;

    protected bool isActive = false;
    protected AudioListener sceneListener;

    private static AudioManager staticInstance = null;
    public static AudioManager Instance {
        get {
            return staticInstance;
        }
    }

    private bool isInitialised = false;

    public void Awake() {
        Initialise();
    }
    
    public void Initialise() {
        // only let this call itself once, since it can be called from both Awake() and from outside when in the editor
        if (isInitialised) {
            return;
        }

        // check if there is already an AudioManager in the scene
        if (staticInstance == null) {
            // set this as the static instance
            staticInstance = this;

            // activate the instance
            ActivateInternal();
        }
        // otherwise deactivate this instance
        else if (staticInstance != this) {
            // The master marks any of its clips with the same names as inactive and appends these,
            // so this scene's versions win lookups.
            staticInstance.RegisterAudioClips(sceneAudio); // add the scene audio clips to the static instance

            // Only the master keeps a listener; a duplicate's own listener is removed.
            AudioListener l = GetComponent<AudioListener>();
            if (l != null) {
                Destroy(l);
            }

            // copy the channels we have to the static instance
            foreach (AudioChannelDef channel in channels) {
                // Channels are matched by name and the master's existing channel wins; a channel
                // with a new name is added by reference, so both managers hold the same object.
                if (staticInstance.channels.Where(ch => ch.name == channel.name).Count() == 0) {
                    staticInstance.channels.Add(channel);
                }
            }

            // copy the categories
            foreach (AudioChannelCategoryDef category in categories) {
                if (staticInstance.categories.Where(cat => cat.name == category.name).Count() == 0) {
                    staticInstance.categories.Add(category);
                }
            }

            // The duplicate stays alive but disabled, so that its OnDestroy can later take its
            // clips back out of the master.
            this.enabled = false;

            // The Contains check means the suffix is added only once, however many duplicates
            // initialise.
            if (!staticInstance.name.Contains("_MASTER")) {
                staticInstance.name += "_MASTER";
            }
        }

        // Set on both branches, including the one where this instance is already the master, so
        // later calls return at once.
        isInitialised = true;
    }

    private void OnDestroy() {
        // Channels merged into the master are shared objects, so a destroyed duplicate also cleans
        // up any channel the master received from it.
        foreach (AudioChannelDef channel in channels) {
            channel.Cleanup();
        }

        if (staticInstance != null ) {
            if (staticInstance == this) {
                // Clearing the reference lets the next AudioManager to initialise become the
                // master.
                staticInstance = null;
            } else {
                staticInstance.DeregisterAudioClips(sceneAudio);
            }
        }
    }
    #region public static interface
    public static void FadeOutAudio(string channelName = null) {
        if (Instance != null) {
            Instance.FadeOutAudioInternal(channelName);
        }
    }

    private void FadeOutAudioInternal(string channelName) {
        foreach (AudioChannelDef channel in channels) {
            // A null or empty name selects every channel; otherwise only channels with that exact
            // name are selected. Each selected channel gets a 0.5 persistent fade and all its
            // queue managers are stopped.
            if (string.IsNullOrEmpty(channelName) || !string.IsNullOrEmpty(channelName) && channel.name == channelName) {
                channel.PersistentFadeOut(0.5f);

                foreach (AudioQueueManager qm in channel.audioSources) {
                    qm.Stop(true);
                }
            }
        }
    }

    // scene audio management

    public void RegisterAudioClips(List<AudioClipDef> clips) {

        // remove any clips with matching names
        IEnumerable<string> addedKeys = from x in clips where x.clip != null select x.name;
        // This query is lazy and is enumerated before sceneAudio is reassigned below. Only
        // incoming clips whose clip is set deactivate older entries, and those entries are flagged
        // inactive rather than removed.
        IEnumerable<AudioClipDef> removedClips = from c in sceneAudio where addedKeys.Contains(c.name) select c;
                
        foreach(AudioClipDef c in removedClips) {
            c.active = false;
        }
                
        // Every incoming entry with a name is appended, even one with no clip. Example: with
        // "intro"(A) registered, adding "intro"(B) sets A.active false and leaves [A, B], so
        // GetClip("intro") returns B.
        sceneAudio = sceneAudio.Concat(from c in clips where !string.IsNullOrEmpty(c.name) select c).ToList();
    }

    public void DumpAllInactiveClips() {
        // Only inactive clips on the "vox" channel are unloaded and dropped; inactive clips on
        // other channels stay listed.
        List<AudioClipDef> removedClips = (from c in sceneAudio where (!c.active && c.channel.Equals("vox")) select c).ToList();
        
        removedClips.ForEach((c) => {
            if (c.clip != null) {
                Debug.Log("Unloading: " + c.clip.name);
                Resources.UnloadAsset(c.clip);
            }
        });

        DeregisterAudioClips(removedClips);
    }

    public static bool DebugOutput {
        get {
            if (Instance != null) {
                return Instance.debugOutput;
            }
            return false;
        }
    }

    public static void Deactivate() {
        if (Instance != null) {
            Instance.DeactivateInternal();
        }
    }

    public static void Activate() {
        if (Instance != null) {
            Instance.ActivateInternal();
        }
    }

    public static AudioClipDef GetClip(string clipName) {
        if (Instance != null) {
            // Returns null when there is no manager or no clip with that name.
            return Instance[clipName].LastOrDefault();
        }

        return null;
    }

    public static AudioChannelDef GetChannel(string channelName) {
        if (Instance != null) {
            return Instance.Channel(channelName);
        }

        return null;
    }

    public static AudioChannelCategoryDef GetChannelCategory(string categoryName) {
        if (Instance != null) {
            return Instance.ChannelCategory(categoryName);
        }

        return null;
    }

    public static void Play(string clipName) {
        Play(clipName, 0);
    }

    /// <summary>
    /// The callback is wrapped in an array so that the params overload separates it from the filter
    /// arguments.
    /// </summary>
    public static void Play(string clipName, int priority, TimedAction callback) {
        Play(clipName, priority, new object[] {callback});
    }

    /// <summary>
    /// Plays outside the channel system on its own GameObject, so it ignores isActive and channel
    /// queues. Volume is category × channel × clip: for example 0.5 × 0.8 × 1.0 = 0.4. The clip's
    /// channel and that channel's category must both exist, or the volume line dereferences null.
    /// </summary>
    public static void PlayBetweenLoad(string clipName) {
        AudioClipDef clip = GetClip(clipName);
        if (clip != null) {
            GameObject g = new GameObject(clipName);
            var p = g.AddComponent<PersistentAudioKillOnComplete>();

            AudioChannelDef channel = GetChannel(clip.channel);
            var audioSource = p.audioSource;
            audioSource.volume = GetChannelCategory(channel.category).Volume * channel.Volume * clip.volume;
            p.Play(clip.clip);
        }
    }

    /// <summary>
    /// TimedActions can appear anywhere in args. Everything else goes to iTween.Hash as alternating
    /// name and value pairs. Example: Play("x", 0, cb, "mood", "calm") gives the callbacks [cb] and
    /// the filters {mood: calm}.
    /// </summary>
    public static void Play(string clipName, int priority, params object[] args) {
        if (Instance != null) {
            // split args into TimedActions and iTween filters
            TimedAction[] callbacks = args.OfType<TimedAction>().ToArray();
            args = args.Where(a => !(a is TimedAction)).ToArray();

            Instance.PlayInternal(clipName, priority, callbacks, iTween.Hash(args));
        }
    }

    public static void RouteAudioQueue(AudioQueue queue) {
        if (Instance != null) {
            Instance.RouteAudioQueueInternal(queue);
        }
    }

    #region timeout
    public static AudioTimeoutTrigger GetTimeoutTrigger() {
        if (Instance != null) {
            return Instance.TimeoutTrigger;
        }

        return null;
    }

    /// <summary>
    /// These four timeout helpers do not check Instance and throw when no manager exists.
    /// </summary>
    public static AudioTimeoutTrigger CreateTemporaryTimeoutTrigger(bool setTempTimeoutTriggerOnCreation = true) {
        return Instance.CreateTemporaryTimeoutTriggerInternal(setTempTimeoutTriggerOnCreation);
    }

    public static void SetTemporaryTimeoutTrigger(AudioTimeoutTrigger tempTimeoutTrigger) {
        Instance.SetTemporaryTimeoutTriggerInternal(tempTimeoutTrigger);
    }

    public static void RestoreTemporaryTimeoutTrigger() {
        Instance.RestoreTemporaryTimeoutTriggerInternal();
    }

    public static bool IsUsingTemporaryTimeoutTrigger() {
        return Instance.IsUsingTemporaryTimeoutTriggerInternal();
    }

    /// <summary>
    /// Only one temporary trigger may exist at a time. The new component starts disabled, and when
    /// it is not set immediately the caller must pass it to SetTemporaryTimeoutTrigger.
    /// </summary>
    private AudioTimeoutTrigger CreateTemporaryTimeoutTriggerInternal(bool setTempTimeoutTriggerOnCreation) {
        if (IsUsingTemporaryTimeoutTriggerInternal()) {
            Debug.LogWarning("Trying to create a temporary timeout trigger when one is already in use!");
            return null;
        }

        AudioTimeoutTrigger tempTimeoutTrigger = Instance.gameObject.AddComponent<AudioTimeoutTrigger>();
        tempTimeoutTrigger.enabled = false;

        if (setTempTimeoutTriggerOnCreation) {
            SetTemporaryTimeoutTriggerInternal(tempTimeoutTrigger);
        }

        return tempTimeoutTrigger;
    }

    private void SetTemporaryTimeoutTriggerInternal(AudioTimeoutTrigger tempTimeoutTrigger) {
        if (IsUsingTemporaryTimeoutTriggerInternal()) {
            Debug.LogWarning("Trying to set a temporary timeout trigger when one is already in use!");
            return;
        }

        // The saved trigger doubles as the "temporary in use" flag, and its enabled state is
        // restored later, so it must be recorded before it is disabled.
        tempAudioTimeoutTrigger = TimeoutTrigger;
        tempAudioTimeoutTriggerEnabledState = TimeoutTrigger.enabled;

        tempAudioTimeoutTrigger.enabled = false;

        timeoutTrigger = tempTimeoutTrigger;
    }

    private void RestoreTemporaryTimeoutTriggerInternal() {
        // Does nothing when no temporary trigger is in use. Whatever trigger is current is
        // destroyed, whether or not it was created by CreateTemporaryTimeoutTrigger.
        if (IsUsingTemporaryTimeoutTriggerInternal()) {
            // destory the temporary timeout trigger
            Destroy(timeoutTrigger);

            // reset everything
            timeoutTrigger = tempAudioTimeoutTrigger;
            timeoutTrigger.enabled = tempAudioTimeoutTriggerEnabledState;
            tempAudioTimeoutTrigger = null;
        }
    }

    private bool IsUsingTemporaryTimeoutTriggerInternal() {
        return tempAudioTimeoutTrigger != null;
    }

    private AudioTimeoutTrigger tempAudioTimeoutTrigger;
    private bool tempAudioTimeoutTriggerEnabledState;

    public static void ResetTimeout() {
        if (Instance != null) {
            GetTimeoutTrigger().Reset();
        }
    }

    public static bool TimeoutEnabled {
        get {
            if (Instance != null) {
                return GetTimeoutTrigger().enabled;
            }
            return false;
        }
        set {
            if (Instance != null) {
                // While the trigger is deactivated, the value is stored for when the timeout is
                // reinstated instead of being applied now.
                if (GetTimeoutTrigger().IsDeactivated) {
                    GetTimeoutTrigger().SetEnabledValueOnTimeoutReinstate(value);
                } else {
                    GetTimeoutTrigger().enabled = value;
                }
            }
        }
    }

    public static void DeactivateTimeout() {
        if (Instance != null) {
            GetTimeoutTrigger().DeactivateTimeout();
        }
    }

    public static void ReinstateTimeout() {
        // Unlike DeactivateTimeout, this does not check Instance.
        GetTimeoutTrigger().ReinstateTimeout();
    }
    #endregion

    public static void Stop(string channelName = null) {
        if (Instance != null) {
            Instance.StopInternal(channelName);
        }
    }
    
    /// <summary>
    /// The category volume is passed through unclamped, whereas ChangeChannelVolume clamps to 0–1:
    /// ChangeChannelVolume("sfx", 1.5) stores 1.0.
    /// </summary>
    public static void ChangeChannelCategoryVolume(string categoryName, float volume) {
        if (Instance != null) {
            Instance.ChangeChannelCategoryVolumeInternal(categoryName, volume);
        }
    }

    public static void ChangeChannelVolume(string channelName, float volume) {
        if (Instance != null) {
            Instance.ChangeChannelVolumeInternal(channelName, Mathf.Clamp01(volume));
        }
    }

    #endregion

    #region public instance interface

    /// <summary>
    /// Returns every clip with that name in registration order, including inactive ones; an unknown
    /// name gives an empty list.
    /// </summary>
    public List<AudioClipDef> this[string clipName] {
        get {
            return (from c in sceneAudio where c.name == clipName select c).ToList();
        }
    }

    public AudioChannelDef Channel(string channelName) {
        return (from c in channels where c.name == channelName select c).LastOrDefault();
    }

    public AudioChannelCategoryDef ChannelCategory(string categoryName) {
        return (from c in categories where c.name == categoryName select c).LastOrDefault();
    }

    #endregion

    #region private interface

    /// <summary>
    /// Stops every channel first; clearing isActive then makes PlayInternal and
    /// RouteAudioQueueInternal ignore new requests until Activate.
    /// </summary>
    private void DeactivateInternal() {
        StopInternal();
        isActive = false;
    }

    private void ActivateInternal() {
        isActive = true;

        // find an audio listener
        AudioListener[] listeners = FindObjectsOfType(typeof(AudioListener)).Cast<AudioListener>().ToArray();

        if (listeners.Count() == 0) {
            sceneListener = gameObject.AddComponent<AudioListener>();
        } else {
            sceneListener = listeners.First();
        }

        // add categories that don't already exist
        foreach (string name in defaultCategories) {
            // Only missing defaults are created, so categories or channels set up with these names
            // keep their settings apart from the values forced below.
            if (categories.Where(c => c.name == name).Count() == 0) {
                var category = new AudioChannelCategoryDef(name);
                categories.Add(category);
            }
        }

        // add channels that don't already exist
        foreach (string name in defaultChannels) {
            if (channels.Where(c => c.name == name).Count() == 0) {
                var channel = new AudioChannelDef(name);
                channels.Add(channel);
            }
        }
        
        var voxChannel = GetChannel(defaultChannels[0]);
        // These settings overwrite any values set up on the default channels, on every activation.
        voxChannel.category = defaultCategories[0];

        var musicChannel = GetChannel(defaultChannels[1]);
        musicChannel.category = defaultCategories[1];
        musicChannel.loops = true;
        musicChannel.ignorePause = true;

        var sfxChannel = GetChannel(defaultChannels[2]);
        sfxChannel.category = defaultCategories[2];
        sfxChannel.maxInstances = maxSFXInstances;

        // register each category in order
        foreach (var cat in categories) {
            RegisterCategory(cat);
        }

        // An existing AudioTimeoutTrigger on the GameObject is reused before a new one is added.
        timeoutTrigger = GetComponent<AudioTimeoutTrigger>();
        if (timeoutTrigger == null) {
            timeoutTrigger = gameObject.AddComponent<AudioTimeoutTrigger>();
        }
    }

    private void RegisterCategory(AudioChannelCategoryDef category) {
        // fill it with any channels using it
        foreach (AudioChannelDef channel in channels) {
            // Channels are linked to a category by an exact name match only.
            if (channel.category == category.name) {
                category.channels.Add(channel);
            }
        }

        // activate it, this will restore any settings needed on the channels in the category
        category.Activate();
    }

    private void PlayInternal(string clipName, int priority, TimedAction[] callbacks, Hashtable args) {
        // Silently ignored when inactive, when the name is empty or when no clip has that name.
        if (!isActive || string.IsNullOrEmpty(clipName) || this[clipName].Count() == 0) {
            return;
        }
        // construct the AudioQueue from the clip
        AudioQueueConstructor qc = new AudioQueueConstructor();
        // The constructor follows the clip's sends using the filters, so the resulting queue can
        // be empty, which routing then ignores.
        AudioQueue queue = qc.CreateQueue(clipName, priority, callbacks, args);

        RouteAudioQueueInternal(queue);
    }

    private void RouteAudioQueueInternal(AudioQueue queue) {
        if (!isActive || queue == null || queue.Count() == 0) {
            return;
        }

        // The channel is chosen from the first clip in the queue only; the whole queue is handed
        // to that channel.
        var channelName = queue.NextChannel;
        AudioChannelDef channel = GetChannel(channelName);
        if (channel != null) {
            channel.PlayQueue(queue);
        } else {
            Debug.Log("Could not get channel!");
        }
    }

    private void StopInternal(string channelName = null) {
        // A null or empty name stops every channel; an unknown name stops nothing.
        if (!string.IsNullOrEmpty(channelName)) {
            AudioChannelDef c = GetChannel(channelName);
            if (c != null) {
                c.StopAll();
            }
        } else {
            foreach (var channel in channels) {
                if (channel != null) {
                    channel.StopAll();
                }
            }
        }
    }

    private void ChangeChannelCategoryVolumeInternal(string categoryName, float volume) {
        if (!string.IsNullOrEmpty(categoryName)) {
            // find the category
            foreach (AudioChannelCategoryDef category in categories) {
                if (category.name == categoryName) {
                    // Every category with this name is updated. The channels are then told to
                    // recompute their volumes, since their effective level depends on the category
                    // volume.
                    category.Volume = volume;
                }
            }
                        
            // find all the channels that use this category
            foreach (AudioChannelDef channel in channels) {
                if (channel.category == categoryName) {
                    // update the volume on this channel
                    channel.UpdateVolume();
                }
            }
        }
    }

    private void ChangeChannelVolumeInternal(string channelName, float volume) {
        // find the channel
        if (!string.IsNullOrEmpty(channelName)) {
            // find the channel
            AudioChannelDef channel = GetChannel(channelName);
            if (channel != null) {
                channel.Volume = volume;
            }
        }
        // change all the volumes
        else {
            // A null or empty name sets the same volume on every channel.
            foreach (AudioChannelDef channel in channels) {
                channel.Volume = volume;
            }
        }
    }

    public static void EnableChannelCategory(string categoryName, bool enabled) {
        if (Instance != null) {
            foreach (var category in Instance.categories) {
                // enable this category
                if (category.name == categoryName) {
                    category.Enabled = enabled;
                }

                // and any channels that are using it too
                foreach (var channel in Instance.channels) {
                    if (channel.category == categoryName) {
                        channel.Enabled = enabled;
                    }
                }
            }
        }
    }

    public static void Pause(string channel = "") {
        if (Instance != null) {
            foreach (var c in Instance.channels) {
                // if specifying a channel, only pause the one that matches
                if (!string.IsNullOrEmpty(channel)) {
                    if (c.name == channel) {
                        c.Pause();
                    }
                } else {
                    c.Pause();
                }
            }
        }
    }

    public static void Unpause(string channel = "") {
        if (Instance != null) {
            foreach (var c in Instance.channels) {
                if (!string.IsNullOrEmpty(channel)) {
                    if (c.name == channel) {
                        c.Unpause();
                    }
                } else {
                    c.Unpause();
                }
            }
        }
    }

    public static void SetVoxVolume(float val) {
        if (Instance != null) {
            // Index 0 is the vox category; SetMusicVolume and SetSfxVolume use indexes 1 and 2 of
            // the same array.
            Instance.ChangeChannelCategoryVolumeInternal(Instance.defaultCategories[0], val);
        }
    }

    public static void SetMusicVolume(float val) {
        if (Instance != null) {
            Instance.ChangeChannelCategoryVolumeInternal(Instance.defaultCategories[1], val);
        }
    }

    public static void SetSfxVolume(float val) {
        if (Instance != null) {
            Instance.ChangeChannelCategoryVolumeInternal(Instance.defaultCategories[2], val);
        }
    }

    #endregion
}

/// <summary>
/// The dictionaries are static, so their values are shared by all managers and survive scene loads,
/// keyed by category name.
/// </summary>
public static class AudioManagerSettings
{
    public static Dictionary<string, bool> categoryEnabled = new Dictionary<string, bool>();
    public static Dictionary<string, float> categoryVolume = new Dictionary<string, float>();
}
