namespace RuntimeCore.Handle.Tests;

public sealed class HandleRuntimeCoreTests
{
    private readonly IRuntimeCore core = new HandleRuntimeCore();

    private RuntimeLanguageBinding Binding(string language) => core.LanguageBindings[language]();

    private IEnumerable<string> CalledFunctions(string language) => Binding(language).Members.Where(member => member.Kind == RuntimeLanguageMemberKind.Procedure).Select(member => member.GeneratedCName!);

    private RuntimeLanguageMember Member(string language, string name) => Binding(language).Members.Single(member => member.Name == name);

    [Fact]
    public void EachBindingCallsExactlyTheApiFunctionsOfItsLanguage()
    {
        foreach (var language in core.Definition.Languages)
            Assert.Equal(core.Definition.ApiFunctionsByLanguage[language].Order(), CalledFunctions(language).Order());
        string[] lists = [.. new[] { "c", "cobol", "basic", "plm-bounded" }.Select(language => string.Join(",", core.Definition.ApiFunctionsByLanguage[language].Order()))];
        Assert.Equal(lists.Length, lists.Distinct().Count());
    }

    [Fact]
    public void BindingsFollowTheRulesOfEachLanguage()
    {
        Assert.Equal([("HANDLE_GET_SS$", "String", "rb_handle_get_ss"), ("HANDLE_GET_IS$", "String", "rb_handle_get_is")], Binding("basic").Members.Where(member => member.Name.EndsWith('$')).Select(member => (member.Name, member.ReturnType, member.GeneratedCName)));

        foreach (var (name, function) in new[] { ("HANDLE-GET-SS", "rb_handle_get_ss_copy"), ("HANDLE-GET-IS", "rb_handle_get_is_copy") })
        {
            var cobolGetter = Member("cobol", name);
            Assert.Equal((4, function), (cobolGetter.Parameters.Count, cobolGetter.GeneratedCName));
        }

        Assert.Equal(["int", "const char *", "char *", "size_t"], Member("c", "rb_handle_get_ss_copy").Parameters.Select(parameter => parameter.Type));
        Assert.Equal(["int", "int", "char *", "size_t"], Member("c", "rb_handle_get_is_copy").Parameters.Select(parameter => parameter.Type));
        Assert.All(core.Definition.Languages.Where(language => language != "c"), language => Assert.DoesNotContain(Binding(language).Members, member => member.Name.Contains("copy", StringComparison.OrdinalIgnoreCase)));

        var integerOnly = Binding("plm-bounded").Members;
        Assert.Equal(8, integerOnly.Count(member => member.Kind == RuntimeLanguageMemberKind.Procedure));
        Assert.Equal(["HANDLE_INTEGER_INTEGER"], integerOnly.Where(member => member.Kind == RuntimeLanguageMemberKind.Constant).Select(member => member.Name));

        Assert.Equal(Binding("cobol").Members.Select(member => (member.Name, member.ReturnType, member.GeneratedCName)), Binding("CoBoL").Members.Select(member => (member.Name, member.ReturnType, member.GeneratedCName)));
    }
}
