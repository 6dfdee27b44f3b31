using System;
using System.Text;
using Common.Model;

namespace StandardHelper.Helper
{
    /// <summary>
    /// Reads the barcodes the scales print. A scale's Mask (and MaskOnBag for bags) gives the
    /// barcode's layout, one character a digit: 'G' the scale group, 'U' the PLU ('B' the PLU in
    /// MaskOnBag, the bag mark in Mask), 'P' the price in hundredths, 'K' the weight in grams,
    /// 'C' the check digit; any other character must stand as it is in the barcode.
    /// </summary>
    public static class PluHelper
    {
        /// <summary>
        /// The PLU, scale, price and weight of the first scale whose layout the barcode fits
        /// (its Mask first, then its MaskOnBag); Result is false when none fits.
        /// </summary>
        public static ParseCodePluModel ParseBarcode(string barcode, BalanceModel[] balances)
        {
            foreach (BalanceModel balance in balances ?? Array.Empty<BalanceModel>())
            {
                ParseCodePluModel parsed = parse(barcode, balance.Mask, false, balance) ?? parse(barcode, balance.MaskOnBag, true, balance);
                if (parsed != null)
                {
                    return parsed;
                }
            }

            return new ParseCodePluModel { Result = false };
        }

        private static ParseCodePluModel parse(string barcode, string mask, bool onBag, BalanceModel balance)
        {
            if (string.IsNullOrEmpty(barcode) || string.IsNullOrEmpty(mask) || barcode.Length != mask.Length)
            {
                return null;
            }

            StringBuilder group = new StringBuilder();
            StringBuilder plu = new StringBuilder();
            StringBuilder price = new StringBuilder();
            StringBuilder weight = new StringBuilder();
            for (int i = 0; i < mask.Length; i++)
            {
                char c = barcode[i];
                if (!char.IsDigit(c))
                {
                    return null;
                }

                switch (mask[i])
                {
                    case 'G':
                        group.Append(c);
                        break;
                    case 'U':
                        plu.Append(c);
                        break;
                    case 'B':
                        if (onBag)
                        {
                            plu.Append(c);
                        }
                        break;
                    case 'P':
                        price.Append(c);
                        break;
                    case 'K':
                        weight.Append(c);
                        break;
                    case 'C':
                        break;
                    default:
                        if (mask[i] != c)
                        {
                            return null;
                        }
                        break;
                }
            }

            if (plu.Length == 0 || (group.Length > 0 && int.Parse(group.ToString()) != balance.BalanceGroup))
            {
                return null;
            }

            return new ParseCodePluModel
            {
                Result = true,
                IsPlu = true,
                IsBag = onBag,
                Plu = int.Parse(plu.ToString()),
                Balance = balance,
                Price = price.Length > 0 ? long.Parse(price.ToString()) / 100d : (double?)null,
                Weight = weight.Length > 0 ? long.Parse(weight.ToString()) / 1000d : (double?)null,
            };
        }
    }
}
