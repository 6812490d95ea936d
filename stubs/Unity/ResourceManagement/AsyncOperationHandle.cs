// Stand-in for Unity's ResourceManagement AsyncOperationHandle / AsyncOperationHandle<T> (Addressables):
// a handle on an operation that completes with a result; yieldable in a coroutine, Completed fires once done
// (at once when subscribed to a finished operation).
using System;
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // The operation behind the handles: done once Complete is called.
    internal sealed class OperationState<T>
    {
        internal bool IsDone;
        internal T Result;
        internal AsyncOperationStatus Status;
        internal Action<AsyncOperationHandle<T>> Callbacks;

        internal void Complete(T result)
        {
            if (IsDone) return;
            Result = result; Status = AsyncOperationStatus.Succeeded; IsDone = true;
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
        public AsyncOperationStatus Status => op != null ? op.Status : AsyncOperationStatus.None;
        public float PercentComplete => IsDone ? 1f : 0f;

        public event Action<AsyncOperationHandle<T>> Completed
        {
            add
            {
                if (op == null) throw new Exception("Attempting to use an invalid operation handle");
                if (op.IsDone) value(this); else op.Callbacks += value;
            }
            remove { if (op != null) op.Callbacks -= value; }
        }

        // Nothing here runs in the background, so an operation not yet done cannot finish by waiting.
        public T WaitForCompletion()
        {
            if (op != null && !op.IsDone) Debug.LogError("WaitForCompletion: the operation cannot complete synchronously");
            return Result;
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<T> handle) =>
            new AsyncOperationHandle(handle.op == null ? null : () => handle.op.IsDone, handle.op == null ? null : () => handle.op.Result);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        readonly Func<bool> isDone;
        readonly Func<object> result;
        internal AsyncOperationHandle(Func<bool> isDone, Func<object> result) { this.isDone = isDone; this.result = result; }

        public bool IsValid() => isDone != null;
        public bool IsDone => isDone != null && isDone();
        public object Result => result?.Invoke();

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
