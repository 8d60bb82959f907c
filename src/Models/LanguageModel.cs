/*
 * A language entry, identified only by its name.
 */
namespace SelfUI.Models
{
    public class LanguageModel
    {
        public string Name { get; set; }
    }
}
