/*
 * Wraps a SQL Server Compact database for the scanner app. Each instance opens one SqlDatabase in
 * its constructor and keeps it in db. The derived sheet classes run all their commands through db,
 * and Dispose releases it. The parameterless constructor targets the encrypted barcodedb.sdf and
 * the string constructor targets Product.sdf, both in the application directory. Rows are read as
 * object arrays and mapped to entities by column position through GetValue. A static helper builds
 * a new database file from a script when that file does not exist yet.
 */
using System;
using System.Linq;
using Microsoft.Practices.Mobile.DataAccess;
using System.Data.Common;
using System.Data.SqlServerCe;


namespace LANRERO.Mobile.BAL
{
    public class DataLayer : IDisposable
    {
        /// <summary>
        /// Shared connection wrapper set by both constructors; it is internal so the derived
        /// operation classes in this assembly can issue their commands through it.
        /// </summary>
        internal SqlDatabase db = null;
        /// <summary>
        /// Opens Product.sdf in the application directory; the DataBaseName argument does not enter
        /// the connection string.
        /// </summary>
        public   DataLayer(string DataBaseName)
        {
            string dbpath = ZPMobile.DefaultConfigurationSystem.ApplicationDirectory();
            string connectionDetails = string.Format("Data Source={0}\\Product.sdf",  dbpath);
            db = new SqlDatabase(connectionDetails);
            db.GetConnection(); 
        }
 
        /// <summary>
        /// Used by every sheet class through base(); opens the encrypted barcodedb.sdf in the
        /// application directory.
        /// </summary>
        public DataLayer()
        {
            string dbpath = ZPMobile.DefaultConfigurationSystem.ApplicationDirectory();
            string connectionDetails = string.Format("Data Source={0}\\barcodedb.sdf;Password=YOUR_DB_PASSWORD;Encrypt Database=True",  dbpath);
            db = new SqlDatabase(connectionDetails);
            db.GetConnection(); 
        }

        #region 基本方法
        private int GetCount()
        {
            string sql = "select count(*) from CollectRows";
            return Convert.ToInt32(db.ExecuteScalar(sql, null));
        }

        /// <summary>
        /// Removes every CollectRows row whose Barcode matches, not only the first one.
        /// </summary>
        private void DeleteRecord(string barcode)
        {
            string sql = "delete CollectRows where Barcode=@Barcode";
            DbParameter[] parameters = { db.CreateParameter("@Barcode", barcode) };
            db.ExecuteNonQuery(sql, parameters);
        }
 
        /// <summary>
        /// 是否存在仓库
        /// </summary>
        /// <param name="warehouseNo"></param>
        /// <returns></returns>
        private bool CheckWareHouse(string warehouseNo)
        {
            // A null scalar means no warehouse row has this name, so the method returns false.
            string sql = "select name from warehouse where name=@name";
            DbParameter[] parameters = { db.CreateParameter("@name", warehouseNo) };
            if (db.ExecuteScalar(sql, parameters) != null)
                return true;
            return false;
        }

        /// <summary>
        /// 是否存在车号
        /// </summary>
        /// <param name="carno"></param>
        /// <returns></returns>
        private bool CheckCarNO(string carno)
        {
            // Only the presence of a row matters; the selected constant 1 is never read.
            string sql = "select 1 from carNo where carNo=@carNo";
            DbParameter[] parameters = { db.CreateParameter("@carNo", carno) };
            if (db.ExecuteScalar(sql, parameters) != null)
                return true;
            return false;
        }
        #endregion

        public object GetSelectObject(string sql)
        {
            // Runs the caller's SQL text as given, with no parameters, and returns the first
            // column of the first row.
            return db.ExecuteScalar(sql, null);
        }

        public void  DeleteTable(string tableName)
        {
            // The table name is spliced into the SQL text, so it must be a valid table name; every
            // row of that table is removed.
            string sql = "delete " + tableName;
            db.ExecuteNonQuery(sql, null);
        }
 
