/*
 * An inventory document header with its positions; the position list starts empty, never null.
 */
using System;
using System.Collections.Generic;

namespace TalroRo.Models.Documents
{
    public class InventoryDocument
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DocumentType { get; set; }
        public string CreatedByOperator { get; set; }
        public string CreatedOnDevice { get; set; }
        public DateTime CreatedAt { get; set; }

        public List<InventoryPositionOnDocument> Positions { get; set; }

        public InventoryDocument()
        {
            this.Positions = new List<InventoryPositionOnDocument>();
        }
    }


    /// <summary>
    /// Because Id is hidden with new, it uses storage separate from the base Id. Code that holds
    /// this object as an InventoryDocument reads the base Id, which setting the hiding property
    /// leaves unchanged.
    /// </summary>
    public class InventoryDocumentDAL : InventoryDocument
    {
        new public string Id { get; set; }
    }
}
