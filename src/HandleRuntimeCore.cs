/*
 * Defines a fixed-size key/value store written in C, and the way each supported language names and
 * calls it. GetSourceTemplate returns the C source. DefineBindings builds the procedures and
 * type-code constants for one language, with names and parameter types in that language's
 * spelling. Each procedure is tied to a C function through its index into Functions. Languages in
 * StringLanguages also get the string-keyed and string-valued operations, while those in
 * IntegerLanguages get only the integer/integer ones. LanguageBindings builds a binding on
 * request, and Definition publishes the C function names each binding refers to, so the two must
 * stay in step.
 */
namespace RuntimeCore.Handle;

/// <summary>
/// The static arrays below are shared by all instances; an instance holds only the dictionary and
/// definition built from them when it is constructed.
/// </summary>
public sealed class HandleRuntimeCore : IRuntimeCore
{
    /// <summary>
    /// Builds the member list in a fixed order: the integer procedures, the string procedures for
    /// string languages, the C-only copy procedures, then the type-code constants. Each procedure
    /// takes its display name from names and its C name from Functions at the same index, so both
    /// must keep the 18-entry order of Functions. A language in neither list still gets the integer
    /// set, with number falling back to Integer.
    /// </summary>
    private static RuntimeLanguageBinding DefineBindings(string language)
    {
        // Decides whether the string procedures and type codes 1 to 3 are added. plm-bounded and
        // modula-2-bounded have text spellings below but are not in this list, so they get only
        // the integer members.
        var stringHandle = StringLanguages.Contains(language, StringComparer.OrdinalIgnoreCase);
        // cobol and c are compared without case here, but the switches below match exact text;
        // when called through LanguageBindings they receive the lowercase spelling taken from the
        // language arrays.
        var cobol = language.Equals("cobol", StringComparison.OrdinalIgnoreCase);
        var c = language.Equals("c", StringComparison.OrdinalIgnoreCase);
        // Integer type name in the target language, used for handles, type codes, integer keys and
        // values, counts and nonzero/zero results. C is tested first and gets int. Any name not in
        // the switch, such as portable-b, falls to Integer, while basic gets Double.
        var number = c ? "int" : language switch { "basic" => "Double", "pascal" => "Integer", "cobol" => "INTEGER", "plm-bounded" => "INTEGER", "modula-2-bounded" => "INTEGER", "ratfor-c11" => "int", "awk-bounded" => "Number", _ => "Integer" };
        // String type name, used only for string keys and values. C gets const char * because the
        // template getters return a pointer into the record array. The empty default can only
        // reach languages outside StringLanguages, and those never receive a member that uses
        // text.
        var text = c ? "const char *" : language switch { "basic" or "pascal" => "String", "cobol" => "STRING", "plm-bounded" => "BYTE[]", "modula-2-bounded" => "ARRAY OF CHAR", "awk-bounded" or "ratfor-c11" or "tcl-procedural-c11" or "lua-procedural-c11" or "rexx-procedural-c11" or "javascript-procedural-c11" => "String", _ => "" };
        // Display names by position, index for index with Functions: 0 create, 1 count, 2 clear, 3
        // destroy, 4 to 7 set ss/si/is/ii, 8 to 11 get ss/si/is/ii, 12 and 13 the copies, 14 and
        // 15 delete, 16 and 17 has. BASIC adds $ to the two string getters. The default spellings
        // match the macros the C template defines, so generated code can call them directly.
        var names = language switch { "basic" => new[] { "HANDLE_CREATE", "HANDLE_COUNT", "HANDLE_CLEAR", "HANDLE_DESTROY", "HANDLE_SET_SS", "HANDLE_SET_SI", "HANDLE_SET_IS", "HANDLE_SET_II", "HANDLE_GET_SS$", "HANDLE_GET_SI", "HANDLE_GET_IS$", "HANDLE_GET_II", "HANDLE_GET_SS_COPY", "HANDLE_GET_IS_COPY", "HANDLE_DELETE_STRING", "HANDLE_DELETE_INTEGER", "HANDLE_HAS_STRING", "HANDLE_HAS_INTEGER" }, "pascal" => new[] { "HandleCreate", "HandleCount", "HandleClear", "HandleDestroy", "HandleSetStringString", "HandleSetStringInteger", "HandleSetIntegerString", "HandleSetIntegerInteger", "HandleGetStringString", "HandleGetStringInteger", "HandleGetIntegerString", "HandleGetIntegerInteger", "HandleGetStringStringCopy", "HandleGetIntegerStringCopy", "HandleDeleteStringKey", "HandleDeleteIntegerKey", "HandleHasStringKey", "HandleHasIntegerKey" }, "cobol" => new[] { "HANDLE-CREATE", "HANDLE-COUNT", "HANDLE-CLEAR", "HANDLE-DESTROY", "HANDLE-SET-SS", "HANDLE-SET-SI", "HANDLE-SET-IS", "HANDLE-SET-II", "HANDLE-GET-SS", "HANDLE-GET-SI", "HANDLE-GET-IS", "HANDLE-GET-II", "HANDLE-GET-SS-COPY", "HANDLE-GET-IS-COPY", "HANDLE-DELETE-STRING", "HANDLE-DELETE-INTEGER", "HANDLE-HAS-STRING", "HANDLE-HAS-INTEGER" }, "c" => Functions, _ => new[] { "HANDLE_CREATE", "HANDLE_COUNT", "HANDLE_CLEAR", "HANDLE_DESTROY", "HANDLE_SET_SS", "HANDLE_SET_SI", "HANDLE_SET_IS", "HANDLE_SET_II", "HANDLE_GET_SS", "HANDLE_GET_SI", "HANDLE_GET_IS", "HANDLE_GET_II", "HANDLE_GET_SS_COPY", "HANDLE_GET_IS_COPY", "HANDLE_DELETE_STRING", "HANDLE_DELETE_INTEGER", "HANDLE_HAS_STRING", "HANDLE_HAS_INTEGER" } };
        // Creates arity parameters named arg1, arg2 and so on. A position with no entry in
        // parameterTypes gets number, so the integer procedures pass no types at all, and entries
        // past arity are ignored. For example, Procedure(8, 2, text, ..., number, text) gives arg1
        // of type number and arg2 of type text, display name names[8] and C name rb_handle_get_ss.
        RuntimeLanguageMember Procedure(int index, int arity, string returnType, string description, params string[] parameterTypes) => new(RuntimeLanguageMemberKind.Procedure, names[index], Enumerable.Range(0, arity).Select(parameter => new RuntimeLanguageParameter($"arg{parameter + 1}", parameterTypes.ElementAtOrDefault(parameter) ?? number)).ToArray(), returnType, description, Functions[index]);
        // Indices 0, 1, 2, 3, 7, 11, 15 and 17 are the same set as IntegerFunctions, which
        // Definition publishes for integer languages. The single argument of create is the type
        // code rather than a handle.
        var members = new List<RuntimeLanguageMember>
        {
            Procedure(0, 1, number, "Create a typed key/value handle; returns zero when no handle slot is available."),
            Procedure(1, 1, number, "Return the number of records in a valid handle."),
            Procedure(2, 1, number, "Remove every record from a valid handle."),
            Procedure(3, 1, number, "Release a valid handle."),
            Procedure(7, 3, number, "Insert or replace an integer/integer record."),
            Procedure(11, 2, number, "Read an integer value by integer key; use HandleHasIntegerKey to distinguish a missing key from value zero."),
            Procedure(15, 2, number, "Delete a record by integer key."),
            Procedure(17, 2, number, "Return nonzero if an integer key exists.")
        };
        if (stringHandle)
        {
            // Each call lists explicit types because the handle and integer positions take number
            // while key and value positions take text. For COBOL, indices 8 and 10 keep their
            // display names but take handle, key, buffer and capacity, and the with expression
            // replaces only the C name, so HANDLE-GET-SS runs rb_handle_get_ss_copy.
            // CobolFunctions mirrors this swap.
            members.AddRange(
            [
                Procedure(4, 3, number, "Insert or replace a string/string record.", number, text, text),
                Procedure(5, 3, number, "Insert or replace a string/integer record.", number, text, number),
                Procedure(6, 3, number, "Insert or replace an integer/string record.", number, number, text),
                cobol
                    ? Procedure(8, 4, number, "Copy a string/string value into a COBOL output buffer; arguments are handle, key, buffer, capacity.", number, text, text, number) with { GeneratedCName = Functions[12] }
                    : Procedure(8, 2, text, "Read a string value by string key; returns an empty string when absent. Check HandleHasStringKey to distinguish an empty value.", number, text),
                Procedure(9, 2, number, "Read an integer value by string key; use HandleHasStringKey to distinguish a missing key from value zero.", number, text),
                cobol
                    ? Procedure(10, 4, number, "Copy an integer/string value into a COBOL output buffer; arguments are handle, key, buffer, capacity.", number, number, text, number) with { GeneratedCName = Functions[13] }
                    : Procedure(10, 2, text, "Read a string value by integer key; returns an empty string when absent. Check HandleHasIntegerKey to distinguish an empty value.", number, number),
                Procedure(14, 2, number, "Delete a record by string key.", number, text),
                Procedure(16, 2, number, "Return nonzero if a string key exists.", number, text)
            ]);
        }
        // Only C receives the buffer-copy functions as separate members.
        if (c)
        {
            // The buffer is typed char * because the copy writes into it, and the capacity must
            // count the terminator. A 5-character value fails with capacity 5 and succeeds with
            // capacity 6.
            members.AddRange(
            [
                Procedure(12, 4, number, "Copy a string/string value into a caller-provided output buffer.", number, text, "char *", "size_t"),
                Procedure(13, 4, number, "Copy an integer/string value into a caller-provided output buffer.", number, number, "char *", "size_t")
            ]);
        }
        if (stringHandle)
        {
            // Type codes 1 to 3 are added only for string languages, because those handle types
            // can be used only through the string procedures. C gets the RB_ names, COBOL the
            // hyphenated ones, and the others the underscore names, which the template defines as
            // aliases. The numeric values appear only in the descriptions, and the constants carry
            // no C function name.
            members.AddRange(
            [
                new RuntimeLanguageMember(RuntimeLanguageMemberKind.Constant, c ? "RB_HANDLE_STRING_STRING" : language == "cobol" ? "HANDLE-STRING-STRING" : "HANDLE_STRING_STRING", Array.Empty<RuntimeLanguageParameter>(), number, "String key and string value type code (1).", null),
                new RuntimeLanguageMember(RuntimeLanguageMemberKind.Constant, c ? "RB_HANDLE_STRING_INTEGER" : language == "cobol" ? "HANDLE-STRING-INTEGER" : "HANDLE_STRING_INTEGER", Array.Empty<RuntimeLanguageParameter>(), number, "String key and integer value type code (2).", null),
                new RuntimeLanguageMember(RuntimeLanguageMemberKind.Constant, c ? "RB_HANDLE_INTEGER_STRING" : language == "cobol" ? "HANDLE-INTEGER-STRING" : "HANDLE_INTEGER_STRING", Array.Empty<RuntimeLanguageParameter>(), number, "Integer key and string value type code (3).", null)
            ]);
        }
        // Code 4 is added for every language so that integer-only languages can pass a valid code
        // to create; any code outside 1 to 4 makes create return 0.
        members.Add(new RuntimeLanguageMember(RuntimeLanguageMemberKind.Constant, c ? "RB_HANDLE_INTEGER_INTEGER" : language == "cobol" ? "HANDLE-INTEGER-INTEGER" : "HANDLE_INTEGER_INTEGER", Array.Empty<RuntimeLanguageParameter>(), number, "Integer key and integer value type code (4).", null));
        // Handles are plain ints in the C source. Successful ids start at 1, and 0 signals that
        // create failed.
        var types = new[] { new RuntimeLanguageType("Handle", "int", "Opaque positive integer handle.") };
        return new RuntimeLanguageBinding(language, types, members);
    }

