using System;
using Game.UI;
using ThirdPartyServices.Firebase;
using UnityEngine;

/// Maintenance and forced-update gates read from the remote config, and the hidden log switch.
public static class DevelopObjectManager
{
    // True when this build's environment is in maintenance (and the device is not whitelisted); the player is told.
    public static bool CheckForMaintainMode()
    {
        var model = FirebaseServiceRemoteConfig.Get<RemoteConfigMaintenanceModel>(RemoteConfigType.MaintainingMode);
        var data = model?.GetMaintainMode(APIManager.Config.Environment);
        if (data == null || !data.GetIsOnMaintainMode()) return false;
        if (data.whitelist != null && data.whitelist.Contains(SystemInfo.deviceUniqueIdentifier)) return false;

        var message = string.IsNullOrEmpty(data.message) ? "The game is under maintenance.\nPlease come back later." : data.message;
        ControllerPopup.ShowConfirm(message, "Maintenance", "Quit", Application.Quit, isCloseable: false);
        return true;
    }

    // True when the remote config forces an update to a newer version than this build; the player is sent to the store.
    public static bool CheckForUpdate()
    {
        var model = FirebaseServiceRemoteConfig.Get<RemoteConfigVersionModel>(RemoteConfigType.Version);
        var data = model == null ? null : VersionEnvironment.GetEnvironmentVersion(model)?.GetPlatform();
        if (data == null || data.forceUpdate != true || !IsNewer(data.version, Application.version)) return false;

        ControllerPopup.ShowConfirm($"Version {data.version} is available.\nPlease update the game to continue.", "Update", "Update",
            () => Application.OpenURL("market://details?id=" + Application.identifier), isCloseable: false);
        return true;
    }

    public static void ActiveLogMode(bool active)
    {
        Debug.unityLogger.logEnabled = active;
        APIManager.Config.isActiveLog = active;
    }

    private static bool IsNewer(string remote, string local)
    {
        if (string.IsNullOrEmpty(remote)) return false;
        if (Version.TryParse(remote, out var remoteVersion) && Version.TryParse(local, out var localVersion))
            return remoteVersion > localVersion;
        return string.CompareOrdinal(remote, local) > 0;
    }
}
