/*
 * Pairs a boolean Status with one Base64Captured string, both freely settable.
 */
namespace SelfUI.Models
{
    public class ServerResponseModel
    {
        public bool Status { get; set; }
        public string Base64Captured { get; set; }
    }
}
