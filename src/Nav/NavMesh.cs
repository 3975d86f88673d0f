/*
 * Holds the navigation mesh: vertex positions with heights, triangles that index those vertices,
 * and a fixed binary space partition used to find the triangle under a point. Read and Write
 * handle the same sequence: a tag string, a version string, the vertices, the triangles, then the
 * split direction and value of every partition node. Init must run after loading. It computes each
 * triangle's bounds and edge directions, registers the triangle's three directed edges for
 * neighbour lookup, and inserts it into the partition. Point lookup walks the partition from the
 * root, testing the triangles stored at each node before descending by that node's split
 * coordinate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using garderel;
using physic;

namespace Nav
{
    public class NavMesh : Util.ISerializable
    {
        public struct Vertice
        {
            public FEVector2D pos;
            /// <summary>
            /// Height at the vertex, interpolated across a triangle by GetH.
            /// </summary>
            public FEFixed H;

            public Vertice(FEFixed x, FEFixed y, FEFixed h)
            {
                pos.x = x;
                pos.y = y;

                H = h;
            }

            public override string ToString()
            {
                return pos.x.ToString() + " " + pos.y.ToString();
            }
        }
        public enum DIR
        {
            None,
            Hori,
            Vert,
        }

        /// <summary>
        /// A mesh triangle. Caculate must run before Contains or GetH, because both read the bounds
        /// and edge directions it fills in.
        /// </summary>
        public class Triangle
        {
            public int id;
            public int area;
            /// <summary>
            /// Vertex indices into the owning mesh's vertices array.
            /// </summary>
            public int[] indices = new int[3];

            public Rect aabb;
            /// <summary>
            /// Unit direction vectors of the edges p0→p1, p1→p2 and p2→p0.
            /// </summary>
            public FEVector2D _n10;
            public FEVector2D _n21;
            public FEVector2D _n02;

            NavMesh m_nav;
            public FEVector2D center
            {
                get
                {
                    return (m_nav.vertices[indices[0]].pos + m_nav.vertices[indices[1]].pos + m_nav.vertices[indices[2]].pos) / 3;
                }
            }

            public Triangle(NavMesh nav)
            {
                m_nav = nav;
            }

            public void Caculate()
            {
                var p0 = m_nav.vertices[indices[0]];
                var p1 = m_nav.vertices[indices[1]];
                var p2 = m_nav.vertices[indices[2]];

                aabb = new Rect(FEMath.Min(p0.pos.x, p1.pos.x, p2.pos.x), FEMath.Max(p0.pos.x, p1.pos.x, p2.pos.x), FEMath.Min(p0.pos.y, p1.pos.y, p2.pos.y), FEMath.Max(p0.pos.y, p1.pos.y, p2.pos.y));
                _n10 = (p1.pos - p0.pos).normalized;
                _n21 = (p2.pos - p1.pos).normalized;
                _n02 = (p0.pos - p2.pos).normalized;
            }
            public bool Contains(FEVector2D p)
            {

                // The bounding box rejects most points cheaply. The three determinants then
                // require the point to be on the same side of every edge, the side that is inside
                // for the mesh's winding. A point on an edge or a vertex counts as inside.
                if (p.x < aabb.xMin || p.x > aabb.xMax || p.y < aabb.yMin || p.y > aabb.yMax) return false;
                return (FEVector2D.Det(p - m_nav.vertices[indices[0]].pos, _n10) >= FEFixed.Zero) && FEVector2D.Det(p - m_nav.vertices[indices[1]].pos, _n21) >= FEFixed.Zero && FEVector2D.Det(p - m_nav.vertices[indices[2]].pos, _n02) >= FEFixed.Zero;
            }

            public FEFixed GetH(FEVector2D p)
            {
                var p0 = m_nav.vertices[indices[0]];
                var p1 = m_nav.vertices[indices[1]];
                var p2 = m_nav.vertices[indices[2]];

                var fp = p - p0.pos;

                // S1/S is the point's signed distance from edge p0p1 relative to p2's, giving p2's
                // weight; S2/S3 does the same for p1 against edge p2p0, and p0 gets the remainder.
                // At p0 both ratios are 0, so the result is p0.H; at p2, S1 equals S and S2 is 0,
                // so the result is p2.H.
                var S1 = FEVector2D.Det(fp, _n10);
                var S = FEVector2D.Det(p2.pos - p0.pos, _n10);
                var S2 = FEVector2D.Det(fp, _n02);
                var S3 = FEVector2D.Det(p1.pos - p0.pos, _n02);

                return S1 / S * p2.H + S2 / S3 * p1.H + (1 - S1 / S - S2 / S3) * p0.H;
            }

            public override string ToString()
            {
                var sb = new StringBuilder();

                sb.Append("{").Append(m_nav.vertices[indices[0]].ToString()).Append("}, ");
                sb.Append("{").Append(m_nav.vertices[indices[1]].ToString()).Append("}, ");
                sb.Append("{").Append(m_nav.vertices[indices[2]].ToString()).Append("}");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Partition node: a split direction and value, plus the triangles stored at this node.
        /// </summary>
        public class BspNode
        {
            public DIR direction;
            public FEFixed value;

            public List<Triangle> triangles = new List<Triangle>();
        }
        const int LAYER = 6;

        public const string MAGIC = "NAVMESH";
        public const string VERSION = "1.0";

        public Vertice[] vertices;
        public Triangle[] triangles;

        public void Read(Util.IStream os)
        {
            // A wrong tag or version makes Read return without touching the arrays, and the caller
            // is not told.
            if (os.ReadString() != MAGIC) return;
            if (os.ReadString() != VERSION) return;

            vertices = new Vertice[os.ReadInt32()];

            for (int i = 0; i < vertices.Length; ++i)
            {
                var x = os.ReadFixed();
                var y = os.ReadFixed();
                var h = os.ReadFixed();

                vertices[i] = new Vertice(x, y, h);
            }

            triangles = new Triangle[os.ReadInt32()];

            for (int i = 0; i < triangles.Length; ++i)
            {
                triangles[i] = new Triangle(this);

                triangles[i].id = os.ReadInt32();
                triangles[i].indices[0] = os.ReadInt32();
                triangles[i].indices[1] = os.ReadInt32();
                triangles[i].indices[2] = os.ReadInt32();
                triangles[i].area = os.ReadInt32();
            }

            // No node count is stored: exactly bsp.Length nodes are read, so writer and reader
            // must agree on that length.
            for (int i = 0; i < bsp.Length; ++i)
            {
                bsp[i] = new BspNode();
                bsp[i].direction = (DIR)os.ReadInt32();
                bsp[i].value = os.ReadFixed();
            }
        }

        public void Write(Util.IStream os)
        {
            os.WriteString(MAGIC);
            os.WriteString(VERSION);

            os.WriteInt32(vertices.Length);

            for (int i = 0; i < vertices.Length; ++i)
            {
                os.WriteFixed(vertices[i].pos.x);
                os.WriteFixed(vertices[i].pos.y);
                os.WriteFixed(vertices[i].H);
            }

            os.WriteInt32(triangles.Length);

            for (int i = 0; i < triangles.Length; ++i)
            {
                os.WriteInt32(triangles[i].id);
                os.WriteInt32(triangles[i].indices[0]);
                os.WriteInt32(triangles[i].indices[1]);
                os.WriteInt32(triangles[i].indices[2]);
                os.WriteInt32(triangles[i].area);
            }

            for (int i = 0; i < bsp.Length; ++i)
            {
                os.WriteInt32((int)bsp[i].direction);
                os.WriteFixed(bsp[i].value);
            }
        }

        public void Init()
        {
            for (int i = 0; i < triangles.Length; ++i)
            {
                var tri = triangles[i];
                tri.Caculate();
                // Each triangle registers its edges in its own vertex order. Dictionary.Add throws
                // if two triangles register the same directed edge, and a second Init call would
                // throw for the same reason.
                m_edges.Add(new Edge(tri.indices[0], tri.indices[1]).uId, tri);
                m_edges.Add(new Edge(tri.indices[1], tri.indices[2]).uId, tri);
                m_edges.Add(new Edge(tri.indices[2], tri.indices[0]).uId, tri);
                Build(tri, 0);
            }
        }


        /// <summary>
        /// 63 = 2^6 − 1 nodes form a complete binary tree of six levels stored in an array. Node i
        /// has children 2i+1 and 2i+2, so node 30 has children 61 and 62, while node 31 has none
        /// inside the array.
        /// </summary>
        public BspNode[] bsp = new BspNode[63];

        private void Build(Triangle triangle, int index)
        {
            var n = bsp[index];
           
            int next = index;
            
            // A Hori node splits on x and a Vert node on y. A triangle wholly below the split
            // value goes to child 2i+1, one wholly above goes to 2i+2, and one straddling the
            // value is stored at this node.
            switch (n.direction)
            {
                case DIR.Hori:
                    if (triangle.aabb.xMax < n.value)
                        next = 2 * index + 1;
                    else if(triangle.aabb.xMin > n.value)
                        next = 2 * index + 2;
                    else
                    {
                        n.triangles.Add(triangle);
                    }
                    break;

                case DIR.Vert:
                    if (triangle.aabb.yMax < n.value)
                        next = 2 * index + 1;
                    else if (triangle.aabb.yMin > n.value)
                        next = 2 * index + 2;
                    else
                    {
                        n.triangles.Add(triangle);
                    }
                    break;
            }
            
            // Descends only into a child that exists in the array and has a split direction;
            // otherwise the triangle is stored at this node, which is where every triangle
            // reaching a None node ends up.
            if(next != index && next < bsp.Length && bsp[next].direction != DIR.None)
            {
                Build(triangle, next);
            }
            else
            {
                n.triangles.Add(triangle);
            }
            
        }

        private Triangle Locate(FEVector2D pos, int index)
        {
            if (index < bsp.Length)
            {
                var node = bsp[index];

                // Triangles stored at this node are tested first, because straddling triangles are
                // never pushed down to children.
                for (int i = 0; i < node.triangles.Count; ++i)
                {
                    var n = bsp[index].triangles[i];

                    if (n.Contains(pos))
                        return n;
                }

                switch (node.direction)
                {
                    case DIR.Hori:
                        // A point exactly on the split value goes to the upper child. This matches
                        // Build, which keeps a triangle touching the value at the parent, where it
                        // is already tested.
                        return Locate(pos, index * 2 + 1 + ((pos.x < node.value) ? 0 : 1));
                    case DIR.Vert:
                        return Locate(pos, index * 2 + 1 + ((pos.y < node.value) ? 0 : 1));
                }
            }

            // The walk went past the array or reached a node with no split without finding a
            // containing triangle, so the point is off the mesh.
            return null;
        }

        public Triangle FindTriangle(FEVector2D pos)
        {
            return Locate(pos, 0);
        }
        public Triangle FindTriangle(int triangleId)
        {
            // Indexes by id directly, so each triangle's id must equal its position in the array.
            return triangles[triangleId];
        }

        Dictionary<int, Triangle> m_edges = new Dictionary<int, Triangle>();
        public Triangle FindTriangle(Edge edge)
        {
            
            Triangle r;
            // TryGetValue leaves r null when no triangle registered this directed edge.
            m_edges.TryGetValue(edge.GetHashCode(), out r);
            return r;
        }

        public struct Edge
        {
            /// <summary>
            /// Stored as short, so vertex indices must fit in 16 signed bits.
            /// </summary>
            public short idx1;
            public short idx2;

            public Edge(int idx1, int idx2)
            {
                this.idx1 = (short)idx1;
                this.idx2 = (short)idx2;
            }
            public override int GetHashCode()
            {
                // The key depends on order: Edge(3, 5) gives (5 << 16) + 3 = 327683, while Edge(5,
                // 3) gives 196613. So each direction of a shared edge maps to a different
                // triangle.
                return (idx2 << 16) + idx1;
            }
            public override bool Equals(object obj)
            {
                if(obj is Edge)
                {
                    // Equality follows the order-sensitive hash, so (a, b) and (b, a) are
                    // different edges.
                    return GetHashCode() == ((Edge)obj).GetHashCode();
                }
                return false;
            }

            public int uId
            {
                get
                {
                    return GetHashCode();
                }
            }

            /// <summary>
            /// Ignores order, unlike equality.
            /// </summary>
            public bool Contains(int idx)
            {
                return idx1 == idx || idx2 == idx;
            }
        }
    }

}
