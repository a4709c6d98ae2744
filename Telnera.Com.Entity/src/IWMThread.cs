namespace Telnera.Com.Entity
{
    /// <summary>
    /// WMThread扩展接口
    /// </summary>
    public interface IWMThread
    {
        /// <summary>
        /// 初始化
        /// </summary>
        void Init();
        /// <summary>
        /// 启动
        /// </summary>
        void Start();
        /// <summary>
        /// 停止
        /// </summary>
        void Stop();
        /// <summary>
        /// 释放资源
        /// </summary>
        void Finalize();
    }
}
