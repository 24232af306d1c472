/*
 * Holds one requested article for WPF display: the quantity asked for, the branches whose stock
 * can cover it, and the quantity taken from the chosen branch. The line constructor filters a
 * branch-to-stock dictionary into BranchDataList, and each BranchData points back to this object.
 * CalculateDistance and CalculateTotalAmountBranch both read SelectedBranchData, so a branch must
 * be selected before either is called. CalculateTotalAmountBranch offers quantities from 1 upward
 * and lowers the pending quantity, either here or on linkedArticleData when one is set. It then
 * marks the remaining stock through setWarningAmount.
 */
using MileLio.Entities;
using static MileLio.Entities.FacturaSelectionData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;


namespace MileLio.Commons.UI.OMS
{
    public class ArticleBranchData : INotifyPropertyChanged
    {
        public string ArticleName { get; set; }
        public string SKUCode { get; set; }
        public int? PendingAmount { get; set; }
        public Sucursal Branch { get; set; }
        
        public double Amount { get; set; }
        public string ImgSource { get; set; }

        public ObservableCollection<BranchData> BranchDataList { get; set; }
        public int? SelectedAmountIndex { get; set; }
        public BranchData SelectedBranchData { get; set; }
        public int SelectedAmount { get; set; }
        public List<int> TotalAmountInBranch { get; set; }
        public int? AmountAfterOrder { get; set; }
        public string LowAmount { get; set; }
        public List<Sucursal> ArticleBranches { get; set; }
        public ArticleBranchData linkedArticleData { get; set; }

        public Brush EmptyBranchList { get; set; }

