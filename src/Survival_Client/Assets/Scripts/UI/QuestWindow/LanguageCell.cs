/*
 * A FancyScrollView grid cell for one language, plus the item it displays. UpdateContent stores
 * the item's index and shows the selection marker when that index equals the context's
 * SelectedIndex. A click sends the stored index through Context.OnCellClicked.
 */
using UnityEngine;
using FancyScrollView;
using TMPro;
using UnityEngine.UI;


public class LanguageCell : FancyGridViewCell<LanguageItem, LanguageSettingContext>
{
    [SerializeField] private TMP_Text textLanguage;
    [SerializeField] private GameObject selectObject;
    [SerializeField] private Button button;

    private int index;

    void Start()
    {
        button.onClick.AddListener(OnSelectClicked);
    }

    private void OnSelectClicked()
    {
        Context.OnCellClicked?.Invoke(index);
    }

    public override void UpdateContent(LanguageItem itemData)
    {
        index = itemData.Index;
        
        textLanguage.text = itemData.LanguageName;

        // Selection is read from the shared context, not from itemData.SelectedIndex.
        selectObject.SetActive(itemData.Index == Context.SelectedIndex);
    }
}

public class LanguageItem
{
    public int Index { get; }
    public int SelectedIndex { get; }
    public string LanguageName { get; }


    public LanguageItem(int index, int selectedIndex, string languageName)
    {
        Index = index;
        SelectedIndex = selectedIndex;
        LanguageName = languageName;
    }
}
