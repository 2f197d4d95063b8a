/*
 * Opens a web page when a TextMeshPro link is clicked. Awake caches the text and takes the
 * hit-test camera from the UI frame's main canvas, using no camera for screen-space overlay. The
 * index of the clicked link selects the entry in links by position, so links must list the URLs in
 * the order the links appear in the text. The code field is not read.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using deVoid.UIFramework;

public class LinkHandlerForTMPText : MonoBehaviour, IPointerClickHandler
{

    private TMP_Text text;
    private Canvas canvasToCheck;
    private Camera camera;
    [SerializeField] private LinkDefine[] links;
    [System.Serializable]
    private struct LinkDefine
    {
        public string code;
        public string link;
    }

    private void Awake()
    {
        canvasToCheck = FindObjectOfType<UIFrame>().MainCanvas;
        text = GetComponent<TMP_Text>();
        if(canvasToCheck.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            camera = null;
        }
        else
        {
            camera = canvasToCheck.worldCamera;
        }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        Vector3 mousePosition = new Vector3(eventData.position.x, eventData.position.y, 0f);
        // Returns -1 when the click misses every link.
        var linkIndex = TMP_TextUtilities.FindIntersectingLink(text, mousePosition, camera);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];
            Application.OpenURL(links[linkIndex].link);
        }
    }
}
