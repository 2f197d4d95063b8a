/*
 * Age picker panel: opening it shows the slider's current value and stores a callback. Moving the
 * slider shows the value cut down to a whole number, and confirming closes the panel and then runs
 * the stored callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChooseAgePanel : APanel
{
    [SerializeField] private Slider sliderAge;
    [SerializeField] private TMP_Text txtAge;
    [SerializeField] private Button btnConfirm;
    
    private System.Action OnConfirm;
    private void Awake()
    {
        sliderAge.onValueChanged.AddListener(AgeValueChange);
        btnConfirm.onClick.AddListener(ConfirmClick);
    }

    private void OnDestroy()
    {
        sliderAge.onValueChanged.RemoveAllListeners();
        btnConfirm.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Each call replaces any callback stored by an earlier opening.
    /// </summary>
    public void OpenChooseAge(System.Action callBack)
    {
        gameObject.SetActive(true);
        // Shows the float's own text, while AgeValueChange truncates; the two agree only while the
        // slider holds whole numbers.
        txtAge.text = sliderAge.value.ToString();
        OnConfirm = callBack;
    }

    private void AgeValueChange(float arg0)
    {
        // The cast truncates toward zero, so 17.9 displays as 17.
        int intValue = (int)arg0;
        txtAge.text = intValue.ToString();
    }

    private void ConfirmClick()
    {
        Close();
        OnConfirm?.Invoke();
    }
}
