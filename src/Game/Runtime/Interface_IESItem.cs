/*
 * Lets a UI item bind itself to a single model object.
 */
namespace Game.UI
{
    public interface IESItem<TModel>
    {
        void SetData(TModel data);
    }
}
