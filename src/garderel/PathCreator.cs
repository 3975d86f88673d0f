/*
 * Turns a configured path line into a PathDef of world-space points. Gen either copies the
 * positions of referenced map transforms, or builds the points through GenPath. In GenPath,
 * CreateNode picks one grid cell per table point, choosing randomly along two-coordinate segments
 * with room.rand. ProcSharpAngle then replaces non-obtuse corners with two neighbouring cells
 * through SplitCorner. Each cell is finally scaled onto the map over a 54 by 36 grid, and looping
 * lines get a random entry point first.
 */
using System;
using System.Collections.Generic;

namespace garderel
{
    public class PathCreator
    {
        /// <summary>
        /// Pairs a chosen grid cell with the id of the table point it was drawn from.
        /// </summary>
        public class Node
        {
            public int id;
            public Grid grid;
        }
        public PathCreator()
        {

        }

        /// <summary>
        /// The map size is divided by these cell counts to get the world size of one cell.
        /// </summary>
        public const int GridWidth = 54;
        public const int GridHeight = 36;

        public static PathDef Gen(IFEBattle room, cfg.pathLine pl)
        {
            PathDef path = new PathDef
            {
                pathId = pl.id,
            };
           
            // Normal lines are built on the grid; other lines list ids of map transforms whose
            // positions are used directly and never loop.
            if (pl.norm)
            {
                path.loop = pl.entry > 0;
                path.points = GenPath(room, pl);
            }
            else
            {
                path.loop = false;
                path.points = new List<FEVector2D>(pl.points.Length);
                for (int i = 0; i < pl.points.Length; i++)
                {
                    // Each listed id is matched by a linear search of room.smap.trans, keeping the
                    // listed order.
                    var tb = Array.Find(room.smap.trans, it => it.id == pl.points[i] );
                    path.points.Add(tb.pos);
                }
            }
            path.Initialize();
            return path;
        }

