/*
 * Turns on the Mask component of the same GameObject when this component awakes.
 */
using UnityEngine;
using UnityEngine.UI;
using Quamelio;

namespace Quamelio
{
[RequireComponent(typeof(Mask))]
public class MaskStateUI : QuamelioMonoBehaviour
{
    [ReadOnlyInInspector][AutoFindComponent(AutoFindMode.Self)] [SerializeField] protected Mask m_Mask;

    private void Awake()
    {
        m_Mask.enabled = true;
    }
}
}
