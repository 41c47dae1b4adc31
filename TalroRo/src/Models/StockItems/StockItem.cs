/*
 * A product as shown in the app, with nullable decimals for prices and amounts and strings for
 * unit price, unit, weight and index. StockItemDAL adds string copies of the numeric fields and
 * converts them in MakeSafeConversions. This lets database text be read first, with invalid
 * numbers becoming null instead of throwing.
 */
using TalroRo.Extensions;
using System;

namespace TalroRo.Models.StockItems
{
    public class StockItem
    {
        public string BarCode { get; set; }
        public string BarCodeAlias { get; set; }
        public string Name { get; set; }
        public decimal? SellingPrice { get; set; }
        public decimal? PurchasePrice { get; set; }
        public string UnitPrice { get; set; }
        public string Unit { get; set; }
        public decimal? AmountInStock { get; set; }
        public decimal? AmountCounted { get; set; }
        public decimal? AmountExpected { get; set; }
        public string AmountCountGroup { get; set; }
        public string Weight { get; set; }
        public decimal? Divider { get; set; }
        public string Index { get; set; }
        public string InfoNote { get; set; }

        /// <summary>
        /// For example, BarCode "590", Name "Milk", SellingPrice 2.50 gives "Barcode: 590 | name:
        /// Milk | price: 2.50" in a culture with a dot separator. A null price leaves an empty
        /// slot.
        /// </summary>
        public override string ToString()
        {
            return $"Barcode: {BarCode} | name: {Name} | price: {SellingPrice}";
        }

        /// <summary>
        /// Name "Milk" with price 2.50 gives "Milk - | 2.50 |".
        /// </summary>
        public string ToStringShort()
        {
            return $"{Name} - | {SellingPrice} |";
        }
    }

    /// <summary>
    /// Each string property shadows one decimal property of StockItem. The string fields UnitPrice,
    /// Unit, Weight and Index need no counterpart.
    /// </summary>
    public class StockItemDAL : StockItem
    {
        //strings come from database as nvarchar by default when absence of data is indicated by null
        public string SellingPriceString { get; set; }
        public string PurchasePriceString { get; set; }
        public string AmountInStockString { get; set; }
        public string AmountCountedString { get; set; }
        public string AmountExpectedString { get; set; }
        public string DividerString { get; set; }

        /// <summary>
        /// Overwrites all six decimals on each call, so run it once the string fields are filled.
        /// Any null, blank or unparsable string becomes null. The six conversions are independent,
        /// so their order does not matter.
        /// </summary>
        public void MakeSafeConversions()
        {
            this.PurchasePrice = this.PurchasePriceString.SafeConvertToDecimal();
            this.SellingPrice = this.SellingPriceString.SafeConvertToDecimal();
            this.AmountInStock = this.AmountInStockString.SafeConvertToDecimal();
            this.AmountCounted = this.AmountCountedString.SafeConvertToDecimal();
            this.AmountExpected = this.AmountExpectedString.SafeConvertToDecimal();
            this.Divider = this.DividerString.SafeConvertToDecimal();

        }
    }
}
