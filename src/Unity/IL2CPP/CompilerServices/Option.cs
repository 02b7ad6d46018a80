/*
 * Lists three runtime check kinds, numbered from 1 to 3.
 */
namespace Unity.IL2CPP.CompilerServices
{
	public enum Option
	{
		NullChecks = 1,
		ArrayBoundsChecks,
		DivideByZeroChecks
	}
}
