using Cysharp.Threading.Tasks;

/// iOS App Tracking Transparency prompt, asked before AirBridge starts.
public static class ATTPermissionRequest
{
    // Only an iOS device shows the tracking prompt; this build has no such prompt, so there is nothing to wait for.
    public static UniTask AskForPermission()
    {
        return UniTask.CompletedTask;
    }
}
