/*
 * Presents a read-only list as values projected from its elements without copying: each index
 * access and each enumeration step calls the getter on the source element again. Results therefore
 * follow later changes to the source, Count always matches the source, and nothing is cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quamelio
{
    public class QuamelioListAdapter<ElementType, ValueType> : IReadOnlyList<ValueType>
    {
        public delegate ValueType Getter(ElementType element);

        IReadOnlyList<ElementType> m_SourceList;
        Getter m_Getter;

        public ValueType this[int index] => m_Getter(m_SourceList[index]);
        public int Count => m_SourceList.Count;

        public QuamelioListAdapter(IReadOnlyList<ElementType> sourceList, Getter getter)
        {
            // Both arguments are checked once here, so the indexer and the enumerator never need
            // null tests.
            if(sourceList == null)
                throw new ArgumentNullException(nameof(sourceList), "Source list cannot be null.");
            m_SourceList = sourceList;

            if(getter == null)
                throw new ArgumentNullException(nameof(getter), "Getter cannot be null.");
            m_Getter = getter;
        }

        public IEnumerator<ValueType> GetEnumerator()
        {
            foreach(var element in m_SourceList)
            {
                yield return m_Getter(element);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
