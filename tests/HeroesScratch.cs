using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static TestHost;

public class HeroesScratch
{
    private readonly ITestOutputHelper o;
    public HeroesScratch(ITestOutputHelper o) { this.o = o; TestHost.Begin(); }

    [Fact]
    public void Explore()
    {
        var errors = new List<string>();
        Application.LogCallback onLog = (m, st, t) => { if (t == LogType.Error || t == LogType.Exception) errors.Add(m + "\n" + st); };
        Application.logMessageReceived += onLog;
        try
        {
            Server.NewPlayer(PetopiaExtentions.DeviceID, null).game_feature_unlocked.Add(5);
            var menu = ToMainMenu();
            o.WriteLine("boot errors: " + errors.Count); foreach (var e in errors) o.WriteLine(e); errors.Clear();
            Tap(Field<UnityEngine.UI.Button>(menu, "buttonHeroes"));
            var list = Shown<ListHeroWindow>();
            EngineLoop.RunFrames(10);
            o.WriteLine("title: " + Text(list, "txtTitle"));
            var slots = Field<Transform>(list, "posContainHeroUnlock");
            for (int i = 0; i < slots.childCount; i++) o.WriteLine(Text(slots.GetChild(i).GetComponent<ItemUISlotHero>(), "txtName") + " " + Text(slots.GetChild(i).GetComponent<ItemUISlotHero>(), "txtLevel"));
            Tap(slots.GetChild(1).GetComponent<UnityEngine.UI.Button>());
            var details = Shown<HeroSelectionWindow>();
            EngineLoop.RunFrames(20);
            o.WriteLine("errors after details: " + errors.Count); foreach (var e in errors) o.WriteLine(e); errors.Clear();
            var info = Shown<HeroInfoSheet>();
            o.WriteLine(Text(info, "txtName") + " | " + Text(info, "txtLevel"));
            foreach (var row in Field<List<ItemUIStatRow>>(info, "heroStatItems")) o.WriteLine(row.IdStat + " " + Text(row, "textStatValue"));
            var tabs = Field<List<Lean.Gui.LeanToggle>>(details, "listToggleTab");
            foreach (var t in tabs) { Tap(t.GetComponent<Lean.Gui.LeanButton>()); EngineLoop.RunFrames(20); o.WriteLine("tab " + t.name + " errors " + errors.Count); foreach (var e in errors) o.WriteLine(e); errors.Clear(); }
            Dump(details.transform, 0);
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            foreach (var e in errors) o.WriteLine(e);
        }
    }

    private void Dump(Transform t, int depth)
    {
        if (depth > 4) return;
        o.WriteLine(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name)) + "]");
        for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), depth + 1);
    }
}
