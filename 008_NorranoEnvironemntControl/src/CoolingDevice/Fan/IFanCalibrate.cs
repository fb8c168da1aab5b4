using System;
using System.Linq;

using Norrano.EnvironemntControl.Sensor;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    public interface IFanCalibrate
    {
        /// <summary>
        /// Set the fan file calibration pwm.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="pwmPercentage">Pwm percentage, from 0% to 100%.</param>
        void SetCalibrationPwm(Int32 fanCtrlIndex, Byte pwmPercentage);
        /// <summary>
        /// Sets the calibration PWM for reset mode.
        /// </summary>
        void ResetCalibrationPwm();
        /// <summary>
        /// Sets the speed fixed mode.
        /// </summary>
        /// <param name="fanCtrlIndex">Index of the fan control.</param>
        /// <param name="pwmPercentage">The PWM percentage.</param>
        void SetFanSpeedFixedMode(Int32 fanCtrlIndex, Byte pwmPercentage);
        /// <summary>
        /// Change the accurate PWM duty cycle value to pwm percetage value.
        /// </summary>
        /// <param name="dutyCycle">The duty cycle.</param>
        /// <param name="dutyCyclePercetage">The duty cycle percetage.</param>
        void ConvertPwm2Percetage(Int32 dutyCycle, out Int32 dutyCyclePercetage);
        /// <summary>
        /// Converts from user PWM percetage value to accurate PWM duty cycle value.
        /// </summary>
        /// <param name="dutyCyclePercetage">The duty cycle percetage.</param>
        /// <param name="dutyCycle">The duty cycle.</param>
        void ConvertPercetage2Pwm(Int32 dutyCyclePercetage, out Int32 dutyCycle);
        /// <summary>
        /// Enable calibrate status for system process.
        /// </summary>
        /// <param name="bEnable">if set to <c>true</c> [b enable].</param>
        void EnableCalibrateStatus(Boolean bEnable);
        /// <summary>
        /// Determines whether [is enable calibrate status].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is enable calibrate status]; otherwise, <c>false</c>.
        /// </returns>
        Boolean IsEnableCalibrateStatus();
  }
}
