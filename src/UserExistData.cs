/*
 * Holds a flat set of serialized values: strings for version, platform, index and user id, plus a
 * numeric result code and a time. Each value has a public read-write property that only forwards
 * to its field, and nothing is validated or converted.
 */
using System;
using UnityEngine;

public class UserExistData : BaseData
{
	[SerializeField] protected string app_ver;
	
	[SerializeField] protected string platform;
	
	[SerializeField] protected string index;

	[SerializeField] protected string uid;

	[SerializeField] protected int result_code;
	
	[SerializeField] protected long time;

	public string AppVer { get{ return this.app_ver; } set{ this.app_ver = value; } }
	public string Platform { get{ return this.platform; } set{ this.platform = value; } }
	public string Index { get{ return this.index; } set{ this.index = value; } }
	public string Uid { get{ return this.uid; } set{ this.uid = value; } }
	public int ResultCode { get{ return this.result_code; } set{ this.result_code = value; } }
	public long Time { get{ return this.time; } set{ this.time = value; } }

}
