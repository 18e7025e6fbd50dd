/*
 * Wraps one value in a reference type, so several holders can share and change one copy.
 */
namespace Quamelio
{
    public class BoxedValue<ValueType>
    {
        public ValueType value;

        public BoxedValue()
        {
            value = default(ValueType);
        }

        public BoxedValue(ValueType v)
        {
            value = v;
        }
    }
}
