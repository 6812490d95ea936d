/*
 * Plays clips by string identifier on five AudioSources, resolving each identifier through an
 * AudioDirectory. Play, Play2 and Play3 drive three one-clip effect channels and check the
 * identifier with CanPlay first; the ambient and music sources are set directly. A lazily created
 * singleton reached through Instance holds all the references. PlayAndCallback watches the music
 * source and runs an action when a track ends; OnTrackDone, which advances the cassette player,
 * fits that Action signature.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AudioManager : MonoBehaviour
{
    public AudioSource audioSource;

    public AudioSource audioSource2;

    public AudioSource audioSource3;

    public AudioSource audioSourceAmbient;

    public AudioSource audioSourceMusic;

    public AudioDirectory audioDirectory;

    private static AudioManager mInstance;

    public Coroutine audioCoroutine;

    void Start()
    {
    }

    public void PlayAndCallback(Action onComplete)
    {
        // Stores only the latest handle, so a second call replaces it and StopAudioCoroutine then
        // stops only the newest wait.
        audioCoroutine = StartCoroutine(WaitForSound(onComplete));
    }

    private IEnumerator WaitForSound(Action onComplete)
    {
        // Waits for the music to start and then for it to stop, so the callback is still caught if
        // PlayMusic is called after this. If music never starts, the callback never runs, and
        // PauseMusic ends the wait because a paused source is not playing.
        yield return new WaitUntil(() => audioSourceMusic.isPlaying);

        yield return new WaitWhile(() => audioSourceMusic.isPlaying);

        onComplete?.Invoke();
    }


    public static void StopAudioCoroutine()
    {
        // Goes through Instance, so calling this before any manager exists creates one.
        if (Instance.audioCoroutine != null)
        {
            Instance.StopCoroutine(Instance.audioCoroutine);
            Instance.audioCoroutine = null; // Mark as not running
        }
    }

    public static void OnTrackDone()
    {
        Debug.Log("Audio finished, function executed!");

        MachineCassettePlayer.OnNextButtonPressed(EmporiumEntry.Instance.cassettePlayer, MachineCassettePlayer.GetCassetteInventory());
    }

    public void PauseAllSource()
    {
        AudioListener.pause = true;
    }

    public void ResumeAllSource()
    {
        AudioListener.pause = false;
    }

    /// <summary>
    /// Tries to play the given audio identifier.
    /// </summary>
    /// <param name="identifier">Identifier of audio clip.</param>
    /// <returns>false if play not possible, true if success</returns>
    public bool Play(string identifier)
    {
        if (!CanPlay(identifier))
        {
            return false;
        }

        AudioClip clip = audioDirectory.GetAudioClip(identifier);

        // Assigning a new clip and calling Play restarts the single main source, cutting off any
        // clip already on it.
        Instance.audioSource.clip = clip;
        Instance.audioSource.Play();

        return true;
    }

    /// <summary>
    /// Tries to play the given audio identifier.
    /// </summary>
    /// <param name="identifier">Identifier of audio clip.</param>
    /// <returns>false if play not possible, true if success</returns>
    public bool Play2(string identifier)
    {
        if (!CanPlay(identifier))
        {
            return false;
        }

        AudioClip clip = audioDirectory.GetAudioClip(identifier);

        Instance.audioSource2.clip = clip;
        Instance.audioSource2.Play();

        return true;
    }

    public bool Play3(string identifier)
    {
        if (!CanPlay(identifier))
        {
            return false;
        }

        AudioClip clip = audioDirectory.GetAudioClip(identifier);

        Instance.audioSource3.clip = clip;
        Instance.audioSource3.Play();

        return true;
    }

    public void StopPlay3()
    {
        Instance.audioSource3.Stop();
    }

    public void PlayAmbient(string identifier)
    {
        // Skips CanPlay, so an unknown identifier logs no warning here and no status is returned.
        AudioClip clip = audioDirectory.GetAudioClip(identifier);

        Instance.audioSourceAmbient.clip = clip;
        Instance.audioSourceAmbient.Play();
    }

    public void PlayMusic(string identifier)
    {
        AudioClip clip = audioDirectory.GetAudioClip(identifier);

        Instance.audioSourceMusic.clip = clip;
        Instance.audioSourceMusic.Play();
    }

    public void PauseMusic()
    {
        Instance.audioSourceMusic.Pause();
    }

    public void UnpauseMusic()
    {
        Instance.audioSourceMusic.UnPause();
    }

    public void StopMusic()
    {
        Instance.audioSourceMusic.Stop();
    }

    public bool CanPlay(string identifier)
    {
        // If its not defined, we can't play anyway
        if (identifier == null)
        {
            return false;
        }

        if (!audioDirectory.HasAudioClip(identifier))
        {
            Debug.LogWarning($"Audio identifier {identifier} was not found! No sound will play.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Tries to play the first audio identifier from a list of identifiers.
    /// </summary>
    /// <param name="list">List of identifiers to check.</param>
    /// <returns>false if no identifier was played, true if any played successfully</returns>
    public bool TryPlayOne(params string[] list)
    {
        foreach (string s in list)
        {
            // Tries the identifiers in order and plays the first one that resolves; each missing
            // one before it logs a warning. For example, ("x", "click") with x absent warns once,
            // plays click and returns true; an empty list returns false.
            if (Instance.CanPlay(s))
            {
                Instance.Play(s);
                return true;
            }
        }

        return false;
    }

    public static bool Exists
    {
        get
        {
            // Reads the field directly, so checking does not create the manager the way Instance
            // does.
            return mInstance != null;
        }
    }

    public static AudioManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Created on first access. Each named object must be active in the scene and carry
                // the given component, since GameObject.Find returns only active objects.
                mInstance = new GameObject("AudioManagerContainer").AddComponent<AudioManager>();
                mInstance.audioSource = GameObject.Find("AudioSource").GetComponent<AudioSource>();
                mInstance.audioSource2 = GameObject.Find("AudioSource2").GetComponent<AudioSource>();
                mInstance.audioSource3 = GameObject.Find("AudioSource3").GetComponent<AudioSource>();
                mInstance.audioSourceAmbient = GameObject.Find("AudioSourceAmbient").GetComponent<AudioSource>();
                mInstance.audioSourceMusic = GameObject.Find("AudioSourceMusic").GetComponent<AudioSource>();
                mInstance.audioDirectory = GameObject.Find("AudioDirectory").GetComponent<AudioDirectory>();
            }

            return mInstance;
        }
    }
}
