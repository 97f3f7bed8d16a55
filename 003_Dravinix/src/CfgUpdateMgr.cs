/*
 * Exposes a fixed basic-config version code of 1 as a read-only static property.
 */
using UnityEngine;

public static class CfgUpdateMgr
{
    public static int BasicCfgVersionCode { get; } = 1;
}
