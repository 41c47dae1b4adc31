/*
 * A plain holder of three string properties, with no behavior.
 */
namespace SoldaVo.Models
{
  public class Item
  {
    public string Id { get; set; }
    public string Text { get; set; }
    public string Description { get; set; }
  }
}
