/*
 * Declares a public sealed subclass of EnumU whose empty body adds nothing to what it inherits.
 */
using Qaction.Utils;

public sealed class EnumHelper : EnumU {
}
