/*
 * Declares the hooks a gesture consults before taking a touch, before beginning, or before running
 * alongside another gesture. Also declares the read-only touch view those hooks receive.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Hit;
using TouchScript.Layers;

namespace TouchScript {
    /// <summary>
    /// Method of a Gesture to interact with a gesture delegate.
    /// </summary>
    public interface IGestureDelegate {
        /// <summary>
        /// Gets a value indicating whether this <see cref="IGestureDelegate"/> should handle a touch point.
        /// </summary>
        /// <param name="gesture">Gesture.</param>
        /// <param name="touch">Touch.</param>
        /// <returns>
        /// <c>true</c> if this instance should handle the specified touch; otherwise, <c>false</c>.
        /// </returns>
        bool ShouldReceiveTouch(Gesture gesture, ITouch touch);

        /// <summary>
        /// Gets a value indicating whether this instance of a <see cref="IGestureDelegate"/> should begin gesture recognition.
        /// </summary>
        /// <param name="gesture">Gesture.</param>
        /// <returns>
        /// <c>true</c> if this instance should begin gesture; otherwise, <c>false</c>.
        /// </returns>
        bool ShouldBegin(Gesture gesture);

        /// <summary>
        /// Gets a value indicating whether this <see cref="IGestureDelegate"/> should recognize two gestures simultaneously.
        /// </summary>
        /// <param name="first">First gesture.</param>
        /// <param name="second">Second gesture.</param>
        bool ShouldRecognizeSimultaneously(Gesture first, Gesture second);
    }


	/// <summary>
	/// One tracked touch: its Id, the Target transform, its current and previous positions, the hit
	/// details, the layer that caught it, its tags and a property dictionary for extra data.
	/// </summary>
	public interface ITouch
	{
        int Id{ get; }

        Transform Target { get; }

        Vector2 Position { get; }

        Vector2 PreviousPosition { get; }

        Hit.ITouchHit Hit{ get; }

        Layers.TouchLayer Layer{ get; }

        Tags Tags{ get; }

        /// <summary>
        /// Only a getter is exposed, but entries can still be added or changed through the returned
        /// dictionary.
        /// </summary>
        System.Collections.Generic.IDictionary<string, object> Properties{ get; }
	}
}
