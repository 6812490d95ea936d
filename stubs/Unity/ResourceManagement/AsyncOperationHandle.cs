// Stand-in for Unity's ResourceManagement AsyncOperationHandle / AsyncOperationHandle<T> (Addressables):
// a handle on an operation that completes with a result; yieldable in a coroutine, Completed fires once done
// (at once when subscribed to a finished operation).
using System;
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    // The operation behind the handles: done once Complete is called.
    internal sealed class OperationState<T>
    {
        internal bool IsDone;
        internal T Result;
        internal Action<AsyncOperationHandle<T>> Callbacks;

        internal void Complete(T result)
        {
            if (IsDone) return;
            Result = result; IsDone = true;
            Raise();
        }

        void Raise()
        {
            Action<AsyncOperationHandle<T>> callbacks = Callbacks;
            Callbacks = null;
            callbacks?.Invoke(new AsyncOperationHandle<T>(this));
        }

        internal static AsyncOperationHandle<T> Completed(T result)
        {
            var op = new OperationState<T>();
            op.Complete(result);
            return new AsyncOperationHandle<T>(op);
        }
    }

    public struct AsyncOperationHandle<T> : IEnumerator
    {
        readonly OperationState<T> op;
        internal AsyncOperationHandle(OperationState<T> op) { this.op = op; }

        public bool IsValid() => op != null;
        public bool IsDone => op != null && op.IsDone;
        public T Result => op != null ? op.Result : default;

        public event Action<AsyncOperationHandle<T>> Completed
        {
            add
            {
                if (op == null) throw new Exception("Attempting to use an invalid operation handle");
                if (op.IsDone) value(this); else op.Callbacks += value;
            }
            remove { if (op != null) op.Callbacks -= value; }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<T> handle) =>
            new AsyncOperationHandle(handle.op == null ? null : () => handle.op.IsDone);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    /// <summary>
    /// Holds only a done check, so unlike the Addressables non-generic handle it has no Result,
    /// Status or Completed event.
    /// </summary>
    public struct AsyncOperationHandle : IEnumerator
    {
        readonly Func<bool> isDone;
        internal AsyncOperationHandle(Func<bool> isDone) { this.isDone = isDone; }

        public bool IsValid() => isDone != null;
        public bool IsDone => isDone != null && isDone();

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
