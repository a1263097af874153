namespace Prometheus.TypeUtility
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Reads, writes and converts values by dotted property paths through reflection.
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>
        /// Gets the value at the dotted path; an empty path gives the object itself, and a null
        /// part on the way or a missing property gives null.
        /// </summary>
        public static object GetProperty(this object obj, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return obj;
            }

            foreach (var part in path.Split('.'))
            {
                var propertyInfo = obj == null ? null : obj.GetType().GetProperty(part);
                if (propertyInfo == null)
                {
                    return null;
                }

                obj = propertyInfo.GetValue(obj, null);
            }

            return obj;
        }

        /// <summary>
        /// True when each part of the path names a readable property of the object reached so far.
        /// </summary>
        public static bool HasProperty(this object obj, string path)
        {
            if (obj == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(path))
            {
                return true;
            }

            int index = path.IndexOf('.');
            var propertyInfo = obj.GetType().GetProperty(index == -1 ? path : path.Substring(0, index));
            if (propertyInfo == null || !propertyInfo.CanRead)
            {
                return false;
            }

            return index == -1 || propertyInfo.GetValue(obj, null).HasProperty(path.Substring(index + 1));
        }

        /// <summary>
        /// Sets the last part of the path on the object reached by the others. Throws
        /// InvalidOperationException when that property can not be written; the setter's own
        /// exception arrives wrapped in TargetInvocationException.
        /// </summary>
        public static void SetProperty(this object obj, string path, object value)
        {
            path = path ?? string.Empty;
            int index = path.LastIndexOf('.');
            object target = index == -1 ? obj : obj.GetProperty(path.Substring(0, index));
            var propertyInfo = target == null ? null : target.GetType().GetProperty(path.Substring(index + 1));
            if (propertyInfo == null || !propertyInfo.CanWrite)
            {
                throw new InvalidOperationException("Can not set property " + path);
            }

            propertyInfo.SetValue(target, value, null);
        }

        /// <summary>
        /// Casts or converts the value to the type; throws SomethingInvalidException when it can not.
        /// </summary>
        public static object CastOrConvert(this object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            try
            {
                var underlyingType = Nullable.GetUnderlyingType(type);
                if (underlyingType != null)
                {
                    if (string.Empty.Equals(value))
                    {
                        return null;
                    }

                    type = underlyingType;
                }

                var converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(value.GetType()))
                {
                    return converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
                }

                converter = TypeDescriptor.GetConverter(value);
                if (converter.CanConvertTo(type))
                {
                    return converter.ConvertTo(null, CultureInfo.CurrentCulture, value, type);
                }

                return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                throw new SomethingInvalidException(ex);
            }
        }
    }
}
