using DG.Tweening;
using UnityEngine;

/// <summary>
/// Visual + behavior driver for the client NPC walking in and out of the
/// store. Moves the client along a DOTweenPath spline, fades the sprite
/// from a dark silhouette to full color based on path progress (Papers
/// Please silhouette style), and plays looping idle bobbing when parked.
///
/// <para>
/// The DOTweenPath reference stored in <see cref="dOTweenPath"/> is the
/// client's "main" entrance path. The optional <see cref="pathRight"/>
/// alternative path lets clients leave via the right-hand exit instead of
/// reversing the main path.
/// </para>
/// </summary>
public class StoreClientMono : MonoBehaviour, IClickable
{
    /// <summary>Shader property ids (IDs cached so property blocks don't allocate per-frame).</summary>
    private static readonly int SolidBlendId = Shader.PropertyToID("_SolidBlend");
    /// <summary>
    /// Both ids are resolved once per type, not on every fade.
    /// </summary>
    private static readonly int SolidColorId = Shader.PropertyToID("_SolidColor");

    /// <summary>Singleton instance of the client mono helper.</summary>
    public static StoreClientMono Instance { get; private set; }

    /// <summary>Sprite renderer tinted by the approach silhouette effect.</summary>
    public SpriteRenderer image;

    private Vector3 defaultIdleAxis = Vector3.up;
    private IdleAnimator idleAnimator;

    /// <summary>
    /// Client for which the idle profile (shake/freeze/normal) was last
    /// resolved. Rolled at most once per client
    /// in <see cref="PlayIdleForCurrentClient"/> and cached here.
    /// </summary>
    private StoreClient idleDecisionClient;

    /// <summary>True when the current client's idle ended up frozen.</summary>
    private bool idleSuppressed;

    /// <summary>True when the current client's idle uses the horizontal shake profile.</summary>
    private bool idleShakeHorizontal;

    private float defaultIdleAmplitude;
    private float defaultIdleFrequency;

    [Header("Approach shadow effect")]
    [Tooltip("Tint applied while the client walks in (Papers Please style silhouette).")]
    public Color shadowColor = new Color(0.15f, 0.15f, 0.2f, 1f);

    [Tooltip("Curve mapping path progress (0=edge, 1=at counter) to how much full color shows. Linear by default.")]
    public AnimationCurve fadeInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [Tooltip("Fraction of the walk (from the edge) spent as a flat solid-color silhouette before the texture detail appears. Small = a quick flash of solid color.")]
    [Range(0f, 0.99f)]
    public float solidPhaseFraction = 0.66f;

    /// <summary>Which DOTweenPath is currently driving fade color.</summary>
    private enum FadeMode
    {
        None,
        MainPath,
        RightPathLeaving
    }

    private DOTweenPath dOTweenPath;
    public DOTweenPath pathRight;

    private bool ignoreOnLeftFlag = false;
    private FadeMode fadeMode = FadeMode.None;

    private MaterialPropertyBlock mpb;

    /// <summary>Time scale applied to the walk tween while the client is leaving the store.</summary>
    public const float LIMP_TIME_SCALE = 0.45f;
    private float leaveTimeScale = 1f;

    /// <summary>True if this client is currently walking into the store.</summary>
    private bool walkingIn = false;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // There is no early return, so a duplicate still caches its components and deactivates
            // its GameObject below.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
        dOTweenPath = GetComponent<DOTweenPath>();
        idleAnimator = GetComponent<IdleAnimator>();
        if (idleAnimator != null)
        {
            defaultIdleAxis = idleAnimator.axis;
            defaultIdleAmplitude = idleAnimator.amplitude;
            defaultIdleFrequency = idleAnimator.frequency;
        }

        // The client starts inactive. Update and the fade do nothing until something activates the
        // GameObject.
        gameObject.SetActive(false);
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (image == null || fadeMode == FadeMode.None) return;

        float closeness;
        if (fadeMode == FadeMode.MainPath)
        {
            if (dOTweenPath == null || dOTweenPath.tween == null) return;
            // Elapsed percentage falls while the main path plays backwards, so a client leaving by
            // the entrance fades back into a silhouette.
            closeness = dOTweenPath.tween.ElapsedPercentage();
        }
        else
        {
            if (pathRight == null || pathRight.tween == null) return;
            // The right path starts at the counter, so closeness is inverted. It is 1 (full color)
            // at the start of the path and 0 (silhouette) at the exit.
            closeness = 1f - pathRight.tween.ElapsedPercentage();
        }

