/*
 * View model with two bindable properties, Login and Amount, each raising PropertyChanged with its
 * own name on every set, even when the value is unchanged.
 */
using System.ComponentModel;

namespace Prometheus.Binding.Example
{
    public class ViewModel : INotifyPropertyChanged
    {
        private string _login = "";
        private decimal _amount = 1;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Login
        {
            get { return _login; }
            set { _login = value; OnPropertyChanged("Login"); }
        }

        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; OnPropertyChanged("Amount"); }
        }

        private void OnPropertyChanged(string name)
        {
            // Reading the event into a local before the null check means a handler removed
            // meanwhile is never invoked through a null reference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
