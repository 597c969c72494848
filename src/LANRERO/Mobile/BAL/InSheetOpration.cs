/*
 * Maintains the InSheet table of inbound scans, keeping one row per ProductID. Add checks IsExist
 * and then either inserts a new row or adds the scanned quantity to the existing row. In both
 * cases ScanDate is stamped with the database's getdate(). The read methods map columns by
 * position through DataLayer.GetValue. The delete methods remove rows by ProductID or clear the
 * whole table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Mobile.DataAccess;
using System.Data.Common;
using System.Data.SqlServerCe;

namespace LANRERO.Mobile.BAL
{
    /// <summary>
    /// 入库扫描单
    /// </summary>
    public class InSheetOpration : DataLayer
    {
        /// <summary>
        /// Uses the parameterless base constructor, so all commands run against barcodedb.sdf.
        /// </summary>
        public InSheetOpration()
            : base()
        {

        }

        /// <summary>
        /// 检查数据是否存在
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool IsExist(Entity.InSheet row)
        {
            // True when any InSheet row has this ProductID; the row's other fields are ignored.
            string sql = "select 1 from [InSheet]  where ProductID=@ProductID";
            DbParameter[] parameters = { 
                                       db.CreateParameter("@ProductID",row.ProductID)
                                       
                                   };
            object num = db.ExecuteScalar(sql, parameters);
            if (num != null)
                return true;
            return false;
        }

        /// <summary>
        /// 插入到入库扫描单
        /// </summary>
        /// <param name="row"></param>
        public void Add(Entity.InSheet row)
        {
            // Acts as an upsert keyed by ProductID. Scanning product P with Qty 3 when its row
            // holds Quantity 5 leaves 8; with no row, a new row holding 3 is written.
            if (IsExist(row))
                Update(row);
            else
                Insert(row);

        }
        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="row"></param>
        void Insert(Entity.InSheet row)
        {
            // LocationID goes into the Location column, and ScanDate comes from the database
            // clock, not from row.ScanDate.
            string sql = @"INSERT INTO InSheet (ProductID, Location, ScanDate,Quantity,UserCode) 
                                             VALUES (@ProductID,@Location,getdate(),@Quantity,@UserCode)";
            DbParameter[] parameters ={
                                      db.CreateParameter("@ProductID", row.ProductID),
                                      db.CreateParameter("@Location",row.LocationID),
                                      db.CreateParameter("@Quantity",row.Qty),
                                      db.CreateParameter("@UserCode",row.UserCode)
                                  };

            db.ExecuteNonQuery(sql, parameters);
        }

        void  Update(Entity.InSheet row)
        {
            // Adds to the stored quantity and refreshes ScanDate; Location and UserCode keep the
            // values from the first insert.
            string sql = @" update InSheet set Quantity=Quantity+@Quantity,ScanDate=getdate() where ProductID=@ProductID";
            DbParameter[] parameters ={
                                      db.CreateParameter("@Quantity",row.Qty),
                                      db.CreateParameter("@ProductID", row.ProductID)
                                  };

            db.ExecuteNonQuery(sql, parameters);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="row"></param>
        public void DeleteRow(Entity.InSheet row)
        {
            // Removes every row with the row's ProductID; the other fields are not matched.
            string sql = @"delete [InSheet]  where ProductID=@ProductID";
            DbParameter[] parameters ={
                                    db.CreateParameter("@ProductID", row.ProductID)   
                                  };

            db.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// Returns null when no row matches. UserCode is not selected, so it stays unset on the
        /// result.
        /// </summary>
        public Entity.InSheet GetInsheet(string productID)
        {
            Entity.InSheet entity = null;
            string sql = @"Select ProductID, Location, ScanDate,Quantity from InSheet where ProductID=@ProductID ";
            DbCommand cmd = new SqlCeCommand(sql);

            DbParameter[] parameters = {                                                
                                       db.CreateParameter("@ProductID",productID)
                                   };

            using (DbDataReader reader = db.ExecuteReader(cmd, parameters))
            {
                int fieldCount = reader.FieldCount;

                // The loop has no break, so if several rows shared the ProductID, the last row
                // read would be returned.
                while (reader.Read())
                {
                    entity = new Entity.InSheet();
                    object[] values = new object[fieldCount];
                    reader.GetValues(values);

                    entity.ProductID = DataLayer.GetValue<string>(values[0]);
                    entity.LocationID = DataLayer.GetValue<string>(values[1]);
                    entity.ScanDate = DataLayer.GetValue<DateTime>(values[2]);
                    entity.Qty = DataLayer.GetValue<int>(values[3]);
                }
            }
            return entity;
        }

        public List<Entity.InSheet> GetListSheet()
        {
            List<Entity.InSheet> list = new List<Entity.InSheet>();
            // No ORDER BY, so the row order is not fixed; an empty table gives an empty list,
            // never null.
            string sql = "Select ProductID, Location, ScanDate,Quantity,UserCode from InSheet ";
            DbCommand cmd = new SqlCeCommand(sql);

            using (DbDataReader reader = db.ExecuteReader(cmd, null))
            {
                int fieldCount = reader.FieldCount;

                while (reader.Read())
                {
                    Entity.InSheet entity = new Entity.InSheet();
                    object[] values = new object[fieldCount];
                    reader.GetValues(values);

                    entity.ProductID = DataLayer.GetValue<string>(values[0]);
                    entity.LocationID = DataLayer.GetValue<string>(values[1]);
                    entity.ScanDate = DataLayer.GetValue<DateTime>(values[2]);
                    entity.Qty = DataLayer.GetValue<int>(values[3]);
                    entity.UserCode = DataLayer.GetValue<string>(values[4]);
                    list.Add(entity);
                }
            }
            return list;
        }

        public void DeleteAll()
        {
            // Clears all inbound scans at once.
            string sql = "delete [InSheet]";
            db.ExecuteNonQuery(sql, null);
        }
    }
}
