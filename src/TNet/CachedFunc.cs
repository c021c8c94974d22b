using System.Reflection;
using System;

namespace TNet
{
	/// <summary>
	/// Reflection-based method invoker.
	/// </summary>

	public struct CachedFunc
	{
		/// <summary>
		/// Function ID. Can be used for quick identification purposes.
		/// </summary>

		public byte id;

		/// <summary>
		/// Object that the method will be called on.
		/// </summary>

		public object obj;

		/// <summary>
		/// Cached method reference.
		/// </summary>

		public MethodInfo func;

		/// <summary>
		/// List of parameters it expects to receive.
		/// </summary>

		public ParameterInfo[] parameters;
	}
}
