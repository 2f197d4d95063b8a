/// One buff listed in the buff book.
public class BuffBookItemData
{
    public int buffId;
    public bool isUnlocked;
}

/// The buff book's list; its pagination says which page of buffs the data source is asked for.
public class BuffBookBrowser
{
    public class Pagination
    {
        public int page;
        public int pageSize = 20;
    }
}
