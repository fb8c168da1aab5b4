/*
 * Stand-in for the vendor's SPD reader: the memory slots are the state's MemoryInfo elements (see
 * DeviceState), already in the XmlSerializer form of the caller's memory information class, so
 * they are read into the element type of the caller's collection.
 */
using System;
using System.Collections;
using System.Xml.Linq;
using System.Xml.Serialization;

using Norrano.NativeStructure;

namespace Norrano.EnvironemntControl.Memory
{
    public class MemorySPD
    {
        /// <summary>
        /// Fills the collection with one entry per memory slot.
        /// </summary>
        public void GetInfo<TCollection>(ref TCollection pMemoryInfos) where TCollection : IList
        {
            Type itemType = typeof(TCollection).GetProperty("Item", new Type[] { typeof(int) }).PropertyType;
            XmlSerializer serializer = new XmlSerializer(itemType);

            pMemoryInfos.Clear();
            foreach (XElement slot in DeviceState.Root.Elements("MemoryInfo"))
            {
                pMemoryInfos.Add(serializer.Deserialize(slot.CreateReader()));
            }
        }
    }
}
