/// <summary>
/// Goal hex that lights a brazier when captured.
/// </summary>
public class MissionHexRush : MissionHexImportant
{
	#region Member Variables

	private EffectBase					_effect			= null;
	
	private EffectBase					_brazier		= null;
	
	private bool						_isLit			= false;

	#endregion // Member Variables

	#region MonoBehaviour Overrides

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		 _effect = EffectFactory.Create(EffectType.GoalHex, transform.position);

		_brazier = EffectFactory.Create(EffectType.BrazierController, transform.position);

	} // end Awake

	#endregion // MonoBehaviour Overrides

	#region Public Members

	public bool IsLit
	{
		get { return _isLit; }
	}

	/// <summary>
	/// Captures the hex.
	/// </summary>
	public void CaptureHex()
	{
		// The lit flag is set before the effects so IsLit holds even if the effects are missing.
		_isLit = true;

		// attempt to destroy effect
		if (_effect != null)
		{
			Destroy(_effect.gameObject);
		} // end if

		// attempt to turn on fires
		if (_brazier != null)
		{
			// The brazier effect may lack the controller, in which case no fire is lit.
			BrazierController controller = _brazier.GetComponent<BrazierController>();
			
			if (controller != null)
			{
				controller.LightFires();
			} // end if
		} // end if

	} // end CaptureHex

	#endregion // Public Members
} // end class
