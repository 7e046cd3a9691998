// 示例：扮演加载本模组的游戏，只做游戏的那部分
using UnityEngine;

public class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            YxMod.iniurl = args[0];
        }
        // The stub's AddComponent runs Start to its end, so the values logged next already hold
        // its results.
        new GameObject().AddComponent<YxMod>();
        Debug.Log("KeYong=" + YxMod.KeYong + " newBanBenHao=" + YxMod.newBanBenHao + " QiangZhiGengXin=" + YxMod.QiangZhiGengXin
            + " dllSize=" + YxMod.dllSize + " downOK=" + YxMod.downOK + " downNO=" + YxMod.downNO + " dllSizeOK=" + YxMod.dllSizeOK);
    }
}
