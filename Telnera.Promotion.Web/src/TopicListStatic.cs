/*
 * Keeps a registry of pages to snapshot as static HTML, with two background threads that fetch
 * them. Add registers a source URL for periodic refresh, and AddStaticOnlyOnce also queues it for
 * an immediate fetch. Start launches Run, which walks every registered entry and re-fetches those
 * whose interval has elapsed, and Run2, which drains the immediate queue. Each fetch requests the
 * Domain app setting plus the source URL and saves the response under the application base
 * directory at the entry's Destination. GetStaticUrl lets callers swap a source URL for its
 * snapshot path while that snapshot is finished and fresh.
 */
using System;
using System.Threading;
using System.Collections;
using System.Configuration;
using Telnera.Com.Log;

using System.IO;
using Telnera.Com.Net;

namespace Telnera.Promotion.Web
{

	/// <summary>
	/// TopicListStatic 的摘要说明。
	/// </summary>
	public class TopicListStatic
	{
        /// <summary>
        /// Maps a source URL to its entry. The synchronized wrappers let request threads register
        /// entries while the worker threads update them.
        /// </summary>
        private static Hashtable m_StaticHash = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Holds the same entries in insertion order; Run walks them by index.
        /// </summary>
        private static ArrayList m_StaticList = ArrayList.Synchronized(new ArrayList());
        private static Thread m_StaticThread;
        private static Thread m_StaticThread2;
        /// <summary>
        /// Loop flags polled by Run and Run2 and cleared by Stop.
        /// </summary>
        private static bool bRun = false;
        private static bool bRun2 = false;
        private static string BaseDirectory=AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Entries awaiting an immediate fetch by Run2, including failed ones put back for retry.
        /// </summary>
        private static Queue m_NeedStaticQueue=Queue.Synchronized(new Queue());

		public TopicListStatic()
		{
		}
        /// <summary>
        /// Registers url only once, saving it to url plus .html. A later call with the same url is
        /// ignored, even with a different interval.
        /// </summary>
        public static void Add(string url,int minutes)
        {
            if (!m_StaticHash.ContainsKey(url))
            {
                Log.Info("添加了:"+url);
                StaticObject staticObj = new StaticObject();
                staticObj.Source = url;
                staticObj.Destination=url+".html";
                staticObj.Minutes=minutes;
                // Backdating the last update by minutes+1 makes the entry due on Run's first pass;
                // minutes 30 gives a time 31 minutes ago.
                staticObj.LastUpdateTime=DateTime.Now.AddMinutes(-minutes-1);
                staticObj.IsFinished=false;
                m_StaticHash[url] = staticObj;
                m_StaticList.Add(staticObj);
            }
        }
        /// <summary>
        /// Forces one fetch of url as soon as possible. A new entry gets a 10-minute interval. An
        /// existing entry has its flags reset and is queued again, so GetStaticUrl hands out the
        /// source URL until the new fetch succeeds.
        /// </summary>
        public static void AddStaticOnlyOnce(string url)
        {
            if (!m_StaticHash.ContainsKey(url))
            {
                Log.Info("添加了:"+url);
                StaticObject staticObj = new StaticObject();
                staticObj.Source = url;
                staticObj.Destination=url+".html";
                staticObj.Minutes=10;
                staticObj.LastUpdateTime=DateTime.Now.AddMinutes(-11);
                staticObj.StaticOnlyOnce=true;
                staticObj.IsAtOnceFinished=false;
                staticObj.IsFinished=false;

                m_StaticHash[url] = staticObj;
                m_StaticList.Add(staticObj);
                m_NeedStaticQueue.Enqueue(staticObj);
            }
            else
            {
                StaticObject staticObj=(StaticObject)m_StaticHash[url];
                staticObj.HaveStart=false;
                staticObj.IsFinished=false;
                staticObj.IsAtOnceFinished=false;
                m_StaticHash[url]=staticObj;
                m_NeedStaticQueue.Enqueue(staticObj);
            }
        }
        /// <summary>
        /// Works like the first overload but takes an explicit destination, which must contain '/'
        /// because the fetch loops cut the folder at the last slash.
        /// </summary>
        public static void Add(string url,string destination,int minutes)
        {
            if (!m_StaticHash.ContainsKey(url))
            {
                Log.Info("添加了:"+url);
                StaticObject staticObj = new StaticObject();
                staticObj.Source = url;
                staticObj.Destination=destination;
                staticObj.Minutes=minutes;
                staticObj.LastUpdateTime=DateTime.Now.AddMinutes(-minutes-1);
                staticObj.IsFinished=false;
                m_StaticHash[url] = staticObj;
                m_StaticList.Add(staticObj);
            }
        }

        /// <summary>
        /// A once-only entry whose fetch has finished is served regardless of age. Other finished
        /// entries are served until five intervals after LastUpdateTime, so Minutes 10 keeps the
        /// snapshot for 50 minutes. Unknown or unfinished URLs come back unchanged.
        /// </summary>
        public static string GetStaticUrl(string url)
        {
            if (m_StaticHash.ContainsKey(url))
            {
                StaticObject staticObj=(StaticObject)m_StaticHash[url];
                if(staticObj.StaticOnlyOnce)
                {
                    if(staticObj.IsAtOnceFinished)
                    {
                        if(staticObj.IsFinished)
                        {
                            return staticObj.Destination;
                        }
                    }
                }
                if(staticObj.IsFinished)
                {
                    if(staticObj.LastUpdateTime.AddMinutes(staticObj.Minutes*5)>=DateTime.Now)
                        return staticObj.Destination;
                }
            }
            return url;
        }
		/// <summary>
		/// 启动线程执行插入复制工作
		/// </summary>
        public static void Start()
		{
            Log.Info("开始了staticManager线程");
            m_StaticThread=new Thread(new ThreadStart(Run));
            // Each flag is set before its thread starts, so the loop condition already holds when
            // the thread begins.
            bRun = true;
            m_StaticThread.Start();
            m_StaticThread2=new Thread(new ThreadStart(Run2));
            bRun2=true;
            m_StaticThread2.Start();

		}

