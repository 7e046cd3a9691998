// 替身：Unity 引擎与加载本模组的游戏，只有 src/YxMod.cs 调用的成员
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace GameManagement { }
namespace UnityEngine.SceneManagement { }
namespace UnityEngine.UI { }

namespace UnityEngine
{
    public class MonoBehaviour
    {
        // 协程一直跑到结束
        public void StartCoroutine(IEnumerator routine)
        {
            // This runs the routine to its end at once and ignores what it yields, whereas Unity
            // resumes a coroutine across frames.
            while (routine.MoveNext()) { }
        }
    }

    public class GameObject
    {
        // 像引擎那样创建组件并调用它的 Start
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T zujian = new T();
            // This calls the private Start inside AddComponent, whereas Unity calls Start later,
            // before the component's first Update.
            typeof(T).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(zujian, null);
            return zujian;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        static string lujing = Path.Combine(Path.GetTempPath(), "YxMod");

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(lujing); return lujing; }
            // Unity's persistentDataPath has no setter; this one lets tests point it elsewhere.
            set { lujing = value; }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient kehuduan = new HttpClient();
        string url;
        public bool isNetworkError; //没有应答
        public bool isHttpError; //应答是错误状态
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri };
        }

        // 真的用 HttpClient 取回这个地址
        public object SendWebRequest()
        {
            try
            {
                using (HttpResponseMessage yingda = kehuduan.GetAsync(url).GetAwaiter().GetResult())
                {
                    downloadHandler.data = yingda.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    isHttpError = !yingda.IsSuccessStatusCode;
                    if (isHttpError)
                    {
                        error = (int)yingda.StatusCode + " " + yingda.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return null;
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public byte[] data;

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }
}
