/*
 * Declares a class whose only member is a parameterless constructor with an empty body.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class IAPManagerFActory
	{
		public IAPManagerFActory ()
		{
		}
	}
}
