// Stand-in for DynamicDataDisplay's EnumerableDataSource (outside chart library): maps each item of
// a collection to a point through the X and Y mappings, and follows the collection's changes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private IEnumerable<T> m_data;
        private Func<T, double> m_xMapping;
        private Func<T, double> m_yMapping;

        public event EventHandler DataChanged;

        public EnumerableDataSource(IEnumerable<T> data)
        {
            m_data = data;

            INotifyCollectionChanged observableData = data as INotifyCollectionChanged;
            if (observableData != null)
            {
                observableData.CollectionChanged += (sender, e) =>
                {
                    if (DataChanged != null)
                    {
                        DataChanged(this, EventArgs.Empty);
                    }
                };
            }
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            m_xMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            m_yMapping = mapping;
        }

        /// <summary>
        /// The library's data sources hand out points through a point enumerator taken with a
        /// context object, while this stub yields them directly and maps each item as it is
        /// enumerated.
        /// </summary>
        public IEnumerable<Point> GetPoints()
        {
            foreach (T item in m_data)
            {
                yield return new Point(m_xMapping(item), m_yMapping(item));
            }
        }
    }
}
