// Part of the stand-in for the Unity engine (not the engine itself): UnityEngine.Random, an
// xorshift128 generator. InitState(seed) makes the sequence repeat; until then it is seeded from
// the clock, as Unity seeds itself at start.
using System;

namespace UnityEngine {

    public static class Random {
        static uint _x, _y, _z, _w;

        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed) {
            _x = (uint)seed;
            _y = _x * 1812433253u + 1u;
            _z = _y * 1812433253u + 1u;
            _w = _z * 1812433253u + 1u;
        }

        static uint Next() {
            uint t = _x ^ (_x << 11);
            _x = _y; _y = _z; _z = _w;
            _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
            return _w;
        }

        // In [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        // min included, max excluded; min when they are equal (callers never pass max < min).
        public static int Range(int min, int max) {
            if(min < max)
                return (int)(min + Next() % (uint)((long)max - min));
            return min;
        }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }
}
