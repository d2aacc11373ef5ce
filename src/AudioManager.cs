/*
 * Plays the game's clips on its audio sources. Clips come in groups, so the same clip number can
 * mean a different clip in each group, and sets the reverb zone's preset for the area.
 */
using UnityEngine;

[System.Serializable]
public class ClipGroup
{
    public AudioClip[] clips;
}

public class AudioManager : MonoBehaviour
{
    public static AudioManager Ins;

    public AudioSource[] audioSources;
    public ClipGroup[] clipGroups;
    public AudioReverbZone reverbZone;

    void Awake()
    {
        Ins = this;
    }

    public void PlaySound(int source, int clip, int group)
    {
        audioSources[source].clip = clipGroups[group].clips[clip];
        audioSources[source].Play();
    }

    public void ChangeReverbZone(int key)
    {
        switch (key)
        {
            case 1:
                reverbZone.reverbPreset = AudioReverbPreset.StoneCorridor;
                break;

            case 2:
                reverbZone.reverbPreset = AudioReverbPreset.Hallway;
                break;
        }
    }

    public void SetToDefaultReverb()
    {
        reverbZone.reverbPreset = AudioReverbPreset.Generic;
    }
}
