/*
 * Plays the game's music, sound and ambience sources. Ambience clips live in an id-keyed table, so
 * other code can add or replace them with RegisterAmbient. The built-in clips are added to that
 * table lazily, on the first lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreSoundPlayer : MonoBehaviour
{
    public static StoreSoundPlayer Instance { get; private set; }

    public AudioSource musicAudioSource;
    public AudioSource soundAudioSource;

    public AudioSource ambianceAudioSource;
    public AudioSource gameOverAudioSource;
    public AudioSource typewriterAudioSource;


    // Background loops
    public AudioClip storeAmbient;
    public AudioClip dumpingGroundAmbient;
    public AudioClip commissaryAmbient;
    public AudioClip inventorAmbient;

    private readonly Dictionary<string, AudioClip> ambientById = new Dictionary<string, AudioClip>();
    private bool vanillaAmbientRegistered;

    private void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(this); }
        else { Instance = this; }
    }


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StartGameOverMusic()
    {

        gameOverAudioSource.Play();
    }

    public void StopGameOverMusic()
    {

        gameOverAudioSource.Stop();
    }

    public void PlayInventorAmbient()
    {
        // dr_jackson is the id under which inventorAmbient is registered.
        PlayAmbient("dr_jackson");
    }
    public void PlayCommissaryAmbient()
    {
        PlayAmbient("commissary");
    }

    public void PlayDumpingGroundAmbient()
    {
        PlayAmbient("dumping_ground");
    }

    public void PlayStoreAmbient()
    {
        // The store loop is played straight from its field, outside the id table.
        ambianceAudioSource.clip = storeAmbient;
        ambianceAudioSource.Play();
    }

    public void RegisterAmbient(string id, AudioClip clip)
    {
        if (string.IsNullOrEmpty(id) || clip == null) return;
        // A later registration with the same id replaces the earlier clip; empty ids and null
        // clips are ignored.
        ambientById[id] = clip;
    }

    private void EnsureVanillaAmbient()
    {
        if (vanillaAmbientRegistered) return;
        // The flag is set before registering, so this runs once. Ids already registered keep their
        // clip, and a built-in field left unassigned leaves its id missing.
        vanillaAmbientRegistered = true;
        if (!ambientById.ContainsKey("dumping_ground")) RegisterAmbient("dumping_ground", dumpingGroundAmbient);
        if (!ambientById.ContainsKey("commissary")) RegisterAmbient("commissary", commissaryAmbient);
        if (!ambientById.ContainsKey("dr_jackson")) RegisterAmbient("dr_jackson", inventorAmbient);
    }

    public AudioClip GetAmbient(string id)
    {
        if (string.IsNullOrEmpty(id)) return null;
        EnsureVanillaAmbient();
        return ambientById.TryGetValue(id, out var clip) ? clip : null;
    }

    public void PlayAmbient(string id)
    {
        var clip = GetAmbient(id);
        // On an unknown id the warning is logged, and whatever ambience is already playing keeps
        // going.
        if (clip == null)
        {
            Debug.LogWarning($"[StoreSoundPlayer] No ambience registered for '{id}'");
            return;
        }

        ambianceAudioSource.clip = clip;
        ambianceAudioSource.Play();
    }
}
