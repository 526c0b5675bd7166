/*
 * Plays voices and background music through a SoundObject prefab kept under a caller-supplied
 * transform. Voice and BGM each use their own named child, created on first use and reused
 * afterwards, so one voice player and one BGM player can sit under the same parent. The voice
 * overloads funnel into the MasterVoiceData version.
 */
using UnityEngine;

/// <summary>
/// サウンド系ユーティリティ。
/// </summary>
public class SoundUtility
{
	private const string PREFAB_SOUND = "Prefabs/Menu/SoundObject";

	private const string NAME_VOICE = "gobjVoice";
	private const string NAME_BGM = "gobjBGM";

	/// <summary>
	/// ボイスを鳴らす。
	/// </summary>
	/// <param name="tran">Tran.</param>
	/// <param name="group">Group.</param>
	/// <param name="cid">Cid.</param>
	public static Transform ExecVoice( Transform tran, ContentData.EnumVoiceGroup group, int cid = 0 ){
		// Wraps the single group in a one-element array and passes it on to the array overload.
		return ExecVoice( tran, new ContentData.EnumVoiceGroup[]{ group }, cid );
	}
		
	/// <summary>
	/// Execs the voice.
	/// </summary>
	/// <param name="tran">Tran.</param>
	/// <param name="group">Group.</param>
	public static Transform ExecVoice( Transform tran, ContentData.EnumVoiceGroup[] group, int cid = 0 ){
		// cid defaults to 0, the same value ExecBGM always passes.
		MasterVoiceData voiceMaster = new MasterVoiceData( group, cid );
		return ExecVoice( tran, voiceMaster );
	}

	/// <summary>
	/// Execs the voice.
	/// </summary>
	/// <param name="tran">Tran.</param>
	/// <param name="voiceMaster">Voice master.</param>
	public static Transform ExecVoice( Transform tran, MasterVoiceData voiceMaster ){
		// The lookup by fixed name means repeat calls hand new voice data to the same SoundObject
		// rather than adding players.
		Transform tranChild = tran.FindChild( NAME_VOICE );
		if( tranChild == null ){
			GameObject obj = Object.Instantiate( Resources.Load( PREFAB_SOUND ) ) as GameObject;
			
			obj.transform.parent = tran;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			
			obj.name = NAME_VOICE;
			tranChild = obj.transform;
		}
		tranChild.GetComponent<SoundObject>().ExecVoice( voiceMaster );

		return tranChild;
	}

	/// <summary>
	/// Execs the BGM.
	/// </summary>
	/// <param name="tran">Tran.</param>
	/// <param name="group">Group.</param>
	public static Transform ExecBGM( Transform tran, ContentData.EnumVoiceGroup group ){
		Transform tranChild = tran.FindChild( NAME_BGM );
		if( tranChild == null ){
			GameObject obj = Object.Instantiate( Resources.Load( PREFAB_SOUND ) ) as GameObject;
			
			obj.transform.parent = tran;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			
			obj.name = NAME_BGM;
			tranChild = obj.transform;
		}
		// BGM takes its group from the voice-group enum and always builds MasterVoiceData with cid
		// 0.
		MasterVoiceData voiceMaster = new MasterVoiceData( group, 0 );
		tranChild.GetComponent<SoundObject>().ExecBGM( voiceMaster );

		return tranChild;
	}

}
