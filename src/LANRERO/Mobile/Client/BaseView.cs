using System;
using System.Windows.Forms;

namespace LANRERO.Mobile.Client
{
    /// <summary>
    /// 视图基类: one screen shown in the main form below its title.
    /// </summary>
    public class BaseView : UserControl
    {
        public string Title { get; set; }

        /// <summary>
        /// The main form that shows this view.
        /// </summary>
        public new MainForm ParentForm { get; set; }

        /// <summary>
        /// The view that opened this one.
        /// </summary>
        internal BaseView PreviousView { get; set; }

        /// <summary>
        /// Runs each time the view is shown.
        /// </summary>
        public virtual void OnLoad()
        {
        }

        /// <summary>
        /// Goes back to the view that opened this one, which loads again.
        /// </summary>
        protected virtual void Return()
        {
            if (PreviousView == null)
                return;
            this.ParentForm.ShowView(PreviousView);
            this.Dispose();
        }

        public virtual void OnHotKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Return();
        }
    }
}
