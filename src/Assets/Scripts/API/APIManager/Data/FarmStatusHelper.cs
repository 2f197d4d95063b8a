using System;
using Cysharp.Threading.Tasks;

/// Keeps the farm side game in step with play: a session plants an apple, a result exports the farm's products,
/// and the main menu refreshes the fruit, store and food status. Failures are logged and never block play.
public static class FarmStatusHelper
{
    public static UniTask PlantApple() => Send("plant-apple");

    public static UniTask ExportProducts() => Send("export-products");

    public static UniTask UpdateFruitStatus() => Send("fruit-status");

    public static UniTask UpdateStoreStatus() => Send("store-status");

    public static UniTask UpdateFoodStatus() => Send("food-status");

    private static async UniTask Send(string action)
    {
        try
        {
            await APIGame.PostFarmStatus(action);
        }
        catch (Exception e)
        {
            Logger.LogWarning($"[Farm] {action}: {e.Message}");
        }
    }
}
