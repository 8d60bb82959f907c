/*
 * A document a menu lists, holding only its name.
 */
namespace SelfUI.Models
{
    public class DocumentModel
    {
        public string Name { get; set; }
    }
}
