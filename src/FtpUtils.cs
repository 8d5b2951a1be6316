/*
 * Performs the FTP traffic through FtpWebRequest, using a host and credentials read from
 * appSettings. It checks the connection, lists a directory, and parses Unix-style LIST lines into
 * FileStruct entries while attaching thumbnail entries to earlier files. It downloads with resume
 * from a local byte offset and deletes remote files or directories. Listing and connection errors
 * become an empty result or false, and delete errors are shown in a message box.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace YCAssistant
{
    public class FtpUtils
    {
        /// <summary>
        /// Read once when the class is first used; later changes to the configuration need a
        /// restart.
        /// </summary>
        public static string _ftp = ConfigurationManager.AppSettings["ftp"];
        public static string _userName = ConfigurationManager.AppSettings["userName"];
        public static string _passWord = ConfigurationManager.AppSettings["passWord"];

        /// <summary>
        /// Sends NLST to the server root, and any exception, including authentication failure,
        /// returns false.
        /// </summary>
        public static bool CheckFtp()
        {
            bool connected = true;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + _ftp);
                request.Credentials = new NetworkCredential(_userName, _passWord);
                request.Method = "NLST";
                request.GetResponse().Close();
            }
            catch
            {
                connected = false;
            }
            return connected;
        }

        public static ObservableCollection<FileStruct> GotoRootDir()
        {
            return GetFileList("disk0/part00");
        }

        /// <summary>
        /// Any failure in the request or in parsing returns an empty collection, since files is
        /// replaced only after parsing completes. The same URI becomes the prefix of each entry's
        /// Path.
        /// </summary>
        public static ObservableCollection<FileStruct> GetFileList(string srcpath)
        {
            ObservableCollection<FileStruct> files = new ObservableCollection<FileStruct>();
            WebResponse response = null;
            string ftpuri = string.Format("ftp://{0}:{1}@{2}/{3}", _userName, _passWord, _ftp, srcpath);
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpuri);
                request.UseBinary = true;
                request.Credentials = new NetworkCredential(_userName, _passWord);
                request.Method = "LIST";
                response = request.GetResponse();
                files = ListFilesAndDirectories((FtpWebResponse)response, ftpuri);
                response.Close();
            }
            catch
            {
                if (response != null)
                {
                    response.Close();
                }
            }
            return files;
        }

        /// <summary>
        /// Skips the first line and the final split element, which is empty when the listing ends
        /// with a newline. Path is set before the "." and ".." check, but those entries are dropped
        /// anyway.
        /// </summary>
        public static ObservableCollection<FileStruct> ListFilesAndDirectories(FtpWebResponse Response, string ftpuri)
        {
            string content = new StreamReader(Response.GetResponseStream(), Encoding.Default, true).ReadToEnd();
            ObservableCollection<FileStruct> files = new ObservableCollection<FileStruct>();
            string[] lines = content.Split('\n');
            for (int i = 1; i < lines.Length - 1; i++)
            {
                FileStruct file = PaseFileStructFromString(lines[i]);
                file.Path = ftpuri + "/" + file.Name;
                if (file.Name == "." || file.Name == "..")
                {
                    continue;
                }
                // Directories are always kept, and any other name containing the letter t is
                // treated as a thumbnail.
                if (file.IsDirectory)
                {
                    files.Add(file);
                }
                else if (file.Name.Contains("t"))
                {
                    //缩略图，挂到对应的文件上
                    string baseName = file.Name.Replace("rt", "");
                    // For example, "rt0001.jpg" becomes "0001.jpg", then "0001". It attaches to
                    // the first entry already in files whose name contains "0001", so a thumbnail
                    // listed before its file is not attached.
                    baseName = baseName.Replace("t", "");
                    baseName = baseName.Replace(".jpg", "");
                    baseName = baseName.Replace(".avi", "");
                    baseName = baseName.Replace(".mp4", "");
                    foreach (FileStruct item in files)
                    {
                        if (item.Name.Contains(baseName))
                        {
                            item.ThumbNail = file;
                            break;
                        }
                    }
                }
                else
                {
                    files.Add(file);
                }
            }
            return files;
        }

        /// <summary>
        /// Expects a Unix-style LIST line. A leading 'd' marks a directory, and Substring(11) drops
        /// the ten-character permission field plus a space. The three cuts remove the link count,
        /// owner and group. For example, "-rw-r--r-- 1 a b 2048 M D T clip one.mp4" gives size
        /// 2048, CreateTime "M D T" and Name "clip one.mp4". Runs of spaces inside a name collapse
        /// to one.
        /// </summary>
        private static FileStruct PaseFileStructFromString(string Record)
        {
            FileStruct file = new FileStruct();
            string processstr = Record.Trim();
            file.IsDirectory = processstr[0] == 'd';
            processstr = processstr.Substring(11).Trim();
            _cutSubstringFromStringWithTrim(ref processstr, ' ', 0);
            _cutSubstringFromStringWithTrim(ref processstr, ' ', 0);
            _cutSubstringFromStringWithTrim(ref processstr, ' ', 0);
            string[] parts = processstr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            file.fileSize = long.Parse(parts[0]);
            file.CreateTime = parts[1] + " " + parts[2] + " " + parts[3];
            for (int i = 4; i < parts.Length; i++)
            {
                file.Name += parts[i];
                if (i < parts.Length - 1)
                {
                    file.Name += " ";
                }
            }
            file.IsVideo = file.Name.Contains("avi") || file.Name.Contains("mp4");
            file.ISVisibility = file.IsVideo ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            return file;
        }

        /// <summary>
        /// Returns the text before the first c at or after startIndex and leaves the trimmed
        /// remainder in s.
        /// </summary>
        private static string _cutSubstringFromStringWithTrim(ref string s, char c, int startIndex)
        {
            int pos = s.IndexOf(c, startIndex);
            string result = s.Substring(0, pos);
            s = s.Substring(pos).Trim();
            return result;
        }

        /// <summary>
        /// Resumes at offset size, the existing local length, by appending to the local file and
        /// setting ContentOffset on the RETR request. SIZE supplies totalBytes for progress. Each
        /// 2048-byte chunk is written and then reported through a synchronous Dispatcher.Invoke.
        /// The loop ends at end of stream or when cancellation is pending, and both paths return
        /// true, leaving any partial file for the next resume. Any exception returns false.
        /// </summary>
        public static bool FtpBrokenDownload(DownLoadStruct f, string localFileName, long size, Action<long, long> updateProgress = null)
        {
            Stream ftpStream = null;
            FtpWebResponse response = null;
            FileStream outputStream = null;
            try
            {
                outputStream = new FileStream(localFileName, FileMode.Append);
                Uri uri = new Uri(f.FileStruct.Path);
                FtpWebRequest sizeRequest = (FtpWebRequest)WebRequest.Create(uri);
                sizeRequest.UseBinary = true;
                sizeRequest.ContentOffset = size;
                FtpWebRequest downRequest = (FtpWebRequest)WebRequest.Create(uri);
                downRequest.UseBinary = true;
                downRequest.KeepAlive = false;
                downRequest.ContentOffset = size;
                sizeRequest.Credentials = new NetworkCredential(_userName, _passWord);
                downRequest.Credentials = new NetworkCredential(_userName, _passWord);
                sizeRequest.Method = "SIZE";
                FtpWebResponse sizeResponse = (FtpWebResponse)sizeRequest.GetResponse();
                long totalBytes = sizeResponse.ContentLength;
                sizeResponse.Close();
                downRequest.Method = "RETR";
                response = (FtpWebResponse)downRequest.GetResponse();
                ftpStream = response.GetResponseStream();
                if (updateProgress != null)
                {
                    // This first report runs on the calling worker thread, unlike the per-chunk
                    // reports, and shows the resume point, for example 4000 of 10000 as 40%.
                    updateProgress(totalBytes, size);
                }
                long totalDownloadedByte = size;
                int bufferSize = 2048;
                byte[] buffer = new byte[bufferSize];
                int readCount = ftpStream.Read(buffer, 0, bufferSize);
                while (readCount > 0 && !f._backgroundWorker.CancellationPending)
                {
                    totalDownloadedByte = readCount + totalDownloadedByte;
                    outputStream.Write(buffer, 0, readCount);
                    if (updateProgress != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() =>
                        {
                            updateProgress(totalBytes, totalDownloadedByte);
                        }));
                    }
                    readCount = ftpStream.Read(buffer, 0, bufferSize);
                }
                ftpStream.Close();
                outputStream.Close();
                response.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (ftpStream != null)
                {
                    ftpStream.Close();
                }
                if (outputStream != null)
                {
                    outputStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// Returns the local file length, or 0 when the file is missing or cannot be opened.
        /// DownLoadStruct uses it as the resume offset.
        /// </summary>
        public static long ReaderFile(string path)
        {
            long length = 0;
            try
            {
                if (File.Exists(path))
                {
                    FileStream fs = new FileStream(path, FileMode.Open);
                    length = fs.Length;
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception)
            {
                length = 0;
            }
            return length;
        }

        /// <summary>
        /// Errors are shown in a message box and not rethrown, so callers cannot tell whether the
        /// delete succeeded.
        /// </summary>
        public static void DeleteFile(string ftpPath)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(ftpPath));
                request.Method = "DELE";
                request.UseBinary = true;
                request.Credentials = new NetworkCredential(_userName, _passWord);
                request.GetResponse().Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sends RMD, and like DeleteFile it shows errors in a message box rather than rethrowing
        /// them.
        /// </summary>
        public static void DeleteDirectory(string ftpPath)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(ftpPath));
                request.Credentials = new NetworkCredential(_userName, _passWord);
                request.Method = "RMD";
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                new StreamReader(stream).Close();
                stream.Close();
                response.Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
