/*
 * Marks one wanted entry with a cross when the player store records its status as 1. It registers
 * with the wanted UI manager in Awake and unregisters when destroyed.
 */
using UnityEngine;

public class WantedElement : MonoBehaviour
{
    public string identifier;

    public GameObject cross;

    void Awake()
    {
        WantedUIManager.Instance.RegisterElement(this);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnEnable()
    {
        // A missing identifier counts as not arrested.
        if (PlayerStore.Instance.wantedStatus.ContainsKey(identifier)
            && PlayerStore.Instance.wantedStatus[identifier] == 1)
        {
            cross.SetActive(true);
        } else
        {
            cross.SetActive(false);
        }
    }

    public void OnArrested()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Waits 1.5 seconds before showing the cross and playing its sound, and checks again
        // because the object may have been hidden in the meantime.
        StartCoroutine(MetaHelper.WaitAndDo(1.5f, () =>
        {
            if (gameObject.activeInHierarchy)
            {
                cross.SetActive(true);
                EmporiumAudioPlayer.Instance.cross.Play();
            }
        }));
    }

    void OnDestroy()
    {
        if (WantedUIManager.Instance != null)
        {
            WantedUIManager.Instance.UnregisterElement(this);
        }
    }
}
