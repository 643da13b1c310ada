/*
 * Result of a QR code action: an ID, the return action, an error message and a parameter.
 */
namespace SchoolApp.Shared.Models
{
    public class QRCodeResult
    {
        public int ID { get; set; }
        public QRCodeReturnAction QRCodeReturnAction { get; set; }
        public string ErrorMessage { get; set; }
        public string Parameter { get; set; }
    }
}
