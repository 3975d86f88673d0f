/*
 * Keeps the grid paths of the loaded map in a singleton and answers lookups by path name, node
 * name and grid. LoadMap resets the paths and rebuilds them from a GridRunMap, keeping only paths
 * named in a fixed unlock list. Each pair of consecutive spline nodes expands into grid nodes
 * spaced UnitSize apart along a straight line. The lookups read paths, so LoadMap must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace garderel
{
    public class PVEMapPathManager : Singleton<PVEMapPathManager>
    {
        private int m_mapId;
        private List<PVEMapPath> paths;
        /// <summary>
        /// Spacing, in grid units, between the nodes generated along a segment.
        /// </summary>
        private int UnitSize = 2;

        public int GetMapId() { return m_mapId; }
        public List<PVEMapPath> GetPaths() { return paths; }
        public PVEMapPath FindPath(string name) { return paths.Find((PVEMapPath it) => { return name == it.name; }); }

        /// <summary>
        /// Only the first cell of each segment keeps a name, so only spline node names are found
        /// here. An empty or unmatched name gives a default Grid.
        /// </summary>
        public Grid FindGrid(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                for (int i = 0; i < paths.Count; ++i)
                {
                    var nodes = paths[i].nodes;
                    var index = nodes.FindIndex(it => { return it.name == name; });
                    if (index >= 0)
                    {
                        return nodes[index].grid;
                    }
                }
            }
            return new Grid();
        }

        /// <summary>
        /// Returns a branch on the first path, in list order, that has a node with this name, or
        /// null if no path has one.
        /// </summary>
        public PVEMapBranch MakePathFromGrid(string name, bool forward)
        {
            if (!string.IsNullOrEmpty(name))
            {
                for (int i = 0; i < paths.Count; ++i)
                {
                    var path = paths[i];
                    var index = path.nodes.FindIndex(it => { return it.name == name; });
                    if (index >= 0)
                    {
                        return new PVEMapBranch(path.nodes[index].grid, path, forward);
                    }
                }
            }
            return null;
        }

        public List<PVEMapPath> GetBranchPath(Grid grid)
        {
            var list = new List<PVEMapPath>();
            for (int i = 0; i < paths.Count; ++i)
            {
                var path = paths[i];
                if (path.Contains(grid))
                {
                    list.Add(path);
                }
            }
            return list;
        }

        public void LoadMap(int mapId, GridRunMap gridRunMap)
        {
            m_mapId = mapId;
            paths = new List<PVEMapPath>();
            var unlockPaths = new List<string>() { "path1", "path2" };
            GenPathFromSpline(gridRunMap, unlockPaths);
        }

        private void GenPathFromSpline(GridRunMap bs, List<string> unlockPaths)
        {
            var paths = bs.paths;
            for (int i = 0; i < paths.Count; ++i)
            {
                var path = paths[i];
                if (!unlockPaths.Contains(path.name)) { continue; }
                var runGridPath = new PVEMapPath(path.name, path.autoClose);
                // Each segment adds its start and the cells between, but not its end, which the
                // next segment adds as its own start.
                for (int j = 0; j < path.nodes.Count - 1; ++j)
                {
                    GenGrid(runGridPath, path.nodes[j], path.nodes[j + 1]);
                }
                if (path.autoClose)
                {
                    // A closed path also joins its last node back to the first. An open path
                    // instead adds its last node alone, since no segment starts there.
                    GenGrid(runGridPath, path.nodes[path.nodes.Count - 1], path.nodes[0]);
                }
                else
                {
                    var end = path.nodes[path.nodes.Count - 1];
                    GenGrid(runGridPath, end);
                }
                this.paths.Add(runGridPath);
            }
        }

        private void GenGrid(PVEMapPath runMapPath, Node start, Node end)
        {
            if (start.grid.x == end.grid.x || start.grid.z == end.grid.z)
            {
                var dir = end.grid - start.grid;
                // Segments must be axis-aligned, so one of dx and dz is zero and this is the
                // segment length. From (0,0) to (6,0) the length is 6, unitDir is (1,0), and the
                // loop adds (0,0), (2,0) and (4,0).
                int totalCount = Math.Abs((end.grid.x - start.grid.x) + (end.grid.z - start.grid.z));
                if (totalCount == 0) { return; }
                var unitDir = new Grid(dir.x / totalCount, dir.z / totalCount);
                for (int i = 0; i < totalCount / UnitSize; ++i)
                {
                    var node = new Node()
                    {
                        name = i == 0 ? start.name : null, // 路口只存一份数据，避免重复
                        customValue = i == 0 ? start.customValue : 0,
                        grid = new Grid((short)(start.grid.x + unitDir.x * i * UnitSize),
                        (short)(start.grid.z + unitDir.z * i * UnitSize))
                    };
                    GenGrid(runMapPath, node);
                }
            }
            else
            {
                throw new Exception(string.Format("not valid coord : {0} or {1}.", start.name, end.name));
            }
        }

        private void GenGrid(PVEMapPath runMapPath, Node node)
        {
            // A cell already on the path is not added again, so a repeated cell keeps its first
            // node together with that node's name and value.
            if (!runMapPath.nodes.Exists(it => { return it.grid == node.grid; }))
            {
                runMapPath.nodes.Add(node);
            }
        }
    }
}
