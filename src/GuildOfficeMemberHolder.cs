/*
 * Adds online and slot-selling flags to guild member model data for display.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildMemberViewData : GuildMemberModelData
{
    public bool isOnline;
    public bool isSellingSlot;
}
