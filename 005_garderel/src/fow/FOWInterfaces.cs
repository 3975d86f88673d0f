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
}
