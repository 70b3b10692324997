using System.Collections.Generic;

namespace Lorsafen.Saf.Engine.DynamicVariables
{
    /// <summary>
    /// Every publication made under one object name, kept in the order they were added.
    /// </summary>
    public class ObjectPublications : List<ObjectPublication>
    {  }

    

    /// <summary>
    /// Describes publications made by an action instance.
    /// 
    /// A macro context would contain zero or more instances of Publications as 
    /// the context will be passed along the chain of actions.
    /// 
    /// A publication is an object insance made available by an action. This
    /// object can later be retrieved by another action.
    /// </summary>
    public class Publications
    {
        /// <summary>
        /// Gets the objects.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> Objects
        {
            // This is the live key collection. Adding a publication under a new name while it is
            // being enumerated throws InvalidOperationException.
            get { return publications.Keys; }
        }


        /// <summary>
        /// Gets the <see cref="ObjectPublications"/> with the specified object name.
        /// </summary>
        public ObjectPublications this[string objectName]
        {
            // Throws KeyNotFoundException for a name that was never published, so check Objects
            // first.
            get { return publications[objectName]; }
        }

        /// <summary>
        /// Adds the object publication.
        /// </summary>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="publication">The publication.</param>
        public void AddObjectPublication(string objectName, ObjectPublication publication)
        {
            // Publishing the same name twice appends to one list instead of replacing it. Nothing
            // here rejects a duplicate or a null publication.
            ObjectPublications pubs;

            // Check whether there already exists a publication for this type of object.
            // If so, then add another element to the list. Otherwise create a new
            // list for the new object type.
            if (publications.ContainsKey(objectName))
            {
                pubs = publications[objectName];
            }
            else
            {
                pubs = new ObjectPublications();
                publications.Add(objectName, pubs);
            }

            //Add this publication to the list.
            pubs.Add(publication);
        }

        private Dictionary<string, ObjectPublications> publications = new Dictionary<string, ObjectPublications>();

        /// <summary>
        /// Registers an instance of a publication.
        /// </summary>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="instance">The instance.</param>
        public void RegisterObjectInstance(string objectName, object instance)
        {
            // A name with no publications is ignored silently. Every publication under the name
            // gets the same instance, overwriting any earlier one.
            if(publications.ContainsKey(objectName))
            {
                foreach (ObjectPublication op in publications[objectName])
                {
                    op.Instance = instance;
                }
            }
        }

        /// <summary>
        /// Clears the object instances.
        /// </summary>
        public void ClearObjectInstances()
        {
            // Keeps the names and their publication entries and drops only the instances, so
            // RegisterObjectInstance can fill them again.
            foreach (ObjectPublications opList in publications.Values)
                foreach (ObjectPublication op in opList)
                    op.Instance=null;
        }
    }
}
