/*
 * Plays the lore shield animations: a shield growing in, a cancelled shield that pops up at a
 * spawn point and bursts, and a shield being destroyed in place or moved to the spawn point. The
 * methods return coroutines for the caller to run. Each one sets a colour on the shield's shared
 * material, then uses tweens and a particle burst. The shield is deactivated after the burst:
 * CoroutineDestroyShield waits for the particles to finish, and the other two wait a fixed 2
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class GameUILoreShield : MonoBehaviour {
	private const float kShowScaleDur 			= 0.5f;

	public GameObject MeshShield						= null;
	public Transform SpawnPoint							= null;
	public ParticleSystem ParticleExplosion				= null;
	public TweenScale TweenScaleShield					= null;
	public TweenPosition TweenPosShield					= null;
	public Vector3 FinalScale;
	/// <summary>
	/// ShowScale is the peak size in the cancel and centre-destroy animations. FinalScale is the
	/// resting size after CoroutineShowNewShield.
	/// </summary>
	private Vector3 ShowScale 							= new Vector3(300f, 300f, 300f);

    public IEnumerator CoroutineShowNewShield(Color colorShield) {
        gameObject.SetActive(true);
        MeshShield.renderer.sharedMaterial.SetColor("_InnerColor", colorShield);
		MeshShield.gameObject.SetActive(true);
		// The shield starts at zero scale at the local origin, so the tween grows it from nothing.
		MeshShield.transform.localScale = Vector3.zero;
		MeshShield.transform.localPosition = Vector3.zero;

		yield return StartCoroutine(FENVIBEXTools.CoroutineStartTween(TweenScaleShield, Vector3.zero, FinalScale, kShowScaleDur));
	}
	
	public IEnumerator CoroutineShowShieldCancelled(Color colorShield) {
		gameObject.SetActive(true);
		MeshShield.renderer.sharedMaterial.SetColor("_InnerColor", colorShield);
		MeshShield.gameObject.SetActive(true);
		MeshShield.transform.localScale = Vector3.zero;
		// The shield moves to the spawn point's x and y but keeps its own z depth.
		MeshShield.transform.position = new Vector3(SpawnPoint.position.x, SpawnPoint.position.y, MeshShield.transform.position.z);
		
		// The shield grows to ShowScale and shrinks back to zero, 0.5 s each, before the explosion
		// plays.
		yield return StartCoroutine(FENVIBEXTools.CoroutineStartTween(TweenScaleShield, Vector3.zero, ShowScale, kShowScaleDur));
		yield return StartCoroutine(FENVIBEXTools.CoroutineStartTween(TweenScaleShield, ShowScale, Vector3.zero, kShowScaleDur));
		ParticleExplosion.gameObject.SetActive(true);
		ParticleExplosion.Play(true);
		
		StartCoroutine(CoroutineWaitDurationAndDisable(2f));
	}

	public IEnumerator CoroutineDestroyShield() {
		// An inactive object can't run coroutines, so the method leaves without doing anything.
		if (!gameObject.activeInHierarchy) {
			yield break;
		}
		
		FENVIBEXTools.StartTween(TweenScaleShield, MeshShield.transform.localScale, Vector3.zero, kShowScaleDur);
		ParticleExplosion.gameObject.SetActive(true);
		ParticleExplosion.Play(true);

		// IsAlive stays true until the system and its child systems have no particles left.
		while (ParticleExplosion.IsAlive()) {
			yield return null;
		}
		ParticleExplosion.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
	
	public IEnumerator CoroutineDestroyShieldCenter(UIWidget renderWidget, RenderQueueModifier.RenderQueueOrder order) {
		if (!gameObject.activeInHierarchy) {
			yield break;
		}

		// While the shield moves, its render queue is pointed at renderWidget with the given
		// order. The previous target and order are restored afterwards.
		RenderQueueModifier mod = MeshShield.GetComponent<RenderQueueModifier>();
		UIWidget prevWidget = null;
		RenderQueueModifier.RenderQueueOrder prevOrder = RenderQueueModifier.RenderQueueOrder.BACK;
		if (mod != null) { 
			prevWidget = mod.Target;
			prevOrder = mod.Order;
			mod.Target = renderWidget;
			mod.Order = order;
		}
		FENVIBEXTools.StartTween(TweenScaleShield, FinalScale, ShowScale, kShowScaleDur);
		// The tween works in local position, so the spawn point's world position is converted into
		// the shield parent's space.
		yield return  StartCoroutine(FENVIBEXTools.CoroutineStartTween(TweenPosShield, MeshShield.transform.localPosition, MeshShield.transform.parent.InverseTransformPoint(SpawnPoint.transform.position), kShowScaleDur));
		FENVIBEXTools.StartTween(TweenScaleShield, ShowScale, Vector3.zero, kShowScaleDur);
		ParticleExplosion.gameObject.SetActive(true);
		ParticleExplosion.Play(true);
		// The render queue is restored right after the move, while the shrink tween is still
		// running.
		if (mod != null) {
			mod.Target = prevWidget;
			mod.Order = prevOrder;
		}
		StartCoroutine(CoroutineWaitDurationAndDisable(2f));
	}

	private IEnumerator CoroutineWaitDurationAndDisable(float dur) {
		yield return new WaitForSeconds(dur);
		ParticleExplosion.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
}
