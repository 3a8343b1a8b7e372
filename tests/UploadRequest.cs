/*
 * Simulates a POST to Upload.ashx carrying one multipart part named "file", so System.Web builds a
 * real HttpPostedFile from it. The content type, length and preloaded body overrides together make
 * the whole body available.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace DALMERO.Utility.Tests
{
    /// <summary>
    /// 上传一个文件 "file" 的 multipart 请求，System.Web 由此生成 HttpPostedFile
    /// </summary>
    public class UploadRequest : SimpleWorkerRequest
    {
        private const string Boundary = "----dalmero";

        private readonly byte[] body;

        public UploadRequest(string fileName, string content) : base("/", AppDomain.CurrentDomain.BaseDirectory, "Upload.ashx", "", new StringWriter())
        {
            // The closing boundary ends with "--", which marks the end of the multipart body.
            body = Encoding.UTF8.GetBytes("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName
                + "\"\r\nContent-Type: application/octet-stream\r\n\r\n" + content + "\r\n--" + Boundary + "--\r\n");
        }

        public static HttpPostedFile Post(string fileName, string content)
        {
            // The key "file" matches the name in the part's Content-Disposition.
            return new HttpContext(new UploadRequest(fileName, content)).Request.Files["file"];
        }

        public override string GetHttpVerbName()
        {
            return "POST";
        }

        public override string GetKnownRequestHeader(int index)
        {
            if (index == HeaderContentType)
            {
                return "multipart/form-data; boundary=" + Boundary;
            }
            // The length is counted in UTF-8 bytes, matching the body that is served.
            return index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return body;
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            // Reporting the body as fully preloaded means System.Web never asks for more bytes.
            return true;
        }
    }
}
