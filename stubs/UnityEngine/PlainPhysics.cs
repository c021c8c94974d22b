// Stand-in for the Unity engine (UnityEngine): physics. Colliders and bodies keep what is set on them; nothing
// is simulated and rays hit nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}
	}

	public sealed class CapsuleCollider : Collider
	{
		float _height = 2f;

		public float height
		{
			get { return _height; }
			set { _height = value; }
		}
	}

	public sealed class MeshCollider : Collider
	{
	}

	/// <summary>Moves its object without collisions or gravity.</summary>
	public sealed class CharacterController : Collider
	{
		/// <summary>Moves horizontally at speed (units per second) for this frame's time; true (grounded).</summary>
		public bool SimpleMove(Vector3 speed)
		{
			transform.position += new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
			return true;
		}
	}

	public sealed class Rigidbody : Component
	{
		/// <summary>Moves the body (and its object) to a position.</summary>
		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}
	}

	public struct Ray
	{
		Vector3 _origin;
		Vector3 _direction;

		internal Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

	}

	public struct RaycastHit
	{
		public Vector3 point { get { return Vector3.zero; } }
		public Collider collider { get { return null; } }
	}

	public struct LayerMask
	{
		int _mask;

		public int value
		{
			get { return _mask; }
			set { _mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask._mask; }
	}

	/// <summary>There are no physics shapes in the world here: rays hit nothing.</summary>
	public sealed class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, float distance, int layerMask)
		{
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
