/*
 * Builds and animates the stat rows for an equipment item. Init destroys every existing row and
 * computes the stats at the current upgrade level and at the next one, if there is one; each set
 * is passed to AddRarityStat with its rarity-specific stats. It then instantiates one prefab row
 * per current modifier, showing the current value beside the next-level text. SetUniqueEquipStat
 * appends extra rows for bonus stats without clearing. EquipStat wraps one instantiated row, and
 * its tweens are targeted at the EquipStat object so they can be killed before a replay or a
 * destroy.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PartEquipStat : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabEquipStat;
    [SerializeField]
    private Transform container;
    [SerializeField]
    private RectTransform scrollRect;
    public List<EquipStat> stats = new();

    private IEquipService EquipService => ServiceManager.Instance.GetService<IEquipService>();
    private ContentManager Content => ContentManager.Instance;


    public void Init(EquipmentDataModel savedData, IUpgradeable curUp, IUpgradeable nextUp)
    {
        // Rows are destroyed rather than pooled, so each Init rebuilds the whole list from the
        // prefab.
        foreach (EquipStat stat in stats)
        {
            stat.Destroy();
        }

        stats.Clear();

        ICharacterStatModifier curStats = EquipService.GetStat(curUp);
        ICharacterStatModifier curStatsByRarity = EquipService.GetStat(curUp, savedData.rarity, savedData.ingame_id);
        Helper.CharacterDataHelper.AddRarityStat(curStats, curStatsByRarity);

        // Stays null when nextUp is null, which leaves every next-level string empty.
        ICharacterStatModifier nextStats = null;
        if (nextUp != null)
        {
            nextStats = EquipService.GetStat(nextUp);
            ICharacterStatModifier nextStatsByRarity = EquipService.GetStat(nextUp, savedData.rarity, savedData.ingame_id);
            Helper.CharacterDataHelper.AddRarityStat(nextStats, nextStatsByRarity);
        }

        for (int i = 0; i < curStats.Modifiers.Count; i ++)
        {
            IStatModifier curModifier = curStats.Modifiers[i];
            IStatDefinition curStatDefinition = Content.GetStatDefinition(curModifier.StatID);
            string curString = Helper.CharacterDataHelper.GetStatStr(curModifier, curStatDefinition);
            string nextString = string.Empty;
            // Current and next modifiers are paired by list position, not by stat ID. Rows past
            // the end of the next list get no next-level text.
            if (nextStats != null && i < nextStats.Modifiers.Count)
            {
                IStatModifier nextModifier = nextStats.Modifiers[i];
                nextString = Helper.CharacterDataHelper.GetExceedStatStr(curModifier, nextModifier, curStatDefinition);
            }

            EquipStat stat = new EquipStat(Instantiate(prefabEquipStat, container));
            stat.SetUp(curString, nextString);
            stats.Add(stat);
        }
    }

    public void SetUniqueEquipStat(IEquipmentData data)
    {
        var bonusStatIDs = data.BonusStatIDs;
        var bonusValues = data.BonusStatValues;
        // Bonus IDs and values are parallel arrays read with the same index, and these rows never
        // show a next-level value.
        for (int i = 0; i < bonusStatIDs.Length; i++)
        {
            string statString = Helper.CharacterDataHelper.GetStatStr(Content.GetStatAddedConfig(bonusStatIDs[i]), bonusValues[i]);

            string exceedString = string.Empty;

            EquipStat stat = new EquipStat(Instantiate(prefabEquipStat, container));
            stat.SetUp(statString, exceedString);
            stats.Add(stat);
        }
    }

    public void LevelUpAnim()
    {
        foreach (EquipStat stat in stats)
        {
            stat.AnimLevelUp();
        }
    }

    public void SetLayout(bool isRarityUnlock)
    {
        // The scroll area is 140 units tall when isRarityUnlock is true and 330 otherwise; only
        // the height changes.
        float height = isRarityUnlock ? 140 : 330f;
        Vector2 size = scrollRect.sizeDelta;
        size.y = height;

        scrollRect.sizeDelta = size;
    }

    public class EquipStat
    {
        GameObject go;
        TMP_Text txtStat;
        RectTransform icnLevelUp;
        RectTransform icnDeco;

        public EquipStat(GameObject go)
        {
            this.go = go;
            // The prefab must have children named txt_stat and icn_levelUp, and the decoration
            // must be the first child of icn_levelUp.
            txtStat = go.transform.Find("txt_stat").GetComponent<TMP_Text>();
            icnLevelUp = go.transform.Find("icn_levelUp").GetComponent<RectTransform>();
            icnDeco = icnLevelUp.GetChild(0).GetComponent<RectTransform>();
        }

        public void SetUp(string curStat, string nextStat)
        {
            icnDeco.gameObject.SetActive(false);
            icnLevelUp.gameObject.SetActive(false);
            txtStat.text = $"{curStat} <color=#40AC1A>{nextStat}";
            go.SetActive(true);
        }

        public void AnimLevelUp()
        {
            icnDeco.gameObject.SetActive(true);
            icnLevelUp.gameObject.SetActive(true);
            Vector2 initPos = new Vector2(-157, 0);
            Vector2 toPos = new Vector2(165, 0);

            // Killing the tweens targeted at this row first lets the animation restart from its
            // start position if it is triggered again within its one-second run.
            DOTween.Kill(this);
            icnDeco.anchoredPosition = initPos;
            go.transform.localScale = Vector3.one;
            // The decoration slides from x -157 to 165 in 0.3 s. After a further 0.1 s delay the
            // row scales to 1.1 and back, as two yoyo loops of 0.1 s each.
            icnDeco.DOAnchorPos(toPos, 0.3f).SetTarget(this).OnComplete(() =>
            {
                go.transform.DOScale(1.1f, 0.1f).SetLoops(2, LoopType.Yoyo).SetDelay(0.1f).SetTarget(this);
            });
            // Passing true makes the one-second hide ignore Time.timeScale.
            DOVirtual.DelayedCall(1, () =>
            {
                icnDeco.gameObject.SetActive(false);
                icnLevelUp.gameObject.SetActive(false);
            }, true).SetTarget(this);
        }

        public void Destroy()
        {
            // Tweens are killed before the GameObject is destroyed so no pending callback touches
            // the removed object.
            DOTween.Kill(this);
            Object.Destroy(go);
        }
    }
}
