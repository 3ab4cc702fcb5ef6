using UnityEngine;

namespace TouchScript.Hit {
    /// <summary>
    /// Hit wrapper object which provides unified way of using hit results returned from 2D and 3D raycasting functions.
    /// </summary>
    public interface ITouchHit {
		/// <summary>
		/// Transform.
		/// </summary>
		Transform Transform{ get; }
    }

	/// <summary>
	/// ITouchHit interface for 2D case.
	/// </summary>
	public interface ITouchHit2D : ITouchHit {
		/// <summary>
		/// Collider.
		/// </summary>
		Collider2D Collider2D{ get; }

		/// <summary>
		/// World point in object space.
		/// </summary>
		Vector3 Point{ get; }

        /// <summary>
        /// Rigidbody2D of a target object.
        /// </summary>
        Rigidbody2D Rigidbody2D{ get; }
	}

	/// <summary>
	/// ITouchHit interface for 3D case.
	/// </summary>
	public interface ITouchHit3D : ITouchHit {
		/// <summary>
		/// Collider.
		/// </summary>
		Collider Collider{ get; }

		/// <summary>
		/// Normal of the surface.
		/// </summary>
		Vector3 Normal { get; }

		/// <summary>
		/// World point in object space.
		/// </summary>
		Vector3 Point{ get; }

		/// <summary>
		/// Rigidbody of a target object.
		/// </summary>
        Rigidbody Rigidbody{ get; }
	}
}
