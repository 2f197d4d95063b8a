/*
 * Shows a rank. Ranks 1 to 3 use the matching sprite from arrSprRank, so rank 2 uses element 1,
 * and hide the number box. Higher ranks hide the sprite and show the number, so rank 7 shows "7".
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using deVoid.UIFramework;
using TMPro;
using Cysharp.Threading.Tasks;
using CombatSystem.GamePlay;

public class ItemUISlotRank : MonoBehaviour
{
    [SerializeField] private Image iconRank;
    [SerializeField] private TMP_Text txtRank;
    [SerializeField] private Sprite[] arrSprRank;

    public void LoadRank(int rank)
    {
        // Turns the 1-based rank into an array index, so arrSprRank needs at least three sprites.
        var indexRank = rank - 1;
        if(indexRank<=2)
        {
            iconRank.gameObject.SetActive(true);
            iconRank.sprite = arrSprRank[indexRank];
            txtRank.text = "";
            // The text's parent box is hidden along with the text, so its frame disappears too.
            txtRank.transform.parent.gameObject.SetActive(false);
            
        }
        else
        {
            iconRank.gameObject.SetActive(false);
            txtRank.transform.parent.gameObject.SetActive(true);
            txtRank.text = rank.ToString();
        }
    }
}
