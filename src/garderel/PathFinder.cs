/*
 * Moves one actor toward a target point each lockstep frame while steering around colliding
 * objects in the same room, and pushes overlapping neighbours apart. Initialize must run first.
 * After that, SetTargetPos and NotifyMove reset steering state, UpdatePosition (round obstacles)
 * or UpdatePosition_ (square obstacles) advance the actor by speed times frame time, and
 * PredictTrans extrapolates the next pose without changing anything. The nested Monitor holds the
 * steering mode, turn side, obstacle circle and a wait deadline in room time. The nested Trailer
 * watches recent net displacement to detect an actor that is stuck. For Sky actors a navmesh
 * triangle is tracked so steps can be checked against the mesh.
 */
using Util;
using System.Collections.Generic;

namespace garderel {
    public class PathFinder {
        /// <summary>
        /// Scales the summed collision sizes into the obstacle circle radius used by
        /// UpdatePosition.
        /// </summary>
        private static readonly FEFixed CircleSquareFactor= FEFixed.New(125,100);//1.25
        /// <summary>
        /// Actors slower than this count as stopped: the update methods clear their steering and
        /// stuck history and do not move them.
        /// </summary>
        private static readonly FEFixed MSp = FEFixed.Th1;//速度阈值
        /// <summary>
        /// Extra gap added to contact distances so neighbouring collision boxes end slightly apart
        /// rather than exactly touching; Push uses twice this gap.
        /// </summary>
        private static readonly FEFixed DELTA = FEFixed.Th2 * 4;//0.004米间隔
        private FEDriveAIObj m_actor;
        private FEVector2D m_targetPos;

        // 地面单位专属
        private Nav.NavMesh.Triangle m_triangle;

        /// <summary>
        /// Stuck detector fed with the actor's position on each colliding step.
        /// </summary>
        private Trailer m_trailer;
        private Monitor m_monitor;
        private FEVector2D m_facing;

        /// <summary>
        /// True while the monitor's wait deadline lies in the future; the update methods return
        /// early then.
        /// </summary>
        public bool IsWait()
        {
            return m_monitor.IsWait();
        }

        /// <summary>
        /// Must run before any other member: it creates the monitor and trailer the other methods
        /// use, and starts the target at the origin.
        /// </summary>
        public void Initialize(FEDriveAIObj actor) {
            m_actor = actor;
            m_monitor = new Monitor(actor);
            m_trailer = new Trailer();
            m_targetPos = FEVector2D.zero;
        }

        public FEVector2D GetTargetPos() {
            return m_targetPos;
        }

        /// <summary>
        /// For a moving actor, the stuck history is dropped when the new target lies more than 90
        /// degrees away from the old one as seen from the actor's position.
        /// </summary>
        public void SetTargetPos(FEVector2D targetPos) {
            if (m_actor.moveType == FEDriveAIObj.MoveType.Move) {
                // 判定意外绕圈
                var hp = m_actor.GetPosition();
                var sd = m_targetPos - hp;
                var sb = targetPos - hp;
                // Example: old target due east of the actor and new target due west give a dot
                // product of -1, so the trailer is cleared.
                if (sd.normalized.Dot(sb.normalized) < FEFixed.Zero) {
                    m_trailer.Clear();
                }
            }
            m_targetPos = targetPos;
        }

        /// <summary>
        /// Clears any wait, the steering mode and the stuck history for a moving actor; the
        /// preferred turn side is kept.
        /// </summary>
        public void NotifyMove() {
            if (m_actor.moveType == FEDriveAIObj.MoveType.Move) {
                m_monitor.Clear();
                m_trailer.Clear();
            }
        }
        
        /// <summary>
        /// Returns the triangle holding p when p is in the current triangle or just across one of
        /// its edges. Each determinant tells which side of one edge p is on, and a negative value
        /// means outside. The first such edge yields the neighbour sharing it, looked up with the
        /// vertex order reversed; that lookup can be null where the mesh ends. A point more than
        /// one triangle away still gets only the adjacent triangle. Ground actors and a null
        /// current triangle get m_triangle back unchanged.
        /// </summary>
        private Nav.NavMesh.Triangle NewTriangle(FEVector2D p) {
            if (m_actor.entity.gfly == GroundFly.Sky && m_triangle != null) {
                Nav.NavMesh.Edge edge;
                var t0 = FEVector2D.Det(p - m_actor.room.FindVertex(m_triangle.indices[0]), m_triangle._n10);
                if (t0 < FEFixed.Zero) {
                    edge = new Nav.NavMesh.Edge(m_triangle.indices[1], m_triangle.indices[0]);
                    return m_actor.room.FindTriangle(edge);
                } else {
                    var t1 = FEVector2D.Det(p - m_actor.room.FindVertex(m_triangle.indices[1]), m_triangle._n21);
                    if (t1 < FEFixed.Zero) {
                        edge = new Nav.NavMesh.Edge(m_triangle.indices[2], m_triangle.indices[1]);
                        return m_actor.room.FindTriangle(edge);
                    } else {
                        var t2 = FEVector2D.Det(p - m_actor.room.FindVertex(m_triangle.indices[2]), m_triangle._n02);
                        if (t2 < FEFixed.Zero) {
                            edge = new Nav.NavMesh.Edge(m_triangle.indices[0], m_triangle.indices[2]);
                            return m_actor.room.FindTriangle(edge);
                        }
                    }
                }
            }
            return m_triangle;
        }

