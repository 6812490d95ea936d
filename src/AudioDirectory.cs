/*
 * Builds a string-to-AudioClip lookup from eight inspector-assigned identifier/clip arrays, plus
 * clips registered through the static RegisterModClip. EnsureInit runs once, lazily, from Start,
 * GetAudioClip or HasAudioClip, so lookups work even before Start runs. Registered clips sit in a
 * static dictionary shared by all instances and are copied into the most recently initialized
 * directory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AudioAsset{
    public string identifier;
    public AudioClip sound;
}

public class AudioDirectory : MonoBehaviour
{
    public AudioAsset[] audioAsset;
    public AudioAsset[] audioAsset2;
    public AudioAsset[] audioAsset3;
    public AudioAsset[] music;
    public AudioAsset[] music2;
    public AudioAsset[] item1;
    public AudioAsset[] item2;
    public AudioAsset[] effect1;
    public Dictionary<string, AudioClip> audioAssetDict;

    /// <summary>
    /// Registering the same identifier again replaces the earlier clip.
    /// </summary>
    private static readonly Dictionary<string, AudioClip> modClips = new Dictionary<string, AudioClip>();

    public static void RegisterModClip(string identifier, AudioClip clip)
    {
        modClips[identifier] = clip;
        // A directory that is already initialized is updated here, because EnsureInit merges
        // modClips only on its first run.
        if(activeDirectory != null && activeDirectory.audioAssetDict != null)
        {
            activeDirectory.audioAssetDict[identifier] = clip;
        }
    }

    private static AudioDirectory activeDirectory;

    private void Start() {
        EnsureInit();
    }

    private bool initialized;
    private void EnsureInit() {
        if(initialized) return;
        initialized = true;

        int countAudio = 0;

        // Add throws ArgumentException when an identifier repeats within or across these arrays.
        // Every array except effect1 must be non-null.
        audioAssetDict = new Dictionary<string, AudioClip>();
        for(int i = 0; i < audioAsset.Length; i++) {
            audioAssetDict.Add(audioAsset[i].identifier, audioAsset[i].sound);
            countAudio++;
        }
        for(int i = 0; i < audioAsset2.Length; i++) {
            audioAssetDict.Add(audioAsset2[i].identifier, audioAsset2[i].sound);
            countAudio++;
        }
        for(int i = 0; i < audioAsset3.Length; i++) {
            audioAssetDict.Add(audioAsset3[i].identifier, audioAsset3[i].sound);
            countAudio++;
        }
        for(int i = 0; i < music.Length; i++) {
            audioAssetDict.Add(music[i].identifier, music[i].sound);
            countAudio++;
        }
        for(int i = 0; i < music2.Length; i++) {
            audioAssetDict.Add(music2[i].identifier, music2[i].sound);
            countAudio++;
        }
        for(int i = 0; i < item1.Length; i++) {
            audioAssetDict.Add(item1[i].identifier, item1[i].sound);
            countAudio++;
        }
        for(int i = 0; i < item2.Length; i++) {
            audioAssetDict.Add(item2[i].identifier, item2[i].sound);
            countAudio++;
        }
        if(effect1 != null) {
            for(int i = 0; i < effect1.Length; i++) {
                audioAssetDict.Add(effect1[i].identifier, effect1[i].sound);
                countAudio++;
            }
        }

        // Merging with the indexer after the arrays lets a registered clip replace a built-in clip
        // with the same identifier instead of throwing.
        activeDirectory = this;
        foreach(var kv in modClips)
        {
            audioAssetDict[kv.Key] = kv.Value;
            countAudio++;
        }

        Debug.Log(countAudio.ToString()+" audio clip was loaded successfully for AudioManager");
    }

    private void Update() {
        
    }

    public AudioClip GetAudioClip(string identifier) {
        EnsureInit();
        // Throws KeyNotFoundException for an unknown identifier, so call HasAudioClip first when
        // unsure.
        return audioAssetDict[identifier];
    }

    public bool HasAudioClip(string identifier)
    {
        // Null is answered here because ContainsKey throws on a null key.
        if(identifier == null)
        {
            return false;
        }
        EnsureInit();
        return audioAssetDict.ContainsKey(identifier);
    }
}