        /// <summary>
        /// Takes one queued entry at a time and polls every 5 seconds while the queue is empty.
        /// </summary>
        private static void Run2()
        {
            while (bRun2)
            {
                if (m_NeedStaticQueue.Count == 0)
                {
                    Thread.Sleep(5000);
                    continue;
                }
                else
                {
                    StaticObject staticObj=(StaticObject)m_NeedStaticQueue.Dequeue();

                    // HaveStart marks the entry as in progress; it is set back to false if the
                    // fetch fails.
                    staticObj.HaveStart=true;
                    m_StaticHash[staticObj.Source] = staticObj;

                    try
                    {
                        string url=ConfigurationSettings.AppSettings["Domain"]+staticObj.Source;
                        // Everything before the last '/' of Destination is the folder created
                        // under BaseDirectory; for /topic3/123p2.html it is /topic3.
                        string directory=staticObj.Destination.Substring(0,staticObj.Destination.LastIndexOf("/"));
                        directory=BaseDirectory+directory;
                        Log.Info("2目录为:"+directory);
                        if(!Directory.Exists(directory))
                            Directory.CreateDirectory(directory);
                        Log.Info("2url地址:"+url);
                        Log.Info("2存储地址:"+BaseDirectory+staticObj.Destination);
                        if(HttpUtil.GetHttp(url,BaseDirectory+staticObj.Destination))
                        {
                            // Setting both finished flags lets GetStaticUrl start returning
                            // Destination.
                            staticObj.IsAtOnceFinished=true;
                            staticObj.IsFinished=true;
                            m_StaticHash[staticObj.Source] = staticObj;
                        }
                        else
                        {
                            // A failed fetch is queued again and retried after a 10-second pause,
                            // and continue skips the 1-second pause below. An exception, by
                            // contrast, is only logged, and the entry is not queued again.
                            m_NeedStaticQueue.Enqueue(staticObj);

                            staticObj.HaveStart=false;
                            m_StaticHash[staticObj.Source] = staticObj;
                            Log.Info("run2重新去取:"+staticObj.Source);
                            Thread.Sleep(10000);
                            continue;
                        }
                    }
                    catch(Exception ex)
                    {
                        Log.Info("TopicListStatic:"+staticObj.Source+" "+ex.ToString());
                    }
                    Thread.Sleep(1000);
                }
            }

        }
		/// <summary>
		/// Walks every registered entry one second apart, then pauses 2 seconds before the next
		/// pass. Entries added meanwhile are picked up because Count is read on each iteration.
		/// </summary>
		private static void Run()
		{
            while (bRun)
            {
                for (int i = 0; i < m_StaticList.Count; i++)
                {
                    StaticObject staticObj=(StaticObject)m_StaticList[i];

                    // Checked for each entry so that Stop can end a long pass early.
                    if (!bRun)
                    {
                        break;
                    }
                    // An entry is due once Minutes-5 minutes have passed since its last update.
                    // With Minutes 30 that is 25 minutes after the last fetch, well before
                    // GetStaticUrl would stop serving it.
                    if(staticObj.LastUpdateTime.AddMinutes(staticObj.Minutes-5)<DateTime.Now)
                    {
                        // Clearing IsFinished first makes GetStaticUrl return the source URL while
                        // the fetch runs.
                        staticObj.IsFinished=false;

                        try
                        {
                            string url=ConfigurationSettings.AppSettings["Domain"]+staticObj.Source;
                            string directory=staticObj.Destination.Substring(0,staticObj.Destination.LastIndexOf("/"));
                            directory=BaseDirectory+directory;
                            Log.Info("目录为:"+directory);
                            if(!Directory.Exists(directory))
                                Directory.CreateDirectory(directory);
                            Log.Info("url地址:"+url);
                            Log.Info("存储地址:"+BaseDirectory+staticObj.Destination);
                            if(HttpUtil.GetHttp(url,BaseDirectory+staticObj.Destination))
                            {
                                staticObj.LastUpdateTime=DateTime.Now;
                                staticObj.IsFinished=true;
                                m_StaticHash[staticObj.Source] = staticObj;
                            }
                            else
                            {
                                // On failure LastUpdateTime keeps its old value, so the entry is
                                // due again on the next pass.
                                Thread.Sleep(10000);
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.Info("TopicListStatic:"+staticObj.Source+" "+ex.ToString());
                        }
                    }
                    Thread.Sleep(1000);
                }
                Thread.Sleep(2000);
            }
        }
		/// <summary>
		/// 中止线程执行
		/// </summary>
        public static void Stop()
		{
            // The flags are cleared and the threads get 500 ms to leave their loops before Abort.
            // Stop expects Start to have created both threads.
            bRun = false;
            bRun2=false;
            Log.Info("停止了staticManager线程");
            Thread.Sleep(500);
            m_StaticThread.Abort();
            m_StaticThread2.Abort();
		}
	}
}
