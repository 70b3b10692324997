/*
 * Holds descriptive metadata for a class as an attribute that consumers read back through
 * reflection. Every property is a plain read/write wrapper over a private field, with no
 * validation or side effects.
 */
using System;

namespace Lorsafen.Saf.Attributes
{
    /// <summary>
    /// The attribute can only be applied to classes, so using it on a struct, method or property
    /// fails to compile.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SafClassAttribute : Attribute
    {
        string classGuid;
        string contactAuthorEmail;
        bool disableDocumentation;
        /// <summary>
        /// If not set in the attribute usage, this stays at the enum's zero value.
        /// </summary>
        ReleaseStatus releaseStatus;
        string remarks;
        /// <summary>
        /// Summary and Title start as empty strings, while ClassGuid, ContactAuthorEmail and
        /// Remarks stay null unless assigned.
        /// </summary>
        string summary = string.Empty;
        string title = string.Empty;
        bool undoImplemented;

        /// <summary>
        /// The value is stored as given, and nothing here checks that it parses as a GUID.
        /// </summary>
        public string ClassGuid
        {
            get { return classGuid; }
            set { classGuid = value; }
        }

        public string ContactAuthorEmail
        {
            get { return contactAuthorEmail; }
            set { contactAuthorEmail = value; }
        }

        public bool DisableDocumentation
        {
            get { return disableDocumentation; }
            set { disableDocumentation = value; }
        }

        public ReleaseStatus ReleaseStatus
        {
            get { return releaseStatus; }
            set { releaseStatus = value; }
        }

        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public bool UndoImplemented
        {
            get { return undoImplemented; }
            set { undoImplemented = value; }
        }
    }
}
