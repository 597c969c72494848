/*
 * Hosts the application's single window: a title label docked on top and a panel below that holds
 * exactly one view at a time. The constructor builds the layout and opens MainView. LoadView
 * creates further views by type, and ShowView swaps the panel's content. With KeyPreview on, the
 * form sees key presses first and hands each one to CurrentView, so the view on screen handles
 * hotkeys such as Escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANRERO.Mobile.Client
{
    /// <summary>
    /// 主窗体: the title across the top and one view at a time below it.
    /// </summary>
    public class MainForm : Form
    {
        public Label lbTitle;
        private Panel pnlView;

        public MainForm()
        {
            this.lbTitle = new Label();
            this.pnlView = new Panel();
            this.SuspendLayout();

            this.lbTitle.Dock = DockStyle.Top;
            this.lbTitle.Font = new Font("Tahoma", 12F, FontStyle.Bold);
            this.lbTitle.Size = new Size(240, 24);
            this.lbTitle.TextAlign = ContentAlignment.MiddleCenter;

            this.pnlView.Dock = DockStyle.Fill;

            this.ClientSize = new Size(240, 296);
            // The Fill panel is added before the Top label because WinForms docks controls in
            // reverse index order. The label therefore takes the top strip first and the panel
            // fills what is left.
            this.Controls.Add(this.pnlView);
            this.Controls.Add(this.lbTitle);
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(MainForm_KeyDown);
            this.ResumeLayout(false);

            // The form's caption comes from MainView's Title.
            MainView main = new MainView();
            main.ParentForm = this;
            this.Text = main.Title;
            this.ShowView(main);
        }

        /// <summary>
        /// The view now shown.
        /// </summary>
        internal BaseView CurrentView { get; private set; }

        /// <summary>
        /// Opens a view of viewType; Escape or its Return goes back to from.
        /// </summary>
        public void LoadView(BaseView from, Type viewType)
        {
            // viewType must derive from BaseView and have a public parameterless constructor;
            // otherwise the cast or CreateInstance throws.
            BaseView view = (BaseView)Activator.CreateInstance(viewType);
            view.ParentForm = this;
            // Keeping from lets Escape return to that same instance, with its state, rather than a
            // new one.
            view.PreviousView = from;
            this.ShowView(view);
        }

        internal void ShowView(BaseView view)
        {
            // Clear only detaches the old view and does not dispose it, so a PreviousView can be
            // shown again later.
            this.pnlView.Controls.Clear();
            this.CurrentView = view;
            view.Dock = DockStyle.Fill;
            this.pnlView.Controls.Add(view);
            // OnLoad runs after the view is on the panel, so the focus it sets lands on a control
            // that is already on the form.
            view.OnLoad();
        }

        public void Exit()
        {
            this.Close();
        }

        void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed before any view is shown are ignored.
            if (this.CurrentView != null)
                this.CurrentView.OnHotKeyDown(sender, e);
        }
    }
}
