using UnityEngine;

/// <summary>
/// Simple class that toggles a flag for each instance that
/// will be used to disable itself when the help guide is opened
/// </summary>
public class HelpDisabler : MonoBehaviour 
{
	/// <summary>
	/// Registering in Start means an object that never became active is not hidden or shown again.
	/// </summary>
	private void Start()
	{
		HelpController.AddDisabler(this);
	}
	
	private void OnDestroy()
	{
		HelpController.RemoveDisabler(this);
	}
	
	public virtual void HelpGuideStart()
	{
		gameObject.SetActive(false);
	}
	
	public virtual void HelpGuideEnd()
	{
		gameObject.SetActive(true);
	}
}
