/*
 * Serializable window properties for the mailbox popup, with no fields of its own.
 */
using deVoid.UIFramework;
using System;

[Serializable]
public class MailBoxPopupProperties : WindowProperties
{
    public MailBoxPopupProperties()
    {
    }
}
