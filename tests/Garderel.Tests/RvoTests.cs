/*
 * Checks the fixed-point RVO simulator. Each agent starts with a preferred velocity toward its
 * goal, and every step runs the simulator and then each agent's own update. The tests then measure
 * how close agents come, whether they stay out of obstacles, and what line-of-sight queries
 * return.
 */
using System.Collections.Generic;
using RVO;
using Xunit;

namespace Garderel.Tests
{
    public class RvoTests
    {
        static FEVector2D V(int x, int y) { return new FEVector2D(x, y); }

        static Agent NewAgent(FEVector2D position, FEVector2D goal)
        {
            // The unit direction to the goal times 2 matches maxSpeed, so a free agent moves at
            // full speed; from (-5,0) toward (5,0) that gives (2,0).
            return new Agent() {
                position = position, radius_ = 1, maxSpeed = 2, neighborDist_ = 10,
                timeHorizon_ = 5, timeHorizonObst_ = 5, prefVelocity_ = (goal - position).normalized * 2,
            };
        }

        static void Step(Simulator sim, FEFixed dt, params Agent[] agents)
        {
            // The simulator computes new velocities first, and each agent's update then applies
            // its own over dt, so a step needs both calls in this order.
            sim.DoStep(dt);
            foreach (var a in agents) a.update(dt);
        }

        // Two agents heading at each other pass without touching.
        [Fact]
        public void AgentsAvoidEachOther()
        {
            var sim = new Simulator();
            var a = NewAgent(V(-5, 0), V(5, 0));
            var b = NewAgent(V(5, 0), V(-5, 0));
            sim.AddAgent(a);
            sim.AddAgent(b);
            // Forty quarter-unit steps give 10 time units, enough at speed 2 for each agent to
            // cover the 10-unit gap.
            FEFixed dt = FEFixed.One / 4, closest = FEFixed.MaxValue;
            for (int i = 0; i < 40; ++i)
            {
                Step(sim, dt, a, b);
                FEFixed d = (a.position - b.position).magnitude;
                if (d < closest) closest = d;
            }
            // Two radii of 1 make 2 the touching distance; Th1 allows for fixed-point rounding.
            Assert.True(closest >= (FEFixed)2 - FEFixed.Th1, "closest " + closest);
            Assert.True(a.position.x > 4 && b.position.x < -4);

            // An agent on another layer is not seen, so they collide.
            var c = NewAgent(V(-5, 0), V(5, 0));
            var d2 = NewAgent(V(5, 0), V(-5, 0));
            // Only d2's mask changes, and c is then expected to keep its full preferred x-speed of
            // 2, with no avoidance.
            d2.layerMask = 2;
            var other = new Simulator();
            other.AddAgent(c);
            other.AddAgent(d2);
            Step(other, dt, c, d2);
            Assert.Equal((FEFixed)2, c.newVelocity_.x);
        }

        // An agent does not enter an obstacle, and visibility stops at it.
        [Fact]
        public void ObstaclesBlockAgentsAndSight()
        {
            var sim = new Simulator();
            sim.AddObstacle(1, new List<FEVector2D>() { V(-1, -1), V(1, -1), V(1, 1), V(-1, 1) });
            sim.BuildObstacles();
            var a = NewAgent(V(-6, 0), V(6, 0));
            a.radius_ = FEFixed.One / 2;
            sim.AddAgent(a);
            for (int i = 0; i < 60; ++i)
            {
                Step(sim, FEFixed.One / 4, a);
                // The square's left face is at x = -1, so the agent's centre must stay at least
                // one radius short of it.
                Assert.True(a.position.x < -1 - a.radius_ + FEFixed.Th1, "entered at " + a.position);
            }

            Assert.False(sim.queryVisibility(V(-5, 0), V(5, 0), FEFixed.One / 2));
            Assert.True(sim.queryVisibility(V(-5, 3), V(5, 3), FEFixed.One / 2));
            // BuildObstacles runs again after the removal, as it did after adding, before
            // visibility is queried.
            sim.RmvObstacle(1);
            sim.BuildObstacles();
            Assert.True(sim.queryVisibility(V(-5, 0), V(5, 0), FEFixed.One / 2));
        }
    }
}
