/*
 * Edits five settings on the shared Cache singleton through three checkboxes and two numeric
 * spinners. OnLoad copies the cached values into the controls, replacing the designer defaults of
 * 13 and 4. btnOK_Click copies the control values back and then calls Return. Only the OK handler
 * writes to Cache, so the controls and Cache can differ while the screen is open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANRERO.Mobile.Client {
	/// <summary>
	/// Settings screen that copies cache values into the controls on load and writes them back on
	/// confirm.
	/// </summary>
	public class SystemSettingView : BaseView{
		private System.ComponentModel.IContainer components;
		private Panel pnlSettings;
		private Button btnOK;
		private CheckBox cbQtyAdd;
		private CheckBox cbIsUnique;
		private NumericUpDown nudBarcodeLength;
		private CheckBox cbBarcodeLength;
		private Label lbBoxQty;
		private NumericUpDown nudBoxQty;

		public SystemSettingView() {
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.pnlSettings = new Panel();
			this.nudBarcodeLength = new NumericUpDown();
			this.cbBarcodeLength = new CheckBox();
			this.cbQtyAdd = new CheckBox();
			this.cbIsUnique = new CheckBox();
			this.btnOK = new Button();
			this.nudBoxQty = new NumericUpDown();
			this.lbBoxQty = new Label();
			this.pnlSettings.SuspendLayout();
			this.SuspendLayout();

			this.pnlSettings.BackColor = Color.Transparent;
			this.pnlSettings.Controls.Add(this.lbBoxQty);
			this.pnlSettings.Controls.Add(this.nudBoxQty);
			this.pnlSettings.Controls.Add(this.nudBarcodeLength);
			this.pnlSettings.Controls.Add(this.cbBarcodeLength);
			this.pnlSettings.Controls.Add(this.cbQtyAdd);
			this.pnlSettings.Controls.Add(this.cbIsUnique);
			this.pnlSettings.Dock = DockStyle.Top;
			this.pnlSettings.Location = new Point(0, 0);
			this.pnlSettings.Name = "pnlSettings";
			this.pnlSettings.Size = new Size(240, 220);

			this.nudBarcodeLength.Font = new Font("Tahoma", 14F, FontStyle.Regular);
			this.nudBarcodeLength.Location = new Point(14, 108);
			this.nudBarcodeLength.Maximum = new decimal(new int[] { 40, 0, 0, 0 });
			this.nudBarcodeLength.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.nudBarcodeLength.Name = "nudBarcodeLength";
			this.nudBarcodeLength.Size = new Size(186, 30);
			this.nudBarcodeLength.TabIndex = 4;
			this.nudBarcodeLength.Value = new decimal(new int[] { 13, 0, 0, 0 });

			this.cbBarcodeLength.Font = new Font("Tahoma", 14F, FontStyle.Regular);
			this.cbBarcodeLength.Location = new Point(14, 75);
			this.cbBarcodeLength.Name = "cbBarcodeLength";
			this.cbBarcodeLength.Size = new Size(214, 20);
			this.cbBarcodeLength.TabIndex = 3;
			this.cbBarcodeLength.Text = "是否限定条码位数";

			this.cbQtyAdd.Font = new Font("Tahoma", 14F, FontStyle.Regular);
			this.cbQtyAdd.Location = new Point(14, 42);
			this.cbQtyAdd.Name = "cbQtyAdd";
			this.cbQtyAdd.Size = new Size(143, 20);
			this.cbQtyAdd.TabIndex = 2;
			this.cbQtyAdd.Text = "数量累加";

			this.cbIsUnique.Font = new Font("Tahoma", 14F, FontStyle.Regular);
			this.cbIsUnique.Location = new Point(14, 9);
			this.cbIsUnique.Name = "cbIsUnique";
			this.cbIsUnique.Size = new Size(143, 20);
			this.cbIsUnique.TabIndex = 1;
			this.cbIsUnique.Text = "条码唯一";

			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnOK.Font = new Font("Tahoma", 12F, FontStyle.Bold);
			this.btnOK.Location = new Point(3, 226);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(90, 35);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "确 定";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.nudBoxQty.Font = new Font("Tahoma", 14F, FontStyle.Regular);
			this.nudBoxQty.Location = new Point(14, 172);
			this.nudBoxQty.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
			this.nudBoxQty.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.nudBoxQty.Name = "nudBoxQty";
			this.nudBoxQty.Size = new Size(186, 30);
			this.nudBoxQty.TabIndex = 5;
			this.nudBoxQty.Value = new decimal(new int[] { 4, 0, 0, 0 });

			this.lbBoxQty.Font = new Font("Tahoma", 14F, FontStyle.Regular);
			this.lbBoxQty.Location = new Point(14, 146);
			this.lbBoxQty.Name = "lbBoxQty";
			this.lbBoxQty.Size = new Size(100, 20);
			this.lbBoxQty.Text = "装箱数量";

			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.pnlSettings);
			this.Name = "SystemSettingView";
			this.Size = new Size(240, 270);
			this.pnlSettings.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public override void OnLoad() {
			this.cbIsUnique.Checked = Cache.Instance.IsUnique;
			this.cbQtyAdd.Checked = Cache.Instance.QtyAdd;
			this.cbBarcodeLength.Checked = Cache.Instance.IsCheckBarcodeLength;
			// Assigning Value outside the control's range throws ArgumentOutOfRangeException, so
			// the cached barcode length must be 1 to 40 and the box quantity 1 to 200.
			nudBarcodeLength.Value = Cache.Instance.ProductBarcodeLength;
            nudBoxQty.Value = Cache.Instance.BoxQty;
		}

		private void btnOK_Click(object sender, EventArgs e) {
            Cache.Instance.IsUnique = this.cbIsUnique.Checked;
			Cache.Instance.QtyAdd = this.cbQtyAdd.Checked;
			Cache.Instance.IsCheckBarcodeLength = this.cbBarcodeLength.Checked;
			// The spinners keep the default of zero decimal places, so the cast yields the whole
			// number shown; for example, 13m becomes 13.
			Cache.Instance.ProductBarcodeLength = (int)nudBarcodeLength.Value;
            Cache.Instance.BoxQty = (int)this.nudBoxQty.Value;
			// All five values are written to the shared cache before returning, so the next screen
			// reads the new settings.
			this.Return();
		}
	}
}
