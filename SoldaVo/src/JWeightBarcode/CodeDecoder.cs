using System.Collections.Generic;
using System.Linq;

namespace JWeightBarcode
{
    /// <summary>
    /// Decodes EAN-13 weight barcodes by layouts of 13 characters, one per line of the setting
    /// info_weight_formats, e.g. "28PPPPPWWWWWC": a digit must be that digit in the code, P is a
    /// digit of the product code, W a digit of the weight (the last three W digits are the
    /// decimals: 00735 = 0.735 kg) and C the check digit. The first layout the code fits is used;
    /// the code must also carry a right EAN-13 check digit. ReturnCode is the code's fixed and P
    /// digits in order: 2812345007358 by "28PPPPPWWWWWC" gives product 2812345 and 0.735.
    /// </summary>
    public class CodeDecoder
    {
        private readonly List<string> formats;

        public CodeDecoder(List<string> formats)
        {
            this.formats = formats;
        }

        public IWeighterCodeContent DecodeEAN13(string code)
        {
            if (code == null || code.Length != 13 || !code.All(c => c >= '0' && c <= '9') || !IsCheckDigitValid(code))
            {
                return new WeighterCodeContent() { IsValidCode = false };
            }

            foreach (string line in formats)
            {
                string format = line.Trim();
                if (format.Length != 13)
                {
                    continue;
                }

                string returnCode = string.Empty;
                long weight = 0;
                bool fits = true;
                for (int i = 0; i < 13 && fits; i++)
                {
                    char f = format[i];
                    if (f >= '0' && f <= '9')
                    {
                        fits = f == code[i];
                        returnCode += code[i];
                    }
                    else if (f == 'P')
                    {
                        returnCode += code[i];
                    }
                    else if (f == 'W')
                    {
                        weight = weight * 10 + (code[i] - '0');
                    }
                    else if (f != 'C')
                    {
                        fits = false;
                    }
                }

                if (fits)
                {
                    return new WeighterCodeContent() { IsValidCode = true, ReturnCode = returnCode, WeightOrPrice = weight / 1000m };
                }
            }

            return new WeighterCodeContent() { IsValidCode = false };
        }

        /// <summary>
        /// EAN-13: the first twelve digits weighed 1, 3, 1, 3, ... and the check digit bring the
        /// sum to a multiple of ten.
        /// </summary>
        private static bool IsCheckDigitValid(string code)
        {
            int sum = 0;
            for (int i = 0; i < 12; i++)
            {
                sum += (code[i] - '0') * (i % 2 == 0 ? 1 : 3);
            }
            return (10 - sum % 10) % 10 == code[12] - '0';
        }
    }
}
