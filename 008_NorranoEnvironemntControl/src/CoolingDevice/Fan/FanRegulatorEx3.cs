/*
 * Locates the ITE hardware monitor through IT87XXFinder, retrying with a pause between attempts.
 * It then treats as controllable only the fan channels whose tachometer is enabled and whose
 * output is in SmartGuardian mode. InitObjects records one flag per register, sizes the control
 * table by the number of flagged channels and hands both arrays to CreateIT87FanControlTable.
 * After that, Support, MaxPwmValue and FanControlCount describe those fans, and FanCount and
 * TemperatureCount give the chip's tachometers and temperature inputs.
 * GetFanControlDisplayName depends on this state: it refuses to run until Support is set, and it
 * names channel 0 as the CPU fan.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Threading;

using Microsoft.Win32.SafeHandles;

using Norrano.EnvironemntControl.Sensor;
using Norrano.EnvironemntControl.HwMonitor;


namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    internal class FanRegulatorEx3 : FanRegulator
    {
        /// <summary>
        /// The NotSupportedException is thrown before the try block, so it is never turned into the
        /// fallback name. TranslateIT87FanControlIndex is called only to see whether it throws.
        /// Example: index 0 gives "CPU FAN" and index 2 gives "SYSTEM FAN 2"; an index that makes
        /// the translation throw gives plain "SYSTEM FAN".
        /// </summary>
        public override void GetFanControlDisplayName(int fanControlIndex, out string displayName)
        {
            displayName = string.Empty;
            if (!Support)
            {
                throw new NotSupportedException();
            }

            try
            {
                TranslateIT87FanControlIndex(fanControlIndex);
                if (fanControlIndex == 0)
                {
                    displayName = "CPU FAN";
                }
                else
                {
                    displayName = string.Format("SYSTEM FAN {0}", fanControlIndex);
                }
            }
            catch (Exception)
            {
                displayName = "SYSTEM FAN";
            }
        }

        /// <summary>
        /// Support, FanControlCount and UsingExtendedTemperature are reset first, so a failed
        /// search leaves the regulator marked unsupported with no fans. The finder is tried up to
        /// six times with VAL_MAX_IT87XXFINDER_RETRY_WAITTIME between tries, and the
        /// NotSupportedException for a missing chip propagates to the caller.
        /// </summary>
        protected override void InitObjects()
        {
            int idx = 0;
            Support = false;
            FanControlCount = 0;
            UsingExtendedTemperature = false;

            try
            {
                IT87XXFinder ite = new IT87XXFinder();
                for (int i = 0; i < 6; i++)
                {
                    ite.Find(true, out m_iteMgr);
                    if (m_iteMgr != null)
                    {
                        break;
                    }
                    Thread.Sleep(VAL_MAX_IT87XXFINDER_RETRY_WAITTIME);
                }
                if (m_iteMgr == null)
                {
                    throw new NotSupportedException();
                }

                m_fanControlMode = new bool[m_iteMgr.FanControlRegisterCount];

                // Channels whose tachometer is disabled keep the default false. Example: three
                // registers with enabled modes SmartGuardian, OnOff, SmartGuardian give the flags
                // true, false, true and idx 2, so the control table gets two entries.
                for (byte bi = 0; bi < m_iteMgr.FanControlRegisterCount; bi++)
                {
                    IT87XX_MODE_SELECTION _fanCtrlOutputMode = IT87XX_MODE_SELECTION.OnOffMode;
                    bool _enabled = false;

                    m_iteMgr.GetFanTachometerEnableStatus(bi, out _enabled);

                    if (_enabled)
                    {
                        m_iteMgr.GetFanCtrlOutputSelection(bi, out _fanCtrlOutputMode);

                        if (_fanCtrlOutputMode == IT87XX_MODE_SELECTION.SmartGuardianMode)
                        {
                            m_fanControlMode[bi] = true;
                            idx++;
                        }
                        else
                        {
                            m_fanControlMode[bi] = false;
                        }
                    }
                }

                Support = true;
                MaxPwmValue = m_iteMgr.MaxPwmValue;
                m_fanControlTable = new int[idx];
                FanControlCount = idx;
                FanCount = m_iteMgr.FanTachometerCount;
                TemperatureCount = m_iteMgr.TemperatureCount;
                CreateIT87FanControlTable(ref m_fanControlMode, ref m_fanControlTable);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
