/*
 * Result of composing: the Success flag, the composed image and, for prints, the QR bitmap.
 */
using System.Drawing;

namespace SelfUI.Models
{
    public class ImageProcessResponse
    {
        public bool Success { get; set; }
        public Image Image { get; set; }
        public Image QR { get; set; }
    }
}
