/*
 * Defines the row stored in the DocPosition SQLite table, along with two computed display lines
 * built from the name, price and quantity.
 */
using System;
using SQLite;

namespace SoldaVo.Models
{
  public class DocPosition
  {
    /// <summary>
    /// Database.SaveDocPositionAsync treats an ID of 0 as a new row and inserts it, and SQLite then
    /// assigns the key.
    /// </summary>
    [PrimaryKey]
    [AutoIncrement]
    public int ID { get; set; }
    public string Barcode { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public decimal Qty { get; set; }
    public bool IsWeight { get; set; }
    public decimal QtyInCode { get; set; }
    public decimal PricePack { get; set; }
    public DateTime Date { get; set; }
    public string Unit { get; set; }
    public string FirstLine => $"{GetFirstLine() ?? ""}";
    public string SecondLine => $"{GetSecondLine() ?? ""}";
 
    public string LineBarcode { get; set; }
    public string LineBarcodePack { get; set; }
    public string PosLineSum { get; set; }
    public string PosLinePrice { get; set; }

    private string GetSecondLine()
    {
      // For example, Price 2.50 with Qty 3 gives "2.50 x 3 = 7.50", while Price 0 shows only "x
      // 3".
      return $"{(Price != 0 ? $"{Price} x {Qty} = {Qty * Price}" : $"x {Qty}")}";
    }

    private string GetFirstLine()
    {
      return $"{Name ?? ""}";
    }

    private string GetLineBarcode()
    {
      return $"{Barcode ?? ""}";
    }
  }
}
