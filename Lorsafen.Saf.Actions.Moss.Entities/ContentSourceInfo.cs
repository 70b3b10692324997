/*
 * Holds the settings of one search content source as a serializable object: a name and tag, start
 * addresses, full and incremental crawl schedules, crawl depth limits and flags, and the source
 * kind as a string. Every property only reads or writes its field with no checks, except
 * SharePointType, which turns the kind string into the matching search administration class.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Server.Search.Administration;
using Lorsafen.Saf.Actions.Wss.Entities;
namespace Lorsafen.Saf.Actions.Moss.Entities {
	/// <summary>
	/// Serialisable class to represent a content source
	/// </summary>
	[Serializable()]
	public class ContentSourceInfo : Lorsafen.Saf.Engine.WSSEntityBase{
		#region Members

		string	name;
		string	tag;
		/// <summary>
		/// The setter keeps the list reference it is given, so later changes to that list show
		/// through this property; a new instance holds null here until set.
		/// </summary>
		List<string> startAddresses;
		ScheduleInfo	incrementalCrawlScheduleInfo;
		ScheduleInfo	fullCrawlScheduleInfo;
		/// <summary>
		/// Must be the exact, case-sensitive name of one of the seven classes listed in
		/// SharePointType for that property to succeed.
		/// </summary>
		string		contentSourceType;
		int		maxPageEnumerationDepth;
		int		maxSiteEnumerationDepth;
		bool	followDirectories;
		int		sharePointCrawlBehavior;
		#endregion


		#region Accessor

		public string Name {
			get{
				return name;
			}
			set{
				name = value;
			}
		}
		public string Tag {
			get{
				return tag;
			}
			set{
				tag = value;
			}
		}
		public List<string> StartAddresses {
			get{
				return startAddresses;
			}
			set{
				startAddresses = value;
			}
		}
		public ScheduleInfo IncrementalCrawlScheduleInfo {
			get{
				return incrementalCrawlScheduleInfo;
			}
			set{
				incrementalCrawlScheduleInfo = value;
			}
		}
		public ScheduleInfo FullCrawlScheduleInfo {
			get{
				return fullCrawlScheduleInfo;
			}
			set{
				fullCrawlScheduleInfo = value;
			}
		}
		public string ContentSourceType {
			get{
				return contentSourceType;
			}
			set{
				contentSourceType = value;
			}
		}
		public int MaxPageEnumerationDepth {
			get{
				return maxPageEnumerationDepth;
			}
			set{
				maxPageEnumerationDepth = value;
			}
		}
		public int MaxSiteEnumerationDepth {
			get{
				return maxSiteEnumerationDepth;
			}
			set{
				maxSiteEnumerationDepth = value;
			}
		}
		public bool FollowDirectories {
			get{
				return followDirectories;
			}
			set{
				followDirectories = value;
			}
		}
		public int SharePointCrawlBehavior {
			get{
				return sharePointCrawlBehavior;
			}
			set{
				sharePointCrawlBehavior = value;
			}
		}
		/// <summary>
		/// Computed on each read from ContentSourceType and has no setter, so change the string to
		/// change the result.
		/// </summary>
		public Type SharePointType {
			get {
				switch (contentSourceType) {
					case "BusinessDataContentSource":return typeof(BusinessDataContentSource);
					case "CustomContentSource":return typeof(CustomContentSource);
					case "HierarchicalContentSource":return typeof(HierarchicalContentSource);
					case "SharePointContentSource":return typeof(SharePointContentSource);
					case "WebContentSource":return typeof(WebContentSource);
					case "ExchangePublicFolderContentSource":return typeof(ExchangePublicFolderContentSource);
					case "FileShareContentSource":return typeof(FileShareContentSource);
					// Any other string, including null or a different casing such as
					// webContentSource, ends here, and the read throws rather than returning null.
					default : throw new ArgumentException("Unknown type of content source:"+contentSourceType,"contentSource");
				}
			}
		
		}


		#endregion



	}
}
