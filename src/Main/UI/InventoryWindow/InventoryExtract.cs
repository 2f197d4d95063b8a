/*
 * Switches the inventory between normal and extract mode. The extract button shows the cancel part
 * and raises OnActiveExtractMode(true). Cancel deselects every cell in extractCells, empties the
 * list and raises the event with false.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryExtract : MonoBehaviour
{
    [SerializeField] GameObject partExtract;
    [SerializeField] GameObject partCancleExtract;
    [SerializeField] Button btnExtract;
    [SerializeField] Button btnCancleExtract;
    [SerializeField] TMP_Text txtItemOwned;

    public List<InventoryCell> extractCells = new List<InventoryCell>();
    public Action<bool> OnActiveExtractMode;
    private void Awake()
    {
        btnExtract.onClick.AddListener(ExtractClick);
        btnCancleExtract.onClick.AddListener(CancleExtractClick);
    }

    private void OnDestroy()
    {
        btnExtract.onClick.RemoveAllListeners();
        btnCancleExtract.onClick.RemoveAllListeners();
        OnActiveExtractMode = null;
    }

    public void ActiveExtractMode(bool isActive)
    {
        // The two parts are set to opposite states, so only one of the two buttons is visible at a
        // time.
        partExtract.SetActive(!isActive);
        partCancleExtract.SetActive(isActive);
        OnActiveExtractMode?.Invoke(isActive);
    }

    private void CancleExtractClick()
    {
        // Cells are deselected before Clear; otherwise they would keep their chosen look after the
        // list drops them.
        foreach (var extractCell in extractCells)
        {
            extractCell.ActiveChoose(false);
        }
        extractCells.Clear();
        ActiveExtractMode(false);
    }

    private void ExtractClick()
    {
        ActiveExtractMode(true);
    }

    public void SetItemOwned(int value)
    {
        // The number follows the colour tag. For example, 12 shows "Item owned" followed by 12 in
        // that colour.
        txtItemOwned.text = string.Format("Item owned <color=#8D693E>{0}", value);
    }
}
