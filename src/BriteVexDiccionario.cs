/*
 * Loads a query dictionary from XML files and turns the user's chosen tables, fields, joins and
 * filters into SQL text. The dictionary file is found through a registry path and a general config
 * file, then parsed into table, dependency and exception lists; the XmlNode constructor instead
 * rebuilds a saved selection (tables, joins, pivot tables, filter groups) on top of the same
 * dictionary. Common tables get one aliased copy per dependency: the alias is the table name plus
 * the partner's name, and the description is the table's description plus "_" plus the partner's
 * description. AgregaJoin later splits that description at the first "_" to recover the partner.
 * GeneraConsulta assembles SELECT, FROM (through CtiGeneraFrom) and WHERE, and SqlConsulta fills
 * in the company value.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Xml;

namespace DalteVel.RDL
{
	public class BriteVexDiccionario
	{ 
		/// <summary>
		/// Dictionary document; it must be loaded before listaCamposXTabla or listaTablas run,
		/// because both read it with XPath.
		/// </summary>
		private XmlDocument xmldoc = new XmlDocument();
		/// <summary>
		/// After listaTablas, holds the tables with each common table replaced by its aliased
		/// copies, one per dependency.
		/// </summary>
		private List<strucTablas> Tablas = new List<strucTablas>();
		/// <summary>
		/// Tables as read, without aliased copies; every lookup by name or description
		/// (buscaTablaXNombre, buscaTablaXDesc, getTableByName) searches here.
		/// </summary>
		private List<strucTablas> TblsGral = new List<strucTablas>();
		/// <summary>
		/// Dependencies from the dictionary's Dependencias node; AgregaJoin picks from these the
		/// ones linking selected tables.
		/// </summary>
		private List<strucDepends> Depends = new List<strucDepends>();
		/// <summary>
		/// Joins used to build the FROM clause; filled from a saved selection or rebuilt by
		/// AgregaJoin.
		/// </summary>
		internal List<strucDepends> lstJoins = new List<strucDepends>();
		internal List<string> lstTblIn = new List<string>();
		public List<stJoins> lstJoinKind = new List<stJoins>();
		/// <summary>
		/// Tables chosen for the query, possibly aliased copies whose description contains "_".
		/// </summary>
		public List<strucTablas> selTable = new List<strucTablas>();
		/// <summary>
		/// Field groups for the SELECT list, one per selected table, each carrying its table and
		/// its field list.
		/// </summary>
		public List<camposSel> selField = new List<camposSel>();
		public List<grpFiltros> lstGrpFiltros = new List<grpFiltros>();
		public List<string> lstExceptions = new List<string>();

		public BriteVexDiccionario()
		{
			
		}

		/// <summary>
		/// Shallow copy: each list is new, but the table, dependency, filter and field objects
		/// inside are shared with the original, so changing an element (for example a dependency's
		/// alias) shows in both instances.
		/// </summary>
		public BriteVexDiccionario CloneObject()
		{
			//copia superficial
			BriteVexDiccionario copy = new BriteVexDiccionario();
			copy.Depends.AddRange(this.Depends);
			copy.lstExceptions.AddRange(this.lstExceptions);
			copy.lstGrpFiltros.AddRange(this.lstGrpFiltros);
			copy.lstJoinKind.AddRange(this.lstJoinKind);
			copy.lstJoins.AddRange(this.lstJoins);
			copy.lstTblIn.AddRange(this.lstTblIn);
			copy.selField.AddRange(this.selField);
			copy.selTable.AddRange(this.selTable);
			copy.Tablas.AddRange(this.Tablas);
			copy.TblsGral.AddRange(this.TblsGral);
			copy.xmldoc = this.xmldoc;  //el documento es de solo lectura
			return copy;
		}

		/// <summary>
		/// Loads the module's dictionary first, because the Tablas branch calls listaCamposXTabla,
		/// which reads xmldoc to get each table's fields.
		/// </summary>
		public BriteVexDiccionario(XmlNode Node, string Modulo)
		{
			/* Este constructor lee y procesa el nodo XML que contiene
			 * el diccionario de conexion.
			 * */
			
			this.xmldoc.PreserveWhitespace = false;
			this.xmldoc.XmlResolver = null;
			this.xmldoc.Load(this.getPathSchema(Modulo)); //asigna el archivo XML que contiene el diccionario .

			foreach (XmlNode node in Node.ChildNodes)
			{
				switch (node.Name)
				{
					case "Tablas":
						foreach (XmlNode tabla in node.ChildNodes)
						{
							strucTablas dicTable = new strucTablas();
							// A table's Nombre, Descripcion and Tipo come from same-named
							// children; esComun only needs to be present, and its text is ignored.
							foreach (XmlNode campo in tabla)
							{
								switch (campo.Name)
								{
									case "Nombre":
										dicTable.name = campo.InnerText;
										break;
									case "Descripcion":
										dicTable.desc = campo.InnerText;
										break;
									case "Tipo":
										dicTable.tipo = campo.InnerText;
										break;
									case "esComun":
										dicTable.esComun = true;
										break;
								}
							}
							this.selTable.Add(dicTable);
							camposSel dicCampo = new camposSel();
							dicCampo.Tabla = dicTable;
							// Fields are looked up by both name and Tipo, because Tipo is the
							// dictionary element name that holds the table; a null list comes back
							// when no dictionary entry matches.
							dicCampo.lstCampos = listaCamposXTabla(dicTable.name,dicTable.tipo);
							selField.Add(dicCampo);
						}
						break;
					case "Joins":
						foreach (XmlNode node2 in node.ChildNodes)
						{
							strucDepends dep = new strucDepends();
							foreach (XmlNode campo in node2.ChildNodes)
							{
								switch (campo.Name)
								{
									case "Tabla1":
										dep.Tabla1 = campo.InnerText;
										break;
									case "Tabla2":
										dep.Tabla2 = campo.InnerText;
										break;
									case "Campos1":
										foreach (XmlNode campo2 in campo.ChildNodes)
											dep.Campos1.Add(campo2.InnerText);
										break;
									case "Campos2":
										foreach (XmlNode campo2 in campo.ChildNodes)
											dep.Campos2.Add(campo2.InnerText);
										break;
								}
							}
							lstJoins.Add(dep);
						}
						break;
					case "TablasPivote":
						foreach(XmlNode camp in node.ChildNodes)
						   lstJoinKind.Add(new stJoins(camp.InnerText));
						break;
					case "grpFiltros":
						foreach (XmlNode grp in node.ChildNodes)
						{
							grpFiltros grfils = new grpFiltros();
							foreach (XmlNode camp in grp.ChildNodes)
							{
								switch(camp.Name)
								{
									case "conector":
										grfils.Operador = camp.InnerText;
										break;
									case "nombre":
										grfils.nombre = camp.InnerText;
										break;
									case "Filtros":
										foreach (XmlNode grafils1 in camp.ChildNodes)
										{
											strucFiltros stFil = new strucFiltros();
											stFil.stCampo = new structCampos();
											stFil.Parametros = new List<ReportParm>();
											stFil.Valor = new List<string>();
											foreach (XmlNode cmp in grafils1)
											{
												switch(cmp.Name)
												{
													case "Tipo":
														// Only the first character of Tipo is kept, so the
														// element must hold at least one character or
														// indexing throws.
														stFil.Tipo = cmp.InnerText[0];
														break;
													case "Tabla":
														stFil.tabla = cmp.InnerText;
														break;
													case "CampoNombre":
														stFil.stCampo.name = cmp.InnerText;
														break;
													case "CampoDesc":
														stFil.stCampo.desc = cmp.InnerText;
														break;
													case "CampoDT":
														stFil.stCampo.datatype = DataType.GetStyleType(cmp.InnerText);
														break;
													case "Parametros":
														foreach (XmlNode param in cmp.ChildNodes)
														{
															ReportParm rp = new ReportParm("");
															foreach (XmlNode rpma in param.ChildNodes)
															{
																switch (rpma.Name)
																{
																	case "Name":
																		rp.Name = rpma.InnerText;
																		break;

																	case "DataType":
																		rp.DataType = rpma.InnerText;
																		break;

																	case "Nullable":
																		// bool.Parse accepts only "true" or "false" (any
																		// casing), so other text throws FormatException.
																		rp.AllowNull = bool.Parse(rpma.InnerText);
																		break;

																	case "DefaultValue":
																		// The default values sit one level down, as children
																		// of the first child of DefaultValue.
																		foreach (XmlNode value in rpma.FirstChild.ChildNodes)
																		{
																			rp.DefaultValue.Add(value.InnerText);
																		}
																		break;

																	case "AllowBlank":
																		rp.AllowBlank = bool.Parse(rpma.InnerText);
																		break;

																	case "Prompt":
																		rp.Prompt = rpma.InnerText;
																		break;

																	case "ValidValues":
																		// Like DefaultValue, each valid value is a child of
																		// the wrapper element, and each one carries Value
																		// and Label children.
																		foreach (XmlNode value in rpma.FirstChild.ChildNodes)
																		{
																			ParameterValueItem vitem = new ParameterValueItem();
																			foreach (XmlNode lbl_val in value.ChildNodes)
																			{
																				switch (lbl_val.Name)
																				{
																					case "Value":
																						vitem.Value = lbl_val.InnerText;
																						break;

																					case "Label":
																						vitem.Label = lbl_val.InnerText;
																						break;
																				}
																			}
																			rp.ValidValues.Add(vitem);
																		}
																		break;
																}
															}
															stFil.Parametros.Add(rp);
														}
														break;
													case "Valor":
														foreach (XmlNode param in cmp.ChildNodes)
															stFil.Valor.Add(param.InnerText);
														break;
													case "ValorStr":
														stFil.ValorStr = cmp.InnerText;
														break;
													case "Conector":
														stFil.conector = cmp.InnerText;
														break;
												}
											}
											grfils.Filtros.Add(stFil);
										}
										break;
								}
							}
							lstGrpFiltros.Add(grfils);
						}
						break;
				}
			}
			/* Este for busca la primera aparición de las tablas comunes en el listado de Joins
			 * y asigna el Alias de la tabla para evitar que se repitan en la consulta */
			foreach (strucTablas dicTable in this.selTable)
			{
				// Same aliasing rule as in listaTablas: for table "A" joined to "B", when A is
				// common, AliasTbl1 becomes "AB"; when B is common, AliasTbl2 becomes "BA".
				if (dicTable.esComun)
				{
					foreach (strucDepends dep in lstJoins)
					{						
						if (dep.Tabla1 == dicTable.name)
						{
							dep.AliasTbl1 = dep.Tabla1 + dep.Tabla2;
						}
						if (dep.Tabla2 == dicTable.name)
						{
							dep.AliasTbl2 = dep.Tabla2 + dep.Tabla1;
						}							
					}
				}
			}
		}

		/// <summary>
		/// Loads the dictionary for the given module and fills the table, dependency and exception
		/// lists; any failure is thrown again with the same message and the original kept as the
		/// inner exception.
		/// </summary>
		public void cargaDiccionario(string _DataProvider)
		{
			/* Este método lee y procesa el archivo xml que contiene
			 * el diccionario de conexion.
			 * */

			try
			{
				this.xmldoc.PreserveWhitespace = false;
				this.xmldoc.XmlResolver = null;
				this.xmldoc.Load(this.getPathSchema(_DataProvider)); //asigna el archivo XML que contiene el diccionario .
				listaTablas();
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message, ex);
			}
		}


		/// <summary>
		/// Reads CONFIGPATH under HKLM and makes sure it ends in a backslash, so "C:\cfg" becomes
		/// "C:\cfg\". A missing value, and any other error, comes back as an Exception carrying
		/// only the message.
		/// </summary>
		public string getPathConfig(string _DataProvider)
		{
			/* Este proceso recupera los datos del registro de Windows para determinar
			 * de donde leerá los archivos xml. */

			RegistryKey regKey;
			string path = null;
			try
			{
				regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ejemplo Software, SA CV\FormasPreimpresasi");
				path = (string)regKey.GetValue("CONFIGPATH");
				regKey.Close();

				if (path == null)
				{
					throw new Exception("No se encontró la llave de configuración en el registro");
				}
				if (path.Substring(path.Length - 1) != @"\")
				{
					path += @"\";
				}

			}
			catch (Exception e)
			{
				throw new Exception(e.Message);
			}

			return path;
		}

		/// <summary>
		/// Finds the module whose Nombre equals the argument in general_fp_cfg.xml and returns the
		/// config path joined with its DataSchema text, or null when no module matches.
		/// </summary>
		private string getPathSchema(string _DataProvider)
		{
			string file_path = null;
			string conf_path = getPathConfig(_DataProvider);

			XmlDocument docFiles = new XmlDocument();
			docFiles.XmlResolver = null;
			docFiles.Load(conf_path + "general_fp_cfg.xml");

			XmlNode node = docFiles.SelectSingleNode("//config");
			foreach (XmlNode cnode in node.ChildNodes)
			{
				if (cnode.NodeType == XmlNodeType.Element)
				{
					switch (cnode.Name)
					{
						case "Modulos":
							foreach (XmlNode cnode2 in cnode.ChildNodes)
							{
								foreach (XmlNode cnode3 in cnode2.ChildNodes)
								{
									if (cnode3.Name == "Nombre" && cnode3.InnerText == _DataProvider)
									{
										file_path = conf_path + cnode2.SelectSingleNode(".//DataSchema").InnerText;
										// This break leaves only the loop over the module's
										// children, so later modules are still checked; if several
										// share the name, the last one found is used.
										break;
									}
								}
							}
							break;
					}
					// Once a path is found, the remaining config children are skipped.
					if (file_path != null)
					{
						break;
					}
				}
			}
			return file_path;
		}

		
		/// <summary>
		/// Exposes the live list, including the aliased copies of common tables.
		/// </summary>
		public List<strucTablas> lstTablas
		{
			get { return this.Tablas; }
		}

		public List<strucDepends> lstDepends
		{
			get { return this.Depends; }
		}

		/// <summary>
		/// Reads each child of Diccionario: Dependencias and Excepciones are handled specially, and
		/// every other child is a table whose element name becomes its tipo.
		/// </summary>
		private void listaTablas()
		{
			XmlNode nodeParent = xmldoc.SelectSingleNode("//Diccionario");
				
			//Recupera todas las tablas registradas en el diccionario
			foreach (XmlNode node in nodeParent.ChildNodes)
			{
				if (node.Name.CompareTo("Dependencias") != 0 && node.Name.CompareTo("Excepciones") != 0)
				{ 
					strucTablas dicTable = new strucTablas();					
					dicTable.tipo = node.Name;

					foreach (XmlNode campo in node.ChildNodes)
					{
						switch (campo.Name)
						{
							case "Nombre":
								dicTable.name = campo.InnerText;
								break;
							case "Descripcion":
								dicTable.desc = campo.InnerText;
								break;
							case "esComun":
								dicTable.esComun = true;
								break;
						}
					}
					// Table nodes with an empty Nombre are left out of both lists.
					if (dicTable.name.CompareTo("") != 0)
					{
						this.Tablas.Add(dicTable);
						this.TblsGral.Add(dicTable);
					}
				}
				else //agrega las dependencias que tienen los registros
				{
					if (node.Name.CompareTo("Dependencias") == 0)
					{
						foreach (XmlNode node2 in node.ChildNodes)
						{ 
							strucDepends dep = new strucDepends();
							foreach (XmlNode campo in node2.ChildNodes)
							{
								switch (campo.Name)
								{
									case "Tabla1":
										dep.Tabla1 = campo.InnerText;
										break;
									case "Campos1":
										foreach (XmlNode campo2 in campo.ChildNodes)
											dep.Campos1.Add(campo2.InnerText);
										break;
									case "Tabla2":
										dep.Tabla2 = campo.InnerText;
										break;
									case "Campos2":
										foreach (XmlNode campo2 in campo.ChildNodes)
											dep.Campos2.Add(campo2.InnerText);
										break;
								}
							}
							this.Depends.Add(dep);
						}
					}
					else
					{
						if (node.Name.CompareTo("Excepciones") == 0)
						{
							foreach (XmlNode campo in node.ChildNodes)
							{
								// Exceptions are stored as table descriptions, looked up in
								// TblsGral; only tables that appear before Excepciones in the file
								// are found, and the others are stored as "".
								lstExceptions.Add(buscaTablaXNombre(campo.InnerText));
							}
						}
					}
				}
			}
			/* Recupera las tablas comunes para agregarles a la lista de tablas
			 * con el alias correspondiente */
			{
				// Starts from a copy so common tables can be removed and replaced while
				// this.Tablas is being enumerated.
				List<strucTablas> lstTablasAlias = new List<strucTablas>(this.Tablas);
				// Resets TblsGral to the plain table list, with no aliased copies.
				this.TblsGral = new List<strucTablas>(this.Tablas);
				foreach (strucTablas table in this.Tablas)
				{
					if (table.esComun)
					{
						lstTablasAlias.Remove(table);
						foreach (strucDepends dep in this.Depends)
						{
							if (dep.Tabla1 == table.name)
							{
								// For a common table "Cliente" (description "Clientes") joined to
								// "Venta" (description "Ventas"), this adds a copy described as
								// "Clientes_Ventas", and AliasTbl1 becomes "ClienteVenta".
								lstTablasAlias.Add(new strucTablas(table.name, table.desc + "_" + this.buscaTablaXNombre(dep.Tabla2), table.tipo));
								dep.AliasTbl1 = dep.Tabla1 + dep.Tabla2;
							}
							if (dep.Tabla2 == table.name)
							{
								lstTablasAlias.Add(new strucTablas(table.name, table.desc + "_" + this.buscaTablaXNombre(dep.Tabla1), table.tipo));
								dep.AliasTbl2 = dep.Tabla2 + dep.Tabla1;
							}
						}
					}
				}
				// The common table itself no longer appears in Tablas, only its aliased copies; a
				// common table with no dependencies disappears from it.
				this.Tablas = new List<strucTablas>(lstTablasAlias);
			}
		}

		/// <summary>
		/// Returns the fields of the dictionary entry whose element name equals Tipo and whose
		/// Nombre equals the table name, or null when there is none.
		/// </summary>
		public List<structCampos> listaCamposXTabla(string NombreTabla,string Tipo)
		{
			XmlNode nodeParent = xmldoc.SelectSingleNode("//Diccionario");
			foreach (XmlNode node in nodeParent.ChildNodes)
			{
				if (node.Name.CompareTo(Tipo) == 0)
				{
					foreach (XmlNode campo in node.ChildNodes)
					{
						if (campo.Name.CompareTo("Nombre") == 0 && campo.InnerText.CompareTo(NombreTabla) == 0)
						{
							return extraeCampos(node);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first table name in TblsGral with this description, or "" when none matches.
		/// </summary>
		public string buscaTablaXDesc(string Descripcion)
		{
			foreach (strucTablas strTables in TblsGral)
			{
				if (strTables.desc.CompareTo(Descripcion) == 0)
				{
					return strTables.name;
				}
			}
			return "";
		}

		/// <summary>
		/// Returns the first field in the selected groups for table Tabla whose description
		/// matches, or null when there is none.
		/// </summary>
		public structCampos buscaCampoXDesc(string Tabla, string Campo)
		{
			foreach (camposSel grpCampo in selField)
			{
				if (grpCampo.Tabla.name.CompareTo(Tabla) == 0)
				{
					foreach (structCampos campos in grpCampo.lstCampos)
					{
						if (campos.desc.CompareTo(Campo) == 0)
						{
							return campos;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as buscaCampoXDesc, but it matches on the field's name.
		/// </summary>
		public structCampos buscaCampoXNombre(string Tabla, string Campo)
		{
			foreach (camposSel grpCampo in selField)
			{
				if (grpCampo.Tabla.name.CompareTo(Tabla) == 0)
				{
					foreach (structCampos campos in grpCampo.lstCampos)
					{
						if (campos.name.CompareTo(Campo) == 0)
						{
							return campos;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the description of the first table in TblsGral with this name, or "" when none
		/// matches.
		/// </summary>
		public string buscaTablaXNombre(string Nombre)
		{
			foreach (strucTablas strTables in TblsGral)
			{
				if (strTables.name.CompareTo(Nombre) == 0)
				{
					return strTables.desc;
				}
			}
			return "";
		}


		/// <summary>
		/// Finds an aliased copy by rebuilding its description: names "Cliente" and "Venta" with
		/// descriptions "Clientes" and "Ventas" match the entry described as "Clientes_Ventas".
		/// </summary>
		public strucTablas getStructTabla(string Nombre1, string Nombre2) 
		{			
			foreach (strucTablas table in Tablas)
			{
				if (table.desc == buscaTablaXNombre(Nombre1) + "_" + buscaTablaXNombre(Nombre2))
				{
					return table;
				}
			}
			return null;
		}

		/// <summary>
		/// Only children named Campo count as fields; each field's Nombre, Descripcion and DataType
		/// are read.
		/// </summary>
		private List<structCampos> extraeCampos(XmlNode nodeParent)
		{
			List<structCampos> lstCampos = new List<structCampos>();
			foreach (XmlNode campos in nodeParent.ChildNodes)
			{
				if (campos.Name.CompareTo("Campo") == 0)
				{
					structCampos stCampo = new structCampos();
					foreach (XmlNode campo in campos.ChildNodes)
					{
						switch (campo.Name)
						{
							case "Nombre":
								stCampo.name = campo.InnerText;
								break;
							case "Descripcion":
								stCampo.desc = campo.InnerText;
								break;
							case "DataType":
								stCampo.datatype = DataType.GetStyleType(campo.InnerText);
								break;

						}
					}
					lstCampos.Add(stCampo);
				}
			}
			return lstCampos;
		}

		/// <summary>
		/// When no company is set, a dialog asks for one; a null choice throws. The company value
		/// then replaces {0} in the generated text, and braces anywhere else in that text would
		/// make String.Format throw.
		/// </summary>
		public string SqlConsulta(BriteVexParams ctiParam)
		{
			DialogSelEmpresa selEmpresa;
			if (ctiParam.Empresa == null || ctiParam.Empresa == "")
			{
				selEmpresa = new DialogSelEmpresa(ctiParam.Modulo, "");
				selEmpresa.ShowDialog();
				ctiParam.Empresa = selEmpresa.BDEmpresaSel;
				ctiParam.NombreEmpresa = selEmpresa.EmpresaSel; // Se agrega la referencia al nombre de la empresa
				selEmpresa.Dispose();
				if (ctiParam.Empresa == null)
				{
					throw new Exception("Necesitas conectarte a una empresa");
				}
			}
			return String.Format(GeneraConsulta(),ctiParam.Empresa);
		}

		/// <summary>
		/// Pairs each selected table with the table it should join to and adds the matching
		/// dependencies to lstJoins, without duplicating entries already there.
		/// </summary>
		public void AgregaJoin()
		{			
			/* Este método agrega el Join del listado de tablas obtenidas de las dependencias
			 * con las tablas seleccionadas para obtener los campos */

			string Tabla1, Tabla2;
			foreach (strucTablas table in selTable)
			{
				Tabla1 = table.name;
				Tabla2 = "";
				// Aliased copy: its partner's name comes from the description part after the first
				// "_", so "Clientes_Ventas" resolves to the table described as "Ventas".
				if (table.desc.IndexOf("_") >= 0)
				{
					Tabla2 = buscaTablaXDesc(table.desc.Substring(table.desc.IndexOf("_") + 1));
					if (Tabla1 != Tabla2)
					{
						foreach (strucDepends dep in Depends)
						{
							if (dep.Tabla1 == Tabla1 && dep.Tabla2 == Tabla2)
							{
								if (!lstJoins.Contains(dep))
								{
									lstJoins.Add(dep);
								}
							}
							// A dependency stored the other way round is added as a reversed copy;
							// its field lists are the same list objects as the original's, not
							// copies.
							if (dep.Tabla2 == Tabla1 && dep.Tabla1 == Tabla2)
							{
								strucDepends newdep = new strucDepends();
								newdep.Tabla1 = dep.Tabla2;
								newdep.Tabla2 = dep.Tabla1;
								newdep.Campos1 = dep.Campos2;
								newdep.Campos2 = dep.Campos1;
								newdep.AliasTbl1 = dep.AliasTbl2;
								newdep.AliasTbl2 = dep.AliasTbl1;
								//busca si la dependencia existe
								if (!lstJoins.Contains(newdep) && !lstJoins.Contains(dep))
								{
									lstJoins.Add(newdep);
								}
							}
						}
					}
				}
				else
				{
					// Plain table: every selected table, itself included, is tried as its partner;
					// pairing it with itself is skipped by the Tabla1/Tabla2 inequality checks.
					foreach (strucTablas table2 in selTable)
					{
						Tabla2 = table2.name;
						Tabla1 = table.name;
						if (table2.desc.IndexOf("_") >= 0)
						{
							// For an aliased partner, the dependency is looked up between the
							// partner's recovered table and the partner's own name.
							Tabla1 = buscaTablaXDesc(table2.desc.Substring(table2.desc.IndexOf("_") + 1));
							if (Tabla2 != Tabla1)
							{
								foreach (strucDepends dep in Depends)
								{
									if (dep.Tabla1 == Tabla1 && dep.Tabla2 == Tabla2)
									{
										if (!lstJoins.Contains(dep))
										{
											lstJoins.Add(dep);
										}
									}
									if (dep.Tabla2 == Tabla1 && dep.Tabla1 == Tabla2)
									{
										strucDepends newdep = new strucDepends();
										newdep.Tabla1 = dep.Tabla2;
										newdep.Tabla2 = dep.Tabla1;
										newdep.Campos1 = dep.Campos2;
										newdep.Campos2 = dep.Campos1;
										newdep.AliasTbl1 = dep.AliasTbl2;
										newdep.AliasTbl2 = dep.AliasTbl1;
										//busca si la dependencia existe
										if (!lstJoins.Contains(newdep) && !lstJoins.Contains(dep))
										{
											lstJoins.Add(newdep);
										}
									}
								}
							}
						}
						else
						{
							// Two plain tables are joined directly when a dependency links them in
							// either direction.
							if (Tabla2 != Tabla1)
							{ 
								foreach (strucDepends dep in Depends)
								{
									if (dep.Tabla1 == Tabla1 && dep.Tabla2 == Tabla2)
									{
										if (!lstJoins.Contains(dep))
										{
											lstJoins.Add(dep);
										}
									}
									if (dep.Tabla2 == Tabla1 && dep.Tabla1 == Tabla2)
									{
										strucDepends newdep = new strucDepends();										
										newdep.Tabla1 = dep.Tabla2;
										newdep.Tabla2 = dep.Tabla1;
										newdep.Campos1 = dep.Campos2;
										newdep.Campos2 = dep.Campos1;
										newdep.AliasTbl1 = dep.AliasTbl2;
										newdep.AliasTbl2 = dep.AliasTbl1;
										//busca si la dependencia existe
										if (!lstJoins.Contains(newdep) && !lstJoins.Contains(dep))
										{
											lstJoins.Add(newdep);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public List<strucDepends> listaJoins
		{
			get { return this.lstJoins; }
			set { this.lstJoins = value; }
		}

		/// <summary>
		/// Builds the statement when at least one field group exists and no selected table is a
		/// stored procedure; otherwise all three parts stay null and the concatenation returns "".
		/// </summary>
		public string GeneraConsulta()
		{
			string strQuery = null;
			string strFrom = null;
			string strWhere = null;
			bool isStored = false;
			foreach (strucTablas ulTablas in selTable)
			{
				if (ulTablas.tipo.CompareTo("StoreProc") == 0)
				{
					isStored = true;
					break;
				}
			}

			if (selField.Count > 0 && !isStored)
			{
				strQuery = "SELECT ";
				strFrom = " FROM ";
				string tabla = null;
				foreach (camposSel campo in selField)
				{
					if (campo.Tabla.desc.IndexOf("_") >= 0)
					{
						// Same rule as the dependency aliases: an aliased copy of "Cliente" paired
						// with "Venta" is referenced as "ClienteVenta".
						string tabla2 = buscaTablaXDesc(campo.Tabla.desc.Substring(campo.Tabla.desc.IndexOf("_") + 1));
						tabla = campo.Tabla.name + tabla2;
					}
					else
					{
						tabla = campo.Tabla.name;
					}
					foreach (structCampos campos in campo.lstCampos)
					{
						// Each column gets a "description.field description" label, for example
						// Cliente.Nombre AS [Clientes.Nombre], followed by ", ".
						strQuery += tabla + "." + campos.name + " AS [" + campo.Tabla.desc + "." + campos.desc + "], "; //Selecciona los campos de las tablas
					}
				}
				// Removes the ", " left after the last column.
				strQuery = strQuery.Substring(0, strQuery.Length - 2);

				//busca si recibe tablas sueltas o no.
				if (lstJoins.Count > 0)
				{
					foreach (strucDepends dep in lstJoins)
					{
						if (dep.Tabla1 == null)
						{
							// One join without Tabla1 clears the whole loaded join list.
							lstJoins.Clear();
							break;
						}
					}
				}
				// With more than one table, joins are always rebuilt from the dependencies; a
				// single table keeps whatever joins were loaded.
				if (selTable.Count > 1)
				{
					lstJoins.Clear();
					AgregaJoin();
				}
				// Reset before the FROM text is built from this instance.
				lstTblIn.Clear();			

				CtiGeneraFrom frmCreator = new CtiGeneraFrom(this);
				strFrom = " FROM " + frmCreator.generaFrom();				
				if (lstGrpFiltros.Count > 0)
				{
					strWhere = " WHERE ";					
					foreach (grpFiltros grp in lstGrpFiltros)
					{
						string str = "";
						// Group connector "Y" becomes AND and "O" becomes OR; anything else adds
						// nothing, which is what the first group needs so the clause does not
						// start with an operator.
						if (grp.Operador == "Y")
						{
							str = " AND ";
						}
						else if (grp.Operador == "O")
						{
							str = " OR ";
						}
						else 
						{
							str = "";
						}
						strWhere += str + "(";
						foreach (strucFiltros fils in grp.Filtros)
						{
							if (fils.conector == "Y")
							{
								str = " AND ";
							}
							else if (fils.conector == "O")
							{
								str = " OR ";
							}
							else
							{
								str = "";
							}
							string tblName = "";
							// Resolves the column prefix the same way as the SELECT list, so
							// aliased tables use name plus partner name.
							foreach(strucTablas table in selTable)
							{
								if(table.name == fils.tabla)
								{
									if (table.desc.IndexOf("_") >= 0)
									{
										tblName = fils.tabla + buscaTablaXDesc(table.desc.Substring(table.desc.IndexOf("_") + 1));
										break;
									}
									else
									{
										tblName = fils.tabla;
										break;
									}
								}
							}
							// ValorStr must carry both the operator and the value; for example,
							// one group and one filter with ValorStr " = 1" give " WHERE (
							// LTRIM(RTRIM(T.c)) = 1)".
							strWhere += str + " LTRIM(RTRIM(" + tblName + "." + fils.stCampo.name + "))" + fils.ValorStr;
						}						
						
						strWhere += ")";
					}
				}
			}
			return strQuery + strFrom + strWhere;
		}

		/// <summary>
		/// Searches TblsGral, the plain tables, and returns null when no table matches.
		/// </summary>
		public strucTablas getTableByName(string name)
		{
			foreach (strucTablas table in TblsGral)
			{
				if (table.name == name)
				{
					return table;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches only the selected tables, so aliased descriptions such as "Clientes_Ventas" can
		/// match.
		/// </summary>
		public strucTablas getTableByDesc(string description)
		{
			foreach (strucTablas table in selTable)
			{
				if (table.desc == description)
				{
					return table;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares by ToString text, so the integer 5 and the string "5" count as equal.
		/// </summary>
		private bool buscaElemento(object[] lista, object elemento)
		{
			foreach (object item in lista)
			{
				if (item.ToString() == elemento.ToString())
				{
					return true;
				}
			}
			return false;
		}
	}
}
