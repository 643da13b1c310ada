/*
 * Defines the exchange layer that service calls go through: typed Get, Post and PostAsParams
 * calls, each returning an ExchangeResult<T>, with options for the reaction to a missing
 * connection, skipping the connection check, and a retry count. SetSchoolID gives the exchange the
 * school ID as a plain int.
 */
using SchoolApp.Base.Session;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using SchoolApp.Base.Services;
using Sentry.Infrastructure;
using SchoolApp.RestService;
using Newtonsoft.Json;
using SchoolApp.Models;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages;
using System.Net.Http.Json;
using Microsoft.Maui.Networking;

namespace SchoolApp.Base.RestService
{
    /// <summary>
    /// Chooses the reaction to a missing connection: show the internet connection page or a
    /// connection message.
    /// </summary>
    public enum ConnectionMissingAction
    {
        InternetConnectionPage,
        ConnectionMessage
    }

    public interface IExchangeService
    {
        /// <summary>
        /// ignoreConnectionCheck skips the connection check before sending; connectionMissingAction
        /// defaults to InternetConnectionPage and retryCount to 1.
        /// </summary>
        Task<ExchangeResult<T>> Get<T>(string resource, object data, ConnectionMissingAction connectionMissingAction = ConnectionMissingAction.InternetConnectionPage, bool ignoreConnectionCheck = false, int retryCount = 1);
        Task<ExchangeResult<T>> Post<T>(string resource, object data, ConnectionMissingAction connectionMissingAction = ConnectionMissingAction.InternetConnectionPage, bool ignoreConnectionCheck = false, int retryCount = 1);
        /// <summary>
        /// Shares the same optional parameters and defaults as Get and Post.
        /// </summary>
        Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data, ConnectionMissingAction connectionMissingAction = ConnectionMissingAction.InternetConnectionPage, bool ignoreConnectionCheck = false, int retryCount = 1);

        void SetSchoolID(int schoolID);
    }
}
