/*
 * Moves an actor along a predefined polyline and holds that polyline's geometry. MovePath tracks a
 * current node, a target node and a direction of travel. Bind sets the first target, Update moves
 * to the next node once the actor is close to its target, Reverse turns around, and ContinueMove
 * rejoins the path at the nearest segment ahead. Every new target is passed to the actor through
 * SetTargetPos. PathDef.Initialize precomputes segment lengths and unit directions, and the
 * nearest-segment search, which needs them, leaves its result in relativePos.
 */
using System.Collections.Generic;
using Util;

namespace garderel
{
    public class MovePath : AutoRelease, IMovePath
    {
        private FEDriveAIObj m_actor;
        private PathDef m_pathDef;
        private bool m_arrived;
        private bool m_forward;
        private int m_curentNodeIndex;
        private int m_targetNodeIndex;

        public PathType type
        {
            get { return PathType.PathDef; }
        }
        public bool arrived
        {
            get { return m_arrived; }
        }
        public bool loop
        {
            // A path with no definition never loops.
            get { return m_pathDef != null ? m_pathDef.loop : false; }
        }

        /// <summary>
        /// Example: "2|5" gives RangeValue(2, 5). Fewer than two parts throw
        /// IndexOutOfRangeException, non-numeric parts throw FormatException, and parts after the
        /// second are ignored.
        /// </summary>
        internal static RangeValue ParseRange(string param)
        {
            string[] range = param.Split('|');
            return new RangeValue(int.Parse(range[0]), int.Parse(range[1]));
        }

        /// <summary>
        /// Node indices are left for Bind to set.
        /// </summary>
        public void Initialize(FEDriveAIObj actor)
        {
            m_actor = actor;
            m_arrived = false;
            m_forward = true;
            m_pathDef = null;
        }

        public override void UnInitialize()
        {
            m_actor = null;
            m_pathDef = null;
            m_arrived = false;
            m_forward = true;
            m_curentNodeIndex = 0;
            m_targetNodeIndex = 0;
        }

        /// <summary>
        /// With two or more points the actor starts at node 0. Forward it targets node 1. Backward
        /// it wraps to the last node, so 4 points give target 3. A path of zero or one point counts
        /// as arrived at once.
        /// </summary>
        public void Bind(PathDef pathDef)
        {
            m_pathDef = pathDef;
            if (m_pathDef.points.Count > 1)
            {
                m_curentNodeIndex = 0;
                m_targetNodeIndex = m_curentNodeIndex + (m_forward ? 1 : m_pathDef.points.Count - 1);
                FEVector2D startPos = m_pathDef.startPos;
                FEVector2D targetNode = m_pathDef.points[m_targetNodeIndex];
                SetTargetPos(targetNode);
            }
            else
            {
                m_arrived = true;
            }
        }

        public void Update(int deltaMs)
        {
            // Nothing advances until the actor is within FEFixed.Th1 of the finder's target,
            // measured as the x gap plus the y gap.
            FEVector2D p = m_actor.GetPosition() - m_actor.finder.GetTargetPos();
            if (FEFixed.Abs(p.x) + FEFixed.Abs(p.y) > FEFixed.Th1)
            {
                return;
            }
            if (m_pathDef != null && m_pathDef.points.Count > 1)
            {
                m_curentNodeIndex = m_targetNodeIndex;
                m_targetNodeIndex = m_curentNodeIndex + (m_forward ? 1 : -1);
                // Example with 4 looping points going forward: current node 3 gives target 4,
                // which wraps to 0. Without looping, 4 is out of range and the path is marked
                // arrived.
                if (loop) m_targetNodeIndex = (m_targetNodeIndex + m_pathDef.points.Count) % m_pathDef.points.Count;
                if (m_targetNodeIndex >= 0 && m_targetNodeIndex < m_pathDef.points.Count)
                {
                    SetTargetPos(m_pathDef.points[m_targetNodeIndex]);
                }
                else
                {
                    m_arrived = true;
                }
            }
            else
            {
                m_arrived = true;
            }
        }

        /// <summary>
        /// Does nothing without a path definition. Only segments beyond the target node, in the
        /// direction of travel, are searched.
        /// </summary>
        public void ContinueMove()
        {
            if (m_pathDef != null)
            {
                FEVector2D worldPos = m_actor.GetPosition();
                m_pathDef.CaculateRelativePosition(worldPos, m_targetNodeIndex, m_forward);
                // If no segment is searched, the actor heads for its current target node again.
                if (m_pathDef.relativePos.minDistance < FEFixed.MaxValue)
                {
                    // Going forward, the segment's start node is taken as the target index so that
                    // Update next heads for the segment's end node.
                    m_targetNodeIndex = m_pathDef.relativePos.index - (m_forward ? 1 : 0);
                    SetTargetPos(m_pathDef.relativePos.chosenPoint);
                }
                else if (m_targetNodeIndex >= 0 && m_targetNodeIndex < m_pathDef.points.Count)
                {
                    SetTargetPos(m_pathDef.points[m_targetNodeIndex]);
                }
            }
        }

        /// <summary>
        /// Turns around from the current node. On a path that doesn't loop, an end node keeps
        /// itself as the target. For example, current node 0 turning backward gives -1, which falls
        /// back to 0.
        /// </summary>
        public void Reverse()
        {
            if (m_pathDef != null)
            {
                m_arrived = false;
                m_forward = !m_forward;
                m_targetNodeIndex = m_curentNodeIndex + (m_forward ? 1 : -1);
                if (loop) m_targetNodeIndex = (m_targetNodeIndex + m_pathDef.points.Count) % m_pathDef.points.Count;
                else if (m_targetNodeIndex < 0 || m_targetNodeIndex >= m_pathDef.points.Count) m_targetNodeIndex = m_curentNodeIndex;
                SetTargetPos(m_pathDef.points[m_targetNodeIndex]);
            }
        }

