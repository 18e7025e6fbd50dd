/*
 * Defines a creatable asset that holds a path and a GUID for another file, exposing both as
 * read-only values.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "NewAssetReference", menuName = "Quamelio Studios/References/Any")]
    public class WeakReferenceAsset : QuamelioScriptableObject
    {
        [Tooltip("The path is used at runtime to reference the file relative to the install directory.")]
        [SerializeField, ReadOnlyInInspector] string m_Path;

        [Tooltip("The GUID is used at editor time to reliably reference the asset through renames and path changes.")]
        [SerializeField, ReadOnlyInInspector] string m_Guid;
        
        /// <summary>
        /// Both properties return the serialized strings as stored, with no lookup or validation.
        /// </summary>
        public string path => m_Path;
        public string guid => m_Guid;
    }
}
