/*
 * Declares the shared battle enums for attack outcomes, client display actions and fight state,
 * plus a guide-position record.
 */
namespace garderel
{
    public enum AttackResultType
    {
        Normal,
        Crit,
        Miss,
        DamageBlock,
    }

    public enum ClientDisplay
    {
        Add = 1,
        Rmv = 2,
        Syn = 3,
        Update = 4,
        Die = 5,
        Morph = 6,
        Place = 7,
        QuestionSync = 8,
        Reborn = 9,
        SetPosition = 10,
        SummonOut = 11,

        /// <summary>
        /// These entries sit in a separate range from 102 upward, apart from the 1 to 11 values
        /// above, so new values need to avoid both ranges.
        /// </summary>
        ObjMoving = 102,
        ObjStand = 103,
        Combo = 104,
    }

    public enum FightState
    {
        Unknown = 0,
        Normal = 1,
        /// <summary>
        /// No member has the value 2, so a cast from 2 gives an unnamed value.
        /// </summary>
        Finish = 3,
    }

    /// <summary>
    /// Holds an on or off flag, a returning flag, a target point and a fixed-point distance.
    /// </summary>
    internal struct GuidePos
    {
        public bool enable;
        public bool returning;
        public FEVector2D pos;
        public FEFixed distance;
    }
}
