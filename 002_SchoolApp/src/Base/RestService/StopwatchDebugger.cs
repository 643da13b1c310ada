/*
 * Times a block used in a using statement and reports through CustomDebug. The constructor starts
 * a stopwatch and writes START only if a debugger is attached; Log writes a line with the elapsed
 * milliseconds; Dispose stops the stopwatch, writes END and publishes the time. Without a debugger
 * at construction there is no stopwatch, so Log and Dispose do nothing.
 */
using System;
using System.Diagnostics;

namespace SchoolApp.Base.RestService
{
    public class StopwatchDebugger : IDisposable
    {
        private Stopwatch _stopwatch;

        private string _Class { get; set; }
        private string _Method { get; set; }
        private string _ContextMessage { get; set; }

        public StopwatchDebugger(string className, string methodName, string contextMessage)
        {
            _Class = className;
            _Method = methodName;
            _ContextMessage = contextMessage;

            if (Debugger.IsAttached)
            {
                _stopwatch = Stopwatch.StartNew();

                CustomDebug.WriteLine($"(START){_ContextMessage}", _Class, _Method, _stopwatch.ElapsedMilliseconds);
            }
        }

        public void Log(string context)
        {
            if (_stopwatch != null)
            {
                if (Debugger.IsAttached)
                {
                    CustomDebug.WriteLine($"(LOG){_ContextMessage} | {context}", _Class, _Method, _stopwatch.ElapsedMilliseconds);
                }
            }
        }

        public void Dispose()
        {
            if (_stopwatch != null)
            {
                _stopwatch.Stop();

                if (Debugger.IsAttached)
                {
                    CustomDebug.WriteLine($"(END){_ContextMessage}", _Class, _Method, _stopwatch.ElapsedMilliseconds);
                }

                // Publishing depends only on the stopwatch existing, so it still runs if the
                // debugger detached after construction.
                CustomDebug.PublishLog("TEST", $"{_Class}.{_Method}", _ContextMessage, _stopwatch.ElapsedMilliseconds);
            }
        }
    }
}
