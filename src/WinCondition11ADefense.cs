/*
 * Passes its XML element straight to WinConditionHoldTheLineDefense and adds no behaviour.
 */
using System.Xml.Linq;

public class WinCondition11ADefense : WinConditionHoldTheLineDefense
{
	#region Constructors

	public WinCondition11ADefense(XElement element)
		: base(element)
	{

	} // end Constructors

	#endregion // Constructors
}
