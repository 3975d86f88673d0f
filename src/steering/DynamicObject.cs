/*
 * Steering agents for crowd movement, plus a group that averages its members' positions and
 * headings. Each DynamicObject can register in a static list shared by all instances; UpdateRadar
 * copies up to m_maxNeighbors nearby registered objects into m_caches, which Raycast, Separation,
 * Cohesion and Alignment read. Update derives velocity, speed and forward from the change in
 * position over dt, and the chase, escape and seek behaviours use those values to produce steering
 * forces scaled by maxForce / maxSpeed. Update and UpdateRadar therefore need to run before the
 * steering calls for a frame's results to be current.
 */
using System;
using System.Collections.Generic;

namespace steering;

/// <summary>
/// Neighbour set with an averaged position and heading. mass is the mean position; heading is
/// normalized to a direction.
/// </summary>
public class NeighborGroup
{
    private int m_groupId;
    private List<DynamicObject> m_neighbors;
    public FEVector2D mass;
    public FEVector2D heading;

    public int groupSize
    {
        get { return m_neighbors.Count; }
    }

    public NeighborGroup() : this(0) { }

    public NeighborGroup(int groupId)
    {
        m_groupId = groupId;
        m_neighbors = new List<DynamicObject>();
    }

    /// <summary>
    /// The list is stored as given, not copied, so Add and Remove change the caller's list.
    /// </summary>
    public NeighborGroup(int groupId, List<DynamicObject> neighbors)
    {
        m_groupId = groupId;
        m_neighbors = neighbors;
    }

    public int groupId { get { return m_groupId; } }

    public void ForceUpdate()
    {
        // An empty group leaves mass and heading at zero; members at (0,0) and (2,4) give mass
        // (1,2).
        mass = FEVector2D.zero;
        heading = FEVector2D.zero;
        if (m_neighbors.Count > 0)
        {
            for (var i = 0; i < m_neighbors.Count; i++)
            {
                mass += m_neighbors[i].position;
                heading += m_neighbors[i].lastVelocity;
            }

            mass = mass / groupSize;
            heading = (heading / groupSize).normalized;
        }
    }


    public void Foreach(Action<DynamicObject> act)
    {
        for (int i = 0; i < m_neighbors.Count; i++)
        {
            act(m_neighbors[i]);
        }
    }

    public void Add(DynamicObject vehicle)
    {
        m_neighbors.Add(vehicle);
    }

    public void Remove(DynamicObject vehicle)
    {
        m_neighbors.Remove(vehicle);
    }
}

// 转向实体
public class DynamicObject
{
    /// <summary>
    /// Mixed cache of DynamicObject and IStaticObject entries; the readers here ignore entries of
    /// any other type.
    /// </summary>
    public List<object> m_caches;
    
    public interface IStaticObject
    {
        physic.OrientedBox shape { get; }
        bool hide { get; }
    }
    
    /// <summary>
    /// Result of Raycast: predTime is the estimated time until contact and obj is the object hit.
    /// </summary>
    public struct RVORayResult
    {
        public FEFixed predTime;
        public physic.RayResult result;
        public object obj;
    }
    
    /// <summary>
    /// Cosine threshold for comparing two unit headings in Chase.
    /// </summary>
    private static readonly FEFixed AlmostInLine = FEFixed.Cos((FEFixed) 15);
    private static readonly FEFixed AlmostOposite = FEFixed.Cos((FEFixed) 165);

    public static void AddDetectableObject(DynamicObject obj)
    {
        m_dynamicObjs.Add(obj);
    }

    public static bool RemoveDetectableObject(DynamicObject obj)
    {
        return m_dynamicObjs.Remove(obj);
    }

    /// <summary>
    /// Registry shared by every instance; UpdateRadar scans it in insertion order.
    /// </summary>
    private static readonly List<DynamicObject> m_dynamicObjs = new List<DynamicObject>();

    private static readonly List<IStaticObject> m_staticObjs = new List<IStaticObject>();

    public FEVector2D position;

    internal FEVector2D lastVelocity;
    public FEFixed radius;

    public bool hide;
    public FEFixed maxSpeed;

    private FEVector2D m_forward;
    private FEFixed m_speed;

    private int m_maxNeighbors = 10;

    private FEFixed maxForce = (FEFixed)50;

    public int group;

