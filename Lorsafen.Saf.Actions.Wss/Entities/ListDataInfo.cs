using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;
using System.Data;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// ListDataInfo Object Holder
    /// </summary>
    public class ListDataInfo : WSSEntityBase
    {
        private string listName;
        /// <summary>
        /// Each row maps column names to the cell values for one item.
        /// </summary>
        private List<SerializableObjectDictionary<string>> rows;
        /// <summary>
        /// This is a single string held exactly as supplied; no splitting or parsing happens in
        /// this class.
        /// </summary>
        private string updateColumnKeys;
        private bool emptyListBeforeRun;
        /// <summary>
        /// Defaults to 0 when it is never set.
        /// </summary>
        private int listItemID;
        /// <summary>
        /// Not serialized through an attribute; it is held as the object reference that was
        /// assigned.
        /// </summary>
        private DataSet listDataSet;
        /// <summary>
        /// List Name
        /// </summary>
        public string ListName
        {
            get { return listName; }
            set { listName = value; }
        }
        /// <summary>
        /// Column Name and Cell Data Collections
        /// </summary>
        public List<SerializableObjectDictionary<string>> Rows
        {
            get { return rows; }
            set { rows = value; }
        }

        /// <summary>
        /// Update Column Key Names
        /// </summary>
        public string UpdateColumnKey
        {
            get { return updateColumnKeys; }
            set { updateColumnKeys = value; }
        }

        /// <summary>
        /// Empty the list before run
        /// </summary>
        public bool EmptyListBeforeRun
        {
            get { return emptyListBeforeRun; }
            set { emptyListBeforeRun = value; }
        }

        /// <summary>
        /// List Item ID
        /// </summary>
        public int ListItemID
        {
            get { return listItemID; }
            set { listItemID = value; }
        }

        /// <summary>
        /// List Dataset
        /// </summary>
        public DataSet ListDataSet
        {
            get { return listDataSet; }
            set { listDataSet = value; }
        }

    }
}
