/*
 * Lets a cell view bind to one position in a shared list of models.
 */
using System.Collections.Generic;

namespace Game.UI
{
    public interface IESCellView<TModel>
    {
        void SetData(List<TModel> data, int index);
    }
}
