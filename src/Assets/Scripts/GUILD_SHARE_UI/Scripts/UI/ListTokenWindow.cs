/*
 * Serializable data for a guild settings window: the guild's current name, description, avatar,
 * earning shares, seat price, update limits and a view-only flag, plus two callbacks that receive
 * an UpdateGuildForm, one for off-chain and one for on-chain submission.
 */
using deVoid.UIFramework;
using Lean.Gui;
using Mirai;
using System;
using UnityEngine;

[Serializable]
public class GuildSettingWindowProperties : WindowProperties
{
    public string title = "Guild Setting";
    public string guildId;
    public string avatarCode;
    public string guildName;
    public string guildDescription;
    public double guildMasterEarning;
    public double guildFractionOwnerEarnings;
    public double guildSeatPrice;
    public int numberAllowUpdate;
    public long endAllowUpdateTimestamp;
    public long startAllowUpdateTimestamp;
    public bool viewOnly;

    public Action<UpdateGuildForm> onSubmitUpdateGuildOffChain;
    public Action<UpdateGuildForm> onSubmitUpdateGuildOnChain;
}
