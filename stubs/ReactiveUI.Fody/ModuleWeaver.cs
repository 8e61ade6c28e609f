// Заглушка пакета ReactiveUI.Fody (не раздаётся): ткач Fody, который переписывает сеттер каждого
// автосвойства с [Reactive] в вызов ReactiveUI RaiseAndSetIfChanged на его поле.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class ModuleWeaver : BaseModuleWeaver
{
	public override IEnumerable<string> GetAssembliesForScanning()
	{
		yield return "ReactiveUI";
	}

	public override void Execute()
	{
		var raiseAndSetIfChanged = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions")
			.Methods.Single(method => method.Name == "RaiseAndSetIfChanged"));

		// Only [Reactive] properties are rewritten here; the ReactiveUI.Fody weaver also handles
		// [ObservableAsProperty] properties.
		var properties = ModuleDefinition.GetTypes()
			.SelectMany(type => type.Properties)
			.Where(property => property.CustomAttributes
				.Any(attribute => attribute.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute"));

		foreach (var property in properties)
		{
			var field = property.DeclaringType.Fields.Single(item => item.Name == $"<{property.Name}>k__BackingField");
			var call = new GenericInstanceMethod(raiseAndSetIfChanged)
			{
				GenericArguments = { property.DeclaringType, property.PropertyType }
			};

			var body = property.SetMethod.Body;
			body.Instructions.Clear();
			var il = body.GetILProcessor();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldflda, field);
			il.Emit(OpCodes.Ldarg_1);
			il.Emit(OpCodes.Ldstr, property.Name);
			il.Emit(OpCodes.Call, call);
			il.Emit(OpCodes.Pop);
			il.Emit(OpCodes.Ret);
		}
	}

	public override bool ShouldCleanReference => false;
}
