/*
 * Hosts the WPF WebBrowser control in a popup, loads the given address under the given title, and
 * offers back and forward navigation. After each completed navigation, SetSilent reaches the
 * underlying browser object through COM and sets its Silent property. Errors from loading, back,
 * forward and the closing navigation are caught and ignored, so the popup keeps whatever page it
 * has.
 */
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Linq;
using MileLio.Common.BL;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Common.BL.ParamObjects;

using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Interaction logic for MileLioWebBrowser.xaml
    /// </summary>
    public partial class MileLioWebBrowser : CasoUso
    {
        public MileLioWebBrowser(IIPointApp app, string url, string windowTitle) : base(app)
        {
            InitializeComponent();
            // The handler is attached before the first navigation, so the first page is set silent
            // too.
            navegador.Navigated += navegador_Navigated;
            SetURL(url);
            Titulo = windowTitle;
        }

        void navegador_Navigated(object sender, NavigationEventArgs e)
        {
            SetSilent(navegador, true);
        }

        /// <summary>
        /// Acts only once a document exists. The document is cast to the OLE service provider
        /// interface and asked for the browser object, and Silent is set late-bound through
        /// IDispatch with PutDispProperty. With no document or no returned object, it does nothing.
        /// </summary>
        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }

        /// <summary>
        /// Declared here so the document object can be cast to it. PreserveSig makes QueryService
        /// return its HRESULT instead of throwing, and the caller does not read that value.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }

        public void SetURL(string url)
        {
            try
            {
                this.navegador.Navigate(url);
            }
            catch (Exception)
            {

            }
        }

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.navegador.GoBack();
            }
            catch (Exception)
            {

            }
        }

        private void forwardButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.navegador.GoForward();
            }
            catch (Exception)
            {

            }
        }

        private void CasoUso_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Navigating away while the popup closes replaces the current page before the
                // window goes.
                this.navegador.Navigate("https://www.google.com");
            }
            catch (Exception)
            {

            }

        }
    }
}
