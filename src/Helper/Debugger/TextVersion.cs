/*
 * Shows "v. " and the application version in white text at the bottom-right, on an object that
 * survives scene loads.
 */
using UnityEngine;

public class TextVersion : MonoBehaviour
{
    protected void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        style = new GUIStyle
        {
            alignment = TextAnchor.LowerRight,
            fontSize = 50,
            richText = true
        };
        style.normal.textColor = Color.white;
        // Screen size is read only once here, so a later resolution change leaves the label where
        // it was.
        textRect = new Rect(Screen.width - 500, Screen.height - 100, 500, 100);
    }

    private GUIStyle style;
    private Rect textRect;

    private void OnGUI()
    {
        GUI.Label(textRect,"v. "+Application.version,style);
    }
}
