/*
 * Provides a linear search that returns the zero-based position of the first energy counter whose
 * Type matches, or -1 when none does.
 */
namespace Norrano.EnvironemntControl.Processor
{
    using System;
    using System.Collections.Generic;
    using Norrano.EnvironemntControl.Processor.Intel;

    internal static class FindData
    {
        const int VAL_DATANOTFOUND = -1;

        /// <summary>
        /// The running index counts every non-matching entry before the first hit. For example,
        /// types [CpuPackage, CpuDRAM, CpuCores] searched for CpuCores gives 2. An empty list or no
        /// match gives -1, and a null list throws on Count.
        /// </summary>
        public static int IndexOf(IntelEnergySensorTypes targetType, ref List<IntelEnergyCounter> sourceEnergyCounters)
        {
            int iReturn = 0;//index base is zero.
            bool bFound = false;

            if (sourceEnergyCounters.Count == 0)
            {
                iReturn = VAL_DATANOTFOUND;
                return iReturn;
            }

            foreach (IntelEnergyCounter value in sourceEnergyCounters)
            {
                if (value.Type != targetType)
                {
                    iReturn += 1;
                    continue;
                }
                bFound = true;
                break;
            }

            if (!bFound)
            {
                iReturn = VAL_DATANOTFOUND;
            }

            return iReturn;
        }
    }//end of class - FindData

   
}//end of namespace
