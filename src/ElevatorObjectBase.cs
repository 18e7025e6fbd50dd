using UnityEngine;

namespace Quamelio
{
    // A cabinet part that is one selectable option: thisBaseSO is the option asset it stands for.
    public class ElevatorObjectBase : QuamelioMonoBehaviour
    {
        [field: QuamelioHeader, SerializeField]
        public BaseClassUI_SO thisBaseSO { get; private set; }
    }
}
