/*
 * Carries nullability flags as a byte array, built either from one flag or from an array the
 * caller supplies, plus four methods that return fixed strings without touching the flags.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Represents a compiler-generated attribute that provides semantic nullability on its decorated type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Holds one entry when built from a single byte; readonly fixes the reference, not the
        /// contents.
        /// </summary>
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte flag)
        {
            NullableFlags = new byte[] { flag };
        }

        public NullableAttribute(byte[] flags)
        {
            // Keeps the caller's array reference rather than a copy, so later changes to that
            // array show through NullableFlags, and a null argument leaves the field null.
            NullableFlags = flags;
        }

        public static string cb2e77c7ada69dfa4184f9512094d6bc() {
            return "k2069df68afaf5d2df1dc525k668f2a8";
        }
        public static string becb092ca059d330a76d0bbe2a980da0() {
            return "b6fd000fd086d0c9762a6df3a71d469b";
        }
        public static string kkb0e96d63bkb022kk8adaakd6abd200() {
            return "k56a70875k02e516fk5abbe28722f696";
        }
        public static string b2959b3812b2e6fc612ee76b030c73d7() {
            return "k1886a921k32kk76bffb893fe18201kb";
        }
    }
}
