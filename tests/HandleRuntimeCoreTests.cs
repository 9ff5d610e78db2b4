/*
 * Tests a handle runtime core from two sides: the language bindings it exposes and the C runtime
 * source it emits. The helpers below build a binding from its factory by language, then pick out
 * the C functions its procedures call or one member by name. The last test appends a C main
 * program to the runtime template, compiles it with cc, runs it, and compares everything it prints
 * with the expected text.
 */
using System.Diagnostics;

namespace RuntimeCore.Handle.Tests;

public sealed class HandleRuntimeCoreTests
{
    private readonly IRuntimeCore core = new HandleRuntimeCore();

    private RuntimeLanguageBinding Binding(string language) => core.LanguageBindings[language]();

    /// <summary>
    /// Only procedures are selected because a constant's GeneratedCName is null.
    /// </summary>
    private IEnumerable<string> CalledFunctions(string language) => Binding(language).Members.Where(member => member.Kind == RuntimeLanguageMemberKind.Procedure).Select(member => member.GeneratedCName!);

    private RuntimeLanguageMember Member(string language, string name) => Binding(language).Members.Single(member => member.Name == name);

    [Fact]
    public void EachBindingCallsExactlyTheApiFunctionsOfItsLanguage()
    {
        foreach (var language in core.Definition.Languages)
            Assert.Equal(core.Definition.ApiFunctionsByLanguage[language].Order(), CalledFunctions(language).Order());
        // Joining each sorted list into one string lets Distinct check that these four languages
        // get pairwise different function sets.
        string[] lists = [.. new[] { "c", "cobol", "basic", "plm-bounded" }.Select(language => string.Join(",", core.Definition.ApiFunctionsByLanguage[language].Order()))];
        Assert.Equal(lists.Length, lists.Distinct().Count());
    }

    [Fact]
    public void BindingsFollowTheRulesOfEachLanguage()
    {
        // The two BASIC string getters, whose names end in '$', return String and call the
        // non-copy C getters.
        Assert.Equal([("HANDLE_GET_SS$", "String", "rb_handle_get_ss"), ("HANDLE_GET_IS$", "String", "rb_handle_get_is")], Binding("basic").Members.Where(member => member.Name.EndsWith('$')).Select(member => (member.Name, member.ReturnType, member.GeneratedCName)));

        // COBOL's getters take four parameters and call the copy variants, which write into a
        // caller's buffer.
        foreach (var (name, function) in new[] { ("HANDLE-GET-SS", "rb_handle_get_ss_copy"), ("HANDLE-GET-IS", "rb_handle_get_is_copy") })
        {
            var cobolGetter = Member("cobol", name);
            Assert.Equal((4, function), (cobolGetter.Parameters.Count, cobolGetter.GeneratedCName));
        }

        Assert.Equal(["int", "const char *", "char *", "size_t"], Member("c", "rb_handle_get_ss_copy").Parameters.Select(parameter => parameter.Type));
        Assert.Equal(["int", "int", "char *", "size_t"], Member("c", "rb_handle_get_is_copy").Parameters.Select(parameter => parameter.Type));
        // Only C exposes the copy functions under their own names; every other language has no
        // member whose name contains copy.
        Assert.All(core.Definition.Languages.Where(language => language != "c"), language => Assert.DoesNotContain(Binding(language).Members, member => member.Name.Contains("copy", StringComparison.OrdinalIgnoreCase)));

        // The bounded PL/M binding offers eight procedures and only the integer/integer record
        // type as a constant.
        var integerOnly = Binding("plm-bounded").Members;
        Assert.Equal(8, integerOnly.Count(member => member.Kind == RuntimeLanguageMemberKind.Procedure));
        Assert.Equal(["HANDLE_INTEGER_INTEGER"], integerOnly.Where(member => member.Kind == RuntimeLanguageMemberKind.Constant).Select(member => member.Name));

        // Mixed-case "CoBoL" must yield the same members as "cobol", since bindings are matched
        // ignoring case.
        Assert.Equal(Binding("cobol").Members.Select(member => (member.Name, member.ReturnType, member.GeneratedCName)), Binding("CoBoL").Members.Select(member => (member.Name, member.ReturnType, member.GeneratedCName)));
    }

