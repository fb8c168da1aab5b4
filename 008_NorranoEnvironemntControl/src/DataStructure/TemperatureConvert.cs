/*
 * Converts temperatures between Celsius and Fahrenheit and supplies the Unicode unit symbols. Both
 * conversions round their result to two decimals, with midpoint values rounded away from zero.
 */
using System;

namespace Norrano.EnvironemntControl.DataStructure
{
	/// <summary>
	/// 進行兩個溫度表示法(攝氏以及華氏)，兩兩轉換。
	/// </summary>
	public static class TemperatureConvert
	{
		/// <summary>
		/// 取得攝氏溫度單位。
		/// </summary>
		public static string CelsiusUnit
		{
			get
			{
				return "\u2103";
			}
		}
		
		/// <summary>
		/// 取得華氏溫度單位。
		/// </summary>
		public static string FahrenheitUnit
		{
			get
			{
				return "\u2109";
			}
		}
		
		/// <summary>
		/// 檢驗字串溫度單位是否為攝氏
		/// </summary>
		/// 
		/// <param name="temperatureUnit">溫度單位字串。</param>
		/// 
		/// <returns>True為攝氏單位，否則為False。</returns>
		public static bool IsCelsiusUnit(string temperatureUnit)
		{
			// Uses an ordinal comparison, so only a string that matches the Celsius symbol code
			// unit for code unit counts as Celsius. A null argument does not compare equal and
			// yields false.
			return (System.String.Compare(temperatureUnit, CelsiusUnit, System.StringComparison.Ordinal) == 0) ?
						true :
						false;
		}
		
		/// <summary>
		/// 將攝氏溫度轉換為華氏溫度。
		/// </summary>
		/// 
		/// <param name="celsius">攝氏溫度。</param>
		public static double ToFahrenheit(double celsius)
		{
			double fahrenheit = 0.0;
			Double halfUp = 0.0;
			
			// Example: 37.0 gives 1.8 * 37 + 32 = 98.6, and the rounding below keeps 98.6.
			fahrenheit = 1.8 * celsius + 32.0;
			halfUp = Math.Round(fahrenheit, 2, MidpointRounding.AwayFromZero);
			
			return halfUp;
		}
		
		/// <summary>
		/// 將華氏溫度轉換為攝氏溫度。
		/// </summary>
		/// 
		/// <param name="fahrenheit">華氏溫度。</param>
		public static double ToCelsius(double fahrenheit)
		{
			double celsius = 0.0;
			Double halfUp = 0.0;
			
			// Example: 100.0 gives 5/9 * 68 = 37.777..., which the rounding below turns into
			// 37.78.
			celsius = (5.0/9.0) * (fahrenheit - 32.0);
			halfUp = Math.Round(celsius, 2, MidpointRounding.AwayFromZero);
			
			return halfUp;
		}
	}
}
