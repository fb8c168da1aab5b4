/*
 * Converts temperatures between Celsius and Fahrenheit and rounds each result to two decimals,
 * with midpoint values rounded away from zero.
 */
using System;

namespace EasyTune
{
    static class ConvertTemperature
    {
        /// <summary>
        ///  華氏＝１．８×℃＋３２
        /// </summary>
        /// <param name="c">攝氏℃</param>
        public static double ConvertCelsiusToFahrenheit(double c)
        {
            double fahrenheit = 0;
            double tempFahrenheit = 0;
            // For example, 100 gives 1.8 * 100 + 32 = 212.
            fahrenheit = 1.8 * c + 32;
            tempFahrenheit = Math.Round(fahrenheit, 2, System.MidpointRounding.AwayFromZero);
            return tempFahrenheit;
        }
        /// <summary>
        /// 攝氏＝（℉－３２）×５／９ 
        /// </summary>
        /// <param name="f">華氏度數</param>
        public static double ConvertFahrenheitToCelsius(double f)
        {
            double celsius = 0;
            double tempCelsius = 0;
            // The constant is 5/9 written as a decimal; 98.6 gives about 36.99999, which the
            // rounding below turns into 37.
            celsius = 0.5555555555555556 * (f - 32);
            tempCelsius = Math.Round(celsius, 2, System.MidpointRounding.AwayFromZero);
            return tempCelsius;
        }
    }
}
