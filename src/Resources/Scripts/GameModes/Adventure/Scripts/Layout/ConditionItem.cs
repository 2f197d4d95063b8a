/*
 * A scroller cell that prints one condition line from the (met, text) pair in ConditionItemData,
 * colored by whether the condition is met.
 */
using UnityEngine;
using TMPro;

public class ConditionItem: FancyScrollView.FancyScrollRectCell<ConditionItemData, ConditionContext>
{
    [SerializeField] private TMP_Text txtCondition;
    
    static readonly string colorUnActive = "#CDC6B7" ;
    static readonly string colorActive = "#F3901A" ;

    public override void UpdateContent(ConditionItemData itemData)
    {
        // Item1 selects colorActive when the condition is met and colorUnActive otherwise.
        var color = itemData.data.Item1 ? colorActive : colorUnActive;
        txtCondition.text = $"<color={color}><sprite=7 color={color}> {itemData.data.Item2}";
    }
}

public class ConditionItemData
{
    public (bool,string) data;
}
