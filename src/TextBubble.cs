/*
 * Holds references to a bubble's text field, background image and typewriter. SetColor tints only
 * the background image.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Febucci.UI;

public class TextBubble : MonoBehaviour
{
    public TextMeshProUGUI textfield;
    public Image backgroundImage;


    public TypewriterByCharacter typewriter;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetColor(Color color)
    {
        backgroundImage.color = color;
    }
}
