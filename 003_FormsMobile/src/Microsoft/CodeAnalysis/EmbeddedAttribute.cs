/*
 * An internal sealed marker attribute with no data; NullableAttribute is tagged with it.
 */
using System;

namespace Microsoft.CodeAnalysis{
internal sealed class EmbeddedAttribute : Attribute { public EmbeddedAttribute() { } }
}
