/*
 * Wraps the mail scroll view for the mail box popup: in Awake it subscribes to the view's
 * cell-click event and re-raises each clicked index through onItemSelected. OnDestroy unsubscribes
 * that handler, and the selection and refresh calls pass straight through to the view.
 */
using System.Collections.Generic;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;

public class MailDrawerPart : MonoBehaviour
{
    [SerializeField] private MailScrollView mailScrollView;
    public UnityEvent<int> onItemSelected = new UnityEvent<int>();

    private IList<MailBoxItemData> mails;

    private void Awake()
    {
        mailScrollView.AddRegisterOnCellClicked(OnCellClicked);
    }

    private void OnDestroy()
    {
        mailScrollView.RemoveRegisterOnCellClicked(OnCellClicked);
    }

    public void SetData(IEnumerable<MailData> data, int selectedIndex = -1)
    {
    }

    private void OnCellClicked(int index)
    {
        onItemSelected?.Invoke(index);
    }

    public void SelectMailIndex(int mailIndex)
    {
        mailScrollView.SelectCell(mailIndex);
    }

    public void Refresh()
    {
        mailScrollView.RefreshCells();
    }
}
