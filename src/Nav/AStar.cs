/*
 * Finds a chain of mesh triangles from a start point to a goal point using A* search over
 * triangles that share an edge. SearchPath locates the two triangles, and Search expands triangles
 * across shared edges through an open collection ordered by accumulated plus estimated cost. The
 * goal node's prev links are then walked back into the caller's list. Per-triangle Node records
 * live in one array sized to the triangle count and are reused across searches. A search counter
 * marks which records belong to the current search, so nothing is cleared up front. Each result
 * entry carries a triangle and the edge crossed to enter it, which Funnel later consumes.
 */
using System;
using System.Collections.Generic;

namespace Nav
{
    using Nav;

    public class AStar
    {
        /// <summary>
        /// Search record for one triangle; within a single search its state moves from UNVISIT to
        /// OPEN to CLOSED.
        /// </summary>
        class Node
        {
            public const int UNVISIT = 0;
            public const int OPEN = 1;
            public const int CLOSED = 2;

            int m_triangleId;
            /// <summary>
            /// Number of the search that last touched this record; GetNode resets the record when
            /// this differs from the current search.
            /// </summary>
            public int searchId;
            public int state;
            /// <summary>
            /// Triangle id of the predecessor on the best known route, or -1 for the start
            /// triangle.
            /// </summary>
            public int prev;
            /// <summary>
            /// Edge crossed to enter this triangle from prev.
            /// </summary>
            public NavMesh.Edge edge;
            public FEFixed costSoFar;
            public FEFixed estimatedCostToEnd;

            public int triangleId
            {
                get
                {
                    return m_triangleId;
                }
            }

            public FEFixed totalCost
            {
                get
                {
                    return costSoFar + estimatedCostToEnd;
                }
            }
            public Node(int id)
            {
                m_triangleId = id;
            }

            public void Clear()
            {
                state = UNVISIT;
                prev = -1;
            }
        }

        Navigate m_nav;
        Node[] m_nodes;
        Util.BinaryStack<Node> m_opens;
        int m_searchId;

        public AStar(Navigate nav)
        {
            m_nav = nav;
            // The comparer orders open nodes by totalCost, so a node has to be removed and
            // re-added whenever its cost changes.
            m_opens = new Util.BinaryStack<Node>((x, y) => x.totalCost.CompareTo(y.totalCost));
        }

        internal bool SearchPath(FEVector2D from, FEVector2D to, LinkedList<AStarNode> path)
        {
           
            NavMesh.Triangle fromTriangle = m_nav.FindTriangle(from);
            if (fromTriangle == null) return false;

            NavMesh.Triangle toTriangle = m_nav.FindTriangle(to);
            if (toTriangle == null) return false;

            return SearchPath(from, fromTriangle, to, toTriangle, path);
        }

        internal bool SearchPath(FEVector2D from, NavMesh.Triangle fromTriangle, FEVector2D to, NavMesh.Triangle toTriangle, LinkedList<AStarNode> path)
        {
            // The node array is created on the first search, with one record per triangle indexed
            // by triangle id.
            if (m_nodes == null)
            {
                m_nodes = new Node[m_nav.triangleCount];

                for (int i = 0; i < m_nodes.Length; ++i)
                {
                    m_nodes[i] = new Node(i);
                }
            }

            if (fromTriangle == null || toTriangle == null) return false;

            var last = Search(from, fromTriangle, to, toTriangle);

            if (last != null)
            {
                
                // Walks prev links from the goal back to the start, prepending each step, so the
                // list runs from start to goal and leaves out the start triangle. When start and
                // goal are the same triangle, the list stays empty and true is still returned.
                while (last.triangleId != fromTriangle.id)
                {
                    path.AddFirst(new AStarNode() { triangleId = last.triangleId, edge = last.edge });
                    last = m_nodes[last.prev];
                }

                return true;
            }
            
            return false;
        }
        /// <summary>
        /// Returns the record for a triangle, resetting its state and prev the first time it is
        /// touched in the current search.
        /// </summary>
        Node GetNode(int face)
        {
            var node = m_nodes[face];

            if (node.searchId != m_searchId)
            {
                node.Clear();
                node.searchId = m_searchId;
            }

            return node;
        }
       
        /// <summary>
        /// Heuristic: the straight-line distance from the triangle's centroid to the goal point.
        /// </summary>
        FEFixed Estimate(NavMesh.Triangle tri, FEVector2D to)
        {
            return (tri.center - to).magnitude;
        }
       
        Node Search(FEVector2D from, NavMesh.Triangle fromTriangle, FEVector2D to, NavMesh.Triangle toTriangle)
        {
            // Advances the search counter, going back to 1 on overflow so it never equals the
            // default 0 of a record that has never been used.
            if (++m_searchId <= 0) m_searchId = 1;

            m_opens.Clear();

            var start = GetNode(fromTriangle.id);
            start.state = Node.OPEN;
            start.prev = -1;
            start.costSoFar = FEFixed.Zero;
            start.estimatedCostToEnd = Estimate(fromTriangle, to);

            m_opens.Add(start);

            while (m_opens.count > 0)
            {

                var node = m_opens.Pop();
                node.state = Node.CLOSED;

                // The goal test happens when a node is popped, not when it is first reached.
                if (node.triangleId == toTriangle.id)
                {
                    return node;
                }
                var triangle = m_nav.FindTriangle(node.triangleId);
                for (int i = 0; i < triangle.indices.Length; ++i)
                {
                    int current = triangle.indices[i];
                    int next = triangle.indices[(i + 1) % 3];
                    // Reversing the vertex order gives the key under which the triangle on the
                    // other side registered this edge in NavMesh.Init, because edge hashes depend
                    // on order. A null result below means the edge lies on the mesh boundary.
                    var edge = new NavMesh.Edge(next, current);

                    var beyond = m_nav.FindTriangle(edge);

                    if (beyond == null) continue;

                    // Cost grows by the distance from the midpoint of the entry edge (from the
                    // start point in the start triangle) to the midpoint of this exit edge.
                    FEFixed cost = node.costSoFar + (node.prev < 0 ? (from - (m_nav.GetPos(next) + m_nav.GetPos(current)) / 2).magnitude : m_nav.Distance(node.edge, next, current));

                    var successor = GetNode(beyond.id);

                    if(successor.state== Node.CLOSED)
                    {
                        if (successor.costSoFar <= cost) continue;
                    }
                    else if(successor.state== Node.OPEN)
                    {
                        if (successor.costSoFar <= cost) continue;

                        // The record is taken out and re-added with its lower cost so that its
                        // place in the ordered collection is correct.
                        var finded = m_opens.Find(it => it.triangleId == beyond.id);

                        m_opens.Remove(finded);

                        successor.costSoFar = cost;
                        successor.prev = node.triangleId;
                        successor.edge = edge;
                        m_opens.Add(successor);
                    }
                    else
                    {
                        // First visit in this search: the heuristic is computed once here and kept
                        // for any later cost updates.
                        successor.state = Node.OPEN;
                        successor.costSoFar = cost;
                        successor.estimatedCostToEnd = Estimate(beyond, to);
                        successor.prev = node.triangleId;
                        successor.edge = edge;
                        m_opens.Add(successor);
                    }

                }
            }

            // The open collection emptied without popping the goal triangle, so no route exists.
            return null;
        }

    }

    /// <summary>
    /// One step of a found route: the triangle entered and the edge crossed to enter it.
    /// </summary>
    internal class AStarNode
    {
        public int triangleId;
        public NavMesh.Edge edge;
    }

}
