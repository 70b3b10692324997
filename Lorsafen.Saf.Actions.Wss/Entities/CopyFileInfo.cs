using System;
using System.Xml;
using System.Xml.Serialization;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Actions.Wss.Entities;


namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Holds information about a file to be copied from a source to a destination.
    /// </summary>
    [Serializable]
    public class CopyFileInfo : WSSEntityBase
    {
        /// <summary>
        /// The flags are nullable so that an unset flag can be told apart from an explicit false.
        /// </summary>
        private string destFile;
        private bool? overwriteInDestination;
        private bool? overwriteInSource;
        private bool? deleteInSource;
        /// <summary>
        /// SourceFileUrl and DestinationFileUrl are plain strings; nothing in this class checks
        /// their format.
        /// </summary>
        private string sourceFile;


        /// <summary>
        /// Destination File to be Copied to
        /// </summary>
        [XmlAttribute]
        public string DestinationFileUrl
        {
            get { return destFile; }
            set { destFile = value; }
        }

        /// <summary>
        /// Overwrite File in the Destination
        /// </summary>
        [XmlElement(IsNullable=true)]
        public bool? OverwriteInDestination
        {
            get { return overwriteInDestination; }
            set { overwriteInDestination = value; }
        }

        /// <summary>
        /// Overwrite File in the Source
        /// </summary>
        [XmlElement(IsNullable=true)]
        public bool? OverwriteInSource
        {
            get { return overwriteInSource; }
            set { overwriteInSource = value; }
        }

        /// <summary>
        /// Deletes the Source File
        /// </summary>
        [XmlElement(IsNullable=true)]
        public bool? DeleteInSource
        {
            get { return deleteInSource; }
            set { deleteInSource = value; }
        }


        /// <summary>
        /// Source Path
        /// </summary>
        [XmlAttribute]
        public string SourceFileUrl
        {
            get { return sourceFile; }
            set { sourceFile = value; }
        }




    }
}
