// Stand-in for the TNet networking plug-in's RFC attribute: marks a method that TNObject.Send can call.

using System;

namespace TNet
{
	/// <summary>
	/// Remote Function Call: a method that can be called by name (or by id, when given one) through TNObject.Send.
	/// </summary>

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RFC : Attribute
	{
		/// <summary>
		/// Id the function can be called by; 0 when it is called by name only.
		/// </summary>

		public byte id;

		public RFC () { }
		public RFC (byte rfcID) { id = rfcID; }
	}
}
