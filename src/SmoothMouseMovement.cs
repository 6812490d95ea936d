/*
 * Rotates this object by mouse movement smoothed across frames, with the T key toggling it on and
 * off. While enabled, each frame blends the last applied delta toward the new reading, caps its
 * length at maxSpeed and rotates by it. While disabled, it clears the carried delta so that
 * re-enabling starts from rest.
 */
using UnityEngine;

public class SmoothMouseMovement : MonoBehaviour
{
    [Header("Mouse Smooth Settings")]
    public float smoothSpeed = 0.1f;
    public float maxSpeed = 5f;
    public bool isEnabled = false;

    private Vector2 mouseDelta;
    private Vector2 smoothDelta;
    private Vector2 previousDelta;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            isEnabled = !isEnabled;
        }
            

        if (isEnabled)
        {
            SmoothMouseMovementUpdate();
        } else
        {
            ResetMouseMovement();
        }
    }

    void SmoothMouseMovementUpdate()
    {
        mouseDelta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

        // Example: with smoothSpeed 0.1, a previous delta of 0 and an input of 10, this gives 1.0.
        // The next frame with the same input gives 1.9.
        smoothDelta = Vector2.Lerp(previousDelta, mouseDelta, smoothSpeed);
        smoothDelta = Vector2.ClampMagnitude(smoothDelta, maxSpeed);

        previousDelta = smoothDelta;

        transform.Rotate(Vector3.up, smoothDelta.x);
        transform.Rotate(Vector3.left, smoothDelta.y);
    }

    void ResetMouseMovement()
    {
        smoothDelta = Vector2.zero;
        previousDelta = Vector2.zero;
    }
}
