using System;
using System.IO;
using System.Windows.Forms;
using LANRERO.Mobile.BAL;

namespace LANRERO.Mobile.Client
{
    static class Program
    {
        /// <summary>
        /// 创建数据库后打开主窗体
        /// </summary>
        [STAThread]
        static void Main()
        {
            CreateDataBase();
            Application.Run(new MainForm());
        }

        /// <summary>
        /// Creates barcodedb.sdf beside the program from barcodedb.sql, once; an existing file is
        /// kept.
        /// </summary>
        internal static void CreateDataBase()
        {
            string dbpath = ZPMobile.DefaultConfigurationSystem.ApplicationDirectory();
            string connectionDetails = string.Format("Data Source={0}\\barcodedb.sdf;Password=YOUR_DB_PASSWORD;Encrypt Database=True", dbpath);
            DataLayer.CreateDataBase(connectionDetails, File.ReadAllText(Path.Combine(dbpath, "barcodedb.sql")));
        }
    }
}