        ApplyFade(closeness);
    }

    /// <summary>
    /// Applies the approach fade for a 0 (far edge) - 1 (at counter) "closeness"
    /// value. Separated out so the effect can be retuned/tested without the
    /// path math.
    /// </summary>
    private void ApplyFade(float closeness)
    {
        // Brightness: shifts from the dark shadow color toward full sprite
        // color along the approach curve (Papers Please style).
        image.color = Color.Lerp(shadowColor, Color.white, fadeInCurve.Evaluate(closeness));

        // Material: a solid-color silhouette for the first part of the walk,
        // then detail appears during the remainder as _SolidBlend fades to 0.
        float solidBlend = solidPhaseFraction > 0f
            ? Mathf.Clamp01(1f - closeness / solidPhaseFraction)
            : 0f;
        // The guard avoids dividing by zero. With solidPhaseFraction 0.66, closeness 0 gives blend
        // 1, 0.33 gives 0.5, and 0.66 or more gives 0.
        SetSolidBlend(solidBlend);
    }

    private void SetSolidBlend(float blend)
    {
        if (image == null) return;
        if (mpb == null) mpb = new MaterialPropertyBlock();
        // The existing block is read first so any other properties set on the renderer survive.
        // The block is reused to avoid allocating per frame.
        image.GetPropertyBlock(mpb);
        mpb.SetFloat(SolidBlendId, blend);
        // The flat silhouette color follows shadowColor so it matches the tint.
        mpb.SetColor(SolidColorId, shadowColor);
        image.SetPropertyBlock(mpb);
    }

    /// <summary>
    /// Sets the playback speed used by the next walk-out tween.
    /// 1 = normal, lower = more limp/slow.
    /// </summary>
    public void SetLimpOnLeave(float timeScale = LIMP_TIME_SCALE)
    {
        // This only stores the speed. It takes effect when a leave starts, and
        // StartApprochingStore resets it to 1.
        leaveTimeScale = timeScale;
    }

    private void ApplyLeaveTimeScale(DOTweenPath path)
    {
        if (path != null && path.tween != null)
        {
            path.tween.timeScale = leaveTimeScale;
        }
    }

    /// <summary>
    /// Immediately freezes the client's idle bob (if any). Called when the
    /// displayed client changes so the outgoing client stops bobbing right
    /// away instead of waiting for the walk-out tween to finish.
    /// </summary>
    public void FreezeIdle()
    {
        if (idleAnimator != null)
        {
            idleAnimator.Freeze();
        }
    }

    /// <summary>
    /// Makes the client walk backwards along the main entrance path
    /// (i.e. leaving through the same door they came in from).
    /// </summary>
    public void StartLeavingStore()
    {
        if (dOTweenPath != null)
        {
            // Requires an IdleAnimator on this object. Unlike FreezeIdle, there is no null check
            // here.
            idleAnimator.Stop();
            EmporiumAudioPlayer.Instance.PlayWalking();

            if (image != null)
            {
                // fadeMode is set before playing so the next Update already fades along the
                // reversed path.
                fadeMode = FadeMode.MainPath;
            }
            dOTweenPath.DOPlayBackwards();
            ApplyLeaveTimeScale(dOTweenPath);
        }
    }

    /// <summary>
    /// Makes the client leave through the alternative right-hand exit path,
    /// so it appears to walk away from the counter towards the right side.
    /// </summary>
    public void StartLeavingStoreRight()
    {
        if (pathRight != null)
        {
            idleAnimator.Stop();
            EmporiumAudioPlayer.Instance.PlayWalking();

            // Make sure the entry spot steps back in the right grid position
            dOTweenPath.DOComplete();

            if (image != null)
            {
                fadeMode = FadeMode.RightPathLeaving;
            }
            // Restart then play, so the right exit always begins at the counter even if it was
            // used before.
            pathRight.DORestart();
            pathRight.DOPlay();
            ApplyLeaveTimeScale(pathRight);
        }
    }

    /// <summary>
    /// Makes the client walk into the store along the main entrance path
    /// and fades them from dark shadow to their real appearance.
    /// </summary>
    public void StartApprochingStore()
    {
        Debug.Log("Approching Store");
        EmporiumAudioPlayer.Instance.PlayWalking();

        // Silhouette: start at the edge of the path, fully dark and solid.
        if (image != null)
        {
            image.color = shadowColor;
            SetSolidBlend(1f);
            fadeMode = FadeMode.MainPath;
        }
        // Marks this walk so OnArrived runs the arrival logic once, for this walk only.
        walkingIn = true;

        // Rewinding or restarting the paths can fire path events. While this flag is set, OnLeft
        // ignores them, so a fresh approach is never treated as a departure.
        ignoreOnLeftFlag = true;
        // Clears any limp left over from the last exit so the walk-in plays at normal speed on
        // both paths.
        leaveTimeScale = 1f;
        ApplyLeaveTimeScale(pathRight);
        ApplyLeaveTimeScale(dOTweenPath);
        if (pathRight != null) pathRight.DORewind();
        dOTweenPath.DORestart();
        // Forces the tween back to its start position.
        dOTweenPath.tween?.Goto(0f);
        ignoreOnLeftFlag = false;
        dOTweenPath.DOPlay();
    }

    /// <summary>
    /// Skips straight to the client's position at the counter with idle
    /// animation already running, instead of playing the walk-in animation.
    /// </summary>
    public void SetImmediatlyArrive()
    {
        StoreUIManager.Instance.DisplayClient();
        ignoreOnLeftFlag = true;
        if (pathRight != null)
        {
            pathRight.DORewind();
        }
        ignoreOnLeftFlag = false;
        // fadeMode is cleared just below so Update cannot override the full-color look after the
        // snap.
        GenericClientMono.SnapWalkToEnd(dOTweenPath, true);
        if (image != null)
        {
            fadeMode = FadeMode.None;
            image.color = Color.white;
            SetSolidBlend(0f);
        }
        PlayIdleForCurrentClient();
    }

    /// <summary>
    /// Picks and starts the idle bob for the client being displayed now,
    /// resolving the personality-driven idle profile exactly once per
    /// client (cached in <see cref="idleDecisionClient"/>). Called from
    /// <see cref="OnArrived"/> and <see cref="SetImmediatlyArrive"/>.
    /// </summary>
    private void PlayIdleForCurrentClient()
    {
        StoreClient client = PlayerStore.Instance != null && PlayerStore.Instance.currentClientInstance != null
            ? PlayerStore.Instance.currentClientInstance.GetClientBlueprint()
            : null;

        // Compares by reference, so the same blueprint never re-rolls. A null client gives both
        // flags false.
        if (!ReferenceEquals(client, idleDecisionClient))
        {
            idleDecisionClient = client;
            bool isAug = client != null && client.isAug;
            if (client != null && client.augIdleTell != StoreClient.AugIdleTell.Default)
            {
                // An explicit tell on the client overrides the random rolls.
                idleSuppressed = client.augIdleTell == StoreClient.AugIdleTell.Freeze;
                idleShakeHorizontal = client.augIdleTell == StoreClient.AugIdleTell.Seizure;
            }
            else
            {
                idleSuppressed = isAug && RNG.Roll(AUG_STILL_CHANCE);
                // The shake is rolled only when the client is not standing still, so a client
                // never does both.
                idleShakeHorizontal = isAug && !idleSuppressed && RNG.Roll(AUG_SHAKE_CHANCE);
            }
        }

        if (idleSuppressed)
        {
            // Freezing returns before touching axis, amplitude or frequency.
            idleAnimator.Freeze();
            return;
        }

        if (idleShakeHorizontal)
        {
            idleAnimator.axis = Vector3.right;
            idleAnimator.amplitude = AUG_SHAKE_AMPLITUDE;
            idleAnimator.frequency = AUG_SHAKE_FREQUENCY;
        }
        else
        {
            // The animator is shared by every client, so the defaults captured in Awake are
            // restored to keep a shaking client's settings from carrying over.
            idleAnimator.axis = defaultIdleAxis;
            idleAnimator.amplitude = defaultIdleAmplitude;
            idleAnimator.frequency = defaultIdleFrequency;
        }

        idleAnimator.Play();
    }

    #region Idle personality constants
    /// <summary>
    /// Chance an aug client stands completely still at the counter
    /// (no bobbing). Only rolled for clients flagged isAug.
    /// </summary>
    private const int AUG_STILL_CHANCE = 25;

    /// <summary>
    /// Chance an aug client shakes horizontally instead of the normal
    /// vertical bob. Rolled only when the client isn't standing still.
    /// </summary>
    private const int AUG_SHAKE_CHANCE = 5;

    /// <summary>Horizontal shake amplitude (small twitch left/right).</summary>
    private const float AUG_SHAKE_AMPLITUDE = 0.035f;

    /// <summary>Horizontal shake frequency (Hz).</summary>
    private const float AUG_SHAKE_FREQUENCY = 4f;
    #endregion

    /// <summary>
    /// Called by the walk path events when the client arrives at the counter.
    /// </summary>
    public void OnArrived()
    {
        // The flag is read and cleared at once, so any call that is not the end of a walk-in skips
        // the arrival logic but still shows full color and idles.
        bool arrived = walkingIn;
        walkingIn = false;

        // only act on an actual walk-in arrival.
        if (arrived)
        {
            Debug.Log("Client Arrived");
            PlayerStore.Instance.isClientArrived = true;
            StoreSecButton.Instance.ResetLight();
            PlayerStore.Instance.ClientFlagDown();
            StoreUIManager.Instance.OnNextClientArrived();
        }

        // Resting at the counter: full detail, no silhouette.
        if (image != null)
        {
            fadeMode = FadeMode.None;
            image.color = Color.white;
            SetSolidBlend(0f);
        }

        PlayIdleForCurrentClient();
    }

    /// <summary>
    /// Called by the walk path events when the client has left the store.
    /// </summary>
    public void OnLeft()
    {
        // Set only while StartApprochingStore or SetImmediatlyArrive rewinds or restarts paths.
        if (ignoreOnLeftFlag)
        {
            return;
        }

        Debug.Log("Client Left");
        PlayerStore.Instance.ClientFlagDown();
        StoreUIManager.Instance.HideClient();

        if (StoreUIManager.Instance.isShootingMode)
        {
            StoreUIManager.Instance.ExitShootingMode();
        }

        if (StoreUIManager.Instance.isMagnifyingMode)
        {
            StoreUIManager.Instance.ExitMagnifyingMode();
        }

        if (PlayerStore.Instance.storeClientManager.clientStack.Count == 0)
        {
            TutorialUIManager.Instance.NoMoreCustomer();
        }

        // Check if a second client may be called now that this one left.
        if (PlayerStore.Instance.callNextWhenPossible)
        {
            // Cleared before scheduling, so one departure triggers at most one delayed call.
            PlayerStore.Instance.callNextWhenPossible = false;
            if (PlayerStore.Instance.storeState == PlayerStore.StoreState.OPEN)
            {
                // The flag is held up during the 0.5 s wait and dropped after the call. The
                // coroutine runs on StoreUIManager, so deactivating this object does not cancel
                // it.
                PlayerStore.Instance.ClientFlagUp();
                StoreUIManager.Instance.StartCoroutine(MetaHelper.WaitAndDo(0.5f, () =>
                {
                    PlayerStore.Instance.TryCallNextClient();
                    PlayerStore.Instance.ClientFlagDown();
                }));
            }
        }
    }

    /// <summary>
    /// Handles the player's click on the client (opens the negotiation UI).
    /// </summary>
    public void OnClick()
    {
        // Clicks do nothing with no current client, or in shooting or magnifying mode.
        if (PlayerStore.Instance.currentClientInstance != null && !StoreUIManager.Instance.isShootingMode && !StoreUIManager.Instance.isMagnifyingMode)
        {
            var intent = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientIntent;
            // Only these four intents skip negotiation; any other intent toggles it.
            if (intent != StoreClient.ClientIntent.DIALOGUE &&
                intent != StoreClient.ClientIntent.INSPECTION &&
                intent != StoreClient.ClientIntent.SPECIAL &&
                intent != StoreClient.ClientIntent.RENT)
            {
                NegociationUIManager.Instance.ToggleUI();
            }
        }
    }

    /// <summary>True if the client is currently walking along either path.</summary>
    public bool IsMoving()
    {
        // IsPlaying is false for a paused or completed tween, so a client parked at the counter
        // counts as not moving.
        if (dOTweenPath != null && dOTweenPath.tween != null
            && dOTweenPath.tween.IsPlaying())
        {
            return true;
        }
        if (pathRight != null && pathRight.tween != null
            && pathRight.tween.IsPlaying())
        {
            return true;
        }
        return false;
    }
}
