/*
 * Sends request type 403 with no request fields, passing null to CreateAndSetSendJson in place of
 * a payload dictionary.
 */
using System;

public class Connect403SignifyIssueKeepCode
{
    public static int			IntConnectionDataType	=	403;
    public static bool StartConnection(Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, null);
         return connection.StartConnection(func);
    }
}
