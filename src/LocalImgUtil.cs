/*
 * Keeps a single table of key to text for the current language, read from the Resources file
 * "Local/img_" plus the language. Each line has the form key=value. The table is filled once, when
 * the static Instance is created: it uses GlobalConfig's language, or zh_CN if there is no config
 * yet. getText finds the text for a key and fills in placeholders with string.Format. A missing
 * key or missing file gives an empty string and a log entry, not an exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class LocalImgUtil
{
    Dictionary<string, string> localizationDic;

    private LocalImgUtil()
    {
        localizationDic = new Dictionary<string, string>();
        if (GlobalConfig.instance == null)
            SwitchLocal(LanguageType.zh_CN);
        else
            SwitchLocal(GlobalConfig.instance.Language);
    }
    /// <summary>
    /// Created when the class is first used, so GlobalConfig must exist by then for its language to
    /// be chosen.
    /// </summary>
    public static readonly LocalImgUtil Instance = new LocalImgUtil();

    /// <summary>
    /// Reloads the zh_CN table, whatever language is configured.
    /// </summary>
    public void Init()
    {
        SwitchLocal(LanguageType.zh_CN);
    }
    void SwitchLocal(LanguageType country)
    {
        string path = "Local/img_" + country;
        TextAsset file = Resources.Load(path) as TextAsset;
        if (file == null)
        {
            // The table stays as it was (empty at first), so lookups log and give empty strings.
            UnityEngine.Debug.LogError(path + " is not exist");
            return;
        }
        localizationDic = new Dictionary<string, string>();
        // Splitting on both \n and \r with RemoveEmptyEntries handles both LF and CRLF files and
        // skips blank lines.
        string[] lines = file.text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            if (string.IsNullOrEmpty(line))
                continue;
            // The limit of 2 splits only at the first '=', so "a=b=c" gives key "a" and value
            // "b=c". A line with no '=' is logged and skipped.
            string[] keyValue = line.Split(new char[] { '=' }, 2);
            if (keyValue == null || keyValue.Length != 2)
            {
                UnityEngine.Debug.LogError(line + "  is error");
                continue;
            }
            string key = keyValue[0].Trim();
            string value = keyValue[1].TrimStart().TrimEnd();


            // When a key appears twice, the first value is kept and later ones are logged.
            if (localizationDic.ContainsKey(key))
            {
                UnityEngine.Debug.LogError(key + "  has  echo key ");
                continue;
            }
            // A literal backslash followed by n in the file becomes a real line break.
            value = value.Replace("\\n", "\n");
            localizationDic.Add(key, value);
        }
    }

    private string GetString(string key)
    {
        if (localizationDic == null)
        {

            throw new Exception("locale language manager can not find file!!!");

        }
        foreach (KeyValuePair<string, string> pair in localizationDic)
        {
            if (pair.Key.Equals(key))
                return pair.Value;
        }
        UnityEngine.Debug.LogError(key + " not exsit");
        return string.Empty;
    }

    private string GetString(string key, params object[] args)
    {

        if (string.IsNullOrEmpty(key))
        {

            UnityEngine.Debug.LogWarning(" The key is null");

            return string.Empty;

        }
        string format = GetString(key);
        if (string.IsNullOrEmpty(format))
        {
            UnityEngine.Debug.LogWarning(key + " is not exist ");
            return string.Empty;
        }
        // Called with no extra arguments, params passes an empty array rather than null, so the
        // text still goes through string.Format. Any braces in it must then be valid placeholders
        // or escaped.
        if (args == null)
            return format;
        return string.Format(format, args);

    }

    public static string getText(string key, params object[] args)
    {
        return Instance.GetString(key, args);
    }
}
