using System;
using System.Globalization;

namespace MelmeVio.Time
{
    /// <summary>
    /// The server's clock: the local UTC clock plus the offset measured from the Date header of
    /// the last answer. All dates are UTC; server date strings parse as UTC.
    /// </summary>
    public class ServerTime
    {
        static ServerTime ms_instance;
        public static ServerTime Instance
        {
            get
            {
                if (ms_instance == null)
                {
                    ms_instance = new ServerTime();
                }
                return ms_instance;
            }
        }

        /// <summary>
        /// Server clock minus local clock; zero until the first answer.
        /// </summary>
        TimeSpan offset = TimeSpan.Zero;

        public void SyncWithServerTime(string serverTime)
        {
            DateTime time;
            if (ParseServerTime(serverTime, out time))
            {
                offset = time - DateTime.UtcNow;
            }
        }

        public DateTime GetServerTime()
        {
            return DateTime.UtcNow + offset;
        }

        /// <summary>
        /// Whole seconds from date to now: negative while date is in the future. Clamped to the int
        /// range, so DateTime.MinValue reads as long past.
        /// </summary>
        public int GetSecondsSince(DateTime date)
        {
            double seconds = (GetServerTime() - date).TotalSeconds;
            return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, seconds));
        }

        public bool IsInThePast(DateTime date)
        {
            return date <= GetServerTime();
        }

        public DateTime GetDateInFuture(TimeSpan span)
        {
            return GetServerTime() + span;
        }

        public bool IsInRange(DateTime start, DateTime end)
        {
            DateTime now = GetServerTime();
            return start <= now && now <= end;
        }

        /// <summary>
        /// Reads the server's date strings ("2024-05-01 10:00:00", ISO 8601 or an HTTP date) as UTC.
        /// False, with DateTime.MinValue, for null or anything else.
        /// </summary>
        public static bool ParseServerTime(string text, out DateTime result)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result);
        }
    }
}
