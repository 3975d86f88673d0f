// Fixed-point port of the RVO2 (ORCA) algorithm: RVO2 Library, UNC Chapel Hill, Apache-2.0.
using System.Collections.Generic;

namespace RVO {
    /// <summary>
    /// Obstacle BSP tree only; agent neighbours are found by Simulator.computeAgentNeighbors.
    /// </summary>
    internal class KdTree {
        private class ObstacleTreeNode {
            internal Obstacle obstacle_;
            internal ObstacleTreeNode left_;
            internal ObstacleTreeNode right_;
        }

        private ObstacleTreeNode obstacleTree_;

        /// <summary>
        /// Edges crossing a splitting line are cut in two; the new vertex keeps the edge's id_ and
        /// is appended to obstacles, since the ring now links through it and a rebuild needs it.
        /// </summary>
        internal void buildObstacleTree(IList<Obstacle> obstacles) {
            this.obstacleTree_ = this.buildObstacleTreeRecursive(new List<Obstacle>(obstacles), obstacles);
        }

        internal void computeObstacleNeighbors(Agent agent, FEFixed rangeSq) {
            this.queryObstacleTreeRecursive(agent, rangeSq, this.obstacleTree_);
        }

        /// <summary>
        /// True when a disc of the given radius can travel from q1 to q2 without crossing an edge.
        /// </summary>
        internal bool queryVisibility(FEVector2D q1, FEVector2D q2, FEFixed radius) {
            return this.queryVisibilityRecursive(q1, q2, radius, this.obstacleTree_);
        }

        // Lexicographic (max, min) order RVO2 uses to rate a split.
        private static bool splitLess(int left1, int right1, int left2, int right2) {
            int max1 = left1 > right1 ? left1 : right1;
            int max2 = left2 > right2 ? left2 : right2;
            if (max1 != max2) {
                return max1 < max2;
            }
            return (left1 < right1 ? left1 : right1) < (left2 < right2 ? left2 : right2);
        }

        private ObstacleTreeNode buildObstacleTreeRecursive(IList<Obstacle> obstacles, IList<Obstacle> all) {
            if (obstacles.Count == 0) {
                return null;
            }

            ObstacleTreeNode node = new ObstacleTreeNode();
            FEFixed eps = RVOMath.RVO_EPSILON;

            int optimalSplit = 0;
            int minLeft = obstacles.Count;
            int minRight = obstacles.Count;

            for (int i = 0; i < obstacles.Count; ++i) {
                int leftSize = 0;
                int rightSize = 0;

                Obstacle obstacleI1 = obstacles[i];
                Obstacle obstacleI2 = obstacleI1.next_;

                for (int j = 0; j < obstacles.Count; ++j) {
                    if (i == j) {
                        continue;
                    }

                    Obstacle obstacleJ1 = obstacles[j];
                    Obstacle obstacleJ2 = obstacleJ1.next_;

                    FEFixed j1LeftOfI = RVOMath.leftOf(obstacleI1.point_, obstacleI2.point_, obstacleJ1.point_);
                    FEFixed j2LeftOfI = RVOMath.leftOf(obstacleI1.point_, obstacleI2.point_, obstacleJ2.point_);

                    if (j1LeftOfI >= -eps && j2LeftOfI >= -eps) {
                        ++leftSize;
                    } else if (j1LeftOfI <= eps && j2LeftOfI <= eps) {
                        ++rightSize;
                    } else {
                        ++leftSize;
                        ++rightSize;
                    }

                    if (!splitLess(leftSize, rightSize, minLeft, minRight)) {
                        break;
                    }
                }

                if (splitLess(leftSize, rightSize, minLeft, minRight)) {
                    minLeft = leftSize;
                    minRight = rightSize;
                    optimalSplit = i;
                }
            }

            List<Obstacle> leftObstacles = new List<Obstacle>(minLeft);
            List<Obstacle> rightObstacles = new List<Obstacle>(minRight);

            Obstacle splitI1 = obstacles[optimalSplit];
            Obstacle splitI2 = splitI1.next_;

            for (int j = 0; j < obstacles.Count; ++j) {
                if (j == optimalSplit) {
                    continue;
                }

                Obstacle obstacleJ1 = obstacles[j];
                Obstacle obstacleJ2 = obstacleJ1.next_;

                FEFixed j1LeftOfI = RVOMath.leftOf(splitI1.point_, splitI2.point_, obstacleJ1.point_);
                FEFixed j2LeftOfI = RVOMath.leftOf(splitI1.point_, splitI2.point_, obstacleJ2.point_);

                if (j1LeftOfI >= -eps && j2LeftOfI >= -eps) {
                    leftObstacles.Add(obstacleJ1);
                } else if (j1LeftOfI <= eps && j2LeftOfI <= eps) {
                    rightObstacles.Add(obstacleJ1);
                } else {
                    // Split edge j where it crosses the line of edge i.
                    FEVector2D splitDir = splitI2.point_ - splitI1.point_;
                    FEFixed t = RVOMath.det(splitDir, obstacleJ1.point_ - splitI1.point_) / RVOMath.det(splitDir, obstacleJ1.point_ - obstacleJ2.point_);

                    Obstacle newObstacle = new Obstacle(obstacleJ1.id_);
                    newObstacle.point_ = obstacleJ1.point_ + t * (obstacleJ2.point_ - obstacleJ1.point_);
                    newObstacle.previous_ = obstacleJ1;
                    newObstacle.next_ = obstacleJ2;
                    newObstacle.convex_ = true;
                    newObstacle.direction_ = obstacleJ1.direction_;
                    all.Add(newObstacle);

                    obstacleJ1.next_ = newObstacle;
                    obstacleJ2.previous_ = newObstacle;

                    if (j1LeftOfI > 0) {
                        leftObstacles.Add(obstacleJ1);
                        rightObstacles.Add(newObstacle);
                    } else {
                        rightObstacles.Add(obstacleJ1);
                        leftObstacles.Add(newObstacle);
                    }
                }
            }

            node.obstacle_ = splitI1;
            node.left_ = this.buildObstacleTreeRecursive(leftObstacles, all);
            node.right_ = this.buildObstacleTreeRecursive(rightObstacles, all);

            return node;
        }

