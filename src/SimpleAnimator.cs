using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cycles a list of sprites at a fixed frame rate for a simple per-component animation.
///
/// Drives whichever target is present on the same object: a UI <c>Image</c> gets the
/// current frame, and a <c>SpriteRenderer</c> gets it too.
/// </summary>
public class SimpleAnimator : MonoBehaviour
{
    [Tooltip("Frames to cycle through, in order.")]
    public List<Sprite> sprites = new List<Sprite>();

    [Tooltip("Playback speed in frames per second.")]
    public float framesPerSecond = 8f;

    [Tooltip("Loop back to the first frame after the last one.")]
    public bool loop = true;

    [Tooltip("Play automatically on enable.")]
    public bool playOnEnable = true;

    Image image;
    SpriteRenderer spriteRenderer;

    int currentFrame;
    float timer;
    bool playing;

    void Awake()
    {
        image = GetComponent<Image>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        if (playOnEnable) Play();
    }

    void Update()
    {
        // An empty list or a non-positive rate freezes the current sprite.
        if (!playing || sprites.Count == 0 || framesPerSecond <= 0f) return;

        timer += Time.deltaTime;
        float frameDuration = 1f / framesPerSecond;
        // Catches up on long frames; example: at 8 fps (0.125 s), a 0.3 s hitch advances 2 frames
        // and carries 0.05 s.
        while (timer >= frameDuration)
        {
            timer -= frameDuration;
            Advance();
        }
    }

    public void Play()
    {
        // Always restarts from the first frame and shows it at once.
        currentFrame = 0;
        timer = 0f;
        playing = true;
        ApplyFrame();
    }

    public void Stop()
    {
        playing = false;
    }

    void Advance()
    {
        int next = currentFrame + 1;
        if (next >= sprites.Count)
        {
            if (loop) next = 0;
            else { playing = false; return; }
        }
        currentFrame = next;
        ApplyFrame();
    }

    void ApplyFrame()
    {
        if (sprites.Count == 0) return;
        Sprite s = sprites[currentFrame];
        if (image != null) image.sprite = s;
        if (spriteRenderer != null) spriteRenderer.sprite = s;
    }
}
