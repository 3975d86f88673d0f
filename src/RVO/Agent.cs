// Fixed-point port of the RVO2 (ORCA) algorithm: RVO2 Library, UNC Chapel Hill, Apache-2.0.
using System.Collections.Generic;

namespace RVO {
    /// <summary>
    /// A disc agent. Set its fields, add it to a Simulator, call DoStep, then read newVelocity_
    /// or call update on every agent to move them.
    /// </summary>
    public class Agent {
        private struct Line {
            internal FEVector2D point;
            internal FEVector2D direction;
        }

        public FEVector2D position;
        public FEVector2D velocity_;
        public FEVector2D prefVelocity_;
        public FEFixed radius_;
        public FEFixed maxSpeed;
        public FEFixed neighborDist_;
        public int maxNeighbors_ = 10;
        public FEFixed timeHorizon_ = FEFixed.One;
        public FEFixed timeHorizonObst_ = FEFixed.One;
        /// <summary>
        /// Agents only avoid agents sharing a bit of this mask; obstacles are always avoided.
        /// </summary>
        public int layerMask = 1;

        /// <summary>
        /// Result of the last DoStep; velocity_ is unchanged until update runs.
        /// </summary>
        public FEVector2D newVelocity_;

        internal IList<KeyValuePair<FEFixed, Agent>> agentNeighbors_ = new List<KeyValuePair<FEFixed, Agent>>();
        internal IList<KeyValuePair<FEFixed, Obstacle>> obstacleNeighbors_ = new List<KeyValuePair<FEFixed, Obstacle>>();
        private IList<Line> orcaLines_ = new List<Line>();

        /// <summary>
        /// Applies newVelocity_. Call for all agents only after DoStep, since each agent's
        /// computation reads the others' current velocity_.
        /// </summary>
        public void update(FEFixed timeStep) {
            this.velocity_ = this.newVelocity_;
            this.position += this.velocity_ * timeStep;
        }

        internal void computeNeighbors(Simulator simulator) {
            this.obstacleNeighbors_.Clear();
            FEFixed rangeSq = RVOMath.sqr(this.timeHorizonObst_ * this.maxSpeed + this.radius_);
            simulator.kdTree_.computeObstacleNeighbors(this, rangeSq);

            this.agentNeighbors_.Clear();

            if (this.maxNeighbors_ > 0) {
                rangeSq = RVOMath.sqr(this.neighborDist_);
                simulator.computeAgentNeighbors(this, ref rangeSq);
            }
        }

