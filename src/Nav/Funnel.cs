/*
 * Turns the chain of crossed edges from the A* search into straight-line waypoints by funnel-style
 * string pulling. Caculate seeds the path with the start point and a window whose apex is the
 * start and whose sides are unset. It then feeds each crossed edge to VisitEdge in route order.
 * EndProcess adds any final corner and the end point, then copies the waypoints into the caller's
 * list. The window narrows as edges are visited; when a new vertex falls outside it, a side vertex
 * becomes the new apex and is emitted as a waypoint. AddPoint merges points that lie closer
 * together than the LIMIT threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Nav.NavMesh;

namespace Nav
{
    public class Funnel
    {
        /// <summary>
        /// Current funnel: an apex plus left and right vertex positions and mesh indices; an index
        /// of -1 means that side is not set yet.
        /// </summary>
        class Window
        {
            public FEVector2D apex;
            public FEVector2D leftVex;
            public FEVector2D righVex;
            public int leftIdx;
            public int righIdx;

            public FEVector2D _leftTemp;
            public FEVector2D _righTemp;

            public bool Contains(int idx)
            {
                return idx == leftIdx || idx == righIdx;
            }
        }

        /// <summary>
        /// Compared against squared lengths, so it works as a squared-distance threshold.
        /// </summary>
        static readonly FEFixed LIMIT = FEFixed.Th3;
       

        Navigate m_nav;
        Window cur;
        public LinkedList<FEVector2D> tempPath = new LinkedList<FEVector2D>();
        public Funnel(Navigate nav)
        {
            m_nav = nav;
        }
        void VisitEdge(NavMesh.Edge edge)
        {
            // 指路人已经出发了
            if (cur.leftIdx >= 0 && cur.righIdx >= 0)
            {
                // The edge is expected to share one vertex with the window: farIdx is the shared
                // vertex and newIdx the other one. If the window contains neither vertex, idx1 is
                // treated as the new one.
                int newIdx = cur.Contains(edge.idx1) ? edge.idx2 : edge.idx1;
                int farIdx = cur.Contains(edge.idx1) ? edge.idx1 : edge.idx2;
                FEVector2D newPos = m_nav.GetPos(newIdx);
                FEVector2D farPos = m_nav.GetPos(farIdx);

                // det1 and det2 give the side of the new vertex relative to the left ray and to
                // the right ray from the apex. A product of zero or more places the vertex between
                // the rays or on one of them.
                FEFixed det1 = FEVector2D.Det(cur.leftVex - cur.apex, newPos - cur.apex);
                FEFixed det2 = FEVector2D.Det(newPos - cur.apex, cur.righVex - cur.apex);

                if (det1 * det2 >= 0)// 在视线内
                {
                    // Inside the window, the new vertex tightens the side that the edge does not
                    // share: if the edge keeps the left vertex, the right side moves.
                    if (edge.Contains(cur.leftIdx))
                    {
                        cur.righIdx = newIdx;
                        cur.righVex = newPos;
                    }
                    else
                    {
                        cur.leftIdx = newIdx;
                        cur.leftVex = newPos;
                    }
                }
                else//不在视线内
                {
                    // det1 < 0 means the new vertex lies on the far side of the left ray from the
                    // right vertex.
                    bool left = det1 < 0;
                    if (left)
                    {
                        // If the shared vertex is the right one, only the left index moves and the
                        // stored left position stays as it was. Otherwise the left vertex becomes
                        // the apex, is emitted, and the window restarts from it with the new
                        // vertex on the right.
                        if (cur.righIdx == farIdx)
                        {
                            cur.leftIdx = newIdx;
                        }
                        else
                        {
                            cur.apex = cur.leftVex;
                            cur.righIdx = newIdx;
                            cur.righVex = newPos;
                            cur.leftVex = m_nav.GetPos(cur.leftIdx);
                            AddPoint(cur.apex);
                        }
                    }
                    else
                    {
                        // Mirror of the left case with the sides swapped.
                        if (cur.leftIdx == farIdx)
                        {
                            cur.righIdx = newIdx;
                        }
                        else
                        {
                            cur.apex = cur.righVex;
                            cur.leftVex = newPos;
                            cur.leftIdx = newIdx;
                            cur.righVex = m_nav.GetPos(cur.righIdx);
                            AddPoint(cur.apex);
                        }
                    }
                }
            }
            else
            {
                FEVector2D idx1Pos = m_nav.GetPos(edge.idx1);
                FEVector2D idx2Pos = m_nav.GetPos(edge.idx2);
                FEVector2D dirPos1 = idx1Pos - cur.apex;
                FEVector2D dirPos2 = idx2Pos - cur.apex;
                // The funnel opens only once both portal vertices are farther than LIMIT from the
                // apex and the apex is off the portal's line.
                if (dirPos1.sqrMagnitude > LIMIT && dirPos2.sqrMagnitude > LIMIT && !FEVector2D.Det(dirPos1, dirPos2).IsZero)
                {
                    // A positive determinant takes idx1 as the left side and idx2 as the right
                    // side.
                    var isLeft = FEVector2D.Det(dirPos1, dirPos2) > 0;
                    cur.leftIdx = isLeft ? edge.idx1 : edge.idx2;
                    cur.righIdx = isLeft ? edge.idx2 : edge.idx1;
                    cur.leftVex = isLeft ? idx1Pos : idx2Pos;
                    cur.righVex = isLeft ? idx2Pos: idx1Pos;
                }
            }

        }

        internal void Caculate(FEVector2D start, FEVector2D end, LinkedList<AStarNode> nodes, List<FEVector2D> result)
        {
            // Only the start is added here; the window stays unopened until VisitEdge meets a
            // usable edge.
            tempPath.Clear();
            AddPoint(start);
            cur = new Window()
            {
                apex = start,
                leftIdx = -1,
                righIdx = -1,
            };

            var it = nodes.First;
            while(it!=null)
            {
                var node = it.Value;
                it = it.Next;

                // Each route entry contributes the edge crossed to enter its triangle, in
                // start-to-goal order.
                VisitEdge(node.edge);
            }
            EndProcess(end, result);
           
        }
        /// <summary>
        /// A point within sqrt(LIMIT) of the last waypoint replaces it instead of being appended,
        /// so near-duplicate corners collapse into the later one.
        /// </summary>
        void AddPoint(FEVector2D point)
        {
            var last = tempPath.Last;
            if (last != null)
            {
                if ((last.Value - point).sqrMagnitude <= LIMIT)
                {
                    last.Value = point;
                }
                else
                {
                    tempPath.AddLast(point);
                }
            }
            else
            {
                tempPath.AddLast(point);
            }
        }
        void EndProcess(FEVector2D end, List<FEVector2D> result)
        {
            // 指路人已经出发了
            if (cur.leftIdx >= 0 && cur.righIdx >= 0)
            {
                // Applies the same side test as VisitEdge to the end point; if the end lies
                // outside the window, the window vertex on that side is added as a last corner
                // before the end.
                FEFixed det1 = FEVector2D.Det(cur.leftVex - cur.apex, end - cur.apex);
                FEFixed det2 = FEVector2D.Det(end - cur.apex, cur.righVex - cur.apex);
               
                if (det1*det2 >= 0)
                {
                   
                }
                else if (det1 <0)
                {
                    AddPoint(cur.leftVex);
                }
                else
                {
                    AddPoint(cur.righVex);
                }
            }

            AddPoint(end);

            // Waypoints are appended to result, which is not cleared here.
            var it = tempPath.First;

            while(it!=null)
            {
                result.Add( it.Value);
                it = it.Next;
            }
        }
    }
}
