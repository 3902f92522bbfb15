/*
 * Keeps waiting coroutines suspended while updating is true. ResourceLoader yields on it before
 * loading any bundle.
 */
using UnityEngine;
/// 资源更新阶段的提示分隔点。
public class ResourceUpdateBarrier : CustomYieldInstruction
{
    public bool updating = false;

    public override bool keepWaiting
    {
        get
         {
             return updating;
        }
    }
}
