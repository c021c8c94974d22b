using System;

/// <summary>
/// Marks an enum field whose value is a combination of flags of the given enum type, so an editor
/// shows it as a set of checkboxes rather than a single choice.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class BitMask : Attribute
{
	private readonly Type _enumType;

	public BitMask(Type enumType)
	{
		_enumType = enumType;
	}

	public Type EnumType
	{
		get { return _enumType; }
	}
}
