/*
 * Checks the dictionary for the Nomina module against the repository's config files: loading
 * tables and joins, lookups by name, description and type, restoring a saved XML definition, and
 * cloning. Every dictionary is built through Ambiente, which points the registry at the repository
 * config before the first use.
 */
using System;
using System.Collections.Generic;
using DalteVel.RDL;
using Xunit;

namespace DalteVel.RDL.Tests
{
	public class BriteVexDiccionarioTests
	{
		[Fact]
		public void CargaDiccionarioDelModulo()
		{
			// With no descriptions, Selecciona only loads the dictionary and selects nothing.
			BriteVexDiccionario dic = Ambiente.Selecciona();
			// The physical table Domicilios appears twice, under Domicilio_Empleado and
			// Domicilio_Sucursal, and its joins carry distinct aliases.
			Assert.Equal(new[] { "Empleado", "Departamento", "Sucursal", "Acumulados", "Domicilio_Empleado", "Domicilio_Sucursal" }, dic.lstTablas.ConvertAll(t => t.desc));
			Assert.Equal("DomiciliosEmpleados", dic.lstDepends[1].AliasTbl2);
			Assert.Equal("DomiciliosSucursales", dic.lstDepends[2].AliasTbl1);
			Assert.Equal(new[] { "Acumulados" }, dic.lstExceptions);
			// The exact Exception type is expected for a module that is not configured.
			Assert.Throws<Exception>(() => new BriteVexDiccionario().cargaDiccionario("Contabilidad"));
		}

		[Fact]
		public void BuscaEnElDiccionario()
		{
			BriteVexDiccionario dic = Ambiente.Selecciona("Empleado", "Domicilio_Empleado");
			List<structCampos> campos = dic.listaCamposXTabla("Empleados", "Tabla");
			Assert.Equal(TypeCode.Int32, campos[0].datatype);
			Assert.Equal(TypeCode.String, campos[1].datatype);
			Assert.Equal(TypeCode.Double, dic.listaCamposXTabla("spAcumulados", "StoreProc")[0].datatype);
			// The same name with the wrong type finds nothing, so the lookup depends on both the
			// name and the type.
			Assert.Null(dic.listaCamposXTabla("spAcumulados", "Tabla"));
			// generaFrom depends on this: for Domicilio_Empleado it looks up "Empleado", gets
			// "Empleados", and builds the alias Domicilios + Empleados = DomiciliosEmpleados.
			Assert.Equal("Empleados", dic.buscaTablaXDesc("Empleado"));
			Assert.Equal("", dic.buscaTablaXDesc("Domicilio_Empleado"));
			Assert.Equal("Sucursal", dic.buscaTablaXNombre("Sucursales"));
			Assert.Equal("IdEmpleado", dic.buscaCampoXDesc("Empleados", "Clave").name);
			Assert.Equal("Calle", dic.buscaCampoXNombre("Domicilios", "Calle").desc);
			Assert.Null(dic.buscaCampoXNombre("Departamentos", "Descripcion"));
			// The second argument names the other table and selects which of the two Domicilios
			// descriptions is returned.
			Assert.Equal("Domicilio_Sucursal", dic.getStructTabla("Domicilios", "Sucursales").desc);
			Assert.Equal("Domicilio", dic.getTableByName("Domicilios").desc);
			Assert.Equal("Domicilios", dic.getTableByDesc("Domicilio_Empleado").name);
			Assert.Null(dic.getTableByDesc("Departamento"));
		}

		[Fact]
		public void RestauraDefinicionGuardada()
		{
			BriteVexDiccionario dic = Ambiente.Restaura();
			Assert.Equal(new[] { "Empleado", "Domicilio_Empleado" }, dic.selTable.ConvertAll(t => t.desc));
			// The restored shared-address table is flagged esComun.
			Assert.True(dic.selTable[1].esComun);
			Assert.Equal(new[] { "IdEmpleado", "Nombre" }, dic.selField[0].lstCampos.ConvertAll(c => c.name));
			Assert.Equal("Calle", dic.selField[1].lstCampos[0].name);
			// A null first alias means the join refers to the base table by its own name.
			Assert.Equal(new[] { null, "DomiciliosEmpleados" }, new[] { dic.listaJoins[0].AliasTbl1, dic.listaJoins[0].AliasTbl2 });
			Assert.Equal("Empleados", dic.lstJoinKind[0].Tabla);
			Assert.Equal("", dic.lstGrpFiltros[0].Operador);
			strucFiltros filtro = dic.lstGrpFiltros[0].Filtros[0];
			// Packing the filter's fields into one array lets a single assertion report every
			// mismatched field at once.
			Assert.Equal(new object[] { 'P', "Empleados", "Nombre", TypeCode.String, " = @pNombre" }, new object[] { filtro.Tipo, filtro.tabla, filtro.stCampo.name, filtro.stCampo.datatype, filtro.ValorStr });
			ReportParm rp = filtro.Parametros[0];
			Assert.Equal("pNombre", rp.Name);
			Assert.Equal(new[] { "Ana" }, rp.DefaultValue);
			Assert.Equal("Ana López", rp.ValidValues[0].Label);
		}

		[Fact]
		public void CopiaGeneraLaMismaConsulta()
		{
			BriteVexDiccionario dic = Ambiente.Selecciona("Empleado", "Domicilio_Empleado");
			BriteVexDiccionario copia = dic.CloneObject();
			// GeneraConsulta leaves the {0} database placeholder unfilled; the clone must produce
			// exactly the same text.
			Assert.Contains(" INNER JOIN [{0}].dbo.Domicilios DomiciliosEmpleados ON ", dic.GeneraConsulta());
			Assert.Equal(dic.GeneraConsulta(), copia.GeneraConsulta());
		}
	}
}
