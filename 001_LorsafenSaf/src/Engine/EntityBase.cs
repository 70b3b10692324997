using System;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// Base of every entity: the settings one action runs over.
    /// </summary>
    [Serializable]
    public class EntityBase
    {
    }

    /// <summary>
    /// Base of the entities of SharePoint actions.
    /// </summary>
    [Serializable]
    public class WSSEntityBase : EntityBase
    {
    }
}
