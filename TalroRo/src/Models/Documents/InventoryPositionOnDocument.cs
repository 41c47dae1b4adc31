/*
 * A document position with nullable decimal amounts. The DAL subclass loads those amounts as text
 * and converts them on request.
 */
using TalroRo.Extensions;

namespace TalroRo.Models.Documents
{
    public class InventoryPositionOnDocument
    {
        public string BarCode { get; set; }
        public string Name { get; set; }
        public decimal? Amount { get; set; }
        public decimal? AmountExpected { get; set; }
        public string ParentId { get; set; }
    }

    public class InventoryPositionOnDocumentDAL : InventoryPositionOnDocument
    {
        public string Id { get; set; }
        //strings come from database as nvarchar by default when absence of data is indicated by null
        public string AmountAsString { get; set; }
        public string AmountExpectedAsString { get; set; }

        /// <summary>
        /// Call this after both string properties are loaded; until then Amount and AmountExpected
        /// keep their previous values. Null, blank or unparsable text yields null. Parsing uses
        /// invariant culture, so "2.5" becomes 2.5.
        /// </summary>
        public void MakeSafeConversions()
        {
            this.Amount = AmountAsString.SafeConvertToDecimal();
            this.AmountExpected = AmountExpectedAsString.SafeConvertToDecimal();
        }
    }
}
