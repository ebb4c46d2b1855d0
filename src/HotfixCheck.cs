/*
 * Round-trips a small object through LitJson and reports to caller delegates: TestAction
 * serializes a testclass with i set to 2222, parses the text back, passes the JSON to callback,
 * then 1 and 2 to callback2.
 */
using ETModel;
using System;
using UnityEngine;
using ETHotfix;
using LitJson;
using static ETHotfix.LoginHelper;

public class HotfixCheck
{
    public class testclass
    {
        public int i = 1;
    }

    public static void Log()
    {
    }

    public static async void TestAction(string s,string s2,Action<int,int> callback2, Action<string> callback)
    {
        testclass testclass1 = new testclass()
        {
            i = 2222
        };
        string Json=JsonMapper.ToJson(testclass1);
      
        JsonMapper.ToObject<testclass>(Json);

        callback(Json.ToString());
        int a = 1, b = 2;
        callback2(a, b);
    }

   
}
