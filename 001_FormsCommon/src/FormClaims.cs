/*
 * String keys declared const, so callers compile the literal values into their own code.
 */
namespace Forms.Common
{
    public static class FormClaims
    {
        public const string Groups = "com.forms.groups";
        public const string Company = "com.forms.company";

        public const string Flow = "com.forms.flow";
    }
}
