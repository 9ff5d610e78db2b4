namespace RuntimeCore;

/// <summary>
/// A runtime core as the compiler host loads it: the C functions it offers, what each language
/// sees of them, and the C runtime compiled into every generated program.
/// </summary>
public interface IRuntimeCore
{
    RuntimeCoreDefinition Definition { get; }
    /// <summary>Binding factories keyed by language, matched ignoring case.</summary>
    IReadOnlyDictionary<string, Func<RuntimeLanguageBinding>> LanguageBindings { get; }
    string GetSourceTemplate(RuntimeCoreContext context);
}

public sealed record RuntimeCoreContext;

public sealed record RuntimeCoreDefinition(string Name, string DisplayName, string Description, IReadOnlyList<string> Dependencies, IReadOnlyList<string> Functions, bool Flag1, bool Flag2, IReadOnlyList<string> Languages)
{
    /// <summary>The C functions each language may call, keyed as in Languages.</summary>
    public IReadOnlyDictionary<string, IReadOnlyList<string>> ApiFunctionsByLanguage { get; init; } = new Dictionary<string, IReadOnlyList<string>>();
}

public sealed record RuntimeLanguageBinding(string Language, IReadOnlyList<RuntimeLanguageType> Types, IReadOnlyList<RuntimeLanguageMember> Members);

public sealed record RuntimeLanguageType(string Name, string CType, string Description);

public sealed record RuntimeLanguageParameter(string Name, string Type);

/// <summary>GeneratedCName is the C function a procedure calls, and null for a constant.</summary>
public sealed record RuntimeLanguageMember(RuntimeLanguageMemberKind Kind, string Name, IReadOnlyList<RuntimeLanguageParameter> Parameters, string ReturnType, string Description, string? GeneratedCName);

public enum RuntimeLanguageMemberKind { Procedure, Constant }
