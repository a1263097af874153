/*
 * Copies a data-context property into an element property in one direction only; ToData is empty,
 * so UI changes never reach the data. FromData reads the source with GetValueForTarget, converts
 * it, and writes it to the element with SetValueToTarget. SetValueToTarget then raises
 * FromDataProcessed and refreshes the other bindings in the same group on the form whose
 * UpdateGroupMode asks for it. A per-instance flag stops a refreshed sibling from refreshing the
 * group again.
 */
namespace Prometheus.Binding.ReadOnly
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Markup;

    using Prometheus.Binding.Core;
    using Prometheus.TypeUtility;

    /// <summary>
    /// Represents only read-only binding where the UIElement source's property 
    /// update UIElement-target's property. However target won't never update source.
    /// </summary>
    [ContentProperty("Converter")]
    [SuppressMessage(
        "Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "Reviewed. Suppression is OK here."),
    SuppressMessage(
        "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1",
        Justification = "Reviewed. Suppression is OK here.")]
    public class proReadOnlyBinding : proConvertableBinding
    {
        #region .ctor
        /// <summary>
        /// Empty paths: the element path is filled from the type defaults when the element is
        /// stored.
        /// </summary>
        public proReadOnlyBinding()
            : this(string.Empty, string.Empty)
        {
        }

        public proReadOnlyBinding(string elementPropertyPath)
            : this(elementPropertyPath, string.Empty)
        {
        }

        public proReadOnlyBinding(string elementPropertyPath, string dataContextPropertyPath)
            : base(elementPropertyPath, dataContextPropertyPath)
        {
        }
        #endregion

        protected override void FromData()
        {
            object value;
            try
            {
                // SomethingInvalidException, thrown when the element has no DataContext, leaves
                // the target unchanged.
                value = this.GetValueForTarget();                
            }
            catch (SomethingInvalidException)
            {
                return;
            }

            this.SetValueToTarget(value);
        }

        protected override void ToData()
        {
        }

        public GroupUpdateMode UpdateGroupMode { get; set; }

        /// <summary>
        /// </summary>
        /// <param name="dataValue">The data.</param>
        public virtual void SetValueToTarget(object dataValue)
        {
            if (this.uiElement != null)
            {
                try
                {
                    // A null Text value for a TextBox is turned into an empty string before
                    // conversion, so CastOrConvert receives a string.
                    if (this.UIElement is TextBox && this.ElementPropertyPath == "Text" && dataValue == null)
                    {
                        dataValue = string.Empty;
                    }

                    dataValue = dataValue.CastOrConvert(this.TargetType);
                }
                catch (SomethingInvalidException)
                {
                    throw new InvalidOperationException();
                }

                if (this.UIElement is TextBlock || this.UIElement is TextBox)
                {
                    // A null produced by conversion is also turned into an empty string for a
                    // TextBlock or TextBox Text target.
                    if (this.ElementPropertyPath == "Text" && dataValue == null)
                    {
                        dataValue = string.Empty;
                    }
                }

                try
                {
                    // An InvalidOperationException from the write is swallowed, and listeners and
                    // group siblings are still notified with dataValue.
                    this.uiElement.SetProperty(this.ElementPropertyPath, dataValue);
                }              
                catch (InvalidOperationException)
                {
                }

                try
                {
                    this.SetTargetValueChanged(dataValue);
                }
                catch (Exception exc)
                {
                    throw new Exception("Exception occured during FromDataProcessed call. See innerException", exc);
                }
            }
        }

        /// <summary>
        /// Set while the group refreshes this binding, so it does not refresh the group in turn.
        /// </summary>
        private bool isGroupUpdating;

        protected void SetTargetValueChanged(object dataValue)
        {
            this.InvokeTargetValueChanged(dataValue);

            // Siblings are refreshed only if the binding has a form and is not itself being
            // refreshed by a group. If A, B and C share a group and B and C use Both, updating A
            // refreshes B and C, and neither refreshes the group again.
            if (this.ProFormBase != null && !this.isGroupUpdating)
            {
                // ToArray takes a snapshot, so refreshing siblings cannot change the collection
                // while it is being enumerated.
                foreach (var otherBinding in
                    this.ProFormBase.GetBindingsByParentIsThisAndBindingGroup(this.BindingGroup).Where(b => b is proReadOnlyBinding && (((proReadOnlyBinding)b).UpdateGroupMode == GroupUpdateMode.UpdateTargetWhenGroupFromData || ((proReadOnlyBinding)b).UpdateGroupMode == GroupUpdateMode.Both)).ToArray())
                {
                    if (otherBinding != this)
                    {
                        var other = (proReadOnlyBinding)otherBinding;
                        // The flag is cleared in finally, so a failing sibling does not stay
                        // blocked from group updates afterwards.
                        other.isGroupUpdating = true;
                        try
                        {
                            otherBinding.UpdateTarget();
                        }
                        finally
                        {
                            other.isGroupUpdating = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event that will be raised when data property will complete updating of target
        /// </summary>
        public event EventHandler<GenericEventArgs<object>> FromDataProcessed;

        /// <summary>
        /// </summary>
        /// <param name="val">The val.</param>
        public void InvokeTargetValueChanged(object val)
        {
            var handler = this.FromDataProcessed;
            if (handler != null)
            {
                // Sends the final value written to the target, after conversion and the
                // empty-string substitution.
                handler(this, new GenericEventArgs<object>(val));
            }
        }

        /// <summary>
        /// </summary>
        /// <returns>
        /// </returns>
        public virtual object GetValueForTarget()
        {
            if (this.uiElement != null)
            {

                // Reads the element's own DataContext rather than CurrentDataContext, so the value
                // comes from whatever context the element holds now.
                if (this.uiElement.DataContext == null)
                {
                    throw new SomethingInvalidException();
                }

                if (this.uiElement.DataContext.HasProperty(this.Path))
                {
                    var value = this.uiElement.DataContext.GetProperty(this.Path);

                    value = this.Convert(value);

                    return value;
                }
            }

            // No element, or a context without the property, gives null, which SetValueToTarget
            // then writes like any other value.
            return null;
        }
    }
}
