/*
 * Downloads one file on a background thread with resume support, then moves it into place. Start
 * raises the connection limit and calls DownloadStart, which stores URL, paths and suffixes in
 * fields, creates both folders and calls CheckFile. CheckFile skips the download if the finished
 * file exists; otherwise DownFile starts a thread running DownThread.Down, which appends to any
 * partial temp file through an HTTP Range request and then renames it.
 */
using UnityEngine;
using System.IO;
using System.Threading;
using System.Net;
using System;

public class wishDownload : MonoBehaviour
{

    string strUrl = "http://dlsw.baidu.com/sw-search-sp/soft/ca/13442/Thunder_dl_7.9.42.5050.1449557123.exe";

    //下载地址
    private string wish_DownLoadURL;

    //下载文件保存地址
    private string wish_Temporarypath;
    //下载完成后移动的地址 
    private string wish_Installpath;
    //下载文件名
    private string wish_FileName;
    //下载中的后缀
    private string wish_Temporarysuffix;
    //下载好的后缀
    private string wish_Filesuffix;
    //线程
    private Thread wish_Thread;
    // Use this for initialization
    void Start()
    {

        // Raises the per-host limit on concurrent HttpWebRequest connections before any request is
        // made.
        ServicePointManager.DefaultConnectionLimit = 512;
        // Temp and install folders are both Application.dataPath here, so poda.temp becomes
        // poda.exe in the same folder.
        DownloadStart(strUrl, "poda", Application.dataPath, Application.dataPath, ".temp", ".exe");
        Debug.Log(Application.dataPath);
    }

    /// <summary>
    /// 根据URL和文件名无后缀名字开始下载
    /// </summary>
    /// <param name="URL"></param>
    /// <param name="FileName"></param>
    public void DownloadStart(string URL, string FileName, string Temporarypath, string Installpath, string Temporarysuffix, string Filesuffix)
    {
        wish_DownLoadURL = URL;
        wish_FileName = FileName;
        wish_Temporarypath = Temporarypath;
        wish_Installpath = Installpath;
        wish_Temporarysuffix = Temporarysuffix;
        wish_Filesuffix = Filesuffix;

        CheckFolder(wish_Temporarypath);
        CheckFolder(wish_Installpath);
        CheckFile(wish_FileName, URL);
    }



    /// <summary>
    /// 检查文件夹如果没有则创建
    /// </summary>
    /// <param name="path"></param>
    private void CheckFolder(string path)
    {

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }


    /// <summary>
    /// 检查文件是否存在
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="url"></param>
    public void CheckFile(string fileName, string url)
    {
        // Paths are joined with '/'; if the finished file exists nothing is downloaded, and the
        // temp file is not looked at here.
        if (File.Exists(wish_Installpath + "/" + fileName + wish_Filesuffix))
        {
        }
        else
        {
            DownFile(fileName, url);
        }
    }

    /// <summary>
    /// 下载
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="url"></param>
    private void DownFile(string fileName, string url)
    {
        // The first argument is the bare name plus temp suffix, the second the full temp path,
        // which Down reads, resumes and renames.
        DownThread wish_DownThread = new DownThread(fileName + wish_Temporarysuffix, wish_Temporarypath + "/" + fileName + wish_Temporarysuffix, url, wish_Filesuffix, wish_Temporarysuffix, wish_Temporarypath, wish_Installpath);

        wish_Thread = new Thread(new ThreadStart(wish_DownThread.Down));

        // The thread is not waited on, so DownloadStart returns before the download ends.
        wish_Thread.Start();
    }



    /// <summary>
    /// Holds one download's settings so Down can run on a worker thread without reading the
    /// component's fields.
    /// </summary>
    class DownThread
    {
        string name;
        string url;
        string fileName;
        long DownloadByte;
        string Filesuffix;
        string Temporarysuffix;
        string Temporarypath;
        string Installpath;
        public DownThread(string fileName, string name, string url, string Filesuffix, string Temporarysuffix, string Temporarypath, string Installpath)
        {
            this.fileName = fileName;
            this.name = name;
            this.url = url;
            this.Filesuffix = Filesuffix;
            this.Temporarysuffix = Temporarysuffix;
            this.Temporarypath = Temporarypath;
            this.Installpath = Installpath;
        }

        public void Down()
        {
            DownloadByte = 0L;
            long startposition = 0;
            //open the file
            FileStream localfile;
            // An existing temp file is a partial download: OpenWrite starts at position 0, so
            // seeking Length from Current moves to its end.
            if (File.Exists(name))
            {
                localfile = File.OpenWrite(name);
                startposition = localfile.Length;
                localfile.Seek(startposition, SeekOrigin.Current);    //移动文件流中的当前指针
            }
            else
            {
                localfile = new FileStream(name, FileMode.Create);
                startposition = 0;
            }
            Stream stram = null;
            try
            {
                //设置下载文件的路径
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Only a partial file asks for the rest; with 5000 bytes on disk the request
                // starts at offset 5000.
                if (startposition > 0)
                {
                    request.AddRange(startposition);   //设置Range值,与上面的创建文件流配合，达到断点续传
                }

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // Any status other than 206 Partial Content means the whole file is coming, so
                // earlier partial bytes are cut off.
                if (response.StatusCode != HttpStatusCode.PartialContent)
                {
                    localfile.SetLength(0);   //服务器不支持断点续传时返回整个文件，从头写
                }
                stram = response.GetResponseStream();
                byte[] by = new byte[1024 * 8];
                int ienghth = 0;
                ienghth = stram.Read(by, 0, 1024 * 8);
                //开始下载
                while (ienghth > 0)
                {
                    localfile.Write(by, 0, ienghth);
                    ienghth = stram.Read(by, 0, 1024 * 8);
                }

                //下载完成后改成下载好的文件名
                string strnewFileName = name.Substring(0, name.LastIndexOf("."));
                strnewFileName += Filesuffix;
                strnewFileName = strnewFileName.Replace(Temporarypath, Installpath);

                // Both streams close before the move, so the rename does not meet the temp file
                // still held open here.
                localfile.Close();
                stram.Close();

                if (File.Exists(name))
                {
                    Debug.Log(name);
                    Debug.Log(strnewFileName);
                    try
                    {
                        File.Move(name, strnewFileName);
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(ex.ToString());
                        // The rethrow reaches the outer catch, which logs it again and leaves the
                        // temp file where it is.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {

                //异常处理
                Debug.Log(ex.ToString());
                // On failure the file is closed with the bytes written so far, which a later run
                // resumes from.
                localfile.Close();
                if (stram != null)
                {
                    stram.Close();
                }
            }
        }
    }
}
