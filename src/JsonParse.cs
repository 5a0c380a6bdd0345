/*
 * Rebuilds, on every call, a map from personality type to its characteristics and suitable
 * occupations, read from the Resources text asset Json/Personalit.
 */
using System.Collections.Generic;
using UnityEngine;

public class JsonParse
{
    public static Dictionary<string, string[]> ParseAttributeJson()
    {
        Dictionary<string, string[]> AddAttributesDict = new Dictionary<string, string[]>();
        //读取文件，找到路径并创建一个Json列表，
        List<JSONObject> vs = new JSONObject(Resources.Load<TextAsset>("Json/Personalit").text).list;
        for (int i = 0; i < vs.Count; i++)
        {           
            // Each entry needs type, Characteristics and occupation keys. A repeated type makes
            // Add throw, and every type PersonalityTest can return, such as INTJ, must appear here
            // or the caller's lookup throws.
            string type = vs[i]["type"].str;  
            string features = vs[i]["Characteristics"].str;
            string occupation = vs[i]["occupation"].str;
            string[] datas = new string[] { features, occupation };
            AddAttributesDict.Add(type, datas);
        }
        return AddAttributesDict;
    }
}
