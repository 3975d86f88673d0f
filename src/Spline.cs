using System.Collections.Generic;
using UnityEngine;

// Stand-ins for the spline components of the Unity spline plugin (SuperSplines; its enums are in
// SplineModes.cs), with only the members the project reads. A scene holds them on GameObjects;
// GridRunMap.Convert turns them into grid paths.

/// <summary>
/// A set of splines that branch from one another, in the order the map lists them.
/// </summary>
public class BranchingSpline : MonoBehaviour
{
    public List<Spline> splines = new List<Spline>();
}

/// <summary>
/// One spline through its nodes, in order; autoClose links the last node back to the first.
/// </summary>
public class Spline : MonoBehaviour
{
    public bool autoClose;
    public List<SplineNode> splineNodesArray = new List<SplineNode>();
}

/// <summary>
/// A control point of a spline: its transform's position, and a value the designer sets.
/// </summary>
public class SplineNode : MonoBehaviour
{
    public float CustomValue;
}
