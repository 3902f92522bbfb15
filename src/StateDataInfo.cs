/*
 * Describes a state: its ID, its name, an element map from int keys to lists of doubles, and its
 * effect display settings.
 */
using System.Collections.Generic;


public struct StateDataInfo
{
    public int stateID;
    public string   stateName;            
    public Dictionary<int, List<double>> element;
    public int stateEffectRota;
    public string   stateEffect;
    public string   stateEffectImp;

    public float effectDuration;
    public int playType;  //0:1次性 1：一直播放
}
