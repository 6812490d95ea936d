/*
 * Moves the arm every frame to a rest position plus an offset that adds up a breathing sway, a
 * two-beat heartbeat bob and a recoil kick. Start captures the rest position, and the offset is
 * rebuilt from scratch each frame, so no drift builds up. TriggerRecoil and TriggerMuzzleFlash
 * each start one coroutine; a second call stops the running one and starts the animation over, so
 * shots never stack. The recoil coroutine only writes _recoilOffset, and Update applies it. Update
 * also reads the mouse: right click leaves shooting mode, and left click shoots when
 * StoreUIManager allows it.
 */
using UnityEngine;
using System.Collections;

public class Arm : MonoBehaviour
{
    [Header("Muzzle Flash")]
    [SerializeField] private SpriteRenderer muzzleFlash;
    /// <summary>
    /// The flash is split into a rise and a fall by flashRiseFraction: with 0.24 and 0.20 it rises
    /// for 0.048 s and fades for 0.192 s.
    /// </summary>
    [SerializeField] private float flashDuration = 0.24f;
    [SerializeField] private float flashPeakScale = 0.5f;
    [SerializeField] private float flashRiseFraction = 0.20f;

    [Header("Breathing")]
    [SerializeField] private float breathingAmplitudeX = 0.02f;
    [SerializeField] private float breathingAmplitudeY = 0.04f;
    [SerializeField] private float breathingFrequency = 0.25f;

    [Header("Heartbeat")]
    [SerializeField] private float heartbeatAmplitude = 0.005f;
    [SerializeField] private float heartbeatFrequency = 1.1f;
    [SerializeField] private float heartbeatDubDelay = 0.15f;
    [SerializeField] private float heartbeatPulseWidth = 0.08f;

    // Recoil configuration
    [Header("Recoil")]
    [SerializeField] private float recoilX = 0.25f;
    [SerializeField] private float recoilY = 0.15f;
    [SerializeField] private float recoilRiseDuration = 0.05f;
    [SerializeField] private float recoilFallDuration = 0.25f;

    /// <summary>
    /// Every frame's position is this value plus a freshly computed offset, so the arm always
    /// returns here once recoil ends.
    /// </summary>
    private Vector3 _restPosition;
    private Coroutine _flashCoroutine;

    private Coroutine _recoilCoroutine;
    /// <summary>
    /// RecoilRoutine writes this and Update adds it; it is zero whenever no recoil is playing.
    /// </summary>
    private Vector3 _recoilOffset;

    void Start()
    {
        // Anything that sets localPosition before Start becomes the resting pose.
        _restPosition = transform.localPosition;
    }

    void OnEnable()
    {
        // Deactivating the object stops its coroutines, so a flash cut short would stay visible;
        // hiding it here on each enable prevents that.
        if (muzzleFlash != null)
        {
            muzzleFlash.gameObject.SetActive(false);
        }
    }

    public void TriggerRecoil()
    {
        // Stopping the old routine keeps two routines from writing _recoilOffset at once, so a new
        // shot restarts the kick from zero.
        if (_recoilCoroutine != null)
        {
            StopCoroutine(_recoilCoroutine);
        }

        _recoilCoroutine = StartCoroutine(RecoilRoutine());
    }

    private IEnumerator RecoilRoutine()
    {
        Vector3 target = new Vector3(recoilX, recoilY, 0f);

        // Rise
        float elapsed = 0f;
        // elapsed grows before the Lerp, so the last frame's fraction can pass 1; Vector3.Lerp
        // clamps it, so the offset stops exactly at target.
        while (elapsed < recoilRiseDuration)
        {
            elapsed += Time.deltaTime;
            _recoilOffset = Vector3.Lerp(Vector3.zero, target, elapsed / recoilRiseDuration);
            yield return null;
        }
        // Fall
        elapsed = 0f;
        while (elapsed < recoilFallDuration)
        {
            elapsed += Time.deltaTime;
            _recoilOffset = Vector3.Lerp(target, Vector3.zero, elapsed / recoilFallDuration);
            yield return null;
        }

        // The offset is snapped to zero so the arm lands exactly on its rest position.
        _recoilOffset = Vector3.zero;
        _recoilCoroutine = null;
    }

