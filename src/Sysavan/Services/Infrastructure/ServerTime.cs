/*
 * Keeps one shared tick offset between server and local clock, so that now reads as server time.
 * Until the internal setter runs, now equals DateTime.Now.
 */
using System;

namespace Sysavan.Services.Infrastructure
{
    public static class ServerTime
    {
        private static long differenceTicks = 0;

        public static DateTime now
        {
            get => DateTime.Now.AddTicks(differenceTicks);
            internal set
            {
                // Example: setting 10:00:05 while the local clock reads 10:00:00 stores 5 seconds
                // (50,000,000 ticks). A later local 10:30:00 then reads as 10:30:05.
                differenceTicks = (value - DateTime.Now).Ticks;
            }
        }
    }
}
