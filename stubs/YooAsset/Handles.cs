// Stand-in for YooAsset's load handles (plain .NET): yieldable in coroutines and awaitable.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace YooAsset
{
    public enum EOperationStatus { None, Processing, Succeed, Failed }

    public abstract class HandleBase : IEnumerator, IDisposable
    {
        EOperationStatus _status = EOperationStatus.Processing;
        string _error = string.Empty;
        bool _released;
        Action _onDone;

        internal HandleBase(string location) { Location = location; }

        internal string Location { get; }
        public bool IsValid { get { return !_released; } }
        public EOperationStatus Status { get { return _released ? EOperationStatus.None : _status; } }
        public bool IsDone { get { return Status == EOperationStatus.Succeed || Status == EOperationStatus.Failed; } }
        /// <summary>
        /// Only 0 or 1 here; YooAsset reports the provider's load progress.
        /// </summary>
        public float Progress { get { return IsDone ? 1f : 0f; } }
        public string LastError { get { return _error; } }

        internal void Finish(string error)
        {
            if (_status != EOperationStatus.Processing) return;
            _error = error ?? string.Empty;
            _status = error == null ? EOperationStatus.Succeed : EOperationStatus.Failed;
            if (error != null) UnityEngine.Debug.LogError(error);
            RaiseCompleted();
            Action a = _onDone;
            _onDone = null;
            a?.Invoke();
        }

        internal abstract void RaiseCompleted();

        internal void OnDone(Action a)
        {
            if (_status != EOperationStatus.Processing) a();
            else _onDone += a;
        }

        /// <summary>Gives the handle back; afterwards the asset can no longer be read through it.</summary>
        public void Release() { _released = true; }
        public void Dispose() { Release(); }

        bool IEnumerator.MoveNext() { return !IsDone && IsValid; }
        void IEnumerator.Reset() { }
        object IEnumerator.Current { get { return null; } }

        public Awaiter GetAwaiter() { return new Awaiter(this); }

        public async UniTask ToUniTask() { await this; }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly HandleBase _h;
            internal Awaiter(HandleBase h) { _h = h; }
            public bool IsCompleted { get { return _h._status != EOperationStatus.Processing; } }
            public void GetResult() { }
            public void OnCompleted(Action continuation) { _h.OnDone(continuation); }
            public void UnsafeOnCompleted(Action continuation) { _h.OnDone(continuation); }
        }
    }

    public sealed class AssetHandle : HandleBase
    {
        UnityEngine.Object _asset;
        Action<AssetHandle> _completed;

        internal AssetHandle(string location) : base(location) { }

        public UnityEngine.Object AssetObject { get { return IsValid ? _asset : null; } }
        public TAsset GetAssetObject<TAsset>() where TAsset : UnityEngine.Object { return AssetObject as TAsset; }

        public event Action<AssetHandle> Completed
        {
            // Adding to a released handle queues or runs the callback here; YooAsset throws.
            add { if (IsDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }

        internal void SetAsset(UnityEngine.Object asset, string error) { _asset = asset; Finish(error); }
        internal override void RaiseCompleted() { Action<AssetHandle> c = _completed; _completed = null; c?.Invoke(this); }
    }

    public sealed class SceneHandle : HandleBase
    {
        Scene _scene;
        Action<SceneHandle> _completed;

        internal SceneHandle(string location) : base(location) { }

        public Scene SceneObject { get { return IsValid ? _scene : default(Scene); } }

        public event Action<SceneHandle> Completed
        {
            add { if (IsDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }

        internal void SetScene(Scene scene, string error) { _scene = scene; Finish(error); }
        internal override void RaiseCompleted() { Action<SceneHandle> c = _completed; _completed = null; c?.Invoke(this); }
    }
}