        /// <summary>
        /// Predicts the position after deltaMs by moving along the actor's current direction at its
        /// speed, scaled by FEFixed.Th3. The direction is returned unchanged.
        /// </summary>
        public void PredictTrans(FEFixed deltaMs, out FEVector2D worldPos, out FEVector2D dir)
        {
            dir = m_actor.direction;
            FEFixed mspeed = m_actor.speed;
            FEVector2D trans = dir * (mspeed * deltaMs * FEFixed.Th3);
            worldPos = m_actor.GetPosition();
            worldPos += trans;
        }

        private void SetTargetPos(FEVector2D pos)
        {
            m_actor.SetTargetPos(pos);
        }
    }

    public class PathDef
    {
        public int pathId;
        public List<FEVector2D> points = new List<FEVector2D>();
        public bool loop;
        public FEFixed totalLength;
        /// <summary>
        /// Entry i holds the length, and the next field the unit direction, of the segment from
        /// points[i-1] to points[i]. Entry 0 is a placeholder of zero.
        /// </summary>
        public CVector<FEFixed> lengths;
        public CVector<FEVector2D> directions;
        public FEVector2D startPos;
        public RelativePosition relativePos;

        /// <summary>
        /// Needs at least one point, because startPos reads points[0]. It must run before any
        /// nearest-segment search.
        /// </summary>
        public void Initialize()
        {
            startPos = points[0];
            lengths = new CVector<FEFixed>(points.Count);
            directions = new CVector<FEVector2D>(points.Count);
            totalLength = 0;
            lengths.Add(0);
            directions.Add(FEVector2D.zero);
            for (int i = 1; i < points.Count; ++i)
            {
                FEVector2D dir = points[i] - points[i - 1];
                FEFixed mag = dir.magnitude;
                lengths.Add(mag);
                directions.Add(dir / mag);
                totalLength += mag;
            }
            // minDistance of MaxValue with index -1 means no segment has been found.
            relativePos.minDistance = FEFixed.MaxValue;
            relativePos.index = -1;
            relativePos.chosenPoint = FEVector2D.zero;
            relativePos.tangent = FEVector2D.zero;
        }

        /// <summary>
        /// Example with 5 points: forward from target 1 checks segments 2, 3 and 4, and backward
        /// from target 3 checks segments 2 and 1. minDistance is reset first, so checking no
        /// segments leaves MaxValue, which ContinueMove tests for.
        /// </summary>
        public void CaculateRelativePosition(FEVector2D pos, int targetNodeIndex, bool forward)
        {
            relativePos.minDistance = FEFixed.MaxValue;
            if (forward)
            {
                for (int i = targetNodeIndex + 1; i < points.Count; ++i)
                {
                    CaculateRelativePosition(pos, i);
                }
            }
            else
            {
                for (int i = targetNodeIndex - 1; i >= 1; --i)
                {
                    CaculateRelativePosition(pos, i);
                }
            }
        }

        private void CaculateRelativePosition(FEVector2D pos, int i)
        {
            FEFixed segmentLength = lengths[i];
            FEVector2D segmentNormal = directions[i];
            FEVector2D chosenPoint = FEVector2D.zero;
            FEFixed distanceToPoint = PointToSegmentDistance(pos, points[i - 1], points[i], segmentNormal, segmentLength, ref chosenPoint);
            // Only a strictly smaller distance replaces the result, so on a tie the segment
            // checked first is kept.
            if (distanceToPoint < relativePos.minDistance)
            {
                relativePos.minDistance = distanceToPoint;
                relativePos.chosenPoint = chosenPoint;
                relativePos.tangent = segmentNormal;
                relativePos.index = i;
            }
        }

        /// <summary>
        /// Projects the point onto the segment and clamps it to the endpoints. Example: ep0 (0,0),
        /// ep1 (10,0) and point (4,3) give chosen point (4,0) at distance 3. Point (-2,0) clamps to
        /// ep0 at distance 2.
        /// </summary>
        private static FEFixed PointToSegmentDistance(FEVector2D point, FEVector2D ep0, FEVector2D ep1, FEVector2D segmentNormal, FEFixed segmentLength, ref FEVector2D chosenPoint)
        {
            FEVector2D ap = point - ep0;
            FEFixed distanceAlongSegment = segmentNormal.Dot(ap);
            if (distanceAlongSegment < 0)
            {
                chosenPoint = ep0;
                distanceAlongSegment = 0;
                return (point - ep0).magnitude;
            }
            else if (distanceAlongSegment > segmentLength)
            {
                chosenPoint = ep1;
                distanceAlongSegment = segmentLength;
                return (point - ep1).magnitude;
            }
            chosenPoint = segmentNormal * distanceAlongSegment;
            chosenPoint = chosenPoint + ep0;
            return (chosenPoint - point).magnitude;
        }

        public struct RelativePosition
        {
            public FEVector2D chosenPoint;
            public FEVector2D tangent;
            /// <summary>
            /// Index of the end node of the nearest segment, or -1 after Initialize.
            /// </summary>
            public int index;
            public FEFixed minDistance;
        }
    }
}
