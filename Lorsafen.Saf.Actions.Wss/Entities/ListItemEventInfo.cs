/*
 * Holds the parameters naming a list, an assembly, a class and an optional SharePoint event
 * receiver type. The three strings serialize as XML attributes, and the receiver type serializes
 * as a nullable element.
 */
using System;
using Lorsafen.SharePoint.Wss.Webs;
using System.Xml.Serialization;
using Lorsafen.Saf.Attributes;
using Microsoft.SharePoint;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// This is an entity that will be passed in the SAF.
    /// </summary>
    [Serializable]
    public class ListItemEventInfo : Lorsafen.Saf.Engine.WSSEntityBase
    {
        #region Declarations

        private string listName;
        private string assemblyName;
        private string className;
        /// <summary>
        /// Nullable so that "not specified" stays distinct from every SPEventReceiverType value.
        /// </summary>
        private SPEventReceiverType? eventReceiverType;
        #endregion

        #region Properties
        [XmlAttribute]
        public string ListName
        {
            get { return listName; }
            set { listName = value; }
        }

        [XmlAttribute]
        public string ClassName
        {
            get { return className; }
            set { className = value; }
        }

        [XmlAttribute]
        public string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; }
        }

        /// <summary>
        /// IsNullable=true makes XmlSerializer write a null value as an element marked xsi:nil
        /// instead of omitting it.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public SPEventReceiverType? EventReceiverType
        {
            get { return eventReceiverType; }
            set { eventReceiverType = value; }
        }
        #endregion
    }
}
