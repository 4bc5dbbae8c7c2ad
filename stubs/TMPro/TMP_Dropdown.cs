// Stand-in for TextMesh Pro's TMP_Dropdown and TMP_InputField: the option list, the chosen value
// and the caption are kept and onValueChanged fires like TMP; no list is drawn or opened. The input
// field's text is kept, and its placeholder is a text in a child object, as the field holds it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }
        }

        private int m_Value;

        public TMP_Text captionText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        // Setting a value already chosen, or any value while the list is empty, changes nothing.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0)
                    return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = m_Value >= 0 && m_Value < options.Count ? options[m_Value].text ?? "" : "";
        }

        public void AddOptions(List<string> optionList)
        {
            foreach (string option in optionList)
                options.Add(new OptionData { text = option });
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }

    public class TMP_InputField : Selectable
    {
        private Graphic m_Placeholder;

        public string text { get; set; } = "";

        public Graphic placeholder => m_Placeholder != null ? m_Placeholder : (m_Placeholder = MakePlaceholder());

        private Graphic MakePlaceholder()
        {
            var child = new GameObject("Placeholder");
            child.transform.SetParent(transform, false);
            return child.AddComponent<TextMeshProUGUI>();
        }
    }
}
