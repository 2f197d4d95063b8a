// Stand-in for yasirkula's NativeShare (global namespace): there is no OS share sheet here, so Share logs what it would share.
using UnityEngine;

public class NativeShare
{
    private string title = "";
    private string text = "";
    private string url = "";

    public NativeShare SetTitle(string title) { this.title = title ?? ""; return this; }
    public NativeShare SetText(string text) { this.text = text ?? ""; return this; }
    public NativeShare SetUrl(string url) { this.url = url ?? ""; return this; }

    public NativeShare Clear()
    {
        title = text = url = "";
        return this;
    }

    public void Share() => Debug.Log($"[NativeShare] Share title=\"{title}\" text=\"{text}\" url=\"{url}\"");
}
