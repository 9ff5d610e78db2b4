// Plays the compiler host's part: loads the handle core and shows what one language sees of it.
using RuntimeCore;
using RuntimeCore.Handle;

IRuntimeCore core = new HandleRuntimeCore();
// Stops with the usage message if no language is given or the bindings, which match keys ignoring
// case, have none for it.
if (args.Length == 0 || !core.LanguageBindings.TryGetValue(args[0], out var bindingFactory))
{
    Console.Error.WriteLine($"usage: LANGUAGE [OUTPUT.c], where LANGUAGE is one of {string.Join(", ", core.Definition.Languages)}");
    return 1;
}
// Prints the C functions the definition assigns to this language, before any binding is built.
Console.WriteLine($"C functions: {string.Join(", ", core.Definition.ApiFunctionsByLanguage[args[0]])}");
var binding = bindingFactory();
foreach (var type in binding.Types)
    Console.WriteLine($"Type {type.Name}: {type.CType}");
foreach (var member in binding.Members)
    Console.WriteLine($"{member.Kind} {member.Name}({string.Join(", ", member.Parameters.Select(parameter => $"{parameter.Name} {parameter.Type}"))}) : {member.ReturnType}{(member.GeneratedCName is null ? "" : $" -> {member.GeneratedCName}")}");
// An optional second argument names a file that receives the C runtime source.
if (args.Length > 1)
    File.WriteAllText(args[1], core.GetSourceTemplate(new RuntimeCoreContext()));
return 0;
