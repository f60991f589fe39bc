/*
 * Drops from sceneAudio each clip found in the given list, keeping the others in their order.
 */
using System.Collections.Generic;
using System.Linq;

public partial class AudioManager
{
    public void DeregisterAudioClips(List<AudioClipDef> clips) {
        sceneAudio = sceneAudio.Where(c => !clips.Contains(c)).ToList();
    }
}
