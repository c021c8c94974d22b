using System;

/// <summary>
/// Marks a field or property that belongs to the saved or sent state of its object, under the
/// given name or, when none is given, under its own.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SerializedData : Attribute
{
	private readonly string _name;

	public SerializedData()
	{
	}

	public SerializedData(string name)
	{
		_name = name;
	}

	public string Name
	{
		get { return _name; }
	}
}
