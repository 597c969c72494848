/*
 * Maintains the OutSheet table of outbound scans, where each SheetID and ProductID pair holds one
 * accumulated quantity. Add checks IsExist for the pair, then either adds the scanned quantity to
 * the existing row or calls Insert, which also records UserCode and the database's getdate(). Rows
 * carry a database ID that DeleteRow matches on, so rows to delete should come from GetOutSheet or
 * a GetListSheet overload. All reads map columns by position through DataLayer.GetValue.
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
    /// 扫描单
    /// </summary>
    public class OutSheetOpration : DataLayer
    {
        /// <summary>
        /// Uses the parameterless base constructor, so all commands run against barcodedb.sdf.
        /// </summary>
        public OutSheetOpration()
            : base()
        {

        }
        /// <summary>
        /// 检查数据是否存在
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool IsExist(Entity.OutSheet row)
        {
            // The key is the pair, so the same product on two sheets counts as two separate rows.
            string sql = "select 1 from [OutSheet]  where SheetID=@SheetID and ProductID=@ProductID";
            DbParameter[] parameters = 
                                    {
                                        db.CreateParameter("@SheetID",row.SheetID),
                                        db.CreateParameter("@ProductID",row.ProductID)
                                    };
            object num = db.ExecuteScalar(sql, parameters);
            if (num != null)
                return true;
            return false;
        }

        /// <summary>
        /// 插入到出货单
        /// </summary>
        /// <param name="row"></param>
        public void Add(Entity.OutSheet row)
        {
            // For an existing pair, Quantity grows by row.Qty; for example, 4 plus a scan of 2
            // gives 6. Unlike the InSheet update, ScanDate and UserCode keep their first-insert
            // values here.
            if (IsExist(row))
            {
                string sql = @"update OutSheet set Quantity=Quantity+@Quantity
                                    where SheetID=@SheetID and ProductID=@ProductID";
                DbParameter[] parameters ={
                                      db.CreateParameter("@SheetID",row.SheetID),
                                      db.CreateParameter("@ProductID", row.ProductID),
                                      db.CreateParameter("@Quantity", row.Qty)                                   

                                  };
                DbCommand cmd = new SqlCeCommand(sql);
                db.ExecuteNonQuery(cmd, parameters);
            }
            else
               Insert(row);
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="row"></param>
        public void Insert(Entity.OutSheet row)
        {
            // Writes a new row without checking for an existing pair; callers that want quantities
            // to accumulate should go through Add.
            string sql = @"INSERT INTO OutSheet
                      (SheetID,ProductID,Quantity,ScanDate,UserCode) 
            VALUES (@SheetID,@ProductID,@Quantity,getdate(),@UserCode)";
            DbParameter[] parameters ={
                                      db.CreateParameter("@SheetID",row.SheetID),
                                      db.CreateParameter("@ProductID", row.ProductID),
                                      db.CreateParameter("@Quantity", row.Qty),
                                      db.CreateParameter("@UserCode", row.UserCode)
                                  };

            db.ExecuteNonQuery(sql, parameters);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="row"></param>
        public void DeleteRow(Entity.OutSheet row)
        {
            // Matches on the stored ID alone, so the row must carry the ID read back from the
            // table; an ID that matches nothing deletes nothing.
            string sql = @"delete [OutSheet]  where ID=@ID";
            DbParameter[] parameters ={
                                    db.CreateParameter("@ID", row.ID)   
                                  };

            db.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// The barcode argument is compared against the ProductID column. UserCode is not selected.
        /// </summary>
        public Entity.OutSheet GetOutSheet(string sheetid, string barcode)
        {
            Entity.OutSheet entity = null;
            string sql = @"Select ID,SheetID,ProductID, Quantity,ScanDate from OutSheet  where SheetID=@SheetID and ProductID=@ProductID";
            DbCommand cmd = new SqlCeCommand(sql);

            DbParameter[] parameters = {                                                
                                       db.CreateParameter("@SheetID",sheetid),
                                       db.CreateParameter("@ProductID",barcode)
                                   };

            using (DbDataReader reader = db.ExecuteReader(cmd, parameters))
            {
                int fieldCount = reader.FieldCount;

                while (reader.Read())
                {
                    entity = new Entity.OutSheet();
                    object[] values = new object[fieldCount];
                    reader.GetValues(values);

                    entity.ID = DataLayer.GetValue<int>(values[0]);
                    entity.SheetID = DataLayer.GetValue<string>(values[1]);
                    entity.ProductID = DataLayer.GetValue<string>(values[2]);
                    entity.Qty = DataLayer.GetValue<int>(values[3]);
                    entity.ScanDate = DataLayer.GetValue<DateTime>(values[4]);

                    // Only the first matching row is mapped; with no match, null is returned.
                    break;
                }
            }
            return entity;
        }

        public List<Entity.OutSheet> GetListSheet()
        {
            List<Entity.OutSheet> list = new List<Entity.OutSheet>();
            // Returns rows of every sheet, including UserCode, in no fixed order; an empty table
            // gives an empty list.
            string sql = "Select ID,SheetID,ProductID, Quantity,ScanDate, UserCode from OutSheet ";
            DbCommand cmd = new SqlCeCommand(sql);

            using (DbDataReader reader = db.ExecuteReader(cmd, null))
            {
                int fieldCount = reader.FieldCount;

                while (reader.Read())
                {
                    Entity.OutSheet entity = new Entity.OutSheet();
                    object[] values = new object[fieldCount];
                    reader.GetValues(values);

                    entity.ID = DataLayer.GetValue<int>(values[0]);
                    entity.SheetID = DataLayer.GetValue<string>(values[1]);
                    entity.ProductID = DataLayer.GetValue<string>(values[2]);
                    entity.Qty = DataLayer.GetValue<int>(values[3]);
                    entity.ScanDate = DataLayer.GetValue<DateTime>(values[4]);
                    entity.UserCode = DataLayer.GetValue<string>(values[5]);
                    list.Add(entity); 
                }
            }
            return list;
        }

        public List<Entity.OutSheet> GetListSheet(string sheetID)
        {
            List<Entity.OutSheet> list = new List<Entity.OutSheet>();
            // Returns only the given sheet's rows, newest ScanDate first; UserCode is not selected
            // and stays unset on each entity.
            string sql = @"Select ID,SheetID,ProductID, Quantity,ScanDate from OutSheet  where SheetID=@SheetID order by ScanDate desc";
            DbParameter[] parameters = {                          
                                       db.CreateParameter("@SheetID",sheetID) 
                                   };
            DbCommand cmd = new SqlCeCommand(sql);
            using (DbDataReader reader = db.ExecuteReader(cmd, parameters))
            {
                int fieldCount = reader.FieldCount;

                while (reader.Read())
                {
                    Entity.OutSheet entity = new Entity.OutSheet();
                    object[] values = new object[fieldCount];
                    reader.GetValues(values);

                    entity.ID = DataLayer.GetValue<int>(values[0]);
                    entity.SheetID = DataLayer.GetValue<string>(values[1]);
                    entity.ProductID = DataLayer.GetValue<string>(values[2]);
                    entity.Qty = DataLayer.GetValue<int>(values[3]);
                    entity.ScanDate = DataLayer.GetValue<DateTime>(values[4]);
                    list.Add(entity);
                }
            }
            return list; 
        }

        public void DeleteAll()
        {
            // Clears the scans of every sheet, not just one.
            string sql = "delete [OutSheet]";
            db.ExecuteNonQuery(sql, null);
        }
    }
}
