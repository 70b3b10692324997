using System;
using System.IO;
using System.Net;

namespace Lorsafen.Utils
{
    /// <summary>
    /// Sends files to an FTP server.
    /// </summary>
    public static class FtpHelper
    {
        /// <summary>
        /// Uploads one local file (STOR, binary, passive mode) to ftpAddress + "/" + its file name.
        /// A null userName means an anonymous login.
        /// </summary>
        /// <exception cref="WebException">The server refused the login or the transfer.</exception>
        /// <exception cref="IOException">The local file cannot be read.</exception>
        public static void UploadFile(string ftpAddress, string localFile, string userName, string password)
        {
            byte[] content = File.ReadAllBytes(localFile);
            string target = ftpAddress.TrimEnd('/') + "/" + Path.GetFileName(localFile);

            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(target);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.UseBinary = true;
            request.UsePassive = true;
            request.KeepAlive = false;
            if (userName != null)
                request.Credentials = new NetworkCredential(userName, password ?? string.Empty);
            request.ContentLength = content.Length;

            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(content, 0, content.Length);
            }

            // GetResponse throws a WebException when the server reports a failed transfer.
            using (request.GetResponse())
            {
            }
        }
    }
}
