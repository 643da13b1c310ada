/*
 * Wraps a keyed async action as a queue job whose ExecuteAsync reports success as a bool instead
 * of throwing.
 */
using System;
using System.Threading.Tasks;

namespace SchoolApp.Synchronization
{
    public class SyncJob
    {
        /// <summary>
        /// SyncManager runs the job with the lowest Priority first.
        /// </summary>
        public int Priority { get; set; } = 1;

        public SyncJob(string key, Func<Task> task)
        {
            _Task = task;
            Key = key;
        }

        Func<Task> _Task;

        public string Key { get; set; }

        public async Task<bool> ExecuteAsync()
        {
            try
            {
                await this._Task();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }

}
