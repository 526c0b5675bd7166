using UnityEngine;
using System.Security.Cryptography;

public class FileIOUtility
{
	public FileIOUtility()
	{
	}

	// Method for getting the internal memory available size in MB if exists
	public static long GetInternalMemoryAvailableSize()
	{
		// Uses an Android Java class; this call works only in an Android player.
		AndroidJavaClass jClass = new AndroidJavaClass("com.dalsatix.libfileioinfo.DeviceMemoryInfo");
		if (jClass != null)
		{			
			// Get the size in bytes
			long mSize = jClass.CallStatic<long>("getInternalMemoryAvailableSize");
			
			// Convet to MB 
			long returnVal = mSize / 1024 / 1024;
			
			return returnVal;
		}
		
		return 0;
	}

    // Method for getting the internal memory size in MB if exists
    public static long GetInternalMemorySize()
    {
        AndroidJavaClass jClass = new AndroidJavaClass("com.dalsatix.libfileioinfo.DeviceMemoryInfo");
        if (jClass != null)
        {           
            // Get the size in bytes
            long mSize = jClass.CallStatic<long> ("getInternalMemorySize");
            
            // Convet to MB 
            long returnVal = mSize / 1024 / 1024;
            
            return returnVal;
        }
        
        return 0;
    }
}
