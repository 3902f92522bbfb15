/// <summary>
/// Language codes stored as a byte: zh_CN is 0 and en_US is 1.
/// </summary>
public enum LanguageType : byte
{
    zh_CN = 0,
    en_US = 1
};
