using TMPro;
using UnityEngine;

/// <summary>
/// Row in the notebook for one discovered feature. Clicking it can expose the feature privately.
/// </summary>
public class NotebookElement : MonoBehaviour
{
    public TextMeshProUGUI tmp;
    public ItemFeature itemFeature;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void ElementClicked() {
        Debug.Log("Element Ciclked");
        EmporiumAudioPlayer.Instance.PlayMatched();
        // The click sound always plays, but only a hidden, exposable, not-yet-exposed feature is
        // exposed.
        if (itemFeature.GetPublicHidden() && itemFeature.CanExposeFeature() && !itemFeature.IsExposed()) {
            Debug.Log("Exposing Feature without public display");
            itemFeature.ExposeFeature(false, false);
        }
    }
}
