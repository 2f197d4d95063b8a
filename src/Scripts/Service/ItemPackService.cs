/*
 * Returns item pack objects by id, building each one once from ContentManager storage and caching
 * it. The game item overload just forwards the item's package id. Ids with no data return null and
 * are not cached, so they are looked up again on the next call.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public class ItemPackService : IItemPackService
    {
        private Content.ContentManager content => Content.ContentManager.Instance;
        private Dictionary<int, IItemPack> dicItemPack = new Dictionary<int, IItemPack>();

        public IItemPack GetItemPack(IGameItem gameItem)
        {
            return GetItemPack(gameItem.IdPackageItem);
        }

        public IItemPack GetItemPack(int id)
        {
            if (dicItemPack.ContainsKey(id))
            {
                return dicItemPack[id];
            }

            var data = GetItemPackData(id);
            if (data == null)
            {
                return null;
            }

            var itemPack = new ItemPack(data);
            dicItemPack.Add(id, itemPack);
            return itemPack;
        }

        /// <summary>
        /// The local dicItemPack here is the storage table and hides the cache field of the same
        /// name.
        /// </summary>
        private IItemPackData GetItemPackData(int id)
        {
            var dicItemPack = content.Storage.ItemPackDatas;
            if (dicItemPack.ContainsKey(id))
            {
                return dicItemPack[id];
            }

            return null;
        }
    }
}
