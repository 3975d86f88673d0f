/*
 * Builds a grid map from a scene object whose child BranchingSpline holds splines, and converts
 * the map to and from UTF-8 bytes through Serializer. Convert turns each spline into a GridPath
 * and each spline node into a Node whose grid cell is the node's world x and z rounded to whole
 * numbers.
 */
using System;
using UnityEngine;
using Util;
using DeJson;
using System.Collections.Generic;
using System.Text;

namespace garderel
{
    public class GridRunMap
    {
        public string name;
        public List<GridPath> paths;

        public static GridRunMap FromXml(byte[] bytes)
        {
            return Serializer.Read<GridRunMap>(Encoding.UTF8.GetString(bytes));
        }

        public static byte[] SaveToXml(GridRunMap map)
        {
            return Encoding.UTF8.GetBytes(Serializer.Write(map));
        }

        public static GridRunMap Convert(GameObject go)
        {
            // GetComponentInChildren also searches go itself and returns the first match, and the
            // paths follow the order of bs.splines.
            var bs = go.GetComponentInChildren<BranchingSpline>();
            var map = new GridRunMap();
            map.name = go.name;
            map.paths = new List<GridPath>();

            for (int j = 0; j < bs.splines.Count; ++j)
            {
                var path = Convert(bs.splines[j]);
                map.paths.Add(path);
            }

            return map;
        }

        private static GridPath Convert(Spline spline)
        {
            var path = new GridPath();
            path.name = spline.name;
            path.autoClose = spline.autoClose;
            path.nodes = new List<Node>();
            for (int i = 0; i < spline.splineNodesArray.Count; ++i)
            {
                path.nodes.Add(Convert(spline.splineNodesArray[i]));
            }
            return path;
        }

        private static Node Convert(SplineNode splineNode)
        {
            var pos = splineNode.transform.position;
            Node n = new Node();
            n.name = splineNode.name;
            // World y is dropped: a node at (3.6, 1.0, -2.4) gets grid (4, -2), and the rounded
            // values are cast to short.
            n.customValue = Mathf.RoundToInt(splineNode.CustomValue);
            n.grid.x = (short)Mathf.RoundToInt(pos.x);
            n.grid.z = (short)Mathf.RoundToInt(pos.z);
            return n;
        }
    }

    public class GridPath
    {
        public string name;
        public List<Node> nodes;
        public bool autoClose;
    }
}
