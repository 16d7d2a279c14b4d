/*
 * Converts a DateTime to milliseconds since the Unix epoch in UTC, the count JavaScript dates use.
 */
namespace ChatShopeeCoId
{
    public static class DateTimeJavaScript
    {
        private static readonly long DatetimeMinTimeTicks;

        public static long ToJavaScriptMilliseconds(this DateTime dt)
        {
            // A tick is 100 ns, so dividing by 10000 gives milliseconds, e.g. 1970-01-01 00:00:01
            // UTC is 10,000,000 ticks past the epoch, which gives 1000.
            return (dt.ToUniversalTime().Ticks - DatetimeMinTimeTicks) / 10000;
        }

        static DateTimeJavaScript()
        {
            DatetimeMinTimeTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        }
    }
}