        internal void computeNewVelocity(FEFixed timeStep) {
            this.orcaLines_.Clear();

            FEFixed invTimeHorizonObst = FEFixed.One / this.timeHorizonObst_;
            FEFixed radiusSq = RVOMath.sqr(this.radius_);

            // Obstacle ORCA lines.
            for (int i = 0; i < this.obstacleNeighbors_.Count; ++i) {
                Obstacle obstacle1 = this.obstacleNeighbors_[i].Value;
                Obstacle obstacle2 = obstacle1.next_;

                FEVector2D relativePosition1 = obstacle1.point_ - this.position;
                FEVector2D relativePosition2 = obstacle2.point_ - this.position;

                // Skip the obstacle if earlier obstacle lines already cover its velocity obstacle.
                bool alreadyCovered = false;

                for (int j = 0; j < this.orcaLines_.Count; ++j) {
                    Line covered = this.orcaLines_[j];
                    if (RVOMath.det(invTimeHorizonObst * relativePosition1 - covered.point, covered.direction) - invTimeHorizonObst * this.radius_ >= -RVOMath.RVO_EPSILON
                        && RVOMath.det(invTimeHorizonObst * relativePosition2 - covered.point, covered.direction) - invTimeHorizonObst * this.radius_ >= -RVOMath.RVO_EPSILON) {
                        alreadyCovered = true;
                        break;
                    }
                }

                if (alreadyCovered) {
                    continue;
                }

                FEFixed distSq1 = RVOMath.absSq(relativePosition1);
                FEFixed distSq2 = RVOMath.absSq(relativePosition2);

                FEVector2D obstacleVector = obstacle2.point_ - obstacle1.point_;
                FEFixed obstacleLengthSq = RVOMath.absSq(obstacleVector);
                if (obstacleLengthSq.IsZero) {
                    continue;
                }
                FEFixed s = (-relativePosition1 * obstacleVector) / obstacleLengthSq;
                FEFixed distSqLine = RVOMath.absSq(-relativePosition1 - s * obstacleVector);

                Line line;

                if (s < 0 && distSq1 <= radiusSq) {
                    // Collision with the left vertex; ignored if non-convex.
                    if (obstacle1.convex_) {
                        line.point = FEVector2D.zero;
                        line.direction = RVOMath.normalize(new FEVector2D(-relativePosition1.y, relativePosition1.x));
                        this.orcaLines_.Add(line);
                    }
                    continue;
                } else if (s > 1 && distSq2 <= radiusSq) {
                    // Collision with the right vertex; ignored if non-convex or if the next edge
                    // handles it.
                    if (obstacle2.convex_ && RVOMath.det(relativePosition2, obstacle2.direction_) >= 0) {
                        line.point = FEVector2D.zero;
                        line.direction = RVOMath.normalize(new FEVector2D(-relativePosition2.y, relativePosition2.x));
                        this.orcaLines_.Add(line);
                    }
                    continue;
                } else if (s >= 0 && s <= 1 && distSqLine <= radiusSq) {
                    // Collision with the edge itself.
                    line.point = FEVector2D.zero;
                    line.direction = -obstacle1.direction_;
                    this.orcaLines_.Add(line);
                    continue;
                }

                // No collision: compute the legs. Seen obliquely, both legs can come from one
                // vertex; at a non-convex vertex a leg extends the cut-off line.
                FEVector2D leftLegDirection, rightLegDirection;

                if (s < 0 && distSqLine <= radiusSq) {
                    // The left vertex defines the velocity obstacle.
                    if (!obstacle1.convex_) {
                        continue;
                    }

                    obstacle2 = obstacle1;

                    leftLegDirection = leftLeg(relativePosition1, distSq1, this.radius_);
                    rightLegDirection = rightLeg(relativePosition1, distSq1, this.radius_);
                } else if (s > 1 && distSqLine <= radiusSq) {
                    // The right vertex defines the velocity obstacle.
                    if (!obstacle2.convex_) {
                        continue;
                    }

                    obstacle1 = obstacle2;

                    leftLegDirection = leftLeg(relativePosition2, distSq2, this.radius_);
                    rightLegDirection = rightLeg(relativePosition2, distSq2, this.radius_);
                } else {
                    if (obstacle1.convex_) {
                        leftLegDirection = leftLeg(relativePosition1, distSq1, this.radius_);
                    } else {
                        leftLegDirection = -obstacle1.direction_;
                    }

                    if (obstacle2.convex_) {
                        rightLegDirection = rightLeg(relativePosition2, distSq2, this.radius_);
                    } else {
                        rightLegDirection = obstacle1.direction_;
                    }
                }

                // A leg pointing into the neighbouring edge is replaced by that edge's cut-off
                // line; a velocity projected on such a "foreign" leg adds no constraint.
                Obstacle leftNeighbor = obstacle1.previous_;

                bool isLeftLegForeign = false;
                bool isRightLegForeign = false;

                if (obstacle1.convex_ && RVOMath.det(leftLegDirection, -leftNeighbor.direction_) >= 0) {
                    leftLegDirection = -leftNeighbor.direction_;
                    isLeftLegForeign = true;
                }

                if (obstacle2.convex_ && RVOMath.det(rightLegDirection, obstacle2.direction_) <= 0) {
                    rightLegDirection = obstacle2.direction_;
                    isRightLegForeign = true;
                }

                FEVector2D leftCutOff = invTimeHorizonObst * (obstacle1.point_ - this.position);
                FEVector2D rightCutOff = invTimeHorizonObst * (obstacle2.point_ - this.position);
                FEVector2D cutOffVector = rightCutOff - leftCutOff;

                // Project the current velocity on the velocity obstacle.
                FEFixed t = obstacle1 == obstacle2 ? FEFixed.One / 2 : ((this.velocity_ - leftCutOff) * cutOffVector) / RVOMath.absSq(cutOffVector);
                FEFixed tLeft = (this.velocity_ - leftCutOff) * leftLegDirection;
                FEFixed tRight = (this.velocity_ - rightCutOff) * rightLegDirection;

                if ((t < 0 && tLeft < 0) || (obstacle1 == obstacle2 && tLeft < 0 && tRight < 0)) {
                    // Project on the left cut-off circle.
                    FEVector2D unitW = RVOMath.normalize(this.velocity_ - leftCutOff);

                    line.direction = new FEVector2D(unitW.y, -unitW.x);
                    line.point = leftCutOff + this.radius_ * invTimeHorizonObst * unitW;
                    this.orcaLines_.Add(line);
                    continue;
                } else if (t > 1 && tRight < 0) {
                    // Project on the right cut-off circle.
                    FEVector2D unitW = RVOMath.normalize(this.velocity_ - rightCutOff);

                    line.direction = new FEVector2D(unitW.y, -unitW.x);
                    line.point = rightCutOff + this.radius_ * invTimeHorizonObst * unitW;
                    this.orcaLines_.Add(line);
                    continue;
                }

                // Project on the left leg, right leg or cut-off line, whichever is closest.
                FEFixed distSqCutoff = (t < 0 || t > 1 || obstacle1 == obstacle2) ? FEFixed.MaxValue : RVOMath.absSq(this.velocity_ - (leftCutOff + t * cutOffVector));
                FEFixed distSqLeft = tLeft < 0 ? FEFixed.MaxValue : RVOMath.absSq(this.velocity_ - (leftCutOff + tLeft * leftLegDirection));
                FEFixed distSqRight = tRight < 0 ? FEFixed.MaxValue : RVOMath.absSq(this.velocity_ - (rightCutOff + tRight * rightLegDirection));

                if (distSqCutoff <= distSqLeft && distSqCutoff <= distSqRight) {
                    line.direction = -obstacle1.direction_;
                    line.point = leftCutOff + this.radius_ * invTimeHorizonObst * new FEVector2D(-line.direction.y, line.direction.x);
                    this.orcaLines_.Add(line);
                    continue;
                }

                if (distSqLeft <= distSqRight) {
                    if (isLeftLegForeign) {
                        continue;
                    }

                    line.direction = leftLegDirection;
                    line.point = leftCutOff + this.radius_ * invTimeHorizonObst * new FEVector2D(-line.direction.y, line.direction.x);
                    this.orcaLines_.Add(line);
                    continue;
                }

                if (isRightLegForeign) {
                    continue;
                }

                line.direction = -rightLegDirection;
                line.point = rightCutOff + this.radius_ * invTimeHorizonObst * new FEVector2D(-line.direction.y, line.direction.x);
                this.orcaLines_.Add(line);
            }

            int numObstLines = this.orcaLines_.Count;

            FEFixed invTimeHorizon = FEFixed.One / this.timeHorizon_;

            // Agent ORCA lines; each agent takes half of the avoidance.
            for (int i = 0; i < this.agentNeighbors_.Count; ++i) {
                Agent other = this.agentNeighbors_[i].Value;

                FEVector2D relativePosition = other.position - this.position;
                FEVector2D relativeVelocity = this.velocity_ - other.velocity_;
                FEFixed distSq = RVOMath.absSq(relativePosition);
                FEFixed combinedRadius = this.radius_ + other.radius_;
                FEFixed combinedRadiusSq = RVOMath.sqr(combinedRadius);

                Line line;
                FEVector2D u;

                if (distSq > combinedRadiusSq) {
                    // No collision; w runs from the cut-off centre to the relative velocity.
                    FEVector2D w = relativeVelocity - invTimeHorizon * relativePosition;
                    FEFixed wLengthSq = RVOMath.absSq(w);
                    FEFixed dotProduct1 = w * relativePosition;

                    if (dotProduct1 < 0 && RVOMath.sqr(dotProduct1) > combinedRadiusSq * wLengthSq) {
                        // Project on the cut-off circle.
                        FEVector2D unitW = RVOMath.normalize(w);

                        line.direction = new FEVector2D(unitW.y, -unitW.x);
                        u = (combinedRadius * invTimeHorizon - wLengthSq.Sqrt()) * unitW;
                    } else {
                        // Project on the legs.
                        if (RVOMath.det(relativePosition, w) > 0) {
                            line.direction = leftLeg(relativePosition, distSq, combinedRadius);
                        } else {
                            line.direction = -rightLeg(relativePosition, distSq, combinedRadius);
                        }

                        FEFixed dotProduct2 = relativeVelocity * line.direction;
                        u = dotProduct2 * line.direction - relativeVelocity;
                    }
                } else {
                    // Collision: project on the cut-off circle of one time step.
                    FEFixed invTimeStep = FEFixed.One / timeStep;
                    FEVector2D w = relativeVelocity - invTimeStep * relativePosition;
                    FEVector2D unitW = RVOMath.normalize(w);

                    // Same position and matching velocity give no direction to push along.
                    if (unitW.IsZero) {
                        continue;
                    }

                    line.direction = new FEVector2D(unitW.y, -unitW.x);
                    u = (combinedRadius * invTimeStep - w.magnitude) * unitW;
                }

                line.point = this.velocity_ + u / 2;
                this.orcaLines_.Add(line);
            }

            int lineFail = linearProgram2(this.orcaLines_, this.maxSpeed, this.prefVelocity_, false, ref this.newVelocity_);

            if (lineFail < this.orcaLines_.Count) {
                linearProgram3(this.orcaLines_, numObstLines, lineFail, this.maxSpeed, ref this.newVelocity_);
            }
        }

