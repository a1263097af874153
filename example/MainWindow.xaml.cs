/*
 * Window that sets a ViewModel as its DataContext and, when validation is requested, validates the
 * named form and shows the outcome in a message box.
 */
using System.Windows;

namespace Prometheus.Binding.Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new ViewModel();
        }

        private void OnValidate(object sender, RoutedEventArgs e)
        {
            form.Validate();
            MessageBox.Show(form.IsValid ? "Valid" : form.GetFirstError());
        }
    }
}
