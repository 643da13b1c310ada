/*
 * Logging contract: WriteLine takes a description, caller details and an optional elapsed time,
 * and PublishLog takes a required elapsed time.
 */
using System.Runtime.CompilerServices;

namespace SchoolApp.Base.RestService
{
    public interface ICustomDebugger
    {
        /// <summary>
        /// When className or methodName is omitted, the compiler fills it in through
        /// CallerMemberName.
        /// </summary>
        void WriteLine(string description, [CallerMemberName]string className = null, [CallerMemberName]string methodName = null, long? milisecondsElapsed = null);
        void PublishLog(string eventIdentifier, string action, string description, long milisecondsElapsed);
    }
}
