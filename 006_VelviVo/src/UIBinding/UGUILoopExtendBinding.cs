using UnityEngine;
using VelviVo;

namespace UIBinding
{
    //loop专用修复  ProtoBind原始方法有bug：当使用loop时若调用至collection置空的情况并不会清空loop引用
    public class UGUILoopExtendBinding : LoopExtendBinding
    {
        
    }
}
