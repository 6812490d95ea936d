/*
 * After every scene load, replaces the clips on the AudioSources of a fixed set of store, paper,
 * notebook and button UI components with clips from the scene's AudioDirectory, picked by
 * identifier. Boot hooks the handler before the first scene loads. OnSceneLoaded finds the
 * directory, Apply visits each component of one type, and Use swaps one clip. Without a directory
 * in the scene, nothing changes for that load.
 */
using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.SceneManagement;

public static class StoreUISounds
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Boot()
    {
        // Removing before adding keeps a single subscription even if Boot runs again, so each load
        // assigns clips once.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // The true argument also finds a directory on an inactive object.
        AudioDirectory directory = Object.FindObjectOfType<AudioDirectory>(true);
        if (directory == null)
            return;

        // Each of these players gets four button identifiers. Several types below share
        // identifiers, such as paper pickup and drop.
        Apply<EmporiumAudioPlayer>(directory, p =>
        {
            Use(directory, p.audioButton1, "effect_button1");
            Use(directory, p.audioButton2, "effect_button2");
            Use(directory, p.audioButton3, "effect_button3");
            Use(directory, p.audioButton4, "effect_button4");
        });

        Apply<RecorderUIManager>(directory, r =>
        {
            Use(directory, r.openAudio, "effect_button3");
            Use(directory, r.closeAudio, "effect_button4");
        });

        Apply<PaperUIManager>(directory, p =>
        {
            Use(directory, p.audioSourcePickup, "effect_paper_pickup");
            Use(directory, p.audioSourceDrop, "effect_paper_drop");
        });

        // its paper too
        Apply<NewsUIManager>(directory, n =>
        {
            Use(directory, n.audioSourcePickup, "effect_paper_pickup");
            Use(directory, n.audioSourceDrop, "effect_paper_drop");
        });

        Apply<LogUIManager>(directory, l =>
        {
            Use(directory, l.openAudio, "effect_paper_pickup");
            Use(directory, l.closeAudio, "effect_paper_drop");
        });

        Apply<NotebookUIManager>(directory, n =>
        {
            Use(directory, n.audioSourcePickup, "effect_book_pickup");
            Use(directory, n.audioSourceDrop, "effect_book_drop");
        });

        Apply<StoreDismissButton>(directory, b => Use(directory, b.audioSource, "effect_light_switch"));
        Apply<StoreSecButton>(directory, b => Use(directory, b.audioSource, "effect_light_switch"));
        Apply<StoreShutterButton>(directory, b => Use(directory, b.audioSource, "effect_light_switch"));
        Apply<StoreTransferButton>(directory, b => Use(directory, b.audioSource, "effect_light_switch"));
        Apply<EscapeUIManager>(directory, e => Use(directory, e.audioSource, "effect_light_switch"));
    }

    static void Apply<T>(AudioDirectory directory, System.Action<T> assign) where T : Object
    {
        // Inactive components are included, so a panel hidden at load time still gets its clip.
        foreach (T c in Object.FindObjectsOfType<T>(true))
            assign(c);
    }

    // if the identifier isn't there, leave the scene's own clip alone
    static void Use(AudioDirectory directory, AudioSource source, string identifier)
    {
        // Unassigned sources are skipped without a warning.
        if (source == null)
            return;

        // HasAudioClip is checked first, so GetAudioClip is only asked for identifiers the
        // directory has.
        if (directory.HasAudioClip(identifier))
        {
            source.clip = directory.GetAudioClip(identifier);
            return;
        }

        Debug.LogWarning($"[StoreUISounds] No audio identifier '{identifier}' in the " +
                         $"AudioDirectory; {source.name} keeps its scene clip.");
    }
}
