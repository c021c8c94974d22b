/*
 * Base component for every modifier attached to a game object: it holds the source that created it
 * and the target it affects, and keeps the target informed through ModifierAdded and
 * ModifierRemoved. Subclasses add themselves as components and call Initialize, which finds the
 * target on the same object. Setting Blocked reports the modifier as removed or re-added without
 * destroying it. Destroying the component, directly or through DestroyModifier, runs Shutdown,
 * which raises WillBeDestroyed and then notifies the target and the source.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class ModifierBase : MonoBehaviour
{
	protected IModifierSource _source;
	public IModifierSource Source
	{
		get { return _source; }
		set
		{
			_source = value;
			// Kept in step with _source so the serialized debug name shows the source in the
			// inspector; a null source shows as (None).
			_debugSourceName = _source != null ? _source.ToString() : "(None)";
		}
	}

	protected IModifierTarget _target;
	public IModifierTarget Target
	{
		get { return _target; }
	}

	[SerializeField]
	protected ModifierTiming _timing;

	/// <summary>
	/// Starts as an empty delegate so Shutdown can invoke it without a null check; blockers
	/// subscribe to it to learn when a modifier they blocked goes away.
	/// </summary>
	public System.Action<ModifierBase> WillBeDestroyed = (a) => { };

	[SerializeField]
	protected bool _blocked;
	public virtual bool Blocked
	{
		get { return _blocked; }
		set
		{
			// Setting the same value again returns here and sends no notification to the target.
			if (value == _blocked)
			{
				return;
			}
			_blocked = value;
			if (_target != null)
			{
				if (_blocked)
				{
					_target.ModifierRemoved(this);
				}
				else
				{
					_target.ModifierAdded(this);
				}
			}
		}
	}

	[SerializeField]
	private string _debugSourceName;

	[SerializeField]
	protected bool _isHidden;
	public bool IsHidden
	{
		get { return _isHidden; }
		set { _isHidden = value; }
	}

	[SerializeField]
	protected bool _showInUnitDialog = true;
	public ModifierTiming Timing
	{
		get { return _timing; }
	}

	public bool ShowInUnitDialog
	{
		get { return _showInUnitDialog; }
		set { _showInUnitDialog = value; }
	}

	public virtual void DestroyModifier()
	{
		Destroy(this);
	}

	public virtual IEnumerator CoroutinePerform(CombatResults curResults = null)
	{
		if (_source != null)
		{
			yield return StartCoroutine(_source.CoroutineDisplayEffect(curResults)); //< get a chance to display something if we are supposed to
			if (_source.DestroyModifierAfterDisplay(this))
			{
				DestroyModifier();
			}
		}
	}

	private void OnDestroy()
	{
		Shutdown();
	}

	protected virtual void Initialize(IModifierSource newSource)
	{
		// Once a source or target is set, later calls only log, so a modifier registers with its
		// target at most once.
		if (_source != null || _target != null)
		{
			DebugBehaviour.Log("Modifier has already been initialized: " + gameObject);
			return;
		}
		
		_source = newSource;
		_debugSourceName = _source != null ? _source.ToString() : "(None)";
		// The target must be a component on this same game object.
		_target = this.gameObject.GetComponent(typeof(IModifierTarget)) as IModifierTarget;
		_target.ModifierAdded(this);
	}

	protected virtual void Shutdown()
	{
		// Notifications are sent only when both source and target are set.
		if (_source == null || _target == null)
		{
			return;
		}

		WillBeDestroyed(this);
		_target.ModifierRemoved(this);
		_source.ModifierDestroyed(this);
	}
}
