/*
 * Reconnect backoff for the notification hub: the first five retries wait 1 second, the next five
 * wait 5 seconds, and every later one waits 30 seconds.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;

namespace SchoolApp.Synchronization
{
    public class RetryPolicy : IRetryPolicy
    {
        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            if (retryContext.PreviousRetryCount < 5)
            {
                return TimeSpan.FromSeconds(1);
            }

            if (retryContext.PreviousRetryCount < 10)
            {
                return TimeSpan.FromSeconds(5);
            }

            // Never returns null, so SignalR keeps trying to reconnect without limit.
            return TimeSpan.FromSeconds(30);
        }
    }
}
