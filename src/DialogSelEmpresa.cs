/*
 * Shows a fixed-size window listing the companies of one module, read from general_fp_cfg.xml in
 * that module's config path, and records which one the user picks. Each list entry's display name
 * sits in the ListBox and its database name sits at the same index in a parallel list. The
 * constructor fills both, preselects the entry whose database matches the one passed in, then lays
 * out the controls. Aceptar copies the chosen name and database into the public fields before
 * closing with OK; Cancelar closes without touching them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace DalteVel.RDL
{
	public class DialogSelEmpresa : Form
	{
		/// <summary>
		/// Stays null unless Aceptar is pressed while an entry is selected, so callers must check
		/// it after the dialog closes.
		/// </summary>
		public string EmpresaSel = null;
		public string BDEmpresaSel = null;
		/// <summary>
		/// Index i here matches item i in lstEmpresas, which is why both are appended together in
		/// the same loop.
		/// </summary>
		private List<string> lstBaseDatos = new List<string>();
		private ListBox lstEmpresas = new ListBox();
		private Button btnAceptar = new Button();
		private Button btnCancelar = new Button();

		public DialogSelEmpresa(string Modulo, string Empresa)
		{
			/* Lista las empresas del módulo registradas en general_fp_cfg.xml,
			 * preseleccionando la que tiene la base de datos Empresa */
			XmlDocument docFiles = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while the config file
			// loads.
			docFiles.XmlResolver = null;
			docFiles.Load(new BriteVexDiccionario().getPathConfig(Modulo) + "general_fp_cfg.xml");
			// Every child of Modulos is scanned; a module matches through its Nombre child, and
			// each of its Empresa nodes must have Nombre and BaseDatos children.
			foreach (XmlNode modulo in docFiles.SelectNodes("//config/Modulos/*"))
			{
				if (modulo["Nombre"].InnerText == Modulo)
				{
					foreach (XmlNode empresa in modulo.SelectNodes("Empresas/Empresa"))
					{
						lstEmpresas.Items.Add(empresa["Nombre"].InnerText);
						lstBaseDatos.Add(empresa["BaseDatos"].InnerText);
					}
				}
			}
			// IndexOf gives -1 for a database that is not listed (an empty string, for example),
			// and -1 leaves the list with no selection.
			lstEmpresas.SelectedIndex = lstBaseDatos.IndexOf(Empresa);

			this.Text = "Selecciona la empresa";
			this.ClientSize = new Size(300, 220);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			lstEmpresas.SetBounds(12, 12, 276, 160);
			btnAceptar.SetBounds(132, 184, 75, 25);
			btnAceptar.Text = "Aceptar";
			// Aceptar is handled in code rather than through its DialogResult, so the fields are
			// set before the form closes.
			btnAceptar.Click += new EventHandler(btnAceptar_Click);
			btnCancelar.SetBounds(213, 184, 75, 25);
			btnCancelar.Text = "Cancelar";
			// Cancel closes the form through DialogResult alone, so EmpresaSel and BDEmpresaSel
			// keep their null values.
			btnCancelar.DialogResult = DialogResult.Cancel;
			this.AcceptButton = btnAceptar;
			this.CancelButton = btnCancelar;
			this.Controls.AddRange(new Control[] { lstEmpresas, btnAceptar, btnCancelar });
		}

		private void btnAceptar_Click(object sender, EventArgs e)
		{
			if (lstEmpresas.SelectedIndex >= 0)
			{
				EmpresaSel = (string)lstEmpresas.SelectedItem;
				BDEmpresaSel = lstBaseDatos[lstEmpresas.SelectedIndex];
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
