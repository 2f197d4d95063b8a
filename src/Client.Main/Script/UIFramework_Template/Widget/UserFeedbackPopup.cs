/*
 * Feedback form that clears its three input fields and shows the supplied title and text each time
 * properties are set. Closing calls onClose. Sending passes email, name and comment, in that
 * order, to onSendFeedbackCallback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UserFeedbackPopupProperties : deVoid.UIFramework.WindowProperties
{
    public string title;
    public string content;
    public Action<string, string, string> onSendFeedbackCallback;
    public Action onClose;
}

public class UserFeedbackPopup : deVoid.UIFramework.AWindowController<UserFeedbackPopupProperties>
{
    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private TMP_Text textContent;
    [SerializeField] private Button buttonCloseWindow;
    [SerializeField] private Button buttonSendFeedback;
    [SerializeField] private TMP_InputField textEmail;
    [SerializeField] private TMP_InputField textName;
    [SerializeField] private TMP_InputField textComment;

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        textEmail.text = "";
        textName.text = "";
        textComment.text = "";

        textTitle.text = Properties.title;
        textContent.text = Properties.content;
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        // Paired with RemoveListeners, which removes exactly these handlers.
        buttonCloseWindow.onClick.AddListener(OnClose);
        buttonSendFeedback.onClick.AddListener(OnSendFeedback);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonCloseWindow.onClick.RemoveListener(OnClose);
        buttonSendFeedback.onClick.RemoveListener(OnSendFeedback);
    }

    private void OnClose()
    {
        // The window starts closing before the callback runs.
        UI_Close();
        Properties.onClose?.Invoke();
    }

    private void OnSendFeedback()
    {
        UI_Close();
        // The fields are read after UI_Close, and their raw text is passed without validation, so
        // empty strings can reach the callback.
        Properties.onSendFeedbackCallback?.Invoke(textEmail.text, textName.text, textComment.text);
    }
}
