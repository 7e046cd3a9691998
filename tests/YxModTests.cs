/*
 * Drives YxMod end to end against a local HttpListener that serves an in-memory table of paths and
 * logs each path requested, then checks the static fields YxMod set and the files left in a
 * temporary data folder. Those fields are static, so the constructor resets them for every test.
 * Each test fills the table before creating the component, whose Start the stub runs at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// 每个测试像示例那样启动模组，对着 127.0.0.1 上的 HttpListener
public class YxModTests : IDisposable
{
    readonly HttpListener fuwu = new HttpListener();
    readonly Dictionary<string, string> wenjian = new Dictionary<string, string>(); //没有或 null 的答 404
    readonly List<string> qingqiu = new List<string>(); //收到的请求
    readonly string dizhi = "http://127.0.0.1:18024/"; //测试自己的端口

    public YxModTests()
    {
        fuwu.Prefixes.Add(dizhi);
        fuwu.Start();
        // Serves requests one at a time on a background thread. The path without its leading slash
        // is logged, then looked up: a missing key or null value gives 404 with an empty body, and
        // anything else gives 200 with its UTF-8 bytes.
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext c = fuwu.GetContext();
                string ming = c.Request.Url.AbsolutePath.TrimStart('/');
                qingqiu.Add(ming);
                string neirong;
                wenjian.TryGetValue(ming, out neirong);
                c.Response.StatusCode = neirong == null ? 404 : 200;
                c.Response.Close(Encoding.UTF8.GetBytes(neirong ?? ""), false);
            }
        });
        // A fresh random folder per test keeps one test's core file out of the next, and the
        // stub's getter creates it on first read.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        YxMod.iniurl = dizhi + "meh.ini";
        YxMod.KeYong = YxMod.QiangZhiGengXin = YxMod.downOK = YxMod.downNO = YxMod.dllSizeOK = false;
        YxMod.newBanBenHao = YxMod.dllSize = 0;
        YxMod.dllurl = "";
    }

    public void Dispose()
    {
        fuwu.Stop();
        Directory.Delete(Application.persistentDataPath, true);
    }

    string HeXin(string ming)
    {
        return Path.Combine(Application.persistentDataPath, ming);
    }

    [Fact]
    public void XinBanBen_DuQuanBuSheZhi_XiaZaiHeXin()
    {
        // Entries are name,value pairs ended by semicolons. dllSize 5 equals the five UTF-8 bytes
        // of "hexin" served next, and the asserts require the download to succeed.
        wenjian["meh.ini"] = "KeYong,1;BanBenHao,3.1;QiangZhiGengXin,1;dllSize,5;dllurl," + dizhi + "024.dll;";
        wenjian["024.dll"] = "hexin";
        new GameObject().AddComponent<YxMod>();
        Assert.True(YxMod.KeYong);
        Assert.Equal(3.1f, YxMod.newBanBenHao);
        Assert.True(YxMod.QiangZhiGengXin);
        Assert.Equal(5, YxMod.dllSize);
        Assert.Equal(dizhi + "024.dll", YxMod.dllurl);
        Assert.True(YxMod.downOK);
        Assert.Equal("hexin", File.ReadAllText(HeXin("024.dll")));
    }

    [Fact]
    public void TongBanBen_BenDiDaXiaoYiYang_BuXiaZai()
    {
        // This uses a culture whose decimal separator is a comma, while the ini writes 3.0 with a
        // dot. The local "jiude" is five bytes, matching dllSize 5, and 024.dll must never be
        // requested.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        wenjian["meh.ini"] = "BanBenHao,3.0;dllSize,5;dllurl," + dizhi + "024.dll;";
        wenjian["024.dll"] = "xinde";
        File.WriteAllText(HeXin("024.dll"), "jiude");
        new GameObject().AddComponent<YxMod>();
        Assert.True(YxMod.dllSizeOK);
        Assert.False(YxMod.downOK);
        Assert.DoesNotContain("024.dll", qingqiu);
    }

    // 大小不对，或者核心答 404：下载失败，不留文件
    [Theory]
    [InlineData("hexin", 9)]
    [InlineData(null, 5)]
    public void XiaZaiShiBai_BuLiuWenJian(string hexin, long daxiao)
    {
        // Case one serves five bytes against a dllSize of 9; case two leaves the core unserved, so
        // it gets 404.
        wenjian["meh.ini"] = "BanBenHao,3.1;dllSize," + daxiao + ";dllurl," + dizhi + "024.dll;";
        wenjian["024.dll"] = hexin;
        new GameObject().AddComponent<YxMod>();
        Assert.True(YxMod.downNO);
        Assert.False(YxMod.downOK);
        Assert.False(File.Exists(HeXin("024.dll")));
        Assert.False(File.Exists(HeXin("024Clone.dll")));
    }

    // ini 答 404，或者值解析不了：设置保持原样
    [Theory]
    [InlineData(null)]
    [InlineData("KeYong,x;BanBenHao,y;QiangZhiGengXin,z;dllSize,w;")]
    public void TongBuShiBai_SheZhiBuBian(string ini)
    {
        wenjian["meh.ini"] = ini;
        // These presets differ from the constructor's reset values, so unchanged fields show the
        // failed read left them alone.
        YxMod.KeYong = true;
        YxMod.newBanBenHao = 2.0f;
        YxMod.QiangZhiGengXin = true;
        YxMod.dllSize = 7;
        new GameObject().AddComponent<YxMod>();
        Assert.True(YxMod.KeYong);
        Assert.Equal(2.0f, YxMod.newBanBenHao);
        Assert.True(YxMod.QiangZhiGengXin);
        Assert.Equal(7, YxMod.dllSize);
        Assert.Contains("meh.ini", qingqiu);
    }
}