    public DynamicObject(FEVector2D position, FEFixed radius, int maxNeighbors)
    {
        this.position = position;
        this.radius = radius;
        this.m_maxNeighbors = maxNeighbors;
        m_caches = new List<object>();
    }

    public void Update(FEVector2D now, FEFixed dt)
    {
        // Example: moving from (0,0) to (3,4) with dt 0.5 gives lastVelocity (6,8), speed 10 and
        // forward (0.6,0.8).
        lastVelocity = (now - position) / dt;
        position = now;
        m_speed = lastVelocity.magnitude;
        // When speed is about zero the previous forward is kept, so a stationary agent still has a
        // heading.
        if (!m_speed.AboutZero())
        {
            m_forward = lastVelocity / m_speed;
        }
    }

    public void Stop()
    {
        lastVelocity = FEVector2D.zero;
        m_speed = FEFixed.Zero;
        m_forward = FEVector2D.zero;
    }

    public RVORayResult Raycast(ref FEVector2D prefDirection, FEFixed time)
    {
        var result = new RVORayResult();
        for (int i = 0; i < m_caches.Count; i++)
        {
            var target = m_caches[i] as DynamicObject;
            if (target != null)
            {
                if (target.hide)
                {
                    continue;
                }

                // Velocity relative to the target if this object moved along prefDirection at
                // maxSpeed; near-zero relative motion cannot close the gap and is skipped.
                var v = prefDirection * maxSpeed - target.lastVelocity;
                if (v.sqrMagnitude < FEFixed.Th4)
                {
                    continue;
                }

                physic.Ray ray = new physic.Ray(position, position + v * time);
                // Inflating the target circle by this object's radius lets this object be treated
                // as a point moving along the ray.
                physic.Circle circle = new physic.Circle(target.position, target.radius + radius);
                var ret = physic.Collision.Ray(ray, circle);
                if (ret.hit)
                {
                    // Distance to the hit divided by relative speed estimates the time to contact,
                    // and the smallest time across all targets is kept.
                    var predTime = (position - ret.point).magnitude / v.magnitude;
                    if (!result.result.hit || predTime < result.predTime)
                    {
                        result.predTime = predTime;
                        result.result = ret;
                        result.obj = target;
                    }
                }
            }
            else
            {
                var target1 = m_caches[i] as IStaticObject;
                if (target1 != null)
                {
                    // Static boxes do not move, so the ray runs along prefDirection at maxSpeed
                    // for the given time, extended by radius.
                    physic.Ray ray = new physic.Ray(position, position + prefDirection * (time * maxSpeed + radius));
                    var box = target1.shape;
                    var ret = physic.Collision.Ray(ray, box);
                    if (ret.hit)
                    {
                        var predTime = (position - ret.point).magnitude / maxSpeed;
                        if (!result.result.hit || predTime < result.predTime)
                        {
                            result.predTime = predTime;
                            result.result = ret;
                            result.obj = target1;
                        }
                    }
                }
            }
        }
        return result;
    }

    public void UpdateRadar(FEFixed detectionRadius)
    {
        m_caches.Clear();
        // Scanning stops once m_maxNeighbors objects are collected, so the cache holds the first
        // matches in registry order, not the nearest ones.
        for (int i = 0; i < m_dynamicObjs.Count && m_caches.Count < m_maxNeighbors; i++)
        {
            var target = m_dynamicObjs[i];
            if (target == this) continue;
            var diff = target.position - position;
            if (diff.sqrMagnitude < detectionRadius * detectionRadius)
            {
                m_caches.Add(target);
            }
        }
    }

    public FEVector2D Chase(DynamicObject target)
    {
        FEVector2D toTarget = target.position - position;
        // The current position is sought directly when the target is in front and the two headings
        // differ by more than the AlmostInLine angle; otherwise the target's position is
        // predicted.
        bool isAhead = toTarget.Dot(m_forward) > FEFixed.Zero
                   && m_forward.Dot(target.m_forward) < AlmostInLine;

        if (isAhead)
        {
            return Seek(target.position);
        }

        //断点追击，预测使用时间
        FEFixed time = toTarget.magnitude / (maxSpeed + target.m_speed);
        return Seek(target.position + target.m_forward * (target.m_speed * time));
    }

