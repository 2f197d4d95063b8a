/*
 * Base for a multi-select filter. It has a list of checkboxes with checkbox 0 as "All". When All
 * is toggled, every other checkbox copies its state. When a single box is toggled, All is turned
 * on or off to match whether every single box is now on. Subclasses supply the id and label tables
 * in Init. Values go in and out as ids, never as indexes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Doozy.Runtime.UIManager.Components;

namespace Game.UI
{
    public abstract class RentingFilterSelect : MonoBehaviour
    {
        [SerializeField] private UIToggleGroup toggleGroup;
        [SerializeField] private List<RentingFilterCheckbox> checkboxes;
        
        /// <summary>
        /// Maps each checkbox index to the id used in filter data. Index 0 is never read by
        /// SetValues or GetValues.
        /// </summary>
        protected Dictionary<int, int> MappingId;
        protected Dictionary<int, string> MappingName;
        /// <summary>
        /// Counts the callbacks caused by this class's own SetIsOn calls. Each pending count makes
        /// one callback return early, so the sync logic does not run again on its own changes.
        /// </summary>
        private int _autoChangeCount;

        protected abstract void Init();

        #region Unity
        private void Awake()
        {
            // Init must fill MappingName before the labels are read. Every checkbox index needs a
            // key.
            Init();
            for (var i = 0; i < checkboxes.Count; i ++)
            {
                checkboxes[i].SetData(MappingName[i]);
            }
        }

        private void OnEnable()
        {
            toggleGroup.OnToggleTriggeredCallback.AddListener(OnToggleTriggered);
        }

        private void OnDisable()
        {
            toggleGroup.OnToggleTriggeredCallback.RemoveListener(OnToggleTriggered);
        }
        #endregion

        #region Event
        private void OnToggleTriggered(UIToggle toggle)
        {
            if (_autoChangeCount > 0)
            {
                _autoChangeCount--;
                return;
            }
            // FindIndex gives 0 only for the All toggle. A toggle not in the list gives -1 and
            // takes the single branch.
            if (checkboxes.FindIndex(x => x.Toggle == toggle) == 0) // touch toggle all
            {
                for (var i = 1; i < checkboxes.Count; i ++)
                {
                    // The counter is raised before each SetIsOn, one per checkbox changed.
                    _autoChangeCount++;
                    checkboxes[i].Toggle.SetIsOn(toggle.isOn, true, true);
                }
            }
            else // touch toggle single
            {
                var isAll = true;
                for (var i = 1; i < checkboxes.Count; i ++)
                {
                    if (!checkboxes[i].Toggle.isOn)
                    {
                        isAll = false;
                    }
                }
                // All is corrected only when it disagrees with isAll. For example, with five
                // singles, turning on the last one that was off makes isAll true. If All is off,
                // it is switched on.
                if (isAll && !checkboxes[0].Toggle.isOn || !isAll && checkboxes[0].Toggle.isOn)
                {
                    _autoChangeCount++;
                    checkboxes[0].Toggle.SetIsOn(isAll, true, true);
                }
            }
        }
        #endregion


        #region Public
        /// <summary>
        /// Sets only checkboxes 1 and up, using the false second argument and without touching the
        /// counter. All is left as it was.
        /// </summary>
        public void SetValues(List<int> values)
        {
            for (var i = 1; i < checkboxes.Count; i ++)
            {
                checkboxes[i].Toggle.SetIsOn(values.Contains(MappingId[i]), false, true);
            }
        }

        /// <summary>
        /// With rarity boxes 1 and 5 checked, the result is [5, 1]. With none checked, it is an
        /// empty list.
        /// </summary>
        public List<int> GetValues()
        {
            var values = new List<int>();
            for (var i = 1; i < checkboxes.Count; i ++)
            {
                if (checkboxes[i].Toggle.isOn)
                {
                    values.Add(MappingId[i]);
                }
            }
            return values;
        }
        #endregion
    }
}
