/*
 * Turns a loaded spreadsheet into per-client letters and sends them from the main window, one
 * client after another. Loading fills dgvDatos through ExcelLoader. Sending reads that grid back
 * as RegistroAumento rows, groups them into Cliente objects with ConvertirAClientes, then awaits
 * MailService once per client and adds one dgvResultados row per recipient result. Only two pieces
 * of state last between clicks: the footer image path, reused by every send until changed, and the
 * cancellation source, which exists only while a send runs. Exporting writes whatever
 * dgvResultados holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Alpha.EnviaAumentosBrisatix
{
    using Alpha.EnviaAumentosBrisatix.Entidades;

    /// <summary>
    /// Ventana principal: carga el Excel de aumentos, envía una carta por cliente a sus
    /// EmailsCobranza y muestra y exporta un resultado por destinatario.
    /// </summary>
    public partial class FrmPrincipal : Form
    {
        /// <summary>
        /// Splits one Mail cell into addresses, so "a; b,,c" gives "a", " b" and "c": empty pieces
        /// are dropped, but the space after a separator stays on the next piece.
        /// </summary>
        private static readonly char[] SeparadoresMail = { ';', ',' };

        // Ruta de la imagen de pie elegida; null si no hay.
        private string imagenPie;
        // Token del envío en curso; null si no hay envío.
        private CancellationTokenSource cts;

        public FrmPrincipal()
        {
            InitializeComponent();
        }

        private void btnCargarExcel_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { Filter = "Libros de Excel (*.xlsx)|*.xlsx", Title = "Cargar Excel" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                // Any exception while reading the workbook is caught and shown, so a bad file
                // leaves the form usable for another attempt.
                try
                {
                    ExcelLoader.LoadExcelToDataGridView(dlg.FileName, dgvDatos);
                    lblEstado.Text = dgvDatos.Rows.Count + " filas cargadas de " + dlg.FileName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "No se pudo leer el archivo:\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Cancelar en el diálogo quita la imagen elegida antes.
        /// </summary>
        private void btnImagenPie_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { Filter = "Imágenes (*.png;*.jpg;*.jpeg;*.gif;*.bmp)|*.png;*.jpg;*.jpeg;*.gif;*.bmp|Todos los archivos (*.*)|*.*", Title = "Imagen de pie" })
            {
                // The stored path is passed unchanged to every later send until the user picks
                // again.
                imagenPie = dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileName : null;
                lblImagenPie.Text = imagenPie ?? "(sin imagen)";
            }
        }

        private async void btnEnviar_Click(object sender, EventArgs e)
        {
            List<Cliente> clientes;
            // Conversion runs before anything on screen changes. A FormatException from a bad
            // number therefore leaves the previous results and the buttons as they were, and its
            // message names the offending row.
            try
            {
                clientes = ConvertirAClientes(ExcelLoader.ObtenerListaDesdeGrid(dgvDatos), txtFechaAumento.Text);
            }
            catch (FormatException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // From here on the results grid describes only this run. The counters tally recipient
            // results, not clients, so a client with two addresses adds two.
            dgvResultados.Rows.Clear();
            int enviados = 0, fallidos = 0;
            // A new source is made for each run, and btnCancelar reaches it through the field
            // while the await below is pending.
            cts = new CancellationTokenSource();
            btnEnviar.Enabled = false;
            btnCancelar.Enabled = true;
            lblEstado.Text = "Enviando...";
            try
            {
                foreach (var cliente in clientes)
                {
                    // Clients are sent strictly one after another. The await resumes on the UI
                    // thread, so the grid and label can be updated directly between clients.
                    var resultados = await MailService.EnviarPorClienteAsync(cliente, MailService.ComposeDefault, imagenPie, cts.Token);
                    foreach (var r in resultados)
                    {
                        dgvResultados.Rows.Add(r.ClienteNombre, r.Destinatario, r.Enviado, r.Error);
                        if (r.Enviado) enviados++; else fallidos++;
                    }
                    lblEstado.Text = $"Enviando... Enviados: {enviados} - Fallidos: {fallidos}";
                }
                lblEstado.Text = $"Envío terminado. Enviados: {enviados} - Fallidos: {fallidos}";
            }
            catch (OperationCanceledException)
            {
                // Rows already added for earlier clients stay in the grid, and the label reports
                // the counts reached before cancellation.
                lblEstado.Text = $"Envío cancelado. Enviados: {enviados} - Fallidos: {fallidos}";
            }
            finally
            {
                // Disposing the source and clearing the field together means a later Cancel click
                // finds null and does nothing.
                cts.Dispose();
                cts = null;
                btnEnviar.Enabled = true;
                btnCancelar.Enabled = false;
            }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            // The field is null outside a send, which is also when the button is disabled.
            cts?.Cancel();
        }

        private void btnExportar_Click(object sender, EventArgs e)
        {
            using (var dlg = new SaveFileDialog { Filter = "Libros de Excel (*.xlsx)|*.xlsx", DefaultExt = "xlsx", FileName = "Resultados.xlsx", Title = "Exportar" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                // Exports whatever rows the results grid holds, including those from a partial or
                // cancelled run.
                ExcelLoader.ExportarAExcel(dgvResultados, dlg.FileName);
                lblEstado.Text = "Resultados exportados a " + dlg.FileName;
            }
        }

        /// <summary>
        /// Agrupa las filas de la hoja por NCLIENTE, en el orden de la hoja, en un Cliente cada una.
        /// Los números se leen en la cultura actual, la misma en que el cargador los escribió.
        /// </summary>
        /// <exception cref="FormatException">Un campo numérico no es un número.</exception>
        public static List<Cliente> ConvertirAClientes(IEnumerable<RegistroAumento> registros, string fechaAumento)
        {
            // GroupBy keeps groups in the order of each key's first row, and keeps rows in sheet
            // order inside a group. NCLIENTE values 102, 101, 102 therefore give client 102 with
            // rows one and three, then client 101. Id and Nombre come from each group's first row.
            // Both ToList calls force every parse now, so a bad number throws here rather than
            // during sending. EmailsCobranza joins every row's addresses, and a null Mail counts
            // as empty, which can leave an empty list.
            return registros
                .GroupBy(r => r.NCLIENTE)
                .Select(g => new Cliente
                {
                    Id = LeerNumero(g.First(), "NCLIENTE", g.Key, int.Parse),
                    Nombre = g.First().CLIENTE,
                    FechaAumento = fechaAumento,
                    Abonos = g.Select(r => new Capitulos
                    {
                        Id = r.Capitulo,
                        Nombre = r.NombreCapitulo,
                        Cantidad = LeerNumero(r, "Cantidad", r.Cantidad, int.Parse),
                        AbonoAnterior = LeerNumero(r, "TotalAnterior", r.TotalAnterior, decimal.Parse),
                        AbonoAumento = LeerNumero(r, "TotalNuevo", r.TotalNuevo, decimal.Parse)
                    }).ToList(),
                    EmailsCobranza = g.SelectMany(r => (r.Mail ?? "").Split(SeparadoresMail, StringSplitOptions.RemoveEmptyEntries)).ToList()
                })
                .ToList();
        }

        /// <summary>
        /// int.Parse and decimal.Parse fit this signature as method groups. Null, non-numeric and
        /// out-of-range text all become one FormatException naming the row ID, client, field and
        /// raw value, with the original kept as inner exception. Any other exception passes
        /// through.
        /// </summary>
        private static T LeerNumero<T>(RegistroAumento r, string campo, string valor, Func<string, IFormatProvider, T> parse)
        {
            try
            {
                return parse(valor, CultureInfo.CurrentCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentNullException || ex is OverflowException)
            {
                throw new FormatException($"Fila ID {r.ID} ({r.CLIENTE}): {campo} no es un número: '{valor}'.", ex);
            }
        }
    }
}
