namespace Game.Core
{
    /// One value per JSON collection shipped as Resources/Collections/collection_<snake_name>; this build ships none.
    public enum CollectionType
    {
    }
}
