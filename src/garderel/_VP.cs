/*
 * Pairs an integer value with a fixed-point percent. The + and - operators combine both parts
 * field by field, so adding a value-only instance and a percent-only instance yields one that
 * holds both.
 */
namespace garderel
{
    /// <summary>
    /// 值类型和百分比类型的二选一结构体
    /// </summary>
    public struct _VP
    {
        public const int ValueType_Value = 0;
        public const int ValueType_Percent = 1;
        public int value;
        public FEFixed percent;

        public static _VP operator +(_VP x, _VP y)
        {
            return new _VP
            {
                value = x.value + y.value,
                percent = x.percent + y.percent
            };
        }

        public static _VP operator -(_VP x, _VP y)
        {
            return new _VP
            {
                value = x.value - y.value,
                percent = x.percent - y.percent
            };
        }

        public static _VP New(int valueType, int value)
        {
            _VP vp = new _VP();
            // Any valueType other than 0 fills percent; the other part stays at its default.
            if (valueType == ValueType_Value)
            {
                vp.value = value;
            }
            else
            {
                vp.percent = FEFixed.DIMI.InnerNew(value);
            }
            return vp;
        }
    }
}
