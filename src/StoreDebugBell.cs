using UnityEngine;

/// <summary>
/// Debug prop. Clicking it forces the game over with the "arrest" reason.
/// </summary>
public class StoreDebugBell : MonoBehaviour, IClickable
{
    public void OnClick()
    {
        Debug.Log("Debug Bell Rang");
        PlayerStore.Instance.ExecuteGameOver("arrest");
    }

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);

        if (!PlayerStore.Instance.devMode)
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
