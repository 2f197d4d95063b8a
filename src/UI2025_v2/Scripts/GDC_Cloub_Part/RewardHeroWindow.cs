/*
 * Reveals a newly unlocked hero: the character data for the id supplies the name and an icon
 * loaded asynchronously. Particle effects start, and after a short pause the character group
 * fades, grows and spins into view. CanClose stays false through that sequence, so the close
 * button is ignored until the reveal ends. An accepted click closes the window and then runs
 * onClose. If no data exists for the id, nothing is shown or animated and closing is allowed at
 * once.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class RewardHeroWindowProperties : WindowProperties
{
    public int IdHeroUnlock;
    public System.Action onClose;
}

public class RewardHeroWindow : AWindowController<RewardHeroWindowProperties>
{
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private Image icnCharacter;
    [SerializeField] private CanvasGroup groupCharacter;
    [SerializeField] private Button btnClose;

    [Header("Effect")]
    [SerializeField] private ParticleSystem[] effects;

    /// <summary>
    /// Read by CloseClick; set false at the start of OnPropertiesSet and true only after the reveal
    /// tweens have had time to run.
    /// </summary>
    public bool CanClose { get; set; }
    

    protected override async void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        
        CanClose = false;
        var data = ContentManager.Instance.GetCharacterData(Properties.IdHeroUnlock);

        if(data == null)
        {
            CanClose = true;
            return;
        }
        

        // Starting at 180 degrees on z, the tween to 360 turns the character half a turn while it
        // scales up from zero and fades in.
        groupCharacter.transform.localScale = Vector3.zero;
        groupCharacter.alpha = 0;
        groupCharacter.transform.localEulerAngles = new Vector3(0, 0, 180);

        txtName.text = data.CharacterName;

        var sprite = await GraphicLoader.Instance.LoadSpriteAsync(data.IconPath);

        if(sprite != null)
        {
            icnCharacter.sprite = sprite;
        }

        foreach (var e in effects)
        {
            e.Play(true);
        }

        // Wait briefly so that the effects can be played first, then the character will be shown
        await UniTask.Delay(270);

        float time = 0.2f;
        groupCharacter.DOFade(1f, time);
        groupCharacter.transform.DOScale(1f, time);
        groupCharacter.transform.DORotate(new Vector3(0, 0, 360), time);

        // Matches the 0.2 s tween time, so closing is enabled just as the reveal settles.
        await UniTask.Delay(200);

        CanClose = true;

        
    }


    protected override void AddListeners()
    {
        base.AddListeners();

        btnClose.onClick.AddListener(CloseClick);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();

        btnClose.onClick.RemoveListener(CloseClick);
    }

    void CloseClick()
    {
        if (!CanClose)
            return;

        UI_Close();
        Properties.onClose?.Invoke();
    }
}
