/*
 * Shared helpers for the game: length-capped logging, a seeded pseudo-random generator that logs
 * every draw, parsing of comma-separated config strings into LitJson arrays or maps,
 * coroutine-based delayed calls, and lookup of display names and descriptions from a type id. The
 * random helpers share static seed and counter state, so RandomSeed should run before a sequence
 * of RandomRange calls that must repeat. The string "-1" serves as an empty marker in the JSON
 * helpers and IsValidJsonString.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public class GameUtils
{
    private const long k_random_IA = 16087;
    private const long k_random_M = 2147483647;
    private static long s_random_seed = 7788;
    private static int s_randomIndex = 0;

    public static bool EnableLog { get; set; }
    public static bool EnableLogError { get; set; }

    public static void Log(string str)
    {
        if (EnableLog)
        {
            // Messages longer than 81920 characters are cut to that length before logging.
            if (str.Length <= 1024 * 80)
            {
                Debug.Log(str);
            }
            else
            {
                Debug.Log(str.Substring(0, 1024 * 80));
            }
        }
    }

    public static void LogError(string str)
    {
        if (EnableLogError)
        {
            Debug.LogError(str);
        }
    }

    /// <summary>
    /// A seed of zero or less keeps the current seed, yet the draw counter still restarts at zero.
    /// </summary>
    public static void RandomSeed(long seed)
    {
        if (seed > 0)
        {
            s_random_seed = seed;
        }
        s_randomIndex = 0;
    }

    /// <summary>
    /// Each call multiplies the seed by k_random_IA modulo k_random_M, so the seed stays below 2^31
    /// and fits the int cast; from the default seed 7788 the next seed is 125285556, and with min
    /// 0, max 100 the result is 56. max must exceed min, as an equal pair divides by zero.
    /// </summary>
    public static int RandomRange(string reason, int min = 0, int max = 100)
    {
        s_random_seed = s_random_seed * k_random_IA % k_random_M;

        int v = min + (int)s_random_seed % (max - min);
        Log(string.Format("random {0}, reason={1}, value={2}", s_randomIndex, reason, v));
        // The counter only numbers draws in the log, letting two runs be compared draw by draw.
        s_randomIndex++;

        return v;
    }

    public static JsonData GetArrayJsonData<T>(JsonData data)
    {
        return GetArrayJsonData<T>((string)data);
    }

    /// <summary>
    /// "-1" yields a string-valued JsonData; otherwise "1,2,3" with T int becomes [1,2,3]. A T
    /// other than int, double or string adds nothing.
    /// </summary>
    public static JsonData GetArrayJsonData<T>(string str)
    {
        JsonData jsData = new JsonData();
        if (str == "-1")
        {
            jsData = str;
        }
        else
        {
            string[] strArr = str.Split(',');
            for (int i = 0, count = strArr.Length; i < count; i++)
            {
                Type type = typeof(T);
                if (type == typeof(int))
                {
                    jsData.Add(int.Parse(strArr[i]));
                }
                else if (type == typeof(double))
                {
                    jsData.Add(double.Parse(strArr[i]));
                }
                else if (type == typeof(string))
                {
                    jsData.Add(strArr[i]);
                }
            }
        }

        return jsData;
    }

    public static JsonData GetDictJsonData<T>(JsonData data)
    {
        return GetDictJsonData<T>((string)data);
    }

    /// <summary>
    /// Each comma-separated entry must hold a colon: with T int, "a:1,b:2" becomes {"a":1,"b":2},
    /// and a repeated key keeps its last value.
    /// </summary>
    public static JsonData GetDictJsonData<T>(string str)
    {
        JsonData jsData = new JsonData();
        if (str == "-1")
        {
            jsData = str;
        }
        else
        {
            string[] strArr = str.Split(',');
            for (int i = 0, count = strArr.Length; i < count; i++)
            {
                string[] tempArr = strArr[i].Split(':');
                Type type = typeof(T);
                if (type == typeof(int))
                {
                    jsData[tempArr[0]] = int.Parse(tempArr[1]);
                }
                else if (type == typeof(double))
                {
                    jsData[tempArr[0]] = double.Parse(tempArr[1]);
                }
                else if (type == typeof(string))
                {
                    jsData[tempArr[0]] = tempArr[1];
                }
            }
        }

        return jsData;
    }

    public static bool IsValidJsonString(JsonData data)
    {
        return data.IsString && (string)data != "-1";
    }

    private static IEnumerator DelayedFunc(float delaySeconds, CommonFunction func,
        JsonData parameters)
    {
        yield return new WaitForSeconds(delaySeconds);
        func(parameters);
    }

    public delegate void CommonFunction(JsonData data);

    /// <summary>
    /// The wait runs as a coroutine on Britero.Engine.Instance, so that instance must exist and
    /// stay active until func runs; func receives parameters as given, possibly null.
    /// </summary>
    public static void DelayCall(float delaySeconds, CommonFunction func,
        JsonData parameters = null)
    {
        Britero.Engine.Instance.StartCoroutine(DelayedFunc(delaySeconds, func, parameters));
    }

    /// <summary>
    /// The type code is every character but the last four, so "50012" gives type 5.
    /// </summary>
    public static string GetNameByTypeId(string typeId)
    {
        int type = int.Parse(typeId.Substring(0, typeId.Length - 4));

        if (type == (int)DataMgr.Instance.TypeData["fighter_material"])
        {
            // The text key drops only the first character of typeId, so "50012" looks up
            // "name_0012".
            string key = typeId.Substring(1, typeId.Length - 1);
            return TextData.Instance["name_" + key] + TextData.Instance["material"];
        }

        if (type == (int)DataMgr.Instance.TypeData["missile_fragment"]
                  || type == (int)DataMgr.Instance.TypeData["equipment_armor_fragment"])
        {
            JsonData data = DataMgr.Instance.FragmentType;
            JsonData info = data[typeId];
            string key = (string)info["id_missile"];
            // The name combines the missile's name, the fragment label and the part number.
            return TextData.Instance["name_" + key] + TextData.Instance["fragment"] + (int)info["part"];
        }

        if (type == (int)DataMgr.Instance.TypeData["item"])
        {
            Item item = Item.MakeDummyItem(typeId);
            int server = (int)item.StaticData["server"];
            // Only items whose server field is 1 take their title from static data; others fall
            // through to the text table.
            if (server == 1)
            {
                return (string)item.StaticData["title"];
            }
        }

        return TextData.Instance["name_" + typeId];
    }

    public static string GetDescriptionByTypeId(string typeId)
    {
        int type = int.Parse(typeId.Substring(0, typeId.Length - 4));

        if (type == (int)DataMgr.Instance.TypeData["item"])
        {
            Item item = Item.MakeDummyItem(typeId);
            int server = (int)item.StaticData["server"];
            if (server == 1)
            {
                return (string)item.StaticData["desc"];
            }
        }

        return TextData.Instance["desc_" + typeId];
    }

    public static string GetPartnershipCooperName(JsonData partnership)
    {
        string partnershipId = (string)partnership["id"];
        return GameUtils.GetNameByTypeId(partnershipId);
    }
}
