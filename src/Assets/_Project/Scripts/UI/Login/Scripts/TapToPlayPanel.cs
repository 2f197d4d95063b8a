/*
 * Panel shown after login that displays the player's name and leads into the game. Tapping play
 * starts the first unfinished of two tutorials, or loads the main menu once both are complete. The
 * logout button opens the logout confirmation panel.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using Helper;
using TMPro;

public class TapToPlayPanel : APanel
{
    [SerializeField] private TMP_Text txtAccountId;
    [SerializeField] private Button btnTapToPlay;
    [SerializeField] private Button btnLogout;
    [SerializeField] private LogoutPanel logoutPanel;

    void Awake()
    {
        btnTapToPlay.onClick.AddListener(TapToPlayClick);
        btnLogout.onClick.AddListener(LogoutClick);
    }
    
    private void OnDestroy(){
        btnLogout.onClick.RemoveAllListeners();
        btnTapToPlay.onClick.RemoveAllListeners();
    }

    public override void Open()
    {
        base.Open();
        // Falls back to an empty label when player info has not been fetched.
        if (APIManager.Data.VmMyInfo != null && APIManager.Data.VmMyInfo.MyInfo != null)
        {
            txtAccountId.text = "<color=#C66028>" +APIManager.Data.VmMyInfo.MyInfo.name+ "</color>";
        }
        else
        {
            txtAccountId.text = "";
        }
        // The confirmation panel is closed each time this panel opens, so it starts hidden.
        logoutPanel.Close();
    }

    private void LogoutClick()
    {
        logoutPanel.Open();
    }

    private void TapToPlayClick()
    {
        var tutorialSystem = TutorialSystem.Instance;
        
        if (!tutorialSystem.IsCompleteTut(E_Tutorial.Tutorial1))
        {
            tutorialSystem.ActiveTut(E_Tutorial.Tutorial1, 0);
        }
        else if(!tutorialSystem.IsCompleteTut(E_Tutorial.Tutorial2))
        {
            tutorialSystem.ActiveTut(E_Tutorial.Tutorial2, 0);
        }
        else
        {
            GameSceneManager.Instance.LoadScene(new CombatSystem.Content.SceneLoadParameters()
            {
                SceneType = SceneNameType.MainMenu,
                ShowLoadingScreen = true,
                AutoHideLoadingScreen = false,
            });
        }
        // Runs on every tap, after whichever branch was taken.
        SentryInstance.ConfigIdentity();
    }
}
