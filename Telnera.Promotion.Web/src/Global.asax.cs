/*
 * Application lifecycle handlers for the site. At start-up they configure asynchronous log4net
 * logging from Logging.Config, load the Spring container from Spring.Config, prime the topic,
 * product and static-page services, and seed a shared online counter. Session start and end adjust
 * that counter under the application lock. Application end stops the static-page service started
 * here.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using Telnera.Com.Log;
using Telnera.Com.Spring;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// Global 的摘要说明。
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
			//初始化log4net
		    ConfigParam conf=new ConfigParam();
		    conf.Log4NetConfigFilePath=AppDomain.CurrentDomain.BaseDirectory+"\\Logging.Config";
		    conf.IsAsyncLog=true;
		    // Logging is set up first, before any other start-up step runs.
		    Log.Initialize(conf);
			//初始化Spring
			IOC.Initialize(AppDomain.CurrentDomain.BaseDirectory+"\\Spring.Config");
			//初始化Topic
			BBSTopicManager.InitTopicHash();
			ProductManager.Init();
			StaticManager.Start();
			TopicListStatic.Start();
			
			// The online counter starts at 100, not 0, and each session adds or removes one; after
			// two new sessions it reads 102.
			Application["online"]=100;
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
			Application.Lock();
			// Lock and UnLock make the read, add and write of the counter one step across
			// concurrent sessions, and Convert.ToInt32 unboxes the stored object.
			Application["online"]=Convert.ToInt32(Application["online"])+1;
			Application.UnLock();
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{
			Application.Lock();
			Application["online"]=Convert.ToInt32(Application["online"])-1;
			Application.UnLock();
		}

		protected void Application_End(Object sender, EventArgs e)
		{
			// StaticManager is the only start-up service given a shutdown call here.
			StaticManager.Stop();
		}
			
		#region Web 窗体设计器生成的代码
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
