/*
 * Keeps the agents and polygon obstacles of a velocity-obstacle crowd simulation and runs one
 * velocity update per step. Obstacles are stored as linked vertex rings. BuildObstacles feeds them
 * to the kd-tree used by queryVisibility, so obstacle changes reach that query only after a
 * rebuild. DoStep asks each moving agent to gather its neighbours, which calls back into
 * computeAgentNeighbors, and then to compute its new velocity.
 */
using System.Collections.Generic;

namespace RVO {
    public class Simulator {
        private LinkedList<Agent> agents_ = new LinkedList<Agent>();
        private IList<Obstacle> obstacles_ = new List<Obstacle> ();

        internal KdTree kdTree_ = new KdTree();

        public void AddAgent(Agent agent) {
            this.agents_.AddLast(agent);
        }

        public void RmvAgent(Agent agent) {
            this.agents_.Remove(agent);
        }

        /// <summary>
        /// Each vertex becomes one Obstacle tagged with uId and linked to its neighbours, with the
        /// last one linking back to the first to close the ring. A vertex is convex when the turn
        /// through it goes left or straight; a two-vertex obstacle is a segment and counts as
        /// convex at both ends.
        /// </summary>
        public void AddObstacle(int uId, IList<FEVector2D> vertices) {
            if (vertices.Count < 2) {
                return;
            }

            // Index of this ring's first vertex, used to close the ring.
            int obstacleNo = this.obstacles_.Count;

            for (int i = 0; i < vertices.Count; ++i) {
                Obstacle obstacle = new Obstacle(uId);
                obstacle.point_ = vertices[i];

                if (i != 0) {
                    // The previously added obstacle is the preceding vertex, because a ring's
                    // vertices are appended contiguously.
                    obstacle.previous_ = this.obstacles_[this.obstacles_.Count - 1];
                    obstacle.previous_.next_ = obstacle;
                }

                if (i == vertices.Count - 1) {
                    obstacle.next_ = obstacles_[obstacleNo];
                    obstacle.next_.previous_ = obstacle;
                }

                obstacle.direction_ = (vertices[(i == vertices.Count - 1 ? 0 : i + 1)] - vertices[i]).normalized;

                if (vertices.Count == 2) {
                    obstacle.convex_ = true;
                } else {
                    obstacle.convex_ = (RVOMath.leftOf(vertices[(i == 0 ? vertices.Count - 1 : i - 1)], vertices[i], vertices[(i == vertices.Count - 1 ? 0 : i + 1)]) >= FEFixed.Zero);
                }

                this.obstacles_.Add(obstacle);
            }
        }

        public void RmvObstacle(int uId) {
            // Iterates backwards so RemoveAt does not shift entries not yet visited; every vertex
            // that shares uId is removed.
            for (int i = this.obstacles_.Count - 1; i >= 0 ; i--) {
                if (this.obstacles_[i].id_ == uId) {
                    this.obstacles_.RemoveAt(i);
                }
            }
        }

        public void Clear() {
            this.agents_.Clear();
            this.obstacles_.Clear();
            this.kdTree_ = new KdTree();
        }

        public void DoStep(FEFixed timeStep_) {
            var it = this.agents_.First;
            while (it!=null)
            {
                Agent agent = it.Value;
                it = it.Next;
                // Agents with zero max speed are skipped entirely.
                if(agent.maxSpeed == FEFixed.Zero)
                {
                    continue;
                }
                agent.computeNeighbors(this);
                agent.computeNewVelocity(timeStep_);
            }
        }

        /// <summary>
        /// Scans every agent, keeping those that share at least one layerMask bit and lie inside
        /// rangeSq. rangeSq is passed by reference, so insertAgentNeighbor can change it and later
        /// comparisons use the new value.
        /// </summary>
        internal void computeAgentNeighbors(Agent agent, ref FEFixed rangeSq) {
            var it = this.agents_.First;
            while (it!=null)
            {
                Agent other = it.Value;
                it = it.Next;

                if (other != agent && (other.layerMask & agent.layerMask) != 0) {
                    FEFixed distSq = (other.position - agent.position).sqrMagnitude;

                    if (distSq< rangeSq)
                    {
                        agent.insertAgentNeighbor(other, ref rangeSq);
                    }
                }
            }
        }

        public void BuildObstacles() {
            this.kdTree_.buildObstacleTree(obstacles_);
        }

        public bool queryVisibility(FEVector2D point1, FEVector2D point2, FEFixed radius) {
            return this.kdTree_.queryVisibility(point1, point2, radius);
        }
    }
}
