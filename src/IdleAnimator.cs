using UnityEngine;

/// <summary>
/// Bob a GameObject up and down on a sine wave.
/// </summary>
public class IdleAnimator : MonoBehaviour
{
    [Tooltip("How far up and down to bob, in local units.")]
    public float amplitude = 0.25f;

    [Tooltip("Bobs per second.")]
    public float frequency = 1f;

    [Tooltip("Direction to bob along, in local space.")]
    public Vector3 axis = Vector3.up;

    [Tooltip("Use unscaled time so it keeps bobbing while the game is paused.")]
    public bool useUnscaledTime = false;

    [Tooltip("Start bobbing automatically on enable.")]
    public bool playOnEnable = true;

    /// <summary>
    /// Switches every idle bob on or off at once, without disturbing the
    /// individual components.
    /// </summary>
    public static bool GloballyEnabled = true;

    private Vector3 originalPosition;
    private bool hasOriginal = false;
    private float timer = 0f;
    private bool playing = false;

    private void OnEnable()
    {
        if (playOnEnable) Play();
    }

    private void OnDisable()
    {
        // Snapping back on disable makes the next enable capture the true rest pose rather than a
        // mid-bob offset.
        Stop();
    }

    private void Update()
    {
        if (!playing) return;

        timer += useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        // Example: with amplitude 0.25 and frequency 1, the offset peaks at +0.25 after 0.25 s,
        // crosses rest at 0.5 s and reaches -0.25 at 0.75 s.
        float offset = Mathf.Sin(timer * frequency * 2f * Mathf.PI) * amplitude;
        // Normalizing stops the axis length from scaling the amplitude. A zero axis gives no
        // motion.
        transform.localPosition = originalPosition + (axis.normalized * offset);
    }

    /// <summary>
    /// Start the bob. Re-captures the current local position as the rest pose,
    /// so the object never drifts off if it moved while the bob was stopped.
    /// </summary>
    public void Play()
    {
        if (playing) transform.localPosition = originalPosition;
        originalPosition = transform.localPosition;
        hasOriginal = true;
        timer = 0f;
        // While bobbing is globally off, the rest pose is still captured, but nothing moves. The
        // timer restarts at zero, where the sine is zero, so play starts without a jump.
        playing = GloballyEnabled;
    }

    /// <summary>
    /// Stop the bob and snap back to the rest pose.
    /// </summary>
    public void Stop()
    {
        playing = false;
        // Guarded so that a Stop before any Play never moves the object to the origin.
        if (hasOriginal) transform.localPosition = originalPosition;
    }

    /// <summary>
    /// Switch every idle bob in the scene on or off.
    /// </summary>
    public static void SetGloballyEnabled(bool enabled)
    {
        GloballyEnabled = enabled;
        // Only active objects are found. Inactive ones pick up the flag through Play on their next
        // enable.
        foreach (IdleAnimator animator in FindObjectsOfType<IdleAnimator>())
        {
            if (enabled) animator.Play();
            else animator.Freeze();
        }
    }

    /// <summary>
    /// Stop the bob but leave the object where it currently is. Unlike Stop()
    /// this re-captures the rest pose first.
    /// </summary>
    public void Freeze()
    {
        originalPosition = transform.localPosition;
        hasOriginal = true;
        playing = false;
    }
}
