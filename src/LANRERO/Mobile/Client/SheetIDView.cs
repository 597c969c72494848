/*
 * Scan screen shared by packing and outbound sheets. It holds three label and text-box rows plus a
 * status label. Pressing Enter in any box goes through txt_KeyDown to Input, which picks the next
 * step from the box and from Cache.Instance.SheetType. Filling the sheet box moves to the
 * box-barcode box for packing, or straight to the barcode box otherwise. A scanned barcode is
 * checked by TakeBarcode and then stored by Pack or Out. Prompts show in black; refusals show in
 * red and vibrate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LANRERO.Mobile.BAL;
using LANRERO.Mobile.Entity;

namespace LANRERO.Mobile.Client
{
    /// <summary>
    /// 单据扫描: sheet ID, then barcodes; packing (BoxSheet) also takes a box barcode.
    /// The scanner types into the focused box and presses Enter.
    /// </summary>
    public class SheetIDView : BaseView
    {
        protected Label lbSheetID;
        protected TextBox txtSheetID;
        protected Label lbBoxBarcode;
        protected TextBox txtBoxBarcode;
        protected Label lbBarcode;
        protected TextBox txtBarcode;
        protected Label lbStatus;

        public SheetIDView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lbSheetID = new Label();
            this.txtSheetID = new TextBox();
            this.lbBoxBarcode = new Label();
            this.txtBoxBarcode = new TextBox();
            this.lbBarcode = new Label();
            this.txtBarcode = new TextBox();
            this.lbStatus = new Label();
            this.SuspendLayout();

            InitializeField(this.lbSheetID, "单据号", this.txtSheetID, "txtSheetID", 8);
            InitializeField(this.lbBoxBarcode, "箱码", this.txtBoxBarcode, "txtBoxBarcode", 42);
            InitializeField(this.lbBarcode, "条码", this.txtBarcode, "txtBarcode", 76);

            this.lbStatus.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.lbStatus.Location = new Point(8, 114);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new Size(224, 150);
            this.Controls.Add(this.lbStatus);

            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "SheetIDView";
            this.Size = new Size(240, 272);
            this.ResumeLayout(false);
        }

        private void InitializeField(Label label, string text, TextBox box, string name, int top)
        {
            // Rows start at top 8, 42 and 76. Each label sits 3 pixels lower than its box so the
            // two texts line up.
            label.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            label.Location = new Point(8, top + 3);
            label.Size = new Size(70, 22);
            label.Text = text;
            box.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            box.Location = new Point(80, top);
            box.Name = name;
            box.Size = new Size(152, 26);
            // Every box shares one Enter handler, and Input tells them apart by reference.
            box.KeyDown += new KeyEventHandler(txt_KeyDown);
            this.Controls.Add(label);
            this.Controls.Add(box);
        }

        public override void OnLoad()
        {
            // Only packing shows the box-barcode row. Visibility is set on every load because the
            // same view class serves both sheet types.
            bool packing = Cache.Instance.SheetType == SheetType.BoxSheet;
            this.lbBoxBarcode.Visible = packing;
            this.txtBoxBarcode.Visible = packing;
            this.lbStatus.Text = "请扫描单据号";
            this.txtSheetID.Focus();
        }

        void txt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Marking Enter handled keeps the text box from doing its own processing of the
                // key.
                e.Handled = true;
                this.Input((TextBox)sender);
            }
        }

        /// <summary>
        /// Takes what was entered in box.
        /// </summary>
        internal virtual void Input(TextBox box)
        {
            if (box == this.txtSheetID)
            {
                if (Cache.Instance.SheetType == SheetType.BoxSheet)
                    Next(this.txtSheetID, "单据号不能为空!", this.txtBoxBarcode, "请扫描箱码");
                else
                    Next(this.txtSheetID, "单据号不能为空!", this.txtBarcode, "请扫描条码");
            }
            else if (box == this.txtBoxBarcode)
            {
                Next(this.txtBoxBarcode, "箱码不能为空!", this.txtBarcode, "请扫描条码");
            }
            else
            {
                string barcode = TakeBarcode("单据号不能为空!");
                if (barcode == null)
                    return;
                if (Cache.Instance.SheetType == SheetType.BoxSheet)
                    Pack(barcode);
                else
                    Out(barcode);
            }
        }

        /// <summary>
        /// Takes the scanned barcode out of its box; null when there is none, when the first box
        /// is empty or when the length check refuses it.
        /// </summary>
        protected string TakeBarcode(string emptyFirstMessage)
        {
            string barcode = this.txtBarcode.Text.Trim();
            // The box is cleared before any check, so a refused scan never stays behind to mix
            // with the next one.
            this.txtBarcode.Text = string.Empty;
            // An empty scan returns null without any message. Otherwise the first box is checked
            // before the length, so with no sheet ID even a wrong-length barcode gets the
            // empty-sheet message.
            if (barcode.Length == 0 || Refused(this.txtSheetID, emptyFirstMessage))
                return null;
            string error = CheckBarcodeLength(barcode);
            if (error == null)
                return barcode;
            Refuse(error);
            return null;
        }

        /// <summary>
        /// Refuses an empty box and puts the cursor in it.
        /// </summary>
        protected bool Refused(TextBox box, string message)
        {
            // Text made only of spaces counts as empty; for example, a sheet ID of " " is refused.
            if (box.Text.Trim().Length > 0)
                return false;
            Refuse(message);
            box.Focus();
            return true;
        }

        /// <summary>
        /// Goes on to the next box once this one is filled.
        /// </summary>
        protected void Next(TextBox box, string emptyMessage, TextBox next, string prompt)
        {
            if (Refused(box, emptyMessage))
                return;
            ShowStatus(prompt);
            next.Focus();
        }

        protected void ShowStatus(string message)
        {
            this.lbStatus.ForeColor = Color.Black;
            this.lbStatus.Text = message;
        }

        protected void Refuse(string message)
        {
            this.lbStatus.ForeColor = Color.Red;
            this.lbStatus.Text = message;
            Utility.Vibration(200);
        }

        /// <summary>
        /// With 是否限定条码位数 on, a barcode must have ProductBarcodeLength characters.
        /// </summary>
        private static string CheckBarcodeLength(string barcode)
        {
            // With ProductBarcodeLength 4, A12 has 3 characters and is refused, while A001 passes.
            // With the check off, any length passes.
            if (Cache.Instance.IsCheckBarcodeLength && barcode.Length != Cache.Instance.ProductBarcodeLength)
                return string.Format("条码位数错误: {0} 为{1}位, 应为{2}位", barcode, barcode.Length, Cache.Instance.ProductBarcodeLength);
            return null;
        }

        /// <summary>
        /// 装箱: packs the barcode into the current box until it holds BoxQty barcodes.
        /// </summary>
        private void Pack(string barcode)
        {
            // The box text is read before the empty check, so the same trimmed value is later
            // stored on the row.
            string box = this.txtBoxBarcode.Text.Trim();
            if (Refused(this.txtBoxBarcode, "箱码不能为空!"))
                return;
            using (PackBarcode bll = new PackBarcode())
            {
                List<BoxRecord> list = bll.GetListPackBarcode();
                // Records for this box are counted across every sheet, not just the current one.
                int count = list.FindAll(r => r.BoxBarcode == box).Count;
                // With IsUnique on, a barcode already in any box is refused before the capacity
                // check.
                if (Cache.Instance.IsUnique && list.Exists(r => r.Barcode == barcode))
                {
                    Refuse("条码已装箱: " + barcode);
                    return;
                }
                // A box that already holds BoxQty or more records refuses the scan and then falls
                // through to ask for a new box barcode.
                if (count >= Cache.Instance.BoxQty)
                {
                    Refuse(string.Format("{0} 未装入", barcode));
                }
                else
                {
                    BoxRecord row = new BoxRecord();
                    row.SheetID = this.txtSheetID.Text.Trim();
                    row.ProductID = barcode;
                    row.Barcode = barcode;
                    row.BoxBarcode = box;
                    row.UserName = Cache.Instance.UserID;
                    bll.Add(row);
                    // The pre-increment shows the count including this record: with BoxQty 2, the
                    // first barcode shows 1/2 and the second shows 2/2, which then goes on to the
                    // box-full step.
                    ShowStatus(string.Format("{0} 装入箱 {1}: {2}/{3}", barcode, box, ++count, Cache.Instance.BoxQty));
                    if (count < Cache.Instance.BoxQty)
                        return;
                }
                // The box is full: the next box barcode is asked for.
                this.txtBoxBarcode.Text = string.Empty;
                // This is appended to the line just set, so the packing or refusal message stays
                // visible, in its colour, above the request.
                this.lbStatus.Text += string.Format("\r\n箱 {0} 已装满({1}), 请扫描下一箱码", box, Cache.Instance.BoxQty);
                this.txtBoxBarcode.Focus();
            }
        }

        /// <summary>
        /// 出库: repeat scans add up when 数量累加 is on and are refused when it is off.
        /// </summary>
        private void Out(string barcode)
        {
            string sheetID = this.txtSheetID.Text.Trim();
            using (OutSheetOpration bll = new OutSheetOpration())
            {
                // The duplicate check applies only when 数量累加 is off. With it on, a repeat is added
                // again.
                if (!Cache.Instance.QtyAdd && bll.GetOutSheet(sheetID, barcode) != null)
                {
                    Refuse(string.Format("{0} 已扫描, 数量不累加", barcode));
                    return;
                }
                OutSheet row = new OutSheet();
                row.SheetID = sheetID;
                row.ProductID = barcode;
                row.Qty = 1;
                row.UserCode = Cache.Instance.UserID;
                bll.Add(row);
                // This shows the stored quantity for this sheet and barcode. With accumulation on,
                // a second P1 shows 数量: 2.
                ShowStatus(string.Format("{0} 数量: {1}", barcode, bll.GetOutSheet(sheetID, barcode).Qty));
            }
        }
    }
}
