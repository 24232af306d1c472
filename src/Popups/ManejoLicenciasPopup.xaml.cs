/*
 * Shows a licence dialog for one machine and one product. It resolves the company's licensing ID
 * from its tax number, loads the company's licence totals, and runs a countdown that grows with
 * the days the current licence has been active. While the countdown runs, the accept button stays
 * disabled. Trial activation, definitive assignment and plain acceptance all end in a server
 * validation of this device, and the window closes after that whatever the result. Every value the
 * view reads is a property on the window itself. Changes are pushed through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using MileLio.Common.BL.Model.Licenciamiento;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Popups
{
    public partial class ManejoLicenciasPopup : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Opened in the default browser by the portal button.
        /// </summary>
        private readonly string _portalUrl = "http://licencias.example/";
        private DispatcherTimer timer;
        /// <summary>
        /// Set once in the constructor from the licence dates and then read by IniciarTemporizador
        /// to size the wait.
        /// </summary>
        private readonly int DiasTrialTranscurridos = 0; // Días transcurridos desde activación de la licencia
        /// <summary>
        /// Zero means the company's licensing ID has not been resolved yet, so
        /// CargarResumenLicencias looks it up before fetching the summary.
        /// </summary>
        private long CompanyIdInLicenciamientoDb = 0;
        /// <summary>
        /// Read once in the constructor and reused as the device identifier in the trial,
        /// assignment and validation requests.
        /// </summary>
        private string CachedUUID = string.Empty;
        
        // Calculador de licencias por producto
        private Dictionary<string, Func<LicenceSummaryData, (int Total, int Disponibles)>> _licenciaCalculators;
        
        // Propiedades públicas para recibir parámetros desde el llamador
        public string TipoProducto { get; set; }
        public Empresa Empresa { get; set; }
        public Entities.SucursalSelectionData Sucursal { get; set; }
        public PosSelectionData Pos { get; set; }

        /// <summary>
        /// Indica si el popup realizó una asignación o activación de licencia
        /// </summary>
        public bool AsignoLicencia { get; private set; }

        // Propiedades para manejo de licencias
        private bool isCurrentlyTrial;
        /// <summary>
        /// Setting this raises change notifications for PuedeUsarTrial and Mensaje, which both
        /// depend on it, but not for IsCurrentlyTrial itself.
        /// </summary>
        public bool IsCurrentlyTrial 
        { 
            get => isCurrentlyTrial;
            set
            {
                isCurrentlyTrial = value;
                OnPropertyChanged(nameof(PuedeUsarTrial));
                OnPropertyChanged(nameof(Mensaje));
            }
        }
        
        public bool PuedeUsarTrial => !IsCurrentlyTrial;
        
        // Propiedades para manejo de licencia expirada
        private DateTime? fechaActivacionLicencia;
        private DateTime? fechaExpiracionLicencia;
        
        /// <summary>
        /// Only the date parts are compared, so a licence whose expiry date is today still counts
        /// as active. Without an expiry date the licence is never treated as expired.
        /// </summary>
        public bool IsLicenciaExpirada
        {
            get
            {
                if (!fechaExpiracionLicencia.HasValue) return false;
                return DateTime.Now.Date > fechaExpiracionLicencia.Value.Date;
            }
        }
        
        /// <summary>
        /// The expired-licence text is shown only when both dates exist.
        /// </summary>
        public bool TieneFechasLicencia => fechaActivacionLicencia.HasValue && fechaExpiracionLicencia.HasValue;
        
        public string FechaExpiracionTexto => fechaExpiracionLicencia?.ToString("dd/MM/yyyy") ?? "";
        
        /// <summary>
        /// Whole days past expiry, for example 3 when the expiry date was three days ago. It is 0
        /// whenever IsLicenciaExpirada is false.
        /// </summary>
        public int DiasExpirada
        {
            get
            {
                if (!IsLicenciaExpirada || !fechaExpiracionLicencia.HasValue) return 0;
                return (DateTime.Now.Date - fechaExpiracionLicencia.Value.Date).Days;
            }
        }

        private int licenciasCompradas;
        public int LicenciasCompradas 
        { 
            get => licenciasCompradas;
            set
            {
                licenciasCompradas = value;
                OnPropertyChanged(nameof(LicenciasCompradas));
            }
        }

        private int licenciasDisponibles;
        /// <summary>
        /// Setting this also refreshes PuedeAsignar and Mensaje, because both are derived from the
        /// available count.
        /// </summary>
        public int LicenciasDisponibles 
        { 
            get => licenciasDisponibles;
            set
            {
                licenciasDisponibles = value;
                OnPropertyChanged(nameof(LicenciasDisponibles));
                OnPropertyChanged(nameof(PuedeAsignar));
                OnPropertyChanged(nameof(Mensaje));
            }
        }

        // Propiedades calculadas
        public bool PuedeAsignar => LicenciasDisponibles > 0;

        private string _mensaje;
        /// <summary>
        /// The getter rebuilds the text from the current state each time it is read, so any setter
        /// that changes that state must raise a change for Mensaje.
        /// </summary>
        public string Mensaje 
        { 
            get => ObtenerMensajeSegunEstado();
            set { _mensaje = value; OnPropertyChanged(nameof(Mensaje)); }
        }

        private int segundosRestantes;
        /// <summary>
        /// Each change also refreshes the countdown text and PuedeAceptar, so the accept button
        /// enables itself when the count reaches 0.
        /// </summary>
        public int SegundosRestantes
        {
            get => segundosRestantes;
            set { 
                segundosRestantes = value; 
                OnPropertyChanged(nameof(SegundosRestantes));
                OnPropertyChanged(nameof(TemporizadorTexto));
                OnPropertyChanged(nameof(PuedeAceptar));
            }
        }
        public string TemporizadorTexto => SegundosRestantes > 0 ? $"Espere {SegundosRestantes}s" : string.Empty;
        public bool PuedeAceptar => SegundosRestantes == 0;
        
        /// <summary>
        /// DataContext is set before the properties are filled, so bindings pick up the values
        /// through change notifications. The calculators must exist before CargarResumenLicencias
        /// looks up TipoProducto. DiasTrialTranscurridos must be computed before
        /// IniciarTemporizador reads it. CargarResumenLicencias is not awaited, so the constructor
        /// returns before the licence counts arrive.
        /// </summary>
        public ManejoLicenciasPopup(ManejoLicenciasPopupModelData data)
        {
            InitializeComponent();
            DataContext = this;
            
            DiasTrialTranscurridos = ManejoLicenciasPopupModelData.CalcularDiasTranscurridos(data.FechaActivacionLicencia, data.FechaExpiracionLicencia);
            
            // Inicializar datos de licencia expirada
            fechaActivacionLicencia = data.FechaActivacionLicencia;
            fechaExpiracionLicencia = data.FechaExpiracionLicencia;
            
            Empresa = data.Empresa;
            Sucursal = data.Sucursal;
            Pos = data.Pos;
            
            IsCurrentlyTrial = data.IsTrialLicence ?? false;

            CachedUUID = MileLio.Commons.UI.Util.HardwareInfo.GetMachineUUID();
            TipoProducto = data.ProductType;
            
            InicializarCalculadoresLicencia();
            
            CargarResumenLicencias();
            IniciarTemporizador();
        }
        
        private void InicializarCalculadoresLicencia()
        {
            // Maps each product type to a pair of total licences and unassigned licences. For
            // example, 10 total Manager licences with 7 assigned give (10, 3). A product type not
            // in the map leaves both counts at 0.
            _licenciaCalculators = new Dictionary<string, Func<LicenceSummaryData, (int, int)>>
            {
                ["Manager"] = (data) => (data.TotalManagerCount, data.TotalManagerCount - data.AssignedManagerCount),
                ["SalesServer"] = (data) => (data.TotalSalesServerCount, data.TotalSalesServerCount - data.AssignedSalesServerCount),
                ["SalesSecundario"] = (data) => (data.TotalSalesSecundarioCount, data.TotalSalesSecundarioCount - data.AssignedSalesSecundarioCount)
            };
        }
        
        /// <summary>
        /// Because this is async void, callers cannot await it. Its results reach the view only
        /// through the LicenciasCompradas and LicenciasDisponibles setters. Any exception,
        /// including a null TipoProducto passed to TryGetValue, is caught and shown as an error
        /// message.
        /// </summary>
        private async void CargarResumenLicencias()
        {
            try
            {
                // The ID is looked up only once. If the lookup returns no data, the ID stays 0 and
                // the summary is still requested with 0.
                if (CompanyIdInLicenciamientoDb <= 0)
                {
                    // Buscar el ID de licenciamiento de la empresa
                    var getCompanyByRUT = await LicenceApiClient.GetCompanyByRUTAsync(Empresa.NroRegImpositivo);
                    if (getCompanyByRUT.Data != null)
                    {
                        CompanyIdInLicenciamientoDb = getCompanyByRUT.Data.ID_Company;
                    }
                }

                var request = new LicenceSummaryByCompanyRequest
                {
                    id_Company = CompanyIdInLicenciamientoDb
                };
                
                var response = await LicenceApiClient.GetLicenceSummaryByCompanyAsync(request);

                if (response.Data != null)
                {
                    // If TipoProducto is not a key in the map, the counts are left untouched with
                    // no message.
                    if (_licenciaCalculators.TryGetValue(TipoProducto, out var calcularLicencia))
                    {
                        var (licenciasCompradas, licenciasDisponibles) = calcularLicencia(response.Data);
                        LicenciasCompradas = licenciasCompradas;
                        LicenciasDisponibles = licenciasDisponibles;
                    }
                }
                else
                {
                    MessageHandler.ShowErrorMessage(this, "Error al cargar resumen de licencias: " + response?.Message);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowErrorMessage(this, "Error al cargar resumen de licencias: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Each elapsed day adds 2 seconds of wait. For example, 10 days gives 20 seconds, and 45
        /// days gives 90, which is capped to 60. With 0 days no timer is created, so PuedeAceptar
        /// is true immediately.
        /// </summary>
        private void IniciarTemporizador()
        {
            // Calcular segundos basado en días transcurridos desde activación
            // 0 días = 0 segundos, 1 día = 2 segundos, 2 días = 4 segundos, etc.
            SegundosRestantes = Math.Max(0, DiasTrialTranscurridos * 2);

            // Límite máximo de seguridad (60 segundos)
            SegundosRestantes = Math.Min(SegundosRestantes, 60);
            
            // Solo iniciar timer si hay tiempo restante
            if (SegundosRestantes <= 0) return;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Runs on the UI thread every second. It stops the timer once the count reaches 0, so the
        /// count never goes below 0 through ticks.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            SegundosRestantes--;
            if (SegundosRestantes <= 0)
            {
                timer.Stop();
            }
        }

        // Event Handlers para Botones
        private async void btnTrial_Click(object sender, RoutedEventArgs e)
        {
            await ActivarLicenciaTrial();
            await ValidarYCerrarVentana();
        }

        /// <summary>
        /// Closes the window through validation even when assignment fails. AsignoLicencia then
        /// tells the caller whether anything was assigned.
        /// </summary>
        private async void btnAsignar_Click(object sender, RoutedEventArgs e)
        {
            await AsignarLicencia();
            await ValidarYCerrarVentana();
        }

        private void btnPortal_Click(object sender, RoutedEventArgs e)
        {
            AbrirPortalLicencias();
        }

        private async void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            await ValidarYCerrarVentana();
        }

        // Métodos asynchronos para operaciones de licencia
        private async Task ActivarLicenciaTrial()
        {
            try
            {
                var request = new ActivateTrialLicenceRequest()
                {
                    Uuid = CachedUUID,
                    ProductType = TipoProducto,
                    InvoiceNumber = Empresa.NroRegImpositivo ?? ""
                };

                var response = await LicenceApiClient.ActivateTrialLicenceAsync(request);

                if (response.Data > 0)
                {
                    MessageHandler.ShowInformationMessage(this, "Trial activado correctamente.");
                    CargarResumenLicencias();
                }
                else
                {
                    MessageHandler.ShowErrorMessage(this, response.Message);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowErrorMessage(this, "Error al activar trial: " + ex.Message);
            }
        }

        /// <summary>
        /// Requests a definitive licence for this device. A positive Data value counts as success
        /// and sets AsignoLicencia, which the caller reads after the dialog closes.
        /// </summary>
        private async Task AsignarLicencia()
        {
            try
            {
                
                var activateRequest = new ActivateLicenceRequest()
                {
                    Uuid = CachedUUID,
                    ProductType = TipoProducto,
                    LicenceType = "Definitive"
                };

                var activateResponse = await LicenceApiClient.ActivateLicenceAsync(activateRequest);

                if (activateResponse.Data > 0)
                {
                    MessageHandler.ShowInformationMessage(this, "Licencia asignada correctamente.");
                    AsignoLicencia = true;
                    CargarResumenLicencias();
                }
                else
                {
                    MessageHandler.ShowErrorMessage(this, activateResponse.Message);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowErrorMessage(this, "Error al asignar licencia: " + ex.Message);
            }
        }

        private void AbrirPortalLicencias()
        {
            // UseShellExecute is required for the operating system to open the URL with the
            // default browser instead of treating it as an executable.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = _portalUrl,
                UseShellExecute = true
            });
        }

        /// <summary>
        /// DialogResult becomes true only when the server reports IsValid. In every other case the
        /// message is shown and the result stays unset. The finally block closes the window in all
        /// cases, including when a null Pos, Sucursal or Empresa throws while the request is built.
        /// </summary>
        private async Task ValidarYCerrarVentana()
        {
            try
            {
                var licenceValidationRequest = new LicenceValidationRequest()
                {
                    DeviceId = CachedUUID,
                    ProductType = TipoProducto,
                    ID_POS = Pos.ID,
                    ID_Sucursal_MileLio = Sucursal.ID,
                    SucursalName = Sucursal.Nombre,
                    RUT_CUIT = Empresa.NroRegImpositivo,
                    CompanyName = Empresa.Nombre,
                    CompanyLegalName = Empresa.RazonSocial,
                };
                var licenceValidationResponse = await LicenceApiClient.ValidateLicenceAsync(licenceValidationRequest);
                if (licenceValidationResponse.Data?.IsValid == true)
                {
                    DialogResult = true;
                }
                else
                {
                    MessageHandler.ShowErrorMessage(this, licenceValidationResponse.Message);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowErrorMessage(this, "Error al validar licencia: " + ex.Message);
            }
            finally
            {
                Close();
            }
        }

        // Método para formatear mensaje según estado
        private string ObtenerMensajeSegunEstado()
        {
            // Priorizar mensaje de licencia expirada
            if (IsLicenciaExpirada && TieneFechasLicencia)
            {
                return ObtenerMensajeLicenciaExpirada();
            }
            
            if (IsCurrentlyTrial && !IsLicenciaExpirada)
            {
                return ObtenerMensajeTrialActivo();
            }
            
            return ObtenerMensajeSinLicencia();
        }
        
        private string ObtenerMensajeLicenciaExpirada()
        {
            // The label comes only from the trial flag, so a non-trial expired licence is shown as
            // Definitive.
            string tipoLicencia = IsCurrentlyTrial ? "Trial" : "Definitive";
            // Singular wording for exactly one day. Otherwise the count is shown with the plural
            // form, including 0.
            string textoDias = DiasExpirada == 1 ? "1 día" : $"{DiasExpirada} días";
            
            if (LicenciasDisponibles > 0)
            {
                return $"Su licencia {tipoLicencia} de mileLio expiró el {FechaExpiracionTexto} (hace {textoDias}).\n\n" +
                       $"Su empresa tiene {LicenciasDisponibles} licencias disponibles para asignar.\n\n" +
                       $"¿Cómo desea continuar?\n" +
                       $"- Asignar Licencia\n" +
                       $"- Ingresar al Portal de manejo de licencias";
            }
            else
            {
                return $"Su licencia {tipoLicencia} de mileLio expiró el {FechaExpiracionTexto} (hace {textoDias}).\n\n" +
                       $"Su empresa no tiene licencias disponibles.\n\n" +
                       $"¿Cómo desea continuar?\n" +
                       $"- Ingresar al Portal de manejo de licencias";
            }
        }
        
        /// <summary>
        /// The assignment option appears only when the company has unassigned licences. The trial
        /// option is never offered here because a trial is already active.
        /// </summary>
        private string ObtenerMensajeTrialActivo()
        {
            if (LicenciasDisponibles > 0)
            {
                return $"Este equipo tiene una licencia Trial activa de mileLio.\n\n" +
                       $"Su empresa tiene {LicenciasDisponibles} licencias disponibles para asignar.\n\n" +
                       $"¿Cómo desea continuar?\n" +
                       $"- Asignar Licencia\n" +
                       $"- Ingresar al Portal de manejo de licencias";
            }
            else
            {
                return $"Este equipo tiene una licencia Trial activa de mileLio.\n\n" +
                       $"Su empresa no tiene licencias disponibles.\n\n" +
                       $"¿Cómo desea continuar?\n" +
                       $"- Ingresar al Portal de manejo de licencias";
            }
        }
        
        /// <summary>
        /// This is the only text that offers the Trial option, matching the case where the machine
        /// has no active licence.
        /// </summary>
        private string ObtenerMensajeSinLicencia()
        {
            if (LicenciasDisponibles > 0)
            {
                return $"Este equipo no cuenta con una licencia mileLio asignada.\n\n" +
                       $"Su empresa tiene {LicenciasDisponibles} licencias disponibles.\n\n" +
                       $"¿Cómo desea continuar?\n" +
                       $"- Trial\n" +
                       $"- Asignar Licencia\n" +
                       $"- Ingresar al Portal de manejo de licencias";
            }
            else
            {
                return $"Este equipo no cuenta con una licencia mileLio asignada.\n\n" +
                       $"Su empresa no tiene licencias disponibles.\n\n" +
                       $"¿Cómo desea continuar?\n" +
                       $"- Trial\n" +
                       $"- Ingresar al Portal de manejo de licencias";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the event is null, and the null-conditional call then does nothing.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
    
    /// <summary>
    /// Carries everything the dialog needs from its caller. A null IsTrialLicence is read as not
    /// trial.
    /// </summary>
    public class ManejoLicenciasPopupModelData
    {
        public DateTime? FechaActivacionLicencia { get; set; }
        public DateTime? FechaExpiracionLicencia { get; set; }
        public Empresa Empresa { get; set; }
        public Entities.SucursalSelectionData Sucursal { get; set; }
        public PosSelectionData Pos { get; set; }
        public string ProductType { get; set; }
        public bool? IsTrialLicence { get; set; }

        /// <summary>
        /// Counts whole days of licence use, using date parts only. It returns 0 when either date
        /// is missing or activation is in the future. While the licence is within its span it
        /// returns the days since activation; for example, activated 5 days ago gives 5. After
        /// expiry it stays at the full licence length, so a 30-day licence past expiry returns 30,
        /// which the timer caps at 60 seconds.
        /// </summary>
        public static int CalcularDiasTranscurridos(DateTime? fechaActivacionLicencia, DateTime? fechaExpiracionLicencia)
        {
            if (!fechaActivacionLicencia.HasValue || !fechaExpiracionLicencia.HasValue) return 0;

            DateTime fechaActivacion = fechaActivacionLicencia.Value.Date;
            DateTime fechaExpiracion = fechaExpiracionLicencia.Value.Date;
            DateTime hoy = DateTime.Now.Date;

            if (hoy < fechaActivacion)
            {
                return 0;
            }
            else if (hoy > fechaExpiracion)
            {
                return (fechaExpiracion - fechaActivacion).Days; ;
            }

            return (hoy - fechaActivacion).Days;
        }
    }
}
