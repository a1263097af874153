namespace Prometheus.Binding.ReadOnly
{
    using System.Windows;

    using Prometheus.Binding.Core;

    /// <summary>
    /// Form that gives its controls their bindings
    /// </summary>
    public class proReadOnlyForm : proFormBase
    {
        /// <summary>
        /// </summary>
        private static readonly DependencyProperty BindingProperty =
            DependencyProperty.RegisterAttached("Binding", typeof(proBindingBase), typeof(proReadOnlyForm), null);

        /// <summary>
        /// Keeps the binding on the element and lets it follow the element's Loaded and Unloaded
        /// </summary>
        public static void SetproBinding(FrameworkElement element, proBindingBase bindingBase)
        {
            element.SetValue(BindingProperty, bindingBase);
            bindingBase.Follow(element);
        }

        /// <summary>
        /// Gets the binding kept on the element
        /// </summary>
        public static proBindingBase GetproBinding(FrameworkElement element)
        {
            return (proBindingBase)element.GetValue(BindingProperty);
        }
    }
}
