/*
 * Per-user data carried through the application. FileStorage reads the inherited SchoolID and
 * PersonID from it to build storage paths. The properties declared here are plain get/set values
 * with no checks.
 */
using System;
using DALMERO.Infrastructure.Utility.App;

namespace DALMERO.Utility
{
    public class WSUserInfo : BasicUserInfo
    {
        public string CompanyLogoUrl { get; set; }

        /// <summary>
        /// 公司代码
        /// </summary>
        public string CompanyCode { get; set; }

        /// <summary>
        /// 公司
        /// </summary>
        public string CompanyName { get; set; }

        public string UserName { set; get; }

        /// <summary>
        /// 用户使用语言
        /// </summary>
        public string Language { set; get; }

        public Guid OrgID { get; set; }

        public string PersonTypeKey { get; set; }

        public object PersionFuncRights { get; set; }

        public string PersonName { get; set; }
        public string Behavior { get; set; }
    }
}
