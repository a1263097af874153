/*
 * Shows, in the text element txt, the first validation error that a proValidationForm reports for
 * BindingGroupName. On load it picks the form in order: first the element named by
 * BaseControlName, then BaseControl if it is set (which wins), and otherwise the nearest ancestor
 * proValidationForm. It then subscribes to FirstErrorChanged and refreshes the text on each
 * change. Setting either property after load unsubscribes the old form and subscribes the new one,
 * and unloading unsubscribes the form bound last.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Prometheus.Binding.Validation.Rules;
using Prometheus.UIUtility;

namespace Prometheus.Binding.Validation.Controls
{
    public partial class proErrorBlock
    {
        public proErrorBlock()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public string BindingGroupName { get; set; }

        private proValidationForm _baseControl;
        private string _baseControlName;
        public string BaseControlName
        {
            get { return _baseControlName; }
            set
            {
                // Before load nothing is rewired; OnLoaded does the lookup from whatever value is
                // stored by then.
                if (_isLoaded)
                    UnbindToBaseControl(FindName(_baseControlName) as proValidationForm);
                _baseControlName = value;
                if (_isLoaded)
                    BindToBaseControl(FindName(_baseControlName) as proValidationForm);
            }
        }

        public proForm BaseControl
        {
            get { return (proForm)_baseControl; }
            set
            {
                if (_isLoaded)
                    UnbindToBaseControl(_baseControl);
                _baseControl = value;
                if (_isLoaded)
                    BindToBaseControl(_baseControl);
            }
        }

        private bool _isLoaded;
        private proValidationForm _boundControl;
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _isLoaded = true;
            proValidationForm baseControl = null;
            if (!string.IsNullOrEmpty(BaseControlName))
                baseControl = (proValidationForm)FindName(BaseControlName);
            // An explicit BaseControl overrides the name lookup, and the ancestor search runs only
            // when neither gives a form.
            if (BaseControl != null)
                baseControl = BaseControl;
            if (baseControl == null)
                baseControl = UIHelper.FindAncestor<proValidationForm>(this);
            BindToBaseControl(baseControl);
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _isLoaded = false;
            UnbindToBaseControl(_boundControl);
        }

        private void BindToBaseControl(proValidationForm baseControl)
        {
            if (baseControl != null)
            {
                baseControl.FirstErrorChanged += FirstErrorChanged;
                // Remembered so OnUnloaded can unsubscribe the exact form that was subscribed
                // here.
                _boundControl = baseControl;
                UpdateError(baseControl);
            }
        }

        private void UnbindToBaseControl(proValidationForm baseControl)
        {
            if (baseControl != null)
            {
                baseControl.FirstErrorChanged -= FirstErrorChanged;
                // The text is refreshed from the form being released, so it keeps that form's
                // current first error.
                UpdateError(baseControl);
            }
        }

        private void FirstErrorChanged(object sender, EventArgs e)
        {
            UpdateError((proValidationForm)sender);
        }

        private void UpdateError(proValidationForm sender)
        {
            // The text is whatever GetFirstError returns for this group name, so it follows the
            // form's rules for a null or unknown group.
            txt.Text = sender.GetFirstError(BindingGroupName);
        }


    }
}
