/*
 * Wraps a Java singleton fetched once in the static constructor, forwarding init, sign-in, sign-in
 * status and player-id queries to it on Android, while on other platforms each method returns
 * early, with false or null where it has a result.
 */
using UnityEngine;

public static class PGSPlugin {
    private static AndroidJavaObject _plugin;
    
    static PGSPlugin() {
        if( Application.platform != RuntimePlatform.Android ) {
            return;
        }
        // If the class lookup or its instance call throws, the exception is swallowed and _plugin
        // stays null.
        try {
            using (var pluginClass = new AndroidJavaClass( "com.volvapps.pgs.PlayGameService" )) {
                _plugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
            }
        } catch( System.Exception ) {
        }
    }
    
    public static void Init( string managerName ) {
        if( Application.platform != RuntimePlatform.Android ) {
            return;
        }
        _plugin.Call( "init", managerName );
    }
    
    public static void SignIn() {
        if( Application.platform != RuntimePlatform.Android ) {
            return;
        }
        _plugin.Call( "signIn" );
    }

    public static bool IsSignedIn() {
        if( Application.platform != RuntimePlatform.Android ) {
            return false;
        }
        // A failed static lookup leaves _plugin null, so this reports not signed in instead of
        // calling through.
        if( _plugin == null ) {
            return false;
        }
        return _plugin.Call<bool>( "isSignedIn" );
    }
    
    public static string getPlayerId() {
        if( Application.platform != RuntimePlatform.Android ) {
            return null;
        }
        if( _plugin == null ) {
            return null;
        }
        return _plugin.Call<string>( "getPlayerId" );
    }
}
