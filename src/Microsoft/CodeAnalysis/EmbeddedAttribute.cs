namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that a type has been synthesized by the compiler.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        /// <summary>
        /// Returns a fixed string; it does not depend on any state of the attribute.
        /// </summary>
        public static string b2c5ca7415abfc36d8dc04cb9f02cfdc() {
            return "kec884d5c2ee58f2e58e5e9a60c3da42";
        }
        /// <summary>
        /// Also returns a constant, distinct from the one above.
        /// </summary>
        public static string k40f64kecd554218bc4c735531ed63d8() {
            return "k6a17ae3ad5dkff3bbek8e995a9c9ea1";
        }
    }
}
