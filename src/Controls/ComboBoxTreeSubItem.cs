using MileLio.Commons.Utils;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Data;

namespace MileLio.Commons.UI.Controls
{
	/// <summary>
	/// Clase que representa un elemento del arbol
	/// </summary>
	public class ComboBoxTreeSubItem : IComboBoxItreeItem
	{

		#region Propiedades
		public object Source { get; set; }
		public string Display { get; set; }

		public List<ComboBoxTreeSubItem> Items { get; set; }

		public bool IsEnabled { get; set; }

		public int Level { get; set; }

		public bool Visible { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Builds the node and, recursively, all accepted descendants; each node adds itself to
		/// compCollection after its children, so children come before their parent in the flat
		/// collection.
		/// </summary>
		public ComboBoxTreeSubItem(CompositeCollection compCollection, object source, string displayPath, string displayMemeber, string itemsPath, int firstLevelEnabled, int level, EventHandler<FilterItemEventArgs> filterItem, string visiblePath, string enabledPath)
		{
			//Calcular la propiedad isEnabled
			this.Level = level;
			// Nodes shallower than firstLevelEnabled are disabled; e.g. firstLevelEnabled 1
			// disables only the level 0 roots.
			this.IsEnabled = (level >= firstLevelEnabled);
			this.Source = source;
			this.Items = new List<ComboBoxTreeSubItem>();
			if (!StringUtils.IsNullOrWhiteSpace(enabledPath))
			{
				//Buscamos la propiedad de la entidad en la que miramos si está habilitado
				PropertyInfo prop = this.Source.GetType().GetProperty(enabledPath);
				if (prop != null)
				{
					bool value = (bool)prop.GetValue(source, null);
					// The enabled property can only turn a node off, never re-enable one below
					// firstLevelEnabled; a missing property is ignored.
					if (!value) this.IsEnabled = false;
				}
			}



			//Obtenemos la propiedad para el display del elemento

			if (!string.IsNullOrEmpty(displayPath))
			{
				//Buscamos la propiedad del arbol que guarda lo que queremos mostrar sobre el elemento
				PropertyInfo prop = this.Source.GetType().GetProperty(displayPath);
				if (prop == null)
				{
					// A wrong displayPath fails hard, unlike wrong enabled or visible paths, which
					// are skipped.
					throw new ArgumentException("No se encontró la propiedad " + displayPath + " en el tipo " + source.GetType().FullName);
				}
				//Recuperamos la propiedad del objeto que se va a mostrar
				object displayItem = prop.GetValue(this.Source, null);
				if (string.IsNullOrEmpty(displayMemeber))
				{
					// A null value in the display property throws here.
					this.Display = displayItem.ToString();
				}
				else
				{
					//Buscamos la propiedad del tipo que ocntiene lo que se va a mostrar
					PropertyInfo propDisplayParent = displayItem.GetType().GetProperty(displayMemeber);
					if (propDisplayParent == null)
					{
						throw new ArgumentException("No se encontró la propiedad " + displayMemeber + " en el tipo " + displayItem.GetType().FullName);
					}
					// A null display member value also throws on ToString.
					this.Display = propDisplayParent.GetValue(displayItem, null).ToString();
				}
			}
			else
			{
				//No se indica la propiedad a mostrar, cojemos el ToString()
				this.Display = source.ToString();
			}

			//Obtenemos la propiedad sobre la que se calcula la jerarquia
			if (!string.IsNullOrEmpty(itemsPath))
			{
				//Buscamos la propiedad que tiene los items sobre los que está asociado este elemento
				PropertyInfo itemsProp = this.Source.GetType().GetProperty(itemsPath);
				if (itemsProp == null)
				{
					throw new ArgumentException("No se encontró la propiedad " + itemsPath + " en el tipo " + source.GetType().FullName);
				}

				//Cojemos el objeto que ye un nivel de arbol bajo
				System.Collections.IEnumerable propArbolNivelBajo = itemsProp.GetValue(source, null) as System.Collections.IEnumerable;
				// A null or non-enumerable children property leaves Items empty.
				if (propArbolNivelBajo != null)
				{
					//Generamos recursivamente los mismos elementos con los elementos de abajo del arbol
					foreach (object item in propArbolNivelBajo)
					{
						FilterItemEventArgs e = new FilterItemEventArgs();
						// Without a filter handler every child is accepted, since Accepted starts
						// true.
						if (filterItem != null) filterItem(item, e);
						// Rejected children are skipped along with their whole subtree.
						if (e.Accepted) Items.Add(new ComboBoxTreeSubItem(compCollection, item, displayPath, displayMemeber, itemsPath, firstLevelEnabled, level + 1, filterItem, visiblePath, enabledPath));
					}
				}
			}

			//Añadimos si está habilitado o no la visibilidad del item
			if (!StringUtils.IsNullOrWhiteSpace(visiblePath))
			{
				PropertyInfo visibleProp = this.Source.GetType().GetProperty(visiblePath);
				// If visiblePath names no property, Visible stays false and the node is hidden.
				if (visibleProp != null)
				{
					//Se creará el item, pero si no es visible solo se actualiza la propiedad de visible a false
					this.Visible = (bool)visibleProp.GetValue(source, null);
				}
			}
			else this.Visible = true;

			compCollection.Add(this);
		}
		#endregion

		public override string ToString()
		{
			return this.Display;
		}
	}
}
