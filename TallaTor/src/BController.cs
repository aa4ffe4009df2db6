using System.Framework;
using System.Framework.Http;
using TallaTor.Config;
using TallaTor.Entity;
using TallaTor;


namespace TallaTor
{
    /// <summary>
    /// 通用处理
    /// </summary>
    public class BController
    {

        /// <summary>
        /// 当前用户信息
        /// </summary>
        protected AdminUserInfo PAdminInfo { get; private set; }

        public BController()
        {

        }

        /// <summary>
        /// 执行指令
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public virtual object Exec(string action)
        {
            return null;
        }

        /// <summary>
        /// 验证是否可以登录
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public virtual bool IsAdmin(string action)
        {
            return true;
        }
        /// <summary>
        /// 是否需要登录
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public virtual bool IsMustLogin(string action)
        {
            return true;
        }

        /// <summary>
        /// 输出客户端JSON
        /// </summary>
        /// <param name="status">状态 1.成功 0.失败 </param>
        /// <param name="msg">消息</param>
        /// <returns></returns>
        protected object RJson(int status, string msg = null)
        {
            return new
            {
                State = status,
                Msg = msg
            };
        }

        /// <summary>
        /// 输出客户端JSON
        /// </summary>
        /// <param name="msg">消息</param>
        /// <returns></returns>
        protected object RJson(string msg)
        {
            return new
            {
                State = 0,
                Msg = msg
            };
        }


        /// <summary>
        /// 数据集
        /// </summary>
        /// <param name="value"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected object RJsonT(object value, int count)
        {
            return new
            {
                State = 1,
                data = value,
                count = count
            };
        }

        /// <summary>
        /// 写入管理员信息，当成功登录后，需要保存管理员信息,不保存进数据库
        /// </summary>
        /// <param name="info"></param>
        public void SetAdminInfo(AdminUserInfo info)
        {
            PAdminInfo = info;
        }
    }
}
