/*
 * Declares six static fields shared across Module1, each marked with FixedAddressValueType so the
 * runtime keeps its storage at one fixed address for the program's lifetime.
 */
using System.Runtime.CompilerServices;
using e;

internal partial class Module1
{
	[FixedAddressValueType]
	internal static Progress startProgress;

	[FixedAddressValueType]
	internal static Progress endProgress;

	[FixedAddressValueType]
	internal static int pendingCount;

	[FixedAddressValueType]
	internal static bool isPending;

	[FixedAddressValueType]
	internal static Progress leftProgress;

	[FixedAddressValueType]
	internal static Progress rightProgress;
}
