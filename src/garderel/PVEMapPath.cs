/*
 * Holds one walkable path as an ordered list of grid nodes, and PVEMapBranch pairs a grid on such
 * a path with a direction of travel. MakeDir lists the directions open from a grid, and
 * GetNextGrid steps one node forward or back, wrapping only on closed paths. Write and Read save a
 * branch as coordinates, path name and direction, and Read resolves the name back through
 * PVEMapPathManager.
 */
using System;
using System.Collections.Generic;
using Util;

namespace garderel
{
    public class PVEMapPath
    {
        public string name { get; private set; }
        public bool autoClose { get; private set; }
        public List<Node> nodes = new List<Node>();

        public PVEMapPath(string name, bool autoClose)
        {
            this.name = name;
            this.autoClose = autoClose;
        }

        /// <summary>
        /// IsHead and IsTail index the first and last node, so nodes must not be empty.
        /// </summary>
        public bool IsHead(Grid grid)
        {
            return nodes[0].grid == grid;
        }

        public bool IsTail(Grid grid)
        {
            return nodes[nodes.Count - 1].grid == grid;
        }

        public bool Contains(Grid grid)
        {
            return nodes.Exists((it) => { return it.grid == grid; });
        }

        public List<PVEMapBranch> MakeDir(Grid grid)
        {
            var list = new List<PVEMapBranch>();
            var head = IsHead(grid);
            var tail = IsTail(grid);

            // A closed path or an interior grid can be left both ways. An open path's head can
            // only be left forward and its tail only backward, and a one-node open path counts as
            // a head, so it gets forward only.
            if (autoClose || (!head && !tail))
            {
                list.Add(new PVEMapBranch(grid, this, true));
                list.Add(new PVEMapBranch(grid, this, false));
            }
            else if (head)
            {
                list.Add(new PVEMapBranch(grid, this, true));
            }
            else if (tail)
            {
                list.Add(new PVEMapBranch(grid, this, false));
            }

            return list;
        }
    }

    public class PVEMapBranch : ISerializable
    {
        public Grid grid { get; private set; }
        public PVEMapPath path { get; private set; }
        public bool forward { get; private set; }

        public PVEMapBranch() { }

        public PVEMapBranch(Grid grid, PVEMapPath path, bool forward)
        {
            this.grid = grid;
            this.path = path;
            this.forward = forward;
        }

        public bool GetNextGrid(out Grid next)
        {
            return GetNextGrid(grid, out next);
        }

        public bool GetNextGrid(Grid grid, out Grid next)
        {
            var index = path.nodes.FindIndex((it) => { return it.grid == grid; });
            int nextIndex = forward ? index + 1 : index - 1;
            if (path.autoClose)
            {
                // On a closed path of 5 nodes, forward from index 4 gives 5 % 5 = 0, and backward
                // from index 0 gives (-1 + 5) % 5 = 4.
                if (nextIndex >= path.nodes.Count)
                {
                    nextIndex %= path.nodes.Count;
                }
                if (nextIndex < 0)
                {
                    nextIndex = (nextIndex + path.nodes.Count) % path.nodes.Count;
                }
            }
            else if (nextIndex >= path.nodes.Count || nextIndex < 0)
            {
                next = new Grid();
                return false;
            }
            next = path.nodes[nextIndex].grid;
            return true;
        }

        public void Write(IStream os)
        {
            os.WriteInt32(grid.x);
            os.WriteInt32(grid.z);
            os.WriteString(path.name);
            os.WriteBoolean(forward);
        }

        public void Read(IStream os)
        {
            int x = os.ReadInt32();
            int z = os.ReadInt32();
            grid = new Grid(x, z);
            // Read must take the fields in the order Write wrote them. The path is found by name
            // among the paths the manager currently holds, and List.Find gives null when none
            // matches.
            path = PVEMapPathManager.Inst().FindPath(os.ReadString());
            forward = os.ReadBoolean();
        }
    }
}
