/*
 * Reads the current memory (DDR) ratio from the setup data that EasySetupComWrapper returns.
 * GetMemoryRatio fetches every device description and picks the first one whose application id is
 * 9. It turns that entry's raw index or value into a number, divides it by the precision of the
 * value range it falls in, and rounds to two decimals. If no description has that id, the ratio
 * stays 0. Exceptions from the wrapper propagate to the caller.
 */
using System;
using System.Collections.Generic;

using P = Norrano.EasyFunctions;

namespace Norrano.EnvironemntControl.EasyFunctions
{
	public class EasySetupTable
	{
		// Ratio
		private const byte VAL_APPID_DDR_RATIO = 9;
		
		
		// Objects
		private P.EasySetupComWrapper m_easySetupMgr;
		
		public EasySetupTable()
		{
			InitObjects();
		}
		
		#region Get object field value(s)
		
		public void GetMemoryRatio(out float pCurrentMemoryRatio)
		{
			pCurrentMemoryRatio = 0.0f;
			
			try
			{
				RetrieveMemoryRatioData(out pCurrentMemoryRatio);
			}
			catch
			{
				throw;
			}
		}
		
		
		#endregion
		
		
		#region Private operations
		
		private void InitObjects()
		{
			if ( m_easySetupMgr == null )
				m_easySetupMgr = new P.EasySetupComWrapper();
		}
		
		/// <summary>
		/// Only the first matching description is used, and any later ones with the same id are
		/// ignored. The default value computed along with the current one is thrown away.
		/// </summary>
		private void RetrieveMemoryRatioData(out float pCurrentMemoryRatio)
		{
			pCurrentMemoryRatio = 0.0f;
			
			bool bCompared = false;
			float defaultMemoryRatio = 0.0f;
			
			try
			{
				List<P.EasySetupDeviceDescription> deviceDescriptions = new List<P.EasySetupDeviceDescription>();
				m_easySetupMgr.GetCurrentValue(ref deviceDescriptions);
				
				P.EasySetupDeviceDescription device;
				
				foreach ( P.EasySetupDeviceDescription t in deviceDescriptions)
				{
					device = t;
					
					byte id = t.Attribute.cApplicationId;
					
					if (id == VAL_APPID_DDR_RATIO)
					{
						this.RetrieveCurrentValue(ref device, out pCurrentMemoryRatio, out defaultMemoryRatio);
						bCompared = true;
					}
					
					if (bCompared == true)
						break;
				}
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// The raw value is chosen one of three ways. A CurrentValue of zero falls back to
		/// DefaultValue. A value that is not index-based is used as is. An index-based value is
		/// built from the first range's base and increment. The result is then divided by the
		/// precision of the first range that contains it.
		/// </summary>
		private void RetrieveCurrentValue(ref P.EasySetupDeviceDescription deviceDescription, out float pCurrentValue, out float pDefaultValue)
		{
			ulong currentValue = 0;
			float precision = 1.0f;
			
			pCurrentValue = 0.0f;
			pDefaultValue = 0.0f;
			
			if (deviceDescription == null)
				return ;
			
			if (deviceDescription.CurrentValue > 0)
			{
				if (deviceDescription.Attribute.bIndexBaseValue)
				{
					P.EasyValueRange valueRange = deviceDescription.ValueRanges[0];
					
					if (deviceDescription.Attribute.cApplicationId == 1
					    && deviceDescription.CurrentValue < 8000)
					{
						if (deviceDescription.CurrentValue < valueRange.Increment 
						    && deviceDescription.CurrentValue != 0 )
						{
							ulong subIndex = 0;
							
							if (deviceDescription.Attribute.bAutoOption)
								subIndex++;
							
							if (deviceDescription.Attribute.bNormalOptionExistence)
								subIndex++;
							
							// Example: CurrentValue 5, Increment 10, BaseValue 100, with both the
							// auto and normal options present: (5 - 2) * 10 + 100 = 130. The two
							// increments below then make it 132.
							currentValue = (deviceDescription.CurrentValue - subIndex) * valueRange.Increment + valueRange.BaseValue;
						}
						else
						{
							// When CurrentValue is not below Increment, only the base is added.
							// For example, 50 + 100 = 150 before the option adjustments below.
							currentValue = deviceDescription.CurrentValue + valueRange.BaseValue;
						}
					}
					else
					{
						currentValue = deviceDescription.CurrentValue;
					}
					
					// These adjustments apply to every index-based entry, whichever branch above
					// produced the value.
					if (deviceDescription.Attribute.bAutoOption)
						currentValue++;
					
					if (deviceDescription.Attribute.bNormalOptionExistence)
						currentValue++;
				}
				else
				{
					currentValue = deviceDescription.CurrentValue;
				}
			}
			else
			{
				currentValue = deviceDescription.DefaultValue;
			}
			
			// Example: a value of 150 that falls in a range from 100 to 200 with Precision 100
			// gives 1.5. If no range contains the value, the precision stays 1.
			for (int i = 0; i < deviceDescription.ValueRanges.Count; ++i)
			{
				P.EasyValueRange valueRange = deviceDescription.ValueRanges[i];
				
				if (currentValue >= valueRange.BaseValue && currentValue <= valueRange.MaximumValue)
				{
					// A zero precision is replaced by 1, so the division below never divides by
					// zero.
					precision = (valueRange.Precision == 0) ? (ulong)1 : valueRange.Precision;
					break;
				}
			}
			
			// temparary
			float tempFloat = (float)0.0;
			float tempValue = (float)0.0;
			float tempDefaultValue = (float)0.0;
			
			tempFloat = (float)currentValue;
			tempValue = tempFloat / precision;
			
			tempFloat = (float)deviceDescription.DefaultValue;
			tempDefaultValue = tempFloat / precision;
			
			pCurrentValue = (float)Math.Round(tempValue, 2, MidpointRounding.AwayFromZero);
			pDefaultValue = (float)Math.Round(tempDefaultValue, 2, MidpointRounding.AwayFromZero);
		}
		
		#endregion
	}
}