        /// <summary>
        /// Keeps agentNeighbors_ sorted by distance and at most maxNeighbors_ long; once full,
        /// rangeSq shrinks to the farthest kept neighbour.
        /// </summary>
        internal void insertAgentNeighbor(Agent agent, ref FEFixed rangeSq) {
            if (this == agent) {
                return;
            }

            FEFixed distSq = RVOMath.absSq(this.position - agent.position);

            if (distSq < rangeSq) {
                if (this.agentNeighbors_.Count < this.maxNeighbors_) {
                    this.agentNeighbors_.Add(new KeyValuePair<FEFixed, Agent>(distSq, agent));
                }

                int i = this.agentNeighbors_.Count - 1;

                while (i != 0 && distSq < this.agentNeighbors_[i - 1].Key) {
                    this.agentNeighbors_[i] = this.agentNeighbors_[i - 1];
                    --i;
                }

                this.agentNeighbors_[i] = new KeyValuePair<FEFixed, Agent>(distSq, agent);

                if (this.agentNeighbors_.Count == this.maxNeighbors_) {
                    rangeSq = this.agentNeighbors_[this.agentNeighbors_.Count - 1].Key;
                }
            }
        }

        internal void insertObstacleNeighbor(Obstacle obstacle, FEFixed rangeSq) {
            Obstacle nextObstacle = obstacle.next_;

            FEFixed distSq = RVOMath.distSqPointLineSegment(obstacle.point_, nextObstacle.point_, this.position);

            if (distSq < rangeSq) {
                this.obstacleNeighbors_.Add(new KeyValuePair<FEFixed, Obstacle>(distSq, obstacle));

                int i = this.obstacleNeighbors_.Count - 1;

                while (i != 0 && distSq < this.obstacleNeighbors_[i - 1].Key) {
                    this.obstacleNeighbors_[i] = this.obstacleNeighbors_[i - 1];
                    --i;
                }

                this.obstacleNeighbors_[i] = new KeyValuePair<FEFixed, Obstacle>(distSq, obstacle);
            }
        }

