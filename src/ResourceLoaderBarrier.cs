/*
 * Keeps waiting coroutines suspended until count is back to zero. ResourceLoader adds one to it
 * per in-flight load.
 */
using UnityEngine;

public class ResourceLoaderBarrier : CustomYieldInstruction
{
    public int count = 0;

    public override bool keepWaiting
    {
        get
        {
            return count != 0;
        }
    }
}
