/*
 * Shows topText for a zero or positive pull direction and bottomText for a negative one.
 */
using TMPro;
using UnityEngine;

public class TextPullToRefreshGraphic : MonoBehaviour, IPullToRefreshGraphic
{
    [SerializeField]
    private TMP_Text textGraphic;

    [SerializeField]
    private string topText;

    [SerializeField]
    private string bottomText;

    public void OnPull(float direction)
    {
        textGraphic.text = direction < 0f ? bottomText : topText;
    }
}
