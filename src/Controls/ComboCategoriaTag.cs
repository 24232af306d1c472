/*
 * Bundles what a category combo carries as its tag: structure, category, parent label and child
 * combos, starting with none.
 */
using MileLio.Entities;
using System.Collections.Generic;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Controls
{
  public class ComboCategoriaTag
  {
    public EstructuraUnidadGestion Estructura;
    public CategoriaProducto Categoria;
    public TextBlock TxtBlockPadre;
    public List<LookUpEditExtended> CombosCategoriasHijas = new List<LookUpEditExtended>();
  }
}
