/// <summary>
/// Chooses between load and unload; Preparation_Load is 0, the default value.
/// </summary>
public enum PreparationType
{
    Preparation_Load,
    Preparation_Unload
}
