// Заглушка пакета ReactiveUI.Fody (не раздаётся): атрибут [Reactive].
using System;

namespace ReactiveUI.Fody.Helpers
{
	/// <summary>
	/// Свойство, сеттер которого ModuleWeaver переписывает в RaiseAndSetIfChanged.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ReactiveAttribute : Attribute
	{
	}
}
