/*
 * Base behaviour for effects that either stay until removed elsewhere (Manual) or destroy
 * themselves after DestructionMode.Seconds (Duration, 2 by default), with the wait started from
 * Start. OnDestroy raises Done, which CoroutineWaitForEffectCompletion uses to let another
 * coroutine wait for the effect to end.
 */
using UnityEngine;
using System.Collections;
public class EffectBase : MonoBehaviour 
{
	[HideInInspector]
	public Faction MyFaction;
    public EffectDestructionType DestructionMode;
	
	protected static string kPrefabResourcePath = string.Empty; 
	
	protected event System.Action<EffectBase> Done = delegate {};
	
	public virtual void OnDestroy()
	{
		Done(this);
		Done = null;
	}
	
	private void Start()
	{
		StartCoroutine(CoroutineDisplayEffect());
	}
	
	protected virtual IEnumerator CoroutineDisplayEffect()
	{
		switch(DestructionMode.DestroyMode)
		{
		case EffectDestructionType.DestroyType.Manual : // leave effect forever
			yield break;
		case EffectDestructionType.DestroyType.Duration :
			yield return new WaitForSeconds(DestructionMode.Seconds);
			break;
		}
		Destroy(this.gameObject);
	}
	
	public static IEnumerator CoroutineWaitForEffectCompletion(EffectBase effectToWaitOn)
	{
		bool isDone = false;
		effectToWaitOn.Done += ((obj) => isDone = true);
		// Polled once per frame until the effect's OnDestroy raises Done.
		while(!isDone)
		{
			yield return null;
		}
	}
}

[System.Serializable]
public class EffectDestructionType
{
	public enum DestroyType
	{
		Manual,
		Duration,
	}
	
	public DestroyType DestroyMode = DestroyType.Duration;
	public float Seconds = 2.0f;
}
