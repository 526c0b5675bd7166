/*
 * Wraps a Java class through Unity's AndroidJavaClass so that static methods can initialize, load,
 * play and release sounds. The class handle is static and is created once, by the first instance's
 * Awake. Before that, every static call does nothing and AndroidSoundLoad returns -1.
 */
using UnityEngine;

/// <summary>
/// ライブ演出SE再生クラス
/// </summary>
public class LibSoundPoolManager : MonoBehaviour
{	
	static private bool isInit;

	static private AndroidJavaClass androidSoundManager = null;

	//シーン開始直後にamgrをロード
	void Awake()
	{
		if(androidSoundManager == null)
		{
			androidSoundManager = new AndroidJavaClass ("com.ssdd.libsoundpool.SoundPoolClass");
		}

	}

	//Android用SMパッケージの初期化
	public static void AndroidSoundInit()
	{
		if(androidSoundManager != null)
		{
			androidSoundManager.CallStatic ("AndroidSoundPoolInit",6);
			isInit = true;
		}
	}

	public static int AndroidSoundLoad(string filePath)
	{
		if(androidSoundManager != null)
		{
			// The ID returned by the Java side is what AndroidSoundPlay expects.
			int sourceID = androidSoundManager.CallStatic<int> ("AndroidSoundPoolLoad" ,filePath);
			return sourceID;
		}

		return -1;
	}

	//読み込み済みの音を指定した音量で再生
	public static void AndroidSoundPlay(int soundID,float volume)
	{
		if(androidSoundManager != null)
		{
			androidSoundManager.CallStatic ("AndroidSoundPoolPlay",soundID,volume);
		}
	}

	public static void AndroidSoundRelease()
	{
		if(androidSoundManager != null)
		{
			androidSoundManager.CallStatic ("AndroidSoundPoolRelease");
		}
	}
}
