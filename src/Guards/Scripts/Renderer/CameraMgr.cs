using System;
using System.Collections.Generic;
using Helper.Singleton;
using UnityEngine;

/// The scene's cameras by role; gameplay code asks it for the one it needs.
public class CameraMgr : Singleton<CameraMgr>
{
    public enum CameraType
    {
        GameCamera
    }

    [Serializable]
    public class CameraEntry
    {
        public CameraType type;
        public Camera camera;
    }

    [SerializeField] private List<CameraEntry> cameras = new List<CameraEntry>();

    public Camera GetCamera(CameraType type)
    {
        var entry = cameras.Find(c => c.type == type && c.camera != null);
        if (entry != null) return entry.camera;
        var own = GetComponentInChildren<Camera>(true);
        return own != null ? own : Camera.main;
    }
}
