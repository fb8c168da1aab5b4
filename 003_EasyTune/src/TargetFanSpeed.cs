/*
 * Simple holders that pair a fan control index with a target value, either a speed or a PWM
 * percentage.
 */
namespace EasyTune
{
    /// <summary>
    /// 指定轉速風扇的參數資訊，以便開啟風扇自動調裝時，依指定轉速做控制。
    /// </summary>
    class TargetFanSpeed
    {
        public int ControlIndex { get; set; }
        public float Speed { get; set; }
    }

    /// <summary>
    /// 指定Pwm風扇的參數資訊，以便開啟風扇自動調裝時，依指定Pwm做控制。
    /// </summary>
    class TargetFanPwm
    {
        public int ControlIndex { get; set; }
        public int PwmPercetage { get; set; }
    }
}
