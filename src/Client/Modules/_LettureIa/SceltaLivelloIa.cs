/*
 * Lets the user pick one of three AI reading levels in a popup and turns a level code back into
 * display text. Scegli hides the popup's Yes button and adds one row per level, each with a button
 * and a description. Clicking a button records that level's code and sets the dialog result to
 * true. Scegli then returns the code, or null if the popup ended any other way or threw. Nome
 * formats the label for a code and returns an empty string for any other value, null included.
 */
using System;
using System.Windows;
using Common.Helper;
using CynerenLabels._Labels;
using VisualApplicationFramework;

namespace Client.Modules._LettureIa
{
    internal static class SceltaLivelloIa
    {
        public static string Scegli(Window finestra, string domanda)
        {
            try
            {
                PopUp popUp = new PopUp(TypePopUp.question, domanda, finestra, TextBlockDictionary.CausalDescription, LabelDictionary.PopUp, WindowsDictionary.PopUpWithQuestion);
                popUp.Button_Yes.Visibility = Visibility.Collapsed;
                // Clearing IsDefault stops Enter from confirming the dialog without a level
                // chosen.
                popUp.Button_Yes.IsDefault = false;

                // Captured by the button handlers and read after ShowEx returns.
                string scelto = null;
                var elenco = CiD.AddStackPanel(popUp.ControlWrapPanel, StackPanelDictionary.DetailRight);

                Action<string, string, string> opzione = (nome, titolo, descrizione) =>
                {
                    var riga = CiD.AddWrapPanel(elenco, WrapPanelDictionary.HorizontalWithHeight45);
                    var bottone = CiD.AddButton(riga, titolo, null, ButtonDictionary.MediumExpand, ImageDictionary.Null, LabelDictionary.ButtonWithText);
                    CiD.AddTextBlock(riga, descrizione, TextBlockDictionary.PopUpDocumentes);
                    bottone.Click += (s, e) =>
                    {
                        scelto = nome;
                        // Only this handler sets DialogResult to true, so a non-null result always
                        // comes from one of the three buttons.
                        popUp.DialogResult = true;
                    };
                };

                opzione("low", Labels.IaLevelLow, Labels.IaLevelLowInfo);
                opzione("standard", Labels.IaLevelStandard, Labels.IaLevelStandardInfo);
                opzione("ultra", Labels.IaLevelUltra, Labels.IaLevelUltraInfo);

                popUp.ShowEx();
                return popUp.DialogResult == true ? scelto : null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        public static string Nome(string livello)
        {
            switch (livello)
            {
                case "low": return string.Format(Labels.IaLevelUsed, Labels.IaLevelLow);
                case "standard": return string.Format(Labels.IaLevelUsed, Labels.IaLevelStandard);
                case "ultra": return string.Format(Labels.IaLevelUsed, Labels.IaLevelUltra);
                // A null or unrecognised code falls through to here.
                default: return "";
            }
        }
    }
}
