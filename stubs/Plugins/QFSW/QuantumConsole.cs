// Stands in for QFSW Quantum Console: the console component's focused state (no command parsing is used).
using UnityEngine;

namespace QFSW.QC
{
    public class QuantumConsole : MonoBehaviour
    {
        public static QuantumConsole Instance { get; private set; }

        /// <summary>True while the console is open and its input field has the keyboard.</summary>
        public bool IsFocused { get; private set; }

        private void Awake() { Instance = this; }
        private void OnDestroy() { if (Instance == this) Instance = null; }

        public void Activate(bool shouldFocus = true)
        {
            IsFocused = shouldFocus;
        }
    }
}
