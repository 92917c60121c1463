/*
 * Checks the SQL text that GeneraConsulta builds from selections made through Ambiente: join
 * order, INNER versus LEFT OUTER joins, aliases, comma-separated unlinked groups, and the WHERE
 * clause. The Grupo helper builds a filter group holding one filter and sets only the fields the
 * SQL needs.
 */
using System;
using DalteVel.RDL;
using Xunit;

namespace DalteVel.RDL.Tests
{
	public class CtiGeneraFromTests
	{
		/// <summary>
		/// The first group takes Operador "" and later ones take "Y", which the expected WHERE text
		/// renders as AND.
		/// </summary>
		private static grpFiltros Grupo(string Operador, string tabla, string campo, string ValorStr)
		{
			strucFiltros filtro = new strucFiltros();
			filtro.tabla = tabla;
			filtro.stCampo = new structCampos();
			filtro.stCampo.name = campo;
			filtro.ValorStr = ValorStr;
			grpFiltros grupo = new grpFiltros();
			grupo.Operador = Operador;
			grupo.Filtros.Add(filtro);
			return grupo;
		}

		/// <summary>
		/// Case one: Empleados in lstJoinKind is the side already written, so the join becomes LEFT
		/// OUTER. Case two: Sucursales is written, then joined to DomiciliosSucursales; Empleados
		/// is not yet written and has no link to what is, so it starts a new group after a comma.
		/// </summary>
		[Theory]
		[InlineData("Empleado,Departamento", "Empleados", "[{0}].dbo.Empleados Empleados LEFT OUTER JOIN [{0}].dbo.Departamentos Departamentos ON Empleados.IdDepto = Departamentos.IdDepto")]
		[InlineData("Sucursal,Domicilio_Sucursal,Empleado,Domicilio_Empleado", "", "[{0}].dbo.Sucursales Sucursales INNER JOIN [{0}].dbo.Domicilios DomiciliosSucursales ON Sucursales.IdDomicilio = DomiciliosSucursales.IdDomicilio, [{0}].dbo.Empleados Empleados INNER JOIN [{0}].dbo.Domicilios DomiciliosEmpleados ON Empleados.IdDomicilio = DomiciliosEmpleados.IdDomicilio")]
		public void GeneraFromDeLaSeleccion(string tablas, string pivote, string from)
		{
			BriteVexDiccionario dic = Ambiente.Selecciona(tablas.Split(','));
			if (pivote != "")
			{
				dic.lstJoinKind.Add(new stJoins(pivote));
			}
			string consulta = dic.GeneraConsulta();
			// Adding 6 skips the length of " FROM ", leaving only the FROM clause.
			Assert.Equal(from, consulta.Substring(consulta.IndexOf(" FROM ") + 6));
		}

		[Fact]
		public void GeneraConsultaConFiltros()
		{
			BriteVexDiccionario dic = Ambiente.Selecciona("Empleado", "Departamento");
			Assert.Equal("SELECT Empleados.IdEmpleado AS [Empleado.Clave], Empleados.Nombre AS [Empleado.Nombre], Departamentos.Descripcion AS [Departamento.Departamento] FROM [{0}].dbo.Empleados Empleados INNER JOIN [{0}].dbo.Departamentos Departamentos ON Empleados.IdDepto = Departamentos.IdDepto", dic.GeneraConsulta());

			dic = Ambiente.Selecciona("Empleado", "Domicilio_Empleado");
			dic.lstGrpFiltros.Add(Grupo("", "Empleados", "Nombre", " = @pNombre"));
			dic.lstGrpFiltros.Add(Grupo("Y", "Domicilios", "Calle", " LIKE @pCalle"));
			// Each filtered column is trimmed with LTRIM(RTRIM()), and the Domicilios filter is
			// written with the DomiciliosEmpleados alias.
			Assert.EndsWith(" WHERE ( LTRIM(RTRIM(Empleados.Nombre)) = @pNombre) AND ( LTRIM(RTRIM(DomiciliosEmpleados.Calle)) LIKE @pCalle)", dic.GeneraConsulta());

			// A selection that includes the Acumulados stored procedure produces an empty query.
			Assert.Equal("", Ambiente.Selecciona("Empleado", "Acumulados").GeneraConsulta());
		}

		[Fact]
		public void RegeneraConsultaRestaurada()
		{
			BriteVexDiccionario restaurado = Ambiente.Restaura();
			// As in Program, the restored dictionary is loaded before the query is generated.
			restaurado.cargaDiccionario("Nomina");
			BriteVexDiccionario aMano = Ambiente.Selecciona("Empleado", "Domicilio_Empleado");
			// These two additions copy what the saved definition holds, so both queries must
			// match.
			aMano.lstJoinKind.Add(new stJoins("Empleados"));
			aMano.lstGrpFiltros.Add(Grupo("", "Empleados", "Nombre", " = @pNombre"));
			string consulta = restaurado.GeneraConsulta();
			Assert.Equal(aMano.GeneraConsulta(), consulta);
			Assert.EndsWith(" FROM [{0}].dbo.Empleados Empleados LEFT OUTER JOIN [{0}].dbo.Domicilios DomiciliosEmpleados ON Empleados.IdDomicilio = DomiciliosEmpleados.IdDomicilio WHERE ( LTRIM(RTRIM(Empleados.Nombre)) = @pNombre)", consulta);
		}
	}
}
