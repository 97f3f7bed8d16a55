/*
 * Readable and writable scale and position vectors for an item.
 */
using UnityEngine;

namespace VelviVo
{
    public interface IAreaMpItem
    {
        // 设置缩放大小
        Vector3 Scale { get; set; }


        // 设置大图标位置
        Vector3 Postion { get; set; }
    }
}
