using DG.Tweening;
using UnityEngine;

/// <summary>
/// Controls the lifeclyce of a generic client
///
/// </summary>
public class GenericClientMono : MonoBehaviour
{
    public SpriteRenderer image;
    public string id;
    private IdleAnimator idleAnimator;
    private DOTweenPath dOTweenPath;

    [Header("Approach shadow effect")]
    [Tooltip("Tint applied while the client walks in (Papers Please style silhouette).")]
    public Color shadowColor = new Color(0.15f, 0.15f, 0.2f, 1f);
    [Tooltip("Curve mapping path progress (0=edge, 1=at counter) to how much full color shows. Linear by default.")]
    public AnimationCurve fadeInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    [Tooltip("Fraction of the walk (from the edge) spent as a flat solid-color silhouette before the texture detail appears. Small = a quick flash of solid color.")]
    [Range(0f, 0.95f)]
    public float solidPhaseFraction = 0.12f;

    private bool fading;
    private MaterialPropertyBlock mpb;

    /// <summary>True while the client is walking to the counter (as opposed to walking back out).</summary>
    private bool walkingIn;

    /// <summary>
    /// Set while code rewinds the path at the start of an arrival, so that rewind crossing
    /// position 0 is not itself reported as the client reaching the edge.
    /// </summary>
    private bool ignoreOnLeftFlag;

    // Start is called before the first frame update
    void Awake()
    {
        dOTweenPath = GetComponent<DOTweenPath>();
        idleAnimator = GetComponent<IdleAnimator>();
        // Starts inactive until StartArrive or SetImmediatlyArrive enables it.
        gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The fade is derived purely from path progress, so it stays correct across reverse
        // and interruption.
        if (!fading || image == null || dOTweenPath == null || dOTweenPath.tween == null) return;
        // Progress is read each frame, so the fade follows the path whether it plays forward or
        // backward.
        ApplyFade(dOTweenPath.tween.ElapsedPercentage(includeLoops: true));
    }

    // Solid-color silhouette shader property IDs.
    private static readonly int SolidBlendId = Shader.PropertyToID("_SolidBlend");
    private static readonly int SolidColorId = Shader.PropertyToID("_SolidColor");

    /// <summary>
    /// Sets the fade purely from path progress (0 = edge, 1 = at the counter). Inside
    /// solidPhaseFraction at the start it blends the texture into a flat shadowColor silhouette
    /// via the shader's _SolidBlend; the sprite tint fades the color in along fadeInCurve.
    /// </summary>
    private void ApplyFade(float closeness)
    {
        // With the default linear curve, progress 0 gives shadowColor, 1 gives white, 0.5 halfway
        // between.
        image.color = Color.Lerp(shadowColor, Color.white, fadeInCurve.Evaluate(closeness));

        // Full silhouette at the edge, fading out over solidPhaseFraction. With 0.12, progress
        // 0.06 gives 0.5 and 0.12 onward gives 0; zero fraction skips the solid phase and avoids
        // dividing by zero.
        float blend = solidPhaseFraction > 0f
            ? Mathf.Clamp01(1f - closeness / solidPhaseFraction)
            : 0f;
        SetSolidBlend(blend);
    }

    /// <summary>Pushes the current silhouette blend + color to the sprite's MaterialPropertyBlock.</summary>
    private void SetSolidBlend(float blend)
    {
        if (image == null) return;
        // One block, allocated once; reading it first keeps other properties already set on the
        // renderer.
        if (mpb == null) mpb = new MaterialPropertyBlock();
        image.GetPropertyBlock(mpb);
        mpb.SetFloat(SolidBlendId, blend);
        mpb.SetColor(SolidColorId, shadowColor);
        image.SetPropertyBlock(mpb);
    }

    //Entry
    public void StartArrive()
    {
        this.gameObject.SetActive(true);
        image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomSecSpriteName());
        EmporiumAudioPlayer.Instance.PlayWalking();

        // Approach shadow: full silhouette at the path's start (edge), color fades in along the
        // walk via ApplyFade.
        if (image != null)
        {
            image.color = shadowColor;
            SetSolidBlend(1f);
            fading = true;
        }

        // Set before the path starts so the arrival callback counts as a dispatched arrival.
        walkingIn = true;
        // Guard only spans the rewind; OnLeft fired by it is ignored, later ones are handled.
        ignoreOnLeftFlag = true;
        dOTweenPath.DORestart();
        dOTweenPath.tween?.Goto(0);
        ignoreOnLeftFlag = false;
        dOTweenPath.DOPlay();
    }

    //Exit
    public void StartLeave()
    {
        idleAnimator.Stop();
        EmporiumAudioPlayer.Instance.PlayWalking();

        // Approach shadow plays in reverse: ApplyFade follows the path backwards from its
        // current progress toward the edge.
        if (image != null)
        {
            // No color reset: the fade continues from the current progress back toward the
            // silhouette.
            fading = true;
        }

        dOTweenPath.DOPlayBackwards();
    }

    public void OnArrived()
    {
        // Arrival restores full color outright.
        if (image != null)
        {
            // fading is cleared so Update cannot overwrite the full color on the next frame.
            fading = false;
            image.color = Color.white;
            SetSolidBlend(0f);
        }

        bool wasArriving = walkingIn;
        // Cleared on every arrival, so a later OnArrived without StartArrive is not reported.
        walkingIn = false;

        // Only an arrival that was started by StartArrive is reported to the store.
        if (wasArriving)
            StoreUIManager.Instance.OnGenericArrived(id);
        else
            Debug.Log($"[GenericClientMono] OnArrived {id} without a dispatch, arrest logic skipped");

        idleAnimator.Play();
    }

    public void OnLeft()
    {
        if (ignoreOnLeftFlag) return;
        Debug.Log($"[GenericClientMono] OnLeft {id} (tween pos {(dOTweenPath != null && dOTweenPath.tween != null ? dOTweenPath.tween.position.ToString("0.00") : "none")})");
        StoreUIManager.Instance.OnGenericLeft(id);
        this.gameObject.SetActive(false);
    }

    // No walk animation — place the client at the counter instantly and start the idle.
    public void SetImmediatlyArrive()
    {
        this.gameObject.SetActive(true);
        // Not an arrival to report; completeIfWalkingIn false also means the path's callbacks are
        // not run.
        walkingIn = false;
        // Snap the walk without running its callbacks.
        SnapWalkToEnd(dOTweenPath, completeIfWalkingIn: false);

        if (image != null)
        {
            fading = false;
            image.color = Color.white;
            SetSolidBlend(0f);
        }
        idleAnimator.Play();
    }

    /// <summary>
    /// Stops a client walk: when asked and the walk-in is playing forward, it is completed
    /// (running its callbacks); otherwise the tween jumps to its end and stays paused.
    /// No-op when there is no active walk.
    /// </summary>
    public static void SnapWalkToEnd(DOTweenPath path, bool completeIfWalkingIn)
    {
        if (path == null) return;
        var tween = path.tween;
        if (tween == null || !tween.IsActive()) return;
        // Only a forward walk-in that is playing is completed; a backward walk or a paused path
        // jumps to its end instead.
        if (completeIfWalkingIn && tween.IsPlaying() && !tween.IsBackwards())
        {
            tween.Complete();   // run the callbacks only when the walk-in was already driving to arrival
            return;
        }
        tween.Goto(tween.Duration(), andPlay: false);   // jump to this path's end without playing it
        // Paused so it does not continue from the end position.
        tween.Pause();
    }
}
