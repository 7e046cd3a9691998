/*
 * Fetches a remote text config at startup, stores its key,value records in public static fields,
 * and may then download a replacement file into the persistent data folder. TongBu parses records
 * in order and acts only when it reaches the dllurl record, so BanBenHao and dllSize must come
 * before it. WangLuo32 writes the download to a temporary copy, checks its length against dllSize,
 * and only then replaces the local file. downOK, downNO and dllSizeOK report the outcome to
 * anything that reads these statics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GameManagement;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class YxMod : MonoBehaviour
{
    public static bool KeYong = false; //可用
    /// <summary>
    /// Stays 0 when no BanBenHao record is parsed, which differs from BanBenHao and so triggers a
    /// download when dllurl arrives.
    /// </summary>
    public static float newBanBenHao = 0.0f; //核心程序最新版本号
    public static float BanBenHao = 3.0f; //当前本地版本号
    public static bool QiangZhiGengXin = false; //强制更新
    /// <summary>
    /// Compared by exact byte length; 0 when no dllSize record is parsed, so any non-empty download
    /// then fails the check.
    /// </summary>
    public static long dllSize = 0; // 核心程序的大小
    public static string dllurl = ""; //更新地址
    public static string iniurl = "http://update.example/meh.ini"; //同步地址
    public static bool downOK = false; //下载完成
    public static bool downNO = false; //下载失败
    public static bool dllSizeOK = false; //本地下载的文档与云文件大小一样

    void Start()
    {
        StartCoroutine(TongBu());
    }

    IEnumerator TongBu()
    {
        string path = iniurl;
        using var www = UnityWebRequest.Get(path);

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Coe0点击率同步错误：" + www.error);
        }
        else
        {
            Debug.Log("24561点击率同步");
            // Only CRLF pairs are stripped, so records must be separated by semicolons rather than
            // bare line breaks.
            string text = www.downloadHandler.text.Replace("\r\n", "");
            // Example: "KeYong,1;BanBenHao,3.1;" gives two records, and the trailing empty entry
            // is dropped.
            string[] lines = text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] data = lines[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (data[0] == "KeYong")
                {
                    int XYKeYong = 0;
                    // Any integer above zero enables it, so "2" gives true and "0" gives false; an
                    // unparsable value keeps the previous setting.
                    if (Int32.TryParse(data[1], out XYKeYong))
                    {
                        KeYong = XYKeYong > 0;
                    }
                }
                else if (data[0] == "BanBenHao")
                {
                    float XYBanBenHao = 0;
                    // Invariant culture makes "3.1" parse with a dot whatever the device locale.
                    if (float.TryParse(data[1], NumberStyles.Float, CultureInfo.InvariantCulture, out XYBanBenHao))
                    {
                        newBanBenHao = XYBanBenHao;
                    }
                }
                else if (data[0] == "QiangZhiGengXin")
                {
                    int XYQZGX = 0;
                    if (Int32.TryParse(data[1], out XYQZGX))
                    {
                        QiangZhiGengXin = XYQZGX > 0;
                    }
                }
                else if (data[0] == "dllSize")
                {
                    long XYdllSize = 0;
                    if (Int64.TryParse(data[1], out XYdllSize))
                    {
                        dllSize = XYdllSize;
                    }
                }
                else if (data[0] == "dllurl")
                {
                    dllurl = data[1];
                    // Any difference triggers a download, whether the remote version is newer or
                    // older. If dllurl came before BanBenHao, the comparison would be 0 against
                    // 3.0 and would download.
                    if (newBanBenHao != BanBenHao)
                    {
                        Debug.Log("该更新核心版本啦");
                        StartCoroutine(WangLuo32());
                    }
                    else if (File.Exists(Application.persistentDataPath + "/024.dll") && new FileInfo(Application.persistentDataPath + "/024.dll").Length == dllSize)
                    {
                        dllSizeOK = true;
                    }
                }
            }
        }
    }

    IEnumerator WangLuo32()
    {
        string path = dllurl;
        using (var www = UnityWebRequest.Get(path))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                downNO = true;
                Debug.Log("核心数据更新错误：");
            }
            else
            {
                // The separate clone path leaves the current file intact until the size check
                // passes.
                string filepathClone = Application.persistentDataPath + "/024Clone.dll";
                File.WriteAllBytes(filepathClone, www.downloadHandler.data);
                FileInfo fileInfo = new FileInfo(filepathClone);
                if (fileInfo.Length == dllSize)
                {
                    downOK = true;
                    string filepath = Application.persistentDataPath + "/024.dll";
                    if (File.Exists(filepath))
                    {
                        // File.Move throws if the destination exists, so the old file is removed
                        // first.
                        File.Delete(filepath);
                    }
                    File.Move(filepathClone, filepath);
                    Debug.Log("核心数据更新成功");
                }
                else
                {
                    downNO = true;
                    // The mismatched copy is deleted so a failed download leaves no partial file
                    // behind.
                    if (File.Exists(filepathClone))
                    {
                        File.Delete(filepathClone);
                    }
                    Debug.Log("核心数据下载失败"+fileInfo.Length+"/"+dllSize);
                }
            }
        }
    }
}
