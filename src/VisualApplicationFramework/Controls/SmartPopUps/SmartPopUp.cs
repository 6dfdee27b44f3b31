using System.Windows.Controls;
using NerpLabels._Labels;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework.Controls.SmartPopUps
{
    /// <summary>
    /// Small popups that ask the user for one value: each shows the value as it is, and returns
    /// the one the user confirmed, or null when the user cancelled or left it empty.
    /// </summary>
    public static class SmartPopUp
    {
        /// <summary>
        /// Asks for a new sale price, starting from <paramref name="price"/>.
        /// </summary>
        public static double? SetPrice(double price)
        {
            PopUp popUp = new PopUp(TypePopUp.YesNo, Labels.Price);
            DoubleUpDown dudPrice = CiD.AddDoubleUpDown(popUp.ControlWrapPanel, Labels.Price);
            dudPrice.Value = price;

            return popUp.ShowEx() ? dudPrice.Value : null;
        }

        /// <summary>
        /// Asks for a new sale price (VAT included) of an item bought at
        /// <paramref name="unitPrice"/>, starting from <paramref name="sellPrice"/>; the popup shows
        /// the purchase price, the VAT rate (a fraction: 0.22 is 22%) and the margin the typed price
        /// leaves (the price without VAT less the purchase price).
        /// </summary>
        public static double? ChangePrice(double sellPrice, double? vatValue, double unitPrice)
        {
            double vat = vatValue ?? 0;

            PopUp popUp = new PopUp(TypePopUp.YesNo, Labels.Price);
            CiD.AddDoubleLabelBaseStyle(popUp.ControlWrapPanel, Labels.UnitPrice, unitPrice.ToString("0.00"));
            CiD.AddDoubleLabelBaseStyle(popUp.ControlWrapPanel, Labels.Vat, (vat * 100).ToString("0.##") + " %");
            Label lblMargin = CiD.AddDoubleLabelBaseStyle(popUp.ControlWrapPanel, Labels.Margin, string.Empty)[1];
            DoubleUpDown dudPrice = CiD.AddDoubleUpDown(popUp.ControlWrapPanel, Labels.Price);

            dudPrice.ValueChanged += (sender, e) => showMargin(lblMargin, dudPrice.Value, vat, unitPrice);
            dudPrice.Value = sellPrice;
            showMargin(lblMargin, dudPrice.Value, vat, unitPrice);

            return popUp.ShowEx() ? dudPrice.Value : null;
        }

        private static void showMargin(Label lblMargin, double? price, double vat, double unitPrice)
        {
            double margin = price.GetValueOrDefault() / (1 + vat) - unitPrice;
            lblMargin.Content = new TextBlock { Text = margin.ToString("0.00") };
        }
    }
}
