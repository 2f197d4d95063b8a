/*
 * Downloads Unity Addressables content tagged with the serialized label, reporting progress as a
 * 0–1 float through a callback. DownloadInitAssets does a size check and a download in one
 * coroutine. The async methods split the work into separate calls: a catalog check, a catalog
 * update, a size check and a preload. Their progress comes from a detached polling loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class AddressableInitializer : MonoBehaviour
{
    /// <summary>
    /// Address label passed to every size and download call, so only assets tagged with it are
    /// sized and fetched.
    /// </summary>
    [SerializeField]
    string label = "preload";
    public IEnumerator DownloadInitAssets(Action<float> progressReport)
    {
        bool isDone = false;

        Debug.Log("Get download size");
        var getDownloadSize = Addressables.GetDownloadSizeAsync(label);
        yield return getDownloadSize;

        Debug.Log($"Download size: {getDownloadSize.Result}");
        // A size of zero means the tagged content is already cached, so the coroutine ends without
        // downloading or calling progressReport.
        if (getDownloadSize.Result <= 0) yield break;

        // Passing false keeps the handle alive after completion, so PercentComplete stays readable
        // in the loop and Release below is required.
        AsyncOperationHandle downloadDependencies = Addressables.DownloadDependenciesAsync(label, false);

        downloadDependencies.Completed += (operation) =>
        {
            isDone = true;
            if (operation.Status == AsyncOperationStatus.Succeeded)
                progressReport?.Invoke(1f); // Đảm bảo progress đạt 100%
            else
                Debug.LogError($"Download dependencies failed: {operation.OperationException}");
        };

        // Polls once per frame until the completion handler sets isDone; that handler reports 1f
        // only on success.
        while (!isDone)
        {
            progressReport?.Invoke(downloadDependencies.PercentComplete);
            yield return null;
        }

        yield return new WaitUntil(() => isDone);
        Addressables.Release(downloadDependencies);
    }


    /// <summary>
    /// Check for available asset updates.
    /// </summary>
    public async Task<bool> CheckingForAssetUpdate()
    {
        Debug.Log("Get download size");
        var getDownloadSize = await Addressables.GetDownloadSizeAsync(label);

        Debug.Log($"Download size: {getDownloadSize}");
        // Any positive byte count means tagged content still has to be downloaded.
        if (getDownloadSize <= 0)
            return false;

        return true;
    }

    /// <summary>
    /// Preload assets.
    /// </summary>
    public async Task PreloadAssets(Action<float> progressReport)
    {
        var downloadDependencies = Addressables.DownloadDependenciesAsync(label, false);
        ReportDownloadProgress(downloadDependencies, progressReport);
        await downloadDependencies;

        Addressables.Release(downloadDependencies);
    }

    /// <summary>
    /// Not awaited by callers, so it runs alongside their await and stops once the handle is done,
    /// possibly without reporting 1f.
    /// </summary>
    async void ReportDownloadProgress(AsyncOperationHandle operation, Action<float> progressReport)
    {
        while (!operation.IsDone)
        {
            progressReport?.Invoke(operation.PercentComplete);
            await UniTask.Yield();
        }
    }

    /// <summary>
    /// Check for available catalog updates.
    /// </summary>
    public async Task<List<string>> CheckForCatalogUpdate()
    {
        Debug.Log("Get catalog update");

        var catalogs = await Addressables.CheckForCatalogUpdates();
        Debug.Log($"Catalog updated {catalogs.Count}: {string.Join(", ", catalogs)}");
        return catalogs;
    }

    /// <summary>
    /// Update catalogs.
    /// </summary>
    public async Task UpdateCatalog(List<string> catalogs, Action<float> progressReport)
    {
        // A null or empty list returns without touching the catalogs or reporting progress.
        if (catalogs == null || catalogs.Count == 0) return;

        // The first true cleans cached bundles the new catalogs no longer reference; the last
        // false keeps the handle for polling and the explicit Release.
        var downloadUpdateCatalogs = Addressables.UpdateCatalogs(true, catalogs, false);
        ReportDownloadProgress(downloadUpdateCatalogs, progressReport);
        await downloadUpdateCatalogs;
        Addressables.Release(downloadUpdateCatalogs);
    }
}
