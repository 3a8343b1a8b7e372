<%@ WebHandler Language="C#" Class="Upload" %>
using System;
using System.Web;
using DALMERO.Utility;
using DALMERO.Utility.ValueObject;

/// <summary>
/// 上传文件：表单的 file 与 module
/// </summary>
public class Upload : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        HttpPostedFile file = context.Request.Files["file"];
        string code = FileStorage.FileValidate(file, 1, "jpg|png|txt");
        if (code != "200")
        {
            context.Response.Write(code);
            return;
        }
        ModuleNames module = (ModuleNames)Enum.Parse(typeof(ModuleNames), context.Request.Form["module"]);
        WSUserInfo pUserInfo = new WSUserInfo { SchoolID = Guid.NewGuid(), PersonID = Guid.NewGuid() };
        context.Response.Write(FileStorage.GetFileURL(pUserInfo, FileStorage.SaveFile(pUserInfo, module, file)));
    }
}
