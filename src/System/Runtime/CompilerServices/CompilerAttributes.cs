/*
 * Declares two internal attribute types in the namespaces where the C# compiler expects them, for
 * target frameworks that do not supply them.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Holds the version number passed to the constructor.
        /// </summary>
        public readonly int Version;

        public RefSafetyRulesAttribute(int version)
        {
            Version = version;
        }
    }
}
namespace Microsoft.CodeAnalysis
{
    [Microsoft.CodeAnalysis.EmbeddedAttribute]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
	}
}
