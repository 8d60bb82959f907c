/*
 * Input to ImageHandler: the menu whose selections are drawn, capture paths filled into slots in
 * order, preview mode, the print's output path and the footer text.
 */
using System.Collections.Generic;

namespace SelfUI.Models
{
    public class ImageProcessRequest
    {
        public MenuModel SelectedMenu { get; set; }
        public List<string> Captureds { get; set; } = new List<string>();
        public bool IsPreview { get; set; }
        public string OutputPath { get; set; }
        public string Text { get; set; }
    }
}
