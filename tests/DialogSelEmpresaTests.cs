/*
 * Tests how SqlConsulta picks the company database. A non-empty Empresa is put straight into the
 * query; an empty one opens DialogSelEmpresa, which an Application.Idle handler drives by choosing
 * an entry and clicking a button.
 */
using System;
using System.Windows.Forms;
using DalteVel.RDL;
using Xunit;

namespace DalteVel.RDL.Tests
{
	public class DialogSelEmpresaTests
	{
		private static BriteVexParams Parametros(string Empresa)
		{
			BriteVexParams ctiParam = new BriteVexParams();
			ctiParam.Modulo = "Nomina";
			ctiParam.Empresa = Empresa;
			return ctiParam;
		}

		/* Pide la consulta y, cuando el diálogo se muestra, elige la empresa y oprime el botón */
		private static string Elige(BriteVexParams ctiParam, string empresa, string boton)
		{
			// Declaring elige before assigning it lets the delegate remove itself.
			BriteVexDiccionario dic = Ambiente.Selecciona("Empleado", "Departamento");
			EventHandler elige = null;
			elige = delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is DialogSelEmpresa)
					{
						// Unsubscribing first makes the handler act once, even though Idle fires
						// repeatedly while the dialog waits.
						Application.Idle -= elige;
						((ListBox)form.Controls[0]).SelectedItem = empresa;
						foreach (Control control in form.Controls)
						{
							// Buttons are matched by their text, and the ListBox is Controls[0]
							// because it comes first in the dialog's AddRange.
							if (control.Text == boton)
							{
								((Button)control).PerformClick();
							}
						}
						return;
					}
				}
			};
			// This must be subscribed before SqlConsulta, because the dialog blocks inside that
			// call.
			Application.Idle += elige;
			return dic.SqlConsulta(ctiParam);
		}

		[Fact]
		public void ConsultaParaEmpresaDada()
		{
			string consulta = Ambiente.Selecciona("Empleado", "Departamento").SqlConsulta(Parametros("ctDemo"));
			// The given database "ctDemo" replaces every {0} placeholder.
			Assert.EndsWith(" FROM [ctDemo].dbo.Empleados Empleados INNER JOIN [ctDemo].dbo.Departamentos Departamentos ON Empleados.IdDepto = Departamentos.IdDepto", consulta);
		}

		[Fact]
		public void ConsultaParaEmpresaElegida()
		{
			BriteVexParams ctiParam = Parametros("");
			Assert.Contains(" FROM [ctNorte].dbo.Empleados Empleados INNER JOIN [ctNorte].dbo.Departamentos ", Elige(ctiParam, "Comercial del Norte", "Aceptar"));
			Assert.Equal("Comercial del Norte", ctiParam.NombreEmpresa);

			// Cancelling the dialog makes SqlConsulta throw this message.
			Exception ex = Assert.Throws<Exception>(() => Elige(Parametros(""), "Empresa Demo", "Cancelar"));
			Assert.Equal("Necesitas conectarte a una empresa", ex.Message);
		}
	}
}
