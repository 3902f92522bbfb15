/*
 * Holds a tank's level with its attributes in attrDict, keyed by int, and a tankAttr string.
 */
using System.Collections.Generic;


public struct TankAttrInfo
{
    public int tankID;
    public int tankLevel;
    public Dictionary<int, float> attrDict;
    public string tankAttr;
}