        /// <summary>
        /// Looks up a product by barcode and maps the selected columns by position, so the SELECT
        /// order and the values indexes must change together.
        /// </summary>
        private Entity.Product GetProduct(string barcode)
        {
            Entity.Product product = null;
            string sql = "select ID,Barcode,FactoryCode,ProductName,Spec,Color,VendorName,Area,Material,BoxQty,UnitName,Remark"
                             + " from Product where Barcode=@barcode";
            DbParameter[] parameters ={ db.CreateParameter("@barcode",  barcode) };
            DbCommand cmd = new SqlCeCommand(sql);
            using (DbDataReader reader = db.ExecuteReader(cmd, parameters))
            {
                int fieldCount = reader.FieldCount;

                while (reader.Read())
                {

                    object[] values = new object[fieldCount];
                    reader.GetValues(values);
                    product = new Entity.Product();
                    // The ID column is stored in the entity's Code property.
                    product.Code = GetValue<string>(values[0]);
                    product.Barcode = GetValue<string>(values[1]);
                    product.FactoryCode = GetValue<string>(values[2]);
                    product.Name = GetValue<string>(values[3]);
                    product.Spec = GetValue<string>(values[4]);
                    product.Color = GetValue<string>(values[5]);
                    product.VendorName = GetValue<string>(values[6]);
                    product.Area = GetValue<string>(values[7]);
                    product.Material = GetValue<string>(values[8]);
                    // GetValue unboxes directly, so this works only if the column comes back as a
                    // boxed decimal; any other numeric type throws InvalidCastException.
                    product.BoxQty = GetValue<decimal>(values[9]);
                    product.UnitName = GetValue<string>(values[10]);
                    product.ReMark = GetValue<string>(values[11]);
                    // Only the first matching row is used; with no match, product stays null and
                    // null is returned.
                    break;
                }
            }
            return product; 
 
        }

        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <param name="connectString"></param>
        /// <param name="createDbsql"></param>
        public static   void CreateDataBase(string connectString, string createDbsql)
        {
            // Both checks reject null or empty input before any file is touched.
            if (string.IsNullOrEmpty(connectString)) throw new ArgumentException("连接字符串不能为空!");
            if (string.IsNullOrEmpty(createDbsql)) throw new ArgumentException("sql脚本不能为空!");

            using (SqlCeConnection conn = new SqlCeConnection(connectString))
            {
                // The database is built only when the file named by the connection string is
                // absent; an existing file is left as it is and the script is not run.
                if (!System.IO.File.Exists(conn.Database))
                {
                    using (SqlCeEngine engine = new SqlCeEngine(conn.ConnectionString))
                    {
                        engine.CreateDatabase();

                        // Splits at every ';' and every '@' character. For example, "create table
                        // A (x int); ;create table B (y int)" gives three pieces; the middle one
                        // trims to empty and is skipped.
                        string[] cmds = createDbsql.Split(";@".ToCharArray());
                        SqlCeCommand cmd = new SqlCeCommand();
                        cmd.Connection = conn;
                        // The connection is opened only after CreateDatabase has made the file it
                        // points to.
                        conn.Open();
                        string sql = null;
                        for (int i = 0; i < cmds.Length; i++)
                        {
                            sql = cmds[i].Trim();
                            if (sql != string.Empty)
                            {
                                cmd.CommandText = sql;
                                cmd.ExecuteNonQuery();
                            }
                        }

                        cmd.Dispose();
                        conn.Close();
                        conn.Dispose();

                    }
                }
            }
        }

        /// <summary>
        /// Returns default(T) for null or DBNull: null for string, 0 for int, DateTime.MinValue for
        /// DateTime. Any other value is cast directly, so a boxed value type must be exactly T; a
        /// boxed int read as GetValue&lt;decimal&gt; throws InvalidCastException.
        /// </summary>
        public static T GetValue<T>(object newValue)
        {
            T returnValue = default(T);
            if (newValue != null && newValue != DBNull.Value)
                returnValue = (T)newValue;
            return returnValue;
        }
        public void Dispose()
        {
            // Releases the shared wrapper; the instance and its derived query methods must not be
            // used after this.
            db.Dispose();
        }
    }
}
