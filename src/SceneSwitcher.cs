using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the scene after the active one in Build Settings order, so scene order there decides where
/// this goes.
/// </summary>
public class SceneSwitcher : MonoBehaviour
{
    public void StartGame()
    {
        //For the NEXT scene
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
