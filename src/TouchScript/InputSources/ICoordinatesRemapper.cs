using UnityEngine;

namespace TouchScript.InputSources {
	/// <summary>
	/// Remaps device input to screen coordinates.
	/// </summary>
	public interface ICoordinatesRemapper {
		/// <summary>
		/// Remaps device input to screen coordinates.
		/// </summary>
		/// <param name="input">Device input.</param>
		/// <returns>Screen coordinates.</returns>
		Vector2 Remap(Vector2 input);
	}
}
