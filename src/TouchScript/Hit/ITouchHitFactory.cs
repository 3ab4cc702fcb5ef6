using UnityEngine;

namespace TouchScript.Hit {
	/// <summary>
	/// Creates ITouchHit instance from RaycastHit.
	/// </summary>
	public interface ITouchHitFactory {
		/// <summary>
		/// Gets an ITouchHit instance from RaycastHit.
		/// </summary>
		/// <param name="value">The RaycastHit.</param>
		/// <returns>An instance of ITouchHit.</returns>
		ITouchHit GetTouchHit(RaycastHit value);

		/// <summary>
		/// Gets an ITouchHit instance from RaycastHit2D.
		/// </summary>
		/// <param name="value">The RaycastHit2D.</param>
		/// <returns>An instance of ITouchHit.</returns>
		ITouchHit GetTouchHit(RaycastHit2D value);

		/// <summary>
		/// Gets an empty ITouchHit2D instance.
		/// </summary>
		/// <param name="value">Transform.</param>
		/// <returns>An instance of ITouchHit.</returns>
		ITouchHit GetTouchHit(Transform value);
	}
}
