/*
 * Builds three lookup tables from a quest or unlock type to an action that opens a window by
 * posting EventID.OpenWindow; popups are flagged through isPopup. The daily and achievement tables
 * are filled from enum names. Each name is lowercased and checked against keywords in a fixed
 * order, and the first hit chooses the window.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Core;

/// "Go to" table of the quest, achievement and hero-unlock windows: opens the feature a quest asks for.
public static class QuestHelper
{
    public static readonly Dictionary<DailyQuestType, Action> DicDailyGoto = ByFeatureName<DailyQuestType>();

    public static readonly Dictionary<AchivementType, Action> DicAchieGoTo = ByFeatureName<AchivementType>();

    /// <summary>
    /// Only these four targets are listed here; this table is not derived from names, so any other
    /// type has no entry.
    /// </summary>
    public static readonly Dictionary<GotoWindownType, Action> DicUnlockHeroGoto = new Dictionary<GotoWindownType, Action>
    {
        { GotoWindownType.Shop, GoToShop },
        { GotoWindownType.Login7day, () => OpenPopup(UINameType.QuestWindow) },
        { GotoWindownType.Campaign, () => OpenWindow(UINameType.ChapterSelectionWindow) },
        { GotoWindownType.Event, () => OpenPopup(UINameType.SpecialOfferWindow) },
    };

    public static void GoToShop()
    {
        OpenWindow(UINameType.ShopWindow);
    }

    public static void GoToSpin()
    {
        OpenPopup(UINameType.LuckySpinsWindow);
    }

    private static void OpenWindow(UINameType window)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(window));
    }

    private static void OpenPopup(UINameType window)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(window, isPopup: true));
    }

    // Every quest type gets the window its name points at, so a type added on the server side still has a target.
    private static Dictionary<T, Action> ByFeatureName<T>() where T : struct, Enum
    {
        var table = new Dictionary<T, Action>();
        // Every enum value gets an entry; values that share a number write to the same key instead
        // of throwing.
        foreach (T type in Enum.GetValues(typeof(T)))
        {
            table[type] = GoToFeature(type.ToString().ToLowerInvariant());
        }

        return table;
    }

    /// <summary>
    /// Checks run top to bottom and the first matching keyword wins. For example, UpgradeEquipment
    /// lowercases to upgradeequipment, hits equip before upgrade and opens InventoryWindow, while
    /// UpgradeHero reaches hero and opens ListHeroWindow.
    /// </summary>
    private static Action GoToFeature(string name)
    {
        if (name.Contains("spin")) return GoToSpin;
        if (name.Contains("energy")) return () => OpenWindow(UINameType.EnergyPurchaseWindow);
        if (name.Contains("shop") || name.Contains("purchase") || name.Contains("buy") || name.Contains("iap")) return GoToShop;
        if (name.Contains("adventure")) return () => OpenWindow(UINameType.AdventureWindow);
        if (name.Contains("arena") || name.Contains("pvp")) return () => OpenWindow(UINameType.ArenaWindow);
        if (name.Contains("boss")) return () => OpenWindow(UINameType.WorldBossWindow);
        if (name.Contains("guild")) return () => OpenWindow(UINameType.GuildWindow);
        // Login opens the quest window as a popup, the same target the unlock table uses for
        // Login7day.
        if (name.Contains("login")) return () => OpenPopup(UINameType.QuestWindow);
        if (name.Contains("ads") || name.Contains("watch")) return () => OpenPopup(UINameType.AdBuffPopup);
        if (name.Contains("equip") || name.Contains("item") || name.Contains("box") || name.Contains("inventory"))
            return () => OpenWindow(UINameType.InventoryWindow);
        if (name.Contains("hero") || name.Contains("level") || name.Contains("upgrade") || name.Contains("star") || name.Contains("skill"))
            return () => OpenWindow(UINameType.ListHeroWindow);
        // Names that match no keyword, such as campaign, fall through to chapter selection.
        return () => OpenWindow(UINameType.ChapterSelectionWindow);
    }
}
