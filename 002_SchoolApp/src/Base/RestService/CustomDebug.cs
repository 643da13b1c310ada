namespace SchoolApp.Base.RestService
{
    /// <summary>
    /// This class forwards debug output to a custom debugger, only while one is set
    /// </summary>
    public static class CustomDebug
    {
        /// <summary>
        /// Static, so one debugger set here serves the whole app until StopCustomDebugging clears
        /// it.
        /// </summary>
        private static ICustomDebugger Debugger { get; set; }

        public static void StartCustomDebugging(ICustomDebugger debugger)
        {
            Debugger = debugger;
        }

        public static void StopCustomDebugging()
        {
            Debugger = null;
        }

        /// <summary>
        /// Writes the text through the custom debugger only if one is set
        /// </summary>
        public static void WriteLine(string description, string className = default(string), string methodName = default(string), long? milisecondsElapsed = default(long?))
        {
            if(Debugger == null)
            {
                return;
            }

            Debugger.WriteLine(description, className, methodName, milisecondsElapsed);
        }

        public static void PublishLog(string eventIdentifier, string action, string description, long milisecondsElapsed)
        {
            if (Debugger == null)
            {
                return;
            }

            Debugger.PublishLog(eventIdentifier, action, description, milisecondsElapsed);
        }
    }
}
