namespace JWeightBarcode
{
    public class WeighterCodeContent : IWeighterCodeContent
    {
        public bool IsValidCode { get; set; }
        public string ReturnCode { get; set; }
        public decimal WeightOrPrice { get; set; }
    }
}
