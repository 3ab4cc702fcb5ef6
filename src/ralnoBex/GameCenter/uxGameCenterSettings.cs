/*
 * Serializable game-center settings entry that adds no fields to its base.
 */
using System;
using ralnoBex;
using ralnoBex.Assemblies;
using UnityEngine;

namespace ralnoBex.GameCenter
{
    [Serializable]
    public class uxGameCenterSettings : uxAssemblyExtension
    {
    }
}
