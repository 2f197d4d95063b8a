/*
 * Gift-code input row: the paste button copies the system clipboard text into the input field, and
 * both button listeners are added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine.UI;

namespace UIPetopia
{
    public class RedeemCodePart : MonoBehaviour
    {
        [SerializeField] private TMP_InputField inputGiftCode;
        
        [SerializeField] private Button buttonPasteCode;
        [SerializeField] private Button buttonRedeemCode;

        private void Awake()
        {
            buttonPasteCode.onClick.AddListener(OnPasteCodeClicked);
            buttonRedeemCode.onClick.AddListener(OnRedeemCodeClicked);
        }
        
        private void OnDestroy()
        {
            buttonPasteCode.onClick.RemoveListener(OnPasteCodeClicked);
            buttonRedeemCode.onClick.RemoveListener(OnRedeemCodeClicked);
        }

        private void OnPasteCodeClicked()
        {
            inputGiftCode.text = GUIUtility.systemCopyBuffer;
        }

        private async void OnRedeemCodeClicked()
        {
        }
    }
}
