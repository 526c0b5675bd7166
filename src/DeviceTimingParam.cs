/*
 * Finds a timing offset for the running device by matching SystemInfo.deviceModel against a fixed
 * table of model names, and caches the result. GetDevice picks an entry by substring match. When
 * that is not unique, it scores entries by space-separated parts, and it falls back to an Unknown
 * entry with zero offsets. GetTiming and Correction apply the entry's timing offset in opposite
 * directions, and two flag queries read other fields of the resolved entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeviceTimingParam
{
	/// <summary>
	/// Holds the last offset read by GetTiming or Correction; each call overwrites it before using
	/// it.
	/// </summary>
	private static int CorrectionData = 0;
	private static EntryDevice nowDevice = null;

	public static readonly string UNKNOWN_DEVICE_NAME = "Unknown";
	/// <summary>
	/// Fallback entry with zero offsets, so an unmatched device gets no correction.
	/// </summary>
	private static EntryDevice NoData = new EntryDevice( UNKNOWN_DEVICE_NAME, 0, 0 );

	/// <summary>
	/// Entries are matched as substrings of the device model, so a short name can also match longer
	/// model strings. The second value is the timing offset, and every entry's music value is 0.
	/// </summary>
	public static EntryDevice[] deviceList = new EntryDevice[]
	{
		new EntryDevice("SH-01F", -21, 0),
		new EntryDevice("SH-04F", -20, 0),
		new EntryDevice("SH-01G", -21, 0),
		new EntryDevice("SH-03G", -23, 0),
		new EntryDevice("SH-04G", -17, 0),

		new EntryDevice("F-01F", -26, 0),
		new EntryDevice("F-05F", -14, 0),
		new EntryDevice("F-02G", -21, 0),
		new EntryDevice("F-04G", -18, 0),
		new EntryDevice("SO-01F", -30, 0),
		new EntryDevice("SO-02F", -25, 0),
		new EntryDevice("SO-03F", -24, 0),
		new EntryDevice("SO-04F", -30, 0),
		new EntryDevice("SO-05F(Tablet)", -21, 0),
		new EntryDevice("SO-01G", -8, 0),
		new EntryDevice("SO-02G", -20, 0),
		new EntryDevice("SO-03G", -18, 0),
		new EntryDevice("SO-04G", -20, 0),
		
		new EntryDevice("DM-01G", -5, 0), // dmobile DM-01G
		new EntryDevice("d-01G(dtab)", -17, 0), // d-01G
		new EntryDevice("SC-01F", -22, 0),
		new EntryDevice("SC-02F", -17, 0),
		new EntryDevice("SC-04F", -20, 0),
		new EntryDevice("SC-02G", -22, 0),
		new EntryDevice("SC-01G", -15, 0),
		new EntryDevice("SC-05G", -16, 0),
		new EntryDevice("SC-04G", -13, 0),
		new EntryDevice("SC-03E", -13, 0),
		new EntryDevice("SC-04E", -15, 0),

		new EntryDevice("SHL25", -19, 0),
		new EntryDevice("SHV32", -23, 0),
		new EntryDevice("SOL26", 3, 0),
		new EntryDevice("SOL23", -32, 0),
		new EntryDevice("SOL24", -29, 0),
		new EntryDevice("SOL25", -34, 0),
		new EntryDevice("SOT21(tablet)", -16, 0), // AU
		new EntryDevice("SOV31", -23, 0),
		new EntryDevice("KYY23", -18, 0),
		new EntryDevice("KYY24", -36, 0),
		new EntryDevice("KYV35", -18, 0),
		new EntryDevice("KYV31", -21, 0),
		new EntryDevice("KYV32", -18, 0),
		new EntryDevice("KYV33", -18, 0),
		new EntryDevice("LGL22", -37, 0),
		new EntryDevice("LGL24", -20, 0),
		new EntryDevice("LGV31", -20, 0),
		new EntryDevice("LGV32", -6, 0),
		new EntryDevice("HTL22", -28, 0),

		new EntryDevice("HTL23", -19, 0),
		new EntryDevice("HTV31", -19, 0),
		new EntryDevice("SCL22", -15, 0),
		new EntryDevice("SCL23", -21, 0), // AU GALAXY SIII SCL23
		new EntryDevice("SCL24", -23, 0),
		new EntryDevice("SCV31", -19, 0),
		new EntryDevice("KYV34", -17, 0),

		new EntryDevice("304SH", -18, 0), // SoftBank304SH
		new EntryDevice("305SH", -22, 0), // SoftBank305SH
		new EntryDevice("402SH", -22, 0), // SoftBank402SH
		new EntryDevice("403SH", -17, 0), // SoftBank403SH
		new EntryDevice("404SH", -22, 0), // SoftBank404SH
		new EntryDevice("401SO", -5, 0), // SoftBank401SO
		new EntryDevice("402SO", -18, 0), // SoftBank402SO
		new EntryDevice("404KC", -14, 0), // SoftBank404KC
		
		new EntryDevice("Nexus 7", -4, 0), // Nexus7
		new EntryDevice("Nexus 5", -4, 0), // Nexus5
		new EntryDevice("Nexus 9", -6, 0), // Nexus9
		new EntryDevice("SGP512", -21, 0), // au Xperia Tablet Z SGP512
		new EntryDevice("Nexus 6", -3, 0), // Nexus6

		new EntryDevice("C6833", -22, 0), // XperiaZ1?
		new EntryDevice("P-07D", -21, 0),
		new EntryDevice("SC-02C", -15, 0),
		
	};
	
	/// <summary>
	/// Per-candidate part score built inside GetDevice; only candidates with a nonzero count are
	/// kept.
	/// </summary>
	public class NearCheckDevice
	{
		public EntryDevice device;
		public int nearCount;
		public int equalCount;
	}

	public class EntryDevice
	{
		public string deviceModel;
		public int timing;
		public int musicTiming;

		public EntryDevice(string argName, int argTiming = 0, int argMusic = 0)
		{
			deviceModel = argName;
			timing = argTiming;
			musicTiming = argMusic;
		}
	}

	public static float GetTiming(int timing)
	{
		EntryDevice device = GetDevice();

		CorrectionData = device.timing;

		// The offset is added before scaling, so timing 100 on an entry with -21 gives (100 - 21)
		// / TIMING_OFFSET.
		float correctTiming = (timing + CorrectionData) / GameParam.TIMING_OFFSET;
		return correctTiming;
	}

	public static int Correction(int timing)
	{
		EntryDevice device = GetDevice();

		CorrectionData = device.timing;

		// Subtracts the offset, the reverse of GetTiming: timing 100 with -21 gives 121, and the
		// unknown entry returns timing unchanged.
		return  timing - CorrectionData;
	}

	public static bool LiveTimingIsMusic()
	{
		EntryDevice device = GetDevice();

		if (device == null )
		{
			return false;
		}

		// A nonzero music timing selects music-based timing. Every table entry and the unknown
		// entry use 0, so they give false.
		return(device.musicTiming != 0);
	}

	public static bool LiveSeUseUnitSound()
	{
		EntryDevice device = GetDevice();

		if( device != null )
		{
			// An exact comparison against the resolved entry's name, so only that one table entry
			// enables the unit sound.
			if (device.deviceModel == "Nexus 6")
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		return false;
	}

	public static EntryDevice GetDevice()
	{
		// The first result is cached, including the unknown fallback, so matching runs only on the
		// first call.
		if (nowDevice != null )
		{
			return nowDevice;
		}
		string model = SystemInfo.deviceModel;
		

		List<EntryDevice> deviceCandidate = new List<EntryDevice>();

		foreach( var item in deviceList )
		{
			if( model.Contains( item.deviceModel ) )
			{
				deviceCandidate.Add( item );
			}
		}

		// A single substring hit is taken directly. Several hits, such as a model containing both
		// "AB-1" and "AB-12", go on to part scoring among those hits; no hits means the whole
		// table is scored.
		if (deviceCandidate.Count == 1)
		{
			nowDevice = deviceCandidate[0];
			return nowDevice;
		}


		if (deviceCandidate.Count == 0)
		{
			deviceCandidate.AddRange( deviceList );
		}

		char[] splitChar = new char[] { ' ' };

		string[] nameArray = model.Split(splitChar);
		List<NearCheckDevice> nearDevice = new List<NearCheckDevice>();

		foreach (var candidate in deviceCandidate)
		{
			int nearCount = 0;
			int equalCount = 0;

			foreach( var nameStr in nameArray )
			{
				// Each space-separated part of the device model is compared with each part of the
				// entry name. An equal part counts as equal, and a part that the entry part merely
				// contains counts as near. An empty part, from doubled spaces, is contained in
				// every entry part.
				string[] candidateNameArray = candidate.deviceModel.Split(splitChar);

				foreach( var candidateNameStr in candidateNameArray )
				{
					if( candidateNameStr.Equals( nameStr ) )
					{
						equalCount++;
					}
					else if( candidateNameStr.Contains( nameStr ) )
					{
						nearCount++;
					}
				}
			}

			if (nearCount != 0 || equalCount != 0 )
			{
				NearCheckDevice checkDevice = new NearCheckDevice();
				checkDevice.device = candidate;
				checkDevice.nearCount = nearCount;
				checkDevice.equalCount = equalCount;

				nearDevice.Add( checkDevice );
			}
		}

		// Only a unique scored candidate is accepted. For model "Foo AB-12", the part "AB-12"
		// equals the AB-12 entry but is not contained in "AB-1", so AB-12 wins. Zero or several
		// scored candidates both resolve to the unknown entry.
		if (nearDevice.Count == 1)
		{
			nowDevice = nearDevice[0].device;
			return nowDevice;
		}
		else if (nearDevice.Count == 0 )
		{
			nowDevice = NoData;
			return nowDevice;
		}

		nowDevice = NoData;
		return nowDevice;
	}

}
