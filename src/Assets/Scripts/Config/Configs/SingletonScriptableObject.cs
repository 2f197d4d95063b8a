using System;
using UnityEngine;

/// A ScriptableObject with one asset in Resources, named after its type.
public abstract class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
{
    private static T _instance;

    public static T GetInstance()
    {
        if (_instance == null)
        {
            _instance = Resources.Load<T>(typeof(T).Name);
            if (_instance == null) _instance = CreateInstance<T>();
        }
        return _instance;
    }
}

/// One Unity layer, kept with its mask.
[Serializable]
public class SingleUnityLayer
{
    [SerializeField] private int layerIndex;

    public int LayerIndex => layerIndex;
    public int Mask => 1 << layerIndex;
}
