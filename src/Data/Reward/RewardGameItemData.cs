/*
 * Pairs a game item with a count; the constructor stores both as given, so a zero or negative
 * count is not rejected.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class RewardGameItemData
    {
        public IGameItem item;
        public int count;

        public RewardGameItemData(IGameItem item, int count)
        {
            this.item = item;
            this.count = count;
        }
    }
}
