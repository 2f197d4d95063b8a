/*
 * Holds rarity data and tells whether a current level has reached that rarity's level cap.
 */
namespace CombatSystem.Core
{
    public class Rarity : IRarity
    {
        public Rarity(IRarityData data)
        {
            InitData(data);
        }

        public IRarityData Data { get; private set; }

        public bool IsMaxlevel(int curLevel)
        {
            // With no data, no level counts as max; with MaxLevelUnlock 30, level 30 and above
            // count as max.
            if (Data == null) { return false; }
            return curLevel >= Data.MaxLevelUnlock;
        }

        public void InitData(IRarityData data)
        {
            Data = data;
        }

    }
}
