/*
 * Wraps a NavMesh with lookup helpers and runs point-to-point queries: A* finds the crossed
 * triangles and edges, then the funnel turns them into waypoints. One route list is shared by
 * every Find call, which clears it first.
 */
using System.Collections.Generic;
using physic;

namespace Nav
{
    public class Navigate
    {

        NavMesh m_mesh;
        AStar m_astar;
        Funnel m_funnel;

        public int triangleCount
        {
            get
            {
                return m_mesh.triangles.Length;
            }
        }

        public NavMesh.Triangle FindTriangle(FEVector2D pos)
        {
            return m_mesh.FindTriangle(pos);
        }
        public NavMesh.Triangle FindTriangle(int triangleId)
        {
            return m_mesh.FindTriangle(triangleId);
        }
        public NavMesh.Triangle FindTriangle(NavMesh.Edge edge)
        {
            return m_mesh.FindTriangle(edge);
        }
        public FEVector2D GetPos(int idx)
        {
            return m_mesh.vertices[idx].pos;
        }

        /// <summary>
        /// Distance between the midpoint of an edge and the midpoint of segment idx1–idx2; A* uses
        /// it as the cost of crossing a triangle from one edge to another.
        /// </summary>
        internal FEFixed Distance(NavMesh.Edge edge, int idx1, int idx2)
        {
            FEVector2D p1 = (GetPos(edge.idx1) + GetPos(edge.idx2)) / 2 ;
            FEVector2D p2 = (GetPos(idx1) + GetPos(idx2)) / 2;

            return (p1 - p2).magnitude;
        }

        LinkedList<AStarNode> m_nodes = new LinkedList<AStarNode>();

        public Navigate(NavMesh mesh)
        {
            m_mesh = mesh;
            m_astar = new AStar(this);
            m_funnel = new Funnel(this);
        }

        /// <summary>
        /// Returns whether a route exists. Waypoints are appended to points only when the route
        /// crosses at least one edge; when both points share a triangle, it returns true and leaves
        /// points unchanged.
        /// </summary>
        public bool Find(FEVector2D from, FEVector2D to, List<FEVector2D> points)
        {
            m_nodes.Clear();

            if(  m_astar == null)
            {
                m_astar = new AStar(this);
            }

            if (m_astar.SearchPath(from, to, m_nodes))
            {
                if(m_nodes.Count > 0)
                    m_funnel.Caculate(from, to, m_nodes, points);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Same as the other Find, but takes the triangles directly and skips the point lookups; a
        /// null triangle makes it return false.
        /// </summary>
        public bool Find(FEVector2D from, NavMesh.Triangle fromTriangle, FEVector2D to, NavMesh.Triangle toTriangle, List<FEVector2D> points)
        {
            m_nodes.Clear();

            if (m_astar == null)
            {
                m_astar = new AStar(this);
            }

            if (m_astar.SearchPath(from, fromTriangle, to, toTriangle, m_nodes))
            {
                if (m_nodes.Count > 0)
                    m_funnel.Caculate(from, to, m_nodes, points);
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