        /// <summary>
        /// Tells whether src could stand at newPos. A Sky actor tracking a triangle needs newPos on
        /// the navmesh. A colliding src must also stay outside every collision square, of
        /// half-width both sizes plus DELTA, of objects that collide with this finder's actor.
        /// Touching the boundary counts as overlap because InRect is inclusive.
        /// </summary>
        public bool ValidPos(FEDriveAIObj src, FEVector2D newPos) {
            if (m_actor.entity.gfly == GroundFly.Sky && m_triangle != null) {
                var newTriangle = m_actor.room.FindTriangle(newPos);
                if (newTriangle == null) {
                    return false;
                }
            }
            if (!src.entity.HasColl) {
                return true;
            }
            var nd = m_actor.room.objs.First;
            while (nd != null) {
                var tgt = nd.Value;
                nd = nd.Next;
                if (CheckNotColl(tgt, m_actor)) {
                    continue;
                }
                var delta = newPos - tgt.GetPosition();
                if (InRect(delta, src.entity._collSize + tgt.entity._collSize + DELTA)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Re-syncs a Sky actor's triangle with an exact lookup. For a colliding actor it then
        /// starts a breadth-first push through the room, seeded with this actor.
        /// </summary>
        public void PushNeighbor() {
            if (m_actor.entity.gfly == GroundFly.Sky) {
                m_triangle = m_actor.room.FindTriangle(m_actor.GetPosition());
            }
            if (m_actor.entity.HasColl) {
                m_waits.Clear();
                m_waits.Enqueue(m_actor);
                Push();
            }
        }

        /// <summary>
        /// Each dequeued object shoves every colliding object that overlaps its square out along
        /// the axis of larger separation, to exactly combineR from it. The shoved object is then
        /// queued so it pushes its own neighbours in turn.
        /// </summary>
        private void Push() {
            while (m_waits.Count > 0) {
                var src = m_waits.Dequeue();

                var nd = m_actor.room.objs.First;
                while (nd != null) {
                    var tgt = nd.Value;
                    nd = nd.Next;
                    if (CheckNotColl(tgt, src)) {
                        continue;
                    }

                    var sPos = src.GetPosition();
                    var tPos = tgt.GetPosition();
                    var delta = sPos - tPos;
                    var absX = delta.x.abs;
                    var absZ = delta.y.abs;
                    // The contact half-width here is both sizes plus twice DELTA, wider than the
                    // square ValidPos tests, so a shoved object then passes that test against its
                    // pusher.
                    var combineR = src.entity._collSize + tgt.entity._collSize + DELTA * 2;
                    if (absX < combineR && absZ < combineR) {
                        // Example: src at (0,0), target at (0.3,0.1) and combineR 0.5 give delta
                        // (-0.3,-0.1). The x separation is larger and negative, so the target
                        // moves to (0.5,0.1).
                        if (absX > absZ) {
                            tPos.x = sPos.x - (delta.x > 0 ? combineR : -combineR);
                        } else {
                            tPos.y = sPos.y - (delta.y > 0 ? combineR : -combineR);
                        }
                        // A target holding a triangle is a flying unit kept on the navmesh. It is
                        // moved and queued only when the pushed-to position stays on the mesh.
                        if (tgt.finder.m_triangle != null) {
                            var triangle = m_actor.room.FindTriangle(tPos);
                            if (triangle != null) {
                                //ok
                                tgt.finder.m_triangle = triangle;
                                tgt.SetPositionNoPush(tPos);
                                m_waits.Enqueue(tgt);
                            } else {
                                // 推挤失败，需要重选方案
                                m_waits.Clear();
                                tgt.finder.PushNeighbor();
                                break;
                            }
                        } else {
                            tgt.SetPositionNoPush(tPos);
                            m_waits.Enqueue(tgt);
                        }
                    } else {
                        tgt.SetPositionNoPush(tPos); // 溢出的可能性
                    }
                }
            }
        }

        /// <summary>
        /// Flips the preferred turn side after the actor is found stuck; with no side chosen yet,
        /// it picks one at random from the room's generator.
        /// </summary>
        private void ReverseTurnType()
        {
            if (m_monitor.turn == TurnType.None) {
                //随机旋转
                m_monitor.turn = m_actor.room.rand.NextBool() ? TurnType.AntiClockWise : TurnType.ClockWise;
            } else if (m_monitor.turn == TurnType.AntiClockWise) {
                m_monitor.turn = TurnType.ClockWise;
            } else {
                m_monitor.turn = TurnType.AntiClockWise;
            }
        }

        /// <summary>
        /// Outcome of a ray test: the hit flag, the fraction t of the move at which contact occurs,
        /// and, for square obstacles, the edge vector touched. The default value means no hit.
        /// </summary>
        private struct HitResult
        {
            public bool hit;
            public FEFixed t;
            public FEVector2D tagent; //t处切向量
        }
        
        // 地面用
        private HitResult Ray(FEVector2D old, FEVector2D now, FEVector2D start, FEVector2D end)
        {
            // Segment test between the move old→now and the edge start→end. A negative determinant
            // puts old on the inner side of the edge, since RaySquare passes the square's edges
            // counter-clockwise, so only entries from outside are detected.
            var seg = end - start;
            var dir = FEVector2D.Det(old - start, seg);
            if (dir < 0) { //背对着
                return new HitResult();
            }
            var raySeg = now - old;
            var det = FEVector2D.Det(raySeg, seg);
            if (det.IsZero) { // 共线
                return new HitResult();
            }
            // Solves old + t0·raySeg = start + t1·seg with determinants. t0 is the fraction of the
            // move and t1 the place along the edge; both must lie in [0,1] for the segments to
            // cross.
            var t = old - start;
            var a = FEVector2D.Det(t, seg);
            var t0 = -a / det;
            var b = FEVector2D.Det(raySeg, t);
            var t1 = b / det;
            if (t0 >= 0 && t0 <= 1 && t1 >= 0 && t1 <= 1) {
                return new HitResult {hit = true, t = t0, tagent = seg};
            }
            return new HitResult();
        }

        // 地面用
        private bool InRect(FEVector2D p, FEFixed combineR)
        {
            // Inclusive test that offset p lies in the axis-aligned square of half-width combineR
            // centred on the origin.
            return p.x.abs <= combineR && p.y.abs <= combineR;
        }
        
        /// <summary>
        /// old is the mover's offset from the obstacle, and the square is centred on the origin.
        /// old is sorted into one of the eight regions around the square. A corner region tests its
        /// two facing edges and a side region its one facing edge, each only when now has come past
        /// the matching bounds. An old strictly inside the square is not tested, so a mover already
        /// overlapping is never stopped here.
        /// </summary>
        private HitResult RaySquare(FEVector2D old,FEVector2D delta,FEFixed combineR)
        {
            var now = old + delta;
            var lb = new FEVector2D(-combineR, -combineR);
            var rb = new FEVector2D(+combineR, -combineR);
            var rt = new FEVector2D(+combineR, +combineR);
            var lt = new FEVector2D(-combineR, +combineR);
            HitResult hit;
            if (old.x <= -combineR) {
                if (old.y <= -combineR) {
                    if (now.x >= -combineR && now.y >= -combineR) {
                        hit = Ray(old, now, lb, rb);
                        if (hit.hit) return hit;
                        hit = Ray(old, now, lt, lb);
                        if (hit.hit) return hit;
                    }
                } else if (old.y >= combineR) {
                    if (now.x >= -combineR && now.y <= combineR) {
                        hit = Ray(old, now, lt, lb);
                        if (hit.hit) return hit;
                        hit = Ray(old, now, rt, lt);
                        if (hit.hit) return hit;
                    }
                } else {
                    if (now.x >= -combineR && now.y >= -combineR && now.y <= combineR) {
                        hit = Ray(old, now, lt, lb);
                        if (hit.hit) return hit;
                    }
                }
            } else if (old.x >= combineR) {
                if (old.y <= -combineR) {
                    if (now.x <= combineR && now.y >= -combineR) {
                        hit = Ray(old, now, rb, rt);
                        if (hit.hit) return hit;
                        hit = Ray(old, now, lb, rb);
                        if (hit.hit) return hit;
                    }
                } else if (old.y >= combineR) {
                    if (now.x <= combineR && now.y <= combineR) {
                        hit = Ray(old, now, rt, lt);
                        if (hit.hit) return hit;
                        hit = Ray(old, now, rb, rt);
                        if (hit.hit) return hit;
                    }
                } else {
                    if (now.x <= combineR && now.y >= -combineR && now.y <= combineR) {
                        hit = Ray(old, now, rb, rt);
                        if (hit.hit) return hit;
                    }
                }
            } else {
                if (old.y <= -combineR) {
                    if (now.y >= -combineR) {
                        hit = Ray(old, now, lb, rb);
                        if (hit.hit) return hit;
                    }
                } else if (old.y >= combineR) {
                    if (now.y <= combineR) {
                        hit = Ray(old, now, rt, lt);
                        if (hit.hit) return hit;
                    }
                }
            }
            // never hits
            return new HitResult();
        }

        /// <summary>
        /// Returns true when tgt is to be ignored as an obstacle for src: it is src itself, either
        /// lacks collision, they are on different ground/sky layers, or they are in different
        /// zones. Only pairs that pass all four checks block each other.
        /// </summary>
        private bool CheckNotColl(FEDriveAIObj tgt, FEDriveAIObj src) {
            // tgt == src, tgt && src no coll, 不同阵型不碰撞
            var mask = tgt != src && tgt.entity.HasColl && src.entity.HasColl && tgt.entity.gfly == src.entity.gfly;
            // zone不剔除
            return !mask || !(tgt.zone == src.zone);
        }




        /// <summary>
        /// Square-obstacle steering step. While heading for the target, the move is ray-tested
        /// against each obstacle's padded square; on contact the actor enters Pathing with forward
        /// along the hit edge and attract as a sideways probe. While Pathing it slides along
        /// forward and turns a corner when blocked. Pathing ends after a step with nothing beside
        /// the path, unless forward led away from the target and swapping it with attract points
        /// toward the target.
        /// </summary>
        public void UpdatePosition_(int deltaMs) {
            // Stopped or too-slow actors lose any wait, steering mode and stuck history.
            if (!m_actor.entity.obj.movable || (m_actor.speed < MSp)) {
                m_monitor.Clear();
                m_trailer.Clear();
                return;
            }
            if (m_monitor.IsWait()) {
                return;
            }
            var sc = m_actor.GetPosition();
            var sd = (m_targetPos - sc).normalized;
            // Step length is speed times the frame in seconds: speed 2 and deltaMs 50 give sq = 2
            // × 50/1000 = 0.1.
            var ms = FEFixed.New(deltaMs, 1000);
            var sq = m_actor.speed * ms;
            // Non-colliding actors go straight toward the target with no obstacle checks.
            if (!m_actor.entity.HasColl) {
                var c = sd * sq;
                m_actor.SetPositionNoPush(sc + c);
                m_actor.SetDirection(sd);
                return;
            }
            // When the last ten steps netted almost no movement, the actor pauses one second,
            // faces the target and takes the other turn side next time.
            if (m_trailer.Check(sc)) {
                m_trailer.Clear();
                m_monitor.WaitMs(1000);
                m_actor.SetDirection(sd);
                ReverseTurnType();
                return;
            }
            Nav.NavMesh.Triangle newTriangle = null;
            if (m_monitor.rotate == Rotate.None) {
                var rayDelta = sd * sq;
                var hit = new HitResult();
                var old = m_actor.GetPosition();
                var nd = m_actor.room.objs.First;
                while (nd != null) {
                    var tgt = nd.Value;
                    nd = nd.Next;
                    if (CheckNotColl(tgt, m_actor)) {
                        continue;
                    }
                    var combineR = tgt.entity._collSize + m_actor.entity._collSize;
                    // The ray is tested in the obstacle's local frame, against its square padded
                    // by DELTA.
                    var newHit = RaySquare(old - tgt.GetPosition(), rayDelta, combineR + DELTA);
                    if (newHit.hit) {
                        // A hit on a unit that is itself moving and not waiting makes this actor
                        // wait a few random steps instead of steering.
                        if (tgt.moveType == FEDriveAIObj.MoveType.Move &&
                            !tgt.finder.m_monitor.IsWait())
                        {
                            m_trailer.Clear();
                            m_monitor.WaitSteps();
                            m_actor.SetDirection(sd);
                            return;
                        }
                        // Among other hits, the earliest along the move is kept.
                        if (!hit.hit || newHit.t < hit.t) hit = newHit;
                    }
                }
                // On contact the actor does not move this frame. It takes the hit edge as its
                // slide direction, with attract perpendicular to it, and a clockwise turn reverses
                // the slide.
                if (hit.hit) {
                    m_monitor.rotate = Rotate.Pathing;
                    m_monitor.forward = hit.tagent.normalized;
                    m_monitor.attract = m_monitor.forward.RotateCW90();
                    if (m_monitor.turn == TurnType.None) {
                        m_monitor.turn = m_actor.room.rand.NextBool() ? TurnType.AntiClockWise : TurnType.ClockWise;
                    }
                    if (m_monitor.turn == TurnType.ClockWise) {
                        m_monitor.forward = -m_monitor.forward;
                    }
                    // 目前是Pathing状态，下一帧的m_monitor.forward变化才有意义
                    // 因为这里的状态是弹出的位置的处理
                } else {
                    if (m_triangle != null) {
                        m_triangle = NewTriangle(sc + rayDelta);
                    }
                    m_actor.SetPositionNoPush(sc + rayDelta);
                    m_actor.SetDirection(sd);
                }
            } else {
                // Pathing: slide one step along forward; a step that would leave the navmesh ends
                // steering and clears the stuck history without moving.
                var rayDelta = m_monitor.forward * sq;
                if (m_triangle != null) {
                    newTriangle = NewTriangle(sc + rayDelta);
                    if (newTriangle == null) {
                        m_monitor.Clear();
                        m_trailer.Clear();
                        return;
                    }
                }
                var hugging= false;
                var blocked = false;
                var d2delta = FEVector2D.zero;
                // The DELTA margin applies only on the axis of travel: a move with zero y change
                // pads x, and any other pads y. forward comes from an edge of an axis-aligned
                // square, so it normally lies along one axis.
                if (rayDelta.y.IsZero) {
                    d2delta.x = DELTA;
                } else {
                    d2delta.y = DELTA;
                }
                // Sideways probe; the next position shifted by twice this offset tells whether an
                // obstacle still lies beside the path.
                var prefAttract = m_monitor.attract * sq;
                var nd = m_actor.room.objs.First;
                while (nd != null) {
                    var tgt = nd.Value;
                    nd = nd.Next;
                    if (CheckNotColl(tgt, m_actor)) {
                        continue;
                    }
                    var combineR = tgt.entity._collSize + m_actor.entity._collSize;
                    var deltaR = sc - tgt.GetPosition();
                    var tp = deltaR + rayDelta;
                    // The next position overlapping an obstacle's padded square (strict bounds)
                    // blocks the slide.
                    if (tp.x.abs < combineR + d2delta.x && tp.y.abs < combineR + d2delta.y) {
                        if (tgt.moveType == FEDriveAIObj.MoveType.Move &&
                            !tgt.finder.m_monitor.IsWait()) {
                            m_trailer.Clear();
                            m_monitor.WaitSteps();
                            m_actor.SetDirection(sd);
                            return;
                        }

                        blocked = true;
                        break;
                    } else if (!hugging) {
                        var tp2 = tp + prefAttract * 2;
                        if (tp2.x.abs < combineR + d2delta.x && tp2.y.abs < combineR + d2delta.y) {
                            hugging = true;
                            if (tgt.moveType == FEDriveAIObj.MoveType.Move &&
                                !tgt.finder.m_monitor.IsWait())
                            {
                                m_trailer.Clear();
                                m_monitor.WaitSteps();
                                m_actor.SetDirection(sd);
                                return;
                            }
                        }
                        //未达到点，但可以靠近另一个碰撞盘的某个位置
                    }
                }
                // Blocked: the actor turns the corner when -attract points toward the target, and
                // the old forward becomes the new attract; otherwise it waits a few steps.
                if (blocked) {
                    m_facing = FEVector2D.zero;
                    var tmpAttract = -m_monitor.attract;
                    //没有干涉当前位置，可以在判断下一帧位置
                    if (sd.Dot(tmpAttract) > 0) {
                        m_monitor.attract = m_monitor.forward;
                        m_monitor.forward = tmpAttract;
                    } else {
                        //走不通，等等
                        m_trailer.Clear();
                        m_monitor.WaitSteps();
                        m_actor.SetDirection(sd);
                    }
                } else {
                    // Free step: the actor takes it, keeps the triangle found above and faces the
                    // slide direction.
                    m_facing = m_monitor.forward;
                    m_triangle = newTriangle;
                    m_actor.SetPositionNoPush(sc + rayDelta);
                    m_actor.SetDirection(m_monitor.forward);
                    // With nothing beside the path, a slide leading away from the target swaps
                    // forward and attract. Pathing is kept only when the new forward leads toward
                    // the target; otherwise the actor heads straight for the target next frame.
                    if (!hugging) {
                        if (sd.Dot(m_monitor.forward) < 0) {
                            var t = m_monitor.attract;
                            m_monitor.attract = m_monitor.forward;
                            m_monitor.forward = t;
                            if (sd.Dot(m_monitor.forward) > 0) {
                                return;
                            }
                        }
                        m_monitor.rotate = Rotate.None;
                    }
                }
            }
        }

        /// <summary>
        /// Circle-obstacle steering step. Each colliding object is treated as a circle around its
        /// position. A straight move that would touch one stops at the contact point and enters
        /// Pathing, which walks an arc of step length around the circle's centre each frame. A
        /// blocked arc switches to VTagent, a straight step along the current tangent. Pathing ends
        /// when the arc no longer wraps an obstacle or the target lies past the tangent line.
        /// </summary>
        public void UpdatePosition(int deltaMs) {
            if (!m_actor.entity.obj.movable || (m_actor.speed < MSp)) {
                m_monitor.Clear();
                m_trailer.Clear();
                return;
            }

            if (m_monitor.IsWait()) {
                return;
            }

            var sc = m_actor.GetPosition();
            var sp = m_targetPos - sc;
            var distance = sp.magnitude;
            // Within FEFixed.Th2 of the target the actor stays put, which also keeps the division
            // below away from zero.
            if (distance < FEFixed.Th2)
                return;
            var sd = sp / distance; // 修正
            var ms = FEFixed.New(deltaMs, 1000);
            var sq = m_actor.speed * ms;
            if (!m_actor.entity.HasColl) {
                var c = sd * sq;
                m_actor.SetPositionNoPush(sc + c);
                m_actor.SetDirection(sd);
                return;
            }

            // Same stuck handling as UpdatePosition_.
            if (m_trailer.Check(sc)) {
                m_trailer.Clear();
                m_monitor.WaitMs(1000);
                m_actor.SetDirection(sd);
                ReverseTurnType();
                return;
            }

            // None heads for the target and VTagent keeps a straight tangent course; both cast the
            // step as a ray against every obstacle circle.
            if (m_monitor.rotate == Rotate.None || m_monitor.rotate == Rotate.VTagent) {
                var rayDir = sd;
                if (m_monitor.rotate == Rotate.VTagent && sc != m_monitor.center) {
                    // In VTagent the ray follows the tangent of the last circle, perpendicular to
                    // the radius and in the turn direction, instead of heading for the target. An
                    // actor pushed onto the centre has no tangent and heads for the target.
                    rayDir = (sc - m_monitor.center).normalized;
                    rayDir = m_monitor.turn == TurnType.AntiClockWise ? rayDir.RotateACW90() : rayDir.RotateCW90();
                }
                var rayDelta = rayDir * sq;
                var hit = new HitResult();
                var sa = rayDelta.Dot(rayDelta);
                var nd = m_actor.room.objs.First;
                while (nd != null) {
                    var tgt = nd.Value;
                    nd = nd.Next;
                    if (CheckNotColl(tgt, m_actor)) {
                        continue;
                    }

                    var p = tgt.GetPosition();
                    // Obstacle circle radius, padded by DELTA for this ray test; the Pathing
                    // branch tests without the padding.
                    var combineR = (tgt.entity._collSize + m_actor.entity._collSize) * CircleSquareFactor + DELTA;
                    var tb = sc - p;
                    // Quadratic sa·t² + k1·t + result = 0 for |tb + t·rayDelta| = combineR, with
                    // p2Ret as its discriminant. Example: sc (0,0), p (2,0), combineR 1 and
                    // rayDelta (3,0) give sa 9, k1 -12, result 3 and p2Ret 36, so t = (12-6)/18 =
                    // 1/3 with contact at (1,0).
                    var k1 = 2 * rayDelta.Dot(tb);
                    var k2 = tb.Dot(tb);
                    var result = k2 - combineR * combineR;
                    var p2Ret = k1 * k1 - 4 * sa * result;
                    // Already inside the circle: a step that does not move away from the centre is
                    // a hit at t 0 and ends the scan, while an outward step is let through. This
                    // case skips the moving-unit wait check.
                    if (result <= 0) {
                        if ((sc + rayDelta - p).sqrMagnitude <= k2) {
                            hit.hit = true;
                            hit.t = FEFixed.Zero;
                            m_monitor.center = p;
                            m_monitor.radius = combineR;
                            break;
                        }
                    } else if (p2Ret >= 0) {
                        var deltaRet = p2Ret.Sqrt();
                        var t = (-k1 - deltaRet) / (2 * sa);
                        // The nearer root is taken; if it lies behind the start, the far root is
                        // used. Contact counts only when t falls within this step.
                        if (t < FEFixed.Zero) t = (-k1 + deltaRet) / (2 * sa);
                        if (t.Range01()) {
                            if (tgt.moveType == FEDriveAIObj.MoveType.Move &&
                                !tgt.finder.m_monitor.IsWait())
                            {
                                m_trailer.Clear();
                                m_monitor.WaitSteps();
                                m_actor.SetDirection(sd);
                                return;
                            }
                            if (!hit.hit || t < hit.t) {
                                hit.hit = true;
                                hit.t = t;
                                m_monitor.center = p;
                                m_monitor.radius = combineR;
                            }
                        }
                    }
                }

                // The actor moves to the contact point and faces the ray. With no turn side set,
                // it goes round on the side where the target lies, or by coin flip when the target
                // is on the line through the contact point and the centre.
                if (hit.hit) {
                    var pt = sc + rayDelta * hit.t;
                    m_actor.SetPositionNoPush(pt);
                    m_actor.SetDirection(rayDir);
                    m_monitor.rotate = Rotate.Pathing;
                    if (m_monitor.turn == TurnType.None) {
                        var side = (pt - m_monitor.center).Det(m_targetPos - m_monitor.center);
                        if (side > 0) {
                            m_monitor.turn = TurnType.AntiClockWise;
                        } else if (side < 0) {
                            m_monitor.turn = TurnType.ClockWise;
                        } else {
                            m_monitor.turn = m_actor.room.rand.NextBool() ? TurnType.AntiClockWise : TurnType.ClockWise;
                        }
                    }
                } else {
                    // Clear path: a step off the navmesh ends steering; otherwise the step is
                    // taken and VTagent reverts to None.
                    if (m_triangle != null) {
                        var newTriangle = NewTriangle(sc + rayDelta);
                        if (newTriangle == null) {
                            m_monitor.Clear();
                            m_trailer.Clear();
                            return;
                        }
                        m_triangle = newTriangle;
                    }
                    m_monitor.rotate = Rotate.None;
                    m_actor.SetPositionNoPush(sc + rayDelta);
                    m_actor.SetDirection(rayDir);
                }
            } else if (m_monitor.rotate == Rotate.Pathing) {
                // Angle in degrees that makes the arc length equal the step: sq 0.1 on radius 0.5
                // gives 0.2 rad, about 11.46 degrees.
                var rotateAngle = sq / m_monitor.radius * FEFixed.Rad2Deg;
                var radialDir = (sc - m_monitor.center).normalized;
                var rDir = radialDir.Rotate(m_monitor.turn == TurnType.AntiClockWise ? rotateAngle : -rotateAngle);
                var previewTarget = rDir * m_monitor.radius + m_monitor.center;
                
                // Point one step inward from the arc position. For the obstacle at center this
                // point lies radius - sq away, inside its unpadded circle once sq exceeds DELTA,
                // so innerContact shows the actor still wraps an obstacle.
                var prevPreviewTarget = previewTarget - rDir * sq;

                bool arcBlocked=false;
                bool innerContact=false;
                var nd = m_actor.room.objs.First;
                while (nd != null) {
                    var tgt = nd.Value;
                    nd = nd.Next;
                    if (CheckNotColl(tgt, m_actor)) {
                        continue;
                    }

                    var p = tgt.GetPosition();
                    var combineR = (tgt.entity._collSize + m_actor.entity._collSize) * CircleSquareFactor;
                    // The next arc position falling inside any obstacle's circle blocks the arc.
                    if ((previewTarget - p).sqrMagnitude < combineR * combineR) {
                        arcBlocked = true;
                        if (tgt.moveType == FEDriveAIObj.MoveType.Move &&
                            !tgt.finder.m_monitor.IsWait())
                        {
                            m_trailer.Clear();
                            m_monitor.WaitSteps();
                            m_actor.SetDirection(sd);
                            return;
                        }

                        break;
                    }else if (!innerContact) {
                        if ((prevPreviewTarget - p).sqrMagnitude < combineR * combineR) {
                            innerContact = true;
                            m_monitor.center = p;
                            if (tgt.moveType == FEDriveAIObj.MoveType.Move &&
                                !tgt.finder.m_monitor.IsWait())
                            {
                                m_trailer.Clear();
                                m_monitor.WaitSteps();
                                m_actor.SetDirection(sd);
                                return;
                            }
                        }
                    }
                }

                // Blocked arc: the actor does not move now, and next frame it steps straight along
                // the tangent in VTagent.
                if (arcBlocked) {
                    m_monitor.rotate = Rotate.VTagent;
                } else {
                    if (m_triangle != null) {
                        var newTriangle = NewTriangle(previewTarget);
                        if (newTriangle == null) {
                            m_monitor.Clear();
                            m_trailer.Clear();
                            return;
                        }
                        m_triangle = newTriangle;
                    }
                    m_actor.SetPositionNoPush(previewTarget);
                    var realRDir = m_monitor.turn == TurnType.AntiClockWise ? rDir.RotateACW90() : rDir.RotateCW90();
                    m_actor.SetDirection(realRDir);
                    // Pathing ends when no obstacle lies inside the arc, or when the target's
                    // offset from the centre projects onto the radial direction by at least
                    // radius, which puts the target past the tangent line at the new point.
                    if (!innerContact || rDir.Dot(m_targetPos - m_monitor.center) >= m_monitor.radius) {
                        m_monitor.rotate = Rotate.None;
                    }
				}
            }
        }

        /// <summary>
        /// Extrapolates the position and facing after deltaMs without changing state. A straight
        /// mover advances along its current direction, and a VTagent actor is reported in place. A
        /// Pathing actor is rotated about center by the arc angle for the step, using its present
        /// distance to center as the radius; its facing is that radial vector turned a further 90
        /// degrees and divided by its length. Waiting or non-moving actors report their current
        /// pose.
        /// </summary>
        public void PredictTrans(int deltaMs,out FEVector2D worldPos,out FEVector2D dir) {
            if (m_actor.moveType == FEDriveAIObj.MoveType.Move && !m_monitor.IsWait()) {
                var stepLength = m_actor.speed * deltaMs*FEFixed.Th3;
                switch (m_monitor.rotate) {
                    case Rotate.None:
                        dir = m_actor.direction;
                        worldPos = m_actor.GetPosition();
                        worldPos += dir * stepLength;
                        break;
                    case Rotate.VTagent:
                        dir = m_actor.direction;
                        worldPos = m_actor.GetPosition();
                        break;
                    default:
                        var n = m_actor.GetPosition() - m_monitor.center;
                        var n2 = n.magnitude;
                        var n3 = stepLength / n2 * FEFixed.Rad2Deg;
                        var c = m_monitor.turn == TurnType.AntiClockWise ? 1 : -1;
                        worldPos = n.Rotate(n3 * c)+m_monitor.center;
                        dir = n.Rotate((n3 + 90) * c) / n2;
                        break;
                }
            } else {
                dir = m_actor.direction;
                worldPos = m_actor.GetPosition();
            }
        }

        /// <summary>
        /// Work queue for Push. Each finder has its own, so a nested PushNeighbor on another finder
        /// leaves this queue to be cleared by its owner.
        /// </summary>
        private Queue<FEDriveAIObj> m_waits = new Queue<FEDriveAIObj>();

        // 保持队列
        class Trailer {
            /// <summary>
            /// Number of step displacements summed before a stuck verdict is possible.
            /// </summary>
            private const int C = 10;
            /// <summary>
            /// Largest net movement per axis, over C steps, that still counts as stuck.
            /// </summary>
            private static readonly FEFixed DELTA = FEFixed.Th1 * 2;
            /// <summary>
            /// Holds only the previous position: Check dequeues it before enqueuing the new one.
            /// </summary>
            private Queue<FEVector2D> m_trails = new Queue<FEVector2D>();
            private Queue<FEVector2D> m_deltas = new Queue<FEVector2D>();
            /// <summary>
            /// Running sum of the queued displacements.
            /// </summary>
            private FEVector2D m_total;

            public void Clear() {
                m_trails.Clear();
                m_deltas.Clear();
                m_total = FEVector2D.zero;
            }

            /// <summary>
            /// Records p and returns true when the C most recent displacements sum to at most DELTA
            /// on each axis. The first call after Clear only stores p, so a verdict needs eleven
            /// calls. Example: an actor rocking back and forth by 0.05 nets about zero and is
            /// reported stuck.
            /// </summary>
            public bool Check(FEVector2D p) {
                if (m_trails.Count > 0) {
                    var delt = p - m_trails.Dequeue();
                    m_total += delt;
                    m_deltas.Enqueue(delt);
                }
                m_trails.Enqueue(p);
                while (m_deltas.Count > C) {
                    m_total -= m_deltas.Dequeue();
                }
                if (m_deltas.Count < C) return false;
                return FEFixed.Abs(m_total.x) <= DELTA && FEFixed.Abs(m_total.y) <= DELTA;
            }
        }

        // 状态监控
        class Monitor {
            /// <summary>
            /// Room time in ms until which the actor waits; Clear sets it to 0.
            /// </summary>
            private int m_resetUtilMs;
            private FEDriveAIObj m_actor;
            /// <summary>
            /// Slide direction and sideways probe for UpdatePosition_.
            /// </summary>
            public FEVector2D forward;
            public FEVector2D attract;
            /// <summary>
            /// Preferred turn side. Clear and the waits leave it unchanged, so it persists across
            /// moves until ReverseTurnType flips it.
            /// </summary>
            public TurnType turn = TurnType.None;
            public Rotate rotate;
            /// <summary>
            /// Orbit centre and radius for UpdatePosition's arcs, also read by PredictTrans.
            /// </summary>
            public FEVector2D center;
            public FEFixed radius;

            public Monitor(FEDriveAIObj actor) {
                m_actor = actor;
            }

            /// <summary>
            /// Waits a random count of Global.lockStepInterval lengths drawn from rand.Range(min,
            /// max + 1), with 3 and 8 as the defaults.
            /// </summary>
            public void WaitSteps(int min = 3,int max = 8) {
                WaitMs(m_actor.room.rand.Range(min, max + 1) * Global.lockStepInterval);
            }

            /// <summary>
            /// Starting a wait also drops any steering mode, so after the wait the actor heads
            /// straight for its target.
            /// </summary>
            public void WaitMs(int ms) {
                rotate = Rotate.None; //let say so
                m_resetUtilMs = m_actor.room.timeMs + ms;
            }

            /// <summary>
            /// Strict comparison: the wait is over once room time reaches the deadline.
            /// </summary>
            public bool IsWait() {
                return m_resetUtilMs > m_actor.room.timeMs;
            }

            public void Clear() {
                m_resetUtilMs = 0;
                rotate = Rotate.None; //let say so
            }
        }
        /// <summary>
        /// None heads for the target, Pathing follows an obstacle's edge or arc, and VTagent is a
        /// straight tangent step after a blocked arc.
        /// </summary>
        private enum Rotate {
            None,
            Pathing,
            VTagent
        }

        /// <summary>
        /// Stays None until the first obstacle contact or stuck event picks a side.
        /// </summary>
        private enum TurnType {
            None,
            ClockWise,
            AntiClockWise,
        }

       
    }
}
