using System.Windows.Controls;

namespace Prometheus.Binding.Validation
{
    /// <summary>
    /// Border that shows the error of the bound control inside it: its brush and its tooltip.
    /// </summary>
    public class proErrorBorder : Border
    {
        public proErrorBorder()
        {
            var text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Message"));
            ToolTip = new ToolTip { Content = text };
            base.ToolTip = ToolTip;
        }

        /// <summary>
        /// The border's tooltip; its DataContext is the current proValidationException.
        /// </summary>
        public new ToolTip ToolTip { get; private set; }
    }
}
