namespace JWeightBarcode
{
    /// <summary>
    /// What a weight barcode carries: the shelf code of its product and its weight.
    /// </summary>
    public interface IWeighterCodeContent
    {
        bool IsValidCode { get; set; }
        string ReturnCode { get; set; }
        decimal WeightOrPrice { get; set; }
    }
}
