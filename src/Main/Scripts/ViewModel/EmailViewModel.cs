/*
 * Wraps mail-box requests to APIGame: paged listing, viewing, claiming, deleting, and bulk claim
 * or delete. Only listing keeps state: GetListMailBox replaces ListMailBoxModel with each
 * response. FetchNewMails counts the first page of unseen mail into NewMails and logs, rather than
 * throws, on failure. The other methods pass results and exceptions straight through.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class MailBoxViewModel : ViewModel
{
    public ListMailBoxModel ListMailBoxModel = new ListMailBoxModel();

    public int NewMails { get; private set; }

    public async Task FetchNewMails()
    {
        try
        {
            // Page 1, 30 per page, seen = false, so NewMails is the number of unseen mails the
            // server returns in that range.
            var mailModel = await GetListMailBox(1, 30, false);
            NewMails = mailModel.data.Count;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public async Task<ListMailBoxModel> GetListMailBox(int page = 1, int pageSize = 30, bool? seen = null, bool? newMail = null, CancellationToken cancellationToken = default)
    {
        // Turns a 1-based page into a start/end range, for example page 2 with pageSize 30 gives
        // 30 to 60, and page 1 gives 0 to 30.
        int start = pageSize * (page - 1);
        int end = pageSize * page;
        ListMailBoxModel model = await APIGame.GetListMailBox(start, end, seen, newMail, cancellationToken);
        // Every call overwrites the stored model, including FetchNewMails' unseen-only query, so
        // it reflects the last request and its filters.
        this.ListMailBoxModel = model;
        return model;
    }
    
    public async Task<ClaimMailBoxRewardModel> ClaimMailReward(int mailId, CancellationToken cancellationToken = default)
    {
        ClaimMailBoxRewardModel model = await APIGame.PostClaimMailReward(mailId, cancellationToken);
        return model;
    }
    public async Task DeleteMail(int mailId, CancellationToken cancellationToken = default)
    {
        await APIGame.DeleteMail(mailId, cancellationToken);
    }
    
    public async Task<MailDetailModel> ViewMail(int mailId, CancellationToken cancellationToken = default)
    {
        MailDetailModel mailDetailModel = await APIGame.GetMailDetail(mailId, cancellationToken);
        return mailDetailModel;
    }
    
    public async Task DeleteAllMail(CancellationToken cancellationToken = default)
    {
        await APIGame.DeleteAllClaimedMail(cancellationToken);
    }


    public async Task<List<MailDataModel>> ClaimAllMail(CancellationToken cancellationToken = default)
    {
        List<MailDataModel> claimedList =  await APIGame.ClaimAllMail(cancellationToken);
        return claimedList;
    }
}
