/// Payload of EventID.OnUpdateGuild: what changed in the player's guild, and the toast that tells them.
public class UpdateGuildEventData
{
    /// <summary>
    /// The action name that GetMessage maps to a toast text.
    /// </summary>
    public string action;

    public UpdateGuildEventData(string action)
    {
        this.action = action;
    }

    public string GetMessage()
    {
        // Matching is exact and case-sensitive; a null or unlisted action falls to the generic
        // text.
        switch (action)
        {
            case "buy_slot": return "You have bought a seat in the guild!";
            case "create_guild": return "Your guild has been created!";
            case "level_up_guild": return "Your guild has leveled up!";
            case "update_guild_info": return "Guild information updated!";
            case "cancel_sell_slot": return "Your seat is no longer for sale.";
            case "edit_sell_slot": return "Your seat sale has been updated.";
            case "sell_slot_success": return "Your seat is now for sale.";
            case "confirm_burn_slot": return "Your seat has been burned.";
            case "sell_share": return "You have sold your shares.";
            case "buy_share": return "You have bought shares.";
            // Any action without a case here still gets this message.
            default: return "Guild updated!";
        }
    }
}