        // Signed distance (left positive) of a point from the line of the edge starting at
        // obstacle, given its leftOf value; dividing before squaring avoids 16.16 overflow.
        private static FEFixed signedDistance(Obstacle obstacle, FEFixed leftOfValue) {
            FEFixed length = (obstacle.next_.point_ - obstacle.point_).magnitude;
            return length.IsZero ? FEFixed.Zero : leftOfValue / length;
        }

        private void queryObstacleTreeRecursive(Agent agent, FEFixed rangeSq, ObstacleTreeNode node) {
            if (node == null) {
                return;
            }

            Obstacle obstacle1 = node.obstacle_;
            Obstacle obstacle2 = obstacle1.next_;

            FEFixed agentLeftOfLine = RVOMath.leftOf(obstacle1.point_, obstacle2.point_, agent.position);

            this.queryObstacleTreeRecursive(agent, rangeSq, agentLeftOfLine >= 0 ? node.left_ : node.right_);

            FEFixed distSqLine = RVOMath.sqr(signedDistance(obstacle1, agentLeftOfLine));

            if (distSqLine < rangeSq) {
                if (agentLeftOfLine < 0) {
                    // Only an agent on the right (outer) side of an edge can see it.
                    agent.insertObstacleNeighbor(node.obstacle_, rangeSq);
                }

                this.queryObstacleTreeRecursive(agent, rangeSq, agentLeftOfLine >= 0 ? node.right_ : node.left_);
            }
        }

        private bool queryVisibilityRecursive(FEVector2D q1, FEVector2D q2, FEFixed radius, ObstacleTreeNode node) {
            if (node == null) {
                return true;
            }

            Obstacle obstacle1 = node.obstacle_;
            Obstacle obstacle2 = obstacle1.next_;

            FEFixed q1LeftOfI = RVOMath.leftOf(obstacle1.point_, obstacle2.point_, q1);
            FEFixed q2LeftOfI = RVOMath.leftOf(obstacle1.point_, obstacle2.point_, q2);

            if (q1LeftOfI >= 0 && q2LeftOfI >= 0) {
                return this.queryVisibilityRecursive(q1, q2, radius, node.left_)
                    && ((FEFixed.Abs(signedDistance(obstacle1, q1LeftOfI)) >= radius && FEFixed.Abs(signedDistance(obstacle1, q2LeftOfI)) >= radius)
                        || this.queryVisibilityRecursive(q1, q2, radius, node.right_));
            }

            if (q1LeftOfI <= 0 && q2LeftOfI <= 0) {
                return this.queryVisibilityRecursive(q1, q2, radius, node.right_)
                    && ((FEFixed.Abs(signedDistance(obstacle1, q1LeftOfI)) >= radius && FEFixed.Abs(signedDistance(obstacle1, q2LeftOfI)) >= radius)
                        || this.queryVisibilityRecursive(q1, q2, radius, node.left_));
            }

            if (q1LeftOfI >= 0 && q2LeftOfI <= 0) {
                // One can see through the obstacle from left to right.
                return this.queryVisibilityRecursive(q1, q2, radius, node.left_) && this.queryVisibilityRecursive(q1, q2, radius, node.right_);
            }

            // q1 right and q2 left of the edge: visible only if the edge lies wholly on one side of
            // the segment q1-q2, at least radius away.
            FEFixed point1LeftOfQ = RVOMath.leftOf(q1, q2, obstacle1.point_);
            FEFixed point2LeftOfQ = RVOMath.leftOf(q1, q2, obstacle2.point_);
            FEFixed lengthQ = (q2 - q1).magnitude;

            return FEFixed.Sign(point1LeftOfQ) * FEFixed.Sign(point2LeftOfQ) >= 0
                && FEFixed.Abs(point1LeftOfQ / lengthQ) > radius
                && FEFixed.Abs(point2LeftOfQ / lengthQ) > radius
                && this.queryVisibilityRecursive(q1, q2, radius, node.left_)
                && this.queryVisibilityRecursive(q1, q2, radius, node.right_);
        }
    }
}
