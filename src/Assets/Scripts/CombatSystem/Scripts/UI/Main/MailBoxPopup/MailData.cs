/*
 * Plain data for one mail: text fields, read status, a long date value, attached items, claimed
 * flag and trophy count.
 */
using System.Collections.Generic;

public class MailData
{
    public enum Status
    {
        unread,
        read
    }

    public int id;

    public string title;
    public string sender;

    public string content;
    public Status status;

    public long date;
    public List<MailItemData> items;
    public bool itemClaimed;
    public int trophy;
}
