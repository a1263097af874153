namespace Prometheus.Binding.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Form that holds the bound controls
    /// </summary>
    public class proFormBase : ContentControl
    {
        /// <summary>
        /// Gets the bindings whose form is this one
        /// </summary>
        public IEnumerable<proBindingBase> GetBindingsByParentIsThis()
        {
            return proBindingBase.BoundControls.Keys.Where(b => b.ProFormBase == this);
        }

        /// <summary>
        /// Gets the bindings of this form that belong to the binding group
        /// </summary>
        public IEnumerable<proBindingBase> GetBindingsByParentIsThisAndBindingGroup(string bindingGroup)
        {
            return this.GetBindingsByParentIsThis().Where(b => b.BindingGroup == bindingGroup);
        }

        /// <summary>
        /// Gets the bindings bound to the element
        /// </summary>
        public static proBindingBase[] GetBindingsByElement(UIElement element)
        {
            return proBindingBase.BoundControls.Where(p => p.Value == element).Select(p => p.Key).ToArray();
        }
    }
}
