/*
 * A tab button with on and off sprites that opens or closes its panel. A click acts only when the
 * tab is off: the tab turns on, opens its panel, then passes itself to the callback given to Init.
 */
using CombatSystem.Content;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TabHeroInfo : MonoBehaviour
{
    public bool CurState;
    public Sprite sprOnBgr;
    public Sprite sprOffBgr;
    public Sprite sprOnIcon;
    public Sprite sprOffIcon;
    public Image imgIcon;
    public Image imgBgr;
    public APanel ownPanel;
    public Button btnToggle;
    public TabName tabName;

    public void Init(Action<TabHeroInfo> toggleChange)
    {
        btnToggle.onClick.AddListener(() => {
            var userCharacterData = UserInventoryManager.Instance.UserData;
            if (!CurState)
            {
                Toggle();
                toggleChange(this);
            }
        });
    }

    public void OnDestroy()
    {
        btnToggle.onClick.RemoveAllListeners();
    }
    public void Toggle()
    {
        // Only switches from off to on; an already-on tab is left as it is, so it cannot be turned
        // off through this method.
        if (CurState) return;
        CurState = !CurState;
        SetState(CurState);
    }

    /// <summary>
    /// The sprites are updated before the panel is opened or closed.
    /// </summary>
    public void SetState(bool state)
    {
        CurState = state;
        UpdateState();
        if (state) ownPanel.Open();
        else
            ownPanel.Close();
    }

    public void UpdateState()
    {
        imgIcon.sprite = GetIconSprite();
        imgBgr.sprite = GetBgrSprite();
    }

    private Sprite GetBgrSprite()
    {
        if (!CurState) return sprOffBgr;
        return sprOnBgr;
    }

    private Sprite GetIconSprite()
    {
        if (!CurState) return sprOffIcon;
        return sprOnIcon;
    }
}
