/*
 * Asset holding a server address; GetServerAddress loads the asset named PhotonServerCfg and
 * returns its address, or null when none is loaded.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhotonServerCfg.asset", menuName = "PhotonServerCfg", order = 2100)]
public class PhotonServerCfg : ScriptableObject
{
    public static string GetServerAddress()
    {
        var cfg = Loader.ScriptableConfigLoader<PhotonServerCfg>("PhotonServerCfg");
        return cfg == null ? null : cfg.ServerAddress;
    }

    public string ServerAddress = "192.168.0.222";
}
