using System;
using System.Globalization;

namespace ZallaFen
{
    /// <summary>Date helpers: day and month names, weeks, ends of days, working days.</summary>
    public static class DateTimeUtilities
    {
        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        /// <summary>The date with the current time of day.</summary>
        public static DateTime AddTimeToDate(DateTime date)
        {
            return date.Date + DateTime.Now.TimeOfDay;
        }

        /// <summary>The last moment of the date's day.</summary>
        public static DateTime EndOfDay(DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        /// <summary>The German name of the date's weekday.</summary>
        public static string Dayname(DateTime date)
        {
            return German.DateTimeFormat.GetDayName(date.DayOfWeek);
        }

        /// <summary>The German name of the month 1–12.</summary>
        public static string Monthname(int month)
        {
            return German.DateTimeFormat.GetMonthName(month);
        }

        /// <summary>The ISO 8601 week of the date.</summary>
        public static int Week(DateTime date)
        {
            DayOfWeek day = German.Calendar.GetDayOfWeek(date);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday) date = date.AddDays(3);
            return German.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>The Monday of the ISO 8601 week of the year.</summary>
        public static DateTime FirstDayOfWeek(int year, int week)
        {
            DateTime jan4 = new DateTime(year, 1, 4);
            int offset = ((int)jan4.DayOfWeek + 6) % 7;
            return jan4.AddDays(-offset).AddDays(7 * (week - 1));
        }

        /// <summary>The working day (Monday to Friday) before the date.</summary>
        public static DateTime PreviousWorkDay(DateTime date)
        {
            DateTime d = date.Date.AddDays(-1);
            while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) d = d.AddDays(-1);
            return d;
        }

        /// <summary>A short German remark on the date against today: "heute", "morgen", "gestern", "in 3 Tagen", "vor 3 Tagen".</summary>
        public static string DateComment(DateTime date)
        {
            int days = (int)(date.Date - DateTime.Today).TotalDays;
            switch (days)
            {
                case 0: return "heute";
                case 1: return "morgen";
                case -1: return "gestern";
                default: return days > 0 ? "in " + days + " Tagen" : "vor " + (-days) + " Tagen";
            }
        }
    }
}
