/*
 * Small client helpers. One formats an assembly version as a label with a build timestamp. One
 * gives a vibrate pulse, with the LED set to cycle status before the vibrate and switched off
 * after it. There is also a plain record of sheet ID, product code and quantity.
 */
using System;
using System.Windows.Forms;
namespace LANRERO.Mobile.Client
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class Utility
    {
        public static string GetVersionBuildString(Version version)
        {
            // Build is a day count from 1 Jan 2000 and Revision is half-seconds since midnight, so
            // 2*Revision/86400 is the fraction of a day. For example, Build 100 and Revision 21600
            // give 100.5 days, which is 2000-04-10 12:00. For version 1.2 the result is
            // "v1.2(Build:00041012)".
            double n = version.Build + 2 * version.Revision / 86400d;
            return String.Format("v{0}(Build:{1})",
                version.ToString(2),
                new DateTime(2000, 1, 1).AddDays(n).ToString("yyMMddHH"));
        }

        /// <summary>
        /// 震动
        /// </summary>
        /// <param name="ms">毫秒</param>
        public static void Vibration(int ms)
        {
            ZPMobile.LED obj = new ZPMobile.LED();
            obj.SetLedStatus(ZPMobile.LED.Status.CYCLE);
            obj.Vibrate(ms);
            obj.SetLedStatus(ZPMobile.LED.Status.OFF);
        }
    }

    /// <summary>
    /// 资料记录
    /// </summary>
    public class DataRecord
    {
        /// <summary>
        /// 单据号
        /// </summary>
        public string SheetID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string ProductCode { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Qty { get; set; }
    }

    public class BusinessModel
    {

    }
}
