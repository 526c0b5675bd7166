/*
 * Creates the manager singletons on Awake, including the debug manager only when the build enables
 * the debug menu.
 */
using UnityEngine;

/// <summary>
/// オブジェクトが破棄されないよう呼ぶクラス
/// </summary>
public class DontDestroyLoader : MonoBehaviour
{

    void Awake()
    {
        if (BuildInfo.IsEnableDebugMenu)
        {
            DebugManager.CreateInstance();
        }
        ResourceManager.CreateInstance();
        SoundManager.CreateInstance();
        FrameCaptureManager.CreateInstance();
    }
}
