/*
 * Holds one document processing mode's options. Most are booleans, while AllowAdding and
 * AllowOverflow are integers whose values this class does not interpret.
 */
namespace TalroRo.Models.Documents
{
    public class DocumentProcessingMode
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
        public bool ShowOnListInTerminal { get; set; }
        public bool ConfirmAmount { get; set; }
        public int AllowAdding { get; set; }
        public int AllowOverflow { get; set; }
        public bool ShowDemandedAmount { get; set; }
    }
}