    public void TriggerMuzzleFlash()
    {
        if (muzzleFlash == null) return;
        // A new flash restarts the animation instead of running two at once.
        if (_flashCoroutine != null)
        {
            StopCoroutine(_flashCoroutine);
        }
        _flashCoroutine = StartCoroutine(FlashRoutine());
    }

    private IEnumerator FlashRoutine()
    {
        var flashTransform = muzzleFlash.transform;
        // The flash always grows from and returns to scale one, not to the scale it was authored
        // at.
        Vector3 baseScale = Vector3.one;

        muzzleFlash.gameObject.SetActive(true);

        float riseTime = flashDuration * flashRiseFraction;
        float fallTime = flashDuration * (1f - flashRiseFraction);

        // Rise
        float elapsed = 0f;
        while (elapsed < riseTime)
        {
            float t = elapsed / riseTime;
            // On the rise, scale goes from 0.25 to flashPeakScale while alpha goes from 0 to 1; t
            // is read before elapsed grows, so the first frame draws at alpha 0.
            flashTransform.localScale = baseScale * Mathf.Lerp(0.25f, flashPeakScale, t);
            SetFlashAlpha(t);
            elapsed += Time.deltaTime;
            yield return null;
        }

        // Fall
        elapsed = 0f;
        while (elapsed < fallTime)
        {
            float t = elapsed / fallTime;
            flashTransform.localScale = baseScale * Mathf.Lerp(flashPeakScale, 0.25f, t);
            SetFlashAlpha(1f - t);
            elapsed += Time.deltaTime;
            yield return null;
        }

        // The scale is reset before hiding so the next flash starts from the same state.
        flashTransform.localScale = baseScale;
        muzzleFlash.gameObject.SetActive(false);
        _flashCoroutine = null;
    }

    private void SetFlashAlpha(float alpha)
    {
        // Color is a struct, so it is copied, changed and assigned back to take effect.
        Color c = muzzleFlash.color;
        c.a = alpha;
        muzzleFlash.color = c;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            StoreUIManager.Instance.ExitShootingMode();
        }

        if (Input.GetMouseButtonDown(0) && StoreUIManager.Instance.CanShoot())
        {
            StoreUIManager.Instance.Shoot();
        }

        // Breathing and heartbeat depend only on Time.time, so they resume smoothly even if recoil
        // is interrupted.
        float t = Time.time;

        // Breathing
        float phaseB = t * breathingFrequency * Mathf.PI * 2f;

        // X runs at 0.7 times the phase, so the sway does not move in step with Y: at 0.25 Hz, Y
        // repeats every 4 s and X about every 5.7 s.
        float breathingX = Mathf.Sin(phaseB * 0.7f) * breathingAmplitudeX;

        float breathingY = Mathf.Sin(phaseB) * breathingAmplitudeY;

        // Heartbeat
        float phaseH = (t * heartbeatFrequency) % 1f;

        // Main pulse (tall one)
        float pulseMain = GaussianPulse(phaseH, 0f, heartbeatPulseWidth);

        // Dub pulse (smaller delayed one)
        float pulseDub = GaussianPulse(phaseH, heartbeatDubDelay, heartbeatPulseWidth * 0.6f);

        // phaseH repeats once per beat, every 1/1.1 ≈ 0.91 s; the dub peaks 0.15 of a cycle later,
        // at half height and 0.6 times the width.
        float heartbeatY = (pulseMain + pulseDub * 0.5f) * heartbeatAmplitude;

        // Combine breathing + heartbeat
        Vector3 offset = new Vector3(
            breathingX + _recoilOffset.x,
            breathingY + heartbeatY + _recoilOffset.y,
            0f
        );

        // Recoil is added to the breathing and heartbeat offsets rather than replacing them.
        transform.localPosition = _restPosition + offset;
    }

    // Returns a value from 0 to 1 peaking at "centre" around phase
    private static float GaussianPulse(float phase, float centre, float width)
    {
        // Normalize difference into [-0.5, 0.5]
        float d = phase - centre;
        // Wrapping the difference lets a pulse centred at 0 also rise just before the cycle wraps:
        // phase 0.95 gives d 0.95, then -0.05.
        if (d > 0.5f) d -= 1f;
        if (d < -0.5f) d += 1f;

        // Gaussian curve: 1 at centre, falling off with width
        return Mathf.Exp(-(d * d) / (2f * width * width));
    }
}
