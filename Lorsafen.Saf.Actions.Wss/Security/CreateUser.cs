/*
 * SAF action that creates a user on the target web, or updates an existing one, and optionally
 * sets the site admin flag; it can also undo this. ProcessUser looks the login up in AllUsers. A
 * missing user is added through SiteUsers. An existing user first has its prior details saved as a
 * web property under the entity's unique key (in Do mode only), then gets its email, name and
 * notes overwritten where values are given. UndoAction reads that saved record: if there is none
 * it removes the user, otherwise it replays the record through ProcessUser, and it then deletes
 * the property.
 */
using System;
using System.Collections.Generic;

using Microsoft.SharePoint;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Tracing;

using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.Security
{
    /// <summary>
    /// Responsible for creating a user.
    /// </summary>
    [SafClass(Summary = @"Summarise the Action so much that the Administrator can easily understand what it's actually doing. You may also want to supply a link to any Urls that are relevant, or also any other actions.",
            ReleaseStatus =  ReleaseStatus.Tested, Title = @"Create User",
            Remarks = "PUT A GENERAL REMARKS AND ALSO INFO ABOUT WHAT THE UNDO ACTUALLY DOES.",
            DisableDocumentation = false, ContactAuthorEmail = "support@vendor.example",
            ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C656}")]
    public class CreateUser : WSSActionBase<Lorsafen.Saf.Actions.Wss.Entities.UserInfo>
    {

        #region Private Members

        /// <summary>
        /// Instance state set by UpdateUserDetails and MakeAdmin and read in ProcessUser to decide
        /// whether user.Update is called. Nothing in this class resets it, so once it is true it
        /// stays true for later calls on the same instance.
        /// </summary>
        private bool userIsDirty = false;

        #endregion

        /// <summary>
        /// Carries out the action
        /// </summary>
        /// <returns>Process Status</returns>
        protected override ProcessStatus DoAction(SafContext context, UserInfo entity)
        {
            // Any failure inside ProcessUser comes out as an exception; otherwise the result is
            // always Success.
            ProcessUser(entity, ProcessMode.Do, context);
            return ProcessStatus.Success;
        }

        private void ProcessUser(UserInfo entity, ProcessMode mode, SafContext context)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "CreateUser", "ProcessUser");

            string currentUser = entity.LoginName;


            SPUser user = null;

            // Any exception from the lookup is swallowed and the user is treated as not found,
            // which sends control to CreateNewUser.
            try
            {
                user = TargetWeb.AllUsers[currentUser];
            }
            catch { }

            if (user == null)
            {
                // A new user skips UpdateUserDetails, because the SiteUsers.Add call already
                // supplies email, name and notes.
                user = CreateNewUser(entity);
            }
            else
            {
                
                // Only Do saves the current values. In Undo, the entity being applied is itself
                // the saved record.
                if (mode == ProcessMode.Do)
                    this.SaveOldUser(user, entity, context);

                UpdateUserDetails(user, entity);
            }

            // Reached only if creation returned null without throwing.
            if (user == null)
            {
                throw new NullReferenceException("Could not locate (or create) this user '" + currentUser + "'");
            }

            // Failures while setting the admin flag or calling Update are traced and rethrown, so
            // the action reports them.
            try
            {
                MakeAdmin(entity, currentUser, user);

                if (userIsDirty)
                    user.Update();
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "CreateUser", "ProcessUser", ex);
                throw;
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "CreateUser", "ProcessUser");
        }

        /// <summary>
        /// Saves off the Entity to be used when we 'Undo'
        /// </summary>
        private void SaveOldUser(SPUser user, UserInfo entity, SafContext context)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "CreateUser", "SaveOldUser");

            // Copies the user's current values, including IsSiteAdmin, so that Undo can replay
            // them through ProcessUser and restore the admin flag as well.
            UserInfo oldUser = new UserInfo();

            oldUser.EmailAddress = user.Email;
            oldUser.LoginName = user.LoginName;
            oldUser.Name = user.Name;
            oldUser.Notes = user.Notes;
            oldUser.MakeAdmin = user.IsSiteAdmin;

            // The key comes from the incoming entity; UndoAction reads and deletes the record
            // using the same key.
            SaveProperty(TargetWeb, GetUniqueKey(entity), oldUser);

            TraceHelper.TraceMethodEnd(TraceSwitch, "CreateUser", "SaveOldUser");
        }

        /// <summary>
        /// Update User Details.
        /// </summary>
        private void UpdateUserDetails(SPUser user, UserInfo entity)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "CreateUser", "UpdateUserDetails");

            // Only non-null fields are copied. An empty string is not null, so it overwrites the
            // value and clears it.
            if (entity.EmailAddress != null)
            {
                user.Email = entity.EmailAddress;
                userIsDirty = true;
            }

            if (entity.Name != null)
            {
                user.Name = entity.Name;
                userIsDirty = true;
            }

            if (entity.Notes != null)
            {
                user.Notes = entity.Notes;
                userIsDirty = true;
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "CreateUser", "UpdateUserDetails");
        }

        /// <summary>
        /// Creates a new user and then updates the aggregates with the SPUser object
        /// </summary>
        private SPUser CreateNewUser(UserInfo entity)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "CreateUser", "CreateNewUser");

            Trace.TraceInfo("UserInfo '{0}' doesn't exist. - adding", entity.LoginName);

            SPUser newUser;
            try
            {
                // Create it 
                TargetWeb.SiteUsers.Add(entity.LoginName, entity.EmailAddress, entity.Name, entity.Notes);

                // Return it too
                newUser = TargetWeb.AllUsers[entity.LoginName];
            }
            catch (Exception)
            {
                // The failure is traced with the login name and then rethrown unchanged.
                TraceHelper.TraceError(TraceSwitch, "CreateUser", "Unable to create this new user : '{0}'", entity.LoginName);
                throw;
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "CreateUser", "CreateNewUser");
            return newUser;
        }


        /// <summary>
        /// Make User a "Site" Admin if required
        /// </summary>
        private void MakeAdmin(UserInfo entity, string currentUser, SPUser user)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "CreateUser", "MakeAdmin");

            // Null leaves the admin flag untouched and does not mark the user dirty. IsValid
            // normally turns null into false before this runs.
            if (entity.MakeAdmin == null)
                return;

            if (entity.MakeAdmin.Value)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "AddSiteAdmins", "Adding Admin privileges to User '{0}'.", currentUser);
                user.IsSiteAdmin = true;
            }
            else
            {
                TraceHelper.TraceVerbose(TraceSwitch, "AddSiteAdmins", "Removing Admin privileges from User '{0}'.", currentUser);
                user.IsSiteAdmin = false;
            }
            userIsDirty = true;
            TraceHelper.TraceMethodEnd(TraceSwitch, "CreateUser", "MakeAdmin");
        }


        /// <summary>
        /// Undos the Action
        /// </summary>
        /// <returns>Process Status</returns>
        protected override ProcessStatus UndoAction(SafContext context, UserInfo entity)
        {
            // Get the old stuff :)
            var oldEntity = GetProperty<UserInfo>(TargetWeb, GetUniqueKey(entity));
            // With no saved record, the user is taken as one that Do created, so it is removed if
            // present.
            if (oldEntity == null)
            {
                // So this user is probably new - delete it
                if (TargetWeb.AllUsers[entity.LoginName] != null)
                    TargetWeb.AllUsers.Remove(entity.LoginName);
            }
            else
            {
                // Put back old record
                ProcessUser(oldEntity, ProcessMode.Undo, context);
            }

            // Cleanup
            DeleteProperty(TargetWeb, GetUniqueKey(entity)); 
            
            // Undo reports Success whether it restored the user, removed it or found nothing to
            // do.
            return ProcessStatus.Success;
        }

        /// <summary>
        /// Checks the entity object is valid
        /// </summary>
        /// <returns>true if the object is valid otherwise false</returns>
        protected override bool IsValid(SafContext context, UserInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            // LoginName and Name must be present. A null MakeAdmin is set to false, so Do on an
            // existing site admin with no flag given removes that admin right.
            var originalErrorCount = errors.Count;
            ValidateStringForNull(entity.LoginName, "UserInfo.LoginName", ref errors);
            ValidateStringForNull(entity.Name, "UserInfo.Name", ref errors);

            if (entity.MakeAdmin == null) entity.MakeAdmin = false;
            return errors.Count == originalErrorCount;
        }
    }
}
