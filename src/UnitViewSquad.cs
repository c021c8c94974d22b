using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// View for a unit shown as a squad of models, one per point of health: damage kills models from
/// the back of SquadModels, healing brings them back, and the living models stand in the slots of
/// SquadFormation. Each model turns on its own; the formation turns to face a side of the hex in
/// combat.
/// </summary>
public class UnitViewSquad : UnitViewBase
{
	#region Constants

	/// <summary>
	/// Seconds between the models starting an animation that is not synced.
	/// </summary>
	private const float kUnsyncedAnimationOffset = 0.1f;

	/// <summary>
	/// The outward directions of the six sides of a hex on the board, clockwise from 30 degrees
	/// right of forward.
	/// </summary>
	private static readonly Vector3[] kHexSideOutVectors =
	{
		new Vector3( 0.5f, 0.0f,  0.8660254f),
		new Vector3( 1.0f, 0.0f,  0.0f),
		new Vector3( 0.5f, 0.0f, -0.8660254f),
		new Vector3(-0.5f, 0.0f, -0.8660254f),
		new Vector3(-1.0f, 0.0f,  0.0f),
		new Vector3(-0.5f, 0.0f,  0.8660254f)
	};

	#endregion

	#region Public Fields

	/// <summary>
	/// The squad's models; the last living one is the next to fall.
	/// </summary>
	public UnitSingleAnimController[] SquadModels;

	public Formation SquadFormation;

	#endregion

	#region Private Fields

	/// <summary>
	/// Each model's parent before a death moves it under this view; a revived model goes back to
	/// it.
	/// </summary>
	private Transform[] _modelParents;

	#endregion

	#region Unity Methods

