/*
 * Camera settings from device.json, holding only the camera kind.
 */
using SelfUI.Enums;

namespace SelfUI.Models
{
    public class CameraModel
    {
        public CAMERA_TYPES Type { get; set; }
    }
}
