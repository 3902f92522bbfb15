/*
 * Keeps a single localization table of key to text, read from "Local/" plus the language, and a
 * second table from "Local/MsgDict" that maps numeric message ids to localization keys. Both come
 * from key=value lines and are filled when the static Instance is created: the language table
 * first, then the message table. getText finds a key and formats it with string.Format.
 * transformMsg goes from an id through the message table to a key, and then to its text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class LocalUtil
{
    Dictionary<string, string> localizationDic;
    // 特殊消息中消息类型转换
    Dictionary<string, string> msgTransfomDict;

    private LocalUtil()
    {
        localizationDic = new Dictionary<string, string>();
        if (GlobalConfig.instance == null)
            SwitchLocal(LanguageType.zh_CN);
        else
            SwitchLocal(GlobalConfig.instance.Language);

        loadMsgDict();
    }
    /// <summary>
    /// Created on first use of the class, so the language is whatever GlobalConfig reports at that
    /// moment, or zh_CN if there is no config yet.
    /// </summary>
    public static readonly LocalUtil Instance = new LocalUtil();

    /// <summary>
    /// Reloads the zh_CN table, whatever language is configured.
    /// </summary>
    public void Init()
    {
        SwitchLocal(LanguageType.zh_CN);
    }
    void SwitchLocal(LanguageType country)
    {
        string path = "Local/" + country;
        TextAsset file = Resources.Load(path) as TextAsset;
        if (file == null)
        {
            // The table stays as it was (empty at first), so lookups log and give empty strings.
            UnityEngine.Debug.LogError(path + " is not exist");
            return;
        }
        localizationDic = new Dictionary<string, string>();
        // Splitting on both \n and \r with RemoveEmptyEntries handles LF and CRLF files and drops
        // blank lines.
        string[] lines = file.text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            if (string.IsNullOrEmpty(line))
                continue;
            // The limit of 2 splits only at the first '=', so "k=a=b" gives key "k" and value
            // "a=b". A line with no '=' is logged and skipped.
            string[] keyValue = line.Split(new char[] { '=' }, 2);
            if (keyValue == null || keyValue.Length != 2)
            {
                UnityEngine.Debug.LogError(line + "  is error");
                continue;
            }
            string key = keyValue[0].Trim();
            string value = keyValue[1].TrimStart().TrimEnd();


            // When a key appears twice, the first value is kept and the repeat is logged.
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
        // A key that is not found is logged and gives an empty string, which callers treat as
        // missing.
        foreach(KeyValuePair<string,string> pair in localizationDic)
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
        if(string.IsNullOrEmpty(format))
        {
            UnityEngine.Debug.LogWarning(key + " is not exist ");
            return string.Empty;
        }
        // With no extra arguments, params passes an empty array rather than null, so the text
        // still goes through string.Format. Any braces in it must then be valid placeholders or
        // escaped.
        if (args == null)
            return format;
        return string.Format(format, args);
        
    }

    public static string getText(string key, params object[] args)
    
    {
        return Instance.GetString(key, args);
    }

    /// <summary>
    /// Reads the file with the same rules as SwitchLocal: split at the first '=', keep the first of
    /// any repeated key, and turn a literal backslash followed by n into a line break.
    /// </summary>
    private void loadMsgDict()
    {
        string path = "Local/MsgDict";
        TextAsset file = Resources.Load(path) as TextAsset;
        if (file == null)
        {
            // msgTransfomDict stays null, so getTransfomKey reports the missing file when it is used.
            UnityEngine.Debug.LogError(path + " is not exist");
            return;
        }
        msgTransfomDict = new Dictionary<string, string>();
        string[] lines = file.text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            if (string.IsNullOrEmpty(line))
                continue;
            string[] keyValue = line.Split(new char[] { '=' }, 2);
            if (keyValue == null || keyValue.Length != 2)
            {
                UnityEngine.Debug.LogError("parse " +path +" is error, in " + line);
                continue;
            }
            string key = keyValue[0].Trim();
            if (msgTransfomDict.ContainsKey(key))
            {
                UnityEngine.Debug.LogError("parse " + path + " is error repeat key, key = " +key );
                continue;
            }
            string value = keyValue[1].TrimStart().TrimEnd();
            msgTransfomDict.Add(key, value.Replace("\\n", "\n"));
        }
    }

    private string getTransfomKey(string key)
    {
        // Reached only when the MsgDict file was not found at startup. Then every transformMsg
        // call throws.
        if (msgTransfomDict == null)
        {
            throw new Exception("locale language manager can not find file!!!");
        }

        // An id with no entry gives an empty string rather than an error.
        if (msgTransfomDict.ContainsKey(key))
            return msgTransfomDict[key];

        return string.Empty;
    }

    public static string transformMsg(uint ikey)
    {
        // The numeric id is looked up by its decimal text. For example, 1001 is looked up as
        // "1001", and its mapped key is then looked up in the language table.
        string key = Instance.getTransfomKey(ikey.ToString());
        if (key == string.Empty)
        {
            return string.Empty;
        }

        // string.Empty is passed as the one format argument, so a {0} in the text turns into
        // nothing.
        return Instance.GetString(key, string.Empty);
    }
}
