// Stand-in of the OpenQuant platform's API (OpenQuant.API.dll), written for this project.
using System;

namespace OpenQuant.API
{
    /// <summary>
    /// The platform's clock. The host sets it (in a backtest, to the replayed quote's time); until
    /// then it is the machine's clock.
    /// </summary>
    public static class Clock
    {
        private static DateTime? now;

        public static DateTime Now
        {
            get { return now ?? DateTime.Now; }
            set { now = value; }
        }
    }
}
