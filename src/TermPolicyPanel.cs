/*
 * Closes the panel when its accept button is pressed, after recording in the login save data that
 * the policy should not show again.
 */
using UnityEngine.UI;
using UnityEngine;

public class TermPolicyPanel : APanel
{
    [SerializeField] private Button btnAccept;
    
    void Awake()
    {
        btnAccept.onClick.AddListener(AcceptClick);
    }
    
    private void OnDestroy(){
        btnAccept.onClick.RemoveAllListeners();
    }

    private void AcceptClick()
    {
        var saveData = LoginSavedDataHerlper.GetSavedData();
        // The save data is read, changed, then saved before the panel closes.
        saveData.isShowPolicy = false;
        LoginSavedDataHerlper.SavedData(saveData);
        Close();
    }
}
