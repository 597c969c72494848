/*
 * Location-first inbound scan built on the sheet-scan view, with the first box relabelled as the
 * location (库位) and the box-barcode field hidden. Enter in the location box only moves on to the
 * barcode box. Enter in the barcode box reuses the base view's empty and length checks, then adds
 * a quantity-1 inbound record for that location. The status line shows the stored quantity read
 * back after the add.
 */
using System;
using System.Windows.Forms;

using LANRERO.Mobile.BAL;
using LANRERO.Mobile.Entity;

namespace LANRERO.Mobile.Client
{
    /// <summary>
    /// 入库扫描: a location (库位), then barcodes, each added to the in-sheet with quantity 1.
    /// </summary>
    public class InSheetScanView : SheetIDView
    {
        public InSheetScanView()
        {
            this.lbSheetID.Text = "库位";
            this.Name = "InSheetScanView";
        }

        public override void OnLoad()
        {
            // The box-barcode field is hidden whatever the sheet type is, so Input never receives
            // that box here.
            this.lbBoxBarcode.Visible = false;
            this.txtBoxBarcode.Visible = false;
            this.lbStatus.Text = "请扫描库位";
            this.txtSheetID.Focus();
        }

        internal override void Input(TextBox box)
        {
            if (box == this.txtSheetID)
            {
                Next(this.txtSheetID, "库位不能为空!", this.txtBarcode, "请扫描条码");
                return;
            }
            // The location box holds the first-box check here, so an empty location gets the
            // location message. For example, scanning P1 with no location shows 库位不能为空!.
            string barcode = TakeBarcode("库位不能为空!");
            if (barcode == null)
                return;
            using (InSheetOpration bll = new InSheetOpration())
            {
                InSheet row = new InSheet();
                row.ProductID = barcode;
                row.Qty = 1;
                row.LocationID = this.txtSheetID.Text.Trim();
                row.UserCode = Cache.Instance.UserID;
                bll.Add(row);
                // This reads back the stored quantity rather than the 1 just added, so a second
                // scan of P1 shows 数量: 2.
                ShowStatus(string.Format("{0} 数量: {1}", barcode, bll.GetInsheet(barcode).Qty));
            }
        }
    }
}
