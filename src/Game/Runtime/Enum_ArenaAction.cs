/*
 * Lists arena actions; FindMatch is the only member and so the default.
 */
namespace Game.UI
{
    public enum ArenaAction
    {
        FindMatch,
    }
}
