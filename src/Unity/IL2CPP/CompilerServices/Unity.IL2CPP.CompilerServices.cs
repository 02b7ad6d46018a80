/*
 * Defines an attribute pairing an IL2CPP option with a value, usable several times on one class,
 * method or property and not inherited by derived classes.
 */
namespace Unity.IL2CPP.CompilerServices
{
	[System.AttributeUsageAttribute(System.AttributeTargets.Class | System.AttributeTargets.Method | System.AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
	public class Il2CppSetOptionAttribute : System.Attribute
	{
		public Il2CppSetOptionAttribute (Option option, object value)
		{
			this.Option = option;
			this.Value = value;
		}

		public Option Option { get; private set; }

		public object Value { get; private set; }
	}
}
