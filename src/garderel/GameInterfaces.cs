/*
 * Small game-side contracts and value types. MUTE is a set of bit flags, BGM 1, MICRO 2 and SOUND
 * 4, with TOTAL 7 as all three together. IVideo.Play's two callbacks default to null, so both can
 * be left out.
 */
namespace garderel
{
    public interface IArea2D
    {
        UnityEngine.GameObject Add3DObj(string name);
        void Rmv3DObj(UnityEngine.GameObject obj);
    }

    public interface ILoadingFrame
    {
        void HideAtTime(float time);
    }

    public interface IObjGen
    {
        void OnInitGo();
        void OnUnInitGo();
    }

    public interface ISkillFly
    {
        void UnInitialize();
    }

    public interface IVideo
    {
        void Play(System.Action restore3dCallBack = null, System.Action whenFinish = null);
        void Stop();
    }

    public enum MUTE
    {
        NONE = 0,
        BGM = 1,
        MICRO = 2,
        SOUND = 4,
        TOTAL = 7,
    }

    public struct Node
    {
        public string name;
        public int customValue;
        public global::Grid grid;
    }

    public enum PvpState
    {
        Unknown = 0,
        Teaming = 1,
        Matching = 2,
        Loading = 3,
        Fighting = 4,
    }
}
