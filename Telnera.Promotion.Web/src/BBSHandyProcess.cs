/*
 * Static helpers that read fields of a forum post row: they pick the name to show for the poster,
 * and they decide whether a topic counts as recommended from its clicks, age, replies and image.
 */
using System;
using System.Data;

namespace Telnera.Promotion.Web {
    /// <summary>
    /// 论坛辅助操作方法
    /// </summary>
    public class BBSHandyProcess {
        public BBSHandyProcess() {
        }
        /// <summary>
        /// 获得帖子发表者
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static string GetPosterName(DataRow dr) {
            // A null or empty poster column falls back to userName, so the row must carry both
            // columns.
            if (dr["poster"] == System.DBNull.Value || dr["poster"].ToString() == "") return (dr["userName"].ToString());
            else return (dr["poster"].ToString());
        }
        /// <summary>
        /// 判断帖子是否为推荐主题
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static bool IsStrongTopic(DataRow dr) {
            DateTime insertTime=Convert.ToDateTime(dr["insertTime"]);
            // Clicks count only while the topic is young. A topic with 150 clicks posted three
            // hours ago fails here, yet it still qualifies through more than 8 replies or a
            // non-empty imagePath.
            if(Convert.ToInt32(dr["clickNum"])>100)
            {
                if(DateTime.Now.AddHours(-2)<insertTime)
                    return true;
            }
            if(Convert.ToInt32(dr["replyNum"])>8)
                return true;
            if(dr["imagePath"]!=System.DBNull.Value && dr["imagePath"].ToString()!="")
                return true;
            return false;
        }

    }
}
