/*
 * Pairs a branch with an article row and the stock that branch can supply, so it can be listed as
 * a selectable option. AmountTaken starts at 1, and Distance stays null until
 * ArticleBranchData.CalculateDistance fills it. One factory looks stock up in a fixed table keyed
 * by article and branch name, and the other reads it from a branch-to-stock dictionary. Both set
 * every entry's back-reference to the same ArticleBranchData.
 */
using MileLio.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>
    /// Clase auxiliar para almacenar la sucursal y la cantidad del articulo que tomo
    /// </summary>
    public class BranchData 
    {
        public Sucursal Branch { get; set; }
        public int AmountTaken { get; set; }
        public int AvailableAmount { get; set; }
        public ArticleBranchData ArtData { get; set; }
        public int TotalAmount { get; set; }

        public string Distance { get; set; }
        /// <summary>
        /// Needs non-null b and art, because CalculateAvailableAmount reads both of their names.
        /// </summary>
        public BranchData(Sucursal b, ArticleBranchData art)
        {
            AmountTaken = 1;
            Distance=null;
            Branch = b;
            ArtData = art;
            CalculateAvailableAmount();
        }
        public BranchData(Sucursal b, ArticleBranchData art, int avAmount)
        {
            AmountTaken = 1;
            Distance=null;
            Branch = b;
            ArtData = art;
            AvailableAmount = avAmount;
        }

        /// <summary>
        /// Builds one entry per branch and keeps the order of the given list.
        /// </summary>
        public static ObservableCollection<BranchData> BranchDataListFromBranches(List<Sucursal> Branches, ArticleBranchData art)
        {
            List<BranchData> aux = new List<BranchData>();
            foreach (Sucursal b in Branches)
            {
                aux.Add(new BranchData(b, art));
            }

            return new ObservableCollection<BranchData>(aux);
        }

        /// <summary>
        /// Entries follow the dictionary's key enumeration order; ArticleBranchData filters and
        /// sorts them afterwards.
        /// </summary>
        public static ObservableCollection<BranchData> BranchDataListFromBranches(Dictionary<Sucursal, int> branchesAmount, ArticleBranchData art)
        {
            List<BranchData> aux = new List<BranchData>();
            foreach (var item in branchesAmount.Keys)
            {
                aux.Add(new BranchData(item, art, branchesAmount[item]));
            }

            return new ObservableCollection<BranchData>(aux);
        }

        public override string ToString()
        {
            // Produces text such as Centro (3), showing the branch name and its stock.
            return $"{Branch.Nombre} ({AvailableAmount})";
        }

        /// <summary>
        /// Matches exact, case-sensitive article and branch names. Any combination not listed
        /// leaves AvailableAmount at its default of zero.
        /// </summary>
        private void CalculateAvailableAmount()
        {
            if (ArtData.ArticleName == "Controlador Midi Maudio Keystation 49 Mk3")
            {
                if (Branch.Nombre == "Centro")
                {
                    AvailableAmount = 3;
                }
                else if (Branch.Nombre == "Montevideo Shopping")
                {
                    AvailableAmount = 15;
                }
            }
            else if (ArtData.ArticleName == "Flauta Dulce Yamaha Yrs23")
            {
                if (Branch.Nombre == "Tres Cruces")
                {
                    AvailableAmount = 3;
                }
                else if (Branch.Nombre == "Punta Carretas Shopping")
                {
                    AvailableAmount = 15;

                }
                else if (Branch.Nombre == "Nuevocentro Shopping")
                {
                    AvailableAmount = 20;

                }
            }
            else if (ArtData.ArticleName == "organo Casio Infantil Sa76")
            {
                if (Branch.Nombre == "Centro")
                {
                    AvailableAmount = 6;
                }
                else if (Branch.Nombre == "Montevideo Shopping")
                {
                    AvailableAmount = 7;
                }
            }
        }
    }

    
}
