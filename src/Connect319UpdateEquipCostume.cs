/*
 * Sends request type 319 describing one costume outfit: a costume unit id, a cid and four part
 * ids. StartConnection builds the payload first, then hands it to a ConnectionBase for type 319
 * and starts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect319UpdateEquipCostume
{
    public static int			IntConnectionDataType	=	319;
    /// <summary>
    /// idUnitCostume and cid are shorts while the part ids are ints; the payload stores them boxed
    /// with those same types.
    /// </summary>
    public static bool StartConnection(short idUnitCostume, short cid, int idParts0, int idParts1, int idParts2, int idParts3, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(idUnitCostume, cid, idParts0, idParts1, idParts2, idParts3));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(short idUnitCostume, short cid, int idParts0, int idParts1, int idParts2, int idParts3)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(7);
         json[ConnField.IdUnitCostume] = idUnitCostume;
         json[ConnField.Cid] = cid;
         // Parts go under numbered keys in argument order, so idParts0 lands in "id_parts_0"
         // through idParts3 in "id_parts_3"; swapping two arguments silently swaps their slots.
         json[ConnField.IdParts0] = idParts0;
         json[ConnField.IdParts1] = idParts1;
         json[ConnField.IdParts2] = idParts2;
         json[ConnField.IdParts3] = idParts3;
		return json;
	}
	public class ConnField
	{
		public static string IdUnitCostume = "id_unit_costume";
		public static string Cid = "cid";
		public static string IdParts0 = "id_parts_0";
		public static string IdParts1 = "id_parts_1";
		public static string IdParts2 = "id_parts_2";
		public static string IdParts3 = "id_parts_3";
	}
}
