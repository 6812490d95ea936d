/*
 * Moves one background walker sideways at a fixed speed. WalkerManager configures and activates it
 * through Init, and each frame the walker checks its layer's bounds and asks the manager to
 * despawn it once it is out.
 */
using System;
using UnityEngine;

public class Walker : MonoBehaviour
{
    public enum WalkerLayer { Far, Mid }

    private float speed;
    private int direction;
    private WalkerLayer layer;
    private SpriteRenderer spriteRenderer;
    private WalkerManager manager;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Init(WalkerManager owner, float baseSpeed, float speedVariance, int moveDirection, WalkerLayer walkerLayer)
    {
        manager = owner;
        direction = moveDirection;
        layer = walkerLayer;

        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // Each walker gets its own speed: base 1 with variance 0.2 gives anything from 0.8 to 1.2.
        speed = baseSpeed * UnityEngine.Random.Range(1f - speedVariance, 1f + speedVariance);
        // Sprites face right by default, so they are flipped for leftward walkers.
        spriteRenderer.flipX = direction < 0;
        gameObject.SetActive(true);
    }

    void Update()
    {
        // Translate moves in local space by default, while the bounds check below reads the world
        // x.
        transform.Translate(Vector3.right * direction * speed * Time.deltaTime);

        float x = transform.position.x;
        switch (layer)
        {
            case WalkerLayer.Far:
                if (manager.IsOutOfFarBounds(x))
                {
                    manager.DespawnFarWalker(this);
                }
                break;
            case WalkerLayer.Mid:
                if (manager.IsOutOfMidBounds(x))
                {
                    manager.DespawnMidWalker(this);
                }
                break;
        }
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
