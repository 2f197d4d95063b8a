/*
 * Plays the fusion result reveal: the result item is shown alongside material slots holding copies
 * one rarity lower. After a 0.5 s wait the timeline plays for 2.7 s and is then paused, and only
 * then is closing allowed. TurnOff runs the stored callback before the panel closes.
 */
using Cysharp.Threading.Tasks;
using System;
using Lean.Gui;
using UnityEngine;
using UnityEngine.Playables;

public class RewardFusePanel : BasePanel
{
    [SerializeField] HeroEquipmentItem equipItem;
    [SerializeField] HeroEquipmentItem[] equipItemMats;
    [SerializeField] PlayableDirector playableFusion;
    [SerializeField] GameObject goTapToPlay;
    
    bool _canClose = false;
    Action _closeCallBack;

    /// <summary>
    /// Being async void, Setup returns to its caller at the first await, and the rest runs over
    /// later frames.
    /// </summary>
    public async void Setup(EquipmentDataModel data, Action closeCallBack = null)
    {
        _closeCallBack = closeCallBack;
        var equipConfig = CombatSystem.Content.ContentManager.Instance.GetEquipmentData(data.ingame_id);
        equipItem.InitInEquipmentSlot(data, equipConfig);

        var material = new EquipmentDataModel();
        material.Clone(data);
        // Materials are shown one rarity below the result; for example, a result of rarity 3 gives
        // material slots of rarity 2.
        material.rarity--;
        foreach (var item in equipItemMats)
        {
            item.InitInEquipmentSlot(material, equipConfig);
        }

        equipItem.BtnChoose.enabled = false;
        _canClose = false;
        goTapToPlay.SetActive(false);
        await UniTask.Delay(500);
        playableFusion.Play();
        await UniTask.Delay(2700);
        playableFusion.Pause();
        _canClose = true;
        goTapToPlay.SetActive(true);
    }

    public override void TurnOff()
    {
        // Close requests before the timeline pauses are ignored, so the callback can't fire
        // mid-animation.
        if (!_canClose) return;
        _closeCallBack?.Invoke();
        base.TurnOff();
    }
}
