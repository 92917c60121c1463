/*
 * Holds plain data classes with public fields and no logic. The dictionary, the FROM builder and
 * the report designer use them to pass tables, joins, fields, filters, report parameters and
 * connection choices between one another.
 */
using System;
using System.Collections.Generic;

namespace DalteVel.RDL
{
	/* Estructuras de datos que el diccionario pasa entre sus métodos
	 * y el diseñador de reportes. */

	public class strucTablas
	{
		public string name = "";
		public string desc = "";
		public string tipo = "";
		public bool esComun = false;

		public strucTablas()
		{
		}

		public strucTablas(string name, string desc, string tipo)
		{
			this.name = name;
			this.desc = desc;
			this.tipo = tipo;
		}
	}

	public class strucDepends
	{
		/// <summary>
		/// A null AliasTbl1 or AliasTbl2 means the join uses the bare table name as its alias, as
		/// the ?? fallback in generaFrom does.
		/// </summary>
		public string Tabla1 = null;
		public string Tabla2 = null;
		/// <summary>
		/// Campos1[i] is equated with Campos2[i]; generaFrom loops over Campos1.Count and indexes
		/// Campos2 with it, so Campos2 must be at least as long.
		/// </summary>
		public List<string> Campos1 = new List<string>();
		public List<string> Campos2 = new List<string>();
		public string AliasTbl1 = null;
		public string AliasTbl2 = null;
	}

	public class structCampos
	{
		public string name = "";
		public string desc = "";
		public TypeCode datatype;
	}

	public class camposSel
	{
		public strucTablas Tabla;
		public List<structCampos> lstCampos;
	}

	/// <summary>
	/// When a stJoins naming a table is in lstJoinKind and that table is the side already written,
	/// generaFrom writes LEFT OUTER JOIN instead of INNER JOIN.
	/// </summary>
	public class stJoins
	{
		public string Tabla;

		public stJoins(string Tabla)
		{
			this.Tabla = Tabla;
		}
	}

	public class grpFiltros
	{
		public string Operador;
		public string nombre;
		public List<strucFiltros> Filtros = new List<strucFiltros>();
	}

	public class strucFiltros
	{
		public char Tipo;
		public string tabla;
		public structCampos stCampo;
		public List<ReportParm> Parametros;
		public List<string> Valor;
		public string ValorStr;
		public string conector;
	}

	public class ReportParm
	{
		public string Name;
		public string DataType;
		public bool AllowNull;
		public bool AllowBlank;
		public string Prompt;
		public List<string> DefaultValue = new List<string>();
		public List<ParameterValueItem> ValidValues = new List<ParameterValueItem>();

		public ReportParm(string Name)
		{
			this.Name = Name;
		}
	}

	public class ParameterValueItem
	{
		public string Value;
		public string Label;
	}

	public class BriteVexParams
	{
		public string Modulo;
		/// <summary>
		/// The company database that fills the {0} placeholders; the tests show that an empty value
		/// makes SqlConsulta open the company dialog.
		/// </summary>
		public string Empresa;
		public string NombreEmpresa;
	}
}
