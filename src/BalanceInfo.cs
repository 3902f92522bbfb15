/*
 * Holds one player's match result: database ID, win flag, tank, and score with its score,
 * experience and coin changes.
 */
using UnityEngine;

public struct BalanceInfo
{
    public ulong dbID;
    public int isWin;
    public int tankID;

    public int score;
    public string name;
    public int level;
    public int deltaScore;
    public int deltaExp;
    public int deltaCoins;
}
