/*
 * Wraps the Office Server search administration objects for a shared services site. Each operation
 * first turns an SPWeb or URL into a SearchContext through GetSearchContext, then builds a
 * Content, Scopes or Schema object over it to read or change content sources, scopes, scope rules
 * and categories. Creation methods look for an existing item by name first: content sources and
 * scopes that already exist are returned, while an existing category yields null. Each public
 * method brackets its work with start and end traces on the inherited TraceSwitch.
 */
using System;
using System.Collections.Generic;
using Lorsafen.Utils;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.Office.Server.Search;
using Microsoft.Office.Server.Search.Administration;

namespace Lorsafen.SharePoint.Wss.Columns
{
	public class SearchHelper : Lorsafen.SharePoint.Moss.MossHelperBase
	{
		/// <summary>
		/// Returns null, with a warning trace, when no content source has this name.
		/// </summary>
		public static ContentSource GetContentSource(SPWeb sspWeb, string contentSourceName)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "GetContentSource");

			ContentSource contentSource = null;
			SearchContext context = GetSearchContext(sspWeb);

			Content cont = new Content(context);

			if (cont.ContentSources.Exists(contentSourceName))
			{
				contentSource = cont.ContentSources[contentSourceName];
			}
			else
			{
				TraceHelper.TraceWarning(TraceSwitch, "SearchHelper", "ContentSource : {0} doesn't exist.", contentSourceName);
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "GetContentSource");
			return contentSource;
		}

		/// <summary>
		/// Validates the web, then delegates to the SearchContext overload. An exception while
		/// getting the context is not caught here and reaches the caller; only failures after that
		/// point become a false result.
		/// </summary>
		public static bool AddContentSource(SPWeb sspWeb, Type contentSourceType, string contentSourceName, List<string> startAddresses, Schedule incrementalCrawlSchedule, Schedule fullCrawlSchedule)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "AddContentSource");
			bool ret = false;

			ValidationHelper.VerifyObjectArgument(sspWeb, "sspWeb");
			SearchContext context = GetSearchContext(sspWeb);
			ret = AddContentSource(context, contentSourceType, contentSourceName, startAddresses, incrementalCrawlSchedule, fullCrawlSchedule);

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "AddContentSource");
			return ret;
		}

		/// <summary>
		/// Creates or fetches the named content source, then overwrites its start addresses and
		/// both crawl schedules. Any exception in either step is traced and reported as false
		/// instead of being thrown, so a false result does not tell whether the source was created
		/// before the failure.
		/// </summary>
		public static bool AddContentSource(SearchContext searchContext, Type contentSourceType, string contentSourceName, List<string> startAddresses, Schedule incrementalCrawlSchedule, Schedule fullCrawlSchedule)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "AddContentSource");
			bool ret = false;

			try
			{
				ContentSource contentSource = AddContentSource(searchContext, contentSourceType, contentSourceName);
				contentSource = UpdateContentSource(contentSource, startAddresses, incrementalCrawlSchedule, fullCrawlSchedule);
				ret = true;
			}
			catch (Exception ex)
			{
				ret = false;
				TraceHelper.TraceException(TraceSwitch, "SearchHelper", "AddContentSource", ex);
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "AddContentSource");
			return ret;
		}

		/// <summary>
		/// When a source with this name already exists, it is returned as it is with a warning,
		/// even if it is not of the type given in contentSourceType.
		/// </summary>
		public static ContentSource AddContentSource(SearchContext searchContext, Type contentSourceType, string contentSourceName)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "AddContentSource");

			ContentSource contentSource = null;
			Content content = new Content(searchContext);

			if (!content.ContentSources.Exists(contentSourceName))
			{
				TraceHelper.TraceVerbose(TraceSwitch, "SearchHelper", "Creating a new Content source :{0}", contentSourceName);
				contentSource = content.ContentSources.Create(contentSourceType, contentSourceName);
			}
			else
			{
				TraceHelper.TraceWarning(TraceSwitch, "SearchHelper", "The Content source : {0} already exist.", contentSourceName);
				contentSource = content.ContentSources[contentSourceName];
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "AddContentSource");
			return contentSource;
		}

		/// <summary>
		/// Replaces rather than appends the start addresses. The list is cleared and each string is
		/// parsed into a Uri, so a relative or malformed address makes the Uri constructor throw
		/// before Update runs. A null list throws when it is enumerated, after the clear. The
		/// schedules are assigned as given.
		/// </summary>
		public static ContentSource UpdateContentSource(ContentSource contentSource, List<string> startAddresses, Schedule incrementalCrawlSchedule, Schedule fullCrawlSchedule)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "UpdateContentSource");

			ValidationHelper.VerifyObjectArgument(contentSource, "contentSource");

			contentSource.StartAddresses.Clear();

			foreach (string address in startAddresses)
			{
				contentSource.StartAddresses.Add(new Uri(address));
			}

			contentSource.IncrementalCrawlSchedule = incrementalCrawlSchedule;
			contentSource.FullCrawlSchedule = fullCrawlSchedule;

			contentSource.Update();

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "UpdateContentSource");
			return contentSource;
		}

		/// <summary>
		/// Sets the directory-following flag and the page and site enumeration depths, then saves
		/// them with Update; the depths are passed through without any range check.
		/// </summary>
		public static CustomContentSource UpdateCustomContentSource(CustomContentSource customContentSource, bool followDirectories, int maxPageEnumerationDepth, int maxSiteEnumerationDepth)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "UpdateCustomContentSource");

			ValidationHelper.VerifyObjectArgument(customContentSource, "customContentSource");

			customContentSource.FollowDirectories = followDirectories;
			customContentSource.MaxPageEnumerationDepth = maxPageEnumerationDepth;
			customContentSource.MaxSiteEnumerationDepth = maxSiteEnumerationDepth;

			customContentSource.Update();

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "UpdateCustomContentSource");
			return customContentSource;
		}

		public static HierarchicalContentSource UpdateHierarchicalContentSource(HierarchicalContentSource hierarchicalContentSource, bool followDirectories)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "UpdateHierarchicalContentSource");

			ValidationHelper.VerifyObjectArgument(hierarchicalContentSource, "hierarchicalContentSource");

			hierarchicalContentSource.FollowDirectories = followDirectories;
			hierarchicalContentSource.Update();

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "UpdateHierarchicalContentSource");
			return hierarchicalContentSource;
		}

		/// <summary>
		/// Opens its own SPSite for the URL and disposes it when the using block ends; the
		/// SearchContext is obtained from it before that.
		/// </summary>
		public static SearchContext GetSearchContext(string sspUrl)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "GetSearchContext");
			TraceHelper.TraceVerbose(TraceSwitch, "SearchHelper", "Getting the search context for the SSP: {0}", sspUrl);
			SearchContext ret = null;

			using (SPSite site = new SPSite(sspUrl))
			{
				ret = SearchContext.GetContext(site);
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "GetSearchContext");
			return ret;
		}

		public static Scopes GetSearchScopes(SPWeb sspWeb)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "GetSearchScopes");

			SearchContext searchContext = GetSearchContext(sspWeb);
			Scopes scopes = new Scopes(searchContext);

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "GetSearchScopes");
			return scopes;
		}

		/// <summary>
		/// Takes the context from the web's own Site, which belongs to the caller's web and is not
		/// disposed here. The trace argument reads spWeb.Url before GetContext runs, so a null web
		/// throws a NullReferenceException at that point.
		/// </summary>
		public static SearchContext GetSearchContext(SPWeb spWeb)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "GetSearchContext");
			TraceHelper.TraceVerbose(TraceSwitch, "SearchHelper", "Getting the search context for the SSP: {0}", spWeb.Url);
			SearchContext ret = null;

			ret = SearchContext.GetContext(spWeb.Site);

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "GetSearchContext");
			return ret;
		}

		/// <summary>
		/// Starts a full crawl. When asked to wait, it polls CrawlStatus once a second until it
		/// reads Idle or until 60 × minutesToWait polls have run; for minutesToWait = 5 that is 300
		/// checks, about five minutes plus the polling time. A minutesToWait of zero or less skips
		/// the loop. The method returns the same way whether or not the crawl finished.
		/// </summary>
		public static void ContentSourceStartFullCrawl(ContentSource contentSource, bool waitUntilItFinishCrawling, int minutesToWait)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "ContentSourceStartFullCrawl");

			contentSource.StartFullCrawl();

			if (waitUntilItFinishCrawling)
			{
				for (int i = 0; i < 60 * minutesToWait; i++)
				{
					if (contentSource.CrawlStatus == CrawlStatus.Idle)
						break;
					else
					{
						System.Threading.Thread.Sleep(1000);
					}
				}
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "ContentSourceStartFullCrawl");
		}

		public static Scope CreateSearchScope(SPWeb sspWeb, string scopeName, string scopeDescription, Uri owningSiteUrl, bool displayInAdminUI, string alternateResultsPage, ScopeCompilationType scopeCompilationType)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "CreateSearchScope");

			ValidationHelper.VerifyObjectArgument(sspWeb, "sspWeb");
			ValidationHelper.VerifyStringArgument(scopeName, "scopeName");

			Scopes scopes = GetSearchScopes(sspWeb);

			Scope scope = null;

			// Existence is detected by catching ScopeNotFoundException from GetSharedScope, or from
			// GetScope for a scope of an owning site. An existing scope is returned as is, and its
			// description, display flag, results page and compilation type are not updated to the
			// values passed in.
			try
			{
				scope = owningSiteUrl == null ? scopes.GetSharedScope(scopeName) : scopes.GetScope(owningSiteUrl, scopeName);
				TraceHelper.TraceWarning(TraceSwitch, "SearchHelper", "Scope : {0} already exist.", scopeName);
			}
			catch (Microsoft.Office.Server.Search.Query.ScopeNotFoundException)
			{
				TraceHelper.TraceVerbose(TraceSwitch, "SearchHelper", "Creating Scope: {0}.", scopeName);
				// The scope is owned by owningSiteUrl; a null one makes a shared scope.
				scope = scopes.AllScopes.Create(scopeName, scopeDescription, owningSiteUrl, displayInAdminUI, alternateResultsPage, scopeCompilationType);
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "CreateSearchScope");
			return scope;
		}

		/// <summary>
		/// Copies every rule into a separate list and deletes from that list, so the deletions do
		/// not change scope.Rules while it is being enumerated. A scope without rules is left
		/// unchanged.
		/// </summary>
		public static void DeleteScopeRules(Scope scope)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "DeleteScopeRules");

			ValidationHelper.VerifyObjectArgument(scope, "scope");

			List<ScopeRule> listToRemove = new List<ScopeRule>();

			foreach (ScopeRule rule in scope.Rules)
			{
				listToRemove.Add(rule);
			}

			foreach (ScopeRule ruleToRemove in listToRemove)
			{
				ruleToRemove.Delete();
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "DeleteScopeRules");
		}

		/// <summary>
		/// Builds one rule of the given type on scope.Rules and returns it, or returns null. Only
		/// the arguments for that type are used: propertyName and propertyValue for PropertyQuery,
		/// and uriRuleType and matchingString for Url. AllContent uses none of them and also
		/// ignores filterBehaviour. searchContext is checked up front, although only the
		/// PropertyQuery case uses it.
		/// </summary>
		public static ScopeRule AddScopeRule(SearchContext searchContext, Scope scope, ScopeRuleType ruleType, ScopeRuleFilterBehavior filterBehaviour, UrlScopeRuleType uriRuleType, string propertyName, string propertyValue, string matchingString)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "AddScopeRule");

			ValidationHelper.VerifyObjectArgument(searchContext, "searchContext");

			ScopeRule rule = null;
			ScopeRuleCollection ruleCollection = scope.Rules;

			switch (ruleType)
			{
				case ScopeRuleType.AllContent:
					rule = ruleCollection.CreateAllContentRule();
					break;
				case ScopeRuleType.PropertyQuery:
					Schema schema = new Schema(searchContext);
					ValidationHelper.VerifyStringArgument(propertyName, "propertyName");
					ValidationHelper.VerifyStringArgument(propertyValue, "propertyValue");

					// The property must be a managed property in the search schema. If it is not,
					// an error is traced and null is returned instead of an exception being
					// thrown.
					if (!schema.AllManagedProperties.Contains(propertyName))
					{
						TraceHelper.TraceError(TraceSwitch, "SearchHelper", "Unable to find managed property: {0}", propertyName);
					}
					else
					{
						rule = ruleCollection.CreatePropertyQueryRule(filterBehaviour, schema.AllManagedProperties[propertyName], propertyValue);
					}
					break;
				case ScopeRuleType.Url:
					ValidationHelper.VerifyStringArgument(matchingString, "matchingString");
					rule = ruleCollection.CreateUrlRule(filterBehaviour, uriRuleType, matchingString);
					break;
				// Any other rule type is only traced, and null is returned.
				default:
					TraceHelper.TraceError(TraceSwitch, "SearchHelper", "Unknown Scope rule type :{0}", ruleType);
					break;
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "AddScopeRule");
			return rule;
		}

		/// <summary>
		/// Returns a category only when it creates one with the given Guid; when categoryName
		/// already exists it returns null, not the existing category. Because the existence check
		/// traces a warning for a missing category, the normal creation path logs a "doesn't exist"
		/// warning first.
		/// </summary>
		public static Category CreateSearchCategory(SPWeb sspWeb, string categoryName, Guid categoryGuid)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "CreateSearchCategory");

			ValidationHelper.VerifyObjectArgument(sspWeb, "sspWeb");

			Category retCategory = null;
			Schema schema = GetSearchSchema(sspWeb);

			bool exist = IsSearchCategoryExist(schema, categoryName);

			if (!exist)
			{
				retCategory = schema.AllCategories.Create(categoryName, categoryGuid);
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "CreateSearchCategory");
			return retCategory;
		}

		public static Category GetSearchCategory(Schema schema, string categoryName)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "GetSearchCategory");
			ValidationHelper.VerifyObjectArgument(schema, "schema");

			Category retCategory = null;
			bool exist = IsSearchCategoryExist(schema, categoryName);

			if (exist)
			{
				retCategory = schema.AllCategories[categoryName];
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "GetSearchCategory");
			return retCategory;
		}

		/// <summary>
		/// Tests the schema's AllCategories by name. Both GetSearchCategory and
		/// CreateSearchCategory rely on this check, so a lookup of a missing category also logs
		/// this warning.
		/// </summary>
		public static bool IsSearchCategoryExist(Schema schema, string categoryName)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "IsSearchCategoryExist");
			ValidationHelper.VerifyObjectArgument(schema, "schema");

			bool retVal = false;

			if (schema != null)
			{
				if (schema.AllCategories.Contains(categoryName))
				{
					retVal = true;
				}
				else
				{
					TraceHelper.TraceWarning(TraceSwitch, "SearchHelper", "Category : {0} doesn't exist.", categoryName);
				}
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "IsSearchCategoryExist");
			return retVal;
		}

		public static Schema GetSearchSchema(SPWeb sspWeb)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SearchHelper", "GetSearchSchema");

			ValidationHelper.VerifyObjectArgument(sspWeb, "sspWeb");

			SearchContext searchContext = GetSearchContext(sspWeb);
			Schema schema = new Schema(searchContext);

			TraceHelper.TraceMethodEnd(TraceSwitch, "SearchHelper", "GetSearchSchema");
			return schema;
		}
	}
}
