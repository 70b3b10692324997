namespace Lorsafen.SharePoint.Wss.Security
{
	using System;
	using System.Diagnostics;

	using Microsoft.SharePoint;

	using Lorsafen.SharePoint.Wss.Exceptions;
	using Lorsafen.Utils;
	
	/// <summary>	/// Provides helper methods for manipulating Sharepoint Security objects.
	/// </summary>
	public class SecurityHelper : WssHelperBase
	{
		/// <summary>
		/// Adds a group to  a e2007 web
		/// </summary>
		/// <param name="siteOwner">The site owner or other Administrator</param>
		/// <param name="defaultUser">The default user of the group</param>
		/// <param name="web">The web to add the group to</param>
		/// <param name="overwrite"></param>
		/// <param name="groupName">The group to add</param>
		/// <param name="groupDescription">A description of the group which the WSS UI uses</param>
		public static SPGroup AddGroupToWeb(SPMember siteOwner, SPUser defaultUser, SPWeb web, bool overwrite, string groupName, string groupDescription)
		{			
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","AddGroupToWeb");

			ValidationHelper.VerifyStringArgument (groupName, "groupName");
			ValidationHelper.VerifyObjectArgument (siteOwner, "siteOwner");
			ValidationHelper.VerifyObjectArgument (defaultUser, "defaultUser");
			ValidationHelper.VerifyObjectArgument (web, "web");

			TraceHelper.TraceVerbose(TraceSwitch, "SecurityHelper", "Adding Group to web.  SiteOwner=" + siteOwner.ID + " DefaultUser=" + defaultUser.LoginName +" Web="+web.Url+" Group="+groupName,"AddGroupToWeb");

			try
			{
				//must be before the getGroup
				if (GroupExists(web, groupName))
				{
					if (overwrite)
					{
						// With overwrite set, the existing group is deleted and then created again
						// below, so its current members and role assignments do not carry over to
						// the new group.
						RemoveGroup(web, groupName);
					}
					else
					{
						// Without overwrite, the existing group is returned as it is and the
						// owner, default user and description passed in are not applied to it.
						return web.SiteGroups[groupName];	
					}
				}

				web.SiteGroups.Add(groupName, siteOwner, defaultUser, groupDescription);
				web.Update();						
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","AddGroupToWeb");
				return web.SiteGroups[groupName];
			}
			catch(Exception ex)
			{
				// Any failure while adding or fetching the group is traced here and reported to
				// the caller only as a null return.
				TraceHelper.TraceWarning(TraceSwitch, "SecurityHelper", "Unable to Add Group to Web.  SiteOwner=" + siteOwner + " DefaultUser=" + defaultUser.LoginName +" Web="+web.Name+" Group="+groupName);
				TraceHelper.TraceException(TraceSwitch,"SecurityHelper", "AddGroupToWeb", ex);
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","AddGroupToWeb");
				return null;
			}
		} //end AddGroupToWeb         		
	
		/// <summary>
		/// Checks if a group exists on a given web/>
		/// </summary>
		/// <param name="web">The web to check</param>
		/// <param name="groupName">The group to look for</param>
		public static bool GroupExists(SPWeb web, string groupName)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","GroupExists");

			ValidationHelper.VerifyObjectArgument (web, "web");
			ValidationHelper.VerifyStringArgument (groupName, "groupName");
			
			try
			{
				TraceHelper.TraceVerbose(TraceSwitch, "SecurityHelper", "Checking Group Exists  Web=" + web.Name + " Group=" + groupName,"CheckIfGroupExists");
				
				// An exception from the SiteGroups indexer is also caught below, so every failure
				// to find the group reads as false.
				if (web.SiteGroups[groupName] != null)
				{
					TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GroupExists");
					return true;
				}
				// A missing group is signalled by throwing, and the catch below turns that into a
				// false return after tracing it.
				throw new GroupNotFoundException("Unable to Determine if Group exists .  Web=" + web.Name + " Group=" + groupName, groupName);
			}
			catch(Exception ex)
			{
				TraceHelper.TraceException(TraceSwitch,"SecurityHelper", "GroupExists", ex);
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GroupExists");
			}
			return false;
		}//end bool GroupExists
		
		/// <summary>
		/// Removes a group from a web if it exists
		/// </summary>
		/// <param name="web">The web to remove the group from</param>
		/// <param name="groupName">The group to delete from the web</param>
		public static void RemoveGroup(SPWeb web, string groupName)
		{			
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","RemoveGroup");

			ValidationHelper.VerifyObjectArgument (web, "web");
			ValidationHelper.VerifyStringArgument (groupName, "groupName");

			TraceHelper.TraceVerbose(TraceSwitch, "SecurityHelper", "Removing Group  Web=" + web.Name + " Group=" + groupName,"RemoveGroup");

			try
			{
				// Removal failures, including a group that is not there, are traced and not passed
				// on, so callers cannot tell whether anything was removed.
				web.SiteGroups.Remove(groupName);
			}
			catch (Exception ex)
			{
				TraceHelper.TraceException(TraceSwitch,"SecurityHelper", "RemoveGroup", ex);			
			}
			finally
			{
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","RemoveGroup");				
			}
		} //end RemoveGroup
		
		/// <summary>
		/// Adds the user to a predefined group in agiven web and location
		/// </summary>
		/// <param name="siteGroup">The group to add the user to</param>
		/// <param name="web">The web the group belongs to</param>
		/// <param name="user">The user to add</param>
		/// <param name="overwrite">Whether to force the addition of a user when they are already added
		/// If false no exception or errors are thrown but the user is still not added</param>
		public static void AddUserToGroup(SPGroup siteGroup, SPWeb web, SPUser user, bool overwrite)
		{			
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","AddUserToGroup");

			ValidationHelper.VerifyObjectArgument (web, "web");			
			ValidationHelper.VerifyObjectArgument (siteGroup, "siteGroup");			
			ValidationHelper.VerifyObjectArgument (user, "user");			
			
			string login = String.Empty;
			string email = String.Empty;
			string name = String.Empty;
			string notes = String.Empty;
			
			try
			{
				// The user's fields are copied first so the add and the trace both use the same
				// values, and the catch handlers see whatever was read before a failure.
				login = user.LoginName;
				email = user.Email;
				name = user.Name;
				notes = user.Notes;			
				
				TraceHelper.TraceVerbose(TraceSwitch, "SecurityHelper", 
					"Adding user.  LoginName=" + login + " Email=" + email + " Name=" + name + " Notes=" + notes 
					,"AddingUser");
			
				//check to see if the user is already added
				bool userIsInGroup = IsUserInGroup(login, siteGroup, web);
				
				// With overwrite set, a user already in the group is removed first and then added
				// back with the values read from the SPUser above.
				if (userIsInGroup)
				{
					if (overwrite)
					{
						RemoveUserFromGroup(siteGroup, web, user);
					}
					else
					{
						// This exception is caught by the first handler below, so a duplicate user
						// without overwrite is traced and the call returns normally, leaving the
						// group unchanged.
						ObjectAlreadyExistsException oaEx = new ObjectAlreadyExistsException();
						oaEx.Object = "Action";
						throw oaEx;
					}
				}
				//add the user (cannot use direct add user as this does not reflect changes immediatly as the it
				//deals with a clone (In actual fact the changes are reflected later, this would supersede any changes)
				siteGroup.AddUser(login, email, name, notes);
			}
			catch (ObjectAlreadyExistsException ex)
			{
				TraceHelper.TraceException(TraceSwitch,"SecurityHelper", "AddUserToGroup", ex);
			}
			catch (Exception ex)
			{
				// Every other failure, including one from the remove-and-re-add path, is traced
				// and then rethrown to the caller.
				TraceHelper.TraceException(TraceSwitch,"SecurityHelper", "AddUserToGroup", ex);			
				throw;
			}
			finally
			{
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","AddUserToGroup");				
			}
		} //end AddUserToGroup
		
		/// <summary>
		/// Retrieves an SPGroup given a web/// </summary>
		/// <param name="groupName">The group to look for on the web</param>
		/// <param name="web">The web to look for this group upon</param>
		public static SPGroup GetGroup(string groupName, SPWeb web)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","GetGroup");

			// Only null is rejected here; an empty name passes and then matches no group.
			ValidationHelper.VerifyObjectArgument (groupName, "groupName");
			ValidationHelper.VerifyObjectArgument (web, "web");
			
			TraceHelper.TraceVerbose(TraceSwitch, "SecurityHelper", "Getting Group.  groupName=" + groupName + " web=" + web.Url);
							
			// The match ignores case because both names are upper-cased, so "Editors" finds a
			// group named "EDITORS"; the first match in collection order wins and null means no
			// match.
			foreach (SPGroup group in web.SiteGroups)
			{
				if (group.Name.ToUpper() == groupName.ToUpper())
				{
					TraceHelper.TraceVerbose(TraceSwitch, "SecurityHelper", "Enumerating Group.  groupName=" + group.Name);
					TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GetGroup");
					return group;
				}			
			}
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GetGroup");
			return null;
		} //end GetGroup
		
		/// <summary>
		/// Removes a user from an SPGroup
		/// </summary>
		/// <param name="siteGroup">The group to remove the user from</param>
		/// <param name="web">The web to remove the user from</param>
		/// <param name="user">The user to remove</param>		
		public static void RemoveUserFromGroup(SPGroup siteGroup, SPWeb web, SPUser user)
		{			
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","RemoveUserFromGroup");

			ValidationHelper.VerifyObjectArgument (web, "web");			
			ValidationHelper.VerifyObjectArgument (siteGroup, "siteGroup");			
			ValidationHelper.VerifyObjectArgument (user, "user");			
			
			string login = String.Empty;
			string email = String.Empty;
			string name = String.Empty;
			string notes = String.Empty;
			
			try
			{
				login = user.LoginName;
				email = user.Email;
				name = user.Name;
				notes = user.Notes;			
				
				TraceHelper.TraceVerbose(TraceSwitch, "SecurityHelper", 
					"Removing user from group.  LoginName=" + login + " Email=" + email + " Name=" + name + " Notes=" + notes 
					,"RemovingUser");
					
				// Failures here are traced with the user's details and then rethrown.
				siteGroup.RemoveUser(user);
			}
			catch (Exception ex)
			{
				TraceHelper.TraceWarning(TraceSwitch,"SecurityHelper", "Unable to remove user.  LoginName={0} Email={1} Name={2} Notes={3}", 
					login, email, name, notes);
				
				TraceHelper.TraceException(TraceSwitch,"SecurityHelper", "RemoveUserFromGroup", ex);							
				throw;
			}
			finally
			{
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","RemoveUserFromGroup");				
			}
		} //end RemoveUserFromGroup

		/// <summary>
		/// Retrieves the specified user from the SPWeb.SiteUsers Collection.
		/// </summary>
		/// <param name="topLevelSite">The <code>SPWeb</code> object for the site that contains the users.</param>
		/// <param name="throwExceptionWhenNotFound">
		/// Whether to throw an exception when the specifed user was not found. NULL is returned when no exception is thrown.
		/// </param>
		/// <param name="user">The user name to retrieve.</param>
		/// <returns>The specified user as a member</returns>
		public static SPMember GetUserAsMember(SPWeb topLevelSite, bool throwExceptionWhenNotFound, string user)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","GetUserAsMember");

			ValidationHelper.VerifyObjectArgument (topLevelSite, "topLeveSite");			
			ValidationHelper.VerifyStringArgument (user, "user");			
			
			TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Getting Action from Sharepoint. Action : " + user + ", Web : " + topLevelSite.Url);
				
			try
			{
				// A member matches when its ToString value equals the requested name, ignoring
				// case; every site user is scanned until the first match.
				foreach(SPMember member in topLevelSite.SiteUsers)
				{
					if (member.ToString().ToUpper() == user.ToUpper() )
						return member;
				}
				
				// When no member matches, the exception thrown here is traced by the handler
				// below and passed on to the caller.
				if (throwExceptionWhenNotFound)
				{
					throw new UserNotFoundException("Cannot locate user in the SPWeb.SiteUsers collection.", user);
				}
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GetUserAsMember");
				return null;
			}
			catch(Exception ex)
			{
				TraceHelper.TraceException(TraceSwitch,"SecurityHelper", "GetUserAsMember", ex);
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GetUserAsMember");				
				if (ex is UserNotFoundException) throw;
			}
			return null;
		} //end GetUserAsMember
		
		/// <summary>
		/// Resolves a user in a group by Login Name
		/// </summary>
		/// <param name="user">The user to resolve</param>
		/// <param name="group">The group to look for the user in</param>
		/// <param name="web">The web to operate upon</param>
		public static bool IsUserInGroup(string user, SPGroup group, SPWeb web)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","IsUserInGroup");

			ValidationHelper.VerifyStringArgument(user, "user");
			ValidationHelper.VerifyObjectArgument (group, "group");			
			ValidationHelper.VerifyObjectArgument (web, "web");			

			try
			{
				TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Is Action In Group.  user={0} web={1} group={2}",user, web.Url, group.Name);
				// The SPUserCollection indexer throws when the login is not in the group, so that
				// case reaches the catch below and also returns false.
				SPUser spUser = group.Users[user];
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","IsUserInGroup");
				
				if (spUser == null)
					return false;
				else
					return true;
			}
			catch(Exception ex)
			{
				// Any failure during the lookup is treated as the user not being in the group.
				TraceHelper.TraceWarning(TraceSwitch,"SecurityHelper","Action not found in group.  user={0} web={1} group={2}",user, web.Url, group.Name);
				TraceHelper.TraceException(TraceSwitch,"SecurityHelper","IsUserInGroup", ex);
				TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","IsUserInGroup");
				return false;
			}
		} //end IsUserInGroup
		
		/// <summary>
		/// Creates an SPRoleDefinition object with the specified permissions and names
		/// </summary>
		/// <param name="name">The name of the SPRoleDefinition.</param>
		/// <param name="desc">The description of the SPRoleDefinition</param>
		/// <param name="perms">The permissions to put on this SPRoleDefinition</param>		
		public static SPRoleDefinition CreateRoleDefinition(string name, string desc, SPBasePermissions perms)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","CreateRoleDefinition");

			ValidationHelper.VerifyStringArgument(name, "name");			

			TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Creating the '{0}' Role Definition.",name);
			// The definition is only built in memory and belongs to no web; a caller must add it
			// to a web's RoleDefinitions collection before it can be used.
			SPRoleDefinition roleDef = new SPRoleDefinition();
			// Permissions are set as given, so SPBasePermissions.EmptyMask yields a role that
			// grants nothing.
			roleDef.BasePermissions = perms;
			roleDef.Name = name;
			roleDef.Description = desc;
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","CreateRoleDefinition");

			return roleDef;
		}
		
		/// <summary>
		/// Breaks the Role Inheritance for a particular object
		/// </summary>
		/// <param name="secureObject">An object that implements the ISecurableObject Inteface</param>
		/// <param name="copyRoleAssignments">Whether to copy the current RoleAssignments to the new object</param>		
		public static void BreakRoleInheritance(ISecurableObject secureObject, bool copyRoleAssignments)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","BreakRoleInheritance");
            
			 ValidationHelper.VerifyObjectArgument(secureObject, "secureObject");
               
			TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Breaking Role Inheritance on a '{0}'.",secureObject.GetType());
			// With copyRoleAssignments false the object starts with no role assignments of its own
			// once inheritance is broken; with true it keeps copies of the assignments it
			// inherited.
			secureObject.BreakRoleInheritance(copyRoleAssignments);
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","BreakRoleInheritance");
		}

		/// <summary>
		/// Checks the security on an object for specified permissions
		/// </summary>
		/// <param name="secureObject">An object that implements the ISecurableObject Inteface</param>
		/// <param name="perms">An SPbasePermissions objecting containing a particular permission set</param>		
		public static void CheckPermissions(ISecurableObject secureObject, SPBasePermissions perms)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","CheckPermissions");
               
			ValidationHelper.VerifyObjectArgument(secureObject, "secureObject");
               
				try
				{
					// This throws when the current user lacks the permissions, and the exception
					// reaches the caller; the finally block only closes the trace.
					secureObject.CheckPermissions(perms);
				}
				finally
				{
					TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","CheckPermissions");
				}
			}		
		
		/// <summary>
		/// Checks whether the current user has a particular set of permissions on a Site item
		/// </summary>
		/// <param name="secureObject">An object that implements the ISecurableObject Inteface</param>
		/// <param name="perms">An SPbasePermissions objecting containing a particular permission set to test against</param>		
		public static bool DoesUserHavePermissions(ISecurableObject secureObject, SPBasePermissions perms)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","DoesUserHavePermissions");
               
			ValidationHelper.VerifyObjectArgument(secureObject, "secureObject");
					
            TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Checking Users Permissions on this type of object '{0}'.",secureObject.GetType());
			// Unlike CheckPermissions, a missing permission is reported as false instead of an
			// exception.
			bool userHasPermissions = secureObject.DoesUserHavePermissions(perms);
			TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Does Action Have Permissions returned : '{0}'.",userHasPermissions);
            
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","DoesUserHavePermissions");
			return userHasPermissions;
		}

		/// <summary>
		/// Returns true if the current securableObject has unique security
		/// </summary>
		/// <param name="secureObject">An object that implements the ISecurableObject Inteface</param>		
		public static bool HasUniqueRoleAssignments(ISecurableObject secureObject)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","HasUniqueRoleAssignments");
               
			ValidationHelper.VerifyObjectArgument(secureObject, "secureObject");
                              		
     		TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Checking for Unique Role Assignments on object : '{0}'.",secureObject.GetType());
			// True means the object's assignments are its own rather than inherited from its
			// parent.
			bool hasUnique = secureObject.HasUniqueRoleAssignments;
			TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","HasUniqueRoleAssignments returned : '{0}'.",hasUnique);
                    
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","HasUniqueRoleAssignments");			
			return hasUnique;
		}
		
		/// <summary>
		/// Gets the Reusable Acl for this object from Sharpeoint.
		/// </summary>
		/// <returns>An SPReusableAcl object</returns>
		/// <param name="secureObject">An object that implements the ISecurableObject Inteface</param>		
		public static SPReusableAcl GetReusableAcl(ISecurableObject secureObject)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","GetReusableAcl");
               
			ValidationHelper.VerifyObjectArgument(secureObject, "secureObject");
               
     		TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Retrieving Reusable Acl on object of FormType : '{0}'.",secureObject.GetType());
			// The trace end is written before the property is read, so an exception thrown while
			// reading it leaves no matching end entry.
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GetReusableAcl");
			return secureObject.ReusableAcl;
        }

		/// <summary>
		/// Gets a list of Permission Levels contained within this object for the current user|User Group
		/// </summary>
		/// <returns>An SPBasePermissions object</returns>
		/// <param name="secureObject">An object that implements the ISecurableObject Inteface</param>		
		public static SPBasePermissions GetEffectiveBasePermissions(ISecurableObject secureObject)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","GetEffectiveBasePermissions");
               
			ValidationHelper.VerifyObjectArgument(secureObject, "secureObject");
               
     		TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Retrieving EffectiveBasePermissions on object of FormType : '{0}'.",secureObject.GetType());
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GetEffectiveBasePermissions");
			return secureObject.EffectiveBasePermissions;
        }

		/// <summary>
		/// Gets all the Permission Levels for the current user on this object
		/// </summary>
		/// <returns>An SPRoleDefinitionBindingCollection object containing all roles assigned to this object</returns>>
		/// <param name="secureObject">An object that implements the ISecurableObject Inteface</param>		
		public static SPRoleDefinitionBindingCollection GetAllRolesForCurrentUser(ISecurableObject secureObject)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","GetAllRolesForCurrentUser");
               
			ValidationHelper.VerifyObjectArgument(secureObject, "secureObject");
               
     		TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Retrieving All Roles for Current Action on object of FormType : '{0}'.",secureObject.GetType());
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GetAllRolesForCurrentUser");
			// The bindings are those of the user running the code, not of any particular user
			// passed in.
			return secureObject.AllRolesForCurrentUser;
        }

		/// <summary>
		/// Gets the roles assigned to this securable object
		/// </summary>
		/// <returns>An SPRoleAssignmentCollection</returns>
		/// <param name="secureObject">An object that implements the ISecurableObject Inteface</param>		
		public static SPRoleAssignmentCollection GetRoleAssignments(ISecurableObject secureObject)
		{
			TraceHelper.TraceMethodStart(TraceSwitch,"SecurityHelper","GetRoleAssignments");
               
			ValidationHelper.VerifyObjectArgument(secureObject, "secureObject");
               
     		TraceHelper.TraceVerbose(TraceSwitch,"SecurityHelper","Retrieving All Roles Assignments on object of FormType : '{0}'.",secureObject.GetType());
			TraceHelper.TraceMethodEnd(TraceSwitch,"SecurityHelper","GetRoleAssignments");
			// The collection returned is the object's live collection, so changes a caller makes
			// through it apply to the object itself.
			return secureObject.RoleAssignments;
        }
	}
    
}
