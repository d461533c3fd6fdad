/*
 * Contract for reading a QR code from a file and returning its text.
 */
using ZXing;

namespace TellaNia.App.Phone.Services
{
    public interface IBarcodeService
    {
        string ReadQrCodeFromFile(string file);
    }
}
