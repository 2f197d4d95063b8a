/*
 * Cancels any pending rating-popup wait each time this object is enabled.
 */
using UnityEngine;

public class MainMenuReviewCancel : MonoBehaviour
{
    private void OnEnable()
    {
        MainMenuReviewHandler.Disable();
    }
}
