using System;

namespace DalteVel.RDL
{
	public static class DataType
	{
		/* Regresa el TypeCode del tipo de dato con el nombre que usa el diccionario */
		public static TypeCode GetStyleType(string Tipo)
		{
			switch (Tipo)
			{
				case "Boolean":
					return TypeCode.Boolean;
				case "DateTime":
					return TypeCode.DateTime;
				case "Integer":
					return TypeCode.Int32;
				case "Float":
					return TypeCode.Double;
				case "String":
					return TypeCode.String;
				default:
					return TypeCode.Object;
			}
		}
	}
}
