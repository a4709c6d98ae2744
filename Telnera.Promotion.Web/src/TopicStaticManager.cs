/*
 * Queues a one-time static snapshot for every page of a forum topic.
 */
using System;
using Telnera.Promotion.DataManager;

namespace Telnera.Promotion.Web {
    /// <summary>
    /// TopicManager 的摘要说明。
    /// </summary>
    public class TopicStaticManager {
        public TopicStaticManager() {
        }

        public static void AddStaticOnlyOnce(object tid) {

            int topicID=Convert.ToInt32(tid);
            int pageIndex=1;
            int pageSize=10;
            int totalCount=1;
            int pageCount=1;
            // Only pageCount, filled by reference, is used from this call. It starts at 1, and the
            // page size passed is 10.
            BBSPostManager.GetPostsByTopicID(topicID,pageIndex,pageSize,ref pageCount,ref totalCount);
            for(int i=1;i<=pageCount;i++)
            {
                // Topic 123, page 2 gives source /topic/123p2 and destination /topic3/123p2.html,
                // with the folder numbered by topicID%10.
                string staticUrl="/topic/"+Convert.ToString(topicID)+"p"+Convert.ToString(i);
                StaticManager.AddStaticOnlyOnce(staticUrl,"/topic"+Convert.ToString(topicID%10)+"/"+topicID+"p"+Convert.ToString(i)+".html");
            }
        }
    }
}
