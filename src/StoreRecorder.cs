using UnityEngine;

public class StoreRecorder : MonoBehaviour, IClickable
{
    public void OnClick()
    {
        RecorderUIManager.Instance.Toggle();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
