using System;

namespace DALMERO.Infrastructure.Utility.App
{
    /// <summary>
    /// 用户基本信息
    /// </summary>
    public class BasicUserInfo
    {
        /// <summary>
        /// 学校ID
        /// </summary>
        public Guid SchoolID { get; set; }

        /// <summary>
        /// 人员ID
        /// </summary>
        public Guid PersonID { get; set; }
    }
}
