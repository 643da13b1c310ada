/*
 * Declares verification of QR code text, which returns a QRCodeResult inside an ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface IScanService
    {
        Task<ExchangeResult<QRCodeResult>> VerifyQRCode(string qrCodeText);
    }
}
