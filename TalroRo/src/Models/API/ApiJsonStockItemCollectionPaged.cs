/*
 * A stock-item collection that adds the page number and page size to the generic collection.
 */
using TalroRo.Models.StockItems;

namespace TalroRo.Models.API
{
    public class ApiJsonStockItemCollectionPaged : ApiJsonCollection<StockItem>
    {
        public int Size { get; set; }

        public int Page { get; set; }
    }
}
