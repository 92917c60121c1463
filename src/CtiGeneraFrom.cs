using System;
using System.Collections.Generic;

namespace DalteVel.RDL
{
	public class CtiGeneraFrom
	{
		private BriteVexDiccionario diccionario;

		public CtiGeneraFrom(BriteVexDiccionario diccionario)
		{
			this.diccionario = diccionario;
		}

		public string generaFrom()
		{
			/* Cada tabla seleccionada que aún no está escrita inicia un grupo; le siguen los joins
			 * que ligan una tabla ya escrita con otra que no lo está. Los grupos sin liga se
			 * separan con coma. {0} es la base de datos de la empresa. */
			string strFrom = "";
			foreach (strucTablas table in diccionario.selTable)
			{
				string alias = table.name;
				if (table.desc.IndexOf("_") >= 0)
				{
					alias += diccionario.buscaTablaXDesc(table.desc.Substring(table.desc.IndexOf("_") + 1));
				}
				if (diccionario.lstTblIn.Contains(alias))
				{
					continue;
				}
				if (strFrom != "")
				{
					strFrom += ", ";
				}
				strFrom += escribeTabla(table.name, alias);

				bool agregoJoin = true;
				while (agregoJoin)
				{
					agregoJoin = false;
					foreach (strucDepends dep in diccionario.lstJoins)
					{
						string alias1 = dep.AliasTbl1 ?? dep.Tabla1;
						string alias2 = dep.AliasTbl2 ?? dep.Tabla2;
						bool escrita1 = diccionario.lstTblIn.Contains(alias1);
						if (escrita1 == diccionario.lstTblIn.Contains(alias2))
						{
							continue; //ninguna o ambas tablas están escritas
						}
						string tablaEscrita = escrita1 ? dep.Tabla1 : dep.Tabla2;
						strFrom += diccionario.lstJoinKind.Exists(j => j.Tabla == tablaEscrita) ? " LEFT OUTER JOIN " : " INNER JOIN ";
						strFrom += escrita1 ? escribeTabla(dep.Tabla2, alias2) : escribeTabla(dep.Tabla1, alias1);
						for (int i = 0; i < dep.Campos1.Count; i++)
						{
							strFrom += (i == 0 ? " ON " : " AND ") + alias1 + "." + dep.Campos1[i] + " = " + alias2 + "." + dep.Campos2[i];
						}
						agregoJoin = true;
					}
				}
			}
			return strFrom;
		}

		private string escribeTabla(string Nombre, string alias)
		{
			diccionario.lstTblIn.Add(alias);
			return "[{0}].dbo." + Nombre + " " + alias;
		}
	}
}