    /// <summary>
    /// This order is the index contract used by names, by Procedure and by the derived arrays
    /// below, so reordering it changes which C function each member calls. It must stay above those
    /// arrays, because static initializers run in text order and they read Functions.
    /// </summary>
    private static readonly string[] Functions = ["rb_handle_create", "rb_handle_count", "rb_handle_clear", "rb_handle_destroy", "rb_handle_set_ss", "rb_handle_set_si", "rb_handle_set_is", "rb_handle_set_ii", "rb_handle_get_ss", "rb_handle_get_si", "rb_handle_get_is", "rb_handle_get_ii", "rb_handle_get_ss_copy", "rb_handle_get_is_copy", "rb_handle_delete_string", "rb_handle_delete_integer", "rb_handle_has_string", "rb_handle_has_integer"];
    /// <summary>
    /// Languages that get the string procedures; both dictionaries and DefineBindings match these
    /// without case. A name must not also appear in IntegerLanguages, or building the
    /// case-insensitive dictionaries throws on the duplicate key.
    /// </summary>
    private static readonly string[] StringLanguages = ["basic", "c", "pascal", "cobol", "ratfor-c11", "awk-bounded", "tcl-procedural-c11", "rexx-procedural-c11", "lua-procedural-c11", "javascript-procedural-c11"];
    /// <summary>
    /// Languages limited to the integer/integer handle type; their bindings and published functions
    /// cover only the eight procedures in IntegerFunctions.
    /// </summary>
    private static readonly string[] IntegerLanguages = ["plm-bounded", "modula-2-bounded", "portable-b", "sql-c11-bounded", "compact-forth-79", "lisp-integer-subset", "algol60-bounded", "small-bcpl-block", "fortran77-bounded"];
    /// <summary>
    /// The same eight indices that DefineBindings always adds, so the published list for integer
    /// languages matches their members.
    /// </summary>
    private static readonly string[] IntegerFunctions = [Functions[0], Functions[1], Functions[2], Functions[3], Functions[7], Functions[11], Functions[15], Functions[17]];
    /// <summary>
    /// All 18 names minus the two copy functions, leaving 16, which is what the non-C, non-COBOL
    /// string languages call.
    /// </summary>
    private static readonly string[] StringFunctions = Functions.Except(new[] { Functions[12], Functions[13] }, StringComparer.Ordinal).ToArray();
    /// <summary>
    /// Drops the pointer-returning getters 8 and 10 and appends the copy functions 12 and 13, again
    /// 16 names. This matches the COBOL members whose C names were swapped.
    /// </summary>
    private static readonly string[] CobolFunctions = StringFunctions.Except(new[] { Functions[8], Functions[10] }, StringComparer.Ordinal).Concat(new[] { Functions[12], Functions[13] }).ToArray();
    /// <summary>
    /// The C template keeps every table in fixed static storage: 32 handles of 256 records each,
    /// with keys and values of at most 255 characters plus the terminator. Create returns 0 for a
    /// type code outside 1 to 4 or when no slot is free. The id search tries at most 33 consecutive
    /// candidates and wraps to 1 at INT_MAX or below 1. At most 32 ids are ever active, so one of
    /// those candidates is free. Ids are reused only after a wrap, and a handle of 0 or below never
    /// resolves. The string getters return a pointer into the record array, and deletes shift later
    /// records down one place to keep insertion order. A later set, delete or clear on that handle
    /// can therefore change the text such a pointer shows. The copy variants return 0 for a missing
    /// key, a bad handle, a handle of another type or a value too long for the buffer. When the
    /// value is too long, the output becomes an empty string.
    /// </summary>
    public string GetSourceTemplate(RuntimeCoreContext context) => """
#include <limits.h>
#include <stddef.h>
#include <string.h>
#define RB_HANDLE_STRING_STRING 1
#define RB_HANDLE_STRING_INTEGER 2
#define RB_HANDLE_INTEGER_STRING 3
#define RB_HANDLE_INTEGER_INTEGER 4
#define HANDLE_STRING_STRING RB_HANDLE_STRING_STRING
#define HANDLE_STRING_INTEGER RB_HANDLE_STRING_INTEGER
#define HANDLE_INTEGER_STRING RB_HANDLE_INTEGER_STRING
#define HANDLE_INTEGER_INTEGER RB_HANDLE_INTEGER_INTEGER
#define HANDLE_CREATE rb_handle_create
#define HANDLE_COUNT rb_handle_count
#define HANDLE_CLEAR rb_handle_clear
#define HANDLE_DESTROY rb_handle_destroy
#define HANDLE_SET_SS rb_handle_set_ss
#define HANDLE_SET_SI rb_handle_set_si
#define HANDLE_SET_IS rb_handle_set_is
#define HANDLE_SET_II rb_handle_set_ii
#define HANDLE_GET_SS rb_handle_get_ss
#define HANDLE_GET_SI rb_handle_get_si
#define HANDLE_GET_IS rb_handle_get_is
#define HANDLE_GET_II rb_handle_get_ii
#define HANDLE_DELETE_STRING rb_handle_delete_string
#define HANDLE_DELETE_INTEGER rb_handle_delete_integer
#define HANDLE_HAS_STRING rb_handle_has_string
#define HANDLE_HAS_INTEGER rb_handle_has_integer
#define RB_HANDLE_MAX_HANDLES 32
#define RB_HANDLE_MAX_RECORDS 256
#define RB_HANDLE_STRING_CAPACITY 256
typedef struct { int key_integer; int value_integer; char key_string[RB_HANDLE_STRING_CAPACITY]; char value_string[RB_HANDLE_STRING_CAPACITY]; } rb_handle_record;
typedef struct { int active; int id; int type; int count; rb_handle_record records[RB_HANDLE_MAX_RECORDS]; } rb_handle_state;
static rb_handle_state rb_handle_states[RB_HANDLE_MAX_HANDLES];
static int rb_handle_next_id = 1;
static int rb_handle_lookup(int handle) {
    if (handle <= 0) return -1;
    for (int i = 0; i < RB_HANDLE_MAX_HANDLES; ++i)
        if (rb_handle_states[i].active && rb_handle_states[i].id == handle) return i;
    return -1;
}
static int rb_handle_type_valid(int type) { return type >= RB_HANDLE_STRING_STRING && type <= RB_HANDLE_INTEGER_INTEGER; }
static int rb_handle_key_index(int slot, const char *key) {
    if (!key) return -1;
    for (int i = 0; i < rb_handle_states[slot].count; ++i)
        if (!strcmp(rb_handle_states[slot].records[i].key_string, key)) return i;
    return -1;
}
static int rb_handle_integer_key_index(int slot, int key) {
    for (int i = 0; i < rb_handle_states[slot].count; ++i)
        if (rb_handle_states[slot].records[i].key_integer == key) return i;
    return -1;
}
static int rb_handle_create(int type) {
    if (!rb_handle_type_valid(type)) return 0;
    int slot = -1;
    for (int i = 0; i < RB_HANDLE_MAX_HANDLES; ++i) if (!rb_handle_states[i].active) { slot = i; break; }
    if (slot < 0) return 0;
    int id = rb_handle_next_id;
    for (int attempts = 0; attempts <= RB_HANDLE_MAX_HANDLES; ++attempts) {
        if (id <= 0 || id == INT_MAX) id = 1;
        if (rb_handle_lookup(id) < 0) break;
        ++id;
    }
    if (rb_handle_lookup(id) >= 0) return 0;
    rb_handle_next_id = id + 1;
    rb_handle_states[slot].active = 1;
    rb_handle_states[slot].id = id;
    rb_handle_states[slot].type = type;
    rb_handle_states[slot].count = 0;
    return id;
}
static int rb_handle_count(int handle) { int slot = rb_handle_lookup(handle); return slot < 0 ? 0 : rb_handle_states[slot].count; }
static int rb_handle_clear(int handle) { int slot = rb_handle_lookup(handle); if (slot < 0) return 0; rb_handle_states[slot].count = 0; return 1; }
static int rb_handle_destroy(int handle) { int slot = rb_handle_lookup(handle); if (slot < 0) return 0; rb_handle_states[slot].active = 0; rb_handle_states[slot].count = 0; return 1; }
static int rb_handle_set_ss(int handle, const char *key, const char *value) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || rb_handle_states[slot].type != RB_HANDLE_STRING_STRING || !key || !value || strlen(key) >= RB_HANDLE_STRING_CAPACITY || strlen(value) >= RB_HANDLE_STRING_CAPACITY) return 0;
    int index = rb_handle_key_index(slot, key); if (index < 0) { if (rb_handle_states[slot].count >= RB_HANDLE_MAX_RECORDS) return 0; index = rb_handle_states[slot].count++; }
    memmove(rb_handle_states[slot].records[index].key_string, key, strlen(key) + 1); memmove(rb_handle_states[slot].records[index].value_string, value, strlen(value) + 1); return 1;
}
static int rb_handle_set_si(int handle, const char *key, int value) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || rb_handle_states[slot].type != RB_HANDLE_STRING_INTEGER || !key || strlen(key) >= RB_HANDLE_STRING_CAPACITY) return 0;
    int index = rb_handle_key_index(slot, key); if (index < 0) { if (rb_handle_states[slot].count >= RB_HANDLE_MAX_RECORDS) return 0; index = rb_handle_states[slot].count++; }
    memmove(rb_handle_states[slot].records[index].key_string, key, strlen(key) + 1); rb_handle_states[slot].records[index].value_integer = value; return 1;
}
static int rb_handle_set_is(int handle, int key, const char *value) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || rb_handle_states[slot].type != RB_HANDLE_INTEGER_STRING || !value || strlen(value) >= RB_HANDLE_STRING_CAPACITY) return 0;
    int index = rb_handle_integer_key_index(slot, key); if (index < 0) { if (rb_handle_states[slot].count >= RB_HANDLE_MAX_RECORDS) return 0; index = rb_handle_states[slot].count++; }
    rb_handle_states[slot].records[index].key_integer = key; memmove(rb_handle_states[slot].records[index].value_string, value, strlen(value) + 1); return 1;
}
static int rb_handle_set_ii(int handle, int key, int value) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || rb_handle_states[slot].type != RB_HANDLE_INTEGER_INTEGER) return 0;
    int index = rb_handle_integer_key_index(slot, key); if (index < 0) { if (rb_handle_states[slot].count >= RB_HANDLE_MAX_RECORDS) return 0; index = rb_handle_states[slot].count++; }
    rb_handle_states[slot].records[index].key_integer = key; rb_handle_states[slot].records[index].value_integer = value; return 1;
}
static const char *rb_handle_get_ss(int handle, const char *key) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || rb_handle_states[slot].type != RB_HANDLE_STRING_STRING) return "";
    int index = rb_handle_key_index(slot, key); return index < 0 ? "" : rb_handle_states[slot].records[index].value_string;
}
static int rb_handle_get_si(int handle, const char *key) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || rb_handle_states[slot].type != RB_HANDLE_STRING_INTEGER) return 0;
    int index = rb_handle_key_index(slot, key); return index < 0 ? 0 : rb_handle_states[slot].records[index].value_integer;
}
static const char *rb_handle_get_is(int handle, int key) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || rb_handle_states[slot].type != RB_HANDLE_INTEGER_STRING) return "";
    int index = rb_handle_integer_key_index(slot, key); return index < 0 ? "" : rb_handle_states[slot].records[index].value_string;
}
static int rb_handle_get_ii(int handle, int key) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || rb_handle_states[slot].type != RB_HANDLE_INTEGER_INTEGER) return 0;
    int index = rb_handle_integer_key_index(slot, key); return index < 0 ? 0 : rb_handle_states[slot].records[index].value_integer;
}
static int rb_handle_has_string(int handle, const char *key);
static int rb_handle_has_integer(int handle, int key);
static int rb_handle_get_ss_copy(int handle, const char *key, char *output, size_t capacity) {
    if (!output || capacity == 0) return 0; const char *value = rb_handle_get_ss(handle, key); size_t length = strlen(value);
    if (length >= capacity) { output[0] = 0; return 0; } memcpy(output, value, length + 1); return rb_handle_has_string(handle, key) && rb_handle_states[rb_handle_lookup(handle)].type == RB_HANDLE_STRING_STRING;
}
static int rb_handle_get_is_copy(int handle, int key, char *output, size_t capacity) {
    if (!output || capacity == 0) return 0; const char *value = rb_handle_get_is(handle, key); size_t length = strlen(value);
    if (length >= capacity) { output[0] = 0; return 0; } memcpy(output, value, length + 1); return rb_handle_has_integer(handle, key) && rb_handle_states[rb_handle_lookup(handle)].type == RB_HANDLE_INTEGER_STRING;
}
static int rb_handle_delete_string(int handle, const char *key) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || (rb_handle_states[slot].type != RB_HANDLE_STRING_STRING && rb_handle_states[slot].type != RB_HANDLE_STRING_INTEGER)) return 0;
    int index = rb_handle_key_index(slot, key); if (index < 0) return 0; for (int i = index + 1; i < rb_handle_states[slot].count; ++i) rb_handle_states[slot].records[i - 1] = rb_handle_states[slot].records[i]; --rb_handle_states[slot].count; return 1;
}
static int rb_handle_delete_integer(int handle, int key) {
    int slot = rb_handle_lookup(handle); if (slot < 0 || (rb_handle_states[slot].type != RB_HANDLE_INTEGER_STRING && rb_handle_states[slot].type != RB_HANDLE_INTEGER_INTEGER)) return 0;
    int index = rb_handle_integer_key_index(slot, key); if (index < 0) return 0; for (int i = index + 1; i < rb_handle_states[slot].count; ++i) rb_handle_states[slot].records[i - 1] = rb_handle_states[slot].records[i]; --rb_handle_states[slot].count; return 1;
}
static int rb_handle_has_string(int handle, const char *key) {
    int slot = rb_handle_lookup(handle); return slot >= 0 && (rb_handle_states[slot].type == RB_HANDLE_STRING_STRING || rb_handle_states[slot].type == RB_HANDLE_STRING_INTEGER) && rb_handle_key_index(slot, key) >= 0;
}
static int rb_handle_has_integer(int handle, int key) {
    int slot = rb_handle_lookup(handle); return slot >= 0 && (rb_handle_states[slot].type == RB_HANDLE_INTEGER_STRING || rb_handle_states[slot].type == RB_HANDLE_INTEGER_INTEGER) && rb_handle_integer_key_index(slot, key) >= 0;
}
""";
    /// <summary>
    /// Keys are compared without case, but each factory captures the spelling from the arrays, so
    /// looking up COBOL still runs DefineBindings with cobol and hits the exact-text switches. Each
    /// call to a factory builds a new binding, and nothing is cached.
    /// </summary>
    public IReadOnlyDictionary<string, Func<RuntimeLanguageBinding>> LanguageBindings { get; } = StringLanguages.Concat(IntegerLanguages).ToDictionary(language => language, language => (Func<RuntimeLanguageBinding>)(() => DefineBindings(language)), StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// For each language the published list must equal the C names of the procedures DefineBindings
    /// emits. That is all 18 for C, CobolFunctions for COBOL, StringFunctions for the other string
    /// languages and IntegerFunctions otherwise, giving 18, 16, 16 and 8 names. Constants carry no
    /// C name, so they add nothing here.
    /// </summary>
    public RuntimeCoreDefinition Definition { get; } = new("handle", "Handle", "Typed integer handles for bounded key/value records, with string and integer key/value combinations.", Array.Empty<string>(), Functions, false, false, StringLanguages.Concat(IntegerLanguages).ToArray())
    {
        ApiFunctionsByLanguage = StringLanguages.Concat(IntegerLanguages).ToDictionary<string, string, IReadOnlyList<string>>(language => language, language => language.Equals("c", StringComparison.OrdinalIgnoreCase) ? Functions : language.Equals("cobol", StringComparison.OrdinalIgnoreCase) ? CobolFunctions : StringLanguages.Contains(language, StringComparer.OrdinalIgnoreCase) ? StringFunctions : IntegerFunctions, StringComparer.OrdinalIgnoreCase)
    };
}
