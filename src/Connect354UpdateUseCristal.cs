/*
 * Sends request type 354 with a crystal amount and a use type. StartConnection builds the payload,
 * attaches it to a ConnectionBase that receives useVerCheck, and returns the result of starting
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect354UpdateUseCristal
{
    public static int			IntConnectionDataType	=	354;
    public static bool StartConnection(int usePossessionCrystal, short use_type, Action func = null, bool useVerCheck = true)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType, useVerCheck);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(usePossessionCrystal, use_type));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(int usePossessionCrystal, short use_type)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The usePossessionCrystal argument is stored under "use_crystal", whereas the type 356
         // and 357 requests store their argument of the same name under "use_possession_crystal".
         json[ConnField.UseCrystal] = usePossessionCrystal;
         // use_type is a short and is boxed as a short.
         json[ConnField.UseType] = use_type;
		return json;
	}
	public class ConnField
	{
		public static string UseCrystal = "use_crystal";
		public static string UseType = "use_type";
	}
}
