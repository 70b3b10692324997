using System;
using Lorsafen.Saf.Engine.DynamicVariables;
using SafEngine = Lorsafen.Saf.Engine;
using Microsoft.SharePoint;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// Context is 0 and Action is 1. Any stored numeric value depends on this order, so append new
    /// members instead of inserting them.
    /// </summary>
    public enum PropertyBagType
    {
        Context,
        Action
    }


    /// <summary>
    /// This delegate is required to refresh the dynamic variables within
    /// an action instance.
    /// 
    /// This has been implemented in this manner as it isn't possible to abstract
    /// the methods to refresh the dynamic variables from the action or actionbase
    /// classes. This abstraction is required to support the ability to add publications
    /// to the context for use by other actions.
    /// </summary>
    /// <param name="instance">The instance.</param>
    public delegate void RefreshDynamicVariablesDelegate(object instance);

}
