// Stand-in for Unity's Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.AsyncOperations).
// There are no asset bundles here: a key (or an AssetReference's GUID) is a path under Resources/, loaded through
// UnityEngine.Resources; a load completes on the next frame of EngineLoop (or at once through WaitForCompletion).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class AddressableOperation
    {
        readonly Func<object> work;
        readonly List<Action> continuations = new List<Action>();
        TaskCompletionSource<object> tcs;
        public object Result;
        public bool Done;
        public AsyncOperationStatus Status;
        public Exception Error;
        public string Name;
        public bool Released;

        public AddressableOperation(string name, Func<object> work)
        {
            Name = name;
            this.work = work;
            EngineLoop.Post(Complete);
        }

        public void Complete()
        {
            if (Done) return;
            try
            {
                Result = work();
                Status = Result != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
                if (Result == null) Error = new AddressableAssets.InvalidKeyException(Name);
            }
            catch (Exception e) { Error = e; Status = AsyncOperationStatus.Failed; }
            if (Error != null) Debug.LogError(Error.Message);
            Done = true;
            tcs?.TrySetResult(Result);
            var list = continuations.ToArray();
            continuations.Clear();
            foreach (var c in list) c();
        }

        public void OnDone(Action a)
        {
            if (Done) EngineLoop.Post(a); else continuations.Add(a);
        }

        public Task<object> Task
        {
            get
            {
                if (tcs == null)
                {
                    tcs = new TaskCompletionSource<object>();
                    if (Done) tcs.TrySetResult(Result);
                }
                return tcs.Task;
            }
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly AddressableOperation op;
        internal AsyncOperationHandle(AddressableOperation op) { this.op = op; }

        public bool IsValid() => op != null && !op.Released;
        public bool IsDone => op == null || op.Done;
        public AsyncOperationStatus Status => op == null ? AsyncOperationStatus.None : op.Status;
        public TObject Result => op != null && op.Result is TObject t ? t : default;
        /// <summary>
        /// Only 0 or 1 in this stub, while Addressables reports fractional progress as a load runs.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => op?.Error;
        public Task<TObject> Task
        {
            get
            {
                var o = op;
                if (o == null) return System.Threading.Tasks.Task.FromResult(default(TObject));
                return o.Task.ContinueWith(t => t.Result is TObject r ? r : default, TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; var cb = value; op?.OnDone(() => cb(self)); }
            // Removing a handler does nothing in this stub, unlike Addressables, which
            // unsubscribes it.
            remove { }
        }

        public TObject WaitForCompletion() { op?.Complete(); return Result; }
        public HandleAwaiter<TObject> GetAwaiter() => new HandleAwaiter<TObject>(op);
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.op);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly AddressableOperation op;
        internal AsyncOperationHandle(AddressableOperation op) { this.op = op; }

        public bool IsValid() => op != null && !op.Released;
        public bool IsDone => op == null || op.Done;
        public AsyncOperationStatus Status => op == null ? AsyncOperationStatus.None : op.Status;
        public object Result => op?.Result;
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => op?.Error;
        public Task<object> Task => op == null ? System.Threading.Tasks.Task.FromResult<object>(null) : op.Task;

        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; var cb = value; op?.OnDone(() => cb(self)); }
            remove { }
        }

        public object WaitForCompletion() { op?.Complete(); return Result; }
        public HandleAwaiter<object> GetAwaiter() => new HandleAwaiter<object>(op);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public readonly struct HandleAwaiter<T> : INotifyCompletion
    {
        readonly AddressableOperation op;
        internal HandleAwaiter(AddressableOperation op) { this.op = op; }
        public bool IsCompleted => op == null || op.Done;
        public void OnCompleted(Action continuation) { if (op == null) continuation(); else op.OnDone(continuation); }
        public T GetResult() => op != null && op.Result is T t ? t : default;
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator { string LocatorId { get; } }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key) : base("No asset found for key '" + key + "' under Resources/.") { Key = key; }
        public object Key { get; }
    }

    public interface IKeyEvaluator { object RuntimeKey { get; } bool RuntimeKeyIsValid(); }

    public static class Addressables
    {
        static object KeyOf(object key) => key is IKeyEvaluator e ? e.RuntimeKey : key;

        internal static Object LoadFromResources(object key, Type type)
        {
            var path = KeyOf(key)?.ToString();
            if (string.IsNullOrEmpty(path)) return null;
            if (!typeof(Object).IsAssignableFrom(type)) type = typeof(Object);
            var asset = Resources.Load(path, type);
            int dot = path.LastIndexOf('.');
            if (asset == null && dot > path.LastIndexOf('/')) asset = Resources.Load(path.Substring(0, dot), type);
            return asset;
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
            => new AsyncOperationHandle<TObject>(new AddressableOperation(KeyOf(key)?.ToString(), () => LoadFromResources(key, typeof(TObject))));

        /// <summary>
        /// Always a size of 0 in this stub, where Addressables sums the bundles still to be
        /// downloaded for the key.
        /// </summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
            => new AsyncOperationHandle<long>(new AddressableOperation("GetDownloadSize", () => 0L));

        /// <summary>
        /// Downloads nothing and ignores autoReleaseHandle, and the handle succeeds on the next
        /// frame; Addressables fetches the key's bundles.
        /// </summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
            => new AsyncOperationHandle(new AddressableOperation("DownloadDependencies", () => true));

        /// <summary>
        /// Always reports no catalog updates, where Addressables compares remote catalogs with the
        /// local ones.
        /// </summary>
        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true)
            => new AsyncOperationHandle<List<string>>(new AddressableOperation("CheckForCatalogUpdates", () => new List<string>()));

        /// <summary>
        /// Loads no catalogs and ignores its arguments, giving an empty list of locators, where
        /// Addressables loads the updated catalogs.
        /// </summary>
        public static AsyncOperationHandle<List<IResourceLocator>> UpdateCatalogs(bool autoCleanBundleCache, IEnumerable<string> catalogs = null, bool autoReleaseHandle = true)
            => new AsyncOperationHandle<List<IResourceLocator>>(new AddressableOperation("UpdateCatalogs", () => new List<IResourceLocator>()));

        /// <summary>
        /// Empty body: releasing by object does nothing in this stub, unlike Addressables, which
        /// lowers the asset's reference count.
        /// </summary>
        public static void Release<TObject>(TObject obj) { }
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { if (handle.op != null) handle.op.Released = true; }
        public static void Release(AsyncOperationHandle handle) { if (handle.op != null) handle.op.Released = true; }
    }

    [Serializable]
    public class AssetReference : IKeyEvaluator
    {
        [SerializeField] string m_AssetGUID = "";
        AddressableOperation operation;

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid ?? ""; }

        public string AssetGUID => m_AssetGUID;
        public virtual object RuntimeKey => m_AssetGUID;
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);
        public AsyncOperationHandle OperationHandle => new AsyncOperationHandle(operation);
        public bool IsValid() => operation != null && !operation.Released;
        public bool IsDone => operation != null && operation.Done;
        public virtual Object Asset => operation != null && operation.Done ? operation.Result as Object : null;

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (IsValid())
            {
                Debug.LogError("Attempting to load AssetReference that has already been loaded. Handle is exposed through getter OperationHandle");
                return new AsyncOperationHandle<TObject>(operation);
            }
            var key = m_AssetGUID;
            operation = new AddressableOperation(key, () => Addressables.LoadFromResources(key, typeof(TObject)));
            return new AsyncOperationHandle<TObject>(operation);
        }

        public virtual void ReleaseAsset()
        {
            if (operation == null) return;
            operation.Released = true;
            operation = null;
        }

        public override string ToString() => "[" + m_AssetGUID + "]";
    }
}
