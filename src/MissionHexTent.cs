/// <summary>
/// Tent hex that is searched on capture and shows whether a shard was found.
/// </summary>
public class MissionHexTent : MissionHexImportant
{
	#region Member Variables

	private EffectBase				_effect			= null;

	private EffectBase				_brazier		= null;

	#endregion // Member Variables

	#region MonoBehaviour Overrides

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_effect = EffectFactory.Create(EffectType.GoalHex, transform.position);
	} // end Awake

	#endregion // MonoBehaviour Overrides

	#region Public Members

	/// <summary>
	/// Captures the hex.
	/// </summary>
	/// <param name="hasGem">If set to <c>true</c> has gem.</param>
	public void CaptureHex(bool hasGem)
	{
		// output successful tent search
		if (hasGem)
		{
			AudioController.Play(SoundHookID.Mission_FoundGem);
			EffectBase effect = EffectFactory.Create(EffectType.SearchTent, transform.position, Faction.Daqan);
			EffectBillboardText text = effect.GetComponent<EffectBillboardText>();
		
			// set the effect text
			if (text != null)
			{
				text.SetEffectFontSize(35);
				text.SetEffectText("Found a Shard!");
			} // end if
		}
		// resolve empty tent
		else
		{
			AudioController.Play(SoundHookID.Mission_TentEmpty);
			EffectBase effect = EffectFactory.Create(EffectType.SearchTent, transform.position, Faction.Uthuk);
			EffectBillboardText text = effect.GetComponent<EffectBillboardText>();
			
			// set the effect text
			if (text != null)
			{
				text.SetEffectFontSize(35);
				text.SetEffectText("Tent is empty!");
			} // end if
		}

		// attempt to destroy effect
		if (_effect != null)
		{
			Destroy(_effect.gameObject);
		} // end if
	} // end CaptureHex

	#endregion // Public Members

} // end class
