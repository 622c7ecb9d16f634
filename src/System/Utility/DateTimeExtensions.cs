/*
 * Uses the month's real day count, so a leap February ends on the 29th, and the time of day
 * becomes midnight.
 */
using System;

namespace Game.System.Utility
{
	public static class DateTimeExtensions
	{
		/// <summary>
		/// その月の末日
		/// </summary>
		public static DateTime EndOfMonth(this DateTime date)
		{
			return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
		}
	}
}
