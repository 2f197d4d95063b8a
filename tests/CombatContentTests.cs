using System.Linq;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CombatTests;
using static TestHost;
using Object = UnityEngine.Object;

// C7, K2, K5, A1, C9, C2: what a run meets from the start: the Forest Dealer and its wheel, the skill library the content
// names (heroes', monsters', bosses', weapons' and passive skills), their effects and sounds, a paid revive, the sweep count.
public class CombatContentTests
{
    private const int Coin = 401002;

    public CombatContentTests() => Begin();

    // ---- C7: a floor that brings no level-up brings the Forest Dealer; its wheel gives the coins it lands on ----

    [Fact]
    public void ForestDealerStandsOnAFloorWithoutLevelUpAndItsWheelGivesCoins()
    {
        var game = PlayFirstChapter(TestHost.ToMainMenu());
        Assert.True(Fight(() => Visible<BuffSelectingWindow>()), "no buff to pick");
        Tap(BuffCards().First().GetComponent<Button>());
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.LevelCleared));
        Assert.Null(Object.FindObjectOfType<ForesetDealerView>());

        // Floor 2 gives no experience: cleared, it levels nobody up, and the dealer stands beside the open gate.
        Assert.True(WalkTo(((Component)MapController.Instance.ExitGate).transform.position, () => game.DungeonPlayerSession.CurrentDungeonFloor == 2), "the gate did not lead on");
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.WaitForStart && Monsters().Count == 3));
        Assert.True(Fight(() => game.GameControllerStates.CurrentStates == GameStates.LevelCleared), "floor 2 was not cleared");
        Assert.Equal(2, game.DungeonPlayerSession.CurrentLevel);
        var dealer = Shown<ForesetDealerView>();
        Assert.Equal(new Vector3(10, 0, 15), dealer.transform.position);
        int coins = game.LootSystem.GetTotalCoinClaim();

        // The hero walks up to him: the wheel shows the dealer's prizes; a spin lands on one and gives it.
        Assert.True(WalkTo(dealer.transform.position, () => Visible<ForestDealerSpinWheelWindow>()), "the wheel did not open");
        var wheel = Shown<ForestDealerSpinWheelWindow>();
        var picker = Field<EasyUI.PickerWheelUI.PickerWheel>(wheel, "pickerWheel");
        Assert.True(Until(() => picker.wheelPieces.Length == 3), "the wheel has no prizes");
        var pieces = picker.wheelPieces;
        Assert.Equal(new[] { ("Gold", 50), ("Gold", 100), ("Gold", 200) }, pieces.Select(p => (p.Label, p.Amount)));
        Tap(Field<Button>(wheel, "buttonSpin"));
        Assert.True(Until(() => !dealer.gameObject.activeSelf && !Visible<ForestDealerSpinWheelWindow>()), "the spin did not end");
        Assert.Contains(game.LootSystem.GetTotalCoinClaim() - coins, pieces.Select(p => p.Amount));
    }

    // ---- C9: a revive paid with diamonds: the hero comes back and the server spends the diamonds ----

    [Fact]
    public void ReviveWithDiamondsBringsTheHeroBackAndSpendsThemOnTheServer()
    {
        var game = PlayFirstChapter(TestHost.ToMainMenu());
        int gems = Me.gem;
        var fallen = Hero;
        var hole = Object.FindObjectOfType<DeadObstacleTrigger>().transform.position;
        Assert.True(WalkTo(hole, () => Visible<ReviveHeroWindow>()), "the revive offer did not show");
        var revive = Shown<ReviveHeroWindow>();
        Assert.Equal("x10", Text(revive, "textItemAmount"));
        Tap(Field<Button>(revive, "buttonUseItem"));
        Assert.True(Until(() => Hero != null && Hero != fallen && Visible<InGameWindow>()), "the hero did not come back");
        Assert.Equal(gems - 10, Me.gem);
    }

    // ---- C2: a sweep of the tower floor uses the turns it sweeps: the floor detail counts them down ----

    [Fact]
    public void SweepUsesItsTurnsAndTheFloorDetailCountsThemDown()
    {
        LoginAsGuest();
        lock (Server)
        {
            Server.DungeonProgress[(Me.id, 1)] = (10, 10);
            Server.DungeonProgress[(Me.id, GameServer.PlayRoutes.TowerDungeon)] = (1, 1);
        }
        var menu = TestHost.ToMainMenu();
        Tap(menu.btnAdventure);
        Tap(Field<System.Collections.Generic.List<Button>>(Shown<AdventureWindow>(), "buttonModes")[0]);
        var detail = Field<AdventureLayout1FloorDetail>(Shown<AdventureDetailLayout1>(), "floorDetail");
        var notice = Field<TMPro.TMP_Text>(detail, "textPopupNotify");
        System.Func<string> turns = () => System.Text.RegularExpressions.Regex.Match(notice.text, @"^Remaining Sweep Count: <color=#\w+>(\d+)</color>").Groups[1].Value;
        Assert.True(Until(() => turns() == "3"), "no three turns: " + notice.text);
        Tap(Field<Button>(detail, "buttonSweep"));
        Assert.True(Until(() => turns() == "0"), "the turns were not counted down: " + notice.text);
        for (int i = 0; i < 600; i++) EngineLoop.RunFrame(); // the reset timer redraws the notice every second
        Assert.Equal("0", turns());
    }

    // ---- the way there ----

    // The Campaign button, the first chapter, its Play button: the run stands ready for the first input.
    internal static CampaignGameController PlayFirstChapter(MainMenuWindow menu)
    {
        Tap(menu.btnCampaign);
        var chapter = Shown<ChapterSelectionWindow>().FirstItem;
        Assert.True(Until(() => chapter.BtnPlay.gameObject.activeInHierarchy), "no Play on the chapter");
        Tap(chapter.BtnPlay);
        Assert.True(Until(() => GameController.Instance is CampaignGameController c && c.GameControllerStates.CurrentStates == GameStates.WaitForStart
            && Visible<InGameWindow>(), 60), "the run did not start");
        return (CampaignGameController)GameController.Instance;
    }
}
