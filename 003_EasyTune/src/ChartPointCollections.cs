/*
 * Keeps fixed-size histories of timestamped temperature, voltage and fan-speed readings, each as a
 * DynamicDataDisplay RingArray built with a capacity of 300 points. Each point type pairs a
 * DateTime with one double reading.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Common;

namespace EasyTune
{
    public class TemperaturePointCollection : RingArray<TemperaturePoint>
    {
        /// <summary>
        /// Capacity handed to the RingArray base. Each of the three collections has its own copy,
        /// so changing one leaves the others at 300.
        /// </summary>
        private const int TOTAL_POINTS = 300;

        public TemperaturePointCollection() : base(TOTAL_POINTS)
        {

        }
    }

    public class TemperaturePoint
    {
        public DateTime Date { get; set; }

        public double Temperature { get; set; }

		/// <summary>
		/// The value comes before the date, so callers pass (reading, timestamp). The voltage and
		/// fan points use the same order.
		/// </summary>
		public TemperaturePoint(double temperature, DateTime date)
		{
            Date = date;
            Temperature = temperature;
		}
    }

    public class VoltagePointCollection : RingArray<VoltagePoint>
    {
        private const int TOTAL_POINTS = 300;

        public VoltagePointCollection()
            : base(TOTAL_POINTS)
        {

        }
    }

    public class VoltagePoint
    {
        public DateTime Date { get; set; }

        public double Voltage { get; set; }

        public VoltagePoint(double voltage, DateTime date)
        {
            Date = date;
            Voltage = voltage;
        }
    }

    public class FanPointCollection : RingArray<FanPoint>
    {
        private const int TOTAL_POINTS = 300;

        public FanPointCollection()
            : base(TOTAL_POINTS)
        {

        }
    }

    public class FanPoint
    {
        public DateTime Date { get; set; }

        public double Speed { get; set; }

        public FanPoint(double speed, DateTime date)
        {
            Date = date;
            Speed = speed;
        }
    }
}
