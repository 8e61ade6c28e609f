using System;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Converters
{
	/// <summary>
	/// Преобразует true в <see cref="Visibility.Hidden"/>, false в <see cref="Visibility.Visible"/>.
	/// </summary>
	public class TrueToHiddenConverter : IBindingTypeConverter
	{
		/// <inheritdoc />
		public int GetAffinityForObjects(Type fromType, Type toType)
		{
			// 100 makes this converter win bool to Visibility bindings; 0 keeps it out of every
			// other type pair.
			return fromType == typeof(bool) && toType == typeof(Visibility) ? 100 : 0;
		}

		/// <inheritdoc />
		public bool TryConvert(object from, Type toType, object conversionHint, out object result)
		{
			// Anything other than a boxed true, including null, becomes Visible. Conversion never
			// fails.
			result = from is true ? Visibility.Hidden : Visibility.Visible;
			return true;
		}
	}
}
