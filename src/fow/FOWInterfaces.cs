using System.Collections.Generic;
using UnityEngine;

namespace fow
{
    public interface IFOWAgent
    {
        long uId
        {
            get;
        }
        FOWFieldData GetData();
    }

    public interface IFOWMapData
    {
        /// <summary>
        /// Asked once per grid cell, with i and j as cell indices.
        /// </summary>
        bool IsAbstacle(int i, int j);
    }

    internal interface IMaskCalcluator
    {
        void Calculate(FOWFieldData field, FogOfWarEffect map);
    }

    /// <summary>
    /// The fog-of-war screen effect on the main camera: a grid of cells over the map, revealed
    /// around the registered agents and the always-revealed fields. Nothing is drawn on the
    /// stand-in.
    /// </summary>
    public class FogOfWarEffect : MonoBehaviour
    {
        static FogOfWarEffect m_instance;

        /// <summary>
        /// The effect on the main camera, put there on first use.
        /// </summary>
        public static FogOfWarEffect Instance
        {
            get { return m_instance ? m_instance : CameraControl.Inst().GetScript<FogOfWarEffect>(); }
        }

        /// <summary>
        /// World units a cell spans.
        /// </summary>
        public float delta = 1f;

        readonly List<IFOWAgent> m_agents = new List<IFOWAgent>();
        readonly List<FOWFieldData> m_fixed = new List<FOWFieldData>();
        int m_width;
        int m_height;

        void Awake()
        {
            m_instance = this;
        }

        void OnDestroy()
        {
            if (m_instance == this) m_instance = null;
        }

        /// <summary>
        /// Sizes the grid to a map of that size in world units.
        /// </summary>
        public void Intialize(FEFixed width, FEFixed height)
        {
            m_width = Mathf.RoundToInt((float)width / delta);
            m_height = Mathf.RoundToInt((float)height / delta);
            SetDirty();
        }

        /// <summary>
        /// Fields revealed whatever the agents see.
        /// </summary>
        public void ForceRefresh(List<FOWFieldData> fields)
        {
            m_fixed.Clear();
            m_fixed.AddRange(fields);
            SetDirty();
        }

        public void Registe(IFOWAgent agent)
        {
            if (!m_agents.Contains(agent)) m_agents.Add(agent);
            SetDirty();
        }

        public void UnRegiste(IFOWAgent agent)
        {
            m_agents.Remove(agent);
            SetDirty();
        }

        /// <summary>
        /// Asks for the fog to be redrawn; nothing is drawn here, so there is nothing to redo.
        /// </summary>
        public void SetDirty()
        {
        }
    }
}
