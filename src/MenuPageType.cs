/*
 * Identifies menu pages; the enum is byte-backed, so each value fits in one byte.
 */
using System;


public enum MenuPageType : byte
{
    Main,
    Options,
    Medals,
    GC,
    Result,
    Skins
}
