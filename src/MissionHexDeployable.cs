using UnityEngine;
using System.Xml.Linq;

/// <summary>
/// Hex where a given player deploys units, with an optional facing read from mission data.
/// </summary>
public class MissionHexDeployable : MissionHexBase 
{
	public const string kXMLParentName = "Deployable";
	public const string kXMLNodeName = "Deploy";
	public const string kXMLAttributeName = "pID";
	private const string kXMLAttributeDeploymentName = "unitDir";

	[SerializeField]
	private int _pID;

	// unit default deployment direction
	public enum DeployUnitFacingDirection
	{
		Default,
		South,
		North
	}

	[SerializeField]
	private DeployUnitFacingDirection _deployUnitDirection;

	public int PlayerID
	{
		set { _pID = value; }
		get { return _pID; }
	}

	public DeployUnitFacingDirection DeployingUnitDirection
	{
		get { return _deployUnitDirection; }
		set { _deployUnitDirection = value; }
	}

	public override void InitializeHex(XElement xmlElement)
	{
		// exit gracefully if the xml element is invalid
		if (xmlElement == null)
		{
			return;
		} // end if

		// set deployment direction
		_deployUnitDirection = DeployUnitFacingDirection.Default;
		XAttribute deploymentXml = xmlElement.Attribute(kXMLAttributeDeploymentName);

		// set deployment direction based on xml
		if (deploymentXml != null)
		{
			_deployUnitDirection = FENVIBEXTools.ParseEnumFromString<DeployUnitFacingDirection>(deploymentXml.Value);
		} // end if

	} // end InitializeHex
}
