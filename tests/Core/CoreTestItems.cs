using System;
using System.IO;
using System.Reflection;

using Norrano.EasyTune.Common;

namespace Tests.Core
{
    /// <summary>
    /// Tuning items for the state file, and a console program's Main run in this process.
    /// </summary>
    public static class CoreTestItems
    {
        /// <summary>
        /// An item whose raw values run from minimum to maximum; its default is its value unless
        /// defaultValue is given.
        /// </summary>
        public static string Item(uint applicationId, uint group, uint value, uint minimum, uint maximum, uint increment = 1, uint precision = 1,
                                  string attributes = "", TuningConfigDataType type = TuningConfigDataType.Ratio, uint? defaultValue = null)
        {
            return String.Format("<Item ApplicationId=\"{0}\" ControlType=\"{1}\" DataType=\"{8}\" Title=\"Item {0}\" CurrentValue=\"{2}\" DefaultValue=\"{9}\" {7}>" +
                                 "<Range BaseValue=\"{3}\" MaximumValue=\"{4}\" Increment=\"{5}\" Precision=\"{6}\"/></Item>",
                                 applicationId, group, value, minimum, maximum, increment, precision, attributes, (int)type, defaultValue ?? value);
        }

        /// <summary>
        /// Runs Main of a program's Program class with the arguments, and returns what it printed.
        /// </summary>
        public static string Run(string program, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            string directory = Directory.GetCurrentDirectory();

            Console.SetOut(output);
            try
            {
                Assembly.Load(program).GetType(program + ".Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
                        .Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
                Directory.SetCurrentDirectory(directory);
            }

            return output.ToString();
        }
    }
}
