/*
 * Shows one upgrade row as a current value beside a next value, for the stat set in the
 * inspector's idStat. Whichever setter runs last replaces each side's text, using a stat's
 * formatted base value, a "Level N" label or a raw string. The next-value icon switches between
 * the change and notChange sprites.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Doozy.Engine.Progress;
using UnityEngine;
using UnityEngine.UI;


public class HeroUpgradeStatItem : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text txtCurStat;
    [SerializeField] private TMPro.TMP_Text txtNextStat;
    [SerializeField] private int idStat;
    [SerializeField] private GameObject partNextStat;
    [SerializeField] private Sprite change;
    [SerializeField] private Sprite notChange;

    [SerializeField] private Image icnNextLevel;
    public int IdStat
    {
        get
        {
            return idStat;
        }
    }

    public void SetCurStat(IStat stat)
    {
        txtCurStat.text = stat.BaseValueFormat();
    }
    public void SetNextStat(IStat stat, bool isChange)
    {
        txtNextStat.text = stat.BaseValueFormat();
        icnNextLevel.sprite = isChange ? change : notChange;

    }

    public void SetCurLevel(int level)
    {
        txtCurStat.text = $"Level {level}";
    }
    public void SetNextLevel(int level)
    {
        txtNextStat.text = $"Level {level}";
    }

    public void SetCurLevel(string curValue)
    {
        txtCurStat.text = curValue;
    }

    public void SetNextLevel(string nextValue)
    {
        txtNextStat.text = nextValue;
    }

    public void ActiveNextStat(bool isActive)
    {
        partNextStat.SetActive(isActive);
    }
}
