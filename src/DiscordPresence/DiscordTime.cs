/*
 * Works with Unix timestamps in whole seconds: TimeNow counts seconds since the Unix epoch in UTC,
 * and the helpers shift a timestamp by seconds, minutes and hours, with -1 meaning now.
 */
using System;

namespace DiscordPresence
{
    public static class DiscordTime
    {
        public static long TimeNow()
        {
            DateTime Jan1st1970 = new DateTime
            (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // The cast drops fractional seconds, so the result is whole seconds.
            return (long)(DateTime.UtcNow - Jan1st1970).TotalSeconds;
        }

        [Obsolete("AddTime (ref) is deprecated. Use regular add time method instead.")]
        public static long AddTime(ref long time ,int seconds, int minutes = 0, int hours = 0)
        {
            time += seconds;
            time += minutes * 60;
            time += hours * 3600;

            // The result goes back through the ref parameter; the return value carries nothing.
            return 0;
        }

        public static long AddTime(long time = -1, int seconds = 0, int minutes = 0, int hours = 0)
        {
            // Because -1 means now, a real timestamp of -1 cannot be passed in. Example:
            // AddTime(seconds: 30, minutes: 2) gives now + 150.
            if (time == -1) time = TimeNow();
            time += seconds;
            time += minutes * 60;
            time += hours * 3600;

            return time;
        }

        public static long SubtractTime(long time = -1, int seconds = 0, int minutes = 0, int hours = 0)
        {
            if (time == -1) time = TimeNow();
            time -= seconds;
            time -= minutes * 60;
            time -= hours * 3600;
            
            return time;
        }
    }
}
