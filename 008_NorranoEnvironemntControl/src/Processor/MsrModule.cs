using System;

namespace Norrano.EnvironemntControl.Processor
{
	using Norrano.NativeAPI;

	public static class MsrModule
	{
		public static void ReadMSR(uint idx, out ulong pValue, int processorIndex)
		{
			ProcessorAffinity processorAffinity = new ProcessorAffinity();

			try
			{
				//set process affinity into target processor core.
				processorAffinity.SetProcessToOneOfProcessors(processorIndex);


                //native API : accessing MSR.
                NativeYccMethods.ReadMSR(idx, out pValue);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				//restore original process affinity
				processorAffinity.RestoreProcessAffinityMask();
			}
		}

		public static void WriteMSR(uint idx, ref ulong newValue, int processorIndex)
		{
			ProcessorAffinity processorAffinity = new ProcessorAffinity();

			try
			{
				//set process affinity into target processor core.
				processorAffinity.SetProcessToOneOfProcessors(processorIndex);

                NativeYccMethods.WriteMSR(idx, ref newValue);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				//restore original process affinity
				processorAffinity.RestoreProcessAffinityMask();
			}
		}
	}
}
