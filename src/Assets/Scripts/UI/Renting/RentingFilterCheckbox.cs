/*
 * One labelled checkbox in a renting filter. It exposes the UIToggle on its own GameObject so the
 * owning filter can read and set its state.
 */
using Doozy.Runtime.UIManager.Components;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class RentingFilterCheckbox : MonoBehaviour
    {
        [SerializeField] private TMP_Text textName;
        
        private UIToggle _toggle;
        public UIToggle Toggle => _toggle;

        #region Unity
        private void Awake()
        {
            // Toggle is null until Awake has run.
            _toggle = GetComponent<UIToggle>();
        }
        #endregion
        
        public void SetData(string name)
        {
            textName.text = name;
        }
    }
    
}
