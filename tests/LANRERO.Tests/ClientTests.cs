/*
 * Drives the client end to end from a fresh MainForm in each test. Because Cache.Instance is
 * shared across tests, the constructor calls Database.Reset and sets the cache flags to known
 * values first. Menu invokes MainView's private handlers through reflection on the current view,
 * and Enter calls Input directly instead of sending key events. Each test then checks the status
 * line, the shown view, the cache or the stored records.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using LANRERO.Mobile.BAL;
using LANRERO.Mobile.Client;
using LANRERO.Mobile.Entity;
using Xunit;

namespace LANRERO.Tests
{
    /// <summary>
    /// The client from its main form; menu actions are MainView's own handlers.
    /// </summary>
    public class ClientTests : IDisposable
    {
        private readonly MainForm form;

        public ClientTests()
        {
            Database.Reset();
            // Each test turns on only the checks it needs; BoxQty 4 is the common starting
            // capacity.
            Cache.Instance.IsUnique = Cache.Instance.QtyAdd = Cache.Instance.IsCheckBarcodeLength = false;
            Cache.Instance.BoxQty = 4;
            form = new MainForm();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private void Menu(string action)
        {
            // This only works while CurrentView is a MainView; on any other view, Invoke throws.
            typeof(MainView).GetMethod(action, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.CurrentView, null);
        }

        private T Find<T>(string name) where T : Control
        {
            // The search includes nested children. A missing name throws at [0] instead of
            // returning null.
            return (T)form.CurrentView.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Types text into a box of the scan view and presses Enter; returns the status line.
        /// </summary>
        private string Enter(string box, string text)
        {
            TextBox textBox = Find<TextBox>(box);
            textBox.Text = text;
            ((SheetIDView)form.CurrentView).Input(textBox);
            return Find<Label>("lbStatus").Text;
        }

        [Fact]
        public void StartsOnTheNineItemMenu()
        {
            Assert.Equal("条码移动数据采集系统", form.Text);
            Assert.Equal("条码移动数据采集系统", form.lbTitle.Text);
            ListView menu = Find<ListView>("listView1");
            Assert.Equal(9, menu.Items.Count);
            Assert.Equal("装箱扫描", menu.Items[0].Tag);
            Assert.Equal("退出", menu.Items[8].Tag);
            Assert.Equal(13, menu.LargeImageList.Images.Count);
        }

        [Fact]
        public void PackingFillsBoxesAndRefusesBadScans()
        {
            Cache.Instance.FuncString = "装箱扫描";
            Cache.Instance.IsUnique = Cache.Instance.IsCheckBarcodeLength = true;
            Cache.Instance.ProductBarcodeLength = 4;
            Cache.Instance.BoxQty = 2;
            Menu("BoxUpScan");
            Assert.IsType<SheetIDView>(form.CurrentView);
            Assert.Equal(SheetType.BoxSheet, Cache.Instance.SheetType);
            Assert.StartsWith("装箱扫描", form.lbTitle.Text);

            // With no sheet ID, a scanned barcode is refused by the first-box check before any
            // length check.
            Assert.Equal("单据号不能为空!", Enter("txtBarcode", "A001"));
            Assert.Equal("单据号不能为空!", Enter("txtSheetID", " "));
            Enter("txtSheetID", "S1");
            Assert.Equal("箱码不能为空!", Enter("txtBoxBarcode", ""));
            Enter("txtBoxBarcode", "B1");
            // B1 now holds A001 as 1 of 2.
            Assert.Contains("1/2", Enter("txtBarcode", "A001"));
            // A001 is refused as a repeat because IsUnique is on.
            Assert.Contains("已装箱", Enter("txtBarcode", "A001"));
            // A12 is refused for having 3 characters instead of 4.
            Assert.Contains("条码位数错误", Enter("txtBarcode", "A12"));
            // A002 is the second record in B1, so the box is full and the box barcode is cleared.
            Assert.Contains("已装满", Enter("txtBarcode", "A002"));
            // The cleared box barcode now stops the next scan.
            Assert.Equal("箱码不能为空!", Enter("txtBarcode", "A003"));

            using (PackBarcode bll = new PackBarcode())
            {
                var rows = bll.GetListPackBarcode();
                // Only A001 and A002 were stored; every refused scan left no record.
                Assert.Equal(2, rows.Count);
                Assert.True(rows.TrueForAll(r => r.SheetID == "S1" && r.BoxBarcode == "B1" && r.ProductID == r.Barcode));
            }
        }

        [Fact]
        public void OutboundAddsUpRepeatsOnlyWithQtyAdd()
        {
            Cache.Instance.QtyAdd = true;
            Menu("OutSheetScan");
            Assert.Equal(SheetType.OutSheet, Cache.Instance.SheetType);
            Enter("txtSheetID", "S1");
            Enter("txtBarcode", "P1");
            // With accumulation on, two P1 scans make one row with Qty 2.
            Assert.Equal("P1 数量: 2", Enter("txtBarcode", "P1"));

            Cache.Instance.QtyAdd = false;
            // The first P2 is accepted even with accumulation off, because no P2 row exists yet.
            Enter("txtBarcode", "P2");
            Assert.Contains("已扫描", Enter("txtBarcode", "P2"));
            using (OutSheetOpration bll = new OutSheetOpration())
            {
                // Two rows remain, P1 and P2, and the refused repeat did not change P2's quantity.
                Assert.Equal(2, bll.GetListSheet("S1").Count);
                Assert.Equal(2, bll.GetOutSheet("S1", "P1").Qty);
                Assert.Equal(1, bll.GetOutSheet("S1", "P2").Qty);
            }
        }

        [Fact]
        public void InSheetScanNeedsLocationAndAddsUp()
        {
            Menu("InSheetScan");
            // In this view the first box is the location, so its message is the one shown.
            Assert.Equal("库位不能为空!", Enter("txtBarcode", "P1"));
            Enter("txtSheetID", "L1");
            Enter("txtBarcode", "P1");
            Assert.Equal("P1 数量: 2", Enter("txtBarcode", "P1"));
        }

        [Fact]
        public void EscapeLeavesAScanViewButNotTheMenu()
        {
            BaseView menu = form.CurrentView;
            KeyEventArgs escape = new KeyEventArgs(Keys.Escape);
            // Escape on the menu leaves the menu in place.
            menu.OnHotKeyDown(form, escape);
            Assert.Same(menu, form.CurrentView);

            Menu("OutSheetScan");
            form.CurrentView.OnHotKeyDown(form, escape);
            // Escape from a scan view returns to the exact menu instance and restores its title.
            Assert.Same(menu, form.CurrentView);
            Assert.Equal("条码移动数据采集系统", form.lbTitle.Text);
        }

        [Fact]
        public void SettingsShowTheCacheAndOkKeepsNewValues()
        {
            Cache.Instance.ProductBarcodeLength = 13;
            Menu("SetSystem");
            Assert.IsType<SystemSettingView>(form.CurrentView);
            // The settings view opens showing the cache's current values.
            Assert.Equal(13m, Find<NumericUpDown>("nudBarcodeLength").Value);
            Assert.False(Find<CheckBox>("cbQtyAdd").Checked);

            Find<CheckBox>("cbQtyAdd").Checked = true;
            Find<NumericUpDown>("nudBarcodeLength").Value = 8;
            Find<NumericUpDown>("nudBoxQty").Value = 6;
            // The OK handler is called through reflection with a null sender, so it must not
            // depend on its arguments.
            typeof(SystemSettingView).GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form.CurrentView, new object[] { null, EventArgs.Empty });

            Assert.IsType<MainView>(form.CurrentView);
            Assert.True(Cache.Instance.QtyAdd);
            Assert.Equal(8, Cache.Instance.ProductBarcodeLength);
            Assert.Equal(6, Cache.Instance.BoxQty);
            Menu("SetSystem");
            // Reopening the settings reads the saved value back from the cache.
            Assert.Equal(6m, Find<NumericUpDown>("nudBoxQty").Value);
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            Menu("Exit");
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void BuildStringReadsBuildAndRevisionAsTime()
        {
            // The expected string is checked for version 1.0 with build 1 and revision 21600.
            Assert.Equal("v1.0(Build:00010212)", Utility.GetVersionBuildString(new Version(1, 0, 1, 21600)));
            Assert.True(typeof(MainView).Assembly.GetName().Version.Build > 0);
        }
    }
}
