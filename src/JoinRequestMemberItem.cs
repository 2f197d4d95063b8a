/*
 * Shows one join request row. ApplyData stores the row index and model and fills the texts and
 * avatar. The reject and approve buttons pass the stored Index to the owner's callbacks, and the
 * copy button puts the request's mirai_id on the system clipboard and shows a toast.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinRequestMemberItem : MonoBehaviour
{
    private JoinRequestModel joinRequestData = null;
    /// <summary>
    /// Set by each ApplyData call and passed to both callbacks, so a reused row reports the index
    /// from its latest ApplyData call.
    /// </summary>
    public int Index { get; private set; }

    public Action<int> onRejectClicked = null;

    public Action<int> onApproveClicked = null;

    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private TMP_Text textUsername;
    [SerializeField] private TMP_Text textMiraiId;
    [SerializeField] private TMP_Text textCreateOn;
    [SerializeField] private Button buttonCopy;
    [SerializeField] private UltimateButton buttonReject;
    [SerializeField] private UltimateButton buttonApprove;

    private string miraiIdFormat = "Mirai ID: {0}";
    private string createOnFormat = "Created on {0}";

    private void Awake()
    {
        buttonReject.onClick.AddListener(OnRejectClicked);
        buttonApprove.onClick.AddListener(OnApproveClicked);
        buttonCopy.onClick.AddListener(OnCopyClicked);
    }

    private void OnDestroy()
    {
        buttonReject.onClick.RemoveListener(OnRejectClicked);
        buttonApprove.onClick.RemoveListener(OnApproveClicked);
        buttonCopy.onClick.RemoveListener(OnCopyClicked);
    }

    private void OnCopyClicked()
    {
        GUIUtility.systemCopyBuffer = joinRequestData.mirai_id;
        ToastNew.Show($"Copied {joinRequestData.mirai_id}", 1.5f);
    }

    public void ApplyData(int index, JoinRequestModel model)
    {
        Index = index;
        joinRequestData = model;
        textUsername.text = model.memberName;
        textMiraiId.text = string.Format(miraiIdFormat, model.mirai_id);
        avatarComponent.ApplyImageIcon(model.memberAvatarPath);
        // join_date is read as seconds and shown as day/month/year with the invariant culture, so
        // the format does not depend on the device locale.
        DateTime createTime = TimeUtil.ToDateTimeFromSeconds(model.join_date);
        textCreateOn.text = string.Format(createOnFormat,
            createTime.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
    }

    private void OnRejectClicked()
    {
        onRejectClicked?.Invoke(Index);
    }

    private void OnApproveClicked()
    {
        onApproveClicked?.Invoke(Index);
    }
}
