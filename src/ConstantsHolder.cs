/*
 * Declares an internal sealed class that inherits ConstU and adds no members of its own.
 */
using Qaction.Utils;

internal sealed class ConstantsHolder : ConstU {
}
