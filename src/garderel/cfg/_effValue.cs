namespace garderel.cfg
{
    //这是一个通用类
    public class _effValue
    {
        public EffectType type;
        /// <summary>
        /// What subType refers to depends on type.
        /// </summary>
        public int subType; //can be attribute/skillid/matrixid
        public int[] sparam;
    }
}
