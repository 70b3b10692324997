using System;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Entity for EnsurePropertyBagItems: the key/value pairs and the property bag they go to.
    /// </summary>
    [SafClass(Title = "Property Bag Info", Summary = "The key/value pairs to add to (or update in) one property bag.")]
    [Serializable]
    public class PropertyBagInfo : WSSEntityBase
    {
        private SerializableObjectDictionary<string> m_KeyValuePairs;
        private SPScope? m_Scope;

        [SafProperty(Title = "Key Value Pairs", Summary = "The keys and the values to store under them.", Required = true)]
        public SerializableObjectDictionary<string> KeyValuePairs
        {
            get { return m_KeyValuePairs; }
            set { m_KeyValuePairs = value; }
        }

        /// <summary>
        /// The bag: Web, Site (the site collection's root web), WebApplication or Farm.
        /// </summary>
        [SafProperty(Title = "Scope", Summary = "The property bag: Web, Site, WebApplication or Farm.", Example = "Web", InputHint = InputHint.Enum)]
        public SPScope? Scope
        {
            get { return m_Scope; }
            set { m_Scope = value; }
        }
    }
}
