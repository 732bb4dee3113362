/*
 * Keeps a game clock that is set from a server time and advanced every frame. Reinit sets both the
 * millisecond TimeStamp and the local DateTime Now from a millisecond count since the Unix epoch.
 * Update moves both forward by the deltaTime that Engine passes once per frame. Static and
 * instance helpers turn such millisecond values into dates, remaining time and hh:mm:ss text.
 */
using System;

namespace Britero.Core
{
    public class Watch
    {
        static Watch()
        {
            Instance = new Watch();
        }

        private Watch()
        {
            TimeStamp = 0;
            // Until Reinit runs, Now is the epoch in local time and TimeStamp is 0.
            Now = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        }

        public static Watch Instance { get; private set; }

        public DateTime Now { get; private set; }

        public long TimeStamp { get; private set; }

        private double pendingMilliseconds;

        public void Reinit(long serverTime)
        {
            TimeStamp = serverTime;
            pendingMilliseconds = 0;

            Now = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            Now = Now.AddMilliseconds(serverTime);
        }

        public void Update(float deltaTime)
        {
            // Fractions below one millisecond are carried over to the next frame.
            pendingMilliseconds += deltaTime * 1000.0;
            // With deltaTime 0.015625, 15.625 ms gives 15 to TimeStamp and keeps 0.625. On the
            // next such frame 16.25 gives 16 and keeps 0.25.
            long wholeMilliseconds = (long)pendingMilliseconds;
            pendingMilliseconds -= wholeMilliseconds;
            TimeStamp += wholeMilliseconds;
            // Now advances by the raw seconds rather than whole milliseconds, so Now and TimeStamp
            // can drift apart by less than a millisecond.
            Now = Now.AddSeconds(deltaTime);
        }

        public static System.DateTime LongToDateTime(long time)
        {
            System.DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            dt = dt.AddMilliseconds(time);

            return dt;
        }

        // futureTime is milliseconds form 1970/1/1/00:00:00
        public long GetRemainingTime(long futureTime)
        {
            // Both values are milliseconds, so the result is milliseconds despite the variable
            // name, and a time already passed gives 0.
            long leftSeconds = futureTime - TimeStamp;
            if (leftSeconds < 0)
            {
                leftSeconds = 0;
            }

            return leftSeconds;
        }

        public string GetFormattedTime(long time)
        {
            // The input is milliseconds: 3725000 becomes 3725 s and formats as 01:02:05. Hours do
            // not wrap, so 90000000 gives 25:00:00.
            time /= 1000;

            long hour = time / (1 * 60 * 60);
            time %= (1 * 60 * 60);
            long min = time / (1 * 60);
            long sec = time % (1 * 60);

            return string.Format("{0:d2}:{1:d2}:{2:d2}", hour, min, sec);
        }
    }
}
