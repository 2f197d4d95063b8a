namespace Game.Runtime
{
    //Có thay đổi cần bổ sung này sau đó gọi reimport list
    public enum ResourceCategory
    {
        None = 0,
        Weapon = 201,
        Backpack = 211,
        Gloves = 221,
        Armor = 231,
        Boots = 241,
        Necklace = 251,
        Hat = 261,
        SoftCurrency = 401,
        HardCurrency = 402, //Use to show all item when check inventory
    }
}
