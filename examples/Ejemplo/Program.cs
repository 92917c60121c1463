using System;
using System.Xml;
using DalteVel.RDL;

namespace Ejemplo
{
	/* Hace la parte del diseñador de reportes:
	 *   Ejemplo <modulo> <descripcion de tabla>...  selecciona las tablas con todos sus campos
	 *   Ejemplo <modulo> -d <archivo.xml>           restaura una consulta guardada
	 * y escribe la consulta, pidiendo la empresa en el diálogo. */
	class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			BriteVexDiccionario diccionario;
			bool restaura = args.Length == 3 && args[1] == "-d";
			if (restaura)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(args[2]);
				diccionario = new BriteVexDiccionario(doc.DocumentElement, args[0]);
			}
			else
			{
				diccionario = new BriteVexDiccionario();
			}
			diccionario.cargaDiccionario(args[0]);

			foreach (strucTablas table in diccionario.lstTablas)
			{
				Console.WriteLine(table.desc);
			}
			if (!restaura)
			{
				for (int i = 1; i < args.Length; i++)
				{
					strucTablas table = diccionario.lstTablas.Find(t => t.desc == args[i]);
					camposSel campos = new camposSel();
					campos.Tabla = table;
					campos.lstCampos = diccionario.listaCamposXTabla(table.name, table.tipo);
					diccionario.selTable.Add(table);
					diccionario.selField.Add(campos);
				}
			}

			BriteVexParams ctiParam = new BriteVexParams();
			ctiParam.Modulo = args[0];
			ctiParam.Empresa = "";
			try
			{
				string query = diccionario.SqlConsulta(ctiParam);
				Console.WriteLine("Empresa: " + ctiParam.NombreEmpresa);
				Console.WriteLine(query);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				Environment.ExitCode = 1;
			}
		}
	}
}
