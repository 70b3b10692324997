/*
 * Carries the settings of a crawl schedule as a serializable object: a start date, a start time,
 * repeat values, a description, a schedule kind string, and the day, week and month fields that
 * various schedule kinds use. Each property only stores or returns its field, with no validation
 * and no link between fields.
 */
using System;
namespace Lorsafen.Saf.Actions.Moss.Entities {
	/// <summary>
	/// Serialisable class to represent a schedule for full or incremental content source crawl
	/// </summary>
	[Serializable()]
	public class ScheduleInfo : Lorsafen.Saf.Engine.WSSEntityBase{
		#region Members
		/// <summary>
		/// The start date is kept as three separate ints rather than a DateTime, so nothing checks
		/// that it is a real date: BeginMonth 2 with BeginDay 30 is stored as given.
		/// </summary>
		int	beginYear;
		int	beginMonth;
		int	beginDay;
		int	repeatDuration;
		int	repeatInterval;
		int	startHour;
		int	startMinute;
		string	description;
	/// <summary>
	/// Nothing here ties ScheduleType to the fields below, and any int field never set reads as 0,
	/// the same as an explicit 0.
	/// </summary>
	string	scheduleType;
	int	daysInterval;
	int	daysOfWeek;
	int	weeksInterval;
	int	daysOfMonth;
	int	monthsOfYear;
	int	weeksOfMonth;

		#endregion

		#region Accessor
		public int BeginYear {
			get{
				return beginYear;
			}
			set{
				beginYear = value;
			}
		}

		public int BeginMonth {
			get{
				return beginMonth;
			}
			set{
				beginMonth = value;
			}
		}
		public int BeginDay {
			get{
				return beginDay;
			}
			set{
				beginDay = value;
			}
		}
		public int RepeatDuration {
			get{
				return repeatDuration;
			}
			set{
				repeatDuration = value;
			}
		}
		public int RepeatInterval {
			get{
				return repeatInterval;
			}
			set{
				repeatInterval = value;
			}
		}
		public int StartHour {
			get{
				return startHour;
			}
			set{
				startHour = value;
			}
		}
		public int StartMinute {
			get{
				return startMinute;
			}
			set{
				startMinute = value;
			}
		}
		public string Description {
			get{
				return description;
			}
			set{
				description = value;
			}
		}
		public string ScheduleType {
			get{
				return scheduleType;
			}
			set{
				scheduleType = value;
			}
		}
		public int DaysInterval {
			get{
				return daysInterval;
			}
			set{
				daysInterval = value;
			}
		}
		public int DaysOfWeek {
			get{
				return daysOfWeek;
			}
			set{
				daysOfWeek = value;
			}
		}
		public int WeeksInterval {
			get{
				return weeksInterval;
			}
			set{
				weeksInterval = value;
			}
		}
		public int DaysOfMonth {
			get{
				return daysOfMonth;
			}
			set{
				daysOfMonth = value;
			}
		}
		public int MonthsOfYear {
			get{
				return monthsOfYear;
			}
			set{
				monthsOfYear = value;
			}
		}
		public int WeeksOfMonth {
			get{
				return weeksOfMonth;
			}
			set{
				weeksOfMonth = value;
			}
		}

		#endregion
	}
}
