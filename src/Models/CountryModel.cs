/*
 * A country a menu offers, with a name and two codes.
 */
namespace SelfUI.Models
{
    public class CountryModel
    {
        public string Name { get; set; }
        public string CountryCode { get; set; }
        public string DecupeCode { get; set; }
    }
}