        private static List<FEVector2D> GenPath(IFEBattle room, cfg.pathLine pl)
        {
            // World size of one cell per axis, so cell (x, z) maps to (x * xScale, z * yScale).
            FEFixed xScale = room.smap.size.x / PathCreator.GridWidth;
            FEFixed yScale = room.smap.size.y / PathCreator.GridHeight;
            var nodes = CreateNode(room, pl);
            // A positive entry id marks a looping line, matching PathDef.loop set in Gen.
            bool lp = pl.entry > 0;
            var grids = ProcSharpAngle(nodes, lp);

            // Capacity reserves one extra slot for the entry point when looping.
            List<FEVector2D> points = new List<FEVector2D>(grids.Count + (lp ? 1 : 0));
            if (lp)
            {
                var tb = CSingleton<tab.pathPoint>.Inst().Find(pl.entry);
                if (tb.coords.Length == 2)
                {
                    var startGrid = tb.coords[0];
                    var endGrid = tb.coords[1];
                    // The segment difference is divided by its integer length to give a per-cell
                    // step, and ri steps from the start land the entry on a random cell of the
                    // segment.
                    var dt = endGrid - startGrid;
                    var dp = dt.length;
                    dt = new Grid(dt.x / dp, dt.z / dp);
                    int ri = room.rand.Range(0, dp + 1);
                    var fg = new Grid(startGrid.x + dt.x * ri, startGrid.z + dt.z * ri);
                    points.Add(new FEVector2D((FEFixed)(int)fg.x * xScale, (FEFixed)(int)fg.z * yScale));
                }
                else
                {
                    // Tables with other than two coordinates use only the first one.
                    var startGrid = tb.coords[0];
                    points.Add(new FEVector2D((FEFixed)(int)startGrid.x * xScale, (FEFixed)(int)startGrid.z * yScale));
                }
                
            }
            
            for (var node=grids.First;node != null; node = node.Next)
            {
                var grid = node.Value;
                points.Add(new FEVector2D((FEFixed)(int)grid.x * xScale, (FEFixed)(int)grid.z * yScale));
            }          
            return points;
        }
        /// <summary>
        /// Returns nodes in the order of p.points. A segment whose shrunk range drops below zero is
        /// skipped, so the result can be shorter than p.points.
        /// </summary>
        private static IList<Node> CreateNode(IFEBattle room,  cfg.pathLine p)
        {
            var singPt = new List<Node>();

            for (int i = 0; i < p.points.Length; i++)
            {
                var tb = CSingleton<tab.pathPoint>.Inst().Find(p.points[i]);
                var grids = new List<Grid>();
                if (tb.coords.Length == 2)
                {
                    var start = tb.coords[0];
                    var end = tb.coords[1];
                    var x = end - start;
                    int lx = x.length;
                    var xlen = new Grid(x.x / lx, x.z / lx);
                    // An end within Manhattan distance 1 of an earlier chosen node is pulled in
                    // one step; for example start (0,0), end (3,0) of length 3 with a node at
                    // (0,1) moves start to (1,0) and lx to 2.
                    if (singPt.Exists(it => FEFixed.Abs(it.grid.x - start.x) + FEFixed.Abs(it.grid.z - start.z) < 2))
                    {
                        start += xlen;
                        lx--;
                    }
                    if (singPt.Exists(it => FEFixed.Abs(it.grid.x - end.x) + FEFixed.Abs(it.grid.z - end.z) < 2))
                    {
                        end -= xlen;
                        lx--;
                    }
                    if (lx < 0) continue;
                    // rd counts steps from the possibly moved start.
                    int rd = room.rand.Range(0, lx + 1);
                    var fn = new Grid(start.x + xlen.x * rd, start.z + xlen.z * rd);
                    singPt.Add(new Node { grid = fn, id = tb.id });
                }
                else
                {
                    // Single-coordinate points skip the adjacency check.
                    singPt.Add(new Node { grid = tb.coords[0], id = tb.id });
                }
            }

            return singPt;
        }
        /// <summary>
        /// A looping path treats every node as a corner with wrap-around neighbours; an open path
        /// keeps its first and last nodes unchanged and splits only interior nodes.
        /// </summary>
        private static LinkedList<Grid> ProcSharpAngle(IList<Node> nodes, bool loop)
        {
            var grids = new LinkedList<Grid>();
            if (loop)
            {
                for (int i = 0; i < nodes.Count; ++i)
                {
                    var prev = (i - 1 + nodes.Count) % nodes.Count;
                    var next = (i + 1) % nodes.Count;
                    SplitCorner(nodes[i].grid, nodes[prev].grid, nodes[next].grid, grids);
                }
            }
            else
            {
                grids.AddLast(nodes[0].grid);
                for (int i = 1; i < nodes.Count - 1; ++i)
                {
                    var prev = (i - 1 + nodes.Count) % nodes.Count;
                    var next = (i + 1) % nodes.Count;
                    SplitCorner(nodes[i].grid, nodes[prev].grid, nodes[next].grid, grids);
                }
                grids.AddLast(nodes[nodes.Count - 1].grid);
            }

            return grids;
        }
        private static void SplitCorner(Grid center, Grid prev, Grid next, LinkedList<Grid> grids)
        {
            var p = prev - center;
            var n = next - center;
            int dot = Grid.Dot(p, n);
            // A negative dot product means the turn at center is wider than a right angle, so
            // center is kept as is.
            if (dot < 0)
            {
                grids.AddLast(center);
                return;
            }
            // With neighbours on opposite x sides, center becomes the two cells one step along x,
            // prev's side first: center (5,5), prev (6,8), next (4,7) gives p=(1,3), n=(-1,2), dot
            // 5, adding (6,5) then (4,5).
            if (p.x * n.x < 0)
            {
                if (p.x > 0)
                {
                    grids.AddLast(center + new Grid(1, 0));
                    grids.AddLast(center + new Grid(-1, 0));
                }
                else
                {
                    grids.AddLast(center + new Grid(-1, 0));
                    grids.AddLast(center + new Grid(1, 0));
                }
                return;
            }
            // The same rule applies along z when the x signs do not oppose.
            if (p.z * n.z < 0)
            {
                if (p.z > 0)
                {
                    grids.AddLast(center + new Grid(0, 1));
                    grids.AddLast(center + new Grid(0, -1));
                }
                else
                {
                    grids.AddLast(center + new Grid(0, -1));
                    grids.AddLast(center + new Grid(0, 1));
                }
                return;
            }

            // Both neighbours now lie toward one quadrant; x and z take the sign of the summed
            // offsets, with zero going to -1. For center (5,5), prev (5,8), next (8,5): p=(0,3),
            // n=(3,0), so x=z=1 and cells (6,5) and (5,6) are added.
            int x = (p.x + n.x) > 0 ? 1 : -1;
            int z = (p.z + n.z) > 0 ? 1 : -1;

            //角
            if (x == z)
            {
                // Det's sign picks which of the two cells comes first, and the x != z branch
                // reverses that pairing for the same sign.
                int dt = Grid.Det(p, n);
                if (dt > 0)
                {
                    grids.AddLast(center + new Grid(x, 0));
                    grids.AddLast(center + new Grid(0, z));
                }
                else
                {
                    grids.AddLast(center + new Grid(0, z));
                    grids.AddLast(center + new Grid(x, 0));
                }
            }
            else
            {
                int dt = Grid.Det(p, n);
                if (dt > 0)
                {
                    grids.AddLast(center + new Grid(0, z));
                    grids.AddLast(center + new Grid(x, 0));
                }
                else
                {
                    grids.AddLast(center + new Grid(x, 0));
                    grids.AddLast(center + new Grid(0, z));
                }
            }
          
        }
    }
}
