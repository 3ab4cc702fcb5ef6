/*
 * Contract for objects driven by actions. It exposes transform, color and visibility properties,
 * and runs and stops actions by instance, by tag or all at once. Axes is a flag set whose All
 * value combines X, Y and Z.
 */
using System;
using UnityEngine;

namespace Alpha
{
    public delegate void ActionCallbackDelegate( IActionTarget target );

    [Flags]
    public enum Axes
    {
        None = 0,
        X    = 1 << 0,
        Y    = 1 << 1,
        Z    = 1 << 2,
        All  = X | Y | Z
    }

    public interface IActionTarget
    {
        Vector3 Scale       { get; set; }
        Vector3 Position    { get; set; }
        Vector3 Rotation    { get; set; }

        Color Color { get; set; }

        bool ActionsLocalMode { get; set; }
        bool Visible { get; set; }
        void RunAction(Action action);
        void StopAction(Action action);
        void StopAction(int tag);
        void StopAllActions();
    }
}
