/*
 * Particle that moves along a given direction, spinning and slowing each frame, and deactivates
 * itself when its random lifetime ends.
 */
using UnityEngine;

public class ScratchFlake : MonoBehaviour
{
    private Vector2 velocity;
    private float lifetime;
    private float rotationSpeed;

    public void Init(Vector2 dir)
    {
        // Speed scales with dir's length, so a unit vector gives 40 to 80 units per second.
        velocity         = dir * Random.Range(40f, 80f);
        lifetime         = Random.Range(0.3f, 0.6f);
        rotationSpeed    = Random.Range(-360f, 360f);
    }

    private void Update()
    {
        transform.localPosition += (Vector3)(velocity * Time.deltaTime);
        transform.Rotate(0f, 0f, rotationSpeed * Time.deltaTime);
        velocity *= 0.92f; // slow down over time
        lifetime -= Time.deltaTime;
        if (lifetime <= 0f)
            gameObject.SetActive(false);
    }
}
