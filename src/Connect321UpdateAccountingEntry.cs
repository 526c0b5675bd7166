/*
 * Sends request type 321 with a single charge-amount type string. StartConnection builds the
 * payload, attaches it to a ConnectionBase created with the given useVerCheck, and returns the
 * result of starting it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect321UpdateAccountingEntry
{
    public static int			IntConnectionDataType	=	321;
    public static bool StartConnection(string type_charge_amount, Action func = null, bool useVerCheck = true)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType, useVerCheck);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(type_charge_amount));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string type_charge_amount)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The string is stored as given, including null or empty, under "type_charge_amount"; it
         // is the only entry in the payload.
         json[ConnField.TypeChargeAmount] = type_charge_amount;
		return json;
	}
	public class ConnField
	{
		public static string ChargeAmount = "charge_amount";
		public static string TypeChargeAmount = "type_charge_amount";
	}
}
