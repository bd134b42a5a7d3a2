/*
 * Carries one message that cannot change after it is built: the constructor sets every field and
 * the setters are private.
 */
using System;

namespace DrameTro.OQ.Share
{
    /// <summary>
    /// A message a strategy puts on SharedData.ErrorMsgQueue.
    /// </summary>
    public class ErrorMessage
    {
        /// <summary>
        /// Nothing is checked here; null strings are stored as they come.
        /// </summary>
        public ErrorMessage(DateTime time, int accountID, string engineID, string strategyName, string source, ErrorLevelType errorLevel, string message)
        {
            Time = time;
            AccountID = accountID;
            EngineID = engineID;
            StrategyName = strategyName;
            Source = source;
            ErrorLevel = errorLevel;
            Message = message;
        }

        public DateTime Time { get; private set; }

        public int AccountID { get; private set; }

        public string EngineID { get; private set; }

        public string StrategyName { get; private set; }

        public string Source { get; private set; }

        public ErrorLevelType ErrorLevel { get; private set; }

        public string Message { get; private set; }

        public override string ToString()
        {
            // The level follows the bracketed account ID, and the time is formatted to the second;
            // a null string field prints as empty.
            return string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2} {3} {4} {5}: {6}",
                Time, AccountID, ErrorLevel, EngineID, StrategyName, Source, Message);
        }
    }
}
