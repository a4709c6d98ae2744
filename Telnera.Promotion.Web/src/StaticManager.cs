/*
 * Renders dynamic pages to static files in the background. Callers register a source URL and a
 * destination path; the entry goes into m_StaticHash and onto a queue. The thread launched by
 * Start fetches Domain plus the source over HTTP and writes the result under the application base
 * directory. GetStaticUrl returns the static path only once that write has finished, else the
 * original URL. Start loads staticlist.txt before starting the thread, and Stop ends the thread
 * and saves finished entries back to that file.
 */
using System;
using System.Collections;
using System.IO;
using Telnera.Com.Log;
using Telnera.Promotion.Common;
using Telnera.Com.Net;
using System.Threading;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// StaticManager 的摘要说明。
	/// </summary>
	/// 
	public class StaticManager
	{
		/// <summary>
		/// Maps source URL to StaticObject and is shared by request threads and the worker thread;
		/// the Add methods lock its SyncRoot so the check and the insert happen together.
		/// </summary>
		private static Hashtable m_StaticHash = Hashtable.Synchronized(new Hashtable());
		private static bool bRun = false;
		private static string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
		public StaticManager()
		{
		}

		/// <summary>
		/// Unlike Add, an already known URL whose last render has finished is queued again for a
		/// fresh render; one still pending is left as is.
		/// </summary>
		public static void AddStaticOnlyOnce(string url,string destination)
		{
			lock(m_StaticHash.SyncRoot)
			if(!m_StaticHash.ContainsKey(url))
			{
				Log.Info("添加了:"+url);
				StaticObject staticObj = new StaticObject();
				staticObj.Source = url;
				staticObj.Destination = destination;
				staticObj.IsFinished = false;
				m_StaticHash[url] = staticObj;
				StaticObjectManager.NewStaticObject(url,destination);
				m_NeedStaticQueue.Enqueue(staticObj);
			}
			else
			{
				StaticObject staticObj = (StaticObject)m_StaticHash[url];
				if(staticObj.IsFinished)
				{
					staticObj.IsFinished = false;
					m_StaticHash[url] = staticObj;
					m_NeedStaticQueue.Enqueue(staticObj);
				}
			}
			
		}

		public static void Add(string url,string destination)
		{
			// A URL already in the table is ignored, finished or not.
			lock(m_StaticHash.SyncRoot)
			if(!m_StaticHash.ContainsKey(url))
			{
				Log.Info("添加了:"+url);
				StaticObject staticObj = new StaticObject();
				staticObj.Source = url;
				staticObj.Destination = destination;
				staticObj.IsFinished = false;
				m_StaticHash[url] = staticObj;
				StaticObjectManager.NewStaticObject(url,destination);
				m_NeedStaticQueue.Enqueue(staticObj);
			}
		}

		/// <param name="staticCount">2表示需要二次静态</param>
		public static void Add(string url,string destination,int staticCount)
		{
			lock(m_StaticHash.SyncRoot)
			if(!m_StaticHash.ContainsKey(url))
			{
				Log.Info("添加了:"+url);
				StaticObject staticObj = new StaticObject();
				staticObj.Source = url;
				staticObj.Destination = destination;
				staticObj.IsFinished = false;
				// A count of 2 sends the object through the second queue once more after its first
				// successful write.
				staticObj.StaticCount = staticCount;
				m_StaticHash[url] = staticObj;
				StaticObjectManager.NewStaticObject(url,destination);
				m_NeedStaticQueue.Enqueue(staticObj);
			}
		}


		public static string GetStaticUrl(string url)
		{
			if(m_StaticHash.ContainsKey(url))
			{
				StaticObject staticObj = (StaticObject)m_StaticHash[url];
				if(staticObj.IsFinished)
					return staticObj.Destination;
				else
					return url;
			}
			else
			{
				return url;
			}
		}


    
    
    //下面是静态化管理//

		public static void Start()
		{
			Telnera.Com.Log.Log.Info("开始了staticManager线程");
			Read();
			m_StaticThread = new Thread(new ThreadStart(Run));
			bRun = true;
			m_StaticThread.Start();
     
		}
		private static Thread m_StaticThread;
		private static Queue m_NeedStaticQueue = Queue.Synchronized(new Queue()); 
		/// <summary>
		/// 用作二次静态
		/// </summary>
		private static Queue m_NeedStaticQueue2 = Queue.Synchronized(new Queue()); 
		private static void Run()
		{
			while(bRun)
			{
				
				StaticObject staticObj;
				
				// On each pass the first queue is read before the second-pass queue; with both
				// empty the thread sleeps two seconds and polls again.
				if(m_NeedStaticQueue.Count > 0)
					staticObj = (StaticObject)m_NeedStaticQueue.Dequeue();
				else if(m_NeedStaticQueue2.Count > 0)
					staticObj = (StaticObject)m_NeedStaticQueue2.Dequeue();
				else
				{
					System.Threading.Thread.Sleep(2000);
					continue;
				}
				try
				{
					string url = System.Configuration.ConfigurationSettings.AppSettings["Domain"]+staticObj.Source;
					// The folder is everything before the last '/', e.g. "/topicStatic/12/1.html"
					// gives "/topicStatic/12".
					string directory = staticObj.Destination.Substring(0,staticObj.Destination.LastIndexOf("/"));
					directory = BaseDirectory+directory;
					if(!System.IO.Directory.Exists(directory))
						System.IO.Directory.CreateDirectory(directory);
					Log.Info("2url地址:"+url);
					Log.Info("2存储地址:"+BaseDirectory+staticObj.Destination);
					staticObj.IsFinished = false;
					m_StaticHash[staticObj.Source] = staticObj;
					string destination = BaseDirectory+staticObj.Destination;
					string result = HttpUtil.GetHttp(url);
					// A response under 200 characters counts as a failed fetch: the object goes
					// back on the first queue and no file is written.
					if(result.Length < 200)
						m_NeedStaticQueue.Enqueue(staticObj);
					else
					{
						using(StreamWriter sw = new StreamWriter(destination,false, System.Text.Encoding.Default))
							sw.Write(result);
						staticObj.IsFinished = true;
						// A two-pass object drops to count 1 and waits on the second queue for one
						// more fetch and write.
						if(staticObj.StaticCount==2)
						{
							staticObj.StaticCount--;
							m_NeedStaticQueue2.Enqueue(staticObj);
						}
						m_StaticHash[staticObj.Source] = staticObj;
					}
				}
				catch(Exception ex)
				{
					Log.Info("StaticManager:"+staticObj.Source+" "+ex.ToString());
					// Any exception from the fetch or the write requeues the object on the first
					// queue for another try.
					m_NeedStaticQueue.Enqueue(staticObj);
				}
				System.Threading.Thread.Sleep(2000);
			}
		}

		/// <summary>
		/// Each line is source, tab, destination. Lines without exactly two nonblank fields are
		/// skipped, and loaded entries count as finished single-pass objects.
		/// </summary>
		private static void Read()
		{
			string directory = BaseDirectory + "/topicStatic";
			string path = directory +"/staticlist.txt";
			if(File.Exists(path))
			{
				StreamReader sr = new StreamReader(path, System.Text.Encoding.Default);
				sr.BaseStream.Seek(0, SeekOrigin.Begin);
    
				while(sr.Peek() > -1)
				{
					string line = sr.ReadLine();
					string[] fields = line.Split('\t');
					if(fields.Length==2 && fields[0].Trim()!="" && fields[1].Trim()!="")
					{
						StaticObject staticObj = new StaticObject();
						staticObj.Source = fields[0];
						staticObj.Destination = fields[1];
						staticObj.IsFinished = true;
						staticObj.StaticCount = 1;
						m_StaticHash[staticObj.Source] = staticObj;
						
					}
				}
				sr.Close();
			}
       
		}

		private static void Save()
		{
			string directory = BaseDirectory + "/topicStatic";
			if(!Directory.Exists(directory))
				Directory.CreateDirectory(directory);

			string path = directory +"/staticlist.txt";
			StreamWriter sw = new StreamWriter(path,false, System.Text.Encoding.Default);
      
			foreach(StaticObject staticObj in m_StaticHash.Values)
			{         
				// Pending entries, and entries whose StaticCount is not 1, are left out of the
				// file.
				if(staticObj.IsFinished && staticObj.StaticCount==1)
					sw.WriteLine(staticObj.Source+"\t"+staticObj.Destination);
			}
			sw.Close();
		}

		public static void Stop()
		{
			bRun = false;
			Telnera.Com.Log.Log.Info("停止了staticManager线程");
			// Clearing bRun stops the loop at its next check; the short wait and Abort end a
			// thread still sleeping or fetching before Save writes the table.
			System.Threading.Thread.Sleep(500);
			m_StaticThread.Abort();
			Save();
			TopicListStatic.Stop();
		}

	}
}
