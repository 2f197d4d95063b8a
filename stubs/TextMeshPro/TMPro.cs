// Stand-in for Unity's TextMeshPro package (TMPro: TMP_Text, TextMeshProUGUI, TMP_InputField, TMP_Dropdown, links); the engine is not available here.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string id, linkText;
        public string GetLinkID() { return id ?? ""; }
        public string GetLinkText() { return linkText ?? ""; }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public class TMP_Text : MaskableGraphic
    {
        private static readonly Regex Tag = new Regex("<(/?[A-Za-z#][^<>]*)>");
        private string textValue = "";
        private TMP_TextInfo info;

        public virtual string text
        {
            get { return textValue; }
            set { var v = value ?? ""; if (v == textValue) return; textValue = v; info = null; SetVerticesDirty(); }
        }

        public void SetText(string sourceText) { text = sourceText; }

        public float fontSize { get; set; } = 36f;
        public bool richText { get; set; } = true;
        public virtual Material fontMaterial { get; set; }
        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);

        public TMP_TextInfo textInfo { get { if (info == null) ForceMeshUpdate(); return info; } }

        // Lays out the characters: rich-text tags are removed, <link> tags are recorded.
        public void ForceMeshUpdate()
        {
            var links = new List<TMP_LinkInfo>();
            var plain = new StringBuilder();
            int line = 0, pos = 0, linkStart = -1;
            string linkId = null;
            var src = textValue ?? "";
            while (pos < src.Length)
            {
                // Any text matching the tag pattern is removed here, whereas TextMeshPro shows a
                // tag it does not recognise as plain text.
                var m = richText ? Tag.Match(src, pos) : Match.Empty;
                int end = m.Success ? m.Index : src.Length;
                for (int i = pos; i < end; i++)
                {
                    plain.Append(src[i]);
                    if (src[i] == '\n') line++;
                }
                if (!m.Success) break;
                var tag = m.Groups[1].Value;
                if (tag.StartsWith("link=", StringComparison.OrdinalIgnoreCase))
                {
                    linkId = tag.Substring(5).Trim('"', '\'');
                    linkStart = plain.Length;
                }
                else if (tag.Equals("/link", StringComparison.OrdinalIgnoreCase) && linkId != null)
                {
                    links.Add(new TMP_LinkInfo { id = linkId, linkText = plain.ToString(linkStart, plain.Length - linkStart) });
                    linkId = null;
                }
                else if (tag.Equals("br", StringComparison.OrdinalIgnoreCase))
                {
                    plain.Append('\n');
                    line++;
                }
                pos = m.Index + m.Length;
            }
            // Lines here come only from newlines and <br>; TextMeshPro also counts the lines made
            // by word wrapping, so long text gives fewer lines here than in the package.
            info = new TMP_TextInfo
            {
                characterCount = plain.Length, lineCount = plain.Length == 0 ? 0 : line + 1, linkCount = links.Count, linkInfo = links.ToArray()
            };
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        // Nothing is drawn here, so no link lies under a screen position.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) { return -1; }
    }

    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        private string textValue = "";
        private ContentType type;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public ContentType contentType { get { return type; } set { type = value; ForceLabelUpdate(); } }
        public int characterLimit { get; set; }
        public bool readOnly { get; set; }
        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public bool isFocused { get; private set; }

        public string text { get { return textValue; } set { Set(value, true); } }

        private void Set(string input, bool notify)
        {
            var v = input ?? "";
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (v == textValue) return;
            textValue = v;
            ForceLabelUpdate();
            if (notify) onValueChanged.Invoke(v);
        }

        // Shows the text in the label (masked for passwords and pins) and the placeholder while empty.
        public void ForceLabelUpdate()
        {
            if (textComponent != null)
                textComponent.text = type == ContentType.Password || type == ContentType.Pin ? new string('*', textValue.Length) : textValue;
            if (placeholder != null) placeholder.enabled = textValue.Length == 0;
        }

        /// <summary>
        /// Focus is set at once here; TextMeshPro's input field takes focus in a later frame
        /// update, so isFocused is not true straight after this call there.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(textValue);
        }

        public override void Select() { OnSelect(null); }
        public virtual void OnSelect(BaseEventData eventData) { ActivateInputField(); onSelect.Invoke(textValue); }
        public virtual void OnDeselect(BaseEventData eventData) { DeactivateInputField(); onDeselect.Invoke(textValue); }
        public virtual void OnSubmit(BaseEventData eventData) { onSubmit.Invoke(textValue); DeactivateInputField(); }
    }

    /// <summary>
    /// No option list opens on click, since this dropdown handles no pointer events, so the value
    /// changes only through code.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> list = new List<OptionData>();
        private int current;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public TMP_Text captionText { get; set; }
        public List<OptionData> options { get { return list; } set { list = value ?? new List<OptionData>(); RefreshShownValue(); } }

        public int value { get { return current; } set { Set(value, true); } }
        public void SetValueWithoutNotify(int input) { Set(input, false); }

        private void Set(int input, bool notify)
        {
            var v = Mathf.Clamp(input, 0, Math.Max(0, list.Count - 1));
            if (v == current) return;
            current = v;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(v);
        }

        public void AddOptions(List<OptionData> options) { list.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var s in options) list.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { list.Clear(); current = 0; RefreshShownValue(); }

        /// <summary>
        /// Only the caption text is refreshed here; TextMeshPro's dropdown also puts the option's
        /// image into its caption image.
        /// </summary>
        public void RefreshShownValue()
        {
            var data = current < list.Count ? list[current] : null;
            if (captionText != null) captionText.text = data != null ? data.text ?? "" : "";
        }
    }
}
