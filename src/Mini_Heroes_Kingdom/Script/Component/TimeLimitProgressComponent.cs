/*
 * Builds a row of page-index items from a total item count at ten items per page, and lets next
 * and back buttons cycle through them. Each page item, when switched, records the current page and
 * raises OnChangePage; the buttons only turn on an item's toggle rather than raising OnChangePage
 * themselves. The buttons index into _listItemPage, so OpenWithParam must run with an item count
 * first.
 */
using System;
using System.Collections.Generic;
using Lean.Gui;
using UnityEngine;
using UnityEngine.UI;

    public class PageUIComponent : APanel
    {
        [SerializeField] 
        private Transform posContainPage;
        [SerializeField]
        private LeanButton btnNext;
        [SerializeField] 
        private LeanButton btnBack;
        public Action<int> OnChangePage;

        private List<ItemUIPageIndex> _listItemPage;
        private int _currentPage;
        private int _maxPage;

        private void Awake()
        {
            btnNext.OnClick.RemoveAllListeners();
            btnBack.OnClick.RemoveAllListeners();
            btnNext.OnClick.AddListener(OnChangeNextPage);
            btnBack.OnClick.AddListener(OnChangePreviousPage);
        }

        public override void OpenWithParam(params object[] instantiateData)
        {
            base.OpenWithParam(instantiateData);
            if (instantiateData.Length > 0)
            {
                _currentPage = 0;
                int totalItem = (int)instantiateData[0];
                // Rounds up: 25 items gives (25+9)/10 = 3 pages, 20 gives 2, and 0 gives none.
                _maxPage = (totalItem + 9) / 10;
                _listItemPage = new List<ItemUIPageIndex>();
                List<int> listPageTmp = new List<int>();
                for (int i = 0; i < _maxPage; i++)
                {
                    listPageTmp.Add(i);
                }
                // Each page number becomes one ItemUIPageIndex view, collected into _listItemPage
                // so the buttons can reach it by page index.
                posContainPage.FillData<int, ItemUIPageIndex>(listPageTmp,
                    (data, view, index) =>
                    {
                        view.Init(data);
                        view.OnChangePage = (pageIndex) =>
                        {
                            _currentPage = data;
                            OnChangePage?.Invoke(pageIndex);
                        };
                        _listItemPage.Add(view);
                    });
                // The first page is selected on open, matching _currentPage being reset to 0.
                if (_listItemPage.Count > 0)
                    _listItemPage[0].myToggle.TurnOn();
            }
        }

        public void RefreshData()
        {
            // Resets the item list and hands FillData an empty page list with a no-op callback;
            // _currentPage and _maxPage are left unchanged.
            _listItemPage = new List<ItemUIPageIndex>();
            List<int> listPageTmp = new List<int>();
            posContainPage.FillData<int, ItemUIPageIndex>(listPageTmp,
                (data, view, index) =>
                {
                });

        }
        
        public override void Close()
        {
            _listItemPage = new List<ItemUIPageIndex>();
            base.Close();
        }

        private void OnChangeNextPage()
        {
            // Wraps around: with 3 pages, next from page 2 goes to 0, and back from 0 goes to 2.
            _currentPage++;
            if (_currentPage >= _maxPage)
                _currentPage = 0;
            _listItemPage[_currentPage].myToggle.TurnOn();
        }
        
        private void OnChangePreviousPage()
        {
            _currentPage--;
            if (_currentPage < 0)
                _currentPage = _maxPage - 1;
            _listItemPage[_currentPage].myToggle.TurnOn();
        }
        
    }
