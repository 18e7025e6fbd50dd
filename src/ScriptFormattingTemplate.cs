/*
 * Empty class that declares no members and has no behavior.
 */
using UnityEngine;

namespace Quamelio
{
    public class ScriptFormattingTemplate
    {
    }
}
