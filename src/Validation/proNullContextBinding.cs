/*
 * Provides a validation binding that never exchanges values with the data context. ToData only
 * refreshes the binding group and recomputes errors, and SetValueToData, FromData and data-context
 * switching do nothing. Any property-changed notification that reaches it throws.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using Prometheus.Binding.Validation.Rules;
using System;
using System.Windows;
using Prometheus.UIUtility;
using Prometheus.Binding.ReadOnly;

namespace Prometheus.Binding.Validation
{
  [ContentProperty("ValidationRules")]
  public class proNullContextBinding : proValidationBinding
  {
    public proNullContextBinding(string elementPropertyPath)
      : this(elementPropertyPath, null)
    {
    }

    /// <summary>
    /// Unlike the single-argument constructor, which passes null, this one passes an empty
    /// data-context path.
    /// </summary>
    public proNullContextBinding()
      : this(string.Empty, string.Empty)
    {
    }

    public proNullContextBinding(string elementPropertyPath, string dataContextPropertyPath)
      : base(elementPropertyPath, dataContextPropertyPath)
    {
      // Errors come only from LastError and ValidationRules, because setter and IDataError
      // reporting are turned off.
      NotifyOnIDataErrorException = false;
      NotifyOnSetterException = false;
      NotifyOnSetterValidationException = false;
    }

    protected override void ToData()
    {
      ProcessGroupUpdate();
      ProcessErrors();
    }

    protected override void SetValueToData(object convertedValue)
    {
    }

    protected override void CurrentDataContextChanged(object oldDataContext)
    { }

    protected override void dataContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Reaching this handler is treated as fatal, since this binding must not react to
      // data-context property changes.
      throw new InvalidOperationException("Fatal error, please look for source comments");
    }

    protected override void FromData()
    { }
  }
}
