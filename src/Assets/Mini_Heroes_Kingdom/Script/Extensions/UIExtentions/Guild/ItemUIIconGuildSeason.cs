/*
 * When enabled, labels the first guild season from its name, showing either a Pre-SS label or the
 * bare season number, each with its own font size.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUIIconGuildSeason : MonoBehaviour
{
    [SerializeField] TMP_Text txtSeason;
    [SerializeField] int[] arrSize;

    private void OnEnable()
    {
        if (APIManager.Data.VmListGuildSeason.Value == null || APIManager.Data.VmListGuildSeason.Value.Count <= 0)
        {
            return;
        }
        try
        {
            // The name is split on spaces and its second word must parse as an integer; e.g. "Pre
            // 3" shows "Pre-SS3" at arrSize[1], while "Season 4" shows "4" at arrSize[0].
            string[] arrStr = APIManager.Data.VmListGuildSeason.Value[0].name.Split(' ', System.StringSplitOptions.None);
            int num = int.Parse(arrStr[1]);
            bool isPreSS = arrStr[0].Contains("Pre");

            txtSeason.text = isPreSS? $"Pre-SS{num}" : num.ToString();
            txtSeason.fontSize = isPreSS ? arrSize[1] : arrSize[0];
        }
        catch (System.Exception e)
        {
            e.ShowException(e);
        }

    }
}
