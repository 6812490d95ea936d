/*
 * Slides a glass shutter between its scene position and a point 2.42 units above it over 1.35
 * seconds. ToggleShutterDoor flips isClosed and restarts the timer, and Update moves the object
 * toward the matching end each frame through LerpShutter.
 */
using UnityEngine;

public class StoreGlass : MonoBehaviour
{
    public GameObject gameObject;
    public Vector3 startPosition;
    public Vector3 endPosition;
    private float elapsedTime = 0f;
    private bool isClosed = false;

    private float duration = 1.35f;

    public bool IsClosed => isClosed;

    // Start is called before the first frame update
    void Start()
    {
        startPosition = gameObject.transform.position;
        endPosition = gameObject.transform.position;
        // Both ends are fixed once at Start, so moving the object elsewhere later does not change
        // them.
        endPosition = endPosition + new Vector3 (0, 2.42f, 0);
    }

    // Update is called once per frame
    void Update()
    {
        LerpShutter (gameObject);
    }

    public void LerpShutter (GameObject targetObject)
    {
        // Not closed heads to endPosition, the raised point; since isClosed starts false, the
        // shutter rises right after Start.
        if (isClosed == false && gameObject.transform.position != endPosition)
        {
            elapsedTime += Time.deltaTime;
            // t passes 1 after 1.35 s; Vector3.Lerp clamps it, so the object lands exactly on the
            // end and the inequality check stops further steps.
            float t = elapsedTime / duration;

            // Interpolate the position
            gameObject.transform.position = Vector3.Lerp(startPosition, endPosition, t);
        }
        else if (isClosed == true && gameObject.transform.position != startPosition)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;

            // Interpolate the position
            gameObject.transform.position = Vector3.Lerp(endPosition, startPosition, t);
        }
    }

    public void ToggleShutterDoor()
    {
        if (gameObject != null)
        {
            Debug.Log("Glass Toggled");

            if (isClosed == false)
            {
                EmporiumAudioPlayer.Instance.airlock_ext_open.Play();
            }
            else
            {
                EmporiumAudioPlayer.Instance.airlock_ext_open.Play();
            }

            isClosed = !isClosed;
            // Resetting the timer gives each move the full duration from its own start.
            elapsedTime = 0f;
        }
    }

    public void OpenGlassDoor()
    {
        // Acts only when closed, so calling it on an open shutter plays no sound.
        if (isClosed == true)
        {
            ToggleShutterDoor();
        }
    }
}
