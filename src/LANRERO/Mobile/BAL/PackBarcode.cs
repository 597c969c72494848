/*
 * Records box-code scans in the PackageBarcode table. Each row links an item Barcode to a package
 * code, held as BoxBarcode on the entity, along with sheet, product, user and lot. Add always
 * inserts, so scanning the same item twice yields two rows. DeleteRow removes rows by item
 * Barcode. GetListPackBarcode returns them newest first, mapping columns by position through
 * DataLayer.GetValue.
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
    /// 箱码
    /// </summary>
    public class PackBarcode : DataLayer
    {
        /// <summary>
        /// Uses the parameterless base constructor, so all commands run against barcodedb.sdf.
        /// </summary>
        public PackBarcode()
            : base()
        {

        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="row"></param>
        public void Add(Entity.BoxRecord row)
        {
            // No existence check is made, and ScanDate comes from the database's getdate() rather
            // than from the entity.
            string sql = @"INSERT INTO PackageBarcode
                      (SheetID,ProductID,Barcode, PackageBarcode, ScanDate, UserName,Lot) 
VALUES (@SheetID,@ProductID,@Barcode,@PackageBarcode,getdate(),@UserName,@Lot)";
            DbParameter[] parameters ={
                                      db.CreateParameter("@SheetID",row.SheetID),
                                      db.CreateParameter("@ProductID", row.ProductID),
                                      db.CreateParameter("@Barcode", row.Barcode),
                                      db.CreateParameter("@PackageBarcode", row.BoxBarcode),
                                      db.CreateParameter("@UserName", row.UserName),
                                      db.CreateParameter("@Lot", row.Lot)
                                  };
            DbCommand cmd = new SqlCeCommand(sql);

            db.ExecuteNonQuery(cmd, parameters);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="row"></param>
        public void DeleteRow(Entity.BoxRecord row)
        {
            // Removes every row with this item Barcode, including duplicates left by repeated Add
            // calls.
            string sql = @"delete [PackageBarcode]  where Barcode=@Barcode";
            DbParameter[] parameters ={
                                    db.CreateParameter("@Barcode", row.Barcode)
                                  };
            db.ExecuteNonQuery(sql, parameters);
        }

        public List<Entity.BoxRecord> GetListPackBarcode()
        {
            List<Entity.BoxRecord> list = new List<Entity.BoxRecord>();
            // Newest scans come first; an empty table returns an empty list, never null.
            string sql = "Select SheetID,ProductID,Barcode, PackageBarcode, ScanDate, UserName,Lot from PackageBarcode order by ScanDate desc ";
            DbCommand cmd = new SqlCeCommand(sql);
            
            using (DbDataReader reader = db.ExecuteReader(cmd, null))
            {
                int fieldCount = reader.FieldCount;

                while (reader.Read())
                {
                    Entity.BoxRecord entity = new Entity.BoxRecord();
                    object[] values = new object[fieldCount];
                    reader.GetValues(values);

                    entity.SheetID = DataLayer.GetValue<string>(values[0]);
                    entity.ProductID = DataLayer.GetValue<string>(values[1]);
                    entity.Barcode = DataLayer.GetValue<string>(values[2]);
                    entity.BoxBarcode = DataLayer.GetValue<string>(values[3]);
                    entity.ScanDate = DataLayer.GetValue<DateTime>(values[4]);
                    entity.UserName = DataLayer.GetValue<string>(values[5]);
                    entity.Lot = DataLayer.GetValue<string>(values[6]);
                    list.Add(entity);
                }
            }
            return list;
        }

        public void DeleteAll()
        {
            // Clears all recorded box-code scans.
            string sql = "delete [PackageBarcode]";
            db.ExecuteNonQuery(sql, null);
        }
    }
}
