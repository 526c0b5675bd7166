/*
 * Sends request type 353 with a thumbnail string. The string becomes the only payload entry, under
 * "photo_thumbnail", and the payload is sent through a ConnectionBase for type 353.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect353UpdateChangePicture
{
    public static int			IntConnectionDataType	=	353;
    public static bool StartConnection(string photoThumbnail, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(photoThumbnail));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string photoThumbnail)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The string is passed through as given; no encoding or size check is applied before
         // sending.
         json[ConnField.PhotoThumbnail] = photoThumbnail;
		return json;
	}
	public class ConnField
	{
		public static string PhotoThumbnail = "photo_thumbnail";
	}
}
