/*
 * A generic serializable holder that pairs two values of type T, one for Do and one for Undo, with
 * no logic beyond plain get/set. Both start as default(T), which is null for reference types,
 * until set.
 */
using System;
using Lorsafen.Saf.Attributes;
using System.Xml.Serialization;

namespace Lorsafen.Saf.Actions.Wss.Wrappers
{
    /// <summary>
    /// Holds one entity for 'Do' and one entity for 'Undo'.
    /// </summary>
    [Serializable] 
    [SafClass(
        Title="WSS External Engine Wrapper",
        ReleaseStatus = ReleaseStatus.Beta,
        DisableDocumentation = false,
        ContactAuthorEmail = "support@vendor.example",
        Summary="This class supports the ability to add one script for 'Do' and one script for 'Undo'.",
        Remarks = "Use this class when writing an action doesn't support 'Do' or 'Undo' natively.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C667}")]
    public class WSSExternalEngineWrapper<T> : Lorsafen.Saf.Engine.WSSEntityBase
    {

        #region Declarations

        /// <summary>
        /// Either field may stay at default(T); nothing here requires one or both to be set.
        /// </summary>
        private T doScript;
        private T undoScript;
        #endregion

        #region Properties

        /// <summary>
        /// "${T}" is a literal string in the attribute; the property itself places no constraint on
        /// T.
        /// </summary>
        [SafProperty(Title = "Undo Script", Example = "${T}", Summary="Optional. Defines an entity that will be passed during an Undo.")]
        public T UndoScript
        {
            get { return undoScript; }
            set { undoScript = value; }
        }

        [SafProperty(Title = "Do Script", Example = "${T}", Summary = "Optional. Defines an entity that will be passed during a Do.")]
        public T DoScript
        {
            get { return doScript; }
            set { doScript = value; }
        }
        #endregion
    }
}
