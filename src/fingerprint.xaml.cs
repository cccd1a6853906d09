/*
 * Window with a person's name in bold in its title line, plus the prompt, cancel caption and title
 * taken from the main window's configuracion. Cancelling hands control to the main window's
 * cerrarFingerprintWindow instead of closing the window directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SharkClock32
{
    /// <summary>
    /// Lógica de interacción para fingerprint.xaml
    /// </summary>
    public partial class fingerprint : Window
    {
        MainWindow principal;
        /// <summary>
        /// Public, so the main window can read which user this capture belongs to.
        /// </summary>
        public int idUsuario;

        public fingerprint(string nombre, int idUsuario, MainWindow principal)
        {
            InitializeComponent();
            this.principal = principal;
            // The name is appended as an extra bold run after any inlines the markup already
            // holds.
            this.clockLabelTituloFingerprint.Inlines.Add(new Bold(new Run(nombre)));
            this.idUsuario = idUsuario;
            fingerprintLabelDescription.Text = principal.configuracion.label_PutYourFinger;
            clockButtonFingerprintCancelar.Content = principal.configuracion.label_Cancel;
            Title = principal.configuracion.label_FingerprintWindow;
        }
        private void clockButtonFingerprintCancelar_OnClick(object sender, RoutedEventArgs e)
        {
            principal.cerrarFingerprintWindow();
        }
    }
}
