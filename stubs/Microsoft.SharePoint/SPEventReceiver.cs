// Stand-in for Microsoft.SharePoint.SPEventReceiverType, SPEventReceiverDefinition and
// SPEventReceiverDefinitionCollection (stubs/): the receivers registered on a list, kept as records.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public enum SPEventReceiverType
    {
        InvalidReceiver = -1,
        ItemAdding = 1, ItemUpdating = 2, ItemDeleting = 3, ItemCheckingIn = 4, ItemCheckingOut = 5,
        ItemUncheckingOut = 6, ItemAttachmentAdding = 7, ItemAttachmentDeleting = 8, ItemFileMoving = 9,
        FieldAdding = 101, FieldUpdating = 102, FieldDeleting = 103,
        SiteDeleting = 201, WebDeleting = 202, WebMoving = 203,
        ItemAdded = 10001, ItemUpdated = 10002, ItemDeleted = 10003, ItemCheckedIn = 10004, ItemCheckedOut = 10005,
        ItemUncheckedOut = 10006, ItemAttachmentAdded = 10007, ItemAttachmentDeleted = 10008, ItemFileMoved = 10009,
        ItemFileConverted = 10010,
        FieldAdded = 10101, FieldUpdated = 10102, FieldDeleted = 10103,
        SiteDeleted = 10201, WebDeleted = 10202, WebMoved = 10203,
        EmailReceived = 20000,
        ContextEvent = 32766
    }

    /// <summary>
    /// Holds only the type, assembly and class; SharePoint's definition also has a name, a sequence
    /// number and data, which this stub lacks.
    /// </summary>
    public class SPEventReceiverDefinition
    {
        private readonly Guid id = Guid.NewGuid();
        private readonly List<SPEventReceiverDefinition> owner;

        internal SPEventReceiverDefinition(List<SPEventReceiverDefinition> owner, SPEventReceiverType type, string assembly, string className)
        {
            this.owner = owner;
            Type = type;
            Assembly = assembly;
            Class = className;
        }

        public Guid Id
        {
            get { return id; }
        }

        public SPEventReceiverType Type { get; private set; }

        public string Assembly { get; private set; }

        public string Class { get; private set; }

        public void Delete()
        {
            owner.Remove(this);
        }
    }

    public class SPEventReceiverDefinitionCollection : IEnumerable
    {
        private readonly List<SPEventReceiverDefinition> definitions = new List<SPEventReceiverDefinition>();

        /// <summary>
        /// The receiver of that ID; throws when there is none.
        /// </summary>
        public SPEventReceiverDefinition this[Guid eventReceiverId]
        {
            get
            {
                SPEventReceiverDefinition definition = definitions.Find(d => d.Id == eventReceiverId);
                if (definition == null)
                    throw new ArgumentException("No event receiver '" + eventReceiverId + "'.");
                return definition;
            }
        }

        public void Add(SPEventReceiverType receiverType, string assembly, string className)
        {
            definitions.Add(new SPEventReceiverDefinition(definitions, receiverType, assembly, className));
        }

        public IEnumerator GetEnumerator()
        {
            return definitions.GetEnumerator();
        }
    }
}
