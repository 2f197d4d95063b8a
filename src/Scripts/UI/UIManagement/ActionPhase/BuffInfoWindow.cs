/*
 * Shows one dungeon buff's details in a window. When properties arrive, it hides the selector,
 * loads the icon and background sprites, fills the selector and raises a ready flag. When the open
 * transition finishes, it waits for that flag before showing the selector. As a result, the
 * selector appears only after both the animation and the sprite loads are done, whichever finishes
 * last. The close button closes the window.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BuffInfoWindowProperties : WindowProperties
{
    public IDungeonBuffConfig buff;
}

public class BuffInfoWindow : AWindowController<BuffInfoWindowProperties>
{
    [SerializeField] private BuffSelector buffSelector;
    [SerializeField] private Button button;
    /// <summary>
    /// Links the two async paths; it is reset to false at the start of every property set, so a
    /// reopened window waits for its new sprites.
    /// </summary>
    private bool isBuffDataReady = false;

    protected override void Awake()
    {
        this.InTransitionFinished += OnAnimationInFinished;
        base.Awake();
    }

    protected override void OnDestroy()
    {
        this.InTransitionFinished -= OnAnimationInFinished;
        base.OnDestroy();
    }

    protected override async void OnPropertiesSet()
    {
        base.OnPropertiesSet();

        this.buffSelector.Hide();
        this.isBuffDataReady = false;
        var buffIcon = await GraphicLoader.Instance.LoadSpriteAsync(Properties.buff.IconPath);
        var buffTypeBGSprite = await GraphicLoader.Instance.LoadSpriteAsync(Properties.buff.BuffTypeBackgroundPath);
        this.buffSelector.ApplyData(buffIcon, buffTypeBGSprite, Properties.buff.Name, Properties.buff.Description,
            Properties.buff.Level);
        this.isBuffDataReady = true;
    }

    private async void OnAnimationInFinished(IUIScreenController controller)
    {
        if (!isBuffDataReady)
        {
            // Checks the flag each frame until the sprites are applied; if loading never
            // completes, the selector stays hidden.
            await UniTask.WaitUntil(() => isBuffDataReady);
        }

        this.buffSelector.Show();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        this.button.onClick.AddListener(OnCloseClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        this.button.onClick.RemoveListener(OnCloseClicked);
    }

    private void OnCloseClicked()
    {
        this.UI_Close();
    }
}
