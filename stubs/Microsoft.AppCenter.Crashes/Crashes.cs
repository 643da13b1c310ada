// Stand-in for Microsoft.AppCenter.Crashes (package Microsoft.AppCenter.Crashes): error reports.
// No report leaves the device here: each report is kept in Crashes.Reports and written to the
// error output.

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public ErrorReport(Exception exception, IDictionary<string, string> properties)
        {
            Exception = exception;
            Properties = properties;
            Time = DateTimeOffset.Now;
        }

        public Exception Exception { get; }
        public IDictionary<string, string> Properties { get; }
        public DateTimeOffset Time { get; }
    }

    public static class Crashes
    {
        static readonly List<ErrorReport> _Reports = new List<ErrorReport>();

        /// <summary>The errors reported since start, oldest first.</summary>
        public static IReadOnlyList<ErrorReport> Reports
        {
            get { lock (_Reports) return _Reports.ToList(); }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (_Reports)
                _Reports.Add(new ErrorReport(exception, properties));
            Console.Error.WriteLine($"[Crashes] {exception}");
        }
    }
}
