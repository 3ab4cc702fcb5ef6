/*
 * Splits a simple 2D polygon into triangles by ear clipping and returns a flat index list with
 * three entries per triangle. Only x and y of each point are used. The signed area picks the
 * winding order, Snip tests whether three neighbouring vertices form an ear that no other vertex
 * lies inside, and the main loop cuts ears off until a single triangle is left.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Alpha {

    public static class Triangulator {

        /// <summary>
        /// The offset is added to every index so the result can index into a larger shared vertex
        /// buffer. Fewer than three points give an empty array.
        /// </summary>
        public static int[] Triangulate(IList<Vector3> points, int offset = 0) {
            var result = new List<int>();

            int n = points.Count;
            if(n < 3)
                return result.ToArray();

            int[] V = new int[n];
            // A positive area means counter-clockwise order with y up, which is kept; otherwise
            // the index list is reversed so the loop always walks counter-clockwise.
            if(Area(points) > 0) {
                for(int v = 0; v < n; v++)
                    V[v] = v;
            }
            else {
                for(int v = 0; v < n; v++)
                    V[v] = (n - 1) - v;
            }

            int nv = n;
            // The guard allows two full passes without finding an ear. If it runs out, as can
            // happen with a self-intersecting polygon, the triangles found so far are returned.
            int count = 2 * nv;
            int m = 0;
            for(int v = nv - 1; nv > 2;) {
                if((count--) <= 0)
                    return result.ToArray();

                int u = v;
                if(nv <= u)
                    u = 0;
                v = u + 1;
                if(nv <= v)
                    v = 0;
                int w = v + 1;
                if(nv <= w)
                    w = 0;

                if(Snip(points, u, v, w, nv, V)) {
                    int a = V[u];
                    int b = V[v];
                    int c = V[w];

                    result.Add(a + offset);
                    result.Add(b + offset);
                    result.Add(c + offset);

                    m++;
                    int s = v;
                    // Removes the clipped ear tip from V by shifting the remaining indices down.
                    for(int t = v + 1; t < nv; t++) {
                        V[s] = V[t];
                        s++;
                    }
                    nv--;
                    count = 2 * nv;
                }
            }
            // Reverses both the triangle order and each triangle's winding. For example, the
            // square (0,0),(1,0),(1,1),(0,1) yields 3,0,1 then 1,2,3, which is returned as
            // 3,2,1,1,0,3.
            result.Reverse();
            return result.ToArray();
        }

        static float Area(IList<Vector3> points) {
            int n = points.Count;
            float A = 0f;
            // Shoelace formula; p trails q by one, so the last vertex pairs with the first.
            for(int p = n - 1, q = 0; q < n; p = q++) {
                var pp = (Vector2)points[p];
                var qq = (Vector2)points[q];
                A += pp.x * qq.y - qq.x * pp.y;
            }
            return (A * 0.5f);
        }

        static bool Snip(IList<Vector3> points, int u, int v, int w, int n, int[] V) {
            int p;
            var A = (Vector2)points[V[u]];
            var B = (Vector2)points[V[v]];
            var C = (Vector2)points[V[w]];
            // A cross product below epsilon means a reflex or collinear corner, which cannot be an
            // ear.
            if(Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
                return false;
            for(p = 0; p < n; p++) {
                if((p == u) || (p == v) || (p == w))
                    continue;
                var P = (Vector2)points[V[p]];
                if(InsideTriangle(A, B, C, P))
                    return false;
            }
            return true;
        }

        static bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
            float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
            float cCROSSap, bCROSScp, aCROSSbp;

            ax = C.x - B.x; ay = C.y - B.y;
            bx = A.x - C.x; by = A.y - C.y;
            cx = B.x - A.x; cy = B.y - A.y;
            apx = P.x - A.x; apy = P.y - A.y;
            bpx = P.x - B.x; bpy = P.y - B.y;
            cpx = P.x - C.x; cpy = P.y - C.y;

            aCROSSbp = ax * bpy - ay * bpx;
            cCROSSap = cx * apy - cy * apx;
            bCROSScp = bx * cpy - by * cpx;

            // Uses >= so a point lying on an edge counts as inside and blocks the ear.
            return ((aCROSSbp >= 0f) && (bCROSScp >= 0f) && (cCROSSap >= 0f));
        }
    }
}
