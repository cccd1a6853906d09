/*
 * Window for entering a server URL and token. It copies its captions from the main window's
 * configuracion and focuses the URL box. Saving passes both texts to the main window's
 * actualizarApiUrl; on true it shows the success message and calls reinicializar, otherwise it
 * shows the error message. SettingsAPI pairs a message with a ResultSettings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace SharkClock32
{
    /// <summary>
    /// Lógica de interacción para settings.xaml
    /// </summary>

    public partial class settings : Window
    {
        MainWindow principal;

        public settings(MainWindow mw)
        {
            InitializeComponent();
            principal = mw;
            settingsLabelTitulo.Text = principal.configuracion.label_SettingsConfigureServerConnection;
            settingsLabelUrl.Text = principal.configuracion.label_ServerUrl;
            settingsLabelToken.Text = principal.configuracion.label_ServerToken;
            clockButtonSettingsGuardar.Content = principal.configuracion.label_Save;
            clockButtonSettingsCancelar.Content = principal.configuracion.label_Cancel;
            Title = principal.configuracion.label_SettingsWindow;

            clockTxtSettingsUrl.Focus();
        }

        /// <summary>
        /// A field holding only spaces counts as blank. With either field blank, the window closes
        /// only on Yes; No leaves it open. With both filled, it closes without asking.
        /// </summary>
        private void clockButtonSettingsCancelar_onClick(object sender, RoutedEventArgs e)
        {
            if((clockTxtSettingsToken.Text.Trim() == "") || (clockTxtSettingsUrl.Text.Trim() == ""))
            {
                if (MessageBox.Show(principal.configuracion.messageDescription_ClosingApp, principal.configuracion.messageTitle_ClosingApp, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        private void clockButtonSettingsGuardar_onClick(object sender, RoutedEventArgs e)
        {
            // The texts go untrimmed, unlike the blank check in cancel. Neither branch closes the
            // window, so it stays open after saving.
            if (principal.actualizarApiUrl(clockTxtSettingsUrl.Text,clockTxtSettingsToken.Text))
            {
                MessageBox.Show(principal.configuracion.messageDescription_SettingsSavedSuccess, principal.configuracion.messageTitle_SettingsSavedSuccess, MessageBoxButton.OK, MessageBoxImage.Information);
                principal.reinicializar();
            }
            else
            {
                MessageBox.Show(principal.configuracion.messageDescription_SettingsSavedError, principal.configuracion.messageTitle_SettingsSavedError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// The settings list sits inside result, not at the top level, so readers go through
    /// result.settings, which may be null.
    /// </summary>
    internal class SettingsAPI {
        
        public SettingsAPI()
        {}
        
        public ResultSettings result {get;set;}
        public string message { get; set; }
    }
}
