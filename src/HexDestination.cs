/*
 * Shows a destination marker on a hex: an arrow and a particle effect placed on the hex, with the
 * arrow raised to the occupant's height and tinted by destination type. Clearing the destination
 * hides the marker after a short delay run by a coroutine, and setting a new hex during that delay
 * cancels the hide. The tint is written into the ArrowGlow material.
 */
using UnityEngine;
using System.Collections;

public class HexDestination : MonoBehaviour {
	public float DefaultArrowHeight;

	public GameObject ArrowMesh;
	public ParticleSystem ParticleDestination;

	public Material ArrowGlow;

	public Color ColorMoveTint;
	public Color ColorAttackTint;
	public Color ColorLoreTint;

    private DestinationType _prevType;

    private bool _hiding;

    private Vector3 _hidePos = new Vector3(-10000, -10000, -10000);

    /// <summary>
    /// The tint is set on the material object itself, so it goes back to white here instead of
    /// keeping the last tint.
    /// </summary>
    void OnDestroy()
    {
        ArrowGlow.SetColor("_TintColor", Color.white);
    }
	
	/// <summary>
	/// A null hex hides the marker; any other hex shows it there.
	/// </summary>
	public void SetDestination(HexController destinationHex){
        if (destinationHex == null)
        {
            // Coroutines cannot start on an inactive object, so an inactive marker is simply kept
            // inactive.
            if (gameObject.activeInHierarchy)
                StartCoroutine(CoroutineHideDestination());
            else
                gameObject.SetActive(false);
		}
        else {
            // Particles restart only when reactivating or when a pending hide is cancelled, so
            // moving an already visible marker keeps its effect running.
            if (_hiding) {
                StopAllCoroutines();
                _hiding = false;
                ParticleDestination.Clear();
                ParticleDestination.Play();
            }
            if (!gameObject.activeInHierarchy) {
                gameObject.SetActive(true);
                ParticleDestination.Clear();
                ParticleDestination.Play();
            }

            Vector3 position = destinationHex.transform.position;
            // The small lift keeps the marker just above the hex surface.
            position.y += 0.01f;

            gameObject.transform.position = position;

            // Now we set the arrow to be above the unit
            Vector3 arrowPos = ArrowMesh.transform.localPosition;
            // With no occupant the arrow sits at local height 1.5. Otherwise it takes the height
            // of the occupant's death particle spawn point, converted into the arrow's parent
            // space. If the occupant has no UnitSingleEffectsSpawn, the arrow keeps its previous
            // height.
            if (destinationHex.Data.CurrentUnit == null) {
                arrowPos.y = 1.5f;
            } else {
                UnitSingleEffectsSpawn spawnPoints = destinationHex.Data.CurrentUnit.GetComponentInChildren<UnitSingleEffectsSpawn>();
                if (spawnPoints != null)
                    arrowPos.y = ArrowMesh.transform.parent.InverseTransformPoint(spawnPoints.DeathParticleSpawn.position).y;
            }
            
            ArrowMesh.transform.localPosition = arrowPos;
		}
	}
	
	public void SetArrowVisible(bool isVisible){
		ArrowMesh.SetActive(isVisible);
	}
	
	/// <summary>
	/// The tint changes only when the type differs from the last one; _prevType starts at Neutral,
	/// so a first call with Neutral leaves the current tint.
	/// </summary>
	public void SetDestination(HexController destinationHex, DestinationType newType){
		SetDestination(destinationHex);

		if(_prevType != newType){
			UpdateColorForType(newType);
			_prevType = newType;
		}
	}

    private IEnumerator CoroutineHideDestination()
    {
        _hiding = true;
        // The marker is moved far out of view through its rigidbody, its particles stop emitting,
        // and it deactivates after 0.133 seconds; _hiding lets SetDestination cancel this.
        gameObject.rigidbody.MovePosition(_hidePos);
        ParticleDestination.Stop();

        yield return new WaitForSeconds(0.133f);
        _hiding = false;
        gameObject.SetActive(false);
    }

    private void UpdateColorForType(DestinationType newType)
    {
        // Neutral and any unlisted type fall back to white.
        Color newColor = Color.white;
        switch (newType)
        {
            case DestinationType.Movement:
                newColor = ColorMoveTint;
                break;
            case DestinationType.Attack:
                newColor = ColorAttackTint;
                break;
            case DestinationType.Lore:
                newColor = ColorLoreTint;
                break;
        }
        
        ArrowGlow.SetColor("_TintColor", newColor);

        ParticleDestination.startColor = newColor;
    }
	
	public enum DestinationType{
		Neutral,
		Movement,
		Attack,
		Lore
	}
}
