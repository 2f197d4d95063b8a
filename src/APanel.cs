/*
 * Panel base that opens and closes by toggling its GameObject active; the parameterised open
 * ignores its arguments.
 */
using UnityEngine;

public class APanel : MonoBehaviour, IPanel
{
    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void OpenWithParam(params object[] instantiateData)
    {
        gameObject.SetActive(true);
    }
}
