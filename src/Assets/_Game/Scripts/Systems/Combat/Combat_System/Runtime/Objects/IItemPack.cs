/*
 * An item pack holds its data plus separate lists of equipment and game item elements, and
 * IItemPackService returns a pack either by id or by game item.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IItemPack
    {
        IItemPackData Data { get; set; }
        List<ElementItemPack> EquipElements { get; set; }
        List<ElementItemPack> GameItemElements { get; set; }
    }

    public interface IItemPackData
    {
        int ID { get; set; }
        ItemPackDetail EquipDetail { get; set; }
        ItemPackDetail GameItemDetail { get; set; }
    }

    public interface IItemPackService : IService
    {
        IItemPack GetItemPack(int id);
        IItemPack GetItemPack(IGameItem gameItem);
    }
}