    [Fact]
    public void TheCRuntimeKeepsTypedRecordsAsAGeneratedProgramUsesThem()
    {
        var folder = Directory.CreateTempSubdirectory("handle").FullName;
        var source = Path.Combine(folder, "main.c");
        var program = Path.Combine(folder, "main");
        // The runtime must compile as plain C11 with only the main program appended below it.
        File.WriteAllText(source, core.GetSourceTemplate(new RuntimeCoreContext()) + Main);
        Run("cc", "-std=c11", "-o", program, source);
        // With a 5-byte buffer, "two" is copied, "seven" needs 6 bytes so the copy returns 0 and
        // leaves the buffer empty, and "five" fits exactly.
        Assert.Equal("""
            create: 0 0 1
            string/string: 1 1 1 [uno] [] 2 1 [two] 0 1
            integer/integer: 2 1 49 1 1 0
            integer/string: 3 1 [five] 1 1 0
            copy: 1 [two] 1 0 [] 1 1 [five]
            failures: 0 0 1 0
            slots: 30 0

            """, Run(program));
        // The folder is removed only if every assertion above passes.
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Type 0 and 5 are rejected with handle 0, and handles are then numbered 1, 2, 3. Setting an
    /// existing key returns 1 and replaces the value, and a missing key reads as an empty string.
    /// After ii is destroyed only ss and is remain, so thirty more creations succeed and the next
    /// returns 0.
    /// </summary>
    private const string Main = """

        #include <stdio.h>
        static void out(int value) { printf(" %d", value); }
        static void text(const char *value) { printf(" [%s]", value); }
        int main(void) {
            char buffer[5];
            printf("create:");
            out(rb_handle_create(0));
            out(rb_handle_create(5));
            int ss = rb_handle_create(RB_HANDLE_STRING_STRING); out(ss);
            printf("\nstring/string:");
            out(rb_handle_set_ss(ss, "a", "one"));
            out(rb_handle_set_ss(ss, "b", "two"));
            out(rb_handle_set_ss(ss, "a", "uno"));
            text(rb_handle_get_ss(ss, "a"));
            text(rb_handle_get_ss(ss, "x"));
            out(rb_handle_count(ss));
            out(rb_handle_delete_string(ss, "a"));
            text(rb_handle_get_ss(ss, "b"));
            out(rb_handle_has_string(ss, "a"));
            out(rb_handle_count(ss));
            printf("\ninteger/integer:");
            int ii = rb_handle_create(RB_HANDLE_INTEGER_INTEGER); out(ii);
            out(rb_handle_set_ii(ii, 7, 49));
            out(rb_handle_get_ii(ii, 7));
            out(rb_handle_has_integer(ii, 7));
            out(rb_handle_clear(ii));
            out(rb_handle_has_integer(ii, 7));
            printf("\ninteger/string:");
            int is = rb_handle_create(RB_HANDLE_INTEGER_STRING); out(is);
            out(rb_handle_set_is(is, 5, "five"));
            text(rb_handle_get_is(is, 5));
            out(rb_handle_has_integer(is, 5));
            out(rb_handle_clear(is));
            out(rb_handle_count(is));
            printf("\ncopy:");
            out(rb_handle_get_ss_copy(ss, "b", buffer, sizeof buffer)); text(buffer);
            out(rb_handle_set_ss(ss, "c", "seven"));
            out(rb_handle_get_ss_copy(ss, "c", buffer, sizeof buffer)); text(buffer);
            out(rb_handle_set_is(is, 5, "five"));
            out(rb_handle_get_is_copy(is, 5, buffer, sizeof buffer)); text(buffer);
            printf("\nfailures:");
            out(rb_handle_set_ii(ss, 1, 1));
            out(rb_handle_set_ss(0, "a", "b"));
            out(rb_handle_destroy(ii));
            out(rb_handle_destroy(ii));
            printf("\nslots:");
            int created = 0;
            for (int i = 0; i < 30; ++i) { int handle = rb_handle_create(RB_HANDLE_INTEGER_INTEGER); created += handle > 0; }
            out(created);
            out(rb_handle_create(RB_HANDLE_INTEGER_INTEGER));
            printf("\n");
            return 0;
        }
        """;

    private static string Run(string fileName, params string[] arguments)
    {
        // Both streams are redirected so the output can be returned and the error text shown if
        // the run fails.
        using var process = Process.Start(new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true, RedirectStandardError = true })!;
        var output = process.StandardOutput.ReadToEnd();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        // A nonzero exit code fails the test and reports the captured standard error as the
        // message.
        Assert.True(process.ExitCode == 0, error);
        return output;
    }
}
