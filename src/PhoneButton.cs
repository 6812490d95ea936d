/*
 * Drives one on-screen phone keypad button. OnPressed sends the button's digit to
 * PhoneUIManager.PressNumber. SimulateClick lets keyboard input replay a pointer down and a click
 * on the same Button, then a pointer up after a short real-time delay, so the button visibly
 * depresses. The pending release is held in releaseRoutine; each simulated press restarts it and
 * disabling the component stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PhoneButton : MonoBehaviour
{
    public int number;
    private const float SIMULATED_PRESS_SECONDS = 0.12f;
    private const string PRESS_SOUND = "effect_button3";

    private Button button;
    private Coroutine releaseRoutine;

    void Start()
    {
        // Get the button's AudioSource component and assign our clip.
        AudioSource source = GetComponent<AudioSource>();
        // The clip is only assigned when AudioManager reports the sound can play; otherwise the
        // AudioSource keeps whatever clip it already had.
        if (source != null && AudioManager.Instance.CanPlay(PRESS_SOUND))
        {
            source.clip = AudioManager.Instance.audioDirectory.GetAudioClip(PRESS_SOUND);
        }
    }

    public void OnPressed()
    {
        PhoneUIManager.Instance.PressNumber(number);
    }

    // Numeric input behaves like a physical mouse press on the button.
    public void SimulateClick()
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }

        // Without a usable, interactable Button on an active object, pointer events would not
        // produce a press and StartCoroutine cannot run, so the digit is sent straight to the
        // phone manager instead.
        if (button == null || !button.interactable || !isActiveAndEnabled)
        {
            OnPressed();
            return;
        }

        PointerEventData eventData = new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Left
        };

        ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.pointerClickHandler);

        // Stopping an earlier release keeps rapid repeated presses from queuing several pointer-up
        // events for the same button.
        if (releaseRoutine != null)
        {
            StopCoroutine(releaseRoutine);
        }

        releaseRoutine = StartCoroutine(ReleaseAfter(eventData));
    }

    IEnumerator ReleaseAfter(PointerEventData eventData)
    {
        // Real-time waiting lets the button release even while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(SIMULATED_PRESS_SECONDS);
        ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.pointerUpHandler);
        releaseRoutine = null;
    }

    void OnDisable()
    {
        if (releaseRoutine != null)
        {
            StopCoroutine(releaseRoutine);
            releaseRoutine = null;
        }
    }
}
