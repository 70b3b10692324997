/*
 * Deletes a list from the target web, either permanently or by sending it to the recycle bin, and
 * can undo a recycle. In recycle mode, ProcessDo stores the recycle-bin IDs returned by
 * SPListHelper.RecycleList as a web property whose key is built from DeletedListPropName and the
 * entity's unique key. ProcessUndo reads that same property back and restores each ID. IsValid
 * also sets an unset Destroy to false, which the undo path needs before it reads Destroy.Value.
 */
using System;
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Microsoft.SharePoint;

using Lorsafen.Saf.Engine;
using Lorsafen.Utils;
using Lorsafen.SharePoint.Wss.Lists;
using Lorsafen.Saf.Actions.Wss.Entities;

namespace Lorsafen.Saf.Actions.Wss.List
{
    [SafClass(Title = "Delete List",
              ReleaseStatus = ReleaseStatus.Experimental,
              DisableDocumentation=false,
              ContactAuthorEmail = "Support@vendor.example",
              Summary = "Summarise the Action so much that the Administrator can easily understand what it's actually doing. You may also want to supply a link to any Urls that are relevant, or also any other actions.",
              Remarks = "PUT A GENERAL REMARKS AND ALSO INFO ABOUT WHAT THE UNDO ACTUALLY DOES.",
              ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C652}")]
    public class DeleteList : WSSActionBase<ListToDelete>
    {
        /// <summary>
        /// Start of the key of the web property that holds the recycle-bin IDs of an entity's recycle;
        /// the entity's unique key completes it.
        /// </summary>
        public const string DeletedListPropName = "DeletedListGuid";

        protected override ProcessStatus UndoAction(SafContext context, ListToDelete entity)
        {
            Trace.TraceMethodStart("UndoAction");
            ProcessStatus result = ProcessUndo(context, entity);
            Trace.TraceMethodEnd("UndoAction");
            return result;
        }

        protected override ProcessStatus DoAction(SafContext context, ListToDelete entity)
        {
            Trace.TraceMethodStart("DoAction");
            ProcessStatus result = ProcessDo(context, entity);
            Trace.TraceMethodEnd("DoAction");
            return result;
        }

        private ProcessStatus ProcessUndo(SafContext context, ListToDelete entity)
        {
            // A permanent delete leaves nothing to restore, so undo reports NoLongerAvailable at
            // once.
            if (entity.Destroy.Value)
            {
                Trace.TraceVerbose("This list {0} cannot be restored in this web {1} - it was originally deleted and not sent to the Recycle Bin.", entity.ListName, TargetWeb.Url);
                return ProcessStatus.NoLongerAvailable;
            }

            // This key must match the one written in ProcessDo exactly. A null result means no IDs
            // were saved for this entity, as happens when the list was missing at Do time.
            Guid[] objectChangeId = GetProperty<Guid[]>(TargetWeb, DeletedListPropName + GetUniqueKey(entity));
            if (null == objectChangeId)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "DeleteList", "Cannot find Ids of the deleted list items for list '{0}' in web '{1}'", entity.ListName, TargetWeb.Url);
                return ProcessStatus.NoLongerAvailable;
            }

            // IDs are restored in stored order, and an empty Guid stops the loop. For [a, Empty,
            // c], a is restored, then the method returns NoLongerAvailable and c stays in the
            // recycle bin.
            for( int i = 0; i < objectChangeId.Length; i++ )
            {
                Guid deletedGuid = objectChangeId[i];
                if (deletedGuid == Guid.Empty)
                {
                    Trace.TraceWarning("This object {0} cannot be restored in this web {1} - as the Guid cannot be determined.", entity.ListName, TargetWeb.Url);
                    return ProcessStatus.NoLongerAvailable;
                }

                Trace.TraceVerbose("Restoring this object {0}('{2}') to this web {1}", entity.ListName, TargetWeb.Url, deletedGuid.ToString());

                SPListHelper.RestoreFromRecycleBin(TargetWeb, objectChangeId[i]);
            }

            return ProcessStatus.Success;
        }

        private ProcessStatus ProcessDo(SafContext context, ListToDelete entity)
        {
            Guid listGuid;
            listGuid = SPListHelper.GetListGuid(TargetWeb, entity.ListName);
            Guid[] deletedChangeId;

            // An empty Guid means no list of that name was found, so nothing is deleted and no
            // undo state is saved.
            if (listGuid == Guid.Empty)
            {
                Trace.TraceVerbose("The list {0} doesn't exist in this web {1}", entity.ListName, TargetWeb.Url);
                return ProcessStatus.NoLongerAvailable;
            }

            // Comparing with true treats a null Destroy like false, so the default is the
            // recoverable recycle path.
            if (entity.Destroy == true)
            {
                Trace.TraceVerbose("Attempting to delete this list {0} in this web {1}", entity.ListName, TargetWeb.Url);
                // ListItemsOnly.Value is passed to both helpers, and IsValid reports an error when
                // it is null. No IDs are saved on this path.
                SPListHelper.DeleteList(TargetWeb, entity.ListName, entity.ListItemsOnly.Value);
            }
            else
            {
                Trace.TraceVerbose("Attempting to recycle this list {0} in this web {1}", entity.ListName, TargetWeb.Url);
                // save the state for the undo
                deletedChangeId = SPListHelper.RecycleList(TargetWeb, entity.ListName, entity.ListItemsOnly.Value);
                SaveProperty(TargetWeb, DeletedListPropName + GetUniqueKey(entity), deletedChangeId);
            }
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, ListToDelete entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            int numReasons = errors.Count;
            ValidateStringForNull(entity.ListName, "entity.ListName", ref errors);
            ValidateNullable<bool>(entity.ListItemsOnly, "entity.ListItemsOnly",ref errors);
            // IsValid writes the default back into the entity, so later Do and Undo calls see
            // false rather than null.
            if (!entity.Destroy.HasValue) entity.Destroy = false;
            return errors.Count == numReasons;
        }
    }
}
