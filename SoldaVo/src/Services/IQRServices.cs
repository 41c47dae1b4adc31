using Xamarin.Forms;

namespace SoldaVo.Services
{
    /// <summary>
    /// Draws QR codes; the platform project registers the implementation with DependencyService.
    /// </summary>
    public interface IQRServices
    {
        /// <summary>
        /// A QR code image of the text, width by height pixels, with a quiet zone of margin modules.
        /// </summary>
        ImageSource QR(string text, int width, int height, int margin);
    }
}
