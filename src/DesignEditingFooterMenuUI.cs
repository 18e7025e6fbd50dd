/*
 * An empty subclass of QuamelioUI; all behaviour comes from the base class.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class DesignEditingFooterMenuUI : QuamelioUI
    {

    }
}
