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
		private static Hashtable m_StaticHash = Hashtable.Synchronized(new Hashtable());
		private static bool bRun = false;
		private static string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
		public StaticManager()
		{
		}

		public static void AddStaticOnlyOnce(string url,string destination)
		{
			lock(m_StaticHash.SyncRoot)
			if(!m_StaticHash.ContainsKey(url))
			{
				Log.Info("添加了:"+url);
				StaticObject s = new StaticObject();
				s.Source = url;
				s.Destination = destination;
				s.IsFinished = false;
				m_StaticHash[url] = s;
				StaticObjectManager.NewStaticObject(url,destination);
				m_NeedStaticQueue.Enqueue(s);
			}
			else
			{
				StaticObject s = (StaticObject)m_StaticHash[url];
				if(s.IsFinished)
				{
					s.IsFinished = false;
					m_StaticHash[url] = s;
					m_NeedStaticQueue.Enqueue(s);
				}
			}
			
		}

		public static void Add(string url,string destination)
		{
			lock(m_StaticHash.SyncRoot)
			if(!m_StaticHash.ContainsKey(url))
			{
				Log.Info("添加了:"+url);
				StaticObject s = new StaticObject();
				s.Source = url;
				s.Destination = destination;
				s.IsFinished = false;
				m_StaticHash[url] = s;
				StaticObjectManager.NewStaticObject(url,destination);
				m_NeedStaticQueue.Enqueue(s);
			}
		}

		/// <param name="staticCount">2表示需要二次静态</param>
		public static void Add(string url,string destination,int staticCount)
		{
			lock(m_StaticHash.SyncRoot)
			if(!m_StaticHash.ContainsKey(url))
			{
				Log.Info("添加了:"+url);
				StaticObject s = new StaticObject();
				s.Source = url;
				s.Destination = destination;
				s.IsFinished = false;
				s.StaticCount = staticCount;
				m_StaticHash[url] = s;
				StaticObjectManager.NewStaticObject(url,destination);
				m_NeedStaticQueue.Enqueue(s);
			}
		}


		public static string GetStaticUrl(string url)
		{
			if(m_StaticHash.ContainsKey(url))
			{
				StaticObject s = (StaticObject)m_StaticHash[url];
				if(s.IsFinished)
					return s.Destination;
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
				
				StaticObject s;
				
				if(m_NeedStaticQueue.Count > 0)
					s = (StaticObject)m_NeedStaticQueue.Dequeue();
				else if(m_NeedStaticQueue2.Count > 0)
					s = (StaticObject)m_NeedStaticQueue2.Dequeue();
				else
				{
					System.Threading.Thread.Sleep(2000);
					continue;
				}
				try
				{
					string url = System.Configuration.ConfigurationSettings.AppSettings["Domain"]+s.Source;
					string directory = s.Destination.Substring(0,s.Destination.LastIndexOf("/"));
					directory = BaseDirectory+directory;
					if(!System.IO.Directory.Exists(directory))
						System.IO.Directory.CreateDirectory(directory);
					Log.Info("2url地址:"+url);
					Log.Info("2存储地址:"+BaseDirectory+s.Destination);
					s.IsFinished = false;
					m_StaticHash[s.Source] = s;
					string destination = BaseDirectory+s.Destination;
					string result = HttpUtil.GetHttp(url);
					if(result.Length < 200)
						m_NeedStaticQueue.Enqueue(s);
					else
					{
						using(StreamWriter sw = new StreamWriter(destination,false, System.Text.Encoding.Default))
							sw.Write(result);
						s.IsFinished = true;
						if(s.StaticCount==2)
						{
							s.StaticCount--;
							m_NeedStaticQueue2.Enqueue(s);
						}
						m_StaticHash[s.Source] = s;
					}
				}
				catch(Exception ex)
				{
					Log.Info("StaticManager:"+s.Source+" "+ex.ToString());
					m_NeedStaticQueue.Enqueue(s);
				}
				System.Threading.Thread.Sleep(2000);
			}
		}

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
						StaticObject s = new StaticObject();
						s.Source = fields[0];
						s.Destination = fields[1];
						s.IsFinished = true;
						s.StaticCount = 1;
						m_StaticHash[s.Source] = s;
						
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
      
			foreach(StaticObject s in m_StaticHash.Values)
			{         
				if(s.IsFinished && s.StaticCount==1)
					sw.WriteLine(s.Source+"\t"+s.Destination);
			}
			sw.Close();
		}

		public static void Stop()
		{
			bRun = false;
			Telnera.Com.Log.Log.Info("停止了staticManager线程");
			System.Threading.Thread.Sleep(500);
			m_StaticThread.Abort();
			Save();
			TopicListStatic.Stop();
		}

	}
}
