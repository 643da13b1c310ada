/*
 * Sends scanned QR-code text to the server's "api/Scan/VerifyQRCode" endpoint and returns the
 * client's result.
 */
namespace SchoolApp.RestService
{
    using SchoolApp.Base.RestService;
    using SchoolApp.Shared.Models;
    using SchoolApp.Synchronization;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class ScanService : IScanService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Scan";
        }

        public ScanService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }
        /// <summary>
        /// The text goes to Get unchanged in an anonymous object; the result is not cached, and no
        /// missing-connection action is passed.
        /// </summary>
        public async Task<ExchangeResult<QRCodeResult>> VerifyQRCode(string qrCodeText)
        {
            var result = await _ExchangeService.Get<QRCodeResult>(
                $"{GetBaseResource()}/VerifyQRCode", new { qrCodeText });

            return result;
        }

    }
}
