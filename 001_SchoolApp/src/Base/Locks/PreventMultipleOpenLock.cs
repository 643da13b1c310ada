/*
 * Lets only one async operation run at a time: while a func given to Execute is pending, later
 * calls return without running theirs. The flag resets even if func throws.
 */
using System;
using System.Threading.Tasks;

namespace SchoolApp.Base.Locks
{
    public class PreventMultipleOpenLock
    {
        private bool _IsAllow;

        public PreventMultipleOpenLock()
        {
            _IsAllow = true;
        }


        public async Task Execute(Func<Task> func)
        {
            if (IsAllow())
            {
                try
                {
                    await func();
                }
                finally
                {
                    Reset();
                }
            }
        }

        private bool IsAllow()
        {
            // Reads and clears the flag together, so only the first caller since the last Reset
            // sees true.
            var isAllow = _IsAllow;
            _IsAllow = false;
            return isAllow;
        }

        private void Reset()
        {
            _IsAllow = true;
        }

    }
}
