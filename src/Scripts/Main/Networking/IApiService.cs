namespace Game.Runtime
{
    public enum ApiType
    {
        // don't change this order
        Common = 0,
        Renting = 1,
    }
}
