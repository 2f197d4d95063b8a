/*
 * Calls Init on the collection that the factory returns for each CollectionType value, in order.
 */
using System;

namespace Game.Core
{
    public class FactoryCollection : Factory<CollectionType, ICollection>
    {
        public static void Init()
        {
            var count = Enum.GetNames(typeof(CollectionType)).Length;
            
            for (int i = 0; i < count; i++)
            {
                // Casting the loop index to the enum relies on the members being numbered from 0
                // to count-1 with no gaps.
                Get<ICollection>((CollectionType)i).Init();
            }
        }
    }
}
