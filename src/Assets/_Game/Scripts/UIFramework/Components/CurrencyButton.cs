/*
 * Shows a currency amount with an optional add button and animates changes with a DOTween integer
 * tween. SetAmount either writes the number at once or counts from the last shown value to the new
 * one, so an interrupted count restarts from what is on screen.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyButton : MonoBehaviour
{
    [SerializeField] private Sprite iconCurrency;
    [SerializeField] private Image imageCurrencyIcon;
    
    [SerializeField] private TMP_Text textAmount;
    /// <summary>
    /// Receives the amount as {0} and the optional max as {1}: "{0}/{1}" with 5 and 10 shows
    /// "5/10", and a null max formats as empty.
    /// </summary>
    [SerializeField] private string valueFormat = "{0}";
    private float animationDuration = 0.3f;
    
    [SerializeField] private Button buttonAdd;
    [SerializeField] private bool showButtonAdd;
    
    private int currentAmount;
    private Tween tweenIncreaseAmount;

    public Button.ButtonClickedEvent onAddClicked => buttonAdd.onClick;
    
    private void Awake()
    {
        if (buttonAdd != null)
            buttonAdd.gameObject.SetActive(showButtonAdd);
    }

    public void SetAmount(int value, int? maxValue = null, bool silent = false)
    {
        // Stopping the running tween first means a quick second call counts on from the
        // intermediate currentAmount.
        tweenIncreaseAmount.Kill();
        // Each call resets the colour, so SetColor has to follow SetAmount for a colour to stick.
        textAmount.color = Color.white;  // Restore default color
        if (silent)
        {
            currentAmount = value;
            textAmount.text = string.Format(valueFormat, value, maxValue);
            return;
        }
        
        int oldValue = currentAmount;

        tweenIncreaseAmount = DOVirtual.Int(oldValue, value, animationDuration, (newValue) =>
            {
                currentAmount = newValue;
                textAmount.text = string.Format(valueFormat, newValue, maxValue);
            })
            .OnComplete(() =>
            {
                currentAmount = value;
            });
    }
    
    public void SetColor(Color color)
    {
        textAmount.color = color;
    }
}
