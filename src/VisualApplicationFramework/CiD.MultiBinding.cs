using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        /// <summary>
        /// Binds the element's property to the values of several bindings at once, which the
        /// converter turns into the property's value.
        /// </summary>
        public static BindingExpressionBase AddMultiBinding(this FrameworkElement element, DependencyProperty property, List<Binding> bindings, IMultiValueConverter converter)
        {
            MultiBinding multiBinding = new MultiBinding { Converter = converter };
            foreach (Binding binding in bindings)
                multiBinding.Bindings.Add(binding);
            return element.SetBinding(property, multiBinding);
        }
    }
}
