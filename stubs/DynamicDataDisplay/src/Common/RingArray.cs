// Stand-in for DynamicDataDisplay's RingArray (outside chart library): a list of fixed capacity
// where a new item replaces the oldest once it is full. It tells its data source of each change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    public class RingArray<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private T[] m_items;
        private int m_start = 0;
        private int m_count = 0;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public RingArray(int capacity)
        {
            m_items = new T[capacity];
        }

        public void Add(T item)
        {
            m_items[(m_start + m_count) % m_items.Length] = item;
            if (m_count < m_items.Length)
            {
                m_count++;
            }
            else
            {
                m_start = (m_start + 1) % m_items.Length;
            }

            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < m_count; i++)
            {
                yield return m_items[(m_start + i) % m_items.Length];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
