/*
 * Sizes an image to fill its parent along one side while keeping the aspect ratio of its texture.
 * This runs only when the component is enabled, so later changes to the parent's size are not
 * picked up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleUIImageByScreenSize : MonoBehaviour
{
    public enum ScaleType
    {
        ByWidth,
        ByHeight,
        Auto
    }
    
    [SerializeField] private RectTransform parent;
    [SerializeField] private Image image;
    [SerializeField] private ScaleType scaleType;

    private void OnEnable()
    {
        // For a 200×100 texture the ratio is 2, so ByWidth with a parent 800 wide gives 800×400.
        var imageRatio = (float)image.mainTexture.width / (float)image.mainTexture.height;
        float width = 0;
        float height = 0;
        switch (scaleType)
        {
            case ScaleType.ByWidth:
                width = parent.rect.size.x;
                height = width / imageRatio;
                break;
            case ScaleType.ByHeight:
                height = parent.rect.size.y;
                width = height * imageRatio;
                break;
            case ScaleType.Auto:
                // Auto fits the longer side of the parent; a square parent takes the height
                // branch.
                if (parent.rect.size.x > parent.rect.size.y)
                {
                    width = parent.rect.size.x;
                    height = width / imageRatio;
                }
                else
                {
                    height = parent.rect.size.y;
                    width = height * imageRatio;
                }

                break;
        }

        image.rectTransform.sizeDelta = new Vector2(width, height);
    }
}
