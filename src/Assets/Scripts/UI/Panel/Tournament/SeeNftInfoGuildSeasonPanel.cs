/*
 * Info panel for summoning beasts: Start fills the description with four colored rarity labels,
 * and OpenWithParam shows a turn count.
 */
#region

using TMPro;
using UnityEngine;

#endregion

public class SeeNftInfoGuildSeasonPanel : APanel
{
    #region DEFINE PROPERTIES

    [SerializeField]
    private TMP_Text txtValue;
    [SerializeField]
    private TMP_Text txtDes;

    #endregion

    #region DEFINE METHODS

    private void Start()
    {
        var arrRaity = new string[]
        {
            "<color=#1C8DF6>S</color>",
            "<color=#35B833>SS</color>",
            "<color=#DE9300>SSR</color>",
            "<color=#A46AFF>SSR+</color>"
        };
        // Uses the first three labels and the last one, SSR+.
        txtDes.text =
            $"You can summon rare beasts ({arrRaity[0]}, {arrRaity[1]}, {arrRaity[2]}, {arrRaity[arrRaity.Length - 1]})";
    }

    public override void OpenWithParam(params object[] instantiateData)
    {
        // The first parameter must be a boxed int; any other type or an empty array throws before
        // the base open runs.
        var turn = (int)instantiateData[0];
        txtValue.text = $"Turn: {turn}";
        base.OpenWithParam(instantiateData);
    }

    #endregion
}
