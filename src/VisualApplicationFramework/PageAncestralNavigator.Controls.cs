/*
 * Gives the navigator page protected shortcuts for building its panels. Each method passes its
 * arguments in the same order to the CiD method of the same name and returns that call's result,
 * adding no checks or state of its own.
 */
using System;
using System.Windows.Controls;
using Common.Model.Internal;

namespace VisualApplicationFramework
{
    public abstract partial class PageAncestralNavigator
    {
        #region Controls of the page's panels

        // A page that builds its panels with this.AddX(panel, ...) reaches these: each one adds
        // the control to the panel it is given, with the same work as the CiD method of that name.

        protected Button AddButton(Panel parent, string text, byte[] img,
            ButtonDictionary buttonDictionary = default,
            ImageDictionary imageDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            return CiD.AddButton(parent, text, img, buttonDictionary, imageDictionary, labelDictionary);
        }

        protected TextBox AddTextBox(Panel parent, string text,
            TextBoxDictionary textBoxDictionary = default,
            LabelDictionary labelDictionary = default)
        {
            return CiD.AddTextBox(parent, text, textBoxDictionary, labelDictionary);
        }

        /// <summary>
        /// Here the label dictionary comes before the combo box dictionary, while AddTextBox takes
        /// its own dictionary first. Named arguments avoid swapping them when only one is given.
        /// </summary>
        protected ComboBox AddComboBox(Panel parent, string text,
            LabelDictionary labelDictionary = default,
            ComboboxDictionary comboboxDictionary = default)
        {
            return CiD.AddComboBox(parent, text, labelDictionary, comboboxDictionary);
        }

        /// <summary>
        /// Fills an ItemsControl rather than adding to a panel. A null values array is passed on
        /// unchanged, so CiD decides what null selects.
        /// </summary>
        protected KeyValue[] AddSourceEnum(ItemsControl itemsControl, Type enumType, int[] values = null)
        {
            return CiD.AddSourceEnum(itemsControl, enumType, values);
        }

        protected CheckBox AddCheckBox(Panel parent, string text,
            LabelDictionary labelDictionary = default,
            CheckBoxDictionary checkBoxDictionary = default)
        {
            return CiD.AddCheckBox(parent, text, labelDictionary, checkBoxDictionary);
        }

        protected DatePicker AddDatePicker(Panel parent, string text,
            LabelDictionary labelDictionary = default,
            DatePickerDictionary datePicker = default)
        {
            return CiD.AddDatePicker(parent, text, labelDictionary, datePicker);
        }

        /// <summary>
        /// Returns several labels as an array. The caption and the value are styled separately
        /// through labelDictionary and valueDictionary.
        /// </summary>
        protected Label[] AddDoubleLabelBaseStyle(Panel parent, string label, string value,
            LabelDictionary labelDictionary = default,
            LabelDictionary valueDictionary = default)
        {
            return CiD.AddDoubleLabelBaseStyle(parent, label, value, labelDictionary, valueDictionary);
        }

        #endregion Controls of the page's panels
    }
}
