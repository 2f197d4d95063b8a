/*
 * Declares serializable tracking enums for app lifecycle actions and a success or failure status.
 */
using System;

namespace Tracking
{
    [Serializable]
    public enum Action
    {
        openApp,
        resumeApp,
        quitApp,
        runInBackground
    }

    [Serializable]
    public enum Status
    {
        failed,
        success
    }
}
