using UnityEngine;

/// <summary>
/// A unit's idle model drawn from baked meshes instead of a skinned, animated one. It registers
/// with the AnimationController, which swaps Filter's mesh to the next baked frame of UnitType on
/// every draw while the clone is visible.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class MeshBakeClone : MonoBehaviour
{
	#region Public Fields

	/// <summary>
	/// The unit type whose baked frames this clone shows.
	/// </summary>
	public UnitData.UnitType UnitType;

	/// <summary>
	/// The next baked frame to show; wraps to zero at MaxFrameCount.
	/// </summary>
	[System.NonSerialized] public int FrameCount = 0;

	/// <summary>
	/// Number of baked frames of UnitType; set by the AnimationController when the clone is added.
	/// </summary>
	[System.NonSerialized] public int MaxFrameCount = 0;

	/// <summary>
	/// Set when the clone takes over from the animated model; the next update restarts the frames
	/// from the first.
	/// </summary>
	[System.NonSerialized] public bool ResetFrameCount = false;

	#endregion

	#region Private Fields

	private MeshFilter _filter;
	private Renderer   _renderer;

	#endregion

	#region Properties

	/// <summary>
	/// The filter whose mesh gets the baked frames.
	/// </summary>
	public MeshFilter Filter
	{
		get { return _filter; }
	}

	/// <summary>
	/// True while the clone's renderer is enabled.
	/// </summary>
	public bool IsVisible
	{
		get { return _renderer != null && _renderer.enabled; }
	}

	/// <summary>
	/// Index of UnitType in the AnimationController's baked mesh table. Kelleran cavalry shows the
	/// riverwatch rider's frames, which are baked only under that type.
	/// </summary>
	public int UnitTypeIndex
	{
		get
		{
			UnitData.UnitType bakedType = (UnitType == UnitData.UnitType.Daqan_KelleranCavalry) ? UnitData.UnitType.Daqan_RiverwatchRider : UnitType;
			return AnimationController.Instance.ConvertUnitTypeIntoBakesMeshIndex(bakedType);
		}
	}

	#endregion

	#region Unity Methods

	private void Awake()
	{
		_filter = GetComponent<MeshFilter>();
		_renderer = GetComponent<Renderer>();
	}

	private void Start()
	{
		if (AnimationController.Instance != null)
		{
			AnimationController.Instance.AddClone(this);
		}
	}

	private void Update()
	{
		if (ResetFrameCount)
		{
			FrameCount = 0;
			ResetFrameCount = false;
		}
	}

	private void OnDestroy()
	{
		if (AnimationController.Instance != null)
		{
			AnimationController.Instance.RemoveClone(this);
		}
	}

	#endregion
}
