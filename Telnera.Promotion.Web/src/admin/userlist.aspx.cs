namespace Telnera.Promotion.Web.admin {
    /// <summary>
    /// userlist 的摘要说明。
    /// </summary>
    public class userlist : System.Web.UI.Page {
        /// <summary>
        /// Empty handler; InitializeComponent attaches it to the page's Load event.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e) {
        }
        #region Web 窗体设计器生成的代码
        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load handler is attached before the
        /// page raises its events.
        /// </summary>
        override protected void OnInit(System.EventArgs e) {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent() {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
