// Stand-in for the Easy Feedback Form asset (namespace EasyFeedback: FeedbackForm, FormField, Report,
// Markdown). F12 opens and closes the form (its panel, Form), whose button sends it (Submit). The report
// goes to a bug-tracking service, so Submit only records it (FeedbackForm.Submitted) and closes the form.
// ReportSection is the game's own (src/EasyFeedback/PlayerInfoCollector.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace EasyFeedback
{
    public class FeedbackForm : MonoBehaviour
    {
        /// <summary>Every report submitted so far, in order.</summary>
        public static readonly List<Report> Submitted = new List<Report>();

        /// <summary>The hint shown while F12 can open the form.</summary>
        public GameObject F12toSubmit;

        /// <summary>The form's panel, shown while the form is open; the scene wires its send button to Submit.</summary>
        public GameObject Form;

        public Report CurrentReport = new Report();

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.F12))
                Show(!Form.activeSelf);
        }

        /// <summary>Shows or hides the panel and tells each FormField of the form.</summary>
        void Show(bool open)
        {
            Form.SetActive(open);
            foreach (FormField field in GetComponentsInChildren<FormField>())
            {
                field.Form = this;
                if (open)
                    field.FormOpened();
                else
                    field.FormClosed();
            }
        }

        /// <summary>Lets each FormField of the form add to the report, records it, starts a new one and closes the form.</summary>
        public void Submit()
        {
            foreach (FormField field in GetComponentsInChildren<FormField>())
            {
                field.Form = this;
                field.FormSubmitted();
            }
            Submitted.Add(CurrentReport);
            Debug.Log("Feedback report recorded:\n" + CurrentReport);
            CurrentReport = new Report();
            Show(false);
        }
    }

    public abstract class FormField : MonoBehaviour
    {
        public int SortOrder;

        public FeedbackForm Form { get; internal set; }

        public abstract void FormOpened();
        public abstract void FormClosed();
        public abstract void FormSubmitted();
    }

    /// <summary>
    /// The report: titled sections. The section type is the game's own EasyFeedback.ReportSection, which
    /// this assembly cannot name, so sections are made by reflection and handed out as dynamic.
    /// </summary>
    public class Report
    {
        static Type sectionType;
        readonly List<object> sections = new List<object>();

        /// <summary>The sections (EasyFeedback.ReportSection objects) in the order they were added.</summary>
        public List<object> Sections
        {
            get { return sections; }
        }

        public dynamic this[string title]
        {
            get { return sections.Find(s => ((dynamic)s).Title == title); }
        }

        public bool HasSection(string title)
        {
            return sections.Exists(s => ((dynamic)s).Title == title);
        }

        public void AddSection(string title, int sortOrder)
        {
            if (sectionType == null)
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    sectionType = sectionType ?? assembly.GetType("EasyFeedback.ReportSection");
            sections.Add(Activator.CreateInstance(sectionType, title, sortOrder));
        }

        /// <summary>The sections by SortOrder, as Markdown.</summary>
        public override string ToString()
        {
            List<object> sorted = new List<object>(sections);
            sorted.Sort((a, b) => ((int)((dynamic)a).SortOrder).CompareTo((int)((dynamic)b).SortOrder));
            return string.Concat(sorted);
        }
    }

    public static class Markdown
    {
        public static string H3(string text)
        {
            return "### " + text;
        }
    }
}
