namespace Prometheus.Binding.ReadOnly
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Markup;

    using Prometheus.Binding.Core;
    using Prometheus.TypeUtility;

    /// <summary>
    /// Convertable implementation of proBinding
    /// </summary>
    [ContentProperty("Converter")]
    public abstract class proConvertableBinding : proBindingBase
    {
        #region field
        /// <summary>
        /// </summary>
        private CultureInfo _culture;
        #endregion

        #region .ctor
        /// <summary>
        /// </summary>
        /// <param name="elementPropertyPath">Uses as target</param>
        /// <param name="dataContextPropertyPath">Uses as source</param>
        protected proConvertableBinding(string elementPropertyPath, string dataContextPropertyPath)
            : base(elementPropertyPath, dataContextPropertyPath)
        {
        }
        #endregion

        #region public prop
        /// <summary>
        /// Gets or sets converter object that it will be used to convert the value between target and source
        /// </summary>
        public IValueConverter Converter { get; set; }

        /// <summary>
        /// Gets or sets parameter that will be passed to converter when the value is converting
        /// </summary>
        public object ConverterParameter { get; set; }

        /// <summary>
        /// Gets a type of value that converter accepts
        /// </summary>
        protected Type SourceType
        {
            get
            {
                if (this.CurrentDataContext != null)
                {
                    // Only a simple property name resolves here. A dotted or empty Path, or a
                    // missing property, falls back to object.
                    var propertyInfo = this.CurrentDataContext.GetType().GetProperty(this.Path);

                    if (propertyInfo != null)
                    {
                        return propertyInfo.PropertyType;
                    }
                }

                return typeof(object);
            }
        }

        public string ElementPropertyType { get; set; }

        protected Type TargetType
        {
            get
            {
                if (string.IsNullOrEmpty(this.ElementPropertyPath))
                {
                    // An empty element path here means no default could be resolved when the
                    // element was attached.
                    throw new InvalidOperationException("Can not find default property for " + UIElement.GetType().FullName);
                }

                // An explicit type name overrides reflection. Type.GetType returns null if the
                // name cannot be resolved.
                if (!string.IsNullOrEmpty(this.ElementPropertyType))
                {
                    return Type.GetType(ElementPropertyType);
                }

                if (this.uiElement != null)
                {
                    var propertyInfo = uiElement.GetType().GetProperty(ElementPropertyPath);

                    if (propertyInfo != null)
                    {
                        return propertyInfo.PropertyType;
                    }
                }

                return typeof(object);
            }
        }

        /// <summary>
        /// Gets culture that currently used in this binding
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                return this._culture;
            }

            set
            {
                this._culture = value;
            }
        }
        #endregion

        // ------------------------------------------------------------------------------------------------------------
        #region protected method
        /// <summary>
        /// Converts specified value
        /// </summary>
        /// <param name="value">value for converting</param>
        /// <returns>converted value or original if Converter is null</returns>
        protected object Convert(object value)
        {
            if (this.Converter != null)
            {
                // The forward conversion is given the target property type, and ConvertBack is
                // given the source property type.
                return this.Converter.Convert(value, this.TargetType, this.ConverterParameter, this.Culture);
            }

            return value;
        }

        /// <summary>
        /// Converts specified value back
        /// </summary>
        /// <param name="value">value for converting</param>
        /// <returns>converted value or original if Converter is null</returns>
        protected object ConvertBack(object value)
        {
            if (this.Converter != null)
            {
                return this.Converter.ConvertBack(value, this.SourceType, this.ConverterParameter, this.Culture);
            }

            return value;
        }

        public override void Bind()
        {
            if (this.uiElement != null)
            {
                // The culture is refreshed from the element's Language on every Bind, before
                // base.Bind runs FromData, so conversions use the control's language.
                this._culture = new CultureInfo(this.uiElement.Language.IetfLanguageTag);
            }

            base.Bind();
        }
        #endregion
    }
}
