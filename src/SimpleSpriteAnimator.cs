/*
 * Shows frames on the SpriteRenderer one after another, one every frameRate seconds, starting
 * again from the first frame each time the object is enabled and stopping on disable.
 */
using UnityEngine;
using System.Collections;

public class SimpleSpriteAnimator : MonoBehaviour
{
    public Sprite[] frames;
    public float frameRate = 0.15f;

    private SpriteRenderer sr;
    private int index;
    private Coroutine animationRoutine;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        index = 0;
        animationRoutine = StartCoroutine(Animate());
    }

    void OnDisable()
    {
        if (animationRoutine != null)
        {
            StopCoroutine(animationRoutine);
            animationRoutine = null;
        }
    }

    IEnumerator Animate()
    {
        while (true)
        {
            sr.sprite = frames[index];
            // The index wraps with modulo: three frames play 0, 1, 2, 0 and so on.
            index = (index + 1) % frames.Length;
            yield return new WaitForSeconds(frameRate);
        }
    }
}
