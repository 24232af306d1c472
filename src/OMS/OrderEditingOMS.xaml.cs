/*
 * A WPF screen that splits the articles of an order across branches holding stock, chooses a
 * pickup branch, and collects a message and observations. ArticleGrid is bound to ArticleList,
 * where each row is either a main article or a pending row whose linkedArticleData points at its
 * main row and covers quantity not yet assigned. The branch and quantity combo handlers update a
 * row, then UpdatePendingAmount and RefreshPendingAmounts recompute what is left and add or remove
 * linked rows through AddPendingItem. With CargarDesdeFactura the rows come from CurrentInvoice
 * lines plus a stock query; otherwise they are built in code. Choosing a pickup branch runs
 * CalculateDistances, which with an invoice rebuilds the MapData dots that OpenMap shows.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Map;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.OMS;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>
    /// Interaction logic for OrderEditingOMS.xaml
    /// </summary>
    public partial class OrderEditingOMS : CasoUso, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by LoadInvoice. Whether it is null decides which branch CalculateDistances takes,
        /// and FinishOrderEditing reads its ID.
        /// </summary>
        public FacturaSelectionData CurrentInvoice { get; set; }

        public ArticleBranchData SelectedItem { get; set; }
        public List<BranchData> BranchesList { get; set; }
        public Sucursal PickupBranch { get; set; }
        public ClientData Client { get; set; }

        /// <summary>
        /// Several methods replace this with a new collection, so ArticleGrid.ItemsSource is
        /// reassigned after each change; a stale reference would miss rows.
        /// </summary>
        public ObservableCollection<ArticleBranchData> ArticleList { get; set; }

        public long ArticleAmount { get; set; }

        public Dictionary<ArticleBranchData, int> MainArticlesPendingDic { get; set; }
        /// <summary>
        /// Maps a branch to a distance text such as "4 Km". tempGenerateTempDistances fills it, and
        /// CalculateDistances reads it when there is no invoice.
        /// </summary>
        public Dictionary<Sucursal, string> tempDistance { get; set; }
        public Dictionary<ArticleBranchData, BranchData> ArticleBranchDic { get; set; }

        public OrderEditingOMS()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CargarDesdeFactura keeps its default false, so LoadArticleGrid builds the rows in code.
        /// InitializeComponent runs first because that path writes lblTotalAmount and ArticleGrid.
        /// </summary>
        public OrderEditingOMS(IIPointApp app) : base(app)
        {
            // On this path Client comes from literal values, while the invoice constructor looks
            // it up through LoadInvoice.
            ClientData tempClient = new ClientData("Ana Torres", "091000000", "ana.torres@mail.example", "1.234.567-8");

            tempDistance = new Dictionary<Sucursal, string>();
            Client = tempClient;
            InitializeComponent();
            LoadArticleGrid();

            BranchesList = new List<BranchData>();
            ArticleBranchDic = new Dictionary<ArticleBranchData, BranchData>();
            PickupBranch = null;
            ArticleGrid.DataContext = this;
            DataContext = this;
        }

        /// <summary>
        /// The order matters here. CargarDesdeFactura must be true before LoadArticleGrid so that it
        /// reads the invoice lines, and PickupBranches and MapData must exist before it adds to them.
        /// LoadInvoice must set CurrentInvoice before the grid is loaded, and InitializeComponent
        /// must run before it because cmbPickup and ArticleGrid are used there.
        /// </summary>
        public OrderEditingOMS(IIPointApp app, FacturaSelectionData invdata) : base(app)
        {
            tempDistance = new Dictionary<Sucursal, string>();
            CargarDesdeFactura = true;
            PickupBranches = new List<Sucursal>();
            MapData = new List<MapDot>();
            LoadInvoice(invdata);
            InitializeComponent();

            LoadArticleGrid();
            BranchesList = new List<BranchData>();
            ArticleBranchDic = new Dictionary<ArticleBranchData, BranchData>();

            DataContext = this;

        }

        /// <summary>
        /// Stores the invoice, then finds the retail client by the invoice's document number.
        /// Client is built from the first result, with first name and surname joined by a space.
        /// </summary>
        public void LoadInvoice(FacturaSelectionData invData)
        {
            FacturaSelectionData data = invData;

            SetSuspendedInvoice(data);

            // Only the document number is given as a filter; the other text filters are empty
            // strings.
            var client = Facade.GetClientesRetailByFilters("", invData.ClienteNroDocumento, "", "", "", true, false, null);
            var c = client[0];
            Client = new ClientData(c.Nombre + " " + c.Apellido, c.Celular, c.Email, c.DocumentoIdentidad);
        }

        public void SetSuspendedInvoice(FacturaSelectionData invoice)
        {
            CurrentInvoice = invoice;
        }
        /// <summary>
        /// Handler for a row's quantity combo. SelectedItem is cast to int?, so with no selection
        /// the handler does nothing. For a main row with Amount 5 and 3 chosen, PendingAmount
        /// becomes 2 and AmountAfterOrder becomes the branch's available amount minus 3. Its linked
        /// rows are then dropped so RefreshPendingAmounts can add one fresh pending row for the 2
        /// left. A linked row recomputes its main row instead.
        /// </summary>
        private void ArticleAmountBranchChanged(object sender, SelectionChangedEventArgs e)
        {
            ArticleGrid.DataContext = this;
            ComboBox comboBox = sender as ComboBox;
            int? selectedAmount = comboBox.SelectedItem as int?;
            ArticleBranchData art = comboBox.DataContext as ArticleBranchData;
            if (selectedAmount != null)
            {
                art.SelectedAmount = (int)selectedAmount;

                if (art.linkedArticleData == null)
                {
                    art.PendingAmount = (int)art.Amount - (int)selectedAmount;
                    art.AmountAfterOrder = art.SelectedBranchData.AvailableAmount - (int)selectedAmount;
                    art.setWarningAmount(3);
                    List<ArticleBranchData> ArticleListList = ArticleList.ToList();
                    ArticleListList.RemoveAll(x => x.linkedArticleData == art);
                    // A new collection is built from the filtered copy, which is why the grid is
                    // rebound before the handler ends.
                    ArticleList = new ObservableCollection<ArticleBranchData>(ArticleListList);
                    RefreshPendingAmounts();
                } else
                {
                    UpdatePendingAmount(art);
                    
                }



                if (art.linkedArticleData == null)
                {
                    art.AmountAfterOrder = art.SelectedBranchData.AvailableAmount - art.SelectedAmount;
                    art.setWarningAmount(3);

                }
                ArticleGrid.ItemsSource = ArticleList;
                ArticleGrid.Items.Refresh();

            }
        }

        /// <summary>
        /// Recomputes the main row's pending as Amount minus every SelectedAmount in its group. The
        /// first check subtracts each linked row; the second subtracts the main row itself when the
        /// loop reaches it. Example: Amount 10, main row 5, linked rows 3 and 2, gives pending 0.
        /// The order of rows does not affect the result.
        /// </summary>
        private void UpdatePendingAmount(ArticleBranchData art)
        {
            art.linkedArticleData.PendingAmount = (int)art.linkedArticleData.Amount;
            foreach (ArticleBranchData a2 in ArticleList)
            {
                if (a2.linkedArticleData == art.linkedArticleData)
                {
                    art.linkedArticleData.PendingAmount -= a2.SelectedAmount;

                }
                if (a2 == art.linkedArticleData)
                {
                    a2.PendingAmount -= a2.SelectedAmount;

                }
            }

            RefreshPendingAmounts();
        }

        /// <summary>
        /// Two sources of rows. Without an invoice, the articles and branches are built in code.
        /// With an invoice, each invoice line becomes a row whose branch options are the branches
        /// with stock of its SKU.
        /// </summary>
        private void LoadArticleGrid()
        {
            if (!CargarDesdeFactura)
            {
                ObservableCollection<ArticleBranchData> articleList = InitializeArticles();
                InitializeBranches(articleList);
                ArticleList = articleList;
                ArticleGrid.ItemsSource = articleList;
            } else
            {

                List<ArticleBranchData> articles = new List<ArticleBranchData>();

                List<FacturaSelectionData.FacturaLineaSelectionData> lines = CurrentInvoice.Lineas;
                // One stock query covers every line's SKU. Only records with positive theoretical
                // availability come back, so a branch without stock never becomes an option.
                List<ConsultaStock> responses = GetStockResponse(lines);
                foreach (FacturaSelectionData.FacturaLineaSelectionData linea in lines)
                {
                    // Maps branch to available quantity for this line's SKU. ToDictionary throws
                    // if the same branch appears twice for one SKU.
                    Dictionary<Sucursal, int> quickRef = responses.Where(x => x.IDSkuEmpresa == linea.IDSKUEmpresa).Select(y => new { br = y.Sucursal, cant = y.CantDisponibleTeorica }).ToDictionary(a => a.br, a => (int)a.cant);
                    // PickupBranches grows into the union of branches that stock any line. Union
                    // depends on Sucursal equality. The pickup combo is re-sorted by Nombre after
                    // each line.
                    PickupBranches = PickupBranches.Union(quickRef.Keys.ToList()).ToList();
                    cmbPickup.ItemsSource = PickupBranches.OrderBy(a => a.Nombre).ToList();
                    cmbPickup.Items.Refresh();

                    ArticleBranchData loadArt = new ArticleBranchData(linea, quickRef);
                    // The SKU is loaded only to reach the product's main image ID. When there is
                    // one, the full image is stored in ImgSource as Base64 text.
                    SKUEmpresa sku = Facade.GetSKUEmpresaByID(new EntityID<SKUEmpresa>(linea.IDSKUEmpresa.Value), true, false, null, false);
                    long? imageId = sku.ProductoEmpresa.Producto.IDImagenPrincipal;
                    if (imageId.HasValue)
                    {
                        byte[] image = Facade.GetFullSizeImage(imageId.Value);
                        loadArt.ImgSource = Convert.ToBase64String(image);
                    }
                    articles.Add(loadArt);


                }
                ArticleList = new ObservableCollection<ArticleBranchData>(articles);
                ArticleGrid.ItemsSource = ArticleList;
                ArticleGrid.Items.Refresh();
                // Shows the number of rows, not the sum of quantities.
                lblTotalAmount.Text = ArticleList.Count.ToString();
            }

        }

        /// <summary>
        /// Every line must have IDSKUEmpresa, since .Value is read. Entities are turned into
        /// selection data, and stock is queried for all branch IDs from GetSucursalesByFilters
        /// called with null filters.
        /// </summary>
        private List<ConsultaStock> GetStockResponse(List<FacturaSelectionData.FacturaLineaSelectionData> lines)
        {
            List<EntityID<SKUEmpresa>> skuIds = lines.Select(x => new EntityID<SKUEmpresa>(x.IDSKUEmpresa.Value)).ToList();
            List<SKUEmpresa> res = Facade.GetSKUsEmpresaByIDs(skuIds);
            List<long> sucs = Facade.GetSucursalesByFilters(null, null, null, false, _QueryHelper).Select(x => x.ID).ToList();
            List<SKUEmpresaSelectionData> sKUEmpresaSelectionDatas = res.Select(x =>
            {
                SKUEmpresaSelectionData d = new SKUEmpresaSelectionData();
                return d.CreateSelectionDataFromEntity(x) as SKUEmpresaSelectionData;
            }).ToList();

            return Facade.GetConsultaStockSKUsEmpresa(sKUEmpresaSelectionDatas, sucs).Where(y => y.CantDisponibleTeorica > 0).ToList();
        }
        /// <summary>
        /// Builds a BitmapImage whose StreamSource is a MemoryStream over the array. Source
        /// properties must be set between BeginInit and EndInit.
        /// </summary>
        public ImageSource byteArrToImg(byte[] bytearr)
        {
            BitmapImage image = new BitmapImage();
            MemoryStream byteStream = new MemoryStream(bytearr);
            image.BeginInit();
            image.StreamSource = byteStream;
            image.EndInit();
            return image;
        }
        private void ArticleGridClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void LoadBranchGrid()
        {
            List<Sucursal> branches = GetBranches();
        }

        /// <summary>
        /// Rows at index 0 and 2 get the two-branch set and every other row the three-branch set.
        /// BranchDataList is then derived from the branches each row keeps. With the three rows of
        /// InitializeArticles, only index 1 gets three branches.
        /// </summary>
        public void InitializeBranches(ObservableCollection<ArticleBranchData> artList)
        {

            Sucursal[] branches1 = { new Sucursal("Centro", 1), new Sucursal("Montevideo Shopping", 2) };
            Sucursal[] branches2 = { new Sucursal("Tres Cruces", 3), new Sucursal("Punta Carretas Shopping", 4), new Sucursal("Nuevocentro Shopping", 5) };


            for (int i = 0; i < artList.Count; i++)
            {

                if (i == 0 || i == 2)
                {
                    artList[i].setBranches(branches1.ToList());
                    artList[i].BranchDataList = BranchData.BranchDataListFromBranches(artList[i].ArticleBranches, artList[i]);
                }
                else
                {
                    artList[i].setBranches(branches2.ToList());
                    artList[i].BranchDataList = BranchData.BranchDataListFromBranches(artList[i].ArticleBranches, artList[i]);
                }
            }
        }
        /// <summary>
        /// Three rows with amounts 5, 10 and 2, so ArticleAmount and the label both become 3. It
        /// writes lblTotalAmount, so it needs InitializeComponent to have run.
        /// </summary>
        public ObservableCollection<ArticleBranchData> InitializeArticles()
        {
            ObservableCollection<ArticleBranchData> res = new ObservableCollection<ArticleBranchData>
            {
                new ArticleBranchData("Controlador Midi Maudio Keystation 49 Mk3", "3389", null, 5) ,
                new ArticleBranchData("Flauta Dulce Yamaha Yrs23", "2294", null, 10),
                new ArticleBranchData("organo Casio Infantil Sa76", "5122", null, 2)
            };

            ArticleAmount = res.Count;
            lblTotalAmount.Text = res.Count.ToString();
            return res;
        }

        /// <summary>
        /// Handler for a row's branch combo; a null selection is ignored. It switches the row to
        /// the new branch, rebuilds the per-branch quantity list via CalculateTotalAmountBranch and
        /// resets pending amounts before recomputing them. Distances are refreshed only once a
        /// pickup branch exists.
        /// </summary>
        private void ArticleBranchChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            BranchData selectedBranch = comboBox.SelectedItem as BranchData;
            if (selectedBranch == null)
                return;
            ArticleBranchData art = comboBox.DataContext as ArticleBranchData;



            if (art.linkedArticleData != null)
            {
                // The quantity this linked row held under its old branch is returned to the main
                // row's pending before the branch changes.
                art.linkedArticleData.PendingAmount += (int)art.SelectedAmount;
            }




            art.SelectedBranchData = selectedBranch;
            art.TotalAmountInBranch = new List<int>();
            art.Branch = selectedBranch.Branch;
            if (art.linkedArticleData == null)
            {
                // A main row's pending restarts at its full Amount, because its quantity choice
                // belongs to the old branch.
                art.PendingAmount = (int)art.Amount;
            }

            art.CalculateTotalAmountBranch(selectedBranch.Branch);


            if (art.linkedArticleData != null)
            {
                // A linked row carries no pending of its own. UpdatePendingAmount recomputes the
                // main row from all of its group.
                art.PendingAmount = null;
                UpdatePendingAmount(art);
            }
            else
            {
                RefreshPendingAmounts();
            }

            if (PickupBranch != null)
            {
                CalculateDistances();
            }


            ArticleGrid.Items.Refresh();
        }

        /// <summary>
        /// Iterates over a snapshot because rows are added and removed during the loop.
        /// AddPendingItem can replace ArticleList, and later removals in the same pass then act on
        /// the new collection.
        /// </summary>
        private void RefreshPendingAmounts()
        {
            foreach (ArticleBranchData art in ArticleList.ToList())
            {
                if (art.PendingAmount > 0 && art.linkedArticleData == null && art.Branch != null)
                {
                    AddPendingItem(art);
                }


                // A linked row with no branch chosen is removed once its main row has nothing left
                // pending.
                if (art.linkedArticleData != null && art.linkedArticleData.PendingAmount == 0 && art.SelectedBranchData == null)
                {
                    ArticleList.Remove(art);
                }
                else if (art.linkedArticleData != null)
                {
                    // Siblings in the same group whose options include this row's selected branch.
                    // If more than one matches and this row has several options, the last match is
                    // removed. BranchDataList.Contains depends on BranchData equality.
                    List<ArticleBranchData> filtered = ArticleList.Where(x => x.linkedArticleData == art.linkedArticleData).Where(y => y.BranchDataList.Contains(art.SelectedBranchData)).ToList();
                    if (filtered.Count > 1)
                    {
                        if (art.BranchDataList.Count > 1)
                        {
                            ArticleList.Remove(filtered.Last());
                        }
                    }
                    if (art.linkedArticleData.PendingAmount > 0)
                    {
                        AddPendingItem(art.linkedArticleData);
                    }

                    ArticleGrid.ItemsSource = ArticleList;


                }
                if (art.SelectedAmount == art.Amount && art.linkedArticleData == null)
                {
                    List<ArticleBranchData> filtered = ArticleList.ToList().Where(x => x.linkedArticleData == x).ToList();
                    foreach (ArticleBranchData f in filtered)
                    {
                        ArticleList.Remove(f);
                    }
                    ArticleGrid.ItemsSource = ArticleList;
                }
            }
            ArticleGrid.ItemsSource = ArticleList;
            ArticleGrid.Items.Refresh();
        }

        /// <summary>
        /// Adds one pending row for a main row. It offers only the branches not yet used by the
        /// main row or any existing linked row. Nothing is added if no branch is left or if a
        /// linked row still has no branch, so at most one unassigned pending row exists per group.
        /// Example: branches A, B and C, main at A, linked row at B, so the new row offers only C.
        /// </summary>
        public void AddPendingItem(ArticleBranchData art)
        {
            ArticleBranchData pendiente = new ArticleBranchData(art.ArticleName, art.SKUCode, art.Branch, art.Amount);

            pendiente.linkedArticleData = art;
            List<ArticleBranchData> children = ArticleList.Where(x => x.linkedArticleData == art).ToList();
            pendiente.ImgSource = art.ImgSource;

            List<Sucursal> articleBranches = new List<Sucursal>(art.ArticleBranches);
            children.ForEach(x => articleBranches.Remove(x.Branch));
            bool branchNotSelected = false;
            children.ForEach(x =>
            {
                if (x.SelectedBranchData == null)
                {
                    branchNotSelected = true;
                }
            });


            articleBranches.Remove(art.Branch);
            if (articleBranches.Count == 0 | branchNotSelected)
                return;


            pendiente.ArticleBranches = articleBranches;
            pendiente.BranchDataList = new ObservableCollection<BranchData>((art.BranchDataList.Where(x => articleBranches.Contains(x.Branch)).ToList()));

            // The new row starts with no quantity chosen.
            pendiente.PendingAmount = null;
            pendiente.SelectedAmountIndex = null;
            ArticleList.Add(pendiente);
            // Re-sorting by ArticleName places the new row beside its main row. OrderBy is stable,
            // so rows with equal names keep their relative order.
            ArticleList = new ObservableCollection<ArticleBranchData>(ArticleList.OrderBy(x => x.ArticleName).ToList());
            ArticleGrid.ItemsSource = ArticleList;
        }

        private void PickupBranchChanged(object sender, SelectionChangedEventArgs e)
        {
            PickupBranch = cmbPickup.SelectedItem as Sucursal;
            cmbPickup.Foreground = Brushes.White;
            CalculateDistances();
        }

        private void PickupBranchSelection(object sender, System.EventArgs e)
        {
            cmbPickup.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Without an invoice, each row's branch distance is copied from tempDistance. With an
        /// invoice, MapData is rebuilt from scratch: one dot per selected branch, each row computes
        /// its distance to PickupBranch, and the pickup dot is added last.
        /// </summary>
        private void CalculateDistances()
        {
            if (CurrentInvoice == null)
            {
                foreach (ArticleBranchData art in ArticleList.ToList())
                {
                    if (art.Branch != null && tempDistance.TryGetValue(art.Branch, out string distance))
                    {
                        art.SelectedBranchData.Distance = distance;
                    }

                }
                ArticleGrid.ItemsSource = ArticleList;
                ArticleGrid.Items.Refresh();
            }
            else
            {
                ResetMapData();

                foreach (ArticleBranchData art in ArticleList.ToList())
                {
                    if (art.SelectedBranchData != null)
                    {
                        AddMapData(art.SelectedBranchData.Branch);
                        art.CalculateDistance(PickupBranch);
                    }
                    ArticleGrid.ItemsSource = ArticleList;
                    ArticleGrid.Items.Refresh();
                }
                AddMapData(PickupBranch);
            }
        }

        /// <summary>
        /// Red dot for a branch and orange for the pickup branch, size 20. Dots are de-duplicated
        /// by GeoPoint, so branches at identical coordinates share one dot, coloured by whichever
        /// was added first.
        /// </summary>
        private void AddMapData(Sucursal branch)
        {
            MapDot mdot = new MapDot();
            mdot.Location = new GeoPoint((double)branch.UbicacionLatitud, (double)branch.UbicacionLongitud);
            mdot.Fill = Brushes.Red;

            if (branch.Equals(PickupBranch))
            {
                mdot.Fill = Brushes.Orange;
            }
            mdot.Size = 20;
            if (!MapData.Exists(x => x.Location.Equals(mdot.Location)))
            {
                MapData.Add(mdot);
            }
        }

        private void ResetMapData()
        {
            MapData.Clear();
        }

        /// <summary>
        /// rng.Next(1, 10) excludes 10, so each pickup branch gets a value from "1 Km" to "9 Km".
        /// Earlier entries are overwritten. PickupBranches must already exist.
        /// </summary>
        public void tempGenerateTempDistances()
        {
            Random rng = new Random();
            foreach (Sucursal branch in PickupBranches)
            {
                int rand = rng.Next(1, 10);
                tempDistance[branch] = rand.ToString() + " Km";
            }
        }

        /// <summary>
        /// One entry per grid row whose SKU has a usable selected branch. Several rows can add the
        /// same branch more than once.
        /// </summary>
        private List<Sucursal> GetBranches()
        {
            List<Sucursal> branches = new List<Sucursal>();
            foreach (var item in ArticleGrid.ItemsSource)
            {
                ArticleBranchData article = item as ArticleBranchData;
                if (AvailableInBranch(article.SKUCode, out Sucursal branch))
                {
                    branches.Add(branch);
                }
            }
            return branches;
        }

        /// <summary>
        /// The branch chosen for the article with this SKU code, when it still has stock of it.
        /// </summary>
        private bool AvailableInBranch(string skuCode, out Sucursal branch)
        {
            // Rows are searched in ArticleList order, including linked rows, so the first matching
            // row decides the result.
            BranchData selected = ArticleList.Where(x => x.SKUCode == skuCode).Select(x => x.SelectedBranchData).FirstOrDefault(x => x != null && x.AvailableAmount > 0);
            branch = selected?.Branch;
            return branch != null;
        }

        /// <summary>
        /// Drops branches with AmountTaken 0 and sorts the rest by AmountTaken, largest first.
        /// ToList runs before ForEach so the removals do not modify the list being enumerated.
        /// </summary>
        private void RemoveEmptyBranchData()
        {
            BranchesList.Where(x => x.AmountTaken == 0).ToList().ForEach(x => BranchesList.Remove(x));
            BranchesList = BranchesList.OrderByDescending(x => x.AmountTaken).ToList();
            BranchGrid.ItemsSource = BranchesList;
            BranchGrid.Items.Refresh();
        }

        private Dictionary<long, Remito> GeneratePreDeliveryNotes()
        {
            return null;
        }

        private void GenerateDeliveryNoteFromFinalBranch()
        {
        }

        private bool ValidateOrderEditing()
        {
            return true;

        }

        private void FinishOrderEditing(object sender, RoutedEventArgs e)
        {
            if (ValidateOrderEditing())
            {
                Dictionary<long, Remito> facturaToRemitoDic = GeneratePreDeliveryNotes();
                // The order is created as OrderType.Pickup for the invoice's ID and the chosen
                // PickupBranch.
                OrdenWeb newWebOrder = new OrdenWeb(null, OrderType.Pickup, CurrentInvoice.ID, 1, PickupBranch);


                List<OrdenWebLinea> orderLines = new List<OrdenWebLinea>();
                foreach (ArticleBranchData article in ArticleList)
                {

                }

            }

        }

        /// <summary>
        /// Shows an error when the row has no branch options. The wait cursor scope is handed to
        /// the message handler.
        /// </summary>
        private void BranchSelectionClick(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ComboBox s = sender as ComboBox;
            ArticleBranchData a = s.DataContext as ArticleBranchData;
            if (a.BranchDataList.Count == 0)
            {
                using (var wi = WaitCursor())
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, "No hay ningúna sucursal con stock disponible para este artículo", wi);
                }
            }
        }

        /// <summary>
        /// The popup is prefilled with the current Message. Only a dialog result of true stores the
        /// new text; closing or cancelling keeps the old value.
        /// </summary>
        private void Message_Click(object sender, RoutedEventArgs e)
        {
            var addMessagePopup = new MessageInputPopup("Mensaje");
            addMessagePopup.AddLabel("Añadir un mensaje", "Mensaje");
            addMessagePopup.AddDescripcionField("Mensaje", "", false, null, null, Message, false, null, null, false);
            var res = addMessagePopup.ShowDialog();
            if (res == true)
            {
                Message = (string)addMessagePopup.GetFieldValue("Mensaje");
            }
        }

        /// <summary>
        /// Same flow as Message_Click, storing into Observations.
        /// </summary>
        private void Observations_Click(object sender, RoutedEventArgs e)
        {
            var addObsPopup = new MessageInputPopup("Observacion");
            addObsPopup.AddLabel("Añadir una observacion", "Observacion");
            addObsPopup.AddDescripcionField("Observacion", "", false, null, null, Observations, false, null, null, false);
            var res = addObsPopup.ShowDialog();
            if (res == true)
            {
                Observations = (string)addObsPopup.GetFieldValue("Observacion");
            }
        }

        /// <summary>
        /// Written by CalculateDistances and AddMapData and passed to OrderMap by OpenMap. It is
        /// created only by the invoice constructor.
        /// </summary>
        private List<MapDot> MapData { get; set; }
        private string Observations { get; set; }
        private string Message { get; set; }

        /// <summary>
        /// Opens the map non-modally with the dots currently in MapData, under a wait cursor.
        /// </summary>
        private void OpenMap(object sender, System.Windows.RoutedEventArgs e)
        {
            using (var wi = WaitCursor())
            {
                OrderMap map = new OrderMap(App, MapData);
                map.ShowNonModalPopup(ContainerWindow, wi);
            }
        }
        /// <summary>
        /// Branches that stock at least one invoice line. It feeds cmbPickup and
        /// tempGenerateTempDistances.
        /// </summary>
        public List<Sucursal> PickupBranches { get; set; }
        /// <summary>
        /// Chooses the row source in LoadArticleGrid. Only the invoice constructor sets it, and it
        /// must be set before LoadArticleGrid runs.
        /// </summary>
        public bool CargarDesdeFactura { get; set; }
    }
}
