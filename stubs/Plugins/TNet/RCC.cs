// Stand-in for the TNet networking plug-in's RCC attribute: marks a static creation function that
// TNManager.CreateEx calls, on every client of the channel, to build an object from the values sent.

using System;

namespace TNet
{
	/// <summary>
	/// Remote Creation Call: a static function that builds a GameObject from the values given and returns it.
	/// </summary>

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RCC : Attribute
	{
		/// <summary>
		/// Id that TNManager.CreateEx calls the function by.
		/// </summary>

		public int id;

		public RCC (int rccID) { id = rccID; }
	}
}
