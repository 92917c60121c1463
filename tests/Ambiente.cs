using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using DalteVel.RDL;
using Xunit;

/* El registro de Mono no admite que varios hilos abran y cierren la misma llave a la vez */
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalteVel.RDL.Tests
{
	/* Escribe la llave del registro como lo haría el instalador, apuntando a config/ del
	 * repositorio (en el MONO_REGISTRY_PATH temporal que fija el comando de pruebas),
	 * y arma los diccionarios como los arma el diseñador. */
	public static class Ambiente
	{
		public static readonly string Raiz = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

		static Ambiente()
		{
			RegistryKey llave = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Ejemplo Software, SA CV\FormasPreimpresasi");
			llave.SetValue("CONFIGPATH", Path.Combine(Raiz, "config"));
			llave.Close();
		}

		public static BriteVexDiccionario Selecciona(params string[] descripciones)
		{
			BriteVexDiccionario diccionario = new BriteVexDiccionario();
			diccionario.cargaDiccionario("Nomina");
			foreach (string desc in descripciones)
			{
				camposSel campos = new camposSel();
				campos.Tabla = diccionario.lstTablas.Find(t => t.desc == desc);
				campos.lstCampos = diccionario.listaCamposXTabla(campos.Tabla.name, campos.Tabla.tipo);
				diccionario.selTable.Add(campos.Tabla);
				diccionario.selField.Add(campos);
			}
			return diccionario;
		}

		public static BriteVexDiccionario Restaura()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(Raiz, "examples/Ejemplo/definicion.xml"));
			return new BriteVexDiccionario(doc.DocumentElement, "Nomina");
		}
	}
}