        /// <summary>
        /// Unit directions of the two tangents from the origin to the disc of the given radius at
        /// relativePosition (distSq its squared length, larger than radius squared).
        /// </summary>
        private static FEVector2D leftLeg(FEVector2D relativePosition, FEFixed distSq, FEFixed radius) {
            FEFixed leg = (distSq - radius * radius).Sqrt();
            return new FEVector2D(relativePosition.x * leg - relativePosition.y * radius, relativePosition.x * radius + relativePosition.y * leg) / distSq;
        }

        private static FEVector2D rightLeg(FEVector2D relativePosition, FEFixed distSq, FEFixed radius) {
            FEFixed leg = (distSq - radius * radius).Sqrt();
            return new FEVector2D(relativePosition.x * leg + relativePosition.y * radius, -relativePosition.x * radius + relativePosition.y * leg) / distSq;
        }

        /// <summary>
        /// Solves a one-dimensional linear program on line lineNo subject to lines before it and
        /// the speed circle; false when infeasible.
        /// </summary>
        private static bool linearProgram1(IList<Line> lines, int lineNo, FEFixed radius, FEVector2D optVelocity, bool directionOpt, ref FEVector2D result) {
            Line current = lines[lineNo];
            FEFixed dotProduct = current.point * current.direction;
            FEFixed discriminant = RVOMath.sqr(dotProduct) + RVOMath.sqr(radius) - RVOMath.absSq(current.point);

            if (discriminant < 0) {
                // The speed circle fully invalidates line lineNo.
                return false;
            }

            FEFixed sqrtDiscriminant = discriminant.Sqrt();
            FEFixed tLeft = -dotProduct - sqrtDiscriminant;
            FEFixed tRight = -dotProduct + sqrtDiscriminant;

            for (int i = 0; i < lineNo; ++i) {
                FEFixed denominator = RVOMath.det(current.direction, lines[i].direction);
                FEFixed numerator = RVOMath.det(lines[i].direction, current.point - lines[i].point);

                if (FEFixed.Abs(denominator) <= RVOMath.RVO_EPSILON) {
                    // Lines lineNo and i are (almost) parallel.
                    if (numerator < 0) {
                        return false;
                    }
                    continue;
                }

                FEFixed t = numerator / denominator;

                if (denominator >= 0) {
                    // Line i bounds line lineNo on the right.
                    if (t < tRight) {
                        tRight = t;
                    }
                } else {
                    // Line i bounds line lineNo on the left.
                    if (t > tLeft) {
                        tLeft = t;
                    }
                }

                if (tLeft > tRight) {
                    return false;
                }
            }

            if (directionOpt) {
                // Optimize direction: take the extreme that points along optVelocity.
                if (optVelocity * current.direction > 0) {
                    result = current.point + tRight * current.direction;
                } else {
                    result = current.point + tLeft * current.direction;
                }
            } else {
                // Optimize closest point.
                FEFixed t = current.direction * (optVelocity - current.point);

                if (t < tLeft) {
                    result = current.point + tLeft * current.direction;
                } else if (t > tRight) {
                    result = current.point + tRight * current.direction;
                } else {
                    result = current.point + t * current.direction;
                }
            }

            return true;
        }

