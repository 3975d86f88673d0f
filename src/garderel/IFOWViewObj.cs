/*
 * An object with a camp and a position whose ViewState can be read and set; ViewState's None is 0.
 */
namespace garderel
{
    public interface IFOWViewObj
    {
        Camp __camp
        {
            get;
        }
        ViewState GetView();
        void SetView(ViewState view);
        UnityEngine.Vector3 position
        {
            get;
        }
        void UnInitialize();
    }

    public enum ViewState
    {
        None = 0,
        InsideView = 1,
        OutsideView = 2,
    }
}
