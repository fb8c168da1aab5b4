/*
 * Maps a dense virtual index (a position in a list) to a physical index (the value stored at that
 * position), and maps back again by linear search. Add ignores duplicate physical indexes, so each
 * mapping is one to one and virtual indexes follow insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Norrano.Xml;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    class VirtualToPhysicalIndexTable
    {
        List<int> m_virtual2physicalTable;

        /// <summary>
        /// The list is created at construction, so Count and the lookups never meet a null list.
        /// </summary>
        public VirtualToPhysicalIndexTable()
        {
            if (m_virtual2physicalTable == null)
            {
                m_virtual2physicalTable = new List<int>();
            }

        }



        public int Count
        {
            get { return m_virtual2physicalTable.Count; }
        }


        /// <summary>
        /// Example: Add(2), Add(5), Add(2) leaves [2, 5], so virtual index 1 maps to physical index
        /// 5.
        /// </summary>
        public void Add(int physicalIndex )
        {
            int _iKeyIdx = 0;

            if (m_virtual2physicalTable.Count > 0)
            {
                _iKeyIdx = m_virtual2physicalTable.IndexOf(physicalIndex);
                if (_iKeyIdx != -1)
                {
                    return;
                }
            }

            m_virtual2physicalTable.Add(physicalIndex);
        }

        public void Clear()
        {
            if (m_virtual2physicalTable.Count > 0)
            {
                m_virtual2physicalTable.Clear();
            }
        }

        /// <summary>
        /// Returns -1 for an index at or beyond Count. A negative index is not checked and makes
        /// the list indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public int Virtual2PhysicalIndex(int virtualIndex)
        {
            int _physicalIndex = -1;

            if (virtualIndex >= m_virtual2physicalTable.Count)
            {
                return _physicalIndex;
            }

            _physicalIndex = m_virtual2physicalTable[virtualIndex];

            return _physicalIndex;
        }

        /// <summary>
        /// Returns -1 when the physical index was never added; with [2, 5], physical index 2 gives
        /// virtual index 0.
        /// </summary>
        public int Physical2VirtualIndex(int physicalIndex)
        {
            int _iKeyIdx = 0;
            int _virtualIndex = -1;

            _iKeyIdx = m_virtual2physicalTable.IndexOf(physicalIndex);
            if (_iKeyIdx == -1)
            {
                return _virtualIndex;
            }

            _virtualIndex = _iKeyIdx;

            return _virtualIndex;
        }

    }
}
