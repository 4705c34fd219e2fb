// Stand-in for Prism's ParametersExtensions: typed TryGetValue on a string/object dictionary.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Prism.Common
{
    public static class ParametersExtensions
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> parameters, string key, out T value)
        {
            value = default;
            if (parameters == null || !parameters.TryGetValue(key, out var stored))
            {
                return false;
            }
            if (stored is T typed)
            {
                value = typed;
                return true;
            }
            if (stored == null)
            {
                return default(T) == null;
            }
            try
            {
                var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                value = (T)(target.IsEnum ? Enum.Parse(target, stored.ToString()) : Convert.ChangeType(stored, target, CultureInfo.InvariantCulture));
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }
    }
}
