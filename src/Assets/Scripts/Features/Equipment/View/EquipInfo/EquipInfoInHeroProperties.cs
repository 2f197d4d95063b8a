/*
 * Hero-screen settings: the panel position, the hero view model, and flags that narrow swap.
 */
using System;
using UnityEngine;

[Serializable]
public class EquipInfoInHeroProperties : BaseEquipInfoProperties
{
    public Vector3 panelPosition;
    public HeroInfoViewModel vmHeroInfo;
    public bool isOpenFromEquipmentSlot;
    public bool isOtherUserProfile;
}
