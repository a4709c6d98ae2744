/*
 * Carries the outcome of a save as a success flag plus an optional failure reason, each read and
 * set independently.
 */
namespace Telnera.Com.Entity
{
    /// <summary>
    /// 保存结果集
    /// </summary>
    public class SaveResult
    {
        /// <summary>
        /// Starts true, so a fresh result reports success until a caller sets it false.
        /// </summary>
        private bool m_Success = true;
        /// <summary>
        /// Stays null unless assigned; setting Success does not change it.
        /// </summary>
        private string m_FailureReason = null;

        /// <summary>
        /// 是否保存成功
        /// </summary>
        public bool Success
        {
            get
            {
                return m_Success;
            }
            set
            {
                m_Success = value;
            }
        }
        /// <summary>
        /// 失败原因
        /// </summary>
        public string FailureReason
        {
            get
            {
                return m_FailureReason;
            }
            set
            {
                m_FailureReason = value;
            }
        }
    }
}
