/*
 * A language picker panel that wraps LanguageSettingGridView. SetData builds one LanguageItem per
 * supported language, cell clicks are forwarded through onCellClicked, and Confirm reports
 * currentIndex through onConfirm. Start wires up the grid and buttons, and OnDestroy removes the
 * same handlers.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LanguageSelectionPart : MonoBehaviour
{
    [HideInInspector] public UnityEvent<int> onCellClicked = new UnityEvent<int>();
    [HideInInspector] public UnityEvent<int> onConfirm = new UnityEvent<int>();

    [SerializeField] private LanguageSettingGridView languageGridView;
    
    [SerializeField] private Button buttonClose;
    [SerializeField] private Button buttonConfirm;

    private int currentIndex;
    
    void Start()
    {
        languageGridView.RegisterCellClickListener(OnCellClicked);
        
        buttonClose.onClick.AddListener(OnCloseClicked);
        buttonConfirm.onClick.AddListener(OnConfirmClicked);
    }

    void OnDestroy()
    {
        languageGridView.RemoveCellClickListener(OnCellClicked);
        
        buttonClose.onClick.RemoveListener(OnCloseClicked);
        buttonConfirm.onClick.RemoveListener(OnConfirmClicked);
    }
    
    private void OnCloseClicked()
    {
        Hide();
    }

    private void OnConfirmClicked()
    {
        onConfirm?.Invoke(currentIndex);
    }
    
    public void SelectCell(int index)
    {
        currentIndex = index;
        languageGridView.SelectCell(index);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// A click only forwards the index. currentIndex changes only through SelectCell or SetData, so
    /// a listener must call SelectCell for Confirm to report the clicked language.
    /// </summary>
    private void OnCellClicked(int value)
    {
        onCellClicked?.Invoke(value);
    }

    public void SetData(string[] supportedLanguages, int selectedLanguageIndex = -1)
    {
        currentIndex = selectedLanguageIndex;
        
        // Each item gets its position in the array as its Index; the default of -1 leaves no cell
        // selected.
        var languageItems = supportedLanguages.Select((language, index) => new LanguageItem(index, selectedLanguageIndex, language)).ToList();
        languageGridView.UpdateData(languageItems, selectedLanguageIndex);
    }
}
