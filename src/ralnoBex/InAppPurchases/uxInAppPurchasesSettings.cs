/*
 * Serializable store settings. StartSdk reads the inherited Enabled flag before it starts the
 * native store.
 */
using System;
using ralnoBex;
using ralnoBex.Assemblies;
using UnityEngine;

namespace ralnoBex.InAppPurchases
{
    [Serializable]
    public class uxInAppPurchasesSettings : uxAssemblyExtension
    {
    }
}
