using System;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Game.Core;
using UnityEngine;

/// Registers every class marked [Factory(key)] with the factory of its key type, once at boot.
public static class FactoryHelper
{
    private static bool isSetup;

    public static void Setup()
    {
        if (isSetup) return;
        isSetup = true;
        foreach (var type in typeof(FactoryHelper).Assembly.GetTypes())
        {
            if (type.IsAbstract || type.IsInterface) continue;
            var attribute = type.GetCustomAttribute<FactoryAttribute>(false);
            if (attribute?._keyType == null) continue;
            FactoryRegistry.Register(attribute._keyType, type, attribute._isSingleton);
        }
    }
}

/// The server's clock: synced once at boot, then read as the local clock plus the measured offset.
public static class ServiceTime
{
    private static TimeSpan offset;

    public static DateTime UtcNow => DateTime.UtcNow + offset;

    public static async UniTask Init()
    {
        try
        {
            var serverSeconds = await APIGame.GetUtcTime();
            offset = DateTimeOffset.FromUnixTimeSeconds(serverSeconds).UtcDateTime - DateTime.UtcNow;
        }
        catch (Exception e)
        {
            offset = TimeSpan.Zero;
            Debug.LogWarning("ServiceTime: server time unavailable, using the device clock. " + e.Message);
        }
    }
}