        /// <summary>
        /// Solves a two-dimensional linear program; returns the index of the line it fails on, or
        /// lines.Count on success.
        /// </summary>
        private static int linearProgram2(IList<Line> lines, FEFixed radius, FEVector2D optVelocity, bool directionOpt, ref FEVector2D result) {
            if (directionOpt) {
                // optVelocity is a unit vector here.
                result = optVelocity * radius;
            } else if (RVOMath.absSq(optVelocity) > RVOMath.sqr(radius)) {
                result = RVOMath.normalize(optVelocity) * radius;
            } else {
                result = optVelocity;
            }

            for (int i = 0; i < lines.Count; ++i) {
                if (RVOMath.det(lines[i].direction, lines[i].point - result) > 0) {
                    // result violates constraint i; compute a new optimum on line i.
                    FEVector2D tempResult = result;
                    if (!linearProgram1(lines, i, radius, optVelocity, directionOpt, ref result)) {
                        result = tempResult;
                        return i;
                    }
                }
            }

            return lines.Count;
        }

        /// <summary>
        /// Used when the program is infeasible: minimises the largest violation of the agent lines
        /// from beginLine on, while obstacle lines (the first numObstLines) stay hard constraints.
        /// </summary>
        private static void linearProgram3(IList<Line> lines, int numObstLines, int beginLine, FEFixed radius, ref FEVector2D result) {
            FEFixed distance = FEFixed.Zero;

            for (int i = beginLine; i < lines.Count; ++i) {
                if (RVOMath.det(lines[i].direction, lines[i].point - result) > distance) {
                    // result violates constraint i.
                    IList<Line> projLines = new List<Line>();
                    for (int ii = 0; ii < numObstLines; ++ii) {
                        projLines.Add(lines[ii]);
                    }

                    for (int j = numObstLines; j < i; ++j) {
                        Line line;

                        FEFixed determinant = RVOMath.det(lines[i].direction, lines[j].direction);

                        if (FEFixed.Abs(determinant) <= RVOMath.RVO_EPSILON) {
                            // Lines i and j are parallel.
                            if (lines[i].direction * lines[j].direction > 0) {
                                // Same direction.
                                continue;
                            }
                            // Opposite direction.
                            line.point = (lines[i].point + lines[j].point) / 2;
                        } else {
                            line.point = lines[i].point + (RVOMath.det(lines[j].direction, lines[i].point - lines[j].point) / determinant) * lines[i].direction;
                        }

                        line.direction = RVOMath.normalize(lines[j].direction - lines[i].direction);
                        projLines.Add(line);
                    }

                    FEVector2D tempResult = result;
                    if (linearProgram2(projLines, radius, new FEVector2D(-lines[i].direction.y, lines[i].direction.x), true, ref result) < projLines.Count) {
                        // Should not happen: result already lies in this program's feasible
                        // region, so a failure is rounding error and the current result is kept.
                        result = tempResult;
                    }

                    distance = RVOMath.det(lines[i].direction, lines[i].point - result);
                }
            }
        }
    }
}
