/*
 * Hero-screen equipment info panel that positions itself at the given point and changes
 * swap-button visibility based on the hero being viewed. It closes when the left mouse button is
 * held anywhere outside its rectangle.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

public class EquipInfoInHeroPanel : BaseEquipInfoPanel<EquipInfoInHeroProperties>
{
    private RectTransform _rectTransform;
    private RectTransform RectTransform => _rectTransform ??= GetComponent<RectTransform>();

    protected override void CustomLoadData()
    {
        base.CustomLoadData();

        // Runs after the base has set the buttons, so the swap rules below only narrow what the
        // base chose.
        RectTransform.position = Properties.panelPosition;
        if (Properties.isOtherUserProfile)
        {
            return;
        }
        // From an equipment slot, swap is hidden. Otherwise it stays only when the weapon matches
        // the viewed hero's character.
        if (btnSwap.gameObject.activeSelf)
        {
            if (!Properties.isOpenFromEquipmentSlot)
            {
                bool isEqualed = Helper.EquipmentDataHelper.IsMatchEquip(EquipmentData, Properties.vmHeroInfo.CharacterData);
                btnSwap.gameObject.SetActive(isEqualed);
            }
            else
            {
                btnSwap.gameObject.SetActive(false);
            }
        }
    }

    protected override void OnClickSwapWeapon()
    {
        Properties.vmHeroInfo.PostChangeWeapon(Properties.equipSavedData, TurnOff).Forget();
    }

    /// <summary>
    /// Checked every frame while the button is held, not only when it is pressed.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(RectTransform, Input.mousePosition))
            {
                TurnOff();
            }
        }
    }
}