        /// <summary>
        /// Amount must be assigned before LoadArticleBranches, which uses it as the minimum stock a
        /// branch needs in order to be listed. TotalAmountInBranch stays null on this path.
        /// </summary>
        public ArticleBranchData(FacturaLineaSelectionData line, Dictionary<Sucursal, int> articleBranchAmount)
        {
            ArticleName = line.TextoLinea;
            SKUCode = line.IDSKUEmpresa.ToString();
            Branch = null;
            Amount = line.Cantidad;
            LoadArticleBranches(articleBranchAmount);
            // calculateAmountAfterOrder returns zero, so rows built here start with
            // AmountAfterOrder at zero and LowAmount unset.
            AmountAfterOrder = calculateAmountAfterOrder();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both lists keep only branches whose stock is at least Amount; for Amount 4, stock values
        /// of 3, 4 and 10 keep the last two. BranchDataList is sorted by branch name, while
        /// ArticleBranches keeps dictionary order. When no branch qualifies the brush becomes red;
        /// otherwise it stays null.
        /// </summary>
        private void LoadArticleBranches(Dictionary<Sucursal, int> artBranchAmount)
        {
            List<Sucursal> branchesWithEnoughStock = artBranchAmount.Where(x => x.Value >= Amount).Select(y => y.Key).ToList();
            ArticleBranches = branchesWithEnoughStock;
            BranchDataList = new ObservableCollection<BranchData>(BranchData.BranchDataListFromBranches(artBranchAmount, this).Where(x => x.AvailableAmount >= Amount).OrderBy(a => a.Branch.Nombre));
            if (BranchDataList.Count==0)
            {
                EmptyBranchList = Brushes.Red;
            }
        }

        public override string ToString()
        {
            return ArticleName;
        }

        public ArticleBranchData() { }

        public ArticleBranchData(string artname, string sku, Sucursal b, double am)
        {
            ArticleName = artname;
            SKUCode = sku;
            Branch = b; 
            Amount = am;
            // With AmountAfterOrder null, the lifted comparison below is false, so on this path
            // LowAmount always starts as Black.
            AmountAfterOrder = null;

            if (AmountAfterOrder < 3)
            {
                LowAmount = "Red";
            }
            else
            {
                LowAmount = "Black";

            }
            ArticleBranches = new List<Sucursal>();

            TotalAmountInBranch = new List<int>();

            linkedArticleData = null;
            // The cast truncates a fractional quantity, so 2.7 becomes 2.
            PendingAmount = (int)am;
            // The image address is chosen by an exact, case-sensitive article name, and any other
            // name leaves ImgSource null.
            if (artname.Equals("Controlador Midi Maudio Keystation 49 Mk3"))
            {
                ImgSource = "https://images.example/catalogo/KEYSTATION49MK3/460x460/controlador-midi-keystation-49-mk3.jpg";
            }
            else if (artname.Equals("Flauta Dulce Yamaha Yrs23"))
            {
                ImgSource = "https://images.example/catalogo/YRS23/2000-2000/flauta-dulce-yamaha-yrs23.jpg";

            }
            else if (artname.Equals("organo Casio Infantil Sa76"))
            {

                ImgSource = "https://images.example/catalogo/SA76/2000-2000/organo-casio-infantil-sa76.jpg";

            }

        }

        public void setBranches(List<Sucursal> branches)
        {
            ArticleBranches = branches;

        }

        public void setLowAmount()
        {
            LowAmount = "Red";
        }

        public void setHighAmount()
        {
            LowAmount = "Black";

        }

        /// <summary>
        /// A null AmountAfterOrder compares false and gives Black. With a threshold of 3, a value
        /// of 3 or less gives Red.
        /// </summary>
        public void setWarningAmount(int threshold)
        {
            if (AmountAfterOrder <= threshold)
            {
                setLowAmount();
            }
            else
            {
                setHighAmount();
            }
        }

        /// <summary>
        /// Measures from this row's Branch to br and writes the result into SelectedBranchData, so
        /// both must be set. GetDistanceTo returns metres, so 1234.5 m is shown as 1.23 Km, using
        /// the current culture's decimal separator.
        /// </summary>
        public void CalculateDistance(Sucursal br)
        {
            System.Device.Location.GeoCoordinate coordenadaSucursal = new System.Device.Location.GeoCoordinate((double)Branch.UbicacionLatitud, (double)Branch.UbicacionLongitud);
            System.Device.Location.GeoCoordinate coordenadaOtra = new System.Device.Location.GeoCoordinate((double)br.UbicacionLatitud, (double)br.UbicacionLongitud);
            SelectedBranchData.Distance = (coordenadaSucursal.GetDistanceTo(coordenadaOtra) / 1000).ToString("0.##") + " Km";
        }

        private int calculateAmountAfterOrder()
        {
            return 0;
        }

        /// <summary>
        /// Requires Branch, SelectedBranchData and TotalAmountInBranch to be set, and only the
        /// four-argument constructor creates that list. The local Amount hides the property, so
        /// this.Amount below means the requested quantity.
        /// </summary>
        public void CalculateTotalAmountBranch(Sucursal branch)
        {
            int Amount = 0;
            if (this.Branch.Nombre.Equals("Montevideo Shopping"))
            {
                if (this.ArticleName == "Controlador Midi Maudio Keystation 49 Mk3")
                {
                    Amount = 15;
                }
                else
                {
                    Amount = 7;
                }
                
            }
            else if (this.Branch.Nombre.Equals("Centro"))
            {
                if (this.ArticleName == "Controlador Midi Maudio Keystation 49 Mk3")
                {
                    Amount = 3;
                }
                else
                {
                    Amount = 6;
                }
            }
            else if (this.Branch.Nombre.Equals("Tres Cruces"))
            {
                Amount = 3;
            }
            else if (this.Branch.Nombre.Equals("Punta Carretas Shopping"))
            {
                Amount = 15;
            }
            else if (this.Branch.Nombre.Equals("Nuevocentro Shopping"))
            {
                Amount = 20;
            }
            // Appends quantities from 1 up to the smaller of the branch stock and the pending
            // quantity, using the linked row's pending quantity when one is set. With stock 5 and
            // pending 3, it adds 1, 2 and 3 and leaves index at 4, so index - 2 gives 2, the
            // position of the last value added. When nothing is added, because stock or pending is
            // zero, the index ends as -1.
            int index = 1;
            Amount = SelectedBranchData.AvailableAmount;
            for (int i = 1; i <= Amount; i++)
            {
                if (linkedArticleData != null && i > linkedArticleData.PendingAmount)
                {
                    index = i;
                    break;
                }
                else if (linkedArticleData == null && i > PendingAmount)
                {
                    index = i;
                    break;

                }
                TotalAmountInBranch.Add(i);
                index++;    
            }


            SelectedAmountIndex = index - 2;

            // Uses the last (largest) offered quantity. With no stock or nothing pending the list
            // is empty and the quantity counts as zero.
            if (linkedArticleData == null)
            {
            // A requested 5 minus 3 offered leaves 2 pending.
            PendingAmount = (int)this.Amount 
                            - TotalAmountInBranch.LastOrDefault();
            }
            else
            {
                // Linked rows lower the shared linkedArticleData's pending quantity, so later rows
                // linked to it are offered fewer units.
                linkedArticleData.PendingAmount = linkedArticleData.PendingAmount
                                                    - TotalAmountInBranch.LastOrDefault();
            }

            if (SelectedAmountIndex != null)
            {
                SelectedAmount = TotalAmountInBranch.LastOrDefault();
            }

            // Stock 5 minus 3 selected gives 2, which is at most 3 and so sets LowAmount to Red.
            AmountAfterOrder = (int)(SelectedBranchData.AvailableAmount - SelectedAmount);
            setWarningAmount(3);
        }
    }
}
