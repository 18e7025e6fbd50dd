/*
 * Named list of colors kept as an asset, where each entry has a name, an RGB Color and a hex
 * string. GetHexes rebuilds every entry's hex text from its Color. The hex strings therefore match
 * colorRGB only after that call, and edits to a color leave its hex stale until it runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "ColorDictionary", menuName = "Quamelio Studios/Color Dictionary")]
    public class ColorDictionary : QuamelioScriptableObject
    {
        [Serializable]
        public class ColorEntry
        {
            public string name;
            public Color colorRGB;
            public string colorHex;
        }

        public List<ColorEntry> entries { get { return m_Entries; } }

        [QuamelioHeader("Color Dictionary")]
        [SerializeField]
        protected List<ColorEntry> m_Entries = new List<ColorEntry>();

        public void GetHexes()
        {
            for (int i = 0; i < m_Entries.Count; i++)
            {
                // ToHtmlStringRGBA gives eight hex digits including alpha and no leading '#'; for
                // example, opaque red becomes FF0000FF.
                string hex = ColorUtility.ToHtmlStringRGBA(m_Entries[i].colorRGB);
                m_Entries[i].colorHex = hex;
            }
        }
    }
}
