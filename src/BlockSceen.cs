/*
 * Blocking overlay panel opened in the top container that shows a message and can hand out a
 * cancellation token. A shared index lets one caller claim it: Show with a non-zero index records
 * that index, Hide proceeds only for the matching index, and TurnOff does nothing while any index
 * is held.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using ValueTuple = System.ValueTuple;

public class BlockSceen : BasePanel, IBackClickHandler
{
    /// <summary>
    /// Shared by all instances; 0 means no caller owns the overlay.
    /// </summary>
    private static int indexOn = 0;
    private CancellationTokenSource _cts;
    [SerializeField] private TMP_Text txt;
    [SerializeField] private GameObject btnCancel;

    /// <summary>
    /// An index of 0 leaves an existing owner index unchanged; the cancel button is hidden on every
    /// show.
    /// </summary>
    public static BlockSceen Show(string message = "", int index = 0)
    {
        if (string.IsNullOrEmpty(message))
        {
            message = "Processing";
        }

        if (index != 0)
        {
            indexOn = index;
        }

        var rs=PanelM.Open<BlockSceen>(Top);
        rs.txt.text = message;
        rs.btnCancel.SetActive(false);

            
        return rs;
    }

    public static BlockSceen ShowLoading(int index = 0)
    {
        return Show("Loading", index);
    }

    private static TopContainer _top;

    /// <summary>
    /// Found or created once, then cached in a static field.
    /// </summary>
    static TopContainer Top => _top ?? (_top = PanelM.GetContainerOrCreate<TopContainer>());

    /// <summary>
    /// Empty so no screen-view tracking is queued.
    /// </summary>
    protected override void AfterTurnOn()
    {
    }

    /// <summary>
    /// Example: after Show("x", 5), Hide(3) does nothing, while Hide(5) clears the index and turns
    /// off the open panel.
    /// </summary>
    public void Hide(int indexOff)
    {
        if (indexOff != indexOn)
        {
            return;
        }
        
        indexOn = 0;
        PanelM.GetPanel<BlockSceen>()?.TurnOff();
    }

    public override void TurnOff()
    {
        if (indexOn != 0)
        {
            return;
        }

        base.TurnOff();
        _cts?.Dispose();
    }

    /// <summary>
    /// Empty so back navigation cannot dismiss the overlay.
    /// </summary>
    public void BackClick()
    {
        //do nothing
    }

    public void OnCancelClick()
    {
        _cts?.Cancel();
    }

    public static (BlockSceen,CancellationToken) ShowWithCancelButton(string message = "Processing")
    {
        var waiting = Show(message);
        // Any earlier token source is disposed and replaced, so each call hands out a fresh token.
        waiting._cts?.Dispose();
        waiting. _cts = new CancellationTokenSource();
        waiting.btnCancel.SetActive(true);
        return (waiting,waiting._cts.Token);
    }
}
