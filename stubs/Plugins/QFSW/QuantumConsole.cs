// Stands in for QFSW Quantum Console: the console component's active/focused state (no command parsing is used).
using UnityEngine;

namespace QFSW.QC
{
    public class QuantumConsole : MonoBehaviour
    {
        public static QuantumConsole Instance { get; private set; }

        public bool IsActive { get; private set; }
        /// <summary>True while the console is open and its input field has the keyboard.</summary>
        public bool IsFocused { get; private set; }

        private void Awake() { Instance = this; }
        private void OnDestroy() { if (Instance == this) Instance = null; }

        public void Activate(bool shouldFocus = true)
        {
            IsActive = true;
            IsFocused = shouldFocus;
        }

        public void Deactivate()
        {
            IsActive = false;
            IsFocused = false;
        }
    }
}
