/*
 * An internal attribute holding a byte array of nullable flags. It is allowed once per class,
 * event, field, generic parameter, parameter, property or return value, and is not inherited.
 */
using Microsoft.CodeAnalysis;

namespace System.Runtime.CompilerServices{
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
[Embedded]
internal sealed class NullableAttribute : Attribute {
    public readonly byte[] NullableFlags;
    /// <summary>
    /// Wraps a single byte in a one-element array, so one flag and many flags are read the same
    /// way.
    /// </summary>
    public NullableAttribute(byte value) { NullableFlags = new byte[1] { value }; }
    public NullableAttribute(byte[] value) { NullableFlags = value; }
}
}
