/*
 * Downloads a URL into a local folder, local application data by default, replacing any file with
 * the same name.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Windows;

namespace NoticeShared
{
    internal class Utility
	{
		public readonly static string AppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

		public static string SingleDownload(string url, string path = null)
		{
			try
			{
				// The file name is the URL's last segment, so .../icons/a.png gives a.png.
				var localFileName = Path.GetFileName(url);
				var targetPath = Path.Combine(path ?? AppDataDir, localFileName);

				if (File.Exists(targetPath))
				{
					// The old file is deleted first, so FileMode.Append starts on an empty file.
					File.Delete(targetPath);
				}

				//创建本地文件写入流
				Stream stream = new FileStream(targetPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

				HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
				//向服务器请求，获得服务器的回应数据流
				HttpWebResponse response = request.GetResponse() as HttpWebResponse;
				Stream ns = response.GetResponseStream();
				byte[] nbytes = new byte[1024];
				int nReadSize = 0;
				int readLen = ns.Read(nbytes, 0, nbytes.Length);
				while (readLen > 0)
				{
					nReadSize += readLen;
					stream.Write(nbytes, 0, readLen);
					readLen = ns.Read(nbytes, 0, nbytes.Length);
				}
				stream.Close();
				ns.Close();
				// Returns only the file name, not the full path; any exception returns null
				// instead.
				return localFileName;
			}
			catch (Exception ex)
			{
				return null;
			}
		}
	}
}
