/*
 * Spawns background walkers on two lanes, far and mid, each with its own pool, parent and spawner
 * coroutine. Start fills both pools and starts both coroutines. Each loop waits while its lane's
 * parent is inactive, and otherwise spawns at a rate set by the store's current customer count.
 * Each walker receives this manager in Init and comes back through DespawnFarWalker or
 * DespawnMidWalker, which hide it and queue it for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WalkerManager : MonoBehaviour
{
    public static WalkerManager Instance { get; private set; }

    [Header("Far Walkers")]
    public List<GameObject> farWalkerPrefab;
    public const float FAR_Y = 1.804f;
    public const float FAR_X_LEFT = -1.011f;
    public const float FAR_X_RIGHT = 1.011f;
    [Header("Far Pooling")]
    public int farPoolSize = 10;
    public Transform farWalkerParent;

    [Header("Mid Walkers")]
    public List<GameObject> midWalkerPrefab;
    public const float MID_Y = 1.606f;
    public const float MID_X_LEFT = -1.534f;
    public const float MID_X_RIGHT = 1.49f;
    [Header("Mid Pooling")]
    public int midPoolSize = 10;
    public Transform midWalkerParent;
    
    [Header("Spawn Timing")]
    public float minSpawnDelay = 2f;
    public float maxSpawnDelay = 5f;

    [Header("Speed")]
    public float farBaseSpeed = 0.2f;
    public float midBaseSpeed = 0.3f;
    [Range(0f, 0.5f)]
    public float speedVariance = 0.15f;

    /// <summary>
    /// Holds only deactivated walkers; the pools grow past their warm size when a spawn finds them
    /// empty.
    /// </summary>
    private readonly Queue<Walker> farPool = new();
    private readonly Queue<Walker> midPool = new();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        WarmFarPool();
        WarmMidPool();

        StartCoroutine(FarWalkerSpawner());
        StartCoroutine(MidWalkerSpawner());
    }


    private void WarmFarPool()
    {
        for (int i = 0; i < farPoolSize; i++)
        {
            // The int Random.Range excludes its upper bound, so any prefab in the list can be
            // chosen; a walker keeps that prefab for all its reuses.
            Walker walker = Instantiate(farWalkerPrefab[UnityEngine.Random.Range(0, farWalkerPrefab.Count)], farWalkerParent).GetComponent<Walker>();
            walker.Deactivate();
            farPool.Enqueue(walker);
        }
    }

    private Walker GetFarWalker()
    {
        if (farPool.Count > 0)
            return farPool.Dequeue();

        return Instantiate(farWalkerPrefab[UnityEngine.Random.Range(0, farWalkerPrefab.Count)], farWalkerParent).GetComponent<Walker>();
    }

    public void DespawnFarWalker(Walker walker)
    {
        walker.Deactivate();
        farPool.Enqueue(walker);
    }

    private void WarmMidPool()
    {
        for (int i = 0; i < midPoolSize; i++)
        {
            Walker walker = Instantiate(midWalkerPrefab[UnityEngine.Random.Range(0, midWalkerPrefab.Count)], midWalkerParent).GetComponent<Walker>();
            walker.Deactivate();
            midPool.Enqueue(walker);
        }
    }

    private Walker GetMidWalker()
    {
        if (midPool.Count > 0)
            return midPool.Dequeue();

        return Instantiate(midWalkerPrefab[UnityEngine.Random.Range(0, midWalkerPrefab.Count)], midWalkerParent).GetComponent<Walker>();
    }

    public void DespawnMidWalker(Walker walker)
    {
        walker.Deactivate();
        midPool.Enqueue(walker);
    }



    private IEnumerator FarWalkerSpawner()
    {
        while (true)
        {
            float multiplier = GetSpawnRateMultiplier();

            if (!farWalkerParent.gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(1f);
                continue;
            }

            if (multiplier > 0f)
            {
                SpawnFarWalker();
                // Example with delays 2 and 5: one or two customers give multiplier 0.25, so waits
                // of 8 to 20 seconds; three or more give 2 to 5 seconds; none gives no spawn and a
                // one-second recheck.
                float delay = UnityEngine.Random.Range(minSpawnDelay, maxSpawnDelay) / multiplier;
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }

    private void SpawnFarWalker()
    {
        Walker walker = GetFarWalker();
        // Direction 1 starts at the left edge and -1 at the right, each about half the time.
        int direction = UnityEngine.Random.value > 0.5f ? 1 : -1;
        float startX = direction == 1 ? FAR_X_LEFT : FAR_X_RIGHT;
        walker.transform.position = new Vector3(startX, FAR_Y, 0f);
        walker.Init(this, farBaseSpeed, speedVariance, direction, Walker.WalkerLayer.Far);
    }


    private IEnumerator MidWalkerSpawner()
    {
        while (true)
        {
            float multiplier = GetSpawnRateMultiplier();

            if (!midWalkerParent.gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(1f);
                continue;
            }

            if (multiplier > 0f)
            {
                SpawnMidWalker();
                // Same timing as the far lane; both lanes read the same customer count but keep
                // separate waits.
                float delay = UnityEngine.Random.Range(minSpawnDelay, maxSpawnDelay) / multiplier;
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }

    private void SpawnMidWalker()
    {
        Walker walker = GetMidWalker();
        int direction = UnityEngine.Random.value > 0.5f ? 1 : -1;
        float startX = direction == 1 ? MID_X_LEFT : MID_X_RIGHT;
        walker.transform.position = new Vector3(startX, MID_Y, 0f);
        walker.Init(this, midBaseSpeed, speedVariance, direction, Walker.WalkerLayer.Mid);
    }

    // ─── Helpers ──────────────────────────────────────────────────────────────

    public bool IsOutOfFarBounds(float x)
    {
        // The 0.2 margin lets a walker pass the spawn edges before counting as out: the far lane
        // ends below -1.211 or above 1.211.
        return x < FAR_X_LEFT - 0.2f || x > FAR_X_RIGHT + 0.2f;
    }

    public bool IsOutOfMidBounds(float x)
    {
        // For the mid lane the limits are -1.734 and 1.69.
        return x < MID_X_LEFT - 0.2f || x > MID_X_RIGHT + 0.2f;
    }

    public int GetCustomerCount()
    {
        return PlayerStore.Instance.storeClientManager.clientStack.Count;
    }

    /// <summary>
    /// Zero customers stop spawning, one or two slow it to a quarter, and three or more spawn at
    /// the full rate.
    /// </summary>
    private float GetSpawnRateMultiplier()
    {
        int count = GetCustomerCount();
        if (count <= 0) return 0f;
        if (count <= 2) return 0.25f;  // very infrequent
        return 1f;                     // normal
    }
}
