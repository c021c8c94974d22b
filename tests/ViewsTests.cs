using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// A ranged attack started through the unit's view waits on its projectiles: each origin fires one
/// that flies to the target over time, and the attack reports back to the combat once every one
/// has hit.
/// </summary>
[Collection("Engine")]
public class RangedAttackProjectileTests : IDisposable
{
	private const float kFrame = 0.05f;
	private const float kSpeed = 20.0f;

	private static readonly Vector3 kTarget = new Vector3(0.0f, 0.0f, 10.0f);

	private readonly List<Vector3> _hits = new List<Vector3>();

	public RangedAttackProjectileTests()
	{
		Engine.Reset();
		Engine.PrefabBuilder = path =>
		{
			GameObject arrow = new GameObject(path);
			arrow.AddComponent<Projectile>().Speed = kSpeed;
			return arrow;
		};
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	/// <summary>
	/// A ranged unit at the origin with a view of type T (built inactive, so its fields are set
	/// before Awake as in a prefab) and one model per speed, each with an origin firing arrows of
	/// that speed.
	/// </summary>
	private T CreateRangedUnit<T>(params float[] arrowSpeeds) where T : UnitViewBase
	{
		GameObject unitObj = new GameObject("Unit");
		UnitController unit = unitObj.AddComponent<UnitController>();
		unit.UnitData = unitObj.GetComponent<UnitData>();
		unit.UnitData.IsRanged = true;
		unit.UnitData.MaxHP = arrowSpeeds.Length;
		unit.UnitData.CurrentHP = arrowSpeeds.Length;

		GameObject viewObj = new GameObject("View");
		viewObj.SetActive(false);
		viewObj.transform.parent = unitObj.transform;
		T view = viewObj.AddComponent<T>();

		UnitSingleAnimController[] models = new UnitSingleAnimController[arrowSpeeds.Length];
		for (int i = 0; i < arrowSpeeds.Length; i++)
		{
			GameObject modelObj = new GameObject("Model" + i);
			modelObj.AddComponent<Animator>();
			models[i] = modelObj.AddComponent<UnitSingleAnimController>();

			ProjectileOrigin origin = modelObj.AddComponent<ProjectileOrigin>();
			origin.ProjectilePrefab = Resources.Load<GameObject>("Prefabs/Projectiles/Arrow" + i);
			origin.ProjectilePrefab.GetComponent<Projectile>().Speed = arrowSpeeds[i];
			origin.ProjectileHit += projectile => _hits.Add(projectile.transform.position);
		}

		if (view is UnitViewSingle)
		{
			(view as UnitViewSingle).SingleModel = models[0];
		}
		else
		{
			(view as UnitViewSquad).SquadModels = models;
		}

		viewObj.SetActive(true);
		unit.UnitView = view;
		return view;
	}

	/// <summary>
	/// Runs frames until the attack reports back or the view's own 4 second wait would be over.
	/// </summary>
	private static float RunAttack(UnitViewBase view, out UnitViewBase reported)
	{
		bool isDone = false;
		UnitViewBase result = null;
		view.Attack(kTarget, attacker => { result = attacker; isDone = true; });

		float startTime = Time.time;
		while (!isDone && Time.time - startTime < 5.0f)
		{
			Engine.Step(kFrame);
		}

		reported = result;
		return Time.time - startTime;
	}

	[Fact]
	public void AttackReportsBackWhenTheProjectileHasFlownToTheTarget()
	{
		UnitViewSingle view = CreateRangedUnit<UnitViewSingle>(kSpeed);
		Engine.Step(kFrame);

		UnitViewBase reported;
		float duration = RunAttack(view, out reported);

		Assert.Same(view, reported);
		Assert.True(Assert.Single(_hits) == kTarget);
		// Launch delay plus 10 units at 20 per second, well before the 4 second give-up.
		Assert.InRange(duration, 1.0f, 1.5f);
		Assert.False(view.WaitOnRangeAttack);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Projectile>());
	}

	[Fact]
	public void SquadAttackWaitsForItsSlowestProjectile()
	{
		UnitViewSquad view = CreateRangedUnit<UnitViewSquad>(kSpeed, kSpeed, kSpeed / 4.0f);
		Engine.Step(kFrame);

		UnitViewBase reported;
		float duration = RunAttack(view, out reported);

		Assert.Same(view, reported);
		Assert.Equal(3, _hits.Count);
		Assert.All(_hits, hit => Assert.True(hit == kTarget));
		// The slow arrow needs 2 seconds for the 10 units.
		Assert.InRange(duration, 2.5f, 3.0f);
	}
}