    //固定偏移追击
    public FEVector2D OffsetChase(DynamicObject target, FEVector2D offset)
    {
        // offset is given in the target's frame and rotated by its forward into world space, then
        // led with the same time estimate as Chase.
        FEVector2D worldOffestTarget = target.position + target.m_forward.RotateS(offset);
        FEVector2D toOffset = worldOffestTarget - position;
        FEFixed time = toOffset.magnitude / (maxSpeed + target.m_speed);
        return Seek(worldOffestTarget + target.m_forward * (target.m_speed * time));
    }

    public FEVector2D Flee(FEVector2D targetPos)
    {
        // Returns a unit direction only, unlike Seek, which returns a scaled force.
        return (position - targetPos).normalized;
    }

    public FEVector2D Escape(DynamicObject enemy)
    {
        //预测逃脱
        FEVector2D toEnemy = enemy.position - position;
        // Aims away from the enemy's predicted position, using the same time estimate as Chase.
        FEFixed time = toEnemy.magnitude / (maxSpeed + enemy.m_speed);
        return Flee(enemy.position + enemy.m_forward * (enemy.m_speed * time));
    }

    //分离
    private FEFixed minSeparation { get { return radius * 4; } }

    public FEVector2D Separation()
    {
        var diff = FEVector2D.zero;
        var count = 0;
        for (int i = 0; i < m_caches.Count; i++)
        {
            var cur = m_caches[i] as DynamicObject;
            if (cur != null && cur != this)
            {
                var d = position - cur.position;
                var dis = d.magnitude;
                if (dis < minSeparation)
                {
                    var t = radius + cur.radius;
                    // The weight is 1 when the gap equals the summed radii t and falls linearly to
                    // 0 at minSeparation; radius 1 each, minSeparation 4, t 2 and distance 3 give
                    // 0.5.
                    diff += d / dis * (FEFixed.One - (dis - t) / (minSeparation - t));
                    count++;
                }
            }
        }
        // The averaged push is scaled by maxForce; with no close neighbours the zero vector is
        // returned.
        return count == 0 ? diff : (diff / count) * maxForce;
    }

    private FEFixed maxCohesion { get { return radius * 10; } }

    public FEVector2D Cohesion()
    {
        FEVector2D groupCenter = FEVector2D.zero;
        var count = 0;
        for (int i = 0; i < m_caches.Count; i++)
        {
            var cur = m_caches[i] as DynamicObject;
            // Only neighbours of the same group within maxCohesion contribute to the centroid.
            if (cur != null && cur != this && cur.group == group)
            {
                FEFixed dis = (position - cur.position).magnitude;
                if (dis < maxCohesion)
                {
                    groupCenter += cur.position;
                    count++;
                }
            }
        }
        return count == 0 ? FEVector2D.zero : Seek(groupCenter / count);
    }

    //直接目的方向，在方向分离时，具有回归本体，以免忘记自身目的
    public FEVector2D Seek(FEVector2D dest)
    {
        // Returning early also avoids dividing by a zero distance below.
        if (dest == position) return FEVector2D.zero;

        var desiredDir = dest - position;
        // The desired velocity is full maxSpeed toward dest, and the gap to the current velocity
        // is scaled by maxForce / maxSpeed; with maxSpeed 5, maxForce 50, dest along (1,0) and the
        // agent at rest, the force is (50,0).
        desiredDir *= maxSpeed / desiredDir.magnitude;
        var desiredForce = desiredDir - lastVelocity;
        return desiredForce * (maxForce / maxSpeed);
    }

    public FEVector2D Alignment()
    {
        FEVector2D totalHeading = FEVector2D.zero;
        var count = 0;
        for (int i = 0; i < m_caches.Count; i++)
        {
            var cur = m_caches[i] as DynamicObject;
            if (cur != null && cur != this && cur.group == group)
            {
                FEFixed diatance = (position - cur.position).magnitude;
                if (diatance < maxCohesion
                  && !cur.lastVelocity.IsZero
                  && cur.group == group)
                {
                    // Unit headings are averaged, so moving neighbours weigh the same whatever
                    // their speed; the mean is not renormalized, so opposing headings shorten it.
                    totalHeading += cur.lastVelocity.normalized;
                    count++;
                }
            }
        }
        return count == 0 ? totalHeading : steerTowards(totalHeading / count);
    }

    private FEVector2D steerTowards(FEVector2D desiredDirection)
    {
        // Same scaling as Seek, applied to a direction instead of a destination.
        var desiredVelocity = desiredDirection * maxSpeed;
        var desiredForce = desiredVelocity - lastVelocity;
        return desiredForce * (maxForce / maxSpeed);
    }
}