	private void OnDestroy()
	{
		for (int i = 0; i < SquadModels.Length; i++)
		{
			if (SquadModels[i] != null)
			{
				Destroy(SquadModels[i].gameObject);
			}
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// The next count living models to fall, the next first.
	/// </summary>
	public List<UnitSingleAnimController> GetNextUnits(int count)
	{
		List<UnitSingleAnimController> activeModels = GetActiveModels();
		List<UnitSingleAnimController> nextUnits = new List<UnitSingleAnimController>();

		for (int i = activeModels.Count - 1; (i >= 0) && (nextUnits.Count < count); i--)
		{
			nextUnits.Add(activeModels[i]);
		}

		return nextUnits;
	}

	public override List<UnitSingleAnimController> GetActiveModels()
	{
		List<UnitSingleAnimController> activeModels = new List<UnitSingleAnimController>();
		for (int i = 0; i < SquadModels.Length; i++)
		{
			if (IsModelActive(SquadModels[i]))
			{
				activeModels.Add(SquadModels[i]);
			}
		}
		return activeModels;
	}

	public override void InitializeUnitColors()
	{
		if (UnitManager.UnitMats == null || !UnitManager.UnitMats.IsInitialized)
		{
			return;
		}

		Material[] mats = UnitManager.UnitMats.GetSharedMaterialsForUnitTypeAndPlayer(_unitParent.UnitData.UnitID, _unitParent.UnitData.PlayerID, UnitMaterials.MaterialType.Normal);
		for (int i = 0; i < SquadModels.Length; i++)
		{
			if (SquadModels[i] != null)
			{
				SquadModels[i].InitializeColors(mats);
			}
		}
	}

	public override void SetModelVisibility(bool isVisible)
	{
		for (int i = 0; i < SquadModels.Length; i++)
		{
			if (SquadModels[i] != null && SquadModels[i].MovingGameObject != null)
			{
				SquadModels[i].MovingGameObject.SetActive(isVisible);
			}
		}
	}

	/// <summary>
	/// Hides the models that are active and in their death state.
	/// </summary>
	public override IEnumerator CoroutineHideDeadUnits()
	{
		List<UnitSingleAnimController> deadUnits = new List<UnitSingleAnimController>();
		for (int i = 0; i < SquadModels.Length; i++)
		{
			UnitSingleAnimController model = SquadModels[i];
			if (model != null && model.gameObject.activeInHierarchy && model.CurrentState == UnitSingleAnimController.UnitAnimationState.Death)
			{
				deadUnits.Add(model);
			}
		}

		yield return StartCoroutine(CoroutineHideDeadUnits(deadUnits));
	}

	/// <summary>
	/// Brings back hidden models until one stands for each point of health (health has already
	/// been raised), returns them to their places and reforms the squad.
	/// </summary>
	public override IEnumerator CoroutineHeal(int amountToHeal, bool animate)
	{
		int numToRevive = Mathf.Min(_unitParent.UnitData.CurrentHP, SquadModels.Length) - GetActiveModels().Count;

		List<UnitSingleAnimController> revivedUnits = new List<UnitSingleAnimController>();
		for (int i = 0; (i < SquadModels.Length) && (revivedUnits.Count < numToRevive); i++)
		{
			UnitSingleAnimController model = SquadModels[i];
			if (model != null && !model.gameObject.activeInHierarchy)
			{
				// Idle takes the model out of its death state.
				model.gameObject.SetActive(true);
				model.PlayAnimation(UnitSingleAnimController.UnitAnimationState.Idle);
				revivedUnits.Add(model);
			}
		}

		if (revivedUnits.Count == 0)
		{
			yield break;
		}

		if (animate)
		{
			yield return StartCoroutine(CoroutineShowRevivedUnits(revivedUnits));
		}
		else
		{
			foreach (UnitSingleAnimController model in revivedUnits)
			{
				model.transform.localPosition = new Vector3(model.transform.localPosition.x, 0.0f, model.transform.localPosition.z);
			}
		}

		for (int i = 0; i < SquadModels.Length; i++)
		{
			if (revivedUnits.Contains(SquadModels[i]))
			{
				SquadModels[i].transform.parent = _modelParents[i];
			}
		}

		yield return StartCoroutine(CoroutineOrganizeFormation());
	}

	/// <summary>
	/// Moves the living models into the formation slots for their number (one to three).
	/// </summary>
	public override IEnumerator CoroutineOrganizeFormation()
	{
		List<UnitSingleAnimController> activeModels = GetActiveModels();

		switch (activeModels.Count)
		{
			case 1:
			{
				yield return StartCoroutine(SquadFormation.CoroutineFormation1(activeModels[0]));
				break;
			}
			case 2:
			{
				yield return StartCoroutine(SquadFormation.CoroutineFormation2(activeModels[0], activeModels[1]));
				break;
			}
			case 3:
			{
				yield return StartCoroutine(SquadFormation.CoroutineFormation3(activeModels[0], activeModels[1], activeModels[2]));
				break;
			}
		}
	}

	#endregion

	#region UnitViewBase

	protected override void InitializeView()
	{
		base.InitializeView();

		_modelParents = new Transform[SquadModels.Length];
		for (int i = 0; i < SquadModels.Length; i++)
		{
			if (SquadModels[i] != null)
			{
				_modelParents[i] = SquadModels[i].transform.parent;
			}
		}
	}

	protected override void Look(Quaternion rotation, float t)
	{
		for (int i = 0; i < SquadModels.Length; i++)
		{
			if (SquadModels[i] != null)
			{
				SquadModels[i].RotateTo(rotation, t);
			}
		}
	}

	/// <summary>
	/// The outward direction of the hex side closest to the angle of attack.
	/// </summary>
	protected override Vector3 GetClosestOutVectorForCombat(Vector3 angleOfAttack)
	{
		Vector3 closestOutVector = kHexSideOutVectors[0];
		for (int i = 1; i < kHexSideOutVectors.Length; i++)
		{
			if (Vector3.Dot(kHexSideOutVectors[i], angleOfAttack) > Vector3.Dot(closestOutVector, angleOfAttack))
			{
				closestOutVector = kHexSideOutVectors[i];
			}
		}
		return closestOutVector;
	}

	/// <summary>
	/// Turns the formation to the hex side and each model to the attack over animationDuration,
	/// walking when the turn is more than a few degrees, then reforms the squad in the turned
	/// slots.
	/// </summary>
	protected override IEnumerator CoroutineAnimateCombatAlignment(Vector3 closestOutVector, Vector3 angleOfAttack, float animationDuration)
	{
		List<UnitSingleAnimController> activeModels = GetActiveModels();

		angleOfAttack.Normalize();
		Quaternion startRotation = this.transform.rotation;
		Quaternion formationRotation = Quaternion.LookRotation(closestOutVector);
		Quaternion unitLookRotation = Quaternion.LookRotation(angleOfAttack);
		bool useWalkAnimation = (Quaternion.Angle(startRotation, formationRotation) > kUseWalkRotationAngleLimit);

		if (useWalkAnimation)
		{
			foreach (UnitSingleAnimController model in activeModels)
			{
				model.PlayAnimation(UnitSingleAnimController.UnitAnimationState.Walk);
			}
		}

		float startTime = Time.time;
		float percentComplete = 0.0f;
		while (percentComplete <= 1.0f)
		{
			percentComplete = (Time.time - startTime) / animationDuration;

			this.transform.rotation = Quaternion.Slerp(startRotation, formationRotation, percentComplete);
			foreach (UnitSingleAnimController model in activeModels)
			{
				model.RotateTo(unitLookRotation, percentComplete);
			}

			yield return null;
		}

		if (useWalkAnimation)
		{
			foreach (UnitSingleAnimController model in activeModels)
			{
				model.PlayAnimation(UnitSingleAnimController.UnitAnimationState.Idle);
			}
		}

		yield return StartCoroutine(CoroutineOrganizeFormation());
	}

	protected override void ImplSetOutlineVisible(Material[] newMats)
	{
		for (int i = 0; i < SquadModels.Length; i++)
		{
			UpdateUnitRenderersWithMats(SquadModels[i], newMats);
		}
	}

	/// <summary>
	/// Models beyond the unit's health (already lowered) fall: with animate they are moved under
	/// this view and play their death, otherwise they are hidden at once. With none to fall, the
	/// living models play their hit.
	/// </summary>
	protected override IEnumerator CoroutineApplyDamage(int damage, bool animate, System.Action finishedDelegate)
	{
		if (damage < 0)
		{
			List<UnitSingleAnimController> activeModels = GetActiveModels();
			List<UnitSingleAnimController> fallingModels = GetNextUnits(activeModels.Count - Mathf.Min(_unitParent.UnitData.CurrentHP, SquadModels.Length));

			if (animate)
			{
				if (fallingModels.Count > 0)
				{
					yield return StartCoroutine(CoroutineChangeParent(this.transform, fallingModels.ToArray()));

					if (_unitParent.UnitSounds != null)
					{
						AudioController.Play(_unitParent.UnitSounds.HookDeath);
					}

					foreach (UnitSingleAnimController model in fallingModels)
					{
						StartCoroutine(CoroutinePlayAnimation(model, UnitSingleAnimController.UnitAnimationState.Death, 0.0f));

						UnitSingleEffectsSpawn particleSpawner = model.GetComponent<UnitSingleEffectsSpawn>();
						if (particleSpawner != null)
						{
							particleSpawner.SpawnDeathParticles();
						}
					}

					yield return new WaitForSeconds(_unitParent.UnitData.DeathAnimationDuration + 1.0f);
				}
				else
				{
					if (_unitParent.UnitSounds != null)
					{
						AudioController.Play(_unitParent.UnitSounds.HookTakeDamage);
					}

					foreach (UnitSingleAnimController model in activeModels)
					{
						StartCoroutine(CoroutinePlayAnimation(model, UnitSingleAnimController.UnitAnimationState.Damage, 0.0f));
					}
				}

				yield return new WaitForEndOfFrame();
			}
			else
			{
				foreach (UnitSingleAnimController model in fallingModels)
				{
					model.transform.parent = this.transform;
					model.gameObject.SetActive(false);
				}
			}

			finishedDelegate();
		}
	}

	/// <summary>
	/// Plays the animation on the living models; when not synced, each starts a little after the
	/// one before it.
	/// </summary>
	protected override IEnumerator CoroutineSetUnitAnimation(UnitSingleAnimController.UnitAnimationState newAnim, bool syncAnimation)
	{
		List<UnitSingleAnimController> activeModels = GetActiveModels();
		for (int i = 0; i < activeModels.Count; i++)
		{
			if (syncAnimation)
			{
				activeModels[i].PlayAnimation(newAnim);
			}
			else
			{
				StartCoroutine(CoroutinePlayAnimation(activeModels[i], newAnim, i * kUnsyncedAnimationOffset));
			}
		}
		yield break;
	}

	protected override void InitializeRangeAttack(Vector3 targetPoint)
	{
		foreach (UnitSingleAnimController model in GetActiveModels())
		{
			RegisterRangeAttack(model.gameObject, targetPoint);
		}
	}

	protected override void CleanupRangeAttack()
	{
		for (int i = 0; i < SquadModels.Length; i++)
		{
			if (SquadModels[i] != null)
			{
				UnregisterRangeAttack(SquadModels[i].gameObject);
			}
		}
	}

	#endregion
}
