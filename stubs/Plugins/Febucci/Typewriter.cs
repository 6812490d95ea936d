// Stands in for Febucci Text Animator's typewriter (Febucci.UI.Core.TypewriterCore, Febucci.UI.TypewriterByCharacter):
// ShowText puts the whole text on the TMP_Text of the same object at once, then the typewriter "types" it over frames
// (a wait per character, divided by the speed), raising onTypewriterStart, onCharacterVisible and onTextShowed.
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI.Core
{
    public abstract class TypewriterCore : MonoBehaviour
    {
        public bool hideAppearancesOnSkip;
        public UnityEvent onTypewriterStart = new UnityEvent();
        public UnityEvent onTextShowed = new UnityEvent();
        public UnityEvent<char> onCharacterVisible = new UnityEvent<char>();

        public bool isShowingText { get; private set; }

        private float speed = 1f;
        private string typing = "";
        private int visible;
        private float wait;

        /// <summary>The seconds to wait after showing this character, at speed 1.</summary>
        protected abstract float WaitAfter(char c);

        public void SetTypewriterSpeed(float value) { speed = Mathf.Max(0.001f, value); }

        public void ShowText(string text)
        {
            text = text ?? "";
            TMP_Text label = GetComponent<TMP_Text>();
            // The whole text goes onto the label at once, and the typing only raises events; Text
            // Animator's typewriter also keeps the characters not yet typed hidden.
            if (label != null) label.text = text;
            typing = VisibleCharacters(text);
            visible = 0;
            wait = 0f;
            isShowingText = true;
            onTypewriterStart.Invoke();
            if (typing.Length == 0) Finish();
        }

        public void SkipTypewriter()
        {
            if (!isShowingText) return;
            while (visible < typing.Length) onCharacterVisible.Invoke(typing[visible++]);
            Finish();
        }

        public void StopShowingText() { isShowingText = false; }

        protected void Update()
        {
            if (!isShowingText) return;
            wait -= Time.deltaTime;
            while (isShowingText && wait <= 0f && visible < typing.Length)
            {
                char c = typing[visible++];
                wait += WaitAfter(c) / speed;
                onCharacterVisible.Invoke(c);
            }
            if (isShowingText && visible >= typing.Length) Finish();
        }

        private void Finish()
        {
            isShowingText = false;
            onTextShowed.Invoke();
        }

        // Rich-text tags are not typed.
        private static string VisibleCharacters(string text)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i) : -1;
                if (close > i) { i = close; continue; }
                sb.Append(text[i]);
            }
            return sb.ToString();
        }
    }
}

namespace Febucci.UI
{
    public class TypewriterByCharacter : Core.TypewriterCore
    {
        public float waitForNormalChars = 0.03f;
        public float waitLong = 0.6f;
        public float waitMiddle = 0.2f;

        protected override float WaitAfter(char c)
        {
            if (c == '.' || c == '!' || c == '?') return waitLong;
            if (c == ',' || c == ';' || c == ':') return waitMiddle;
            return waitForNormalChars;
        }
    }
}
