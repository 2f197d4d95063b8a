/*
 * Shows a bar of numbered page buttons around the current 1-based page, plus previous and next
 * arrows. Each rebuild hides the old buttons into a reuse stack, works out a window of pages, and
 * lays out one button per page in ascending order. Clicks on a number, the arrows and SelectPage
 * all go through OnSelectPage, which reports the page and then rebuilds. SetData has to run first
 * so that totalPages is known.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PaginationHolder : MonoBehaviour
{
    /// <summary>
    /// Receives the newly chosen page number before the bar is rebuilt for it.
    /// </summary>
    public Action<int> onSelectIndex;

    [SerializeField] private PaginationButton prefab;
    [SerializeField] private Button buttonPrevious;
    [SerializeField] private Button buttonNext;
    [SerializeField] private RectTransform buttonHolder;

    private int currentIndex;
    private int totalPages;

    /// <summary>
    /// Hidden buttons kept for reuse; CreateButton pops from here before it instantiates a new copy
    /// of the prefab.
    /// </summary>
    private Stack<PaginationButton> caches = new();

    /// <summary>
    /// Buttons in the current window, in creation order; ClearPages pushes all of them back onto
    /// caches.
    /// </summary>
    private List<PaginationButton> paginationButtons = new();

    private int currentMinPages;
    private int offset = 2;
    private int currentMaxPages;

    private void Awake()
    {
        buttonPrevious.onClick.AddListener(OnPreviousClicked);
        buttonNext.onClick.AddListener(OnNextClicked);
    }

    private void OnDestroy()
    {
        buttonPrevious.onClick.RemoveListener(OnPreviousClicked);
        buttonNext.onClick.RemoveListener(OnNextClicked);
    }

    private void OnPreviousClicked()
    {
        OnSelectPage(currentIndex - 1);
    }

    private void OnNextClicked()
    {
        OnSelectPage(currentIndex + 1);
    }

    public void SelectPage(int index)
    {
        OnSelectPage(index);
    }

    private void OnSelectPage(int index)
    {
        onSelectIndex?.Invoke(index);
        // The callback fires before currentIndex changes, and the rebuild runs after, so the
        // window is computed around the new page.
        currentIndex = index;

        InitializePages();
    }

    public void SetData(int currentIndex, int maxPages)
    {
        this.currentIndex = currentIndex;
        totalPages = maxPages;
        InitializePages();
    }

    private void InitializePages()
    {
        ClearPages();
        // Math.Clamp throws when its lower bound is above its upper bound, so currentIndex has to
        // lie between 1 and totalPages.
        currentMinPages = Math.Clamp(currentIndex - offset, 1, currentIndex);
        currentMaxPages = Math.Clamp(currentIndex + offset, currentIndex, totalPages);

        // With at least five pages, a window cut short at one end is widened at the other end to
        // keep five pages. Example: page 1 of 10 gives min 1 and max 3, which is 2 short on the
        // left, so max becomes 5. Page 10 of 10 gives min 8 and max 10, which is 2 short on the
        // right, so min becomes 6.
        if (currentIndex - currentMinPages < offset && totalPages >= 5)
        {
            currentMaxPages += (offset - (currentIndex - currentMinPages));
        }
        else if (currentMaxPages - currentIndex < offset && totalPages >= 5)
        {
            currentMinPages -= (offset - (currentMaxPages - currentIndex));
        }

        buttonPrevious.gameObject.SetActive(currentIndex > 1);
        // currentMaxPages is above currentIndex exactly when a later page exists, so Next hides on
        // the last page.
        buttonNext.gameObject.SetActive(currentIndex < currentMaxPages && totalPages > 1);

        if (totalPages == 1)
        {
            PaginationButton button = CreateButton(currentMinPages, currentMinPages.ToString(), OnSelectPage);
            button.SetActive(true);
            paginationButtons.Add(button);
            return;
        }

        for (int i = currentMinPages; i < currentIndex; i++)
        {
            PaginationButton button = CreateButton(i, i.ToString(), OnSelectPage);
            button.SetActive(false);
            paginationButtons.Add(button);
        }

        {
            // Only the current page's button receives SetActive(true); the buttons on either side
            // receive false.
            PaginationButton button = CreateButton(currentIndex, currentIndex.ToString(), OnSelectPage);
            button.SetActive(true);
            paginationButtons.Add(button);
        }

        for (int i = currentIndex + 1; i <= currentMaxPages; i++)
        {
            PaginationButton button = CreateButton(i, i.ToString(), OnSelectPage);
            button.SetActive(false);
            paginationButtons.Add(button);
        }
    }

    private PaginationButton CreateButton(int index, string text, Action<int> onSelect)
    {
        PaginationButton button = null;
        if (caches.Count > 0)
        {
            button = caches.Pop();
        }
        else
        {
            button = Instantiate(prefab, buttonHolder);
        }

        button.SetIndex(index, text);
        // Moving each button to the end of the holder keeps sibling order equal to creation order,
        // even for buttons taken from the stack.
        button.transform.SetSiblingIndex(buttonHolder.childCount);
        button.gameObject.SetActive(true);
        button.onSelect = onSelect;
        return button;
    }

    private void ClearPages()
    {
        foreach (PaginationButton button in paginationButtons)
        {
            button.gameObject.SetActive(false);
            caches.Push(button);
        }

        paginationButtons.Clear();
    }
}
