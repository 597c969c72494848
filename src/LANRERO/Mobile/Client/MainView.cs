/*
 * Shows the handheld client's main menu as a one-tap icon list and carries out each chosen item by
 * its tag string. OnLoad copies the view's Title into the parent form's title label and fills the
 * list. Choosing an item does one of several things: it opens another view through
 * ParentForm.LoadView, uploads stored records through UploadHelper.UploadServer, deletes stored
 * records after a Yes/No prompt, shows the about box, or exits. Before a scan view is loaded, the
 * scan paths write the function name, a SheetType and a title into the shared Cache.Instance, so
 * the next view can read them. Any exception raised while handling an item is shown in a message
 * box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

using LANRERO.Mobile.Client.Extend;
using LANRERO.Mobile.Entity;
using LANRERO.Mobile.BAL;
using LANRERO.Mobile.Client.Sys;
using ZPMobile;


namespace LANRERO.Mobile.Client
{
    /// <summary>
    /// 主菜单
    /// </summary>
    public class MainView : BaseView
    {
        /// <summary>
        /// Dispose releases this container only when it is non-null; InitializeComponent does not
        /// assign it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public MainView()
            : base()
        {
            InitializeComponent();
        }

        public override void OnLoad()
        {
            // Title is assigned in InitializeComponent, which the constructor runs, so it is
            // already set here.
            this.ParentForm.lbTitle.Text = this.Title;
            this.LoadMainMenu();
        }
        protected override void Return()
        {

        }

        public override void OnHotKeyDown(object sender, KeyEventArgs e)
        {
            base.OnHotKeyDown(sender, e);
        }

        private void Exit()
        {
            this.ParentForm.Exit();
        }

        /// <summary>
        /// 加载主菜单
        /// </summary>
        private void LoadMainMenu()
        {
            // Clearing first means that loading the menu again rebuilds it rather than adding
            // duplicate entries.
            this.listView1.Items.Clear();
            this.listView1.BeginUpdate();
            #region 菜单项

            // Each Tag equals its text because listView1_ItemActivate switches on Tag, so a new
            // item needs a matching case label there. ImageIndex selects from the 13 images added
            // to imageList1, indices 0 to 12.
            ListViewItem item = new ListViewItem("装箱扫描");
            item.Tag = "装箱扫描";
            item.ImageIndex = 5;
            this.listView1.Items.Add(item);

            item = new ListViewItem("出库扫描");
            item.Tag = "出库扫描";
            item.ImageIndex = 5;
            this.listView1.Items.Add(item);

            item = new ListViewItem("装箱上传");
            item.Tag = "装箱上传";
            item.ImageIndex = 2;
            this.listView1.Items.Add(item);

            item = new ListViewItem("出库上传");
            item.Tag = "出库上传";
            item.ImageIndex = 11;
            this.listView1.Items.Add(item);

            item = new ListViewItem("装箱数据清除");
            item.Tag = "装箱数据清除";
            item.ImageIndex = 9;
            this.listView1.Items.Add(item);

            item = new ListViewItem("出库数据清除");
            item.Tag = "出库数据清除";
            item.ImageIndex = 9;
            this.listView1.Items.Add(item);

           


            item = new ListViewItem("系统设置");
            item.Tag = "系统设置";
            item.ImageIndex = 2;
            this.listView1.Items.Add(item);


            item = new ListViewItem("关于");
            item.Tag = "关于";
            item.ImageIndex = 7;
            this.listView1.Items.Add(item);

            item = new ListViewItem("退出");
            item.Tag = "退出";
            item.ImageIndex = 1;
            this.listView1.Items.Add(item);

            #endregion

            this.listView1.EndUpdate();
            // Focus is given to the list so that key presses move through the menu straight away;
            // Items[0] exists because nine items were just added.
            this.listView1.Focus();
            this.listView1.Items[0].Checked = true;
        }

        /// <summary>
        /// This handler is wired in InitializeComponent. Because Activation is OneClick, a single
        /// tap fires it.
        /// </summary>
        void listView1_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                ListView lv = (ListView)sender;
                // With nothing selected the handler does nothing, and the finally block still
                // restores the cursor.
                if (lv.SelectedIndices.Count > 0)
                {
                    ListViewItem lvi = lv.Items[lv.SelectedIndices[0]];
                    string tag = string.Empty;
                    // If an item has no Tag, its Text is used, so the item still reaches the
                    // switch.
                    if (lvi.Tag != null)
                    {
                        tag = lvi.Tag.ToString();
                    }
                    else
                    {
                        tag = lvi.Text;
                    }
                    if (string.IsNullOrEmpty(tag))
                    {
                        return;
                    }

                    // A tag that matches no case falls to the default branch and is ignored.
                    switch (tag)
                    {
                        case "装箱扫描":
                            // FuncString must be set before BoxUpScan runs, because BoxUpScan
                            // builds the title label from it.
                            Cache.Instance.FuncString = "装箱扫描";
                            this.BoxUpScan();
                            break;
                        case "入库扫描":
                            Cache.Instance.FuncString = "入库扫描";
                            this.InSheetScan();
                            break;
                        case "出库扫描":
                            {
                                Cache.Instance.FuncString = "出库扫描";
                            this.OutSheetScan();
                            break;
                            }
                        case "装箱上传":
                            UploadBoxUpBarcode();
                            break;
                        case "入库上传":
                            UploadInSheet();
                            break;
                        case "出库上传":
                            this.UploadOutSheet();
                            break;
                        case "出库数据清除":
                            ClearOutSheetData();
                            break;

                        case "入库数据清除":
                            ClearInSheetData();
                            break;
                        case "装箱数据清除":
                            ClearBoxUpData();
                            break;

                        case "系统设置":
                            this.SetSystem();
                            break;

                        case "关于":
                            About();
                            break;

                        case "退出":
                            this.Exit();
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is appended directly, with no separator, when
                // there is one.
                MessageBox.Show(ex.Message + (ex.InnerException != null ? ex.InnerException.Message : string.Empty), "蓝海提示");
            }
            finally
            {
                // Runs on every exit path, including the early return and a caught exception, so
                // the wait cursor never stays on.
                Cursor.Current = Cursors.Default;
            }
        }

        private void CheckRoc()
        {
            try
            {
                RegHelper regHelper = new RegHelper();
                // A non-zero result from IsExistKey is treated as "not registered"; any exception
                // from the registry lookup is swallowed.
                int reg = regHelper.IsExistKey(RegHelper.HKEY.HKEY_CURRENT_USER, "", "Company");
                if (reg !=0)
                {
                    MessageBox.Show("程序未注册，请与供应商联系!");
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 关于
        /// </summary>
        private static void About()
        {
            // If about.txt exists in the application directory, its whole content replaces the
            // built-in text.
            String aboutPath = string.Format("{0}\\about.txt", ZPMobile.DefaultConfigurationSystem.ApplicationDirectory());
            String versionStr = "深圳蓝海科技，专业条码应用系统服务商!\r\nwww.barcode-vendor.example";
            if (System.IO.File.Exists(aboutPath))
            {
                // Encoding.Default is the device's ANSI code page, so the file must be saved in
                // that encoding for the text to show correctly.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(aboutPath, Encoding.Default))
                {
                    versionStr = sr.ReadToEnd();
                }
            }
            // The assembly version string is appended whether the text came from the file or the
            // default.
            versionStr += "\r\n" + Utility.GetVersionBuildString(typeof(MainView).Assembly.GetName().Version);
            MessageBox.Show(versionStr, "关于",
                 MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        private void SetSystem()
        {
            this.ParentForm.LoadView(this, typeof(SystemSettingView));
        }
        private static void ClearBoxUpData()
        {
            // Button2 makes "No" the default, so pressing Enter without thinking does not delete
            // data.
            if (DialogResult.Yes == MessageBox.Show("确定要删除吗？", "警告", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            {
                // The data object is disposed by the using block after DeleteAll, even if
                // DeleteAll throws.
                using (PackBarcode bll = new PackBarcode())
                {
                    bll.DeleteAll();
                    MessageBox.Show("数据清除成功");
                  
                }
            }
        }

        private static void ClearInSheetData()
        {
            if (DialogResult.Yes == MessageBox.Show("确定要删除吗？", "警告", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            {
                using (InSheetOpration bll = new InSheetOpration())
                {
                    bll.DeleteAll();
                    MessageBox.Show("数据清除成功");
                }
            }

        }

        /// <summary>
        /// 清除出库数据
        /// </summary>
        private static void ClearOutSheetData()
        {
            if (DialogResult.Yes == MessageBox.Show("确定要删除吗？", "警告", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            {
                using (OutSheetOpration bll = new OutSheetOpration())
                {
                    bll.DeleteAll();
                    MessageBox.Show("数据清除成功");
                    
                }
            }

        }
        private void UploadOutSheet()
        {
            using (OutSheetOpration bll = new OutSheetOpration())
            {
                List<OutSheet> listSheet = bll.GetListSheet();
                // An empty list shows a notice and skips the server call.
                if (listSheet.Count < 1)
                {
                    MessageBox.Show("无上传数据");
                    return;
                }
                // The outcome depends only on pack.ErrorInfo.Sucess. The local records are kept
                // after either result, so the user clears them separately.
                JSONHelper.ReceivePack pack = UploadHelper.UploadServer("1003", listSheet);
                if (pack.ErrorInfo.Sucess)
                {
                    MessageBox.Show("数据上传成功!");
                }
                else
                {
                    MessageBox.Show("数据上传失败:\r\n" + pack.ErrorInfo.Description);
                }
            }
        }

        //入库数据上传
        private void UploadInSheet()
        {
            using (InSheetOpration bll = new InSheetOpration())
            {
                List<InSheet> listSheet = bll.GetListSheet();
                if (listSheet.Count < 1)
                {
                    
                    // Unlike the other uploads, an empty list returns here without any message.
                    return;
                }
                JSONHelper.ReceivePack pack = UploadHelper.UploadServer("1002", listSheet);
                if (pack.ErrorInfo.Sucess)
                {
                    MessageBox.Show("数据上传成功!");
                    // After a successful upload, this path deletes every local record. After a
                    // failure the records stay, so the upload can be run again.
                    bll.DeleteAll();
                }
                else
                {
                    MessageBox.Show("数据上传失败:\r\n" + pack.ErrorInfo.Description);
                }
            }
        }

        /// <summary>
        /// 上传装箱数据
        /// </summary>
        private void UploadBoxUpBarcode()
        {
            using (PackBarcode bll = new PackBarcode())
            {
                // Local box records are loaded in full and sent as a single request.
                List<BoxRecord> listSheet = bll.GetListPackBarcode();
                if (listSheet.Count < 1)
                {

                    MessageBox.Show("无上传数据");
                    return;
                }
                // Records are sent to the server in one call. Failure text comes from
                // pack.ErrorInfo.Description, and the records stay stored either way.
                JSONHelper.ReceivePack pack = UploadHelper.UploadServer("1001", listSheet);
                if (pack.ErrorInfo.Sucess)
                {
                    MessageBox.Show("数据上传成功!");
                }
                else
                {
                    MessageBox.Show("数据上传失败:\r\n" + pack.ErrorInfo.Description);
                }
            }
        }

        /// <summary>
        /// 库存盘点
        /// </summary>
        private void InventoryScan()
        {
            // Sets only the shared sheet type and the title from FuncString; no view is loaded.
            Cache.Instance.SheetType = SheetType.Inventory;
            this.ParentForm.lbTitle.Text = Cache.Instance.FuncString;
          
        }
        /// <summary>
        /// 出库拣货
        /// </summary>
        private void OutSheetScan()
        {
            // The shared state is written before LoadView, so SheetIDView sees SheetType.OutSheet
            // as soon as it is loaded.
            Cache.Instance.SheetType = SheetType.OutSheet;
            // The title shows the function name and the user ID separated by two spaces.
            this.ParentForm.lbTitle.Text = string.Format("{0}  {1}", Cache.Instance.FuncString, Cache.Instance.UserID);
            this.ParentForm.LoadView(this, typeof(SheetIDView));
        }
        /// <summary>
        /// 入库补货
        /// </summary>
        private void InSheetScan()
        {
            Cache.Instance.SheetType = SheetType.OutSheet;
            this.ParentForm.lbTitle.Text = string.Format("{0}  {1}", Cache.Instance.FuncString, Cache.Instance.UserID);
            // Loads InSheetScanView rather than SheetIDView.
            this.ParentForm.LoadView(this, typeof(InSheetScanView));
        }

        /// <summary>
        /// 做箱装箱
        /// </summary>
        private void BoxUpScan()
        {
            // BoxUpScan and OutSheetScan load the same SheetIDView; only SheetType and FuncString
            // tell the two apart.
            Cache.Instance.SheetType = SheetType.BoxSheet;
            this.ParentForm.lbTitle.Text = string.Format("{0}  {1}", Cache.Instance.FuncString, Cache.Instance.UserID);
            this.ParentForm.LoadView(this, typeof(SheetIDView));  
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// Builds the full-size menu list and its 32×32 image list. Images are added in resource
        /// order, so the ImageIndex values in LoadMainMenu depend on this order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainView));
            this.listView1 = new System.Windows.Forms.ListView();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.LargeImageList = this.imageList1;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(240, 272);
            this.listView1.TabIndex = 0;
            this.listView1.ItemActivate += new System.EventHandler(listView1_ItemActivate);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
            this.imageList1.Images.Clear();
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
            // 
            // MainView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.listView1);
            this.Name = "MainView";
            this.Size = new System.Drawing.Size(240, 272);
            this.Title = "条码移动数据采集系统";
            this.ResumeLayout(false);

        }

        private ListView listView1;
        private ImageList imageList1;

        #endregion


    }
}
